/// <summary>
/// Currency of a mission reward, compared with MissionData._rewardType.
/// </summary>
public enum RewardType
{
	SoftCurrency = 0,
	HardCurrency = 1,
}
