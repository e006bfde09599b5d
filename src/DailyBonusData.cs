/*
 * Serializable record of one daily bonus reward: its kind, item id, amount and thumbnail prefab.
 */
using UnityEngine;

public enum DailyBonusRewardType : int {
	GOLD = 0,
	HC = 1,
	ITEM = 2,
	XP = 3,
	MAX = 4
}

[System.Serializable]
public class DailyBonusData {
	public DailyBonusRewardType _type;
	public string _itemId;
	public int _amount;
	public GameObject _thumPrefab;
}
