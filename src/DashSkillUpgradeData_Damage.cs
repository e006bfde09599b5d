/*
 * One skill level's dash damage entry: the level and two float arrays.
 */
using UnityEngine;
using System;

[Serializable]
public class DashSkillUpgradeData_Damage
{
	public int _skill_attr_lv;
	public float[] _clipDamage;
	public float[] _aspDamage;
}
