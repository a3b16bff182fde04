/*
 * Starts a color fade on each object that FindObjects returns. Every object gets its own
 * MaterialModifier under a key built from a fixed prefix and the object ID. A rerun destroys that
 * object's previous modifier before it creates a new one, and with enable false only the removal
 * happens. FromJson loads the color, range, duration and flags that Execute uses.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

namespace Dranonor
{
    class CmdColorFade : ObjectCommand
    {
        public CmdColorFade()
            : base()
        {

        }

        public static string CmdName = "ColorFade";

        private Color color = Color.white;
        private float start = 1f;
        private float end;
        private float time = 1f;
        private bool endAutoRelease = true;
        private bool recursive = false;
        private bool enable = true;
        private static MaterialModifier.ColorFadeEndDelegate eu;

        public override void Execute()
        {
            List<BaseObject> objs = FindObjects();
            if (objs == null)
                return;

            for (int i = 0; i < objs.Count; i++)
            {
                BaseObject obj = objs[i];
                string objId = obj.ID;
                // For ID A7 the key is matModifier_CmdColorFade_A7. The prefix is specific to this
                // command type, so modifiers made on the same object by the other fade commands
                // are left alone.
                string modifierId = "matModifier_CmdColorFade_" + objId;
                MaterialModifier modifier = ModifierManager.Instance.FindModifier<MaterialModifier>(modifierId);
                if (modifier != null)
                {
                    ModifierManager.Instance.DestroyModifier(modifier);
                }

                if (!enable)
                    continue;

                modifier = ModifierManager.Instance.CreateModifier<MaterialModifier>(modifierId);
                // With auto release, the finish callback destroys the modifier and frees its key.
                // Otherwise the modifier stays registered until the next run for that object
                // removes it.
                if (endAutoRelease)
                {
                    modifier.ColorFade(color, start, end, time,
                        delegate(MaterialModifier mod)
                        {
                            ModifierManager.Instance.DestroyModifier(mod);
                        });
                }
                else
                {
                    modifier.ColorFade(color, start, end, time);
                }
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
            // Alpha is forced to 1. color, start and end have no ContainsKey check, so they must
            // be present, while time and the flags keep their defaults when absent.
            color = new Color(float.Parse(jsonData["color"][0].ToString()), float.Parse(jsonData["color"][1].ToString()), float.Parse(jsonData["color"][2].ToString()), 1);
            start = float.Parse(jsonData["start"].ToString());
            end = float.Parse(jsonData["end"].ToString());
            if (jsonData.ContainsKey("time"))
            {
                time = float.Parse(jsonData["time"].ToString());
            }
            if (jsonData.ContainsKey("endAutoRelease"))
            {
                endAutoRelease = (bool)jsonData["endAutoRelease"];
            }
            if (jsonData.ContainsKey("recursive"))
            {
                recursive = (bool)jsonData["recursive"];
            }
            if (jsonData.ContainsKey("enable"))
            {
                enable = (bool)jsonData["enable"];
            }
        }

        #endregion
    }
}
