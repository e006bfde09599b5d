/*
 * Keeps a networked character's transform and combat values in step across peers. On the owning
 * copy, Update compares position, scale and rotation with the values it last sent and sends them
 * in one RPC when any has moved past its threshold or forceUpdate is set. It then compares the
 * combat values with the prevData snapshot and sends the whole table in a second RPC when any
 * differ. Separately, the Photon and built-in serialization callbacks write or read a SyncData_R
 * struct each tick. The receiving copy applies those values to its controller: players also get
 * potion buffs, HUD level text and charge-effect shutdown, while other objects take hit points
 * only while still alive.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Network Sync/Sync UnReliable Component")]
public class NetworkSync_Reliable : NetworkSyncController 
{
    /// <summary>
    /// Keys for the prevData table; the keys from maxhitPoint onward apart from currentState and
    /// currentAttackIdx are only written and read for OBJ_PLAYER objects.
    /// </summary>
    public enum NetworkDataType : int
    {    
        hitPoint,
        maxhitPoint,

        bulletRandSeed,

        actionSwitchFlag,

        currentState,

        defenseStep,

        level,

        currentChargingLv,
        chargeStep,

        currentAttackIdx,   
    }

    /// <summary>
    /// Snapshot of the combat values last sent by the table RPC, keyed by NetworkDataType; the same
    /// Hashtable instance is also passed as that RPC's payload.
    /// </summary>
    Hashtable prevData = new Hashtable();

    /// <summary>
    /// Position baseline from the last transform send; curPosDiff holds baseline minus current
    /// position and is recomputed every owning frame.
    /// </summary>
    public Vector3 prevPos = Vector3.zero;
    public Vector3 curPosDiff = Vector3.zero;

    /// <summary>
    /// curScale holds a difference (baseline minus current scale), not a scale.
    /// </summary>
    public Vector3 prevScale = Vector3.zero;
    public Vector3 curScale = Vector3.zero;

    /// <summary>
    /// Rotation is compared per quaternion component against this baseline, not as an angle.
    /// </summary>
    public Quaternion prevRotation;
    public Quaternion currRotDiff;

    /// <summary>
    /// Stays false until SetNetworkData runs with a controller present; Update uses it to force one
    /// table send when Awake did not take the snapshot.
    /// </summary>
    private bool bIsDataSet = false;
    /// <summary>
    /// Setting this forces one transform RPC on the next owning Update even if nothing moved;
    /// Update clears it before sending.
    /// </summary>
    public bool forceUpdate = false;

    /// <summary>
    /// Both structs persist between serialization calls, so a field that is not written or read
    /// this tick keeps its previous value.
    /// </summary>
    protected SyncData_R _syncDataSend_R;
    protected SyncData_R _syncDataRecv_R;

    /// <summary>
    /// Field order here does not define the wire format; the order of the Serialize calls in each
    /// callback does.
    /// </summary>
    protected struct SyncData_R
    {
        public float hitPoint;
        public float maxhitPoint;

        public int bulletRandSeed;
        public short currentAttackIdx;

        public int actionSwitchFlag;
        public short currentState;

        public short defenseStep;

        public int level;

        public short currentChargingLv;
        public short chargeStep;
    }

    /// <summary>
    /// Each Awake overwrites this, so with several of these components only the last one awakened
    /// is reachable through it.
    /// </summary>
    public static NetworkSync_Reliable Instance = null;

    /// <summary>
    /// base.Awake runs first so _controller is available to the multiplayer check. Outside
    /// multiplayer or without a controller the baselines stay zero and the snapshot is left empty,
    /// so Update takes them later.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        _syncDataSend_R = new SyncData_R();
        _syncDataRecv_R = new SyncData_R();

        Instance = this;

        if(VALMELORNetworkManager.UsingVALMELOR && VALMELORNetworkManager.Instance.IsMultiplayerMode && _controller)
        {
            prevPos.x =  _controller.thisTransform.position.x;
            prevPos.y =  _controller.thisTransform.position.y;
            prevPos.z =  _controller.thisTransform.position.z;

            prevScale.x = _controller.thisTransform.localScale.x;
            prevScale.y = _controller.thisTransform.localScale.y;
            prevScale.z = _controller.thisTransform.localScale.z;

            prevRotation.x = _controller.thisTransform.rotation.x;
            prevRotation.y = _controller.thisTransform.rotation.y;
            prevRotation.z = _controller.thisTransform.rotation.z;
            prevRotation.w = _controller.thisTransform.rotation.w;

            // Taking the snapshot here sets bIsDataSet, so the first owning Update sends the table
            // only if a value has changed since Awake.
            SetNetworkData();
        }
    }

    /// <summary>
    /// Stores the last values that were sent. The common keys are always set; the character-only
    /// keys are set only for OBJ_PLAYER. bIsDataSet becomes true only when a controller exists.
    /// </summary>
    private void SetNetworkData()
    {
        if(_controller)
        {
            bIsDataSet = true;
            prevData[NetworkDataType.hitPoint] = _controller.HitPoint;
            prevData[NetworkDataType.bulletRandSeed] = _controller.BulletRandSeed;
            prevData[NetworkDataType.currentState] = _controller.CurrentState;
            prevData[NetworkDataType.currentAttackIdx] = _controller.CurrentAttackIdx;

            if(_controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
            {
                // The cast assumes every OBJ_PLAYER controller is a PlayerWarrior; any other type
                // would throw InvalidCastException.
                PlayerWarrior plyr = (PlayerWarrior)_controller;
                prevData[NetworkDataType.maxhitPoint] = plyr.FullHpValue;
                prevData[NetworkDataType.actionSwitchFlag] = _controller.ActionSwitchFlag;
                prevData[NetworkDataType.defenseStep] = _controller.DefenseStep;
                prevData[NetworkDataType.level] = plyr.Level;
                prevData[NetworkDataType.currentChargingLv] = plyr.CurrentChargeSkill.CurrentChargingLv;

                // Boxed as short so that the (short) unboxing in Update matches.
                prevData[NetworkDataType.chargeStep] = (short)plyr.CurrentChargeSkill.CurrentChargeStep;
            }
        }
    }

    /// <summary>
    /// Zeroes every field of both structs after base.Start, so the player-only fields stay zero on
    /// copies that never serialize them.
    /// </summary>
    public override void Start()
    {
        base.Start();

        //sendData
        _syncDataSend_R.hitPoint = 0;
        _syncDataSend_R.maxhitPoint = 0;
        _syncDataSend_R.bulletRandSeed = 0;
        _syncDataSend_R.actionSwitchFlag = 0;
        _syncDataSend_R.currentState = 0;
        _syncDataSend_R.defenseStep = 0;
        _syncDataSend_R.level = 0;
        _syncDataSend_R.currentChargingLv = 0;
        _syncDataSend_R.chargeStep = 0;

        _syncDataSend_R.currentAttackIdx = 0;
        
        
        //recvData
        _syncDataRecv_R.hitPoint = 0;
        _syncDataRecv_R.maxhitPoint = 0;
        _syncDataRecv_R.bulletRandSeed = 0;
        _syncDataRecv_R.actionSwitchFlag = 0;
        _syncDataRecv_R.currentState = 0;
        _syncDataRecv_R.defenseStep = 0;
        _syncDataRecv_R.level = 0;
        _syncDataRecv_R.currentChargingLv = 0;
        _syncDataRecv_R.chargeStep = 0;

        _syncDataRecv_R.currentAttackIdx = 0;
    }

    void OnEnable()
    {
        this.enabled = true;
    }

    /// <summary>
    /// All sending happens only in VALMELOR multiplayer mode and only on the copy whose controller
    /// IsMine; remote copies are updated by the RPCs and serialization callbacks.
    /// </summary>
    public override void Update()
    {
        if(VALMELORNetworkManager.UsingVALMELOR && VALMELORNetworkManager.Instance.IsMultiplayerMode)
        {
            if(_controller && _controller.IsMine)
            {
                bool isPosChagned = false;
                bool isScaleChanged = false;
                bool isRotationChanged = false;

                curPosDiff.x = prevPos.x - _controller.thisTransform.position.x;
                curPosDiff.y = prevPos.y - _controller.thisTransform.position.y;
                curPosDiff.z = prevPos.z - _controller.thisTransform.position.z;

                curScale.x = prevScale.x - _controller.thisTransform.localScale.x;
                curScale.y = prevScale.y - _controller.thisTransform.localScale.y;
                curScale.z = prevScale.z - _controller.thisTransform.localScale.z;

                currRotDiff.x = prevRotation.x - _controller.thisTransform.rotation.x;
                currRotDiff.y = prevRotation.y - _controller.thisTransform.rotation.y;
                currRotDiff.z = prevRotation.z - _controller.thisTransform.rotation.z;
                currRotDiff.w = prevRotation.w - _controller.thisTransform.rotation.w;

                // Position counts as moved when any axis differs from the baseline by more than
                // 0.001; for example, a baseline x of 1.0 against a current 1.0005 gives 0.0005
                // and no send.
                if(UnityEngine.Mathf.Abs(curPosDiff.x) > 0.001f || UnityEngine.Mathf.Abs(curPosDiff.y) > 0.001f || UnityEngine.Mathf.Abs(curPosDiff.z) > 0.001f)
                {
                    isPosChagned = true;
                }

                // Unlike position and rotation, scale has no tolerance: any nonzero component
                // difference triggers a send.
                if(UnityEngine.Mathf.Abs(curScale.x) > 0.0f || UnityEngine.Mathf.Abs(curScale.y) > 0.0f || UnityEngine.Mathf.Abs(curScale.z) > 0.0f)
                {
                    isScaleChanged = true;
                }
                // Rotation uses a 0.01 tolerance on each of x, y, z and w separately.
                if(UnityEngine.Mathf.Abs(currRotDiff.x) > 0.01f || UnityEngine.Mathf.Abs(currRotDiff.y) > 0.01f || UnityEngine.Mathf.Abs(currRotDiff.z) > 0.01f || UnityEngine.Mathf.Abs(currRotDiff.w) > 0.01f)
                {
                    isRotationChanged = true;
                }

                if(isPosChagned || isRotationChanged || isScaleChanged || forceUpdate)
                {
                    // Cleared before the send so a single request produces exactly one forced RPC.
                    forceUpdate = false;

                    // The RPC is addressed by the object's name and the runtime type name of its
                    // ActionController, uses NetworkSync_Methods[0] and goes to all other peers
                    // with position, scale, rotation and the network guid.
                    _controller.SendRPC(_controller.thisObject.name, _controller.GetComponent<ActionController>().GetType().FullName, VALMELORNetworkManager.NetworkSync_Methods[0], RPCMode.Others, _controller.thisTransform.position, 
                        _controller.thisTransform.localScale, _controller.thisTransform.rotation, _controller.Networkcontroller.guid);

                    // Baselines move only when a send happens, so slow drift accumulates. Two
                    // 0.0006 steps stay unsent on the first frame but total 0.0012 on the second
                    // and trigger a send.
                    prevPos.x = _controller.thisTransform.position.x;
                    prevPos.y = _controller.thisTransform.position.y;
                    prevPos.z = _controller.thisTransform.position.z;

                    prevScale.x = _controller.thisTransform.localScale.x;
                    prevScale.y = _controller.thisTransform.localScale.y;
                    prevScale.z = _controller.thisTransform.localScale.z;

                    prevRotation.x = _controller.thisTransform.rotation.x;
                    prevRotation.y = _controller.thisTransform.rotation.y;
                    prevRotation.z = _controller.thisTransform.rotation.z;
                    prevRotation.w = _controller.thisTransform.rotation.w;
                }

                // bFirst is true only when the snapshot is taken here for the first time; it
                // forces the table send even though nothing has changed yet.
                bool bFirst = false;

                if(!bIsDataSet)
                {
                    bFirst = true;
                    SetNetworkData();
                }

                if(prevData != null && prevData.Count > 0)
                {
                    bool bNeedToUpdate = false;

                    // Each unbox must match the type SetNetworkData stored. The character keys are
                    // only read under the same OBJ_PLAYER test that wrote them, because a
                    // missing key returns null and would throw on unboxing.
                    if((float)prevData[NetworkDataType.hitPoint] != _controller.HitPoint || (int)prevData[NetworkDataType.bulletRandSeed] != _controller.BulletRandSeed || (short)prevData[NetworkDataType.currentState] != _controller.CurrentState || (int)prevData[NetworkDataType.currentAttackIdx] != _controller.CurrentAttackIdx)
                    {
                        bNeedToUpdate = true;
                    }

                    if(_controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
                    {
                        PlayerWarrior plyr = (PlayerWarrior)_controller;

                        if((float)prevData[NetworkDataType.maxhitPoint] != plyr.FullHpValue || (int)prevData[NetworkDataType.actionSwitchFlag] != _controller.ActionSwitchFlag || (short)prevData[NetworkDataType.defenseStep] != _controller.DefenseStep 
                            || (int)prevData[NetworkDataType.level] != plyr.Level || (short)prevData[NetworkDataType.currentChargingLv] != plyr.CurrentChargeSkill.CurrentChargingLv || (short)prevData[NetworkDataType.chargeStep] != (short)plyr.CurrentChargeSkill.CurrentChargeStep)
                        {
                            bNeedToUpdate = true;
                        }
                    }

                    // SetNetworkData runs before the send so the table carries the current values
                    // and also becomes the new comparison baseline; the RPC uses
                    // NetworkSync_Methods[2].
                    if(bNeedToUpdate || bFirst)
                    {
                        SetNetworkData();
                        _controller.SendRPC(_controller.thisObject.name, _controller.GetComponent<ActionController>().GetType().FullName, VALMELORNetworkManager.NetworkSync_Methods[2], RPCMode.Others, prevData, _controller.Networkcontroller.guid);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writer and reader must consume the same fields in the same order. The four common fields go
    /// first, and the six player fields follow only when the object is OBJ_PLAYER on both sides.
    /// </summary>
    protected override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // Without a controller, the send struct keeps its previous values and those are
            // serialized again.
            if (_controller)
            {
                _syncDataSend_R.hitPoint = _controller.HitPoint;
                _syncDataSend_R.bulletRandSeed = _controller.BulletRandSeed;
                _syncDataSend_R.currentState = _controller.CurrentState;

                // Narrowed to short to fit the struct field that goes on the wire.
                _syncDataSend_R.currentAttackIdx = (short)_controller.CurrentAttackIdx;

                if(_controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
                {
                    PlayerWarrior plyr = (PlayerWarrior)_controller;

                    _syncDataSend_R.maxhitPoint = plyr.FullHpValue;
                    _syncDataSend_R.actionSwitchFlag = _controller.ActionSwitchFlag;
                    _syncDataSend_R.defenseStep = _controller.DefenseStep;
                    _syncDataSend_R.level = plyr.Level;

                    _syncDataSend_R.currentChargingLv = plyr.CurrentChargeSkill.CurrentChargingLv;
                    _syncDataSend_R.chargeStep = (short)plyr.CurrentChargeSkill.CurrentChargeStep;
                }

            }
            stream.Serialize(ref _syncDataSend_R.hitPoint);
            stream.Serialize(ref _syncDataSend_R.bulletRandSeed );
            stream.Serialize(ref _syncDataSend_R.currentState);
            stream.Serialize(ref _syncDataSend_R.currentAttackIdx);

            // Same player test as the reading side, so both ends agree on whether the six extra
            // fields are present.
            if(_controller && _controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
            {
                stream.Serialize(ref _syncDataSend_R.maxhitPoint);
                stream.Serialize(ref _syncDataSend_R.actionSwitchFlag);
                stream.Serialize(ref _syncDataSend_R.defenseStep);

                stream.Serialize(ref _syncDataSend_R.level);

                stream.Serialize(ref _syncDataSend_R.currentChargingLv);
                stream.Serialize(ref _syncDataSend_R.chargeStep);
            }
            
        }
        else
        {
            // The common fields are read before the controller check so the stream position stays
            // correct even when nothing is applied.
            stream.Serialize(ref _syncDataRecv_R.hitPoint);
            stream.Serialize(ref _syncDataRecv_R.bulletRandSeed);
            stream.Serialize(ref _syncDataRecv_R.currentState);
            stream.Serialize(ref _syncDataRecv_R.currentAttackIdx);

            if(_controller)
            {
                if(_controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
                {
                    stream.Serialize(ref _syncDataRecv_R.maxhitPoint);
                    stream.Serialize(ref _syncDataRecv_R.actionSwitchFlag);
                    stream.Serialize(ref _syncDataRecv_R.defenseStep);
                    stream.Serialize(ref _syncDataRecv_R.level);

                    stream.Serialize(ref _syncDataRecv_R.currentChargingLv);
                    stream.Serialize(ref _syncDataRecv_R.chargeStep);
                }
                else if(_controller.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY)
                {
                    // An enemy that is not yet IsBornOver returns after reading the common fields;
                    // nothing from this packet is applied to it.
                    if(!_controller.IsBornOver)
                        return;
                }
                

                // Seed, state and attack index are applied to every object type. CurrentState is
                // set here before the dead-state check further down reads it.
                _controller.BulletRandSeed = _syncDataRecv_R.bulletRandSeed;
                _controller.CurrentState = _syncDataRecv_R.currentState;
                _controller.CurrentAttackIdx = _syncDataRecv_R.currentAttackIdx;

                if(_controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
                {
                    PlayerWarrior plyr = (PlayerWarrior)_controller;

                    // Players take the remote hit points unconditionally, unlike the guarded path
                    // for other objects below.
                    plyr.FullHpValue = _syncDataRecv_R.maxhitPoint;
                    plyr.HitPoint = _syncDataRecv_R.hitPoint;

                    _controller.ActionSwitchFlag = _syncDataRecv_R.actionSwitchFlag;
                    
                    // A buff is added only when both flags arrive set and that buff is not already
                    // active, so repeated packets with the same flags add it once.
                    if(plyr.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_POTION_BUFF) && plyr.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_DEF_BUFF) && !plyr.IsDedendBuffActive)
                    {
                        //방어력 증가 버프 생김.
                        plyr.AddPotionDefBuff();

                    }

                    if(plyr.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_POTION_BUFF) && plyr.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK_BUFF) && !plyr.IsAttackGBuffActive)
                    {
                        //공격력 증가 버프 생김
                        plyr.AddPotionAttBuff();

                    }

                    _controller.DefenseStep = _syncDataRecv_R.defenseStep;

                    // The HUD level text is refreshed on every received packet, whether or not the
                    // level changed.
                    plyr.Level = _syncDataRecv_R.level;
                    
                    //레벨업 표시
                    CombatController.Instance._hud.SetLevelText(plyr._NID, plyr.Level);

                    
                    // The charge level is applied before the stop check, so a non-zero level can
                    // arrive together with the effects being stopped.
                    plyr.CurrentChargeSkill.CurrentChargingLv = _syncDataRecv_R.currentChargingLv;

                    // Charging effects stop when the sender reports RELEASE or the
                    // charging-loop flag is missing, even if the charge level is non-zero.
                    if(_syncDataRecv_R.chargeStep == (short)EW_CHARGE_ACTION.RELEASE || !_controller.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_CHARGE))
                    {
                        plyr.CurrentChargeSkill.StopAllChargingParticleEffect();        //차지 상태 끝
                        SoundManager.Instance.StopSoundEffect("charging_loop");
                    }

                }else {

                    // Non-player hit points are overwritten only while the local value is above
                    // zero. If the local value is 0 and a packet carries 50, it stays 0, so a
                    // remote value cannot raise a dead local copy.
                    if(_controller.HitPoint > 0.0f)
                    {
                        _controller.HitPoint = _syncDataRecv_R.hitPoint;
                    }

                    //Apply Dead State

                    if(_controller.CurrentState == (int)EW_STATE_LIST.STATE_DESTORY)
                    {
                        // CurrentState was just overwritten from the packet at the assignments
                        // above, so a remote destroy moves this copy to destroy at once.
                        _controller.SetNextState(EW_STATE_LIST.STATE_DESTORY, true);
                    }else if(_controller.CurrentState == (int)EW_STATE_LIST.STATE_ATTACK || _controller.CurrentState == (int)EW_STATE_LIST.STATE_DEFENCE)
                    {
                        // Entering attack or defence from the remote state removes the IN_GOD flag
                        // on this copy.
                        _controller.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Built-in networking variant with a smaller common part: only hitPoint and bulletRandSeed are
    /// always sent. currentState moves into the player-only block, and currentAttackIdx is not sent
    /// at all.
    /// </summary>
    protected override void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info) 
    {
        if (stream.isWriting)
        {
            if (_controller)
            {
                _syncDataSend_R.hitPoint = _controller.HitPoint;
                _syncDataSend_R.bulletRandSeed = _controller.BulletRandSeed;

                if(_controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
                {
                    PlayerWarrior plyr = (PlayerWarrior)_controller;

                    _syncDataSend_R.maxhitPoint = plyr.FullHpValue;
                    _syncDataSend_R.actionSwitchFlag = _controller.ActionSwitchFlag;
                    _syncDataSend_R.currentState = _controller.CurrentState;
                    _syncDataSend_R.defenseStep = _controller.DefenseStep;
                    _syncDataSend_R.level = plyr.Level;

                    _syncDataSend_R.currentChargingLv = plyr.CurrentChargeSkill.CurrentChargingLv;
                    _syncDataSend_R.chargeStep = (short)plyr.CurrentChargeSkill.CurrentChargeStep;
                }
            }
            // Field order here must match the read branch below: two common fields, then seven
            // player fields only for OBJ_PLAYER.
            stream.Serialize(ref _syncDataSend_R.hitPoint);
            stream.Serialize(ref _syncDataSend_R.bulletRandSeed );

            if(_controller && _controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
            {
                stream.Serialize(ref _syncDataSend_R.maxhitPoint);
                stream.Serialize(ref _syncDataSend_R.actionSwitchFlag);
                stream.Serialize(ref _syncDataSend_R.currentState);
                stream.Serialize(ref _syncDataSend_R.defenseStep);

                stream.Serialize(ref _syncDataSend_R.level);

                stream.Serialize(ref _syncDataSend_R.currentChargingLv);
                stream.Serialize(ref _syncDataSend_R.chargeStep);
            }
            
        }
        else
        {
            // Both common fields are read before the controller check so the stream stays aligned.
            stream.Serialize(ref _syncDataRecv_R.hitPoint);
            stream.Serialize(ref _syncDataRecv_R.bulletRandSeed);

            if(_controller)
            {
               if(_controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
               {
                    stream.Serialize(ref _syncDataRecv_R.maxhitPoint);
                    stream.Serialize(ref _syncDataRecv_R.actionSwitchFlag);
                    stream.Serialize(ref _syncDataRecv_R.currentState);
                    stream.Serialize(ref _syncDataRecv_R.defenseStep);
                    stream.Serialize(ref _syncDataRecv_R.level);

                    stream.Serialize(ref _syncDataRecv_R.currentChargingLv);
                    stream.Serialize(ref _syncDataRecv_R.chargeStep);
               }

                // Only the bullet seed is applied to all types on this path; there is no
                // IsBornOver check and no dead-state handling.
                _controller.BulletRandSeed = _syncDataRecv_R.bulletRandSeed;

                if(_controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
                {
                    PlayerWarrior plyr = (PlayerWarrior)_controller;

                    plyr.HitPoint = _syncDataRecv_R.hitPoint;
                    plyr.FullHpValue = _syncDataRecv_R.maxhitPoint;

                    _controller.ActionSwitchFlag = _syncDataRecv_R.actionSwitchFlag;
                   
                    _controller.CurrentState = _syncDataRecv_R.currentState;
                    _controller.DefenseStep = _syncDataRecv_R.defenseStep;

                    plyr.Level = _syncDataRecv_R.level;

                    //레벨업 표시
                    CombatController.Instance._hud.SetLevelText(plyr._NID, plyr.Level);

                    plyr.CurrentChargeSkill.CurrentChargingLv = _syncDataRecv_R.currentChargingLv;

                    // Same stop condition as the Photon path, but the charging_loop sound is not
                    // stopped here.
                    if(_syncDataRecv_R.chargeStep == (short)EW_CHARGE_ACTION.RELEASE || !_controller.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_CHARGE))
                    {
                        plyr.CurrentChargeSkill.StopAllChargingParticleEffect();        //차지 상태 끝
                    }
                }else
                {
                    // Same rule as the Photon path: a non-player copy takes remote hit points only
                    // while its own value is above zero.
                    if(_controller.HitPoint > 0.0f)
                    {
                        _controller.HitPoint = _syncDataRecv_R.hitPoint;
                    }
                }
            }
        }
    }   
}
