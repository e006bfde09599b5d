/*
 * Stores an enemy's stats in a float array indexed by EW_HIT_PARAMS, filled from an EnemyData
 * record by setData and read back through the Data property.
 */
using UnityEngine;

/// <summary>
/// Holds one float per EW_HIT_PARAMS slot. The array length is MAX.
/// </summary>
public class AttributeList : ScriptableObject 
{
	
	public float[] _attribute = new float[(int)EW_HIT_PARAMS.MAX];
	
	public EnemyData Data
	{
		get
		{
			return _data;
		}
	}
	
	private EnemyData _data;
	
	/// <summary>
	/// Slots this method does not assign keep whatever they held before, which is zero on a fresh
	/// instance.
	/// </summary>
	public void setData(EnemyData data)
	{
		_data = data;
		
		_attribute[(int)EW_HIT_PARAMS.HITPOINT] = data._hp;
		
		_attribute[(int)EW_HIT_PARAMS.RUNSPEED] = data._runSpeed;
		
		// Crit chance and crit damage arrive as percentages and are stored as fractions, so a
		// _critRate of 25 becomes 0.25.
		_attribute[(int)EW_HIT_PARAMS.CRITICAL_STRIKE_CHANCE] = data._critRate/100.0f;
		_attribute[(int)EW_HIT_PARAMS.CRITICAL_STRIKE_DAMAGE] = data._critDamage/100.0f;
		
		_attribute[(int)EW_HIT_PARAMS.PHYSICAL_DAMAGE] = data._attack;
		
		_attribute[(int)EW_HIT_PARAMS.PHYSICAL_RESIST] =data._armor;
		
		_attribute[(int)EW_HIT_PARAMS.THRESHOLD_MAX] = data._threshold;
		
		_attribute[(int)EW_HIT_PARAMS.POISON_RESIST] =data._posionResist;
		_attribute[(int)EW_HIT_PARAMS.POISON_DAMAGE] = data._posionDamage;
		_attribute[(int)EW_HIT_PARAMS.THUNDER_RESIST] = data._thunderResist;
		_attribute[(int)EW_HIT_PARAMS.THUNDER_DAMAGE] = data._thunderDamage;
		_attribute[(int)EW_HIT_PARAMS.ICE_RESIST] =data._iceResist;
		_attribute[(int)EW_HIT_PARAMS.ICE_DAMAGE] = data._iceDamage;
		_attribute[(int)EW_HIT_PARAMS.FIRE_RESIST] = data._fireResist;
		_attribute[(int)EW_HIT_PARAMS.FIRE_DAMAGE] = data._fireDamage;
        // exp
        _attribute[(int)EW_HIT_PARAMS.EXP_ADD] = data._exp;
	}
}
