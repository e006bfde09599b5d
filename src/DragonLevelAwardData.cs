/*
 * Serializable per-level award records that pair rank strings with dragon point awards, kept
 * separately for single and multi player, plus a recommended level.
 */
using UnityEngine;

[System.Serializable]
public class DragonAwardPair
{
	public string _rank;
	public int _dragonPointAward;
}

[System.Serializable]
public class DragonLevelAwardData {
    public string _levelID;
	public DragonAwardPair[] _singlePlayerDragonPointAwardArray;
	public DragonAwardPair[] _multiPlayerDragonPointAwardArray;
    public int _recommendLevel;
}
