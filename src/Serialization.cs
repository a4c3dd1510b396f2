using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

/*
 * Text form of ISerializable records (DataSerializer): the root type name, then typed tokens:
 * n (null), s<len>:<text>, b0/b1, i<integer>;, d<real>;, l<count>:<items>, o<count>:<name value>...
 */
public static class Serialization
{
    private static readonly StreamingContext context = new StreamingContext(StreamingContextStates.All);

    public static string SerializeToStr(object obj)
    {
        if (obj == null) return string.Empty;
        var sb = new StringBuilder();
        WriteString(sb, obj.GetType().AssemblyQualifiedName);
        Write(sb, obj);
        return sb.ToString();
    }

    public static object DeserializeFromStr(string str)
    {
        if (string.IsNullOrEmpty(str)) return null;
        try
        {
            int pos = 0;
            var type = Type.GetType((string)Read(str, ref pos, typeof(string)));
            return type == null ? null : Read(str, ref pos, type);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning("Serialization: " + e.Message);
            return null;
        }
    }

    public static List<FieldInfo> GetDataFields(Type type)
    {
        var all = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
        var indexed = new List<FieldInfo>();
        foreach (var field in all)
        {
            if (field.IsDefined(typeof(DataIndexAttribute), true)) indexed.Add(field);
        }
        return indexed.Count > 0 ? indexed : new List<FieldInfo>(all);
    }

    private static void Write(StringBuilder sb, object value)
    {
        if (value == null)
        {
            sb.Append('n');
        }
        else if (value is string)
        {
            WriteString(sb, (string)value);
        }
        else if (value is bool)
        {
            sb.Append((bool)value ? "b1" : "b0");
        }
        else if (value is float || value is double || value is decimal)
        {
            sb.Append('d').Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture)).Append(';');
        }
        else if (value is Enum || value.GetType().IsPrimitive)
        {
            sb.Append('i').Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture)).Append(';');
        }
        else if (value is IList)
        {
            var list = (IList)value;
            sb.Append('l').Append(list.Count).Append(':');
            foreach (var item in list) Write(sb, item);
        }
        else if (value is ISerializable)
        {
            var info = new SerializationInfo(value.GetType(), new FormatterConverter());
            ((ISerializable)value).GetObjectData(info, context);
            sb.Append('o').Append(info.MemberCount).Append(':');
            foreach (SerializationEntry entry in info)
            {
                WriteString(sb, entry.Name);
                Write(sb, entry.Value);
            }
        }
        else
        {
            throw new NotSupportedException(value.GetType().FullName);
        }
    }

    private static void WriteString(StringBuilder sb, string value)
    {
        sb.Append('s').Append(value.Length).Append(':').Append(value);
    }

    // type == null skips the value
    private static object Read(string str, ref int pos, Type type)
    {
        char token = str[pos++];
        switch (token)
        {
            case 'n':
                return null;
            case 's':
            {
                int length = ReadCount(str, ref pos);
                var value = str.Substring(pos, length);
                pos += length;
                return value;
            }
            case 'b':
                return str[pos++] == '1';
            case 'i':
            {
                long value = long.Parse(ReadUntil(str, ref pos, ';'), CultureInfo.InvariantCulture);
                if (type == null) return value;
                return type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            case 'd':
            {
                double value = double.Parse(ReadUntil(str, ref pos, ';'), CultureInfo.InvariantCulture);
                return type == null ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            case 'l':
            {
                int count = ReadCount(str, ref pos);
                Type itemType = type == null ? null : type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = new List<object>();
                for (int i = 0; i < count; ++i) items.Add(Read(str, ref pos, itemType));
                if (type == null) return null;

                IList list = type.IsArray ? Array.CreateInstance(itemType, count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < count; ++i)
                {
                    if (type.IsArray) list[i] = items[i];
                    else list.Add(items[i]);
                }
                return list;
            }
            case 'o':
            {
                int count = ReadCount(str, ref pos);
                var fields = type == null ? new List<FieldInfo>() : GetDataFields(type);
                var info = type == null ? null : new SerializationInfo(type, new FormatterConverter());
                for (int i = 0; i < count; ++i)
                {
                    var name = (string)Read(str, ref pos, typeof(string));
                    var field = fields.Find(f => f.Name == name);
                    var value = Read(str, ref pos, field != null ? field.FieldType : null);
                    if (field != null) info.AddValue(name, value, field.FieldType);
                }
                if (type == null) return null;
                return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { info, context }, null);
            }
            default:
                throw new FormatException("Unexpected '" + token + "' at " + (pos - 1));
        }
    }

    private static int ReadCount(string str, ref int pos)
    {
        return int.Parse(ReadUntil(str, ref pos, ':'), CultureInfo.InvariantCulture);
    }

    private static string ReadUntil(string str, ref int pos, char end)
    {
        int start = pos;
        pos = str.IndexOf(end, start) + 1;
        if (pos <= 0) throw new FormatException("Missing '" + end + "'");
        return str.Substring(start, pos - 1 - start);
    }
}
