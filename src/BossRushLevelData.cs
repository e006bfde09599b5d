/*
 * Serializable boss rush level entry holding its level id, rewards, finish cap, index, recommended
 * level and boss time steps.
 */
using UnityEngine;
using System;

[Serializable()]
public class BossRushLevelData {
	public string _levelId;
	public int _rewardSc;
	public int _rewardHc;
	public int _maxFinishTime;
	public int _index;
	public int _recommendLevel;
	public int[] _bossTimeStep;
}
