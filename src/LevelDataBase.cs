/*
 * Serializable level rows and the asset that holds them; LevelManager keys rows by _levelId and
 * compares _towerId and _difficulty without regard to case.
 */
using UnityEngine;

[System.Serializable]
public class LevelData
{
	public string 		_levelId;               //关卡ID
	public string 		_name;
	public string 		_desc;
	public string 		_towerId;               //Tower的ID
	public string 		_towerName;
	/// <summary>
	/// LevelManager sorts levels by this value and finds the next level as this value plus one
	/// within the same tower.
	/// </summary>
	public int          _floor_Id;              //层数
	public string 		_difficulty;            //Difficulty  ： Tutorial，Easy，Normal，Hard，Impossible，None
	public int  		_timeGoal;              //关卡的胜利判定时间限制，以秒计
	public int  		_reward;                //通关胜利奖励
	public string         recommendWeaponStoreId;
	public string[] 	_mapGroup;
}

public class LevelDataBase : ScriptableObject
{
	public LevelData[] _dataTable;
}
