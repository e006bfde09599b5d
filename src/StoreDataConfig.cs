/*
 * Asset holding a global store data list plus per-language lists keyed by a language string.
 */
using UnityEngine;
using System;

[System.Serializable]
public class StoreDataPair
{
	public String key;
    public StoreDataList _storeDataList;
}

public class StoreDataConfig : ScriptableObject {
	
	public StoreDataList _globalStoreDataList;
	public StoreDataPair[] _StoreDataPairTable;
}
