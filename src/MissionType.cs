/// <summary>
/// What a mission counts.
/// </summary>
public enum MissionType
{
	KillEnemy,
	FinishTower,
	CollectCoins,
	Levelup,
	UpgradeWeapon,
	MultiPlay,
	SkillUpgrade,
	FloorClear,
	Combo,
	FloorClear_BossRush,
	FloorClear_Hard,
}
