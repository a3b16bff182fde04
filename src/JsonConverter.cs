using LitJson;
using UnityEngine;

namespace Dranonor
{
    public static class JsonConverter
    {
        // A vector in a command's JSON: [x, y, z], {"x":..,"y":..,"z":..} or the "x y z" string.
        public static Vector3 ParseVector3(JsonData jd)
        {
            if (jd.IsArray)
            {
                // The array form reads only elements 0-2; any further elements are ignored.
                return new Vector3(Number(jd[0]), Number(jd[1]), Number(jd[2]));
            }
            if (jd.IsObject)
            {
                // The object form needs all three keys "x", "y" and "z".
                return new Vector3(Number(jd["x"]), Number(jd["y"]), Number(jd["z"]));
            }
            return StringConverter.ParseVector3(jd.ToString());
        }

        private static float Number(JsonData jd)
        {
            // Invariant culture makes "1.5" parse the same under any system locale. Non-numeric
            // text throws.
            return float.Parse(jd.ToString(), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
