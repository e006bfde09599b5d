using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An ordered list of values in a save document: nested SaveObjects or strings. Enumerating it
/// gives the values back in the order they were added.
/// </summary>
public class SaveArray : IEnumerable
{
	private List<object> _items = new List<object>();

	public SaveArray()
	{
	}

	public void Add(SaveObject objectAttribute)
	{
		_items.Add(objectAttribute);
	}

	public void Add(string item)
	{
		_items.Add(item);
	}

	/// <summary>
	/// Used by SaveDocument when it reads a list back from a file, where any kind of value may
	/// stand in it.
	/// </summary>
	internal void AddValue(object value)
	{
		_items.Add(value);
	}

	public IEnumerator GetEnumerator()
	{
		return _items.GetEnumerator();
	}
}
