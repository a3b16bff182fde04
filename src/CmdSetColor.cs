/*
 * Tints each object that FindObjects returns with a color at a given ratio, using one
 * MaterialModifier per object keyed by a fixed prefix and the object ID. Each run first destroys
 * the object's earlier tint modifier. White counts as no tint: with white the old modifier is
 * removed and no new one is made, which is how a tint is cleared.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

namespace Dranonor
{
    class CmdSetColor : ObjectCommand
    {
        public CmdSetColor()
            : base()
        {

        }

        public static string CmdName = "SetColor";

        private Color color = Color.red;
        private float ratio = 1f;
        private bool recursive = false;

        public override void Execute()
        {
            List<BaseObject> objs = FindObjects();
            if (objs == null)
                return;

            for (int i = 0; i < objs.Count; i++)
            {
                BaseObject obj = objs[i];
                string objId = obj.ID;
                string modifierId = "matModifier_CmdSetColor_" + objId;
                MaterialModifier modifier = ModifierManager.Instance.FindModifier<MaterialModifier>(modifierId);
                if (modifier != null)
                {
                    ModifierManager.Instance.DestroyModifier(modifier);
                }

                // This uses Unity's Color equality, so a parsed [1,1,1] with alpha forced to 1
                // matches white.
                if (color == Color.white)
                    continue;

                modifier = ModifierManager.Instance.CreateModifier<MaterialModifier>(modifierId);
                modifier.SetColor(color, ratio);
                modifier.AddObject(obj);
                modifier.UpdateModify();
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
            // color is required and read as three channels with alpha 1. ratio defaults to 1 when
            // absent.
            color = new Color(float.Parse(jsonData["color"][0].ToString()), float.Parse(jsonData["color"][1].ToString()), float.Parse(jsonData["color"][2].ToString()), 1);
            if (jsonData.ContainsKey("ratio"))
            {
                ratio = float.Parse(jsonData["ratio"].ToString());
            }
            if (jsonData.ContainsKey("recursive"))
            {
                recursive = (bool)jsonData["recursive"];
            }
        }

        #endregion
    }
}
