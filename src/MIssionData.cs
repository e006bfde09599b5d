/// <summary>
/// Serializable definition of one mission. It is edited through its public underscore fields and
/// read elsewhere through read-only properties; New is the only property with a setter. The card
/// controller reads _rewardType directly because it has no property, and isDailyMission counts a
/// mission as daily when _group equals MissionGroup.Daily.
/// </summary>
[System.Serializable]
public class MissionData
{
	public string Id
	{
		get
		{
			return _id;
		}
	}	
	
	public MissionType Type
	{
		get
		{
			return _type;
		}
	}

	public string SubMissionType
	{
		get
		{
			return _subMissionType;
		}
	}

	/// <summary>
	/// TargetNumber is a float, so the card computes progress values and the bar fraction in
	/// floating point.
	/// </summary>
	public float TargetNumber
	{
		get
		{
			return _targetNumber;
		}
	}
	
	public string Description
	{
		get
		{
			return _description;
		}
	}
	
	public int StarLevel
	{
		get
		{
			return _starLevel;
		}
	}
	
	public int FinishStarLevel
	{
		get
		{
			return _finishStarLevel;
		}
	}
	
	public int Reward
	{
		get
		{
			return _reward;
		}
	}

	public UnityEngine.GameObject ThumbIconPrefab
	{
		get
		{
			return _thumbIconPrefab;
		}
	}
	
	public int Order
	{
		get
		{
			return _order;
		}
	}	
			
	public bool New
	{
		get
		{
			return _new;
		}
		set
		{
			_new = value;
		}
	}	
	
	public string AchievementId
	{
		get	
		{
			return _achievementId;
		}
	}

    public int Group
    {
        get
        {
            return _group;
        }
    }
	
	
    public bool isDailyMission()
    {
        return _group == (int)MissionGroup.Daily;
    }
	
	
	#region MissionData
	public string _id;
	public MissionType _type;
	public string _subMissionType;
	public float _targetNumber;
    public int _group;
	public string _description;	
	public int _starLevel;
	public int _finishStarLevel;
	public int _reward;
	public UnityEngine.GameObject _thumbIconPrefab;	
	public int _order;			
	public bool _new;
	public string _achievementId;
    public int _rewardType;
    public int _difficulty;
	#endregion
}
