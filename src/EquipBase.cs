/*
 * Base for equipment that holds a parameter array, a base value and an attribute list. Subclasses
 * allocate the array in Init and fill it.
 */
using UnityEngine;

public class EquipBase : IObjectEW
{
	//stats
	protected float[]		_hit_Params;
	
	//base damage check
	public EW_HIT_DAMAGE_TYPE _baseDamageType;
	public EW_HIT_DEFENCE_TYPE _baseDefenceType;
	
	public float			_baseValue;
	
	//for equip
	protected ActionController _owner;
	
	public ActionController Owner
	{
		get{ return _owner; }
		set{ _owner = value; }
	}
	
	public float BaseValue
	{
		get	{ return _baseValue; }
		set { _baseValue = value; }
	}
	
	public EquipAttList _attributeList;
	
	public float[] Hit_Params_equip { get{ return _hit_Params; } }
	
	public virtual void Init()
	{
		
	}
	
	/// <summary>
	/// Adds each attribute's value into the slot named by its HitParames, so repeated parameters
	/// add up. _hit_Params must already be allocated and large enough.
	/// </summary>
	protected void CountEquipParams ()
	{
		for (int i = 0; i < _attributeList._equipAttributes.Length; i++)
		{
			Hit_Params_equip[(int)_attributeList._equipAttributes[i].HitParames] += _attributeList._equipAttributes[i].HitValues;
		}
	}
	
	public virtual void AddToTarget(ref float[] target, ref float baseValue)
	{
	}
}
