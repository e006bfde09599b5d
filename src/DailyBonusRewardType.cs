/// <summary>
/// Kinds of daily bonus reward, numbered from SC as 0.
/// </summary>
public enum DailyBonusRewardType
{	
	SC = 0,
	HC,
	Item	
}
