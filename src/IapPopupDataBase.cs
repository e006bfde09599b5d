/*
 * Asset table mapping a most-consumed IAP id to a recommended one, with a separate default
 * recommended id.
 */
using UnityEngine;
using System;

[System.Serializable]
public class IapPopupData
{
	public string 	_mostConsumeIapId;
	public string 	_recommendIapId;
}


public class IapPopupDataBase : ScriptableObject
{
	public string 		_defaultRecommendIapId;
	public IapPopupData[] 	_dataTable;
}
