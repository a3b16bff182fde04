// Stand-in for LitJson.JsonMapper (LitJson): ToObject(string) reads a JsonData tree, the parsing handed to Newtonsoft.Json.
using System.IO;
using System.Numerics;
using Newtonsoft.Json;

namespace LitJson
{
    public static class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            // A null string is read here as empty text and gives an untyped JsonData, while
            // LitJson passes it to a StringReader, which throws ArgumentNullException.
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json ?? string.Empty)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                try
                {
                    // Like LitJson, empty input gives an untyped JsonData and text after the first value is ignored.
                    return Next(reader) ? ReadValue(reader) : new JsonData();
                }
                catch (JsonReaderException e)
                {
                    throw new JsonException("Invalid JSON text: " + e.Message, e);
                }
            }
        }

        private static bool Next(JsonTextReader reader)
        {
            while (reader.Read())
            {
                if (reader.TokenType != JsonToken.Comment)
                {
                    return true;
                }
            }
            return false;
        }

        private static JsonData ReadValue(JsonTextReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                {
                    JsonData data = new JsonData();
                    data.SetJsonType(JsonType.Object);
                    while (Next(reader) && reader.TokenType == JsonToken.PropertyName)
                    {
                        string key = (string)reader.Value;
                        Expect(reader);
                        data[key] = ReadValue(reader);
                    }
                    return data;
                }
                case JsonToken.StartArray:
                {
                    JsonData data = new JsonData();
                    data.SetJsonType(JsonType.Array);
                    while (Expect(reader) && reader.TokenType != JsonToken.EndArray)
                    {
                        data.Add(ReadValue(reader));
                    }
                    return data;
                }
                case JsonToken.Integer:
                    if (reader.Value is BigInteger big)
                    {
                        return new JsonData((double)big);
                    }
                    long number = (long)reader.Value;
                    return number >= int.MinValue && number <= int.MaxValue ? new JsonData((int)number) : new JsonData(number);
                case JsonToken.Float:
                    return new JsonData((double)reader.Value);
                case JsonToken.String:
                    return new JsonData((string)reader.Value);
                case JsonToken.Boolean:
                    return new JsonData((bool)reader.Value);
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return null;
                default:
                    throw new JsonException("Invalid token '" + reader.TokenType + "' in input string");
            }
        }

        private static bool Expect(JsonTextReader reader)
        {
            if (!Next(reader))
            {
                throw new JsonException("Input doesn't evaluate to proper JSON text");
            }
            return true;
        }
    }
}
