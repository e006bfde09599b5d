/*
 * Asset table of RollData loot groups keyed by map id.
 */
using UnityEngine;

[System.Serializable]
public class MapLootData
{
	public string _mapId;
	public RollData[] _lootGroup;
}

public class MapLootDataBase : ScriptableObject
{
	public MapLootData[] _dataTable;
}
