/*
 * Base for hit cores, registered as OBJ_HIT_CORE, whose virtual members give neutral answers: not
 * base damage, zero damage and dot, no hit effect, and physical damage type. Subclasses override
 * the parts they provide.
 */
using UnityEngine;

public class HIT_CoreBase : IObjectEW {

	protected override void Awake ()
	{
		base.Awake();
		
		ObjectType = EW_OBJECT_TYPE.OBJ_HIT_CORE;
	}			
	
	public virtual bool BeBaseDamage()
	{
		return false;
	}
	
	public virtual void CountHit()
	{
	}
	
	public virtual void SetValue(float pValue)
	{
	}
	
	public virtual float GetDamage()
	{
		return 0;
	}
	
	public virtual float GetDot(HIT_DotSys [] hds)
	{		
		return 0;
	}
	
	public virtual void GetDot(ref HIT_DotSys hds)
	{		
	}
	
	/// <summary>
	/// Hook for adding this core's values into the parameter and dot arrays; it does nothing here.
	/// </summary>
	public virtual void RefreshState(float [] hps, 
		                             HIT_DotSys[] hdsToSelf,
		                             HIT_DotSys[] hdsToTarget,
	                                 float baseDamage,
	                                 EW_HIT_DAMAGE_TYPE edt,
	                                 float baseDefnece,	
	                                 EW_HIT_DEFENCE_TYPE eddt
									)
	{
	}
	
	public virtual bool HasHitEffect()
	{
		return false;
	}
		
	public virtual void PlayHitEffect( int idx, ref Vector3 point )
	{
		
	}
	

	public virtual EW_HIT_DAMAGE_TYPE GetDamageType()
	{
		return EW_HIT_DAMAGE_TYPE.PHYSICAL;
	}
}
