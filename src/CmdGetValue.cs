/*
 * Reads a property by path from the first object that FindObjects returns and stores it under
 * toBuffer through SaveToBuffer.
 */
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    /// <summary>
    /// Get value through path and write it in buffer
    /// </summary>
    class CmdGetValue : ObjectCommand
    {
        public CmdGetValue()
            : base()
        {

        }

        public static string CmdName = "GetValue";

        private string path;

        public override void Execute()
        {
            List<BaseObject> objs = FindObjects();
            // Only the first match is read. A null or empty result leaves the buffer untouched.
            if (objs == null || objs.Count == 0)
                return;

            BaseObject obj = objs[0];
            object value = Util.GetPropertyByPath(obj, path);
            SaveToBuffer(toBuffer, value);
        }

        public override void UnExecute()
        {

        }

        #region Parse Data
        public override string ToJson()
        {
            return string.Empty;
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            // path is required, and the cast to string expects a JSON string.
            path = (string)jsonData["path"];
        }
        #endregion
    }
}
