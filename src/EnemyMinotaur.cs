/*
 * Enemy controller whose state machine is driven by button input. ButtonAction records attack,
 * skill and defence presses and requests a next state, and ChangeState starts the coroutine for
 * whichever state is chosen. Each state coroutine sets action flags, connects animation callbacks,
 * loops while _inState holds, then clears what it set and starts _nextState, which is reset to
 * STATE_THREADHOLD on entry. Dash and attack movement come from how far the attack node's local z
 * advances each frame.
 */
using UnityEngine;
using System.Collections;

public class EnemyMinotaur : ActionController
{
	#region Class Function ---------------------
	protected override void Awake()
	{
		base.Awake();
		
		// With VALMELOR networking on, untagged instances get the "enemy" tag. An existing tag is left
		// unchanged.
		if (VALMELORNetworkManager.UsingVALMELOR)
		{
			if (gameObject.tag == "Untagged")
			{
				gameObject.tag = "enemy";
			}
		}
	}
	/// <summary>
	/// Stores the press state per button, with SKILL1 feeding dash, SKILL2 feeding defence and MAX
	/// setting all three at once. The flags persist until a later call changes them, so a held
	/// button keeps affecting later decisions.
	/// </summary>
	public override void ButtonAction(bool isPress, ButtonInput.BUTTONID buttonId)
	{
		switch (buttonId)
		{
			case ButtonInput.BUTTONID.ATTACK:
				_attackIsPress = isPress;
				break;
				
			case ButtonInput.BUTTONID.SKILL1:
				_skillIsPress = isPress;
				break;
				
			case ButtonInput.BUTTONID.SKILL2:
				_defenseIsPress = isPress;
				break;
				
			case ButtonInput.BUTTONID.MAX:
				_attackIsPress = isPress;
				_skillIsPress = isPress;
				_defenseIsPress = isPress;
				break;
		}
		
		// From idle or run, defence outranks dash, which outranks attack. For example, attack and
		// SKILL2 held together give STATE_DEFENCE.
		switch (_currentState)
		{
			case EW_STATE_LIST.STATE_IDLE:
			case EW_STATE_LIST.STATE_RUN:
				if (_defenseIsPress)
				{
					SetNextState(EW_STATE_LIST.STATE_DEFENCE);
				}
				else if (_skillIsPress)
				{
					SetNextState(EW_STATE_LIST.STATE_DASH);
				}
				else if (_attackIsPress)
				{
					SetNextState(EW_STATE_LIST.STATE_ATTACK);
				}
				break;
				
			case EW_STATE_LIST.STATE_ATTACK:
				if (_defenseIsPress)
				{
					// Defence or dash closes the combo window only when SetNextState accepts the
					// change, so a refused request leaves a pending combo intact.
					if(SetNextState(EW_STATE_LIST.STATE_DEFENCE))
					{
						AttackCanSwitch = false;
					}
				}
				else if (_skillIsPress)
				{
					if(SetNextState(EW_STATE_LIST.STATE_DASH))
					{
						AttackCanSwitch = false;
					}
				}
				else if (_attackIsPress && AttackCanSwitch)
				{
					// A combo step replays the clip of the current attack entry without leaving
					// the state.
					AttackCanSwitch = false;
					CurrentAniCodeIdx = _allAttack[_currentAttackIdx].AniCodeIdx;
					AniViewer.OnChangeState(_stateCode[(int)_currentState].code[CurrentAniCodeIdx]);
					
					// Rebases the offset to the node's current z so the clip restart is not
					// counted as movement.
					_attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
				}
				break;
				
			case EW_STATE_LIST.STATE_DEFENCE:
				break;
		}
		
		_actionKeyIsPress = _attackIsPress || _skillIsPress || _defenseIsPress;
	}	
	
	/// <summary>
	/// Picks a follow-up state in fixed priority: dash, then defence for either the defence or the
	/// charge flag, then attack, then run while a direction is held. The given default is used only
	/// when condition is true, and with nothing pressed and condition false no state is requested.
	/// </summary>
	public override void ConsiderNextState(EW_STATE_LIST defaultState, bool condition)
	{
		//check Skill
		if (_skillIsPress)
		{
			SetNextState(EW_STATE_LIST.STATE_DASH);
		}
		else if(_defenseIsPress)
		{
			SetNextState(EW_STATE_LIST.STATE_DEFENCE);		
		}
		else if(_chargeIsPress)
		{
			SetNextState(EW_STATE_LIST.STATE_DEFENCE);
		}
		//check Attack
		else if (_attackIsPress)
		{
			SetNextState(EW_STATE_LIST.STATE_ATTACK);			
		}
		else if (_directionKeyIsPress)
		{
			if(SetNextState(EW_STATE_LIST.STATE_RUN))
			{
				_directionKeyIsPress = true;
			}
		}
		else if (condition)
		{
			SetNextState(defaultState);
		}
	}
	
	/// <summary>
	/// Maps a state to its coroutine and starts it. A state without a case logs an error and falls
	/// back to idle.
	/// </summary>
	protected override void ChangeState(EW_STATE_LIST Function)
	{
		switch(Function)
		{
		case EW_STATE_LIST.STATE_IDLE:
			StartCoroutine(STATE_IDLE());
			break;
			
		case EW_STATE_LIST.STATE_ATTACK:
			StartCoroutine(STATE_ATTACK());
			break;
			
		case EW_STATE_LIST.STATE_RUN:
			StartCoroutine(STATE_RUN());
			break;
		case EW_STATE_LIST.STATE_SKILL:
			StartCoroutine(STATE_SKILL());
			break;
			
		case EW_STATE_LIST.STATE_HURT:
			StartCoroutine(STATE_HURT());
			break;
			
		case EW_STATE_LIST.STATE_DIE:
			StartCoroutine(STATE_DIE());
			break;
			
		case EW_STATE_LIST.STATE_BORN:
			StartCoroutine(STATE_BORN());
			break;
			
		case EW_STATE_LIST.STATE_THREADHOLD:
			StartCoroutine(STATE_THREADHOLD());
			break;
		
		case EW_STATE_LIST.STATE_DESTORY:
			StartCoroutine(STATE_DESTORY());
			break;
		
		case EW_STATE_LIST.STATE_STAND:
			StartCoroutine(STATE_STAND());
			break;
		
		case EW_STATE_LIST.STATE_DEFENCE:
			StartCoroutine(STATE_DEFENCE());
			break;			
		
		case EW_STATE_LIST.STATE_PROVOCATE:
			StartCoroutine(STATE_PROVOCATE());
			break;			
		
		case EW_STATE_LIST.STATE_RUNRANDOM:
			StartCoroutine(STATE_RUNRANDOM());
			break;
		case EW_STATE_LIST.STATE_REVIVE:
			StartCoroutine(STATE_REVIVE());
			break;
		case EW_STATE_LIST.STATE_DASH:
			StartCoroutine(STATE_DASH());
			break;
		default:
			Debug.LogError("miss state function");
			StartCoroutine(STATE_IDLE());
			break;
		}
	}
	/// <summary>
	/// Stops planar movement, locks rotation and movement, and routes animation-over events to
	/// _dashBase. Each frame it feeds _dashBase the forward advance of the attack node until
	/// _inState is cleared.
	/// </summary>
	protected IEnumerator STATE_DASH()
	{
		_beHitType = EW_HIT_TYPE.NORMAL;
		ClearHitBackList();
		AttackEnd(6);
		SkillHitType = EW_HIT_TYPE.NORMAL;
		_attackIsPress = false;
		ResetAttackCombo();
		_currentState = EW_STATE_LIST.STATE_DASH;
		UpdateRotation();
		// Baseline for the per-frame displacement, so the first frame does not count the node's
		// whole offset as movement.
		_attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
		AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, _dashBase.OnAniOver);
		AniViewer.ConnectFuntion(ref AniViewer.ChangeGameSpeed, ChangeGameSpeed);
		SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK);
		SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY2);
		SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
		SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_MOVE);
		_moveSpeed = Vector3.zero;
		// Code running during the state may overwrite _nextState; if nothing does,
		// STATE_THREADHOLD follows the dash.
		_nextState = EW_STATE_LIST.STATE_THREADHOLD;
		_inState = true;
		AttackCanSwitch = false;
		_dashBase.ChangeStep(EW_DASH_ACTION.PREPARE);
		while (_inState)
		{
			// Only forward progress counts. If the node z goes from 0.3 to 0.5, len is 0.2; if it
			// then drops back to 0.1, len is clamped to 0 rather than -0.4.
			float len = Mathf.Abs(_attackNodeTransform.localPosition.z) - _attackOffset;
			if (len < 0f)
				len = 0f;
			_dashBase.UpdateLogic(len);
			_attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
			yield return null;
		}
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK);
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_MOVE);
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY2);
		
		// IN_GOD is cleared on exit as well, although this coroutine does not set it.
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
		
		AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, _dashBase.OnAniOver);
		AniViewer.DisconnectFuntion(ref AniViewer.ChangeGameSpeed, ChangeGameSpeed);
		UpdateRotation();
		SkillHitType = EW_HIT_TYPE.NORMAL;
		// StartCoroutine runs the next state up to its first yield before returning, so the
		// game-speed reset and AttackEnd(6) below execute after that state's entry code.
		ChangeState( _nextState );
		ChangeGameSpeed(100);
		AttackEnd(6);
	}
	#endregion
	
	#region State Function ---------------------
	/// <summary>
	/// Plays the current attack entry's clip, melee or ranged, and moves the character along its
	/// horizontal forward by the attack node's advance. It lets the AI time the state and allows
	/// combo restarts until _inState is cleared.
	/// </summary>
	protected override IEnumerator STATE_ATTACK( )
	{
		_beHitType = EW_HIT_TYPE.NORMAL;
		
		// With no attack entries, the state hands straight over to idle and the coroutine ends
		// without yielding.
		if (_allAttack == null || _allAttack.Length <= 0)
		{
			ChangeState(EW_STATE_LIST.STATE_IDLE);
			
		}else
		{
			// Cleared on entry and read after the loop; if something assigns it during the attack,
			// the weapon node is restored from it on exit.
			_orgTransform = null;
			_currentState = EW_STATE_LIST.STATE_ATTACK;
			AttackEnd(6);
			UpdateRotation();
			ResetSkillCombo();
			_skillIsPress = false;
			_isHitPlayer = false;
			_hit_params[17] = 1f;
			_attackCanSwitch = false;
			int rr = (int)_currentState;
			CurrentAniCodeIdx = _allAttack[_currentAttackIdx].AniCodeIdx;
			_allAttack[_currentAttackIdx].InitStateAni(ref _stateCode, ref _aniViewer);
			// Ranged entries register a FIRE_BULLET animation event carrying the entry's bullet
			// id, while melee entries only play the clip.
			if (!_allAttack[_currentAttackIdx].CurrentAttackBeRange)
			{
				AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
			}else
			{
				AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], EW_ANI_EVENT_TYPE.FIRE_BULLET, _allAttack[_currentAttackIdx].CurrentBulletID);
			}
			_attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
			AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, AttackAniOver);
			AniViewer.ConnectFuntion(ref AniViewer.AttackIsOver, AttackOver);
			AniViewer.ConnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);
			AniViewer.ConnectFuntion(ref AniViewer.SetWeaponNode, ActiveWeapon);
			SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK);
			SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
			SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_MOVE);
			_moveSpeed = Vector3.zero;
			_nextState = EW_STATE_LIST.STATE_THREADHOLD;
			_inState = true;		
			if (_AI)
			{
				_AI.OnEnterState(EW_STATE_LIST.STATE_ATTACK);
			}
			// Passed by reference so the AI can reset it, and advanced only while an AI is
			// attached.
			float timeCount = 0;
			while (_inState)
			{
				if (_AI)
				{
					timeCount += Time.deltaTime;
					_AI.UpdateAttack(ref timeCount, Time.deltaTime);
				}
				// Horizontal unit forward scaled by the node's advance. A forward of (0.6, 0.2,
				// 0.8) becomes (0.6, 0, 0.8), already of length 1, and a 0.1 advance gives (0.06,
				// 0, 0.08) before y is replaced by the gravity term.
				Vector3 movement = thisTransform.forward;
				movement.y = 0f;
				movement.Normalize();
				float len = Mathf.Abs(_attackNodeTransform.localPosition.z) - _attackOffset;
				if (len < 0f)
					len = 0f;
				movement *= len;
				_attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
				movement.y = _gravity.y;
				_charController.Move( movement );
				if (_attackIsPress && AttackCanSwitch)
				{
					// Consumes both the press and the combo window, so one press gives one
					// restart.
					AttackCanSwitch = false;
					_attackIsPress = false;
					CurrentAniCodeIdx = _allAttack[_currentAttackIdx].AniCodeIdx;
					AniViewer.OnChangeState(_stateCode[(int)_currentState].code[CurrentAniCodeIdx]);
					
					_attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
				}
				yield return null;
			}
			
			ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK);
			ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
			ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_MOVE);
			AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, AttackAniOver);
			AniViewer.DisconnectFuntion(ref AniViewer.AttackIsOver, AttackOver);
			AniViewer.DisconnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);
			AniViewer.DisconnectFuntion(ref AniViewer.SetWeaponNode, ActiveWeapon);
			if (_AI)
			{
				_AI.OnLeaveState(EW_STATE_LIST.STATE_ATTACK);
				// Releases every button so AI presses held during the attack do not steer the next
				// state.
				ButtonAction(false, ButtonInput.BUTTONID.MAX);
			}
			ChangeGameSpeed(100);
			UpdateRotation();
			// Copied before ChangeState because a following attack state clears _orgTransform
			// during its synchronous entry.
			var orgTransform = _orgTransform;
			ChangeState( _nextState );
			AttackEnd(6);
			_isHitPlayer = false;
			
			if(orgTransform != null)
			{
				SetWeaponNode(_changeWeaponType, orgTransform);
			}
			
		}
	}
	#endregion
}
