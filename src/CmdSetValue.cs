/*
 * Writes one value into the property at path on every object that FindObjects returns. The raw
 * JSON value is converted once per Execute, and the same result is assigned to each object.
 */
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    /// <summary>
    /// Set value through path on the found objects
    /// </summary>
    class CmdSetValue : ObjectCommand
    {
        public CmdSetValue()
            : base()
        {

        }

        public static string CmdName = "SetValue";

        private string path;
        private JsonData value;

        public override void Execute()
        {
            List<BaseObject> objs = FindObjects();
            object v = null;
            // A JSON object that contains a cmds key is passed on as its JSON text instead of
            // being converted, so a nested command list arrives as a string. Every other value
            // goes through Util.GetValueByJsonData.
            if (value.IsObject && value.ContainsKey("cmds"))
            {
                v = value.ToJson();
            }
            else
            {
                v = Util.GetValueByJsonData(value);
            }
            if (objs == null)
                return;

            // Set to all object
            for (int i = 0; i < objs.Count; i++)
            {
                BaseObject obj = objs[i];
                Util.SetPropertyByPath(obj, path, v);
            }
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
            path = (string)jsonData["path"];
            value = jsonData["value"];
        }
        #endregion
    }
}
