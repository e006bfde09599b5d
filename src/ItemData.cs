/*
 * Base asset for inventory items: identity fields, prices and four prefabs, each held either as a
 * direct reference or as a hidden id string. The prefab properties return the direct reference
 * when set and otherwise resolve it through AssetId.Resolve, caching the result in the field.
 * Nested enums give the numeric codes stored in _type and _class; GetItemType classifies an item
 * by its runtime subclass, and Validate checks the name id.
 */
using UnityEngine;

[System.Serializable]
public class ItemData : ScriptableObject
{
	public string _nameId;
	public int _type;
	public int _class;
	public int _id;
	public int _level;

	public string _displayName;

	[LateAttribute]
	public GameObject _picPrefab;
	[HideInInspector]
	public string _picPrefabId;

	[LateAttribute]
	public GameObject _maskPrefab;
	[HideInInspector]
	public string _maskPrefabId;
	public Color _maskColor;

	[LateAttribute]
	public GameObject _instancePrefab;
	[HideInInspector]
	public string _instancePrefabId;

	[LateAttribute]
	public GameObject _dropPrefab;
	[HideInInspector]
	public string _dropPrefabId;

	public string _description;

	public int _buyPrice;

	public float _sellPrice;

	public int _buyPriceHc;//buy hard currency price

	/// <summary>
	/// A non-null result is stored in _picPrefab, so later reads skip Resolve; a null result leaves
	/// the field null and the next read resolves again. The other three prefab properties work the
	/// same way.
	/// </summary>
	public GameObject PicPrefab
	{
		get{ if(_picPrefab != null) return _picPrefab; _picPrefab = AssetId.Resolve<GameObject>(_picPrefab, _picPrefabId); return _picPrefab;}
	}

	public GameObject MaskPrefab
	{
		get{ if(_maskPrefab != null) return _maskPrefab; _maskPrefab = AssetId.Resolve<GameObject>(_maskPrefab, _maskPrefabId); return _maskPrefab;}
	}

	public GameObject InstancePrefab
	{
		get{ if(_instancePrefab != null) return _instancePrefab; _instancePrefab = AssetId.Resolve<GameObject>(_instancePrefab, _instancePrefabId); return _instancePrefab;}
	}

	public GameObject DropPrefab
	{
		get{ if(_dropPrefab != null) return _dropPrefab; _dropPrefab = AssetId.Resolve<GameObject>(_dropPrefab, _dropPrefabId); return _dropPrefab;}
	}

	/// <summary>
	/// Drug, Element and NONE take 2, 3 and 4 by implicit numbering.
	/// </summary>
	public enum ItemType
	{
		Weapon = 0,
		Armor = 1,
		Drug,
		Element,
		NONE
	} 

	/// <summary>
	/// Drug ids, held in _class for drugs (PlayerInventory.GetDrugCount).
	/// </summary>
	public enum DrugType
	{
		HPPotion = 0,
		RagePotion = 1,
	}

	/// <summary>
	/// The _class that the inventory list leaves out, as PlayerInventory.GetWeaponAndArmorCount does.
	/// </summary>
	public enum ClassTyep
	{
		EC_DRUG = 9,
	}

	/// <summary>
	/// Inventory filter codes, _type * 10 + _class: _type 0 armor, 1 element, 2 drug, 3 one-hand
	/// weapon, 4 two-hand weapon; _class is the EW_EQUIP_TYPE slot, or the DrugType for drugs.
	/// </summary>
	public enum EquipTypeTag
	{
		EC_EQUIP_TYPE_HELM = 0,
		EC_EQUIP_TYPE_SHOULDER = 1,
		EC_EQUIP_TYPE_BREAST = 2,
		EC_EQUIP_TYPE_ARM = 3,
		EC_EQUIP_TYPE_LEG = 4,
		EC_EQUIP_TYPE_ELEMENT = 10,
		EC_EQUIP_TYPE_DRUG = 20,
		EC_EQUIP_TYPE_SINGLE_HAND_WEAPON = 30,
		EC_EQUIP_TYPE_DOUBLE_HAND_WEAPON = 40,
	}
	
	/// <summary>
	/// Fails for a null, empty or space-containing _nameId, the key ItemDatabase indexes items by.
	/// </summary>
	public virtual bool Validate()
	{
		if (string.IsNullOrEmpty(_nameId))
			return false;

		if(_nameId.Contains(" "))
			return false;
				
		return true;
	}
	
	/// <summary>
	/// Tests subclasses in the order armor, weapon, drug, element; a null item or any other
	/// subclass gives NONE.
	/// </summary>
	public static ItemData.ItemType GetItemType(ItemData item)
	{
		
		if(item is ArmorData)
			return ItemData.ItemType.Armor;
		if(item is WeaponData)
			return ItemData.ItemType.Weapon;
		if(item is DrugData)
			return ItemData.ItemType.Drug;
		if(item is ElementData)
			return ItemData.ItemType.Element;
			
		return ItemData.ItemType.NONE;
    }
	
	/// <summary>
	/// The base version returns 0 in every case and logs an error when called on anything but armor
	/// or weapon.
	/// </summary>
	public virtual int GetMaxValueValidation()
	{
		ItemData.ItemType itemType = GetItemType(this);
		if(itemType != ItemData.ItemType.Armor && itemType != ItemData.ItemType.Weapon)
		{
			Debug.LogError("Error Call this function! This function only use for weapon and armor validation !!!");
		}
		return 0;
	}
}
