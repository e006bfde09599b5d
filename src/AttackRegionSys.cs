/*
 * Applies area hits. Each routine scans a target pool, keeps actors of the wanted object type
 * whose horizontal distance from a centre point is inside a circle, optionally keeps only those
 * within an angle of a facing direction, and then hurts them or adds a damage-over-time effect.
 * The full FireCapsuleDamage variants for an Attacker and for a BulletBase do the work. The
 * shorter overloads only fill in defaults: single-type ones pass the same type twice, and a
 * missing angle becomes 360, which skips the cone test, with EW_HIT_TYPE.NORMAL. Only the dot
 * routine sends network RPCs.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackRegionSys : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	static RangeEffect[] _rangeEffectArray;
	
	// Update is called once per frame
    void Update()
    {
		

    }
	static public void FireRangeEffectLast()
	{
		
	} 
	/// <summary>
	/// Hits each pool member of either type whose flattened distance from target is below radius
	/// plus that member's own controller radius. Comparing squared lengths avoids a square root.
	/// Example: radius 2 and a member radius 0.5 give 6.25, so a member 2.4 units away (5.76) is
	/// hit and one 2.6 away (6.76) is not.
	/// </summary>
	static public void FireCapsuleDamage(float radius, Vector3 target, Attacker attacker, List<ActionController> targetPool,
		EW_OBJECT_TYPE objType, EW_OBJECT_TYPE objType1, float angle, EW_HIT_TYPE eht)
	{
		foreach ( ActionController ac in targetPool)
		{
			Vector3 offset = ac.thisTransform.position - target;
			// Dropping the height makes the circle test ignore vertical offset, so the area acts
			// as an upright cylinder.
			offset.y = 0;
            float xx = offset.sqrMagnitude;
            float yy =(radius + ac._charController.Raduis) * (radius + ac._charController.Raduis);
			if (ac.ObjectType == objType || ac.ObjectType == objType1)
			{
				if(yy > xx)
				{
					bool flag = true;
					// Vector3.Angle returns 0 to 180 degrees, so angle is a half-width: 60 accepts
					// targets within 60 degrees either side of the owner's forward. Here dir keeps
					// its height, so a target far above or below can fall outside the cone.
					if(angle < 360)
					{
						Vector3 dir = ac.thisTransform.position - attacker.Owner.thisTransform.position;
						Vector3 forward = attacker.Owner.thisTransform.forward;
						float f = Vector3.Angle(dir, forward);
						if(f > angle)
						{
							flag = false;
						}
					}
					
					if(flag)
					{
						ActionController attack = ac;
    					attack.OnHurtRegion(attacker, eht);
	                }
				}
			}
		}
	}
	
	/// <summary>
	/// Gives a damage-over-time effect to each pool member of objType inside the plain radius, with
	/// no target radius added, and within angle of the caster ac's forward. The caster itself is
	/// skipped, as are members flagged CANT_MOVE or IN_GOD. Each hit target gets AddDot and records
	/// ac as the damage source.
	/// </summary>
	static public void FireCapsuleDot(float radius, Vector3 target, List<ActionController> targetPool,
		EW_OBJECT_TYPE objType, float angle, EW_HIT_DOT_TYPE_SET ehdt, float dotTime, float dotValue, ActionController ac)
	{
        // A zero duration or zero value makes the call do nothing; Equals needs an exact 0.0, so
        // tiny nonzero values still go through.
        if (dotTime.Equals(0.0f) || dotValue.Equals(0.0f))
        {
            return;
        }

		float xx = radius*radius;
        foreach(IObjectEW item in targetPool)
        {
            if ((UnityEngine.Object)item == ac)
            {
                continue;
            }
			Vector3 offset = item.thisTransform.position - target;
			offset.y = 0;
			float yy = offset.sqrMagnitude;
			if (item.ObjectType == objType && xx > yy)
			{
				bool flag = true;
				if(angle < 360)
				{
					Vector3 dir = item.thisTransform.position - ac.thisTransform.position;
					Vector3 forward = ac.thisTransform.forward;
					float f = Vector3.Angle(dir, forward);
					if(f > angle)
					{
						flag = false;
					}
				}

				if(flag)
				{
                    ActionController attack = item as ActionController;
					if (attack.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_MOVE) || attack.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD))
					{
						continue;
					}

    				attack.AddDot(ehdt, dotTime, dotValue);
                    attack.DamageFromWho(dotValue, ac);
                    // Only RPC_ENABLED actors with network sync forward the dot to other peers.
                    // The hit type goes out as an int in the RPC payload.
                    if (attack.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.RPC_ENABLED) && attack.IsNetworkSyncEnabled)
                    {
                        // The two SendRPC calls differ in addressing: the first also passes the
                        // target object's name and its type's full name, the second only the
                        // method name.
                        if(VALMELORNetworkManager.UsingVALMELOR)
                        {
                            attack.SendRPC(attack.name, attack.GetType().FullName, "OnRPCAddDot", RPCMode.Others, new object []{ (int) ehdt, dotTime, dotValue});
                        }
                        else
                        {
                            attack.SendRPC("OnRPCAddDot", RPCMode.Others, new object[] { (int)ehdt, dotTime, dotValue });
                        }
                    }
                }
			}
		}
	}

	static public void SDFireCapsuleDamage(float radius, Vector3 target, Attacker attacker, List<ActionController> targetPool,
		EW_OBJECT_TYPE objType, EW_OBJECT_TYPE objType1)
	{
		FireCapsuleDamage(radius, target, attacker, targetPool, objType, objType1, 360, EW_HIT_TYPE.NORMAL);
	}
    static public void FireCapsuleDamage(float radius, Vector3 target, Attacker attacker, List<ActionController> targetPool,
        EW_OBJECT_TYPE objType)
    {
        FireCapsuleDamage(radius, target, attacker, targetPool, objType, objType, 360, EW_HIT_TYPE.NORMAL);
    }
	static public void FireCapsuleDamage(float radius, Vector3 target, Attacker attacker, List<ActionController> targetPool,
		EW_OBJECT_TYPE objType, float angle, EW_HIT_TYPE eht)
	{
		FireCapsuleDamage(radius, target, attacker, targetPool, objType,objType, angle, eht);
	}
	static public void FireCapsuleDamage(float radius, Vector3 target, Attacker attacker, List<ActionController> targetPool,
		EW_OBJECT_TYPE objType, float angle)
	{
		FireCapsuleDamage(radius, target, attacker, targetPool, objType,objType, angle, EW_HIT_TYPE.NORMAL);
	}
	/// <summary>
	/// This bullet-driven variant uses only radius, with no per-target radius, and measures the
	/// cone from the bullet's position and facing.
	/// </summary>
	static public void FireCapsuleDamage(float radius, Vector3 target, BulletBase bullet, List<ActionController> targetPool,
	  EW_OBJECT_TYPE objType, EW_OBJECT_TYPE objType1, float angle, EW_HIT_TYPE eht)
	{
		
		float xx = radius * radius;
        foreach (IObjectEW attack in targetPool)
        {
			Vector3 offset = attack.thisTransform.position - target;
			offset.y = 0;
            float yy = offset.sqrMagnitude;
			if (attack.ObjectType == objType || attack.ObjectType == objType1)
			{
				if(xx > yy)
				{
					bool flag = true;
					if(angle < 360)
					{
						Vector3 dir = attack.thisTransform.position - bullet.thisTransform.position;
						// Both dir and forward are flattened, so the cone test is purely
						// horizontal and a bullet pitched up or down still uses its heading.
						dir.y = 0;
						Vector3 forward = bullet.thisTransform.forward;
						forward.y = 0;
						float f = Vector3.Angle(dir, forward);
						if(f > angle)
						{
							flag = false;
						}
					}
					
					if(flag)
					{
    					(attack as ActionController).OnHurtRegion(bullet, eht);
	                }
				}
			}
		}
	}
	static public void FireCapsuleDamage(float radius, Vector3 target, BulletBase bullet, List<ActionController> targetPool,
		EW_OBJECT_TYPE objType, EW_OBJECT_TYPE objType1)
	{
		FireCapsuleDamage(radius, target, bullet, targetPool, objType, objType1, 360, EW_HIT_TYPE.NORMAL);
	}
    static public void FireCapsuleDamage(float radius, Vector3 target, BulletBase bullet, List<ActionController> targetPool,
        EW_OBJECT_TYPE objType)
    {
        FireCapsuleDamage(radius, target, bullet, targetPool, objType, objType, 360, EW_HIT_TYPE.NORMAL);
    }
	static public void FireCapsuleDamage(float radius, Vector3 target, BulletBase bullet, List<ActionController> targetPool,
		EW_OBJECT_TYPE objType, float angle, EW_HIT_TYPE eht)
	{
		FireCapsuleDamage(radius, target, bullet, targetPool, objType, objType, angle, eht);
	}
	static public void FireCapsuleDamage(float radius, Vector3 target, BulletBase bullet, List<ActionController> targetPool,
		EW_OBJECT_TYPE objType, float angle)
	{
		FireCapsuleDamage(radius, target, bullet, targetPool, objType, objType, angle, EW_HIT_TYPE.NORMAL);
	}
}
