/*
 * One inventory entry: an ItemData, an amount, a new flag, an ItemInfo and, for weapons and armor,
 * an EquipAttList. The scoring and star methods walk that list. Most of them treat the first entry
 * as the base attribute and sort the rest into natural or forged (not IsNature). Save writes the
 * data id and nested objects. Load looks the ItemData up in GameManager's database by that id, and
 * it must run before the scoring methods, which read _itemData and _equipAttList.
 */
using UnityEngine;

public class ItemInventory {

	private ItemData		 _itemData;
	private EquipAttList	 _equipAttList;			//this variable just for the weapon/armor
	private int				 _amount;
	private bool			 _isNew;

	private ItemInfo		 _itemInfo;				//For equipment effect show

	private int				 _maxValueValidation;

	public int MaxValueValidation
	{
		get
		{
			return _maxValueValidation;
		}
	}
	
	public void InitMaxValueValidation(int iValue)
	{
		_maxValueValidation = iValue;
	}

	public bool IsNew
	{
		get
		{
			return _isNew;
		}
		
		set
		{
			_isNew = value;
		}
	}

	public ItemInfo ItemInfo
	{
		get
		{
			return _itemInfo;
		}

		set
		{
			_itemInfo = value;
		}
	}

	public EquipAttList EquipAttList
	{
		get
		{
			return _equipAttList;
		}

		set
		{
			_equipAttList = value;
		}
	}

	public ItemData ItemData
	{
		get
		{
			return _itemData;
		}
		set
		{
			_itemData = value;
		}
	}

	public int Amount
	{
		get
		{
			return _amount;
		}
		set
		{
			_amount = value;
		}
	}

	public int GetScore()
	{
		// Weapons and armor sum HitValues times CraftManager's value for that parameter at the
		// item level, truncated at the end; e.g. 3×1.5 + 2×2.0 = 8.5 returns 8. Other item types
		// score 0.
		float iScore = 0;

		if(ItemData.GetItemType(_itemData) == ItemData.ItemType.Weapon || ItemData.GetItemType(_itemData) == ItemData.ItemType.Armor)
		{
			foreach (EquipAttributes eEquipAtt in _equipAttList._equipAttributes) 
            {			
				if(ItemData.GetItemType(_itemData) == ItemData.ItemType.Weapon)
				{
					iScore +=  eEquipAtt.HitValues * CraftManager.GetWeaponAttValue(eEquipAtt.HitParames, _itemData._level);
				}
				else
				{
					iScore +=  eEquipAtt.HitValues * CraftManager.GetArmorAttValue(eEquipAtt.HitParames, _itemData._level);
				}
			}
		}
		return (int)iScore;
	}
	
	public int GetEffectHitMaxLevel()
	{
		int iNatualHit = 0;
		int iOtherHit = 0;
		int iBaseAtt = 0;
		
		foreach (EquipAttributes eEquipAtt in _equipAttList._equipAttributes) 
		{
			// The first entry is counted as the base attribute and skipped; only later entries are
			// sorted into natural or forged.
			if(iBaseAtt == 0)
				iBaseAtt ++;
			else
			{
				if(!eEquipAtt.IsNature)
				{
					iOtherHit ++;
				}
				else
				{
					iNatualHit ++;
				}
				iBaseAtt ++;
			}
		}

		// Since BASESTARNUMBER is added on both sides of every comparison, the tier depends only
		// on the natural count plus the item level.
		int KitLevel = iNatualHit + _itemData._level + STARRATINGCONSTVALUE.BASESTARNUMBER;

		if(KitLevel >= STARRATINGCONSTVALUE.MAXSTARTNUMBER + STARRATINGCONSTVALUE.BASESTARNUMBER)
			return 3;
		else if(KitLevel >= STARRATINGCONSTVALUE.HIGHSTARTNUMBER + STARRATINGCONSTVALUE.BASESTARNUMBER)
			return 2;
		else if(KitLevel >= STARRATINGCONSTVALUE.MIDDLESTARTNUMBER + STARRATINGCONSTVALUE.BASESTARNUMBER)
			return 1;
		else
			return 0;
	}
	
	public bool IsEffectShouldShine(int pos)
	{
		int iTargetNumber = 0;
		// pos 0, 1 and 2 pick the middle, high and max thresholds; any other pos leaves the target
		// at 0, and the count test below can then never pass.
		if(pos == 0)
		{
			iTargetNumber = STARRATINGCONSTVALUE.MIDDLESTARTNUMBER + STARRATINGCONSTVALUE.BASESTARNUMBER;
		}
		else if(pos == 1)
		{
			iTargetNumber = STARRATINGCONSTVALUE.HIGHSTARTNUMBER + STARRATINGCONSTVALUE.BASESTARNUMBER;
		}
		else if(pos == 2)
		{
			iTargetNumber = STARRATINGCONSTVALUE.MAXSTARTNUMBER + STARRATINGCONSTVALUE.BASESTARNUMBER;
		}
		
		int iNatualHit = 0;
		int iOtherHit = 0;
		int iBaseAtt = 0;
		
		foreach (EquipAttributes eEquipAtt in _equipAttList._equipAttributes) 
		{
			if(iBaseAtt == 0)
				iBaseAtt ++;
			else
			{
				if(!eEquipAtt.IsNature)
				{
					iOtherHit ++;
				}
				else
				{
					iNatualHit ++;
				}
				iBaseAtt ++;
			}
		}
		
		int KitLevel = iNatualHit + _itemData._level + STARRATINGCONSTVALUE.BASESTARNUMBER;
		// Shines when the non-base attributes are still below the target but the natural count
		// plus level has reached it.
		if(iNatualHit + iOtherHit < iTargetNumber && iTargetNumber <= KitLevel)
			return true;
		
		return false;
	}
	
	public int GetEffectHitLevel()
	{
        int iOtherHit = 0;
		int iBaseAtt = 0;

        foreach (EquipAttributes eEquipAtt in _equipAttList._equipAttributes) 
		{
			if(iBaseAtt == 0)
				iBaseAtt ++;
			else
			{
				if(!eEquipAtt.IsNature)
				{
					iOtherHit ++;
				}
				iBaseAtt ++;
			}
		}

        // Each forged attribute after the base lowers KitLevel by one.
        int KitLevel = _itemData._level + STARRATINGCONSTVALUE.BASESTARNUMBER - iOtherHit;
        // For example, 4 attributes give RuneGrade 3, which returns 2 if KitLevel is positive; a
        // KitLevel of 0 or less always returns 0.
        int RuneGrade = _equipAttList._equipAttributes.Length - 1;

        if (RuneGrade <= 2 && KitLevel > 0)
            return 3;
        else if (RuneGrade <= 4 && KitLevel > 0)
            return 2;
        else if (RuneGrade <= 7 && KitLevel > 0)
            return 1;
        return 0;
	}
	
	public int GetEffectLevel()
	{
		// Counts every attribute except the first and compares it to the thresholds plus
		// BASESTARNUMBER.
		int iBaseAtt = _equipAttList._equipAttributes.Length - 1;
		
		if(iBaseAtt >= STARRATINGCONSTVALUE.MAXSTARTNUMBER + STARRATINGCONSTVALUE.BASESTARNUMBER)
			return 3;
		else if(iBaseAtt >= STARRATINGCONSTVALUE.HIGHSTARTNUMBER + STARRATINGCONSTVALUE.BASESTARNUMBER)
			return 2;
		else if(iBaseAtt >= STARRATINGCONSTVALUE.MIDDLESTARTNUMBER + STARRATINGCONSTVALUE.BASESTARNUMBER)
			return 1;
		else
			return 0;
	}
	
	public int GetForgedTime()
	{
		int iForgedTime = 0;
		
		// Unlike the methods above, this counts the first entry too when it is not IsNature.
		foreach (EquipAttributes eEquipAtt in _equipAttList._equipAttributes) 
        {
			if(!eEquipAtt.IsNature)
			{
				iForgedTime ++;
			}
		}
		
		return iForgedTime;
	}

	public void Save(SaveObject saveObject, SaveDocument document)
	{
		saveObject["ItemDataId"] = _itemData._nameId;
		saveObject["Amount"] 	= _amount;
		saveObject["IsNew"] = _isNew;
		
		SaveObject saveInfo = new SaveObject();
		// _itemInfo must already be set; it is saved as a nested SaveObject under "Info".
		_itemInfo.Save(saveInfo, document);
		saveObject["Info"] = saveInfo;

        if (ItemData.GetItemType(_itemData) == ItemData.ItemType.Weapon || ItemData.GetItemType(_itemData) == ItemData.ItemType.Armor)
        {
            if (_equipAttList != null)
            {
                SaveObject saveAttList = new SaveObject();
                _equipAttList.Save(saveAttList, document);
                saveObject["AttList"] = saveAttList;
            }
        }
	}
	
	public void Load(SaveObject saveObject, SaveDocument document)
	{
		string dataId = (string)saveObject["ItemDataId"];
		_itemData = GameManager.Instance.ItemDatabase[dataId];
		_amount = (int)saveObject["Amount"];

		// A record without "IsNew" keeps the current _isNew value.
		if(saveObject["IsNew"] != null)
		{
			_isNew	= (bool)saveObject["IsNew"];
		}

		_itemInfo = new ItemInfo();
		_itemInfo.Load((SaveObject)saveObject["Info"], document);

		if(ItemData.GetItemType(_itemData) == ItemData.ItemType.Weapon || ItemData.GetItemType(_itemData) == ItemData.ItemType.Armor)
		{
			if(saveObject["AttList"] != null)
			{
				// A fresh EquipAttList is created for each load and named after the item's name
				// id; if "AttList" is missing, _equipAttList stays as it was.
				_equipAttList = ScriptableObject.CreateInstance<EquipAttList>();
				_equipAttList.name = _itemData._nameId + "_EquipAttList";
				_equipAttList.Load((SaveObject)saveObject["AttList"], document);
			}

			// Runs for every weapon or armor, even when no attribute list was saved.
			InitMaxValueValidation(_itemData.GetMaxValueValidation());
        }
	}
}
