/*
 * Applies a transparency value to each object that FindObjects returns through a per-object
 * MaterialModifier keyed by a fixed prefix and the object ID. Each run destroys the earlier
 * modifier for that object. A value of exactly 0 stops there, so 0 removes the effect instead of
 * applying it.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
namespace Dranonor
{
    class CmdSetTransparency : ObjectCommand
    {
        public CmdSetTransparency()
            : base()
        {

        }
        /// <summary>
        /// The default of 0.5 applies only if Execute runs before FromJson.
        /// </summary>
        private float trans = 0.5f;
        private bool recursive = false;
        public static string CmdName = "SetTransparency";

        public override void Execute()
        {
            List<BaseObject> objs = FindObjects();
            if (objs == null)
                return;

            for (int i = 0; i < objs.Count; i++)
            {
                BaseObject obj = objs[i];
                string objId = obj.ID;
                string modifierId = "matModifier_CmdSetTransparency_" + objId;
                MaterialModifier modifier = ModifierManager.Instance.FindModifier<MaterialModifier>(modifierId);
                if (modifier != null)
                {
                    ModifierManager.Instance.DestroyModifier(modifier);
                }

                if (trans == 0)
                    continue;

                modifier = ModifierManager.Instance.CreateModifier<MaterialModifier>(modifierId);
                modifier.SetTransparency(trans);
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
            // Both trans and recursive are required keys here, and recursive must be a JSON
            // boolean for the cast.
            trans = float.Parse(jsonData["trans"].ToString());
            recursive = (bool)jsonData["recursive"];
        }

        #endregion
    }
}
