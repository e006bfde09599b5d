/*
 * Serialized tower rows with unlock rules, a recommended level and hard mode enemy attack and HP
 * scales.
 */
using UnityEngine;


[System.Serializable]
public class HardModeConf
{
	public float _enemyAttScale;
	public float _enemyHpScale;
}

[System.Serializable]
public class TowerData
{
	public string _towerId;
	public int _index;
	public string _towerName;
	public bool _isDungeon;
	public int _unlockLevel;
    public string unlockDescStringId;
    public string preTowerId;
    public int _recommendLevel;
	public HardModeConf _hardModeConf;
}
