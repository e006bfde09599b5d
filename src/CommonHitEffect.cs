using UnityEngine;

/// <summary>
/// Plays the spark of a hit where it landed: the effect of the hit's damage type, or the critical
/// one for critical hits when it is set.
/// </summary>
public class CommonHitEffect : MonoBehaviour
{
	private static CommonHitEffect _instance = null;
	public static CommonHitEffect Instance
	{
		get
		{
			return _instance;
		}
	}

	// Effects by damage type, in the order of EW_HIT_DAMAGE_TYPE_INDEX_TABLE.
	public GameObject[] _hitEffects = new GameObject[0];
	public GameObject _criticalHitEffect;
	public float _lifeTime = 1.0f;

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void PlayHitEffect(EW_HIT_DAMAGE_TYPE ehdt, EW_OBJECT_TYPE objT, bool isCriticalHit, ref Vector3 point)
	{
		GameObject effect = null;
		if (isCriticalHit && _criticalHitEffect != null)
		{
			effect = _criticalHitEffect;
		}
		else
		{
			int index = (int)ToIndex(ehdt);
			if (index < _hitEffects.Length)
			{
				effect = _hitEffects[index];
			}
		}

		if (effect != null && ParticleManager.Instance != null)
		{
			ParticleManager.Instance.PlayDirectly(effect, _lifeTime, ref point);
		}
	}

	private static EW_HIT_DAMAGE_TYPE_INDEX_TABLE ToIndex(EW_HIT_DAMAGE_TYPE type)
	{
		switch (type)
		{
			case EW_HIT_DAMAGE_TYPE.FIRE:
				return EW_HIT_DAMAGE_TYPE_INDEX_TABLE.FIRE;
			case EW_HIT_DAMAGE_TYPE.ICE:
				return EW_HIT_DAMAGE_TYPE_INDEX_TABLE.ICE;
			case EW_HIT_DAMAGE_TYPE.THUNDER:
				return EW_HIT_DAMAGE_TYPE_INDEX_TABLE.THUNDER;
			case EW_HIT_DAMAGE_TYPE.POISON:
				return EW_HIT_DAMAGE_TYPE_INDEX_TABLE.POSION;
			default:
				return EW_HIT_DAMAGE_TYPE_INDEX_TABLE.PHYSICAL;
		}
	}
}
