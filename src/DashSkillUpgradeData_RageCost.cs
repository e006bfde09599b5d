/*
 * One skill level's dash rage cost entry: the level and two float arrays.
 */
using UnityEngine;
using System;

[Serializable]
public class DashSkillUpgradeData_RageCost
{
	public int _skill_attr_lv;
	public float[] _clipRage;
	public float[] _clipRagePVP;
}
