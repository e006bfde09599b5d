/*
 * Runs a dash attack for the actor in _owner as a sequence of EW_DASH_ACTION steps, each with its
 * own numbers in _info. ChangeStep loads a step's timers, damage scale and seek target and plays
 * its clip, or on OVER hands the owner its next state. UpdateLogic works per frame with
 * Time.deltaTime: it advances the steps, moves the character controller along _moveDirection and
 * then steers through UpdateSeekTarget.
 */
using UnityEngine;
using System;

[Serializable]
public class DashBase : MonoBehaviour
{
    /// <summary>
    /// Indexed by the step cast to int, so every step ChangeStep can reach, OVER included, needs an
    /// entry.
    /// </summary>
    public DashDetailInfo[]			_info = new DashDetailInfo[4];			//每一段冲刺的数值。
	public int						_attackWeight = 50;						//对魔法的克制系数
	public float                    _aspDamagePercent = 0.5f;

	protected float					_seekTime;								//当前搜索击中时间
	protected float					_seekAngleSpeed;					    //当前搜索对象的转身角速度。
	protected float					_stepLastTime;							//当前这一段冲刺的时长。

	protected ActionController		_seekTarget;							//当前搜索的对象。
	
	private EW_DASH_ACTION 			_dashStep;
	
	public ActionController			_owner;	
	
	public float                    _attackDistanceMin;
	public float                    _attackDistanceMax;

	public Material					_bladeSlide;
	public DamageSetEnabled			_damageSetEnabled;
	
	//miss的数据统计
	public bool						_isHitTarget;
	
	private Vector3					_moveDirection;							//移动方向
	
	private int[]					_aniCode;

	public Transform				_thisTransform;

	[HideInInspector]
	public float					_damageScale;

	public int DamageSet
	{
		get
		{
			return _damageSetEnabled._damageSet;
		}
	}
	
	private void Start()
	{
		_damageSetEnabled.UpdateDamageSet();
	}

	public bool IsEnabled()
	{
		float pwd0 = 0f;
		return _owner.HasEnoughPower((EW_STATE_LIST)_owner.CurrentState, out pwd0);
	}
	
	/// <summary>
	/// Looks up the clip codes once and caches them, so later calls hand the same array to state
	/// slot 14.
	/// </summary>
	public void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
	{
		int idx = 14;
		if (_aniCode != null)
		{
			stateCode[idx].code = _aniCode;
		}
		else
		{
			_aniCode = new int[_info.Length];
			for (int i = 0; i < _info.Length; ++i)
			{
				_aniCode[i] = aniViewer.GetAniCode(_info[i]._aniName);
				if (_info[i]._isLoop)
				{
					aniViewer.SetAniLoop(_aniCode[i], WrapMode.Loop);
				}
				else
				{
					aniViewer.SetAniLoop(_aniCode[i], WrapMode.Once);
				}
			}
			
			stateCode[idx].code = _aniCode;
		}
	}

	public void ChangeStep(EW_DASH_ACTION eda)
	{
		_seekTime = _info[(int)eda]._seekTime;
		_stepLastTime = _info[(int)eda]._stepLastTime;
		_damageScale = _info[(int)eda]._damageScale;
		
		_dashStep = eda;
		
		if (_info[(int)eda]._seekTarget)
		{
			// Only an AI-driven owner gets a seek target, so a player's dash never steers.
			if (_owner.AI_NPC != null)
				_seekTarget = _owner.AI_NPC.TargetActor;
			else
				_seekTarget = null;
		}
		else
		{
			_seekTarget = null;
		}
		
		_moveDirection = _thisTransform.forward;
		
		if (eda == EW_DASH_ACTION.OVER)
		{
			if (_owner.AI_NPC)
			{
				_owner.SetNextState(_owner.AI_NPC.GetNextState(EW_STATE_LIST.STATE_DASH, false));
			}
			else
			{
				_owner.SetNextState(EW_STATE_LIST.STATE_IDLE);
			}
		}
		else
		{
			if (eda == EW_DASH_ACTION.PREPARE)
			{
				_isHitTarget = false;
			}
			
			_owner.SetAni(EW_STATE_LIST.STATE_DASH, GetCodeIdx(_dashStep));
		}
	}

	public void GetAspDamage(Attacker weapon0,Attacker asp)
	{
        // A weapon BaseValue of 120 with the default 0.5 gives 60.
        asp.BaseValue = weapon0.BaseValue * _aspDamagePercent;
	}
	
	public void UpdateSeekTarget(DashDetailInfo ddi)
	{
		if (_seekTarget != null)
		{
			if (ddi._seekTarget)
			{
				// While the seek timer runs, the actor keeps turning at the speed chosen at the
				// last re-aim. When the timer runs out, it is reloaded and the actor re-aims.
				if (_seekTime > 0f)
				{
					_seekTime -= Time.deltaTime;
					
			        if (!_seekAngleSpeed.Equals(0f))
			        {
						if(_seekTarget.IsAlive)
						{
							_thisTransform.Rotate(Vector3.up, _seekAngleSpeed * Time.deltaTime);
							_moveDirection = _thisTransform.forward;
							_moveDirection += _owner._gravity;
						}
			        }
				}
				else
				{
					_seekTime = ddi._seekTime;
			        _seekAngleSpeed = 0f;
					
					if(_seekTarget != null && _seekTarget.IsAlive)
					{
						Vector3 toDirection = _seekTarget.thisTransform.position - _thisTransform.position;
						toDirection.y = 0f;
						float seeAngle = Vector3.Angle(toDirection, _moveDirection);
						
						if (toDirection.sqrMagnitude <= 0)
						{
							_moveDirection = _thisTransform.forward;
						}
						else if (seeAngle < 1f)
						{
							_thisTransform.forward = toDirection;
							_moveDirection = _thisTransform.forward;
						}
						else if (seeAngle < ddi._seekAngle)
						{
							// Inside the limit the turn speed equals the angle, so over a
							// one-second seek interval the turn closes the gap. For example, 30°
							// off with a limit of 90 turns at 30°/s, while 120° off turns at the
							// cap of 90.
							toDirection.Normalize();
							
							// This is the vertical part of cross(_moveDirection, toDirection).
							// Move (0,0,1) and target (1,0,0) give 1, and a positive turn about up
							// swings right toward the target. A result of zero leaves the turn
							// speed at zero.
							float help = _moveDirection.z * toDirection.x - _moveDirection.x * toDirection.z;
							if (help > 0f)
							{
								_thisTransform.Rotate(Vector3.up, seeAngle * Time.deltaTime);
								_seekAngleSpeed = seeAngle;
							}
							else if (help < 0f)
							{
								_thisTransform.Rotate(Vector3.up, -seeAngle * Time.deltaTime);
								_seekAngleSpeed = -seeAngle;
							}
							_moveDirection = _thisTransform.forward;
						}
						else
						{
							toDirection.Normalize();
							
							float help = _moveDirection.z * toDirection.x - _moveDirection.x * toDirection.z;
							if (help > 0f)
							{
								_thisTransform.Rotate(Vector3.up, ddi._seekAngle * Time.deltaTime);
								_seekAngleSpeed = ddi._seekAngle;
							}
							else if (help < 0f)
							{
								_thisTransform.Rotate(Vector3.up, -ddi._seekAngle * Time.deltaTime);
								_seekAngleSpeed = -ddi._seekAngle;
							}
							_moveDirection = _thisTransform.forward;
						}
						
						_moveDirection += _owner._gravity;
					}
				}
			}
		}
	}
	
	public void UpdateLogic(float len)
	{
	    // ddi is read once, so after a step change in this frame the move and steering below still
	    // use the old step.
	    DashDetailInfo ddi = _info[(int)_dashStep];
		
		// A step with zero configured duration is untimed and leaves only when its clip ends or a
		// hit arrives.
		if (ddi._stepLastTime > 0f &&_stepLastTime > 0f)
		{
			_stepLastTime -= Time.deltaTime;
			
			if (_stepLastTime <= 0f && (int)_dashStep < 4)	//进入下一阶段表现
			{
				int dashStep = (int)_dashStep + 1;
				ChangeStep((EW_DASH_ACTION)dashStep);
			}
		}
		
		if (_owner.AniViewer.AllOver())
		{
			// When the clip finishes, PREPARE goes to HOLD and FIRE goes to OVER; the other steps
			// ignore it.
			if (_dashStep == EW_DASH_ACTION.PREPARE)
			{
				ChangeStep(EW_DASH_ACTION.HOLD);
			}
			else if (_dashStep == EW_DASH_ACTION.FIRE)
			{
				ChangeStep(EW_DASH_ACTION.OVER);
				
			}
		}
		
		if (ddi._isSpeedMove)
		{
			_owner._charController.Move(_moveDirection * ddi._moveSpeed * Time.deltaTime);
		}
		
		// 搜索目标步骤!
		UpdateSeekTarget(ddi);
	}
	
	public void OnAniOver(int param)
	{
		// _isHitTarget is cleared at every PREPARE, so this needs it to be set again during the
		// current dash.
		if (_dashStep == EW_DASH_ACTION.HOLD && _isHitTarget)
		{
			ChangeStep(EW_DASH_ACTION.FIRE);
		}
	}

	public void OnHitTarget()
	{
		if (_dashStep == EW_DASH_ACTION.HOLD)
		{
			ChangeStep(EW_DASH_ACTION.FIRE);
		}
	}
	
	public int GetCodeIdx(EW_DASH_ACTION eda)
	{
		return (int)eda;
	}
}
