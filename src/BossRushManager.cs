/*
 * Scene singleton that answers boss rush queries by index into the _levelDatas asset and into the
 * player profile held by GameManager. In hard mode level ids get an "_h" suffix, and getIndex
 * strips the last two characters off again before matching. Finish counts live in the profile.
 * checkReset compares the profile's last refresh time with today's refresh point, built from the
 * asset's hour and minute, and resets once that point has passed. Awake registers the instance and
 * OnDestroy clears it; otherwise Instance finds it in the scene on first use.
 */
using UnityEngine;
using System;

public class BossRushManager : MonoBehaviour
{
    private static BossRushManager _instance = null;
    public static BossRushManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(BossRushManager)) as BossRushManager;
            }
            return _instance;
        }
    }

    public BossRushLevelDataList _levelDatas;

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        
    }

	void OnDestroy() {
		_instance = null;
	}
	
	/// <summary>
	/// In hard mode the asset id gets "_h" appended, so "L3" becomes "L3_h"; getIndex reverses
	/// this.
	/// </summary>
	public string getLevelId(int index) {
		return GameManager.Instance.IsHardMode ? _levelDatas.Levels[index]._levelId+"_h" : _levelDatas.Levels[index]._levelId;
	}
    public int getBossTimeStep(int levelIndex, int stepIndex)
    {
        return _levelDatas._levels[levelIndex]._bossTimeStep[stepIndex];
    }
	/// <summary>
	/// Resets only when the last refresh is before today's refresh point and the server time is
	/// already past it. Example: refresh at 05:00, last refresh yesterday at 05:00, server now
	/// 09:00 resets and stores today 05:00; at 04:00 nothing happens. Does nothing when the server
	/// time is not valid.
	/// </summary>
	public void checkReset() {
		if (GameManager.Instance.IsServerTimeValid()) {
			DateTime serverTime = GameManager.Instance.GetRealServerTime().ToLocalTime();
            DateTime lastRefresh = GameManager.Instance.PlayerProfile.LastBossRushRefreshTime;
            DateTime refreshPoint = getRefreashTime(true);

            int compare = DateTime.Compare(lastRefresh, refreshPoint);
			if (compare < 0 && DateTime.Compare(serverTime, refreshPoint) > 0) {
                GameManager.Instance.PlayerProfile.resetBossRush(refreshPoint);
			}
		}
	}
	public DateTime getRefreashTime() {
		return getRefreashTime(false);
	}
	/// <summary>
	/// Builds today's date at the asset's refresh hour and minute with seconds at zero. The day
	/// comes from the local device clock unless server time is both requested and valid; in that
	/// case the server time, converted to local time, supplies the day.
	/// </summary>
	public DateTime getRefreashTime(bool useServerTime) {
		if (!useServerTime || !GameManager.Instance.IsServerTimeValid()) {
			return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, _levelDatas._refreshHour, _levelDatas._refreshMin, 0);
		} else {
            DateTime serverTime = GameManager.Instance.GetRealServerTime().ToLocalTime();
			return new DateTime(serverTime.Year, serverTime.Month, serverTime.Day, _levelDatas._refreshHour, _levelDatas._refreshMin, 0);
		}
	}

    void Update()
    {
    }
    public int getRecommendLevel(int index)
    {
        return _levelDatas._levels[index]._recommendLevel;
    }
	public int getFinishCount(int index) {
		return GameManager.Instance.PlayerProfile.getBossRushCount(index);
	}
	/// <summary>
	/// Increments the profile count only while getRemainTimes is positive, so this method never
	/// pushes a count past _maxFinishTime.
	/// </summary>
	public void finishLevel(int index) {
		if (getRemainTimes(index) > 0) {
            GameManager.Instance.PlayerProfile.addBossRushCount(index);
        }
    }
	/// <summary>
	/// Sums the profile finish counts over every level in the asset.
	/// </summary>
	public int getTotalFinishTimes() {
		int countSum = 0;
		for (int i=0; i<_levelDatas._levels.Length; i++) {
			countSum += getFinishCount(i);
		}
		return countSum;
	}
	/// <summary>
	/// In hard mode drops the last two characters (the "_h" that getLevelId adds) before comparing
	/// with asset ids. Returns the entry's _index field rather than its array position, or -1 when
	/// no id matches.
	/// </summary>
	public int getIndex(string id) {
		string toMatch = GameManager.Instance.IsHardMode ?
				id.Substring(0, id.Length-2) : id;
		foreach (BossRushLevelData m in _levelDatas.Levels) {
			if (toMatch == m._levelId) {
				return m._index;
			}
		}
		return -1;
	}

    /// <summary>
    /// A nonzero _rewardHc wins and sets isHc true; otherwise _rewardSc is returned with isHc
    /// false.
    /// </summary>
    public int getReward(out bool isHc, int index)
    {
        BossRushLevelData curLevel = _levelDatas.Levels[index];
		isHc = curLevel._rewardHc != 0;
        return isHc ? curLevel._rewardHc : curLevel._rewardSc;
    }
    public int getMaxFinishTimes(int index)
    {
        return _levelDatas.Levels[index]._maxFinishTime;
    }
	/// <summary>
	/// Goes negative whenever the profile count is above the level's cap.
	/// </summary>
	public int getRemainTimes(int index) {
		return getMaxFinishTimes(index) - getFinishCount(index);
	}
	public string getRank(int index) {
		return GameManager.Instance.PlayerProfile.GetLevelRank(getLevelId(index));
	}
}
