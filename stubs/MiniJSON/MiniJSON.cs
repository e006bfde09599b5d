// Stand-in for the MiniJSON helper (JSON text to and from Hashtable/ArrayList values): parses and writes JSON for
// real by handing on to LitJson. Decoding gives Hashtable for objects, ArrayList for arrays, double for numbers,
// string, bool and null, as MiniJSON does; text that is not JSON gives null.
using System;
using System.Collections;
using System.Globalization;
using LitJson;

public static class MiniJSON
{
    public static object jsonDecode(string json)
    {
        if (json == null)
            return null;
        try
        {
            JsonReader reader = new JsonReader(json);
            object value = ReadValue(reader, reader.Read() ? reader.Token : JsonToken.None);
            if (reader.Read() && reader.Token != JsonToken.None)
                return null;
            return value;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public static string jsonEncode(object value)
    {
        JsonWriter writer = new JsonWriter();
        Write(writer, value);
        return writer.ToString();
    }

    private static object ReadValue(JsonReader reader, JsonToken token)
    {
        switch (token)
        {
            case JsonToken.ObjectStart:
                Hashtable table = new Hashtable();
                while (reader.Read() && reader.Token != JsonToken.ObjectEnd)
                {
                    string key = (string)reader.Value;
                    reader.Read();
                    table[key] = ReadValue(reader, reader.Token);
                }
                return table;
            case JsonToken.ArrayStart:
                ArrayList list = new ArrayList();
                while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
                    list.Add(ReadValue(reader, reader.Token));
                return list;
            case JsonToken.String:
                return (string)reader.Value;
            case JsonToken.Int:
            case JsonToken.Long:
            case JsonToken.Double:
                return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
            case JsonToken.Boolean:
                return (bool)reader.Value;
            case JsonToken.Null:
                return null;
            default:
                throw new JsonException("not a JSON value: " + token);
        }
    }

    private static void Write(JsonWriter writer, object value)
    {
        if (value == null)
        {
            writer.Write(null);
        }
        else if (value is string)
        {
            writer.Write((string)value);
        }
        else if (value is bool)
        {
            writer.Write((bool)value);
        }
        else if (value is int || value is short || value is byte || value is sbyte || value is ushort)
        {
            writer.Write(Convert.ToInt32(value, CultureInfo.InvariantCulture));
        }
        else if (value is long || value is uint)
        {
            writer.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }
        else if (value is float || value is double || value is decimal || value is ulong)
        {
            writer.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }
        else if (value is IDictionary)
        {
            writer.WriteObjectStart();
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                Write(writer, entry.Value);
            }
            writer.WriteObjectEnd();
        }
        else if (value is IEnumerable)
        {
            writer.WriteArrayStart();
            foreach (object item in (IEnumerable)value)
                Write(writer, item);
            writer.WriteArrayEnd();
        }
        else
        {
            writer.Write(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
