/*
 * Shows or hides the frustum body of every object found by the base command, treating each as a
 * VideoProbe. The flag comes from the "shown" key, and ToJson writes it back under the same key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    //外部命令
    public class CmdShowVideoProbeFrustum : ObjectCommand
    {
        public CmdShowVideoProbeFrustum()
        {
        }

        /// <summary>
        /// Defaults to showing when the JSON has no "shown" key.
        /// </summary>
        private bool bShow = true;

        public override void Execute()
        {
            List<BaseObject> listObj = FindObjects();  
            for(int i=0; i< listObj.Count;i++)
            {
                BaseObject obj = listObj[i];
                // The "as" cast yields null for any object that is not a VideoProbe.
                VideoProbe tmpPlacement = obj as VideoProbe;
                tmpPlacement.ShowFrustumBody(bShow);
            }
        }

        /// <summary>
        /// Undo applies the opposite flag rather than each probe's earlier state. For example, with
        /// bShow true, a frustum that was already shown ends up hidden after undo.
        /// </summary>
        public override void UnExecute()
        {
            List<BaseObject> listObj = FindObjects();
            for (int i = 0; i < listObj.Count; i++)
            {
                BaseObject obj = listObj[i];
                VideoProbe tmpPlacement = obj as VideoProbe;
                tmpPlacement.ShowFrustumBody(!bShow);
            }
        }

        /// <summary>
        /// Only the flag is written, not the target objects.
        /// </summary>
        public override string ToJson()
        {
            LitJson.JsonWriter writer = new LitJson.JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("shown");
            writer.Write(bShow);
            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);
            if (jsonData.ContainsKey("shown"))
            {
                bShow = bool.Parse(jsonData["shown"].ToString());
            }
        }
    }
}
