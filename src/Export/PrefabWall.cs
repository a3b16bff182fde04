/*
 * Exports a prefab wall only as the objects placed on it. The constructor makes one SubObject per
 * wall GameObject, all sharing the wall's bundle. Export writes each sub-object as its own entry,
 * and the wall itself gets none.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Dranonor.Export
{
    /// <summary>
    /// 预制墙
    /// </summary>
    public class PrefabWall : BaseClass
    {
        /// <summary>
        /// 预制墙上物体
        /// </summary>
        private class SubObject : BaseClass
        {
            private string product;
            private Vector3 offset;
            private float rotAngle;
            private Vector3 volume;
            private Color color = Color.red;
            private Vector3 scale = new Vector3(1, 1, 1);
            /// <summary>
            /// Built from a bare GameObject rather than a BaseObject, so each field is set
            /// directly.
            /// </summary>
            public SubObject(string subId, GameObject obj, BaseClass pt, string bundleId)
            {
                id = subId;
                name = "prefabWall";
                clsId = "小品";
                parent = pt;
                pos = obj.transform.position;
                BundleObj bundle = BundleLibrary.Instance.FindBundleObj(bundleId);
                product = bundle.title;
                // Offset and BELONGTO use pt, which is the wall's parent rather than the wall.
                offset = Position - parent.Position;
                offset.z = -offset.z;
                // Same angle convention as Placement: a Y rotation of 30 gives -210.
                rotAngle = -(obj.transform.rotation.eulerAngles.y + 180f);
                Vector3 objScale = obj.transform.localScale;
                if (objScale.x != 1 || objScale.y != 1 || objScale.z != 1)
                {
                    scale = objScale;
                }

				volume = bundle.size;
            }

			/// <summary>
			/// Writes volume from the shared bundle, then the fixed red color as 255, 0, 0, 255.
			/// </summary>
			private JsonData GetManualData()
			{
				JsonData manualData = new JsonData();

				manualData.Add(volume.x);
				manualData.Add(volume.y);
				manualData.Add(volume.z);
				manualData.Add(color.r * 255);
				manualData.Add(color.g * 255);
				manualData.Add(color.b * 255);
				manualData.Add(color.a * 255);
				return manualData;
			}

			public override void Export (ref JsonData data)
            {
                JsonData itemData = new JsonData();

                JsonData flexibleData = new JsonData();
                // Unlike Placement, scaleList is always written, giving (1, 1, 1) when the object
                // is unscaled.
                flexibleData["scaleList"] = Util.ChangeVector3ToListF(scale);

                itemData[ExportDataKeys.ID] = id;
                itemData[ExportDataKeys.NAME] = name;
                itemData[ExportDataKeys.SHAPECLASS] = clsId;
                itemData[ExportDataKeys.SHAPETYPE] = product;
                itemData["_OFFSET_"] = Util.ChangeVector3ToListF(offset);
                itemData[ExportDataKeys.BELONGTO] = parent.ID;
                itemData["_ANGLE_"] = rotAngle.ToString();
				itemData["_MANUAL_"] = GetManualData();
                itemData["_EXTEND_"] = flexibleData;

                data[ID] = itemData;
            }
        }

        private Dranonor.PrefabWall uWall;
        private List<SubObject> subObjList = new List<SubObject>();

        public PrefabWall(BaseObject obj, BaseClass parent)
            : base(obj, parent)
        {
            uWall = obj as Dranonor.PrefabWall;

            for (int i = 0; i < uWall.WallObjList.Count; ++i)
            {
                // The index suffix keeps ids distinct within one wall, e.g. wall ID W with index 2
                // gives "W_2".
                subObjList.Add(new SubObject(uWall.ID + "_" + i, uWall.WallObjList[i], parent, uWall.BundleID));
            }
        }

        public override void Export(ref JsonData data)
        {
            for (int i = 0; i < subObjList.Count; ++i)
            {
                subObjList[i].Export(ref data);
            }
        }
    }
}
