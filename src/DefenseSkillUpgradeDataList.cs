/*
 * Asset holding the defense skill's per-level damage, rage cost and special tables.
 */
using UnityEngine;

public class DefenseSkillUpgradeDataList : ScriptableObject 
{
	public DefenseSkillUpgradeData_Damage[] _defenseDamage; 			//格挡
	public DefenseSkillUpgradeData_RageCost[] _defenseRage; 			//格挡消耗
	public DefenseSkillUpgradeData_Special[] _defenseSpecial; 			//格挡特殊
}
