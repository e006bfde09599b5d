/// <summary>
/// 角色普通攻击脚本类，该类被绑定到角色模型身上作为角色的普通攻击.
/// 定义了角色普通攻击逻辑和动画播放
/// </summary>
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds one character's normal-attack combo. A step index advances through _attackSequence, and
/// the CurrentPoint getter wraps it back to _startPoint after _currentLvl steps. Per-clip arrays
/// (attack type, particle effect, anchor, follow flag) are indexed by the clip number that the
/// current step maps to, not by the step itself.
/// </summary>
[System.Serializable]

public class AttackBase : IObjectEW
{
    private EW_HIT_DAMAGE_TYPE _baseDamageType;
    private EW_HIT_DEFENCE_TYPE _baseDefenceType;

    //光刃移动材质脚本
    public Material _bladeSlide;
    
    //肉垫移动材质脚本
    public Material _pawSlide;
    
    //至尊打击点数
    public int _maxLvl;
    
    //普通攻击级别
    public int _currentLvl = 3;
    
    //起始点
    public int _startPoint;
    
    //攻击范围
    public float _attackDistance;
    
    //最小攻击距离
    public float _attackDistanceMin;
    
    //最大攻击距离
    public float _attackDistanceMax;
    
    //攻击动作列表
    public string[] _aniClipName;
    
    //播放参数份量
    public float[] _paramsScale;
    
    //攻击招式列表
    public int[] _attackSequence;
    
    //特效列表
    public GameObject[] _particleEffect;
    public Transform[] _particleAnchor;
    public bool[] _particleIsFollowTransform;
    public EW_HIT_TYPE[] _attackType;
    
    //射击范围大小
    public float _fireRange = 0;
    
    //射出变换
    public Transform _fireTransform;
    
    //射击类型
    public EW_HIT_TYPE _fireRangeType;
    
    //获取特效时间
    public float _SpecialEffectTime = 0;

    //子弹成员（每一把武器的子弹 - ID列表）
    public int[] _bulletInfo;
    
    public BulletArray _bulletArray;
    
    //普通攻击伤害点编辑列表
    public DamageSetEnabled[] _damageSetEnabled;
    
    //攻击权重
    public int _attackWeight = 50;
	
	/// <summary>
	/// The raw combo step. NextAni advances it and ResetAllAttack sets it to 0.
	/// CurrentAttackBeRange, CurrentBulletID, AniName and AniCodeIdx read it directly, so they see
	/// an unwrapped value until CurrentPoint has been read.
	/// </summary>
	private int _currentPoint;
	
	[HideInInspector] public int[] _aniCode;
	
	/// <summary>
	/// 获得当前段普通攻击伤害编号.
	/// </summary>
	/// <returns>
	/// 当前攻击的伤害编号.
	/// </returns>
	[HideInInspector] public int DamageSet
    {
        // If the array is missing or the step is out of range, this falls back to
        // damage set 2 (physical).
        get { return (_damageSetEnabled != null && CurrentPoint < _damageSetEnabled.Length && CurrentPoint >= 0) ? _damageSetEnabled[CurrentPoint]._damageSet : 2; }
    }

    //普通攻击阶段
    public int CurrentPoint
    {
        get 
        {
            // Reading this property wraps the step, so the getter changes state. With _currentLvl
            // 3 and _startPoint 1, step 3 becomes 1, and steps run 0,1,2,1,2,… after a reset.
            if (_currentPoint >= _currentLvl)
            {
                _currentPoint = _startPoint;
            }
            return _currentPoint;
        }
    }

    public int StartPoint
    {
        get{ return _startPoint; }
    }

    //是否为远距离攻击
    public bool CurrentAttackBeRange
    {
        // A step is ranged when a bullet array is assigned and that step's bullet ID is zero or
        // more. A negative entry marks a melee step.
        get { return _bulletArray != null && _bulletInfo.Length > 0 && _currentPoint < _bulletInfo.Length && _currentPoint >= 0 && _bulletInfo[_currentPoint] >= 0; }
    }

    //当前子弹编号
    public int CurrentBulletID
    {
        get { return CurrentAttackBeRange ? _bulletInfo[_currentPoint] : -1; }
    }

    public string AniName
    {
        // _attackSequence holds 1-based clip numbers. For example, with the sequence {2,1,3}, step
        // 0 plays _aniClipName[1].
        get { return _aniClipName[_attackSequence[_currentPoint] - 1]; }
    }

    public int AniCodeIdx
    {
        get 
        {
			// A negative step falls back to the first entry of the sequence.
			if (_currentPoint < 0)
			{
				return _attackSequence[0] - 1;
			}
			return _attackSequence[_currentPoint] - 1; 
		}
    }

    public EW_HIT_TYPE CurrentAttackType
    {
        get 
        {
			// An empty or missing array means every clip is treated as a NORMAL hit.
			if (_attackType == null || 0 == _attackType.Length)
			{
                return EW_HIT_TYPE.NORMAL;
			}
			return _attackType[AniCodeIdx]; 
		}
    }
    public GameObject CurrentParticleEffect
    {
        get
        {
            if (_particleEffect == null || _particleEffect.Length == 0)
                return null;
            return _particleEffect[AniCodeIdx];
        }
    }
    public Transform CurrentParticleAnchor
    {
        get
        {
            if (_particleAnchor == null || _particleAnchor.Length == 0)
                return null;
            return _particleAnchor[AniCodeIdx];
        }
    }

    public bool CurrentParticleIsFollowTransform
    {
        get
        {
            if (_particleIsFollowTransform == null || _particleIsFollowTransform.Length == 0)
                return false;
            else
                return _particleIsFollowTransform[AniCodeIdx];
        }
    }
    protected override void Awake()
    {
        base.Awake();
        ObjectType = EW_OBJECT_TYPE.OBJ_ATTACK;
        // The combo length is capped at _maxLvl. For example, _currentLvl 3 with _maxLvl 2 leaves
        // only steps 0 and 1 before the wrap.
        if (_currentLvl > _maxLvl)
        {
            _currentLvl = _maxLvl;
        }
        if (_damageSetEnabled != null)
        {
            // Each damage entry is prepared once here, before DamageSet reads it.
            for (int i = 0; i < _damageSetEnabled.Length; i++)
            {
                _damageSetEnabled[i].UpdateDamageSet();
            }
        }
    }

    /// <summary>
    /// 进入下一招式
    /// </summary>
    /// <returns>
    /// 返回将要播放的招式序列ID
    /// </returns>
	public int NextAni()
    {
		// The step is incremented first and then read through CurrentPoint, so the returned step
		// is already wrapped.
		_currentPoint++;
		return CurrentPoint;
    }

    /// <summary>
    /// 重置攻击
    /// </summary>
	public void ResetAllAttack()
    {
        // A reset returns to 0, not _startPoint. _startPoint is used only when the combo wraps.
        _currentPoint = 0;
    }

    /// <summary>
    /// 初始化需要播放的动作，将动作信息传输给角色动画管理类
    /// </summary>
    /// <returns>
    /// 无返回值.
    /// </returns>
    /// <param name='aniViewer'>
    /// 动画编号表.
    /// </param>
    public void InitStateAni(ref EW_State_code [] stateCode, ref AnimationViewer aniViewer)
	{
		int stateIndex = (int)EW_STATE_LIST.STATE_ATTACK;
		
		// Codes already assigned or cached are reused. Otherwise each clip is looked up once and
		// set to play once.
		if (null != _aniCode && _aniCode.Length > 0)
		{
			stateCode[stateIndex].code = _aniCode;
		}
        else
		{
			_aniCode = new int[(int)_aniClipName.Length];
			for (int i=0; i < _aniCode.Length; ++i)
			{
                _aniCode[i] = aniViewer.GetAniCode(_aniClipName[i]);
				aniViewer.SetAniLoop(_aniCode[i], WrapMode.Once);
			}

			stateCode[stateIndex].code = _aniCode;
		}
	}

    //释放胶囊体伤害
    public void FireCapsuleDamage(Vector3 target, Attacker attacker, List<ActionController> targetPool, EW_OBJECT_TYPE obj)
    {
		// The hit effect time is set on the attacker before the damage is fired, so the hits use
		// it.
		attacker._hitEffectTime = _SpecialEffectTime;
        // The damage origin is chosen in order: this attack's fire transform, then the attacker's
        // skill fire transform, then the attacker itself. The damage covers a full 360 degrees
        // around that origin.
        if (_fireTransform != null)
        {
            AttackRegionSys.FireCapsuleDamage(_fireRange, _fireTransform.position, attacker, targetPool, obj, 360, _fireRangeType);
        }
        else if (attacker._skillFireTransform != null)
        {
            AttackRegionSys.FireCapsuleDamage(_fireRange, attacker._skillFireTransform.position, attacker, targetPool, obj, 360, _fireRangeType);
        }
        else
        {
            AttackRegionSys.FireCapsuleDamage(_fireRange, attacker.transform.position, attacker, targetPool, obj, 360, _fireRangeType);
        }
    }
	
	public void OnHit() {}
}
