/*
 * Holds recommended-purchase state: the purchase data behind a read-only property, and a local
 * file path under the persistent data folder.
 */
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using System.IO;
using LitJson;
public class IAPRecommendManager : MonoBehaviour
{
	public const string Key = "+/ACBEDGFIHKJMLONQPSRUTWVYXZacbedgfihkjmlonqpsrutwvyxz";
	public const string Value = "._LydeYoXAuspvwxkOhTZMHCDmfNPVJBtEGUaqIgQzlRFcbijnWSrK";
	
	private string _iapPurchasedDataURL;
	
	
	
	private Dictionary<char,char> mappingTable;
	
	private string _userID;
	
	private bool _isGetNewPurchaseDataSucceed = false;
	
	
	IAPPurchasedData _iapPurchaseData;
	/// <summary>
	/// Read-only from outside, so only this class sets the purchase data.
	/// </summary>
	public IAPPurchasedData IapPurchaseData
	{
		get { return _iapPurchaseData;}
	}
	
	
	private static IAPRecommendManager _instance = null;
	
	private static string IAPPurchasedDataPath
	{
		get{
	
			// Stored under persistentDataPath, which survives app restarts.
			return Path.Combine(Application.persistentDataPath, "iapPurchasedData");
			
		}	
	}
}
