/*
 * A ScriptableObject asset that holds the skill upgrade rows as one array.
 */
using UnityEngine;

public class SkillUpgradeDataBase : ScriptableObject
{
	public SkillUpgradeData[] _dataTable;
}
