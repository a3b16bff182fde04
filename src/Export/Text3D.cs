/*
 * Exports a text label as a plane entry. The entry holds its offset from the parent, a material
 * with the text, font color and font size, and the plane size as a string.
 */
using UnityEngine;
using LitJson;

namespace Dranonor.Export
{
    public class Text3D : BaseClass
    {
        private Dranonor.Text3D uText3D;
        private Vector3 offset;
        public Text3D(BaseObject obj, BaseClass parent) : base(obj, parent)
        {
            uText3D = obj as Dranonor.Text3D;
            clsId = "贴片";
            offset = Position - parent.Position;
            // z is flipped like the other exported offsets.
            offset.z = -offset.z;
        }

        protected JsonData GetMaterialData()
        {
            JsonData materialData = new JsonData();
			JsonData fontColorData = new JsonData();

			Color fontColor = uText3D.GetColor();
			// Font color channels stay in the 0–1 range, unlike the 0–255 colors in the other
			// exports, and alpha is not written.
			fontColorData.Add(fontColor.r);
			fontColorData.Add(fontColor.g);
			fontColorData.Add(fontColor.b);

			materialData["sceneBlend"] = true;
			materialData["fontShadow"] = false;
            materialData["text"] = uText3D.Text;
			materialData["fontColour"] = fontColorData;
			materialData["fontSize"] = uText3D.GetFontSize();
            return materialData;
        }

        public override void Export(ref JsonData data)
        {
            JsonData itemData = new JsonData();
            JsonData flexibleData = new JsonData();

			Vector3 scale = uText3D.GetSize();
			flexibleData["MATERIAL_JSON"] = GetMaterialData();
			// Joined with "*", e.g. size (2, 1, 0) gives "2*1*0".
			flexibleData["PLANESIZE"] = scale.x + "*" + scale.y + "*" + scale.z;

            itemData[ExportDataKeys.ID] = id;
            itemData[ExportDataKeys.NAME] = name;
            itemData[ExportDataKeys.SHAPECLASS] = clsId;
            itemData["_OFFSET_"] = Util.ChangeVector3ToListF(offset);
            itemData[ExportDataKeys.BELONGTO] = parent.ID;
            itemData["_EXTEND_"] = flexibleData;

            data[ID] = itemData;
        }
    }
}
