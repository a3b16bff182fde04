/*
 * Exports a route as a loft whose material adds an arrow image, scene blending and texture script
 * lines to the route's diffuse color. The class id stays the one set by the Loft constructor.
 */
using UnityEngine;
using LitJson;

namespace Dranonor.Export
{
    /// <summary>
    /// 路线
    /// </summary>
	public class Route : Loft
	{
        private Dranonor.Route uRoute;
        public Route(BaseObject obj, BaseClass parent) : base(obj, parent)
		{
            uRoute = obj as Dranonor.Route;
        }

		protected override JsonData GetMaterialData()
		{
			JsonData materialData = new JsonData();
            Color diffuseColor = uRoute.GetColor();
            materialData["diffuse"] = diffuseColor.r * 255.0f + " " + diffuseColor.g * 255.0f + " " + diffuseColor.b * 255.0f + " " + diffuseColor.a * 255.0f;
			// The image name and script lines go to the output as fixed text.
			materialData["image"] = "Arrow.png";
			materialData["sceneBlend"] = true;
			JsonData effectLinesData = new JsonData();
			effectLinesData.Add("scroll_anim 0.3 0");
			effectLinesData.Add("scale 0.05 0.5");
			effectLinesData.Add("scroll 0 0.5");
			effectLinesData.Add("colour_op_ex source1 src_manual src_current 1.0 0.0 0.0");
			materialData["texScriptLines"] = effectLinesData;
			return materialData;
		}

		/// <summary>
		/// Same as Loft.Export except for defaultShow. GetMaterialData is virtual, so the route
		/// material would be used either way.
		/// </summary>
		public override void Export(ref JsonData data)
		{
			JsonData itemData = new JsonData();
			JsonData manualData = new JsonData();
			JsonData sectionData = new JsonData();

			JsonData sectionPointListData = new JsonData();
			JsonData pointListData = new JsonData();

			// Section points become (x, 0, y), as in Loft.
			for (int i = 0; i < sectionPoints.Count; ++i)
			{
                Vector2 p = sectionPoints[i];
				JsonData point = new JsonData();
				point.Add(p.x);
				point.Add(0);
				point.Add(p.y);
				sectionPointListData.Add(point);
			}

			for (int i = 0; i < points.Count; ++i)
			{
                Vector3 p = points[i];
				JsonData point = new JsonData();
				point.Add(p.x);
				point.Add(p.y);
				point.Add(-p.z);
				// z is flipped and a 0 is appended to each path point.
				point.Add(0);
				pointListData.Add(point);
			}
			sectionData["name"] = ID + "_section";
			sectionData["close"] = true;
			sectionData["pointList"] = sectionPointListData;
			manualData["pointList"] = pointListData;
			manualData["MATERIAL_JSON"] = GetMaterialData();
			manualData["section"] = sectionData;
			// Marks the route to be shown by default, the one key Loft does not write.
			manualData["defaultShow"] = true;

            itemData[ExportDataKeys.ID] = id;
            itemData[ExportDataKeys.NAME] = name;
            itemData[ExportDataKeys.SHAPECLASS] = clsId;
            itemData[ExportDataKeys.BELONGTO] = parent.ID;
			itemData["_EXTEND_"] = manualData;
			data[ID] = itemData;
		}
	}
}
