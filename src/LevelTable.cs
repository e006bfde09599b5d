/*
 * Asset table of player levels, each giving the XP required and the additional stat points,
 * exposed through read-only properties.
 */
using UnityEngine;
using System;

[Serializable]
public class Level
{
	public int _requiredXP;
	public int _additionalStatPoints;
	public int RequiredXP { get { return _requiredXP; } }
	public int AdditionalStatPoints { get { return _additionalStatPoints; } }
}

public class LevelTable : ScriptableObject
{
	public Level[] _table;
	public Level[] Table { get { return _table; } }
}
