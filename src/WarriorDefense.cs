/*
 * Runs the warrior's block and parry as a step machine on _defenseStep. ChangeStep enters a step:
 * it plays that step's clip and, for the local owner, sets or clears action flags. UpdateLogic
 * runs each frame, advances the steps and handles hits recorded by Onblock. A hit during the parry
 * window becomes a parry attack; otherwise it is a block that costs rage. InitStateAni must run
 * before any ChangeStep, because it stores the viewer that every step uses.
 */
using UnityEngine;

public class WarriorDefense : DefenseBase
{
	/// <summary>
	/// Clip 1 is the only looping clip. The other clips are chosen through GetCodeIdx.
	/// </summary>
	public string[] _aniClipName = new string[9];
	public GameObject _recoilEffect;
	public GameObject _parryAttEffect;
	public GameObject _parryFail;
	public float[] _recoilCost;

	private float _parryAttDamageScale;
	public float _parryAttRange;

	/// <summary>
	/// Parry window countdown in seconds: set to _parryAttTime on PREPARE and to -1 once a parry or
	/// a failure happens.
	/// </summary>
	public float _parryCurrTime;
	public float _parryAttTime = 1f;
	public EW_HIT_TYPE _hitType;
	public float _attackDistanceMin;
	public float _attackDistanceMax;
	public ActionController _owner;
	public int _attackWeight = 50;

	public BulletArray _bulletArray;
	protected AnimationViewer _aniViewer;
	private int _bullet_index_close;
	private int _bullet_index_far;
	private float _bulletDamageScale;
	/// <summary>
	/// Set by RECOIL so that a RELEASE after a successful block skips the DefenseCost charge.
	/// </summary>
	private bool _isBlockAttack;

	// skill data
	private float _rageCost;
	/// <summary>
	/// Subtracted from the block cost in PVP, reducing the amount charged.
	/// </summary>
	private float _ragePrepareCostPvP;
	private float _rageRecover;
	private int[] _aniCode;

	/// <summary>
	/// Clip indices used for the two parry steps, taken from the special upgrade level.
	/// </summary>
	private int _parryCloseClipCodeIdx;
	private int _parryProjectileClipCodeIdx;

	public DefenseSkillUpgradeDataList _upgradeDataList;


	public float ParryAttDamageScale
	{
		get
		{
			return _parryAttDamageScale;
		}
	}

	public float CurrentRageCost
	{
		get
		{
			return _rageCost;
		}
	}

	public float CurrentRagePrepareCostPvP
	{
		get
		{
			return _ragePrepareCostPvP;
		}
	}

	public float CurrentRageRecover
	{
		get
		{
			return _rageRecover;
		}
	}

	private void Awake()
	{
		SetSkillData();
	}

	private void Start()
	{
		_defenseStep = EW_DEFENCE_ACTION.DISABLE;
	}

	private void Update()
	{
	}

	public override void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
	{
		// Defense animations fill state-code slot 10.
		int index = 10;
		if (_aniCode != null)
		{
			stateCode[index].code = _aniCode;
		}
		else
		{
			_aniCode = new int[_aniClipName.Length];
			for (int i = 0; i < _aniClipName.Length; ++i)
			{
				_aniCode[i] = aniViewer.GetAniCode(_aniClipName[i]);
				if (i == 1)
					aniViewer.SetAniLoop(_aniCode[i], WrapMode.Loop);
				else
					aniViewer.SetAniLoop(_aniCode[i], WrapMode.Once);
			}
			stateCode[index].code = _aniCode;
		}
		// Stored on every call, because ChangeStep and UpdateLogic use it to play and poll clips.
		_aniViewer = aniViewer;
	}

	public override void FireBullet()
	{
		int idx = 0;
		// A close parry uses the close bullet entry; any other step uses the far entry.
		if (_defenseStep == EW_DEFENCE_ACTION.PARRYATT)
			idx = _bullet_index_close;
		else
			idx = _bullet_index_far;

		float scale = _bulletArray._bulletInfo[idx]._damageTotalScale;
		// The skill's damage scale is swapped in only for this shot and restored afterwards, so
		// the bullet entry keeps its own value.
		_bulletArray._bulletInfo[idx]._damageTotalScale = _bulletDamageScale;
		BulletBase.FireBullet(_owner, _bulletArray._bulletInfo[idx], null);
		_bulletArray._bulletInfo[idx]._damageTotalScale = scale;

	}

	int GetCodeIdx(EW_DEFENCE_ACTION eda)
	{
		// PARRYATT  is Attack/Close
		// PARRYATT1 is Bullet/Far
        if(eda == EW_DEFENCE_ACTION.PARRYATT)
            return _parryCloseClipCodeIdx;
        else if(eda == EW_DEFENCE_ACTION.PARRYATT1)
            return _parryProjectileClipCodeIdx;
        // Other steps use their enum value as the clip index.
        return (int)eda;
	}

    /// <summary>
    /// Returns in pCost the signed change to PowerPoint, which is 0 on failure.
    /// </summary>
    bool HasEnoughPower(EW_DEFENCE_ACTION eda, out float pCost)
    {
        if (eda == EW_DEFENCE_ACTION.PARRYATT || eda == EW_DEFENCE_ACTION.PARRYATT1)
        {
            // A parry yields the recover amount. That amount is zeroed when it is positive and the
            // owner has flag 13 or 3 or is not the local player. A negative recover needs
            // PowerPoint of at least its size.
            pCost = CurrentRageRecover;
            if (_owner.HasActionSwitchFlag(13) || _owner.HasActionSwitchFlag(3)
                || !_owner.IsPlayerSelf)
            {
                if ( pCost > 0.0f)
                    pCost = 0.0f;
            }

            if (pCost >= 0.0f || _owner.PowerPoint >= -pCost)
                return true;
        }
        else
        {
            // A block costs CurrentRageCost, waived under flag 13 or 3, and pCost comes back
            // negative. In PVP the prepare cost is taken off: a cost of 20 with prepare 5 gives
            // -15. With PowerPoint 10 and cost 20, the check fails.
            pCost = CurrentRageCost;
            if (_owner.HasActionSwitchFlag(13) || _owner.HasActionSwitchFlag(3))
                pCost = 0.0f;

            if (_owner.PowerPoint >= pCost)
            {
                if(NetworkManager.Instance.IsPVPEnabled)
                   pCost = -(pCost - CurrentRagePrepareCostPvP);
                else
                    pCost = -pCost;
                return true;
            }
        }

        pCost = 0.0f;
        return false;
    }

	public override bool Onblock(ref Vector3 direction, bool isBullet)
	{
		// Only records the hit, flattened to the ground plane with its reverse kept as the push
		// speed. Power is charged later, in UpdateLogic.
		_inBlock = true;
		_inBlockBullet = isBullet;
		_inBlockDirection = direction;
		_inBlockDirection.y = 0f;
		_inBlockDirection.Normalize();
		_inBlockSpeed = -_inBlockDirection;
		float cost;
		EW_DEFENCE_ACTION eda = EW_DEFENCE_ACTION.PARRYATT;
		if (isBullet)
			eda = EW_DEFENCE_ACTION.PARRYATT1;
		if (HasEnoughPower(eda, out cost))
			return true;

		return false;
	}

	public override bool OnEnableDefense(bool df)
	{
		// Defense can only restart from RELEASE.
		if (_defenseStep == EW_DEFENCE_ACTION.RELEASE && df)
		{
			ChangeStep(EW_DEFENCE_ACTION.PREPARE);
			return true;
		}
		return false;
	}

	public override void ForceFireParry(Vector3 pos)
	{
		_owner.SetNextState(EW_STATE_LIST.STATE_DEFENCE, true);
		Vector3 forward = pos - _owner.thisTransform.position;
		forward.y = 0.0f;
		forward.Normalize();
		_owner.thisTransform.forward = forward;
		// Going through PREPARE first opens the parry state and flags before the parry attack
		// fires.
		ChangeStep(EW_DEFENCE_ACTION.PREPARE);
		ChangeStep(EW_DEFENCE_ACTION.PARRYATT);
	}

	public override void ChangeStep(EW_DEFENCE_ACTION eda)
	{
		if (_defenseStep == eda)
			return;

		// A running parry attack cannot be pushed back to PREPARE.
		if (_defenseStep == EW_DEFENCE_ACTION.PARRYATT && eda == EW_DEFENCE_ACTION.PREPARE)
			return;

		_defenseStep = eda;
		// Every copy records the step, but flags, animation and damage are applied only for the
		// owner that IsMine.
		if (!_owner.IsMine)
			return;

		if (_defenseStep == EW_DEFENCE_ACTION.PREPARE)
		{
			// PREPARE opens a parry window of _parryAttTime. It sets flag 10, which CanBlock
			// checks, plus flags 15, 16 and 5. It also stores the parry damage scale in
			// Hit_Params[17].
			_inBlock = false;
			_parryAttIsOver = false;
			_parryCurrTime = _parryAttTime;
			_owner.SetActionSwitchFlag(10);
            _owner.SetActionSwitchFlag(15);
            _owner.SetActionSwitchFlag(16);
            _owner.SetActionSwitchFlag(5);
			_owner.Hit_Params[17] = ParryAttDamageScale;
			_aniViewer.OnChangeState(_aniCode[GetCodeIdx(_defenseStep)]);
			_isBlockAttack = false;
		}
		else if (_defenseStep == EW_DEFENCE_ACTION.PARRYATT || _defenseStep == EW_DEFENCE_ACTION.PARRYATT1)
		{
			if(NetworkManager.Instance.IsPVPEnabled == false)
				_owner.SetActionSwitchFlag(0);
			
			_aniViewer.OnChangeState(_aniCode[GetCodeIdx(eda)], true, 1f);
			_parryCurrTime = -1f;
			_inBlock = false;
			_inBlockBullet = false;
			// Only a recorded direction is used for turning, since a normalized non-zero vector
			// has sqrMagnitude 1 and a zero vector has 0.
			if (_inBlockDirection.sqrMagnitude > 0.8f)
				_owner.thisTransform.forward = _inBlockDirection;

            float hp3Cache = _owner.Hit_Params[17];
            // Hit_Params[17] is zeroed during the area hit and restored afterwards, so the parry
            // blast does not use the stored parry scale.
            _owner.Hit_Params[17] = 0.0f;
            _owner.FireRangeDamage(360f, EW_HIT_TYPE.PARRYATT, _parryAttRange);
            _owner.Hit_Params[17] = hp3Cache;
			_parryAttIsOver = false;
		}
		else
		{
			if (_defenseStep == EW_DEFENCE_ACTION.DISABLE)
			{
				// Clears every flag that PREPARE and PARRYATT set and resets Hit_Params[17] to 1.
				_owner.ClearActionSwitchFlag(15);
				_owner.ClearActionSwitchFlag(10);
                _owner.ClearActionSwitchFlag(16);
                _owner.ClearActionSwitchFlag(5);
                _owner.ClearActionSwitchFlag(0);
				_owner.Hit_Params[17] = 1f;
				_isBlockAttack = false;
				return;
			}
			else if (_defenseStep == EW_DEFENCE_ACTION.FAIL)
			{
				_parryCurrTime = -1f;
				_inBlock = false;
				_owner.SetActionSwitchFlag(7);
				_owner.ClearActionSwitchFlag(10);
				Attacker currentWeapon = _owner._currentWeapon[0] as Attacker;
				_owner.thisTransform.forward = _inBlockDirection;
				Vector3 position = currentWeapon._defenceRecoilTransform.position;
				ParticleManager.Instance.PlayDirectly(_parryFail, -1f, ref position);
				// A failed block empties PowerPoint, releases SKILL2 and locks that button for 5
				// seconds.
				_owner.PowerPoint = 0.0f;
				_aniViewer.OnChangeState(_aniCode[GetCodeIdx(_defenseStep)]);
				_owner.ButtonAction(false, ButtonInput.BUTTONID.SKILL2);
				CombatController.Instance.ForceLockButton(ButtonInput.BUTTONID.SKILL2, 5f);
				_isBlockAttack = false;
			}
			else if (_defenseStep == EW_DEFENCE_ACTION.RELEASE)
			{
				_owner.ClearActionSwitchFlag(10);
				_aniViewer.OnChangeState(_aniCode[GetCodeIdx(_defenseStep)]);
				// Releasing without having blocked anything costs the game's DefenseCost.
				if (!_isBlockAttack)
					_owner.PowerPoint -= GameManager.Instance.LateGameConst.DefenseCost;
			}
			else if (_defenseStep == EW_DEFENCE_ACTION.RECOIL)
			{
				_owner.thisTransform.forward = _inBlockDirection;
				_aniViewer.OnChangeState(_aniCode[GetCodeIdx(_defenseStep)]);
				_isBlockAttack = true;
			}
			else
				_aniViewer.OnChangeState(_aniCode[GetCodeIdx(_defenseStep)]);
		}
	}

	private void FireParryAttack(ref float parryTime)
	{
        float cost;
		EW_DEFENCE_ACTION eda;
		if (_inBlockBullet)
			eda = EW_DEFENCE_ACTION.PARRYATT1;
		else
			eda = EW_DEFENCE_ACTION.PARRYATT;

        if (HasEnoughPower(eda, out cost))
        {
            // The parry's cost is added; it is positive when rage is recovered, and that amount is
            // shown floating up.
            _owner.PowerPoint += cost;
            CombatController.Instance.ShowFloatUpRageRecover(cost);
            ChangeStep(eda);
        }
        else
            ChangeStep(EW_DEFENCE_ACTION.FAIL);
	}

	public override void UpdateLogic()
	{
		// While the window is open, a recorded hit becomes a parry attack or a failure. Either one
		// clears _inBlock, so the block path at the end is skipped.
		if (_parryCurrTime > 0.0f)
		{
			_parryCurrTime -= Time.deltaTime;
			if (_inBlock)
				FireParryAttack(ref _parryCurrTime);
		}
		if (_defenseStep == EW_DEFENCE_ACTION.PREPARE)
		{
			// After the prepare clip ends, the step is HOLD if the button is still pressed and
			// RELEASE otherwise.
			if (_aniViewer.AllOver())
			{
				if (!_owner.DefenseIsPress)
					ChangeStep(EW_DEFENCE_ACTION.RELEASE);
				else
					ChangeStep(EW_DEFENCE_ACTION.HOLD);
			}
		}
		else if (_defenseStep == EW_DEFENCE_ACTION.HOLD)
		{
            // AI-controlled owners turn to face their target while holding.
            if (_owner.AI_NPC)
                _owner.FaceToTarget();

			if (!_owner.DefenseIsPress)
				ChangeStep(EW_DEFENCE_ACTION.RELEASE);
		}
		else if (_defenseStep == EW_DEFENCE_ACTION.RELEASE)
		{
			// With StartDefenseFromRelease, idle is only considered once the release clip has
			// ended.
			if (GameManager.Instance.LateGameConst.StartDefenseFromRelease)
			{
				if (_aniViewer.AllOver())
					_owner.ConsiderNextState(EW_STATE_LIST.STATE_IDLE, _aniViewer.AllOver());
			}
			else
				_owner.ConsiderNextState(EW_STATE_LIST.STATE_IDLE, _aniViewer.AllOver());
		}
		else if (_defenseStep == EW_DEFENCE_ACTION.RECOIL)
		{
			if (_aniViewer.AllOver())
			{
				ChangeStep(EW_DEFENCE_ACTION.HOLD);
				_inBlock = false;
			}
			else
				_owner.CharMoveByAni(false);
		}
		else if (_defenseStep == EW_DEFENCE_ACTION.PARRYATT || _defenseStep == EW_DEFENCE_ACTION.PARRYATT1)
		{
			// The parry ends on clip end or _parryAttIsOver; until then the owner moves with the
			// animation.
			if (_aniViewer.AllOver() || _parryAttIsOver)
				_owner.ConsiderNextState(EW_STATE_LIST.STATE_IDLE, _aniViewer.AllOver());
			else
				_owner.CharMoveByAni(true);
		}
		else if (_defenseStep == EW_DEFENCE_ACTION.FAIL)
		{
			if (_aniViewer.AllOver())
				_owner.ConsiderNextState(EW_STATE_LIST.STATE_IDLE, true);
			else
				_owner.CharMoveByAni(false);
		}
		// A hit still recorded after the window closes is handled as an ordinary block.
		if (!_inBlock)
			return;
		FireParryDefence();
	}

	protected void SetSkillData()
	{
		int atr1;
		int atr2;
		int atr3;
		GameManager.Instance.PlayerProfile.GetSkillUpgradLevel(EW_CONST.SKILL_UPGRADE_TYPE_DEFENSE,
			out atr1, out atr2, out atr3);
		SetSkillData(atr1, atr2, atr3);
	}

	public void SetSkillData(int attr_damage_lv, int attr_rage_lv, int attr_special_lv)
	{
		if (_upgradeDataList == null)
			return;

		_currentDamageLvl = attr_damage_lv;
		_currentRageLvl = attr_rage_lv;
		_currentSpecialLvl = attr_special_lv;

		DefenseSkillUpgradeData_Damage[] damages = _upgradeDataList._defenseDamage;
		DefenseSkillUpgradeData_RageCost[] rages = _upgradeDataList._defenseRage;
		DefenseSkillUpgradeData_Special[] specials = _upgradeDataList._defenseSpecial;

		// PVP uses separate damage columns for the parry attack and for the bullet below.
		if(!NetworkManager.Instance.IsPVPEnabled)
			_parryAttDamageScale = damages[attr_damage_lv]._damageScale;
		else
			_parryAttDamageScale = damages[attr_damage_lv]._damageScalePVP;

		// Rage cost, recover and PVP prepare cost all come from the same rage-level row.
		_rageCost = rages[attr_rage_lv]._rage;
		_rageRecover = rages[attr_rage_lv]._rage_recover;
		_ragePrepareCostPvP = rages[attr_rage_lv]._rage_prepare_cost_pvp;
		_parryCloseClipCodeIdx = specials[attr_special_lv]._clipParryClose;
		_parryProjectileClipCodeIdx = specials[attr_special_lv]._clipParryProjectile;

		_bullet_index_close = specials[attr_special_lv]._bt_idx_close;
		_bullet_index_far = specials[attr_special_lv]._bt_idx_far;
		
		if(!NetworkManager.Instance.IsPVPEnabled)
			_bulletDamageScale = specials[attr_special_lv]._bullet_damage;
		else
			_bulletDamageScale = specials[attr_special_lv]._bullet_damage_pvp;
	}


	public override void PlayEffect(Attacker weapon)
	{
		Vector3 position = weapon._defenceRecoilTransform.position;
		// Parry steps show the parry effect and all other steps show the recoil effect, both at
		// the weapon's recoil point.
		if (_defenseStep == EW_DEFENCE_ACTION.PARRYATT || _defenseStep == EW_DEFENCE_ACTION.PARRYATT1)
			ParticleManager.Instance.PlayDirectly(_parryAttEffect, -1f, ref position);
		else
			ParticleManager.Instance.PlayDirectly(_recoilEffect, -1f, ref position);
	}

	private void FireParryDefence()
	{
		// A block is only taken in PREPARE, HOLD or RECOIL with the button held. Paying moves the
		// step to RECOIL, and not having enough power moves it to FAIL.
		if (_defenseStep == EW_DEFENCE_ACTION.PREPARE || _defenseStep == EW_DEFENCE_ACTION.HOLD ||
			_defenseStep == EW_DEFENCE_ACTION.RECOIL)
		{
			if (_owner.DefenseIsPress)
			{
                float cost;
                if (HasEnoughPower(_defenseStep, out cost))
                {
                    ChangeStep(EW_DEFENCE_ACTION.RECOIL);
                    _owner.PowerPoint += cost;
                }
                else
                    ChangeStep(EW_DEFENCE_ACTION.FAIL);
			}
		}
		// The recorded hit is consumed in every case.
		_inBlock = false;
	}

	public override void BlockTarget(Attacker weapon, EW_HIT_TYPE eht)
	{
		// Clears the attacker's hit-back list and its flag 0.
		weapon.Owner.ClearHitBackList();
		weapon.Owner.ClearActionSwitchFlag(0);
	}

	public override void AttackEnd()
	{

	}

	public override bool CanBlock()
	{
		// True from PREPARE until DISABLE, FAIL or RELEASE clears flag 10.
		return _owner.HasActionSwitchFlag(10);
	}
}
