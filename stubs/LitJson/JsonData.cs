// Stand-in for LitJson.JsonData and JsonType (LitJson, the project's fork with public Inst_Object and float support).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace LitJson
{
    public enum JsonType
    {
        None,
        Object,
        Array,
        String,
        Int,
        Long,
        Double,
        Boolean
    }

    public class JsonData : IEquatable<JsonData>
    {
        private JsonType type;
        private OrderedDictionary<string, JsonData> obj;
        private List<JsonData> arr;
        private string str;
        private long num;
        private double dbl;
        private bool flag;

        public JsonData()
        {
        }

        public JsonData(bool value)
        {
            type = JsonType.Boolean;
            flag = value;
        }

        public JsonData(int value)
        {
            type = JsonType.Int;
            num = value;
        }

        public JsonData(long value)
        {
            type = JsonType.Long;
            num = value;
        }

        public JsonData(double value)
        {
            type = JsonType.Double;
            dbl = value;
        }

        // The fork keeps a float as the double that has the float's shortest text (0.1f -> 0.1).
        public JsonData(float value) : this(double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture))
        {
        }

        public JsonData(string value)
        {
            type = JsonType.String;
            str = value;
        }

        public JsonData(object value)
        {
            switch (value)
            {
                case bool b: type = JsonType.Boolean; flag = b; break;
                case int i: type = JsonType.Int; num = i; break;
                case long l: type = JsonType.Long; num = l; break;
                case double d: type = JsonType.Double; dbl = d; break;
                case float f: type = JsonType.Double; dbl = new JsonData(f).dbl; break;
                case string s: type = JsonType.String; str = s; break;
                default: throw new ArgumentException("Unable to wrap the given object with JsonData");
            }
        }

        public IDictionary<string, JsonData> Inst_Object
        {
            get { return obj; }
        }

        public bool IsArray { get { return type == JsonType.Array; } }
        public bool IsObject { get { return type == JsonType.Object; } }
        public bool IsString { get { return type == JsonType.String; } }
        public bool IsInt { get { return type == JsonType.Int; } }
        public bool IsLong { get { return type == JsonType.Long; } }
        public bool IsDouble { get { return type == JsonType.Double; } }
        public bool IsBoolean { get { return type == JsonType.Boolean; } }

        public int Count
        {
            get
            {
                if (type == JsonType.Array)
                {
                    return arr.Count;
                }
                if (type == JsonType.Object)
                {
                    return obj.Count;
                }
                throw new InvalidOperationException("The JsonData instance has to be initialized first");
            }
        }

        public ICollection<string> Keys
        {
            get { return EnsureObject().Keys; }
        }

        public JsonData this[string key]
        {
            get { return EnsureObject()[key]; }
            set { EnsureObject()[key] = value; }
        }

        public JsonData this[int index]
        {
            get
            {
                if (type == JsonType.Object)
                {
                    return obj.GetAt(index).Value;
                }
                return EnsureArray()[index];
            }
            set
            {
                if (type == JsonType.Object)
                {
                    obj.SetAt(index, value);
                }
                else
                {
                    EnsureArray()[index] = value;
                }
            }
        }

        public bool ContainsKey(string key)
        {
            return EnsureObject().ContainsKey(key);
        }

        public int Add(object value)
        {
            List<JsonData> list = EnsureArray();
            list.Add(value == null ? null : value as JsonData ?? new JsonData(value));
            return list.Count - 1;
        }

        public bool Remove(object item)
        {
            if (type == JsonType.Object)
            {
                return obj.Remove((string)item);
            }
            if (type == JsonType.Array)
            {
                return arr.Remove(item == null ? null : item as JsonData ?? new JsonData(item));
            }
            throw new InvalidOperationException("Instance of JsonData is not a collection");
        }

        public void Clear()
        {
            if (type == JsonType.Object)
            {
                obj.Clear();
            }
            else if (type == JsonType.Array)
            {
                arr.Clear();
            }
        }

        public JsonType GetJsonType()
        {
            return type;
        }

        public void SetJsonType(JsonType newType)
        {
            if (type == newType)
            {
                return;
            }
            obj = newType == JsonType.Object ? new OrderedDictionary<string, JsonData>() : null;
            arr = newType == JsonType.Array ? new List<JsonData>() : null;
            str = null;
            num = 0;
            dbl = 0;
            flag = false;
            type = newType;
        }

        private OrderedDictionary<string, JsonData> EnsureObject()
        {
            if (type == JsonType.None)
            {
                SetJsonType(JsonType.Object);
            }
            if (type != JsonType.Object)
            {
                throw new InvalidOperationException("Instance of JsonData is not a dictionary");
            }
            return obj;
        }

        private List<JsonData> EnsureArray()
        {
            if (type == JsonType.None)
            {
                SetJsonType(JsonType.Array);
            }
            if (type != JsonType.Array)
            {
                throw new InvalidOperationException("Instance of JsonData is not a list");
            }
            return arr;
        }

        public string ToJson()
        {
            if (type == JsonType.None)
            {
                return string.Empty;
            }
            JsonWriter writer = new JsonWriter();
            writer.Validate = false;
            WriteTo(writer);
            return writer.ToString();
        }

        public void ToJson(JsonWriter writer)
        {
            WriteTo(writer);
        }

        private void WriteTo(JsonWriter writer)
        {
            switch (type)
            {
                case JsonType.Object:
                    writer.WriteObjectStart();
                    foreach (KeyValuePair<string, JsonData> kv in obj)
                    {
                        writer.WritePropertyName(kv.Key);
                        WriteItem(writer, kv.Value);
                    }
                    writer.WriteObjectEnd();
                    break;
                case JsonType.Array:
                    writer.WriteArrayStart();
                    foreach (JsonData item in arr)
                    {
                        WriteItem(writer, item);
                    }
                    writer.WriteArrayEnd();
                    break;
                case JsonType.String: writer.Write(str); break;
                case JsonType.Int: writer.Write((int)num); break;
                case JsonType.Long: writer.Write(num); break;
                case JsonType.Double: writer.Write(dbl); break;
                case JsonType.Boolean: writer.Write(flag); break;
            }
        }

        private static void WriteItem(JsonWriter writer, JsonData item)
        {
            // LitJson leaves a broken document for an untyped child; here it is written as null.
            if (item == null || item.type == JsonType.None)
            {
                writer.Write((string)null);
            }
            else
            {
                item.WriteTo(writer);
            }
        }

        /// <summary>
        /// A double prints with the invariant culture here, while LitJson's ToString uses the
        /// current culture; Session sets the culture to invariant, so both print the same.
        /// </summary>
        public override string ToString()
        {
            switch (type)
            {
                case JsonType.Object: return "JsonData object";
                case JsonType.Array: return "JsonData array";
                case JsonType.String: return str;
                case JsonType.Int:
                case JsonType.Long: return num.ToString(CultureInfo.InvariantCulture);
                case JsonType.Double: return dbl.ToString(CultureInfo.InvariantCulture);
                case JsonType.Boolean: return flag.ToString();
                default: return "Uninitialized JsonData";
            }
        }

        public bool Equals(JsonData other)
        {
            if (other == null)
            {
                return false;
            }
            bool integral = (type == JsonType.Int || type == JsonType.Long) && (other.type == JsonType.Int || other.type == JsonType.Long);
            if (other.type != type && !integral)
            {
                return false;
            }
            switch (type)
            {
                case JsonType.None: return true;
                case JsonType.Object: return obj == other.obj;
                case JsonType.Array: return arr == other.arr;
                case JsonType.String: return str == other.str;
                case JsonType.Double: return dbl == other.dbl;
                case JsonType.Boolean: return flag == other.flag;
                default: return num == other.num;
            }
        }

        private static InvalidCastException CastError(string what)
        {
            return new InvalidCastException("Instance of JsonData doesn't hold " + what);
        }

        public static implicit operator JsonData(bool value) { return new JsonData(value); }
        public static implicit operator JsonData(int value) { return new JsonData(value); }
        public static implicit operator JsonData(long value) { return new JsonData(value); }
        public static implicit operator JsonData(double value) { return new JsonData(value); }
        public static implicit operator JsonData(float value) { return new JsonData(value); }
        public static implicit operator JsonData(string value) { return new JsonData(value); }

        public static explicit operator bool(JsonData data)
        {
            if (data.type != JsonType.Boolean)
            {
                throw CastError("a boolean");
            }
            return data.flag;
        }

        public static explicit operator int(JsonData data)
        {
            if (data.type != JsonType.Int)
            {
                throw CastError("an int");
            }
            return (int)data.num;
        }

        public static explicit operator long(JsonData data)
        {
            if (data.type != JsonType.Int && data.type != JsonType.Long)
            {
                throw CastError("a long");
            }
            return data.num;
        }

        public static explicit operator double(JsonData data)
        {
            if (data.type != JsonType.Double)
            {
                throw CastError("a double");
            }
            return data.dbl;
        }

        public static explicit operator float(JsonData data)
        {
            if (data.type == JsonType.Double)
            {
                return (float)data.dbl;
            }
            if (data.type == JsonType.Int || data.type == JsonType.Long)
            {
                return data.num;
            }
            throw CastError("a float");
        }

        public static explicit operator string(JsonData data)
        {
            if (data.type != JsonType.String)
            {
                throw CastError("a string");
            }
            return data.str;
        }
    }
}
