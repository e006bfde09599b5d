/*
 * Stores the current level data, endless data and loop count; the properties read and write the
 * fields unchecked, and Clear restores the constructor's state.
 */
using UnityEngine;

public class CurrentLvlData
{
	private LevelData _levelData;

	private EndlessData _endlessData;

	/// <summary>
	/// Both the constructor and Clear set this to -1, with both data references null.
	/// </summary>
	private int _currentLoopCount;

	//////////////////////
	public CurrentLvlData()
	{
		_levelData = null;

        _endlessData = null;

		_currentLoopCount = -1;
	}

	public void Clear()
	{
		_levelData = null;

        _endlessData = null;

		_currentLoopCount = -1;
	}

	#region Public Property
    public LevelData CurrentLevelData
	{
		get
		{
			return _levelData;
		}

		set
		{
			_levelData = value;
		}
	}

    public EndlessData CurrentEndlessData
	{
		get
		{
			return _endlessData;
		}

		set
		{
			_endlessData = value;
		}
	}

	public int CurrentLoopCount
    {
        get
        {
            return _currentLoopCount;
        }

        set
        {
            _currentLoopCount = value;
        }
    }
	#endregion Public Property
}
