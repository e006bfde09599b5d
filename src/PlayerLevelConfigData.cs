/*
 * Per-level player stats asset: HP, XP, skill points, revive Hc cost and a crystal-mode threshold
 * for each level.
 */
using UnityEngine;

[System.Serializable]
public class PlayerLevelConfigData
{
	public int _level;
	public int _hp;
	public int _xp;
	public int _skillPoint;
	public int _reviveHcCost;
	public float _threshold;//crystal mode revive symbol
}

public class PlayerLevelConfigDataBase : ScriptableObject
{
	public PlayerLevelConfigData[] _dataTable;
}
