/*
 * Drives a projectile from spawn to removal: the static FireBullet makes one bullet per fire port,
 * copies its stats from a BulletInfo, picks its collision layer and aim, and calls Fire to enter
 * INFIRE. Each frame UpdateLogic moves the bullet under acceleration and scaled gravity, drags any
 * hit-back targets along, and spends its hit budget and lifetime. On DESTROY it runs DestroyBullet
 * once and then parks in WAITFORDIE. Collision code reads CanHit and calls CountHit to turn one
 * contact into damage against the target's defence. Explode reuses CountHit in range mode by
 * setting _currentRangeID before each area attack.
 */
using System;
using UnityEngine;


public class BulletBase : IObjectEW
{
	public ActionController		_owner;		
	public Transform			_trailPoint;
	
	public Transform			_headPoint;
	
	public EW_HIT_TYPE			_hitType;
	
	public float				_damage;
	
	public EW_HIT_DAMAGE_TYPE_INDEX_TABLE _damageType; 
	
	public BulletRangeAttack[]	_bulletRangeAttack;
	
	public EW_HIT_DOT_TYPE_SET	_dotType;
	
	public float				_dotTime;
	
	public float				_dotValueTotal;
	
	
	public bool 				_canPenetrate = false;
	
	/// <summary>
	/// Refill value for HitTimesCurrentFrame, which is the number of hits allowed in one pass.
	/// </summary>
	public int					_maxHitPerTime;
	public int					_maxHitTotal;
	
	protected int				_hitTimesCurrentFrame;
	protected int				_hitTotal;
	
	/// <summary>
	/// Up to ten targets carried along by the bullet. The list is filled from index 0 with no gaps,
	/// and any target beyond the tenth is not recorded.
	/// </summary>
	protected ActionController[] _hitBackList = new ActionController[10];
	
	/// <summary>
	/// When true, CountHit prices the hit from _bulletRangeAttack[_currentRangeID] instead of the
	/// bullet's own damage. Explode sets it and FireBullet resets it.
	/// </summary>
	protected bool				_inRangeFire = false;
	protected int				_currentRangeID;
	
	protected Vector3			_firePoint;
	
	/// <summary>
	/// Travel direction set by Fire and bent each frame by scaled gravity. It is multiplied by
	/// _currentSpeed to get the movement and is not normalized again after gravity is added.
	/// </summary>
	protected Vector3 			_moveSpeed;
	
	public float				_finalSpeed;
	public float				_currentSpeed;
	public float				_accelPerSec;
	
	
	protected EW_BULLET_STATE	_currentState;
	
	public float				_hitEffectTime;
	
	public string				_hitSound;
	public string				_fireSound;
	
	public GameObject			_attackBox;					// bullet's character controller 
	public GameObject			_colliderBox;				// bullet's collider
	public GameObject			_effectBox;
	
	public int					_attackID;
	
	public AnimationViewerSimple		_aniViewSimple;
	
	public bool					_isOnWebEffect;
	public bool					_isOnDotEffect;
	
	public bool 				_isGrounded;
	
	private bool				_canDot;
	
	public BladeSlide		    _trackTrail;
	
	/// <summary>
	/// Remaining flight time in seconds, counted down in UpdateLogic.
	/// </summary>
	public float				_lifTime;
	
	public BulletParticleEffect []_bulletEffect;
	
	public float				_gScale;
	public bool					_boomAtDead = false;
	
	public bool					_boomAtHit = false;
	
	public bool					_hasAttackEffect = false;
	
	public string				_boomSFX;
	
	public bool InRangeFire
	{
		set 		{ _inRangeFire = value; 			}
	}
	
	public Vector3 FirePoint
	{
		get 		{ return _firePoint; 				}
		set 		{ _firePoint = value;				}
	}
	
	
	public int HitTimesCurrentFrame
	{
		get 		{ return _hitTimesCurrentFrame; 	}	
		set			{ _hitTimesCurrentFrame = value;	}
	}
	
	public int HitTotal
	{
		get 		{ return _hitTotal;				 }
		set			{ _hitTotal = value;			 }
	}
	
	protected override void Awake ()
	{
		base.Awake();
		ObjectType  = EW_OBJECT_TYPE.OBJ_BULLET;
		
		
		ChangeState(EW_BULLET_STATE.THRESHOLD);
	}
	
	public bool CanHit
	{
		// Both the per-frame allowance and the total must be positive. OnBlock zeroing the frame
		// allowance shuts off hits until UpdateLogic refills it.
		get	{ return _hitTimesCurrentFrame > 0 && _hitTotal > 0; }
	}
	
	/// <summary>
	/// Computes the damage for one contact with ac and spends one unit of this pass's allowance. In
	/// range mode, range damage minus the matching defence is clamped at 0 and scaled by
	/// DAMAGE_SCALE, then _damage is added unscaled. In normal mode, _damage minus defence is
	/// scaled afterwards. Both modes floor the result at 1. Example, a non-PvP normal hit with
	/// _damage 50: defence 20 gives 30 × DAMAGE_SCALE, while defence 80 gives 0 and so 1.
	/// </summary>
	public void CountHit ( ActionController ac, DotHandle dotSH, out float damageTotal )
	{			
		float fDamageFormat		=	0;
		
		float damageMinus		=	0;
		
		int damageDefenceId;
		
		if (_inRangeFire)
		{
			// The defence slot is found through EW_HIT_DEFENCE_SET from the damage type, so each
			// damage type is checked against its own entry of ac.Hit_Params.
			damageDefenceId			=	(int)EW_CONST.EW_HIT_DEFENCE_SET[(int)_bulletRangeAttack[_currentRangeID]._rangeDamageType];
			
			if (NetworkManager.Instance.IsPVPEnabled)
				damageMinus = _owner.GetNewDamageByBuffEffect(_bulletRangeAttack[_currentRangeID]._rangeDamage) - ac.GetNewDefenseByBuffEffect(ac.Hit_Params[damageDefenceId]);
			else
				damageMinus = _bulletRangeAttack[_currentRangeID]._rangeDamage - ac.Hit_Params[damageDefenceId];
			
			if (damageMinus <= 0)
				damageMinus		=	0;
			
			damageMinus			*= EW_CONST.DAMAGE_SCALE[(int)_bulletRangeAttack[_currentRangeID]._rangeDamageType];
			
			fDamageFormat		+= damageMinus;
			fDamageFormat		+= _damage;
			
			if (NetworkManager.Instance.IsPVPEnabled)
			{
				// In PvP the sum is scaled by the difference of the two equipment scales. An owner
				// scale of 0.2 against a target scale of 0.05 multiplies it by 1.15.
				fDamageFormat *= 1.0f + (_owner.SpecialEquipDamageScale - ac.SpecialEquipDefenseScale);
			}
			
			if(fDamageFormat < 1)
			{
				fDamageFormat = 1;
			}
			
			damageTotal				= fDamageFormat;
		}
		else
		{
			damageDefenceId			=	(int)EW_CONST.EW_HIT_DEFENCE_SET[(int)_damageType];
			
			if (NetworkManager.Instance.IsPVPEnabled)
			{
				float damagePlusBuff	= _owner.GetNewDamageByBuffEffect(_damage);
				
				float defencePlusBuff	= ac.GetNewDefenseByBuffEffect(ac.Hit_Params[damageDefenceId]);
				
				damageMinus = damagePlusBuff - defencePlusBuff;
				
				if( damageMinus <= 0)
				{
					// In PvP defence never brings a hit to zero. Buffed damage 100 against buffed
					// defence 120 gives 5.
					damageMinus = 0.05f * damagePlusBuff;
				}
				
				ConsoleManager.Instance.OutputToConsole("player nid = " + ((PlayerWarrior)_owner)._NID + " , bullet hit = " + _damage + ", ac defense = " + defencePlusBuff + " , ret = " + damageMinus, EW_OUTPUT_TYPE.DAMAGE);
			}
			else
			{
				damageMinus = _damage - ac.Hit_Params[damageDefenceId];
				
				if (damageMinus <= 0)
					damageMinus		=	0;
			}
			
			fDamageFormat			+= damageMinus;
			
			if (NetworkManager.Instance.IsPVPEnabled)
			{
				fDamageFormat *= 1.0f + (_owner.SpecialEquipDamageScale - ac.SpecialEquipDefenseScale);
			}
			
			// On this path DAMAGE_SCALE is applied after the PvP scaling, unlike the range path.
			fDamageFormat			*= EW_CONST.DAMAGE_SCALE[(int)_damageType];
			
			if(fDamageFormat < 1)
			{
				fDamageFormat = 1;
			}
			
			damageTotal				= fDamageFormat;
			
			ConsoleManager.Instance.OutputToConsole("Final Bullet Hurt = " + damageTotal, EW_OUTPUT_TYPE.DAMAGE);
			
			// Damage over time applies only on the normal path. It needs all three: the bullet won
			// its dot roll at fire time, the dot type is valid, and the caller passed a handler.
			if (_canDot)
			{
				if (_dotType != EW_HIT_DOT_TYPE_SET.UNVALID)
				{
					if (dotSH != null)
					{				
						// _dotValueTotal is a field, so for non-FREEZE types every hit adds its
						// damage to the running total handed on. FREEZE passes the configured
						// value unchanged.
						if (_dotType != EW_HIT_DOT_TYPE_SET.FREEZE)
							_dotValueTotal += damageTotal;

						dotSH(_dotType, _dotTime, _dotValueTotal);
						
						ac.DamageFromWho(_dotValueTotal, _owner);
					}
				}
			}
		}
		
		// UpdateLogic notices this drop below _maxHitPerTime on its next pass.
		HitTimesCurrentFrame--;
	}	
	
	public delegate void DotHandle(EW_HIT_DOT_TYPE_SET dotType, float p1, float p2);
	
	void Update () 
	{
		UpdateLogic();
	}
	
	public void ClearHitBackList()
	{
		for(int i = 0; i < _hitBackList.Length; i++)
		{
			_hitBackList[i] = null;
		}
	}
	
	/// <summary>
	/// Stores ac in the first empty slot unless ac already sits in an earlier slot. The scan stops
	/// at the first null, so the list must stay packed; RemoveHitBackList keeps it packed by
	/// shifting.
	/// </summary>
	public void AddHitBackList(ActionController ac)
	{
		for(int i = 0; i < _hitBackList.Length; i++)
		{
			if(_hitBackList[i] == null)
			{
				_hitBackList[i] = ac;
				break;
			}
			else if(_hitBackList[i] == ac)
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Removes the first match and shifts the later entries down one slot, clearing the last one.
	/// Order is kept and no gap is left.
	/// </summary>
	public void RemoveHitBackList(ActionController ac)
	{
		for(int i = 0; i < _hitBackList.Length; i++)
		{
			if(_hitBackList[i] == ac)
			{
				_hitBackList[i] = null;
				
				for(int j = i; j < _hitBackList.Length - 1; j++)
				{
					_hitBackList[j] = _hitBackList[j+1];
				}
				
				_hitBackList[_hitBackList.Length - 1] = null;
				
				break;
			}
		}
	}
	
	/// <summary>
	/// Moves each living target by the given offset through its character controller and turns it
	/// to face back against the bullet's forward.
	/// </summary>
	void UpdateHitBackList(Vector3 movement)
	{
		for(int i = 0; i < _hitBackList.Length; i++)
		{
			if(_hitBackList[i] != null && _hitBackList[i].IsAlive)
			{
				Vector3 v = (_hitBackList[i].thisTransform.position - this.thisTransform.position);
				v.y = 0;
				
				_hitBackList[i]._charController.Move(movement);
				_hitBackList[i].thisTransform.forward = -this.thisTransform.forward;
			}
		}
	}
	
	protected virtual void UpdateLogic()
	{
		if (_currentState == EW_BULLET_STATE.INFIRE)
		{
			
			// Any hits since the last refill cost exactly one unit of HitTotal, however many there
			// were, and then the allowance is refilled. So HitTotal counts hitting passes, not
			// single hits. With HitTotal 3, the second such pass leaves 1, which turns penetration
			// off, and the third destroys the bullet.
			if (HitTimesCurrentFrame < _maxHitPerTime)
			{
				HitTotal--;
				
				if (HitTotal <= 0)
				{
					ChangeState(EW_BULLET_STATE.DESTROY);
				}
				else if(HitTotal <= 1)
				{
					_canPenetrate = false;
				}
				
				HitTimesCurrentFrame = _maxHitPerTime;
			}
			
			
			if (_lifTime > 0)
			{
				_lifTime -= Time.deltaTime;
			}
			else
			{
				ChangeState(EW_BULLET_STATE.DESTROY);
			}
			
			// Speed rises by _accelPerSec per second until it reaches _finalSpeed, and it can pass
			// _finalSpeed by up to one frame's step.
			if (_currentSpeed < _finalSpeed)
			{
				_currentSpeed += _accelPerSec * Time.deltaTime;
			}
			
			// Gravity builds up in the direction vector, so with _gScale 0 the bullet flies
			// straight.
			_moveSpeed += Physics.gravity * Time.deltaTime * _gScale;
			
			Vector3 movement = _moveSpeed * _currentSpeed * Time.deltaTime;
			
			this.thisTransform.position += movement;
			UpdateHitBackList(movement + Physics.gravity);
		}
		else if (_currentState == EW_BULLET_STATE.DESTROY)
		{			
			// DESTROY lasts one pass, because the switch to WAITFORDIE stops DestroyBullet from
			// running again.
			DestroyBullet();
			ChangeState(EW_BULLET_STATE.WAITFORDIE);
		}
	}
	
	void CountDamage ()
	{
		
	}
	
	public void DestroyBullet()
	{
		DestroyBullet(this, true);
	}
	
	/// <summary>
	/// Stops HEAD and TRAIL particles using the ids saved in FireBullet. DEAD particles play only
	/// when playDeadEffect is true. The object is then scheduled for removal after 0.1 seconds.
	/// </summary>
	public static void DestroyBullet(BulletBase bt, bool playDeadEffect)
	{					
		for (int i = 0; i < bt._bulletEffect.Length; i++)
		{
			if (bt._bulletEffect[i]._particleType == EW_BULLET_PARTICLE_TYPE.HEAD || 
				bt._bulletEffect[i]._particleType == EW_BULLET_PARTICLE_TYPE.TRAIL)
			{
				ParticleManager.Instance.StopParticle(bt._bulletEffect[i]._particleID, 0.1f);
			}
			else if (bt._bulletEffect[i]._particleType == EW_BULLET_PARTICLE_TYPE.DEAD && playDeadEffect)
			{
				Vector3 position = bt._bulletEffect[i]._transform.position;
				
				ParticleManager.Instance.PlayDirectly(bt._bulletEffect[i]._particleToPlay, -1, ref position, bt._bulletEffect[i]._transform);
			}	
		}
		
		if (bt._boomAtDead)
		{
			// A large frame allowance and a HitTotal of 1 make CanHit true for the explosion's
			// hits, even if the bullet had used up its budget.
			bt.HitTimesCurrentFrame = 100;
			bt.HitTotal = 1;
			
			bt.Explode();
		}
		
		GameManager.Instance.DestoryObject(bt.thisObject, 0.1f);
	}

	/// <summary>
	/// Plays the fire sound if one is set, enters INFIRE (which clears the hit-back list) and
	/// points the bullet along direction. FireBullet passes unit vectors, so travel speed comes
	/// from _currentSpeed alone.
	/// </summary>
	public virtual void Fire( Vector3 direction )
	{
		if (_fireSound.Length > 0)
			SoundManager.Instance.PlaySoundEffect(_fireSound, thisTransform.position);
		
		ChangeState(EW_BULLET_STATE.INFIRE);
		
		_moveSpeed = direction;
		thisTransform.forward = direction;
	}
	
	/// <summary>
	/// HIT particles play at their anchors only when FireBullet found at least one HIT entry. The
	/// hit sound plays in every case.
	/// </summary>
	public static void PlayHitEffect(BulletBase bt, EW_OBJECT_TYPE objT, ref Vector3 point)
	{		
		if (bt._hasAttackEffect)
		{  
			for (int i = 0; i < bt._bulletEffect.Length; i++)
			{
				
				if (bt._bulletEffect[i]._particleType == EW_BULLET_PARTICLE_TYPE.HIT)
				{
					Vector3 position = bt._bulletEffect[i]._transform.position;
					
					ParticleManager.Instance.PlayDirectly(bt._bulletEffect[i]._particleToPlay, -1, ref position);	
				}	
			}
		}
		
		//play sound
		PlayHitSFX(bt);
	}
	
	public static void PlayHitSFX(BulletBase bt)
	{
		if (bt._hitSound.Length > 0)
		{
			SoundManager.Instance.PlaySoundEffect(bt._hitSound, bt.thisTransform.position);
		}
	}
	
	/// <summary>
	/// Shuts off the rest of this pass's hits for a direct bullet; a bullet in range mode is
	/// unaffected.
	/// </summary>
	public void OnBlock()
	{
		if (_inRangeFire == false)
		{
			HitTimesCurrentFrame = 0;				
		}
	}
	
	public virtual void ChangeState( EW_BULLET_STATE ebs )
	{
		_currentState = ebs;
		
		if (_currentState == EW_BULLET_STATE.INFIRE || _currentState == EW_BULLET_STATE.DESTROY)
		{
			ClearHitBackList();
		}
	}
	
	/// <summary>
	/// Runs one area attack per range entry against the player controllers. _currentRangeID and
	/// _attackID are set before each FireCapsuleDamage, so hits counted during that call use that
	/// entry's damage and a fresh global id. _inRangeFire stays true afterwards.
	/// </summary>
	public void Explode()
	{
		for (int i = 0; i < _bulletRangeAttack.Length; i++)
		{			
			_inRangeFire = true;
			
			EW_CONST.ATTACK_ID++;
			
			_currentRangeID = i;
			_attackID = EW_CONST.ATTACK_ID;
			
			AttackRegionSys.FireCapsuleDamage( _bulletRangeAttack[i]._fireRange, thisTransform.position, this, CombatController.Instance.PlayerControllers, EW_OBJECT_TYPE.OBJ_PLAYER, 360, _bulletRangeAttack[i]._rangeHitType );
			
			if (_boomSFX.Length > 0)
			{	
				SoundManager.Instance.PlaySoundEffect(_boomSFX, thisTransform.position);
			}
			
		}
	}
	
	/// <summary>
	/// Makes one bullet per fire port. With an emitter, each spawned object is a BulletChain that
	/// takes its prefab, ports and stats from emitter and carries bif as the payload it fires
	/// later. Without an emitter, bif supplies everything.
	/// </summary>
	public static void FireBullet( ActionController owner, BulletInfo bif, BulletInfo emitter)
	{
		BulletInfo bInfo = null;
		
		if(emitter != null)
		{
			bInfo = emitter;
		}
		else
		{
			bInfo = bif;
		}
		
		for(int i = 0; i < bInfo._firePort.Length; ++i)
		{
			GameObject go = GameManager.Instance.InstanceObject(bInfo._bullet, bInfo._firePort[i].position, Quaternion.identity);
			
			BulletBase bullet = null;
			if(emitter != null)
			{
				BulletChain newBullet = go.GetComponent<BulletChain>();
				newBullet.Bullet_Info = bif;
				newBullet._fireTimeIntervalMS = emitter._fireIntervalMS;
				
				bullet = newBullet;
			}
			else
				bullet = go.GetComponent<BulletBase>();
			
			bullet._dotTime 		   = bInfo._dotTime;
			bullet._dotType 		   = bInfo._dotType;
			bullet._canDot				= owner.CanHaveDotEffect(bInfo._dotChance);
			bullet._isOnWebEffect		= false;
			bullet._isOnDotEffect		= false;
			
			bullet._damageType		    = bInfo._damageType;
			
			// Base damage plus the owner's per-hit damage times the owner share, then scaled. For
			// example, (10 + 40 × 0.5) × 2 = 60.
			bullet._damage			    = (bInfo._damage + owner._charInfo._damagePerHit * bInfo._damagePercentFromOwner) * bInfo._damageTotalScale;
			
			if (NetworkManager.Instance.IsPVPEnabled && (emitter == null))
			{
				
				PlayerWarrior playerWar = (PlayerWarrior)owner;
				
				ConsoleManager.Instance.OutputToConsole("player nid = " + playerWar._NID + " , _damagePerHit = " + owner._charInfo._damagePerHit + ", _bif._damageTotalScale = " + bInfo._damageTotalScale, EW_OUTPUT_TYPE.DAMAGE);
				
				// In PvP direct fire the damage is reshaped by fixed step terms. For example, 100
				// becomes 100 + 49 − 9^1.05 × 4.28 ≈ 106, because all the integer-division terms
				// are 0 for damage under 2000.
				bullet._damage			   += 49 - Mathf.Pow((int)(bullet._damage/12 + 1), 1.05f)* 4.28f - (int)((bullet._damage+ 3000)/5000)*180 - (int)(bullet._damage / 2250) * 180 - (int)(bullet._damage / 2900) * 220;
				
			ConsoleManager.Instance.OutputToConsole("player nid = " + playerWar._NID + " , bullet hit = " + bullet._damage, EW_OUTPUT_TYPE.DAMAGE);
				
			}
			
			bullet._dotValueTotal	    = bInfo._dotValueTotal;
			
			bullet._currentSpeed		= bInfo._currentSpeed;
			bullet._finalSpeed			= bInfo._finalSpeed;
			
			bullet._lifTime				= bInfo._lifTime;
			
			// The player weapon layer is used for all player bullets outside PvP and for the local
			// player's bullets in PvP. Another player's bullets in PvP get the second layer, and
			// every other owner gets the enemy layer.
			if(owner.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
			{
				PlayerWarrior war = (PlayerWarrior)owner;
				
				if (!NetworkManager.Instance.IsPVPEnabled)
				{
					bullet._attackBox.layer 	= EW_CONST.LAYER_PLAYER_WEAPON;
				}
				else if (war.IsMine == true)
				{
					bullet._attackBox.layer 	= EW_CONST.LAYER_PLAYER_WEAPON;
				}
				else
				{
					bullet._attackBox.layer 	= EW_CONST.LAYER_PLAYER_WEAPON_2;	
				}
			}
			else
			{
				bullet._attackBox.layer 	= EW_CONST.LAYER_ENEMY_WEAPON;
			}
			
			if (bullet._effectBox != null)
				bullet._effectBox.layer 	= EW_CONST.LAYER_NONE;
			
			if (owner != null)
			{
				// Each bullet takes a new owner AttackID, so bullets from several ports get
				// distinct ids.
				owner.AttackID++;
			}
			
			bullet._attackID			= owner.AttackID;
			
			bullet._owner 				= owner;			
			
			bullet._hasAttackEffect		= false;
			
			bullet.HitTimesCurrentFrame = bullet._maxHitPerTime = bInfo._maxHitPerTime;
			bullet.HitTotal 			= bullet._maxHitTotal = bInfo._maxHitTotal;
			
			bullet._bulletRangeAttack	= bInfo._bulletRangeAttack;
			
			bullet._boomAtDead			= bInfo._boomAtDead;			
			bullet._gScale 				= bInfo._gScale;
			
			bullet._isGrounded			= false;
			
			bullet._inRangeFire			= false;
			
			bullet._hitType				= bInfo._hitType;
			
			bullet._hitEffectTime		= bInfo._hitEffectTime;	
			
			bullet._firePoint			= owner.thisTransform.position;
			
			if (bInfo._useFirePortAngle)
			{
				bullet.Fire ( (bInfo._firePort[i].GetChild(0).position - bInfo._firePort[i].position).normalized );	
			}
			else if( owner != null && owner.AI_NPC != null && owner.AI_NPC.TargetActor != null)
			{
				Vector3 dDir = owner.AI_NPC.TargetActor._bulletHitPoint.position - bInfo._firePort[i].position;
				
				Vector3 forward = owner.thisTransform.forward;
				
				float disFlat = dDir.x * dDir.x + dDir.z * dDir.z;
				
				float	disFlatForward = forward.x * forward.x + forward.z * forward.z;
				
				// Keeps the owner's horizontal heading but sets the rise so the slope matches the
				// target's. Forward (0,0,1) with a target offset of (0,2,4) gives y = 2 × √(1/16)
				// = 0.5, the same slope as 2/4.
				forward.y = dDir.y * Mathf.Sqrt(disFlatForward/disFlat);
				
				forward.Normalize();
				
				// Normalizing a zero vector gives zero, and in that case the owner's forward is
				// used instead.
				if (forward == Vector3.zero)
				{
					forward = owner.thisTransform.forward;	
				}
				
				bullet.Fire (forward);
			}
			else
			{
				bullet.Fire ( owner.thisTransform.forward );
			}
			
			
			if (bullet._trackTrail)
			{
				bullet._trackTrail.Emit = true;
			}
				  
			// HEAD, TRAIL and NOANCHOR particles start now, and their ids are written into the
			// effect entries so DestroyBullet can stop them later. A HIT entry only marks that
			// PlayHitEffect has something to play.
			for (int j = 0; j < bullet._bulletEffect.Length; j++)
			{
				if (bullet._bulletEffect[j]._particleType == EW_BULLET_PARTICLE_TYPE.HEAD || 
					bullet._bulletEffect[j]._particleType == EW_BULLET_PARTICLE_TYPE.TRAIL ||
					bullet._bulletEffect[j]._particleType == EW_BULLET_PARTICLE_TYPE.NOANCHOR)
				{			
					Vector3 position = bullet._bulletEffect[j]._transform.position;
					
					ParticleManager.Instance.PlayDirectly(bullet._bulletEffect[j]._particleToPlay, -1, ref position, out bullet._bulletEffect[j]._particleID, bullet._bulletEffect[j]._transform);
				}
				else if (bullet._bulletEffect[j]._particleType == EW_BULLET_PARTICLE_TYPE.HIT)
				{
					bullet._hasAttackEffect		= true;
				}
			}
		}
	}

}
