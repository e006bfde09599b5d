using System.Collections.Generic;

/// <summary>
/// Maps the game's leaderboard keys to the ids the leaderboard service knows them by.
/// </summary>
public class LeaderboardIdManager
{
	private static LeaderboardIdManager _instance = null;
	public static LeaderboardIdManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new LeaderboardIdManager();
			}
			return _instance;
		}
	}

	private Dictionary<string, string> _gameCenterIds = new Dictionary<string, string>();

	private LeaderboardIdManager()
	{
		// The player's PvP kills.
		_gameCenterIds["EW2_PVP_KILL"] = "EW2_PVP_KILL";
		// The player's dragon points (renown).
		_gameCenterIds["EW2_DRAGON_POINT"] = "EW2_DRAGON_POINT";
	}

	/// <summary>
	/// The service id of key, or an empty string for a key without a leaderboard.
	/// </summary>
	public string GetLeaderboardGameCenterId(string key)
	{
		string id;
		if (_gameCenterIds.TryGetValue(key, out id))
		{
			return id;
		}
		return string.Empty;
	}
}
