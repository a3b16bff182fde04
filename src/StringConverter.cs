/*
 * Converts Unity vectors, quaternions, colours and DVector3 to and from text of space-separated
 * numbers. Writing formats each component with the invariant culture and an optional .NET format
 * string, so a decimal point is used whatever the machine's locale. Reading splits on the given
 * separators, parses each part as a double and casts to float where the target type needs it.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Dranonor
{
    // Vectors, rotations and colours as the scene files hold them: numbers separated by one space ("x y z").
    public static class StringConverter
    {
        /// <summary>
        /// Separate overloads let DVector3 keep double precision while float components are
        /// formatted as floats; a null format gives default formatting, e.g. Vector3(1, 2.5, -3)
        /// becomes "1 2.5 -3".
        /// </summary>
        private static string Join(string format, params double[] values)
        {
            string[] parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                parts[i] = values[i].ToString(format, CultureInfo.InvariantCulture);
            }
            return string.Join(" ", parts);
        }

        private static string Join(string format, params float[] values)
        {
            string[] parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                parts[i] = values[i].ToString(format, CultureInfo.InvariantCulture);
            }
            return string.Join(" ", parts);
        }

        public static string ToString(Vector3 v, string format = null)
        {
            return Join(format, v.x, v.y, v.z);
        }

        public static string ToString(Vector2 v, string format = null)
        {
            return Join(format, v.x, v.y);
        }

        public static string ToString(Quaternion q, string format = null)
        {
            return Join(format, q.x, q.y, q.z, q.w);
        }

        public static string ToString(Color c, string format = null)
        {
            return Join(format, c.r, c.g, c.b, c.a);
        }

        public static string ToString(DVector3 v, string format = null)
        {
            return Join(format, v.x, v.y, v.z);
        }

        // Without a separator, spaces and commas both separate (and Unity's "(x, y, z)" form reads too).
        private static double[] Numbers(string s, char[] seps)
        {
            // Outer parentheses are trimmed, and RemoveEmptyEntries makes ", " count as one break,
            // so "(1, 2, 3)" gives three parts.
            string[] parts = s.Trim().Trim('(', ')').Split(seps, StringSplitOptions.RemoveEmptyEntries);
            double[] res = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                // With the invariant culture "1.5" reads as one and a half on any locale; a part
                // that is not a number throws FormatException.
                res[i] = double.Parse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            return res;
        }

        private static readonly char[] DefaultSeps = new char[] { ' ', ',', '\t' };

        public static Vector3 ParseVector3(string s)
        {
            return ParseVector3(s, DefaultSeps);
        }

        public static Vector3 ParseVector3(string s, char sep)
        {
            return ParseVector3(s, new char[] { sep });
        }

        private static Vector3 ParseVector3(string s, char[] seps)
        {
            double[] n = Numbers(s, seps);
            // Numbers beyond the third are ignored; fewer than three throw
            // IndexOutOfRangeException.
            return new Vector3((float)n[0], (float)n[1], (float)n[2]);
        }

        // Also reads the 3-part string that Floor writes for its Vector2 values.
        public static Vector2 ParseVector2(string s)
        {
            // Only the first two numbers are used, so a third is ignored.
            double[] n = Numbers(s, DefaultSeps);
            return new Vector2((float)n[0], (float)n[1]);
        }

        public static Quaternion ParseQuaternion(string s)
        {
            double[] n = Numbers(s, DefaultSeps);
            return new Quaternion((float)n[0], (float)n[1], (float)n[2], (float)n[3]);
        }

        public static Color ParseColor(string s)
        {
            double[] n = Numbers(s, DefaultSeps);
            // Alpha defaults to 1 when the string holds only three numbers.
            return new Color((float)n[0], (float)n[1], (float)n[2], n.Length > 3 ? (float)n[3] : 1f);
        }

        public static DVector3 ParseDVector3(string s)
        {
            double[] n = Numbers(s, DefaultSeps);
            return new DVector3(n[0], n[1], n[2]);
        }
    }
}
