// The game's JSON object (CustomDataTypes.JSON): fields read by name; parses and writes JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace CustomDataTypes
{
    // Objects are JSON, arrays List<object>, numbers long or double
    public class JSON
    {
        public Dictionary<string, object> fields = new Dictionary<string, object>();

        public string serialized
        {
            get
            {
                var sb = new StringBuilder();
                Write(sb, this);
                return sb.ToString();
            }
            set
            {
                JSON json = null;
                try
                {
                    int i = 0;
                    json = Read(value, ref i) as JSON;
                    if (SkipSpace(value, ref i) < value.Length) json = null;
                }
                catch (Exception)
                {
                }
                fields = json != null ? json.fields : new Dictionary<string, object>();
            }
        }

        public object this[string fieldName]
        {
            get { return fields.TryGetValue(fieldName, out object value) ? value : null; }
            set { fields[fieldName] = value; }
        }

        public string ToString(string fieldName)
        {
            return Text(this[fieldName]);
        }

        public int ToInt(string fieldName)
        {
            int.TryParse(ToString(fieldName), NumberStyles.Integer, CultureInfo.InvariantCulture, out int result);
            if (this[fieldName] is double d) result = (int)Math.Round(d);
            return result;
        }

        public bool ToBoolean(string fieldName)
        {
            string value = ToString(fieldName).ToLowerInvariant();
            return value == "true" || value == "1";
        }

        public JSON ToJSON(string fieldName)
        {
            return this[fieldName] as JSON ?? new JSON();
        }

        public JSON[] ToArray(string fieldName)
        {
            return ToArray<JSON>(fieldName);
        }

        public T[] ToArray<T>(string fieldName)
        {
            var result = new List<T>();
            if (this[fieldName] is List<object> list)
            {
                foreach (object item in list)
                {
                    if (item is T t) result.Add(t);
                    else if (typeof(T) == typeof(string) && item != null) result.Add((T)(object)Text(item));
                }
            }
            return result.ToArray();
        }

        // A string as it is, anything else as JSON text
        private static string Text(object value)
        {
            if (value == null) return string.Empty;
            if (value is string s) return s;

            var sb = new StringBuilder();
            Write(sb, value);
            return sb.ToString();
        }

        private static int SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
            return i;
        }

        private static object Read(string s, ref int i)
        {
            char c = s[SkipSpace(s, ref i)];
            if (c == '{' || c == '[')
            {
                var json = new JSON();
                var list = new List<object>();
                char end = c == '{' ? '}' : ']';
                i++;
                while (s[SkipSpace(s, ref i)] != end)
                {
                    if (c == '{')
                    {
                        string key = ReadString(s, ref i);
                        SkipSpace(s, ref i);
                        Expect(s, ref i, ':');
                        json.fields[key] = Read(s, ref i);
                    }
                    else
                    {
                        list.Add(Read(s, ref i));
                    }
                    if (s[SkipSpace(s, ref i)] != end) Expect(s, ref i, ',');
                }
                i++;
                return c == '{' ? json : (object)list;
            }
            if (c == '"') return ReadString(s, ref i);

            int start = i;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || "+-.".IndexOf(s[i]) >= 0)) i++;
            string word = s.Substring(start, i - start);
            if (word == "true" || word == "false") return word == "true";
            if (word == "null") return null;
            if (long.TryParse(word, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long l)) return l;
            return double.Parse(word, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static void Expect(string s, ref int i, char c)
        {
            if (s[i++] != c) throw new FormatException("JSON: '" + c + "' expected at " + (i - 1));
        }

        private static string ReadString(string s, ref int i)
        {
            Expect(s, ref i, '"');
            var sb = new StringBuilder();
            for (char c = s[i++]; c != '"'; c = s[i++])
            {
                if (c == '\\')
                {
                    c = s[i++];
                    int escape = "bfnrt".IndexOf(c);
                    if (escape >= 0) c = "\b\f\n\r\t"[escape];
                    else if (c == 'u')
                    {
                        c = (char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                        i += 4;
                    }
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        private static void Write(StringBuilder sb, object value)
        {
            if (value == null) sb.Append("null");
            else if (value is bool b) sb.Append(b ? "true" : "false");
            else if (value is JSON json)
            {
                sb.Append('{');
                foreach (KeyValuePair<string, object> field in json.fields)
                {
                    if (sb[sb.Length - 1] != '{') sb.Append(',');
                    WriteString(sb, field.Key);
                    sb.Append(':');
                    Write(sb, field.Value);
                }
                sb.Append('}');
            }
            else if (value is IList list)
            {
                sb.Append('[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    Write(sb, list[i]);
                }
                sb.Append(']');
            }
            else if (value is string || !value.GetType().IsPrimitive) WriteString(sb, value.ToString());
            else sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                int escape = "\"\\\b\f\n\r\t".IndexOf(c);
                if (escape >= 0) sb.Append('\\').Append("\"\\bfnrt"[escape]);
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            sb.Append('"');
        }
    }
}
