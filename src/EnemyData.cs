/*
 * Serializable enemy stat row: identity strings, loot type, level and exp, float combat stats,
 * push-back and dizzy values, three loot sources (monster, level, map) each with a count and a
 * rate, and a threshold.
 */
using UnityEngine;

[System.Serializable]
public class EnemyData {
	
	public string _id;
	public string _type;
	public string _class;
	public string _name;
	public int _lootType;
	
	/// <summary>
	/// Plain per-row values; EnemyDataManager indexes these rows by _id.
	/// </summary>
	public int _level;
	public int _exp;
	public float _hp;
	public float _mana;
	public float _attack;
	public float _fireDamage;
	public float _fireResist;
	public float _posionDamage;
	public float _posionResist;
	public float _thunderDamage;
	public float _thunderResist;
	public float _iceDamage;
	public float _iceResist;
	public float _critRate;
	public float _critDamage;
	public float _armor;
	public float _hpRestore;
	public float _runSpeed;
	public float _aniSpeed;
	public int _bePushBack;
	public int _beDizzy;
	
	// monster loot
	public int _monsterLootTime;
	public float _monsterLootRate;
	
	// level loot
	public int _levelLootTime;
	public float _levelLootRate;
	
	// map loot
	public int _mapLootTime;
	public float _mapLootRate;
	
	public int _threshold;
}
