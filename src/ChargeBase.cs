/*
 * Runs a hold-to-charge skill through PREPARE, CHARGING and RELEASE. Holding the button adds
 * milliseconds and raises the charge level against _holdTimeThresholdMS. Letting go enters
 * RELEASE, which spends rage, starts the cooldown and plays a release animation chosen by level.
 * Awake sizes the per-level arrays from the inspector thresholds, then SetSkillData overwrites
 * thresholds, bullet indices, cooldown, rage cost and damage scale from the upgrade tables by the
 * player's upgrade levels. InitStateAni must run before ChangeStep because it stores the viewer
 * and animation codes. FireBullet, FireCapsuleDamage and PlayHitEffect apply the charged level
 * during the release, and Update drives the cooldown display for the local owner.
 */
using UnityEngine;

/// <summary>
/// 重击技能类，用于定义重击物理伤害.
/// 用于管理重击伤害计算及档位提升
/// </summary>
/// 
[System.Serializable]
public class ChargeBase : IObjectEW 
{
	public ActionController _owner;

    private float[] _hit_Params;

    //动作名称列表
    public string[] _aniClipName;

    //伤害放大系数
    protected float _paramsScale;

    //技能的冷却时间
    public float _chargeCoolDownTime = 0;

    //技能的冷却时钟
    float _chargeCDTimeRemaining = 0;

    public float ChargeCDTimeRemaining
    {
        get { return _chargeCDTimeRemaining; }
    }

    //蓄力特效名称
    public string[] _chargingEffectNames;

    //蓄力在几个时间点变化档位（毫秒）
    public int[] _holdTimeThresholdMS;

    //蓄力时间（毫秒）
    int _changingTimeMS = 0;

    //当前打击的当前档位
    short _chargingLv = 0;

    //记录上一次打击时的档位，及时判定当前档位是否提升，避免重复判定
    short _lastChargingLv = 0;

    /// <summary>
    /// 当前蓄力档位
    /// </summary>
    public short CurrentChargingLv
    {
        get { return _chargingLv; }
        set { _chargingLv = value; }
    }

    /// <summary>
    /// One flag per charge level. ResetAllAttack sets them all to true.
    /// </summary>
    bool[] _shakeCameraEnabled;

    /// <summary>
    /// 摇晃镜头
    /// </summary>
    public bool[] ShakeCameraEnabled
    {
        get { return _shakeCameraEnabled; }
        set { _shakeCameraEnabled = value; }
    }

    /// <summary>
    /// 重击伤害点编辑列表
    /// </summary>
    public DamageSetEnabled[] _damageSetEnabled;

	/// <summary>
    /// 获得当前蓄力伤害编号.
    /// </summary>
    /// <returns>
    /// 当前蓄力的伤害编号.
    /// </returns>
    public int DamageSet
    {
        // Indexed by level directly, so element 0 is never read. Level 0, or a level past the
        // array, falls back to damage set 2 (physical).
        get { return CurrentChargingLv < _damageSetEnabled.Length && CurrentChargingLv >= 1 ? _damageSetEnabled[CurrentChargingLv]._damageSet : 2; }
    }

    /// <summary>
    /// Taken from the rage upgrade table and deducted from PowerPoint on release.
    /// </summary>
    float _rageCost;

    public string AniName
    {
		get 
		{ 
			return _aniClipName[AniCodeIdx];
		}
	}

    /// <summary>
    /// A release animation index from the special upgrade table, used only above level 1.
    /// </summary>
    int _releaseAnimID;

	public int AniCodeIdx
    {
        get 
        {
			// At level 2 or more the release uses the upgrade-defined clip. Otherwise the clip
			// index equals the step's enum value. For example, a level 1 release plays
			// _aniClipName[(int)RELEASE], while a level 3 release with _releaseAnimID 4 plays
			// _aniClipName[4].
			if (_chargeStep == EW_CHARGE_ACTION.RELEASE && _chargingLv > 1)
			{
				return _releaseAnimID;
			}
			return (int)_chargeStep;
		}
    }
	
	public float CurrentDamageScale
	{
		get{ return _paramsScale; }
	}

    public float CurrentRageCost
    {
        get { return _rageCost; }
    }

    public BulletArray _bulletArray;
	
	/// <summary>
	/// Element n-1 holds the bullet index fired at charge level n.
	/// </summary>
	private int[] _bulletIdxLvArr;	/*蓄力档位对应的子弹Idx*/
	
    /// <summary>
    /// The bullet damage multiplier, equal to the special table's tune value times the damage
    /// table's scale.
    /// </summary>
    private float _bulletDamageScale; /*技能升级子弹伤害放大系数*/
	protected override void Awake()
	{
		base.Awake();

        if (_damageSetEnabled != null)
        {
            for (int i = 0; i < _damageSetEnabled.Length; i++)
            {
                _damageSetEnabled[i].UpdateDamageSet();
            }
        }

        ObjectType = EW_OBJECT_TYPE.OBJ_SKILL;

        // Both arrays take their length from the inspector threshold count, which SetSkillData
        // then fills element by element.
        _bulletIdxLvArr = new int[_holdTimeThresholdMS.Length];
        _shakeCameraEnabled = new bool[_holdTimeThresholdMS.Length];

        SetSkillData();
	}
    protected void SetSkillData()
    {
        int attr_damage_lv = 0, attr_rage_lv = 0, attr_special_lv = 0;
        // Reads the player's damage, rage and special upgrade levels for the charge skill.
        GameManager.Instance.PlayerProfile.GetSkillUpgradLevel(
            EW_CONST.SKILL_UPGRADE_TYPE_CHARGE, out attr_damage_lv, out attr_rage_lv, out attr_special_lv);

        SetSkillData(attr_damage_lv, attr_rage_lv, attr_special_lv);
    }
    private int _currentDamageLvl;
    private int _currentRageLvl;
    private int _currentSpecialLvl;
    public int CurrentDamageLvl { get { return _currentDamageLvl; } }
    public int CurrentRageLvl { get { return _currentRageLvl; } }
    public int CurrentSpecialLvl { get { return _currentSpecialLvl; } }
    public ChargeSkillUpgradeDataList _upgradeDataList;

    public void SetSkillData(int attr_damage_lv, int attr_rage_lv, int attr_special_lv)
    {
        // Without an upgrade table, the levels, thresholds, cost and scales keep their current
        // values.
        if (_upgradeDataList == null)
            return;

        _currentDamageLvl = attr_damage_lv;
        _currentRageLvl = attr_rage_lv;
        _currentSpecialLvl = attr_special_lv;

        ChargeSkillUpgradeData_Damage[] damageArr = _upgradeDataList._chargeDamage;
        ChargeSkillUpgradeData_RageCost[] rageArr = _upgradeDataList._chargeRage;
        ChargeSkillUpgradeData_Special[] specialArr = _upgradeDataList._chargeSpecial;

        // Each table is indexed directly by level, so every level must be a valid position in its
        // table.
        _paramsScale = damageArr[attr_damage_lv]._bulletDamageScale;
        _rageCost = rageArr[attr_rage_lv]._rage;
        int[] btIdxChargingLv = specialArr[_currentSpecialLvl]._btIdxChargingLv;
        // Too few bullet entries are only logged, and the copy below still runs.
        if (btIdxChargingLv.Length < _holdTimeThresholdMS.Length)
        {
            Debug.LogError("Charge skill upgrade data is invalid, ChargeSkillUpgradeDataList -- Bt Idx Charing Lv count is less than charging level count !" );
        }
        // Thresholds are overwritten in place, so the inspector values only set how many levels
        // exist.
        for (int i = 0; i < _holdTimeThresholdMS.Length; i++)
        {
            _bulletIdxLvArr[i] = btIdxChargingLv[i];
            _holdTimeThresholdMS[i] = specialArr[_currentSpecialLvl]._holdTimeMS[i];
        }
        _chargeCoolDownTime = specialArr[_currentSpecialLvl]._cdTime;
        // For example, a tune of 1.5 and a damage scale of 1.2 give bullets a total scale of 1.8.
        _bulletDamageScale = specialArr[_currentSpecialLvl]._bulletDamageTune * _paramsScale;
        _releaseAnimID = specialArr[_currentSpecialLvl]._releaseAnimID;
    }
    private void OnDestroy()
    {
        _bulletIdxLvArr = null;
        _shakeCameraEnabled = null;
    }
    void Update()
    {
        // Only the owning client counts down and updates the cooldown button.
        if (!_owner.IsMine) return;
        // Time is counted down while more than a frame remains and shown rounded up to whole
        // seconds, so 2.3 s shows 3. Once the remainder is under a frame it snaps to 0 and the
        // mask is hidden.
        if (_chargeCDTimeRemaining > Time.deltaTime)
        {
            _chargeCDTimeRemaining -= Time.deltaTime;
            CombatController.Instance._buttonInput._chargeCDTime.Text = (((int)_chargeCDTimeRemaining) + 1).ToString();
            CombatController.Instance._buttonInput._chargeCDMask.renderer.enabled = true;
        }
        else
        {
            _chargeCDTimeRemaining = 0;
            if (CombatController.Instance._buttonInput._chargeCDTime.Text.Length > 0)
            {
                CombatController.Instance._buttonInput._chargeCDTime.Text = string.Empty;
            }
            CombatController.Instance._buttonInput._chargeCDMask.renderer.enabled = false;
        }
    }
	
    /// <summary>
    /// 重置
    /// </summary>
    public void ResetAllAttack()
    {
        // Clears the held time and both levels so the next charge starts at level 0.
        _changingTimeMS = 0;
        _chargingLv = 0;
        _lastChargingLv = 0;
        for (int i = 0; i < _shakeCameraEnabled.Length; i++)
        {
            _shakeCameraEnabled[i] = true;
        }
    }
	
	/// <summary>
    /// 初始动画动作，将动作信息传输给角色动画管理类
    /// </summary>
    /// <param name='stateCode'>
    /// 角色状态表.
    /// </param>
    /// <param name='aniViewer'>
    /// 动作编号表.
    /// </param>
    public void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
	{
		int stateIndex = (int)EW_STATE_LIST.STATE_CHARGE;
		
		// Cached codes are reused. Otherwise codes are built only when a viewer is given, and the
		// viewer is stored either way.
		if (_aniCode != null && _aniCode.Length > 0)
		{
			stateCode[stateIndex].code = _aniCode;
		}
        else if(aniViewer != null)
		{
			_aniCode = new int[(int)_aniClipName.Length];
			for (int i=0; i < _aniCode.Length; ++i)
			{
                _aniCode[i] = aniViewer.GetAniCode(_aniClipName[i]);
				aniViewer.SetAniLoop(_aniCode[i], WrapMode.Once);
			}
			
			stateCode[stateIndex].code = _aniCode;
		}
        _aniViewer = aniViewer;
	}

    
    //技能是否可用
    public bool IsEnabled()
    {
        float pCost = 0;
        // The skill is usable only with enough rage for the current cost and no cooldown running.
        if (!HasEnoughPower(_chargeStep, out pCost) || ChargeCDTimeRemaining > 0)
        {
            return false;
        }
        return true;
    }


    /// <summary>
    /// 等级提升函数.
    /// </summary>
    /// <returns>
    /// 如果提升返回true，未提升返回false.
    /// </returns>


    public bool OnChargeLvUp()
    {
        // The level-up sound and camera animation play once per level change. Both arrays are
        // indexed by the 1-based level minus one.
        if(_lastChargingLv == _chargingLv)
        {
            return false;
        }

        {
            if (_chargeHitSoundNames.Length > 0)
                SoundManager.Instance.PlaySoundEffect(_chargeHitSoundNames[_chargingLv - 1]);
            if (_chargeHitCameras.Length > 0)
                CameraController.Inst().SetCameraAnimationByName(_chargeHitCameras[_chargingLv - 1]);
        }
        _lastChargingLv = _chargingLv;
        return true;
    }

    public string[] _chargeHitSoundNames;

    public string[] _chargeHitCameras;

    /// <summary>
    /// 角色动作编号
    /// </summary>
    public int[] _aniCode;

    //范围伤害

    public float _fireRange;

    public Material _bladeSlide;

    private EW_CHARGE_ACTION _chargeStep;

    public EW_CHARGE_ACTION CurrentChargeStep
    {
        get { return _chargeStep; }
    }

    public float[] _godTime;
    float _currentGodTimer;
    
    //技能特效
    public GameObject[] _hitEffect;

    public virtual void ChangeStep(EW_CHARGE_ACTION eca)
    {
        _chargeStep = eca;
        // PREPARE locks movement and rotation. Invulnerability is given only outside PVP.
        if (_chargeStep == EW_CHARGE_ACTION.PREPARE)
        {
            _owner.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_CHARGE);
            if (!NetworkManager.Instance.IsPVPEnabled)
            {
                _owner.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
            }
            _owner.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_MOVE);
            _owner.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
			_owner.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK);
            _aniViewer.OnChangeState(_aniCode[AniCodeIdx]);
        }
        else if (_chargeStep == EW_CHARGE_ACTION.CHARGING)
        {
			if (!NetworkManager.Instance.IsPVPEnabled)
			{
				_owner.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
			}
            // Rotation is unlocked while charging.
            _owner.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
            SoundManager.Instance.PlaySoundEffect("charging_loop", true);
            // Stopping the effect first makes the start restart it.
            CameraController.Inst().StopPreserveEffect();
            CameraController.Inst().StartPreserveEffect();
            int m = _holdTimeThresholdMS.Length;
            // The scan runs from the highest threshold down and takes the first one reached. With
            // thresholds {500, 1200, 2000} and 1300 ms held, i=2 fails and i=1 sets level 2. At
            // the top level the `_chargingLv < Length` check stops further raises.
            for (int i = m - 1; i >= 0; i--)
            {
                if (_changingTimeMS >= _holdTimeThresholdMS[i] && _chargingLv < _holdTimeThresholdMS.Length)
                {
                    _chargingLv = (short)(i+1);
                    OnChargeLvUp();
                    break;
                }
            }
            // Effects play for levels 0 through the current level, so _chargingEffectNames needs
            // one more entry than there are thresholds. Effects already playing are skipped.
            for (int i = 0; i <= CurrentChargingLv; i++)
            {
                bool isPlayEffect = _owner.AniViewer._particleListArray.IsParticlePlaying(_chargingEffectNames[i]); ;
                if (!isPlayEffect)
                {
                    if (_owner.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
                    {
                        ((PlayerWarrior)_owner).PlayEffect(_chargingEffectNames[i]);
                    }
                    else
                    {
                        _owner.AniViewer._particleListArray.PlayParticle(_chargingEffectNames[i]);
                    }
                }
            }
            _aniViewer.OnChangeState(_aniCode[AniCodeIdx]);
        }
        else if (_chargeStep == EW_CHARGE_ACTION.RELEASE)
        {
            // The rage cost is deducted unless one of the no-cost flags is set.
            if (!_owner.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NO_COST_WITH_SKILL) &&
                !_owner.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NO_COST_WITH_SKILL) &&
                !_owner.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_SAIYAJIN2))
            {
                _owner.PowerPoint -= CurrentRageCost;
            }
            // The cooldown starts at release, not when the animation ends.
            _chargeCDTimeRemaining = _chargeCoolDownTime;
            CameraController.Inst().StopPreserveEffect();
            SoundManager.Instance.StopSoundEffect("charging_loop");

            StopAllChargingParticleEffect();
            // The release is invulnerable and locks rotation, including in PVP.
            _owner.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
            _owner.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);

            _aniViewer.OnChangeState(_aniCode[AniCodeIdx]);
        }

        // _godTime is indexed by the step's enum value. UpdateLogic counts this timer down and
        // clears IN_GOD when it runs out.
        _currentGodTimer = _godTime[(int)_chargeStep];
    }
	
	public void StopAllChargingParticleEffect()
    {
        for (int i = 0; i <= CurrentChargingLv; i++)
        {
            _owner.AniViewer._particleListArray.StopParticle(_chargingEffectNames[i]);
        }
    }

    public virtual void UpdateLogic()
    {
        //无敌时间减少
        if (_currentGodTimer > Time.deltaTime)
        {
            // Once less than a frame remains, the timer is zeroed and IN_GOD is cleared on every
            // frame.
            _currentGodTimer -= Time.deltaTime;
        }

        else
        {
            _currentGodTimer = 0;
			_owner.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
        }

        switch(_chargeStep)
        {
            // Held time is added as whole milliseconds per frame, so a 0.0166 s frame adds 16.
            case EW_CHARGE_ACTION.PREPARE:
            case EW_CHARGE_ACTION.CHARGING:

                //还在主动蓄力
                if (_owner.ChargeIsPress)
                {
                    //蓄力持续时间
                    _changingTimeMS += (int)(Time.deltaTime * 1000);
                    //检测是否播放完毕，如果播放完了，进入蓄力状态
                    if(_aniViewer.AllOver())
                    {
                        // Each time an animation ends while the button is held, CHARGING is
                        // re-entered. This rechecks the level against the held time, tops up
                        // effects and replays the charging animation.
                        _chargeStep = EW_CHARGE_ACTION.CHARGING;
                        ChangeStep(_chargeStep);
                    }
                }
                
                //放出蓄力的招式
                else
                {
                    // Letting go in PREPARE or CHARGING releases at the current level, which stays
                    // 0 if no threshold was reached.
                    _chargeStep = EW_CHARGE_ACTION.RELEASE;
                    ChangeStep(_chargeStep);
                }
                break;
            case EW_CHARGE_ACTION.RELEASE:
                //PVP模式将伤害自代码转移到动画中，因此要在此处清除当前的造成伤害的标志
                if (NetworkManager.Instance.IsPVPEnabled)
                {
                    _owner.ClearActionSwitchFlag(9);
                }
                //检测动画所有动作是否结束
                if (_aniViewer.AllOver())
                {
                    //转移到待机状态
                    _owner.ConsiderNextState(EW_STATE_LIST.STATE_IDLE, _aniViewer.AllOver());
                }
                break;
        }
    }

    //释放胶囊体范围伤害
    public void FireCapsuleDamage(Vector3 target, Attacker attacker)
    {
        // Damage is centred on the attacker's skill fire transform. It hits enemies always, and
        // also hits players in PVP.
        AttackRegionSys.FireCapsuleDamage(_fireRange, attacker._skillFireTransform.position, attacker, CombatController.Instance.Enemys, EW_OBJECT_TYPE.OBJ_ENEMY, 360);
        if (NetworkManager.Instance.IsPVPEnabled)
        {
            AttackRegionSys.FireCapsuleDamage(_fireRange, attacker._skillFireTransform.position, attacker, CombatController.Instance.PlayerControllers, EW_OBJECT_TYPE.OBJ_PLAYER, 360);
        }
    }

    /// <summary>
    /// 发射子弹.
    /// </summary>
    public virtual void FireBullet()
    {
        // Level 0 fires nothing. Level n fires the bullet at _bulletIdxLvArr[n-1].
        if (CurrentChargingLv < 1)
            return;
        int idx = _bulletIdxLvArr[CurrentChargingLv - 1];
        int bulletIdx = idx;
        // For an emitter entry, the bullet actually fired comes from the emitter's info. The
        // emitter's fire interval is copied onto the emitter entry, which is passed as the third
        // argument. In both branches the damage scale is written into the shared bullet entry
        // before firing.
        bool isEmitter = _bulletArray._bulletInfo[idx]._isEmitter;
        
        /*EMIT BULLET*/
        if(isEmitter)
        {
            BulletInfo bi = _bulletArray._bulletInfo[bulletIdx];
            idx = _bulletArray._emitterInfo[bi._emitterIndex]._bulletIdx;
            bi._fireIntervalMS = _bulletArray._emitterInfo[bi._emitterIndex]._fireIntervalMS;
            _bulletArray._bulletInfo[idx]._damageTotalScale = _bulletDamageScale;
            BulletBase.FireBullet(_owner, _bulletArray._bulletInfo[idx], bi);
        }
        else
        {
            _bulletArray._bulletInfo[idx]._damageTotalScale = _bulletDamageScale;
            BulletBase.FireBullet(_owner, _bulletArray._bulletInfo[idx], null);
        }
    }
    
	/// <summary>
    /// 播放特效
    /// </summary>
    /// <param name='idx'>
    /// 选择第几个特效 用来作为InheritParticle's parameter
    /// </param>
    /// <param name='point'>
    /// 特效坐标
    /// </param>
    public void PlayHitEffect(int idx, Vector3 point)
    {
        ParticlePlayer particle = null;
        // The effect plays only if the particle manager returns a player for it.
        ParticleManager.Instance.InitPlayer(_hitEffect[idx], -1, ref point, out particle);
        if(particle != null)
        {
            particle.Play();
        }
    }

    /// <summary>
    /// 判断相机震动参数
    /// </summary>
    /// <param name='param'>
    /// 蓄力等级
    /// </param>
    public bool IsSetCameraAniEnabled(int param)
    {
        // The parameter is ignored; the result is true at any charge level above 0.
        if (CurrentChargingLv == 0)
        {
            return false;
        }
        return true;
    }

    //根据技能类型来判断是否胜于伤害，无法用于连击技能（因为在使用过程中会减少）
    private bool HasEnoughPower(EW_CHARGE_ACTION eca, out float pCost)
    {
        // The cost counts as zero while either the no-cost or IN_SUPER_SAIYAJIN2 flag is set.
        pCost = CurrentRageCost;
        if(_owner.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NO_COST_WITH_SKILL) ||
            _owner.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_SAIYAJIN2))
        {
            pCost = 0;
        }

        if (pCost > _owner.PowerPoint)
        {
            return false;
        }
        return true;
    }
}
/// <summary>
/// One row of the damage upgrade table. SetSkillData reads rows by position, not by _skill_attr_lv.
/// </summary>
[System.Serializable]
public class ChargeSkillUpgradeData_Damage
{
    public int _skill_attr_lv;
    public float _bulletDamageScale;
}
[System.Serializable]
public class ChargeSkillUpgradeData_RageCost
{
    public int _skill_attr_lv;
    public float _rage;
}
[System.Serializable]
public class ChargeSkillUpgradeData_Special
{
    public int _skill_attr_lv;
    /// <summary>
    /// Bullet indices per charge level; this needs at least as many entries as there are
    /// thresholds.
    /// </summary>
    public int[] _btIdxChargingLv;
    public float _bulletDamageTune;

    public int _cdTime;
    /// <summary>
    /// Hold thresholds in milliseconds, copied over the charge thresholds one per level.
    /// </summary>
    public int[] _holdTimeMS;

    public int _releaseAnimID;

}
/// <summary>
/// An asset holding the three upgrade tables that SetSkillData indexes by upgrade level.
/// </summary>
public class ChargeSkillUpgradeDataList : ScriptableObject
{
    public ChargeSkillUpgradeData_Damage[] _chargeDamage;
    public ChargeSkillUpgradeData_RageCost[] _chargeRage;
    public ChargeSkillUpgradeData_Special[] _chargeSpecial;
}
