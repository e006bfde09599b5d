/*
 * Serializable data holders that describe a projectile and the emitter that fires it. Because of
 * [Serializable], Unity stores their public fields with the owning asset or component. No
 * behaviour lives here, so the code that reads these fields decides how speed, damage, damage over
 * time and hit limits combine.
 */
using System;

using UnityEngine;

[Serializable]
public class BulletEmitterInfo
{
    public int _bulletIdx;
    public int _fireIntervalMS;

	public BulletEmitterInfo()
	{

	}
}

[Serializable]
public class BulletInfo
{
	public GameObject _bullet;
	[AnchorAttribute]
	public Transform[] _firePort;
	public bool _useDefalutBulletInfo = false;
	public EW_HIT_TYPE _hitType;
	public float _hitEffectTime = 0;
	public float _damage = 0.0f;
	public float _damagePercentFromOwner = 0.0f; 
	public float _damageTotalScale = 0.0f;
	public EW_HIT_DAMAGE_TYPE_INDEX_TABLE _damageType;
	public BulletRangeAttack [] _bulletRangeAttack;
	
	public EW_HIT_DOT_TYPE_SET _dotType;
	public float _dotChance = 0.0f;
	public float _dotTime = 0.0f;
	public float _dotValueTotal = 0.0f;

	public bool _canPenetrate = false;
	public int _maxHitPerTime = 0;
	public int _maxHitTotal = 0;	
	
	public float _finalSpeed = 0.0f;
	public float _currentSpeed = 0.0f;
	public float _accelPerSec = 0.0f;
	public float _lifTime = 0.0f;
	
	public float _gScale = 0.0f;
	
	public bool _boomAtDead = false;
	public bool _boomAtHit = false;
	public bool _useFirePortAngle = false;

	public bool _isEmitter = false;
	public int _emitterIndex;
	
	/// <summary>
	/// Hidden from the Inspector, yet still public and serialized, so its value is set from code
	/// rather than edited per asset.
	/// </summary>
	[HideInInspector()]
    public int _fireIntervalMS = 0;
}
