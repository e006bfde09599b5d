/*
 * A bullet that, when destroyed on the ground, stays behind as a lingering area instead of
 * disappearing. ChangeState plays that state's animation, moves the effect box onto the enemy
 * weapon layer and takes the attack box off. UpdateLogic copies the base flight without the
 * hit-back handling and plays death particles and any explosion once in DESTROY. In WAITFORDIE it
 * counts _debufferLastTime down before removing the object.
 */
using UnityEngine;
using System;

[System.Serializable]
public class BulletStateInfo
{
	public EW_BULLET_STATE _state;
	public string _aniName;
}

[System.Serializable]
public class BulletWeb : BulletBase {
	
	public BulletStateInfo [] _bulletStateInfo; 
	
	public float		_debufferLastTime;
	
	/// <summary>
	/// Returns the animation of the first matching entry, or null when no entry matches.
	/// </summary>
	private string GetAni(EW_BULLET_STATE ebs)
	{
		foreach (BulletStateInfo info in _bulletStateInfo)
		{
			if (ebs == info._state)
				return info._aniName;
		}
		
		return null;
	}
		
	/// <summary>
	/// Replaces the base version, so the hit-back list is not cleared here. An airborne bullet is
	/// removed at once through DestroyBullet. A grounded one clears _isGrounded so this branch runs
	/// only once, and sets the web flag, plus the dot flag when the dot type is valid.
	/// </summary>
	public override void ChangeState (EW_BULLET_STATE ebs)
	{	
		_currentState = ebs;
		
		switch(ebs)
		{
		case EW_BULLET_STATE.INFIRE:
			
				_aniViewSimple.PlayAni(GetAni(ebs));
		
				_isGrounded = false;
			
			break;
			
		case EW_BULLET_STATE.DESTROY:
			
				if (_isGrounded)
				{
					_aniViewSimple.PlayAni(GetAni(ebs));
					_isGrounded = false;
					
					_isOnWebEffect = true;
					
					if (_dotType != EW_HIT_DOT_TYPE_SET.UNVALID)
						_isOnDotEffect = true;
					
					_effectBox.layer = EW_CONST.LAYER_ENEMY_WEAPON;
					_attackBox.layer = EW_CONST.LAYER_NONE;
				}
				else
				{
					DestroyBullet();
				}
			
			break;
		}
	}
	
	protected override void UpdateLogic ()
	{
		if (_currentState == EW_BULLET_STATE.INFIRE)
		{			
			// Unlike the base class, this does not clear penetration.
			if (HitTimesCurrentFrame < _maxHitPerTime)
			{			
				HitTimesCurrentFrame = _maxHitPerTime;
				HitTotal--;
				
				if (HitTotal <= 0)
				{
					ChangeState(EW_BULLET_STATE.DESTROY);
				}
			}
			
			if (_lifTime > 0)
			{
				_lifTime -= Time.deltaTime;
			}
			else
			{
				ChangeState(EW_BULLET_STATE.DESTROY);
			}
			
			if (_currentSpeed < _finalSpeed)
			{
				_currentSpeed += _accelPerSec * Time.deltaTime;
			}
			
			_moveSpeed += Physics.gravity * Time.deltaTime * _gScale;
			
			Vector3 movement = _moveSpeed * _currentSpeed * Time.deltaTime;
			
			this.thisTransform.position += movement;
		}
		else if (_currentState == EW_BULLET_STATE.DESTROY)
		{					
			for (int i = 0; i < _bulletEffect.Length; i++)
			{
				if (_bulletEffect[i]._particleType == EW_BULLET_PARTICLE_TYPE.HEAD || 
					_bulletEffect[i]._particleType == EW_BULLET_PARTICLE_TYPE.TRAIL)
				{
					ParticleManager.Instance.StopParticle(_bulletEffect[i]._particleID, 0.1f);
				}
				else if (_bulletEffect[i]._particleType == EW_BULLET_PARTICLE_TYPE.DEAD)
				{
					Vector3 position = _bulletEffect[i]._transform.position;
					
					ParticleManager.Instance.PlayDirectly(_bulletEffect[i]._particleToPlay, -1, ref position, _bulletEffect[i]._transform);
				}	
			}
			
			if (_boomAtDead)
			{
				HitTimesCurrentFrame = 100;
				HitTotal = 1;
				
				Explode();
			}
			
			ChangeState(EW_BULLET_STATE.WAITFORDIE);
		}
		else if (_currentState == EW_BULLET_STATE.WAITFORDIE)
		{				
			// Destruction is scheduled on the frame the remaining time reaches zero or below.
			if (_debufferLastTime > 0)
			{
				_debufferLastTime -= Time.deltaTime;
				
				if (_debufferLastTime <= 0)
				{
					GameManager.Instance.DestoryObject(thisObject, 0.1f);
				}
			}
		}
	}
	
}
