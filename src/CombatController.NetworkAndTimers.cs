/*
 * Handles the end of a combat level and the network side of combat, sending each shared event over
 * one of two transports: VALMELOR packets when VALMELORNetworkManager.UsingVALMELOR is set,
 * otherwise PhotonView RPCs. Public senders such as OnHandleShowMessage, ChangeCameraState and
 * MissionFinished pick a transport and a mode, and the OnRPC handlers apply the event on each
 * device. Finishing a mission is guarded by _missionFinishInvoked, so a finish that arrives both
 * locally and from a peer runs once. The file also drives the resurge window and revive
 * handshakes, duel round flow, per-type timers stored in _timers, wave counting for endless levels
 * and tutorial button locks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using Zenmetor.Localization;
using LitJson;
using Zenmetor.Plugins.ASocial;

public partial class CombatController : MonoBehaviour
{
	/// <summary>
	/// Picks where to go after the result screen. In a match only the server moves on: it selects
	/// the next stage and starts it, and other devices do nothing here. In single play with the
	/// tutorial done, at most one pending tutorial screen is shown, checked in this order: new
	/// tower, new level, level tip, new skill. If none is pending the game returns home with
	/// GoToLevelSelect set.
	/// </summary>
	public void GoToNext()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		
		if (PopupManager.Instance)
			PopupManager.Instance.Close();
		
		ClearCrashHc();
		GameManager.Instance.Save();
		if (VALMELORNetworkManager.UsingVALMELOR)
		{
			if(VALMELORNetworkManager.Instance.IsMultiplayerMode)
			{
				// A client in a match does nothing in this method.
				if(VALMELORNetworkManager.Instance.IsServer)
				{
					// This must run before StartLevel so the level started is the next one, not
					// the one just played.
					SetNextLevelID();
					NetworkManager.Instance.StartLevel();
				}
			}
			else if(TutorialManager.Instance.IsTutorialLevelFinish && TutorialManager.Instance.IsTutorialUIFInish)
			{
				// Records the Next button as the origin for whichever screen is shown below.
				_fromButton = FROM_NEXT;
				
				if(GameManager.Instance.PlayerProfile._tutotialNewTower != null)
					ShowNewTower();
				else if(GameManager.Instance.PlayerProfile._tutotialNewLevel != null)
					ShowNewLevel();
				else if(CheakCanShowLevelTip())
				{
					ShowLevelTip();
					// Unlike the default branch, no state change happens here; only
					// BackToLevelSelect is set while the tip is showing.
					GameManager.Instance.BackToLevelSelect = true;
					GameManager.Instance.PlayerProfile.TutorialTip.Add(GameManager.Instance.SelectedStageId, 1); 
				}
				else if(GameManager.Instance.PlayerProfile._tutorialNewSkill != null)
				{
					ShowNewSkill();
					GameManager.Instance.BackToLevelSelect = true;
				}
				else
				{
					// Default route once no tutorial screen is pending.
					GameManager.Instance.GoToLevelSelect = true;
					GameManager.Instance.GotoState(GameManager.State.HOME, true);
				}
			}
			else
			{
				// The tutorial is not finished, so no tutorial screen is checked and the game goes
				// straight home.
				GameManager.Instance.GoToLevelSelect = true;
				GameManager.Instance.GotoState(GameManager.State.HOME, true);
			}
		}
		else
		{
			// Same flow as the VALMELOR branch above, but it asks Photon-side NetworkManager flags
			// instead of VALMELORNetworkManager.
			if (NetworkManager.Instance.IsMultiplayerEnabled)
			{
				if (NetworkManager.Instance._isServer)
				{
					SetNextLevelID();
					NetworkManager.Instance.StartLevel();
				}
			}
			else if(TutorialManager.Instance.IsTutorialLevelFinish && TutorialManager.Instance.IsTutorialUIFInish)
			{
				_fromButton = FROM_NEXT;
				
				if(GameManager.Instance.PlayerProfile._tutotialNewTower != null)
					ShowNewTower();
				else if(GameManager.Instance.PlayerProfile._tutotialNewLevel != null)
					ShowNewLevel();
				else if(CheakCanShowLevelTip())
				{
					ShowLevelTip();
					GameManager.Instance.BackToLevelSelect = true;
					GameManager.Instance.PlayerProfile.TutorialTip.Add(GameManager.Instance.SelectedStageId, 1); 
				}
				else if(GameManager.Instance.PlayerProfile._tutorialNewSkill != null)
				{
					ShowNewSkill();
					GameManager.Instance.BackToLevelSelect = true;
				}
				else
				{
					GameManager.Instance.GoToLevelSelect = true;
					GameManager.Instance.GotoState(GameManager.State.HOME, true);
				}
			}
			else
			{
				GameManager.Instance.GoToLevelSelect = true;
				GameManager.Instance.GotoState(GameManager.State.HOME, true);
			}
		}
	}

    /// <summary>
    /// Replaces the selected stage with the one LevelManager gives as next. On the last floor
    /// GetNextLevel returns the stage itself, so the same stage stays selected.
    /// </summary>
    private void SetNextLevelID() {
        string stageId = GameManager.Instance.SelectedStageId;
        string nextStageId = GameManager.Instance.LevelManager.GetNextLevel(stageId);
        GameManager.Instance.SelectedStageId = nextStageId;
    }

    /// <summary>
    /// Players and PlayerControllers are appended together in OnRPCPlayerEnterMap, so they are
    /// cleared together to keep their entries paired by index.
    /// </summary>
    public void ResetPlayerList()
    {
        Players.Clear();
        PlayerControllers.Clear();
    }

    /// <summary>
    /// _timers is indexed by the enum value, so every EW_Timer value must be lower than
    /// _timers.Length.
    /// </summary>
    public void SetTimer(EW_Timer type, float timer)
    {
        _timers[(int)type] = timer;
    }
    public void StopTimer(EW_Timer type)
    {
        _timers[(int)type] = 0.0f;
    }
    /// <summary>
    /// Acts on a timer that has run out. WAVE_LIMITED ends the mission as a failure, tells the
    /// other players, and returns early; MissionFinishedInteral already passes -1 to the HUD.
    /// GOTO_NEXT_LEVEL has no action of its own, so it only reaches the HUD call below.
    /// </summary>
    void HandleTimer(EW_Timer type)
    {
        if (type == EW_Timer.WAVE_LIMITED)
        {
            MissionFinished(false, true);
            return;
        }
        else if (type == EW_Timer.GOTO_NEXT_LEVEL)
        {
        }

        _hud.SetTimer(-1.0f);
    }
    /// <summary>
    /// GOTO_NEXT_LEVEL is never shown on the HUD, and nothing is drawn before _hud is assigned.
    /// </summary>
    void UpdateTimerHUD(EW_Timer type)
    {
        if (_hud != null && type != EW_Timer.GOTO_NEXT_LEVEL)
        {
            _hud.SetTimer(_timers[(int)type]);
        }
    }

    //This will find out the network game object specified in the
    //game level's map. See LevelManager.cs/SetupMap()
    public void FollowCameraToPlayerByNID(int nid)
    {

        // Only objects tagged Player are searched. The first one whose PlayerWarrior _NID matches
        // gets the camera, and if none matches the camera target stays as it was.
        GameObject[] goArray = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject go in goArray) {
            PlayerWarrior pw = go.GetComponent<PlayerWarrior>();
            if (pw._NID == nid) {
                // The camera follows the child node named CameraTarget, not the player's root.
                GameObject camTarget = Utils.GetNode("CameraTarget", go);
                CameraController.Inst().SetTarget(camTarget.transform);
                return;
            }
        }
        return;
    } 

	/// <summary>
	/// Handles up to three mechanism groups, indexed by map id; empty slots are skipped. The group
	/// for the current map is made active and its mechanisms get DeactiveNoLightingModel. Every
	/// other group is switched on for a moment, because GetComponentsInChildren without
	/// includeInactive skips inactive objects. Its mechanisms are collected, the group is switched
	/// off again, and EnabledLightingMeshRenderObjs is then called on the collected list. A map id
	/// outside 0 to 2 leaves every group inactive.
	/// </summary>
	public void OnActiveMechanismInArea (int currentMapID)
	{
        for (int i = 0; i < 3; ++i) {
            if (mechanismArr[i] == null) {
                continue;
            }
            if (currentMapID == i) {
                mechanismArr[currentMapID].SetActive(true);
                Mechanism[] mechis = mechanismArr[i].GetComponentsInChildren<Mechanism>();
                foreach (Mechanism mechi in mechis) {
                    mechi.DeactiveNoLightingModel();
                }
            }
            else {
                if (!mechanismArr[i].activeInHierarchy) {
                    mechanismArr[i].SetActive(true);
                }
                Mechanism[] mechis = mechanismArr[i].GetComponentsInChildren<Mechanism>();
                mechanismArr[i].SetActive(false);
                foreach (Mechanism mechi in mechis) {
                    mechi.EnabledLightingMeshRenderObjs();
                }
            }
        }
	}

	public void OnActiveCollisionInArea (int currentMapID)
	{		
	}

    /// <summary>
    /// Shows a localized message on every device in a match, or only locally in single play. Only
    /// the match paths reach OnRPCHandleShowMessage, which adds the You, Friend or Opponent label
    /// when showName is set. In single play showName is ignored and the resolved text is shown
    /// plain.
    /// </summary>
    public void OnHandleShowMessage(bool showName, float time, bool immediatle, string message_ids, params object[] messageParams)
    {
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            if (VALMELORNetworkManager.Instance.IsMultiplayerMode) {
                // The VALMELOR packet reaches the other players only, so the local copy is shown by
                // calling the handler directly afterwards.
                Packet packet =  Packet.BuildPacketToWrite(PlayGameServices.ParticipantID, gameObject.name, GetType().FullName, "OnRPCHandleShowMessage", NetworkManager.Instance.NickName, showName, time, immediatle, message_ids, messageParams);
                packet.SendPacket(false);
                OnRPCHandleShowMessage(NetworkManager.Instance.NickName, showName, time, immediatle, message_ids, messageParams);
            }
            else {
                string str = MessageController.Instance.ResolveString(message_ids, messageParams);
                MessageController.Instance.AddMessage(str, time, immediatle);
            }   	
        }
        else
        {
            if (NetworkManager.Instance.IsMultiplayerEnabled) {
                // PhotonTargets.All includes the sender, so unlike the VALMELOR branch no local
                // call follows.
                PhotonView.RPC("OnRPCHandleShowMessage", PhotonTargets.All, NetworkManager.Instance.NickName, showName, time, immediatle, message_ids, messageParams);
            }
            else {
                string str = MessageController.Instance.ResolveString(message_ids, messageParams);
                MessageController.Instance.AddMessage(str, time, immediatle);
            }
        }
    }

	/// <summary>
	/// Same as the full overload, with no callback.
	/// </summary>
	public void ChangeCameraState (EW_CAMERA_TYPE state_type, int interval, string focusObjName)
	{
		ChangeCameraState(state_type, interval, focusObjName, null);
	}

	/// <summary>
	/// The camera change runs on every device in multiplayer. The VALMELOR packet is sent with true
	/// here, while the message and time packets in this file pass false.
	/// </summary>
	public void ChangeCameraState (EW_CAMERA_TYPE state_type, int interval, string focusObjName, string CALLBACK)
	{
        // In single play either transport ends up calling the handler directly, so the camera code
        // runs in only one place.
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            if (VALMELORNetworkManager.Instance.IsMultiplayerMode)
            {
                Packet packet = Packet.BuildPacketToWrite(PlayGameServices.ParticipantID, gameObject.name, GetType().FullName, "OnRPCChangeCameraState", (int)state_type, interval, focusObjName, CALLBACK);
                packet.SendPacket(true);
                // As with messages, the VALMELOR path applies the change locally itself.
                OnRPCChangeCameraState((int)state_type, interval, focusObjName, CALLBACK);
            }
            else
            {
                OnRPCChangeCameraState((int)state_type, interval, focusObjName, CALLBACK);
            }
        }
        else
        {
            if (NetworkManager.Instance.IsMultiplayerEnabled)
            {
                // As with messages, PhotonTargets.All delivers the change to this device as well.
                PhotonView.RPC("OnRPCChangeCameraState", PhotonTargets.All, (int)state_type, interval, focusObjName, CALLBACK);
            }
            else
            {
                OnRPCChangeCameraState((int)state_type, interval, focusObjName, CALLBACK);
            }
        }
		
	}

    [RPC]
    public void OnRPCChangeDoorState(int doorID, bool open)
    {
        DoorOpen(doorID);
    }

    /// <summary>
    /// Writes through the static Instance rather than this object, so the values land on the
    /// registered controller.
    /// </summary>
    [RPC]
    public void OnRPCCombatState(bool _isArenaBattleStart, bool playerAcceptInput)
    {
        Instance._isArenaBattleStart = _isArenaBattleStart;
        Instance.PlayerAcceptInput = playerAcceptInput;
    }

    /// <summary>
    /// Overload for senders that pass no callback; it forwards null.
    /// </summary>
    [RPC]
	public void OnRPCChangeCameraState (int state_type, int interval, string focusObjName)
	{
		OnRPCChangeCameraState (state_type, interval, focusObjName, null);
	}

	[RPC]
	public void OnRPCChangeCameraState (int state_type, int interval, string focusObjName, string CALLBACK)
	{
        // The camera type arrives as an int because it is sent over the network, and it is cast
        // back here. A value no case handles does nothing.
        EW_CAMERA_TYPE type = (EW_CAMERA_TYPE)state_type;
        switch (type) {
            case EW_CAMERA_TYPE.NORMAL:
            CameraController.Inst().ChangeToDefaultView(interval);
            // In an arena after the battle has started, _focus_obj follows the focused object. The
            // normal, third-person and arena views clear it, while the PvP view leaves it as it
            // was.
            if (IsArenaLevel() && _isArenaBattleStart) {
                _focus_obj = null;
            }
            break;
            case EW_CAMERA_TYPE.THE_3RD_ROLE_VIEW:
            CameraController.Inst().ChangeToThe3rdRoleView(interval);
            if (IsArenaLevel() && _isArenaBattleStart) {
                _focus_obj = null;
            }
            break;
            case EW_CAMERA_TYPE.FOCUS_OBJ:
            // focusObjName must name an active object on this device, with a FeatureCamera in its
            // children. The same name is resolved on every device, so each device focuses its own
            // copy of that object.
            GameObject go = GameObject.Find(focusObjName);
            if (IsArenaLevel() && _isArenaBattleStart) {
                _focus_obj = go;
            }
            // The third-person camera is switched off before the feature camera takes over.
            CameraController.Inst().Is3rdRoleCameraEnabled = false;
            CameraController.Inst().SetFeatureCamera(go.GetComponentInChildren<FeatureCamera>(), interval, go, CALLBACK);
            break;
            case EW_CAMERA_TYPE.ARENA_VIEW:
            if (IsArenaLevel() && _isArenaBattleStart) {
                _focus_obj = null;
            }
            CameraController.Inst().ChangeToDefaultArenaView(interval);
            break;
            case EW_CAMERA_TYPE.PVP_VIEW:
            CameraController.Inst().ChangeToDefaultPVPView(interval);
            break;
        }
	}

    [RPC]
    void OnRPCAssigNID(int assignID)
    {
        // Stores the network id this device was given by the sender.
        NetworkManager.Instance.NID = assignID;
    }

    [RPC]
    void OnRPCSyncTimeLimited(int type, float timer)
    {
        // Drops timer types outside the array instead of throwing. For example, if _timers has
        // three slots, a type of 3 or -1 is ignored.
        if (type < 0 || type >= _timers.Length)
        {
            return;
        }
        _timers[type] = timer;
    }

    /// <summary>
    /// VALMELOR version: the player is found by GUID. It is added only when it is on the same map as
    /// this device and is not in the list yet.
    /// </summary>
    public void OnRPCPlayerEnterMap(string gameObjectName, string ownerID, string guid, int currMapID)
    {
        // VALMELOR version of the enter-map handler, called without the RPC attribute. Players on
        // another map are ignored. A GUID with no controller in the map ends with an error log.
        if (_curMapId == currMapID)
        {
            ActionController actController = (ActionController) VALMELORNetworkManager.Instance.GUIDToActionControllerMap[guid];
            if (actController == null)
            {
                Logger.logError(LOG_TYPE.Normal, "OnRPCPlayerEnterMap() AC is null for GUID " + guid);
                return;
            }
            GameObject go = actController.gameObject;
            NetworkComponentController netController = actController.Networkcontroller;
            // A player is added only if it has a network controller and is not listed yet. In
            // every other case, including a player already in the list, the error below is logged.
            if (netController != null && !Players.Contains(go))
            {
                Players.Add(go);
                PlayerControllers.Add(actController);
                return;
            }
            Logger.logError(LOG_TYPE.Normal, "Unable to find gameobject " + gameObjectName + " with guid " + guid);
        }
    }

    /// <summary>
    /// Photon version: the player is found by view id, and no network controller is required.
    /// </summary>
    [RPC]
    void OnRPCPlayerEnterMap(int viewID, int currMapID)
    {
        if (_curMapId == currMapID)
        {
            // The root object is stored, so a view on a child still lists the player's top object.
            GameObject go = ((PhotonView.Find(viewID)).gameObject).transform.root.gameObject;

            if (!Players.Contains(go))
            {
                Players.Add(go);
                PlayerControllers.Add(go.GetComponent<ActionController>());
            }
        }
    }

    [RPC]
    public void OnRPCHandleShowMessage(string nickname, bool showName, float time, bool immediatle, string message_ids, params object[] messageParams)
    {
        string str = MessageController.Instance.ResolveString(message_ids, messageParams); ;
        if (showName)
        {
            // The sender sees its own message labelled as You. Others see Friend in co-op and
            // Opponent in PvP. Only the label is colored, and the tags switch back to white before
            // the message text.
            if (nickname.Equals(NetworkManager.Instance.NickName))
            {
                str = "[#00FF00]" + LanguageTextManager.GetString("IDS_YOU") + "[#FFFFFF] " + str;
            }
            else
            {
                if (!NetworkManager.Instance.IsPVPEnabled)
                {
                    str = "[#00FF00]" + LanguageTextManager.GetString("IDS_YOUR_FRIEND") + "[#FFFFFF] " + str;
                }
                else
                {
                    str = "[#00FF00]" + LanguageTextManager.GetString("IDS_YOUR_OPPONENT") + "[#FFFFFF] " + str;
                }
            }
        }

        MessageController.Instance.AddMessage(str, time, immediatle);
    }

    /// <summary>
    /// Calls the internal method directly and not MissionFinished, so a finish received from a peer
    /// is never sent out again.
    /// </summary>
    [RPC]
    public void OnRPCMissionFinished(bool isSucceed)
    {
        MissionFinishedInteral(isSucceed);
    }

    /// <summary>
    /// Ends the mission once. With sendToOthers the other players of a match end it as well
    /// (OnRPCMissionFinished); a lost connection passes false, there being no one left to tell.
    /// </summary>
    public void MissionFinished(bool isSucceed, bool sendToOthers)
    {
        if (_missionFinishInvoked)
        {
            return;
        }
        // Each transport keeps its own multiplayer flag, so the flag is read from whichever
        // transport is in use.
        bool isMultiplayer = VALMELORNetworkManager.UsingVALMELOR ? VALMELORNetworkManager.Instance.IsMultiplayerMode : NetworkManager.Instance.IsMultiplayerEnabled;
        if (sendToOthers && isMultiplayer)
        {
            SendRPC("OnRPCMissionFinished", RPCMode.Others, isSucceed);
        }
        // The local finish runs after the send, so peers are told even though this device then
        // finishes at once.
        MissionFinishedInteral(isSucceed);
    }

    /// <summary>
    /// Ends the mission on this device. A duel goes to its summary. Otherwise the play time is
    /// taken for the score, a won level unlocks what follows it (the next floor, endless mode, the
    /// next tower, or the end of the tutorial level) and counts a boss rush run, the game is saved,
    /// and the mission text leads on to the summary or the failure popup.
    /// </summary>
    public void MissionFinishedInteral(bool isSucceed)
    {
        // Both entry points check this flag. A finish that arrives from a peer after the local
        // one, or the other way round, is ignored.
        if (_missionFinishInvoked)
        {
            return;
        }
        // The flag is set first, so nothing that the steps below trigger can start a second
        // finish.
        _missionFinishInvoked = true;
        _isOver = true;
        PlayerAcceptInput = false;

        // A duel returns here, so it skips the play time, the unlocks and the save done below.
        if (NetworkManager.Instance.IsPVPEnabled)
        {
            PvpSummaryController.Instance.ShowVictory();
            return;
        }

        // Real time since startup is unaffected by time scale or pauses. For example, a start at
        // 100 s and a finish at 250 s store 150.
        GameManager.Instance.LevelPlayTime = Time.realtimeSinceStartup - _beginTime;
        // A tip or the arena pause stops the clock, which would hold the result back.
        if (_inHpTip)
            FinishHpTip();
        else if (_inRageTip)
            FinishRageTip();
        if (_pauseWindow.IsShowing())
            Resume();
        // Same -1 the timer handler passes when a timer runs out.
        _hud.SetTimer(-1.0f);

        string stageId = GameManager.Instance.SelectedStageId;
        if (isSucceed)
        {
            FlurryManager.Instance.SendEvent_FloorClear(GameManager.Instance.PlayerProfile.CurrentLevel, GameManager.Instance.GetPlayerCount(), stageId);
            if (TutorialManager.Instance.IsTutorialLevel)
            {
                // A tutorial level only marks the tutorial finished and unlocks nothing below.
                TutorialManager.Instance.IsTutorialLevelFinish = true;
                TutorialManager.Instance.FinishTutorialLevel(0.0f);
            }
            else
            {
                // GetNextLevel gives the stage itself on the last floor.
                string nextStageId = GameManager.Instance.LevelManager.GetNextLevel(stageId);
                // Example: if stage A is the last floor, GetNextLevel(A) returns A, so nothing is
                // unlocked. A null or empty result is skipped as well.
                if (!string.IsNullOrEmpty(nextStageId) && nextStageId != stageId)
                {
                    GameManager.Instance.PlayerProfile.UnlockLevel(nextStageId, 1);
                }
                // Endless and next-tower unlocks are tried on every non-tutorial win, whether or
                // not a next floor existed.
                GameManager.Instance.LevelManager.TryUnlockEndless(stageId);
                GameManager.Instance.LevelManager.TryUnlockNextTower(stageId);

                // A negative index means the stage is not part of a boss rush.
                int bossRushIndex = BossRushManager.Instance.getIndex(stageId);
                if (bossRushIndex >= 0)
                {
                    BossRushManager.Instance.finishLevel(bossRushIndex);
                }
            }
        }
        else
        {
            FlurryManager.Instance.SendEvent_FloorFailed(GameManager.Instance.PlayerProfile.CurrentLevel, GameManager.Instance.GetPlayerCount(), stageId);
        }
        // Saving after the unlocks and before the result animation keeps them even if the player
        // leaves during the animation.
        GameManager.Instance.Save();

        StartCoroutine(DelayPlayerAnimation(0.5f, 1.5f, _misssionTextPrefab, isSucceed ? MissionState.success : MissionState.fail));
    }

    /// <summary>
    /// A peer asks to add boss rush time. The reply is true only if this device has not accepted an
    /// add yet; for example, the first request gets true and any later one gets false. Either way
    /// this device then marks the time as added and locks the timer.
    /// </summary>
    [RPC]
    public void ReceiveDataAddTime()
    {
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            Packet packet = Packet.BuildPacketToWrite(PlayGameServices.ParticipantID, name, GetType().FullName, "ReceiveDataAddTimeResult", !_isAddBossRushTime);
            packet.SendPacket(false);

            _isAddBossRushTime = true;
            BossRushTimerController.Instance.lockTimerForAddTime();
        }
        else
        {
            PhotonView.RPC("ReceiveDataAddTimeResult", PhotonTargets.Others, !_isAddBossRushTime);

            _isAddBossRushTime = true;
            BossRushTimerController.Instance.lockTimerForAddTime();
        }
    }

    /// <summary>
    /// The asking device pays through costToAddTime only when the peer accepted. The flag is set
    /// either way, so a refused request also counts as used.
    /// </summary>
    [RPC]
    public void ReceiveDataAddTimeResult(bool isSuccess)
    {
        if (isSuccess)
        {
            costToAddTime();
        }

        _isAddBossRushTime = true;
    }

    /// <summary>
    /// Another player has paid to revive this one. The revive happens only while the resurge window
    /// is still showing; otherwise this player has already given up or been revived, and the payer
    /// gets false.
    /// </summary>
    [RPC]
    public void ReceiveDataOtherReviveSelf(string param)
    {
        if(_resureWindow.IsShowing())
        {
            Revive();
            SendDataReviveResult(true);
            MessageController.Instance.AddMessage(LanguageTextManager.GetString("IDS_REVIVE_BY_OTHER"));
        }
        else
        {
            SendDataReviveResult(false);
        }
    }

    /// <summary>
    /// Runs on the paying device. The revive button is re-enabled in both cases, and the revive
    /// cost from GetReviveHc is charged only when the peer accepted.
    /// </summary>
    [RPC]
    public void ReceiveDataReviveResult(bool result)
    {
        _reviveButton.controlIsEnabled = true;

        if(result)
        {
            MessageController.Instance.AddMessage(LanguageTextManager.GetString("IDS_REVIVE_OTHER_SUCCESS"));
            int hc = GameManager.Instance.PlayerProfile.GetReviveHc();
            GWalletHelper.SubtractCurrency(hc, "DEBIT_IN_APP_PURCHASE", "Revive Other");

            UseHcInGame(hc);
        }
        else
        {
            MessageController.Instance.AddMessage(LanguageTextManager.GetString("IDS_REVIVE_OTHER_FAIL"));
        }

    }

    /// <summary>
    /// The other player has quit. An answer is sent back, multiplayer is switched off and
    /// IsShowDisconnectMsg is cleared, then a popup offers the way out. Invite matches go back to
    /// the GC lobby; otherwise PvP goes to the PvP lobby and co-op goes to the store.
    /// </summary>
    [RPC]
    void OnRPCRemoteQuit()
    {
        string str = LanguageTextManager.GetString("IDS_POPUP_FRIEND_QUIT_GAME");
        string btnStr = LanguageTextManager.GetString("IDS_LOBBY");
        if (VALMELORNetworkManager.UsingVALMELOR) {
            Packet packet = Packet.BuildPacketToWrite(PlayGameServices.ParticipantID, name, GetType().FullName, "OnRPCReceivedRemoteQuitResponse");
            packet.SendPacket(false);
        }
        else {
            PhotonView.RPC("OnRPCReceivedRemoteQuitResponse", PhotonTargets.Others);
        }
        NetworkManager.Instance.IsShowDisconnectMsg = false;
        NetworkManager.Instance.IsMultiplayerEnabled = false;
        if(NetworkManager.Instance.IsPVPEnabled)
        {
			if(NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
				PopupManager.Instance.ShowGeneralPopup(str, btnStr, Instance, "BackToGCLobby");
            else 
				PopupManager.Instance.ShowGeneralPopup(str, btnStr, Instance, "BackToPvpLobby");
        }
        else
        {
			if(NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
				PopupManager.Instance.ShowGeneralPopup(str, btnStr, Instance, "BackToGCLobby");
            else
				PopupManager.Instance.ShowGeneralPopup(str, btnStr, Instance, "BackToStore");
        }
    }

    /// <summary>
    /// Runs on the device that quit once the other side answers, and leaves through the summary
    /// controller for the current mode.
    /// </summary>
    [RPC]
    void OnRPCReceivedRemoteQuitResponse()
    {
        if (NetworkManager.Instance.IsPVPEnabled)
        {
            PvpSummaryController.Instance.GoBack();
        }
        else
        {
            MultiSummaryController.Instance.DoToLobby();
        }
    }
    //data exchange for dragon
    [RPC]
    void OnRPCDragonDamagePercent(float p1)
    {
        _damagePercentFromPlayer[0] = p1;
        _damagePercentFromPlayer[1] = 1.0f - p1;
        
        Debug.Log("Receive Dragon Damage:  "+ p1);
    }
    [RPC]
    void OnRPCReceiveSubTime(int time){
        if(PvPManager.Instance.timerPVP)
        {
            PvPManager.Instance.timerPVP.onReceiveSubTime(time);
        }
    }
    [RPC]
    void OnRPCSyncBossRushTime(int time, bool isShow, bool isStart) {
        BossRushTimerController.Instance.sync(time, isShow, isStart);
    }
    //send data
    public void SendDragonDamagePercentToClient()
    {
        if (VALMELORNetworkManager.UsingVALMELOR) {
            if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay &&
                VALMELORNetworkManager.Instance.IsMultiplayerMode) {
                Packet packet = Packet.BuildPacketToWrite(PlayGameServices.ParticipantID, gameObject.name, GetType().FullName, "OnRPCDragonDamagePercent", _damagePercentFromPlayer[0]);
                packet.SendPacket(false);
            }
        }
        else {
            if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay &&
                NetworkManager.Instance.IsMultiplayerEnabled)
            {
                PhotonView.RPC("OnRPCDragonDamagePercent", PhotonTargets.Others, _damagePercentFromPlayer[0]);
            }
        }
    }

    /// <summary>
    /// Reports the dragon points the summary has just added to the renown leaderboard, the way
    /// PvPManager.Settle reports PvP kills.
    /// </summary>
    public void ReportDragonPointLeaderboard()
    {
        // If no leaderboard id is configured, nothing is reported. Otherwise the profile's whole
        // DragonPoint total is sent, and the result is only logged.
        string leaderboardID = LeaderboardIdManager.Instance.GetLeaderboardGameCenterId("EW2_DRAGON_POINT");
        if (!string.IsNullOrEmpty(leaderboardID))
        {
            UnityEngine.Social.ReportScore(GameManager.Instance.PlayerProfile.DragonPoint,
                leaderboardID, (bool success) => { Debug.Log(success ? "Reported score successfully" : "Failed to report score"); });
        }
    }

    /// <summary>
    /// Opens the revive screen after this player dies. The flag is set before the early return, so
    /// repeated calls keep it true while the window stays open. Tips and pause are closed, the bag
    /// is hidden, and unless split screen is on the joystick and buttons move out.
    /// </summary>
    [ContextMenu("Show Resurge Window")]

    public void ShowResurgeWindow()
    {
        isShowingResurgeWindow = true;

        if (_resureWindow.isShow())
        {
            return;
        }

        if(_inHpTip)
            FinishHpTip();
        else if(_inRageTip)
            FinishRageTip();

        if (_pauseWindow.IsShowing())
        {
            Resume();
        }

        _combatBag.MoveOut();

        _resureWindow.Show(false);

        if (!AirPlayManager.Instance.SplitScreenEnabled)
        {
            // MoveOut on the button input would move _apbg as well, so its position is saved and
            // put back to keep that background in place.
            Vector3 posback = _buttonInput._apbg.transform.position;
            _joyStick.MoveOut();
            _buttonInput.MoveOut();
            Instance._buttonInput._apbg.transform.position = posback;
        }
        AirPlayManager.Instance.uiCtrlShowInDeviceWhenAP = true;
        _hud.DisableBuyButton();
        if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay)
		{
			// In single play a death also shows the revive hint and pauses and hides the boss rush timer.
			TutorialManager.Instance.OnPlayerDie();			
            BossRushTimerController.Instance.pause();
			BossRushTimerController.Instance.hide();
		}
    }

    [ContextMenu("Show Combat Bag")]
    public void ShowCombatBag()
    {
        _combatBag.Show();
    }

    [ContextMenu("Close Combat Bag")]
    public void CloseCombatBag()
    {
        _combatBag.MoveOut();
    }

    //callback function of _resureWindow
    [ContextMenu("GiveUp")]
    public void GiveUp()
    {
        isShowingResurgeWindow = false;
        _resureWindow.MoveOut();
        _joyStick.MoveIn();
        _buttonInput.MoveIn();
        AirPlayManager.Instance.uiCtrlShowInDeviceWhenAP = false;
        CheckSendWaveEvent("dead");      
        
        // Cleared before the finish so no disconnect notice is shown once the mission ends.
        NetworkManager.Instance.IsShowDisconnectMsg = false;

        MissionFinished(false, true);

    }

    /// <summary>
    /// Returns the wave count over all loops of an endless level. waveInLevel is the last group's
    /// TriggerID plus 1; for example, five groups with TriggerIDs 0 to 4 give 5. A _nextWaveId of 3
    /// gives group 2's TriggerID plus 1, which is 3. With CurrentLoopCount 2 the result is 2 * 5 +
    /// 3 = 13. At least one wave group is needed.
    /// </summary>
    public int GetWaveNumber()
    {
        int waveInLevel = _map._waveGroup[_map._waveGroup.Length-1].TriggerID+1;
        int waveNumber = 1;

        //waveId means next wave, so need to know the previous wave id
        if (_nextWaveId == 0)
        {
            waveNumber = 1; //first wave
        }
        else if (_nextWaveId > 0 && _nextWaveId < _map._waveGroup.Length)
        {
            waveNumber = _map._waveGroup[_nextWaveId - 1].TriggerID +1; //1) do + 1. 2) use TriggerrId rather than id
        }
        else
        {
            // A _nextWaveId of the group count or more means the level's waves are all done, so
            // the last wave is counted.
            waveNumber = waveInLevel; //last wave
        }
        int totalWave = GameManager.Instance.CurLvlData.CurrentLoopCount * waveInLevel + waveNumber;
        
        return totalWave;
    }

    /// <summary>
    /// exit labels how the run ended; the event is sent only for endless levels.
    /// </summary>
    public void CheckSendWaveEvent(string exit)
    {
        //endless mode event track
        if (GameManager.Instance.IsEndlessLevel())
        {
            int totalWave = GetWaveNumber();
            FlurryManager.Instance.SendEvent_DungeonWave(totalWave, exit, GameManager.Instance.SelectedStageId);
        }
    }

    [ContextMenu("Revive")]
    public void Revive()
    {
        //update game state
        TutorialManager.Instance.OnReviveButton(true);
        if (_playerController != null)
        {
            _playerController.Resurge();
        }

        ResumeTimer();
        _resureWindow.MoveOut();
        _joyStick.MoveIn();
        _buttonInput.MoveIn();
        AirPlayManager.Instance.uiCtrlShowInDeviceWhenAP = false;
        if (!NetworkManager.Instance.IsMultiplayerEnabled)
            _hud.EnableBuyButton();
        isShowingResurgeWindow = false;
    }

    [ContextMenu("CheatPlayerDead")]
    public void CheatPlayerDead()
    {
        // Killer is set before Die, so the death is reported with this name.
        if (_playerController != null)
        {
            _playerController.Killer = "CheatKillPlayer";
            _playerController.Die();
        }
    }

    public void ReducePlayerHp()
    {
        if (_playerController != null)
        {
            // Takes a tenth of Hit_Params[0]; for example, 500 takes 50 off.
            _playerController.ReduceHp(_playerController.Hit_Params[0] / 10.0f, "GM", false, EW_HIT_DOT_TYPE_SET.UNVALID);
        }
    }

    /// <summary>
    /// Reacts to a player's death. In single play the resurge window opens and the timer pauses. In
    /// a match the timer keeps running, and the window opens only for this device's own player
    /// outside PvP. In a 1v1 duel the round ends: isMine decides lose or win, a win adds a PvP
    /// kill, and statistics follow after 5 seconds. The two transports report the death through
    /// different trackers.
    /// </summary>
    public void PlayerDeadNotification(bool isMine, bool isShowResurgeWindow){
        if (VALMELORNetworkManager.UsingVALMELOR) {
            if (!VALMELORNetworkManager.Instance.IsMultiplayerMode) {
                if (isShowResurgeWindow)
                {
                    ShowResurgeWindow();
                    PauseTimer();
                }
                //player death event
                FlurryManager.Instance.SendEvent_PlayerDie(GameManager.Instance.PlayerProfile.CurrentLevel, GameManager.Instance.GetPlayerCount(), 
                                    GameManager.Instance.SelectedStageId, _playerController.Killer);
            }
            else {
                if (isMine && !NetworkManager.Instance.IsPVPEnabled) {
                    if (isShowResurgeWindow) {
                        ShowResurgeWindow();
                    }

                    //player death event
                    FlurryManager.Instance.SendEvent_PlayerDie(GameManager.Instance.PlayerProfile.CurrentLevel, GameManager.Instance.GetPlayerCount(), 
                                        GameManager.Instance.SelectedStageId, _playerController.Killer);
                }

                if (NetworkManager.Instance.IsPVPEnabled && PvPManager.Instance.PvPGameMode == PvPManager.PVP_GameMode.PVP_1VS1)
                {
                    PvPManager.Instance.timerPVP.stop();

                    // isMine means this device's player died, so the round is lost here and won on
                    // the other device.
                    if (isMine)
                    {
                        PvPManager.Instance.curRoundResult = PvPManager.Result.E_LOSE;
                        MessageController.Instance.AddMessage(LanguageTextManager.GetString("IDS_PVPSUMMLOSE_INGAME"));
                    }
                    else
                    {
                        PvPManager.Instance.curRoundResult = PvPManager.Result.E_WIN;
                        MessageController.Instance.AddMessage(LanguageTextManager.GetString("IDS_PVPSUMMWIN_INGAME"));
                        GameManager.Instance.PlayerProfile.PvPKillCount += 1;
                    }
                    
                    PluginManager.Instance.trackPvPDie(PvPManager.Instance.timerPVP.curTime);

                    PvPManager.Instance.OnRoundOver();
                    StartCoroutine(ShowPVPStatistics(5.0f));
                }
            }
        }
        else {
            Logger.log(LOG_TYPE.PvPBattle, "PlayerDeadNotification");
            if (!NetworkManager.Instance.IsMultiplayerEnabled)
            {
                if (isShowResurgeWindow)
                {
                    ShowResurgeWindow();
                    PauseTimer();
                }
                //player death event
                PluginManager.Instance.trackPlayerDie(_playerController.Killer, GameManager.Instance.GetPlayerCount());
            }
            else
            {
                if (isMine && !NetworkManager.Instance.IsPVPEnabled)
                {
                    if (isShowResurgeWindow)
                    {
                        ShowResurgeWindow();
                    }

                    //player death event
                    PluginManager.Instance.trackPlayerDie(_playerController.Killer, GameManager.Instance.GetPlayerCount());
                }

                if (NetworkManager.Instance.IsPVPEnabled && PvPManager.Instance.PvPGameMode == PvPManager.PVP_GameMode.PVP_1VS1)
                {
                    PvPManager.Instance.timerPVP.stop();

                    if (isMine)
                    {
                        PvPManager.Instance.curRoundResult = PvPManager.Result.E_LOSE;
                        MessageController.Instance.AddMessage(LanguageTextManager.GetString("IDS_PVPSUMMLOSE_INGAME"));
                    }
                    else
                    {
                        PvPManager.Instance.curRoundResult = PvPManager.Result.E_WIN;
                        MessageController.Instance.AddMessage(LanguageTextManager.GetString("IDS_PVPSUMMWIN_INGAME"));
                        GameManager.Instance.PlayerProfile.PvPKillCount += 1;
                    }
                    
                    PluginManager.Instance.trackPvPDie(PvPManager.Instance.timerPVP.curTime);

                    PvPManager.Instance.OnRoundOver();
                    StartCoroutine(ShowPVPStatistics(5.0f));
                }
            }
        }
    }

    IEnumerator ShowPVPStatistics(float time)
    {
        // After the delay the duel is checked again. This coroutine is only started from the 1v1
        // branch, so the Revive path runs only if PvP has ended during the wait.
        yield return new WaitForSeconds(time);

        if (NetworkManager.Instance.IsPVPEnabled && PvPManager.Instance.PvPGameMode == PvPManager.PVP_GameMode.PVP_1VS1)
        {
            //autoStartNextRound
            PvPManager.Instance.StartNextRound();
            //show the stuff.
            PvPMessageController.Instance.show(_curr_pvp_round, (int)PvPManager.Instance.curRoundResult);
        }
        else
        {
            Revive();
        }
    }

    /// <summary>
    /// A duel round is over. Once PvPManager has settled the match the duel ends after a short
    /// wait; otherwise the players respawn for the next round.
    /// </summary>
    public void onNextRound()
    {
        if (_missionFinishInvoked)
        {
            return;
        }
        if (!PvPManager.Instance.IsPvPFighting)
        {
            StartCoroutine(WaitForMissionFinish(3.0f));
        }
        else
        {
            StartCoroutine(PvPManager.Instance.nextRound(0.0f));
        }
    }

    /// <summary>
    /// The round timer ran out with both players standing. Only a kill wins a round, so the round
    /// is a draw; input stops until the next round starts.
    /// </summary>
    public void roundTimeUp()
    {
        // IsLevelStart and input are cleared before OnRoundOver, so neither player can act while
        // the round is settled.
        IsLevelStart = false;
        PlayerAcceptInput = false;
        PvPManager.Instance.curRoundResult = PvPManager.Result.E_DRAW;
        PvPManager.Instance.OnRoundOver();
    }

    /// <summary>
    /// Waits, then ends the duel with the match result PvPManager has settled.
    /// </summary>
    public IEnumerator WaitForMissionFinish(float time)
    {
        yield return new WaitForSeconds(time);
        // Only an E_WIN match result counts as success, and false keeps this finish from being
        // sent to the other device.
        MissionFinished(PvPManager.Instance.matchResult == PvPManager.Result.E_WIN, false);
    }

    /// <summary>
    /// Starts the next duel round. The first call has a round of 0, so the camera is left alone and
    /// "round 1" is shown. Later rounds switch to the PvP view, but only on the master client,
    /// because ChangeCameraState already sends the change to every device.
    /// </summary>
    public void SetNextPVPFightState()
    {
        IsLevelStart = true;
        PlayerAcceptInput = true;

		if (_curr_pvp_round > 0 && NetworkManager.IsMasterClient)
		{
            ChangeCameraState(EW_CAMERA_TYPE.PVP_VIEW, 2, null);
		}

		_curr_pvp_round++;

		MessageController.Instance.AddMessage(string.Format(LanguageTextManager.GetString("IDS_PVP_SUMMARY_ROUND_INGAME"), _curr_pvp_round));
        // Asks the reliable sync to update at once so the new round state reaches the peer.
        NetworkSync_Reliable.Instance.forceUpdate = true;

    }

    public void PVP_PlayerRespawn()
    {
        Logger.log(LOG_TYPE.PvPBattle, "respawn");
        if (_playerController)
        {
            _playerController.PVPRespawn();
        }   
    }

    public void PauseTimer()
    {
        // Only sets the flag; whatever advances the timers reads it.
        _pauseTimer = true;
    }

    public void ResumeTimer()
    {
        _pauseTimer = false;
    }

    public void ForceLockButton(ButtonInput.BUTTONID bid, float time)
    {
        _buttonInput.ForceLockButton(bid, time);
    }

    /// <summary>
    /// While the block tutorial is running, SKILL2 stays on and the other combat buttons are
    /// locked. SKILL3 is touched only once the charge skill is unlocked, SPECIAL only while
    /// DanceIsCD is set, and the shop buy button is disabled as well.
    /// </summary>
    public void CheckTutorialBlock()
    {
        if (!TutorialManager.Instance.IsTutorialBlockFinish && TutorialManager.Instance.IsTutorialBlock)
        {
            _buttonInput.SetButtonState(ButtonInput.BUTTONID.SKILL1, false);
            _buttonInput.SetButtonState(ButtonInput.BUTTONID.SKILL2, true);
            if (GameManager.Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE"))
            {
                _buttonInput.SetButtonState(ButtonInput.BUTTONID.SKILL3, false);
            }
            _buttonInput.SetButtonState(ButtonInput.BUTTONID.ATTACK, false);
            _buttonInput.SetButtonState(ButtonInput.BUTTONID.POWER, false);
            _buttonInput.SetButtonState(ButtonInput.BUTTONID.POWER2, false);
            _buttonInput.SetButtonState(ButtonInput.BUTTONID.PAUSE, false);
            _buttonInput.SetButtonState(ButtonInput.BUTTONID.BAG, false);
            if (_playerController.DanceIsCD)
            {
                _buttonInput.SetButtonState(ButtonInput.BUTTONID.SPECIAL, false);
            }
            HomeStatesBarController.Instance.DisableBuyButton();
        }
    }

    /// <summary>
    /// Undoes CheckTutorialBlock under the same conditions: SKILL3 only with the charge skill
    /// unlocked and SPECIAL only while DanceIsCD is set.
    /// </summary>
    public void OpenTutorialBlock()
    {
        _buttonInput.SetButtonState(ButtonInput.BUTTONID.SKILL1, true);
        _buttonInput.SetButtonState(ButtonInput.BUTTONID.SKILL2, true);
        if (GameManager.Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE"))
        {
            _buttonInput.SetButtonState(ButtonInput.BUTTONID.SKILL3, true);
        }
        _buttonInput.SetButtonState(ButtonInput.BUTTONID.ATTACK, true);
        _buttonInput.SetButtonState(ButtonInput.BUTTONID.POWER, true);
        _buttonInput.SetButtonState(ButtonInput.BUTTONID.POWER2, true);
        _buttonInput.SetButtonState(ButtonInput.BUTTONID.PAUSE, true);
        _buttonInput.SetButtonState(ButtonInput.BUTTONID.BAG, true);
        
        if (_playerController.DanceIsCD)
        {
            if (_playerController.DanceIsCD)
            {
                _buttonInput.SetButtonState(ButtonInput.BUTTONID.SPECIAL, true);
            }
        }
        HomeStatesBarController.Instance.EnableBuyButton();
    }

    /// <summary>
    /// Unlocks the charge skill after the delay and sets _showChargeUnlock for whatever shows the
    /// unlock.
    /// </summary>
    private IEnumerator CheckChargeSkillUnlock(float time)
    {
        yield return new WaitForSeconds(time);
        GameManager.Instance.PlayerProfile.UnlockSkill("IDS_SKILL_CHARGE");
        _showChargeUnlock = true;
    }
}
