using UnityEngine;

/// <summary>
/// One point of a waypoint chain: its position and the indexes of the points before and after
/// it.
/// </summary>
public struct WayPointInfo
{
	public Vector3 currentPos;
	public int pre;
	public int next;
}
