/*
 * A ScriptableObject asset holding the store entries as an array.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreDataList : ScriptableObject
{
	public StoreData[] _dataTable;
	
	/// <summary>
	/// Builds a new array of list.Count slots holding the same StoreData references, not copies.
	/// </summary>
	public void copy(List<StoreData> list)
	{
		_dataTable = new StoreData[list.Count];
		for(int i = 0; i < _dataTable.Length; i++)
		{
			_dataTable[i] = list[i];
		}
	}
}
