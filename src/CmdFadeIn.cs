/*
 * Fades in each object that FindObjects returns over the given time, recreating a per-object
 * MaterialModifier keyed by a fixed prefix plus the object ID. There is no enable flag or end
 * range, so each run destroys the previous fade-in modifier for that object and always creates a
 * new one. FromJson reads only the optional time and recursive keys.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
namespace Dranonor
{
    class CmdFadeIn : ObjectCommand
    {
        public CmdFadeIn()
            : base()
        {

        }
        public static string CmdName = "FadeIn";

        private float time = 1f;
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
                // Example: ID C9 gives matModifier_CmdFadeIn_C9.
                string modifierId = "matModifier_CmdFadeIn_" + objId;
                MaterialModifier modifier = ModifierManager.Instance.FindModifier<MaterialModifier>(modifierId);
                if (modifier != null)
                {
                    ModifierManager.Instance.DestroyModifier(modifier);
                }

                modifier = ModifierManager.Instance.CreateModifier<MaterialModifier>(modifierId);
                modifier.AddObject(obj);
                // The object is attached before the fade is configured, and both steps come before
                // UpdateModify.
                modifier.FadeIn(time);
                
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
            if (jsonData.ContainsKey("time"))
            {
                time = float.Parse(jsonData["time"].ToString());
            }
            if (jsonData.ContainsKey("recursive"))
            {
                recursive = (bool)jsonData["recursive"];
            }
        }
        #endregion
    }
}
