/*
 * Serializable map definitions and the asset that holds them: each MapData carries judgement,
 * reward and spawn settings plus wave groups, branch groups and whole-map wave modifiers. A Wave
 * lists its enemy spawns, a trigger id and a trigger rate for moving to the next wave.
 */
using UnityEngine;
using System;

[Serializable]
public class AllWave
{
	public string _mode;
	public float _value;
}

[Serializable]
public class EnemySpawnData
{
	public string _enemyId;     //怪物的id
	public int _enemyAmount;    //本波怪物数量
	public string _enemyType;     //刷怪类型
}
 
[Serializable]
 public class Wave
{
	public int _mode;                 //波的类型 ： RANDOM / PRESET
	public int _triggerId;              //下一波 的触发条件  （0 – 10 & 20-29)
	public float _triggerRatePercent;     //第一个触发点: 当前怪物数量/当前波的怪物总数量, 满足关系时触发下波
	public EnemySpawnData[] _enemySpawnDataList;
	
	/// <summary>
	/// Any _triggerId below 0 or above 29 is logged and read as 0, so 35 gives 0; values from 0 to
	/// 29 pass through unchanged.
	/// </summary>
	public int TriggerID {
		get {
			if(_triggerId < 0 || _triggerId > 29)
			{
				Logger.logError(LOG_TYPE.MapManager, "TriggerID is wrong: " + _triggerId);
				return 0;
			}
			return _triggerId;
		}
	}
	
}


[Serializable]
public class MapData
{	
	public string _mapId;           //地图 ID  : m_
	public string _name;            //地图名称
	public string _desc;            //地图介绍
	public string _sceneId;         //所在的scene id 场景编号
	public int _areaId;          //区域编号
	public string _victoryJudgeStr;         //有没有特殊的判定
	public int _victoryNumber;                 //特殊的没判定数值
	public string _failJudgeStr;                //失败判定
	public int _failNumber;                     //失败数值
	public string _rewardStr;               //奖励编号：金币，经验，道具
	public int _rewardAmount;               //奖励数值
	public string _spawnMode ;               //怪物生成方式
	public string _mapEffectMode;            //有没有特效地图的ID
	public float _mapEffectValue ;            //特效地图的生效数值
	
	public Wave[] 	_waveGroup;
	public Wave[] 	_branchGroup;
	public AllWave[] 	_allWaveGroup;
}

public class MapDataBase : ScriptableObject
{
	public MapData[] _dataTable;
}
