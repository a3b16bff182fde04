/*
 * Sets localScale to a single value on every object found by the base command. The scale comes
 * from JSON and is Vector3.one when absent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    //外部命令
    public class CmdSetScale : ObjectCommand
    {
        private List<string> childNameList = new List<string>();
        private Vector3 scale = Vector3.one;

        public CmdSetScale()
        {
        }

        /// <summary>
        /// localScale is relative to each object's parent, and each target receives the same
        /// vector.
        /// </summary>
        public override void Execute()
        {
            List<BaseObject> listObj = FindObjects();

            for (int i = 0; i < listObj.Count; i++)
            {
                BaseObject tmpObj = listObj[i];
                tmpObj.transform.localScale = scale;
            }
        }

        public override void UnExecute()
        {
        }

        public override string ToJson()
        {
            LitJson.JsonWriter writer = new LitJson.JsonWriter();
            writer.WriteObjectStart();
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        /// <summary>
        /// The "scale" value is parsed with JsonConverter; without the key, unit scale is used.
        /// </summary>
        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);
            if (jsonData.ContainsKey("scale"))
            {
                LitJson.JsonData tmp = jsonData["scale"];
                scale = JsonConverter.ParseVector3(tmp);
            }
        }
    }
}
