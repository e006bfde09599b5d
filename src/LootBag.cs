/*
 * Static inventory shared by the whole game: a soft-currency balance starting at 200, an element
 * count starting at 20, per-item equipment counts and craft state. Deconstructing one equipment
 * piece turns it into one element.
 */
using System.Collections.Generic;
using System;
using LitJson;
using UnityEngine;




public static class LootBag
{
	public static EquipAttributes _craftAttributes;
	public static int _scCount = 200;
	public static int _elementCount = 20;
	public static Dictionary<String, int> _equipmentList = new Dictionary<String, int>();
	public static Boolean _hasCraft = false;
	/// <summary>
	/// Negative counts act as spending. If the result would drop below zero it returns false and
	/// leaves the balance unchanged, e.g. 200 with -250 gives false.
	/// </summary>
	public static bool AddMoney(int count)
	{
		bool result= false;
		
		if (_scCount + count >= 0)
		{
			_scCount += count;
			
			result = true;
		}
		
		return result;
	}
	
	public static void AddEquipment(String itemId)
	{
		if (_equipmentList == null)
			_equipmentList = new Dictionary<string, int>();
		
		if (_equipmentList.ContainsKey(itemId))
		{
			_equipmentList[itemId] = 1 + _equipmentList[itemId];
		}
		else
		{
			_equipmentList[itemId] = 1;
		}
	}
	
	/// <summary>
	/// The entry stays in the dictionary at zero rather than being removed.
	/// </summary>
	public static bool DeconstructEquipment(String itemId)
	{
		if (_equipmentList.ContainsKey(itemId) && _equipmentList[itemId] >= 1)
		{
			_equipmentList[itemId]--;
			_elementCount++;
			return true;
		}
		
		return false;
	}
	
	public static bool AddElement(int count)
	{
		if (_elementCount + count >= 0)
		{
			
			_elementCount += count;
			return true;
		}
		return false;
	}
}
