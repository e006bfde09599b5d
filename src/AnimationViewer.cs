/*
 * Drives a legacy Animation component from integer state codes: each code indexes the AniClip's
 * _aniInfo array to get a clip name and a base speed. RefreshAniInfo must run before anything
 * plays, because PlayAni does nothing while _aniSpeed is null. OnChangeState stores the event
 * context, sends the change by RPC when the owner is local, and then cross-fades or restarts the
 * clip. Animation events on the clips call the private handlers, which forward to the public
 * delegates only when the event matches the owner's current state or the current clip name. Update
 * runs a timed slow-down and recovery of the current clip's speed that SlowDownAnimation starts.
 */
using System.Collections;
using System;

using UnityEngine;

[Serializable]
public class AnimationViewer : MonoBehaviour
{
	public delegate void EventHandle(int param);
	public delegate void EventHandle3(int param, EW_ANI_EVENT_TYPE eventType,int eventParam);
	public delegate Transform EventHandle2(EW_WEAPON_TYPE ewt, int nodeidx);
	/// <summary>
	/// Supplies clip names and base speeds by state code; replaced by RefreshAniInfo.
	/// </summary>
	private AniClip 			_aniClip;
	private Animation			_animationSource;
	[HideInInspector]			public string			_currentAni;
	public AnimationState	_currentAniState;
	/// <summary>
	/// Set by GetAni to whatever code was requested, even an out-of-range one; PlayAni then falls
	/// back to idle.
	/// </summary>
	[HideInInspector]			public int				_currentAniCode;
	
	public EventHandle				AnimationOver;
	public EventHandle				AttackIsOver;
	public EventHandle				AttackIsStart;
	public EventHandle				AttackIsEnd;
	public EventHandle				CameraIsShake;
	public EventHandle				FireRangeDamage;
	public EventHandle				PlayParticleEffect;
	public EventHandle				RotateToTarget;
	public EventHandle				ChangeGameSpeed;
	public EventHandle2				SetWeaponNode;
	public EventHandle3				FireBullet;
	
	[HideInInspector] public ActionController _owner;
	private   Transform 		thisTransform;
	private	  AnimationState 	_currentState;
	protected Hashtable 		_aniHashTable;
	private float _speedDown;
	private float _speedUp;
	/// <summary>
	/// Speed-effect state: _curSpeedMax at -1 means no full speed has been captured yet.
	/// OnChangeStateInteral captures it on the first state change.
	/// </summary>
	private float _speedMin = 1.0f;
	private float _speedMinTime;
	private float _curSpeed = 1.0f;
	private float _curSpeedMax = -1.0f;
	private bool  _changeSpeedFlag;
	private bool _speedDownFlag;
	/// <summary>
	/// Multiplier on every clip's base speed. At zero, updateSpeed stops changing the speed, so a
	/// paused clip stays frozen.
	/// </summary>
	private float _aniSpeedScale = 1.0f;
	/// <summary>
	/// Per-state base speeds copied from _aniInfo[i]._maxSpeed, indexed the same way as state
	/// codes.
	/// </summary>
	private float[] _aniSpeed;
	[HideInInspector] public EW_ANI_EVENT_TYPE _currentEventType;
	[HideInInspector] public int _currentEventParam;
	public ParticleListArray _particleListArray;

	/// <summary>
	/// Gets animation info
	/// </summary>
	/// <value>The clip info.</value>
	public AniClip ClipInfo		{ get { return _aniClip;	} }
	
	/// <summary>
	/// Falls back to looking up the state by _currentAni's name while no state has been stored.
	/// </summary>
	public AnimationState CurrentAniState 
	{ 
		get 
		{ 
			if( null != _currentAniState ) return _currentAniState;
			return _animationSource[_currentAni];
		} 
		set 
		{
			_currentAniState = value;
		}
	}
	
	public float AniSpeedScale
	{
		get { return _aniSpeedScale;}
	}
	
	//重置所有事件监听
	public void ResetAllInterface()
	{
		// Clears every delegate except SetWeaponNode, and also resets the speed and the event
		// context that EventFireBullet forwards.
		AnimationOver = null;
		AttackIsOver  = null;
		AttackIsStart  = null;
		AttackIsEnd  = null;
		CameraIsShake = null;
		FireRangeDamage = null;
		PlayParticleEffect = null;
		RotateToTarget = null;
		ChangeGameSpeed = null;
		FireBullet = null;
		_curSpeed = 1.0f;
		_aniSpeedScale = 1.0f;
		_currentEventType = EW_ANI_EVENT_TYPE.NORMAL;
		_currentEventParam = 0;
	}

	void Awake() 
	{
		thisTransform 	 = transform;
		_animationSource = GetComponent<Animation>() as Animation;
	}
	
	/// <summary>
	/// Linear search that returns the first matching index, or -1 when no clip has that name.
	/// </summary>
	public int GetAniCode( string name )
	{
		int value = -1;
		
		for( int i = 0; i < _aniClip._aniInfo.Length; ++i )
		{
			if( name == _aniClip._aniInfo[i].Name )
			{
				value = i;
				break;
			}
		}
		
		return value;
	}
	
	public void RefreshAniInfo(AniClip ac)
	{
		// A null or destroyed AniClip converts to false, so the AniClip on this object is used
		// instead.
		if (ac)
		{
			_aniClip = ac;
		}
		else
		{
			_aniClip = GetComponent<AniClip>();
		}
		_aniClip.RefreshAniInfo(_animationSource);
		// Stays null when there is no Animation component, and that keeps PlayAni inert.
		_aniSpeed = null;
    if(_animationSource != null && _aniClip != null)
    {
          _aniSpeed = new float[_aniClip._aniInfo.Length];
		  for(int i = 0; i < _aniSpeed.Length;++i)
		  {
			_aniSpeed[i] = _aniClip._aniInfo[i]._maxSpeed;
		  }
    }
	}
	
	/// <summary>
	/// Applies only to the current state right away, but the stored scale also affects every later
	/// PlayAni. For example, a base of 2.0 and a percent of 0.5 give a speed of 1.0.
	/// </summary>
	public void SetAniSpeed(float percent)
	{
		_aniSpeedScale = percent;
		if (CurrentAniState)
		{
			CurrentAniState.speed = _aniSpeed[_currentAniCode] * _aniSpeedScale;
		}
	}
	
	/// <summary>
	/// The event string is a four-digit number followed by a clip name. For example, "0003attack01"
	/// fires AttackIsStart(3) only while attack01 is the current clip. Names shorter than four
	/// characters throw.
	/// </summary>
	private void AttackStart(string name)
	{
		string[] result = null;
		result = new string[2];
		result[0] = name.Substring(0, 4);
		result[1] = name.Substring(4);
		if (_currentAni == result[1] && AttackIsStart != null)
			AttackIsStart(int.Parse(result[0]));
	}
	
	private void AttackEnd(string name)
	{
		string[] result = null;
		result = new string[2];
		result[0] = name.Substring(0, 4);
		result[1] = name.Substring(4);
		if (_currentAni == result[1] && AttackIsEnd != null)
			AttackIsEnd(int.Parse(result[0]));
	}
	
	public bool AniPastHalf()
	{
		return CurrentAniState.time > CurrentAniState.length / 2;
	}
	
	/// <summary>
	/// Forwarding only when param equals the owner's current state drops events from a clip the
	/// owner has already left.
	/// </summary>
	private void AniOver(int param)
	{
		if(_owner.CurrentState == param && null != AnimationOver)
			AnimationOver(param);
	}
	
	private void AttackOver(int param)
	{
		if (_owner.CurrentState == param && AttackIsOver != null)
			AttackIsOver(param);
	}
	
	/// <summary>
	/// Sets the owner's hit type directly, with no state check.
	/// </summary>
	private void AttackTypeForSkill(int param)
	{
		_owner.SkillHitType = (EW_HIT_TYPE)param;
	}
	
	private void EventFireRange(int param)
	{
		if (_owner.CurrentState == param && null != FireRangeDamage)
			FireRangeDamage(param);
	}
	
	private void EventSetCameraAni(int param)
	{
		if (_owner.IsSetCameraAniEnabled(param))
		{
			CameraController.Inst().SetCameraAnimation(param);	
		}
	}
	
	private void EventPlayParticle(int param)
	{
		if (_owner.CurrentState == param && null != PlayParticleEffect)
			PlayParticleEffect(param);
	}
	
	/// <summary>
	/// The event string has the form clipName&amp;particleName. The particle plays only while that
	/// clip is current, and a string without a second part throws when the clip matches.
	/// </summary>
	private void PlayParticleByName(string name)
	{
    if (_particleListArray == null)
    {
      Debug.LogError("PlayParticleByName is NULL, ALEX please findout why this is happening and fix it!!!!");
      return;
    }
		char[] charSeparators = new char[] {'&'};
		string[] data_array = name.Split(charSeparators, System.StringSplitOptions.RemoveEmptyEntries);
		if (_currentAni == data_array[0])
		{
			_particleListArray.PlayParticle(data_array[1]);
		}
	}
	
	private void SetGameTime(int param)
	{
		if (null != ChangeGameSpeed)
		{
			ChangeGameSpeed(param);
		}
	}
	
	/// <summary>
	/// Resets the global time scale for the whole game; param is ignored.
	/// </summary>
	private void RecoverToNormalTime(int param)
	{
		Time.timeScale = 1.0f;
	}
	
	void Update()
	{
		updateSpeed();
	}

	public void SetAniLoop( int stateCode, WrapMode wrapMode )
	{
    if (_animationSource != null)
    {
      string animeName;
      // As a side effect this overwrites _currentAniCode. An out-of-range code changes the wrap
      // mode of idle.
      GetAni(stateCode, out animeName);
      _animationSource[animeName].wrapMode = wrapMode;
    }
	}
	
	public void SetAniInitiative( int stateCode, bool initiative )
	{
		if(null != _animationSource && stateCode < _aniClip._aniInfo.Length && stateCode >= 0)
		{
			 // Writes into the shared AniClip data, so every reader of that entry sees the change.
			 _aniClip._aniInfo[stateCode]._beInitiative = initiative;
		}
	}
	
	/// <summary>
	/// Delegates are immutable, so Combine returns a new one, and the field must be passed by ref
	/// to be replaced.
	/// </summary>
	public void ConnectFuntion( ref EventHandle src, EventHandle targ )
	{
		src = (EventHandle)EventHandle.Combine( src, targ );
	}

	public void ConnectFuntion( ref EventHandle3 src, EventHandle3 targ )
	{
		src = (EventHandle3)EventHandle3.Combine( src, targ );
	}
	
	public void ConnectFuntion( ref EventHandle2 src, EventHandle2 targ )
	{
		src = (EventHandle2)EventHandle2.Combine( src, targ );
	}
	
	public void DisconnectFuntion( ref EventHandle src, EventHandle targ )
	{
		src = (EventHandle)EventHandle.Remove( src, targ );
	}

	public void DisconnectFuntion( ref EventHandle2 src, EventHandle2 targ )
	{
		src = (EventHandle2)EventHandle2.Remove( src, targ );
	}
	
	public void DisconnectFuntion( ref EventHandle3 src, EventHandle3 targ )
	{
		src = (EventHandle3)EventHandle3.Remove( src, targ );
	}
	
	private void GetAni( int stateCode, out string nameAni )
	{
		if (null != _animationSource)
		{
			if (stateCode < _aniClip._aniInfo.Length &&	stateCode >= 0)
			{
				nameAni = _aniClip._aniInfo[stateCode].Name;
			}
			else
			{
				// Out-of-range codes map to idle, and a missing Animation maps to none.
				nameAni = "idle";
			}
		}
		else
			nameAni = "none";
		
		_currentAniCode = stateCode;
	}
	
	private void SwitchWeapon(int param)
	{
		if (SetWeaponNode != null)
		{
			// Node index 0 is used for switching and 1 for resetting.
			SetWeaponNode((EW_WEAPON_TYPE)param, 0);	
		}
	}
	
	private void ResetWeapon(int param)
	{
		if (SetWeaponNode != null)
		{
			SetWeaponNode((EW_WEAPON_TYPE)param, 1);	
		}
	}
	
	/// <summary>
	/// Runs in two phases. First it lowers the speed by _speedDown per second until it reaches
	/// _speedMin, holds it there for _speedMinTime seconds, then raises it by _speedUp per second
	/// until it reaches _curSpeedMax, where the effect ends. For example, 1.0 falling at 4/s
	/// reaches a minimum of 0.2 after 0.2 s, and rising at 2/s returns to 1.0 after 0.4 s.
	/// </summary>
	private void updateSpeed()
	{
		if(_aniSpeedScale == 0.0f)
			return;
	   if (_changeSpeedFlag)
	   {
		  if (_speedDownFlag)
		  {
			 _curSpeed -= _speedDown * Time.deltaTime;
			 if (_curSpeed < _speedMin)
			 {
				 _curSpeed = _speedMin;
				 _speedMinTime -= Time.deltaTime;
				 if (_speedMinTime<0)
				 {
					 _speedDownFlag = false;	 
				 }
			 }
		  }
		else
		{
			_curSpeed += _speedUp * Time.deltaTime;
			if (_curSpeed > _curSpeedMax)
			{
				_curSpeed = _curSpeedMax;	
				_changeSpeedFlag = false;
			}
		}
		CurrentAniState.speed = _curSpeed;
	   }
	}
	
	public void RecoverToNormalSpeed()
	{
		// Jumps straight to full speed and ends the effect.
		if (_changeSpeedFlag)
		{
			_curSpeed = _curSpeedMax;
			CurrentAniState.speed = _curSpeed;
			_changeSpeedFlag = false;
		}
	}
	
	public WrapMode GetAniWrapMode(int stateCode )
	{
		// Returns WrapMode.Default when there is no Animation or the code is out of range.
		string animeName = string.Empty;
		if(null != _animationSource)
		{
			if (stateCode >= 0 && stateCode < _aniClip._aniInfo.Length)
			{
				animeName = _aniClip._aniInfo[stateCode].Name;
				return _animationSource[animeName].wrapMode;
			}
			return WrapMode.Default;
		}
		return WrapMode.Default;
	}
	
	public void OnChangeState(int stateCode, bool isRandomTime )
	{
		OnChangeState( stateCode, false, 1f );
		
		// Starts the clip partway through. For example, a 2 s clip with a random value of 0.25
		// starts at 0.5 s.
		if ( isRandomTime )
		{
			float randomnumber = UnityEngine.Random.Range( 0.0f, 1.0f );
			_animationSource[_currentAni].time = _animationSource[_currentAni].length * randomnumber;
		}
	}
	
	public void OnChangeState(int stateCode)
	{
		OnChangeState( stateCode, false, 1f );	
	}
	
	public void OnChangeState( int stateCode, EW_ANI_EVENT_TYPE eventType, int eventParam)
	{
		OnChangeState( stateCode, false, 1f, eventType, eventParam );	
	}
	
	/// <summary>
	/// Every public overload funnels into the private one: force is false and percent is 1 unless
	/// given, and the event type is NORMAL with param 0.
	/// </summary>
	public void OnChangeState( int stateCode, bool force, float percent )
	{
		EW_ANI_EVENT_TYPE et = EW_ANI_EVENT_TYPE.NORMAL;
		int n = 0;
		OnChangeState(stateCode, force, percent, et, n);
	}

	/// <summary>
	/// Only the local owner broadcasts, and only when it has no PlayerSimple; remote copies get the
	/// state through OnRPCChangeState. The VALMELOR path adds the controller type name and the network
	/// guid to the arguments.
	/// </summary>
	private void OnChangeState( int stateCode, bool force, float percent, EW_ANI_EVENT_TYPE eventType, int eventParam)
	{
		// Stored before playing so that EventFireBullet can forward the context of the state that
		// caused the shot.
		_currentEventParam = eventParam;
		_currentEventType = eventType;
		PlayerSimple playerSimple = null;
		// Only a local owner with RPC enabled sends the change, so receivers replaying it do not
		// echo it back.
		if(_owner.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.RPC_ENABLED) && _owner.IsMine)
		{
			playerSimple = _owner.GetComponent<PlayerSimple>();
			if (playerSimple == null)
			{
				if( VALMELORNetworkManager.UsingVALMELOR )
				{
		      		_owner.SendRPC(_owner.name, _owner.GetComponent<ActionController>().GetType().FullName, "OnRPCChangeState", RPCMode.Others, new object[]{stateCode, force, (int)_currentEventType, _currentEventParam, _owner.Networkcontroller.guid});
				}
				else
				{
					_owner.SendRPC("OnRPCChangeState", RPCMode.Others, new object[]{stateCode, force, (int)_currentEventType, _currentEventParam});
				}
			}
		}
		OnChangeStateInteral( stateCode, force, percent);
	}
	
	public void OnChangeStateInteral( int stateCode, bool force, float percent )
	{
		// Before switching, the outgoing clip is restored to the full speed, which ends any
		// slow-down on it.
		if (_currentAni != null && _currentAni.Length > 0)
		{
			if (_curSpeedMax < 0)
			{
				_curSpeedMax = _currentAniState.speed;
			}
			else
			{
				CurrentAniState.speed = _curSpeedMax;
			}
		}
		// GetAni writes the new name straight into _currentAni through the out parameter.
		GetAni( stateCode, out _currentAni );
		PlayAni( force, percent );
	}

	public void SlowDownAnimation(float speed_down,float speed_up,float speed_Min,float speed_min_time)
	{
		// Only sets the parameters. The effect starts from the current _curSpeed on the next
		// Update.
		this._changeSpeedFlag = true;
		this._speedDownFlag = true;
		this._speedDown = speed_down;
		this._speedUp = speed_up;
		this._speedMin = speed_Min;
		this._speedMinTime = speed_min_time;
	}

	public void PlayAni( bool force, float percent )
	{
		if ( _animationSource != null && _aniSpeed != null )
		{
			// Codes left out of range by GetAni fall back to idle.
			if(_currentAniCode < 0 || _currentAniCode >= _aniSpeed.Length)
			{
				_currentAniCode = GetAniCode("idle");
				_currentAni = "idle";
			}

			if( null != _owner && _owner.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ANGRY))
			{
				// Owners in IN_ANGRY run 25% faster, e.g. base 1.0, percent 1 and scale
				// 0.8 give 0.8, then 1.0.
				_curSpeed = _curSpeedMax = _aniSpeed[_currentAniCode] * percent * _aniSpeedScale * 1.25f;
			}
			else
			{
				// For example, a base of 1.5, percent 1 and scale 1 give 1.5. A slow-down already
				// in progress continues from this new value.
				_curSpeed = _curSpeedMax = _aniSpeed[_currentAniCode] * percent * _aniSpeedScale;
			}
			if( force )
			{
				// Force restarts the clip at once with no blend.
				_animationSource.Play( _currentAni );
				CurrentAniState = _animationSource[_currentAni];
			}
			else
			{
				if ( _animationSource.IsPlaying(_currentAni) )
				{
					// CrossFadeQueued with PlayNow creates a copy of a clip that is already
					// playing, so the clip can restart with a blend. The speed has to be set on
					// that returned copy.
					AnimationState _state = _animationSource.CrossFadeQueued(_currentAni, 0.1f, QueueMode.PlayNow);
					_state.speed = _curSpeed;
					CurrentAniState = _state;
				}
				else
				{
					_animationSource.CrossFade(_currentAni, 0.1f);
					CurrentAniState = _animationSource[_currentAni];
				}
			}
			// Applies the computed speed to whichever state was chosen above.
			CurrentAniState.speed = _curSpeed;
		}
	}

	public void EventPlaySFX(string name)
	{
		SoundManager.Instance.PlaySoundEffect(name, thisTransform.position);
	}

	public bool AllOver()
	{
		// True when no state on the Animation is playing.
		return !_animationSource.isPlaying;
	}
	
	public void EventRotateToTarget(int param)
	{
		if (null != RotateToTarget)
		{
			RotateToTarget(param);
		}
	}
	
	public void EventFireBullet(string param)
	{
		// The bullet index is always 0; the type and param come from the last OnChangeState.
		if (param == _currentAni && FireBullet != null)
		{
			FireBullet(0, _currentEventType, _currentEventParam);
		}
	}
	
	public void EnemyIsAttack()
	{
		
	}
	
	public float GetCurrentAniLength()
	{
		// Length of the clip in seconds, not scaled by the playback speed.
		return CurrentAniState.length;
	}
	
	void OnDestroy()
	{
		// Unlike ResetAllInterface, this also clears SetWeaponNode, so no listener stays
		// referenced after destruction.
		AnimationOver = null;
		AttackIsOver  = null;
		AttackIsStart  = null;
		AttackIsEnd  = null;
		CameraIsShake = null;
		FireRangeDamage = null;
		PlayParticleEffect = null;
		RotateToTarget = null;
		ChangeGameSpeed = null;
		SetWeaponNode = null;
		FireBullet = null;
	}
}
