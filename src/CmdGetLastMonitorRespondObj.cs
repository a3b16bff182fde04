/*
 * Copies the value stored under "lastMonitorRespondObj" in ObjectManager.RunBuffer into this
 * command's target buffer. That lets later commands in the same run use it. The entry is read by
 * direct indexing, so it must already be set.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdGetLastMonitorRespondObj : ObjectCommand
    {
        public CmdGetLastMonitorRespondObj()
        {
        }
        public static string CmdName = "GetLastMonitorRespondObj";
        public override void Execute()
        {
            SaveToBuffer(toBuffer, ObjectManager.Instance.RunBuffer["lastMonitorRespondObj"]);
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
        }
    }
}
