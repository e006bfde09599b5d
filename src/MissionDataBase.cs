/*
 * Wraps one group of missions, keeping the given list in its original order next to a dictionary
 * keyed by Id for lookups. A cursor into the list marks the group's current mission.
 * setCurrentMission moves that cursor by reading the finished and reward flags on GameManager's
 * PlayerProfile. Enumeration, Count and Database all go through the dictionary, while
 * getCurrentMission and DataList use the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class MissionDataBase : IEnumerable, IEnumerable<MissionData>
{
    private Dictionary<string, MissionData> _database;
    private List<MissionData> _missionList;
    private int _currentMission;

    public MissionDataBase(List<MissionData> list)
    {
        _database = new Dictionary<string, MissionData>();
        _missionList = list;
        _currentMission = 0;
        // A repeated Id is logged, and the dictionary keeps the first entry for it. The list still
        // holds both entries, so DataList can be longer than Count().
        foreach (MissionData t in list)
        {
            try
            {
                _database.Add(t.Id, t);
            }
            catch
            {
                Debug.LogError("Duplicated item found in database: " + t._id);
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }
    /// <summary>
    /// 查询ID
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public MissionData this[string id]
    {
        get
        {
            if (id == null)
                Debug.LogError("mission name == null");

            MissionData result;
            if (_database.TryGetValue(id, out result))
            {
                return result;
            }
            else
            {
                return null;
            }
        }
    }
    /// <summary>
    /// 数据库大小
    /// </summary>
    /// <returns></returns>
    public int Count()
    {
        return _database.Count;
    }

    public Dictionary<string, MissionData> Database
    {
        get
        {
            return _database;
        }
    }

    public List<MissionData> DataList
    {
        get
        {
            return _missionList;
        }
    }

    public IEnumerator<MissionData> GetEnumerator()
    {
        return _database.Values.GetEnumerator();
    }

    public MissionData getCurrentMission()
    {
        return _missionList[_currentMission];
    }

    public int getCurrentMissionIndex()
    {
        return _currentMission;
    }

    /// <summary>
    /// Stops on the first mission that is not both finished and rewarded. Example with three
    /// missions where the first two are done: the index is 2. If all three are done, the loop
    /// reaches 3 and the final decrement leaves it on the last one, 2.
    /// </summary>
    public void setCurrentMission()
    {
        _currentMission = 0;
        foreach (MissionData data in _missionList)
        {
            if (!GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id) || !GameManager.Instance.PlayerProfile.MissionHasGetReward(data.Id))
            {
                return;
            }
            _currentMission++;
        }
        _currentMission--;
    }

    /// <summary>
    /// Counts finished missions in list order, but returns early on the first FinishTower mission
    /// that is finished and not rewarded, counting that mission too. Example with A finished, B a
    /// finished but unclaimed FinishTower, and C finished: the result is 2.
    /// </summary>
    public int getSpecialCount()
    {
        int answer = 0;
        foreach (MissionData data in _missionList)
        {
            if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id))
            {
                answer++;
                if (data.Type == MissionType.FinishTower && !GameManager.Instance.PlayerProfile.MissionHasGetReward(data.Id))
                {
                    return answer;
                }
            }
        }
        return answer;
    }

}
