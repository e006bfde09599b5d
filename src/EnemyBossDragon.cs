/*
 * Runs a multi-stage dragon boss as a chain of coroutine states. ChangeState starts one state
 * coroutine, which loops each frame while _inState and, when the loop ends, calls ChangeState with
 * _nextState, so states follow one after another. Incoming damage goes through ReduceHp, which
 * drops hits while an invulnerability flag is set, scales the rest by a per-stage percentage and
 * asks the DragonAI to check its stage rules. Stage advances go through UpdateBossStage, which
 * picks a follow-up state such as flying, the crystal cutscene or tired, or sets rage flags, then
 * pushes the new stage's data into the AI. Shield visibility and stage changes are sent to other
 * peers by RPC when multiplayer is active.
 */
using System.Collections;
using UnityEngine;

public class EnemyBossDragon : ActionController
{
    /// <summary>
    /// Sub-phase inside STATE_FLY; its int value also selects the clip for take-off and fly-idle.
    /// Land() moves it to LANDING from outside the coroutine.
    /// </summary>
    protected EW_FLY_STATE _currentFlyState;
    /// <summary>
    /// Current boss stage. SetNextBossStage increments it by one, and its int value indexes
    /// DragonDamagePercent and is passed to ShowDragonMessage.
    /// </summary>
    protected EW_ENEMY_STATE_STAGE _bossState;
    /// <summary>
    /// Set when a stage advances, so further UpdateBossStage calls do nothing until the fly, tired,
    /// cutscene or provocate state starts and clears it again.
    /// </summary>
    private bool _isBossStageChanging = false;
    protected Shield _shield;
    private Collider _collider;
    /// <summary>
    /// Lets the crystal cutscene run once per fly cycle: entering a fly stage re-arms it and stage
    /// 2 or 5 consumes it. It starts true, so the first crystal stage triggers without an earlier
    /// flight.
    /// </summary>
    private bool _isCanSpawnCrystal = true;

    public EW_ENEMY_STATE_STAGE BossState
    {
        get { return _bossState; }
        set { _bossState = value; }
    }

    public Shield MagicShield
    {
        get { return _shield; }
    }

    protected override void Start()
    {
        // Turned off before base Start runs; STATE_FLY enables it again on take-off and on
        // landing.
        _charController.enabled = false;
        base.Start();
        _collider = GetComponent<BoxCollider>();
        _shield = GetComponentInChildren<Shield>();

        GameObject[] bossLootTriggers = GameObject.FindGameObjectsWithTag("LootPorts");

        // Anchors are matched to tagged objects by index, so there must be at least as many tagged
        // objects as anchors or the lookup throws.
        if (bossLootTriggers.Length > 0)
        {
            for (int i = 0; i < this._lootTrigger._lootFireAnchors.Length; ++i)
            {
                this._lootTrigger._lootFireAnchors[i]._anchorPos = bossLootTriggers[i].transform;
            }
        }
    }
    /// <summary>
    /// Called at the end of every state coroutine, so the next coroutine starts as the current one
    /// finishes. Any value without a case logs an error and falls back to idle.
    /// </summary>
    protected override void ChangeState(EW_STATE_LIST Function)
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
            case EW_STATE_LIST.STATE_PROVOCATE:
                StartCoroutine(STATE_PROVOCATE());
                break;
            case EW_STATE_LIST.STATE_FLY:
                StartCoroutine(STATE_FLY());
                break;
            case EW_STATE_LIST.STATE_TIRED:
                StartCoroutine(STATE_TIRED());
                break;
            case EW_STATE_LIST.STATE_CUTSCENE:
                StartCoroutine(STATE_CUTSCENE());
                break;

            default:
                Debug.LogError("miss state function");
                StartCoroutine(STATE_IDLE());
                break;
        }
    }

    /// <summary>
    /// After the base spawn handling, it switches to the boss camera aimed at "cameraFocus", sets
    /// stage 1 and loads that stage's data into the AI.
    /// </summary>
    public override void HandleBorn()
    {
        base.HandleBorn();

        //change to boss scene camera
        CombatController.Instance.OnRPCChangeCameraState(4, 2, "cameraFocus");
        BossState = EW_ENEMY_STATE_STAGE.STAGE_1;
        UpdateData();
    }

    /// <summary>
    /// Runs when the birth animation ends; param is not read. It marks birth as done, queues the
    /// taunt state and returns to the normal camera.
    /// </summary>
    public override void BornAniOver(int param)
    {
        _isBornOver = true;
        SetNextState(EW_STATE_LIST.STATE_PROVOCATE);

        Logger.logError(LOG_TYPE.Normal, "BornAniOver()");

        //change to normal scene camera
        CombatController.Instance.OnRPCChangeCameraState(1, 2, null);
    }

    /// <summary>
    /// Clears IN_GOD, so the dragon can be hurt while running, and locks rotation until the loop
    /// ends. The AI picks the run sub-state, and each sub-state's int value indexes a clip in the
    /// run table.
    /// </summary>
    protected override IEnumerator STATE_RUN()
    {
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
        _beHitType = EW_HIT_TYPE.NORMAL;
        _currentState = EW_STATE_LIST.STATE_RUN;

        _runSpeedScale = 1;
        AniViewer.SetAniSpeed(_runSpeedScale);

        _currentRunState = EW_RUN_STATE.NORMAL;
        int rr = (int)_currentState;

        CurrentAniCodeIdx = 0;
        if (AniViewer)
            AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);

        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;
        // for our want hit action
        float keepCommandTime = _buttonInterval;
        if (keepCommandTime < 0)
        {
            keepCommandTime = 0;
        }

        float timeCount = 0;
        // timeCount is passed by ref, so the AI can set or reset the run timer on entry and on
        // each update.
        if (_AI)
            _AI.EnterRun(ref timeCount);

        while (_inState)
        {
            // when in run, we can not lose command to attack now, because the command is break to this state.
            if (keepCommandTime >= 0)
            {
                keepCommandTime -= Time.deltaTime;
                if (keepCommandTime < 0)
                {
                    ResetAttackAndSkillCombo();
                }
            }

            if (_AI)
            {
                timeCount += Time.deltaTime;
                EW_RUN_STATE ews = _AI.UpdateRun(ref timeCount);
                // Only switch clips for a new run sub-state that has a clip in this state's
                // code table.
                if (ews != _currentRunState && (int)ews < _stateCode[rr].code.Length)
                {
                    CurrentAniCodeIdx = (int)ews;
                    _currentRunState = ews;
                    AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
                }
            }

            UpdateRunSpeed();
            yield return null;
        }

        // Restores the animation speed and rotation before handing over, because the next state
        // expects a scale of 1 and free rotation.
        _runSpeedScale = 1;
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
        AniViewer.SetAniSpeed(_runSpeedScale);

        ChangeState(_nextState);
    }

    protected IEnumerator STATE_FLY()
    {
        // IN_GOD_2 makes ReduceHp ignore all damage, so the dragon cannot be hurt while
        // airborne.
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ANGRY);

        //speed factor
        _runSpeedScale = 1;
        UpdateRunSpeed();

        // Collider and controller are enabled together for the flight; landing enables them again
        // before the state is left.
        _collider.enabled = true;
        _charController.enabled = true;
        _beHitType = EW_HIT_TYPE.NORMAL;
        _currentState = EW_STATE_LIST.STATE_FLY;
        _currentFlyState = EW_FLY_STATE.TAKE_OFF;

        bool isCanSpawnEnemies = true;

        int rr = (int)_currentState;
        ResetAttackAndSkillCombo();
        _moveSpeed = Vector3.zero;

        CurrentAniCodeIdx = 0;
        if (AniViewer)
            AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], true);

        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;

        // Clears the stage-change guard so the UpdateBossStage call made on landing can advance
        // the stage.
        _isBossStageChanging = false;

        // The fire range-damage callback is only hooked for this state and is unhooked on exit, so
        // it cannot fire in other states.
        AniViewer.ConnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);

        float deltaTime = 0;

        while (_inState)
        {
            if (_AI)
            {
                deltaTime += Time.deltaTime;
                _AI.RotateToTarget(deltaTime);

                // Sub-phases change only when the current clip finishes, so each phase lasts at
                // least one full clip. Fly-idle replays its clip each time until Land() changes
                // the sub-state.
                if (AniViewer.AllOver()) //if dragon's ani is over
                {
                    if (_currentFlyState == EW_FLY_STATE.TAKE_OFF)
                    {
                        _currentFlyState = EW_FLY_STATE.FLY_IDLE;
                        CurrentAniCodeIdx = (int)_currentFlyState;
                    }
                    else if (_currentFlyState == EW_FLY_STATE.FLY_IDLE)
                    {
                        // isCanSpawnEnemies is local, so the camera reset, stage message and wave
                        // spawn happen once per entry into this state, after the take-off and
                        // first idle clip.
                        if (isCanSpawnEnemies)
                        {
                            CombatController.Instance.ChangeCameraState(EW_CAMERA_TYPE.NORMAL, 2, null);
                            CombatController.Instance.ShowDragonMessage((int)BossState);
                            CombatController.Instance.SpawnDragonWaveEnemys();

                            isCanSpawnEnemies = false;
                        }

                        _currentFlyState = EW_FLY_STATE.FLY_IDLE;
                        CurrentAniCodeIdx = (int)_currentFlyState;
                    }
                    else if (_currentFlyState == EW_FLY_STATE.LANDING)
                    {
                        // Land() changes only the sub-state. The running fly-idle clip finishes
                        // first, then clip 2 plays while the sub-state becomes LANDED, and the end
                        // of that clip ends the flight.
                        CurrentAniCodeIdx = 2;
                        _currentFlyState = EW_FLY_STATE.LANDED;
                    }
                    else if (_currentFlyState == EW_FLY_STATE.LANDED)
                    {
                        // The guard was cleared on entry, so this advances the stage; the message
                        // shows the new stage.
                        UpdateBossStage();
                        CombatController.Instance.ShowDragonMessage((int)BossState);

                        SetNextState(EW_STATE_LIST.STATE_PROVOCATE);

                        _collider.enabled = true;
                        _charController.enabled = true;
                        // Leaves the loop at once instead of waiting for the next frame. The
                        // cleanup below still runs.
                        break;
                    }

                    // A clip is only played if the table has an entry at that index; otherwise the
                    // last clip stays.
                    if (CurrentAniCodeIdx < _stateCode[rr].code.Length)
                        AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
                }
            }
            yield return null;
        }

        // Removes the flight invulnerability before moving to the taunt state queued on landing.
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
        AniViewer.DisconnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);
        ChangeState(_nextState);
    }

    /// <summary>
    /// Only flips the sub-state, and STATE_FLY acts on it when its current clip ends. A call made
    /// before STATE_FLY starts is overwritten, because entry resets the sub-state to TAKE_OFF.
    /// </summary>
    protected void Land()
    {
        _currentFlyState = EW_FLY_STATE.LANDING;
    }

    protected IEnumerator STATE_TIRED()
    {
        // Clears both invulnerability flags, so the tired phase is the window in which the dragon
        // takes damage again after a shielded phase.
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);

        _isBossStageChanging = false;
        _currentState = EW_STATE_LIST.STATE_TIRED;
        _beHitType = EW_HIT_TYPE.NORMAL;

        float oldThreshold = _threshold;

        int rr = (int)_currentState;

        CurrentAniCodeIdx = 0;
        if (AniViewer)
            AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], true);

        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;

        _runSpeedScale = 0;
        float timeCount = 0;
        while (_inState)
        {
            // Halved every frame, so it decays quickly toward zero: after 10 frames it is 1/1024
            // of its start value. The copy taken on entry is restored when the state ends.
            _threshold *= 0.5f;

            if (_AI)
            {
                timeCount += Time.deltaTime;
            }
            yield return null;
        }

        _runSpeedScale = 1;
        _threshold = oldThreshold;
        ChangeState(_nextState);
    }

    /// <summary>
    /// Invulnerable for the whole cutscene, and the flag is not cleared on exit here. Clip 0 plays
    /// first, then the index moves to 1, so every later finished clip replays clip 1; the state
    /// table needs at least two clips.
    /// </summary>
    protected IEnumerator STATE_CUTSCENE()
    {
        Debug.Log("run in STATE_CUTSCENE , current state = " + _currentState);

        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
        _currentState = EW_STATE_LIST.STATE_CUTSCENE;
        _isBossStageChanging = false;

        int rr = (int)_currentState;

        CurrentAniCodeIdx = 0;
        if (AniViewer)
            AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], true);
        CurrentAniCodeIdx++;

        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;

        bool isSummonCrystaled = false;
        float time = 0;

        while (_inState)
        {

            // The index is already 1 after the increment, so the timer counts from the first
            // frame.
            if (CurrentAniCodeIdx > 0)
            {
                time += Time.deltaTime;
            }

            // After 5 seconds the taunt state is requested again every frame until the loop ends.
            if (time > 5.0f)
            {
                SetNextState(EW_STATE_LIST.STATE_PROVOCATE);
            }

            Debug.Log("run in STATE_CUTSCENE , running animation = " + AniViewer._currentAni);

            if (AniViewer.AllOver())
            {
                Debug.Log("run in STATE_CUTSCENE , ani over , running animation = " + AniViewer.ClipInfo.name);

                // On the first finished clip, the intro, this shows the stage message, spawns the
                // crystal and raises the shield. The local flag limits this to once per entry.
                if (!isSummonCrystaled)
                {
                    CombatController.Instance.ShowDragonMessage((int)BossState);
                    CombatController.Instance.SpawnDragonCrystal();
                    ShowShield(true);

                    isSummonCrystaled = true;
                }

                AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
            }

            yield return null;
        }

        Debug.Log("end in STATE_CUTSCENE , current state = " + _currentState);
        ChangeState(_nextState);
    }

    // RPC for showing shield
    public void ShowShield(bool isShow)
    {
        // Chooses the network layer: the VALMELOR layer if it is active, otherwise NetworkManager.
        // In multiplayer the OnRPCShowShield handler is sent with RPCMode.All, so it runs on every
        // peer; offline, the change is applied directly.
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            if (VALMELORNetworkManager.Instance.IsMultiplayerMode)
            {
                SendRPC("OnRPCShowShield", RPCMode.All, isShow);
            }
            else
            {
                OnShowShield(isShow);
            }
        }
        else
        {
            if (NetworkManager.Instance.IsMultiplayerEnabled)
            {
                SendRPC("OnRPCShowShield", RPCMode.All, isShow);
            }
            else
            {
                OnShowShield(isShow);
            }
        }

    }

    /// <summary>
    /// Applies the change locally. MagicShield is the child Shield found in Start, so a dragon with
    /// no child Shield fails here.
    /// </summary>
    public void OnShowShield(bool isShow)
    {
        if (isShow)
        {
            MagicShield.Show();
        }
        else
        {
            MagicShield.Hide();
        }
    }

    /// <summary>
    /// Stepping the enum by one assumes its declared order is the stage order. The guard is set
    /// before the RPC, and the stage is sent to the other peers only when RPC is enabled and this
    /// instance owns the object.
    /// </summary>
    private void SetNextBossStage()
    {
        _bossState = (_bossState + 1);

        Debug.Log("_bossState = " + _bossState + ", current state = " + CurrentState);
        _isBossStageChanging = true;
        if ((HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.RPC_ENABLED)) && IsMine)
            SendRPC("OnRPCSetNextBossState", RPCMode.Others, _bossState);
    }

    /// <summary>
    /// The cast assumes the attached AI is a DragonAI; any other AI type throws
    /// InvalidCastException. Without an AI nothing happens.
    /// </summary>
    public void UpdateData()
    {
        if (_AI)
        {
            DragonAI dragon = (DragonAI)_AI;

            dragon.OverrideData(BossState);
        }
    }

    /// <summary>
    /// Same as UpdateBossStage, including its guard.
    /// </summary>
    private void GoToNextBossStage()
    {
        UpdateBossStage();
    }

    /// <summary>
    /// Does nothing while a stage change is pending. Otherwise it advances one stage and acts on
    /// the new stage: fly stages, crystal stages 2 and 5, rage at stage 4, tired at stages 3 and 6,
    /// and fury at stage 7.
    /// </summary>
    public void UpdateBossStage()
    {
        if (_isBossStageChanging == true)
        {
            return;
        }

        SetNextBossStage();

        // Entering a flight re-arms the crystal cutscene and hides the crystal wall collider.
        if (_bossState == EW_ENEMY_STATE_STAGE.FLY_1 || _bossState == EW_ENEMY_STATE_STAGE.FLY_2)
        {
            _isCanSpawnCrystal = true;
            SetNextState(EW_STATE_LIST.STATE_FLY);

            if (CombatController.Instance._crystalWallGroupCollide != null)
            {
                CombatController.Instance._crystalWallGroupCollide.SetActive(false);
            }
        }
        else if (BossState == EW_ENEMY_STATE_STAGE.STAGE_2 || BossState == EW_ENEMY_STATE_STAGE.STAGE_5)
        {
            // The cutscene runs only if a flight re-armed it. The wall is enabled either way, and
            // StartDragonCrystalState enables it as well.
            if (_isCanSpawnCrystal == true)
            {
                StartDragonCrystalState();
                _isCanSpawnCrystal = false;
            }
            if (CombatController.Instance._crystalWallGroupCollide != null)
            {
                CombatController.Instance._crystalWallGroupCollide.SetActive(true);
            }
        }
        else if (_bossState == EW_ENEMY_STATE_STAGE.STAGE_4)
        {
            SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ANGRY);
        }
        else if (BossState == EW_ENEMY_STATE_STAGE.STAGE_3 || BossState == EW_ENEMY_STATE_STAGE.STAGE_6)
        {
            // Ends the shielded phase: the cutscene's invulnerability is removed, the shield is
            // hidden and the dragon goes to tired.
            ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);

            CombatController.Instance.ShowDragonMessage((int)BossState);
            SetNextState(EW_STATE_LIST.STATE_TIRED);

            if (MagicShield != null)
            {
                ShowShield(false);
            }
        }
        else if (_bossState == EW_ENEMY_STATE_STAGE.STAGE_7)
        {
            SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_FIERCE_FURY);
        }

        // Runs for every new stage, including stages with no branch above, so the AI always gets
        // the current stage's data.
        UpdateData();
    }

    /// <summary>
    /// Only the owner records damage, and only damage from players. It is stored per player _NID
    /// after stage scaling, so the NID must be a valid index into _damageFromPlayer.
    /// </summary>
    public override void DamageFromWho(float damage, ActionController ac)
    {
        if ((IsMine == true) && (ac.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER))
        {
            PlayerWarrior player = ac as PlayerWarrior;
            _damageFromPlayer[player._NID] += GetFinalDamage(damage);
        }
    }

    /// <summary>
    /// The split assumes exactly two players: player 0 gets its share and player 1 gets the rest,
    /// so 0.7 gives 0.3. The owner then sends the split to the clients.
    /// </summary>
    protected override void HandleDie()
    {
        base.HandleDie();

        if (IsMine == true && CombatController.Instance != null)
        {
            float playerDamage = GetDamagePercentFromPlayer(0);

            CombatController.Instance.DamagePercentFromPlayer[0] =
                playerDamage;
            CombatController.Instance.DamagePercentFromPlayer[1] =
                1 - playerDamage;
            CombatController.Instance.SendDragonDamagePercentToClient();

            // 龙死亡，镜头聚焦死亡龙
            CombatController.Instance.ChangeCameraState(EW_CAMERA_TYPE.FOCUS_OBJ, 2, "cameraFocus_crystal");
        }
    }

    /// <summary>
    /// The stage index is clamped to the last entry. With 3 percentages and stage index 5, index 2
    /// is used. The list must not be empty, because a count of 0 gives index -1. Without an AI the
    /// damage is returned unscaled.
    /// </summary>
    private float GetFinalDamage(float changeValue)
    {
        if (_AI)
        {
            float oriDamage = changeValue;
            int stageIndex = (int)BossState;

            int listCount = CombatController.Instance.GetDragonData().DragonDamagePercent.Length;

            if (stageIndex >= listCount)
            {
                stageIndex = listCount - 1;
            }
            float percent = CombatController.Instance.GetDragonData().DragonDamagePercent[stageIndex];
            changeValue *= percent;

            // Per-hit debug log, turned off by the cheat flag.
            if (CheatManager._disableHitInfo == false)
            {
                Debug.Log("dragon damege:" + oriDamage + " stageIndex:" + stageIndex + " percent:" + percent + " finalDamage:" + changeValue);
            }
        }

        return changeValue;
    }

    /// <summary>
    /// The dragon becomes invulnerable at once, before the cutscene state begins. The camera moves
    /// to the crystal focus, the third-person role camera is turned off, and the cutscene is
    /// queued.
    /// </summary>
    public void StartDragonCrystalState()
    {
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
        CombatController.Instance.ChangeCameraState(EW_CAMERA_TYPE.FOCUS_OBJ, 2, "cameraFocus_crystal");
        CameraController.Inst().Is3rdRoleCameraEnabled = false;

        if (CombatController.Instance._crystalWallGroupCollide)
        {
            CombatController.Instance._crystalWallGroupCollide.SetActive(true);
        }
        SetNextState(EW_STATE_LIST.STATE_CUTSCENE);
    }

    /// <summary>
    /// While either invulnerability flag is set, the hit is dropped completely: no damage and no AI
    /// hurt count. Otherwise the damage is scaled by stage, applied, and the AI's continuous-hurt
    /// count and stage check are updated.
    /// </summary>
    public override void ReduceHp(float changeValue, string killer, bool isCriticalHit, EW_HIT_DOT_TYPE_SET ehdt)
    {
        if ((HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2) == true) ||
            (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD) == true))
        {
            return;
        }

        changeValue = GetFinalDamage(changeValue);

        base.ReduceHp(changeValue, killer, isCriticalHit, ehdt);

        if (_AI)
        {
            DragonAI dragon = (DragonAI)_AI;
            dragon.ContinuousHurtCount++;
            dragon.UpdateBossStageState();
        }
    }

    /// <summary>
    /// Plays the taunt clip and clears the stage-change guard. Once the clip finishes, it asks for
    /// the run state every frame until the state ends.
    /// </summary>
    protected override IEnumerator STATE_PROVOCATE()
    {
        _currentState = EW_STATE_LIST.STATE_PROVOCATE;
        _beHitType = EW_HIT_TYPE.NORMAL;

        int rr = (int)_currentState;

        CurrentAniCodeIdx = 0;
        AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);

        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _isBossStageChanging = false;
        _inState = true;

        while (_inState)
        {
            if (AniViewer.AllOver())
            {
                SetNextState(EW_STATE_LIST.STATE_RUN);
            }

            yield return null;
        }

        ChangeState(_nextState);
    }

    protected override IEnumerator STATE_HURT()
    {
        _currentState = EW_STATE_LIST.STATE_HURT;
        int rr = (int)_currentState;

        ResetAttackCombo();

        // add force
        float speedUp = 0;
        float speedBack = 0;
        _hurtAniOver = false;

        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_MOVE);

        AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, HurtAniOver);

        Vector3 speedDirection = Vector3.zero;
        if (_hurtBase != null)
        {
            // Any non-zero hit type other than FORCE_HURT becomes FORCE_HURT before CountHit reads
            // it; type 0 is left as it is.
            if (_hurtBase.AttackHitInfo.BeHitType != 0 && _hurtBase.AttackHitInfo.BeHitType != EW_HIT_TYPE.FORCE_HURT)
            {
                _hurtBase.AttackHitInfo.BeHitType = EW_HIT_TYPE.FORCE_HURT;
            }

            // CountHit fills the knockback direction and speeds, the hurt clip index and
            // _threshold by ref, and that index then picks the clip below.
            _hurtBase.CountHit(Mass, ref speedDirection, ref speedUp, ref speedBack, ref _currentAniCodeIdx, ref _threshold);

            AniViewer.OnChangeState(_stateCode[rr].code[_currentAniCodeIdx]);
            _nextState = EW_STATE_LIST.STATE_THREADHOLD;
            _inState = true;
        }
        else
        {
            // Without a hurt source no clip is picked and _inState is not set here, so the loop
            // runs only if it was already true.
            _nextState = EW_STATE_LIST.STATE_IDLE;
        }

        // Start height for the fall check below.
        float orgY = thisTransform.position.y;

        if (_beHitType == EW_HIT_TYPE.FORCE_HURT || _beHitType == EW_HIT_TYPE.FORCE_KNOCK)
            _beHitType = EW_HIT_TYPE.NORMAL;

        if (_AI)
            _AI.OnEnterState(EW_STATE_LIST.STATE_HURT);

        while (_inState)
        {
            if (AniViewer.AllOver())
            {
                _hurtAniOver = true;
            }

            // Leaves only after the hurt clip has finished, with no backward speed left and the
            // dragon on the ground. Death comes first, then the AI's choice, then idle.
            if (_hurtAniOver && speedBack <= 0 && _charController.isGrounded())
            {
                if (!IsAlive)
                {
                    SetNextState(EW_STATE_LIST.STATE_DIE);
                }
                else if (_AI)
                {

                    EW_STATE_LIST nextState = _AI.GetNextState(EW_STATE_LIST.STATE_HURT, _isHitPlayer);
                    SetNextState(nextState);
                }
                else
                {
                    ConsiderNextState(EW_STATE_LIST.STATE_IDLE, true);
                }
            }

            // if below NPC, then go destory state with out die
            if (orgY - thisTransform.position.y > 50)
            {
                SetNextState(EW_STATE_LIST.STATE_DESTORY);
            }

            yield return null;
        }

        // Clears every flag the hurt handling may have set, so none carries into the next state.
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_MOVE);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY);

        if (_AI)
            _AI.OnLeaveState(EW_STATE_LIST.STATE_HURT);

        AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, HurtAniOver);
        //make the warrior stop.
        if (_nextState != EW_STATE_LIST.STATE_RUN && _nextState != EW_STATE_LIST.STATE_STAND)
        {
            _moveSpeed = Vector3.zero;
        }

        ChangeState(_nextState);
    }

    // for VALMELOR send rpc
    public void SendRPC(string methodName, RPCMode mode, params object[] args)
    {
        // ShowShield and SetNextBossStage call this overload. Outside VALMELOR it passes the call
        // to the base RPC path unchanged.
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            // Under VALMELOR, the call is addressed by object name and the concrete controller type's
            // full name.
            SendRPC(gameObject.name, GetComponent<ActionController>().GetType().FullName, methodName, mode, args);
        }
        else
        {
            base.SendRPC(methodName, mode, args);
        }
    }
}
