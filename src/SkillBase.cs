/*
 * DamageSetEnabled turns per-element checkboxes into one flag set. SkillBase drives a dash skill.
 * Awake builds the flag sets, then loads the dash upgrade levels from the player profile.
 * SetSkillData fills per-clip damage, spawned-damage and rage arrays, plus the clip sequence
 * _animSeq. _currentPoint walks _animSeq, whose entries are 1-based clip numbers, so AniCodeIdx
 * converts the current entry into an index for the per-clip arrays. FireCapsuleDamage applies the
 * skill's area damage and optional damage-over-time to enemies, and also to players when PVP is
 * on.
 */
using System;
using UnityEngine;

[Serializable]
public class DamageSetEnabled
{
	public bool _enablePhysical = true;
	public bool _enableIce;
	public bool _enableThunder;
	public bool _enableFire;
	public bool _enablePoison;
	[HideInInspector]
	public int _damageSet;

	public void UpdateDamageSet()
	{
		// Rebuilt from zero so that unticked elements drop out. The flag numbers are physical 1,
		// ice 2, fire 3, thunder 4 and poison 5.
		_damageSet = 0;
		if (_enablePhysical)
			Utils.SetFlag(1, ref _damageSet);
		if (_enableIce)
			Utils.SetFlag(2, ref _damageSet);
		if (_enableFire)
			Utils.SetFlag(3, ref _damageSet);
		if (_enablePoison)
			Utils.SetFlag(5, ref _damageSet);
		if (_enableThunder)
			Utils.SetFlag(4, ref _damageSet);
	}
}

[Serializable]
public class SkillBase : IObjectEW
{
	public ActionController _owner;
	public string[] _aniClipName;
	/// <summary>
	/// Per-clip damage scale, indexed by AniCodeIdx rather than by sequence position; halved in PVP
	/// by SetSkillData.
	/// </summary>
	protected float[] _paramsScale;
	public int[] _aniCode;
	private float[] _hit_Params;
	public int _attackWeight = 50;
	public float _fireRange;
	public Material _bladeSlide;
	public float[] _godTime;
	public GameObject[] _hitEffect;
	private int _currentDamageLvl;
	private int _currentRageLvl;
	private int _currentSpecialLvl;
	/// <summary>
	/// Position in _animSeq, not a clip index.
	/// </summary>
	private int _currentPoint;
	public float _attackDistanceMin;
	public float _attackDistanceMax;
	public DamageSetEnabled[] _damageSetEnabled;
	public EW_HIT_DOT_TYPE_SET _dotType;
	public float _dotTime;
	public float _dotPercent;
	public float _dotValue;
	private float _dotTotalValue;
	/// <summary>
	/// Clip numbers in play order, starting at 1 and taken from the special upgrade level; it
	/// replaces any inspector value.
	/// </summary>
	protected int[] _animSeq;

	public DashSkillUpgradeDataList _upgradeDataList;
	private float[] _aspDamage;
	private float[] _rageCost;

	public int CurrentDamageLvl
	{
		get
		{
			return _currentDamageLvl;
		}
	}

	public int CurrentRageLvl
	{
			get
		{
			return _currentRageLvl;
		}
	}

	public int CurrentSpecialLvl
	{
		get
		{
			return _currentSpecialLvl;
		}
	}

	public int DamageSet
	{
		get
		{
			// _damageSetEnabled is indexed by sequence position. Any position outside it,
			// including the -1 that CurrentPoint sets once past the end, falls back to 2.
			if (CurrentPoint < _damageSetEnabled.Length && CurrentPoint >= 0)
				return _damageSetEnabled[CurrentPoint]._damageSet;
			return 2;
		}
	}

	public float CurrentGodTime
	{
		get
		{
			return _godTime[_currentPoint];
		}
	}

	public int CurrentPoint
	{
		get
		{
			// Reading this property has a side effect: once the point runs past the sequence it is
			// clamped to -1.
			if(_currentPoint >= _animSeq.Length)
				_currentPoint = -1;
			return _currentPoint;
		}
	}

	public string AniName
	{
		get
		{
			return _aniClipName[AniCodeIdx];
		}
	}

	public int AniCodeIdx
	{
		get
		{
			// Reads _currentPoint directly. For example, _animSeq {2,1,3} at point 0 gives 2-1 =
			// 1, so clip _aniClipName[1] is used.
			return _animSeq[_currentPoint]-1;
		}
	}

	public float CurrentDamageScale
	{
		get
		{
			return _paramsScale[AniCodeIdx];
		}
	}

	public float CurrentRageCost
	{
		get
		{
			return _rageCost[AniCodeIdx];
		}
	}

	public int AnimSeqCount
	{
		get
		{
			return _animSeq.Length;
		}
	}

	protected override void  Awake()
	{
		// The damage sets are built before SetSkillData, and the object type is set between them.
		base.Awake();
		if (_damageSetEnabled != null)
		{
			for (int index = 0; index < _damageSetEnabled.Length; ++index)
				_damageSetEnabled[index].UpdateDamageSet();
		}
		ObjectType = EW_OBJECT_TYPE.OBJ_SKILL;
		SetSkillData();
	}

	public int NextAni()
	{
		// With 3 sequence entries, calls from 0 return 1, then 2, then -1, and the point resets to
		// 0.
		++_currentPoint;
		if (_currentPoint >= _animSeq.Length)
		{
			_currentPoint = 0;
			return -1;
		}
		return CurrentPoint;
	}

	public void GetAspDamage(Attacker weapon0, Attacker asp)
	{
		// The spawned attacker's damage scales the main weapon's base value, for example 100 * 0.5
		// = 50.
		asp.BaseValue = weapon0.BaseValue * _aspDamage[AniCodeIdx];
		asp._baseDamageScale = _aspDamage[AniCodeIdx];
	}

	public bool IsEnabled()
	{
        // The rage cost is waived while owner action flag 13 or 3 is set; otherwise the owner
        // needs at least that much PowerPoint.
        float costPower = CurrentRageCost;
        if (_owner.HasActionSwitchFlag(13) || _owner.HasActionSwitchFlag(3))
            costPower = 0.0f;
        if (_owner.PowerPoint < costPower)
			return false;
		return true;
	}

	public void ResetAllAttack()
	{
		// Restarts the sequence at its first entry.
		_currentPoint = 0;
	}

	public void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
	{
		// Skill animations fill state-code slot 5.
		int index = 5;
		if (_aniCode != null && _aniCode.Length > 0)
		{
			stateCode[index].code = _aniCode;
		}
		else
		{
			// With no viewer, _aniCode stays empty and the slot is left unchanged, so a later call
			// can still resolve the codes.
			if (aniViewer == null)
				return;
			_aniCode = new int[_aniClipName.Length];
			for (int index1 = 0; index1 < _aniCode.Length; ++index1)
			{
				_aniCode[index1] = aniViewer.GetAniCode(_aniClipName[index1]);
				aniViewer.SetAniLoop(_aniCode[index1], WrapMode.Once);
			}
			stateCode[index].code = _aniCode;
		}
	}

	public void FireCapsuleDamage(Vector3 target, Attacker attacker)
	{
		// Hits all around (360 degrees) from the weapon's skill fire point with FORCE_UP. The
		// damage-over-time amount is _dotValue + BaseValue * _dotPercent, for example 10 + 200 *
		// 0.1 = 30.
		AttackRegionSys.FireCapsuleDamage(_fireRange, attacker._skillFireTransform.position, attacker, CombatController.Instance.Enemys, EW_OBJECT_TYPE.OBJ_ENEMY, 360f, EW_HIT_TYPE.FORCE_UP);
		if (_dotType != EW_HIT_DOT_TYPE_SET.UNVALID)
			AttackRegionSys.FireCapsuleDot(_fireRange, attacker._skillFireTransform.position, CombatController.Instance.Enemys, EW_OBJECT_TYPE.OBJ_ENEMY, 360f, _dotType, _dotTime, _dotValue + attacker.BaseValue * _dotPercent, attacker.Owner);
		// Without PVP, only enemies are hit; with PVP, the same damage and DOT are repeated
		// against players.
		if (!NetworkManager.Instance.IsPVPEnabled)
			return;
		AttackRegionSys.FireCapsuleDamage(_fireRange, attacker._skillFireTransform.position, attacker, CombatController.Instance.PlayerControllers, EW_OBJECT_TYPE.OBJ_PLAYER, 360f, EW_HIT_TYPE.FORCE_UP);
		if (_dotType == EW_HIT_DOT_TYPE_SET.UNVALID)
			return;
		AttackRegionSys.FireCapsuleDot(_fireRange, attacker._skillFireTransform.position, CombatController.Instance.PlayerControllers, EW_OBJECT_TYPE.OBJ_PLAYER, 360f, _dotType, _dotTime, _dotValue + attacker.BaseValue * _dotPercent, attacker.Owner);
	}

	public void PlayHitEffect(int idx, Vector3 point)
	{
		ParticlePlayer particlePlayer = null;
		ParticleManager.Instance.InitPlayer(_hitEffect[idx], -1f, ref point, out particlePlayer);
		// Nothing plays if the particle manager gave back no player.
		if (particlePlayer == null)
			return;
		particlePlayer.Play();
	}

	protected void SetSkillData()
	{
		int atr1;
		int atr2;
		int atr3;
		GameManager.Instance.PlayerProfile.GetSkillUpgradLevel(EW_CONST.SKILL_UPGRADE_TYPE_DASH,
			out atr1, out atr2, out atr3);
		SetSkillData(atr1, atr2, atr3);
	}

	public void SetSkillData(int attr_damage_lv, int attr_rage_lv, int attr_special_lv)
	{
		// Without upgrade data, the per-clip arrays keep their earlier contents, or null if none
		// were built.
		if (_upgradeDataList == null)
			return;

		_currentDamageLvl = attr_damage_lv;
		_currentRageLvl = attr_rage_lv;
		_currentSpecialLvl = attr_special_lv;

		// The arrays are sized by clip count, and each upgrade row is expected to hold at least
		// that many entries per column.
		int numAttack = _aniClipName.Length;
		_paramsScale = new float[numAttack];
		_aspDamage = new float[numAttack];
		_rageCost = new float[numAttack];

		DashSkillUpgradeData_Damage[] damages = _upgradeDataList._dashDamage;
		DashSkillUpgradeData_RageCost[] rages = _upgradeDataList._dashRage;
		DashSkillUpgradeData_Special[] specials = _upgradeDataList._dashSpecial;

		for(int i = 0 ; i < numAttack ; ++i)
		{
			// In PVP, damage is halved (1.2 becomes 0.6) and rage comes from the separate PVP
			// column.
			if(NetworkManager.Instance.IsPVPEnabled)
				_paramsScale[i] = damages[attr_damage_lv]._clipDamage[i] / 2.0f;
			else
				_paramsScale[i] = damages[attr_damage_lv]._clipDamage[i];

			_aspDamage[i] = damages[attr_damage_lv]._aspDamage[i];
			if(!NetworkManager.Instance.IsPVPEnabled)
				_rageCost[i] = rages[attr_rage_lv]._clipRage[i];
			else
				_rageCost[i] = rages[attr_rage_lv]._clipRagePVP[i];
		}

		// The special level also decides the attack sequence and overrides the inspector DOT
		// settings.
		_animSeq = specials[attr_special_lv]._clipSeq;
		_dotType = specials[attr_special_lv]._dotType;
		_dotTime = specials[attr_special_lv]._dot_time;
		_dotPercent = specials[attr_special_lv]._dot_percent;
		_dotValue = specials[attr_special_lv]._dot_value;
	}
}
