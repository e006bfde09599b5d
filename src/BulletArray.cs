/*
 * Serializable data holders. BulletArray keeps the bullet and emitter settings,
 * BulletParticleEffect pairs a transform with a particle object, type and ID, and
 * BulletRangeAttack describes the range, hit type, damage and damage type of a ranged hit.
 */
using UnityEngine;
using System;

[Serializable]
public class BulletArray: MonoBehaviour
{
    public BulletInfo[] _bulletInfo;
    public BulletEmitterInfo[] _emitterInfo;
}




[Serializable]
public class BulletParticleEffect
{
        public Transform _transform;
        public GameObject  _particleToPlay;
        public EW_BULLET_PARTICLE_TYPE _particleType;
        public int _particleID;
}

[Serializable]
public class BulletRangeAttack
{
    public float _fireRange;
    public EW_HIT_TYPE _rangeHitType;
    public float _rangeDamage;
    public EW_HIT_DAMAGE_TYPE_INDEX_TABLE _rangeDamageType;
    public Transform _transform;
}
