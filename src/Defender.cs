/*
 * Armour piece whose defence values come from its attribute list and are added into a 39-slot
 * parameter array held by the wearer.
 */
using UnityEngine;

public class Defender : EquipBase {
	
	protected override void Awake ()
	{
		base.Awake();
		
		ObjectType = EW_OBJECT_TYPE.OBJ_ARMOR;
	}
	
	public override void Init ()
	{
		_hit_Params = new float[39];
		
		_baseValue = _attributeList._equipAttributes[0].HitValues;
		
		CountEquipParams();
	}
	
	public override void AddToTarget (ref float[] target, ref float baseDefence)
	{
		// Rebuilding here means each call adds fresh sums. target must hold at least 39 entries.
		Init();
		
		for (int i = 0; i < 39; i++)
		{
			target[i] += _hit_Params[i];
		}
		
		baseDefence += BaseValue;
	}
}
