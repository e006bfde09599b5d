using UnityEngine;
using System;

/// <summary>
/// Store values the screens show: an item's attribute list and score, a store entry's sale state
/// and price.
/// </summary>
public class UiUtils
{
	/// <summary>
	/// The attribute list a new copy of the item starts with.
	/// </summary>
	public static EquipAttList GetAttList(ItemData item_data)
	{
		return CraftManager.GetAttList(item_data);
	}

	/// <summary>
	/// The attribute list of the store entry's first item.
	/// </summary>
	public static EquipAttList GetStoreEquipmentAttList(StoreData data)
	{
		return GetAttList(GetFirstItem(data));
	}

	/// <summary>
	/// Score of the store entry's first item.
	/// </summary>
	public static int GetStoreItemScore(StoreData data)
	{
		return GetStoreItemScore(GetFirstItem(data));
	}

	/// <summary>
	/// Each attribute's value times its weight at the item's level, summed and cut to an int.
	/// Items that are neither weapon nor armor score 0.
	/// </summary>
	public static int GetStoreItemScore(ItemData itemData)
	{
		EquipAttList attList = GetAttList(itemData);
		ItemData.ItemType type = ItemData.GetItemType(itemData);
		float score = 0f;
		foreach (EquipAttributes att in attList._equipAttributes)
		{
			if (type == ItemData.ItemType.Weapon)
			{
				score += att.HitValues * CraftManager.GetWeaponAttValue(att.HitParames, itemData._level);
			}
			else if (type == ItemData.ItemType.Armor)
			{
				score += att.HitValues * CraftManager.GetArmorAttValue(att.HitParames, itemData._level);
			}
		}
		return (int)score;
	}

	/// <summary>
	/// On sale when the discount is above zero and, if the entry has a sale window, the PST time
	/// is inside it. A start or end time of "0" means no window: the sale always holds.
	/// </summary>
	public static bool IsStoreItemOnSale(StoreData data)
	{
		if (data._saleOff < 0.00001f)
		{
			return false;
		}

		if (data._saleStartTime == "0" || data._saleEndTime == "0")
		{
			return true;
		}

		DateTime now = TimeUtils.GetPSTDateTime();
		DateTime start = TimeUtils.ConvertFromStringWithSplit(data._saleStartTime, ",");
		DateTime end = TimeUtils.ConvertFromStringWithSplit(data._saleEndTime, ",");
		return now.CompareTo(start) >= 0 && now.CompareTo(end) <= 0;
	}

	/// <summary>
	/// A copy of the price to pay now: the sale price while the entry is on sale, else the normal
	/// one.
	/// </summary>
	public static Cost GetStoreItemBuyCost(StoreData storeData)
	{
		if (IsStoreItemOnSale(storeData))
		{
			return new Cost(storeData._saleOffBuyCost);
		}
		return new Cost(storeData.BuyCost);
	}

	private static ItemData GetFirstItem(StoreData data)
	{
		return GameManager.Instance.ItemDatabase[data.Items[0].ItemID];
	}
}
