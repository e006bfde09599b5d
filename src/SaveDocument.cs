using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using LitJson;

/// <summary>
/// A save game: a version number and a root SaveObject, kept in a file as UTF-8 JSON text
/// ({"Version": n, "Root": {...}}). The same bytes are what goes to and comes from the cloud copy.
/// Whole numbers come back as int (long when they do not fit), numbers with a fraction as double,
/// so the casts the loaders use ((int), (float), (bool), (string)) read back what was saved.
/// </summary>
public class SaveDocument
{
	public int Version;
	public SaveObject Root = new SaveObject();

	public SaveDocument()
	{
	}

	/// <summary>
	/// Writes the document to the file, creating its folder if needed. False when the file could
	/// not be written.
	/// </summary>
	public bool Save(string saveFilePath)
	{
		try
		{
			string folder = Path.GetDirectoryName(saveFilePath);
			if( !string.IsNullOrEmpty(folder) )
			{
				Directory.CreateDirectory(folder);
			}
			File.WriteAllBytes(saveFilePath, ToRawBytes());
			return true;
		}
		catch( IOException e )
		{
			Logger.logError(LOG_TYPE.GameManager, "SaveDocument.Save failed: " + e.Message);
		}
		catch( UnauthorizedAccessException e )
		{
			Logger.logError(LOG_TYPE.GameManager, "SaveDocument.Save failed: " + e.Message);
		}
		return false;
	}

	/// <summary>
	/// Null when there is no save file.
	/// </summary>
	public static SaveDocument Load(string saveFilePath)
	{
		if( !File.Exists(saveFilePath) )
		{
			return null;
		}
		return FromRawBytes(File.ReadAllBytes(saveFilePath));
	}

	public static void Delete(string saveFilePath)
	{
		if( File.Exists(saveFilePath) )
		{
			File.Delete(saveFilePath);
		}
	}

	public byte[] ToRawBytes()
	{
		StringBuilder text = new StringBuilder();
		JsonWriter writer = new JsonWriter(text);
		writer.PrettyPrint = true;
		writer.WriteObjectStart();
		writer.WritePropertyName("Version");
		writer.Write(Version);
		writer.WritePropertyName("Root");
		WriteObject(writer, Root);
		writer.WriteObjectEnd();
		return Encoding.UTF8.GetBytes(text.ToString());
	}

	public static SaveDocument FromRawBytes(byte[] buffer)
	{
		JsonReader reader = new JsonReader(Encoding.UTF8.GetString(buffer));
		SaveObject file = ReadValue(reader) as SaveObject;
		if( file == null )
		{
			throw new JsonException("A save document must be a JSON object");
		}

		SaveDocument document = new SaveDocument();
		if( file["Version"] != null )
		{
			document.Version = (int)file["Version"];
		}
		if( file["Root"] != null )
		{
			document.Root = (SaveObject)file["Root"];
		}
		return document;
	}

	private static void WriteObject(JsonWriter writer, SaveObject saveObject)
	{
		writer.WriteObjectStart();
		foreach( KeyValuePair<string, object> pair in saveObject.Values )
		{
			writer.WritePropertyName(pair.Key);
			WriteValue(writer, pair.Value);
		}
		writer.WriteObjectEnd();
	}

	private static void WriteValue(JsonWriter writer, object value)
	{
		if( value == null )
		{
			writer.Write((string)null);
		}
		else if( value is SaveObject )
		{
			WriteObject(writer, (SaveObject)value);
		}
		else if( value is SaveArray )
		{
			writer.WriteArrayStart();
			foreach( object item in (SaveArray)value )
			{
				WriteValue(writer, item);
			}
			writer.WriteArrayEnd();
		}
		else if( value is string )
		{
			writer.Write((string)value);
		}
		else if( value is bool )
		{
			writer.Write((bool)value);
		}
		else if( value is int )
		{
			writer.Write((int)value);
		}
		else if( value is long )
		{
			writer.Write((long)value);
		}
		else if( value is float )
		{
			// Through its shortest text, so 0.1f is written as 0.1 and reads back as the same float.
			writer.Write(double.Parse(((float)value).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
		}
		else if( value is double )
		{
			writer.Write((double)value);
		}
		else
		{
			throw new ArgumentException("A save document cannot hold a value of type " + value.GetType());
		}
	}

	private static object ReadValue(JsonReader reader)
	{
		if( !reader.Read() )
		{
			throw new JsonException("Unexpected end of save document");
		}
		return ReadCurrent(reader);
	}

	private static object ReadCurrent(JsonReader reader)
	{
		switch( reader.Token )
		{
		case JsonToken.ObjectStart:
			SaveObject saveObject = new SaveObject();
			while( reader.Read() && reader.Token != JsonToken.ObjectEnd )
			{
				string name = (string)reader.Value;
				saveObject[name] = ReadValue(reader);
			}
			return saveObject;
		case JsonToken.ArrayStart:
			SaveArray saveArray = new SaveArray();
			while( reader.Read() && reader.Token != JsonToken.ArrayEnd )
			{
				saveArray.AddValue(ReadCurrent(reader));
			}
			return saveArray;
		case JsonToken.String:
		case JsonToken.Boolean:
		case JsonToken.Int:
		case JsonToken.Long:
		case JsonToken.Double:
			return reader.Value;
		case JsonToken.Null:
			return null;
		default:
			throw new JsonException("Unexpected " + reader.Token + " in save document");
		}
	}
}
