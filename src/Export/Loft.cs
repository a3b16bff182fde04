/*
 * Turns a loft's path points and section outline into one JSON entry keyed by its ID, holding the
 * path, a closed section and a diffuse material. Subclasses reuse the protected point lists and
 * can replace the material through the virtual GetMaterialData, which Export calls.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor.Export
{
	/// <summary>
	/// 放样物体
	/// </summary>
	public class Loft : BaseClass
	{
        private Dranonor.Loft uLoft;
		protected List<Vector2> sectionPoints = new List<Vector2>();
		protected List<Vector3> points = new List<Vector3>();

		public Loft(BaseObject obj, BaseClass parent) : base(obj, parent)
		{
            uLoft = obj as Dranonor.Loft;
            points = uLoft.PathPoints;
            sectionPoints = uLoft.SectionPoints;
            clsId = "放样物体";
		}

		protected virtual JsonData GetMaterialData()
		{
			JsonData materialData = new JsonData();
            Color diffuseColor = uLoft.GetColor();
			// Channels are scaled to 0–255 and joined by spaces in r g b a order, e.g. (1, 0.5, 0,
			// 1) gives "255 127.5 0 255".
			materialData["diffuse"] = diffuseColor.r * 255.0f + " " +diffuseColor.g * 255.0f + " " + diffuseColor.b * 255.0f + " " + diffuseColor.a * 255.0f;
			return materialData;
		}

		public override void Export(ref JsonData data)
		{
			JsonData itemData = new JsonData();
			JsonData manualData = new JsonData();
			JsonData sectionData = new JsonData();

			JsonData sectionPointListData = new JsonData();
			JsonData pointListData = new JsonData();

			for (int i = 0; i < sectionPoints.Count; ++i)
			{
				Vector2 p = sectionPoints [i];
                JsonData point = new JsonData();
				point.Add(p.x);
				// Each 2D section point becomes (x, 0, y), so the outline lies in the y = 0 plane.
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
				// Path z is negated for the output axes, and a fourth value of 0 is appended to
				// every point.
				point.Add(-p.z);
				point.Add(0);
				pointListData.Add(point);
			}

			sectionData["name"] = ID + "_section";
			sectionData["close"] = true;
			sectionData["pointList"] = sectionPointListData;
			manualData["pointList"] = pointListData;
			manualData["MATERIAL_JSON"] = GetMaterialData();
			manualData["section"] = sectionData;

            itemData[ExportDataKeys.ID] = id;
            itemData[ExportDataKeys.NAME] = name;
            itemData[ExportDataKeys.SHAPECLASS] = clsId;
            itemData[ExportDataKeys.BELONGTO] = parent.ID;
			itemData["_EXTEND_"] = manualData;
			data[ID] = itemData;
		}
	}
}
