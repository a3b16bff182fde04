/*
 * Helpers shared across the program: reading, writing and deleting values along a slash path
 * through mixed graphs of dictionaries, lists, LitJson JsonData and reflected members; turning
 * JsonData into plain .NET values and writing objects out as JSON; loose comparison and cloning of
 * such values; and small list, vector, floor-plan and UI helpers. The path methods share GetStep
 * and SetStep, which choose per step by the runtime type of the current node, and
 * SetPropertyByPath reads back through GetStep what SetStep just created. ToJsonData and ConvertTo
 * go through ToJson and GetValueByJsonData, so any value WriteJson handles can be stored in
 * JsonData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using LitJson;
using UnityEngine;

namespace Dranonor
{
    public static class Util
    {
        /// <summary>
        /// Name-to-type table, built on the first call of GetTypeBuffer.
        /// </summary>
        private static Dictionary<string, Type> typeBuffer;

        // Paths are "/"-separated steps through dictionaries, lists, JsonData and members of objects.
        // With useNamePath the path may also use "\" as ConfigManager.ParsePath does.
        private static string[] SplitPath(string path, bool useNamePath)
        {
            if (string.IsNullOrEmpty(path))
            {
                return new string[0];
            }
            // Example: "a/b\c" gives a, b, c with useNamePath and "a", "b\c" without; an empty
            // path gives no steps, so GetPropertyByPath returns obj itself.
            return useNamePath ? path.Split('/', '\\') : path.Split('/');
        }

        /// <summary>
        /// Looks for a non-indexer property or a field by exact name in each class from the most
        /// derived up, a property winning over a field of the same class; per-class declared-only
        /// lookups are needed because private members of base classes are not found through the
        /// derived type.
        /// </summary>
        private static MemberInfo FindMember(Type type, string name)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0)
                {
                    return p;
                }
                FieldInfo f = t.GetField(name, flags | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f;
                }
            }
            // Only when no exact match exists anywhere does a case-insensitive search run, e.g.
            // key "name" finding a property "Name".
            if (type.GetProperty(name, flags | BindingFlags.IgnoreCase) is PropertyInfo pi && pi.GetIndexParameters().Length == 0)
            {
                return pi;
            }
            return type.GetField(name, flags | BindingFlags.IgnoreCase);
        }

        /// <summary>
        /// One path step on node obj; a missing key, an index out of range or not a number, an
        /// unknown member or a write-only property all give null, so a path lookup just stops.
        /// </summary>
        private static object GetStep(object obj, string key)
        {
            if (obj == null)
            {
                return null;
            }
            // JsonData is tested first because it implements the collection interfaces as well.
            if (obj is JsonData jd)
            {
                if (jd.IsArray)
                {
                    int i;
                    // Example: key "2" on a three-element array gives the last element; "3" or "x"
                    // gives null.
                    return int.TryParse(key, out i) && i >= 0 && i < jd.Count ? jd[i] : null;
                }
                return jd.IsObject && jd.ContainsKey(key) ? jd[key] : null;
            }
            if (obj is IDictionary dict)
            {
                return dict.Contains(key) ? dict[key] : null;
            }
            if (obj is IList list)
            {
                int i;
                return int.TryParse(key, out i) && i >= 0 && i < list.Count ? list[i] : null;
            }
            MemberInfo m = FindMember(obj.GetType(), key);
            if (m is PropertyInfo prop)
            {
                return prop.CanRead ? prop.GetValue(obj, null) : null;
            }
            if (m is FieldInfo field)
            {
                return field.GetValue(obj);
            }
            return null;
        }

        /// <summary>
        /// Fits a value to a reflected member's type; null and values already of that type pass
        /// unchanged.
        /// </summary>
        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            // Scalar JsonData is unwrapped first, so the tests below see a string, bool or number.
            if (value is JsonData jd && !jd.IsArray && !jd.IsObject)
            {
                value = GetValueByJsonData(jd);
            }
            if (type.IsEnum)
            {
                // Names parse case-insensitively, e.g. "screen" gives PlacemarkType.Screen;
                // numbers go through Enum.ToObject.
                return value is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, value);
            }
            if (type == typeof(string))
            {
                return value.ToString();
            }
            // Strings for Color and Vector3 are read in the scene-file form through
            // StringConverter.
            if (type == typeof(Color) && value is string cs)
            {
                return StringConverter.ParseColor(cs);
            }
            if (type == typeof(Vector3) && value is string vs)
            {
                return StringConverter.ParseVector3(vs);
            }
            if (value is IConvertible)
            {
                // Numbers and numeric strings convert with the invariant culture: "2.5" to float
                // gives 2.5, int 3 to double gives 3.0; a string that is no number throws.
                return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            // Anything else is returned unconverted and the reflection setter decides.
            return value;
        }

        /// <summary>
        /// The writing counterpart of GetStep; here a bad list index throws from int.Parse or the
        /// indexer instead of giving null.
        /// </summary>
        private static void SetStep(object obj, string key, object value)
        {
            if (obj is JsonData jd)
            {
                // Values stored into JsonData are turned into JsonData first.
                JsonData v = value as JsonData ?? ToJsonData(value);
                if (jd.IsArray)
                {
                    jd[int.Parse(key)] = v;
                }
                else
                {
                    jd[key] = v;
                }
            }
            else if (obj is IDictionary dict)
            {
                dict[key] = value;
            }
            else if (obj is IList list)
            {
                list[int.Parse(key)] = value;
            }
            else
            {
                // A property without a setter ends at the warning, just like a missing member.
                MemberInfo m = FindMember(obj.GetType(), key);
                if (m is PropertyInfo prop && prop.CanWrite)
                {
                    prop.SetValue(obj, ConvertTo(value, prop.PropertyType), null);
                }
                else if (m is FieldInfo field)
                {
                    field.SetValue(obj, ConvertTo(value, field.FieldType));
                }
                else
                {
                    Debug.LogWarning("SetPropertyByPath: no member " + key + " in " + obj.GetType().Name);
                }
            }
        }

        private static JsonData ToJsonData(object value)
        {
            if (value == null)
            {
                return null;
            }
            // The value is written as the only element of an array and element 0 of the parsed
            // result is returned, so scalars and containers take the same route.
            return JsonMapper.ToObject(ToJson(new List<object> { value }))[0];
        }

        /// <summary>
        /// Returns null as soon as a step finds nothing, so a stored null and a missing key look
        /// alike.
        /// </summary>
        public static object GetPropertyByPath(object obj, string path, bool useNamePath = true)
        {
            object cur = obj;
            foreach (string key in SplitPath(path, useNamePath))
            {
                cur = GetStep(cur, key);
                if (cur == null)
                {
                    return null;
                }
            }
            return cur;
        }

        // Missing steps on the way are created as Dictionary<string, object>.
        public static void SetPropertyByPath(object obj, string path, object value, bool useNamePath = true)
        {
            string[] keys = SplitPath(path, useNamePath);
            if (obj == null || keys.Length == 0)
            {
                return;
            }
            // chain[i] is the node in which keys[i] is looked up; chain[0] is obj.
            object[] chain = new object[keys.Length];
            chain[0] = obj;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                object next = GetStep(chain[i], keys[i]);
                if (next == null)
                {
                    next = new Dictionary<string, object>();
                    SetStep(chain[i], keys[i], next);
                    // Read back after the write: in a JsonData parent SetStep stored a converted
                    // copy, and the next steps must go into that copy rather than the unused
                    // dictionary.
                    next = GetStep(chain[i], keys[i]) ?? next;
                }
                chain[i + 1] = next;
            }
            SetStep(chain[keys.Length - 1], keys[keys.Length - 1], value);
            // GetStep returns structs as boxed copies, so each changed struct is stored back into
            // its parent, innermost first. Example: on a GameObject, "transform/position/x" sets x
            // on a boxed copy of position, which is then assigned back to transform.position.
            for (int i = keys.Length - 2; i >= 0; i--)
            {
                if (chain[i + 1].GetType().IsValueType)
                {
                    SetStep(chain[i], keys[i], chain[i + 1]);
                }
            }
        }

        /// <summary>
        /// Removes a JsonData object key or dictionary entry, removes a list element by index
        /// (later ones shift down), or sets a member of a plain object to null; a missing step on
        /// the way makes it do nothing, and JsonData arrays are left as they are.
        /// </summary>
        public static void DelPropertyByPath(object obj, string path, bool useNamePath = true)
        {
            string[] keys = SplitPath(path, useNamePath);
            if (keys.Length == 0)
            {
                return;
            }
            object cur = obj;
            for (int i = 0; i < keys.Length - 1 && cur != null; i++)
            {
                cur = GetStep(cur, keys[i]);
            }
            string last = keys[keys.Length - 1];
            if (cur is JsonData jd)
            {
                if (jd.IsObject)
                {
                    jd.Remove(last);
                }
            }
            else if (cur is IDictionary dict)
            {
                dict.Remove(last);
            }
            else if (cur is IList list)
            {
                int i;
                if (int.TryParse(last, out i) && i >= 0 && i < list.Count)
                {
                    list.RemoveAt(i);
                }
            }
            else if (cur != null)
            {
                SetStep(cur, last, null);
            }
        }

        public static Type GetTypeBuffer(string name)
        {
            if (typeBuffer == null)
            {
                typeBuffer = new Dictionary<string, Type>
                {
                    { "string", typeof(string) },
                    { "int", typeof(int) },
                    { "long", typeof(long) },
                    { "bool", typeof(bool) },
                    { "float", typeof(float) },
                    { "double", typeof(double) },
                    { "object", typeof(object) },
                    { "List<float>", typeof(List<float>) },
                    { "List<object>", typeof(List<object>) },
                    { "List<string>", typeof(List<string>) },
                    { "JsonData", typeof(JsonData) },
                    { "Func<object,bool>", typeof(Func<object, bool>) },
                    { "KeyValuePair<string,object>", typeof(KeyValuePair<string, object>) },
                    { "KeyValuePair<string,string>", typeof(KeyValuePair<string, string>) },
                    { "Dictionary<string,string>", typeof(Dictionary<string, string>) },
                    { "Dictionary<string,object>", typeof(Dictionary<string, object>) },
                    { "BaseObject", typeof(BaseObject) },
                    { "GameObject", typeof(GameObject) },
                    { "Placemark", typeof(Placemark) },
                };
            }
            Type t;
            // Spaces are removed before the lookup, so "Dictionary<string, object>" matches;
            // unknown names give null.
            return typeBuffer.TryGetValue(name.Replace(" ", string.Empty), out t) ? t : null;
        }

        /// <summary>
        /// True when obj is of the named type or derives from it; false for null or an unknown
        /// name.
        /// </summary>
        public static bool IsSubclassOfByTypeBuffer(object obj, string name)
        {
            Type t = GetTypeBuffer(name);
            return obj != null && t != null && t.IsInstanceOfType(obj);
        }

        // Scalars become string/bool/int/long/double. With deep, arrays become List<object> and objects
        // Dictionary<string, object> (or, with objectAsPair, a one-key object a KeyValuePair<string, object>).
        public static object GetValueByJsonData(JsonData jd, bool objectAsPair = false, bool deep = false)
        {
            if (jd == null)
            {
                return null;
            }
            if (jd.IsString)
            {
                return (string)jd;
            }
            if (jd.IsBoolean)
            {
                return (bool)jd;
            }
            if (jd.IsInt)
            {
                return (int)jd;
            }
            if (jd.IsLong)
            {
                return (long)jd;
            }
            if (jd.IsDouble)
            {
                return (double)jd;
            }
            // Arrays and objects come back as the same JsonData unless deep is set.
            if (!deep)
            {
                return jd;
            }
            if (jd.IsArray)
            {
                List<object> list = new List<object>();
                for (int i = 0; i < jd.Count; i++)
                {
                    list.Add(GetValueByJsonData(jd[i], objectAsPair, true));
                }
                return list;
            }
            // Example with objectAsPair: {"k": 1} becomes KeyValuePair("k", 1), while {"a": 1,
            // "b": 2} still becomes a dictionary; the loop returns on its only entry.
            if (objectAsPair && jd.Count == 1)
            {
                foreach (KeyValuePair<string, JsonData> kv in jd.Inst_Object)
                {
                    return new KeyValuePair<string, object>(kv.Key, GetValueByJsonData(kv.Value, objectAsPair, true));
                }
            }
            Dictionary<string, object> dict = new Dictionary<string, object>();
            foreach (KeyValuePair<string, JsonData> kv in jd.Inst_Object)
            {
                dict[kv.Key] = GetValueByJsonData(kv.Value, objectAsPair, true);
            }
            return dict;
        }

        /// <summary>
        /// PrettyPrint is on only when oneLine is false.
        /// </summary>
        public static string ToJson(object obj, bool oneLine = true)
        {
            JsonWriter writer = new JsonWriter();
            writer.PrettyPrint = !oneLine;
            WriteJson(writer, obj);
            return writer.ToString();
        }

        /// <summary>
        /// Order matters: string is tested before IEnumerable, dictionaries and KeyValuePair before
        /// IEnumerable, and BaseObject before UnityEngine.Object, so each value takes its most
        /// specific branch.
        /// </summary>
        private static void WriteJson(JsonWriter w, object v)
        {
            if (v == null)
            {
                w.Write((string)null);
            }
            else if (v is string s)
            {
                w.Write(s);
            }
            else if (v is bool b)
            {
                w.Write(b);
            }
            else if (v is int || v is short || v is byte || v is Enum)
            {
                // Enums are written as their integer value; short and byte widen to int.
                w.Write(System.Convert.ToInt32(v));
            }
            else if (v is long l)
            {
                w.Write(l);
            }
            else if (v is float || v is double || v is decimal)
            {
                w.Write(System.Convert.ToDouble(v));
            }
            else if (v is Vector3 v3)
            {
                // Vectors, quaternions and colours become strings in StringConverter's form, e.g.
                // Vector3(1,2,3) as "1 2 3", which ConvertTo reads back for Vector3 and Color.
                w.Write(StringConverter.ToString(v3));
            }
            else if (v is Vector2 v2)
            {
                w.Write(StringConverter.ToString(v2));
            }
            else if (v is Quaternion q)
            {
                w.Write(StringConverter.ToString(q));
            }
            else if (v is Color c)
            {
                w.Write(StringConverter.ToString(c));
            }
            else if (v is JsonData jd)
            {
                // JsonData is first turned into plain values, so its nested arrays and objects are
                // rewritten by the branches below.
                WriteJson(w, GetValueByJsonData(jd, false, true));
            }
            else if (v is Delegate)
            {
                w.Write(v.GetHashCode().ToString());
            }
            else if (v is BaseObject bo)
            {
                // A BaseObject is written as its ID and any other Unity object as its name, so
                // scene objects are referenced, not serialised.
                w.Write(bo.ID);
            }
            else if (v is UnityEngine.Object uo)
            {
                w.Write(uo.name);
            }
            else if (v is IDictionary dict)
            {
                w.WriteObjectStart();
                foreach (DictionaryEntry e in dict)
                {
                    w.WritePropertyName(e.Key.ToString());
                    WriteJson(w, e.Value);
                }
                w.WriteObjectEnd();
            }
            else if (v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
            {
                w.WriteObjectStart();
                // A KeyValuePair is written as a one-key object, the form GetValueByJsonData reads
                // back with objectAsPair.
                w.WritePropertyName(v.GetType().GetProperty("Key").GetValue(v, null).ToString());
                WriteJson(w, v.GetType().GetProperty("Value").GetValue(v, null));
                w.WriteObjectEnd();
            }
            else if (v is IEnumerable en)
            {
                w.WriteArrayStart();
                foreach (object item in en)
                {
                    WriteJson(w, item);
                }
                w.WriteArrayEnd();
            }
            else
            {
                // Anything else, including plain classes, is written as its ToString text.
                w.Write(v.ToString());
            }
        }

        // Containers are copied (dictionaries and lists with their values cloned); objects of the scene
        // (BaseObject, GameObject ...) are shared, not duplicated.
        public static object CloneObject(object obj)
        {
            if (obj is JsonData jd)
            {
                // JsonData is deep-copied by a JSON round trip.
                return JsonMapper.ToObject(jd.ToJson());
            }
            if (obj is IDictionary dict)
            {
                // The copy is made as the same concrete type, which needs a public parameterless
                // constructor; keys are shared, values cloned.
                IDictionary copy = (IDictionary)Activator.CreateInstance(obj.GetType());
                foreach (DictionaryEntry e in dict)
                {
                    copy[e.Key] = CloneObject(e.Value);
                }
                return copy;
            }
            // Only generic lists are copied item by item; arrays get Array.Clone, a shallow copy
            // whose elements are shared.
            if (obj is IList list && obj.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(obj.GetType());
                foreach (object item in list)
                {
                    copy.Add(CloneObject(item));
                }
                return copy;
            }
            if (obj is Array arr)
            {
                return arr.Clone();
            }
            // Everything else, strings, numbers and scene objects included, is returned as it is.
            return obj;
        }

        /// <summary>
        /// Values from from overwrite those in to for equal keys; nothing is cloned.
        /// </summary>
        public static void CombineDictionary(Dictionary<string, object> to, Dictionary<string, object> from)
        {
            if (to == null || from == null)
            {
                return;
            }
            foreach (KeyValuePair<string, object> kv in from)
            {
                to[kv.Key] = kv.Value;
            }
        }

        /// <summary>
        /// Loose equality: JsonData containers compare by JSON text, scalars are unwrapped, numbers
        /// compare as double, and anything against a string compares by text. Example: int 1 and
        /// double 1.0 are the same, and so are 5 and "5".
        /// </summary>
        public static bool IsSame(object a, object b)
        {
            if (a == null || b == null)
            {
                return a == null && b == null;
            }
            if (a is JsonData ja)
            {
                if (b is JsonData jbo && (ja.IsArray || ja.IsObject))
                {
                    return ReferenceEquals(ja, jbo) || ja.ToJson() == jbo.ToJson();
                }
                a = GetValueByJsonData(ja, false, true);
            }
            if (b is JsonData jb)
            {
                b = GetValueByJsonData(jb, false, true);
            }
            if (a.Equals(b))
            {
                return true;
            }
            if (IsNumber(a) && IsNumber(b))
            {
                return System.Convert.ToDouble(a) == System.Convert.ToDouble(b);
            }
            if (a is string || b is string)
            {
                return a.ToString() == b.ToString();
            }
            return false;
        }

        private static bool IsNumber(object v)
        {
            return v is int || v is long || v is float || v is double || v is short || v is byte || v is decimal;
        }

        /// <summary>
        /// Two nulls count as the same, null against a list does not; items are compared in order
        /// with the default comparer.
        /// </summary>
        public static bool IsSameList<T>(List<T> a, List<T> b)
        {
            if (a == null || b == null || a.Count != b.Count)
            {
                return a == b;
            }
            for (int i = 0; i < a.Count; i++)
            {
                if (!EqualityComparer<T>.Default.Equals(a[i], b[i]))
                {
                    return false;
                }
            }
            return true;
        }

        // Both lists, each item once.
        public static List<T> MergeList<T>(List<T> a, List<T> b)
        {
            // Order is kept, a's items first and then b's new ones; duplicates within a list also
            // collapse, e.g. [1,2,2] and [2,3] give [1,2,3].
            List<T> res = new List<T>();
            MergeList(a, ref res);
            MergeList(b, ref res);
            return res;
        }

        /// <summary>
        /// to is created when null, which is why it is passed by ref.
        /// </summary>
        public static void MergeList<T>(List<T> from, ref List<T> to)
        {
            if (to == null)
            {
                to = new List<T>();
            }
            if (from == null)
            {
                return;
            }
            for (int i = 0; i < from.Count; i++)
            {
                if (!to.Contains(from[i]))
                {
                    to.Add(from[i]);
                }
            }
        }

        // The point on the line from refPos at the nearest multiple of 45 degrees (Shift angle lock).
        public static Vector3 GetFixedAnglePosition(Vector3 pos, Vector3 refPos)
        {
            Vector3 d = pos - refPos;
            d.y = 0;
            // A point horizontally on refPos has no direction and is returned unchanged.
            if (d.sqrMagnitude < 1e-12f)
            {
                return pos;
            }
            // Example: refPos at the origin, pos (2,0,1): atan2 gives 26.6 degrees, which rounds
            // to 45; dir is (0.707,0,0.707), the dot product 2.121, and the result (1.5,0,1.5).
            float angle = Mathf.Round(Mathf.Atan2(d.z, d.x) / (Mathf.PI / 4)) * (Mathf.PI / 4);
            Vector3 dir = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
            // A projection onto the locked direction, not a rotation, so the distance shrinks by
            // the cosine of the angle removed; y comes from pos unchanged.
            Vector3 res = refPos + dir * Vector3.Dot(d, dir);
            res.y = pos.y;
            return res;
        }

        public static bool IsFloat3ApproximatelyEqual(float a, float b)
        {
            // Absolute tolerance 0.001: 1.0004 and 1.0 count as equal, 1.002 and 1.0 do not.
            return Mathf.Abs(a - b) < 1e-3f;
        }

        public static bool IsVector3ApproximatelyEqual(Vector3 a, Vector3 b)
        {
            return IsFloat3ApproximatelyEqual(a.x, b.x) && IsFloat3ApproximatelyEqual(a.y, b.y) && IsFloat3ApproximatelyEqual(a.z, b.z);
        }

        public static void SetVector3Value(ref Vector3 src, ref Vector3 dst)
        {
            dst.x = src.x;
            dst.y = src.y;
            dst.z = src.z;
        }

        public static void KeepLocalYAxisIsZero(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            // Only the local y in the parent's space is zeroed; x and z are kept.
            Vector3 p = go.transform.localPosition;
            p.y = 0;
            go.transform.localPosition = p;
        }

        // The floor plan that holds obj (obj itself when it is one).
        public static FloorPlan GetFloorPlan(BaseObject obj)
        {
            // Walks ParentObject links up from obj itself; null when obj is null or no floor plan
            // lies on the way.
            for (BaseObject o = obj; o != null; o = o.ParentObject)
            {
                if (o is FloorPlan plan)
                {
                    return plan;
                }
            }
            return null;
        }

        public static FloorPlan GetFloorPlanFromParent(BaseObject obj)
        {
            return GetFloorPlan(obj);
        }

        // Custom textures are kept per user as BundleLibrary.DownloadCustomTexture names them.
        public static string GetCustomTexBundleId(string id)
        {
            // Only the text after the last "/" is kept, e.g. "a/b/tex.png" gives "tex.png"; an id
            // without "/" is used whole because LastIndexOf gives -1.
            string fileName = id.Substring(id.LastIndexOf("/") + 1);
            return string.Format("userimage/{0}/CustomTexture/{1}", UserInfo.userID, fileName);
        }

        private static Canvas wallTextCanvas;

        // One screen-space canvas holds the wall length labels (Wall.UpdateLenTextPos places them in screen units).
        public static Canvas GetWallTextCanvas()
        {
            // Created on first use and again if the canvas was destroyed, since Unity's == null is
            // true for destroyed objects.
            if (wallTextCanvas == null)
            {
                GameObject go = new GameObject("WallTextCanvas", typeof(RectTransform));
                wallTextCanvas = go.AddComponent<Canvas>();
                wallTextCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
            }
            return wallTextCanvas;
        }

        public static string RemoveNewLine(string str)
        {
            // Removes every CR and LF, not only trailing ones, then trims surrounding whitespace;
            // null stays null.
            return str == null ? null : str.Replace("\r", string.Empty).Replace("\n", string.Empty).Trim();
        }
    }
}
