/*
 * Starts a color flash on each object that FindObjects returns, with one MaterialModifier per
 * object keyed by a fixed prefix plus the object ID. An earlier flash modifier for the same object
 * is destroyed first. With enable false nothing new is created, so a disabled command clears the
 * flash. The modifier gets no finish callback and stays registered until the next run for that
 * object.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
namespace Dranonor
{
    class CmdColorFlash : ObjectCommand
    {
        public CmdColorFlash()
            : base()
        {

        }

        /// <summary>
        /// Builds a command without JSON. The id goes into the inherited sceneObjectId, and start,
        /// end and time keep their defaults of 1, 0 and 1.
        /// </summary>
        public CmdColorFlash(string id, Color clr, bool en)
        {
            sceneObjectId = id;
            color = clr;
            enable = en;
        }

        public static string CmdName = "ColorFlash";

        private Color color = Color.white;
        private float start = 1f;
        private float end;
        private float time = 1f;
        private bool recursive = false;
        private bool enable = true;

        public override void Execute()
        {
            List<BaseObject> objs = FindObjects();
            if (objs == null)
                return;

            for (int i = 0; i < objs.Count; i++)
            {
                BaseObject obj = objs[i];
                string objId = obj.ID;
                string modifierId = "matModifier_CmdColorFlash_" + objId;
                MaterialModifier modifier = ModifierManager.Instance.FindModifier<MaterialModifier>(modifierId);
                if (modifier != null)
                {
                    ModifierManager.Instance.DestroyModifier(modifier);
                }

                if (!enable)
                    continue;

                modifier = ModifierManager.Instance.CreateModifier<MaterialModifier>(modifierId);
                modifier.ColorFlash(color, start, end, time);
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
            // Every key is optional here, so an empty object yields a white flash from 1 to 0 over
            // 1. A given color takes three channels, with alpha fixed at 1.
            if (jsonData.ContainsKey("color"))
            {
                color = new Color(float.Parse(jsonData["color"][0].ToString()), float.Parse(jsonData["color"][1].ToString()), float.Parse(jsonData["color"][2].ToString()), 1);
            }
            if (jsonData.ContainsKey("start"))
            {
                start = float.Parse(jsonData["start"].ToString());
            }
            if (jsonData.ContainsKey("end"))
            {
                end = float.Parse(jsonData["end"].ToString());
            }
            if (jsonData.ContainsKey("time"))
            {
                time = float.Parse(jsonData["time"].ToString());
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
