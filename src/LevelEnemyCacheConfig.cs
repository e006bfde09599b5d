/*
 * Per-level asset rows naming which enemy prefabs to cache, with flags to cache all and to clear
 * resources.
 */
using UnityEngine;

[System.Serializable]
public class LevelCacheEnemyData
{
	public string _levelId;
	public bool _cacheAll;
	public bool	_clearResource;
	public string[] _cacheEnemyPrefabNameGroup;
}

public class LevelEnemyCacheConfig : ScriptableObject
{
	public LevelCacheEnemyData[] _dataTable;
}
