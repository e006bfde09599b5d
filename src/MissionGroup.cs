/// <summary>
/// Mission groups, compared with MissionData._group. Daily missions are group 0 (MissionManager keeps
/// the group-0 list as its daily pool).
/// </summary>
public enum MissionGroup
{
	Daily = 0,
}
