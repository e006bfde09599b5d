/*
 * ScriptableObject asset that holds the array of daily bonus rewards, read through Items.
 */
using UnityEngine;

public class DailyBonusDataList : ScriptableObject {
	public DailyBonusData[] _items;
	public DailyBonusData[] Items{
		get{return _items;}
	}
}
