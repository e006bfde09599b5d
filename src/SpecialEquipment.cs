/*
 * One serialized row tying an item id to an equipment skill type with a ratio and a value.
 */
using UnityEngine;

[System.Serializable]
public class SpecialEquipment
{
	public string _itemId;
	public EQUIPMENT_SKILL_TYPE _equipment_skill_type;
	public string _description;
	public float _ratio;
	public float _value;
}
