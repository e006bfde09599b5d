/*
 * Holds one timed stat buff on an ActionController, plus static helpers that add, query and stop
 * the buffs in that controller's _selfBufferEffect list. AddBufferTo builds an entry and lets the
 * controller supply the particle prefab, anchor and follow flag. It then shows the visual and
 * notifies the controller. Update counts the duration down and stops the buff through the static
 * StopBuffer when time runs out. Stopping zeroes the stored fraction, so IsInEffect turns false.
 */
using UnityEngine;

public class BufferEffect
{
	private GameObject              	_bufferEffectPP;
	private Transform               	_bufferEffectPos = null;
	private bool                    	_isFollowOwner = false;
	public ActionController         	_owner = null;
	private ParticlePlayer          	_bufferEffectPlayer;
	private float                   	_bufferEffectValue;
	private EW_BUFFER_TYPE          	_bufferType;
	private float[]                 	_targetValueSet;

	/// <summary>
	/// A negative value means the buff never expires, because Update returns early; the
	/// three-argument AddBufferTo passes -1.
	/// </summary>
	private float                   	_timeRemaining;
	public float TimeRemaining
	{
		get { return _timeRemaining; }
	}

	public bool IsInEffect
	{
		get { return _bufferEffectValue > 0.01f; }
	}

	public BufferEffect(float[] targetValueSet, float effectValue, float duration, EW_BUFFER_TYPE bufferType)
	{
		_targetValueSet = targetValueSet;
		_bufferEffectValue = effectValue;
		_bufferType = bufferType;
		_timeRemaining = duration;
	}

	public void  ShowBufferEffect()
	{
		// The first call instantiates the prefab at the anchor and keeps it alive after it
		// finishes, so later calls only replay it. It needs _bufferEffectPP and _bufferEffectPos,
		// which AddBufferTo fills through BufferEffectSource.
		if (_bufferEffectPlayer == null)
		{
			GameObject bufferObject		= Object.Instantiate(_bufferEffectPP,_bufferEffectPos.position,Quaternion.identity) as GameObject;
			_bufferEffectPlayer			= bufferObject.GetComponent<ParticlePlayer>();
			_bufferEffectPlayer.Init(-1f, null, -1, null, _bufferEffectPos, _isFollowOwner);
			_bufferEffectPlayer._dontDestroyWhenDone = true;
			_bufferEffectPlayer.Play();
			
		}
		else
		{
			_bufferEffectPlayer.RePlay();
		}
	}
	
	public static void StopBuffer(ActionController ac, EW_BUFFER_TYPE bufferType)
	{
		BufferEffect bufferEffect = null;
		bool notified = false;
		foreach (BufferEffect be in ac._selfBufferEffect)
		{
			if (be.BufferType == bufferType)
			{
				bufferEffect = be;
				// The instance StopBuffer notifies its owner only when the buff is active, has a
				// visual and has an owner. When that owner is ac it has already been told, so this
				// flag prevents a second OnRemoveBuffEffect below.
				notified |= bufferEffect.IsInEffect && bufferEffect._bufferEffectPlayer != null && bufferEffect._owner == ac;
				bufferEffect.StopBuffer();
			}
		}
		// Every matching entry is stopped, but only the last one found is removed from the list.
		if (bufferEffect != null)
		{
			if (!notified)
			{
				ac.OnRemoveBuffEffect(bufferType);
			}
			ac._selfBufferEffect.Remove(bufferEffect);
		}
	}

	public static void StopAllBuffer(ActionController ac)
	{
		foreach (BufferEffect be in ac._selfBufferEffect)
		{
			be.StopBuffer();
		}
		ac._selfBufferEffect.Clear();
	}

	public void StopBuffer()
	{
		if (IsInEffect && _bufferEffectPlayer != null)
		{
			if (_owner)
			{
				_owner.OnRemoveBuffEffect(_bufferType);
			}
			Object.Destroy(_bufferEffectPlayer.gameObject);
			_bufferEffectPlayer = null;
		}
		_bufferEffectValue = 0f;
	}
	
	public EW_BUFFER_TYPE BufferType
	{
		get { return _bufferType; }
	}

	public float GetNewValue(float sourceValue)
	{
		float ret = 0f;
		// Raising types multiply by (1 + value) and lowering types by (1 - value). With value 0.2
		// and source 100, ATTACK gives 120 and DEFENSE gives 80. Any other type returns 0.
		switch (_bufferType)
		{
			case EW_BUFFER_TYPE.ATTACK:
			case EW_BUFFER_TYPE.CURE:
			case EW_BUFFER_TYPE.RAGE:
			case EW_BUFFER_TYPE.SPEED:
			case EW_BUFFER_TYPE.CURE_IMMEDINTLY:
			case EW_BUFFER_TYPE.RAGE_IMMEDINTLY:
			case EW_BUFFER_TYPE.SUB_DEFENSE:
			case EW_BUFFER_TYPE.POTION_ADD_ATTACK:
				ret = sourceValue * (1 + _bufferEffectValue);
				break;
			case EW_BUFFER_TYPE.DEFENSE:
			case EW_BUFFER_TYPE.SUB_ATTACK:
			case EW_BUFFER_TYPE.SUB_SPEED:
			case EW_BUFFER_TYPE.POTION_ADD_DEFENSE:
				ret = sourceValue * (1 - _bufferEffectValue);
				break;
			default:
				break;
		}
	
		return ret;
	}
	
	public float GetEffectPercentValue()
	{
		return _bufferEffectValue;
	}
	
	//////////////////////////////////////////////////////////////////////////////
	//
	// StaticFunction for utilise
	//
	//////////////////////////////////////////////////////////////////////////////
	
	public static void AddBufferTo(ActionController ac, float effectValue, EW_BUFFER_TYPE bufferType)
	{
		AddBufferTo(ac, effectValue, -1f, bufferType);
	}
	
	public static void AddBufferTo(ActionController ac, float effectValue, float duration, EW_BUFFER_TYPE bufferType)
	{
		// A type already present is neither refreshed nor stacked; the call does nothing.
		foreach (BufferEffect eb in ac._selfBufferEffect)
		{
			if (eb.BufferType == bufferType)
			{
				return;
			}
		}

		BufferEffect bufferEffect = new BufferEffect(ac.Hit_Params ,effectValue, duration, bufferType);
		ac.BufferEffectSource(ref bufferEffect._bufferEffectPP,ref bufferEffect._bufferEffectPos, ref bufferEffect._isFollowOwner, bufferType);
        bufferEffect._owner = ac;
		int index = 0;
		// If the controller reports the type already active, the listed entry at index gets the
		// new duration instead of a visual and OnAddBuffEffect. This method never adds the new
		// instance to the list itself.
		if (!ac.IsBuffEffecting(bufferType, ref index))
		{
			if (bufferEffect._bufferEffectPP != null)
			{
				bufferEffect.ShowBufferEffect();
			}
			ac.OnAddBuffEffect(bufferEffect);
		}
		else
		{
			ac._selfBufferEffect[index].ResetEffectDuration(duration);
		}
        bufferEffect = null;
	}
	
	public static void GetBufferNewValue(ActionController ac, float sourceValue, EW_BUFFER_TYPE bufferType, ref float finalValue)
	{
		if (ac != null && ac._selfBufferEffect != null && ac._selfBufferEffect.Count > 0)
		{
			foreach (BufferEffect be in ac._selfBufferEffect)
			{
				if (be.BufferType == bufferType)
				{
					// If several entries share the type, the last one wins. If none match,
					// finalValue keeps the caller's value.
					finalValue = be.GetNewValue(sourceValue);
				}
			}
		}
	}
	
	public static float GetBufferEffectPercentValue(ActionController ac, EW_BUFFER_TYPE bufferType)
	{
		if (ac != null && ac._selfBufferEffect != null && ac._selfBufferEffect.Count > 0)
		{
			foreach (BufferEffect be in ac._selfBufferEffect)
			{
				if (be.BufferType == bufferType)
				{
					return be.GetEffectPercentValue();
				}
			}
		}
		return 0.0f;
	}

	public void ResetEffectDuration(float duration)
	{
		_timeRemaining = duration;
	}

	public void Update(float deltaTime)
	{
		//negative mean burn out
		if (_timeRemaining < 0f)
		{
			return;
		}

		// If the remaining time cannot cover this frame, the static StopBuffer stops the buff and
		// removes it from the owner's list. Otherwise time is reduced, for example 0.5 less 0.02
		// leaves 0.48, and the owner receives the tick.
		if (_timeRemaining < deltaTime)
		{
			StopBuffer(_owner, _bufferType);
			if (IsInEffect)
			{
				_owner.OnRemoveBuffEffect(_bufferType);
			}
			_timeRemaining = 0f;
		}
		else
		{
			_timeRemaining -= deltaTime;
			_owner.OnUpdateBuffEffect(_bufferType, deltaTime);
		}
	}
};
