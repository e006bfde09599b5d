/*
 * Drives part of the combat HUD and flow: it sets skill and potion button states from unlocks,
 * stamina and inventory, and pauses the fight when the app returns from the background unless a
 * tutorial, tip, dialog or idle PvP session blocks it. SendRPC routes each remote call through
 * whichever of three networking backends is active. Pickup and recovery popups are placed by
 * projecting the player's world position into UI camera space. A short camera cut scene uses
 * _CameraCutSceneStep: each call to UpdateCameraCutScene acts on the current step and then
 * advances it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Plugins.ASocial;

public partial class CombatController : MonoBehaviour
{
	public enum SpawnPointType
	{
		NORMAL,
		WAVE_LIMITED,
		FORCE_START_NEW_WAVE,
		/// <summary>
		/// As the last member its value is 3, the count of the members before it.
		/// </summary>
		NUM_TIMER_TYPE
	}
		
	public enum MissionState
	{
		start,
		success,
		fail,
	}
	
	public enum PlayerPrebType
	{
		EW_WARRIOR_DUAL	 = 0,
		EW_WARRIOR_HEAVY,
	}
	
	/// <summary>
	/// Button state is refreshed only when a player controller exists, so without one the SKILL1,
	/// SKILL3 and SKILL4 states keep their previous values. SKILL2 and SKILL3 are made active or
	/// inactive by unlock keys, and SKILL4 is always active.
	/// </summary>
	public void CheckSkillState()
	{
		if (GameManager.Instance != null)
		{
			if (_playerController)
			{
				if (_playerController.CurrentAttackSkill && _playerController.CurrentAttackSkill.IsEnabled())
				{
					_buttonInput.SetButtonState(ButtonInput.BUTTONID.SKILL1, true);
				}
				else
				{
					_buttonInput.SetButtonState(ButtonInput.BUTTONID.SKILL1, false);
				}
			}
			
			if (GameManager.Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE"))
			{
				_buttonInput.SetButtonActive(ButtonInput.BUTTONID.SKILL2, true);
			}
			else
			{
				_buttonInput.SetButtonActive(ButtonInput.BUTTONID.SKILL2, false);
			}
			
			if (GameManager.Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE"))
			{
				_buttonInput.SetButtonActive(ButtonInput.BUTTONID.SKILL3, true);
				if (_playerController)
				{
					if (_playerController.CurrentChargeSkill && _playerController.CurrentChargeSkill.IsEnabled())
					{
						_buttonInput.SetButtonState(ButtonInput.BUTTONID.SKILL3, true);
					}
					else
					{
						_buttonInput.SetButtonState(ButtonInput.BUTTONID.SKILL3, false);	
					}
				}
			}
			else
			{
				_buttonInput.SetButtonActive(ButtonInput.BUTTONID.SKILL3, false);
			}
			
			_buttonInput.SetButtonActive(ButtonInput.BUTTONID.SKILL4, true);
			if (_playerController)
			{
				if (_playerController.HasEnoughStamina())
				{
					_buttonInput.SetButtonState(ButtonInput.BUTTONID.SKILL4, true);
				}
				else
				{
					_buttonInput.SetButtonState(ButtonInput.BUTTONID.SKILL4, false);	
				}
			}
		}	
	}
	
	[ContextMenu("DoShowChargeUnlockTip")]
	public void DoShowChargeUnlockTip()
	{
		StartCoroutine(ShowChargeUnlockTip());	
	}
	
	
	/// <summary>
	/// Clears _canUseGangnan for the five seconds the tip and the SKILL3 particle are shown, then
	/// sets it again. The text depends on whether a gamepad is enabled.
	/// </summary>
	public IEnumerator ShowChargeUnlockTip()
	{
		_canUseGangnan = false;
		GameObject go  = Instantiate(_chargeUnlockTipText) as GameObject;
		SpriteText text = go.transform.FindChild("Text").gameObject.GetComponent<SpriteText>();
		if (GamePadManager.Instance.GamePadEnabled)
		{
			text.Text = LanguageTextManager.GetString("IDS_TUTORIAL_USE_CHARGE_CONTROLER");
		}
		else
		{
			text.Text = LanguageTextManager.GetString("IDS_TUTORIAL_USE_CHARGE");
		}
		_buttonInput.PlayParticle(ButtonInput.BUTTONID.SKILL3);
		yield return new WaitForSeconds(5);
		Destroy(go);
		_buttonInput.StopPartilce();
		_canUseGangnan = true;
	}
	
	
	/// <summary>
	/// A configured cap of -1 means no cap; otherwise the result is the smaller of the cap and the
	/// drug 0 inventory count. Cap 3 with 5 held gives 3, cap 3 with 2 held gives 2, and cap -1
	/// with 5 held gives 5.
	/// </summary>
	public int HpPotionCountMax
	{
		get
		{
			if (GameManager.Instance.LateGameConst.hpPotionCountMax == -1 ||
			    GameManager.Instance.LateGameConst.hpPotionCountMax > GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(0))
				return GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(0);
			else
				return GameManager.Instance.LateGameConst.hpPotionCountMax;
		}
	}
	
	
	/// <summary>
	/// Same rule as HpPotionCountMax, applied to drug 1.
	/// </summary>
	public int RagePotionCountMax
	{
		get
		{
			if (GameManager.Instance.LateGameConst.ragePotionCountMax == -1 ||
			    GameManager.Instance.LateGameConst.ragePotionCountMax > GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(1))
				return GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(1);
			else
				return GameManager.Instance.LateGameConst.ragePotionCountMax;
		}
	}
	
	public void CheckDrugCount()
	{
		if (GameManager.Instance != null)
		{	
			// Icon 0 tracks the HP potions and icon 1 the rage potions, lit only while at least
			// one remains.
			_buttonInput.SetHCIconState(0,(_hpPotionAmount > 0));
			_buttonInput.SetHCIconState(1,(_ragePotionAmount > 0));
		}
	}
	
	/// <summary>
	/// Unity passes true when the app goes to the background and false when it returns, so only the
	/// return reaches AppResume.
	/// </summary>
	void OnApplicationPause(bool pause)
    {
		if (pause)
			return;
		AppResume();
	}
	
	/// <summary>
	/// Each early return leaves the game running because another screen or mode already owns input.
	/// If the pause window is already up, nothing changes. The combat bag is moved out before
	/// pausing.
	/// </summary>
	public void AppResume()
	{
		if (_isOver)
			return;
		if (TutorialManager.Instance.IsTutorialLevel)
			return;
		if (TutorialManager.Instance.IsTutorialBlock)
			return;
		if (_inHpTip|| _inRageTip)
			return;
		
		if (_resureWindow.IsShowing() || _resureWindow.IsShowingGiveUp)
			return;
		if (NetworkManager.Instance.IsPVPEnabled && !PvPManager.Instance.IsPvPFighting)
			return;
		if (!_pauseWindow.IsShowing())
		{
			if (_combatBag.IsShowing())
				_combatBag.MoveOut();
			Pause();		
		}
		
	}

	/// <summary>
	/// Time is frozen only in arena levels. In every other mode, pausing only shows the window,
	/// sets _inPause and notifies the joystick.
	/// </summary>
	public void Pause()
	{
		if (_isOver)
			return;
		if (_gangnanMusic != string.Empty)
			SoundManager.Instance.StopSoundEffect(_gangnanMusic);
		MessageController.Instance.HideMessageBar();
		_combatBag.MoveOut();
		
		_pauseWindow.Show();
		_inPause = true;
		
		_joyStick.OnGamePause();
		
		if (GameManager.Instance.IsArenaLevel())
			Time.timeScale = 0;
	}

	/// <summary>
	/// Undoes Pause, restarting the looping effect named by _gangnanMusic when it is set.
	/// </summary>
	public void Resume()
	{
		if (_gangnanMusic != string.Empty)
			SoundManager.Instance.PlaySoundEffect(_gangnanMusic);
		MessageController.Instance.ShowMessageBar();
		_inPause = false;
		_pauseWindow.MoveOut();
		
		if (GameManager.Instance.IsArenaLevel())
			Time.timeScale = 1;
	}
	
	public void SendRPC(string methodName, RPCMode mode, params object[] args)
	{
		// Photon is tried first, then VALMELOR, then Unity networking. On Photon, Server maps to the
		// master client.
		if (NetworkManager.Instance.IsPhotonEnabled)
		{
			PhotonTargets _target;
			switch (mode)
			{
				case RPCMode.All:
					_target = PhotonTargets.All;
					break;
				case RPCMode.AllBuffered:
					_target = PhotonTargets.AllBuffered;
					break;
				case RPCMode.Others:
					_target = PhotonTargets.Others;
					break;
				case RPCMode.OthersBuffered:
					_target = PhotonTargets.OthersBuffered;
					break;
				case RPCMode.Server:
					_target = PhotonTargets.MasterClient;
					break;
				default:
					_target = PhotonTargets.All;
					break;
			}
			this.PhotonView.RPC(methodName, _target, args);
		}
		else if (VALMELORNetworkManager.UsingVALMELOR)
		{
            // Packet and reflection target are built before the mode switch. GetMethod(name) finds
            // public methods only.
            Packet packetToSend = Packet.BuildPacketToWrite( PlayGameServices.ParticipantID, gameObject.name, this.GetType().FullName, methodName, args );
            Type myType = this.GetType();
            System.Reflection.MethodInfo   RPCmethod = myType.GetMethod( methodName );
            
			switch (mode)
			{
				// On this backend, buffered modes behave like their unbuffered forms. All sends
				// the packet and also runs the method locally by reflection.
				case RPCMode.All:
				case RPCMode.AllBuffered:
	           		packetToSend.SendPacket( false );
            		if( myType != null && RPCmethod != null )
            			RPCmethod.Invoke(this, args);
					else
            			Logger.logError(LOG_TYPE.Normal, "Unable to invoke method " + methodName + " for gameobject = " + gameObject.name);
					break;
				case RPCMode.Others:
				case RPCMode.OthersBuffered:
           			packetToSend.SendPacket( false );
					break;
				// The server runs the call itself, and any other device forwards the packet.
				case RPCMode.Server:
            		if( VALMELORNetworkManager.Instance.IsServer )
            		{
            			if( myType != null && RPCmethod != null )
            				RPCmethod.Invoke(this, args);	
            			else
            				Logger.logError(LOG_TYPE.Normal, "Unable to invoke method " + methodName + " for gameobject = " + gameObject.name);
            		}
            		else
            			packetToSend.SendPacket( false );
					break;
			}
		}
		else
			networkView.RPC(methodName, mode, args);
	}
	
	public void PopupPickupSc(int sc)
	{
		// World to viewport to UI world, then shifted 10 left and 120 up, with z set to 50.
		Vector3 p = _mainCamera.WorldToViewportPoint(_playerController.gameObject.transform.position);
		p = _uiCamera.ViewportToWorldPoint(p);
		p.x -= 10;
		p.z = 50;
		p.y += 120;
		
		PopupManager.Instance.ShowHcScPopup(0, sc, p, true);
	}
	
	public void ShowFloatUpPickupXp(int xp)
	{
		// The scaled value is truncated: with a multiplier of 1.5, 15 XP shows as 22.
		if (GameManager.Instance.IsHardMode)
			xp = (int)(xp * GameManager.Instance.LateGameConst.HARD_MODE_XP_TIMES);
		
		Vector3 p = GetPlayerViewPoint2D();
		PopupManager.Instance.ShowTextFloatUp(LanguageTextManager.GetString("IDS_XP"), xp, p);
	}
	
	public void ShowFloatUpRageRecover(float rage_recover)
	{
		Vector3 p = GetPlayerViewPoint2D();
		PopupManager.Instance.ShowTextFloatUp(LanguageTextManager.GetString("IDS_RAGE"), rage_recover, p);
	}
	
	/// <summary>
	/// Same projection as PopupPickupSc, but it uses the player's thisTransform and offsets of x
	/// -50 and z 51.
	/// </summary>
	public Vector3 GetPlayerViewPoint2D()
	{
		Vector3 p = _mainCamera.WorldToViewportPoint(_playerController.thisTransform.position);
		p = _uiCamera.ViewportToWorldPoint(p);
		p.x -= 50;
		p.z = 51;
		p.y += 120;
		
		return p;
	}
	
	void PlayCameraCutScene()
	{
		if(NetworkManager.Instance.IsPVPEnabled) return;
		_CameraCutSceneStep = 0;
		UpdateCameraCutScene();
	}
	
	
	/// <summary>
	/// Step 0 focuses on "cameraFocus" and step 1 on "cameraFocus_1", both with "OnLookAt". Step 2
	/// starts the arena battle and hands input to the player. Calls made at step 3 or later only
	/// increment the counter.
	/// </summary>
	public void UpdateCameraCutScene()
	{
		if(_CameraCutSceneStep == 0)
		{
			ChangeCameraState(EW_CAMERA_TYPE.FOCUS_OBJ, 2, "cameraFocus", "OnLookAt");
		}else if (_CameraCutSceneStep == 1) {
			ChangeCameraState(EW_CAMERA_TYPE.FOCUS_OBJ, 2, "cameraFocus_"+_CameraCutSceneStep, "OnLookAt");
		}else if (_CameraCutSceneStep == 2) {
			_isArenaBattleStart = true;
			
			// enable player contro
			PlayerAcceptInput = true;
		}

		_CameraCutSceneStep ++;
	}
	
	public void EndCameraCutScene()
	{
		// DontRequireReceiver keeps SendMessage from raising an error when the tagged object has
		// no OnObjDesappear handler.
		GameObject magicWall = GameObject.FindGameObjectWithTag("MagicWall");
		magicWall.SendMessage("OnObjDesappear",SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// CameraFocus calls this on each device once a look-at is over: the camera follows the focused
	/// player again in the default view the mode has set (PvP, arena, third person or normal). The
	/// opening look-at of a duel then starts its first round.
	/// </summary>
	public void CameraBackToPlayer()
	{
		FollowCameraToPlayerByNID(CameraFocusPlayerIdx);
		CameraController.Inst().SetFeatureCamera(null, 2, null, string.Empty);
		
		if (NetworkManager.Instance.IsPVPEnabled && _curr_pvp_round == 0)
		{
			PvPManager.Instance.StartRound();
		}
	}
	
	public void PVP_RoundFinish()
	{}
}
