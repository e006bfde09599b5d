/*
 * ScriptableObject asset that holds every boss rush level and the daily refresh hour and minute
 * that BossRushManager reads.
 */
using UnityEngine;

public class BossRushLevelDataList : ScriptableObject {
	public BossRushLevelData[] _levels;
	
	public int _refreshHour;
	public int _refreshMin;

    public BossRushLevelData[] Levels
    {
        get
        {
            return _levels;
        }
    }
}
