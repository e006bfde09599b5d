/*
 * Asset table of RollData loot groups keyed by a level number.
 */
using UnityEngine;

[System.Serializable]
public class LevelLootData
{
	public int _level;
	public RollData[] _lootGroup;
}

public class LevelLootDataBase : ScriptableObject
{
	public LevelLootData[] _dataTable;
}
