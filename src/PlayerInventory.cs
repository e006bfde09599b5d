/*
 * Keeps the player's list of owned item entries and hands out entry ids from a counter that is
 * saved and loaded with the list. Element and drug items merge into one stack per item name, while
 * every other item type gets its own entry. The count helpers look items up in
 * GameManager.Instance.ItemDatabase by class, level or name, then find the stack by name. Lookup
 * and removal by ItemInfo match on Id only, so ids must stay unique.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerInventory
{
	/// <summary>
	/// Next id handed out by CreateItemInfo; the first call returns 100, the next 101. Load
	/// overwrites it, so ids keep rising across sessions.
	/// </summary>
	int incrementId = 100;
	List<ItemInventory> _inventory = new List<ItemInventory>();
	
	public PlayerInventory()
	{
	}
	
	public List<ItemInventory> Inventory { get { return _inventory; } }
	
	public ItemInfo CreateItemInfo()
	{
		return new ItemInfo { Id = incrementId++ };
	}
	
	public ItemInfo AddItem(ItemData itemData, ItemInfo info, int amount)
	{
		// Passing null lets the four-argument AddItem create a fresh EquipAttList.
		return AddItem(itemData, info, null, amount);
	}
	
	public ItemInfo AddItem(ItemData itemData, int amount)
	{
		ItemInfo info = CreateItemInfo();
		return AddItem(itemData, info, null, amount);
	}
	
	public ItemInfo AddItem(ItemData itemData, ItemInfo info, EquipAttList equipAttList)
	{
		return AddItem(itemData, info, equipAttList, 1);
	}
	
	public ItemInfo AddItem(ItemData itemData, ItemInfo info, EquipAttList equipAttList, int amount)
	{
		// A null list is replaced with a new ScriptableObject named after the item's _nameId, so
		// every new entry gets a non-null EquipAttList.
		if( null == equipAttList )
		{
			equipAttList = ScriptableObject.CreateInstance<EquipAttList>();
			equipAttList.name = itemData._nameId + "_EquipAttList";
		}
		
		ItemData.ItemType type = ItemData.GetItemType(itemData);
		// Elements and drugs stack by _nameId. When a stack exists, only its Amount grows, and the
		// returned info is whatever the caller passed in, not the stack's own ItemInfo.
		if( type == ItemData.ItemType.Element || type == ItemData.ItemType.Drug )
		{
			ItemInventory find = GetItemInventory(itemData);
			if( null != find )
			{
				find.Amount += amount;
			}
			else
			{
				find = new ItemInventory();
				find.ItemData = itemData;
				find.Amount = amount;
				find.EquipAttList = equipAttList;
				if( null == info )
					info = CreateItemInfo();
				find.ItemInfo = info;
				find.IsNew = true;
				_inventory.Add(find);
			}
		}
				
		else
		{
			// Other item types always get a new entry, even if the same ItemData is already held.
			ItemInventory inventory = new ItemInventory();
			inventory.ItemData = itemData;
			inventory.InitMaxValueValidation(itemData.GetMaxValueValidation());
			inventory.Amount = amount;
			inventory.EquipAttList = equipAttList;
			if( null == info )
				info = CreateItemInfo();
			inventory.ItemInfo = info;
			inventory.IsNew = true;
			_inventory.Add(inventory);
			// The new-item flag in the home UI is raised only in the HOME state when the
			// controller exists; stacked elements and drugs never raise it.
			if (GameManager.Instance.CurrentState == GameManager.State.HOME &&
				null != HomeUIController.Instance)
			{
				HomeUIController.Instance.IsThereNewInInventory = true;
			}
		}
	
		return info;
	}
	
	public void AddPlayerInventory(PlayerInventory playerInventory)
	{
		foreach(ItemInventory item in playerInventory.Inventory)
		{
			// Each copied entry gets an id from this inventory's counter. The source's ItemInfo,
			// including its equip state, is not carried over.
			ItemInfo itemInfo = CreateItemInfo();
			AddItem(item.ItemData, itemInfo, item.EquipAttList, item.Amount);
		}
	}
	
	public void RemoveItemInventory(ItemInfo itemInfo)
	{
		// Removes only the first entry with a matching Id. The break is needed because changing
		// the list inside foreach makes the next iteration throw.
		foreach( ItemInventory item in _inventory )
		{
			if( item.ItemInfo.Id == itemInfo.Id )
			{
				_inventory.Remove(item);
				break;
			}
		}
	}
	
	/// <summary>
	/// Matches on Id alone. When nothing matches, it logs an error and returns null.
	/// </summary>
	public ItemInventory GetItemInventory(ItemInfo itemInfo)
	{
		foreach( ItemInventory item in _inventory )
		{
			if( item.ItemInfo.Id == itemInfo.Id )
			{
				return item;
			}
		}
		Logger.logError( LOG_TYPE.Normal, "GetItemInventory:" + itemInfo);
		return null;
	}
	
	/// <summary>
	/// Returns the first entry with the same _nameId, or null without logging.
	/// </summary>
	public ItemInventory GetItemInventory(ItemData itemData)
	{
		foreach( ItemInventory item in _inventory )
		{
			if( item.ItemData._nameId == itemData._nameId )
			{
				return item;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Only the first drug in the database whose _class equals drugId is checked. The result is its
	/// stack amount, or 0 when it isn't held or no drug matches.
	/// </summary>
	public int GetDrugCount(int drugId)
	{
		foreach( ItemData itemData in GameManager.Instance.ItemDatabase )
		{
			ItemData.ItemType type = ItemData.GetItemType(itemData);
			if( type == ItemData.ItemType.Drug && itemData._class == drugId )
			{
				ItemInventory item = GetItemInventory(itemData);
				if( null != item )
				{
					return item.Amount;
				}
				else
				{
					return 0;
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Adds count, which may be negative, to the matching drug stack. If the total drops below
	/// zero, it clamps to 0 and returns false; for example, amount 3 with count -5 ends at 0 and
	/// returns false. A missing stack is created only when count is positive. Otherwise, including
	/// when no drug matches, it returns true.
	/// </summary>
	public bool ChangeDrugCount(int drugId, int count)
	{
		foreach( ItemData itemData in GameManager.Instance.ItemDatabase )
		{
			ItemData.ItemType type = ItemData.GetItemType(itemData);
			if( type == ItemData.ItemType.Drug && itemData._class == drugId )
			{
				ItemInventory item = GetItemInventory(itemData);
				if( null != item )
				{
					item.Amount += count;
					if( item.Amount < 0 )
					{
						item.Amount = 0;
						return false;
					}
				}
				else if( count > 0 )
				{
					// With a null ItemInfo and an int, this resolves to AddItem(ItemData,
					// ItemInfo, int), which creates the info inside.
					AddItem(itemData, null, count);
					return true;
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// Same lookup as GetDrugCount, but matches element items on _level.
	/// </summary>
	public int GetElementCount(int elementLevel)
	{
		foreach( ItemData itemData in GameManager.Instance.ItemDatabase )
		{
			ItemData.ItemType type = ItemData.GetItemType(itemData);
			if( type == ItemData.ItemType.Element && itemData._level == elementLevel )
			{
				ItemInventory item = GetItemInventory(itemData);
				if( null != item )
				{
					return item.Amount;
				}
				else
				{
					return 0;
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Matches the element item whose _nameId is "element_dragon".
	/// </summary>
	public int GetDragonElementCount()
	{
		foreach( ItemData itemData in GameManager.Instance.ItemDatabase )
		{
			ItemData.ItemType type = ItemData.GetItemType(itemData);
			if( type == ItemData.ItemType.Element && itemData._nameId == "element_dragon" )
			{
				ItemInventory item = GetItemInventory(itemData);
				if( null != item )
				{
					return item.Amount;
				}
				else
				{
					return 0;
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Works like ChangeDrugCount for the element item at elementLevel.
	/// </summary>
	public bool ChangeElementCount(int elementLevel, int count)
	{
		foreach( ItemData itemData in GameManager.Instance.ItemDatabase )
		{
			ItemData.ItemType type = ItemData.GetItemType(itemData);
			if( type == ItemData.ItemType.Element && itemData._level == elementLevel )
			{
				ItemInventory item = GetItemInventory(itemData);
				if( null != item )
				{
					item.Amount += count;
					if( item.Amount < 0 )
					{
						item.Amount = 0;
						return false;
					}
				}
				else if( count > 0 )
				{
					AddItem(itemData, null, count);
					return true;
				}
			}
		}
		return true;
	}
	/// <summary>
	/// Matches on _nameId alone, with no type check. A total below zero is clamped to 0 without any
	/// signal to the caller.
	/// </summary>
	public void AddDragonElement(int count)
	{
		foreach( ItemData itemData in GameManager.Instance.ItemDatabase )
		{
			if(  itemData._nameId == "element_dragon" )
			{
				ItemInventory item = GetItemInventory(itemData);
				if( null != item )
				{
					item.Amount += count;
					if( item.Amount < 0 )
					{
						item.Amount = 0;
						return;
					}
				}
				else if( count > 0 )
				{
					AddItem(itemData, null, count);
					return;
				}
			}
		}
	}
	public void RemoveEquipmentsByLevel(int level)
	{
		// Indexed loop so entries can be removed while walking the list.
		for(int i=0; i<_inventory.Count; ++i)
		{
			ItemInventory item = _inventory[i];
			ItemData.ItemType type = ItemData.GetItemType(item.ItemData);
			if ((type == ItemData.ItemType.Armor || type == ItemData.ItemType.Weapon) &&
				!item.ItemInfo.IsEquiped)
			{
				if (item.ItemData._level == level)
				{
					// Removal goes through the profile's inventory, and the list view is refreshed
					// after each removal.
					GameManager.Instance.PlayerProfile.PlayerInventory.RemoveItemInventory (item.ItemInfo);

					InventoryController.Instance.RefreshInventoryList();
					// Steps back so that index i, which now holds the entry shifted down by the
					// removal, is checked next.
					i--;
				}
			}
		}
	}
	/// <summary>
	/// For each weapon or armor of the given level, counts attributes that are not IsNature. If
	/// there are fewer than level + 2, the item is selected and an upgrade is triggered through
	/// SendMessage; for example, level 3 upgrades an item with at most 4 such attributes.
	/// </summary>
	public void UpgradeEquipmentsByLevel(int level)
	{
		foreach(ItemInventory item in _inventory)
		{
			ItemData.ItemType type = ItemData.GetItemType(item.ItemData);
			if (type == ItemData.ItemType.Armor ||
			    type == ItemData.ItemType.Weapon)
			{
				if (item.ItemData._level == level)
				{
					int success = 0;
					foreach( EquipAttributes neweqatt in item.EquipAttList._equipAttributes)
					{
						if( !neweqatt.IsNature)
						{
							success++;	
						}
					}
					if(success < (item.ItemData._level + 2))
					{
						// The order matters: the item must be selected before the upgrade card is
						// set up, and the card before the upgrade runs.
						InventoryController.Instance.SendMessage("SetSelectItemInventory", item);
						EquipmentUpgradeController.Instance.SendMessage("SetupItemCard");
						EquipmentUpgradeController.Instance.SendMessage("UpgradeWeaponOrArmor");
					}
				}
			}
		}
	}
	public void CheckAllEquipmentDataValid()
	{
		foreach( ItemInventory item in _inventory )
		{
			ItemData.ItemType type = ItemData.GetItemType(item.ItemData);
			if (type == ItemData.ItemType.Armor ||
			    type == ItemData.ItemType.Weapon)
			{
				// Each weapon or armor entry is checked by the player profile.
				GameManager.Instance.PlayerProfile.CheckEquipmentDataValid(item);
			}
		}
	}
	public void Reset()
	{
		// Clears the entries but keeps incrementId, so later ids do not reuse old ones.
		_inventory.Clear();
	}

	public void Save(SaveObject saveObject, SaveDocument document)
	{
		var saveItems = new SaveArray();
		foreach( var item in _inventory )
		{
			var saveItem = new SaveObject();
			item.Save(saveItem, document);
			saveItems.Add(saveItem);	
		}
		// The counter is stored with the items so that ids made after Load don't collide with
		// loaded ones.
		saveObject["IncrementId"] = incrementId;
		saveObject["Items"] = saveItems;
	}

	public void Load(SaveObject saveObject, SaveDocument document)
	{
		// Returns before reading anything when there is no GameManager instance.
		if( null == GameManager.Instance )
            return;
        
		incrementId = (int)saveObject["IncrementId"];
		
		var saveItems = saveObject["Items"] as SaveArray;
		// Loaded entries are appended to the current list, so call Reset first to avoid keeping
		// old entries.
		foreach( SaveObject saveItem in saveItems )
		{
			var item = new ItemInventory();
			item.Load(saveItem, document);
			_inventory.Add(item);
		}
	}

	public void Sort()
	{
		_inventory.Sort(SortInventoryCompare);
	}
	public void SortByScore()
	{
		_inventory.Sort(ScoreCompare);
	}
	
	/// <summary>
	/// Orders entries by ascending GetScore.
	/// </summary>
	private int ScoreCompare(ItemInventory item1, ItemInventory item2 )
	{
		int score1 = item1.GetScore();
		int score2 = item2.GetScore();
		if( score1 > score2 ) return 1;
		if( score1 < score2 ) return -1;
		return 0;
		
	}
	/// <summary>
	/// Orders by _type ascending, then _class ascending, then equipped entries first, then usable
	/// ones first, then higher score first. Usable means enable level at or below the player's
	/// current level. For example, at level 10 a weapon with enable level 5 sorts ahead of one with
	/// 12 if all earlier keys tie.
	/// </summary>
	private int SortInventoryCompare(ItemInventory item1, ItemInventory item2 )
	{
		int currentLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
		if( item1.ItemData._type != item2.ItemData._type )
		{
			return item1.ItemData._type > item2.ItemData._type ? 1 : -1;
		}
		if( item1.ItemData._class != item2.ItemData._class )
		{
			return item1.ItemData._class > item2.ItemData._class ? 1 : -1;
		}
		
		int equipState1 = 0, equipState2 = 0;
		if( item1.ItemInfo.IsEquiped )
			equipState1 = 1;
		if( item2.ItemInfo.IsEquiped )
			equipState2 = 1;
		if( equipState1 != equipState2 )
		{
			return equipState1 > equipState2 ? -1 : 1;
		}
		
		int enableState1 = 0, enableState2 = 0;
		// Items that are neither weapon nor armor keep an enable state of 0.
		if( ItemData.GetItemType(item1.ItemData) == ItemData.ItemType.Weapon )
		{
			WeaponData weaponData1 = (WeaponData)item1.ItemData;
			if( weaponData1._enableLevel <= currentLevel )
			{
				enableState1 = 1;
			}
		}
		else if( ItemData.GetItemType(item1.ItemData) == ItemData.ItemType.Armor )
		{
			ArmorData armorData1 = (ArmorData)item1.ItemData;
			if( armorData1._enableLevel <= currentLevel )
			{
				enableState1 = 1;
			}
		}
		if( ItemData.GetItemType(item2.ItemData) == ItemData.ItemType.Weapon )
		{
			WeaponData weaponData2 = (WeaponData)item2.ItemData;
			if( weaponData2._enableLevel <= currentLevel )
			{
				enableState2 = 1;
			}
		}
		else if( ItemData.GetItemType(item2.ItemData) == ItemData.ItemType.Armor )
		{
			ArmorData armorData2 = (ArmorData)item2.ItemData;
			if( armorData2._enableLevel <= currentLevel )
			{
				enableState2 = 1;
			}
		}
		if( enableState1 != enableState2 )
		{
			return enableState1 > enableState2 ? -1 : 1;
		}
		
		int power1, power2;
		power1 = item1.GetScore();
		power2 = item2.GetScore();
		if( power1 > power2 ) return -1;
		if( power1 == power2 ) return 0;
		return 1;
	}


	public int GetWeaponAndArmorCount()
	{
		int result = 0;
		foreach( ItemInventory item in _inventory )
		{
			ItemData.ItemType type = ItemData.GetItemType(item.ItemData);
			// Entries with _class 9 are not counted.
			if( item.ItemData._class == 9 )
				continue;

			if( type == ItemData.ItemType.Armor || type == ItemData.ItemType.Weapon )
				result++;
		}
		return result;
	}

	public bool hasNewItemInInventory()
	{
		foreach( ItemInventory item in _inventory )
		{
			// True as soon as any entry still has IsNew set.
			if( item.IsNew) return true;
		}

		return false;
	}
	
	public bool HasItemWithId (string itemId)
	{
		foreach( ItemInventory item in _inventory )
		{
			// Compares _nameId with string.Equals, which is case-sensitive.
			if( item.ItemData._nameId.Equals(itemId) )
				return true;
		}
		
		return false;
	}
}
