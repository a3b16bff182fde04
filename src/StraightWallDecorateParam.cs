/*
 * Holds a straight manual wall's decoration settings: a texture bundle ID for each side, a
 * two-value UV multiplier and shadow options, all starting at the manual-wall defaults.
 * Serialization writes only values that differ from those defaults, so a default wall adds no
 * keys. Deserialization restores only the keys that are present and leaves the defaults for the
 * rest.
 */
using System;
using UnityEngine;
using LitJson;

namespace Dranonor
{
    public class StraightWallDecorateParam : WallDecorateParam
    {        
        public string RightTexBundleID = StraightManualWall.DefaultWallBundleID;
        public string LeftTexBundleID = StraightManualWall.DefaultWallBundleID;
        /// <summary>
        /// Two factors, compared one by one with StraightManualWall.DefaultUVMultiple before
        /// writing.
        /// </summary>
        public float[] UVMultiple = new float[] { 1, 1 };
        public bool UseShadow;
        public float ShadowThickFac = StraightManualWall.DefaultShadowThickFac;
        public bool EnableRightShadow;
        public bool EnableLeftShadow;
        
        public StraightWallDecorateParam() : base()
        {
            this.Type = "StraightManualWall";
            this.Height = Brush.MANUALWALL_HEIGHT;
            this.Thick = Brush.MANUALWALL_THICK;            
        }

        public override void SerializeToJson(JsonWriter jsonWriter)
        {
            base.SerializeToJson(jsonWriter);


            if (!LeftTexBundleID.Equals(StraightManualWall.DefaultWallBundleID))
            {
                jsonWriter.WritePropertyName("lbID");
                jsonWriter.Write(this.LeftTexBundleID);
            }
            if (!RightTexBundleID.Equals(StraightManualWall.DefaultWallBundleID))
            {
                jsonWriter.WritePropertyName("rbID");
                jsonWriter.Write(this.RightTexBundleID);
            }

            // The pair is written as an array of two invariant-culture strings, e.g. ["1.5","1"],
            // so the decimal separator doesn't depend on locale; reading parses it back with the
            // same culture.
            if (UVMultiple[0] != StraightManualWall.DefaultUVMultiple[0] || UVMultiple[1] != StraightManualWall.DefaultUVMultiple[1])
            {
                jsonWriter.WritePropertyName("uvM");
                jsonWriter.WriteArrayStart();
                jsonWriter.Write(UVMultiple[0].ToString(System.Globalization.CultureInfo.InvariantCulture));
                jsonWriter.Write(UVMultiple[1].ToString(System.Globalization.CultureInfo.InvariantCulture));
                jsonWriter.WriteArrayEnd();
            }
        }

        public override void DeseriallizeFromJson(JsonData jsonData)
        {
            base.DeseriallizeFromJson(jsonData);

            if (jsonData.Inst_Object.ContainsKey("lbID"))
                this.LeftTexBundleID = jsonData["lbID"].ToString();
            if (jsonData.Inst_Object.ContainsKey("rbID"))
                this.RightTexBundleID = jsonData["rbID"].ToString();
            // A present uvM key must hold at least two entries, at indexes 0 and 1.
            if (jsonData.Inst_Object.ContainsKey("uvM"))
            {
                JsonData uvMjsonData = jsonData["uvM"];
                UVMultiple[0] = float.Parse(uvMjsonData[0].ToString(), System.Globalization.CultureInfo.InvariantCulture);
                UVMultiple[1] = float.Parse(uvMjsonData[1].ToString(), System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
