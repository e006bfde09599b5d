/*
 * One skill level's defense special entry: the level, four int fields and two bullet damage
 * floats.
 */
using UnityEngine;
using System;

[Serializable]
public class DefenseSkillUpgradeData_Special  
{
	public int _skill_attr_lv; 
	
	public int _clipParryClose;
	public int _clipParryProjectile;
	public int _bt_idx_close;
	public int _bt_idx_far;
	public float _bullet_damage;
	public float _bullet_damage_pvp;
}
