/*
 * Computes the center of the objects that the ObjectCommand base resolves, adds an optional
 * offset, and saves the resulting point to the command's target buffer.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdCalculateObjectsCenter : ObjectCommand
    {
        public CmdCalculateObjectsCenter()
        {
        }

        /// <summary>
        /// Stays zero unless FromJson finds an "offset" array.
        /// </summary>
        Vector3 offset = new Vector3(0, 0, 0);

        public override void Execute()
        {

            Vector3 res = ObjectUtil.CalculateObjectsCenter(FindObjects());

            // For example, a center of (1,0,2) with an offset of [0,1,0] saves (1,1,2).
            res += offset;

            SaveToBuffer(toBuffer, res);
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

            if (jsonData.ContainsKey("offset"))
            {
                JsonData jsonOffset = jsonData["offset"];
                // Reads three elements, each parsed with float.Parse from its string form.
                offset = new Vector3(float.Parse(jsonOffset[0].ToString()), float.Parse(jsonOffset[1].ToString()), float.Parse(jsonOffset[2].ToString()));
            }
        }
    }
}
