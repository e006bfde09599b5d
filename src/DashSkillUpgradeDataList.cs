/*
 * Asset holding the dash's per-level damage, rage cost and special-effect tables.
 */
using UnityEngine;

public class DashSkillUpgradeDataList : ScriptableObject 
{
	public DashSkillUpgradeData_Damage[] _dashDamage;
	public DashSkillUpgradeData_RageCost[] _dashRage;			//冲刺消耗
	public DashSkillUpgradeData_Special[] _dashSpecial;
}
