using UnityEngine;
using System;

/// <summary>
/// One row per _skill_attr_lv; PVP uses its own scale.
/// </summary>
[Serializable]
public class DefenseSkillUpgradeData_Damage  
{
	public int _skill_attr_lv;
    /// <summary>
    /// 反弹伤害的倍率
    /// </summary>
	public float _damageScale;
    /// <summary>
    /// PVP反弹伤害的倍率
    /// </summary>
	public float _damageScalePVP;
}
