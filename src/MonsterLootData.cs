/*
 * Asset table of RollData loot groups keyed by monster id.
 */
using UnityEngine;

[System.Serializable]
public class MonsterLootData
{
	public string _monsterId;
	public RollData[] _lootGroup;
}

public class MonsterLootDataBase : ScriptableObject
{
	public MonsterLootData[] _dataTable;
}
