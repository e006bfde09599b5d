/*
 * Turns monster kills into drops in the world. Start copies the inspector databases into static
 * lookup tables, and also copies the money prefab and the default force list into statics, which
 * the static Loot methods rely on. Loot rolls rollTime times, then spawns one money particle
 * carrying the whole amount, or one physics object per item unit. Each item object is launched
 * with the next velocity from the caller's anchors or from the default forces.
 */
using System.Collections.Generic;
using System;
using UnityEngine;


[System.Serializable]
public class LootFireAnchor
{	
	public Transform _anchorPos;
	public float	 _fireSpeed;
}

[System.Serializable]
public class MoneyLootPosControl
{
	public Transform _endPos;
	public float	 _timeSeconds;
}

public class LootManager  : MonoBehaviour
{	
	public MonsterLootDataBase 	_monsterLootDataBase;
	public MapLootDataBase 		_mapLootDataBase;
	public Vector3[]				_lootForce;
	private static bool 		_loaded;
	/// <summary>
	/// Monster table keyed by monster id, and map table keyed by map id for dungeon drops; a
	/// repeated id keeps the last row.
	/// </summary>
	private static Dictionary<String, RollData[]>	_lootTable;
	private static Dictionary<String, RollData[]>	_mapLootTable;
	public GameObject 			_lootMoney;
	private static GameObject 	_lootMoneyObj;
	
	public MonsterLootDataBase MonsterLoot
	{
		get { return _monsterLootDataBase; }
	}
	
	public GameObject LootMoney
	{
		get { return _lootMoney; }
	}
	
	static Vector3[] _stlootForce = null;
	
	void Start()
	{
		LoadLootData();
		_lootMoneyObj = LootMoney;
		_stlootForce=_lootForce;
	}
	
	void Update()
	{
	}
	
	/// <summary>
	/// Returns null when the tables are not loaded yet or the hit roll misses. Type 1 inside a
	/// dungeon rolls the selected stage's map table, and a hard stage is looked up under its id
	/// minus the last two characters. Any other case rolls the monster's own table, and a missing
	/// key throws KeyNotFoundException.
	/// </summary>
	public static RollData GetMonsterLoot(String monsterId, int lootType, float hitPercent)
	{
		RollData result = null;
		
		if (_loaded && RollUtility.IsHit(hitPercent))
		{
			if (lootType == 1 && GameManager.Instance.IsDungeon)
			{
				String stageId = GameManager.Instance.SelectedStageId;
				if (LevelManager.isHardLevel(stageId))
				{
					stageId = stageId.Substring(0 , stageId.Length - 2);
				}
				result = RollUtility.GetRollResult(_mapLootTable[stageId]);
			}
			else
			{
				result = RollUtility.GetRollResult(_lootTable[monsterId]);
			}
		}
		
		return result;
	}
	
	private void LoadLootData()
	{
		// Only the first instance builds the static tables; later instances reuse them.
		if (!_loaded)
		{
			_lootTable = new Dictionary<String, RollData[]>();
			for (int index = 0; index < (_monsterLootDataBase._dataTable).Length; ++index)
			{
				_lootTable[_monsterLootDataBase._dataTable[index]._monsterId] = _monsterLootDataBase._dataTable[index]._lootGroup;
			}	

			_mapLootTable = new Dictionary<String, RollData[]>();
			for (int index = 0; index < (_mapLootDataBase._dataTable).Length; ++index)
			{
				_mapLootTable[_mapLootDataBase._dataTable[index]._mapId] = _mapLootDataBase._dataTable[index]._lootGroup;
			}	
		}
		
		_loaded = true;
	}
	
	public static String[] GetMonsterLoots(String monsterId, float hit, int rollTime)
	{
		String[] loots = new String[rollTime];
		
		return loots;
	}
	
	public static void Loot(String monsterId, int lootType, float hit, int rollTime, Vector3 pos, Vector3[] fireAnchors, Vector3 moneyMoveSpeed)
	{
		List<RollData> stLoots = new List<RollData>();
		for (int index = 0; index < rollTime; ++index)
		{
			RollData data = GetMonsterLoot(monsterId, lootType, hit);
			if (data != null)
				stLoots.Add(data);
		}
		
		// One slot counter shared by every spawned drop: money takes a slot without using it, and
		// each item unit takes the next one. E.g. money followed by an item with count 2 gives
		// money slot 0 and the items' velocities from slots 1 and 2.
		int stLootIndex = 0;
		foreach (RollData data in stLoots)
		{
			if (data != null)
			{
				GameObject prefab = null;
				EW_LOOT_OBJ_TYPE type=EW_LOOT_OBJ_TYPE.LOOT_NONE;
				
				if (data._value  == "money")
				{
					if (null != _lootMoneyObj)
					{
						prefab = _lootMoneyObj;
						type = EW_LOOT_OBJ_TYPE.LOOT_MONEY;
					}
				}
				else
				{
					// Non-money values are item ids, and the item's type decides whether the drop
					// counts as element or equipment.
					ItemData itemData = GameManager.Instance.ItemDatabase[data._value];
					
					if (itemData != null)
					{
						prefab = itemData.DropPrefab;
						if (ItemData.GetItemType(itemData) == ItemData.ItemType.Element)
							type = EW_LOOT_OBJ_TYPE.LOOT_ELEMENT;
						else
							type = EW_LOOT_OBJ_TYPE.LOOT_EQUIPMENT;
					}
				}
				
				// Drops with no prefab, such as money when no money prefab is set, are skipped and
				// take no slot.
				if (prefab != null)
				{
					if (data._value  == "money")
					{
						GameObject lootMoney = GameManager.Instance.InstanceObject(prefab, pos, Quaternion.identity);
						ParticleLoot pl = lootMoney.GetComponent<ParticleLoot>();
						if (null != pl)
						{
							
							GameManager gm=GameManager.Instance;
							if(gm.IsCoinBuffOn){
								// The coin buff is a percentage applied with integer division,
								// e.g. 15 coins at 150 gives 22.
								pl.MoneyCount=data._count*gm.CoinBuffEffect/100;
							} else {
								pl.MoneyCount=data._count;
							}
							pl.MoveSpeed = moneyMoveSpeed;
						}

						stLootIndex++;
						
						SoundManager.Instance.PlaySoundEffect("money_drop");
					}
					else
					{
						// Each unit of the roll's count becomes its own object holding count 1,
						// turned to a random yaw.
						for (int index = 0; index < data._count; ++index)
						{
							
							GameObject lootObj = GameManager.Instance.InstanceObject(prefab, pos, Quaternion.identity);
							float rate = UnityEngine.Random.Range(0.0f, 360.0f);
							lootObj.transform.Rotate(new Vector3(0, rate, 0));
							
							LootObject ls = lootObj.GetComponentInChildren<LootObject>();
							
							if (null != ls)
							{

									ls.LootObjId = data._value;
									ls.LootType = type;
									ls.LootObjCount = 1;
								
							}
							
							
							
							Rigidbody rb =  lootObj.GetComponent<Rigidbody>();
							if (rb!=null)
							{
								// The caller's anchor velocities come first; once they run out or
								// are absent, the default force list is indexed with the same
								// slot.
								if (fireAnchors != null && stLootIndex < fireAnchors.Length)
								{
									rb.velocity = fireAnchors[stLootIndex];
								}
								else
								{
									rb.velocity = _stlootForce[stLootIndex];
								}
							}
							stLootIndex++;
							
							SoundManager.Instance.PlaySoundEffect("item_drop");
						}
					}
				}
			}
		}
		
	
	}
	
	public static void Loot(String monsterId, float hit, int rollTime, Vector3 pos)
	{
		
	}
	
	/// <summary>
	/// Spawns one unrolled drop of the given item with no launch velocity. Unlike Loot, element
	/// versus equipment is decided by whether the id contains "element".
	/// </summary>
	public static void GenerateLoot(String lootId, Vector3 pos)
	{
		ItemData item = GameManager.Instance.ItemDatabase[lootId];
		
		if (null != item)
		{
			GameObject prefab = item.DropPrefab;
			
			if (prefab != null)
			{
				GameObject lootObj = GameManager.Instance.InstanceObject(prefab, pos, Quaternion.identity);
				EW_LOOT_OBJ_TYPE type = EW_LOOT_OBJ_TYPE.LOOT_EQUIPMENT;
				if (lootId.Contains("element"))
				{
					type = EW_LOOT_OBJ_TYPE.LOOT_ELEMENT;
				}
				LootObject ls = lootObj.GetComponentInChildren<LootObject>();
				if (null != ls)
				{
					ls.LootObjId = lootId;
					ls.LootType = type;
					ls.LootObjCount = 1;
				}
			}
		}
	}
}
