/*
 * Asset table mapping a last IAP id to the IAP id to recommend, plus a recommendation percent.
 */
using UnityEngine;

[System.Serializable]
public class IapOneTimeRecommendData
{
	public string _lastIapId;
	public string _recommendIapId;
}

public class IapOneTimeRecommendDataBase : ScriptableObject
{
	public float		_recommendHcPercent;
	public IapOneTimeRecommendData[] _dataTable;
}
