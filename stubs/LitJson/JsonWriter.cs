// Stand-in for LitJson.JsonWriter and JsonException (LitJson): compact JSON text, checked like LitJson's writer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LitJson
{
    public class JsonException : Exception
    {
        public JsonException(string message) : base(message)
        {
        }

        public JsonException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class JsonWriter
    {
        private class Context
        {
            public bool InArray;
            public bool InObject;
            public bool ExpectingValue;
            public int Count;
        }

        private enum Check
        {
            Value,
            Container,
            Property,
            CloseObject,
            CloseArray
        }

        private readonly StringBuilder text = new StringBuilder();
        private readonly Stack<Context> stack = new Stack<Context>();
        private Context context;
        private bool ended;

        /// <summary>
        /// Only this parameterless form exists here, writing to an internal StringBuilder read back
        /// through ToString; LitJson's JsonWriter also has constructors over a given StringBuilder
        /// or TextWriter, and a Reset method.
        /// </summary>
        public JsonWriter()
        {
            Validate = true;
            stack.Push(context = new Context());
        }

        // Callers only ever set it to false; the output is always compact.
        public bool PrettyPrint { get; set; }

        public bool Validate { get; set; }

        public override string ToString()
        {
            return text.ToString();
        }

        private void Begin(Check check)
        {
            if (!context.ExpectingValue)
            {
                context.Count++;
            }
            if (!Validate)
            {
                return;
            }
            if (ended)
            {
                throw new JsonException("A complete JSON symbol has already been written");
            }
            bool inPlace = true;
            string message = null;
            switch (check)
            {
                case Check.Value:
                    inPlace = context.InArray || (context.InObject && context.ExpectingValue);
                    message = "Can't add a value here";
                    break;
                case Check.Container:
                    inPlace = !(context.InObject && !context.ExpectingValue);
                    message = "Expected a property";
                    break;
                case Check.Property:
                    inPlace = context.InObject && !context.ExpectingValue;
                    message = "Can't add a property here";
                    break;
                case Check.CloseObject:
                    inPlace = context.InObject && !context.ExpectingValue;
                    message = "Can't close an object here";
                    break;
                case Check.CloseArray:
                    inPlace = context.InArray;
                    message = "Can't close an array here";
                    break;
            }
            if (!inPlace)
            {
                throw new JsonException(message);
            }
        }

        private void Comma()
        {
            if (!context.ExpectingValue && context.Count > 1)
            {
                text.Append(',');
            }
        }

        private void PutValue(string value)
        {
            Begin(Check.Value);
            Comma();
            text.Append(value);
            context.ExpectingValue = false;
        }

        private static string Number(string digits)
        {
            foreach (char c in digits)
            {
                if (c != '-' && !char.IsDigit(c))
                {
                    return digits;
                }
            }
            return digits + ".0";
        }

        public void Write(bool value) { PutValue(value ? "true" : "false"); }
        public void Write(int value) { PutValue(value.ToString(CultureInfo.InvariantCulture)); }
        public void Write(long value) { PutValue(value.ToString(CultureInfo.InvariantCulture)); }
        public void Write(ulong value) { PutValue(value.ToString(CultureInfo.InvariantCulture)); }
        public void Write(decimal value) { PutValue(value.ToString(CultureInfo.InvariantCulture)); }
        public void Write(double value) { PutValue(Number(value.ToString("R", CultureInfo.InvariantCulture))); }
        public void Write(float value) { PutValue(Number(value.ToString("R", CultureInfo.InvariantCulture))); }

        public void Write(string value)
        {
            PutValue(value == null ? "null" : Quote(value));
        }

        public void WritePropertyName(string name)
        {
            Begin(Check.Property);
            Comma();
            text.Append(Quote(name)).Append(':');
            context.ExpectingValue = true;
        }

        public void WriteObjectStart()
        {
            Open(false);
        }

        public void WriteArrayStart()
        {
            Open(true);
        }

        public void WriteObjectEnd()
        {
            Close(Check.CloseObject, '}');
        }

        public void WriteArrayEnd()
        {
            Close(Check.CloseArray, ']');
        }

        private void Open(bool array)
        {
            Begin(Check.Container);
            Comma();
            text.Append(array ? '[' : '{');
            stack.Push(context = new Context { InArray = array, InObject = !array });
        }

        private void Close(Check check, char bracket)
        {
            Begin(check);
            text.Append(bracket);
            stack.Pop();
            context = stack.Peek();
            context.ExpectingValue = false;
            ended = stack.Count == 1;
        }

        // Escapes as LitJson does: the usual backslash escapes, and \uXXXX for control and non-ASCII characters.
        private static string Quote(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length + 2);
            sb.Append('"');
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c >= ' ' && c <= '~')
                        {
                            sb.Append(c);
                        }
                        else
                        {
                            sb.Append("\\u").Append(((int)c).ToString("X4"));
                        }
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }
}
