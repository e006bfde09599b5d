using System.Collections.Generic;

/// <summary>
/// A set of named values in a save document. A value is a string, a bool, an int, a long, a float,
/// a double, a nested SaveObject or a SaveArray (or null). Reading a name that was never written
/// gives null, so callers test against null before casting to read optional values.
/// </summary>
public class SaveObject
{
	private Dictionary<string, object> _values = new Dictionary<string, object>();

	public SaveObject()
	{
	}

	public dynamic this[string name]
	{
		get
		{
			object value;
			if( _values.TryGetValue(name, out value) )
			{
				return value;
			}
			return null;
		}
		set
		{
			_values[name] = (object)value;
		}
	}

	/// <summary>
	/// Names in the order they were first written; SaveDocument walks them to write the file.
	/// </summary>
	internal IEnumerable<KeyValuePair<string, object>> Values
	{
		get { return _values; }
	}
}
