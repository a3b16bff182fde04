/*
 * Holds a color, a texture bundle id and a section radius, and writes or reads them as JSON under
 * the short keys "color", "bId" and "rds".
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{

    /// <summary>
	/// 带有装饰效果Loft参数(该类仅仅为带装饰效果参数记录，注意区分Loft参数类)
	/// </summary>
    public class LoftDecorateParam
    {
        public Color Color;
        public string TexBundleID;
        public float SectionRadius;

        public LoftDecorateParam() { }

        public virtual void SerializeToJson(JsonWriter jsonWriter)
        {
            jsonWriter.WritePropertyName("color");
            jsonWriter.Write(StringConverter.ToString(Color));
            jsonWriter.WritePropertyName("bId");
            jsonWriter.Write(TexBundleID);
            jsonWriter.WritePropertyName("rds");
            // The radius is written as a string and read back with float.Parse.
            jsonWriter.Write(SectionRadius.ToString());
        }

        /// <summary>
        /// Each key is optional, and a missing key leaves the current value unchanged.
        /// </summary>
        public virtual void DeseriallizeFromJson(JsonData json)
        {
            if (json.ContainsKey("color"))
                Color = StringConverter.ParseColor(json["color"].ToString());
            if (json.ContainsKey("bId"))
                TexBundleID = json["bId"].ToString();
            if (json.ContainsKey("rds"))
                SectionRadius = float.Parse(json["rds"].ToString());
        }
    }
}
