/*
 * Indexes every item from the given lists by _nameId for lookup and enumeration, and owns a
 * StoreDatabase created alongside it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemDatabase : IEnumerable<ItemData>
{	
	private Dictionary<string, ItemData> _database;
	
	private StoreDatabase _storeDatabase;
	
	public ItemDatabase(ItemDataList[] itemDataLists)
	{
		_database = new Dictionary<string, ItemData>();
		_storeDatabase = new StoreDatabase();
		// On a repeated _nameId, Dictionary.Add throws; the catch logs it and the first item
		// loaded stays.
		foreach (ItemDataList list in itemDataLists) {		
			foreach (ItemData item in list.Items) {
				try{
					_database.Add(item._nameId, item);
				}catch{
					Debug.LogError("Duplicated item found in database: " + item._nameId);
				}
			} 
		}
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	
	/// <summary>
	/// Unknown names yield null rather than throwing.
	/// </summary>
	public ItemData this[string name] {
		get {
			ItemData value;
			if (_database.TryGetValue(name, out value))
				return value;
			return null;
		}
	}
	
	/// <summary>
	/// Enumeration follows the dictionary's order, not the order of the lists.
	/// </summary>
	public IEnumerator<ItemData> GetEnumerator()
	{
		return (IEnumerator<ItemData>)_database.Values.GetEnumerator();
	}
	
	public StoreDatabase StoreDatabase
	{
		get { return _storeDatabase; } 
	}
}
