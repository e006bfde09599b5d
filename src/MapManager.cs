/*
 * Indexes MapData rows from several MapDataBase assets by _mapId; empty ids are skipped, and when
 * an id repeats, the first row loaded stays and the repeat is logged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapManager : IEnumerable<MapData>
{	
	private Dictionary<string, MapData> _database;
	
	public MapManager(MapDataBase[] list)
	{
		_database = new Dictionary<string, MapData>();
		foreach(MapDataBase db in list)
		{
			foreach (MapData item in db._dataTable) 
			{			
				if(string.IsNullOrEmpty(item._mapId))
				{	
					Logger.logError( LOG_TYPE.EnemyManager, "MapId id is null");			
					continue;
				}
				try{
					_database.Add(item._mapId, item);
				}
				catch{
					Logger.logError( LOG_TYPE.EnemyManager, "Duplicated Map Id found in database: " + item._mapId);
				}
			} 
		}
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	
	/// <summary>
	/// Unknown ids are logged and return null instead of throwing.
	/// </summary>
	public MapData this[string name] {
		get {
			MapData value;
			if (_database.TryGetValue(name, out value))
				return value;
			
			Logger.logError( LOG_TYPE.EnemyManager, "can not find mapData: " + name );
			return null;
		}
	}
	
	/// <summary>
	/// Enumeration follows the dictionary's order, not the order of the assets.
	/// </summary>
	public IEnumerator<MapData> GetEnumerator()
	{
		return (IEnumerator<MapData>)_database.Values.GetEnumerator();
	}
}
