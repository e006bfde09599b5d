/*
 * One skill level's defense rage entry: the level and three float values.
 */
using UnityEngine;
using System;

[Serializable]
public class DefenseSkillUpgradeData_RageCost  
{
	public int _skill_attr_lv;
	public float _rage;
	public float _rage_recover;
	public float _rage_prepare_cost_pvp;
}
