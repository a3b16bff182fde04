/*
 * Carries a prefab wall's decoration settings: the prefab bundle ID, plus height and thickness
 * ratios taken from brush defaults. A Height of -1 leaves the height to be derived from the
 * prefab. Only the bundle ID is added to the JSON, under bID, and it is read back only when that
 * key is present.
 */
using System;
using UnityEngine;
using LitJson;

namespace Dranonor
{
    public class PrefabWallDecorateParam : WallDecorateParam
    {
        public string PrefabBundleID;
        public float HeightRatio;
        public float ThickRatio;

        public PrefabWallDecorateParam() : base()
        {
            this.Type = "PrefabWall";
            this.Height = -1;
            HeightRatio = Brush.PREFABWALL_HEIGHTRATIO;
            ThickRatio = Brush.PREFABWALL_THICKRATIO;
        }

        public override void SerializeToJson(JsonWriter jsonWriter)
        {
            base.SerializeToJson(jsonWriter);

            jsonWriter.WritePropertyName("bID");
            jsonWriter.Write(this.PrefabBundleID);
        }

        public override void DeseriallizeFromJson(JsonData jsonData)
        {
            base.DeseriallizeFromJson(jsonData);

            if (jsonData.Inst_Object.ContainsKey("bID"))
                this.PrefabBundleID = jsonData["bID"].ToString();
        }
    }
}
