/*
 * Holds gift data state for a single GiftManager found in the scene, plus the local file path for
 * saved gift data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.IO;

public class GiftManager : MonoBehaviour
{
    public const string Key = "+/ACBEDGFIHKJMLONQPSRUTWVYXZacbedgfihkjmlonqpsrutwvyxz";
	public const string Value = "._LydeYoXAuspvwxkOhTZMHCDmfNPVJBtEGUaqIgQzlRFcbijnWSrK";
	
	private string _giftDataURL;
	
	private Dictionary<char,char> mappingTable;
	
	private string _userID;
	
	private bool _isGetNewGiftDataSucceed = false;
	
	public ArrayList GiftDataList;
	
	private static GiftManager _instance = null;
	public static GiftManager Instance
	{
		get
		{
			// The first access searches the scene, and later calls reuse the cached result.
			if (_instance == null)
				_instance = FindObjectOfType(typeof(GiftManager)) as GiftManager;
			
			return _instance;	
		}			
	}
	
	
	private static string GiftDataFilePath
	{
		get{
	
			// The file sits in the app's persistent data folder, so it survives restarts.
			return Path.Combine(Application.persistentDataPath, "giftData");
			
		}	
	}	
}
