/*
 * Turns each selected object half a turn about its own up axis. The IDs are captured from the
 * Selector when the command is built and resolved through ObjectManager on every run. The same
 * 180-degree turn serves as both do and undo.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

namespace Dranonor
{
    /// <summary>
    /// 沿着局部坐标系的Y轴旋转180°
    /// </summary>
    class CmdMirrorSelection : BaseCommand
    {
        private List<string> sourceIdList = new List<string>();
        
        public CmdMirrorSelection()
        {
            for (int i = 0; i < Selector.Instance.SelectedList.Count; ++i)
            {
                BaseObject bo = Selector.Instance.SelectedList[i].GetComponent<BaseObject>();
                sourceIdList.Add(bo.ID);
            }
        }

        public static string CmdName = "MirrorSelection";

        public override void Execute()
        {
            for(int i = 0; i < sourceIdList.Count; ++i)
            {
                // Each stored ID must still resolve, since FindObject's result is used without a
                // null check.
                BaseObject sourceBo = ObjectManager.Instance.FindObject<BaseObject>(sourceIdList[i]);
                // Rotate defaults to local space, so the turn is about the object's own Y axis.
                // Two 180-degree turns make 360, which is why UnExecute repeats this call; for
                // example, an upright object at yaw 30 goes to 210 and back to 30.
                sourceBo.transform.Rotate(Vector3.up, 180);
            }
        }

        public override void UnExecute()
        {
            for (int i = 0; i < sourceIdList.Count; ++i)
            {
                BaseObject sourceBo = ObjectManager.Instance.FindObject<BaseObject>(sourceIdList[i]);
                sourceBo.transform.Rotate(Vector3.up, 180);
            }
        }
        
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();

            writer.WriteObjectStart();

            writer.WritePropertyName("cmd");
            writer.Write(CmdName);

            writer.WritePropertyName("sourceIdList");
            writer.WriteArrayStart();
            for (int i = 0; i < sourceIdList.Count; i++)
            {
                writer.Write(sourceIdList[i]);
            }
            writer.WriteArrayEnd();

            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            sourceIdList.Clear();

            JsonData sourceIdJd = jsonData["sourceIdList"];
            for (int i = 0; i < sourceIdJd.Count; i++)
            {
                JsonData jd = sourceIdJd[i];
                sourceIdList.Add(jd.ToString());
            }
        }
    }
}
