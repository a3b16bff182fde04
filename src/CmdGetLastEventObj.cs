/*
 * Copies the one-element list that CmdRegEvent's handler stores under "lastEventObj" in
 * ObjectManager.RunBuffer into the target buffer, so later commands can act on the object that
 * raised the last event.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdGetLastEventObj : ObjectCommand
    {
        public CmdGetLastEventObj()
        {
        }
        public static string CmdName = "GetLastEventObj";
        public override void Execute()
        {
            // Reads the entry by direct index, so it belongs after a registered event has fired.
            SaveToBuffer(toBuffer, ObjectManager.Instance.RunBuffer["lastEventObj"]);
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
