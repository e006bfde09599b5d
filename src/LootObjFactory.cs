/*
 * Spawns loot prefabs by name. Start indexes the inspector prefab list into a static table keyed
 * by GameObject name, and the static GenerateLoot reads that table, so an instance must have
 * started first.
 */
using System.Collections.Generic;
using System;
using UnityEngine;


public class LootObjFactory : MonoBehaviour 
{
	public GameObject[] _lootList;
	public GameObject 	_moneyObject;

    private static LootObjFactory   	_instance;
    public static LootObjFactory Instance
    {
        get 
        {
            if (_instance == null || !_instance)
            	_instance =  FindObjectOfType(typeof(LootObjFactory)) as LootObjFactory;
            return _instance;
        }
    }
    
    void OnDestroy()
    {
        _instance = null;
    }
    
	private static Dictionary<String, GameObject> _lootTable = null;
	
	void Start()
	{
		_lootTable = new Dictionary<string, GameObject>();
		for (int index = 0; index < _lootList.Length; ++index)
		{
			_lootTable[_lootList[index].name] = _lootList[index];
		}
	}
	
	void Update()
	{
	}
	
	public static void GenerateLoot(Vector3 pos, String id)
	{
		// An unknown id throws KeyNotFoundException; if two prefabs share a name, the last one in
		// the list is used.
		GameObject go = _lootTable[id];
		GameManager.Instance.InstanceObject(go, pos, Quaternion.identity);
	}
}
