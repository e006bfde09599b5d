/*
 * Runs an automatic block-and-counter defense as a step machine over EW_DEFENCE_ACTION.
 * InitStateAni must run first, because it caches the animation codes and the viewer that
 * ChangeStep and UpdateLogic use. ChangeStep enters a step, setting or clearing the owner's switch
 * flags and damage scale, and it ignores a repeat of the current step. Onblock only records a
 * blocked hit. The next UpdateLogic passes it to FireParryDefence, which turns it into a recoil
 * or, once the hit count exceeds _attackReceivedMax, a counter attack. CanBlock decides whether an
 * incoming hit is blocked, and BlockTarget can arrange for the next PREPARE to counter
 * immediately.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoDefense : DefenseBase
{
    /// <summary>
    /// 被攻击次数上限，超出后触发自动反击
    /// </summary>
    public int _attackReceivedMax;
    
    /// <summary>
    /// 受击后伤害修正系数
    /// </summary>
    public float _damageScale;
    
    /// <summary>
    /// 时间上限，超出后自动解除格挡
    /// </summary>
    public float _parryTimeMax;
    /// <summary>
    /// A percentage compared against Random.Range(0, 100). For example, 30 means roughly three
    /// blocks in ten when not already defending, and 0 disables the chance.
    /// </summary>
    public int _parryChance;
    /// <summary>
    /// Remaining block time in seconds. It is set to _parryTimeMax on PREPARE and counts down in
    /// PREPARE and HOLD.
    /// </summary>
    protected float _parryTime;
    public float _recoilSpeed;
    
    /// <summary>
    /// 每次被拍击后的持续时间增量
    /// </summary>
    public float _parryAdditionalTime;
    public float _parryAttRange;
	
	public ActionController _owner;

    /// <summary>
    /// Clip names are indexed by the EW_DEFENCE_ACTION value through GetCodeIdx, so their order
    /// must follow that enum.
    /// </summary>
    public string[] _aniClipName = new string[9];
    public float _fireRange = 10;
    private int[] _aniCode;
    public GameObject _recoilEffect;
    public GameObject _parryAttEffect;
	
	/// <summary>
	/// Set by BlockTarget for FORCE_BACK hits and consumed on the next PREPARE.
	/// </summary>
	protected bool _parryDirectly = false;
    
    //当前被攻击次数
    protected int _attackReceived = 0;

	protected AnimationViewer _aniViewer;

    public EW_HIT_TYPE _fireRangeType;
    public Transform _fireTransform;
    public float _SpecialEffectTime = 3.0f;

    public int AttackReceived
    {
        set { _attackReceived = value; }
        get { return _attackReceived; }
    }
	
    
    /// <summary>
    /// The defense starts inactive.
    /// </summary>
    void Start()
    {
        _defenseStep = EW_DEFENCE_ACTION.DISABLE;
    }

    public override void AttackEnd()
    {
    }

    public override void PlayEffect(Attacker weapon)
    {
        Vector3 pos = weapon._defenceRecoilTransform.position;
        // Counter steps use the counter effect, and every other step uses the recoil effect. Both
        // play at the attacking weapon's recoil transform.
        if (_defenseStep == EW_DEFENCE_ACTION.PARRYATT || _defenseStep == EW_DEFENCE_ACTION.PARRYATT1)
        {
            ParticleManager.Instance.PlayDirectly(_parryAttEffect, -1, ref pos);
        }
        else
        {
            ParticleManager.Instance.PlayDirectly(_recoilEffect, -1, ref pos);
        }
    }

    public override bool OnEnableDefense(bool df)
    {
        return false;
    }
    
    //Sheild格挡
    public override bool Onblock(ref Vector3 direction, bool isBullet)
    {
        // The block direction is flattened to the horizontal plane and normalized. RECOIL and the
        // counter turn the owner to face it.
        _inBlock = true;
        _inBlockBullet = isBullet;
        _inBlockDirection = direction;
        _inBlockDirection.y = 0;
        _inBlockDirection.Normalize();

        _inBlockSpeed = -_inBlockDirection;

        return true;
    }

    //子弹打射
    public override void FireBullet()
    {

    }

    private int GetCodeIdx(EW_DEFENCE_ACTION eda)
    {
        return (int)eda;
    }

    public override void ChangeStep(EW_DEFENCE_ACTION eda)
    {
        // Re-entering the current step is skipped, so its animation is not restarted and its flags
        // are not reapplied.
        if (_defenseStep == eda)
        {
            return;
        }
        
        // The owner's attack offset is reset on every actual step change.
        _owner.AttackOffset = 0;    
        
        _defenseStep = eda;
        if (_defenseStep == EW_DEFENCE_ACTION.PREPARE)
        {
            _inBlock = false;
            _attackReceived = 0;
            // PREPARE resets the hit count and the block timer, locks movement and rotation, and
            // applies the block damage scale.
            _parryTime = _parryTimeMax;
            _owner.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_DEFENCE);
            _owner.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_MOVE);
            _owner.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
			_owner.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK);
            _owner.Hit_Params[(int)EW_HIT_PARAMS.DAMAGE_SCALE] = _damageScale;
			
			// The PREPARE flags are kept and the code goes straight to the counter, so the PREPARE
			// animation is never played.
			if (_parryDirectly)
			{
				_parryDirectly = false;
				ChangeStep(EW_DEFENCE_ACTION.PARRYATT);
			}
			else
			{
				_aniViewer.OnChangeState(_aniCode[GetCodeIdx(_defenseStep)]);
			}
		
        }
		else if (_defenseStep == EW_DEFENCE_ACTION.PARRYATT || _defenseStep == EW_DEFENCE_ACTION.PARRYATT1)
        {
            // During the counter the owner is made invulnerable and the counter animation is
            // forced to restart.
            _owner.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
            _aniViewer.OnChangeState(_aniCode[GetCodeIdx(eda)], true);
            _inBlock = false;
            _inBlockBullet = false;
			_owner.thisTransform.forward = _inBlockDirection;
			// The counter is fired with DAMAGE_SCALE at 0. The previous value is then restored, so
			// hits taken during the counter still use the block scale.
			float parryAttDamage = _owner.Hit_Params[(int)EW_HIT_PARAMS.DAMAGE_SCALE];
			_owner.Hit_Params[(int)EW_HIT_PARAMS.DAMAGE_SCALE] = 0;
			_owner.FireRangeDamage(360f, EW_HIT_TYPE.PARRYATT, _parryAttRange);
            _owner.Hit_Params[(int)EW_HIT_PARAMS.DAMAGE_SCALE] = parryAttDamage;
            _parryAttIsOver = false;
			_owner.DefenseIsPress = false;
        }
        else if (_defenseStep != EW_DEFENCE_ACTION.DISABLE)
        {
			// RELEASE clears only IN_DEFENCE. CANT_MOVE, CANT_ROTATE and IN_ATTACK stay set until
			// DISABLE.
			if (_defenseStep == EW_DEFENCE_ACTION.RELEASE)
			{
				_owner.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_DEFENCE);
				_aniViewer.OnChangeState(_aniCode[GetCodeIdx(_defenseStep)]);
				_owner.DefenseIsPress = false;
			}
			else if (_defenseStep == EW_DEFENCE_ACTION.RECOIL)
			{
				_owner.thisTransform.forward = _inBlockDirection;
				_aniViewer.OnChangeState(_aniCode[GetCodeIdx(_defenseStep)]);
			}
            else
            {
                _aniViewer.OnChangeState(_aniCode[GetCodeIdx(_defenseStep)]);
            }
        }
		else
		{
            // DISABLE clears every flag that PREPARE and the counter set, and it restores the
            // damage scale to 1.
            _owner.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_MOVE);
            _owner.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_DEFENCE);
			_owner.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
			_owner.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK);
            _owner.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
			_owner.Hit_Params[(int)EW_HIT_PARAMS.DAMAGE_SCALE] = 1f;
			_owner.DefenseIsPress = false;
		}
    }

    public override void UpdateLogic()
    {
        if (_defenseStep == EW_DEFENCE_ACTION.PREPARE)
        {
            // The timer is only counted down while positive. Running out forces RELEASE even when
            // the button is held.
            if (_parryTime > 0)
            {
                _parryTime -= Time.deltaTime;
                if (_parryTime <= 0 )
                {
                    ChangeStep(EW_DEFENCE_ACTION.RELEASE);
                }
                else if (_aniViewer.AllOver())
                {
					// When the PREPARE animation ends, a held button moves to HOLD and a released
					// button moves to RELEASE.
					if (!_owner.DefenseIsPress)
					{
						ChangeStep(EW_DEFENCE_ACTION.RELEASE);
					}
					else
					{
						ChangeStep(EW_DEFENCE_ACTION.HOLD);
					}
                }
            }
            
        }
        else if (_defenseStep == EW_DEFENCE_ACTION.HOLD)
        {
            _owner.FaceToTargetSmooth();
            if (_parryTime > 0)
            {
                _parryTime -= Time.deltaTime;
                if (_parryTime <= 0)
                {
                    ChangeStep(EW_DEFENCE_ACTION.RELEASE);
                }
            }
        }
        else if (_defenseStep == EW_DEFENCE_ACTION.RELEASE)
        {
            // The code leaves for idle once the release animation has finished.
            _owner.ConsiderNextState(EW_STATE_LIST.STATE_IDLE, _aniViewer.AllOver());
        }
        else if (_defenseStep == EW_DEFENCE_ACTION.RECOIL)
        {
            // RECOIL pushes the owner backward at _recoilSpeed each frame until its animation
            // ends, then returns to HOLD.
            if (_aniViewer.AllOver())
            {
                ChangeStep(EW_DEFENCE_ACTION.HOLD);
                _inBlock = false;
            }
            else
            {
				_owner.CharMoveDirectly(false, -_owner.thisTransform.forward * _recoilSpeed);
            }
        }
        else if (_defenseStep == EW_DEFENCE_ACTION.PARRYATT || _defenseStep == EW_DEFENCE_ACTION.PARRYATT1)
        {
			if (_aniViewer.AllOver())
			{
				_owner.ConsiderNextState(EW_STATE_LIST.STATE_IDLE, _aniViewer.AllOver());
			}
			else
			{
				_owner.CharMoveByAni(true);	
			}
        }

        // A blocked hit is handled after the step logic, so a step change made above in this frame
        // is seen here.
        if (_inBlock)
        {
            FireParryDefence();
        }
    }
    
    private void FireParryDefence()
    {
        if (_defenseStep == EW_DEFENCE_ACTION.PREPARE || _defenseStep == EW_DEFENCE_ACTION.HOLD || _defenseStep == EW_DEFENCE_ACTION.RECOIL)
        {
            // Blocked hits are counted only in PREPARE, HOLD and RECOIL. With _attackReceivedMax
            // 3, hits 1–3 cause a recoil and hit 4 triggers the counter.
            _attackReceived++;
            if (_attackReceived > _attackReceivedMax)
            {
                ChangeStep(EW_DEFENCE_ACTION.PARRYATT);
            }
            else
            {
				// Time is added only when under one second remains. For example, 0.5 s plus an
				// increment of 2 gives 2.5 s.
				if (_parryTime < 1)
				{
					_parryTime += _parryAdditionalTime;
				}
				ChangeStep(EW_DEFENCE_ACTION.RECOIL);
            }
        }
		
		// The pending block is dropped in every step, so a block recorded outside the listed steps
		// has no effect.
		_inBlock = false;
	}

    public override void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
    {
        int stateIndex = (int)EW_STATE_LIST.STATE_DEFENCE;
		
		// Any cached array is reused, including an empty one.
		if (null != _aniCode)
		{
			stateCode[stateIndex].code = _aniCode;
		}
		else
		{
			_aniCode = new int[_aniClipName.Length];
			for (int i=0; i < _aniClipName.Length; ++i)
			{
                _aniCode[i] = aniViewer.GetAniCode(_aniClipName[i]);
                // Only the second clip loops; the rest play once.
                if( i == 1)
				    aniViewer.SetAniLoop(_aniCode[i], WrapMode.Loop);
                else
                    aniViewer.SetAniLoop(_aniCode[i], WrapMode.Once);
			}
			
			stateCode[stateIndex].code = _aniCode;
		}
		// The viewer is stored so that ChangeStep and UpdateLogic can drive animations.
		_aniViewer = aniViewer;
    }
	
	public override bool CanBlock()
	{
		// When already defending, every hit counts as blocked. Otherwise, on a successful chance
		// roll the owner gets a simulated SKILL2 press and the hit is reported as blocked.
		if (_defenseStep == EW_DEFENCE_ACTION.HOLD || _defenseStep == EW_DEFENCE_ACTION.PREPARE || _defenseStep == EW_DEFENCE_ACTION.RECOIL)
		{
			return true;
		}
		else if (Random.Range(0, 100) < _parryChance && _owner != null)
		{
			_owner.ButtonAction(true, ButtonInput.BUTTONID.SKILL2);
			return true;
		}
		return false;
	}
	
	public override void BlockTarget(Attacker weapon, EW_HIT_TYPE eht)
	{
		// A FORCE_BACK hit makes the next PREPARE counter immediately and clears the attacker's
		// hit-back list.
		if (eht == EW_HIT_TYPE.FORCE_BACK)
		{
			_parryDirectly = true;
			weapon.Owner.ClearHitBackList();
		}
	}

    //释放胶囊体伤害
    public override void FireCapsuleDamage(Attacker attacker)
    {
        EW_OBJECT_TYPE objectType = EW_OBJECT_TYPE.OBJ_PLAYER;
		attacker._hitEffectTime = _SpecialEffectTime;
        
        List<ActionController> targetList;
        // An NPC owner damages the players, and any other owner damages the enemies.
        if (_owner.AI_NPC)
        {
            targetList = CombatController.Instance.PlayerControllers;
            objectType = EW_OBJECT_TYPE.OBJ_PLAYER;
        }
        else
        {
            targetList = CombatController.Instance.Enemys;
            objectType = EW_OBJECT_TYPE.OBJ_ENEMY;
        }

        // The damage origin is chosen in order: this defense's fire transform, then the attacker's
        // skill fire transform, then the attacker itself.
        if (_fireTransform != null)
        {
            AttackRegionSys.FireCapsuleDamage(_fireRange, _fireTransform.position, attacker, targetList, objectType, 360, _fireRangeType);
        }
        else if (attacker._skillFireTransform != null)
        {
            AttackRegionSys.FireCapsuleDamage(_fireRange, attacker._skillFireTransform.position, attacker, targetList, objectType, 360, _fireRangeType);
        }
        else
        {
            AttackRegionSys.FireCapsuleDamage(_fireRange, attacker.transform.position, attacker, targetList, objectType, 360, _fireRangeType);
        }
    }
}
