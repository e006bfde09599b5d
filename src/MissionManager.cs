/*
 * Holds every mission as a scene singleton. Awake splits the serialized mission lists into runs of
 * equal group: group 0 becomes the daily pool and each other run becomes a MissionDataBase.
 * checkRefreash picks the day's daily missions once the refresh time is crossed and stores a
 * baseline counter per daily id in PlayerProfile.DailyMissions, so daily progress is the current
 * profile total minus that baseline. CheckMission tests unfinished missions against PlayerProfile
 * counters, sets finished flags and shows a hint when the finished count rises. Achievements are
 * reported from the non-daily groups.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;

public class MissionManager : MonoBehaviour {	
	/// <summary>
	/// Read in Awake in array order and item order; a run of one group may continue across two
	/// adjacent assets.
	/// </summary>
	public MissionDataList[] _dataList;
	public List<MissionDataBase> _databases;
	
	private static MissionManager _instance = null;		
    /// <summary>
    /// Pool of every group 0 mission; if group 0 appears in more than one separate run, the last
    /// run replaces the earlier ones.
    /// </summary>
    private MissionDataBase _dailyMission;
    /// <summary>
    /// Today's picks, sorted by ascending _difficulty after checkRefreash; it is empty until the
    /// first checkRefreash.
    /// </summary>
    private List<MissionData> _dailyMissionList;
    /// <summary>
    /// -1 means not yet sampled. CheckMission compares getSpecialMissionCount against it to find
    /// how many missions just finished.
    /// </summary>
    private int _finishedMissionNumber;
    /// <summary>
    /// Set by cheatReset and handled on the next Update.
    /// </summary>
    private bool _isCheatReset;

	/// <summary>
	/// Falls back to a scene search when Awake has not run yet; Awake overwrites it with this.
	/// </summary>
	public static MissionManager Instance {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(MissionManager)) as MissionManager;
            }
            return _instance;
        }
	}

	public MissionDataList[] DataList
	{
		get
		{
			return _dataList;
		}
	}

    public List<MissionDataBase> Databases
    {
        get
        {
            return _databases;
        }
    }

	// Use this for initialization
	void Awake () {
		_instance = this;
        _finishedMissionNumber = -1;
		_databases = new List<MissionDataBase>();
        List<MissionData> list = new List<MissionData>();
        // -1 means no item seen yet, so the first item never flushes an empty list.
        int group = -1;
        foreach (MissionDataList dataList in _dataList)
        {
            foreach (MissionData data in dataList.Items)
            {
                // A change of Group closes the run built so far. Example with groups 1,1,2,0,0:
                // databases are made for 1 and 2, and the two 0 items become the daily pool.
                if (group != -1 && data.Group != group)
                {
                    // The run's kind is decided by its first item's _group.
                    if (list[0]._group == 0)
                    {
                        _dailyMission = new MissionDataBase(list);                        
                    }
                    else
                    {
                        MissionDataBase database = new MissionDataBase(list);
                        _databases.Add(database);
                        
                    }
                    // A fresh list is needed because the finished run's MissionDataBase keeps the
                    // old list object.
                    list = new List<MissionData>();
                }
                group = data.Group;
                list.Add(data);
            }
        }
        // Flushes the last run; this needs at least one MissionData across all lists, since
        // list[0] is read.
        if (list[0]._group == 0)
        {
            _dailyMission = new MissionDataBase(list);
        }
        else
        {
            MissionDataBase database = new MissionDataBase(list);
            _databases.Add(database);
        }
        // Left empty so that the first CheckMission call runs checkRefreash.
        _dailyMissionList = new List<MissionData>();
	}

    void OnApplicationPause(bool pause)
    {                
        // On resume only, because the refresh time may have passed while the app was paused.
        if (!pause)
        {
            checkRefreash();
        }                    
    }

    /// <summary>
    /// Seconds until BossRushManager's refresh time, truncated to int. A time already past is
    /// pushed one day ahead: 3600 seconds past gives -3600 + 86400 = 82800.
    /// </summary>
    public int getDailyMissionTime()
    {
        
        
        DateTime original = BossRushManager.Instance.getRefreashTime();
        int timeToLastPause = (int)original.Subtract(DateTime.Now).TotalSeconds;
        if (timeToLastPause < 0)
        {
            timeToLastPause += 86400;
        }
        return timeToLastPause;
        
                        
    }

    /// <summary>
    /// A new list holding the same MissionData objects, so callers can reorder or trim it without
    /// touching the picks.
    /// </summary>
    public List<MissionData> getDailyMissionList()
    {
        List<MissionData> data = new List<MissionData>();
        foreach (MissionData temp in _dailyMissionList)
        {
            data.Add(temp);
        }
        return data;
    }

    /// <summary>
    /// Marks each current daily pick finished and rewarded, which makes hasDailyQuest false for
    /// them.
    /// </summary>
    public void cheatFinishDailyQuest()
    {
        foreach (MissionData data in _dailyMissionList)
        {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
            GameManager.Instance.PlayerProfile.SetMissionGetRewardFlag(data.Id, true);
        }
    }

    public void cheatReset()
    {
        // Deferred so that checkRefreash runs from Update.
        _isCheatReset = true;
    }

    private void refreashDailyMission()
    {        
        // Daily combo restarts at 0, which matches the baseline of 0 that initDailyTargetNumber
        // stores for Combo picks.
        GameManager.Instance.PlayerProfile.DailyCombo = 0;
        Dictionary<string, int> originalMission = GameManager.Instance.PlayerProfile.DailyMissions;
        Dictionary<string, int> currentMission = new Dictionary<string, int>();
        // Picks are drawn before the loop because removeByDifficulty writes carried-over missions
        // into this new list.
        _dailyMissionList = randomDailyList();
        foreach (string id in originalMission.Keys)
        {
            bool isFinished = GameManager.Instance.PlayerProfile.MissionIsFinished(id);
            // A finished but unclaimed mission survives the refresh with its old baseline and
            // takes the place of the new pick of equal difficulty; every other old id is removed
            // from the profile.
            if (isFinished && !GameManager.Instance.PlayerProfile.MissionHasGetReward(id))
            {
                removeByDifficulty(id);
                currentMission.Add(id, originalMission[id]);
            }
            else
            {
                GameManager.Instance.PlayerProfile.removeMission(id);
            }
            // Reports each old id with its difficulty; the last argument is true when the mission
            // was not finished.
            foreach(MissionData d in _dailyMission.DataList) {
				if (d.Id == id) {
	                PluginManager.Instance.trackFinishDailyQuest(id, d._difficulty, !isFinished);
				}
			}
        }
		foreach (MissionData d in _dailyMissionList) {			
			// Kept ids already have a baseline, and initDailyTargetNumber uses Dictionary.Add,
			// which throws on a repeated key.
			if (!currentMission.ContainsKey(d.Id))
			{
				initDailyTargetNumber(d, currentMission);
			}			
		}
        // Replaces the whole stored mapping, so old ids not carried over lose their baselines.
        GameManager.Instance.PlayerProfile.DailyMissions = currentMission;
    }

    /// <summary>
    /// Expects id to be in the daily pool. It overwrites the first pick of the same _difficulty and
    /// clears that mission's new flag; if no pick shares the difficulty, the list is unchanged.
    /// </summary>
    private void removeByDifficulty(string id)
    {
        MissionData data = null;
        foreach (MissionData d in _dailyMission)
        {
            if (id == d.Id)
            {
                data = d;
                break;
            }
        }
        for (int i = 0; i < _dailyMissionList.Count; ++i)
        {
            if (_dailyMissionList[i]._difficulty == data._difficulty)
            {
                GameManager.Instance.PlayerProfile.SetMissionNewFlag(data.Id, false);
                _dailyMissionList[i] = data;
                break;
            }
        }
    }

    public void checkRefreash()
    {        
        DateTime before = GameManager.Instance.PlayerProfile.LastDailyMissionRefreshTime;
        DateTime now = DateTime.Now;
        DateTime target = BossRushManager.Instance.getRefreashTime();     
        // Refreshes only when the stored refresh time is before the target and now is after it.
        // Example: last refresh at yesterday's target and now an hour past today's target gives a
        // refresh. Storing target right after stops a repeat until getRefreashTime returns a later
        // time.
        if (DateTime.Compare(before, target) < 0 && DateTime.Compare(now, target) > 0)
        {
            refreashDailyMission();            
            GameManager.Instance.PlayerProfile.LastDailyMissionRefreshTime = target;
        }
        else
        {
            // With no refresh due, the picks are rebuilt from the ids stored in the profile.
            // Stored ids not found in the pool are dropped.
            _dailyMissionList = new List<MissionData>();
            foreach (string id in GameManager.Instance.PlayerProfile.DailyMissions.Keys)
            {
                foreach (MissionData data in _dailyMission)
                {
                    if (data.Id == id)
                    {
                        _dailyMissionList.Add(data);
                        break;
                    }
                }
            }
        }
        sortDailyMission();
        // Saved in both branches so picks, flags and baselines are persisted together.
        GameManager.Instance.Save();
    }

    /// <summary>
    /// Pairwise exchange sort by ascending _difficulty; the lists hold only a few entries.
    /// </summary>
    private void sortDailyMission()
    {
        for (int i = 0; i < _dailyMissionList.Count; ++i)
        {
            for (int j = i + 1; j < _dailyMissionList.Count; ++j)
            {
                if (_dailyMissionList[i]._difficulty > _dailyMissionList[j]._difficulty)
                {
                    MissionData temp = _dailyMissionList[i];
                    _dailyMissionList[i] = _dailyMissionList[j];
                    _dailyMissionList[j] = temp;
                }
            }
        }
    }

    private List<MissionData> randomDailyList()
    {
        List<MissionData> temp = new List<MissionData>();
        List<MissionData> answer = new List<MissionData>();
        foreach (MissionData data in _dailyMission)
        {
            temp.Add(data);
        }
                
        // The random mode swaps each position with a random one and then keeps the first mission
        // seen of each difficulty, so there is one pick per distinct difficulty. Example with
        // difficulties 1,1,2,3 in the pool: three picks.
        if (CheatManager._isRandomDailyMission)
        {
            System.Random rand = new System.Random();
            for (int i = 0; i < _dailyMission.Count(); i++)
            {
                int c = rand.Next(0, _dailyMission.Count());
                MissionData tmp = temp[c];
                temp[c]= temp[i];
                temp[i]=tmp;
            }

            foreach (MissionData d in temp)
            {
                bool better = false;
				foreach (MissionData answerData in answer)
				{
                    if (answerData._difficulty == d._difficulty)
					{
						better = true;
						break;
					}
				}
                if (!better)
                {
                    answer.Add(d);
                    // Only the random mode marks picks as new.
                    GameManager.Instance.PlayerProfile.SetMissionNewFlag(d.Id, true);
                }
            }
        }
        else
        {
            // Takes three pool entries in a row from CheatManager's pointer, wrapping to 0. The
            // pointer persists between calls. Example with a pool of 5 and pointer 4: picks 4, 0,
            // 1, and the pointer ends at 2.
            for (int i = 0; i < 3; ++i)
            {
                if (CheatManager._dailyMissionPointer >= temp.Count)
                {
                    CheatManager._dailyMissionPointer = 0;
                }
                answer.Add(temp[CheatManager._dailyMissionPointer++]);
            }
        }
        return answer;
    }

    /// <summary>
    /// Finished missions across all groups, taken from dictionary values so a repeated Id counts
    /// once, plus finished daily picks.
    /// </summary>
    public int GetFinishedMissionCount()
    {
        int answer = 0;
        foreach (MissionDataBase mission in _databases)
        {
            foreach (MissionData data in mission.Database.Values)
            {
                if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id))
                {
                    answer++;
                }
            }
        }
        foreach (MissionData data in _dailyMissionList)
        {
            if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id))
            {
                answer++;
            }
        }
        return answer;
    }

    /// <summary>
    /// Reads the stored daily ids, not _dailyMissionList. It returns false when none are stored or
    /// all are finished and rewarded.
    /// </summary>
    public bool hasDailyQuest()
    {
        foreach (string id in GameManager.Instance.PlayerProfile.DailyMissions.Keys)
        {
            if (!GameManager.Instance.PlayerProfile.MissionIsFinished(id) || !GameManager.Instance.PlayerProfile.MissionHasGetReward(id))
            {
                return true;
            }
        }
        return false;
    }

    void Update()
    {
        if (_isCheatReset)
        {            
            // Cleared before the call so a reset runs once per cheatReset.
            _isCheatReset = false;
            checkRefreash();
        }
    }


    /// <summary>
    /// Non-daily groups use getSpecialCount, which may stop early at an unclaimed FinishTower;
    /// every finished daily pick counts.
    /// </summary>
    private int getSpecialMissionCount()
    {
        int answer = 0;
        foreach (MissionDataBase db in _databases)
        {
            answer += db.getSpecialCount();
        }
        foreach (MissionData data in _dailyMissionList)
        {
            if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id))
            {
                answer++;
            }
        }
        return answer;
    }

	/// <summary>
	/// Matches by reference against each group's current mission and recomputes that group's
	/// cursor. The result is the same mission while it is unclaimed. It returns null when data is
	/// no group's current mission.
	/// </summary>
	public MissionData changeCurrentMissiont(MissionData data) {
		foreach (MissionDataBase db in _databases) {
			if (db.getCurrentMission() == data) {
				db.setCurrentMission();
				return db.getCurrentMission();
			}
		}
		return null;
	}

	/// <summary>
	/// Searches the groups in order and returns the first hit; daily missions are not searched.
	/// </summary>
	public MissionData getMissionById(string id) {
		foreach (MissionDataBase db in _databases) {
			if (db[id] != null) {
				return db[id];
			}
		}
		return null;
	}

    /// <summary>
    /// Only each group's current mission and today's picks are checked, not later missions in a
    /// group.
    /// </summary>
    public bool HasNewMission()
    {        
        foreach (MissionDataBase database in _databases)
        {
            MissionData data = database.getCurrentMission();
            if (GameManager.Instance.PlayerProfile.MissionIsNew(data.Id))
            {
                print(data.Id);
                return true;
            }                        
        }
        foreach (MissionData d in _dailyMissionList)
        {
            if (GameManager.Instance.PlayerProfile.MissionIsNew(d.Id))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Cursors are 0 from construction until this method or changeCurrentMissiont runs.
    /// </summary>
    public void setAllCurrentMission()
    {
        foreach (MissionDataBase database in _databases)
        {
            database.setCurrentMission();
        }
    }

    /// <summary>
    /// Looks for a finished and unclaimed mission among each group's current mission and the daily
    /// picks.
    /// </summary>
    public bool HasCanGetRewardMission()
    {        
        foreach (MissionDataBase database in _databases)
        {
            MissionData data = database.getCurrentMission();
            if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id) && !GameManager.Instance.PlayerProfile.MissionHasGetReward(data.Id))
            {
                return true;
            }

        }
        foreach (MissionData data in _dailyMissionList)
        {
            if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id) && !GameManager.Instance.PlayerProfile.MissionHasGetReward(data.Id))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Clears the flag on every group mission, but in the daily pool only on today's picks.
    /// </summary>
    public void SetAllMissionIsNotNew()
    {
        foreach (MissionDataBase db in _databases)
        {
            foreach (MissionData data in db.Database.Values)
            {
                GameManager.Instance.PlayerProfile.SetMissionNewFlag(data.Id, false);
            }
        }
        foreach (MissionData data in _dailyMissionList)
        {
            GameManager.Instance.PlayerProfile.SetMissionNewFlag(data.Id, false);
        }
    }

    /// <summary>
    /// With VALMELOR every finished, rewarded mission with an achievement id is pushed at 100%.
    /// Otherwise achievements are loaded first and only those not already returned are reported. An
    /// empty or "0" id means no achievement.
    /// </summary>
    public void ReportAllReportAchievements()
    {
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            foreach (MissionDataBase missionDb in _databases)
            {
                foreach (MissionData data in missionDb.Database.Values)
                {
                    if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id) && GameManager.Instance.PlayerProfile.MissionHasGetReward(data.Id) && !string.IsNullOrEmpty(data.AchievementId) && data.AchievementId != "0")
                    {
                        Zenmetor.Plugins.ASocial.PlayGameServices.UpdateProgress(data.AchievementId.ToUpper(), 100.0f);
                    }
                }
            }
        }
        else
        {
            // Nothing is reported unless a social platform is active, the network is reachable and
            // the local user is signed in.
            if ((Social.Active != null) && (Application.internetReachability != NetworkReachability.NotReachable) && Social.localUser.authenticated)
            {
                // The callback runs later and reads _databases and the profile flags at that time.
                // Daily missions are never reported.
                Social.LoadAchievements((IAchievement[] achievements) =>
                {
                    if ((achievements != null) && (achievements.Length > 0))
                    {
                        Debug.Log(achievements.Length + " achievements returned");

                        foreach (MissionDataBase missionDb in _databases)
                        {
                            foreach (MissionData data in missionDb.Database.Values)
                            {
                                if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id) && GameManager.Instance.PlayerProfile.MissionHasGetReward(data.Id) && !string.IsNullOrEmpty(data.AchievementId) && data.AchievementId != "0")
                                {
                                    bool found = false;
                                    foreach (IAchievement achievement in achievements)
                                    {
                                        // Ids are compared exactly, while the other branch sends
                                        // them upper-cased.
                                        if (achievement.id == data.AchievementId)
                                        {
                                            found = true;
                                            break;
                                        }
                                    }

                                    if (!found)
                                    {
                                        // Unlock the achievement using the Unity3D stardard API
                                        IAchievement announceAchievement = Social.CreateAchievement();
                                        announceAchievement.id = data.AchievementId;
                                        announceAchievement.percentCompleted = 100;
                                        announceAchievement.ReportProgress(result =>
                                        {
                                            if (result)
                                            {
                                                Debug.Log("Successfully reported progress");
                                            }
                                            else
                                            {
                                                Debug.Log("Failed to report progress");
                                            }
                                        });
                                    }
                                    else
                                    {
                                        Debug.Log("Already reported :" + data.AchievementId);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("No achievements returned");
                        // With no achievements loaded, every qualifying mission is reported.
                        foreach (MissionDataBase missionDb in _databases)
                        {
                            foreach (MissionData data in missionDb.Database.Values)
                            {
                                if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id) && GameManager.Instance.PlayerProfile.MissionHasGetReward(data.Id) && !string.IsNullOrEmpty(data.AchievementId) && data.AchievementId != "0")
                                {
                                    IAchievement achievement = Social.CreateAchievement();
                                    achievement.id = data.AchievementId;
                                    achievement.percentCompleted = 100;
                                    achievement.ReportProgress(result =>
                                    {
                                        if (result)
                                        {
                                            Debug.Log("Successfully reported progress");
                                        }
                                        else
                                        {
                                            Debug.Log("Failed to report progress");
                                        }
                                    });
                                }
                            }
                        }
                    }
                });
            }
        }
    }

	public void CheckMission()
    {
        // -1 disables the type filter.
        CheckMission(-1);
    }

    public void CheckMission(int type)
    {
        // Loads today's picks on the first check.
        if (_dailyMissionList.Count == 0)
        {
            checkRefreash();
        }
        if (_finishedMissionNumber == -1)
        {
            // Seeded before any flags change, so missions already finished do not trigger the hint
            // on the first call.
            _finishedMissionNumber = getSpecialMissionCount();
        }
        foreach (MissionDataBase db in _databases)
        {
            // The filter tests only the group's current mission type, then skips or checks the
            // whole group.
            if (type != -1 && type != (int)db.getCurrentMission().Type)
            {
                continue;
            }
            // Starts at the cursor, so missions after the current one can also be finished now.
            for(int index = db.getCurrentMissionIndex(); index < db.DataList.Count; ++index)
            {
                MissionData data = db.DataList[index];
                if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id))
                {
                    continue;
                }
                switch (data.Type)
                {
                    case MissionType.KillEnemy:                        
                        CheckKillEnemy(data);
                        break;
                    case MissionType.FinishTower:
                        CheckFinishTower(data);
                        break;
                    case MissionType.CollectCoins:
                        CheckCollectCoins(data);
                        break;
                    case MissionType.Levelup:
                        CheckLevelup(data);
                        break;
                    case MissionType.UpgradeWeapon:
                        CheckUpgradeWeapon(data);
                        break;
                    case MissionType.MultiPlay:
                        CheckMultiPlay(data);
                        break;
                    case MissionType.SkillUpgrade:
                        CheckSkillUpgrade(data);
                        break;
                    case MissionType.FloorClear:
                    case MissionType.FloorClear_Hard:
                        // The bool is true for FloorClear_Hard.
                        CheckFloorClear(data, (data.Type != MissionType.FloorClear));
                        break;
                    case MissionType.Combo:
                        CheckCombo(data);
                        break;
                    default:
                        
                        break;
                }

                
            }
        }
        // The daily switch has no FinishTower or Levelup case, and only daily picks handle
        // FloorClear_BossRush.
        foreach (MissionData data in _dailyMissionList)
        {
            if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id))
            {
                continue;
            }
            switch (data.Type)
            {
                case MissionType.KillEnemy:                    
                    CheckKillEnemyDaily(data);
                    break;
                case MissionType.CollectCoins:
                    CheckCollectCoinsDaily(data);
                    break;
                case MissionType.UpgradeWeapon:
                    CheckUpgradeWeaponDaily(data);
                    break;
                case MissionType.MultiPlay:
                    CheckMultiPlayDaily(data);
                    break;
                case MissionType.SkillUpgrade:
                    CheckSkillUpgradeDaily(data);
                    break;
                case MissionType.FloorClear:
                case MissionType.FloorClear_Hard:
                    CheckFloorClearDaily(data, data.Type == MissionType.FloorClear_Hard);
                    break;
                case MissionType.Combo:
                    CheckComboDaily(data);
                    break;
                case MissionType.FloorClear_BossRush:
                    CheckFinishBossRushDaily(data);
                    break;
                default:
                    
                    break;
            }
        }
        int specialNumberAfter = getSpecialMissionCount();
        if (specialNumberAfter > _finishedMissionNumber)
        {
            string hint = LanguageTextManager.GetString("IDS_QUEST_FINISH_HINT");
            // The format argument is the number of missions that just finished, as a string.
            // Example: 4 before and 6 after gives "2".
            hint = string.Format(hint, (specialNumberAfter - _finishedMissionNumber) + string.Empty);
            NotificationConfig.createNotification(hint, 3f);
        }
        // Updated even when the count drops, for example after a refresh changes the daily picks.
        _finishedMissionNumber = specialNumberAfter;
    }

    /// <summary>
    /// Progress of a daily pick is the current profile total minus its stored baseline. data needs
    /// a baseline in DailyMissions unless it is Combo or FloorClear_BossRush, which return early.
    /// </summary>
    public int getDailyMissionTargetNumber(MissionData data)
    {
        int total = 0;
        switch (data.Type)
        {
            case MissionType.CollectCoins: 
                total = GameManager.Instance.PlayerProfile.TotalSc;
                break;
            case MissionType.Combo:
                if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id)) {    //任務完成時，用顯示進度模擬任務設定值來判斷紀錄完, 90%進位
                    // The +0.1 then truncation rounds a fractional target up only from .9: 4.95
                    // shows as 5 and 4.5 as 4.
                    return (int)(data.TargetNumber + 0.1);
                }
                return GameManager.Instance.PlayerProfile.DailyCombo;
            case MissionType.FloorClear:
            case MissionType.FloorClear_Hard:
                bool hard = (MissionType.FloorClear_Hard == data.Type);
                // Sums plays over all levels, or over hard levels only for FloorClear_Hard. The
                // same rule is used in initDailyTargetNumber, so the two totals are comparable.
                foreach (string key in GameManager.Instance.PlayerProfile.LevelPlayerTimes.Keys)
                {
                    if (hard)
                    {
                        if (LevelManager.isHardLevel(key))
                        {
                            total += GameManager.Instance.PlayerProfile.LevelPlayerTimes[key];
                        }
                    }
                    else
                    {
                        total += GameManager.Instance.PlayerProfile.LevelPlayerTimes[key];
                    }
                }
                break;
            case MissionType.KillEnemy:
                if (GameManager.Instance.PlayerProfile.KillEnemy.ContainsKey(data.SubMissionType))
                {
                    total = GameManager.Instance.PlayerProfile.KillEnemy[data.SubMissionType];
                }
                break;
            case MissionType.MultiPlay:
                total = GameManager.Instance.PlayerProfile.PlayMultiPlayerTimes;
                break;
            case MissionType.SkillUpgrade:
                total = GameManager.Instance.PlayerProfile.UpgradeSkillTimes;
                break;
            case MissionType.UpgradeWeapon:
                total = GameManager.Instance.PlayerProfile.UpgradeWeaponTimes;
                break;
            case MissionType.FloorClear_BossRush:
                if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id))
                {
                    return (int)(data.TargetNumber + 0.1);
                }
                // Reset is checked before the count is read, so the count belongs to the current
                // period.
                BossRushManager.Instance.checkReset();
                return BossRushManager.Instance.getTotalFinishTimes();
            default:
                break;
        }
        // For other types total stays 0, and the default baseline is -TargetNumber, so the result
        // is 0 - (-T) = T.
        return total - GameManager.Instance.PlayerProfile.DailyMissions[data.Id];
    }

    /// <summary>
    /// Stores, keyed by Id, a snapshot of the counter the pick will be measured against; later
    /// progress is counter minus snapshot.
    /// </summary>
    private void initDailyTargetNumber(MissionData data, Dictionary<string, int> dailyTargetNumber)
    {
        int total = 0;
        switch (data.Type)
        {
            case MissionType.CollectCoins:
                dailyTargetNumber.Add(data.Id, GameManager.Instance.PlayerProfile.TotalSc);
                break;
            case MissionType.Combo:
                dailyTargetNumber.Add(data.Id, 0);
                break;
            case MissionType.FloorClear:
            case MissionType.FloorClear_Hard:
                bool hard = (MissionType.FloorClear_Hard == data.Type);
                foreach (string key in GameManager.Instance.PlayerProfile.LevelPlayerTimes.Keys)
                {
                    if (hard)
                    {
                        if (LevelManager.isHardLevel(key))
                        {
                            total += GameManager.Instance.PlayerProfile.LevelPlayerTimes[key];
                        }
                    }
                    else
                    {
                        total += GameManager.Instance.PlayerProfile.LevelPlayerTimes[key];
                    }
                }
                dailyTargetNumber.Add(data.Id, total);
                break;
            case MissionType.KillEnemy:
                if (GameManager.Instance.PlayerProfile.KillEnemy.ContainsKey(data.SubMissionType))
                {
                    total = GameManager.Instance.PlayerProfile.KillEnemy[data.SubMissionType];
                }
                dailyTargetNumber.Add(data.Id, total);
                break;
            case MissionType.MultiPlay:
                dailyTargetNumber.Add(data.Id, GameManager.Instance.PlayerProfile.PlayMultiPlayerTimes);
                break;
            case MissionType.SkillUpgrade:
                dailyTargetNumber.Add(data.Id, GameManager.Instance.PlayerProfile.UpgradeSkillTimes);
                break;
            case MissionType.UpgradeWeapon:
                dailyTargetNumber.Add(data.Id, GameManager.Instance.PlayerProfile.UpgradeWeaponTimes);
                break;
            case MissionType.FloorClear_BossRush:
                // Boss rush progress comes from BossRushManager, so the baseline is 0.
                // removeMission runs unless the mission is finished and unclaimed.
                dailyTargetNumber.Add(data.Id, 0);
                if (!GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id) || GameManager.Instance.PlayerProfile.MissionHasGetReward(data.Id))
                {
                    GameManager.Instance.PlayerProfile.removeMission(data.Id);
                }
                break;
            default:
                // Stored negated so that getDailyMissionTargetNumber reports the target itself.
                dailyTargetNumber.Add(data.Id, -(int)data.TargetNumber);
                break;
        }
    }

    /// <summary>
    /// Uses BossRushManager's finish count directly, with no baseline.
    /// </summary>
    private void CheckFinishBossRushDaily(MissionData data)
    {
        if (data._type != MissionType.FloorClear_BossRush)
        {
            return;
        }        
        BossRushManager.Instance.checkReset();

        if (BossRushManager.Instance.getTotalFinishTimes() >= data.TargetNumber)
        {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    /// <summary>
    /// Lifetime kills of the SubMissionType; a subtype with no entry leaves the mission unfinished.
    /// </summary>
    private void CheckKillEnemy(MissionData data)
    {
        if (data.Type != MissionType.KillEnemy)
        {
            return;
        }
        if (GameManager.Instance.PlayerProfile.KillEnemy.ContainsKey(data.SubMissionType))
        {
            int count = GameManager.Instance.PlayerProfile.KillEnemy[data.SubMissionType];
            if (count >= data.TargetNumber)
            {
                GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
            }
        }
    }

    /// <summary>
    /// Counts only kills since the baseline. Example: baseline 120, now 150, target 30 gives 30
    /// &gt;= 30, so finished.
    /// </summary>
    private void CheckKillEnemyDaily(MissionData data)
    {
        if (data.Type != MissionType.KillEnemy)
        {
            return;
        }
        if (GameManager.Instance.PlayerProfile.KillEnemy.ContainsKey(data.SubMissionType))
        {
            int count = GameManager.Instance.PlayerProfile.KillEnemy[data.SubMissionType] - GameManager.Instance.PlayerProfile.DailyMissions[data.Id];
            if (count >= data.TargetNumber)
            {
                GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
            }
        }
    }

    /// <summary>
    /// Finished once the level named by SubMissionType has been played at least once; TargetNumber
    /// is not read.
    /// </summary>
    private void CheckFinishTower(MissionData data)
    {
        if (data.Type != MissionType.FinishTower)
        {
            return;
        }
        if (GameManager.Instance.PlayerProfile.LevelPlayerTimes.ContainsKey(data.SubMissionType) && GameManager.Instance.PlayerProfile.LevelPlayerTimes[data.SubMissionType] >= 1)
        {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    /// <summary>
    /// Lifetime TotalSc against the target.
    /// </summary>
    private void CheckCollectCoins(MissionData data)
    {
        if (data.Type != MissionType.CollectCoins)
        {
            return;
        }
        if (GameManager.Instance.PlayerProfile.TotalSc  >= data.TargetNumber)
        {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    /// <summary>
    /// TotalSc gained since the baseline against the target.
    /// </summary>
    private void CheckCollectCoinsDaily(MissionData data)
    {
        if (data.Type != MissionType.CollectCoins)
        {
            return;
        }
        if (GameManager.Instance.PlayerProfile.TotalSc - GameManager.Instance.PlayerProfile.DailyMissions[data.Id] >= data.TargetNumber)
        {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    /// <summary>
    /// Player level against the target.
    /// </summary>
    private void CheckLevelup(MissionData data)
    {
        if (data.Type != MissionType.Levelup)
        {
            return;
        }
        if (GameManager.Instance.PlayerProfile.CurrentLevel >= data.TargetNumber)
        {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    /// <summary>
    /// Sums the dictionary sizes of the non-daily groups, so a repeated Id counts once and daily
    /// missions are left out.
    /// </summary>
    public int getMissionCount()
    {
        int answer = 0;
        foreach (MissionDataBase db in _databases)
        {
            answer += db.Count();
        }
        return answer;
    }

    /// <summary>
    /// Lifetime weapon upgrades against the target.
    /// </summary>
    private void CheckUpgradeWeapon(MissionData data)
    {
        if (data.Type != MissionType.UpgradeWeapon)
        {
            return;
        }
        if (GameManager.Instance.PlayerProfile.UpgradeWeaponTimes >= data.TargetNumber)
        {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    /// <summary>
    /// Weapon upgrades since the baseline against the target.
    /// </summary>
    private void CheckUpgradeWeaponDaily(MissionData data)
    {
        if (data.Type != MissionType.UpgradeWeapon)
        {
            return;
        }
        if (GameManager.Instance.PlayerProfile.UpgradeWeaponTimes - GameManager.Instance.PlayerProfile.DailyMissions[data.Id] >= data.TargetNumber)
        {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    /// <summary>
    /// Lifetime multiplayer games against the target.
    /// </summary>
    private void CheckMultiPlay(MissionData data)
    {
        if (data.Type != MissionType.MultiPlay)
        {
            return;
        }
        if (GameManager.Instance.PlayerProfile.PlayMultiPlayerTimes   >= data.TargetNumber)
        {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    /// <summary>
    /// Multiplayer games since the baseline against the target.
    /// </summary>
    private void CheckMultiPlayDaily(MissionData data)    
    {
        if (data.Type != MissionType.MultiPlay)
        {
            return;
        }
        if (GameManager.Instance.PlayerProfile.PlayMultiPlayerTimes - GameManager.Instance.PlayerProfile.DailyMissions[data.Id] >= data.TargetNumber)
        {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    /// <summary>
    /// Lifetime skill upgrades against the target.
    /// </summary>
    private void CheckSkillUpgrade(MissionData data)
    {
        if (data.Type != MissionType.SkillUpgrade)
        {
            return;
        }
        if (GameManager.Instance.PlayerProfile.UpgradeSkillTimes >= data.TargetNumber)
        {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    /// <summary>
    /// Skill upgrades since the baseline against the target.
    /// </summary>
    private void CheckSkillUpgradeDaily(MissionData data)
    {
        if (data.Type != MissionType.SkillUpgrade)
        {
            return;
        }
        if (GameManager.Instance.PlayerProfile.UpgradeSkillTimes - GameManager.Instance.PlayerProfile.DailyMissions[data.Id] >= data.TargetNumber)
        {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    /// <summary>
    /// The guard accepts either floor type, but isHard from the caller decides whether only hard
    /// levels are summed.
    /// </summary>
    private void CheckFloorClear(MissionData data, bool isHard)
    {
        if (data.Type != MissionType.FloorClear && data.Type != MissionType.FloorClear_Hard)
        {
            return;
        }
        int total = 0;
        foreach (string key in GameManager.Instance.PlayerProfile.LevelPlayerTimes.Keys)
        {
            if (isHard)
            {
                if (LevelManager.isHardLevel(key))
                {
                    total += GameManager.Instance.PlayerProfile.LevelPlayerTimes[key];
                }
            }
            else
            {
                total += GameManager.Instance.PlayerProfile.LevelPlayerTimes[key];
            }
        }
        if (total >= data.TargetNumber)
        {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    /// <summary>
    /// Same sum as CheckFloorClear, minus the baseline that initDailyTargetNumber took with the
    /// same rule.
    /// </summary>
    private void CheckFloorClearDaily(MissionData data, bool isHard)
    {
        if (data.Type != MissionType.FloorClear && data.Type != MissionType.FloorClear_Hard)
        {
            return;
        }
        int total = 0;
        foreach (string key in GameManager.Instance.PlayerProfile.LevelPlayerTimes.Keys)
        {
            if (isHard)
            {
                if (LevelManager.isHardLevel(key))
                {
                    total += GameManager.Instance.PlayerProfile.LevelPlayerTimes[key];
                }
            }
            else
            {
                total += GameManager.Instance.PlayerProfile.LevelPlayerTimes[key];
            }
        }
        if (total - GameManager.Instance.PlayerProfile.DailyMissions[data.Id] >= data.TargetNumber)
        {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    /// <summary>
    /// Best combo ever against the target.
    /// </summary>
    private void CheckCombo(MissionData data)
    {
        if (data.Type != MissionType.Combo)
        {
            return;
        }
        if (GameManager.Instance.PlayerProfile.MaxCombo >= data.TargetNumber)
        {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    /// <summary>
    /// Today's combo, reset to 0 on each refresh, against the target.
    /// </summary>
    private void CheckComboDaily(MissionData data)
    {
        if (data.Type != MissionType.Combo)
        {
            return;
        }
        if (GameManager.Instance.PlayerProfile.DailyCombo >= data.TargetNumber)
        {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }
}
