using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Texts built from game values: equipment attribute lines and numbers with thousands separators.
/// </summary>
public class StringUtils
{
	/// <summary>
	/// 1234567 gives "1,234,567"; numbers below 1000 are unchanged.
	/// </summary>
	public static string GetSplitNumberString(int number)
	{
		return number.ToString("#,0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Attribute lines of a weapon, or of an armor when the item is one.
	/// </summary>
	public static string GetEquipmentForgeStr(ItemData itemData, EquipAttList attList)
	{
		if (ItemData.GetItemType(itemData) == ItemData.ItemType.Armor)
		{
			return GetArmorAttributeStr(itemData._level, attList);
		}
		return GetEquipmentForgeStr(itemData._level, attList);
	}

	/// <summary>
	/// One line for each weapon attribute after the base one whose value is at least 1: the
	/// attribute's localised name, a format string taking the value cut to an int as {0}. Callers
	/// pass armor here too: an id the weapon table lacks is named from the armor table.
	/// </summary>
	public static string GetEquipmentForgeStr(int level, EquipAttList equipAttributes)
	{
		return GetAttributeLines(equipAttributes, true);
	}

	/// <summary>
	/// As GetEquipmentForgeStr, with the armor attribute names.
	/// </summary>
	public static string GetArmorAttributeStr(int level, EquipAttList equipAttributes)
	{
		return GetAttributeLines(equipAttributes, false);
	}

	private static string GetAttributeLines(EquipAttList equipAttributes, bool isWeapon)
	{
		StringBuilder text = new StringBuilder();
		EquipAttributes[] attributes = equipAttributes._equipAttributes;

		// Index 0 is the base attack or defence, which the screens show on their own.
		for (int i = 1; i < attributes.Length; i++)
		{
			if ((int)attributes[i].HitValues <= 0)
			{
				continue;
			}

			string attributeId = CraftManager.ReverseParseAttribute(attributes[i].HitParames);
			string nameId = null;
			if (isWeapon)
			{
				try { nameId = CraftManager.GetWeaponAttName(attributeId); }
				catch (KeyNotFoundException) { }
			}
			nameId = nameId ?? CraftManager.GetArmorAttName(attributeId);

			if (text.Length > 0)
			{
				text.Append('\n');
			}
			text.Append(string.Format(LanguageTextManager.GetString(nameId), (int)attributes[i].HitValues));
		}
		return text.ToString();
	}
}
