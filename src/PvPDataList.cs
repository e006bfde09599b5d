/*
 * Serializable containers for PvP configuration: per-level round settings, practice and tournament
 * match conditions, power recovery, daily limits and rewards, rank reward bands and win-streak
 * bonus ranges, all held in the PvPDataList ScriptableObject asset.
 */
using UnityEngine;

using System;

using LitJson;


[System.Serializable]
public class PvPData
{
	public	string	_levelID;
	public	int		_roundNumber;
	public	float	_roundTime;
}

[System.Serializable]
public class PvPRewardData
{
	public	int		_rankLow;
	public	float	_rankHight;
	public	int		_freeMboxTime;
}

[System.Serializable]
public class PvPWinningStreakData
{
	public	int		_streakMin;
	public	int		_streakMax;
	public	int		_streakBonus;
}

[System.Serializable]
public  class MatchCondition
{
	public	string	_id;
	public	string	_condition;

	public MatchCondition()
	{}

	/// <summary>
	/// Copies both fields, so the copy shares nothing mutable with the source; strings are
	/// immutable.
	/// </summary>
	public MatchCondition(MatchCondition c)
	{
	    this._id = c._id;
		_condition = c._condition;
	}
}


public class PvPDataList : ScriptableObject 
{
	public	PvPData[]				_levels;
	public	MatchCondition[]		_matchConditionPractice;
	public	MatchCondition[]		_matchConditionTournament;
	public	int						_powerRecoverTime;
	public	int						_maxPower;
	public	int						_powerRecoverCost;
	public	int						_dailyTimes;
	public	int						_dailyReward;
	public	int[]					_pvpTimes;
	public	int[]					_pvpTimeRewards;
	public	PvPRewardData[]			_rewardData;
	public	PvPWinningStreakData[]	_pvpWinningSteakData;
}
