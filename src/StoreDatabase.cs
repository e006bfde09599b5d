/*
 * Holds store entries in a dictionary keyed by string and exposes them through a lookup indexer
 * and enumeration over the stored values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class StoreDatabase : IEnumerable<StoreData>
{
    private Dictionary<string, StoreData> _database;
    public StoreDatabase()
    {
        _database = new Dictionary<string, StoreData>();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void Add(StoreData item)
    {
    }

    /// <summary>
    /// A missing key returns null instead of throwing, so callers must check the result.
    /// </summary>
    public StoreData this[string name]
    {
        get
        {
            StoreData data = null;
            if (_database.TryGetValue(name, out data))
            {
                return data;
            }
            return null;
        }
    }
	
	/// <summary>
	/// Yields the dictionary's values, whose order is not tied to the entries' Order field.
	/// </summary>
	public IEnumerator<StoreData> GetEnumerator()
	{
		return _database.Values.GetEnumerator();
	}
}
