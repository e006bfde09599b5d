/*
 * Drives a player-controlled warrior on top of ActionController: stat properties clamp their
 * values and raise HUD events, a bitmask records special-equipment skills, buffs map to action
 * flags and coroutines, and coroutine states cover dying, reviving, PvP respawn and the special
 * dance. Awake registers the player with CombatController and picks the first state. Start then
 * copies attributes, builds equipment, wires input and animation callbacks, and enters that state
 * through ChangeState. Each STATE_* coroutine loops while _inState is true and then hands control
 * to _nextState. In networked play the same object exists on every peer: IsMine decides which copy
 * owns the data, and SendRPC carries deaths, revives, equipment and scores to the other copies by
 * method name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Plugins.ASocial;

public class PlayerWarrior : ActionController
{
    #region Public variables
    /// <summary>
    /// Display name shown in the HUD. On the UsingVALMELOR path the owner takes the participant
    /// name shortened by the static name helper below; otherwise it takes NetworkManager's nickname
    /// unchanged. The remote copy gets it from OnRPCGetPlayerInfo, shortened by the client-side
    /// helper.
    /// </summary>
    public string _NickName = string.Empty;
    /// <summary>
    /// Slot index used to pick HUD entries and indicator prefabs. On the UsingVALMELOR path the
    /// room creator gets 0 and the other peer gets 1; remote copies receive it through
    /// OnRPCGetPlayerInfo.
    /// </summary>
    public int _NID;
    /// <summary>
    /// Only changed through SetScoresAndRank, which Awake calls with an empty rank and
    /// OnRPCGetFinalScore calls with the final result.
    /// </summary>
    private string _rank = string.Empty;
	
    /// <summary>
    /// Arguments are the NID, the new HP as a fraction of max HITPOINT, and the fraction from
    /// before the change.
    /// </summary>
    public System.Action<int, float, float> OnPlayerHPChange;
    /// <summary>
    /// Arguments are the NID and power as a fraction of max MANAPOINT.
    /// </summary>
    public System.Action<int, float> OnPowerPointChange;
    /// <summary>
    /// Arguments are the NID and stamina divided by a fixed 100.
    /// </summary>
    public System.Action<int, float> OnStaminaPointChange;

	public Transform _criticalBarPos;
    /// <summary>
    /// Searched by EW_BUFFER_TYPE in BufferEffectSource, which reads entries 0 to 15 in order until
    /// one matches, so the array needs 16 entries unless a match comes earlier.
    /// </summary>
    public BufferEffectsConf[] _BufferEffects;
    public Transform _bufferEffectPos;
    /// <summary>
    /// Static, so it applies to every PlayerWarrior. When true, InitEquips keeps the prefab's own
    /// equipment instead of rebuilding it from PlayerProfile.
    /// </summary>
    public static bool equipmentFormPrefab = false;
    #endregion

    #region Private variables
    private int _level;//player level;
    private bool _isAttackBuffActive;
    /// <summary>
    /// Set only by ActiveEquipmentSkill, and only when a GANGNUM_STYLE_DANCE item is equipped and
    /// CombatController allows it.
    /// </summary>
    private bool _canDance;
    private bool _isDefendBuffActive;
    /// <summary>
    /// Both arrays are indexed by (int)EQUIPMENT_SKILL_TYPE and filled by
    /// GameManager.GetSpecialEquipmentInfo, so skill values must stay below 8. A ratio is the
    /// trigger chance checked in OnHandleSepcialEquipmentSkill; a value is the size of the effect.
    /// </summary>
    private float[] _specialEquipSkillRatios = new float[8];
    private float[] _specialEquipSkillValues = new float[8];
    /// <summary>
    /// Bitmask of active skills: bit n is set when the skill whose integer value is n is active.
    /// For example, a skill with value 3 occupies bit 8 (1 &lt;&lt; 3).
    /// </summary>
    public int _specialEquipmentSkillType;
    /// <summary>
    /// 取得對象總分
    /// </summary>
    private int _totalScore;
    #endregion

    #region delegate & event

    #endregion

    public int Level
    {
        get { return _level; }
        set { _level = value; }
    }

    /// <summary>
    /// ORs the skill's bit into the mask. Adding a skill that is already present changes nothing.
    /// </summary>
    public void AddSpecialEquipmentSkill(EQUIPMENT_SKILL_TYPE iValue)
    {
        _specialEquipmentSkillType |= 1 << (int)(iValue);
    }
    /// <summary>
    /// ANDs the mask with the bit's complement. Clearing a bit that is not set changes nothing.
    /// STATE_REVIVE uses this to spend AUTO_REVIVE_ONCE.
    /// </summary>
    public void ClearSpecialEquipmentSkill(EQUIPMENT_SKILL_TYPE iValue)
    {
        _specialEquipmentSkillType &= ~(1 << (int)(iValue));
    }
    /// <summary>
    /// True when the skill's bit is set. NORMAL is always set by ActiveEquipmentSkill.
    /// </summary>
    public bool HasSpecialEquipmentSkill(EQUIPMENT_SKILL_TYPE iValue)
    {
        return (_specialEquipmentSkillType & (1 << (int)iValue)) != 0;
    }

    public bool IsAttackGBuffActive
    {
        get { return _isAttackBuffActive; }
        set { _isAttackBuffActive = value; }
    }
    public bool IsDedendBuffActive
    {
        get { return _isDefendBuffActive; }
        set { _isDefendBuffActive = value; }
    }
    /// <summary>
    /// The cap is max HITPOINT, but there is no lower clamp, so callers can store values below
    /// zero.
    /// </summary>
    public override float HitPoint
    {
        get { return _hitPoint; }
        set 
        {
            // The old HP is taken as a fraction before the assignment, so listeners can compare
            // before and after. Example: max 200 and HP 100; assigning 250 stores 200 and raises
            // (NID, 1.0, 0.5).
            float _lastHitPoint = _hitPoint/ _hit_params[(int)EW_HIT_PARAMS.HITPOINT];
            _hitPoint = value;
            if (_hitPoint > _hit_params[(int)EW_HIT_PARAMS.HITPOINT])
            {
                _hitPoint = _hit_params[(int)EW_HIT_PARAMS.HITPOINT];
            }
            if (OnPlayerHPChange != null)
            {
                OnPlayerHPChange(_NID, _hitPoint / _hit_params[(int)EW_HIT_PARAMS.HITPOINT],_lastHitPoint);
            }
        }
    }

    /// <summary>
    /// True while _gangnum exists and reports itself enabled. OnGangnumEnabled sets that flag at
    /// the start and end of STATE_RUN_SPECIAL.
    /// </summary>
    public bool DanceIsCD
    {
        get { return _gangnum != null && _gangnum.IsEnabled(); }
    }
    /// <summary>
    /// Also needs _gangnum, so an equipped dance item has no effect on an object that lacks it.
    /// </summary>
    public bool CanDance
    {
        get
        {
            return _gangnum != null && _canDance;
        }
    }
    #region 取得對象的名次
    public string Rank
    {
        get { return _rank; }       
    }
    /// <summary>
    /// 取得對象總分
    /// </summary>
    public int TotalScore
    {
        get { return _totalScore; }
    }
    #endregion

    /// <summary>
    /// Clamped to 0..MANAPOINT. For example, with MANAPOINT 100, assigning 130 stores 100 and
    /// raises (NID, 1.0).
    /// </summary>
    public override float PowerPoint
    {
        get { return _powerPoint; }
        set
        {
            _powerPoint = Mathf.Clamp(value, 0.0f, _hit_params[(int)EW_HIT_PARAMS.MANAPOINT]);
            if (OnPowerPointChange != null)
            {
                OnPowerPointChange(_NID, _powerPoint / _hit_params[(int)EW_HIT_PARAMS.MANAPOINT]);
            }
        }
    }



    /// <summary>
    /// Clamped to 0..StMaxForPlayer. The event's fraction uses the fixed divisor 100, not
    /// StMaxForPlayer.
    /// </summary>
    public override float StaminaPoint
    {
        get { return _staminaPoint; }
        set 
        { 
            _staminaPoint = Mathf.Clamp(value, 0.0f, GameManager.Instance.LateGameConst.StMaxForPlayer);
            if (OnStaminaPointChange != null)
            {
                OnStaminaPointChange(_NID, _staminaPoint / 100f);
            }
        }
    }

    /// <summary>
    /// Runs before Start on every copy. It picks the first state, sets the weapon collision layers
    /// and decides whether this copy is the local player, then registers the player in
    /// CombatController's lists. OnAddToThreat and OnRemoveFromThreat later edit those same lists.
    /// </summary>
    protected override void Awake()
    {
        Logger.log(LOG_TYPE.NetworkDebug, "spawn PlayerWarrior");
        base.Awake();
		
        ObjectType = EW_OBJECT_TYPE.OBJ_PLAYER;
        _canAccetInput = true;
        // Only records the choice; Start later passes _nextState to ChangeState, which starts
        // STATE_BORN or STATE_IDLE.
        if (_needBorn)
        {
            _nextState = EW_STATE_LIST.STATE_BORN;
        }
        else
        {
            _nextState = EW_STATE_LIST.STATE_IDLE;
        }

        _currentWeaponSet = 0;
        _attackColliLayer = EW_CONST.LAYER_PLAYER_WEAPON;
        _attackNoneLayer = EW_CONST.LAYER_NONE;

        // Copies in a multiplayer game start as remote (IsPlayerSelf false). OnNetworkInstance
        // sets IsPlayerSelf true again for the owning copy.
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_MULTIPLAYER))
        {
            Logger.log(LOG_TYPE.Normal, "Awake() setting RPC_ENABLED!");
            IsPlayerSelf = false;//this will get called on the client when instantiating

            //add this flag to thisObject so the Update function will run on both client and host.
            SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.RPC_ENABLED);
        }
        else
        {
            Logger.log(LOG_TYPE.Normal, "Awake() NOT ENABLED = RPC_ENABLED!");
            //this gets executed for an offline game type only
            IsPlayerSelf = true;
        }

        // Registration is skipped when no CombatController instance exists; OnAddToThreat can add
        // the player later and avoids duplicates.
        if (CombatController.Instance != null)
        {
            CombatController.Instance.Players.Add(gameObject);
            CombatController.Instance.PlayerControllers.Add(this);
        }

        //initialize score and rank
        SetScoresAndRank(0, string.Empty);
    }

    /// <summary>
    /// Teardown order: drop the HP and power listeners, unsubscribe from level-up, leave enemy
    /// threat and CombatController's lists, hide this player's HUD panel, unregister materials,
    /// destroy the indicator arrow and the network controller, and finally run the base class
    /// teardown.
    /// </summary>
    public override void OnDestroy()
    {
        OnPlayerHPChange = null;
        OnPowerPointChange = null;

        if (CombatController.Instance)
        {
            if (IsPlayerSelf && GameManager.Instance)
            {
                // Matches the subscription in BindCameraAndLight, which is made only for the local
                // player.
                GameManager.Instance.PlayerProfile.OnLevelUp -= OnLevelUp;
            }
            OnRemoveFromThreat();
            if (CombatController.Instance._hud && CombatController.Instance._hud.playersHudInfo[_NID])
            {
                // GetUpdateIdx can map this NID to a different HUD slot. When it does, slot 0's
                // own NID label is hidden, and slot 1's label is moved under slot 0 and shown.
                int NidText = HUD.Instance.GetUpdateIdx(_NID);
                CombatController.Instance._hud.playersHudInfo[NidText].RenderEnabled(false);
                if (NidText != _NID)
                {
                    CombatController.Instance._hud.playersHudInfo[0]._nidText.SetActive(false);
                    CombatController.Instance._hud.playersHudInfo[1]._nidText.transform.parent = CombatController.Instance._hud.playersHudInfo[0].transform;
                    CombatController.Instance._hud.playersHudInfo[1]._nidText.SetActive(true);
                }
                CombatController.Instance._hud.HideOtherTitle();
                // Only the remote player's copy hides the revive button when it goes away.
                if (!IsMine)
                {
                    CombatController.Instance.HideReviveButton();
                }
            }
        }
        if (MaterialManager.Instance)
        {
            MaterialManager.Instance.UnregisterMaterial(thisObject);
        }

        // Both guards are needed because the arrow is destroyed through GameManager.
        if (_arrow && GameManager.Instance)
        {
            _arrow.Dismiss();
            GameManager.Instance.DestoryObject(_arrow.gameObject);
        }

        BufferEffect.StopAllBuffer(this);
        // Destroyed through GameManager when it exists, otherwise with Unity's Destroy. The
        // reference is then cleared so later code sees no controller.
        if (_networkcontroller != null)
        {
            if (GameManager.Instance)
            {
                GameManager.Instance.DestoryObject(_networkcontroller.gameObject);
            }
            else
            {
                Destroy(_networkcontroller.gameObject);
            }
            _networkcontroller = null;
        }


        base.OnDestroy();
    }

    /// <summary>
    /// Fills the three ref outputs from the first _BufferEffects entry whose Name equals
    /// bufferType. The position is always _bufferEffectPos. When nothing matches, an error is
    /// logged and the refs keep the caller's values.
    /// </summary>
    public override void BufferEffectSource(ref GameObject sourceEffect, ref Transform bufferPos, ref bool isFollowOwner, EW_BUFFER_TYPE bufferType)
    {
        int Idx = -1;
        for (int i = 0; i < 16; ++i)
        {
            if (_BufferEffects[i].Name == bufferType)
            {
                Idx = i;
                break;
            }
        }
        if (Idx == -1)
        {
            Debug.LogError("Haven't found the buffer effect[" + bufferType + "] in BufferEffect in " + thisObject);
        }
        else
        {
            sourceEffect = _BufferEffects[Idx]._BufferEffect;
            bufferPos = _bufferEffectPos;
            isFollowOwner = _BufferEffects[Idx]._IsFollowOwner;
        }

    }

    /// <summary>
    /// The level argument is ignored. UpdateDataFromLevel rereads the level and HP from
    /// PlayerProfile, and HP is refilled to the new maximum.
    /// </summary>
    public void OnLevelUp(int level)
    {
        PlayEffect("LevelUp");
        UpdateDataFromLevel();
    }

    /// <summary>
    /// Only the owning copy of an RPC-enabled player sends this; OnRPCRevive then runs OnRevive
    /// through RPCMode.All. Offline players do nothing here, and Resurge and PVPRespawn still force
    /// their own next state.
    /// </summary>
    public void Revive()
    {
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.RPC_ENABLED) && IsMine)// avatar not revive
        {
            SendRPC("OnRPCRevive", RPCMode.All);
        }
    }
    
    /// <summary>
    /// Outside PvP it only restores the player layer and turns sync interpolation back on
    /// (OnRPCPlayerDead turns it off), with no teleport. In PvP it looks up the spawn point at the
    /// local participant's index. In 1vs1 before the level starts it moves there, setting rotation
    /// first. The layer then depends on ownership.
    /// </summary>
    public void OnRevive()
    {
        Logger.log(LOG_TYPE.PvPBattle, "OnRevive");
        if (IsMine)
        {
            // Only the owner rebinds the camera, to the CameraTarget node under this object.
            GameObject _playerTarget = Utils.GetNode("CameraTarget", thisObject);
            CameraController _inst = CameraController.Inst();
            _inst.SetTarget(_playerTarget.transform);
        }
        //reset data here
        AniViewer._particleListArray.PlayParticle("Revive");

        if (!NetworkManager.Instance.IsPVPEnabled)
        {
            this.SetLayer(EW_CONST.LAYER_PLAYER);
            //don't teleport
            Networkcontroller.SetSyncUpdateLerpEnabled(true);
            return;
        }
        else
        {
            Transform allyTransform = CombatController.Instance._playerspawn.transform.GetChild(VALMELORNetworkManager.Instance.LocalParticipant.ParticipantIndex);
            if (NetworkManager.Instance.IsPVPEnabled && PvPManager.Instance.PvPGameMode == PvPManager.PVP_GameMode.PVP_1VS1 && !CombatController.Instance.IsLevelStart)
            {   //set rotation before position as an exception.
                SpawnPointInfo spawninfo = allyTransform.GetComponent<SpawnPointInfo>();
                if (spawninfo)
                {
                    thisTransform.rotation = Quaternion.AngleAxis(spawninfo._spawnFaceToAngle, Vector3.up);
                }
                thisTransform.position = allyTransform.position;
            }
            if (IsMine)
            {
                this.SetLayer(EW_CONST.LAYER_PLAYER);
            }
            else
            {
                this.SetLayer(EW_CONST.LAYER_PLAYER_2);
            }
        }
    }


    /// <summary>
    /// Does nothing unless the skill's bit is set. It then rolls between 0.01 and 1 and continues
    /// only when the roll is at most the stored ratio. So a ratio of 0.25 fires about a quarter of
    /// the time, a ratio of 1 always fires, and a ratio below 0.01 never does.
    /// </summary>
    public override void OnHandleSepcialEquipmentSkill(EQUIPMENT_SKILL_TYPE specialEquipmentSkillType)
    {
        if (!HasSpecialEquipmentSkill(specialEquipmentSkillType))
        {
            return;
        }
        int iValue = (int)specialEquipmentSkillType;
        float _ratio = UnityEngine.Random.Range(0.01f, 1.0f);
        if (_ratio > _specialEquipSkillRatios[iValue])
        {
            return;
        }
        switch (specialEquipmentSkillType)
        {
            // Adds a share of max MANAPOINT: a value of 0.1 with a max of 100 adds 10, and the
            // PowerPoint setter clamps the result.
            case EQUIPMENT_SKILL_TYPE.EXTRA_RECOVER_MP_BY_CURE_MECHANISM:
                if (!IsPowerPointFull)
                {
                    PowerPoint += _hit_params[(int)EW_HIT_PARAMS.MANAPOINT] * _specialEquipSkillValues[iValue];
                }
                break;
            // Adds the value as a flat amount and shows it as floating text. It is skipped when
            // power is already full.
            case EQUIPMENT_SKILL_TYPE.EXTRA_RECOVER_MP_CRITIAL:
                if (!IsPowerPointFull)
                {
                    PowerPoint += _specialEquipSkillValues[iValue];
                    CombatController.Instance.ShowFloatUpRageRecover(_specialEquipSkillValues[iValue]);
                }
                break;
            // Raises the power cap to MPMaxForPlayer × (1 + value); for example, 100 with 0.2
            // gives 120. Current power is unchanged. UpdateDataFromLevel resets the cap to
            // MPMaxForPlayer.
            case EQUIPMENT_SKILL_TYPE.EXTRA_RECOVER_MP_MAX:
                _hit_params[(int)EW_HIT_PARAMS.MANAPOINT] = GameManager.Instance.LateGameConst.MPMaxForPlayer * (1f + _specialEquipSkillValues[iValue]);
                ConsoleManager.Instance.OutputToConsole("total rage = " + _hit_params[(int)EW_HIT_PARAMS.MANAPOINT], EW_OUTPUT_TYPE.DAMAGE);
                break;
            // These two cases only store the scale in inherited fields; this method does not apply
            // it to damage itself.
            case EQUIPMENT_SKILL_TYPE.EXTRA_PVP_DEFENSE_SCALE:
                _specialEquipDefenseScale = _specialEquipSkillValues[iValue];
                ConsoleManager.Instance.OutputToConsole("total pvp special defense scale = " + _specialEquipDefenseScale + ", player nid[" + this._NID + "]", EW_OUTPUT_TYPE.DAMAGE);
                break;
            case EQUIPMENT_SKILL_TYPE.EXTRA_PVP_DAMAGE_SCALE:
                _specialEquipDamageScale = _specialEquipSkillValues[iValue];
                ConsoleManager.Instance.OutputToConsole("total pvp special damage scale = " + _specialEquipDamageScale + ", player nid[" + this._NID + "]", EW_OUTPUT_TYPE.DAMAGE);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Every cure, including each tick of UpdateCureBuff, also plays the Cure effect.
    /// </summary>
    public override void OnCure(float curePoint)
    {
        base.OnCure(curePoint);
        PlayEffect("Cure");
    }
    /// <summary>
    /// Every power gain routed here, including each tick of UpdateRageBuff, also plays the Rage
    /// effect.
    /// </summary>
    public override void OnPowerFull(float point)
    {
        base.OnPowerFull(point);
        PlayEffect("Rage");
    }


    /// <summary>
    /// AttackBuffEffect is read as a percentage, so 20 becomes 0.2. OnRemoveBuffEffect clears both
    /// flags when POTION_ADD_ATTACK ends; the IsAttackGBuffActive property is not reset there.
    /// </summary>
    public void AddPotionAttBuff()
    {
        BufferEffect.AddBufferTo(this, GameManager.Instance.LateGameConst.AttackBuffEffect / 100.0f, EW_BUFFER_TYPE.POTION_ADD_ATTACK);
        IsAttackGBuffActive = true;
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK_BUFF);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_POTION_BUFF);
    }

    /// <summary>
    /// Same pattern for defense: DefendBuffEffect / 100, and both flags are cleared by
    /// OnRemoveBuffEffect for POTION_ADD_DEFENSE.
    /// </summary>
    public void AddPotionDefBuff()
    {
        BufferEffect.AddBufferTo(this, GameManager.Instance.LateGameConst.DefendBuffEffect / 100.0f, EW_BUFFER_TYPE.POTION_ADD_DEFENSE);
        IsDedendBuffActive = true;
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_DEF_BUFF);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_POTION_BUFF);
	}

    /// <summary>
    /// Records the buffer in _selfBufferEffect and turns its type into action flags, coroutines or
    /// a one-shot effect. OnRemoveBuffEffect undoes the flags and stops the repeating coroutines.
    /// In PvP it also adds a HUD buff icon for this NID.
    /// </summary>
    public override void OnAddBuffEffect(BufferEffect bufferEffect)
    {
        //player need to show buff icon
        if (NetworkManager.Instance.IsPVPEnabled)
        {
            CombatController.Instance._hud.addBuff(_NID, bufferEffect.BufferType);
        }

        _selfBufferEffect.Add(bufferEffect);

        switch (bufferEffect.BufferType)
        {
            case EW_BUFFER_TYPE.ATTACK:
                SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK_BUFF);
                break;
            case EW_BUFFER_TYPE.DEFENSE:
                SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_DEF_BUFF);
                break;
            // The percentage is read once, when the buffer starts. UpdateCureBuff is started by
            // name because StopCoroutine with a string only stops coroutines started that way, and
            // OnRemoveBuffEffect stops it by that name.
            case EW_BUFFER_TYPE.CURE:
                float curPercent = BufferEffect.GetBufferEffectPercentValue(this, bufferEffect.BufferType);
                this.StartCoroutine("UpdateCureBuff", curPercent);
                break;
            // Applied once: FullHpValue 500 and a percentage of 0.2 give OnCure(100).
            case EW_BUFFER_TYPE.CURE_IMMEDINTLY:
                float curePercent = BufferEffect.GetBufferEffectPercentValue(this, bufferEffect.BufferType);
                OnCure(FullHpValue * curePercent);
                break;
            case EW_BUFFER_TYPE.RAGE:
                float ragePrecent = BufferEffect.GetBufferEffectPercentValue(this, bufferEffect.BufferType);
                this.StartCoroutine("UpdateRageBuff", ragePrecent);
                break;
            // Applied once, in the same way as CURE_IMMEDINTLY, but on max power through
            // OnPowerFull.
            case EW_BUFFER_TYPE.RAGE_IMMEDINTLY:
                float ragePrecent2 = BufferEffect.GetBufferEffectPercentValue(this, bufferEffect.BufferType);
                OnPowerFull(FullMpValue * ragePrecent2);
                break;
            case EW_BUFFER_TYPE.SPEED:
            case EW_BUFFER_TYPE.SUB_SPEED:
                SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SPEED_BUFF);
                break;
            // Stores the buff percentage as the damage scale and grows the model to twice
            // _orginalScale over 2 seconds. On removal the scale goes back to 0 and ReturnNormal
            // shrinks the model again.
            case EW_BUFFER_TYPE.AVATAR:
                SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_AVATAR_BUFF);
                _avatar_buff_damange_scale = BufferEffect.GetBufferEffectPercentValue(this, bufferEffect.BufferType);
                this.StartCoroutine("UpdateAvatarBuffEffect", 2);
                break;
            case EW_BUFFER_TYPE.POTION_ADD_ATTACK:
                SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK_BUFF);
                SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_POTION_BUFF);
                break;
            case EW_BUFFER_TYPE.POTION_ADD_DEFENSE:
                SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_DEF_BUFF);
                SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_POTION_BUFF);
                break;
            // Remote copies are sent the same damage over time through OnRPCAddDot before it is
            // applied here. Both get the buffer's remaining time and FullHpValue × ratio. There is
            // no ON_FIRE case in OnRemoveBuffEffect.
            case EW_BUFFER_TYPE.ON_FIRE:
                float ratioFire = BufferEffect.GetBufferEffectPercentValue(this, bufferEffect.BufferType);
                if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.RPC_ENABLED) && IsNetworkSyncEnabled)
                {
                    SendRPC("OnRPCAddDot", RPCMode.Others, (int)EW_HIT_DOT_TYPE_SET.FIRE, bufferEffect.TimeRemaining, FullHpValue * ratioFire);
                }
                AddDot(EW_HIT_DOT_TYPE_SET.FIRE, bufferEffect.TimeRemaining, FullHpValue * ratioFire);
                break;
            // Flashes the freeze colour for the buffer's remaining time. Any running
            // UpdateBuffFreeze is stopped before a new one starts, so only one roll loop exists
            // per player.
            case EW_BUFFER_TYPE.ON_ICE:
                float ratioIce = BufferEffect.GetBufferEffectPercentValue(this, bufferEffect.BufferType);
                MaterialAnimUtil.FlashActor(MaterialManager.Instance, thisObject, GameManager.Instance.LateGameConst.HurtDotFreezeColor, bufferEffect.TimeRemaining);
                StopCoroutine("UpdateBuffFreeze");
                StartCoroutine("UpdateBuffFreeze", ratioIce);
                break;
            // Same flow as ON_FIRE, with the POISON dot type.
            case EW_BUFFER_TYPE.ON_POISON:
                float ratioPoison = BufferEffect.GetBufferEffectPercentValue(this, bufferEffect.BufferType);
                if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.RPC_ENABLED) && IsNetworkSyncEnabled)
                {
                    SendRPC("OnRPCAddDot", RPCMode.Others, (int)EW_HIT_DOT_TYPE_SET.POISON, bufferEffect.TimeRemaining, FullHpValue * ratioPoison);
                }
                AddDot(EW_HIT_DOT_TYPE_SET.POISON, bufferEffect.TimeRemaining, FullHpValue * ratioPoison);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Heals at once, then once every second, forever. It ends only through
    /// StopCoroutine("UpdateCureBuff") in OnRemoveBuffEffect, or when the object stops running
    /// coroutines.
    /// </summary>
    IEnumerator UpdateCureBuff(float val)
    {
        while (true)
        {
            OnCure(FullHpValue * val);
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Same loop as UpdateCureBuff for power, ended by StopCoroutine("UpdateRageBuff").
    /// </summary>
    IEnumerator UpdateRageBuff(float val)
    {
        while (true)
        {
            OnPowerFull(FullMpValue * val);
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Waits a second before each roll. When chance is at least the next RndPool value, it adds a
    /// 2-second FREEZE dot with a zero value argument. The pool is seeded from the real time since
    /// startup, truncated to a long.
    /// </summary>
    IEnumerator UpdateBuffFreeze(float chance)
    {
        RndPool<float> rndPool = new RndPool<float>((long)Time.realtimeSinceStartup,10,0.0f, 1.0f);
        while (true)
        {
            yield return new WaitForSeconds(1.0f);
            if (chance >= rndPool.Next())
            {
                AddDot(EW_HIT_DOT_TYPE_SET.FREEZE, 2.0f, 0f);
            }
        }
    }

    /// <summary>
    /// Lerps from _orginalScale toward twice that scale, with t = elapsed / time. With time 2,
    /// after 1 s the scale is 1.5× the original. The last frame can pass time, but Vector3.Lerp
    /// clamps t to 1.
    /// </summary>
    IEnumerator UpdateAvatarBuffEffect(float time)
    {
        float ToTargetTransformScale = 2.0f;
        Vector3 orginalScale = _orginalScale;
        float intervalTimer = 0f;
        while (intervalTimer <= time)
        {
            yield return null;
            intervalTimer += Time.deltaTime;
            thisTransform.localScale = Vector3.Lerp(orginalScale, ToTargetTransformScale * orginalScale,  intervalTimer / time);
        }
    }

    /// <summary>
    /// Each frame lerps from the current scale, not the starting one, so the shrink eases out and
    /// reaches _orginalScale by t = 1. During the same period the position's y is snapped to 0
    /// whenever it drops below 0.
    /// </summary>
    IEnumerator ReturnNormal(float time)
    {
        Vector3 orginalScale = thisTransform.localScale;
        float intervalTimer = 0f;
        while (intervalTimer <= time)
        {
            yield return null;
            intervalTimer += Time.deltaTime;
            thisTransform.localScale = Vector3.Lerp(thisTransform.localScale, _orginalScale, intervalTimer / time);
            Vector3 pos = new Vector3(thisTransform.position.x, 0f, thisTransform.position.z);
            if (thisTransform.position.y < 0f)
            {
                thisTransform.position = pos;
            }
        }
    }

    /// <summary>
    /// No per-frame work for players; timed buff effects run in the coroutines above.
    /// </summary>
    public override void OnUpdateBuffEffect(EW_BUFFER_TYPE bufferType, float deltaTime)
    {
    }


    /// <summary>
    /// Reverses OnAddBuffEffect type by type. The one-shot types, ON_FIRE and ON_POISON have no
    /// case. ON_ICE only stops the freeze rolls; the colour flash runs out on its own timer.
    /// </summary>
    public override void OnRemoveBuffEffect(EW_BUFFER_TYPE bufferType)
    {
        //player need to remove buff icon
        if (NetworkManager.Instance.IsPVPEnabled)
        {
            CombatController.Instance._hud.removeBuff(_NID, bufferType);
        }

        switch (bufferType)
        {
            case EW_BUFFER_TYPE.ATTACK:
                ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK_BUFF);
                break;
            case EW_BUFFER_TYPE.DEFENSE:
                ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_DEF_BUFF);
                break;
            case EW_BUFFER_TYPE.CURE:
                this.StopCoroutine("UpdateCureBuff");
                break;
            case EW_BUFFER_TYPE.RAGE:
                this.StopCoroutine("UpdateRageBuff");
                break;
            case EW_BUFFER_TYPE.SPEED:
            case EW_BUFFER_TYPE.SUB_SPEED:
                ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SPEED_BUFF);
                break;
            case EW_BUFFER_TYPE.AVATAR:
                ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_AVATAR_BUFF);
                _avatar_buff_damange_scale = 0.0f;
                this.StartCoroutine("ReturnNormal", 2);
                break;
            case EW_BUFFER_TYPE.ON_ICE:
                this.StopCoroutine("UpdateBuffFreeze");
                break;
            case EW_BUFFER_TYPE.POTION_ADD_ATTACK:
                ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK_BUFF);
                ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_POTION_BUFF);
                break;
            case EW_BUFFER_TYPE.POTION_ADD_DEFENSE:
                ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_DEF_BUFF);
                ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_POTION_BUFF);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Runs for the networked copy. The owner fills _NID and _NickName and marks itself as the
    /// local player. The remote copy turns off gravity, input and AI, and hides its direction halo.
    /// Both paths reach Initialize exactly once, because the UsingVALMELOR branch calls it and
    /// returns early.
    /// </summary>
    public override void OnNetworkInstance()
    {
        Debug.Log("OnNetworkInstance Player isMine = " + IsMine);
        if (IsMine)
        {
            Logger.log(LOG_TYPE.NetworkDebug, "Player New object instanted by me");
            Logger.log(LOG_TYPE.NetworkDebug, "OnNetworkInstance with me pos = " + this.thisTransform.position);
            if (VALMELORNetworkManager.UsingVALMELOR)
            {
                Zenmetor.Plugins.ASocial.PlayGameServices.Participant part = VALMELORNetworkManager.Instance.LocalParticipant;

                // Slot 0 for the room creator and 1 for the joiner; the HUD and the indicators use
                // this index.
                _NID = part.IsRoomCreator ? 0 : 1;
                Logger.logError(LOG_TYPE.NetworkDebug, "OnNetworkInstance _NID = " + _NID);
                _NickName = obfuscateName(part.DisplayName);
                CombatController.Instance.OnSetNickNameText(_NID, _NickName);
                IsPlayerSelf = true;
                Initialize();
                return;
            }
            else
            {
                _NID = NetworkManager.Instance.NID;
                _NickName = NetworkManager.Instance.NickName;
                CombatController.Instance.OnSetNickNameText(_NID, _NickName);
                IsPlayerSelf = true;
            }
        }
        else
        {
            //client's object, deal with things here
            SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NO_GRAVITY);
            // Remote copies take no local input; their movement comes from network sync.
            _canAccetInput = false;
            SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NO_AI);
            //disable local player indicator
            GameObject IndicatorPoint = Utils.GetNode("Direction_halo", thisObject);
            IndicatorPoint.SetActive(false);
        }

        Initialize();
    }

    /// <summary>
    /// For each equipment parent: every named model is moved back under its EquipList with a zeroed
    /// local transform and the list's scale. A weapon is then removed from _currentWeapon and its
    /// hit object moved to the none layer. Finally the parent is detached and destroyed and the
    /// slot cleared. The weapon check reads _equiptInstance and _equip at the same index, so those
    /// arrays must line up with equipList.
    /// </summary>
    protected override void DestoryEquips(GameObject[] equipList)
    {
        if (equipList != null)
        {
            for (int i = 0; i < equipList.Length; ++i)
            {
                if (equipList[i] != null)//EquipmentParent
                {
                    EquipList eqList = equipList[i].GetComponent<EquipList>();
                    if (eqList != null && eqList._modelList != null)
                    {
                        for (int k = 0; k < eqList._modelList.Length; k++)
                        {
                            // Only entries with a non-empty name and a live model are returned to
                            // the list, so they survive when the parent is destroyed.
                            if (eqList._modelList[k]._name.Length > 0 && eqList._modelList[k]._model != null)
                            {
                                eqList._modelList[k]._model.transform.parent = eqList.transform;
                                eqList._modelList[k]._model.transform.localPosition = Vector3.zero;
                                eqList._modelList[k]._model.transform.localRotation = Quaternion.identity;
                                eqList._modelList[k]._model.transform.localScale = eqList.transform.localScale;
                            }
                        }
                    }

                    IObjectEW objScript = _equiptInstance[i].GetComponent<IObjectEW>();
                    if (objScript != null && objScript.ObjectType == EW_OBJECT_TYPE.OBJ_ATTACK)
                    {
                        Attacker weaponScript = _equip[i] as Attacker;
                        _currentWeapon.Remove(weaponScript);
                        weaponScript._hitObject.layer = _attackNoneLayer;
                    }

                    // Detaching removes the parent from the hierarchy at once, since Destroy only
                    // takes effect after the current frame.
                    equipList[i].transform.parent = null;
                    equipList[i].transform.localPosition = Vector3.zero;
                    Destroy(equipList[i]);
                    equipList[i] = null;
                }
            }
        }

    }



    /// <summary>
    /// Full rebuild in a set order: base attributes are copied into _hit_params (up to the shorter
    /// length), level HP and power limits are applied, old equipment is destroyed, new instances
    /// are equipped, weapon and armour stats are applied, and special skills are activated from the
    /// profile's 10 item ids. The order matters because each step overwrites _hit_params entries
    /// the previous one set.
    /// </summary>
    protected override void ForecUpdateAllEquipsAndData(GameObject[] equipments)
    {
        //get power data from PlayerProfile
        System.Array.Copy(_attributeList._attribute, _hit_params, Mathf.Min(_hit_params.Length, _attributeList._attribute.Length));
        UpdateDataFromLevel();
        DestoryEquips(_equiptInstance);
        EquipAllIntance(equipments);
        EquitWeaponAndArmorData();
        string[] equipmentIds = new string[10];
        GameManager.Instance.PlayerProfile.GetEquipmentItemIds(equipmentIds);
        ActiveEquipmentSkill(equipmentIds);

        //we need to update client's localPlayer's data after host's one instantiate
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.RPC_ENABLED) && IsMine)
        {
            // Ids are joined with commas and hit params written with the invariant culture, so
            // OnRPCRebindEquip can split on ',' and parse them in any locale. A decimal comma in a
            // number would break the split.
            string strEquipmentId = string.Join(",", equipmentIds);
            string[] tmp = new string[39];
            for (int i = 0; i < Hit_Params.Length; ++i)
            {
                string strTmp = Hit_Params[i].ToString(System.Globalization.CultureInfo.InvariantCulture);
                tmp[i] = strTmp;
            }
            string strHitParams = string.Join(",", tmp);
            PlayerWarrior playerScript = CombatController.Instance.PlayerController;
            Attacker attackScr = (playerScript._currentWeapon[0] as Attacker);
            // OthersBuffered keeps the call stored for peers that connect later, so they also
            // receive this equipment.
            SendRPC("OnRPCRebindEquip", RPCMode.OthersBuffered, strEquipmentId, strHitParams, attackScr.WeaponCraftLvl, FullHpValue);
        }
    }

    /// <summary>
    /// change by self, no need to sychronize
    /// </summary>
    public void ActiveEquipmentSkill(string[] itemIds)
    {
        // Clears dance permission and hides the special button, then always sets the NORMAL bit.
        // For each special item it sets IN_SPECIAL_EQUIP, adds the skill's bit and loads its ratio
        // and value. Bits are only added here, never cleared, so skills from earlier calls remain.
        _canDance = false;
        CombatController.Instance._buttonInput.SetButtonActive(ButtonInput.BUTTONID.SPECIAL, false);
        EQUIPMENT_SKILL_TYPE equipmentSkillType = EQUIPMENT_SKILL_TYPE.NORMAL;
        AddSpecialEquipmentSkill(equipmentSkillType);
        bool IsSpecialEquipment = false;
        foreach (string itemId in itemIds)
        {
            IsSpecialEquipment = GameManager.Instance.IsSpecialEquipment(itemId, ref equipmentSkillType);
            if (IsSpecialEquipment)
            {
                SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SPECIAL_EQUIP);
                AddSpecialEquipmentSkill(equipmentSkillType);
                switch (equipmentSkillType)
                {
                    // The dance needs both the item and CombatController's CanUseGangnan; only
                    // then is the special button shown.
                    case EQUIPMENT_SKILL_TYPE.GANGNUM_STYLE_DANCE:
                        if (CombatController.Instance.CanUseGangnan)
                        {
                            _canDance = true;
                            CombatController.Instance._buttonInput.SetButtonActive(ButtonInput.BUTTONID.SPECIAL, true);
                        }
                        break;
                    case EQUIPMENT_SKILL_TYPE.AUTO_REVIVE_ONCE:
                        break;
                    // These two only load their ratio and value. OnHandleSepcialEquipmentSkill is
                    // run later by the events that trigger them.
                    case EQUIPMENT_SKILL_TYPE.EXTRA_RECOVER_MP_BY_CURE_MECHANISM:
                    case EQUIPMENT_SKILL_TYPE.EXTRA_RECOVER_MP_CRITIAL:
                        GameManager.Instance.GetSpecialEquipmentInfo(itemId, ref _specialEquipSkillRatios, ref _specialEquipSkillValues);
                        break;
                    case EQUIPMENT_SKILL_TYPE.EXTRA_RECOVER_MP_MAX:
                    // These apply at activation instead of on a later event, but still pass
                    // through the random roll, so they take effect only if it succeeds.
                    case EQUIPMENT_SKILL_TYPE.EXTRA_PVP_DAMAGE_SCALE:
                    case EQUIPMENT_SKILL_TYPE.EXTRA_PVP_DEFENSE_SCALE:
                        GameManager.Instance.GetSpecialEquipmentInfo(itemId, ref _specialEquipSkillRatios, ref _specialEquipSkillValues);
                        ConsoleManager.Instance.OutputToConsole("active pvp special equip id = " + itemId + ", player nid[" + this._NID + "]", EW_OUTPUT_TYPE.DAMAGE);
                        OnHandleSepcialEquipmentSkill(equipmentSkillType);
                        break;
                    default:
                        break;
                }
            }
        }

    }


    /// <summary>
    /// With equipmentFormPrefab the base class builds the gear and only the weapon and armour data
    /// are applied here. Otherwise the 10 equipment instances come from PlayerProfile and
    /// everything is rebuilt. Without a GameManager nothing happens.
    /// </summary>
    protected override void InitEquips()
    {
        if (equipmentFormPrefab)
        {
            base.InitEquips();
            EquitWeaponAndArmorData();
            return;
        }

        if (GameManager.Instance != null)
        {
            GameObject[] equipments = new GameObject[10];

            GameManager.Instance.PlayerProfile.GetEquipmentInstance(equipments);

            ForecUpdateAllEquipsAndData(equipments);
        }
    }

    /// <summary>
    /// Owner only. Max HITPOINT is the profile's level HP plus the HITPOINT bonus of each active
    /// armour piece in the 10 slots. For example, 300 + 50 + 20 gives 370; HP is refilled to 370
    /// and _dangerousHP becomes 74 (20%). MANAPOINT is then reset to MPMaxForPlayer.
    /// </summary>
    void UpdateDataFromLevel()
    {
        if (!IsMine)
        {
            return;
        }
        _level = GameManager.Instance.PlayerProfile.CurrentLevel;
        _hit_params[(int)EW_HIT_PARAMS.HITPOINT] = GameManager.Instance.PlayerProfile.GetCurrentLevelHp();

        for (int i = 0; i < 10; ++i)
        {
            if (_equip[i] != null && _equiptInstance[i] != null && _equiptInstance[i].activeInHierarchy &&
                _equip[i].ObjectType == EW_OBJECT_TYPE.OBJ_ARMOR)
            {
                Defender defendScript = _equip[i] as Defender;
                _hit_params[(int)EW_HIT_PARAMS.HITPOINT] += defendScript.Hit_Params_equip[(int)EW_HIT_PARAMS.HITPOINT];
            }
        }

        // Assigned after the max is updated, so the setter's cap uses the new max.
        HitPoint = _hit_params[(int)EW_HIT_PARAMS.HITPOINT];

        _dangerousHP = _hit_params[(int)EW_HIT_PARAMS.HITPOINT] * 0.2f;


        _hit_params[(int)EW_HIT_PARAMS.MANAPOINT] = GameManager.Instance.LateGameConst.MPMaxForPlayer;
    }

    /// <summary>
    /// Runs after Awake on every copy. For the owner of an RPC-enabled player it first sends skill
    /// levels, scores and alias to the others, sets the layers and binds the indicator. It then
    /// initializes, subscribes CombatController to the stat events, loads equipment and stats for
    /// the owner, wires input and animation callbacks, sets PvP thresholds and flags, and enters
    /// the state chosen in Awake.
    /// </summary>
    protected override void Start()
    {
        Logger.log(LOG_TYPE.Normal, "Start() " + IsMine);

        //update something from PlayerProfile

        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.RPC_ENABLED) && IsMine)
        {
            int dashDamageLvl = CurrentAttackSkill.CurrentDamageLvl;
            int dashRageLvl = CurrentAttackSkill.CurrentRageLvl;
            int dashSpecialLvl = CurrentAttackSkill.CurrentSpecialLvl;
            int defenseDamageLvl = CurrentDefenseSkill.CurrentDamageLvl;
            int defenseRageLvl = CurrentDefenseSkill.CurrentRageLvl;
            int defenseSpecialLvl = CurrentDefenseSkill.CurrentSpecialLvl;
            int chargeDamageLvl = CurrentChargeSkill.CurrentDamageLvl;
            int chargeRageLvl = CurrentChargeSkill.CurrentRageLvl;
            int chargeSpecialLvl = CurrentChargeSkill.CurrentSpecialLvl;
            string gamecenterAlias = GameCenterBinding.playerAlias();
            // In PvP without Game Center the alias sent to others is the HTTP manager's GCID
            // instead.
            if (NetworkManager.Instance.IsPVPEnabled && !PvPManager.Instance.IsUsingGameCenter)
            {
                gamecenterAlias = HttpManager.Instance.GCID;
            }
            SendRPC("OnRPCGetPlayerInfo", RPCMode.OthersBuffered, _NID, _NickName, dashDamageLvl, dashRageLvl, dashSpecialLvl
                , defenseDamageLvl, defenseRageLvl, defenseSpecialLvl, chargeDamageLvl, chargeRageLvl, chargeSpecialLvl
                , GameManager.Instance.PlayerProfile.DragonPoint, GameManager.Instance.CanSelfGetArenaReward
                , PvPManager.Instance.Score, PvPManager.Instance.PowerScore, GameManager.Instance.PlayerProfile.PvPWinningStreak,gamecenterAlias);
            //update our data to others
            if (!NetworkManager.Instance.IsPVPEnabled)
            {
                _attackColliLayer = EW_CONST.LAYER_PLAYER_WEAPON;
                thisObject.layer = EW_CONST.LAYER_PLAYER;
            }
            else
            {
                if (IsMine)
                {
                    _attackColliLayer = EW_CONST.LAYER_PLAYER_WEAPON;
                    thisObject.layer = EW_CONST.LAYER_PLAYER;
                }
                else
                {
                    _attackColliLayer = EW_CONST.LAYER_PLAYER_WEAPON_2;
                    thisObject.layer = EW_CONST.LAYER_PLAYER_2;
                }
            }
            StartCoroutine(BindPlayerIndicator(_NID));
        }
        if (CombatController.Instance.IsDragonLevel() || CombatController.Instance.IsArenaLevel())
        {
            if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay)
            {
                // In single-play dragon or arena levels the indicator is bound at once, without
                // the wait loop.
                StartCoroutine(BindPlayerIndicatorInDragon());       
            }
        }
        _reviveTime = 0f;

        Initialize();

        if (_isPlayerSelf)
        {
            CombatController.Instance.PlayerController = this;
        }
        // Subscribed after Initialize. OnDestroy drops the HP and power handlers by clearing the
        // delegates.
        OnPlayerHPChange += CombatController.Instance.OnPlayerHPChange;
        OnPowerPointChange += CombatController.Instance.OnPowerPointChange;
        OnStaminaPointChange += CombatController.Instance.OnStaminaPointChange;

        if (IsMine)
        {
            // Copies only up to the shorter of the two arrays, so neither length can overflow the
            // other.
            System.Array.Copy(_attributeList._attribute, _hit_params, Mathf.Min(_hit_params.Length, _attributeList._attribute.Length));
            InitEquips();
            ResetData();
        }
        BindCameraAndLight();
       
        AiManager.Instance.CurrentTicketsCount = 0;

        // Remote copies get NO_GRAVITY here, so the check below connects the button and joystick
        // only for the local copy.
        if (!IsMine)
        {
            SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NO_GRAVITY);
        }
        if (!HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NO_GRAVITY))
        {
            CombatController.Instance._buttonInput.ConnectionFunction(this.ButtonAction);
            CombatController.Instance._joyStick.ConnectionFunction(this.StickAction);
        }
        AniViewer.ConnectFuntion(ref AniViewer.PlayParticleEffect, this.PlayParticleEffect);
        AniViewer.ConnectFuntion(ref AniViewer.AttackIsStart, this.AttackStart);
        AniViewer.ConnectFuntion(ref AniViewer.AttackIsEnd, this.AttackEnd);
        AniViewer.ConnectFuntion(ref AniViewer.FireBullet, this.FireBullet);        

        if (NetworkManager.Instance.IsPVPEnabled)
        {
            // Charge threshold = HitPoint × ChargeThreshold. The hurt threshold is the profile
            // threshold × HitPoint, so 400 HP × 0.25 gives 100, and _threshold starts full.
            _chargeThresHoldMax = HitPoint * GameManager.Instance.LateGameConst.ChargeThreshold;
            _thresholdMax = GameManager.Instance.PlayerProfile.getCurrentThreshold() * HitPoint;

            if(_hurtBase != null)
            {
                _threshold = _thresholdMax;
                _hurtBase._hitInfo.ThresHoldMax = _thresholdMax;
            }
        }

        // IN_RIGIDBODY follows _noHurtAction, but PvP always clears it below.
        if (!_noHurtAction)
        {
            ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY);
        }
        else
        {
            SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY);
        }
        if (NetworkManager.Instance.IsPVPEnabled)
        {
            ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY);
        }
        // Invulnerability flags left over from revive or special states are cleared before the
        // first state starts.
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_NAMEKIAN);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_AVATAR_BUFF);
        ChangeState((int)_nextState);
        MaterialManager materialMgr = MaterialManager.Instance;
        MaterialAnimUtil.RegisterActor(materialMgr, this);
        //Material xray
        if (SceneSettings.g_lightInfo._isXRayEnabled && GameManager.Instance.LodLevel > GameManager.Instance.LateGameConst.LowerDeviceLodLevel)  //android
        {
            _isSupportXRay = true;
        }
        MaterialAnimUtil.EnableHero(materialMgr, thisObject, SceneSettings.g_lightInfo, _isSupportXRay);

	if (IsMine)
	    {
	        // Only the local player's critical bar follows this player.
	        EZCriticalBar.Instance.Anchor = _criticalBarPos;
	    }

        // Weapons already spawned get their craft-level material now that materials are
        // registered.
        _isSpawned = true;
        
        //update effects for already spawned equipment objects (weapons)
        for (int i = 0; i < _equiptInstance.Length; ++i)
        {
            if (_equiptInstance[i] != null)
            {
                Attacker weapon = _equiptInstance[i].GetComponent<Attacker>();
                if (weapon != null)
                {
                    if (weapon.WeaponType == EW_WEAPON_TYPE.WEAPON_MAIN ||
                        weapon.WeaponType == EW_WEAPON_TYPE.WEAPON_SECONDARY)
                    {
                        MaterialAnimUtil.SetWeaponLevel(materialMgr, weapon.WeaponCraftLvl, weapon);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets invulnerability for the whole death. In 1vs1 PvP the owner slows every peer to half
    /// speed. Once the animation is over it sends 1.0 again on every frame while the state lasts.
    /// After 4 seconds it auto-revives if AUTO_REVIVE_ONCE is still set, or calls Resurge in
    /// death-march PvP.
    /// </summary>
    protected override IEnumerator STATE_DIE()
    {
        if (NetworkManager.Instance.IsPVPEnabled && PvPManager.Instance.PvPGameMode == PvPManager.PVP_GameMode.PVP_1VS1 &&
            VALMELORNetworkManager.Instance.IsMultiplayerMode && IsMine)
        {
            CameraController.Inst().SetCameraAnimationByName("pvpKillPlayer");
            SendRPC("OnRPCSetTimeScale", RPCMode.All, 0.5f);
        }
        HandleDie();
        float timeCount = 0f;
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_NAMEKIAN);
        while (_inState)
        {
            if (AniViewer.AllOver() && NetworkManager.Instance.IsPVPEnabled && PvPManager.Instance.PvPGameMode == PvPManager.PVP_GameMode.PVP_1VS1 &&
                VALMELORNetworkManager.Instance.IsMultiplayerMode && IsMine)
            {
                SendRPC("OnRPCSetTimeScale", RPCMode.All, 1.0f);
            }
            timeCount += Time.deltaTime;
            // This check runs on every frame after 4 seconds until the state ends, so the revive
            // paths must tolerate being called more than once.
            if (timeCount > 4)
            {
                if (HasSpecialEquipmentSkill(EQUIPMENT_SKILL_TYPE.AUTO_REVIVE_ONCE))
                {
                    OnHandleAutoRevive();
                }
                else if (NetworkManager.Instance.IsPVPEnabled && PvPManager.Instance.PvPGameMode == PvPManager.PVP_GameMode.PVP_DEATHMARCH)
                {
                    Resurge();
                }
            }
            yield return null;
        }
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_NAMEKIAN);
        Debug.Log("STATE_DIE _nextState = " + _nextState);
        ChangeState(_nextState);
    }

    /// <summary>
    /// Outside PvP the player leaves enemy threat at once. AUTO_REVIVE_ONCE skips the death
    /// notification, because STATE_DIE revives the player later. The give-up option is offered only
    /// outside PvP and without that skill.
    /// </summary>
    protected override void HandleDie()
    {
        base.HandleDie();
        if (!NetworkManager.Instance.IsPVPEnabled)
        {
            RemoveFromThreat();
        }


        if (CombatController.Instance != null)
        {

            //called by server AND client.
            bool showGiveUp = true;

            if (HasSpecialEquipmentSkill(EQUIPMENT_SKILL_TYPE.AUTO_REVIVE_ONCE) || NetworkManager.Instance.IsPVPEnabled)
            {
                showGiveUp = false;
            }

            if (HasSpecialEquipmentSkill(EQUIPMENT_SKILL_TYPE.AUTO_REVIVE_ONCE))
            {
                return;
            }

            if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_MULTIPLAYER))
            {
                // In PvP only the owner notifies and sends OnRPCPlayerDead. In co-op every copy
                // does; the handler drops the owner's own copy only in PvP.
                if ((NetworkManager.Instance.IsPVPEnabled && IsMine) || !NetworkManager.Instance.IsPVPEnabled)
                {
                    //host sends it's local data death notification to the client
                    CombatController.Instance.PlayerDeadNotification(IsMine, showGiveUp);
                    SendRPC("OnRPCPlayerDead", RPCMode.Others);
                }
            }
            else
            {
                //this is for offline
                CombatController.Instance.PlayerDeadNotification(true, showGiveUp);
            }
        }
    }

    public override void HandleBorn()
    {
    }


    /// <summary>
    /// Sends the revive RPC (owner only) and forces STATE_REVIVE locally.
    /// </summary>
    public void Resurge()
    {
        Revive();
        SetNextState(EW_STATE_LIST.STATE_REVIVE, true);
    }
    /// <summary>
    /// Like Resurge, but forces STATE_PVP_RESPAWN, which refills stats when its animation ends.
    /// </summary>
    public void PVPRespawn()
    {
        Revive();
        SetNextState(EW_STATE_LIST.STATE_PVP_RESPAWN, true);
    }
    public void Die()
    {
        SetNextState(EW_STATE_LIST.STATE_DIE, true);
    }

    /// <summary>
    /// Clearing _inState ends the loop of whichever STATE_* coroutine is running, which then
    /// changes to _nextState.
    /// </summary>
    private void RebornAniOver(int param)
    {
        _inState = false;
    }



    /// <summary>
    /// Only the local player binds scene lighting and subscribes to level-ups; OnDestroy
    /// unsubscribes under the same condition.
    /// </summary>
    private void BindCameraAndLight()
    {
        if (!CombatController.Instance)
        {
            return;
        }
        if (IsPlayerSelf)
        {
            SceneSettings light = SceneSettings.g_lightInfo;
            if (light != null)
            {
                light.BindLightingData();
            }

            GameManager.Instance.PlayerProfile.OnLevelUp += OnLevelUp;
        }
    }

    /// <summary>
    /// While CombatController has no Player, it waits 0.2 s and runs a new nested copy of itself,
    /// waiting for that copy to finish. Each retry adds one nesting level. It then instantiates the
    /// indicator prefab for slot NID and anchors it on the IndicatorPoint node.
    /// </summary>
    public IEnumerator BindPlayerIndicator(int NID)
    {
        if (!CombatController.Instance.Player)
        {
            yield return new WaitForSeconds(0.2f);
            yield return StartCoroutine(BindPlayerIndicator(NID));
            yield break;
        }


        GameObject playerIndicator = ArrowManager.Instance.PlayerIndicators[NID];
        playerIndicator = GameManager.Instance.InstanceObject(playerIndicator, Vector3.zero, Quaternion.identity);
        Arrow arrow = playerIndicator.GetComponent<Arrow>();
        arrow.PlayerTransform = CombatController.Instance.Player.transform;
        arrow.Self = this.thisTransform;
        if (IsMine)
        {
            arrow._type = ARROW_TYPE.PLAYER_INDICATOR;
        }
        else
        {
            arrow._type = ARROW_TYPE.AVATAR_INDICATOR;
        }
        arrow.Anchor = (Utils.GetNode("IndicatorPoint", thisObject)).transform;

        SetArrow(arrow);
    }

    /// <summary>
    /// Always uses indicator slot 0 and the player indicator type, and does not wait, so
    /// CombatController's Player must already exist.
    /// </summary>
    public IEnumerator BindPlayerIndicatorInDragon()    //storygame 加player頭上的箭頭
    {
        GameObject playerIndicator = ArrowManager.Instance.PlayerIndicators[0];
        playerIndicator = GameManager.Instance.InstanceObject(playerIndicator, Vector3.zero, Quaternion.identity);
        Arrow arrow = playerIndicator.GetComponent<Arrow>();
        arrow.PlayerTransform = CombatController.Instance.Player.transform;
        arrow.Self = this.thisTransform;
        arrow._type = ARROW_TYPE.PLAYER_INDICATOR;        
        arrow.Anchor = Utils.GetNode("IndicatorPoint", thisObject).transform;
        SetArrow(arrow);
        yield break;
    }


    /// <summary>
    /// Puts the player on LAYER_DIE with 1 HP and full invulnerability while the revive animations
    /// play. DAMAGE_SCALE uses the last matching source: the revive base percent, then ReviveDamage
    /// when a CombatController exists, then ReviveDamageForDragon in dragon levels without a normal
    /// enemy, then the auto-revive value.
    /// </summary>
    protected override IEnumerator STATE_REVIVE()
    {
        _currentState = EW_STATE_LIST.STATE_REVIVE;
        thisObject.layer = EW_CONST.LAYER_DIE;
        int rr = (int)_currentState;
        HitPoint = 1f;
        CurrentAniCodeIdx = _reviveBase.CurrnetAniPoint;
        AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_NAMEKIAN);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
        _inState = true;
        _moveSpeed = Vector3.zero;
        _hit_params[(int)EW_HIT_PARAMS.DAMAGE_SCALE] = _reviveBase._reviveDamagePercent;
        if (CombatController.Instance != null)
        {
            _hit_params[(int)EW_HIT_PARAMS.DAMAGE_SCALE] = GameManager.Instance.LateGameConst.ReviveDamage;
            if (CombatController.Instance.IsDragonLevel())
            {
                if (!CombatController.Instance.DragonNomalEnemy)
                {
                    _hit_params[(int)EW_HIT_PARAMS.DAMAGE_SCALE] = GameManager.Instance.LateGameConst.ReviveDamageForDragon;
                }

            }
        }
        if (HasSpecialEquipmentSkill(EQUIPMENT_SKILL_TYPE.AUTO_REVIVE_ONCE))
        {
            _hit_params[(int)EW_HIT_PARAMS.DAMAGE_SCALE] = GameManager.Instance.LateGameConst.ReviveDamageForAutoRevive;
        }
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_NAMEKIAN);
        AniViewer.ConnectFuntion(ref AniViewer.ChangeGameSpeed, this.ChangeGameSpeed);
        AniViewer.ConnectFuntion(ref AniViewer.FireRangeDamage, this.FireRangeDamage);



        _damageSet = unchecked((int)0xffff);

        while (_inState)
        {
            // Each time an animation ends, NextAni > 0 plays the next revive animation. Otherwise
            // the state asks for idle, which ends the loop.
            if (AniViewer.AllOver())
            {
                if (_reviveBase.NextAni > 0)
                {
                    CurrentAniCodeIdx = _reviveBase.CurrnetAniPoint;
                    AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
                }
                else
                {
                    SetNextState(EW_STATE_LIST.STATE_IDLE, true);
                }
            }
            yield return null;
        }
        // Undoes everything set at entry: the callbacks, the three invulnerability flags and
        // DAMAGE_SCALE, which goes back to 1.0.
        AniViewer.DisconnectFuntion(ref AniViewer.ChangeGameSpeed, this.ChangeGameSpeed);
        AniViewer.DisconnectFuntion(ref AniViewer.FireRangeDamage, this.FireRangeDamage);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_NAMEKIAN);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
        _reviveTime = _reviveBase._reviveTime;
        _hit_params[(int)EW_HIT_PARAMS.DAMAGE_SCALE] = 1.0f;
        // HP and power are read before Spawn, because Spawn's ResetData refills both to their
        // maxima.
        float hpValue = HitPoint;
        float powerValue = PowerPoint;
        Spawn();
        //回復
        if (HasSpecialEquipmentSkill(EQUIPMENT_SKILL_TYPE.AUTO_REVIVE_ONCE))
        {
            // With the revive skill, HP becomes the 1 HP held during the state plus a share of
            // max. For example, 1 + 500 × 0.3 gives 151, capped at max by the setter.
            HitPoint = hpValue + FullHpValue * GameManager.Instance.LateGameConst.FancyHatHpRecoverPercent;

            ClearSpecialEquipmentSkill(EQUIPMENT_SKILL_TYPE.AUTO_REVIVE_ONCE); //防止重生時能量與生命值歸零
            PowerPoint = powerValue;
        }
        AddToThreat();
    }

    /// <summary>
    /// Invulnerable while the stand animation plays. StandAniOver is hooked to AnimationOver and
    /// removed on exit. The state then goes to STATE_THREADHOLD unless _nextState was changed
    /// meanwhile.
    /// </summary>
    protected override IEnumerator STATE_STAND()
    {
        _currentState = EW_STATE_LIST.STATE_STAND;
        int rr = (int)_currentState;
        CurrentAniCodeIdx = 0;
        AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;
        AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, StandAniOver);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_NAMEKIAN);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
        while (_inState)
        {
            yield return null;
        }
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_NAMEKIAN);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
        AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, StandAniOver);
        ChangeState(_nextState);
    }

    /// <summary>
    /// Unlike revive, it clears IN_GOD_2 and resets the hit type to NORMAL. When the respawn
    /// animation ends it refills stats with ResetData and asks for idle. STATE_THREADHOLD is only
    /// the default next state.
    /// </summary>
    protected IEnumerator STATE_PVP_RESPAWN()
    {
        Logger.log(LOG_TYPE.PvPBattle, "STATE_PVP_RESPAWN");
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
        _currentState = EW_STATE_LIST.STATE_PVP_RESPAWN;
        _beHitType = EW_HIT_TYPE.NORMAL;
        int rr = (int)_currentState;
        CurrentAniCodeIdx = 0;
        if(AniViewer)
        {
            AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
        }
        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;
        while (_inState)
        {
            if (AniViewer.AllOver())
            {
                Logger.log(LOG_TYPE.PvPBattle, "respawn over");
                ResetData();
                SetNextState(EW_STATE_LIST.STATE_IDLE);
            }
            yield return null;
        }
        ChangeState(_nextState);
    }

    /// <summary>
    /// Does nothing when _hit_params is null. HP and power are refilled through their setters, so
    /// the HUD events fire. The owner in PvP also refills stamina and resets the hurt threshold to
    /// the profile threshold × max HP. The layer is chosen by ownership, and state changes are
    /// unlocked again.
    /// </summary>
    public override void ResetData()
    {
        if (_hit_params == null)
        {
            return;
        }
        HitPoint = _hit_params[(int)EW_HIT_PARAMS.HITPOINT];
        PowerPoint = _hit_params[(int)EW_HIT_PARAMS.MANAPOINT];

        if (NetworkManager.Instance.IsPVPEnabled && IsMine)
        {
            StaminaPoint = GameManager.Instance.LateGameConst.StMaxForPlayer;

            //set hurt threshold to user's threshold
            _thresholdMax = GameManager.Instance.PlayerProfile.getCurrentThreshold() * _hit_params[(int)EW_HIT_PARAMS.HITPOINT];

            if (_hurtBase != null)
            {
                _threshold = _thresholdMax;
                _hurtBase._hitInfo.ThresHoldMax = _thresholdMax;
            }
        }


        if (!NetworkManager.Instance.IsPVPEnabled)
        {
            thisObject.layer = EW_CONST.LAYER_PLAYER;
        }
        else
        {
            if (IsMine)
            {
                thisObject.layer = EW_CONST.LAYER_PLAYER;
            }
            else
            {
                // Only the remote copy in PvP switches to the second weapon layer; the owner keeps
                // the weapon layer set in Awake or Start.
                _attackColliLayer = EW_CONST.LAYER_PLAYER_WEAPON_2;
                thisObject.layer = EW_CONST.LAYER_PLAYER_2;
            }
        }
        _lockStateChange = false;
    }

    /// <summary>
    /// ResetData must run first so the idle state starts with full stats and unlocked state
    /// changes.
    /// </summary>
    public void Spawn()
    {
        ResetData();
        ChangeState(EW_STATE_LIST.STATE_IDLE);
    }

    public void RemoveFromThreat()//need to do on client, host cannot distinguish other clients.
    {
        // Three cases: RPC-enabled asks the server copy through OnRPCRemoveFromThreat; offline,
        // without IN_MULTIPLAYER, handles it locally; multiplayer without RPC does nothing.
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.RPC_ENABLED))
        {
            SendRPC("OnRPCRemoveFromThreat", RPCMode.Server);
        }
        else if (!HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_MULTIPLAYER))//dosen't have netcontroller
        {
            OnRemoveFromThreat();
        }
    }
    /// <summary>
    /// Removes this player from every enemy AI's threat list and from CombatController's player
    /// lists, the reverse of OnAddToThreat.
    /// </summary>
    public void OnRemoveFromThreat()
    {
        foreach (ActionController enemy in CombatController.Instance.Enemys)
        {
            if (enemy != null && enemy.AI_NPC != null)
            {
                enemy.AI_NPC.RemoveThreatTarget(this);
            }
        }

        CombatController.Instance.Players.Remove(thisObject);
        CombatController.Instance.PlayerControllers.Remove(this);
    }

    public void AddToThreat()//need to do on client, host cannot distinguish other clients.
    {
        // Same three-way routing as RemoveFromThreat, using OnRPCAddToThreat.
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.RPC_ENABLED))
        {
            Logger.log(LOG_TYPE.Normal, "AddToThreat() THIS IS GOOD!");
            SendRPC("OnRPCAddToThreat", RPCMode.Server);
        }
        else if (!HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_MULTIPLAYER))//dosen't have netcontroller
        {
            Logger.logError(LOG_TYPE.Normal, "AddToThreat() THIS IS NOT GOOD!");

            OnAddToThreat();
        }
    }
    /// <summary>
    /// Adds to the lists only when absent, so repeated calls never duplicate the player. Every
    /// enemy with an AI then gets threat 10 toward this player.
    /// </summary>
    public void OnAddToThreat()
    {
        if (!CombatController.Instance.Players.Contains(thisObject))
        {
            CombatController.Instance.Players.Add(thisObject);
        }

        if (!CombatController.Instance.PlayerControllers.Contains(this))
        {
            CombatController.Instance.PlayerControllers.Add(this);
        }

        foreach (ActionController enemy in CombatController.Instance.Enemys)
        {
            if (enemy != null && enemy.AI_NPC != null)
            {
                Logger.log(LOG_TYPE.Normal, "OnAddToThreat() addding to threat!");
                enemy.AI_NPC.SetThreat(10f, this);
            }
        }
    }

    /// <summary>
    /// The owner calls Resurge and sends a revive event with the stage id and the current level.
    /// Every copy turns off the hat effect on its equipment through SendMessage, which needs no
    /// receiver. The owner in multiplayer mirrors this through OnRPCAutoRevive, which ignores the
    /// owner's copy, so the mirror does not come back.
    /// </summary>
    public void OnHandleAutoRevive()
    {
        if (IsMine)
        {
            Resurge();
            FlurryManager.Instance.SendEvent_FancyHatRevive(GameManager.Instance.SelectedStageId, GameManager.Instance.PlayerProfile.CurrentLevel);
        }

        foreach (IObjectEW weapon in AllEquipments)
        {
            if (weapon != null)
            {
                weapon.SendMessage("DisableFancyHatEffect", SendMessageOptions.DontRequireReceiver);
            }
        }

        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_MULTIPLAYER) && IsMine)
        {
            SendRPC("OnRPCAutoRevive", RPCMode.Others);
        }
    }
    /// <summary>
    /// Stores both values as given; no ranking is worked out here.
    /// </summary>
    public void SetScoresAndRank(int totalScore, string rank)
    {
        _totalScore = totalScore;
        _rank = rank;
    }

    #region 特殊裝備隨機技能--揪妳過來.旋風壯士


    /// <summary>
    /// Invulnerable hold entered through ForceToIdleSP. Movement is zeroed and the state lasts
    /// until _inState is cleared elsewhere.
    /// </summary>
    IEnumerator STATE_IDLE_SPECIAL()
    {
        _currentState = EW_STATE_LIST.STATE_IDLE_SPECIAL;
        int rr = (int)_currentState;
        CurrentAniCodeIdx = 0;
        AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], true);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_NAMEKIAN);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
        _moveSpeed = Vector3.zero;
        _inState = true;
        while (_inState)
        {
            yield return null;
        }
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_NAMEKIAN);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
        ChangeState(_nextState);
    }
    /// <summary>
    /// The network guid travels with the RPC, so every peer applies it only to the object with the
    /// same guid. Offline players apply it directly.
    /// </summary>
    void StartGangnum()
    {
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.RPC_ENABLED))
        {
            SendRPC("OnRPCGangnumEnabled", RPCMode.All, true, Networkcontroller.guid);
        }
        else if (!HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_MULTIPLAYER))
        {
            OnGangnumEnabled(true);
        }
    }
    /// <summary>
    /// Mirror of StartGangnum with false.
    /// </summary>
    void StopGangnum()
    {
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.RPC_ENABLED))
        {
            SendRPC("OnRPCGangnumEnabled", RPCMode.All, false, Networkcontroller.guid);
        }
        else if (!HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_MULTIPLAYER))
        {
            OnGangnumEnabled(false);
        }
    }
    /// <summary>
    /// The same flag goes to DisableWeapon on each current weapon and to _gangnum, so weapons are
    /// off while the dance runs.
    /// </summary>
    public void OnGangnumEnabled(bool isEnabled)
    {
        foreach (Attacker attack in _currentWeapon)
        {
            attack.DisableWeapon(isEnabled);
        }
        _gangnum.SetEnabled(isEnabled);
    }

    /// <summary>
    /// Duration is the animation length × _aniLoopCount; for example, 1.5 s × 4 gives 6 s. Then
    /// GetEndAni supplies ending animations, each timed by its own length, until it returns a
    /// negative index, which asks for idle. Run speed is scaled to 0.3 during the state. On exit
    /// the player rejoins enemy threat, speed returns to 1 and the dance stops.
    /// </summary>
    IEnumerator STATE_RUN_SPECIAL()
    {
        _currentState = EW_STATE_LIST.STATE_RUN_SPECIAL;
        int rr = (int)_currentState;
        CurrentAniCodeIdx = _gangnum.NextAni;
        Vector3 angleDirection = CameraController.Inst().MainCamera.transform.eulerAngles;
        AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], true);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
        _runSpeedScale = 0.3f;
        StartGangnum();
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
        _moveSpeed = Vector3.zero;
        _inState = true;
        float timeCount = AniViewer.GetCurrentAniLength() * _gangnum._aniLoopCount;
        while (_inState)
        {
            // The player always faces away from the camera, using the camera's forward vector
            // flattened to the ground plane.
            angleDirection = CameraController.Inst().MainCamera.transform.forward;
            angleDirection.y = 0;
            // A camera looking straight down gives a zero vector, and the facing is then left
            // unchanged for that frame.
            if (!angleDirection.Equals(Vector3.zero))
            {
                thisTransform.forward = -angleDirection;
                if (!_moveSpeed.Equals(Vector3.zero))
                {
                    // When input points between 45° and 135° off the facing, the sign of the y
                    // component of cross(input, facing) turns the player 20° one way or the other
                    // each frame.
                    float angleV = Vector3.Angle(_moveSpeed, thisTransform.forward);
                    if (angleV > 45.0f && angleV < 135.0f)
                    {
                        Vector3 ms = _moveSpeed.normalized;
                        float zz = ms.z * thisTransform.forward.x - ms.x * thisTransform.forward.z;
                        if (zz > 0)
                        {
                            thisTransform.Rotate(Vector3.up, -20);
                        }
                        else if (zz < 0)
                        {
                            thisTransform.Rotate(Vector3.up, 20);
                        }
                    }
                }
            }
            if (timeCount > 0)
            {
                timeCount -= Time.deltaTime;
            }
            else
            {
                CurrentAniCodeIdx = _gangnum.GetEndAni();
                if (CurrentAniCodeIdx < 0)
                {
                    SetNextState(EW_STATE_LIST.STATE_IDLE);
                }
                else
                {
                    AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], true);
                    timeCount = AniViewer.GetCurrentAniLength();
                    SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_NAMEKIAN);
                }
            }
            yield return null;
        }
        AddToThreat();
        _runSpeedScale = 1.0f;
        StopGangnum();
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_NAMEKIAN);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD_2);
        ChangeState(_nextState);
    }
    /// <summary>
    /// Ignored for dead players; the state change is forced.
    /// </summary>
    public void ForceToIdleSP()
    {
        if (IsAlive)
        {
            SetNextState(EW_STATE_LIST.STATE_IDLE_SPECIAL, true);
        }
    }
    /// <summary>
    /// Ignored for dead players; otherwise the defense skill runs its fire parry toward tarPos.
    /// </summary>
    public void ForceToFireParry(Vector3 tarPos)
    {
        if (IsAlive)
        {
            _defenseBase.ForceFireParry(tarPos);
        }
    }

    #endregion

    /// <summary>
    /// Maps each state value to its coroutine. Every STATE_* coroutine calls back here on exit, so
    /// only one state loop should be running at a time.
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
            case EW_STATE_LIST.STATE_CHARGE:
                StartCoroutine(STATE_CHARGE());
                break;
            case EW_STATE_LIST.STATE_REVIVE:
                StartCoroutine(STATE_REVIVE());
                break;
            case EW_STATE_LIST.STATE_IDLE_SPECIAL:
                StartCoroutine(STATE_IDLE_SPECIAL());
                break;
            case EW_STATE_LIST.STATE_RUN_SPECIAL:
                StartCoroutine(STATE_RUN_SPECIAL());
                break;
            case EW_STATE_LIST.STATE_PVP_RESPAWN:
                StartCoroutine(STATE_PVP_RESPAWN());
                break;
            case EW_STATE_LIST.STATE_DODGE:
                StartCoroutine(STATE_DODGE());
                break;
            default:        //為了保持機制穩定,缺少狀態機時,使玩ador原本的模式
                Debug.LogError("miss state function");
                StartCoroutine(STATE_IDLE());
                break;
        }
    }
    #region RPC
    /// <summary>
    /// On the UsingVALMELOR path the call carries the GameObject name and this type's full name
    /// along with the method, mode and arguments. Otherwise the base implementation sends it.
    /// </summary>
    public void SendRPC(string methodName, RPCMode mode, params object[] args)
    {
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            SendRPC(name, GetType().FullName, methodName, mode, args);
        }
        else
        {
            base.SendRPC(methodName, mode, args);
        }
    }
    /// <summary>
    /// Remote copies only. Equipment is rebuilt from the ids with the sender's weapon level. Each
    /// hit param is parsed with the invariant culture: an entry that fails to parse keeps its
    /// current value, and entries beyond Hit_Params' length are ignored. Max and current HP are
    /// then forced to the sender's max.
    /// </summary>
    public void OnRPCRebindEquip(string strEquipmentIds, string strHitParams, int weaponLv, float maxHp)
    {
        Logger.log(LOG_TYPE.Normal, "PlayerWarrior.OnRPCRebindEquip " + IsMine);
        if (IsMine)// avatar not change equipment
        {
            return;
        }
        string[] equipmentIds = strEquipmentIds.Split(',');
        EquipAllIds(equipmentIds, weaponLv);
        //update player's hit_params
        string[] hitParams = strHitParams.Split(',');
        int paramCount = Mathf.Min(hitParams.Length, Hit_Params.Length);
        for (int i = 0; i < paramCount; ++i)
        {
            float paramValue;
            if (float.TryParse(hitParams[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out paramValue))
            {
                Hit_Params[i] = paramValue;
            }
        }
        EquitWeaponAndArmorData();
        FullHpValue = maxHp;
        HitPoint = maxHp;
    }
    /// <summary>
    /// Remote copies only. It stores the other player's dragon points, slot, shortened name, layer
    /// and reward flag, then shows their HUD title and indicator. It applies their skill levels and
    /// resets PvP opponent data before storing their scores; in PvP the battle starts between the
    /// rank score and the power score.
    /// </summary>
    void OnRPCGetPlayerInfo(int NID, string nickName, int dashDamageLvl, int dashRageLvl, int dashSpecialLvl
        , int defenseDamageLvl, int defenseRageLvl, int defenseSpecialLvl, int chargeDamageLvl, int chargeRageLvl,
        int chargeSpecialLvl, int dragonPoint, bool canGetReward, int rankScore, int powerScore, int pvpWinningStreak,string gamecenterNickname)
    {
        Logger.log(LOG_TYPE.Normal, "PlayerWarrior.OnRPCGetPlayerInfo " + IsMine);
        if (IsMine)//only client calls this function
        {
            return;
        }
        
        GameManager.Instance.OtherDragpnPoint = dragonPoint;
        
        CombatController.Instance._hud.ShowOtherTitle();
        
        _NID = NID;

        _NickName = obfuscateClientName(nickName);

        if (!NetworkManager.Instance.IsPVPEnabled)
        {
            thisObject.layer = EW_CONST.LAYER_PLAYER;
        }
        else
        {
            if (IsMine)
            {
                thisObject.layer = EW_CONST.LAYER_PLAYER;
            }
            else
            {
                thisObject.layer = EW_CONST.LAYER_PLAYER_2;
            }

            // The match alias gets the full name, unlike _NickName.
            NetworkManager.Instance.MatchClientAlias = nickName;
            
        }
        GameManager.Instance.CanOtherGetArenaReward = canGetReward;
        CombatController.Instance.OnSetNickNameText(_NID, _NickName);
        CombatController.Instance.OnSetDetailInfo(_NID);
        StartCoroutine(BindPlayerIndicator(NID));
        //avatar hit skill data and rank score
        CurrentAttackSkill.SetSkillData(dashDamageLvl, dashRageLvl, dashSpecialLvl);
        (CurrentDefenseSkill as WarriorDefense).SetSkillData(defenseDamageLvl, defenseRageLvl, defenseSpecialLvl);
        CurrentChargeSkill.SetSkillData(chargeDamageLvl, chargeRageLvl, chargeSpecialLvl);
        PvPManager.Instance.ResetOtherData();
        PvPManager.Instance.OtherRankScore = rankScore;
        if (NetworkManager.Instance.IsPVPEnabled)
        {
            PvPManager.Instance.startBattle();
        }
        PvPManager.Instance.OtherPowerScore = powerScore;
        PvPManager.Instance.OtherNickname = nickName;
        PvPManager.Instance.OtherWinningStreak = pvpWinningStreak;

    }
    public void OnRPCRemoveFromThreat()
    {
        // Only the server copy edits the threat lists, because the enemies' AI lives there.
        if (!VALMELORNetworkManager.Instance.IsServer)
        {
            return;
        }
        OnRemoveFromThreat();
    }
    public void OnRPCAddToThreat()
    {
        // Same server-only rule as OnRPCRemoveFromThreat.
        if (!VALMELORNetworkManager.Instance.IsServer)
        {
            return;
        }
        OnAddToThreat();
    }
    public void OnRPCAutoRevive()
    {
        Logger.log(LOG_TYPE.Normal, "PlayerWarrior.OnRPCAutoRevive " + IsMine);
        // The owner's copy ignores this, since it already ran OnHandleAutoRevive before sending.
        if (IsMine)// avatar not change equipment
        {
            return;
        }
        OnHandleAutoRevive();
    }
    public void OnRPCGangnumEnabled(bool isEnabled, string guid)
    {
        Logger.log(LOG_TYPE.Normal, "PlayerWarrior.OnRPCGangnumEnabled " + IsMine);
        // RPCMode.All reaches every player object with this method, so the guid picks out the one
        // that started or stopped the dance.
        if (guid != Networkcontroller.guid)
        {
            return;
        }
        OnGangnumEnabled(isEnabled);
    }
    //update rank score to others
    public void OnRPCGetFinalScore(int totalScore, string rank)
    {
        // Only the log depends on the console; the score is always stored.
        if (ConsoleManager.Instance.IsActive)
        {
            ConsoleManager.Instance.OutputToConsole("OnRPCGetFinalScore " + totalScore, EW_OUTPUT_TYPE.NETWORK);
        }
        SetScoresAndRank(totalScore, rank);
    }

    public void OnRPCAddDot(int dotType, float p1, float p2)
    {
        // Applies on this copy the dot the sender already applied to its own copy, so both peers
        // run the same effect.
        Logger.log(LOG_TYPE.Normal, "PlayerWarrior.OnRPCAddDot " + IsMine);
        AddDot((EW_HIT_DOT_TYPE_SET)dotType, p1, p2);
    }
    
    string obfuscateClientName(string inputName)//client to obfuscate a name
    {
        // Null or empty names become "Guest". A one-character name is kept as is. Otherwise the
        // first two and last two characters are joined by "..", so "warrior" becomes "wa..or".
        if (string.IsNullOrEmpty(inputName))//if we are chatting with someone who has closed his app
        {
            return "Guest";
        }
        
        if (inputName.Length < 2)
        {
            return inputName;
        }
        else
        {
            return inputName.Substring(0, 2) + ".." + inputName.Substring(inputName.Length - 2, 2);
        }
    }
	
    static public string obfuscateName(string inputName)//host to obfuscate a name
    {
        // Names shorter than 10 characters are kept. Longer names keep the first four and last
        // four joined by "..", so the 14-character "longplayername" becomes "long..name". Null or
        // empty gives "Guest".
        if (string.IsNullOrEmpty(inputName))//if we are chatting with someone who has closed his app
        {
            return "Guest";
        }
        
        if (inputName.Length < 10)
        {
            return inputName;
        }
        else
        {
            return inputName.Substring(0, 4) + ".." + inputName.Substring(inputName.Length - 4, 4);
        }
    }

    /// <summary>
    /// Run on each peer reached by Revive's RPCMode.All call.
    /// </summary>
    public void OnRPCRevive()
    {

        OnRevive();

    }

    /// <summary>
    /// Ignored on the owner's copy in PvP, because HandleDie already notified it. In 1vs1 it stops
    /// input, ends the level and plays the kill camera. It then reports the death with no give-up
    /// option and turns off sync interpolation; outside PvP, OnRevive turns it back on.
    /// </summary>
    [RPC]
    public void OnRPCPlayerDead()
    {
        if (NetworkManager.Instance.IsPVPEnabled && IsMine)
        {
            return;
        }
        if (NetworkManager.Instance.IsPVPEnabled && PvPManager.Instance.PvPGameMode == PvPManager.PVP_GameMode.PVP_1VS1)//self is dead, we need to disable user input
        {
            CombatController.Instance.PlayerAcceptInput = false;
            CombatController.Instance.IsLevelStart = false;
            CameraController.Inst().SetCameraAnimationByName("pvpKillPlayer");
        }
        CombatController.Instance.PlayerDeadNotification(IsMine, false);
        Networkcontroller.SetSyncUpdateLerpEnabled(false);
    }
    /// <summary>
    /// Changes Time.timeScale for the whole game on this peer. STATE_DIE sends 0.5 at death and 1.0
    /// once the animation is over.
    /// </summary>
    [RPC]
    public void OnRPCSetTimeScale(float timeScale)
    {
        Time.timeScale = timeScale;
    }
    /// <summary>
    /// Sets only this GameObject's layer; child objects keep theirs.
    /// </summary>
    [RPC]
    public void OnRPCSetLayer(int layer)
    {
        thisObject.layer = layer;
    }
    #endregion
}
