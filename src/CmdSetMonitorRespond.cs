/*
 * Hands the "config" JSON to the MonitorDatas of every object the base resolves, through
 * setMonitorRespond. A null result from FindObjects does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdSetMonitorRespond : ObjectCommand
    {
        JsonData config;
        public CmdSetMonitorRespond()
        {
        }

        public override void Execute()
        {
            List<BaseObject> objs = FindObjects();

            if (objs == null)
                return;

            for (int i = 0; i < objs.Count; i++)
            {
                // Each resolved object must be a Placement for this cast.
                Placement placement = (Placement)objs[i];
                placement.MonitorDatas.setMonitorRespond(config);
            }


        }

        public override void UnExecute()
        {

        }

        public override string ToJson()
        {
            return string.Empty;
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            config = jsonData["config"];
        }
    }
}
