/*
 * Runs one fighting actor, player or enemy, as a state machine of coroutines. ButtonAction and
 * StickAction are called by player controls or by an AI through its KeyPress and StickPress hooks.
 * They record which keys are held and ask SetNextState for a new state; SetNextState clears
 * _inState so the running STATE_ coroutine leaves its loop and calls ChangeState to start the next
 * one. Each state subscribes to AnimationViewer events such as attack start and end, attack over,
 * animation over, range damage and bullets, and unsubscribes on exit. Hits arrive through trigger
 * callbacks and network RPCs, pass through CountDamage, CountHurt and ReduceHp, and may force
 * STATE_HURT or STATE_DIE, with most switches kept as bits of _actionSwitchFlag; Awake, then
 * Initialize (from Start or OnNetworkInstance), then Spawn must run in that order before the actor
 * can fight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Shared base for combat actors. Awake sets every instance's ObjectType to OBJ_ENEMY, so any other
/// object type has to be assigned after Awake has run.
/// </summary>
public class ActionController :IObjectEW
{
    /// <summary>
    /// Set in Spawn only when the scene light info enables X-ray and the LOD level is above the
    /// low-device level; later material resets (born end, fire DoT end) use it to choose the X-ray
    /// shader over the default one.
    /// </summary>
    protected bool _isSupportXRay;
    /// <summary>
    /// Forced to false in Awake. When true it turns on the tutorial HP floor in ReduceHp, the
    /// global DamageTotal count, combo resets on being hit and the on-fire material during a fire
    /// DoT.
    /// </summary>
    protected bool _isPlayerSelf;
    /// <summary>
    /// Normalised stick direction from the last StickAction call. UpdateDodge and UpdateSKill steer
    /// toward it by at most 10 degrees per frame.
    /// </summary>
    private Vector3 _stickDirection;
    /// <summary>
    /// Source tag of the most recent damage, written by ReduceHp: an attacker's _id, "bullet" for
    /// blocked-bullet damage or "dot" for damage over time.
    /// </summary>
    protected string _killer;
    
    /// <summary>
    /// Share of recorded damage that player slot index dealt, over the sum of all four slots; only
    /// indices 0 and 1 are accepted, anything else returns 0. Example: slots 30, 10, 0, 0 and index
    /// 0 give 30 / 40 = 0.75.
    /// </summary>
    public float GetDamagePercentFromPlayer(int index)
    {
        if (index < 0 || index > 1)
            return 0;
        float precent = _damageFromPlayer[index] / (_damageFromPlayer[0] + _damageFromPlayer[1] + _damageFromPlayer[2] + _damageFromPlayer[3]);
        Debug.Log("nid: "+index+"   "+_damageFromPlayer[0]+"   "+_damageFromPlayer[1]+"    "+Hit_Params[0]+"    "+precent );
        return precent;
    }
    /// <summary>
    /// Public access to _isPlayerSelf; nothing here stops it from being changed after Awake.
    /// </summary>
    public bool IsPlayerSelf { get { return _isPlayerSelf; } set { _isPlayerSelf = value; } }
    /// <summary>
    /// Exposes _killer, the tag ReduceHp stored for the last hit.
    /// </summary>
    public string Killer { get { return _killer; } set { _killer = value; } }
    /// <summary>
    /// The actor counts as dead once HitPoint drops below 0.01, so 0.005 HP already reads as dead.
    /// </summary>
    public bool IsAlive { get { return HitPoint >= 0.01f; } }
    

    /// <summary>
    /// Seed consumed by _bulletRndPool.Next in CanHaveDotEffect. Spawn draws it for the owning side
    /// and UpdateGeneric overwrites it from the network, so every peer rolls the same DoT results.
    /// </summary>
    public int BulletRandSeed { get { return _bulletRandSeed; } set { _bulletRandSeed = value; } }

    /********************************programmer param************************/
    public Color _rimColor;
    /// <summary>
    /// Passed with _rimColor to the rim-light material setup used for elite actors in Spawn and
    /// STATE_BORN.
    /// </summary>
    public Color _customColor;

    /// <summary>
    /// Damage-set selector for the current hit. AttackStart copies it from the active attack,
    /// skill, dash or charge module, and CountDamage passes the attacker owner's value to
    /// Attacker.CountHit. Revive, born and defence hits write 0xffff here.
    /// </summary>
    public int _damageSet;

    /// <summary>
    /// Summary stats (total HP, rage, damage per hit, armour, critical values) rebuilt by
    /// EquitWeaponAndArmorData for display and logging.
    /// </summary>
    public CharInfo _charInfo;
    /// <summary>
    /// Damage dealt to this actor per player, indexed by PlayerWarrior._NID. DamageFromWho adds to
    /// it only on the owning side, and Spawn zeroes all four slots.
    /// </summary>
    protected float[] _damageFromPlayer = new float[4]; 

    /// <summary>
    /// Local scale captured at the end of Awake, after the model has been built.
    /// </summary>
    protected Vector3 _orginalScale;

    /// <summary>
    /// Bone names resolved into _nodeArray the first time ActiveWeapon runs.
    /// </summary>
    public string[] _nodeArrayName;
    [HideInInspector]
    protected Transform[] _nodeArray;

    /// <summary>
    /// Original parent of the first weapon model moved by ActiveWeapon; it is written only while
    /// still null, so later calls keep the first value.
    /// </summary>
    protected Transform _orgTransform;
    /// <summary>
    /// Weapon type that ActiveWeapon moved when it first recorded _orgTransform.
    /// </summary>
    protected EW_WEAPON_TYPE _changeWeaponType;
    /// <summary>
    /// When true, Awake sets bit 4, which makes ReduceHp discard all damage and makes a dodge cost
    /// no stamina.
    /// </summary>
    public bool _isInSuperNamekianMode;
    
    /// <summary>
    /// Read on the attacker inside the victim's CountHurt to choose between the dual and the heavy
    /// hit slowdown constants.
    /// </summary>
    public bool _useDual;
    /********************************modelprogram drag param************************/
    [HideInInspector]
    public GameObject _model;
    /// <summary>
    /// Child 0 of the instantiated _model prefab, reparented under _modelNode; the AnimationViewer
    /// is added to it and its renderers go to UpdateRender.
    /// </summary>
    [HideInInspector]
    protected Transform _modelInstance;
    [HideInInspector]
    public Transform _modelNode;

    /// <summary>
    /// Backing field for BulletRandSeed; passed by reference so each DoT roll advances it.
    /// </summary>
    protected int _bulletRandSeed;

    /// <summary>
    /// Set by ChangeGameSpeed whenever the time scale is below 100 percent; while true, CountHurt
    /// does not start a hit slowdown on the attacker.
    /// </summary>
    protected bool _inGameTimeScale;            //是否處於慢動作慢動作
    /// <summary>
    /// One trail per entry of _currentWeapon, same index, built in EquitWeaponAndArmorModule.
    /// Entries are null when blade effects are off, which is why every use checks the entry first.
    /// </summary>
    protected BladeSlide[] _weaponTrail;
    protected PawSlide[] _pawTrail;
    //loot
    protected bool _drop;
    /// <summary>
    /// Guard so the death XP reward in Update is paid only once per spawn; Spawn resets it along
    /// with _drop.
    /// </summary>
    protected bool _expIsAdd;
    //common param
    public string _id;
    public string _type;
    /// <summary>
    /// Name label set through SetMonsterName and dismissed in DestroyBindComponents.
    /// </summary>
    private MonsterName _monsterName;
    private EZBloodBar _bloodBar;
    protected Arrow _arrow;

    /// <summary>
    /// Stat array of 39 entries allocated in Initialize and filled by Spawn from the attribute list
    /// plus equipment. The code reads index 0 as maximum HP, 18 as maximum power, 17 as the current
    /// damage scale, 32 as the hit threshold, 4 as a movement multiplier, 2 and 3 as critical
    /// values and 33 as the XP reward.
    /// </summary>
    protected float[] _hit_params;
    protected float[] _hit_params_add;
    protected float _hitPoint = 100;
    protected float _powerPoint = 100;
    protected float _staminaPoint = 100;
    /// <summary>
    /// Defence total accumulated by each Defender.AddToTarget call in EquitWeaponAndArmorData.
    /// </summary>
    protected float _baseDefence;

    /// <summary>
    /// When another actor's controller hits this one during its skill, OnControllerColliderHit
    /// stops that actor's skill movement if this flag is true.
    /// </summary>
    public bool _canBlockHitBack;

    /// <summary>
    /// Normalised movement direction from the stick. UpdateMoveAndRotation moves and turns the
    /// actor along it, and most states zero it on entry so the actor stands still.
    /// </summary>
    protected Vector3 _moveSpeed;

    /// <summary>
    /// HP below which IsInDanger is true; ResetData sets it to 20 percent of maximum HP for players
    /// only, so 1000 HP gives 200.
    /// </summary>
    protected float _dangerousHP;

    /// <summary>
    /// Seconds gathered toward the next stamina tick in Update; once past 1 second, one
    /// StRecoverPerSec is added and the counter restarts at 0.
    /// </summary>
    private float _staminaRecoverTimeInterval = 0;

    /// <summary>
    /// Initialize maps this onto bit 17 in reverse: false sets bit 17. With bit 17 set, AttackOver
    /// continues the combo without waiting for a press.
    /// </summary>
    public bool _canAccetInput;
    //light
    private Transform lightPos;

    //equips
    public AttributeList _attributeList; 
    /// <summary>
    /// Direct reference to the stat array, so callers write stats such as index 17 in place.
    /// </summary>
    public float[] Hit_Params { get { return _hit_params; } }
    public float[] Hit_Params_add { get { return _hit_params_add; } }

    /// <summary>
    /// Compares against index 0; throws if called before Initialize allocates the array.
    /// </summary>
    public bool IsFullHP{ get { return HitPoint >= _hit_params[0]; } }
    public bool IsInDanger { get { return HitPoint < _dangerousHP; } }
    /// <summary>
    /// Returns 0 before Initialize so UI can call it early. Otherwise it is current HP over maximum
    /// HP, for example 250 / 1000 = 0.25.
    /// </summary>
    public float GetHpPercent()
    {
        if(_hit_params == null)
        {
            return 0;
        }
        return _hitPoint / _hit_params[0];
    }
    /// <summary>
    /// The setter writes index 0 directly and leaves current HP unchanged; UpdateGeneric sets this
    /// before HitPoint so the blood bar ratio uses the new maximum.
    /// </summary>
    public float FullHpValue
    {
        get { return _hit_params == null? 0 : _hit_params[0]; }
        set { _hit_params[0] = value; }
    }
    public float FullMpValue{ get { return _hit_params[18]; } }
    /// <summary>
    /// Virtual so subclasses can react to HP changes. This version applies no bounds, so healing
    /// can lift HP past index 0 and damage can push it below zero.
    /// </summary>
    public virtual float HitPoint 
    { 
        get 
        { 
            return _hitPoint;
        }

        set 
        {
            _hitPoint = value;
            if (_bloodBar != null)
            {
                // The blood bar receives a 0 to 1 ratio against maximum HP, not the raw value.
                _bloodBar.ChangeValue(_hitPoint / _hit_params[0]);
                Logger.log(LOG_TYPE.NetworkDebug, "+++ bloodbar = " + _hitPoint);
            }
        }
    }
    public virtual float PowerPoint 
    {
        get { return _powerPoint; }
        set
        {
            _powerPoint = value;
        }
    }

    /// <summary>
    /// Exact float equality with index 18, so the bar only reads full when a value lands exactly on
    /// the maximum.
    /// </summary>
    public bool IsPowerPointFull { get { return _powerPoint == _hit_params[18]; } }

    public virtual float StaminaPoint
    {
        get { return _staminaPoint; }
        set
        {
            _staminaPoint = value;
        }
    }
    
    /********************************state values************************/
    public float _buttonInterval = 0.2f;
    /// <summary>
    /// Copied from the inspector value of _buttonInterval in Awake; SkillOver refills
    /// _buttonInterval from it.
    /// </summary>
    protected float _buttonIntervalMax = 0.2f;
    protected bool _attackIsPress;
    protected bool _defenseIsPress;
    public bool DefenseIsPress
    {
        get { return _defenseIsPress; }
        set { _defenseIsPress = value; }
    }

    protected bool _specialIsPress;
    protected bool _dodgeIsPress;
    protected bool _skillIsPress;
    /// <summary>
    /// Remembers a skill press made while AttackCanSwitch was false; UpdateSKill fires the next
    /// skill step from it once switching opens, and FireSkill clears it.
    /// </summary>
    protected bool _skillPressCache;
    /// <summary>
    /// Same idea for attacks: AttackOver and the STATE_ATTACK loop call NextAttack from it once
    /// switching is allowed, and NextAttack clears it.
    /// </summary>
    protected bool _attackPressCache;
    protected bool _chargeIsPress;
    public bool ChargeIsPress { get { return _chargeIsPress; } }
    protected bool _actionKeyIsPress;
    protected bool _directionKeyIsPress;

    /// <summary>
    /// Whether the current attack, skill, dodge or charge may be interrupted; normally written
    /// through AttackCanSwitch so bit 16 stays in step.
    /// </summary>
    protected bool _attackCanSwitch;
    public EW_HIT_TYPE SkillHitType
    {
        get { return _skillHitType; }
        set { _skillHitType = value; }
    }

    public int CurrentAniCodeIdx
    {
        get { return _currentAniCodeIdx; }
        set { _currentAniCodeIdx = value; }
    }
    
    /// <summary>
    /// Mirrors the value into bit 16 in reverse and then re-applies facing. When switching is
    /// allowed, bit 16 is cleared and UpdateRotation snaps the actor toward _moveSpeed; when
    /// locked, bit 16 set stops both kinds of turning.
    /// </summary>
    public bool AttackCanSwitch 
    { 
        get { return _attackCanSwitch; }
        set
        {
            _attackCanSwitch = value;
            if (!_attackCanSwitch)
            {
                SetActionSwitchFlag(16);
            }
            else
            {
                ClearActionSwitchFlag(16);
            }
            UpdateRotation();
        }
    }
    
    public IObjectEW[] AllEquipments { get { return _equip; } }

    public bool InAttack
    {
        get { return _inAttack; }
        set { _inAttack = value; }
    }

    public EW_HIT_TYPE BeHitType
    {
        get { return _beHitType; }
        set { _beHitType = value; }
    }

    public short DefenseStep
    {
        get { return (short)_defenseBase.DefenseStep; }
        set { _defenseBase.ChangeStep((EW_DEFENCE_ACTION)value); }
    }

    /// <summary>
    /// The setter ignores the assigned value: it bumps the global EW_CONST.ATTACK_ID and stores
    /// that. AttackID++ therefore gives a new id shared by no other actor; with the global at 41,
    /// AttackID++ leaves both the global and _attackID at 42.
    /// </summary>
    public int AttackID
    {
        get { return _attackID; }
        set
        {
            EW_CONST.ATTACK_ID++;
            _attackID = EW_CONST.ATTACK_ID;
        }
    }

    /// <summary>
    /// Raw bitmask of every behaviour switch. UpdateGeneric overwrites it wholesale from network
    /// data for remote players.
    /// </summary>
    public int ActionSwitchFlag
    {
        get { return _actionSwitchFlag; }
        set { _actionSwitchFlag = value; }
    }

    public short CurrentState
    {
        get { return (short)_currentState; }
        set { _currentState = (EW_STATE_LIST)value; }
    }

    /// <summary>
    /// Looks up the animation code for the current state and sub-index in _stateCode, which the
    /// modules filled in InitStateModule.
    /// </summary>
    public int GetAnimationCode()
    {
        return _stateCode[(int)_currentState].code[CurrentAniCodeIdx];
    }

    public int CurrentAttackIdx
    {
        get { return _currentAttackIdx; }
        // Clamped to the range 0 to _allAttack.Length; UpdateGeneric writes it from network data.
        set { _currentAttackIdx = Mathf.Clamp(value, 0, _allAttack.Length); }
    }

    /// <summary>
    /// Indexes _allAttack with the stored index, so it needs InitStateModule to have found at least
    /// one AttackBase.
    /// </summary>
    public AttackBase CurrentAttack { get { return _allAttack[_currentAttackIdx]; } }
    /// <summary>
    /// Always the first SkillBase found in the children; other skill components are only reset,
    /// never fired.
    /// </summary>
    public SkillBase CurrentAttackSkill { get { return _allSkill[0]; } }
    public DefenseBase CurrentDefenseSkill { get { return _defenseBase; } }
    public ChargeBase CurrentChargeSkill { get { return _chargeBase; } }
    public AI AI_NPC { get { return _AI; } }
    public float RunSpeedScale { get { return _runSpeedScale; } }
    public Transform AttackNodeTransform { get { return _attackNodeTransform; } }
    public float AttackOffset
    {
        get { return _attackOffset; }
        set { _attackOffset = value; }
    }

    /****************************************************************/
    protected bool _hurtAniOver;
    /// <summary>
    /// Spawn and STATE_HURT copy this into bit 7; with bit 7 set, CountNewHitType ignores hits
    /// whose type value is 0, so the actor shows no hurt reaction to them.
    /// </summary>
    public bool _noHurtAction;

    /// <summary>
    /// Spawn starts STATE_BORN when true, otherwise STATE_IDLE.
    /// </summary>
    public bool _needBorn;
    public GameObject _bornEffect;

    /// <summary>
    /// Declared for attack layers, but only the two fields below are assigned in this class.
    /// </summary>
    protected int _attackLayer;
    /// <summary>
    /// Layer given to a weapon's hit object in AttackStart so its collider can register hits;
    /// AttackEnd and SkillEnd switch it back to _attackNoneLayer.
    /// </summary>
    protected int _attackColliLayer;
    protected int _attackNoneLayer;

    public GameObject _helm;
    public GameObject _shoulder;
    public GameObject _breast;
    public GameObject _arm;
    public GameObject _leg;
    public GameObject _weapon11;
    public GameObject _weapon12;
    public GameObject _weapon21;
    public GameObject _weapon22;
    public GameObject _weaponSp;

    /// <summary>
    /// Equipment objects indexed by EW_EQUIP_TYPE, ten slots. GetEquipLogic activates or hides them
    /// and EquitWeaponAndArmorModule attaches the active ones.
    /// </summary>
    protected GameObject[] _equiptInstance = new GameObject[10];
    /// <summary>
    /// IObjectEW component of each equipment slot, same index as _equiptInstance;
    /// EquitWeaponAndArmorData reads it to add equipment stats.
    /// </summary>
    protected IObjectEW[] _equip = new IObjectEW[10];

    /// <summary>
    /// Up to ten victims that this actor's FORCE_BACK skill drags along. Filled from the victims'
    /// CountHurt, moved in UpdateHitBackList and emptied when a skill step ends or a new state
    /// begins.
    /// </summary>
    protected ActionController[] _hitBackList = new ActionController[10];

    protected EW_STATE_LIST _currentState = EW_STATE_LIST.STATE_IDLE;
    protected EW_HIT_TYPE _skillHitType;
    [HideInInspector]
    public bool _isHitPlayer;
    protected EW_HIT_TYPE _beHitType;
    protected int _currentAniCodeIdx;
    protected int _currentWeaponSet;
    /// <summary>
    /// Attacker components of the equipped weapons, in equip order. Index 0 is treated as the main
    /// weapon for range damage, particle positions and bullet attack ids.
    /// </summary>
    public ArrayList _currentWeapon;
    protected bool _inAttack;
    protected int _currentAttackIdx;

    /// <summary>
    /// Once STATE_DIE or STATE_DESTORY is accepted, this stops SetNextState from taking further
    /// normal requests; the forced overload ignores it and ResetData clears it.
    /// </summary>
    protected bool _lockStateChange;

    /// <summary>
    /// Id of the last attack this actor issued, set only through AttackID.
    /// </summary>
    protected int _attackID;
    /// <summary>
    /// Id of the last attack taken. CountDamage and the bullet path ignore a second hit carrying
    /// the same id, so one swing or bullet counts once.
    /// </summary>
    protected int _hurtID;

    /// <summary>
    /// Remaining hit threshold. CountHurt subtracts every damage value; while the damage is below
    /// what remains and the hit type value is 0, the hit is absorbed with no hurt state.
    /// </summary>
    protected float _threshold;
    /// <summary>
    /// Full threshold, reloaded from stat index 32 by ResetData and restored in PvP when the actor
    /// leaves charging.
    /// </summary>
    public float _thresholdMax;
    /// <summary>
    /// Threshold used in PvP while this actor is in STATE_CHARGE; swapped in by CountHurt.
    /// </summary>
    public float _chargeThresHoldMax;
    public bool _isSubChargeThreshold;

    /// <summary>
    /// Animation codes for each state, indexed by the integer value of EW_STATE_LIST; each module's
    /// InitStateAni fills its own entries.
    /// </summary>
    public EW_State_code[] _stateCode = new EW_State_code[26];

    /// <summary>
    /// State requested for when the running state loop ends. Each state sets it back to
    /// STATE_THREADHOLD on entry, and SetNextState decides what may replace it.
    /// </summary>
    protected EW_STATE_LIST _nextState;
    /// <summary>
    /// Backing store for the bit switches read by HasActionSwitchFlag.
    /// </summary>
    protected int _actionSwitchFlag;
    /// <summary>
    /// Loop condition of the running STATE_ coroutine. SetNextState and DestoryObject clear it; the
    /// coroutine then exits on its next frame and starts the next state.
    /// </summary>
    protected bool _inState;
    
    /// <summary>
    /// Scales both movement (through UpdateMoveAndRotation) and animation speed; idle sets it to 0
    /// and UpdateRunSpeed recomputes it every run frame.
    /// </summary>
    protected float _runSpeedScale = 1;
    protected float _animationSpeedScale = 1;

    /// <summary>
    /// Every SkillBase under this object; only index 0 fires, but ResetSkillCombo resets them all.
    /// </summary>
    private SkillBase[] _allSkill;
    protected AttackBase[] _allAttack;
    /// <summary>
    /// Seconds of hit immunity left from the current skill step; UpdateSKill counts it down and
    /// clears bit 0 when it reaches zero.
    /// </summary>
    protected float _godTime = 0;
    /// <summary>
    /// While positive, CountDamage and the bullet path ignore hits; Update counts it down and Spawn
    /// resets it.
    /// </summary>
    protected float _reviveTime;
    protected HurtBase _hurtBase;
    protected AI _AI;
    private StateBase _stateBaseAni;
    protected DefenseBase _defenseBase;
    protected DashBase _dashBase;
    protected ReviveBase _reviveBase;
    protected ChargeBase _chargeBase;
    
    protected Gangnum _gangnum;

    protected EW_RUN_STATE _currentRunState;

    /// <summary>
    /// Added straight to the displacement passed to CharController.Move each frame, without a
    /// deltaTime factor. Remote copies get bit 21, which zeroes it except during STATE_HURT and
    /// STATE_BORN.
    /// </summary>
    public Vector3 _gravity = Physics.gravity;

    /// <summary>
    /// Seconds left on the web slowdown; UpdateRunSpeed restores normal speed when it runs out.
    /// </summary>
    private float _inWebTime = 0;
    /// <summary>
    /// Target taken from the AI at Spawn; used for facing and for the enemy crowding logic in
    /// OnControllerColliderHit.
    /// </summary>
    protected Transform _targetTransform;
    /// <summary>
    /// Last sampled absolute local z of the attack_offset node. Movement code moves the actor by
    /// the change since the last sample, so an animated node going from 0.30 to 0.45 moves the
    /// actor 0.15 forward.
    /// </summary>
    protected float _attackOffset;
    protected Transform _attackNodeTransform;

    /// <summary>
    /// Called once with this GameObject by OnDestroyObject and then cleared. Spawn adds
    /// CombatController.ReceiveEnemyDead to it on each spawn.
    /// </summary>
    public Action<GameObject> DeadNotification;

    public CharController _charController;

    protected float _beHitPower;
    protected LootTrigger _lootTrigger;

    public Transform _shadow;
    /// <summary>
    /// Parking spot far above the scene for the shadow when no placement rule applies.
    /// </summary>
    private Vector3 _shadowPosition = new Vector3(0, 100, 0);
    public bool _useRayCastShadow;

    /// <summary>
    /// Upper limit on _runSpeedScale while bit 11 is set by a freeze DoT.
    /// </summary>
    public float _freezeSpeedPercent;
    public float _freezeAniPercent;

    /********************************dot value*****************************/

    protected int[] _dotID = new int[EW_CONST.EW_HIT_DOT_SET.Length];

    
    /// <summary>
    /// Located by name ("Dot") in Awake when the model is built from _model.
    /// </summary>
    [Anchor]
    public Transform _dotTransform;

    /// <summary>
    /// Makes Initialize run only once, whether Start or OnNetworkInstance calls it first.
    /// </summary>
    protected bool _isInitalized = false;
    /// <summary>
    /// Set by BornAniOver. StickAction ignores input until then, and network state updates ignore
    /// enemies that are not yet born.
    /// </summary>
    protected bool _isBornOver = false;

    public bool IsInitalized { get { return _isInitalized; } }
    public bool IsBornOver { get { return _isBornOver; } }
    
    /// <summary>
    /// Active buff effects; Update advances each one every frame and IsBuffEffecting scans it by
    /// type.
    /// </summary>
    [NonSerialized]
    public List<BufferEffect> _selfBufferEffect;

    /// <summary>
    /// Written into Hit_Params[17] before the PvP revive blast hits other players.
    /// </summary>
    protected float _avatar_buff_damange_scale;

    public Transform _bulletHitPoint;

    /// <summary>
    /// Hook for subclasses to supply the effect object, its position and whether it follows the
    /// owner; empty here.
    /// </summary>
    public virtual void BufferEffectSource(ref GameObject sourceEffect, ref Transform bufferPos, ref bool isFollowOwner, EW_BUFFER_TYPE bufferType)
    {
    }

    public virtual void OnAddBuffEffect(BufferEffect bufferEffect)
    {
    }

    public virtual void OnUpdateBuffEffect(EW_BUFFER_TYPE bufferType, float deltaTime)
    {
    }

    public virtual void OnRemoveBuffEffect(EW_BUFFER_TYPE bufferType)
    {
    }

    /// <summary>
    /// Bit test on _actionSwitchFlag; iValue must be 0 to 31. For example, a flag of 65536 (bit 16)
    /// makes HasActionSwitchFlag(16) true.
    /// </summary>
    public bool HasActionSwitchFlag(int iValue)
    {
        return (_actionSwitchFlag & (1 << iValue)) != 0;
    }

    /// <summary>
    /// ORs one bit in; setting a bit that is already set changes nothing.
    /// </summary>
    public void SetActionSwitchFlag(int iValue)
    {
        _actionSwitchFlag |= (1 << iValue);
    }

    public void ClearActionSwitchFlag(int iValue)
    {
        // Clears one bit with an inverted mask and leaves the others alone.
        _actionSwitchFlag &= ~(1 << iValue);
    }

    /// <summary>
    /// Changes the animation only when esl is already the current state, so a late call for another
    /// state is ignored.
    /// </summary>
    public void SetAni(EW_STATE_LIST esl, int codeIdx)
    {
        if (esl == _currentState)
        {
            CurrentAniCodeIdx = codeIdx;
            AniViewer.OnChangeState(_stateCode[(int)esl].code[CurrentAniCodeIdx]);
        }
    }

    private bool _isElite;
    public bool IsElite
    {
        get { return _isElite; }
        set { _isElite = value; }
    }

    private bool _isUseNormalTex;
    public bool IsUseNormalTex
    {
        get { return _isUseNormalTex; }
        set { _isUseNormalTex = value; }
    }
    /// <summary>
    /// True from the end of Spawn until DestoryObject; CountDamage refuses hits while false.
    /// </summary>
    protected bool _isSpawned;

    /// <summary>
    /// Read-only here; no code in this class writes it.
    /// </summary>
    protected float _specialEquipDamageScale;
    protected float _specialEquipDefenseScale;

    public float SpecialEquipDamageScale { get { return _specialEquipDamageScale; } }
    public float SpecialEquipDefenseScale { get { return _specialEquipDefenseScale; } }

    /// <summary>
    /// Lets the skill displacement move the actor. FireSkill and STATE_SKILL set it, and
    /// OnControllerColliderHit clears it on touching an actor whose _canBlockHitBack is true.
    /// </summary>
    private bool _canMoveInskill;
    /// <summary>
    /// Builds the visual model and sets the initial flags before Start; the modules and the stat
    /// array are set up later in Initialize.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Created here, before Spawn, so buff code can add to it immediately.
        _selfBufferEffect = new List<BufferEffect>();

        IsPlayerSelf = false;
        //set common param
        ObjectType = EW_OBJECT_TYPE.OBJ_ENEMY;
        // STATE_THREADHOLD serves as the placeholder for "no request yet" in SetNextState's
        // replacement test.
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        
        //creat model
        _charController = CharController.GetInstance(thisObject);
        // Both a model prefab and a mount node are needed to build the model at runtime; otherwise
        // an AnimationViewer already in the children is used.
        if (_model != null && _modelNode != null)
        {
            GameObject go = (GameObject)Instantiate(_model, thisTransform.position, Quaternion.identity);
            // Only the prefab's first child is kept and moved under _modelNode; the rest of the
            // instantiated object stays where Instantiate put it.
            _modelInstance = go.transform.GetChild(0);
            _modelInstance.transform.parent = _modelNode;

            AnimationViewer tempAniViewer = _modelInstance.gameObject.AddComponent<AnimationViewer>();
            // Particle lists are optional; without a "ParticleListArray" child the viewer gets
            // none, and any code that plays named particles would then have nothing to use.
            Transform tempParticleList = thisTransform.FindChild("ParticleListArray");
            if (tempParticleList != null)
            {
                tempAniViewer._particleListArray = tempParticleList.GetComponent<ParticleListArray>();
            }
            
            // The viewer's owner link lets animation events reach this controller's connected
            // handlers.
            AniViewer = tempAniViewer;
            AniViewer._owner = this;

            _dotTransform = thisTransform.FindChild("Dot");
        }
        else 
        {
            AniViewer = GetComponentInChildren<AnimationViewer>();
            if (AniViewer != null)
            {
                AniViewer._owner = this;
            }
        }
        // Movement code samples this node's local z every frame, so the model must contain a node
        // named "attack_offset".
        _attackNodeTransform = Utils.GetNode("attack_offset", thisObject).transform;
        _attackColliLayer = EW_CONST.LAYER_ENEMY_WEAPON;
        _attackNoneLayer = EW_CONST.LAYER_NONE;

        
        
        _currentWeapon = new ArrayList();

        _lootTrigger = thisObject.GetComponent<LootTrigger>();

        // The inspector value becomes the refill amount; _buttonInterval itself is then counted
        // down by Update.
        _buttonIntervalMax = _buttonInterval;

        // In multiplayer, bit 19 marks networked destruction and bit 20 networked damage. Clients
        // also get bit 18, which keeps InitStateModule from taking an AI, and their character
        // collision is turned off.
        if(NetworkManager.Instance != null && NetworkManager.Instance.IsMultiplayerEnabled)
        {
            SetActionSwitchFlag(19);
            if (!NetworkManager.Instance._isServer)
            {
                SetActionSwitchFlag(18);
                _charController.EnableCollision(false);
            }
            SetActionSwitchFlag(20);
        }

        // Same flag setup for the second network manager, so whichever manager is in multiplayer
        // mode applies it.
        if (VALMELORNetworkManager.UsingVALMELOR && VALMELORNetworkManager.Instance.IsMultiplayerMode)
        {
            SetActionSwitchFlag(19);
            if (!VALMELORNetworkManager.Instance.IsServer)
            {
                SetActionSwitchFlag(18);
                _charController.EnableCollision(false);
            }
            SetActionSwitchFlag(20);
        }

        _charInfo = new CharInfo();
        // Bit 4 makes ReduceHp drop all damage and makes dodging free.
        if (_isInSuperNamekianMode)
        {
            SetActionSwitchFlag(4);
        }
        // Passes the model's renderers on when the model was built here, otherwise null.
        if (_modelInstance != null)
        {
            UpdateRender(_modelInstance.GetComponentsInChildren<Renderer>());
        }
        else 
        {
            UpdateRender(null);
        }
        // -1 marks an empty DoT slot; AddDot looks for these.
        for (int i = 0; i < _dotID.Length;i++)
        {
            _dotID[i] = -1;
        }
        _orginalScale = thisTransform.localScale;
    }

    /// <summary>
    /// A null label is ignored. The label is anchored to a "bloodBarPos" child if there is one.
    /// </summary>
    public void SetMonsterName(MonsterName monsterName)
    {
        if (monsterName != null)
        {
            _monsterName = monsterName;
            Transform anchor = transform.FindChild("bloodBarPos");
            if (anchor != null)
            {
                _monsterName.Anchor = anchor;
            }
        }
    }

    /// <summary>
    /// The arrow gets this transform as the object it tracks.
    /// </summary>
    public void SetArrow(Arrow arrow)
    {
        _arrow = arrow;
        _arrow.Self = transform;
    }

    /// <summary>
    /// The bar is attached and filled only when a "bloodBarPos" child exists; without it, the bar
    /// is stored but left unplaced.
    /// </summary>
    public void SetBloodBar(EZBloodBar bloodBar)
    {
        _bloodBar = bloodBar;
        Transform anchor = transform.FindChild("bloodBarPos");
        if (anchor != null)
        {
            _bloodBar.Anchor = anchor;
            // Ids containing "Boss_d4_dragon" start the bar through SetFullHp; every other actor
            // starts at ratio 1.0.
            if (_id.Contains("Boss_d4_dragon"))
            {
                _bloodBar.SetFullHp();
            }
            else
            {
                _bloodBar.SetValue(1.0f);
            }
        }
    }

    /// <summary>
    /// Collects the behaviour modules from the children and lets each one write its animation codes
    /// into _stateCode through InitStateAni; a module missing from the hierarchy is left null.
    /// Called once from Initialize.
    /// </summary>
    protected void InitStateModule()
    {
        // With a runtime-built model, the clip table comes from the AniClip on _modelNode.
        if (_modelInstance != null)
        {
            if (AniViewer != null)
            {
                AniViewer.RefreshAniInfo(_modelNode.GetComponent<AniClip>());
            }
        }
        else 
        {
            if (AniViewer != null)
            {
                AniViewer.RefreshAniInfo(null);
            }
        }

        // Only the first skill module registers its animations, matching CurrentAttackSkill.
        _allSkill = GetComponentsInChildren<SkillBase>();
        if (_allSkill != null && _allSkill.Length > 0)
        {
            _allSkill[0].InitStateAni(ref _stateCode, ref _aniViewer);
        }

        _allAttack = GetComponentsInChildren<AttackBase>();
        if (_allAttack != null)
        {
            for (int i = 0; i < _allAttack.Length; i++)
            {
                // Every attack module registers, and STATE_ATTACK repeats this for the current one
                // on entry.
                _allAttack[i].InitStateAni(ref _stateCode, ref _aniViewer);
            }
        }

        _hurtBase = GetComponentInChildren<HurtBase>();
        if (_hurtBase != null)
        {
            _hurtBase.InitStateAni(ref _stateCode, ref _aniViewer);
        }

        _stateBaseAni = GetComponentInChildren<StateBase>();
        if (_stateBaseAni != null)
        {
            _stateBaseAni.InitStateAni(ref _stateCode, ref _aniViewer);
        }
        // Network clients (bit 18 set in Awake) get no AI, so they are driven only by sync data.
        if (!HasActionSwitchFlag(18))
        {
            _AI = GetComponentInChildren<AI>();
        }

        _defenseBase = GetComponentInChildren<DefenseBase>();
        if (_defenseBase != null)
        {
            _defenseBase.InitStateAni(ref _stateCode, ref _aniViewer);
        }

        _dashBase = GetComponentInChildren<DashBase>();
        if (_dashBase != null)
        {
            _dashBase.InitStateAni(ref _stateCode, ref _aniViewer);
        }

        _reviveBase = GetComponentInChildren<ReviveBase>();
        if (_reviveBase != null)
        {
            _reviveBase.InitStateAni(ref _stateCode, ref _aniViewer);
        }

        _chargeBase = GetComponentInChildren<ChargeBase>();
        if (_chargeBase != null)
        {
            _chargeBase.InitStateAni(ref _stateCode, ref _aniViewer);
        }

        _gangnum = GetComponentInChildren<Gangnum>();
        if (_gangnum != null)
        {
            _gangnum.InitStateAni(ref _stateCode, ref _aniViewer);
            // The module takes over the network ownership of this actor.
            _gangnum.IsMine = IsMine;
        }
    }

    /// <summary>
    /// Unity start hook; Initialize guards against a second run.
    /// </summary>
    protected override void Start()
    {
        Initialize();
    }

    /// <summary>
    /// One-time setup: allocates the stat arrays, sets the input bit, equips non-players and
    /// gathers the modules. Spawn copies into the arrays made here, so this must run first.
    /// </summary>
    public virtual void Initialize()
    {
        if (_isInitalized)
            return;
        
        // The attribute array copied in Spawn has to hold at least 39 values, because Array.Copy
        // uses this length.
        _hit_params = new float[39];
        _hit_params_add = new float[39];

        // Bit 17 set means the actor does not take press-driven combos: AttackOver advances combos
        // on its own and clears AI presses.
        if (_canAccetInput)
        {
            ClearActionSwitchFlag(17);
        }
        else
        {
            SetActionSwitchFlag(17);
        }

        // Players skip prefab equipment here; they are equipped through EquipAllIds or
        // EquipAllIntance.
        if (ObjectType != EW_OBJECT_TYPE.OBJ_PLAYER)//no need init equip
        {
            InitEquips();
        }

        // Modules are gathered after equipment, so weapon objects already sit under this
        // transform.
        InitStateModule();
        // Remote copies (bit 21 from OnNetworkInstance) get no gravity, since their position comes
        // from the network.
        if (HasActionSwitchFlag(21))
        {
            _gravity = Vector3.zero;
        }
        _isInitalized = true;
    }

    /// <summary>
    /// Refills HP, power and threshold from the current stats; it returns quietly before
    /// Initialize. Spawn calls it after copying attributes and equipment.
    /// </summary>
    public virtual void ResetData() 
    {
        if(_hit_params == null)
        {
            return;
        }
        // Each call multiplies maximum HP again, so it must run once per spawn on freshly copied
        // stats: 1000 HP with a scale of 1.5 becomes 1500.
        if (ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && GameManager.Instance.IsHardMode)
        {
            _hit_params[0] *= CombatController.Instance.HardModeConfData._enemyHpScale;
        }
        
        // Goes through the HitPoint setter so the blood bar also shows full.
        HitPoint = _hit_params[0];
        // Only players get the fixed power maximum, full power and the 20 percent danger line.
        if (ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
        {
            _hit_params[18] = GameManager.Instance.LateGameConst.MPMaxForPlayer;
            _powerPoint = _hit_params[18];
            _dangerousHP = _hit_params[0] * 0.2f;
        }
        // This base version moves every actor to LAYER_ENEMY whatever its ObjectType.
        thisObject.layer = EW_CONST.LAYER_ENEMY;
        _lockStateChange = false;

        // Threshold maximum comes from stat index 32. _threshold is refilled only when a hurt
        // module exists, since only hurt handling uses it.
        _thresholdMax = _hit_params[32];
        if (_hurtBase != null)
        {
            _threshold = _thresholdMax;
            _hurtBase._hitInfo.ThresHoldMax = _thresholdMax;
        }

    }


    /// <summary>
    /// Integer overload so callers that hold a state number can switch state.
    /// </summary>
    protected void ChangeState(int Function)
    {
        ChangeState((EW_STATE_LIST)Function);
    }

    /// <summary>
    /// Starts the coroutine for the requested state. The old state's coroutine calls this as its
    /// last step, so normally one state loop runs at a time. StartCoroutine runs the new state up
    /// to its first yield at once, so code after ChangeState in the old state runs after the new
    /// state's setup.
    /// </summary>
    protected virtual void ChangeState(EW_STATE_LIST Function)
    {
        switch (Function)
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
            case EW_STATE_LIST.STATE_CHARGE:
                StartCoroutine(STATE_CHARGE());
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
            case EW_STATE_LIST.STATE_DODGE:
                StartCoroutine(STATE_DODGE());
                break;

            // States with no case here, such as STATE_RUN_SPECIAL and STATE_DASH, log an error and
            // fall back to idle unless an override handles them.
            default:
                Debug.LogError("miss state function");
                StartCoroutine(STATE_IDLE());
                break;
        }
    }

    /// <summary>
    /// Records a button press or release and, unless bit 14 is set, turns it into a state request
    /// by priority for the current state. The AI also calls it through its KeyPress hook, and the
    /// MAX id with false releases every button at once.
    /// </summary>
    public virtual void ButtonAction(bool isPress, ButtonInput.BUTTONID buttonId)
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
                // Defence and charge presses count only after the player profile has unlocked
                // those skills; otherwise the press is dropped.
                if (GameManager.Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE") == true)
                {
                    _defenseIsPress = isPress;
                }
                break;
            case ButtonInput.BUTTONID.SKILL3:
                if (GameManager.Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE") == true)
                {
                    _chargeIsPress = isPress;
                }
                break;
            case ButtonInput.BUTTONID.SKILL4:
                // Dodge presses count only in PvP.
                if (NetworkManager.Instance.IsPVPEnabled)
                {
                    _dodgeIsPress = isPress;
                }
                break;
            case ButtonInput.BUTTONID.SPECIAL:
                _specialIsPress = isPress;
                break;
            // MAX sets every action key to the same value; states use it with false to drop all
            // held AI presses.
            case ButtonInput.BUTTONID.MAX:
                _attackIsPress = isPress;
                _skillIsPress = isPress;
                _dodgeIsPress = isPress;
                _defenseIsPress = isPress;
                _chargeIsPress = isPress;
                _specialIsPress = isPress;
                break;
        }

        // Bit 14 (the hard freeze) stops any state change from buttons, though the press values
        // above are still stored.
        if (!HasActionSwitchFlag(14))
        {
            switch (_currentState)
            {
                case EW_STATE_LIST.STATE_IDLE:
                case EW_STATE_LIST.STATE_RUN:
                    // From idle or run the priority is special, defence, dodge, skill, charge,
                    // attack; only the first held key is asked for.
                    if (_specialIsPress)
                    {
                        SetNextState(EW_STATE_LIST.STATE_RUN_SPECIAL);
                    }
                    else if (_defenseIsPress)
                    {
                        SetNextState(EW_STATE_LIST.STATE_DEFENCE);
                    }
                    else if (_dodgeIsPress)
                    {
                        SetNextState(EW_STATE_LIST.STATE_DODGE);
                    }
                    else if (_skillIsPress)
                    {
                        SetNextState(EW_STATE_LIST.STATE_SKILL);
                    }
                    else if (_chargeIsPress)
                    {
                        SetNextState(EW_STATE_LIST.STATE_CHARGE);
                    }
                    else if (_attackIsPress)
                    {
                        SetNextState(EW_STATE_LIST.STATE_ATTACK);
                    }
                    break;
                // In skill state a new skill press fires the next skill step in place once
                // switching is allowed, an attack press leaves for attack, and an early skill
                // press is cached for UpdateSKill.
                case EW_STATE_LIST.STATE_SKILL:
                    if (_skillIsPress && AttackCanSwitch)
                    {
                        FireSkill();
                    }
                    else if (_attackIsPress && AttackCanSwitch)
                    {
                        SetNextState(EW_STATE_LIST.STATE_ATTACK);
                    }
                    else if (_skillIsPress)
                    {
                        // The cache makes a press made during a locked step fire as soon as
                        // switching opens.
                        _skillPressCache = true;
                    }
                    break;
                // In attack state a different action leaves the attack and locks switching only if
                // SetNextState accepted it; a repeated attack press continues the combo inside the
                // state.
                case EW_STATE_LIST.STATE_ATTACK:
                    if (_specialIsPress)
                    {
                        if (SetNextState(EW_STATE_LIST.STATE_RUN_SPECIAL))
                        {
                            AttackCanSwitch = false;
                        }
                    }
                    else if (_defenseIsPress)
                    {
                        if (SetNextState(EW_STATE_LIST.STATE_DEFENCE))
                        {
                            AttackCanSwitch = false;
                        }
                    }
                    else if (_dodgeIsPress)
                    {
                        if (SetNextState(EW_STATE_LIST.STATE_DODGE))
                        {
                            AttackCanSwitch = false;
                        }
                    }
                    else if (_skillIsPress)
                    {
                        if (SetNextState(EW_STATE_LIST.STATE_SKILL))
                        {
                            AttackCanSwitch = false;
                        }
                    }
                    else if (_chargeIsPress)
                    {
                        if (SetNextState(EW_STATE_LIST.STATE_CHARGE))
                        {
                            AttackCanSwitch = false;
                        }
                    }
                    else if (_attackIsPress && AttackCanSwitch)
                    {
                        // Combo step in place: lock, play the current attack step's animation and
                        // re-sample the attack node so the new clip's movement starts from zero.
                        AttackCanSwitch = false;
                        CurrentAniCodeIdx = _allAttack[_currentAttackIdx].AniCodeIdx;
                        AniViewer.OnChangeState(_stateCode[(int)_currentState].code[CurrentAniCodeIdx]);
                        //keep skill offset for overboost
                        _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
                    }
                    else if (_attackIsPress)
                    {
                        // An early attack press is kept so AttackOver or the attack loop can
                        // continue the combo later.
                        _attackPressCache = true;

                    }
                    break;
                case EW_STATE_LIST.STATE_DEFENCE:
                    break;
                case EW_STATE_LIST.STATE_CHARGE:
                    // A charge can only be left by buttons once it has been released at charge
                    // level 0; otherwise the charge module keeps control.
                    if (CurrentChargeSkill.CurrentChargeStep == EW_CHARGE_ACTION.RELEASE && CurrentChargeSkill.CurrentChargingLv == 0)
                    {
                        if (_specialIsPress)
                        {
                            SetNextState(EW_STATE_LIST.STATE_RUN_SPECIAL);
                        }
                        else if (_defenseIsPress)
                        {
                            SetNextState(EW_STATE_LIST.STATE_DEFENCE);
                        }
                        else if (_dodgeIsPress)
                        {
                            SetNextState(EW_STATE_LIST.STATE_DODGE);
                        }
                        else if (_skillIsPress)
                        {
                            SetNextState(EW_STATE_LIST.STATE_SKILL);
                        }
                        else if (_attackIsPress)
                        {
                            SetNextState(EW_STATE_LIST.STATE_ATTACK);
                        }
                    }
                    break;
                case EW_STATE_LIST.STATE_DODGE:
                    break;
            }
            // Recomputed after any change so StickAction knows whether an action key is still
            // held.
            _actionKeyIsPress = _attackIsPress || _skillIsPress || _defenseIsPress || _chargeIsPress || _specialIsPress || _dodgeIsPress;
        }
    }

    /// <summary>
    /// Receives the movement stick from controls or the AI's StickPress hook. It stores the
    /// direction and, when no action key is held and bit 14 is clear, moves between idle and run or
    /// cancels a finished action into run.
    /// </summary>
    protected void StickAction(bool isPress, Vector3 dir)
    {
        // Stick input before the born animation finishes is dropped, direction included.
        if (!IsBornOver)
        {
            return;
        }

        // A zero vector stays zero after Normalize, so releasing the stick also clears the
        // steering direction.
        _directionKeyIsPress = isPress;
        _moveSpeed = dir;
        _moveSpeed.Normalize();
        _stickDirection = _moveSpeed;
        _actionKeyIsPress = _attackIsPress || _skillIsPress || _defenseIsPress || _chargeIsPress || _specialIsPress;
        _actionKeyIsPress = _attackIsPress || _skillIsPress || _defenseIsPress || _chargeIsPress || _specialIsPress || _dodgeIsPress;

        // Like ButtonAction, bit 14 stops stick-driven state changes while the direction is still
        // stored.
        if (!HasActionSwitchFlag(14))
        {
            // Any held action key takes priority, so the stick only changes state when no action
            // key is held.
            if (!_actionKeyIsPress)
            {

                switch (_currentState)
                {
                    case EW_STATE_LIST.STATE_IDLE:
                        if (_directionKeyIsPress)
                        {
                            if (SetNextState(EW_STATE_LIST.STATE_RUN))
                            {
                                _directionKeyIsPress = true;
                            }
                        }
                        break;
                    case EW_STATE_LIST.STATE_RUN:
                        if (!_directionKeyIsPress)
                        {
                            SetNextState(EW_STATE_LIST.STATE_IDLE);
                        }
                        break;
                    // Releasing the stick during random running sends the actor to run if the AI
                    // has a target, otherwise to idle; this branch expects an AI to exist.
                    case EW_STATE_LIST.STATE_RUNRANDOM:
                        if (!_directionKeyIsPress)
                        {
                            if (_AI.TargetActor != null)
                            {
                                _directionKeyIsPress = true;
                                SetNextState(EW_STATE_LIST.STATE_RUN);
                            }
                            else
                            {
                                SetNextState(EW_STATE_LIST.STATE_IDLE);
                            }
                        }
                        break;
                    // A stick push ends defence only after the defence module has reached its
                    // RELEASE step.
                    case EW_STATE_LIST.STATE_DEFENCE:
                        if (_directionKeyIsPress)
                        {
                            if (_defenseBase.DefenseStep == EW_DEFENCE_ACTION.RELEASE)
                            {
                                SetNextState(EW_STATE_LIST.STATE_RUN);
                            }
                        }
                        break;
                    case EW_STATE_LIST.STATE_SKILL:
                    case EW_STATE_LIST.STATE_DODGE:
                        if (_directionKeyIsPress)
                        {
                            if (AttackCanSwitch)
                            {
                                SetNextState(EW_STATE_LIST.STATE_RUN);
                                AttackCanSwitch = false;
                            }
                        }
                        break;
                    // Moving out of a switchable attack also advances the attack module's
                    // animation sequence, so the next attack does not repeat the interrupted step.
                    case EW_STATE_LIST.STATE_ATTACK:
                        if (_directionKeyIsPress)
                        {
                            if (AttackCanSwitch)
                            {
                                SetNextState(EW_STATE_LIST.STATE_RUN);
                                AttackCanSwitch = false;
                                _allAttack[_currentAttackIdx].NextAni();
                            }
                        }
                        break;
                    case EW_STATE_LIST.STATE_CHARGE:
                        if (_directionKeyIsPress)
                        {
                            if (AttackCanSwitch)
                            {
                                SetNextState(EW_STATE_LIST.STATE_RUN);
                                AttackCanSwitch = false;
                            }
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Idle loop: clears hit immunity, plays the idle clip, zeroes movement and lets the AI update
    /// each frame until SetNextState ends the loop, then starts the requested state.
    /// </summary>
    protected virtual IEnumerator STATE_IDLE()
    {
        // Bit 0, which makes damage code ignore hits, is cleared on entering idle.
        ClearActionSwitchFlag(0);
        _currentState = EW_STATE_LIST.STATE_IDLE;
        _beHitType = EW_HIT_TYPE.NORMAL;
        int iValue = (int)_currentState;

        CurrentAniCodeIdx = 0;
        if (AniViewer)
        {
            // Network clients do not play idle for enemies flagged with bit 19; the server side
            // drives their animation through RPCs.
            if (VALMELORNetworkManager.UsingVALMELOR)
            {
                if (ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && HasActionSwitchFlag(19) && !VALMELORNetworkManager.Instance.IsServer)
                {
                    //do nothing on client
                }
                else
                {
                    AniViewer.OnChangeState(_stateCode[iValue].code[CurrentAniCodeIdx]);
                }
            }
            else
            {
                if (ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && HasActionSwitchFlag(19) && !NetworkManager.Instance._isServer)
                {
                    //do nothing on client
                }
                else
                {
                    AniViewer.OnChangeState(_stateCode[iValue].code[CurrentAniCodeIdx]);
                }
            }
        }

        _moveSpeed = Vector3.zero;

        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;
        // Idle scales movement to zero; it is set back to 1 when idle ends.
        _runSpeedScale = 0;
        float timeCount = 0;
        if (_AI)
        {
            _AI.EnterIdle(ref timeCount);
            // An AI entering idle releases all its simulated buttons so held presses do not carry
            // over.
            ButtonAction(false, ButtonInput.BUTTONID.MAX);
        }

        while (_inState)
        {
            if (_AI)
            {
                _AI.UpdateIdle(ref timeCount);
                // The AI sees the time before this frame's delta is added.
                timeCount += Time.deltaTime;
            }
            yield return null;
        }
        _runSpeedScale = 1;
        ChangeState(_nextState);
	}

    /// <summary>
    /// Spends dodge stamina and starts the dodge clip with bit 0 set. With too little stamina it
    /// only clears the dodge press and returns false; the animation is left unchanged.
    /// </summary>
    private bool Dodge()
    {
        int iValue = (int)_currentState;
        float pCost;
        // Uses the stamina overload that returns the cost; bits 3 and 4 make the cost 0.
        if (HasEnoughStamina(_currentState, out pCost))
        {
            StaminaPoint -= pCost;
            AttackCanSwitch = false;
            CurrentAniCodeIdx = 0;
            if (AniViewer)
            {
                AniViewer.OnChangeState(_stateCode[iValue].code[CurrentAniCodeIdx]);
            }
            // Bit 0 makes the actor ignore hits for the rest of the dodge; STATE_IDLE and
            // STATE_RUN clear it again.
            SetActionSwitchFlag(0);

            return true;
        }
        _dodgeIsPress = false;
        return false;
    }

    /// <summary>
    /// Dodge state: plays the dodge, locks turning and stick movement through bits 16 and 15, moves
    /// by the animated attack node each frame, and leaves when the animation's end calls
    /// StandAniOver.
    /// </summary>
    protected virtual IEnumerator STATE_DODGE()
    {
        _currentState = EW_STATE_LIST.STATE_DODGE;
        _beHitType = EW_HIT_TYPE.NORMAL;
        
        // Its return value is ignored, so the state runs even when the stamina check failed.
        Dodge();
        // Bit 16 stops the UpdateRotation overloads without beForce and the stick rotation from
        // turning the actor; bit 15 stops stick movement in UpdateMoveAndRotation. UpdateDodge
        // does the moving instead.
        SetActionSwitchFlag(16);
        SetActionSwitchFlag(15);

        _moveSpeed = Vector3.zero;

        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;
        // At the end of the dodge animation, StandAniOver reopens switching and picks the next
        // state from held keys.
        AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, StandAniOver);
        UpdateRotation();
        while (_inState)
        {
            UpdateDodge();
            yield return null;
        }
        // Bits and event link are released before starting the next state, so the next state
        // begins unlocked.
        ClearActionSwitchFlag(16);
        ClearActionSwitchFlag(15);
        AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, StandAniOver);
        ChangeState(_nextState);
    }

    /// <summary>
    /// Turns the actor up to 10 degrees per frame toward the stick while the animated node
    /// advances, then moves it forward by that advance. Shares its steering code with UpdateSKill.
    /// </summary>
    private void UpdateDodge()
    {
        Vector3 dir = thisTransform.forward;
        dir.y = 0;
        // Unsigned angle between facing and stick; the sign comes from judge below.
        float angle = Vector3.Angle(dir, _stickDirection);
        // Forward advance of the attack node since last frame; zero or negative means the clip is
        // not pushing the actor forward.
        float len = Mathf.Abs(_attackNodeTransform.localPosition.z) - _attackOffset;
        // Steering happens only with a stick direction, a real angle and forward motion, so the
        // actor does not spin while standing.
        if (angle > 0 && _stickDirection.sqrMagnitude != 0 && len > 0)
        {

            // Sign of the y part of the cross product of facing and stick. Facing +z with the
            // stick at +x gives 1 * 1 - 0 * 0 = 1, so the actor turns by a positive angle about
            // up, toward +x.
            float judge = dir.z * _stickDirection.x - dir.x * _stickDirection.z;
            // Caps the turn at 10 degrees a frame; a 90 degree stick offset takes nine frames to
            // reach.
            if (angle > 10)
            {
                angle = 10;
            }
            if (judge > 0)
            {
                thisTransform.Rotate(Vector3.up, angle);
            }
            else
            {
                thisTransform.Rotate(Vector3.up, -angle);
            }
        }
        dir = thisTransform.forward;
        dir.Normalize();
        if (len < 0)
        {
            len = 0;
        }
        // A backward node motion is clamped to 0 above, so the actor never slides back here.
        dir *= len;
        _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
        // The vertical part is set to the raw gravity y, which is not scaled by deltaTime, pulling
        // the controller toward the ground each frame.
        dir.y = _gravity.y;
        _charController.Move(dir);
    }
    /********************************common func************************/
    private void GotoNextState(int esl)
    {
        SetNextState((EW_STATE_LIST)esl);
    }

    /// <summary>
    /// Enum wrapper around SetNextState that discards its result.
    /// </summary>
    private void GotoNextState(EW_STATE_LIST esl)
    {
        SetNextState(esl);
    }

    /// <summary>
    /// Recomputes _runSpeedScale each run frame from web, freeze, buff and special bits, later
    /// rules overriding earlier ones, and applies it to animation speed. With no bits set, a 0.2
    /// speed buff and a 0.05 slow give 1 + 0.2 - 0.05 = 1.15.
    /// </summary>
    public void UpdateRunSpeed()
    {
        // When the web timer runs out on this frame, speed is set back to 1 before the other rules
        // apply.
        if (_inWebTime > 0)
        {
            _inWebTime -= Time.deltaTime;
            if (_inWebTime <= 0)
            {
                _runSpeedScale = 1;
            }
        }

        // Bit 11 (freeze slow) only lowers the scale: with the scale at 1 and _freezeSpeedPercent
        // 0.5 it becomes 0.5, and a scale already lower is kept. Otherwise bit 14 stops movement
        // and the normal case resets to 1.
        if (HasActionSwitchFlag(11))
        {
            if (_runSpeedScale > _freezeSpeedPercent)
            {
                _runSpeedScale = _freezeSpeedPercent;
            }
        }
        else if (HasActionSwitchFlag(14))
        {
            _runSpeedScale = 0;
        }
        else if (!HasActionSwitchFlag(14))
        {
            _runSpeedScale = 1f;
        }

        // An active web overrides the freeze and base result with the fixed web speed.
        if (_inWebTime > 0)//in web
        {
            _runSpeedScale = GameManager.Instance.LateGameConst.InWebSpeed;
        }

        // Buff percentages are added on top; bit 26 turns this on.
        if (HasActionSwitchFlag(26))
        {
            float speedadd = BufferEffect.GetBufferEffectPercentValue(this, EW_BUFFER_TYPE.SPEED);
            float speedsub = BufferEffect.GetBufferEffectPercentValue(this, EW_BUFFER_TYPE.SUB_SPEED);
            _runSpeedScale += speedadd - speedsub;
        }

        // Bits 30 and 27 set fixed scales, and bit 27 is checked last, so with both set the result
        // is 0.6.
        if (HasActionSwitchFlag(30))
        {
            _runSpeedScale = 1.3f;
        }
        if (HasActionSwitchFlag(27))
        {
            _runSpeedScale = 0.6f;
        }
        // Animation plays at the same rate as movement so steps match the ground covered.
        AniViewer.SetAniSpeed(_runSpeedScale);
    }

    /// <summary>
    /// Run loop: plays the run clip, resets combos after the button interval runs out, lets the AI
    /// steer, and recomputes speed each frame; movement itself happens in UpdateMoveAndRotation
    /// from Update.
    /// </summary>
    protected virtual IEnumerator STATE_RUN()
    {
        ClearActionSwitchFlag(0);
        _beHitType = EW_HIT_TYPE.NORMAL;
        _currentState = EW_STATE_LIST.STATE_RUN;
        _runSpeedScale = 1;
        // Bit 3 starts the run at 1.5, but UpdateRunSpeed overwrites the scale on the first frame
        // of the loop.
        if (HasActionSwitchFlag(3))
        {
            _runSpeedScale = 1.5f;
        }

        AniViewer.SetAniSpeed(_runSpeedScale);
        _currentRunState = EW_RUN_STATE.NORMAL;
        int iValue = (int)_currentState;

        CurrentAniCodeIdx = 0;
        // AI-driven actors pass an extra true when starting the run clip; player runs use the
        // default call.
        if (AniViewer)
        {
            if (_AI != null)
            {
                AniViewer.OnChangeState(_stateCode[iValue].code[CurrentAniCodeIdx], true);
            }
            else
            {
                AniViewer.OnChangeState(_stateCode[iValue].code[CurrentAniCodeIdx]);
            }
        }

        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;

        // Time allowed before combos reset. With the interval at 0.2, running for 0.2 seconds
        // resets both combo counters; if it has already run out, they reset on the first frame.
        float eventTimeCounter = _buttonInterval;
        if (eventTimeCounter < 0)
        {
            eventTimeCounter = 0.0f;
        }


        //count continuous slash time
        float timeCount = 0;

        if(_AI)
        {
            _AI.EnterRun(ref timeCount);
        }

        // In PvP, range damage events from the run animation are handled as well, for example for
        // bit 27.
        if (NetworkManager.Instance.IsPVPEnabled)
        {
            AniViewer.ConnectFuntion(ref	AniViewer.FireRangeDamage,			FireRangeDamage);
        }

        while (_inState)
        {
            // Counts down only while non-negative, so the reset happens once per run.
            if (eventTimeCounter >= 0)
            {
                eventTimeCounter -= Time.deltaTime;
                if (eventTimeCounter < 0)
                {
                    ResetAttackAndSkillCombo();
                }
            }
            
            if (_AI)
            {
                timeCount += Time.deltaTime;
                _AI.UpdateRun(ref timeCount);
            }

            // Run speed is recomputed every frame so web, freeze and buff changes apply at once.
            UpdateRunSpeed();
            yield return null;
        }

        if (NetworkManager.Instance.IsPVPEnabled)
        {
            AniViewer.DisconnectFuntion(ref	AniViewer.FireRangeDamage,			FireRangeDamage);
        }

        _runSpeedScale = 1;
        AniViewer.SetAniSpeed(_runSpeedScale);
        ChangeState(_nextState);
    }

    /// <summary>
    /// AI-only wandering run: it uses _AI without a null check, and the AI's returned run sub-state
    /// selects which run animation plays.
    /// </summary>
    protected IEnumerator STATE_RUNRANDOM()
    {
        _beHitType = EW_HIT_TYPE.NORMAL;
        _currentState = EW_STATE_LIST.STATE_RUNRANDOM;
        _runSpeedScale = 1;

        _currentRunState = EW_RUN_STATE.NORMAL;
        int iValue = (int)_currentState;

        CurrentAniCodeIdx = 0;
        if (AniViewer)
        {
            AniViewer.OnChangeState(_stateCode[iValue].code[CurrentAniCodeIdx]);
        }

        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;


        // Bit 16 stops the stick from turning the actor while wandering; it is cleared on exit.
        SetActionSwitchFlag(16);

        float eventTimeCounter = _buttonInterval;
        if (eventTimeCounter < 0)
        {
            eventTimeCounter = 0.0f;
        }

        // Time counter starts at 2.1, and EnterRunRandom may change it.
        float timeCount = 2.1f;

        // Any AI-dependent entry state must have an AI here; this line fails without one.
        _AI.EnterRunRandom(ref timeCount);
        _runSpeedScale = 1;
        while (_inState)
        {
            if (eventTimeCounter >= 0)
            {
                eventTimeCounter -= Time.deltaTime;
                if (eventTimeCounter < 0)
                {
                    ResetAttackAndSkillCombo();
                }
            }

            timeCount += Time.deltaTime;

            // The AI returns which run style to show; its integer value doubles as the animation
            // code index for this state.
            EW_RUN_STATE ers = _AI.UpdateRandomRun(ref timeCount);
            // Only switches clip when the style changed and a code exists for it, so unknown
            // styles keep the current clip.
            if (ers != _currentRunState && (int)ers < _stateCode[iValue].code.Length)
            {
                CurrentAniCodeIdx = (int)ers;
                _currentRunState = ers;
                AniViewer.OnChangeState(_stateCode[iValue].code[CurrentAniCodeIdx]);
            }

            UpdateRunSpeed();
            yield return null;
        }
        ClearActionSwitchFlag(16);
        _runSpeedScale = 1;
        AniViewer.SetAniSpeed(1);
        ChangeState(_nextState);
    }

    /// <summary>
    /// Central gate for state changes. Returns true when the request was accepted and the running
    /// state loop was told to end. Dead actors are redirected to STATE_DIE, skill, charge and dodge
    /// need their resources, and once die or destroy is accepted later requests are refused.
    /// </summary>
    public bool SetNextState(EW_STATE_LIST esl)
    {

        // Only logs; the request continues below.
        if (esl == EW_STATE_LIST.STATE_DIE && NetworkManager.Instance.IsPVPEnabled)
        {
            Logger.log(LOG_TYPE.PvPBattle, "ismine " + IsMine + " SetNextState" + esl);
        }

        // A dead actor asking for anything except hurt, die or destroy is sent to die at once and
        // locked, even if the lock was already set.
        if (!IsAlive && esl != EW_STATE_LIST.STATE_HURT && esl != EW_STATE_LIST.STATE_DIE && esl != EW_STATE_LIST.STATE_DESTORY)
        {
            esl = EW_STATE_LIST.STATE_DIE;
            _nextState = esl;
            _inState = false;
            _lockStateChange = true;
            return true;
        }
        
        // A skill request fails, and its press is dropped, when the skill is disabled or has no
        // animation steps.
        if (esl == EW_STATE_LIST.STATE_SKILL)
        {
            if (!CurrentAttackSkill.IsEnabled() || _allSkill[0].AnimSeqCount < 1)
            {
                _skillIsPress = false;
                return false;
            }
        }
        if (esl == EW_STATE_LIST.STATE_CHARGE)
        {
            if (!CurrentChargeSkill.IsEnabled())
            {
                _chargeIsPress = false;
                return false;
            }
        }
        // Uses the strict stamina check, so stamina exactly equal to StCost refuses the dodge here
        // even though Dodge's own >= test would allow it.
        if (esl == EW_STATE_LIST.STATE_DODGE)
        {

            if (!HasEnoughStamina())
            {
                _dodgeIsPress = false;
                return false;
            }
        }
        
        if (esl == EW_STATE_LIST.STATE_DIE)
        {
            _chargeIsPress = false;
        }
        // A locked actor refuses every request here, die included; STATE_DIE already locks, so
        // only the forced overload can move it on.
        if (!_lockStateChange)
        {
            // Accepting die or destroy locks all later normal requests.
            if (esl == EW_STATE_LIST.STATE_DIE || esl == EW_STATE_LIST.STATE_DESTORY)
            {
                _lockStateChange = true;
            }
            // A pending request whose enum value is below 6, or one of the listed interruptible
            // states, can be replaced by anything. Other pending requests can be replaced only by
            // a state with a higher enum value. For example, with an unlisted pending value of 12,
            // a request of value 8 fails and one of 14 succeeds.
            if ((int)_nextState < 6 || _nextState == EW_STATE_LIST.STATE_DEFENCE || _nextState == EW_STATE_LIST.STATE_PROVOCATE || _nextState == EW_STATE_LIST.STATE_RUNRANDOM || _nextState == EW_STATE_LIST.STATE_REVIVE
                || _nextState == EW_STATE_LIST.STATE_RUN_SPECIAL || _nextState == EW_STATE_LIST.STATE_DODGE)
            {
                _nextState = esl;
                _inState = false;
                return true;
            }
            else if ((int)esl > (int)_nextState)
            {
                // The higher-valued request wins, so urgent states replace weaker pending ones.
                _nextState = esl;
                _inState = false;
                return true;

            }
        }
        // Returning false lets callers skip follow-up work such as locking AttackCanSwitch.
        return false;
    }

    /// <summary>
    /// With isForce the request skips every check, the die lock included. STATE_DIE and network
    /// sync use it to reach destroy.
    /// </summary>
    public bool SetNextState(EW_STATE_LIST esl ,bool isForce)
    {
        if (isForce)
        {
            _nextState = esl;
            _inState = false;
            return true;
        }
        else 
        {
            return SetNextState(esl);
        }
        
    }

    /// <summary>
    /// Power over stat index 18; throws before Initialize, since Hit_Params is null then.
    /// </summary>
    public float GetManaPerCent()
    {
        return PowerPoint / Hit_Params[18];
    }

    /// <summary>
    /// Adds a share of maximum power through OnPowerFull: a maximum of 100 and RagePotionPercent
    /// 0.3 add 30.
    /// </summary>
    public void UsePotionAddMana()
    {
        float manaSmall = Hit_Params[18];
        manaSmall *= GameManager.Instance.LateGameConst.RagePotionPercent;
        OnPowerFull(manaSmall);
    }

    public void FullManaPoint()//GM cheat function
    {
        OnPowerFull(Hit_Params[18]);
    }

    /// <summary>
    /// Heals a share of maximum HP, cut to a whole number: 1000 at 0.255 gives 255.
    /// </summary>
    public void UsePotionAddHitPoint()
    {
        float hitPoint = Hit_Params[0];
        hitPoint *= GameManager.Instance.LateGameConst.HpPotionPercent;
        OnCure((int)hitPoint);
    }
    /// <summary>
    /// Heals half of maximum HP through OnCure.
    /// </summary>
    public void FullHitPoint()//GM cheat function
    {
        OnCure(Hit_Params[0] / 2);
    }
    /// <summary>
    /// Fires the current skill step if power allows: pays the rage cost, plays the step's clip,
    /// sets the damage scale and hit immunity time, and re-enables skill movement. It returns
    /// false, and drops the skill press, when power is short.
    /// </summary>
    private bool FireSkill()
    {
        float pCost;
        // Uses _currentState for the cost lookup, so the cost is only paid when called in
        // STATE_SKILL; in any other state the check fails.
        if (HasEnoughPower(_currentState, out pCost))
        {
            PowerPoint -= pCost;
            AttackCanSwitch = false;
            CurrentAniCodeIdx = _allSkill[0].AniCodeIdx;
            AniViewer.OnChangeState(_stateCode[(int)_currentState].code[CurrentAniCodeIdx]);
            Hit_Params[17] = _allSkill[0].CurrentDamageScale;
            // A positive god time is counted down by UpdateSKill, which then clears bit 0.
            _godTime = _allSkill[0].CurrentGodTime;

            // Hit immunity applies outside PvP, and in PvP only when the skill's CurrentPoint is
            // above 1.
            if (_godTime > 0)
            {
                if ((_allSkill[0].CurrentPoint > 1 && NetworkManager.Instance.IsPVPEnabled) || !NetworkManager.Instance.IsPVPEnabled)
                {
                    SetActionSwitchFlag(0);
                }
            }
            // A new step may move again even if the last one was blocked by a collision.
            _canMoveInskill = true;
            _skillPressCache = false;
            return true;
        }
        _skillIsPress = false;
        return false;
    }

    /// <summary>
    /// AttackIsOver handler for skills: releases dragged victims, opens switching and advances the
    /// skill sequence. It fires the next step if the key is still held, or resets the combo when
    /// the sequence ended.
    /// </summary>
    private void SkillOver(int param)
    {
        ClearHitBackList();
        AttackCanSwitch = true;
        // A negative result means the sequence has no further step.
        int nextAni = _allSkill[0].NextAni();

        // End of sequence: clears both the press and the cache so holding the key does not restart
        // the skill at once.
        if (nextAni < 0)
        {
            _skillIsPress = false;
            _skillPressCache = false;
            ResetSkillCombo();
        }
        else if (_skillIsPress)
        {
            FireSkill();
        }

        // Still switchable here means no new step was fired. The button window is refilled and the
        // stick and attack key are re-evaluated so the actor can move or attack right away.
        if (AttackCanSwitch)
        {
            _buttonInterval = _buttonIntervalMax;
            if (_attackIsPress)
            {
                StickAction(_directionKeyIsPress, thisTransform.forward);

                ButtonAction(_attackIsPress, ButtonInput.BUTTONID.ATTACK);
            }
            StickAction(_directionKeyIsPress, thisTransform.forward);
        }
    }

    /// <summary>
    /// AttackIsOver handler for charge: only reopens switching; STATE_CHARGE's module handles the
    /// rest.
    /// </summary>
    private void ChargeSkillOver(int param)
    {
        AttackCanSwitch = true;
    }

    /// <summary>
    /// Resets every skill module's step counter, not just the first one.
    /// </summary>
    protected void ResetSkillCombo()
    {
        if (_allSkill != null)
        {
            for (int i = 0; i < _allSkill.Length; i++)
            {
                _allSkill[i].ResetAllAttack();
            }
        }
    }

    /// <summary>
    /// AnimationOver handler for skill and charge. If switching is open, it chooses the next state
    /// by priority: special, defence, skill, charge, attack, stick run, then idle. Dodge is not
    /// considered here.
    /// </summary>
    private void SkillAniOver(int param)
    {
        // When the clip ends while switching is locked, nothing happens and the state waits for
        // another request.
        if (AttackCanSwitch)
        {
            if (_specialIsPress)
            {
                SetNextState(EW_STATE_LIST.STATE_RUN_SPECIAL);
            }
            else if (_defenseIsPress)
            {
                SetNextState(EW_STATE_LIST.STATE_DEFENCE);
            }
            else if (_skillIsPress)
            {
                SetNextState(EW_STATE_LIST.STATE_SKILL);
            }
            else if (_chargeIsPress)
            {
                SetNextState(EW_STATE_LIST.STATE_CHARGE);
            }
            else if (_attackIsPress)
            {
                SetNextState(EW_STATE_LIST.STATE_ATTACK);
                ResetSkillCombo();
            }
            else if (_directionKeyIsPress)
            {
                if (SetNextState(EW_STATE_LIST.STATE_RUN))
                {
                    _directionKeyIsPress = true;
                    ResetSkillCombo();
                }
            }
            else
            {
                if (SetNextState(EW_STATE_LIST.STATE_IDLE))
                {
                    _skillIsPress = false;
                    ResetSkillCombo();
                }
            }
        }
    }


    /// <summary>
    /// Animation-event range hit. It stamps a fresh attack id on the first weapon and lets the
    /// module for the current state, or the revive blast, apply area damage from this position.
    /// </summary>
    protected   void  FireRangeDamage( int  param )
    {

        // A new global id lets targets hit by an earlier event take this one as well.
        AttackID++;
        Attacker BA = _currentWeapon[0] as Attacker;
        BA._attackID = AttackID;

        // Skill and charge modules compute their own area damage.
        if (_currentState == EW_STATE_LIST.STATE_SKILL)
        {
            _allSkill[0].FireCapsuleDamage(thisTransform.position, BA);
        }
        else if (_currentState == EW_STATE_LIST.STATE_CHARGE)
        {
            _chargeBase.FireCapsuleDamage(thisTransform.position, BA);
        }
        else if (_currentState == EW_STATE_LIST.STATE_ATTACK || _currentState == EW_STATE_LIST.STATE_FLY)
        {
		    // Attack range damage is applied only for AI actors, and only against player
		    // controllers.
		    if(_AI) {
                _allAttack[_currentAttackIdx].FireCapsuleDamage(thisTransform.position, BA, CombatController.Instance.PlayerControllers, EW_OBJECT_TYPE.OBJ_PLAYER);
		    }
        }
        else if (_currentState == EW_STATE_LIST.STATE_REVIVE || HasActionSwitchFlag(27))
        {
            // Revive state or bit 27 fires a full 360 degree blast against enemies using the
            // revive module's radius and hit type.
            AttackRegionSys.FireCapsuleDamage(_reviveBase._damageRaduis, thisTransform.position, BA, CombatController.Instance.Enemys, EW_OBJECT_TYPE.OBJ_ENEMY, 360, _reviveBase._hitType);
            // In PvP the same blast also hits players with damage set 0xffff and the avatar buff
            // damage scale.
            if (NetworkManager.Instance.IsPVPEnabled)
            {
                //reset rage bar scale
                _damageSet = 0xffff;
                Hit_Params[17] = _avatar_buff_damange_scale;
                AttackRegionSys.FireCapsuleDamage(_reviveBase._damageRaduis, thisTransform.position, BA, CombatController.Instance.PlayerControllers,  EW_OBJECT_TYPE.OBJ_PLAYER, 360, _reviveBase._hitType);
            }
        }
        else if (_currentState == EW_STATE_LIST.STATE_DEFENCE)
        {
            _defenseBase.FireCapsuleDamage(BA);
        }
    }

    /********************************skill method*****************************/
    public void FireRangeDamage(float angle, EW_HIT_TYPE eht, float range)
    {
        // Area damage from the first weapon's skill fire point with a caller-chosen angle, hit
        // type and range. Players hit enemies, enemies hit players, and other object types hit
        // nothing.
        AttackID++;
        Attacker BA = _currentWeapon[0] as Attacker;
        BA._attackID = AttackID;

        // The target list is the opposite side of this actor's ObjectType.
        if (ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
        {
            AttackRegionSys.FireCapsuleDamage(range, BA._skillFireTransform.position, BA, CombatController.Instance.Enemys,
                                              EW_OBJECT_TYPE.OBJ_ENEMY, angle, eht);
        }
        else if (ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY)
        {
            AttackRegionSys.FireCapsuleDamage(range, BA._skillFireTransform.position, BA, CombatController.Instance.PlayerControllers,
                                              EW_OBJECT_TYPE.OBJ_PLAYER, angle, eht);
        }
    }

    /// <summary>
    /// Per-frame skill logic: counts down hit immunity, steers toward the stick while the animated
    /// node advances, moves the actor and any dragged victims, and fires a queued skill step when
    /// switching opens.
    /// </summary>
    private void UpdateSKill()
    {
        // When god time runs out, bit 0 is cleared so the actor can be hit again.
        if (_godTime > 0)
        {
            _godTime -= Time.deltaTime;
            if (_godTime <= 0)
            {
                ClearActionSwitchFlag(0);
            }
        }
        Vector3 dir = thisTransform.forward;
        dir.y = 0;
        float angle = Vector3.Angle(dir, _stickDirection);

        // Same node-advance measure as UpdateDodge: only forward clip motion moves or steers the
        // actor.
        float len = Mathf.Abs(_attackNodeTransform.localPosition.z) - _attackOffset;
        if (angle > 0 && _stickDirection.sqrMagnitude != 0 && len > 0)
        {

            float judge = dir.z * _stickDirection.x - dir.x * _stickDirection.z;
            if (angle > 10)
            {
                angle = 10;
            }
            if (judge > 0)
            {
                thisTransform.Rotate(Vector3.up, angle);
            }
            else
            {
                thisTransform.Rotate(Vector3.up, -angle);
            }
        }
        dir = thisTransform.forward;
        dir.Normalize();
        if (len < 0)
        {
            len = 0;
        }
        dir *= len;
        //keep skill offset for overboost
        _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
        dir.y = _gravity.y;


        // FORCE_BACK skills carry every victim in _hitBackList by the same displacement as this
        // actor.
        if (SkillHitType == EW_HIT_TYPE.FORCE_BACK)
        {

            UpdateHitBackList(dir);
        }
        // Cleared when this actor runs into one whose _canBlockHitBack is true, so the skill stops
        // moving for the rest of that step.
        if (_canMoveInskill)
        {
            _charController.Move(dir);
        }

        // A held or cached skill key fires the next step as soon as switching opens.
        if (_skillIsPress || _skillPressCache)
        {
            if (AttackCanSwitch)
            {
                if (FireSkill())
                {
                    _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
                }
            }
        }
    }

    /// <summary>
    /// Disarms every weapon by moving its hit object to the none layer and stops blade trails.
    /// </summary>
    private void SkillEnd(int param)
    {
        _inAttack = false;
        for (int i = 0; i < _currentWeapon.Count; i++)
        {
            Attacker bdh = _currentWeapon[i] as Attacker;
            bdh._hitObject.layer = _attackNoneLayer;
            if (_weaponTrail[i])
            {
                _weaponTrail[i].Emit = false;
            }
        }
    }

    /// <summary>
    /// Skill state: resets attack combos and damage scale, fires the first skill step, hooks the
    /// skill events, and locks immunity and turning bits. Each frame runs UpdateSKill until
    /// SetNextState ends the loop. Needs at least one AttackBase; without one it goes straight back
    /// to idle.
    /// </summary>
    protected virtual IEnumerator STATE_SKILL()
    {
        _beHitType = EW_HIT_TYPE.NORMAL;
        // The AttackBase check guards the attack combo reset below.
        if (_allAttack != null && _allAttack.Length > 0)
        {
            ClearHitBackList();
            // Disarms any weapon left live from the previous state before the skill arms its own.
            AttackEnd(6);
            SkillHitType = EW_HIT_TYPE.NORMAL;
            _godTime = 0;
            _attackIsPress = false;
            ResetAttackCombo();
            _currentState = EW_STATE_LIST.STATE_SKILL;
            UpdateRotation();
            // Written to the field directly, so this first lock neither sets bit 16 nor rotates;
            // the property write further down does both.
            _attackCanSwitch = false;
            int iValue = (int)_currentState;
            //keep skill offset for overboost
            _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
            // Runs before events are hooked. If power is short, the skill state continues without
            // playing a step until a later FireSkill succeeds or input leaves.
            FireSkill();
            AniViewer.ConnectFuntion(ref AniViewer.AnimationOver,				SkillAniOver);
            AniViewer.ConnectFuntion(ref AniViewer.AttackIsOver,				SkillOver);
            AniViewer.ConnectFuntion(ref AniViewer.FireRangeDamage,				FireRangeDamage);
            AniViewer.ConnectFuntion(ref AniViewer.ChangeGameSpeed,				ChangeGameSpeed);
            // Bit 5 lets AttackStart arm the weapons during this state.
            SetActionSwitchFlag(5);
            // Outside PvP, bit 8 makes CountNewHitType keep the current hit type, so the skill
            // cannot be interrupted by hit reactions.
            if (!NetworkManager.Instance.IsPVPEnabled)
            {
            SetActionSwitchFlag(8);
            } 
            SetActionSwitchFlag(16);
            SetActionSwitchFlag(15);
            _moveSpeed = Vector3.zero;

            _nextState = EW_STATE_LIST.STATE_THREADHOLD;
            _inState = true;
            AttackCanSwitch = false;
            _canMoveInskill = true;
            _skillPressCache = false;
            // Runs until SetNextState clears _inState; UpdateSKill itself can fire later steps.
            while (_inState)
            {
                UpdateSKill();
                yield return null;
            }

            // AI skill presses end with the state so the AI does not re-enter at once.
            if (_AI)
            {
                _skillIsPress = false;
            }
            // Releases all state bits, including any immunity left on bit 0, before the next state
            // starts.
            ClearActionSwitchFlag(5);
            ClearActionSwitchFlag(16);
            ClearActionSwitchFlag(15);
            ClearActionSwitchFlag(8);
            ClearActionSwitchFlag(0);

            AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver,				SkillAniOver);
            AniViewer.DisconnectFuntion(ref AniViewer.AttackIsOver,				SkillOver);
            AniViewer.DisconnectFuntion(ref AniViewer.ChangeGameSpeed,				ChangeGameSpeed);
            AniViewer.DisconnectFuntion(ref AniViewer.FireRangeDamage,				FireRangeDamage);

            UpdateRotation();
            SkillEnd(iValue);
            SkillHitType = EW_HIT_TYPE.NORMAL;
            _canMoveInskill = true;
            // Starts the next state. The three calls below run after its setup up to its first
            // yield.
            ChangeState(_nextState);
            ChangeGameSpeed(100);
            AttackEnd(6);
        }
        else
        {
            // Without AttackBase modules the skill state ends at once.
            ChangeState(EW_STATE_LIST.STATE_IDLE);
        }
    }

    /// <summary>
    /// Charge state: resets combos, puts the charge module in PREPARE, hooks skill-style events,
    /// and runs the module's UpdateLogic each frame. Cleanup stops charging effects, camera effect
    /// and loop sound. This state expects a charge module; SetNextState already refuses a charge
    /// when it is missing or disabled.
    /// </summary>
    protected virtual IEnumerator STATE_CHARGE()
    {
        _beHitType = EW_HIT_TYPE.NORMAL;
        // Disarms leftover weapons as STATE_SKILL does.
        AttackEnd(6);
        SkillHitType = EW_HIT_TYPE.NORMAL;
        _godTime = 0;
        ResetAttackCombo();
        _currentState = EW_STATE_LIST.STATE_CHARGE;
        UpdateRotation();
        _attackCanSwitch = false;
        int iValue = (int)_currentState;
        // Charge damage starts at scale 1; the module may raise it.
        Hit_Params[17] = 1;
        _chargeBase.ResetAllAttack();

        // PREPARE begins the charge-up; later steps belong to the charge module.
        _chargeBase.ChangeStep(EW_CHARGE_ACTION.PREPARE);
        AniViewer.ConnectFuntion(ref AniViewer.AnimationOver,				SkillAniOver);
        AniViewer.ConnectFuntion(ref AniViewer.AttackIsOver,				ChargeSkillOver);
        AniViewer.ConnectFuntion(ref AniViewer.FireRangeDamage,				FireRangeDamage);
        AniViewer.ConnectFuntion(ref AniViewer.ChangeGameSpeed,				ChangeGameSpeed);
        SetActionSwitchFlag(5);
        
        // Outside PvP bit 8 ignores all hit reactions; in PvP bit 9 ignores only FORCE_BACK and
        // FORCE_HURT, so other hits can still interrupt the charge.
        if (!NetworkManager.Instance.IsPVPEnabled)
        {
            SetActionSwitchFlag(8);
        }
        else
        {
            // Bit 9 is cleared again in the cleanup below.
            SetActionSwitchFlag(9);
        }
        
        SetActionSwitchFlag(16);
        
        SetActionSwitchFlag(15);
        _moveSpeed = Vector3.zero;

        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;
        AttackCanSwitch = false;
        _canMoveInskill = true;

        // The charge module drives steps and release; the loop ends when something calls
        // SetNextState.
        while (_inState)
        {
            _chargeBase.UpdateLogic();

            yield return null;
        }

        // One extra frame passes before cleanup.
        yield return null;

        _chargeBase.StopAllChargingParticleEffect();

        // Charging effects belong to this state, so they are stopped whichever way the charge
        // ended.
        CameraController.Inst().StopPreserveEffect();
        SoundManager.Instance.StopSoundEffect("charging_loop");

        ClearActionSwitchFlag(5);
        ClearActionSwitchFlag(16);
        ClearActionSwitchFlag(15);
        ClearActionSwitchFlag(8);
        ClearActionSwitchFlag(0);
        ClearActionSwitchFlag(9);
        // Bit 12 is cleared too; UpdateGeneric uses it to stop charge effects on remote copies.
        ClearActionSwitchFlag(12);

        AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, SkillAniOver);
        AniViewer.DisconnectFuntion(ref AniViewer.AttackIsOver, ChargeSkillOver);
        AniViewer.DisconnectFuntion(ref AniViewer.ChangeGameSpeed, ChangeGameSpeed);
        AniViewer.DisconnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);

        UpdateRotation();
        SkillEnd(iValue);
        SkillHitType = EW_HIT_TYPE.NORMAL;
        _canMoveInskill = true;
        // The next state starts before the time scale and weapons are reset below.
        ChangeState(_nextState);
        ChangeGameSpeed(100);
        AttackEnd(6);
    }

    /// <summary>
    /// Animation-event time control, param in percent: 50 gives Time.timeScale 0.5 and marks slow
    /// motion, while 100 or more clears the mark and 120 gives 1.2.
    /// </summary>
    protected   void  ChangeGameSpeed( int  param )
    {
        // Below 100 the slow-motion mark is set, which stops CountHurt from adding a hit slowdown
        // on top.
        if( param < 100 )
        {
            _inGameTimeScale =  true;
            
            _aniViewer.RecoverToNormalSpeed();
        }
        else
            _inGameTimeScale =  false;

        // Integer division is avoided by casting first, so 75 gives 0.75.
        Time.timeScale = (float)param / 100.0f;
    }

    /// <summary>
    /// Animation event for AI actors: param 1 starts per-frame turning toward the target, any other
    /// value stops it. Actors without an AI ignore it.
    /// </summary>
    protected   void  RotateToTarget( int  param )
    {
        if( _AI )
        {
            if( param == 1 )
            {
   			    _AI.SeekEveryFrame	= true;
                _AI.BeginToRotateToTarget();
            }
            else
            {
   			    _AI.SeekEveryFrame	= false;
                _AI.EndToRotateToTarget();
            }
        }
    }

    /// <summary>
    /// AttackIsOver handler for the attack state: opens switching and advances the combo. The next
    /// hit starts at once when bit 17 is set or an attack press or cache exists; then the stick is
    /// re-checked so movement can cancel into run.
    /// </summary>
    protected void AttackOver(int param)
    {
        AttackCanSwitch = true;
        
        // A negative result means the combo has no further step.
        int nextAni = _allAttack[_currentAttackIdx].NextAni();
        // Combo ended or key not held. With a press cached but the key released, this branch keeps
        // the cache when a next step exists, and the attack loop uses it once switching is open.
        if (nextAni < 0 || !_attackIsPress)
        {
        	// Only AI actors with bit 17 clear lose their presses here.
        	if (_AI && HasActionSwitchFlag(17))
            {
                _attackIsPress = false;
                _attackPressCache = false;
            }


            if (nextAni < 0)
            {
                _attackPressCache = false;
            }
        }
        else
        {
            // Before the next hit the AI re-aims at its target.
            if( _AI )
            {
                _AI.BeginToRotateToTarget();
            }

            // Bit 17 chains the next hit with no press needed.
            if (HasActionSwitchFlag(17))
            {
                NextAttack();
            }
            else if (_attackIsPress || _attackPressCache)
            {
                NextAttack();
            }
        }
        // Re-runs the stick logic with facing as the direction, so a held stick can end the
        // attack.
        StickAction(_directionKeyIsPress, thisTransform.forward);
        // Direct backup for the same stick check: if switching is still open, ask for run.
        if (_directionKeyIsPress)
        {
            if (AttackCanSwitch)
            {
                SetNextState(EW_STATE_LIST.STATE_RUN);
                AttackCanSwitch = false;
            }
        }
    }

    /// <summary>
    /// Resets the combo index to the first attack and each attack module's step counter.
    /// </summary>
    protected void ResetAttackCombo()
    {
        _currentAttackIdx = 0;
        if (_allAttack != null)
        {
            for (int i = 0; i < _allAttack.Length; i++)
            {
                _allAttack[i].ResetAllAttack();
            }
        }
    }

    /// <summary>
    /// Skill combo first, then attack combo; no dependency between the two.
    /// </summary>
    protected void ResetAttackAndSkillCombo() 
    {
        ResetSkillCombo();
        ResetAttackCombo();
    }

    /// <summary>
    /// AnimationOver handler for the attack state. If switching is open, the AI chooses the next
    /// state, while non-AI actors go idle; combos reset only when SetNextState accepted the change.
    /// </summary>
    protected void AttackAniOver(int param)
    {
        if (AttackCanSwitch)
        {
            // The hit flag is passed so the AI can react to whether this attack connected.
            if( _AI != null )
            {
                if (SetNextState(_AI.GetNextState(EW_STATE_LIST.STATE_ATTACK, _isHitPlayer)))
                {
                    ResetAttackCombo();
                }
            }
            else
            {
                // Players idle after a finished attack clip; movement or new presses replace that
                // through SetNextState.
                if (SetNextState(EW_STATE_LIST.STATE_IDLE))
                {
                    ResetAttackCombo();
                }
            }
        }
    }

    /// <summary>
    /// Animation event that arms weapons. Param is cast to EW_WEAPON_TYPE and each weapon whose
    /// CanHit accepts it gets the collision layer, a fresh attack id, and the damage set, trails
    /// and hit type of the current state.
    /// </summary>
    protected virtual void AttackStart(int param)
    {
        // Bit 5 is set only by the attack, skill and charge states; outside them _inAttack is left
        // unchanged here.
        if (HasActionSwitchFlag(5))
        {
            _inAttack = true;

            // Debug-only round-trip RPC for measuring delay, sent by the owning side.
            if (NetworkManager.Instance && NetworkManager.Instance._isShowDebugInfo && IsNetworkSyncEnabled && IsMine)
            {
                if (NetworkManager.Instance.IsPhotonEnabled)
                {
                    SendRPC("OnRPCTestDelay", RPCMode.Others);
                }
                else 
                {
                    SendRPC("OnRPCTestDelayUnity", RPCMode.Others);
                }
            }
        }
        // In a tutorial block, an AI attack reports its position so the combat controller can
        // prompt a block.
        if (TutorialManager.Instance && TutorialManager.Instance.IsTutorialBlock && _AI != null)
        {
            CombatController.Instance.TutorialBlockReady(thisTransform.position);
        }
        // The event's int carries a weapon type value here, not a state.
        EW_WEAPON_TYPE ewt = (EW_WEAPON_TYPE)param;
        for (int i = 0; i < _currentWeapon.Count; i++)
        {
            Attacker bdh = _currentWeapon[i] as Attacker;
            // Weapons are armed only while _inAttack is set, so an attack-start event outside an
            // attack state arms nothing.
            if (_inAttack && bdh.CanHit(ewt))
            {
                // Switching to the weapon collision layer is what lets OnTriggerEnter on victims
                // see this weapon.
                bdh._hitObject.layer = _attackColliLayer;
                bdh.InAttack = true;
                // Each weapon gets its own id, so two weapons swinging at once are not merged by
                // the victim's _hurtID check.
                AttackID++;
                bdh._attackID = AttackID;
                switch (_currentState)
                {
                    case EW_STATE_LIST.STATE_IDLE:
                        break;
                    case EW_STATE_LIST.STATE_RUN:
                        break;
                    case EW_STATE_LIST.STATE_ATTACK:
                        // The attack module decides which damage set the weapons use for this hit.
                        _damageSet = _allAttack[_currentAttackIdx].DamageSet;
                        if (_allAttack[_currentAttackIdx]._bladeSlide != null)
                        {
                            if (_weaponTrail[i])
                            {
                                _weaponTrail[i].SetMaterial(_allAttack[_currentAttackIdx]._bladeSlide);
                                _weaponTrail[i].Emit = true;
                            }
                            if (_pawTrail[i])
                            {
                                _pawTrail[i].SetMaterial(_allAttack[_currentAttackIdx]._pawSlide);
                                _pawTrail[i].Enable();
                            }
                        }
                        // Claw trails are set up from _pawSlide even when the attack has no blade
                        // trail.
                        if (_allAttack[_currentAttackIdx]._pawSlide != null)
                        {
                            if (_pawTrail[i])
                            {
                                _pawTrail[i].SetMaterial(_allAttack[_currentAttackIdx]._pawSlide);
                                _pawTrail[i].Enable();
                            }
                        }
                        
                        bdh.HitType = _allAttack[_currentAttackIdx].CurrentAttackType;
                        break;
                    case EW_STATE_LIST.STATE_SKILL:
                        // Skills take their damage set from the first skill module.
                        _damageSet = _allSkill[0].DamageSet;
                        if (_allSkill[0]._bladeSlide != null)
                        {
                            if (_weaponTrail[i])
                            {
                                _weaponTrail[i].SetMaterial(_allSkill[_currentAttackIdx]._bladeSlide);
                                _weaponTrail[i].Emit = true;
                            }
                        }

                        // Extra weapons, neither main nor secondary, get their damage from the
                        // skill module based on the main weapon.
                        if (bdh.WeaponType != EW_WEAPON_TYPE.WEAPON_MAIN && bdh.WeaponType != EW_WEAPON_TYPE.WEAPON_SECONDARY)
                        {
                            _allSkill[0].GetAspDamage(_currentWeapon[0] as Attacker, bdh);
                        }
                        bdh.HitType = SkillHitType;
                        break;
                    // Dash hits also set the damage scale from the dash module.
                    case EW_STATE_LIST.STATE_DASH:
                        _damageSet = _dashBase.DamageSet;
                        Hit_Params[17] = _dashBase._damageScale;
                        if (_dashBase._bladeSlide != null)
                        {
                            if (_weaponTrail[i])
                            {
                                _weaponTrail[i].SetMaterial(_allSkill[_currentAttackIdx]._bladeSlide);
                                _weaponTrail[i].Emit = true;
                            }
                        }
                        if (bdh.WeaponType != EW_WEAPON_TYPE.WEAPON_MAIN && bdh.WeaponType != EW_WEAPON_TYPE.WEAPON_SECONDARY)
                        {
                            _dashBase.GetAspDamage(_currentWeapon[0] as Attacker, bdh);
                        }
                        bdh.HitType = SkillHitType;
                        break;
                    // Revive hits use damage set 0xffff and keep the weapon's previous hit type.
                    case EW_STATE_LIST.STATE_REVIVE:
                        _damageSet = 0xffff;
                        break;
                    case EW_STATE_LIST.STATE_BORN:
                        _damageSet = 0xffff;
                        if (_allAttack[0]._bladeSlide != null)
                        {
                            if (_weaponTrail[i])
                            {
                                _weaponTrail[i].SetMaterial(_allAttack[0]._bladeSlide);
                                _weaponTrail[i].Emit = true;
                            }
                        }
                        bdh.HitType = EW_HIT_TYPE.FORCE_KNOCK;
                        break;
                    // Defence counters: AI actors use the skill hit type, players always
                    // FORCE_KNOCK.
                    case EW_STATE_LIST.STATE_DEFENCE:
                        _damageSet = 0xffff;
                        if (_defenseBase._bladeSlide != null)
                        {
                            if (_weaponTrail[i])
                            {
                                _weaponTrail[i].SetMaterial(_defenseBase._bladeSlide);
                                _weaponTrail[i].Emit = true;
                            }
                        }
                        if (_AI)
                        {
                            bdh.HitType = SkillHitType;
                        }
                        else
                        {
                            bdh.HitType = EW_HIT_TYPE.FORCE_KNOCK;
                        }
                        break;
                    // Charge uses the charge module's damage set and the skill hit type.
                    case EW_STATE_LIST.STATE_CHARGE:
                        _damageSet = _chargeBase.DamageSet;
                        if (_chargeBase._bladeSlide != null)
                        {
                            if (_weaponTrail[i])
                            {
                                _weaponTrail[i].SetMaterial(_chargeBase._bladeSlide);
                                _weaponTrail[i].Emit = true;
                            }
                        }
                        bdh.HitType = SkillHitType;
                        break;
                }
                
            }
        }
    }

    /// <summary>
    /// Animation event that disarms weapons accepted by CanHit for the given type, then recomputes
    /// _inAttack as "any weapon still armed". The defence module is told when its counter has fully
    /// ended.
    /// </summary>
    protected virtual void AttackEnd(int param)
    {
        bool inAttack = false;
        EW_WEAPON_TYPE ewt = (EW_WEAPON_TYPE)param;
        // Weapons that do not match stay armed and keep _inAttack true.
        for (int i = 0; i < _currentWeapon.Count; i++)
        {
            Attacker bdh = _currentWeapon[i] as Attacker;
            // Param 6 is the value the state entry and exit code pass here.
            if (bdh.CanHit(ewt))
            {
                bdh.InAttack = false;
                bdh._hitObject.layer = _attackNoneLayer;
                if (_weaponTrail[i])
                {
                    _weaponTrail[i].Emit = false;
                }
                if (_pawTrail[i])
                {
                    _pawTrail[i].Disable();
                }
            }
            if (bdh.InAttack)
            {
                inAttack = true;
            }
        }
        // _inAttack stays true while any weapon is still live.
        _inAttack = inAttack;
        // Defence is told only after the last armed weapon is disarmed.
        if (_currentState == EW_STATE_LIST.STATE_DEFENCE && !_inAttack)
        {
            _defenseBase.AttackEnd();
        }
    }

    /// <summary>
    /// Plays the current combo step's clip, with the bullet fire event for ranged steps, and
    /// re-samples the attack node. Always returns true.
    /// </summary>
    protected bool NextAttack()
    {
        _attackPressCache = false;

        AttackCanSwitch = false;
        CurrentAniCodeIdx = _allAttack[_currentAttackIdx].AniCodeIdx;
        // Ranged steps pass FIRE_BULLET and the bullet id so FireBullet knows which bullet to fire
        // from the event.
        if (!_allAttack[_currentAttackIdx].CurrentAttackBeRange)
        {
            AniViewer.OnChangeState(_stateCode[(int)_currentState].code[CurrentAniCodeIdx]);
        }
        else
        {
            AniViewer.OnChangeState(_stateCode[(int)_currentState].code[CurrentAniCodeIdx], EW_ANI_EVENT_TYPE.FIRE_BULLET, _allAttack[_currentAttackIdx].CurrentBulletID);
        }
        //keep skill offset for overboost
        _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);

        return true;
    }

    /// <summary>
    /// Attack state: plays the current combo step, hooks attack events, moves the actor by the
    /// animated node each frame and chains hits from presses. On exit it releases AI presses and
    /// can print attack rate statistics. Needs at least one AttackBase, otherwise it returns to
    /// idle.
    /// </summary>
    protected virtual IEnumerator STATE_ATTACK()
    {
        _beHitType = EW_HIT_TYPE.NORMAL;
        // Without attack modules this state ends at once.
        if (_allAttack != null && _allAttack.Length > 0)
        {
            float attackTime = 0;
            // Snapshot of this actor's last id. Ids come from the global counter, so the count
            // printed later also includes ids issued by other actors meanwhile.
            int attackCount = AttackID;
            _currentState = EW_STATE_LIST.STATE_ATTACK;
            // Disarms any weapon still live from the previous state.
            AttackEnd(6);
            UpdateRotation();
            ResetSkillCombo();
            _skillIsPress = false;
            _isHitPlayer = false;

            // Normal attacks start at damage scale 1; skills raise it through FireSkill.
            Hit_Params[17] = 1;
            _attackCanSwitch = false;
            int iValue = (int)_currentState;

            CurrentAniCodeIdx = _allAttack[_currentAttackIdx].AniCodeIdx;

            // Re-registers the current attack module's animation codes before playing them.
            _allAttack[_currentAttackIdx].InitStateAni(ref _stateCode, ref _aniViewer);

            // Ranged steps pass the bullet id through the animation event, as in NextAttack.
            if (!_allAttack[_currentAttackIdx].CurrentAttackBeRange)
            {
                AniViewer.OnChangeState(_stateCode[iValue].code[CurrentAniCodeIdx]);
            }
            else
            {
                AniViewer.OnChangeState(_stateCode[iValue].code[CurrentAniCodeIdx], EW_ANI_EVENT_TYPE.FIRE_BULLET, _allAttack[_currentAttackIdx].CurrentBulletID);
            }

            //keep skill offset for overboost
            _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);

            // Three handlers for this state: clip finished, hit window over, and area damage.
            AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, AttackAniOver);
            AniViewer.ConnectFuntion(ref AniViewer.AttackIsOver, AttackOver);
            AniViewer.ConnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);

            SetActionSwitchFlag(5);
            
            SetActionSwitchFlag(16);
            
            SetActionSwitchFlag(15);
            _moveSpeed = Vector3.zero;

            _nextState = EW_STATE_LIST.STATE_THREADHOLD;

            _inState = true;

            // Lets the AI prepare its per-attack logic before the loop starts.
            if ( _AI )
            {
                _AI.OnEnterState( EW_STATE_LIST.STATE_ATTACK );
            }
            
            float timeCount = 0;
            
            while (_inState)
            {
                attackTime += Time.deltaTime;
                if (_AI)
                {
                    timeCount += Time.deltaTime;
                    _AI.UpdateAttack( ref timeCount, Time.deltaTime );
                }
                
                // Same node-driven movement as the dodge, without steering: forward by the node's
                // advance, never backward.
                Vector3 movement = thisTransform.forward;
                movement.y = 0;
                movement.Normalize();
                // Example: node z moving from 0.2 to 0.5 gives 0.3 forward this frame; moving back
                // to 0.1 gives 0.
                float len = Mathf.Abs(_attackNodeTransform.localPosition.z) - _attackOffset;
                if (len < 0)
                {
                    len = 0;
                }
                movement *= len;
                // Re-sampled every frame so only the change since last frame moves the actor.
                _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
                // Unscaled gravity as the vertical part, as in UpdateDodge.
                movement.y = _gravity.y;
                _charController.Move(movement);

                // Chains the next hit as soon as switching opens while the key is held or cached.
                if (_attackIsPress || _attackPressCache)
                {
                    if (AttackCanSwitch)
                    {
                        NextAttack();
                    }
                }
                yield return null;
            }

            // Bits are cleared before handing over so the next state starts unlocked.
            ClearActionSwitchFlag(5);
            ClearActionSwitchFlag(16);
            ClearActionSwitchFlag(15);

            AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, AttackAniOver);
            AniViewer.DisconnectFuntion(ref AniViewer.AttackIsOver, AttackOver);
            AniViewer.DisconnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);
            // The AI leaves the state and all simulated buttons are released so no press leaks
            // into the next state.
            if (_AI)
            {
                _AI.OnLeaveState(EW_STATE_LIST.STATE_ATTACK);
                ButtonAction(false, ButtonInput.BUTTONID.MAX);
            }

            // Attack rate is ids issued divided by seconds spent in the state.
            if (ConsoleManager.Instance.IsActive)
            {
                ConsoleManager.Instance.OutputToConsole("attack time is " + attackTime.ToString(), EW_OUTPUT_TYPE.DAMAGE);
                ConsoleManager.Instance.OutputToConsole("attack count is " + (AttackID - attackCount).ToString(), EW_OUTPUT_TYPE.DAMAGE);
                ConsoleManager.Instance.OutputToConsole("attack rate is " + ((AttackID - attackCount) / attackTime).ToString(), EW_OUTPUT_TYPE.DAMAGE);
            }
            ChangeGameSpeed(100);
            UpdateRotation();
            // The next state starts before weapons are disarmed and the hit flag is cleared below.
            ChangeState(_nextState);
            // Runs after the next state's setup, so any weapon it armed before its first yield
            // would be disarmed again here.
            AttackEnd(6);
            _isHitPlayer = false;
        }
        else
        {
            ChangeState(EW_STATE_LIST.STATE_IDLE);
        }
    } 

    /// <summary>
    /// AnimationOver handler during hurt; STATE_HURT also sets the flag when all clips are over.
    /// </summary>
    protected   void  HurtAniOver( int  param )
    {
        _hurtAniOver = true;
    }

    /// <summary>
    /// PvP players can dodge out of a hurt once its animation has finished.
    /// </summary>
    private void ConsiderDodgeState()
    {
        if (!_hurtAniOver)
        {
            return;
        }
        // Only players in PvP; other actors wait for the hurt to finish normally.
        if (NetworkManager.Instance.IsPVPEnabled && ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
        {
            if (_dodgeIsPress)
            {
                SetNextState(EW_STATE_LIST.STATE_DODGE);
            }
        }
    }

    //帶入Attribute分發方法，init,不以ID的方式
    public override void Spawn(AttributeList abl, string id)
    {
        // Prepares a fresh life for the actor: copies attribute stats, adds equipment, refills HP
        // and power, hooks animation events and the AI, sets up materials and weapon base damage,
        // then enters born or idle. Needs Initialize to have allocated _hit_params.
        _damageFromPlayer[0] = 0;
        _damageFromPlayer[1] = 0;
        _damageFromPlayer[2] = 0;
        _damageFromPlayer[3] = 0;
        
        // The owning side draws the seed; other peers receive it through UpdateGeneric.
        if (IsMine)
        {
            _bulletRandSeed = CombatController.Instance._bulletRndPool.GetRndPoint();
        }
        
        // Added on every spawn; OnDestroyObject clears the delegate after firing, so one destroy
        // notifies once.
        DeadNotification += CombatController.Instance.ReceiveEnemyDead;
        _reviveTime = 0;
        // Bit 23 keeps the current attribute list even when a new one is passed. A replaced list
        // has its _attribute reference cleared first.
        if (abl != null && !HasActionSwitchFlag(23))
        {
            if (_attributeList != null)
            {
                _attributeList._attribute = null;
                _attributeList = null;
            }
            _attributeList = abl;
        }
        // Loot and XP guards reset so this life can drop again.
        _drop = false;
        _expIsAdd = false;
        // Copies exactly 39 values, so the attribute array must be at least that long and
        // _attributeList must not be null here.
        Array.Copy(_attributeList._attribute, _hit_params, _hit_params.Length);
        
        // Equipment stats are added before ResetData so maximum HP includes armour bonuses.
        EquitWeaponAndArmorData();
        
        // Endless-mode adjustments are applied to the stats before HP is refilled.
        GameManager.Instance.GetCurrentEndlessInfo(Hit_Params);
        // Hard-mode HP scaling inside ResetData happens after equipment, so it scales the full
        // total.
        ResetData();
        
        //common param
        _id = id;

        // Stops any running state coroutine before the new spawn starts its first state.
        StopAllCoroutines();


        ClearActionSwitchFlag(5);

        // These five handlers stay connected for the actor's life and are removed in
        // DestoryObject.
        if (AniViewer != null)
        {
            AniViewer.ConnectFuntion(ref AniViewer.PlayParticleEffect, PlayParticleEffect);
            AniViewer.ConnectFuntion(ref AniViewer.AttackIsStart, AttackStart);
            AniViewer.ConnectFuntion(ref AniViewer.AttackIsEnd, AttackEnd);
            AniViewer.ConnectFuntion(ref AniViewer.RotateToTarget, RotateToTarget);
            AniViewer.ConnectFuntion(ref AniViewer.FireBullet, FireBullet);
        }

        // Bit 7 copies _noHurtAction, which decides whether hits with type value 0 show a hurt
        // reaction.
        if (!_noHurtAction)
        {
            ClearActionSwitchFlag(7);
        }
        else
        {
            SetActionSwitchFlag(7);
        }

        // The AI is given this controller, its attack modules and the dash module, then its
        // KeyPress and StickPress are wired to ButtonAction and StickAction.
        if (_AI)
        {
            _AI.InitThreadManager();
            _targetTransform = _AI.TargetTransform;
            _currentAttackIdx = 0;
            _AI._owner = this;

            // Passed by reference so the AI can sort or change the attack module list.
            _AI.InitAttackModule(ref _allAttack);
            _AI.InitSkillModule(null, _dashBase);
            _AI.RestMinAttackAndSkillID();
            ResetAttackCombo();

            // From here the AI drives this actor through the same input path as a player.
            _AI.ConnectFuntion(ref _AI.KeyPress, ButtonAction);
            _AI.ConnectFuntion(ref _AI.StickPress, StickAction);
        }

        // All DoT slots start empty for the new life.
        for (int i = 0; i < _dotID.Length; i++)
        {
            _dotID[i] = -1;
        }

        //material
        MaterialManager mgr = MaterialManager.Instance;
        // Registers the actor's materials before the lighting setup below.
        MaterialAnimUtil.RegisterActor(mgr, this);

        // The scene light is found on the player object, so enemies spawned with no player present
        // get no light position.
        GameObject player = CombatController.Instance.Player;
        lightPos = null;
        if (player != null)
        {
            lightPos = player.transform.FindChild("Terrain Light");
        }
        // X-ray is turned on only when the scene allows it and the device LOD is above the low-end
        // level.
        if (SceneSettings.g_lightInfo._isXRayEnabled && GameManager.Instance.LodLevel > GameManager.Instance.LateGameConst.LowerDeviceLodLevel)
        {
            _isSupportXRay = true;
        }

        // Elite actors get rim lighting in their custom colours; other actors with IsUseNormalTex
        // set get no lighting setup here.
        if (IsElite)
        {
            MaterialAnimUtil.EnableActorWithRimLight(mgr, thisObject, lightPos, SceneSettings.g_lightInfo, IsUseNormalTex, _rimColor, _customColor, _isSupportXRay);
        }
        else if (!IsUseNormalTex)
        {
            MaterialAnimUtil.EnableActor(mgr, thisObject, lightPos, SceneSettings.g_lightInfo, _isSupportXRay);
        }
        else 
        {

        }
        // Each weapon's base damage is read from the stat index its _baseDamageType names.
        for (int i = 0; i < _currentWeapon.Count; i++)
        {
            Attacker bdh = _currentWeapon[i] as Attacker;
            bdh.BaseValue = Hit_Params[(int)bdh._baseDamageType];
        }
        // Born or idle is the first state of the new life.
        if (_needBorn)
        {
            ChangeState(EW_STATE_LIST.STATE_BORN);
        }
        else
        {
            ChangeState(EW_STATE_LIST.STATE_IDLE);
        }
            
        // Set last, so CountDamage refuses hits until the spawn has fully finished.
        _isSpawned = true;
    }

    /// <summary>
    /// Hurt state: the hurt module turns the hit into push direction, launch speed, slide speed and
    /// a clip. The loop then simulates knock-back, knock-up and dizzy timing, and chooses the next
    /// state (die, destroy, stand, AI choice or input) once the actor has landed and stopped.
    /// </summary>
    protected virtual IEnumerator STATE_HURT()
    {
        _currentState = EW_STATE_LIST.STATE_HURT;
        // Remote copies get gravity back while flying so knock-ups fall; the cleanup zeroes it
        // again.
        if (HasActionSwitchFlag(21))
        {
            _gravity = Physics.gravity;
        }
        int iValue = (int)_currentState;
        // Being hit breaks any attack combo.
        ResetAttackCombo();

        float speedUp = 0;
        bool isOnGround = false;
        float speedBack = 0;

        // Reset so the exit test waits for this hurt's own animation.
        _hurtAniOver = false;

        // The hurt owns movement and facing: stick turning and moving are locked by bits 16 and
        // 15.
        SetActionSwitchFlag(16);
        SetActionSwitchFlag(15);

        AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, HurtAniOver);

        Vector3 speedDirection = Vector3.zero;
        // Without a hurt module the loop is skipped and the actor goes straight to idle.
        if (_hurtBase != null)
        {
            // Fills the push direction, launch speed, slide speed, clip index and updated
            // threshold from the hit info that CountHurt stored.
            _hurtBase.CountHit(Mass, ref speedDirection, ref speedUp, ref speedBack, ref _currentAniCodeIdx, ref _threshold);
            // In dragon levels, non-dragon-normal mode, a FORCE_KNOCK on a player uses a fixed
            // slide speed of 12.
            if (CombatController.Instance.IsDragonLevel() && !CombatController.Instance.DragonNomalEnemy && ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER && _beHitType == EW_HIT_TYPE.FORCE_KNOCK)
            {
                speedBack = 12;
            }
            // Forced facing along the push direction, then turned 180 degrees, so the actor faces
            // where the hit came from.
            UpdateRotation(180f, true, ref speedDirection);
            AniViewer.OnChangeState(_stateCode[iValue].code[_currentAniCodeIdx]);
            _nextState = EW_STATE_LIST.STATE_THREADHOLD;
            _inState = true;
        }
        else
        {
            // No module: idle is requested, and since _inState is still false the loop below does
            // not run.
            _nextState = EW_STATE_LIST.STATE_IDLE;
        }
        bool isKnockUp = false;
        float orgY = thisTransform.position.y;
        Vector3 speedUpDirection = new Vector3(0, speedUp, 0);
        // A positive launch speed starts a knock-up: a 0.1 upward nudge lifts the actor so the
        // ground check fails on the next frame.
        if (speedUp > 0)
        {
            isKnockUp = true;
            _charController.Move(new Vector3(0, 0.1f, 0));
            // During a knock-up bit 0 ignores further hits, except after a parry.
            if (_beHitType != EW_HIT_TYPE.PARRYATT)
            {
                SetActionSwitchFlag(0);
            }
        }
        // Timer for down and dizzy; -1 means no extra wait.
        float timeLast = -1;
        int dizzyPid = -1;
        // FORCE_DOWN also ignores hits (bit 0) and keeps the actor down for the module's down
        // time.
        if (_beHitType == EW_HIT_TYPE.FORCE_DOWN)
        {
            
            SetActionSwitchFlag(0);
            timeLast = _hurtBase != null ? _hurtBase._downTime : -1;
            
        }
        else if (_beHitType == EW_HIT_TYPE.FORCE_UP)
        {
            // FORCE_UP lifts the actor 0.8 units straight away.
            thisTransform.position += new Vector3(0, 0.8f, 0);
        }
        else if (_beHitType == EW_HIT_TYPE.FORCE_DIZZY && _hurtBase != null)
        {
            // Dizzy waits for the module's dizzy time and shows the dizzy particle until the state
            // ends.
            timeLast = _hurtBase._dizzyTime;
            Vector3 pos = _hurtBase.transform.position;
            ParticleManager.Instance.InitPlayer(_hurtBase._dizzyEffect, -1f, ref pos, out dizzyPid);
            ParticleManager.Instance.PlayDirectly(dizzyPid);
        }
        // FORCE_HURT and FORCE_KNOCK last one hit only; lowering to NORMAL lets the next hit's
        // type be compared against NORMAL.
        if (_beHitType == EW_HIT_TYPE.FORCE_HURT || _beHitType == EW_HIT_TYPE.FORCE_KNOCK)
        {
            _beHitType = EW_HIT_TYPE.NORMAL;
        }
        // Runs until landing and the exit test below request a new state.
        while (_inState)
        {
            // Down and dizzy time is spent only while positive.
            if (timeLast > 0)
            {
                timeLast -= Time.deltaTime;
            }
            // Ground branch handles landing and sliding; the air branch handles flight and
            // falling.
            if (_charController.isGrounded())
            {
                // First frame on the ground after a knock-up: hits are allowed again and the
                // landing clip plays, the dead variant if HP is gone.
                if (speedUp > 0 && !isOnGround)
                {
                    ClearActionSwitchFlag(0);
                    isOnGround = true;
                    if (!IsAlive)
                    {
                        _hurtBase.GetDeadAni(ref _currentAniCodeIdx, 2);
                        AniViewer.OnChangeState(_stateCode[iValue].code[_currentAniCodeIdx]);
                    }
                    else
                    {
                        _hurtBase.GetKnockFlyAni(ref _currentAniCodeIdx, 2);
                        AniViewer.OnChangeState(_stateCode[iValue].code[_currentAniCodeIdx]);
                    }
                }
                // Sliding along the ground, reduced each frame.
                if (speedBack > 0)
                {
                    // Knock-ups do not slide after landing.
                    if (isKnockUp)
                    {
                        speedBack = 0;
                    }
                    // Downward push keeps the controller pressed to the ground while sliding.
                    speedUpDirection.y = -1;
                    _charController.SimpleMove(speedDirection * speedBack + speedUpDirection + _gravity);
                    // Deceleration is 5 per second, plus the shortfall below 5: a speed of 3 slows
                    // by 7 per second, so slow slides stop sooner.
                    float reduceSpeed = 5f;
                    if (speedBack < 5f)
                    {
                        reduceSpeed += 5f - speedBack;
                    }
                    speedBack -= reduceSpeed * Time.deltaTime;
                }
                // PvP players may dodge out from the ground once the hurt clip ended.
                ConsiderDodgeState();
            }
            else
            {
                // A plain push while airborne slides with a small fall; with no slide left, only
                // gravity is applied.
                if (!isKnockUp)
                {
                    if (speedBack > 0)
                    {
                        speedUpDirection.y = -1;
                        _charController.Move(speedDirection * speedBack * Time.deltaTime + speedUpDirection * Time.deltaTime);
                        float reduceSpeed = 5f;
                        if (speedBack < 5f)
                        {
                            reduceSpeed += 5f - speedBack;
                        }
                        speedBack -= reduceSpeed * Time.deltaTime;
                    }
                    else
                    {
                        // Unscaled gravity as the whole displacement, pulling the actor down fast.
                        _charController.Move(_gravity);
                    }
                }
                else 
                {
                    // In flight, when the launch clip has finished, the looping air clip (dead or
                    // alive variant) takes over.
                    if (AniViewer.AllOver())
                    {
                        if (!IsAlive)
                        {
                            _hurtBase.GetDeadAni(ref _currentAniCodeIdx, 1);
                            AniViewer.OnChangeState(_stateCode[iValue].code[_currentAniCodeIdx]);
                        }
                        else
                        {
                            _hurtBase.GetKnockFlyAni(ref _currentAniCodeIdx, 1);
                            AniViewer.OnChangeState(_stateCode[iValue].code[_currentAniCodeIdx]);
                        }
                        _hurtAniOver = false;
                    }

                    // Horizontal flight speed fades slowly, by 1 per second, and never goes below
                    // 0.
                    float reduceSpeed = 1;
                    speedBack -= reduceSpeed * Time.deltaTime;
                    if (speedBack < 0)
                    {
                        speedBack = 0;
                    }

                    // Gravity acts twice as hard on the way down as on the way up, and FORCE_UP
                    // uses 3 and 4 times. With gravity -9.81 and a 0.02 s frame, a normal rise
                    // loses 0.196 of upward speed per frame.
                    if (speedUpDirection.y > 0)
                    {
                        if (_beHitType == EW_HIT_TYPE.FORCE_UP)
                        {
                            // FORCE_UP rises briefly and drops quickly.
                            speedUpDirection.y += _gravity.y * Time.deltaTime * 3f;
                        }
                        else 
                        {
                            speedUpDirection.y += _gravity.y * Time.deltaTime;
                        }
                    }
                    else 
                    {
                        if (_beHitType == EW_HIT_TYPE.FORCE_UP)
                        {
                            speedUpDirection.y += _gravity.y * Time.deltaTime * 4f;
                        }
                        else 
                        {
                            speedUpDirection.y += _gravity.y * Time.deltaTime * 2f;
                        }
                    }
                    // Velocity is turned into a displacement by deltaTime here, unlike the ground
                    // branch.
                    _charController.Move(speedUpDirection * Time.deltaTime + speedDirection * speedBack * Time.deltaTime);
                }
            }
            // Any finished clip counts as the hurt animation being over.
            if (AniViewer.AllOver())
            {
                _hurtAniOver = true;
            }
            // Leaving needs the clip done and the timer spent, or, for dizzy, just the timer
            // spent.
            if ((_hurtAniOver && timeLast <= 0) || (_beHitType == EW_HIT_TYPE.FORCE_DIZZY && timeLast <= 0))
            {
                // The actor must also have stopped sliding and be grounded.
                if (speedBack <= 0 && _charController.isGrounded())
                {
                    // A dead actor that was launched goes straight to destroy; otherwise it plays
                    // the die state.
                    if (!IsAlive)
                    {
                        if (isKnockUp)
                        {
                            SetNextState(EW_STATE_LIST.STATE_DESTORY);
                        }
                        else
                        {
                            SetNextState(EW_STATE_LIST.STATE_DIE);
                        }
                    }
                    else if (isKnockUp || _beHitType == EW_HIT_TYPE.FORCE_DOWN)
                    {
                        SetNextState(EW_STATE_LIST.STATE_STAND);
                    }
                    else if (_AI)
                    {
                        SetNextState(_AI.GetNextState(EW_STATE_LIST.STATE_HURT, _isHitPlayer));
                    }
                    else
                    {
                        // Players leave a hurt through held keys, defaulting to idle.
                        ConsiderNextState(EW_STATE_LIST.STATE_IDLE, true);
                    }
                }
            }
            // A fall of more than 50 units below the starting height destroys the actor.
            if (orgY - thisTransform.position.y > 50)
            {
                SetNextState(EW_STATE_LIST.STATE_DESTORY);
            }
            yield return null;
        }
        if (isKnockUp)
        {
            isKnockUp = false;
        }
        // Stopping id -1 is what happens when no dizzy effect was started.
        ParticleManager.Instance.StopParticle(dizzyPid, 0.2f);
        ClearActionSwitchFlag(0);
        ClearActionSwitchFlag(16);
        ClearActionSwitchFlag(15);
        // Bit 7 is restored to match _noHurtAction, because hurt handling may have changed it.
        if (!_noHurtAction)
        {
            ClearActionSwitchFlag(7);
        }
        else
        {
            SetActionSwitchFlag(7);
        }

        // In PvP bit 7 is always cleared after a hurt.
        if (NetworkManager.Instance.IsPVPEnabled)
        {
            ClearActionSwitchFlag(7);
        }
        
        AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, HurtAniOver);
        // Movement direction survives only into run or stand.
        if (_nextState != EW_STATE_LIST.STATE_RUN && _nextState != EW_STATE_LIST.STATE_STAND)
        { 
            _moveSpeed = Vector3.zero;
        }
        // Remote copies lose gravity again after the hurt.
        if (HasActionSwitchFlag(21))
        {
            _gravity = Vector3.zero;
        }
        ChangeState(_nextState);
    }

    /// <summary>
    /// Picks the next state from held keys by priority: special, defence, skill, dodge, charge,
    /// attack, then stick run. If nothing is held and condition is true, defaultState is requested.
    /// Dodge ranks below skill here, unlike ButtonAction.
    /// </summary>
    public virtual void ConsiderNextState(EW_STATE_LIST defaultState, bool condition)
    {
        // Each branch makes one request; if SetNextState refuses it, no lower-priority key is
        // tried.
        if (_specialIsPress)
        {
            SetNextState(EW_STATE_LIST.STATE_RUN_SPECIAL);
        }
        else if (_defenseIsPress)
        {
            SetNextState(EW_STATE_LIST.STATE_DEFENCE);
        }
        else if (_skillIsPress)
        {
            SetNextState(EW_STATE_LIST.STATE_SKILL);
        }
        else if (_dodgeIsPress)
        {
            SetNextState(EW_STATE_LIST.STATE_DODGE);
        }
        else if (_chargeIsPress)
        {
            SetNextState(EW_STATE_LIST.STATE_CHARGE);
        }
        else if (_attackIsPress)
        {
            SetNextState(EW_STATE_LIST.STATE_ATTACK);
        }
        else if (_directionKeyIsPress)
        {
            if (SetNextState(EW_STATE_LIST.STATE_RUN))
            {
                _directionKeyIsPress = true;
            }
        }
        else if (condition)
        {
            // With condition false and no input, no request is made and the current state
            // continues.
            SetNextState(defaultState);
        }
    }

    /// <summary>
    /// AnimationOver handler for stand and dodge: reopens switching and lets held keys or idle
    /// follow.
    /// </summary>
    protected void StandAniOver(int param)
    {
        AttackCanSwitch = true;
        ConsiderNextState(EW_STATE_LIST.STATE_IDLE, true);
    }

    /// <summary>
    /// Get-up state: plays the stand clip and waits; StandAniOver at the end of the clip requests
    /// the next state.
    /// </summary>
    protected virtual IEnumerator STATE_STAND()
    {
        _currentState = EW_STATE_LIST.STATE_STAND;
        _beHitType = EW_HIT_TYPE.NORMAL;
        int iValue = (int)_currentState;

        CurrentAniCodeIdx = 0;
        AniViewer.OnChangeState(_stateCode[iValue].code[CurrentAniCodeIdx]);
        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;

        // Without this end event the stand state would never request a state itself.
        AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, StandAniOver);
        while (_inState)
        {
            yield return null;
        }

        AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, StandAniOver);
        ChangeState(_nextState);
    }

    /// <summary>
    /// Taunt state: when the clip has finished, run is requested every frame until SetNextState
    /// accepts it.
    /// </summary>
    protected virtual IEnumerator STATE_PROVOCATE()
    {
        _currentState = EW_STATE_LIST.STATE_PROVOCATE;
        _beHitType = EW_HIT_TYPE.NORMAL;
        int iValue = (int)_currentState;

        CurrentAniCodeIdx = 0;
        AniViewer.OnChangeState(_stateCode[iValue].code[CurrentAniCodeIdx]);

        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;
        while (_inState)
        {
            // Asking every frame is harmless: after the first acceptance _inState is false and the
            // loop ends.
            if (AniViewer.AllOver())
            {
                SetNextState(EW_STATE_LIST.STATE_RUN);
            }
            yield return null;
        }
        ChangeState(_nextState);
    }

    /// <summary>
    /// AnimationOver handler for born: AI actors and networked enemies (bit 20) run, others go
    /// idle. It marks the birth finished, which lets StickAction and network updates apply.
    /// </summary>
    public virtual void BornAniOver(int param)
    {
        // AI actors go straight to running at their target.
        if (_AI)
        {
            SetNextState(EW_STATE_LIST.STATE_RUN);
        }
        else if (HasActionSwitchFlag(20) && ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY)
        {
            // Networked enemies without a local AI also run.
            SetNextState(EW_STATE_LIST.STATE_RUN);
        }
        else
        {
            SetNextState(EW_STATE_LIST.STATE_IDLE);
        }
        // Set even if SetNextState refused the request.
        _isBornOver = true;
    }

    /// <summary>
    /// Turns 20 percent of the way toward the target per call in the horizontal plane; a zero
    /// offset is skipped.
    /// </summary>
    public void FaceToTargetSmooth()
    {
        if (_targetTransform != null)
        {
            Vector3 direction = _targetTransform.position - thisTransform.position;
            direction.y = 0;
            direction.Normalize();
            // A target straight above or below normalises to zero and fails this check, so the
            // actor does not turn.
            if (direction.sqrMagnitude > 0.9f)
            {
                // The rotation that takes +z onto the target direction, that is, a facing toward
                // the target.
                Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, direction);
                // A fixed factor of 0.2 per call; called each frame it closes most of the gap in
                // about ten frames (0.8 to the tenth is about 0.11 left).
                rotation = Quaternion.Slerp(thisTransform.rotation, rotation, 0.2f);
                thisTransform.rotation = rotation;
            }
        }
    }

    /// <summary>
    /// Snaps facing to the target at once, including any height difference, so the actor can tilt.
    /// </summary>
    public void FaceToTarget()
    {
        if (_targetTransform != null)
        {
            // With the actor exactly on the target, the forward vector would be zero.
            thisTransform.forward = _targetTransform.position - thisTransform.position;
        }
    }

    /// <summary>
    /// Hook called once when the born actor first touches the ground; empty here.
    /// </summary>
    public virtual void HandleBorn()
    {
    }

    /// <summary>
    /// Birth state: plays the born clip with X-ray off and hits ignored (bit 0). On first ground
    /// contact it shows the born effect, faces the target and calls HandleBorn. When the clip
    /// finishes it moves to run or idle, then restores the materials with the X-ray setting.
    /// </summary>
    protected virtual IEnumerator STATE_BORN()
    {
        // X-ray is passed as false during birth and restored at the end.
        if (IsElite)
        {
            MaterialAnimUtil.EnableActorWithRimLight(MaterialManager.Instance, thisObject, lightPos, SceneSettings.g_lightInfo, IsUseNormalTex, _rimColor, _customColor, false);
        }
        else if (!IsUseNormalTex)
        {
            MaterialAnimUtil.EnableActor(MaterialManager.Instance, thisObject, lightPos, SceneSettings.g_lightInfo, false);
        }
        _currentState = EW_STATE_LIST.STATE_BORN;
        // Remote copies get gravity during birth so they land.
        if (HasActionSwitchFlag(21))
        {
            _gravity = Physics.gravity;
        }
        int iValue = (int)_currentState;
        CurrentAniCodeIdx = 0;
        // Born plays with extra arguments true and 1, as the die clip in HandleDie does.
        AniViewer.OnChangeState(_stateCode[iValue].code[CurrentAniCodeIdx], true, 1);
        // Any freeze left from an earlier life is cleared.
        ClearActionSwitchFlag(14);
        ClearActionSwitchFlag(11);
        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;
        bool showBornEffect = false;
        // Hits are ignored until birth ends.
        SetActionSwitchFlag(0);
        AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, BornAniOver);
        AniViewer.ConnectFuntion(ref AniViewer.ChangeGameSpeed, ChangeGameSpeed);

        int pid = -1;
        while (_inState)
        {
            // Runs once, on the first grounded frame.
            if (_charController.isGrounded() && !showBornEffect)
            {
                Vector3 pos = thisTransform.position;
                ParticleManager.Instance.InitPlayer(_bornEffect, -1f, ref pos, out pid);
                ParticleManager.Instance.PlayDirectly(pid);
                showBornEffect = true;
                FaceToTarget();
                HandleBorn();
            }
            // Backup for BornAniOver: after the clip, AI actors run and owned networked actors
            // idle.
            if (AniViewer.AllOver())
            {
                if (_AI)
                {
                    SetNextState(EW_STATE_LIST.STATE_RUN);
                }
                else if (HasActionSwitchFlag(20) && IsMine)
                {
                    SetNextState(EW_STATE_LIST.STATE_IDLE);
                }
            }
            yield return null;
        }
        AniViewer.DisconnectFuntion(ref AniViewer.ChangeGameSpeed, ChangeGameSpeed);
        AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, BornAniOver);
        // Time scale back to normal even if a born event slowed it.
        ChangeGameSpeed(100);
        ClearActionSwitchFlag(0);
        // Remote copies lose gravity again.
        if (HasActionSwitchFlag(21))
        {
            _gravity = Vector3.zero;
        }
        // The X-ray shader is set first; the lighting calls below then apply the X-ray flag.
        MaterialManager.Instance.SetMaterial(thisObject, EWShaderType.EWShaderType_XRay);
        if (IsElite)
        {
            MaterialAnimUtil.EnableActorWithRimLight(MaterialManager.Instance, thisObject, lightPos, SceneSettings.g_lightInfo, IsUseNormalTex, _rimColor, _customColor, _isSupportXRay);
        }
        else if (!IsUseNormalTex)
        {
            MaterialAnimUtil.EnableActor(MaterialManager.Instance, thisObject, lightPos, SceneSettings.g_lightInfo, _isSupportXRay);
        }
        // Starts whichever state born or BornAniOver requested.
        ChangeState(_nextState);
    }

    protected virtual IEnumerator STATE_REVIVE()
    {
        return null;
    }

    /// <summary>
    /// Die state: reports the kill, runs HandleDie, then waits for all clips to finish, or for a
    /// missing viewer, and forces destroy.
    /// </summary>
    protected virtual IEnumerator STATE_DIE()
    {
        // Reported on entry, whatever the actor type.
        CombatController.Instance.onReceiveEnemyKilled();
        _beHitType = EW_HIT_TYPE.NORMAL;
        HandleDie();
        _inState = true;
        while (_inState)
        {
            // The forced request skips the lock that dying set.
            if (AniViewer == null || AniViewer.AllOver())
            {
                // Requested every frame until the loop ends on its next check.
                SetNextState(EW_STATE_LIST.STATE_DESTORY, true);
            }
            yield return null;
        }
        ChangeState(_nextState);
    }

    /// <summary>
    /// Marks the actor dead: die layer, combos reset, die clip, DoTs released, blood bar told, and
    /// a kill message shown for bosses. Also used by overriding death states.
    /// </summary>
    protected virtual void HandleDie()
    {
        _currentState = EW_STATE_LIST.STATE_DIE;
        // The die layer keeps dead actors apart from live collisions.
        thisObject.layer = EW_CONST.LAYER_DIE;
        int iValue = (int)_currentState;

        ResetAttackAndSkillCombo();
        
        _moveSpeed = Vector3.zero;
        
        CurrentAniCodeIdx = 0;
        
        if(AniViewer)
        {
            AniViewer.OnChangeState(_stateCode[iValue].code[CurrentAniCodeIdx], true, 1);
        }
        
        _inState = true;
        
        _moveSpeed = Vector3.zero;

        // Every DoT handle is released and emptied so no damage ticks after death.
        for (int i = 0; i < _dotID.Length; i++)
        {
            DotManager.Instance.Release(_dotID[i]);
            _dotID[i] = -1;
        }

        // The bar is told separately from the HP setter.
        if (_bloodBar != null)
        {
            _bloodBar.OwnerDie();
        }

        // An empty message means no announcement.
        string message = string.Empty;
        if (_type.Equals("chest"))
        {
        }
        else if (_type.Equals("boss"))
        {
            message = "IDS_KILL_BOSS";
        }
        else if (_type.Equals("special"))
        {
            // Special enemies announce only in endless levels that are not dragon levels.
            if (GameManager.Instance.IsEndlessLevel())
            {
                if (!CombatController.Instance.IsDragonLevel())
                {
                    message = "IDS_KILL_BOSS";
                }
            }
        }
        if (message.Length > 0)
        {
            MessageController.Instance.ShowMessageNoName(MessageController.Instance.SHOW_INTERVAL, true, message, null);
        }
    }

    /// <summary>
    /// Checks whether power covers the action's cost and returns the cost through pCost. It handles
    /// the skill cost and, in PvP, the defence prepare cost; bits 13 or 3 make either free. Any
    /// other state, or too little power, gives false with a cost of 0.
    /// </summary>
    public bool HasEnoughPower(EW_STATE_LIST esl, out float pCost)
    {
        // Example: power 20 against a rage cost of 25 returns false and pCost ends as 0.
        if (esl == EW_STATE_LIST.STATE_SKILL)
        {
            pCost = CurrentAttackSkill.CurrentRageCost;
            // Free casting keeps the check but with a cost of 0, so it always passes.
            if (HasActionSwitchFlag(13) || HasActionSwitchFlag(3))
            {
                pCost = 0;
            }
            if (PowerPoint >= pCost)
            {
                return true;
            }
        }

        else if (esl == EW_STATE_LIST.STATE_DEFENCE && NetworkManager.Instance.IsPVPEnabled)
        {
            // In PvP the defence module is cast to WarriorDefense to read its prepare cost, so it
            // must be that type.
            pCost = ((WarriorDefense)CurrentDefenseSkill).CurrentRagePrepareCostPvP;
            if (HasActionSwitchFlag(13) || HasActionSwitchFlag(3))
            {
                pCost = 0;
            }
            if (PowerPoint >= pCost)
            {
                return true;
            }
        }
        // Failure always reports a cost of 0.
        pCost = 0;
        return false;
    }

    /// <summary>
    /// Strict comparison: stamina must be above StCost, not equal to it.
    /// </summary>
    public bool HasEnoughStamina()
    {
        return StaminaPoint > GameManager.Instance.LateGameConst.StCost;
    }

    /// <summary>
    /// Stamina check for dodge with cost output; uses &gt;= and bits 3 or 4 make it free. Other
    /// states report false with cost 0.
    /// </summary>
    public bool HasEnoughStamina(EW_STATE_LIST esl, out float pCost)
    {
        if (esl == EW_STATE_LIST.STATE_DODGE)
        {
            pCost = GameManager.Instance.LateGameConst.StCost;

            // Bit 4 is the one Awake sets for _isInSuperNamekianMode.
            if (HasActionSwitchFlag(3) || HasActionSwitchFlag(4))
            {
                pCost = 0;
            }
            // Stamina equal to the cost passes here, unlike the parameterless overload.
            if (StaminaPoint >= pCost)
            {
                return true;
            }
        }

        pCost = 0;
        return false;
    }

    /// <summary>
    /// Animation event that plays the visual effect for the state value it is given: defence
    /// effect, skill ground effect, attack particle, born effect, or ground-shake particles while
    /// running with bit 27.
    /// </summary>
    protected void PlayParticleEffect(int esl)
    {
        // The event's int is read as an EW_STATE_LIST value.
        switch ((EW_STATE_LIST)esl)
        {
            // Defence effects are positioned by the module from the main weapon.
            case EW_STATE_LIST.STATE_DEFENCE:
                Attacker BA = _currentWeapon[0] as Attacker;
                _defenseBase.PlayEffect(BA);
                break;
            case EW_STATE_LIST.STATE_SKILL:
                Attacker BA1 = _currentWeapon[0] as Attacker;
                Vector3 skillpos = BA1._skillFireTransform.position;
                // Skill effects are placed just above the actor's feet, under the weapon's fire
                // point.
                skillpos.y = thisTransform.position.y + 0.01f;
                _allSkill[0].PlayHitEffect(0, skillpos);
                break;
            case EW_STATE_LIST.STATE_ATTACK:
                Attacker BA2 = _currentWeapon[0] as Attacker;
                Vector3 attackpos = BA2._skillFireTransform.position;
                // An attack's own fire transform overrides the weapon point; otherwise the weapon
                // point is lowered to foot height.
                if (_allAttack[_currentAttackIdx]._fireTransform != null)
                {
                    attackpos = _allAttack[_currentAttackIdx]._fireTransform.position;
                }
                else
                {
                    attackpos.y = thisTransform.position.y + 0.01f;
                }
                if (_allAttack[_currentAttackIdx].CurrentParticleEffect != null)
                {
                    Transform anchor = null;
                    if (_allAttack[_currentAttackIdx].CurrentParticleAnchor)
                    {
                        anchor = _allAttack[_currentAttackIdx].CurrentParticleAnchor;
                    }
                    bool isFollow = _allAttack[_currentAttackIdx].CurrentParticleIsFollowTransform;
                    int pid = -1;

                    ParticleManager.Instance.PlayDirectly(_allAttack[_currentAttackIdx].CurrentParticleEffect, -1f, ref attackpos,out pid,anchor);
                    // Following effects stay attached to their anchor as it moves.
                    if (isFollow)
                    {
                        ParticleManager.Instance.SetFollowTransform(pid, true);
                    }
                }
                break;
            case EW_STATE_LIST.STATE_BORN:
                Vector3 bornpos = thisTransform.position;
                ParticleManager.Instance.PlayDirectly(_bornEffect, -1f, ref bornpos);
                break;
            case EW_STATE_LIST.STATE_RUN:
                // Ground-shake effect and sound play only with bit 27.
                if (HasActionSwitchFlag(27))
                {
                    _aniViewer._particleListArray.PlayParticle("tread_attack");
                    SoundManager.Instance.PlaySoundEffectForceReplay("shake_ground");
                }
                break;
        }
    }

    /// <summary>
    /// Public version of the node-driven move, usable by other components: moves by the attack
    /// node's forward advance, or by the same amount backward when sameToFace is false.
    /// </summary>
    public void CharMoveByAni(bool sameToFace)
    {
        Vector3 dir = thisTransform.forward;
        dir.y = 0;
        dir.Normalize();
        // Negative advances clamp to 0, so the direction comes only from sameToFace.
        float len = Mathf.Abs(_attackNodeTransform.localPosition.z) - _attackOffset;
        if (len < 0)
        {
            len = 0;
        }
        // A backward move keeps the same distance with the sign reversed.
        if (!sameToFace)
        {
            len = -len;
        }
        dir *= len;
        _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
        dir.y = _gravity.y;
        _charController.Move(dir);
    }

    /// <summary>
    /// Moves by a per-second speed for one frame and, with sameToFace, turns to its horizontal
    /// direction.
    /// </summary>
    public void CharMoveDirectly(bool sameToFace, Vector3 speed)
    {
        // Scaled by deltaTime, unlike the node-driven moves.
        _charController.Move(speed * Time.deltaTime);
        // Vertical speed is ignored for facing, and a purely vertical move keeps the current
        // facing.
        if (sameToFace)
        {
            speed.y = 0;
            if (speed.sqrMagnitude > 0)
            {
                thisTransform.forward = speed;
            }
        }
    }

    /// <summary>
    /// Defence state: disarms weapons, resets combos, pays the PvP rage cost when possible, moves
    /// the defence module to PREPARE, and runs its UpdateLogic each frame. On exit it disables the
    /// module and restores bit 7.
    /// </summary>
    protected virtual IEnumerator STATE_DEFENCE()
    {
        AttackEnd(6);
        _beHitType = EW_HIT_TYPE.NORMAL;
        _currentState = EW_STATE_LIST.STATE_DEFENCE;
        ResetAttackAndSkillCombo();

        float pCost = 0;
        // In PvP rage is taken only if enough is available; the defence still starts when it is
        // short.
        if (NetworkManager.Instance.IsPVPEnabled)
        {
            if (HasEnoughPower(_currentState, out pCost))
            {
                PowerPoint -= pCost;
            }
        }

        // The defence module runs the rest: block timing, counters, release.
        _defenseBase.ChangeStep(EW_DEFENCE_ACTION.PREPARE);
        AniViewer.ConnectFuntion(ref AniViewer.ChangeGameSpeed, ChangeGameSpeed);
        AniViewer.ConnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);

        // Zeroed so node-driven movement measures from a fresh base.
        _attackOffset = 0;
        _inState = true;
        while (_inState)
        {
            _defenseBase.UpdateLogic();
            yield return null;
        }

        AniViewer.DisconnectFuntion(ref AniViewer.ChangeGameSpeed, ChangeGameSpeed);
        AniViewer.DisconnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);
        
        // Disabled before the next state starts, so blocks stop at once.
        _defenseBase.ChangeStep(EW_DEFENCE_ACTION.DISABLE);
        // Bit 7 is cleared only when hurt reactions are allowed; with _noHurtAction true it is
        // left as it was.
        if (!_noHurtAction)
        {
            ClearActionSwitchFlag(7);
        }
        ChangeGameSpeed(100);
        AttackEnd(6);
        ChangeState(_nextState);
    }

    /// <summary>
    /// Placeholder state that does nothing until SetNextState names a real one.
    /// </summary>
    protected IEnumerator STATE_THREADHOLD()
    {
        _currentState = EW_STATE_LIST.STATE_THREADHOLD;

        _inState = true;
        while (_inState)
        {
            yield return null;
        }
        ChangeState(_nextState);
    }

    /// <summary>
    /// Destroy state: die layer, DoTs released, fade-out material for non-mechanisms. Chests are
    /// destroyed at once and other actors after 2 seconds.
    /// </summary>
    protected IEnumerator STATE_DESTORY()
    {
        thisObject.layer = EW_CONST.LAYER_DIE;
        _moveSpeed = Vector3.zero;
        _inState = true;
        _currentState = EW_STATE_LIST.STATE_DESTORY;
        // Delay before DestroySelf for non-chest actors.
        float destroyTime = 2f;
        for (int i = 0; i < _dotID.Length; i++)
        {
            DotManager.Instance.Release(_dotID[i]);
            _dotID[i] = -1;
        }
        // Mechanisms skip the dead shader and the fade.
        if (ObjectType != EW_OBJECT_TYPE.OBJ_MECHANISM)
        {
            MaterialManager.Instance.SetMaterial(thisObject, EWShaderType.EWShaderType_Dead);
            MaterialAnimUtil.FadeoutEffect(MaterialManager.Instance, thisObject, 0, 2.5f);
        }
        // Chests call DestroySelf without waiting.
        if (_type.Equals("chest"))
        {
            
	        DestroySelf();
	        yield return null;
        }

        // Keeps running until DestoryObject clears _inState.
        while (_inState)
        {
            if (destroyTime > 0)
            {
                destroyTime -= Time.deltaTime;
                if (destroyTime <= 0)
                {
                    // Fires once, when the timer crosses zero.
                    DestroySelf();
                }
            }
            yield return null;
        }
    }
    /********************************die method*****************************/
    protected void DestroyBindComponents() {
        // Releases the attached UI and returns the network controller object to the pool; the
        // reference is cleared so it cannot be released twice.
        if (_bloodBar != null)
        {
            _bloodBar.Dismiss();
        }

        if (_monsterName != null)
        {
            _monsterName.Dismiss();
        }

        if (_arrow != null)
        {
            _arrow.Dismiss();
        }

        // Pooled rather than destroyed, so the network object can be reused.
        if (_networkcontroller != null)
        {
            if (GameObjectPool.Instance != null)
            {
                GameObjectPool.Instance.Release(_networkcontroller.gameObject);
            }
            _networkcontroller = null;
        }
    }


    /// <summary>
    /// Ends this actor's life. Networked actors (bit 19) are destroyed everywhere through an RPC
    /// sent only by the server; non-networked actors are destroyed at once.
    /// </summary>
    protected  void DestroySelf()
    {    
        // On a client this does nothing locally; the server's RPC carries out the destroy.
        if (HasActionSwitchFlag(19))
        {
            if (VALMELORNetworkManager.UsingVALMELOR)
            {
                // The server broadcasts to all, itself included, and OnRPCDestroyObject then runs
                // OnDestroyObject on each peer.
                if (VALMELORNetworkManager.Instance.IsServer)
                {
                    SendRPC(gameObject.name, this.GetType().FullName, "OnRPCDestroyObject", RPCMode.All, Networkcontroller.guid);
                }
            }
            else
            {
                if (NetworkManager.Instance._isServer)
                {
                    SendRPC("OnRPCDestroyObject", RPCMode.All);
                }
            }
        }
        else
        {
            // Offline or non-networked actors skip the RPC.
            OnDestroyObject();
        }
    }

    /// <summary>
    /// Notifies death listeners once and then tears down bindings through DestoryObject.
    /// </summary>
    public void OnDestroyObject()
    {
        // The delegate is cleared after firing, so a second call notifies nobody.
        if (DeadNotification != null)
        {
            DeadNotification(gameObject);
            DeadNotification = null;
        }
        DestoryObject();
    }

    /// <summary>
    /// Unity destroy hook: stops coroutines, unbinds, releases DoTs and materials, and clears
    /// attribute references.
    /// </summary>
    public virtual void OnDestroy()
    {
        // No state coroutine keeps running on a destroyed object.
        StopAllCoroutines();
        DestoryObject();
        if(DotManager.Instance != null)
        {
            for (int i = 0; i < _dotID.Length; i++)
            {
                DotManager.Instance.Release(_dotID[i]);
                _dotID[i] = -1;
            }
        }
        if (MaterialManager.Instance != null)
        {
            MaterialManager.Instance.UnregisterMaterial(thisObject);
        }

        // Non-player, non-mechanism actors also clear the shared list's _attribute reference; for
        // the others only this reference is dropped.
        if (_attributeList != null && ObjectType != EW_OBJECT_TYPE.OBJ_PLAYER && ObjectType != EW_OBJECT_TYPE.OBJ_MECHANISM)//clear equipments quote
        {
            _attributeList._attribute = null;
            _attributeList = null;
        }
        else
        {
            _attributeList = null;
        }
        DeadNotification = null;
    }

    /// <summary>
    /// Unbinds everything Spawn connected: animation handlers, AI state, material registration and
    /// UI. It also ends the running state loop.
    /// </summary>
    public virtual void DestoryObject()
    {
        // Clears all viewer interfaces first, then disconnects the handlers Spawn added.
        if (AniViewer != null)
        {
            AniViewer.ResetAllInterface();
            AniViewer.DisconnectFuntion(ref AniViewer.AttackIsStart, AttackStart);
            AniViewer.DisconnectFuntion(ref AniViewer.AttackIsEnd, AttackEnd);
            AniViewer.DisconnectFuntion(ref AniViewer.RotateToTarget, RotateToTarget);
            AniViewer.DisconnectFuntion(ref AniViewer.PlayParticleEffect, PlayParticleEffect);
            AniViewer.DisconnectFuntion(ref AniViewer.FireBullet, FireBullet); 
        }
        if (_AI)
        {
            _AI.Reset();
        }
        MaterialManager mgr = MaterialManager.Instance;
        if (mgr != null)
            MaterialAnimUtil.DisableActor(mgr, thisObject);

        DestroyBindComponents();

        // CountDamage refuses hits from here on.
        _isSpawned = false;
        // The running state's loop ends on its next check.
        _inState = false;
    }

    /********************************pvp method*****************************/
    private void UpdateMoveAndRotation()
    {
        // Per-frame stick movement and turning called from Update. Bit 14 stops both, bit 15 stops
        // moving and bit 16 stops turning.
        if (!HasActionSwitchFlag(14))
        {
            if (_hit_params != null)
            {
                // Movement needs the stat array for the speed multiplier.
                if(!HasActionSwitchFlag(15))
                {
                    // Displacement is direction times deltaTime times stat index 4 times
                    // _runSpeedScale, plus unscaled gravity: direction (1,0,0), 0.02 s, 5 and 1
                    // give 0.1 sideways.
                    _charController.Move(_moveSpeed * (Time.deltaTime * _hit_params[4] * _runSpeedScale) + _gravity);
                }                    
            }
            // A zero or tiny direction normalises to zero and fails this check, so the actor keeps
            // its facing.
            if(_moveSpeed.normalized.sqrMagnitude > 0.9f && !HasActionSwitchFlag(16))
            {
                Vector3 temp = _moveSpeed;
                temp.y = 0;
                temp.Normalize();
                if (temp.sqrMagnitude > 0.9f)
                {
                    Quaternion qtRota = Quaternion.LookRotation(temp, Vector3.up);
                    // Turn speed is 540 degrees per second.
                    float maxDegree = 540f * Time.deltaTime;
                    // On frames shorter than 1/540 second the allowed turn is not above 1 degree,
                    // and the actor does not turn on that frame.
                    if (maxDegree > 1.0f)
                    {
                        thisTransform.rotation = Quaternion.RotateTowards(thisTransform.rotation, qtRota, maxDegree);
                    }
                    
                }
            }
        }
        
    }

    /// <summary>
    /// Snaps facing to _moveSpeed, subject to bit 16.
    /// </summary>
    protected void UpdateRotation()
    {
        UpdateRotation(ref _moveSpeed);
    }

    /// <summary>
    /// A zero direction or bit 16 leaves facing unchanged.
    /// </summary>
    protected void UpdateRotation(ref Vector3 direction)
    {
        if (direction.sqrMagnitude > 0 && !HasActionSwitchFlag(16))
        {
            thisTransform.forward = direction;
        }
    }

    /// <summary>
    /// Faces the direction and then rotates by angle about up. beForce overrides bit 16, which
    /// STATE_HURT uses to turn around even while turning is locked.
    /// </summary>
    protected void UpdateRotation(float angle, bool beForce, ref Vector3 direction)
    {
        if (direction.sqrMagnitude > 0.0f)
        {
            if (beForce||!HasActionSwitchFlag(16))
            {
                // Facing is set first so the angle is measured from the direction, not from the
                // old facing.
                thisTransform.forward = direction;

                thisTransform.Rotate(0,angle,0);
            }
            
        }
    }
    //
    protected virtual void Update()
    {
        // Per-frame upkeep. Pause is honoured only in single-player; multiplayer tags enemies and
        // processes sync packets. Then come movement, shadow, loot and XP on death, buff ticks,
        // PvP lerp and stamina regeneration.
        if (VALMELORNetworkManager.Instance.IsMultiplayerMode == false)
        {
            if (CombatController._inPause)
                return;
        }
        else
        {
            // Multiplayer enemies without a tag get "enemy", so lookups by tag can find them.
            if (gameObject.tag == "Untagged" && ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY)
                gameObject.tag = "enemy";
        }


        // Network state for this actor is applied before movement.
        if (VALMELORNetworkManager.Instance.IsMultiplayerMode)
        {
            if (Networkcontroller)
            {
                VALMELORNetworkManager.Instance.ProcessNetworkSyncPacket(this);
            }
        }
        
        Vector3 rayDirection = Vector3.zero;
        rayDirection.y = -1;
        UpdateMoveAndRotation();

        if (_reviveTime > 0)
        {
            _reviveTime -= Time.deltaTime;
        }

        // The shadow snaps under the feet when grounded, or for remote networked copies not in
        // hurt. Otherwise it is placed by a downward raycast when enabled, or parked far away.
        if (_shadow != null)
        {
            // 0.1 above the feet avoids overlapping the ground.
            if (_charController.isGrounded())
            {
                rayDirection.y = 0.1f;
                _shadow.position = thisTransform.position + rayDirection;
            }
            else if (VALMELORNetworkManager.UsingVALMELOR && VALMELORNetworkManager.Instance.IsMultiplayerMode && !IsMine && _currentState != EW_STATE_LIST.STATE_HURT)
            {
                rayDirection.y = 0.1f;
                _shadow.position = thisTransform.position + rayDirection;
            }
            else if (NetworkManager.Instance.IsMultiplayerEnabled && IsNetworkSyncEnabled && !IsMine && _currentState != EW_STATE_LIST.STATE_HURT)
            {
                rayDirection.y = 0.1f;
                _shadow.position = thisTransform.position + rayDirection;
            }
            else if (_useRayCastShadow == true)
            {
                RaycastHit hit;
                // Ray down up to 30 units against the plane layer; with no hit the shadow stays
                // where it was.
                if (Physics.Raycast(thisTransform.position, rayDirection, out hit, 30f, (int)EW_CONST.LAYER_PLANE_MASK))
                {
                    rayDirection.y = 0.1f;
                    _shadow.position = hit.point + rayDirection;
                }
            }
            else
            {
                // Without any rule the shadow is parked far above the scene.
                _shadow.position = _shadowPosition;
            }
        }
        
        // Death rewards are given once each, guarded by _drop and _expIsAdd.
        if (!IsAlive)
        {
            // Loot needs a loot trigger and attribute data; the rate, time and type come from the
            // monster data.
            if (null != _lootTrigger && false == _drop && null != _attributeList && null != _attributeList.Data)
            {
                float rate = _attributeList.Data._monsterLootRate;
                int time = _attributeList.Data._monsterLootTime;
                int type = _attributeList.Data._lootType;
                _lootTrigger.Loot(_id, type, rate, time);
                _drop = true;
            }

            if (!_expIsAdd)
            {
                if (ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && null != _attributeList && null != _attributeList.Data && CombatController.Instance != null)
                {
                    // Enemies grant the XP held at stat index 33.
                    CombatController.Instance.EnemyDeadAddXp((int)_hit_params[33]);
                }
                _expIsAdd = true;
            }
        }
        /********************************common value************************/
        if (_buttonInterval > 0)
        {
            _buttonInterval -= Time.deltaTime;
        }

        // Buffs advance by frame time; an effect removing itself from the list during its Update
        // would change the indices of this loop.
        if (_selfBufferEffect != null && _selfBufferEffect.Count > 0)
        {
            for (int i = 0; i < _selfBufferEffect.Count; i++)
            {
                _selfBufferEffect[i].Update(Time.deltaTime);
            }
        }

        // In PvP 1v1, network lerping is off before the level starts and on after it starts.
        if (NetworkManager.Instance.IsPVPEnabled && Networkcontroller != null )
        {
            if (PvPManager.Instance.PvPGameMode == PvPManager.PVP_GameMode.PVP_1VS1)
            {
                if (!CombatController.Instance.IsLevelStart)
                {
                    if (Networkcontroller.lerpEnabled)
                    {
                        Networkcontroller.SetSyncUpdateLerpEnabled(false);
                    }
                }
                else
                {
                    if (!Networkcontroller.lerpEnabled)
                    {
                        Networkcontroller.SetSyncUpdateLerpEnabled(true);
                    }
                }
            }
        }
        
        // Only the owner regenerates stamina; others receive it through sync.
        if (IsMine)
        {
            // Whole steps only: after 1.01 seconds one step is added and the extra 0.01 is dropped
            // because the counter restarts at 0.
            _staminaRecoverTimeInterval += Time.deltaTime;
            // No upper limit is applied here.
            if (_staminaRecoverTimeInterval > 1f)
            {
                StaminaPoint += GameManager.Instance.LateGameConst.StRecoverPerSec;
                _staminaRecoverTimeInterval = 0;
            }
        }
    }

    /// <summary>
    /// Convenience form of the indexed overload.
    /// </summary>
    public bool IsBuffEffecting(EW_BUFFER_TYPE type)
    {
        int index = 0;
        return IsBuffEffecting(type, ref index);
    }

    /// <summary>
    /// Linear scan for a buff of the given type; the index argument is not written.
    /// </summary>
    public bool IsBuffEffecting(EW_BUFFER_TYPE type, ref int index)
    {
        if (_selfBufferEffect != null && _selfBufferEffect.Count > 0)
        {
            for (int i = 0; i < _selfBufferEffect.Count; i++)
            {
                if (type == _selfBufferEffect[i].BufferType)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// DotManager start callback. Freeze with a total value of 1 or less hard-freezes (bit 14:
    /// flash, animation stopped, no movement); a larger value only slows (bit 11). Other types play
    /// their particle, and fire recolours the local player.
    /// </summary>
    private void StartDot(EW_HIT_DOT_TYPE_SET dotType, int idx,bool needPlayEffect)
    {
        switch(dotType)
        {
            // Both freeze bits are cleared first so only one mode is active.
            case EW_HIT_DOT_TYPE_SET.FREEZE:
                ClearActionSwitchFlag(14);
                ClearActionSwitchFlag(11);
                // Zero animation speed and a zero move freeze the actor in place.
                if (DotManager.Instance.DotArray[idx].ValueTotal <= 1)
                {
                    SetActionSwitchFlag(14);
                    MaterialAnimUtil.FlashActor(MaterialManager.Instance, thisObject, GameManager.Instance.LateGameConst.HurtDotFreezeColor, DotManager.Instance.DotArray[idx].LifeTime);
                    AniViewer.SetAniSpeed(0);
                    _charController.Move(Vector3.zero);
                }
                else
                {
                    // The slow mode caps run speed in UpdateRunSpeed at _freezeSpeedPercent.
                    SetActionSwitchFlag(11);
                }

                if (needPlayEffect)
                {
                    ParticleManager.Instance.PlayDirectly(DotManager.Instance.DotArray[idx].ParticleID);
                }
                break;
            case EW_HIT_DOT_TYPE_SET.FIRE:
                
                if (needPlayEffect)
                {
                    ParticleManager.Instance.PlayDirectly(DotManager.Instance.DotArray[idx].ParticleID);
                }
                //material set
                if (IsPlayerSelf)
                { 
                    MaterialManager.Instance.SetMaterial(thisObject, EWShaderType.EWShaderType_OnFire);
                }
                break;
            case EW_HIT_DOT_TYPE_SET.BLOOD:
                
                if (needPlayEffect)
                {
                    ParticleManager.Instance.PlayDirectly(DotManager.Instance.DotArray[idx].ParticleID);
                }

                break;
            case EW_HIT_DOT_TYPE_SET.POISON:
                
                if (needPlayEffect)
                {
                    ParticleManager.Instance.PlayDirectly(DotManager.Instance.DotArray[idx].ParticleID);
                }
                break;
        }
    }
    /// <summary>
    /// DotManager tick callback: poison, fire and blood deal param1 damage unless immunity bits 0
    /// to 3 are set, and the owner moves to die if it kills. Freeze deals no tick damage.
    /// </summary>
    private void UpdateDot(EW_HIT_DOT_TYPE_SET dotType, float param1)
    {
        switch (dotType)
        {
            case EW_HIT_DOT_TYPE_SET.FREEZE:
                break;
            case EW_HIT_DOT_TYPE_SET.POISON:
            case EW_HIT_DOT_TYPE_SET.FIRE:
            case EW_HIT_DOT_TYPE_SET.BLOOD:
                // Any of bits 0 to 3 skips the tick.
                if (!HasActionSwitchFlag(0) && !HasActionSwitchFlag(1) && !HasActionSwitchFlag(2) && !HasActionSwitchFlag(3))
                {
                    // Tagged "dot" so ReduceHp picks the DoT flash colour.
                    ReduceHp(param1, "dot", false, dotType);
                    if (!CheatManager._disableHitInfo)
                    {
                        Debug.Log("----------------------------------------------------------------------- ");
                        Debug.Log(dotType.ToString() + " dot damage = " + param1);
                        Debug.Log("Dot target = " + thisObject.name);
                        Debug.Log("----------------------------------------------------------------------- ");
                    }
                    // Only the owning side starts the death.
                    if (!IsAlive && IsMine)
                    {
                        SetNextState(EW_STATE_LIST.STATE_DIE);
                    }
                }
                break;
        }
    }
    /// <summary>
    /// DotManager end callback: stops the particle, releases freeze (sending a hard-frozen live
    /// actor back to idle), restores the fire material, and removes the DoT from DotManager.
    /// </summary>
    private void EndDot(EW_HIT_DOT_TYPE_SET dotType, int idx)
    {
        if (ParticleManager.Instance != null)
        {
            ParticleManager.Instance.StopParticle(DotManager.Instance.DotArray[idx].ParticleID, 0.3f);
        }

        if (DotManager.Instance != null)
        {
            switch (dotType)
            {
                // A hard-frozen, still-alive actor is sent to idle with movement cleared, since it
                // was stopped mid-state.
                case EW_HIT_DOT_TYPE_SET.FREEZE:
                    if (HasActionSwitchFlag(14) && IsAlive)
                    {
                        _moveSpeed = Vector3.zero;
                        SetNextState(EW_STATE_LIST.STATE_IDLE);
                    }
                    // Both freeze bits are cleared and animation speed goes back to 1 in either
                    // mode.
                    ClearActionSwitchFlag(11);
                    ClearActionSwitchFlag(14);
                    if (DotManager.Instance.DotArray[idx].ValueTotal <= 1)
                    {
                        AniViewer.SetAniSpeed(1);
                    }
                    else
                    {
                        AniViewer.SetAniSpeed(1);
                    }
                    break;
                // Fire recolouring only happened for the local player, so only it is restored.
                case EW_HIT_DOT_TYPE_SET.FIRE:
                    if (IsPlayerSelf && MaterialManager.Instance != null)
                    {
                        if (_isSupportXRay)
                        {
                            MaterialManager.Instance.SetMaterial(thisObject, EWShaderType.EWShaderType_XRay);
                        }
                        else
                        {
                            MaterialManager.Instance.SetMaterial(thisObject, EWShaderType.EWShaderType_Default);
                        }
                    }
                    break;
                case EW_HIT_DOT_TYPE_SET.POISON:

                    break;
                case EW_HIT_DOT_TYPE_SET.BLOOD:
                    break;
            }
            // Frees the manager slot; this actor's _dotID entry keeps the old index until AddDot
            // sees the UNVALID type and reuses it.
            DotManager.Instance.RemoveAt(idx);
        }
    }
    /// <summary>
    /// Starts a DoT unless immunity bits or bit 22 block it or one of the same type is already
    /// active. p1 is the lifetime, cast to int for the manager, and p2 the total value, as
    /// AddAndLengthenDot's comparisons show.
    /// </summary>
    public void AddDot(EW_HIT_DOT_TYPE_SET dotType, float p1, float p2)
    {
        // Bit 22 blocks DoTs only, on top of the hit immunity bits.
        if (HasActionSwitchFlag(2) || HasActionSwitchFlag(3) || HasActionSwitchFlag(0) || HasActionSwitchFlag(1) || HasActionSwitchFlag(22))
        {
            return;
        }
        // Dead actors take no new DoTs.
        if (IsAlive)
        {
            int newIndex = -1;
            int currIndex = 0;
            bool canAdd = true;
            bool isSet = false;
            // One pass finds the first free slot and checks for a duplicate type.
            for (int i = 0; i < _dotID.Length;i++)
            {
                if (!isSet)
                {
                    // A slot is free when empty (-1) or its manager entry was released (UNVALID).
                    // A stale index is passed back so the manager can reuse it.
                    if (_dotID[i] < 0 || DotManager.Instance.DotArray[_dotID[i]].DotType == EW_HIT_DOT_TYPE_SET.UNVALID)
                    {
                        currIndex = i;
                        newIndex = _dotID[i];
                        isSet = true;
                    }
                }
               
                // A duplicate of the same type stops the add; AddAndLengthenDot extends instead.
                if (_dotID[i] >= 0 && DotManager.Instance.DotArray[_dotID[i]].DotType == dotType)
                {
                    canAdd = false;
                }
            }

            // If no slot was free, currIndex stays 0 and newIndex -1, so the new handle is written
            // into slot 0.
            if (canAdd)
            {
                // Passes StartDot, UpdateDot and EndDot as callbacks; the manager writes the new
                // handle into this actor's slot.
                DotManager.Instance.AddDot(dotType, p2, (int)p1, this,
                    new DOT_STRUCT.DotStartFunction(StartDot),
                    new DOT_STRUCT.DotFunction(UpdateDot),
                    new DOT_STRUCT.DotEndFunction(EndDot), newIndex, out _dotID[currIndex]);
            }
        }
    }
    /// <summary>
    /// Refreshes an active DoT of the same type, or starts a new one. Example: p1 3 and p2 30 raise
    /// the per-tick value to 10 if it was lower.
    /// </summary>
    public void AddAndLengthenDot(EW_HIT_DOT_TYPE_SET dotType, float p1, float p2)
    {
        if (HasActionSwitchFlag(2) || HasActionSwitchFlag(3) || HasActionSwitchFlag(0) || HasActionSwitchFlag(1) || HasActionSwitchFlag(22))
        {
            return;
        }
        if (IsAlive)
        {
            bool hasB = false;
            for (int i = 0; i < _dotID.Length;i++)
            {
                // Only the first matching slot is changed.
                if (_dotID[i] >= 0 && DotManager.Instance.DotArray[_dotID[i]].DotType == dotType)
                {
                    // Lifetime grows by one refresh step per call while below p1, so staying in a
                    // DoT area keeps it topped up.
                    if (DotManager.Instance.DotArray[_dotID[i]].LifeTime < p1)
                    {
                        DotManager.Instance.DotArray[_dotID[i]].LifeTime += DotManager.Instance.DotRefreshTime;
                    }
                    // Per-tick damage only rises, never falls.
                    if (DotManager.Instance.DotArray[_dotID[i]].ValuePerTimes < p2 / p1)
                    {
                        DotManager.Instance.DotArray[_dotID[i]].ValuePerTimes = p2 / p1;
                    }
                    hasB = true;
                    break;
                }
            }
            // No active DoT of this type: AddDot runs its own checks.
            if (!hasB)
            {
                AddDot(dotType, p1, p2);
            }
        }
    }

    /********************************hurt(bullet region be hit) method*****************************/
    public void OnHurt(BulletBase bullet, Vector3 pos)
    {
        // Uses the bullet's own hit type.
        OnHurt(bullet, pos, bullet._hitType);
    }

    /// <summary>
    /// Credits damage to the attacking player's slot on the owning side; non-player attackers are
    /// not recorded. Player attackers must be PlayerWarrior so the _NID index can be read.
    /// </summary>
    public virtual void DamageFromWho(float damage, ActionController ac)
    {
        // Only the owner keeps the damage shares.
        if (IsMine)
        {

            // The cast assumes every OBJ_PLAYER is a PlayerWarrior.
            if (ac.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
            {
                PlayerWarrior warrior = ac as PlayerWarrior;
                _damageFromPlayer[warrior._NID] += damage;
            }
        }
    }

    /// <summary>
    /// Applies damage to HP, with bit 4 zeroing it and the tutorial floor for the local player.
    /// Records the killer tag and flashes the actor in a colour chosen by critical hit or DoT type.
    /// </summary>
    public  virtual void ReduceHp(float changeValue, string killer, bool isCriticalHit, EW_HIT_DOT_TYPE_SET ehdt)
    {
        // Bit 4 blocks the HP change, but the flash and killer tag below still happen.
        if (HasActionSwitchFlag(4))
        {
            changeValue = 0;
        }

        // Only the owning side changes HP; other peers get it through sync.
        if (IsMine)
        {
			HitPoint -= changeValue;
        }

        // Tutorial players never drop below 2 HP.
        if (TutorialManager.Instance.IsTutorialLevel && IsPlayerSelf)
		{
			if (HitPoint < 2.0f) 
			{
				HitPoint = 2.0f;
			}
		}

        // Written even for zero damage.
        _killer = killer;

        if (IsPlayerSelf)
        {
            GameManager.Instance.DamageTotal++;
        }
        // Mechanisms do not flash.
        if (ObjectType != EW_OBJECT_TYPE.OBJ_MECHANISM)
        {
            if (isCriticalHit)
            {
                MaterialAnimUtil.FlashActor(MaterialManager.Instance, thisObject, GameManager.Instance.LateGameConst.HurtCriticalFlashColor, GameManager.Instance.LateGameConst.HurtFlashTime);
            }
            else if (killer == "dot")
            {
                switch (ehdt)
                {
                    case EW_HIT_DOT_TYPE_SET.FREEZE:
                        break;
                    case EW_HIT_DOT_TYPE_SET.POISON:
                        MaterialAnimUtil.FlashActor(MaterialManager.Instance, thisObject, GameManager.Instance.LateGameConst.HurtDotPoisonColor, GameManager.Instance.LateGameConst.HurtFlashTime);
                        break;
                    case EW_HIT_DOT_TYPE_SET.FIRE:
                        MaterialAnimUtil.FlashActor(MaterialManager.Instance, thisObject, GameManager.Instance.LateGameConst.HurtDotFireColor, GameManager.Instance.LateGameConst.HurtFlashTime);
                        break;
                    case EW_HIT_DOT_TYPE_SET.BLOOD:
                        MaterialAnimUtil.FlashActor(MaterialManager.Instance, thisObject, GameManager.Instance.LateGameConst.HurtDotBloodColor, GameManager.Instance.LateGameConst.HurtFlashTime);
                        break;
                    default:
                        MaterialAnimUtil.FlashActor(MaterialManager.Instance, thisObject, GameManager.Instance.LateGameConst.HurtFlashColor, GameManager.Instance.LateGameConst.HurtFlashTime);
                        break;
                }
            }
            else
            {
                MaterialAnimUtil.FlashActor(MaterialManager.Instance, thisObject, GameManager.Instance.LateGameConst.HurtFlashColor, GameManager.Instance.LateGameConst.HurtFlashTime);
            }
        }
    }

    /// <summary>
    /// Bullet damage. Skips immunity bits, dead, reviving and self-hits, and leaves web and DoT
    /// bullets to the triggers. Blocking actors (bit 10) may block; otherwise damage goes through
    /// CountHurt without a hit slowdown.
    /// </summary>
    private void OnHurt(BulletBase bullet, Vector3 pos, EW_HIT_TYPE eht)
    {
        // Bits 0 to 3 ignore bullets entirely.
        if (HasActionSwitchFlag(2) || HasActionSwitchFlag(3) || HasActionSwitchFlag(0) || HasActionSwitchFlag(1))
        {
            return;
        }

        // A bullet never hurts its own owner.
        if (!IsAlive || _reviveTime > 0 || bullet._owner == this)
        {
            return;
        }
        // Web and DoT bullets are handled in OnTriggerEnter and OnTriggerStay.
        if (!bullet._isOnWebEffect && !bullet._isOnDotEffect)
        {
            float damage = 0;
            // The same attack id is not counted twice, and the bullet's CanHit decides whether
            // this contact counts.
            if (!HasActionSwitchFlag(0) && !HasActionSwitchFlag(1) && _hurtID != bullet._attackID && bullet.CanHit)
            {
                // Bit 10 routes the hit through the defence module's block test.
                if (HasActionSwitchFlag(10))
                {
                    // Block direction uses the bullet's firing point, or the live owner's position
                    // when there is one.
                    Vector3 spawnpos = bullet.FirePoint - thisTransform.position;
                    if (bullet._owner != null && bullet._owner.IsAlive)
                    {
                        spawnpos = bullet._owner.thisTransform.position - thisTransform.position;
                    }
                    // Onblock records the id first, so a blocked bullet cannot hit on a later
                    // frame either.
                    if (!Onblock(bullet._attackID, spawnpos, true))
                    {
                        bullet.CountHit(this, new BulletBase.DotHandle(AddDot), out damage);
                        ReduceHp(damage, "bullet", false, EW_HIT_DOT_TYPE_SET.UNVALID);
                        if (bullet._owner != null)
                        {
                            DamageFromWho(damage, bullet._owner);
                        }
                        if (!IsAlive && IsMine)
                        {
                            SetNextState(EW_STATE_LIST.STATE_DIE);
                        }
                    }
                    // Called whether or not the block succeeded.
                    bullet.OnBlock();
                }
                else
                {
                    // Damage is computed by the bullet, which may add DoTs through AddDot.
                    bullet.CountHit(this, new BulletBase.DotHandle(AddDot), out damage);
                    bullet.HitTimesCurrentFrame = 0;
                    // needDumping is false, so bullets never slow the attacker's animation.
                    CountHurt(damage, bullet._owner, bullet._attackID, bullet._hitEffectTime, eht, false, bullet, false);
                    // A parry hit shows no impact effect.
                    if (_beHitType != EW_HIT_TYPE.PARRYATT)
                    {
                        BulletBase.PlayHitEffect(bullet, ObjectType, ref pos);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Melee damage: CountDamage filters and computes; on success the full OnHurt applies block,
    /// damage and reaction.
    /// </summary>
    public void OnHurt(Attacker attacker, Vector3 pos)
    {
        bool canBlock, isBlock, isCriticalHit;
        float damage;
        EW_HIT_DAMAGE_TYPE damageType;
        if(CountDamage(attacker, attacker.HitType, out canBlock, out isBlock, out isCriticalHit, out damage, out damageType))
        {
            OnHurt(attacker, pos, attacker.HitType, canBlock, isBlock, isCriticalHit, damage, damageType);
        }
    }

    /// <summary>
    /// True outside PvP, or in PvP for FORCE_BACK only.
    /// </summary>
    private bool checkWhenPvP(EW_HIT_TYPE eht)
    {
        return !NetworkManager.Instance.IsPVPEnabled || eht == EW_HIT_TYPE.FORCE_BACK;
    }

    /// <summary>
    /// Decides whether an incoming hit type replaces the current one and causes a reaction. It
    /// keeps srcType (no reaction) for: bit 7 with a type value of 0, bit 8, bit 9 with back or
    /// hurt, a weaker hit than the current one unless the current one is FORCE_BACK, a repeated
    /// dizzy, down or up, or bit 14.
    /// </summary>
    private void CountNewHitType(EW_HIT_TYPE eht, out EW_HIT_TYPE newHitType, out bool inHit, EW_HIT_TYPE srcType )
    {
        // Example: with the actor already in FORCE_DOWN, a second FORCE_DOWN keeps the old type
        // and reports no hit.
        if ((HasActionSwitchFlag(7) && (int)eht == 0)
            || HasActionSwitchFlag(8)
            || (HasActionSwitchFlag(9) && (eht == EW_HIT_TYPE.FORCE_BACK || eht ==  EW_HIT_TYPE.FORCE_HURT))
            || (((int)eht < (int)_beHitType && srcType !=EW_HIT_TYPE.FORCE_BACK)
                || (EW_HIT_TYPE.FORCE_DIZZY == eht && EW_HIT_TYPE.FORCE_DIZZY == srcType) // new damage & old damage  all force dizzy
                || (EW_HIT_TYPE.FORCE_DOWN == eht && srcType == EW_HIT_TYPE.FORCE_DOWN) || (EW_HIT_TYPE.FORCE_UP == eht && srcType == EW_HIT_TYPE.FORCE_UP)//new damage == old damage
                || HasActionSwitchFlag(14)))
        {
            newHitType = srcType;
            inHit = false;
        }
        else 
        {
            // A dead actor keeps only FORCE_KNOCK; every other new type becomes NORMAL.
            if (!IsAlive)
            {
                if (eht != EW_HIT_TYPE.FORCE_KNOCK || eht == EW_HIT_TYPE.FORCE_UP)
                {
                    eht = EW_HIT_TYPE.NORMAL;
                }
            }
            newHitType = eht;
            inHit = true;
        }
    }

    /// <summary>
    /// Puts the actor in the first empty slot unless it is already listed; a full list ignores the
    /// new one.
    /// </summary>
    private void AddHitBackList(ActionController ac)
    {
        for (int i = 0; i < _hitBackList.Length; i++)
        {
            if (_hitBackList[i] == null)
            {
                _hitBackList[i] = ac;
                break;
            }
            else if (_hitBackList[i] == ac)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Removes the actor and shifts later entries left so empty slots stay at the end.
    /// </summary>
    private void RemoveHitBackList(ActionController ac)
    {
        for (int i = 0; i < _hitBackList.Length; i++)
        {
            if (_hitBackList[i] == ac)
            {
                _hitBackList[i] = null;
                // The shift relies on all filled slots sitting before the first empty one, as
                // AddHitBackList keeps them.
                for (int j = i; j < _hitBackList.Length - 1; j++)
                {
                    _hitBackList[j] = _hitBackList[j + 1];
                }
                _hitBackList[_hitBackList.Length - 1] = null;
                break;
            }
        }
    }

    /// <summary>
    /// Moves every living dragged victim by the same displacement and turns it to face this actor.
    /// </summary>
    private void UpdateHitBackList(Vector3 movement)
    {
        for (int i = 0; i < _hitBackList.Length; i++)
        {
            if (_hitBackList[i] != null)
            {
                if (_hitBackList[i].IsAlive)
                {
                    _hitBackList[i]._charController.Move(movement);
                    // Victims face opposite to this actor's forward, that is, toward it.
                    _hitBackList[i].thisTransform.forward = - thisTransform.forward;
                }
            }
        }
    }

    /// <summary>
    /// Controller contact callback. During a skill, touching a blocking actor stops skill movement.
    /// An enemy running into another enemy that is nearer the shared target gets a sidestep stick
    /// command from its AI.
    /// </summary>
    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Only bumping into actors with _canBlockHitBack stops a skill.
        if (_currentState == EW_STATE_LIST.STATE_SKILL)
        {
            ActionController hitActionController = hit.collider.gameObject.GetComponent<ActionController>();
            if (hitActionController != null)
            {
                if (hitActionController._canBlockHitBack)
                {
                    _canMoveInskill = false;
                }
            }
        }
        else if (_currentState == EW_STATE_LIST.STATE_RUN && ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY)
        {
            ActionController hitActionController = hit.collider.gameObject.GetComponent<ActionController>();
            if(hitActionController != null)
            {
                if (hitActionController.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY)
                { 
                    // The crowding test needs a target to compare distances to.
                    if (_targetTransform != null)
                    {
                        Vector3 directionHit = hitActionController.thisTransform.position - _targetTransform.position;
                        directionHit.y = 0;
                        Vector3 directionSrc = thisTransform.position - _targetTransform.position;
                        directionSrc.y = 0;
                        // Acts only when the other enemy is nearer the target, so the farther one
                        // steps aside.
                        if (directionHit.sqrMagnitude < directionSrc.sqrMagnitude)
                        {
                            directionSrc = thisTransform.position - hitActionController.thisTransform.position;
                            directionSrc.y = 0;
                            // The offset's x and z are swapped: (1,0,0) becomes (0,0,1), a
                            // sideways step for that case.
                            float temp = directionSrc.z;
                            directionSrc.z = directionSrc.x;
                            directionSrc.x = temp;
                            directionSrc.Normalize();
                            if (_AI)
                            {
                                // The AI receives the direction as a simulated stick press.
                                _AI.CommandEvent(COMMAND_TYPE.STICK_PRESS,(object)directionSrc);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Empties all ten slots; called when a skill step or a network state change starts.
    /// </summary>
    public void ClearHitBackList()
    {
        for (int i = 0; i < _hitBackList.Length; i++)
        {
            _hitBackList[i] = null;
        }
    }

    /// <summary>
    /// Stores the attack id as taken, then asks the defence module whether the hit is blocked from
    /// that direction.
    /// </summary>
    private bool Onblock(int id, Vector3 direction, bool isBullet)
    {
        _hurtID = id;
        return _defenseBase.Onblock(ref direction, isBullet);
    }

    /// <summary>
    /// Scales damage by buff percentages. Bit 24 is required; with bit 28 the potion attack buff is
    /// used, otherwise ATTACK minus SUB_ATTACK. Example: 100 with +0.3 and -0.1 gives 120.
    /// </summary>
    public float GetNewDamageByBuffEffect(float damageTotal)
    {
        float potionAdd = 0;
        float buffAdd = 0;

        // The potion and regular buff branches cannot both apply, because bit 28 picks one.
        if (HasActionSwitchFlag(28) && HasActionSwitchFlag(24))
        {
            potionAdd = BufferEffect.GetBufferEffectPercentValue(this, EW_BUFFER_TYPE.POTION_ADD_ATTACK);
        }

        if (!HasActionSwitchFlag(28) && HasActionSwitchFlag(24))
        {
            buffAdd = BufferEffect.GetBufferEffectPercentValue(this, EW_BUFFER_TYPE.ATTACK)
                      - BufferEffect.GetBufferEffectPercentValue(this, EW_BUFFER_TYPE.SUB_ATTACK);
        }

        // Percentages are added to 1 and multiplied: 0.2 total turns 50 into 60.
        damageTotal += damageTotal * (potionAdd + buffAdd);
        return damageTotal;
    }

    /// <summary>
    /// Same rule for defence with bit 25.
    /// </summary>
    public float GetNewDefenseByBuffEffect(float defenseTotal)
    {
        float potionAdd = 0;
        float buffAdd = 0;

        if (HasActionSwitchFlag(28) && HasActionSwitchFlag(25))
        {
            potionAdd = BufferEffect.GetBufferEffectPercentValue(this, EW_BUFFER_TYPE.POTION_ADD_DEFENSE);
        }

        
        
        if (!HasActionSwitchFlag(28) && HasActionSwitchFlag(25))
        {
            buffAdd = BufferEffect.GetBufferEffectPercentValue(this, EW_BUFFER_TYPE.DEFENSE)
                      - BufferEffect.GetBufferEffectPercentValue(this, EW_BUFFER_TYPE.SUB_DEFENSE);
        }

        // A negative total lowers defence, for example -0.25 turns 80 into 60.
        defenseTotal += defenseTotal * ( potionAdd + buffAdd );

        return defenseTotal;
    }

    /// <summary>
    /// Applies a landed hit: credit, HP loss, power gains, AI threat and hit-type arbitration. It
    /// spends the hurt threshold, then chooses absorb, stagger, launch or death, and optionally
    /// slows the attacker's animation. Only the owning side changes state.
    /// </summary>
    private void CountHurt(float damage, ActionController ac, int hurtID, float effectTime, EW_HIT_TYPE eht, bool isCriticalHit, object orgObj, bool needDumping)
    {
        // Damage log line for the console.
        ConsoleManager.Instance.OutputToConsole(ac.thisObject.name + " damage to " + thisObject.name + " = " + damage, EW_OUTPUT_TYPE.DAMAGE);
        DamageFromWho(damage, ac);
        ReduceHp(damage, ac._id, isCriticalHit, EW_HIT_DOT_TYPE_SET.UNVALID);
        // The attacker gains power for landing the hit.
        ac.EventHitTarget();

        // The victim gains power too, a fixed amount per hit taken.
        PowerPoint += GameManager.Instance.LateGameConst.MPGetWhenHurt;
        // Records the id so the same attack cannot be counted again.
        _hurtID = hurtID;
        if (_AI != null)
        {
            _AI.SetThreat(damage, ac);
        }
        // Tells the attacker it connected with a live target.
        if (IsAlive)
        {
            ac._isHitPlayer = true;
        }
        
        bool inHit = true;
        // Writes the winning hit type straight into _beHitType.
        CountNewHitType(eht, out _beHitType, out inHit, _beHitType);

        if (inHit)
        {
            // A reacting hit with a non-zero type value breaks the local player's combo counter.
            if ((int)_beHitType > 0 && IsPlayerSelf)
            {
                ComboCounter.Instance.CurrentCount = 0;
            }

            // FORCE_BACK adds this actor to the drag list of whatever hit it, the bullet or the
            // attacker. Actors tagged "dragon" or "crystal" are never dragged.
            if (_beHitType == EW_HIT_TYPE.FORCE_BACK && thisObject.tag != "dragon" && thisObject.tag != "crystal")
            {
                // Exact runtime type name check for bullets.
                if (orgObj.GetType().ToString() == "BulletBase")
                {
                    //bullet hit back
                    BulletBase bullet = (BulletBase)orgObj;
                    bullet.AddHitBackList(this);
                }
                else
                {
                    ac.AddHitBackList(this);
                }
            }
            // PvP switches to the charge threshold once per charge and restores the normal maximum
            // once out of it.
            if (NetworkManager.Instance.IsPVPEnabled)
            {
                if (_currentState == EW_STATE_LIST.STATE_CHARGE)
                {
                    if (!_isSubChargeThreshold)
                    {
                        _threshold = _chargeThresHoldMax;
                        _isSubChargeThreshold = true;
                    }
                }
                else
                {
                    if (_isSubChargeThreshold)
                    {
                        _threshold = _thresholdMax;
                    }
                    _isSubChargeThreshold = false;
                }
                
            }
            // Absorb: damage 20 against a threshold of 50 with type value 0 leaves 30 and no hurt;
            // the actor can still die from the HP loss.
            if (damage < _threshold && (int)eht == 0)//no hit
            {
                _threshold -= damage;
                if (!IsAlive && IsMine)
                {
                    SetNextState(EW_STATE_LIST.STATE_DIE);
                }
            }
            else//need hit
            {
                // Any other hit spends the threshold too and may leave it negative.
                _threshold -= damage;
                // The hurt module receives the hit details that STATE_HURT then reads through
                // CountHit.
                if (_hurtBase != null)
                {
                    _hurtBase._hitInfo.AttackTransform = ac.thisTransform;
                    _hurtBase._hitInfo.SelfHitpoint = HitPoint;
                    _hurtBase._hitInfo.Damage = damage;
                    _hurtBase._hitInfo.ThresHold = _threshold;
                    _hurtBase._hitInfo.BeHitType = _beHitType;
                    // Dizzy length comes from the hit's effect time.
                    if (_beHitType == EW_HIT_TYPE.FORCE_DIZZY)
                    {
                        _hurtBase._dizzyTime = effectTime;
                    }
                }
                // Stagger path: the hit goes to hurt (or die) unless it is big enough and the
                // module can launch. Damage below the full threshold, no launch speed, or dizzy,
                // down or hurt types all stay grounded.
                if (damage < _thresholdMax || _hurtBase == null || _hurtBase._hitInfo.FlySpeedUp <= 0 || _beHitType == EW_HIT_TYPE.FORCE_DIZZY
                    || _beHitType == EW_HIT_TYPE.FORCE_DOWN || _beHitType == EW_HIT_TYPE.FORCE_HURT)
                {
                    if (!IsAlive)
                    {
                        if (IsMine)
                        {
                            SetNextState(EW_STATE_LIST.STATE_DIE);
                        }
                    }
                    else
                    {
                        if (IsMine)
                        {
                            SetNextState(EW_STATE_LIST.STATE_HURT);
                        }
                    }
                }
                else
                {
                    // Launch path: a dead actor is moved to the die layer but still enters hurt,
                    // so it flies and then dies when it lands.
                    if (!IsAlive)
                    {
                        if(IsMine)
                        {
                            thisObject.layer = EW_CONST.LAYER_DIE;
                        }
                        
                    }
                    // Hurt is requested for both dead and alive in the launch case; STATE_HURT
                    // chooses die or destroy on landing.
                    if (IsMine)
                    {
                        SetNextState(EW_STATE_LIST.STATE_HURT);
                    }
                }
            }
        }
        else
        {
            // No reaction, but a killing hit still starts death on the owner.
            if (!IsAlive && IsMine)
            {
                SetNextState(EW_STATE_LIST.STATE_DIE);
            }
        }
        // Hit slowdown on the attacker: dual or heavy constants depending on the attacker's
        // _useDual, skipped while slow motion is active.
        if (needDumping)
        {
            // Needs the attacker's viewer and no current slow motion.
            if (ac.AniViewer && !_inGameTimeScale)//dual
            {
                if (ac._useDual )
                {
                    ac.AniViewer.SlowDownAnimation(GameManager.Instance.LateGameConst.DualDumpingSUp,
                                                    GameManager.Instance.LateGameConst.DualDumpingSDown,
                                                    GameManager.Instance.LateGameConst.DualDumpingSMin,
                                                    GameManager.Instance.LateGameConst.DualDumpingSMinTime
                                                    );
                }
                else
                {
                    ac.AniViewer.SlowDownAnimation(GameManager.Instance.LateGameConst.HeavyDumpingSUp,
                                                    GameManager.Instance.LateGameConst.HeavyDumpingSDown,
                                                    GameManager.Instance.LateGameConst.HeavyDumpingSMin,
                                                    GameManager.Instance.LateGameConst.HeavyDumpingSMinTime
                                                    );
                }
            }
        }
    }

    /// <summary>
    /// Filters a melee hit and computes its damage. False means ignore: dead, reviving, not
    /// spawned, immune (bits 0 or 1), or the same attack id as the last hit. Otherwise the attacker
    /// computes damage, critical and damage type from its owner's damage set.
    /// </summary>
    private bool CountDamage(Attacker attacker, EW_HIT_TYPE eht, out bool canBlock, out bool isBlock, out bool isCriticalHit, out float damage, out EW_HIT_DAMAGE_TYPE damageType)
    {
        isCriticalHit = false;
        canBlock = false;
        isBlock = false;
        damage = 0;
        damageType = EW_HIT_DAMAGE_TYPE.PHYSICAL;
        // Outputs are set before any early return, so callers always read defined values.
        if (!IsAlive || _reviveTime > 0 || !_isSpawned)
        {
            return false;
        }
        // The immunity check runs before the parry handling below.
        if (HasActionSwitchFlag(0)
            || HasActionSwitchFlag(1)
            || _hurtID == attacker._attackID)
        {
            return false;
        }

        // A parry removes this actor's immunity and reaction-ignore bits so it can be punished.
        if (eht == EW_HIT_TYPE.PARRYATT)
        {

            ClearActionSwitchFlag(0);
            ClearActionSwitchFlag(8);
        }

        // Damage uses the attacker owner's current damage set, written by its AttackStart.
        attacker.CountHit(this, attacker.Owner._damageSet, out damage, out isCriticalHit, out damageType);

        return true;
    }

    /// <summary>
    /// Applies a computed melee hit. If the defence module can block, the block test runs:
    /// unblocked damage goes straight to HP with no reaction, a block lets the defence respond.
    /// Without blocking, the full CountHurt path, hit slowdown and impact effect apply.
    /// </summary>
    public void OnHurt(Attacker attacker, Vector3 pos, EW_HIT_TYPE eht, bool canBlock, bool isBlock, bool isCriticalHit, float damage, EW_HIT_DAMAGE_TYPE damageType)
    {
        // The module decides this itself, so the canBlock and isBlock passed in are overridden
        // whenever it can block.
        if (_defenseBase != null && _defenseBase.CanBlock())
        {
            canBlock = true;
            isBlock = Onblock(attacker._attackID, attacker.Owner.thisTransform.position - thisTransform.position, false);
        }
        // Guarding but hit: HP drops without a hurt state, which keeps the defence going.
        if (canBlock)
        {
            // A failed block still delivers the weapon's on-hit effects and DoTs.
            if (!isBlock)
            {
                attacker.HitPlayer(this, new Attacker.DotHandle(AddDot));
                ReduceHp(damage, attacker.Owner._id, isCriticalHit, EW_HIT_DOT_TYPE_SET.UNVALID);
                DamageFromWho(damage, attacker.Owner);
                if (!IsAlive && IsMine)
                {
                    SetNextState(EW_STATE_LIST.STATE_DIE);
                }
            }
            else
            {
                // The defence module handles the counter or rebound for a blocked hit.
                _defenseBase.BlockTarget(attacker, eht);
            }
        }
        else
        {
            // On-hit effects first, then damage and reaction with the hit slowdown on.
            attacker.HitPlayer(this, new Attacker.DotHandle(AddDot));
            CountHurt(damage, attacker.Owner, attacker._attackID, attacker._hitEffectTime, eht, isCriticalHit, attacker.Owner, true);
            // A parry hit shows no impact effect.
            if (_beHitType != EW_HIT_TYPE.PARRYATT)
            {
                // Crystal targets play only the hit sound, with no visual effect.
                if (_id.Contains("Dragon_crystal") == true)
                {
                    attacker.PlayHitSFX(isCriticalHit);
                }
                else
                {
                    attacker.PlayHitEffect(ObjectType, ref pos, isCriticalHit,damageType);
                }
            }
        }
    }

    /// <summary>
    /// Mechanism healing uses the normal cure path unless a subclass overrides it.
    /// </summary>
    public virtual void OnMechanismCure(float curePoint)
    {
        OnCure(curePoint);
    }

    /// <summary>
    /// Adds straight to HP through the setter; no maximum is applied here.
    /// </summary>
    public virtual void OnCure(float curePoint)
    {
        HitPoint += curePoint;
    }

    /// <summary>
    /// Adds to power through the setter; no maximum is applied here.
    /// </summary>
    public virtual void OnPowerFull(float point)
    {
        PowerPoint += point;
    }

    /// <summary>
    /// Called on the attacker when its hit lands: normal hits grant power plus the combo bonus, and
    /// dashes record that they connected.
    /// </summary>
    public void EventHitTarget()
    {
        // Skill, defence and charge hits grant no power.
        if (_currentState != EW_STATE_LIST.STATE_SKILL && _currentState != EW_STATE_LIST.STATE_DEFENCE && _currentState != EW_STATE_LIST.STATE_CHARGE)
        {
            PowerPoint += GameManager.Instance.LateGameConst.MPGetWhenAttack + ComboCounter.Instance.CurrentPowerPointIncrease;
        }

        // The dash module reads this flag to react to a hit.
        if (_currentState == EW_STATE_LIST.STATE_DASH)
        {
            _dashBase._isHitTarget = true;
        }
    }

    /// <summary>
    /// Area damage entry. Skips self-hits and immunity, lets a parry clear bit 0, and in networked
    /// games has the attacker's owner compute the damage and send it to every peer. Otherwise
    /// damage is applied locally.
    /// </summary>
    public void OnHurtRegion(Attacker attacker, EW_HIT_TYPE eht)
    {
        // An area attack never hurts its own owner.
        if (attacker.Owner == this) //cant hit self
        {
            return;
        }

        // Parry clears immunity before the immunity check below.
        if (eht == EW_HIT_TYPE.PARRYATT) //parry
        {

            ClearActionSwitchFlag(0);
        }

        // Bits 0 to 3 ignore area damage.
        if (HasActionSwitchFlag(2) || HasActionSwitchFlag(3) || HasActionSwitchFlag(0) || HasActionSwitchFlag(1))
        {
            return;
        }
        bool canBlock = false;
        bool isBlock = false;
        bool isCriticalHit = false;
        float damage = 0;
        bool countHasDone = false;
        EW_HIT_DAMAGE_TYPE damageType = EW_HIT_DAMAGE_TYPE.PHYSICAL;
        // Networked: only the peer that owns the attacker computes the damage, so every peer
        // applies the same numbers.
        if (HasActionSwitchFlag(20) && attacker.Owner.IsNetworkSyncEnabled && IsNetworkSyncEnabled && attacker.Owner.IsMine)
        {
            int weaponIdx = 0;
            // Finds which of the owner's weapons did the hit so receivers can look it up by index;
            // 0 if none matches.
            for (int currentIdx = 0; currentIdx < attacker.Owner._currentWeapon.Count; currentIdx++)
            {
                if (attacker == (Attacker)attacker.Owner._currentWeapon[currentIdx])
                {
                    weaponIdx = currentIdx;
                    break;
                }
            }
            // Filtering and damage run once, on the attacker's side.
            countHasDone = CountDamage(attacker, eht, out canBlock, out isBlock, out isCriticalHit, out damage, out damageType);

            if (!countHasDone)
            {
                return;
            }

            // The RPC form depends on which network manager is in use; all forms carry position,
            // damage, hit type, weapon index, critical and damage type.
            if (VALMELORNetworkManager.UsingVALMELOR)
            {
                SendRPC(gameObject.name, this.GetType().FullName, "OnNetworkHurt", RPCMode.All, attacker.Owner.name,
                    attacker.Owner.Networkcontroller != null ? attacker.Owner.Networkcontroller.guid : null,
                    Networkcontroller.guid, thisTransform.position, damage, (int)eht, weaponIdx, isCriticalHit, (int)damageType);
            }
            else 
            {
                // The attacker is identified by its view id in the other two forms.
                if (NetworkManager.Instance.IsPhotonEnabled)
                {
                    int targetviewid = attacker.Owner.Networkcontroller._thisPhotonViewRPC.viewID;
                    SendRPC("OnRPCHurtPhoton", RPCMode.All, targetviewid, thisTransform.position, damage, (int)eht, weaponIdx, isCriticalHit, (int)damageType);
                }
                else
                {
                    NetworkViewID targetviewid = attacker.Owner.Networkcontroller._thisNetworkViewRPC.viewID;
                    SendRPC("OnRPCHurtUnity", RPCMode.All, targetviewid, thisTransform.position, damage, (int)eht, weaponIdx, isCriticalHit, (int)damageType);
                }
            }
                
        }
        else
        {
            // Non-networked path: compute and apply here.
            countHasDone = CountDamage(attacker, eht, out canBlock, out isBlock, out isCriticalHit, out damage, out damageType);
            if (countHasDone)
            {
                OnHurt(attacker, thisTransform.position, eht, canBlock, isBlock, isCriticalHit, damage, damageType);
            }
        }
    }

    /// <summary>
    /// Area hit with the NORMAL type.
    /// </summary>
    public void OnHurtRegion(Attacker attacker)
    {
        OnHurtRegion(attacker, EW_HIT_TYPE.NORMAL);
    }

    /// <summary>
    /// Area hit from a bullet with an explicit type, using the bullet path.
    /// </summary>
    public void OnHurtRegion(BulletBase bullet, EW_HIT_TYPE eht)
    {
        OnHurt(bullet, thisTransform.position, eht);
    }

    public void OnHurtRegion(BulletBase bullet)
    {
        OnHurtRegion(bullet, EW_HIT_TYPE.NORMAL);
    }


    /// <summary>
    /// Leaving triggers. Web ground re-applies the slow so it lasts InWebTime after leaving, a
    /// FORCE_BACK source releases this actor from its drag list, and leaving a web bullet restores
    /// speed unless frozen.
    /// </summary>
    void OnTriggerExit(Collider collision)
    {
        // Web slow applies only while running.
        if (collision.gameObject.layer == EW_CONST.LAYER_WEB && _currentState == EW_STATE_LIST.STATE_RUN)
        {
            _runSpeedScale = GameManager.Instance.LateGameConst.InWebSpeed;
            _inWebTime = GameManager.Instance.LateGameConst.InWebTime;
            return;
        }
        // Only objects carrying a MessageReciever are weapons or bullets.
        MessageReciever mr = collision.gameObject.GetComponent<MessageReciever>();
        if (mr == null)
        {
            return;
        }
        // Weapon hit boxes have a MessageReciever whose parent is an OBJ_ATTACK Attacker.
        if (mr.parent != null && mr.parent.ObjectType == EW_OBJECT_TYPE.OBJ_ATTACK)
        {
            
            // Removed from the attacker owner's drag list only while being knocked back by a
            // FORCE_BACK weapon.
            if (_currentState == EW_STATE_LIST.STATE_HURT && _beHitType == EW_HIT_TYPE.FORCE_BACK)
            {
                Attacker ba = mr.parent;
                if (ba.HitType == EW_HIT_TYPE.FORCE_BACK)
                {
                    ba.Owner.RemoveHitBackList(this);
                }
            }
        }
        else if (mr._bParent != null && mr._bParent.ObjectType == EW_OBJECT_TYPE.OBJ_BULLET)
        {
            // Leaving a FORCE_BACK bullet also ends the drag.
            BulletBase bullet = mr._bParent;
            if (bullet._hitType == EW_HIT_TYPE.FORCE_BACK)
            {
                bullet.RemoveHitBackList(this);
            }
            // Leaving a web bullet restores full speed unless a freeze bit is set, and ends the
            // web timer.
            if (bullet._isOnWebEffect && _currentState == EW_STATE_LIST.STATE_RUN)
            {
                if (!HasActionSwitchFlag(11) && !HasActionSwitchFlag(14))
                {
                    _runSpeedScale = 1;
                }
                _inWebTime = 0;
            }
        }
    }

    /// <summary>
    /// Staying in triggers: web ground keeps refreshing the slow, web bullets refresh it too, and
    /// DoT bullets keep extending their effect through AddAndLengthenDot.
    /// </summary>
    void OnTriggerStay(Collider collision)
    {
        if (HasActionSwitchFlag(2) || HasActionSwitchFlag(3))
        {
            return;
        }
        // Web ground is checked before the MessageReciever lookup and returns early.
        if (collision.gameObject.layer == EW_CONST.LAYER_WEB && _currentState == EW_STATE_LIST.STATE_RUN)
        {
            _runSpeedScale = GameManager.Instance.LateGameConst.InWebSpeed;
            _inWebTime = GameManager.Instance.LateGameConst.InWebTime;
            return;
        }
        MessageReciever mr = collision.gameObject.GetComponent<MessageReciever>();
        if (mr == null)
        {
            return;
        }
        // Only bullets matter while staying; weapons hit on enter.
        if (mr._bParent != null && mr._bParent.ObjectType == EW_OBJECT_TYPE.OBJ_BULLET)
        {
            BulletBase bullet = mr._bParent;

            if (bullet._isOnWebEffect && _currentState == EW_STATE_LIST.STATE_RUN)
            {
                _runSpeedScale = GameManager.Instance.LateGameConst.InWebSpeed;
                _inWebTime = GameManager.Instance.LateGameConst.InWebTime;
            }
            // Each frame inside extends the DoT up to the bullet's time and value.
            if (bullet._isOnDotEffect)
            {
                AddAndLengthenDot(bullet._dotType, bullet._dotTime, bullet._dotValueTotal);
            }
        }
    }

    /// <summary>
    /// Entering triggers: web ground slows. Weapons deal melee damage, routed through the attacker
    /// owner's peer in networked games, and bullets either slow (web) or hurt.
    /// </summary>
    void OnTriggerEnter(Collider collision)
    {
        // Bits 2 and 3 ignore all trigger contacts.
        if (HasActionSwitchFlag(2) || HasActionSwitchFlag(3))
        {
            return;
        }
        if (collision.gameObject.layer == EW_CONST.LAYER_WEB && _currentState == EW_STATE_LIST.STATE_RUN)
        {
            _runSpeedScale = GameManager.Instance.LateGameConst.InWebSpeed;
            _inWebTime = GameManager.Instance.LateGameConst.InWebTime;
            return;
        }
        MessageReciever mr = collision.gameObject.GetComponent<MessageReciever>();
        if (mr == null)
        {
            return;
        }
        // Weapon hit boxes, identified by the parent Attacker's object type.
        if (mr.parent != null && mr.parent.ObjectType == EW_OBJECT_TYPE.OBJ_ATTACK)
        {
            Attacker attacker = mr.parent;
            if (attacker.Owner == this) //cant hit self
            {
                return;
            }
            Vector3 pos = thisTransform.position;
            // Networked attacker: only the peer that owns it handles the hit. On other peers
            // nothing happens here and the RPC brings the result.
            if (HasActionSwitchFlag(20) && attacker.Owner.IsNetworkSyncEnabled)
            {
                // Both sides must be sync-enabled and the attacker's owner local.
                if (IsNetworkSyncEnabled && attacker.Owner.IsMine)
                {                  
                    int weaponIdx = 0;
                    for (int currentIdx = 0; currentIdx < attacker.Owner._currentWeapon.Count; currentIdx++)
                    {
                        if (attacker == (Attacker)attacker.Owner._currentWeapon[currentIdx])
                        {
                            weaponIdx = currentIdx;
                            break;
                        }
                    }
                    // The weapon's current hit type is sent as given.
                    EW_HIT_TYPE newEHT = attacker.HitType;
                    bool canBlock, isBlock, isCriticalHit;
                    float damage;
                    EW_HIT_DAMAGE_TYPE damageType = EW_HIT_DAMAGE_TYPE.PHYSICAL;
                    bool countHasDone = false;
                    countHasDone = CountDamage(attacker, newEHT, out canBlock, out isBlock, out isCriticalHit, out damage, out damageType);
                    if (!countHasDone)
                    {
                        return;
                    }
                    if (VALMELORNetworkManager.UsingVALMELOR)
                    {
                        SendRPC(gameObject.name, this.GetType().FullName, "OnNetworkHurt", RPCMode.All, attacker.Owner.name,
                            attacker.Owner.Networkcontroller != null ? attacker.Owner.Networkcontroller.guid : null, 
                            Networkcontroller.guid, thisTransform.position, damage, (int)newEHT, weaponIdx, isCriticalHit, (int)damageType);
                    }
                    else
                    {
                        if (NetworkManager.Instance.IsPhotonEnabled)
                        {
                            int targetviewid = attacker.Owner.Networkcontroller._thisPhotonViewRPC.viewID;
                            SendRPC("OnRPCHurtPhoton", RPCMode.All, targetviewid, thisTransform.position, damage, (int)newEHT, weaponIdx, isCriticalHit, (int)damageType);
                        }
                        else
                        {
                            NetworkViewID targetviewid = attacker.Owner.Networkcontroller._thisNetworkViewRPC.viewID;
                            SendRPC("OnRPCHurtUnity", RPCMode.All, targetviewid, thisTransform.position, damage, (int)newEHT, weaponIdx, isCriticalHit, (int)damageType);
                        }
                    }
                    
                }
            }
            else
            {
                // Mechanisms reset the attacker's damage scale to 1 before taking the hit.
                if (ObjectType == EW_OBJECT_TYPE.OBJ_MECHANISM)
                {
                    attacker.Owner.Hit_Params[17] = 1;
                }
                OnHurt(attacker, pos);
            }
        }
        else if (mr._bParent != null && mr._bParent.ObjectType == EW_OBJECT_TYPE.OBJ_BULLET)
        {
            // Web bullets slow while running; any other bullet goes through the bullet hurt path.
            BulletBase bullet = mr._bParent;
            if (bullet._isOnWebEffect && _currentState == EW_STATE_LIST.STATE_RUN)
            {
                _runSpeedScale = GameManager.Instance.LateGameConst.InWebSpeed;
                _inWebTime = GameManager.Instance.LateGameConst.InWebTime;
            }
            else
            {
                Vector3 pos = thisTransform.position;
                OnHurt(bullet, pos);

            }
        }
    }

    /********************************utility method*****************************/
    protected void SetRenderQueue(Transform model, int renderQueue)
    {
        // Sets the render queue on every material of every renderer under model. In Unity, reading
        // renderer.materials gives this renderer its own material copies.
        Transform[] all = model.GetComponentsInChildren<Transform>();
        foreach (Transform child in all)
        {
            if (child.gameObject.renderer != null)
            {
                for (int i = 0; i < child.gameObject.renderer.materials.Length; i++)
                {
                    // Applies to all material slots, not just the first.
                    child.gameObject.renderer.materials[i].renderQueue = renderQueue;
                }
            }
        }
    }

    /// <summary>
    /// Creates the equipment object for one slot from its prefab, or empties the slot when the
    /// prefab is null.
    /// </summary>
    protected virtual void InitEquip(GameObject prototype, EW_EQUIP_TYPE equipPart)
    {
        if (prototype != null)
        {
            _equiptInstance[(int)equipPart] = Instantiate(prototype) as GameObject;
        }
        else 
        {
            _equiptInstance[(int)equipPart] = null;
        }
    }

    //equip all
    public void EquipAllIds(string[] equipmentIds, int weaponLv)
    {
        // Exactly ten ids are required, one per equipment slot; any other count is ignored.
        int count = 10;
        if (equipmentIds == null || equipmentIds.Length != count)
        {
            return;
        }
        GameObject[] equipments = new GameObject[count];

        // The profile fills the array with equipment objects for these ids at the given weapon
        // level.
        GameManager.Instance.PlayerProfile.GetEquipmentInstanceWithIds(equipments, equipmentIds, weaponLv);
        EquipAllIntance(equipments);
    }

    /// <summary>
    /// Stores the given objects as they are (not copies) in the ten slots, activates weapon set 0,
    /// and attaches everything.
    /// </summary>
    public void EquipAllIntance(GameObject[] equipments)
    {
        for (int i = 0; i < 10; i++)
        {

            // Index order must follow EW_EQUIP_TYPE.
            InitEquipInstance(equipments[i], (EW_EQUIP_TYPE)i);
        }
        GetEquipLogic(ref _equiptInstance, 0);
        EquitWeaponAndArmorModule();
    }

    /// <summary>
    /// Stores an existing object in the slot without instantiating it.
    /// </summary>
    protected void InitEquipInstance(GameObject prototype, EW_EQUIP_TYPE equipPart)
    {
        if (prototype != null)
        {
            _equiptInstance[(int)equipPart] = prototype;
        }
        else
        {
            _equiptInstance[(int)equipPart] = null;
        }
    }

    protected virtual void DestoryEquips(GameObject[] equipList)
    {
    }

    protected virtual void ForecUpdateAllEquipsAndData(GameObject[] equipments)
    {
    }

    /// <summary>
    /// Builds every slot from the inspector prefabs, activates weapon set 0 and attaches them;
    /// non-players run this from Initialize.
    /// </summary>
    protected virtual void InitEquips()
    {
        InitEquip(_helm, EW_EQUIP_TYPE.HELM);

        InitEquip(_breast, EW_EQUIP_TYPE.BREAST);

        InitEquip(_shoulder, EW_EQUIP_TYPE.SHOUDER);

        InitEquip(_arm, EW_EQUIP_TYPE.ARM);

        InitEquip(_leg, EW_EQUIP_TYPE.LEG);

        InitEquip(_weapon11, EW_EQUIP_TYPE.WEAPON_1_1);

        InitEquip(_weapon12, EW_EQUIP_TYPE.WEAPON_1_2);

        InitEquip(_weapon21, EW_EQUIP_TYPE.WEAPON_2_1);

        InitEquip(_weapon22, EW_EQUIP_TYPE.WEAPON_2_2);

        InitEquip(_weaponSp, EW_EQUIP_TYPE.WEAPON_SP);
        // Weapon set 0 is the only set used in this class.
        GetEquipLogic(ref _equiptInstance, 0);
        
        EquitWeaponAndArmorModule();
    }

    public void LevelUpTo(int level)
    {
    }

    /// <summary>
    /// Shows the equipment of the chosen weapon set and caches each visible item's IObjectEW. With
    /// set 1, slots 5 and 6 are hidden; with set 0, slots 7 and 8 are hidden.
    /// </summary>
    protected void GetEquipLogic(ref GameObject[] equipInstances, int currentWeaponSet)
    {
        
		// Debug line for remote copies only.
		if (!IsMine)
		{
			Debug.Log ("GetEquipLogic.......");
		}
        
        // Empty slots are skipped and keep any earlier _equip entry.
        for (int i = 0; i < _equip.Length; i++)
        {
            if (equipInstances[i] != null)
            {
                // Hidden slots also keep their earlier _equip entry.
                if (currentWeaponSet == 1)
                {
                    if (i == 5 || i == 6)
                    {
                        equipInstances[i].SetActive(false);
                        continue;
                    }
                }
                if (currentWeaponSet == 0)
                {
                    if (i == 7 || i == 8)
                    {
                        equipInstances[i].SetActive(false);
                        continue;
                    }
                }
                
				    equipInstances[i].SetActive(true);
               
                
                // Only active items get a fresh component lookup here.
                _equip[i] = equipInstances[i].GetComponent<IObjectEW>();
            }
        }
    }

    /// <summary>
    /// Attaches active equipment. Weapons get this owner, join _currentWeapon and start disarmed.
    /// The first main weapon mounts on node_left_weapon and a second main becomes secondary on
    /// node_right_weapon; other models mount on their named bones. Finally it builds trail arrays
    /// matching _currentWeapon.
    /// </summary>
    protected virtual void EquitWeaponAndArmorModule()
    {
        
        // Marks whether the first main weapon has already been placed.
        bool haveMainWeapon = false;
        for (int i = 0; i < 10; i++)
        {
            // Only items active in the hierarchy are attached as equipment.
            if (_equiptInstance[i] != null && _equiptInstance[i].activeInHierarchy)
            {
                _equip[i] = _equiptInstance[i].GetComponent<IObjectEW>();
                if (_equip[i] != null && _equip[i].ObjectType == EW_OBJECT_TYPE.OBJ_ATTACK)
                {
                    string nodeName = String.Empty;
                    Attacker currentEquipmentAttacker = _equip[i] as Attacker;
                    // Owner is set before use because damage code reads Owner._damageSet.
                    currentEquipmentAttacker.Owner = this;
                    _currentWeapon.Add(currentEquipmentAttacker);
                    currentEquipmentAttacker._hitObject.layer = _attackNoneLayer;
                    // Only main weapons get a fixed node; other types keep nodeName empty and use
                    // each model's own bone name.
                    switch (currentEquipmentAttacker.WeaponType)
                    {
                        case EW_WEAPON_TYPE.WEAPON_MAIN:
                            // First main weapon goes to the left node.
                            if (!haveMainWeapon)
                            {
                                haveMainWeapon = true;
                                nodeName = "node_left_weapon";
                            }
                            else
                            {
                                // Any further main weapon becomes secondary on the right node.
                                nodeName = "node_right_weapon";
                                currentEquipmentAttacker.WeaponType = EW_WEAPON_TYPE.WEAPON_SECONDARY;
                            }
                            break;
                        case EW_WEAPON_TYPE.WEAPON_SECONDARY:
                            break;
                        case EW_WEAPON_TYPE.HEAD:
                            break;
                        case EW_WEAPON_TYPE.SHOULDER_LEFT:
                            break;
                        case EW_WEAPON_TYPE.SHOULDER_RIGHT:
                            break;
                    }
                    // EquipList holds the separate meshes that are mounted onto the character's
                    // bones.
                    EquipList mesh = _equiptInstance[i].GetComponent<EquipList>();
                    if (mesh != null)
                    {
                        if (mesh._modelList != null)
                        {
                            currentEquipmentAttacker.ModelList = mesh._modelList;
                            for (int j = 0; j < mesh._modelList.Length; j++)
                            {
                                if (mesh._modelList[j]._name.Length > 0 && mesh._modelList[j]._model != null)
                                {
                                    // A weapon with a fixed node mounts all its meshes there.
                                    if (nodeName.Length != 0)
                                    {
                                        mesh._modelList[j]._model.transform.parent = Utils.GetNode(nodeName, thisObject).transform;
                                    }
                                    else
                                    {
                                        mesh._modelList[j]._model.transform.parent = Utils.GetNode(mesh._modelList[j]._name, thisObject).transform;
                                    }
                                    mesh._modelList[j]._model.transform.localPosition = Vector3.zero;
                                    mesh._modelList[j]._model.transform.localRotation = Quaternion.identity;
                                    // Each mesh takes its new parent's local scale after being
                                    // zeroed in place.
                                    mesh._modelList[j]._model.transform.localScale = mesh._modelList[j]._model.transform.parent.localScale;
                                }
                            }
                        }
                    }
                }
                else 
                {
                    EquipList mesh = _equiptInstance[i].GetComponent<EquipList>();
                    if (mesh != null)
                    {
                        if (mesh._modelList != null)
                        {
                            for (int j = 0; j < mesh._modelList.Length; j++)
                            {
                                if (mesh._modelList[j]._name.Length > 0 && mesh._modelList[j]._model != null)
                                {
                                    mesh._modelList[j]._model.transform.parent = Utils.GetNode(mesh._modelList[j]._name, thisObject).transform;
                                    mesh._modelList[j]._model.transform.localPosition = Vector3.zero;
                                    mesh._modelList[j]._model.transform.localRotation = Quaternion.identity;
                                    mesh._modelList[j]._model.transform.localScale = mesh._modelList[j]._model.transform.parent.localScale;
                                }
                            }
                        }
                    }
                }
                // The item's root follows the actor at its origin.
                _equiptInstance[i].transform.parent = thisTransform;
                _equiptInstance[i].transform.localPosition = Vector3.zero;
                // Equipment draws in queue 2000.
                SetRenderQueue(_equiptInstance[i].transform, 2000);
                
            }
            else if (_equiptInstance[i] != null && !_equiptInstance[i].activeInHierarchy)
            {
                // Hidden items are still parented so they travel with the actor.
                _equiptInstance[i].transform.parent = thisTransform;
            }
        }
        // With effects on, each trail is taken from its weapon; with effects off, trails are
        // nulled and BladeSlide components destroyed.
        if (BladeSlide.isEffectOn)
        {
            _weaponTrail = new BladeSlide[_currentWeapon.Count];
            _pawTrail = new PawSlide[_currentWeapon.Count];
            for (int i = 0; i < _currentWeapon.Count; i++)
            {
                _weaponTrail[i] = (_currentWeapon[i] as Attacker)._weaponTrail;
                _pawTrail[i] = (_currentWeapon[i] as Attacker)._pawTrail;
            }
        }
        else
        {
            _weaponTrail = new BladeSlide[_currentWeapon.Count];
            _pawTrail = new PawSlide[_currentWeapon.Count];
            for (int i = 0; i < _currentWeapon.Count; i++)
            {
                _weaponTrail[i] = null;
                _pawTrail[i] = null;
            }
            // The weapon's trail reference is cleared and its BladeSlide component destroyed.
            for (int i = 0; i < _currentWeapon.Count; i++)
            {
                Attacker att = _currentWeapon[i] as Attacker;
                att._weaponTrail = null;
                BladeSlide bs = att._hitObject.GetComponentInChildren<BladeSlide>();
                if (bs != null)
                {
                    Destroy(bs);
                }
            }
        }
    }  
	
    /// <summary>
    /// Adds equipment stats into _hit_params, applies hard-mode attack scaling, sets power and
    /// stamina maximums, and fills _charInfo. The owner also checks each item's data validity
    /// against the profile.
    /// </summary>
    public virtual void EquitWeaponAndArmorData()
    {
		if (!IsMine)
		{
			ConsoleManager.Instance.OutputToConsole("EquitWeaponAndArmorData ", EW_OUTPUT_TYPE.NETWORK);
		}

        int i = 0;
        for (i = 0; i < 10; i++)
        {
            // Only attached, active items contribute.
            if (_equip[i] != null && _equiptInstance[i] != null && _equiptInstance[i].activeInHierarchy)
            {
                if (_equip[i].ObjectType == EW_OBJECT_TYPE.OBJ_ATTACK)
                {
                    float param2 = 0;
                    Attacker currentEquipmentAttacker = _equip[i] as Attacker;

                    //disable box  attacker
                    currentEquipmentAttacker._hitObject.layer = _attackNoneLayer;

                    // The weapon adds its stats to the stat array.
                    currentEquipmentAttacker.AddToTarget(ref _hit_params, ref param2);
                    // Extra weapons get a quarter of the main weapon's base damage: 80 becomes 20.
                    if (currentEquipmentAttacker.WeaponType != EW_WEAPON_TYPE.WEAPON_MAIN && currentEquipmentAttacker.WeaponType != EW_WEAPON_TYPE.WEAPON_SECONDARY)
                    {
                        currentEquipmentAttacker.BaseValue = (_currentWeapon[0] as Attacker).BaseValue / 4;
                    }
                    // Hard-mode enemies scale each weapon's base damage.
                    if (ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && GameManager.Instance.IsHardMode)
                    {
                        currentEquipmentAttacker.BaseValue *= CombatController.Instance.HardModeConfData._enemyAttScale;
                    }
                }
                else if (_equip[i].ObjectType == EW_OBJECT_TYPE.OBJ_ARMOR)
                {
                    Defender currentEquipmentDefender = _equip[i] as Defender;
                    currentEquipmentDefender.AddToTarget(ref _hit_params, ref _baseDefence);
                }
                // The owner reports invalid equipment data to the game manager per slot.
                if (IsMine)
                { 
                    if (_equip[i].ObjectType == EW_OBJECT_TYPE.OBJ_ARMOR || _equip[i].ObjectType == EW_OBJECT_TYPE.OBJ_ATTACK)
                    {
                        bool isDataValid = GameManager.Instance.PlayerProfile.IsEquipedItemDataValid((EW_EQUIP_TYPE)i);
                        if (isDataValid == false)
                        {
                            GameManager.Instance.PlayerProfile.IsDataValid = false;
                            GameManager.Instance.SetEquipmentDataInValidFlg((EW_EQUIP_TYPE)i);
                        }
                        else
                        {
                        	if(AppManager._isStageBuild)
                            {
   	 		                    GameManager.Instance.ClearEquipmentDataInValidFlg((EW_EQUIP_TYPE)i);
                            }
                        }
                    }
                }
            }
        }

        // Hard-mode enemies also scale every damage stat listed in EW_HIT_DAMAGE_SET.
        if (ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && GameManager.Instance.IsHardMode)
        {
            for (int j = 0; j < EW_CONST.EW_HIT_DAMAGE_SET.Length; j++)
            {
                int index = (int)EW_CONST.EW_HIT_DAMAGE_SET[j];
                _hit_params[index] *= CombatController.Instance.HardModeConfData._enemyAttScale;
            }
        }

        // Every actor's power maximum is set to the player value here.
        _hit_params[18] = GameManager.Instance.LateGameConst.MPMaxForPlayer;
        // Stamina is refilled to the player maximum.
        _staminaPoint = GameManager.Instance.LateGameConst.StMaxForPlayer;
        _charInfo._totalHp = _hit_params[0];

        _charInfo._totalRage = _hit_params[18];
        _charInfo._damagePerHit = 0;

        _charInfo._armor = 0;
        if (ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER && NetworkManager.Instance.IsMultiplayerEnabled)
        {
            PlayerWarrior tempWarrior = (PlayerWarrior)this;
            ConsoleManager.Instance.OutputToConsole("Info : player nid = " + tempWarrior._NID, EW_OUTPUT_TYPE.DAMAGE);
        }
        // Damage and defence indices are paired by position in the two lists and summed for the
        // summary.
        for (i = 0; i < EW_CONST.EW_HIT_DAMAGE_SET.Length; i++)
        {
            int damageIdx = (int)(EW_CONST.EW_HIT_DAMAGE_SET[i]);
            int defenseIdx = (int)(EW_CONST.EW_HIT_DEFENCE_SET[i]);
            _charInfo._damagePerHit += Hit_Params[damageIdx];
            ConsoleManager.Instance.OutputToConsole("attack  Hit_Params[" + EW_CONST.EW_HIT_DAMAGE_SET[i].ToString() + "] = " + Hit_Params[damageIdx], EW_OUTPUT_TYPE.DAMAGE);
            ConsoleManager.Instance.OutputToConsole("defense  Hit_Params[" + EW_CONST.EW_HIT_DAMAGE_SET[i].ToString() + "] = " + Hit_Params[defenseIdx], EW_OUTPUT_TYPE.DAMAGE);
            _charInfo._armor += Hit_Params[defenseIdx];
        }
        
        // Critical values are shown as percentages: 0.15 becomes 15.
        _charInfo._criticalChance = _hit_params[2] * 100;
        _charInfo._criticalDamage = _hit_params[3] * 100;

        if (ConsoleManager.Instance.IsActive)
        {
            ConsoleManager.Instance.OutputToConsole("total hp = " + _charInfo._totalHp.ToString(), EW_OUTPUT_TYPE.DAMAGE);
            ConsoleManager.Instance.OutputToConsole("total hp = " + _charInfo._totalHp.ToString(), EW_OUTPUT_TYPE.DAMAGE);
            ConsoleManager.Instance.OutputToConsole("total rage = " + _charInfo._totalRage.ToString(), EW_OUTPUT_TYPE.DAMAGE);
            ConsoleManager.Instance.OutputToConsole("total damage = " + _charInfo._damagePerHit.ToString(), EW_OUTPUT_TYPE.DAMAGE);
            ConsoleManager.Instance.OutputToConsole("total armor = " + _charInfo._armor.ToString(), EW_OUTPUT_TYPE.DAMAGE);
            ConsoleManager.Instance.OutputToConsole("total critical chance = " + _charInfo._criticalChance.ToString() + "%", EW_OUTPUT_TYPE.DAMAGE);
            ConsoleManager.Instance.OutputToConsole("total critical damage = " + _charInfo._criticalDamage.ToString() + "%", EW_OUTPUT_TYPE.DAMAGE);
        }
    }
    
    /********************************bullet method*****************************/
    protected void FireBullet(int param, EW_ANI_EVENT_TYPE eventType, int eventParam)//param is animstate
    {
        // Animation-event bullet firing. Defence and charge modules fire their own bullets.
        // Otherwise a FIRE_BULLET event with a non-negative id fires from the first attack's
        // bullet array, through its emitter when the entry is one.
        if (_currentState == EW_STATE_LIST.STATE_DEFENCE)
        {
            _defenseBase.FireBullet();
        }
        // The defence test is separate, so during defence a FIRE_BULLET event can also fire from
        // the bullet array.
        if (_currentState == EW_STATE_LIST.STATE_CHARGE)
        {
            _chargeBase.FireBullet();
        }
        else if (eventType == EW_ANI_EVENT_TYPE.FIRE_BULLET && eventParam > -1)
        {
            // Bullet data always comes from the first attack module.
            BulletArray ba = _allAttack[0]._bulletArray;
            BulletInfo bi = ba._bulletInfo[eventParam];
            bool bEmitter = bi._isEmitter;
            
            // An emitter entry fires another bullet entry listed in its emitter info.
            if (bEmitter)
            {
                BulletEmitterInfo bIfo = ba._emitterInfo[bi._emitterIndex];
                BulletInfo bi1 = ba._bulletInfo[bIfo._bulletIdx];
                // The emitter's interval is copied onto the shared bullet info before firing.
                bi._fireIntervalMS = bIfo._fireIntervalMS;
                BulletBase.FireBullet(this, bi1, bi);
            }
            else 
            {
                BulletBase.FireBullet(this, bi,null);
            }
            
        }
    }

    /// <summary>
    /// Immediately ends this actor without states. It works only if no die or destroy lock is set,
    /// then locks and marks it destroyed. Returns whether it acted.
    /// </summary>
    public bool KillSelf()
    {
        // A second call, or one after death began, returns false and does nothing.
        if (!_lockStateChange)
        {
            StopAllCoroutines();
            AniViewer.ResetAllInterface();
            if (_AI)
            {
                _AI.Reset();
            }
            DestroySelf();
            // Locked after DestroySelf so no later request changes state.
            _lockStateChange = true;
            _currentState = EW_STATE_LIST.STATE_DESTORY;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts combo hits for the local player and keeps the best count.
    /// </summary>
    public void AddComboCount()
    {
        if (IsPlayerSelf)
        {
            ComboCounter.Instance.CurrentCount++;
            if (ComboCounter.Instance.CurrentCount > GameManager.Instance.MaxComboHit)
            {
                GameManager.Instance.MaxComboHit = ComboCounter.Instance.CurrentCount;
            }
        }
    }
    

    /// <summary>
    /// Moves the models of the first weapon of type ewt onto the named node at nodeIdx and returns
    /// their previous parent. The node list is built on the first call. The first result is also
    /// remembered in _orgTransform with the weapon type.
    /// </summary>
    public Transform ActiveWeapon(EW_WEAPON_TYPE ewt, int nodeIdx)
    {
        Transform orgTransform = null;

        // Nodes are looked up once, when names exist and the array has not been built.
        if (_nodeArrayName != null && _nodeArrayName.Length > 0 && _nodeArray == null)
        {
            _nodeArray = new Transform[_nodeArrayName.Length];
            for (int i = 0; i < _nodeArrayName.Length; i++)
            {
                _nodeArray[i] = Utils.GetNode(_nodeArrayName[i], thisObject).transform;
            }
        }

        // Only the first weapon of the type is moved.
        for (int i = 0; i < _currentWeapon.Count; i++)
        {
            Attacker attacker = _currentWeapon[i] as Attacker;
            if (attacker.WeaponType == ewt)
            {
                EquipList mesh = attacker.thisObject.GetComponent<EquipList>();
                // An index past the node list moves nothing and leaves the result null.
                if (nodeIdx < _nodeArray.Length)
                {
                    orgTransform = SetWeaponNode(mesh, _nodeArray[nodeIdx]);
                    break;
                }
            }
        }
        // Remembered only while empty, so the first move's original parent is kept.
        if (_orgTransform == null)
        {
            _orgTransform = orgTransform;
            _changeWeaponType = ewt;
        }
        return orgTransform;
    }

    /// <summary>
    /// Moves the first weapon of the type to node and returns the old parent, or null when no
    /// weapon matches.
    /// </summary>
    public Transform SetWeaponNode(EW_WEAPON_TYPE ewt, Transform node)
    {
        Transform orgTransform = null;
        for (int i = 0; i < _currentWeapon.Count; i++)
        {
            Attacker attacker = _currentWeapon[i] as Attacker;
            if (attacker.WeaponType == ewt)
            {
                EquipList mesh = attacker.thisObject.GetComponent<EquipList>();
                orgTransform = SetWeaponNode(mesh, node);
                break;
            }
        }
        return orgTransform;
    }

    /// <summary>
    /// Moves every named mesh of the list to node, zeroed in place and scaled like the node, and
    /// returns the first mesh's previous parent.
    /// </summary>
    public Transform SetWeaponNode(EquipList el, Transform node)
    {
        Transform orgTransform = null;
        for (int i = 0; i < el._modelList.Length; i++)
        {
            if (el._modelList[i]._name.Length > 0 && el._modelList[i]._model != null)
            {
                // Only the first mesh's old parent is returned, so all meshes are assumed to share
                // it.
                if (orgTransform == null)
                {
                    orgTransform = el._modelList[i]._model.transform.parent;
                }
                el._modelList[i]._model.transform.parent = node;
                el._modelList[i]._model.transform.localPosition = Vector3.zero;
                el._modelList[i]._model.transform.localRotation = Quaternion.identity;
                // Meshes take the node's local scale.
                el._modelList[i]._model.transform.localScale = node.localScale;
            }
        }
        return orgTransform;
    }


    /// <summary>
    /// Decides whether camera animation events should apply for this actor. Remote synced copies in
    /// multiplayer mostly refuse. Local players in some states need bit 27, and state value 15 asks
    /// the charge module.
    /// </summary>
    public bool IsSetCameraAniEnabled(int param)
    {

        // Remote synced copies do not run camera events, except PvP players in the listed states
        // with bit 27.
        if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay && IsNetworkSyncEnabled && !IsMine)//# sync but not mine don`t set camera event
        {
            if (NetworkManager.Instance.IsPVPEnabled && ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
            {
                // The same four state values are tested in both branches.
                if (CurrentState == 3 || CurrentState == 2 || CurrentState == 4 || CurrentState == 10)
                {
                    if (HasActionSwitchFlag(27))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        else 
        {
            // Local players in those states allow camera events only with bit 27.
            if (ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
            {
                if (CurrentState == 3 || CurrentState == 2 || CurrentState == 4 || CurrentState == 10)
                {
                    if (!HasActionSwitchFlag(27))
                    {
                        return false;
                    }
                }
            }
            // In state value 15 the charge module decides, when there is one.
            if (CurrentState == 15 && _chargeBase != null)
            {
                return _chargeBase.IsSetCameraAniEnabled(param);
            }
            else 
            {
                return true;
            }
            
        }

    }
    /// <summary>
    /// Rolls for a DoT with the shared seeded pool: true when the chance is positive and above the
    /// next pool value. The seed advances on every roll, so peers with the same seed get the same
    /// results.
    /// </summary>
    public bool CanHaveDotEffect(float dotChance)
    {
        // Without a pool or with a zero chance, no DoT.
        if (dotChance > 0 && CombatController.Instance._bulletRndPool != null && dotChance > CombatController.Instance._bulletRndPool.Next(ref _bulletRandSeed))
        {
            return true;
        }
        else 
        {
            return false;
        }
    }

    /// <summary>
    /// Plays a named particle from the list. The owner of a networked actor also tells the other
    /// peers to play it.
    /// </summary>
    public void PlayEffect(string effectName)
    {
        // Only the owner broadcasts; other peers get the effect through OnRPCPlayEffect.
        if (HasActionSwitchFlag(20) && IsMine)
        {
            // This branch plays locally and returns, so the effect plays once.
            if (VALMELORNetworkManager.UsingVALMELOR)
            {
                SendRPC(gameObject.name, this.GetType().FullName, "OnRPCPlayEffect", RPCMode.Others, effectName, Networkcontroller.guid);
                AniViewer._particleListArray.PlayParticle(effectName);
                return;
            }
            else
            {
                SendRPC("OnRPCPlayEffect", RPCMode.Others, effectName);
            }
        }
        // The non-networked path, and the other RPC form, play locally here.
        AniViewer._particleListArray.PlayParticle(effectName);
    }

    /// <summary>
    /// Sets the object's layer and, outside PvP, tells other peers when this is the owned networked
    /// actor.
    /// </summary>
    public void SetLayer(int layer)
    {
        // In PvP layer changes stay local.
        if (!NetworkManager.Instance.IsPVPEnabled && HasActionSwitchFlag(20) && IsMine)
        {
            if (VALMELORNetworkManager.UsingVALMELOR)
            {
                SendRPC(gameObject.name, this.GetType().FullName, "OnRPCSetLayer", RPCMode.Others, layer);
                thisObject.layer = layer;
                return;
            }
            else
            {
                SendRPC("OnRPCSetLayer", RPCMode.Others, layer);
            }
        }
        thisObject.layer = layer;
    }
    //need sync
    public bool IsNeedSyncTransfrom()
    {
        // Transform sync is on for every actor.
        return true;
    }


    public virtual void OnHandleSepcialEquipmentSkill(EQUIPMENT_SKILL_TYPE specialEquipmentSkillType)
    {
    }

    /// <summary>
    /// Called when the network creates this actor. Remote copies get bit 21, which zeroes gravity,
    /// before the one-time Initialize.
    /// </summary>
    public override void OnNetworkInstance()
    {
        // Bit 21 is set before Initialize, which reads it to zero _gravity.
        if (!IsMine)
        {
            SetActionSwitchFlag(21);
        }
        Initialize();
    }

    #region Netowrk Sync RPC Procedures

    /// <summary>
    /// Network state change: applies only to this actor's guid and to enemies that have been born.
    /// It sets the pending animation event, clears drag victims and plays the state's clip
    /// directly.
    /// </summary>
    public void OnRPCChangeState(int stateCode, bool force, int eventType, int eventParam, string guid)
    {
        // RPCs arrive with a guid; other actors' messages are dropped.
        if (Networkcontroller.guid != guid)
        {
            return;
        }

        // Enemy updates before birth ends are ignored.
        if(ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && !IsBornOver)//ignor bullet 
        {
            return;
        }

        // Event type and id are set first so the clip's bullet events fire the right bullet.
        AniViewer._currentEventType = (EW_ANI_EVENT_TYPE)eventType;
        AniViewer._currentEventParam = eventParam;

        // Dragged victims are released before the new clip plays.
        ClearHitBackList();
        AniViewer.OnChangeStateInteral(stateCode, force, 1f);
    }

    /// <summary>
    /// Applies a reliable network snapshot. Players take HP, flags, buffs, defence step, level and
    /// charge data; other actors take HP and react to destroy, skill or hurt. Ignored for other
    /// guids and for unborn enemies.
    /// </summary>
    public void UpdateGeneric(Hashtable _networkData, string guid)
    {
        if (Networkcontroller.guid != guid)
        {
            return;
        }
        
        // Same birth filter as OnRPCChangeState.
        if (ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && !IsBornOver)
        {
            return;
        }
        // Seed and state are applied first so later logic uses them.
        BulletRandSeed = (int)_networkData[NetworkSync_Reliable.NetworkDataType.bulletRandSeed];
        CurrentState = (short)_networkData[NetworkSync_Reliable.NetworkDataType.currentState];
        CurrentAttackIdx = (int)_networkData[NetworkSync_Reliable.NetworkDataType.currentAttackIdx];
        if (ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
        {
            PlayerWarrior warrior = (PlayerWarrior)this;
            // Maximum HP is set before current HP so the bar ratio uses the new maximum.
            warrior.FullHpValue = (float)_networkData[NetworkSync_Reliable.NetworkDataType.maxhitPoint];
            warrior.HitPoint = (float)_networkData[NetworkSync_Reliable.NetworkDataType.hitPoint];
            // The whole bitmask is replaced, so local-only bits on the copy are overwritten.
            ActionSwitchFlag = (int)_networkData[NetworkSync_Reliable.NetworkDataType.actionSwitchFlag];

            // Potion buffs are added again locally when the flags show them but they are not
            // running.
            if (warrior.HasActionSwitchFlag(28) && warrior.HasActionSwitchFlag(25) && !warrior.IsDedendBuffActive)
            {
                warrior.AddPotionDefBuff();
            }
            if (warrior.HasActionSwitchFlag(28) && warrior.HasActionSwitchFlag(24) && !warrior.IsAttackGBuffActive)
            {
                warrior.AddPotionAttBuff();
            }
            // Defence step goes through the property, so the defence module changes step.
            DefenseStep = (short)_networkData[NetworkSync_Reliable.NetworkDataType.defenseStep];
            warrior.Level = (int)_networkData[NetworkSync_Reliable.NetworkDataType.level];

            CombatController.Instance._hud.SetLevelText(warrior._NID, warrior.Level);
            warrior.CurrentChargeSkill.CurrentChargingLv = (short)_networkData[NetworkSync_Reliable.NetworkDataType.currentChargingLv];
            // The charging effect stops when the step value is 2 or bit 12 is clear; the inline
            // note gives 1 as release and 2 as cancel.
            if ((short)_networkData[NetworkSync_Reliable.NetworkDataType.chargeStep] == 2 || !HasActionSwitchFlag(12))
            {
                //protocol enum  1 release 2 cancel
                warrior.CurrentChargeSkill.StopAllChargingParticleEffect();
                SoundManager.Instance.StopSoundEffect("charging_loop");
            }
        }
        else
        {
            // Non-players take only HP from the snapshot.
            HitPoint = (float)_networkData[NetworkSync_Reliable.NetworkDataType.hitPoint];
            // Reaching destroy on the owner forces destroy here, past any lock.
            if (CurrentState == (int)EW_STATE_LIST.STATE_DESTORY)
            {
                SetNextState(EW_STATE_LIST.STATE_DESTORY, true);
            }
            else if (CurrentState == (int)EW_STATE_LIST.STATE_SKILL || CurrentState == (int)EW_STATE_LIST.STATE_HURT)
            {
                // Skill or hurt snapshots clear bit 0 on the copy so it can be hit.
                ClearActionSwitchFlag(0);
            }
        }
    }

    /// <summary>
    /// Destroy broadcast from the server: runs the local destroy for the matching guid.
    /// </summary>
    public void OnRPCDestroyObject(string guid)
    {
        Logger.log(LOG_TYPE.Normal, "OnRPCDestroyObject() guid = " + guid + " Networkcontroller.guid = " + Networkcontroller.guid);
        if (Networkcontroller.guid != guid)
        {
            return;
        }

        OnDestroyObject();
    }

    /// <summary>
    /// Bind request for enemies with the matching guid; it starts the game manager's bind coroutine
    /// with the observer object and the given id.
    /// </summary>
    public void OnRPCBind(string _id, string guid)
    {
        if (Networkcontroller.guid != guid)
        {
            return;
        }

        Logger.log(LOG_TYPE.Normal, "OnRPCBind + guid = " + Networkcontroller.guid + ", objtype =" + ObjectType);
        // Only enemies are bound.
        if (ObjectType != EW_OBJECT_TYPE.OBJ_ENEMY)
        {
            return;
        }

        StartCoroutine(GameManager.Instance.OnBind(Networkcontroller.Observer.gameObject, _id));
    }

    /// <summary>
    /// Network transform update for this actor's guid; position, rotation and scale are set
    /// directly, with no smoothing.
    /// </summary>
    public void UpdateTranslation(Vector3 newPosition, Vector3 newScale, Quaternion newRotation, string guid)
    {
        if (guid != Networkcontroller.guid)
        {
            return;
        }

        gameObject.transform.position = newPosition;
        gameObject.transform.rotation = newRotation;
        gameObject.transform.localScale = newScale;
    }

    /// <summary>
    /// Receives a hurt computed on the attacker's side. It finds the attacker by name, preferring
    /// the manager's cache over GameObject.Find. Networked attackers are then matched by guid among
    /// objects with the same tag; attackers without a guid are used directly.
    /// </summary>
    public void OnNetworkHurt(string attackerGameobjectName, string attackerGuid, string guid, Vector3 pos, float damage, int eht, int currWeaponIdx, bool isCriticalHit, int damageType)
    {
        if (Networkcontroller.guid != guid)
        {
            return;
        }

        // The cached lookup avoids a scene-wide search when the name was found before.
        GameObject attackerPlayer = VALMELORNetworkManager.Instance.GetPreviousFoundGameObject(attackerGameobjectName);
        if (attackerPlayer == null)
        {
            attackerPlayer = GameObject.Find(attackerGameobjectName);
        }


        if (attackerPlayer == null)
        {
            Logger.logError( LOG_TYPE.Normal, "OnNetworkHurt(), unable to find Gameobject = " + attackerGameobjectName);
            return;
        }

        // Attackers with a guid are picked by guid, since several objects with the same tag can
        // exist.
        if (!string.IsNullOrEmpty(attackerGuid))
        {
            // All objects sharing the attacker's tag are searched for the matching guid.
            GameObject[] attackers = GameObject.FindGameObjectsWithTag(attackerPlayer.tag);
            if (attackers.Length == 0)
            {
                Logger.logError(LOG_TYPE.Normal, "OnNetworkHurt(), unable to find attackers with tag  = " + attackerPlayer.tag);
                return;
            }

            foreach (GameObject iter in attackers)
            {
                ActionController actionCtrlIter = iter.GetComponent<ActionController>();
                if (actionCtrlIter != null)
                {
                    if (actionCtrlIter.Networkcontroller != null)
                    {
                        if (actionCtrlIter.Networkcontroller.guid == attackerGuid)
                        {
                            HandleRPCHurt(actionCtrlIter.gameObject, pos, damage, eht, currWeaponIdx, isCriticalHit, damageType);
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            // No guid means a prop attacker, used as found by name.
            Logger.log(LOG_TYPE.Normal, "OnNetworkHurt Props!");
            HandleRPCHurt(attackerPlayer, pos, damage, eht, currWeaponIdx, isCriticalHit, damageType);
        }
    }

    /// <summary>
    /// Applies a network hurt on this peer: validates the attacker and weapon index, gives the
    /// weapon a fresh attack id and the sent hit type, skips immune targets, then runs OnHurt with
    /// the sent damage.
    /// </summary>
    public void HandleRPCHurt(GameObject attackerPlayer, Vector3 pos, float damage, int eht, int currWeaponIdx, bool isCriticalHit, int damageType)
    {
        if (attackerPlayer == null)
        {
            Logger.logError(LOG_TYPE.Normal, "Didn't find attacker player");
            return;
        }

        IObjectEW victim = attackerPlayer.GetComponent<IObjectEW>();
        if (victim == null)
        {
            Logger.logError(LOG_TYPE.Normal, "HandleRPCHurt() attacker has no IObjectEW = " + attackerPlayer.name);
            return;
        }
        // Non-player attackers of the same object type as this actor (for example enemy on enemy)
        // are ignored.
        if (victim.ObjectType != EW_OBJECT_TYPE.OBJ_PLAYER && victim.ObjectType == ObjectType)
        {
            return;
        }

        ActionController ac = victim as ActionController;
        // The weapon index must match an entry of the attacker's _currentWeapon.
        if (ac == null || ac._currentWeapon == null || currWeaponIdx < 0 || currWeaponIdx >= ac._currentWeapon.Count)
        {
            Logger.logError(LOG_TYPE.Normal, "HandleRPCHurt() invalid weapon index = " + currWeaponIdx + ", attacker = " + attackerPlayer.name);
            return;
        }
        Attacker currWeapon = ac._currentWeapon[currWeaponIdx] as Attacker;
        if (currWeapon == null || currWeapon.Owner == null)
        {
            Logger.logError(LOG_TYPE.Normal, "HandleRPCHurt() no attacker at weapon index = " + currWeaponIdx + ", attacker = " + attackerPlayer.name);
            return;
        }
        // A fresh id keeps this hit from being dropped as a repeat of an earlier one.
        currWeapon._attackID = ++currWeapon.Owner.AttackID;
        currWeapon.HitType = (EW_HIT_TYPE)eht;
        // Immunity bits 0 and 1 still apply on the receiving peer.
        if (HasActionSwitchFlag(0) || HasActionSwitchFlag(1))
        {
            Logger.logError(LOG_TYPE.Normal, "HandleRPCHurt() IN GOD MODE = " + name + ", attacker = " + attackerPlayer.name);
            return;
        }

        // canBlock and isBlock go in as false, but OnHurt still runs the defence module's own
        // block test.
        OnHurt(currWeapon, pos, currWeapon.HitType, false, false, isCriticalHit, damage, (EW_HIT_DAMAGE_TYPE)damageType);

        // Remote PvP players drop any hit type except dizzy right after the hit, so their copy
        // does not keep the reaction state.
        if (NetworkManager.Instance.IsPVPEnabled && ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER && IsMine == false)
        {
            if (BeHitType != EW_HIT_TYPE.FORCE_DIZZY)
            {
                BeHitType = EW_HIT_TYPE.NORMAL;
            }
        }
    }

    /// <summary>
    /// Plays a named particle sent by the owner, for the matching guid only.
    /// </summary>
    public void OnRPCPlayEffect(string effectName, string guid)
    {
        if (guid != Networkcontroller.guid)
        {
            return;
        }
        Logger.log(LOG_TYPE.Normal,"OnRPCPlayEffect() Playing effectName " + effectName);
        AniViewer._particleListArray.PlayParticle(effectName);
    }

    /// <summary>
    /// Shield RPC: showing the shield turns off the third-role camera. The actor is cast to
    /// EnemyBossDragon, so this only applies to the dragon boss.
    /// </summary>
    public void OnRPCShowShield(bool isShow)
    {
        if (isShow)
        {
            CameraController.Inst().Is3rdRoleCameraEnabled = false;
        }
        (this as EnemyBossDragon).OnShowShield(isShow);
    }

    /// <summary>
    /// Boss stage RPC for the dragon: stages 2 and 5 set immunity bit 1 and enable the crystal wall
    /// colliders. Fly stages also set bit 1 but disable the walls, and any other stage clears bit
    /// 1.
    /// </summary>
    public void OnRPCSetNextBossState(int state)
    {
        EnemyBossDragon dragon = this as EnemyBossDragon;
        if (dragon)
        {
            // The stage number is cast straight to the boss stage enum.
            dragon.BossState = (EW_ENEMY_STATE_STAGE)state;
            // The walls are switched only when the combat controller has them.
            if (dragon.BossState == EW_ENEMY_STATE_STAGE.STAGE_2 ||
                dragon.BossState == EW_ENEMY_STATE_STAGE.STAGE_5)
            {
                dragon.SetActionSwitchFlag(1);
                if (CombatController.Instance._crystalWallGroupCollide != null)
                {
                    CombatController.Instance._crystalWallGroupCollide.SetActive(true);
                }

            }
            else if (dragon.BossState == EW_ENEMY_STATE_STAGE.FLY_1 ||
                dragon.BossState == EW_ENEMY_STATE_STAGE.FLY_2)
            {
                dragon.SetActionSwitchFlag(1);

                if (CombatController.Instance._crystalWallGroupCollide != null)
                {
                    CombatController.Instance._crystalWallGroupCollide.SetActive(false);
                }

            }
            else
            {
                dragon.ClearActionSwitchFlag(1);
            }
        }
    }

    //Dragon
    public void OnRPCSetBossIsGod(bool isGod)
    {
        // Sets or clears immunity bit 1 for the boss from the network.
        if (isGod)
        {
            SetActionSwitchFlag(1);
        }
        else
        {
            ClearActionSwitchFlag(1);
        }
    }

    #endregion
}
