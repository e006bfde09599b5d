/// <summary>
/// Mission groups, compared with MissionData._group. Daily missions are group 1.
/// </summary>
public enum MissionGroup
{
	Daily = 1,
}
