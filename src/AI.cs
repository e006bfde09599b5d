/*
 * Drives a character by synthetic input: decisions become stick and key presses that CommandEvent
 * forwards to whatever handlers are attached to StickPress and KeyPress, unless the owner carries
 * the NO_AI switch flag. A threat manager created in Awake supplies the current target, and Update
 * drops that target once it is dead or in the die state. InitAttackModule and InitSkillModule turn
 * each action's distance range into squared bounds plus weights. After them,
 * RestMinAttackAndSkillID finds the shortest-range actions, and GetRightDistance chooses one
 * attack or skill for a squared distance. GetNextState picks the state after an attack or a hurt
 * from cumulative chance thresholds.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class AI : MonoBehaviour
{
    /// <summary>
    /// Receives synthetic button input: isPress is true for a press and false for a release.
    /// </summary>
    public delegate void KeyHandle(bool isPress, ButtonInput.BUTTONID BUTTONID);

    /// <summary>
    /// Receives synthetic stick input with the stick direction; isPress is false on release.
    /// </summary>
    public delegate void StickHandle(bool isPress, Vector3 dir);

    /// <summary>
    /// Exclusive upper bound of the skill roll in GetRightDistance; zero or less means a skill
    /// never wins when an attack also fits.
    /// </summary>
    public int _skillWeight;

    public float _holdTimeInIdleMax = 2.0f;
    public float _holdTimeInIdleMin = 3.0f;
    public float _holdTimeInRunMax = 2.0f;
    public float _holdTimeInRunMin = 3.0f;
    public float _holdTimeInIdle = 3.0f;
    public float _holdTimeInRun = 0.3f;
    public float _holdTimeInRunRandomMin = 4.0f;
    public float _holdTimeInRunRandomMax = 6.0f;
    protected float _holdTimeInRunRandom = 2.0f;
    public ActionController _owner;

    public StickHandle StickPress;
    public KeyHandle KeyPress;
    /// <summary>
    /// Exclusive upper bound of the attack roll in GetRightDistance; zero or less means an attack
    /// never wins when a skill also fits. With the default 1 the roll is always 0, so whenever both
    /// fit and _skillWeight is positive, the skill wins.
    /// </summary>
    public int _attackWeight = 1;

    public float _attackSafeDistance;
    public float _attackSafeDistanceSqrt;
    public bool _hasSpecialAction = false;
    /// <summary>
    /// Width of the idle slice in the cumulative thresholds built by InitAttackModule;
    /// _chanceForRunRandom and then _chanceForProvocate follow it.
    /// </summary>
    public int _chanceForIdle = 0;
    public int _chanceForProvocate = 0;
    public int _chanceForRunRandom = 0;
    public int _chanceForDefense = 0;
    public float _defenseDistanceMax = 0;
    public bool _ignoreTicket;

    /// <summary>
    /// Maximum degrees RotateToTarget turns in one call.
    /// </summary>
    public float _angleSpeed = 1800.0f;
    public float _rotateTime = 0.3f;
    // components
    private bool _beActive;
    public Transform ThisTransform;
    /// <summary>
    /// Squared min and max distance per attack, index-parallel to _attackWeightArray, so they
    /// compare directly with sqrMagnitude without a square root.
    /// </summary>
    protected float[] _attackDistanceSqrtMin;
    protected float[] _attackDistanceSqrtMax;
    /// <summary>
    /// Squared ranges per skill; the dash, when given, takes the last slot.
    /// </summary>
    protected float[] _skillDistanceSqrtMin;
    protected float[] _skillDistanceSqrtMax;
    public float _runOuterRaduis;
    public float _runInnerRaduis;
    protected float _runOuterRaduisSqrt;
    protected float _runInnerRaduisSqrt;
    protected bool _seekEveryFrame;
    protected bool _inRotate;
    protected bool _TraceDirectly;
    protected THREAT_ACTOR _threadManager;
    protected PathFind _pathFinder;
    protected bool _inAttackPre;

    /// <summary>
    /// One bit per switch index; only the low 5 bits of an index matter.
    /// </summary>
    protected int _actionSwitchFlag;

    protected bool _beInTargDistance;

    // Use this for initialization
    public virtual void Awake()
    {
        // ThisTransform is the parent's transform, so the AI component sits on a child object and
        // moves and turns its parent.
        ThisTransform = transform.parent.transform;
        // Every threat call needs this manager, so Awake must run before SetThreat, Reset or
        // InitThreadManager.
        _threadManager = new THREAT_ACTOR();

    }

    public bool SeekEveryFrame
    {
        get { return _seekEveryFrame; }
        set { _seekEveryFrame = value; }
    }

    public Transform TargetTransform
    {
        get
        {
            if (_threadManager != null)
            {
                if (_threadManager.CurrentTarget != null)
                    return _threadManager.CurrentTarget;
            }
            return null;
        }
    }

    public ActionController TargetActor
    {
        get
        {
            if (_threadManager != null)
            {
                // The actor is returned only while a target transform exists, keeping it in step
                // with TargetTransform.
                if (_threadManager.CurrentTarget != null)
                    return _threadManager.CurrentActor;
            }
            return null;
        }
    }

    public bool HasActionSwitchFlag(int iValue)
    {
        // C# masks an int shift count to its low 5 bits, so this matches the explicit & 31 in the
        // setter and the clearer; index 33 tests bit 1.
        return (_actionSwitchFlag & (1 << iValue)) != 0;
    }

    public void SetActionSwitchFlag(int iValue)
    {
        _actionSwitchFlag |= (1 << (iValue & 31));
    }

    public void ClearActionSwitchFlag(int iValue)
    {
        _actionSwitchFlag &= ~(1 << (iValue & 31));
    }

    protected bool BeActive
    {
        get { return _beActive; }
        set
        {
            _beActive = false;
        }
    }

    /// <summary>
    /// Drops all threat entries and detaches every input handler; CommandEvent then delivers
    /// nothing until handlers are connected again.
    /// </summary>
    public void Reset()
    {
        _threadManager.Clear();
        KeyPress = null;
        StickPress = null;
    }

    /// <summary>
    /// src is taken by ref so the caller's delegate field itself changes, as in ConnectFuntion(ref
    /// ai.KeyPress, handler); Delegate.Remove in the disconnect overloads leaves null once the last
    /// handler is gone.
    /// </summary>
    public void ConnectFuntion(ref KeyHandle src, KeyHandle targ)
    {
        src = (KeyHandle)Delegate.Combine(src, targ);
    }

    public void DisconnectFuntion(ref KeyHandle src, KeyHandle targ)
    {
        src = (KeyHandle)Delegate.Remove(src, targ);
    }

    public void ConnectFuntion(ref StickHandle src, StickHandle targ)
    {
        src = (StickHandle)Delegate.Combine(src, targ);
    }

    public void DisconnectFuntion(ref StickHandle src, StickHandle targ)
    {
        src = (StickHandle)Delegate.Remove(src, targ);
    }

    public void SetThreat(float damage, ActionController targ)
    {
        _threadManager.SetThreat(damage, targ);
    }

    public virtual void RemoveThreatTarget(ActionController targ)
    {
        _threadManager.RemoveThreatTarget(targ);
        // When no target remains, turning stops and the stick and attack key are released so the
        // character does not keep acting on the removed target.
        if (TargetTransform == null)
        {
            EndToRotateToTarget();
            CommandEvent(COMMAND_TYPE.STICK_RELEASE, ThisTransform.forward);
            CommandEvent(COMMAND_TYPE.KEY_RELEASE, ButtonInput.BUTTONID.ATTACK);
        }
    }

    public void BeginToRotateToTarget()
    {
        _inRotate = true;
    }

    public void EndToRotateToTarget()
    {
        _inRotate = false;
    }

    public void OnDestroy()
    {
        KeyPress = null;
        StickPress = null;
    }

    public void RotateToTarget(float deltaTime)
    {
        if (TargetTransform != null)
        {
            Vector3 Direction = TargetTransform.position - ThisTransform.position;
            // The direction is flattened to the ground plane before normalizing, so height
            // differences never tilt the character.
            Direction.y = 0;
            Direction.Normalize();
            // While the target's facing and this facing differ by more than 5 degrees the turn is
            // capped at _angleSpeed degrees per call; otherwise forward is set straight to the
            // direction.
            if (Vector3.Angle(TargetTransform.forward, ThisTransform.forward) > 5)
            {
                // A zero direction, when both stand on the same spot in x and z, is skipped
                // because it has no look rotation.
                if (!Direction.Equals(Vector3.zero))
                {
                    Quaternion q = Quaternion.LookRotation(Direction, Vector3.up);
                    ThisTransform.rotation = Quaternion.RotateTowards(ThisTransform.rotation, q, _angleSpeed);
                }
            }
            else
            {
                if (!Direction.Equals(Vector3.zero))
                {
                    ThisTransform.forward = Direction;
                }
            }
        }
    }

    /// <summary>
    /// Sizes the skill arrays to sb.Length plus one if a dash is given; with neither, the arrays
    /// keep their earlier values.
    /// </summary>
    public void InitSkillModule(SkillBase[] sb, DashBase db)
    {
        int iSize = 0;
        if (sb != null)
            iSize = sb.Length;
        if (db != null)
            iSize++;
        if (iSize > 0)
        {
            _skillWeightArray = new int[iSize];
            _skillName = new string[iSize];
            _skillDistanceSqrtMin = new float[iSize];
            _skillDistanceSqrtMax = new float[iSize];
            int i = 0;
            if (sb != null)
            {
                for (i = 0; i < sb.Length; i++)
                {
                    _skillWeightArray[i] = sb[i]._attackWeight;
                    _skillDistanceSqrtMin[i] = sb[i]._attackDistanceMin * sb[i]._attackDistanceMin;
                    _skillDistanceSqrtMax[i] = sb[i]._attackDistanceMax * sb[i]._attackDistanceMax;
                    _skillName[i] = "SkillBase";
                }
            }
            if (db != null)
            {
                // i equals sb.Length here, or 0 when sb is null, so the dash fills the last slot.
                _skillWeightArray[i] = db._attackWeight;
                _skillName[i] = "DashBase";
                _skillDistanceSqrtMin[i] = db._attackDistanceMin * db._attackDistanceMin;
                _skillDistanceSqrtMax[i] = db._attackDistanceMax * db._attackDistanceMax;
                i++;
            }
        }
    }

    /// <summary>
    /// Writes the agent's desired velocity, flattened to the ground, and returns true only when a
    /// path exists and no component is NaN; on false speedDirection is left unchanged.
    /// </summary>
    public bool GetNavWay(ref Vector3 speedDirection, NavMeshAgent navAgent)
    {
        if (navAgent.hasPath)
        {
            if (!float.IsNaN(navAgent.desiredVelocity.x))
            {
                if (!float.IsNaN(navAgent.desiredVelocity.y))
                {
                    if (!float.IsNaN(navAgent.desiredVelocity.z))
                    {
                        speedDirection = navAgent.desiredVelocity;
                        speedDirection.y = 0;
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public void InitAttackModule(ref AttackBase[] ab)
    {
        int i;
        if (ab != null && ab.Length > 0)
        {
            _attackWeightArray = new int[ab.Length];
            _attackWeightArray[0] = ab[0]._attackWeight;
            for (i = 1; i < _attackWeightArray.Length; i++)
            {
                _attackWeightArray[i] = ab[i]._attackWeight;
            }

            _attackDistanceSqrtMin = new float[ab.Length];
            _attackDistanceSqrtMax = new float[ab.Length];
            for (i = 0; i < _attackDistanceSqrtMin.Length; i++)
            {
                _attackDistanceSqrtMin[i] = ab[i]._attackDistanceMin * ab[i]._attackDistanceMin;
                _attackDistanceSqrtMax[i] = ab[i]._attackDistanceMax * ab[i]._attackDistanceMax;
            }
        }
        if (_hasSpecialAction)
        {
            // Cumulative thresholds for GetNextState: with idle 30, run random 20 and provocate 10
            // they become 30, 50, 60.
            _specialActionWeight = new int[3];
            _specialActionWeight[0] = _chanceForIdle;
            _specialActionWeight[1] = _specialActionWeight[0] + _chanceForRunRandom;
            _specialActionWeight[2] = _specialActionWeight[1] + _chanceForProvocate;
        }
    }

    // Update is called once per frame
    public void Update()
    {
        // Nothing is checked while combat is paused.
        if (CombatController._inPause) return;
        if (TargetTransform)
        {
            // STATE_DIE counts as dead even while IsAlive is still true.
            if (!TargetActor.IsAlive || TargetActor.CurrentState == (int)EW_STATE_LIST.STATE_DIE)
            {
                // Removing the target may also release the stick and attack key, see
                // RemoveThreatTarget.
                RemoveThreatTarget(TargetActor);
            }
        }

    }

    protected int GetActionID(float[] amin, float[] amax, int[] weight, float disSqrt, int minid)
    {
        int aid = -1;
        if (amin == null || amin.Length <= 0)
            return aid;
        // Closer than the shortest-range action allows: that action is chosen anyway instead of
        // none.
        if (minid > -1 && disSqrt < amin[minid])
            aid = minid;
        else
        {
            int attackWeight = 0, cweight;
            // Each fitting action with weight 0 or more rolls 0 to weight inclusive and the
            // highest roll wins, ties keeping the earlier one; with weights 2 and 5 and rolls 1
            // and 3, the second wins. A first roll of 0 lets the next fitting action take over as
            // if first. With nothing fitting, -1 is returned.
            for (int i = 0; i < amin.Length; i++)
            {
                if (disSqrt >= amin[i] && disSqrt <= amax[i] && weight[i] >= 0)
                {
                    if (attackWeight == 0 && weight[i] >= 0)
                    {
                        aid = i;
                        attackWeight = UnityEngine.Random.Range(0, weight[i] + 1);
                    }
                    else
                    {
                        cweight = UnityEngine.Random.Range(0, weight[i] + 1);
                        if (cweight > attackWeight)
                        {
                            attackWeight = cweight;
                            aid = i;
                        }
                    }
                }
            }
        }
        return aid;
    }

    public void RestMinAttackAndSkillID()
    {
        // Starting at 65535 means an action whose squared minimum is 65535 or more is never
        // picked; negative weights are skipped. Call after both Init methods so GetActionID gets
        // valid minimum ids.
        float min = 65535;
        _minAttackID = -1;
        if (_attackDistanceSqrtMin != null)
        {
            for (int i = 0; i < _attackDistanceSqrtMin.Length; i++)
            {
                if (min > _attackDistanceSqrtMin[i] && _attackWeightArray[i] >= 0)
                {
                    min = _attackDistanceSqrtMin[i];
                    _minAttackID = i;
                }
            }
        }
        min = 65535;
        _minSkillID = -1;
        if (_skillDistanceSqrtMin != null)
        {
            for (int i = 0; i < _skillDistanceSqrtMin.Length; i++)
            {
                if (min > _skillDistanceSqrtMin[i] && _skillWeightArray[i] >= 0)
                {
                    min = _skillDistanceSqrtMin[i];
                    _minSkillID = i;
                }
            }
        }

    }

    public bool GetRightDistance(float disSqrt, out int attackID, out int skillID)
    {
        bool bRet = false;
        attackID = GetActionID(_attackDistanceSqrtMin, _attackDistanceSqrtMax, _attackWeightArray, disSqrt, _minAttackID);
        skillID = GetActionID(_skillDistanceSqrtMin, _skillDistanceSqrtMax, _skillWeightArray, disSqrt, _minSkillID);

        // Random.Range with ints excludes the upper bound.
        int iAttackWeightRand = UnityEngine.Random.Range(0, _attackWeight);
        int iSkillWeightRand = UnityEngine.Random.Range(0, _skillWeight);
        // When both are found one is cleared, so at most one action comes back; true means
        // attackID or skillID holds a choice.
        if (attackID == -1 && skillID == -1)
            bRet = false;
        else if (attackID == -1 || skillID == -1)
            bRet = true;
        else
        {
            if (_attackWeight <= 0)
            {
                attackID = -1;
                bRet = true;
            }
            else if (_skillWeight <= 0)
            {
                skillID = -1;
                bRet = true;
            }
            else if (iAttackWeightRand <= iSkillWeightRand)
            {
                attackID = -1;
                bRet = true;
            }
            else
            {
                skillID = -1;
                bRet = true;
            }
        }
        return bRet;
    }

    public virtual void EnterRun(ref float timeCount)
    {
    }

    public virtual void EnterRunRandom(ref float timeCount)
    {
    }

    public virtual void EnterIdle(ref float timeCount)
    {
        CommandEvent(COMMAND_TYPE.STICK_RELEASE, Vector3.zero);
    }

    public virtual void UpdateIdle(ref float timeCount)
    {
    }

    /// <summary>
    /// Without _hasSpecialAction or a target the result is STATE_IDLE; when _hasSpecialAction is
    /// set, InitAttackModule must already have built the thresholds.
    /// </summary>
    public virtual EW_STATE_LIST GetNextState(EW_STATE_LIST currentState, bool hitPlayer)
    {
        EW_STATE_LIST stateEsl = EW_STATE_LIST.STATE_IDLE;
        if (_hasSpecialAction && TargetActor != null)
        {
            if (currentState == EW_STATE_LIST.STATE_ATTACK)
            {
                if (hitPlayer)
                {
                    // After a hit the roll starts at the run-random threshold, so idle is
                    // excluded: a roll below the provocate threshold gives STATE_PROVOCATE; with a
                    // provocate chance of 0 the range is empty, the roll equals the run-random
                    // threshold and STATE_RUNRANDOM follows.
                    int iRandomValue = UnityEngine.Random.Range(_specialActionWeight[1], _specialActionWeight[_specialActionWeight.Length - 1]);
                    int index = 1;
                    for (int i = 1; i < _specialActionWeight.Length; i++)
                        if (iRandomValue < _specialActionWeight[i])
                        {
                            index = i;
                            break;
                        }
                    if (index == 2)
                    {
                        stateEsl = EW_STATE_LIST.STATE_PROVOCATE;
                    }
                    else if (index == 1)
                    {
                        stateEsl = EW_STATE_LIST.STATE_RUNRANDOM;
                    }

                }
                else
                {

                    // After a miss the roll covers idle and run random: with thresholds 30 and 50,
                    // a roll of 12 gives STATE_IDLE with the stick released and 40 gives
                    // STATE_RUNRANDOM; if both chances are 0 the roll is 0 and idle is chosen.
                    int iRandomValue = UnityEngine.Random.Range(0, _specialActionWeight[_specialActionWeight.Length - 2]);
                    int index = 0;
                    for (int i = 0; i < _specialActionWeight.Length - 1; i++)
                        if (iRandomValue < _specialActionWeight[i])
                        {
                            index = i;
                            break;
                        }
                    if (index == 0)
                    {
                       stateEsl = EW_STATE_LIST.STATE_IDLE;
                       CommandEvent(COMMAND_TYPE.STICK_RELEASE, ThisTransform.forward);
                    }
                    else if (index == 1)
                    {
                        stateEsl = EW_STATE_LIST.STATE_RUNRANDOM;
                    }
                }
            }
            // A hurt state leads to STATE_RUN.
            if (currentState == EW_STATE_LIST.STATE_HURT)
            {
                stateEsl = EW_STATE_LIST.STATE_RUN;
            }
        }
        return stateEsl;
    }

    /// <summary>
    /// Rebuilds threat: every living player in CombatController.Instance.Players gets SetThreat(1),
    /// then the nearest gets SetThreat(2); if the nearest is first in the list that second call is
    /// not made.
    /// </summary>
    public void InitThreadManager()
    {
        _threadManager.Clear();
        List<ActionController> alist = new List<ActionController>();
        foreach (GameObject go in CombatController.Instance.Players)
        {
            ActionController ac = go.GetComponent<ActionController>();
            if (ac.IsAlive)
                alist.Add(ac);
        }
        if (alist.Count > 0)
        {
            int iMinIndex = 0;
            ActionController ac = alist[0];
            _threadManager.SetThreat(1, ac);
            float minValue = (ac.thisTransform.position - ThisTransform.position).sqrMagnitude;
            for (int i = 1; i < alist.Count; i++)
            {
                ac = alist[i];
                _threadManager.SetThreat(1, ac);
                float curValue = (ac.thisTransform.position - ThisTransform.position).sqrMagnitude;
                if (curValue < minValue)
                {
                    iMinIndex = i;
                    minValue = curValue;
                }
            }
            if (iMinIndex > 0 && alist.Count > 1)
            {
                ac = alist[iMinIndex];
                _threadManager.SetThreat(2, ac);
            }
        }
    }

    /// <summary>
    /// The default reports NORMAL and changes no timer.
    /// </summary>
    public virtual EW_RUN_STATE UpdateRun(ref float timeCount)
    {
        EW_RUN_STATE erst = EW_RUN_STATE.NORMAL;
        return erst;
    }

    public virtual EW_RUN_STATE UpdateRandomRun(ref float timeCount)
    {
        EW_RUN_STATE erst = EW_RUN_STATE.NORMAL;
        return erst;
    }

    public virtual void UpdateAttack(ref float timeCount, float deltaTime)
    {
    }

    public virtual void OnEnterState(EW_STATE_LIST esl)
    {
    }

    public virtual void OnLeaveState(EW_STATE_LIST esl)
    {
    }

    protected void Init()
    {
    }

    /// <summary>
    /// Per-action weights, index-parallel to the squared range arrays; a negative weight excludes
    /// that action from selection.
    /// </summary>
    protected int[] _attackWeightArray;
    protected int[] _skillWeightArray;
    protected string[] _skillName;
    /// <summary>
    /// Cumulative idle, run-random and provocate thresholds from InitAttackModule.
    /// </summary>
    protected int[] _specialActionWeight;
    /// <summary>
    /// Index of the shortest-range attack and skill, set by RestMinAttackAndSkillID; -1 when none.
    /// </summary>
    protected int _minAttackID = -1;
    protected int _minSkillID = -1;


    // All command is sent by EW through command events.
    //
    public void CommandEvent(COMMAND_TYPE cmt, object param1)
    {
        // While the owner has NO_AI, all AI input is dropped.
        if (_owner == null || _owner.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NO_AI)) return;
        // param1 must be a Vector3 for stick commands and a boxed int or ButtonInput.BUTTONID for
        // key commands; other command types are ignored.
        switch (cmt)
        {
            case COMMAND_TYPE.STICK_PRESS:
                Vector3 dir = (Vector3)param1;
                if (StickPress != null)
                    StickPress(true, dir);

                break;

            case COMMAND_TYPE.STICK_RELEASE:
                Vector3 dirr = (Vector3)param1;
                if (StickPress != null)
                    StickPress(false, dirr);
                break;

            case COMMAND_TYPE.KEY_PRESS:
                ButtonInput.BUTTONID bname = (ButtonInput.BUTTONID)((int)param1);
                if (KeyPress != null)
                    KeyPress(true, bname);
                break;

            case COMMAND_TYPE.KEY_RELEASE:
                ButtonInput.BUTTONID bnamee = (ButtonInput.BUTTONID)((int)param1);
                if (KeyPress != null)
                    KeyPress(false, bnamee);
                break;
        }
    }
}
