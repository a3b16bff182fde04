/*
 * Copies the one-element list that CmdRunCmdSet stores under "lastRunCmdSetObj" into this
 * command's target buffer. That list holds the placement whose command set ran last.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdGetLastRunCmdSetObj : ObjectCommand
    {
        public CmdGetLastRunCmdSetObj()
        {
        }
        public static string CmdName = "CmdGetLastRunCmdSetObj";
        public override void Execute()
        {
            SaveToBuffer(toBuffer, ObjectManager.Instance.RunBuffer["lastRunCmdSetObj"]);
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
