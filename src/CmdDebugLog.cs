/*
 * Writes a message to the Unity console. The message is either a literal string or a buffer
 * reference resolved when the command executes. FromJson stores a JSON string as is and passes a
 * JSON object through ParseBufferFromJson, while ToJson writes cmd and msg.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

namespace Dranonor
{
    class CmdDebugLog : ObjectCommand
    {
        public CmdDebugLog()
            : base()
        {

        }

        public CmdDebugLog(string m)
        {
            msg = m;
        }

        public static string CmdName = "DebugLog";
        private object msg;

        public override void Execute()
        {
            // msg must be non-null here, so FromJson or the string constructor has to run first.
            System.Type t = msg.GetType();
            if (t == Util.GetTypeBuffer("string"))
            {

            }
            else if (t == Util.GetTypeBuffer("KeyValuePair<string,string>"))
            {
                // The resolved value replaces msg, so later calls and ToJson see the resolved
                // result rather than the buffer reference.
                msg = GetFromBuffer((KeyValuePair<string, string>)msg);
            }

            Debug.Log((string)msg);
        }

        public override void UnExecute()
        {
           
        }

        #region Parse Data
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WritePropertyName("msg");
            writer.Write((string)msg);
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);

            JsonData msgData = jsonData["msg"];

            if (msgData.IsString)
            {
                msg = msgData.ToString();
            }
            else if (msgData.IsObject)
            {
                msg = ParseBufferFromJson(msgData);
            }
        }
        #endregion
    }
}
