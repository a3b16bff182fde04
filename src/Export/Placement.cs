/*
 * Builds the export record for a placed bundle object. The constructor resolves class id, product
 * title, size and custom texture from its bundle, and computes offset, angle and scale. Export
 * then writes these with the object's custom properties into one entry keyed by ID. Subclasses
 * such as DoorWin adjust the protected fields after this constructor runs.
 */
using UnityEngine;
using LitJson;

namespace Dranonor.Export
{
	/// <summary>
	/// 摆放物体
	/// </summary>
	public class Placement : BaseClass
	{
		protected string product;
		protected Vector3 offset;
		protected float rotAngle;
		protected Vector3 volume;
		private string customTexBundleID;
		protected Color color = Color.red;
		protected Vector3 scale = new Vector3(1, 1, 1);

		public Placement(BaseObject obj, BaseClass parent) : base(obj, parent)
		{
			if (name.Equals(Dranonor.Placement.DefaultName))
			{
				// An object still carrying the default name is exported under its id instead.
				name = id;
			}
			Dranonor.Placement uPlacement = obj as Dranonor.Placement;
			BundleObj bundle = uPlacement.GetBundleObj();
			if (!string.IsNullOrEmpty(bundle.clsId))
			{
				clsId = bundle.clsId;
			}
			product = bundle.title;
			if (parent is PlacementGroup)
			{
				// Inside a group the offset is measured from the group's parent, which requires
				// the group's Parent to be set before it builds its children.
				offset = Position - parent.Parent.Position;
			}
			else
			{
				offset = Position - parent.Position;
			}
			offset.z = -offset.z;
			// E.g. a Y rotation of 90 gives -270.
			rotAngle = -(uPlacement.RotYAngle + 180f);
			Vector3 objScale = obj.transform.localScale;
			if (objScale.x != 1 || objScale.y != 1 || objScale.z != 1)
			{
				scale = objScale;
			}
			volume = bundle.size;
			customTexBundleID = uPlacement.GetCustomTextureID();
		}

		private JsonData GetManualData()
		{
			JsonData manualData = new JsonData();

			manualData.Add(volume.x);
			manualData.Add(volume.y);
			manualData.Add(volume.z);
			manualData.Add(color.r * 255);
			manualData.Add(color.g * 255);
			manualData.Add(color.b * 255);
			// Color keeps its red default here, giving 255, 0, 0, 255 after volume x, y, z.
			manualData.Add(color.a * 255);
			return manualData;
		}

		// 自定义贴图材质
		protected JsonData GetCustomTexMaterialData()
		{
			JsonData materialData = new JsonData();
			materialData["image"] = BundleLibrary.Instance.FindBundleObj(customTexBundleID).title;
			return materialData;
		}

		public override void Export(ref JsonData data)
		{
			JsonData itemData = new JsonData();
			JsonData flexibleData = new JsonData();
			base.Export(ref itemData);

			if (baseObj.PropertyDict.Count != 0)
			{
				foreach (string key in baseObj.PropertyDict.Keys)
				{
					if (key.Equals("模型"))
					{
						// A "模型" property replaces the product title and also suppresses scaleList
						// below. Other properties go straight into the entry, where the fixed keys
						// set afterwards win on a clash.
						product = baseObj.PropertyDict[key];
					}
					else
					{
						itemData[key] = baseObj.PropertyDict[key];
					}
				}
			}

			itemData[ExportDataKeys.SHAPETYPE] = product;
			itemData["_OFFSET_"] = Util.ChangeVector3ToListF(offset);
			itemData[ExportDataKeys.BELONGTO] = parent.ID;
			itemData["_ANGLE_"] = rotAngle.ToString();
			itemData["_MANUAL_"] = GetManualData();

			if (!string.IsNullOrEmpty(customTexBundleID))
			{
				flexibleData["MATERIAL_JSON"] = GetCustomTexMaterialData();
			}
			if (!baseObj.PropertyDict.ContainsKey("模型"))
			{
				flexibleData["scaleList"] = Util.ChangeVector3ToListF(scale);
			}
			flexibleData["defaultShow"] = true;
			flexibleData["pickEnabled"] = pickedEnable;
			itemData["_EXTEND_"] = flexibleData;

			data[ID] = itemData;
		}
	}
}
