/*
 * Indexes LevelData by _levelId and answers progression queries: the next floor, the last unlocked
 * level, sorted floor lists and endless or next-tower unlocks. Hard variants carry a trailing "_h"
 * on level and tower ids, which isHardLevel tests and GetLevel and GetSortedLevelList append when
 * GameManager reports hard mode. Unlock state lives in the player profile's LevelUnlocked and
 * TowerUnlocked maps. Several methods use the dictionary indexer directly, so an unknown id there
 * throws KeyNotFoundException, unlike the class indexer, which logs and returns null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelManager : IEnumerable<LevelData>
{	
	private Dictionary<string, LevelData> _database;
	
	public LevelManager(LevelDataBase list)
	{
		_database = new Dictionary<string, LevelData>();

		// Rows with empty ids are skipped; a repeated id makes Add throw, which is logged, and the
		// first row stays.
		foreach (LevelData item in list._dataTable) {		
			if(string.IsNullOrEmpty(item._levelId))
			{	
				Logger.logError( LOG_TYPE.EnemyManager, "LevelManager id is null");			
				continue;
			}
			try{
				_database.Add(item._levelId, item);
			}
			catch
			{
				Logger.logError( LOG_TYPE.EnemyManager, "Duplicated level Id found in database: " + item._levelId);
			}
		} 

	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	
	public LevelData this[string name] {
		get {
			LevelData value;
			if (_database.TryGetValue(name, out value))
				return value;
			
			Logger.logError( LOG_TYPE.EnemyManager, "can not find Level: " + name );
			return null;
		}
	}
	
	/// <summary>
	/// Example: "tower_01_level_06_h" becomes "tower_01_level_06"; ids without the suffix come back
	/// unchanged.
	/// </summary>
	public static string changeToNormalLevel(string id)
	{
		if ( LevelManager.isHardLevel(id) )
			id = id.Substring(0, id.Length - 2);
		return id;
	}
	
	/// <summary>
	/// Besides reporting whether that level is unlocked, moves ShowHardModePopup from 0 to 1; any
	/// other value is left alone.
	/// </summary>
	public static bool isUnlockHardMode()
	{
		bool show = GameManager.Instance.PlayerProfile.IsLevelUnLocked("tower_01_level_06_hard");
		if ( GameManager.Instance.PlayerProfile.ShowHardModePopup == 0 )
			GameManager.Instance.PlayerProfile.ShowHardModePopup = 1;
		return show;
	}

	public IEnumerator<LevelData> GetEnumerator()
	{
		return (IEnumerator<LevelData>)_database.Values.GetEnumerator();
	}
	
	/// <summary>
	/// Returns "" for a tutorial level and the current id when no later floor exists. Otherwise it
	/// matches the same tower, the same hard or normal kind and a floor one higher; with no break,
	/// the last match in dictionary order wins. Example: floor 3 yields that tower's floor 4 id.
	/// </summary>
	public string GetNextLevel(string currentLevel)
	{
		string levelName = string.Empty;
		
		LevelData tempLevel = _database[currentLevel];
		if(tempLevel._difficulty.ToUpper() == "TUTORIAL")
			return levelName;
		
		bool hasNextLevel = false;
		
		foreach(LevelData ld in _database.Values)
		{
			if(ld._towerId.ToUpper() == tempLevel._towerId.ToUpper() && 
				LevelManager.isHardLevel(ld._levelId) == LevelManager.isHardLevel(currentLevel) &&
				ld._floor_Id == (tempLevel._floor_Id + 1))
			{
				hasNextLevel = true;
				levelName = ld._levelId;
			}
		}
		
		if(!hasNextLevel)
			return currentLevel;
		return levelName;
	}
	
	/// <summary>
	/// True only when the id ends in "_h"; it reads the last two characters, so the id needs at
	/// least two.
	/// </summary>
	public static bool isHardLevel(string id)
	{
		return id[id.Length-1] == 'h' && id[id.Length - 2] == '_';
	}
	
	/// <summary>
	/// A LevelUnlocked value of 2 on the tower's first endless floor means the message was shown; a
	/// tower with no endless level reports true.
	/// </summary>
	public bool IsEndLessModeUnlockMessageShowed(string curLevelId)
	{
		bool hasShowed = false;
		
		LevelData curLevel =  _database[curLevelId];
		string levelName = GetLevel(curLevel._towerId, "ENDLESS", 1);
		if(string.Empty == levelName)
			return true;
		
		if(GameManager.Instance.PlayerProfile.LevelUnlocked.ContainsKey(levelName))
		{
			int value = GameManager.Instance.PlayerProfile.LevelUnlocked[levelName];
			if(value == 2)
				hasShowed = true;
		}
		return hasShowed;
	}
	
	/// <summary>
	/// Writes 2, the value the check above looks for; GetLevel adds "_h" in hard mode, so the key
	/// follows the current mode.
	/// </summary>
	public void SetEndlessModeUnlockShowed(string curLevelId)
	{
		LevelData curLevel =  _database[curLevelId];
		string levelName = GetLevel(curLevel._towerId, "ENDLESS", 1);
		GameManager.Instance.PlayerProfile.LevelUnlocked[levelName] = 2;
	}
	
	/// <summary>
	/// Only NORMAL levels can be last; true when no NORMAL level of the same tower sits one floor
	/// higher.
	/// </summary>
	public bool IsNormalModeLast(string curLevelId)
	{
		//if last level in normal mode , then endless mode will be unlocked
		LevelData curLevel =  _database[curLevelId];
		
		bool hasNextLevel = false;
		string difficult = curLevel._difficulty;
		if(difficult.ToUpper() != "NORMAL")
		{
			return false;
		}
		foreach(LevelData ld in _database.Values)
		{
			if(ld._difficulty.ToUpper() == difficult.ToUpper() && 
				 ld._towerId.ToUpper() == curLevel._towerId.ToUpper() && 
				  ld._floor_Id == (curLevel._floor_Id + 1))
			{
				hasNextLevel = true;
				break;
			}
		}
		
		return !hasNextLevel;
	}
	
	/// <summary>
	/// Same last-normal-floor test as IsNormalModeLast, then unlocks the tower's first endless
	/// floor with value 1, below the 2 that marks the message as shown.
	/// </summary>
	public void TryUnlockEndless(string curLevelId)
	{
		//if last level in normal mode , then endless mode will be unlocked
		LevelData curLevel =  _database[curLevelId];
		
		bool hasNextLevel = false;
		string difficult = curLevel._difficulty;
		if(difficult.ToUpper() != "NORMAL")
		{
			return;
		}
		foreach(LevelData ld in _database.Values)
		{
			if(ld._difficulty.ToUpper() == difficult.ToUpper() && 
				 ld._towerId.ToUpper() == curLevel._towerId.ToUpper() && 
				  ld._floor_Id == (curLevel._floor_Id + 1))
			{
				hasNextLevel = true;
				break;
			}
		}

		if(!hasNextLevel)
		{
			string levelName = GetLevel(curLevel._towerId, "ENDLESS", 1);
			GameManager.Instance.PlayerProfile.UnlockLevel(levelName, 1);
		}
	}
	
	/// <summary>
	/// Strips "_h" from the tower id for hard levels before asking GameManager for tower data;
	/// dungeon towers and towers with no next tower id stop here. The floor check ignores
	/// difficulty and uses the unstripped _towerId, so any level one floor higher in the same tower
	/// blocks the unlock.
	/// </summary>
	public void TryUnlockNextTower(string curLevelId)
	{
		LevelData curLevel =  _database[curLevelId];
		string towerId = curLevel._towerId;
		if ( LevelManager.isHardLevel(curLevelId) )
			towerId = towerId.Substring(0, towerId.Length - 2);
		TowerData td = GameManager.Instance.GetTowerData(towerId);
		if(td._isDungeon)
			return;
		
		string towerName = GameManager.Instance.GetNextTowerId(td._towerId);
		if(string.Empty == towerName)
			return;
		
		bool hasNextLevel = false;
		foreach(LevelData ld in _database.Values)
		{
			if(ld._towerId.ToUpper() == curLevel._towerId.ToUpper() && 
				ld._floor_Id == (curLevel._floor_Id + 1))
			{
				hasNextLevel = true;
				break;
			}
		}
		
		if(!hasNextLevel)
		{
			GameManager.Instance.PlayerProfile.UnlockTower(towerName);
		}
	}
	
	/// <summary>
	/// Returns the first match in dictionary order, or "" when none; in hard mode a found id gets
	/// "_h" appended.
	/// </summary>
	public string GetLevel(string towerId, string difficulty, int floor)
	{
		string levelName = string.Empty;
		foreach(LevelData ld in _database.Values)
		{
			if( ld._towerId.ToUpper() == towerId.ToUpper() && 
				ld._difficulty.ToUpper() == difficulty.ToUpper() && 
				ld._floor_Id == floor )
			{
				levelName = ld._levelId;
				break;
			}
		}
		if ( GameManager.Instance.IsHardMode && levelName.Length != 0)
		{
			levelName = levelName + "_h";
		}

		return levelName;
	}
	
	/// <summary>
	/// In hard mode "tower_01" becomes "tower_01_h" before filtering; tutorials are left out and
	/// the result is sorted by floor ascending. List.Sort is not stable, so levels sharing a floor
	/// may come back in any order.
	/// </summary>
	public List<LevelData> GetSortedLevelList(string towerId)
	{
		if ( GameManager.Instance.IsHardMode )
			towerId = towerId + "_h";
		List<LevelData> sortedLevels = new List<LevelData>();
		foreach( LevelData ld in _database.Values)
		{
			if ( ld._towerId.ToUpper() == towerId.ToUpper() && ld._difficulty.ToUpper() != "TUTORIAL" )
				sortedLevels.Add(ld);
		}
		
		sortedLevels.Sort( LevelDataCompare );
		
		return sortedLevels;
    }

	public List<LevelData> GetSortedLevelList()
	{
		List<LevelData> sortedLevels = new List<LevelData>();
		foreach( LevelData ld in _database.Values)
		{
			if ( ld._difficulty.ToUpper() != "TUTORIAL")
				sortedLevels.Add(ld);
		}
		
		sortedLevels.Sort( LevelDataCompare );
		
		return sortedLevels;
	}

	/// <summary>
	/// Scans down from the highest floor and returns the first level id present in LevelUnlocked;
	/// if the dungeon is not in TowerUnlocked or none of its levels is unlocked, returns dungeonId
	/// + "_locked".
	/// </summary>
	public string GetLastLockedLevel_Dungeon(string dungeonId)
	{
		Dictionary<string, int> levelUnlocked = GameManager.Instance.PlayerProfile.LevelUnlocked;
		if(GameManager.Instance.PlayerProfile.TowerUnlocked.ContainsKey(dungeonId))
		{
			List<LevelData> levelDatas = GetSortedLevelList(dungeonId);
			for(int i = levelDatas.Count; i > 0; i--)
			{
				if(levelUnlocked.ContainsKey(levelDatas[i -1]._levelId))
					return levelDatas[i - 1]._levelId;
			}
		}
		return (dungeonId + "_locked");
	}
	
	/// <summary>
	/// Tries tower_02, then tower_01, returning the highest unlocked floor found; otherwise falls
	/// back to tower_01's lowest floor, so tower_01 needs at least one non-tutorial level for the
	/// current mode or indexing [0] throws.
	/// </summary>
	public	string GetLastLockedLevel()
	{
	
		Dictionary<string, int> levelUnlocked = GameManager.Instance.PlayerProfile.LevelUnlocked;
		string towerId = "tower_02";
		
		if(GameManager.Instance.PlayerProfile.TowerUnlocked.ContainsKey(towerId))
		{
			List<LevelData> levelDatas_Tower2 = GetSortedLevelList(towerId);
			for(int i = levelDatas_Tower2.Count; i > 0; i--)
			{
				if(levelUnlocked.ContainsKey(levelDatas_Tower2[i - 1]._levelId))
					return levelDatas_Tower2[i - 1]._levelId;
			}
		}
		
		towerId = "tower_01";
		List<LevelData> levelDatas_Tower1 = GetSortedLevelList(towerId);
		for(int i = levelDatas_Tower1.Count; i > 0; i--)
		{
			if(levelUnlocked.ContainsKey(levelDatas_Tower1[i - 1]._levelId))
				return levelDatas_Tower1[i - 1]._levelId;
		}
		
		return levelDatas_Tower1[0]._levelId;
	}
	
	/// <summary>
	/// Returns the same fixed id whether or not the level exists; absence is only logged.
	/// </summary>
	public string GetTutorialLevel()
	{
		foreach(LevelData item in _database.Values)
		{
			if(item._levelId.Equals("tower_01_level_00_tutorial"))
			{
				return item._levelId;
			}
		}
		
		Debug.LogError("there is no tutorial level");
		return "tower_01_level_00_tutorial";
	}
	
	/// <summary>
	/// Orders by _floor_Id ascending; equal floors compare as 0.
	/// </summary>
	private int LevelDataCompare(LevelData item1, LevelData item2)
	{
		if(item1._floor_Id == item2._floor_Id)
			return 0;
		else if(item1._floor_Id < item2._floor_Id)
			return -1;
		else
			return 1;
	}
}
