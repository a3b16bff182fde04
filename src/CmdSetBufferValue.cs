/*
 * Saves a constant from the command's "value" JSON into the target buffer for later commands to
 * read. The constant is converted by Util.GetValueByJsonData when FromJson runs.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdSetBufferValue : ObjectCommand
    {
        object value;
        public CmdSetBufferValue()
        {
        }

        public override void Execute()
        {
            SaveToBuffer(toBuffer, value);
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

            value = Util.GetValueByJsonData(jsonData["value"]);
        }
    }
}
