/*
 * Runs the player side of a combat level and the scene triggers. Begin sets up a level in a fixed
 * order: it resets state, fills object pools, finds the scene, mechanism and collision roots,
 * collects triggers and gates, enters map 0, spawns the player, enables trigger 0 and then picks a
 * dragon, arena or PvP start. During play, HandlePowerButton is registered with the button input
 * in Begin. It spends potions or hard currency and also dismisses the HP and rage tips, which
 * freeze time through Time.timeScale and disable the other buttons until dismissed. The static
 * trigger callbacks reach this controller through CombatController.Instance and share its
 * per-trigger flag arrays with Begin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public partial class CombatController : MonoBehaviour
{
	/// <summary>
	/// Toggles the combat buttons as a group. The HP tip toggles POWER2 and the rage tip toggles
	/// POWER, so the button that dismisses each tip stays usable while that tip is up (see
	/// HandlePowerButton).
	/// </summary>
	private void ChangeInputButton(bool active, bool hpTip)
	{
		this._buttonInput.SetButtonState(ButtonInput.BUTTONID.SKILL1, active);
		this._buttonInput.SetButtonState(ButtonInput.BUTTONID.SKILL2, active);
		this._buttonInput.SetButtonState(ButtonInput.BUTTONID.SKILL3, active);
		this._buttonInput.SetButtonState(ButtonInput.BUTTONID.ATTACK, active);
		this._buttonInput.SetButtonState(ButtonInput.BUTTONID.PAUSE, active);
		this._buttonInput.SetButtonState(ButtonInput.BUTTONID.BAG, active);
		if (hpTip)
		{
			this._buttonInput.SetButtonState(ButtonInput.BUTTONID.POWER2, active);
		}
		else
		{
			this._buttonInput.SetButtonState(ButtonInput.BUTTONID.POWER, active);
		}
		// SPECIAL is changed, in either direction, only while DanceIsCD is true.
		if (active)
		{
			if (this._playerController.DanceIsCD && this._playerController.DanceIsCD)
			{
				this._buttonInput.SetButtonState(ButtonInput.BUTTONID.SPECIAL, active);
			}
		}
		else if (this._playerController.DanceIsCD)
		{
			this._buttonInput.SetButtonState(ButtonInput.BUTTONID.SPECIAL, active);
		}
	}

	/// <summary>
	/// Shows the HP tip and freezes gameplay. With timeScale at 0, coroutines waiting on
	/// WaitForSeconds, such as the potion cooldowns, stall until FinishHpTip restores it.
	/// </summary>
	private void StartHpTip()
	{
		this._hpTipArrowObj = (UnityEngine.Object.Instantiate(this._hpTipArrow) as GameObject);
		this._hpTipObj = (UnityEngine.Object.Instantiate(this._hpTipText) as GameObject);
		// The tip prefab needs a child named Text carrying a SpriteText, or this line throws.
		SpriteText component = this._hpTipObj.transform.FindChild("Text").gameObject.GetComponent<SpriteText>();
		if (GamePadManager.Instance.GamePadEnabled)
		{
			component.Text = LanguageTextManager.GetString("IDS_HP_TIP_CONTROLER");
		}
		else
		{
			component.Text = LanguageTextManager.GetString("IDS_HP_TIP");
		}
		this._inHpTip = true;
		this.ChangeInputButton(false, true);
		HomeStatesBarController.Instance.DisableBuyButton();
		Time.timeScale = 0f;
	}

	/// <summary>
	/// Undoes StartHpTip and expects the two tip objects it created to exist.
	/// </summary>
	private void FinishHpTip()
	{
		Time.timeScale = 1f;
		this._inHpTip = false;
		UnityEngine.Object.Destroy(this._hpTipObj);
		UnityEngine.Object.Destroy(this._hpTipArrowObj);
		this.ChangeInputButton(true, true);
		HomeStatesBarController.Instance.EnableBuyButton();
	}

	/// <summary>
	/// Waits three scaled seconds, then shows the rage tip. If the level is over or _resureWindow
	/// is showing, FinishRageTip runs instead and no tip is ever shown.
	/// </summary>
	private IEnumerator ReadyRageTip()
	{
		yield return new WaitForSeconds(3f);
		if (this._isOver || this._resureWindow.IsShowing())
		{
			this.FinishRageTip();
		}
		else
		{
			this.StartRageTip();
		}
		yield break;
	}

	private void StartRageTip()
	{
		this._rageTipArrowObj = (UnityEngine.Object.Instantiate(this._rageTipArrow) as GameObject);
		this._rageTipObj = (UnityEngine.Object.Instantiate(this._rageTipText) as GameObject);
		SpriteText component = this._rageTipObj.transform.FindChild("Text").gameObject.GetComponent<SpriteText>();
		if (GamePadManager.Instance.GamePadEnabled)
		{
			component.Text = LanguageTextManager.GetString("IDS_RAGE_TIP_CONTROLER");
		}
		else
		{
			component.Text = LanguageTextManager.GetString("IDS_RAGE_TIP");
		}
		Time.timeScale = 0f;
		this._inRageTip = true;
		this.ChangeInputButton(false, false);
		HomeStatesBarController.Instance.DisableBuyButton();
	}

	/// <summary>
	/// The null checks matter because ReadyRageTip can call this without StartRageTip having
	/// created the objects. Time, buttons and the buy button are restored either way.
	/// </summary>
	private void FinishRageTip()
	{
		this._inRageTip = false;
		Time.timeScale = 1f;
		if(this._rageTipObj != null)
		{
			UnityEngine.Object.Destroy(this._rageTipObj);
		}
		if(this._rageTipArrowObj != null)
		{
			UnityEngine.Object.Destroy(this._rageTipArrowObj);
		}
		this.ChangeInputButton(true, false);
		HomeStatesBarController.Instance.EnableBuyButton();
	}

	/// <summary>
	/// Updates the HUD level text and plays the sound only when a HUD exists; the skill and dungeon
	/// checks run regardless. The visual effect is only flagged here, and DoLevelUpEffect plays it.
	/// </summary>
	public void OnLevelUp(int level)
	{
		if (this._hud != null)
		{
			this._hud.SetLevelText(level.ToString());
			SoundManager.Instance.PlaySoundEffect("warrior_levelup");
		}
		this.CheckSkillState();
		this.CheckDungeonUnlock();
		this._showLevelUpEffect = true;
	}

	public void DoLevelUpEffect()
	{
		base.StartCoroutine(this.OnLevelUpEffect());
	}

	/// <summary>
	/// Shows the level-up banner over 1 + 2.5 + 1 = 4.5 scaled seconds. While a banner is still up,
	/// _levelUpObj is non-null, so a second call does nothing instead of stacking another banner.
	/// </summary>
	private IEnumerator OnLevelUpEffect()
	{
		yield return new WaitForSeconds(1f);
		if (this._levelUpObj == null)
		{
			this._levelUpObj = (UnityEngine.Object.Instantiate(this._levelUpPrefab) as GameObject);
			this._levelUpText = this._levelUpObj.transform.FindChild("Text").gameObject.GetComponent<SpriteText>();
			this._levelUpText.Text = LanguageTextManager.GetString("IDS_LEVEL_UP_BIG");
			UIPanel levelUpPanel = this._levelUpObj.GetComponent<UIPanel>();
			levelUpPanel.BringIn();
			MessageController.Instance.HideMessageBar();
			yield return new WaitForSeconds(2.5f);
			MessageController.Instance.ShowMessageBar();
			MessageController.Instance.ShowMessage("IDS_LEVELUP", new object[]
			{
				GameManager.Instance.PlayerProfile.CurrentLevel
			});
			yield return new WaitForSeconds(1f);
			UnityEngine.Object.Destroy(this._levelUpObj);
			this._levelUpObj = null;
		}
		yield break;
	}

	/// <summary>
	/// Unlocks each dungeon tower whose unlock level the current level has reached. At level 12, a
	/// dungeon with unlock level 10 is unlocked and one with 15 is not. Non-dungeon towers are
	/// skipped.
	/// </summary>
	public void CheckDungeonUnlock()
	{
		foreach (TowerData towerData in GameManager.Instance._towerDataBase._dataTable)
		{
			if (towerData._isDungeon)
			{
				if (GameManager.Instance.PlayerProfile.CurrentLevel >= towerData._unlockLevel)
				{
					GameManager.Instance.PlayerProfile.UnlockTower(towerData._towerId);
				}
			}
		}
	}

	public void OnSetNickNameText(int nid, string nickName)
	{
		if (this._hud != null)
		{
			this._hud.SetNickNameText(nid, nickName);
		}
	}

	public void OnSetDetailInfo(int nid)
	{
		if (this._hud != null)
		{
			this._hud.SetDetailInfo(nid);
		}
	}

	public void OnXpPercentChange(float percent)
	{
		if (this._hud != null)
		{
			this._hud.SetXpPrecent(percent);
		}
	}

	/// <summary>
	/// Positions and creates the player. Without a spawn point the player starts at the origin with
	/// identity rotation; otherwise the point's own facing angle is used.
	/// </summary>
	private void SpawnPlayer()
	{
		Logger.log(LOG_TYPE.Normal, "SpawnPlayer()");
		Quaternion rotation = Quaternion.identity;
		SpawnPointInfo component = (this._playerspawn != null) ? this._playerspawn.GetComponent<SpawnPointInfo>() : null;
		if (component)
		{
			rotation = Quaternion.AngleAxis(component._spawnFaceToAngle, Vector3.up);
		}
		Logger.log(LOG_TYPE.Normal, "SpawnPlayer() rotation = " + rotation);
		Vector3 position = Vector3.zero;
		if (this._playerspawn != null)
		{
			position = this._playerspawn.transform.position;
			if (NetworkManager.Instance != null && NetworkManager.Instance.IsMultiplayerEnabled)
			{
				// In multiplayer, each player takes the spawn point's child at its network id, so
				// NID 1 uses the second child. The child's facing replaces the point's only in
				// PvP.
				Transform child = this._playerspawn.transform.GetChild(NetworkManager.Instance.NID);
				if (NetworkManager.Instance.IsPVPEnabled)
				{
					SpawnPointInfo component2 = child.GetComponent<SpawnPointInfo>();
					if (component2)
					{
						rotation = Quaternion.AngleAxis(component2._spawnFaceToAngle, Vector3.up);
					}
				}
				position = child.position;
			}
			if (VALMELORNetworkManager.UsingVALMELOR && VALMELORNetworkManager.Instance.IsMultiplayerMode)
			{
				// With the VALMELOR service, the child is picked by participant index instead. It
				// overrides the position chosen above.
				Transform child2 = this._playerspawn.transform.GetChild(VALMELORNetworkManager.Instance.LocalParticipant.ParticipantIndex);
				if (NetworkManager.Instance.IsPVPEnabled)
				{
					SpawnPointInfo component3 = child2.GetComponent<SpawnPointInfo>();
					if (component3)
					{
						rotation = Quaternion.AngleAxis(component3._spawnFaceToAngle, Vector3.up);
					}
				}
				position = child2.position;
				Logger.log(LOG_TYPE.Normal, "spawnPOS = " + position);
			}
		}
		if (GameManager.Instance._playerWithDual)
		{
			this._player = GameManager.Instance.InstanceObject(this.PlayerDualPrefab, position, rotation);
		}
		else
		{
			this._player = GameManager.Instance.InstanceObject(this.PlayerPrefab, position, rotation);
		}
		if (this._hud != null)
		{
			// Resets the HUD hp and energy bars to full, one pair per entry up to PlayerCounts.
			for (int num = 0; num < NetworkManager.Instance.PlayerCounts; num++)
			{
				this._hud.setHpValue(num, 1f);
				this._hud.setEnergyValue(num, 1f);
			}
		}
	}

	/// <summary>
	/// Order matters here. _scenes is filled before FindAllTriggers reads it, and EnterMap runs
	/// before SpawnPlayer. _isLevelStart is set and _isOver cleared only at the very end.
	/// </summary>
	public void Begin()
	{
		if (GameManager.Instance.IsHardMode)
		{
			TowerData towerData = GameManager.Instance.GetTowerData(GameManager.Instance.SelectedTowerId);
			this._hardModeConfData = towerData._hardModeConf;
		}
		this.ClearCrashHc();
		this._canUseGangnan = true;
		this._levelUpObj = null;
		this._killButNotDieCount = 0;
		this._isShowTimeUpWindow = false;
		if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay)
		{
			// The charge-skill check is scheduled only on this one stage, and only while the skill
			// is still locked.
			if (!GameManager.Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE") && GameManager.Instance.SelectedStageId == "tower_01_level_04_normal")
			{
				base.StartCoroutine(this.CheckChargeSkillUnlock(8f));
			}
			GameManager.Instance.FromMultiPlayer = false;
		}
		else
		{
			// Reports the connection type together with whether the session uses the Photon invite
			// mode. A connection that is neither LAN nor carrier data sends no network event.
			bool flag = NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE;
			if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
			{
				FlurryManager.Instance.SendEvent_Network("wifi", flag);
			}
			else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
			{
				FlurryManager.Instance.SendEvent_Network("3g", flag);
			}
			FlurryManager.Instance.SendEvent_MultiplayerStart(GameManager.Instance.SelectedStageId);
			GameManager.Instance.FromMultiPlayer = true;
		}
		GameManager.Instance.PlayerProfile.ResetTutorialTip();
		GameManager.Instance.BackToLevelSelect = false;
		FlurryManager.Instance.SendEvent_FloorStart(GameManager.Instance.PlayerProfile.CurrentLevel, GameManager.Instance.GetPlayerCount(), GameManager.Instance.SelectedStageId);
		this._beginTime = Time.realtimeSinceStartup;
		this._missionFinishInvoked = false;
		// The mission start text appears after half a second and stays for 1.5 seconds. With the
		// start state, nothing follows it.
		base.StartCoroutine(this.DelayPlayerAnimation(0.5f, 1.5f, this._misssionTextPrefab, CombatController.MissionState.start));
		TutorialManager.Instance.BeginTutorial();
		GameManager.Instance.PlayerProfile.TempInventory.Inventory.Clear();
		this._boxIsOpen = false;
		this.CheckSkillState();
		// Both potion stocks begin each level at their maximums.
		this._hpPotionAmount = this.HpPotionCountMax;
		this._ragePotionAmount = this.RagePotionCountMax;
		this.CheckDrugCount();
		// These pools are skipped when GameObjectPool._disable is set. Enemies are pooled
		// regardless, and network components are pooled for either networking path.
		if (!GameObjectPool._disable)
		{
			this.SpawnArrowToPool();
			this.SpawnBloodBarToPool();
			this.SpawnMonsterNameToPool();
			this.SpawnCoinToPool();
		}
		this.SpawnAllEnemyToPool();
		if (NetworkManager.Instance.IsMultiplayerEnabled)
		{
			this.SpawnAllNetworkComponetToPool();
		}
		if (VALMELORNetworkManager.UsingVALMELOR && VALMELORNetworkManager.Instance.IsMultiplayerMode)
		{
			this.SpawnAllNetworkComponetToPool();
		}
		// Roots are found by scene path, and only the area 0 mechanisms and collisions are
		// activated at start.
		this._scenes[0] = GameObject.Find("/scene_0");
		this._scenes[1] = GameObject.Find("/scene_1");
		this._scenes[2] = GameObject.Find("/scene_2");
		this.mechanismArr[0] = GameObject.Find("mechanism/scene00");
		this.mechanismArr[1] = GameObject.Find("mechanism/scene01");
		this.mechanismArr[2] = GameObject.Find("mechanism/scene02");
		this.collisionArr[0] = GameObject.Find("collision/c_0");
		this.collisionArr[1] = GameObject.Find("collision/c_1");
		this.collisionArr[2] = GameObject.Find("collision/c_2");
		this.OnActiveMechanismInArea(0);
		this.OnActiveCollisionInArea(0);
		this._crystalWallGroupCollide = GameObject.Find("crystal_wall_group");
		if (this._crystalWallGroupCollide != null)
		{
			this._crystalWallGroupCollide.SetActive(false);
		}
		this._terrains = UnityEngine.Object.FindObjectsOfType(typeof(terrainLighting));
		this.FindAllTriggers();
		// Clears the spawn flags and disables the colliders for the first 30 trigger slots, so no
		// trigger fires until it is enabled later.
		for (int i = 0; i < 30; i++)
		{
			this._enemySpawnCanActive[i] = false;
			this._enemySpawnActive[i] = false;
			this._branchEnemyHaveSpawned[i] = false;
			if (this._triggers[i] != null)
			{
				this._triggers[i].GetComponent<BoxCollider>().enabled = false;
			}
		}
		// Each gate is stored at the TriggerId of the Trigger in its children. Every gate
		// therefore needs such a child, and the ids must be smaller than the number of gates. Two
		// gates with the same id leave only the later one.
		GameObject[] array = GameObject.FindGameObjectsWithTag("gate");
		this._doors = new GameObject[array.Length];
		foreach (GameObject gameObject in array)
		{
			Trigger componentInChildren = gameObject.GetComponentInChildren<Trigger>();
			this._doors[componentInChildren.TriggerId] = gameObject;
		}
		this.EnterMap(0);
		this.SpawnPlayer();
		// Only trigger 0 starts live. A level without it turns enemy spawning off altogether.
		this._enemySpawnCanActive[0] = true;
		if (this._triggers[0])
		{
			this._triggers[0].GetComponent<BoxCollider>().enabled = true;
		}
		else
		{
			this._isSpawnEnemyEnabled = false;
		}
		this._lastWaveTime = 0f;
		// Network clients that are not the server never spawn enemies themselves.
		if (NetworkManager.Instance != null && NetworkManager.Instance.IsMultiplayerEnabled && !NetworkManager.Instance._isServer)
		{
			this._isSpawnEnemyEnabled = false;
		}
		if (VALMELORNetworkManager.UsingVALMELOR && VALMELORNetworkManager.Instance.IsMultiplayerMode && !VALMELORNetworkManager.Instance.IsServer)
		{
			this._isSpawnEnemyEnabled = false;
		}
		// HandlePowerButton is registered here as the button callback.
		this._buttonInput.ConnectionFunction(new ButtonInput.ButtonPress(this.HandlePowerButton));
		GameManager.Instance.ResetScoreCounter();
		// In single play the bullet seed comes from the clock; in multiplayer the pool below is
		// built from whatever BULLET_RANDOM_SEED already holds. The PvP reseed further down comes
		// after the pool is built, so it does not change this pool.
		if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay)
		{
			CombatController.BULLET_RANDOM_SEED = Time.realtimeSinceStartup;
		}
		this._bulletRndPool = new RndPool<float>((long)CombatController.BULLET_RANDOM_SEED, 1000, 0f, 1f);
		DotManager.Instance.ResetDotArray();
		if (NetworkManager.Instance.IsPVPEnabled)
		{
			this._isArenaBattleStart = true;
			this._isSpawnEnemyEnabled = false;
			CombatController.BULLET_RANDOM_SEED = Time.realtimeSinceStartup;
		}
		// Dragon and arena levels start with input turned off, and their delayed coroutines take
		// over from there.
		if (this.IsDragonLevel())
		{
			base.StartCoroutine(this.DelaySpawnDragon(3f));
			this.PlayerAcceptInput = false;
		}
		else if (this.IsArenaLevel() && !NetworkManager.Instance.IsPVPEnabled)
		{
			this.PlayerAcceptInput = false;
			this.preProcessArenaGroupWaveData();
			CameraController.Inst().IsCameraArenaEnabled = true;
			base.StartCoroutine(this.DelayBeginAreaBattle(5f));
			// In multiplayer the boss rush timer runs only on the server, and the dead-player
			// count is reset; without multiplayer, ShouldRun is true.
			if (VALMELORNetworkManager.UsingVALMELOR)
			{
				if (VALMELORNetworkManager.Instance.IsMultiplayerMode)
				{
					BossRushTimerController.Instance.ShouldRun = VALMELORNetworkManager.Instance.IsServer;
					this._deadPlayerCount = 0;
				}
				else
				{
					BossRushTimerController.Instance.ShouldRun = true;
				}
			}
			else if (NetworkManager.Instance.IsMultiplayerEnabled)
			{
				BossRushTimerController.Instance.ShouldRun = NetworkManager.Instance._isServer;
				this._deadPlayerCount = 0;
			}
			else
			{
				BossRushTimerController.Instance.ShouldRun = true;
			}
		}
		else if (NetworkManager.Instance.IsPVPEnabled && PvPManager.Instance.PvPGameMode == PvPManager.PVP_GameMode.PVP_1VS1)
		{
			GameObject gameObject2 = GameObject.Find("pvptimer");
			if (gameObject2)
			{
				PvPManager.Instance.timerPVP = gameObject2.GetComponent<TimerController>();
			}
			// The PvP timer starts one second above the stage's round time. The master client
			// sends it and the others receive it. If no pvptimer object exists, the timer already
			// held by PvPManager is used.
			PvPManager.Instance.timerPVP.curTime = (int)PvPManager.Instance.getPvPData(GameManager.Instance.SelectedStageId)._roundTime + 1;
			PvPManager.Instance.CurRound = 1;
			if (!NetworkManager.IsMasterClient)
			{
				PvPManager.Instance.timerPVP._networkFlag = TimerController.NetworkFlag.recevier;
			}
			else
			{
				PvPManager.Instance.timerPVP._networkFlag = TimerController.NetworkFlag.sender;
			}
			GameObject target = GameObject.Find("cameraFocus");
			CameraController.Inst().SetTarget(target.transform);
			this.PlayerAcceptInput = false;
			this.ChangeCameraState(EW_CAMERA_TYPE.FOCUS_OBJ, 0, "cameraFocus", "OnPVPLookAtBegin");
		}
		if (TutorialManager.Instance.IsTutorialLevel)
		{
			PluginManager.Instance.ShowPlayHaven(PluginManager.Instance._PlayHavenPlacementTutorialStart);
		}
		// The boss rush timer is hidden here even after ShouldRun was set above.
		BossRushTimerController.Instance.hide();
		if (GamePadManager.Instance.GamePadEnabled)
		{
			base.StartCoroutine(this.ShowGamepadInstruction());
		}
		this._isLevelStart = true;
		this._isOver = false;
	}

	private IEnumerator ShowGamepadInstruction()
	{
		yield return new WaitForSeconds(1f);
		if (GamepadInstructionController.Instance != null)
		{
			GamepadInstructionController.Instance.Show(false);
		}
		yield break;
	}

	/// <summary>
	/// After the delay the mission text prefab is shown for showTime seconds. A finished mission
	/// then hands on to its result: the summary (the co-op one in multiplayer) on success, the
	/// failure popup otherwise.
	/// </summary>
	private IEnumerator DelayPlayerAnimation(float delay, float showTime, GameObject misssionTextPrefab, CombatController.MissionState state)
	{
		yield return new WaitForSeconds(delay);
		if (misssionTextPrefab != null)
		{
			this._misssionObj = (UnityEngine.Object.Instantiate(misssionTextPrefab) as GameObject);
			yield return new WaitForSeconds(showTime);
			UnityEngine.Object.Destroy(this._misssionObj);
			this._misssionObj = null;
		}
		if (state == CombatController.MissionState.success)
		{
			// The VALMELOR setting decides which network manager is asked whether this is
			// multiplayer.
			bool isMultiplayer = VALMELORNetworkManager.UsingVALMELOR ? VALMELORNetworkManager.Instance.IsMultiplayerMode : NetworkManager.Instance.IsMultiplayerEnabled;
			if (isMultiplayer)
			{
				MultiSummaryController.Instance.ShowVictory();
			}
			else
			{
				this.ShowVictory();
			}
		}
		else if (state == CombatController.MissionState.fail)
		{
			this.ShowFail();
		}
		yield break;
	}

	public void PlayerCannotInput(float time)
	{
		base.StartCoroutine(this.CannotAcceptInput(time));
	}

	/// <summary>
	/// Overlapping calls do not stack. The first to end sets PlayerAcceptInput back to true, even
	/// while a longer call, or a dragon or arena start, still wants input off.
	/// </summary>
	private IEnumerator CannotAcceptInput(float time)
	{
		this.PlayerAcceptInput = false;
		yield return new WaitForSeconds(time);
		this.PlayerAcceptInput = true;
		yield break;
	}

	/// <summary>
	/// Acts on presses only; releases, and any press while the player is dead, are ignored.
	/// </summary>
	private void HandlePowerButton(bool isPress, ButtonInput.BUTTONID id)
	{
		if (this._playerController != null && isPress)
		{
			if (!this._playerController.IsAlive)
			{
				return;
			}
			if (id == ButtonInput.BUTTONID.POWER || id == ButtonInput.BUTTONID.POWER2)
			{
				// Pressing a power button first dismisses its tip, even when no potion is then
				// used.
				if (id == ButtonInput.BUTTONID.POWER)
				{
					if (this._inHpTip)
					{
						this.FinishHpTip();
					}
				}
				else if (this._inRageTip)
				{
					this.FinishRageTip();
				}
				// num is the drug slot (0 for HP, 1 for rage) and num2 is the hard-currency price
				// (1 for HP, 2 for rage). A full bar, or a 2-second cooldown still running, ends
				// the press here.
				int num = 0;
				int num2 = 0;
				if (id == ButtonInput.BUTTONID.POWER)
				{
					if (this._playerController.GetHpPercent() < 1f)
					{
						if (this._canAddHp)
						{
							num = 0;
							num2 = 1;
							PluginManager.Instance.trackInMissionAction("Health_Potion_Used");
						}
						else
						{
							return;
						}
					}
					else
					{
						return;
					}
				}
				else if (this._playerController.GetManaPerCent() < 1f)
				{
					if (this._canAddMana)
					{
						num = 1;
						num2 = 2;
						PluginManager.Instance.trackInMissionAction("Rage_Potion_Used");
						if (NetworkManager.Instance.IsPVPEnabled)
						{
							PluginManager.Instance.trackPvPPotion();
						}
					}
					else
					{
						return;
					}
				}
				else
				{
					return;
				}
				// Stock is spent first, both in the profile and in this level's count, and hard
				// currency only when the stock is empty. With neither, single play opens the
				// purchase popup and multiplayer ignores the press.
				int num3 = 0;
				if (num == 0)
				{
					num3 = this._hpPotionAmount;
				}
				else if (num == 1)
				{
					num3 = this._ragePotionAmount;
				}
				if (num3 > 0)
				{
					GameManager.Instance.PlayerProfile.PlayerInventory.ChangeDrugCount(num, -1);
					if (num == 0)
					{
						this._hpPotionAmount--;
					}
					else if (num == 1)
					{
						this._ragePotionAmount--;
					}
					// num3 is the count before use, so the icon flag goes false with the last
					// potion; a count of 1 gives false.
					this._buttonInput.SetHCIconState(num, num3 > 1);
				}
				else if (GameManager.Instance.PlayerProfile.CurrentHardCurrency >= num2)
				{
					GWalletHelper.SubtractCurrency(num2, "DEBIT_IN_APP_PURCHASE", "HandlePower");
					this.UseHcInGame(num2);
					int playerCount = GameManager.Instance.GetPlayerCount();
					if (id == ButtonInput.BUTTONID.POWER)
					{
						PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_IN_GAME, PluginManager.HcConsumeType2.health, num2, playerCount);
					}
					else if (id == ButtonInput.BUTTONID.POWER2)
					{
						PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_IN_GAME, PluginManager.HcConsumeType2.rage, num2, playerCount);
					}
				}
				else
				{
					if (NetworkManager.Instance.IsMultiplayerEnabled)
					{
						return;
					}
					this.GoIAPPopup();
					return;
				}
				if (id == ButtonInput.BUTTONID.POWER)
				{
					this._playerController.UsePotionAddHitPoint();
					SoundManager.Instance.PlaySoundEffect("warrior_use_potion");
					// The cooldown runs on scaled time, so a tip that sets timeScale to 0
					// stretches it.
					this._canAddHp = false;
					base.StartCoroutine(this.DelayTimerAddHp(2f));
					FlurryManager.Instance.SendEvent_UseHealth(GameManager.Instance.PlayerProfile.CurrentLevel, GameManager.Instance.GetPlayerCount(), GameManager.Instance.SelectedStageId);
				}
				else
				{
					this._playerController.UsePotionAddMana();
					SoundManager.Instance.PlaySoundEffect("warrior_use_potion");
					this._canAddMana = false;
					base.StartCoroutine(this.DelayTimerAddMana(2f));
					if (NetworkManager.Instance.IsPVPEnabled)
					{
						this._buttonInput.btns[6].controlIsEnabled = false;
					}
					FlurryManager.Instance.SendEvent_UseRage(GameManager.Instance.PlayerProfile.CurrentLevel, GameManager.Instance.GetPlayerCount(), GameManager.Instance.SelectedStageId);
				}
			}
			else if (id == ButtonInput.BUTTONID.PAUSE || id == ButtonInput.BUTTONID.BAG)
			{
				// A press while the pause window is showing is ignored.
				if (this._pauseWindow.IsShowing())
				{
					return;
				}
				this.Pause();
				SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
			}
		}
	}

	private IEnumerator DelayTimerAddHp(float time)
	{
		yield return new WaitForSeconds(time);
		this._canAddHp = true;
		yield break;
	}

	private IEnumerator DelayTimerAddMana(float time)
	{
		yield return new WaitForSeconds(time);
		this._canAddMana = true;
		yield break;
	}

	/// <summary>
	/// The popup buttons call DoBuy and DoClosePopup by method name on this script, so renaming
	/// either one breaks the popup. DoClosePopup clears isShowingIAPPopUp.
	/// </summary>
	public void GoIAPPopup()
	{
		this.isShowingIAPPopUp = true;
		this.Pause();
		PopupManager.Instance.Close();
		ButtonConfig okButton = new ButtonConfig();
		okButton._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
		okButton.script = this;
		okButton._method = "DoBuy";
		ButtonConfig cancelButton = new ButtonConfig();
		cancelButton._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
		cancelButton.script = this;
		cancelButton._method = "DoClosePopup";
		ButtonConfig list = null;
		PopupManager.Instance.ShowPopup(string.Empty, LanguageTextManager.GetString("IDS_POPUP_BU_HC_ANDROID"), string.Empty, string.Empty, null, okButton, null, cancelButton, list);
	}

	private void DoBuy()
	{
		PopupManager.Instance.Close();
		IAPManager.Instance.ShowIapPurchaseConfirmHc();
	}

	private void DoClosePopup()
	{
		this.isShowingIAPPopUp = false;
		PopupManager.Instance.Close();
	}

	private void OpenCombatBag()
	{
	}

	/// <summary>
	/// Selects a map from the combat config by index and resets its wave progress. mapId must be a
	/// valid index into _combatConfig._map.
	/// </summary>
	private void EnterMap(int mapId)
	{
		this._curMapId = mapId;
		this._nextWaveId = 0;
		this._curWaveEnemyCount = 0;
		this._map = this._combatConfig._map[this._curMapId];
		this._nextWaveWaitingTime = -1f;
	}

	/// <summary>
	/// Looks up trigger_j and b_trigger_j under each of the three scene roots and stores them flat
	/// at j + scene * MAX_ENEMY_SWAPN_TRIGGER, so trigger 2 of scene 1 lands at
	/// MAX_ENEMY_SWAPN_TRIGGER + 2. A missing one is logged, and its slot is left as it was.
	/// </summary>
	private void FindAllTriggers()
	{
		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < MAX_ENEMY_SWAPN_TRIGGER; j++)
			{
				string str = "trigger_" + j;
				Transform transform = this._scenes[i].transform.FindChild(str);
				if (transform == null)
				{
					Logger.log(LOG_TYPE.CombatController, "sceneId:" + i + " triggerId:" + j + " is null");
				}
				else
				{
					this._triggers[j + i * MAX_ENEMY_SWAPN_TRIGGER] = transform.gameObject;
				}
				str = "b_trigger_" + j;
				transform = this._scenes[i].transform.FindChild(str);
				if (transform == null)
				{
					Logger.log(LOG_TYPE.CombatController, "sceneId:" + i + "b_triggerId:" + j + " is null");
				}
				else
				{
					this._branchTriggers[j + i * MAX_ENEMY_SWAPN_TRIGGER] = transform.gameObject;
				}
			}
		}
	}

	/// <summary>
	/// Marks this trigger's wave as active only once its _enemySpawnCanActive flag is set.
	/// Otherwise the collider is turned back on as a trigger so it can fire again.
	/// </summary>
	public static void EnemySpawnTrigger(Collider me, Collider other, int triggerId, TRIGGER_STATE state)
	{
		if (CombatController.Instance._enemySpawnCanActive[triggerId])
		{
			CombatController.Instance._enemySpawnActive[triggerId] = true;
		}
		else
		{
			me.isTrigger = true;
			me.enabled = true;
		}
	}

	/// <summary>
	/// Spawns a branch wave at most once per trigger id for each Begin, which clears these flags. A
	/// disabled spawn, a dragon level or an arena level skips it. The flag is set before spawning.
	/// </summary>
	public static void BranchEnemySpawnTrigger(Collider me, Collider other, int triggerId, TRIGGER_STATE state)
	{
		if (CombatController.Instance._disableSpawnEnemy)
		{
			return;
		}
		if (CombatController.Instance.IsDragonLevel() || CombatController.Instance.IsArenaLevel())
		{
			return;
		}
		if (!CombatController.Instance._branchEnemyHaveSpawned[triggerId])
		{
			CombatController.Instance._branchEnemyHaveSpawned[triggerId] = true;
			CombatController.Instance.SpawnOneWaveBranchEnemy(triggerId);
		}
	}

	/// <summary>
	/// On enter, a CURE mechanism heals the entering object by the value in attribute slot 19,
	/// passes on the extra-recovery equipment skill and goes to sleep; other types are activated.
	/// On exit, every type but RANDOM_BUFF is deactivated. For CURE, the entering object must carry
	/// an ActionController.
	/// </summary>
	public static void ActiveMechanismTrigger(Collider me, Collider other, int triggerId, TRIGGER_STATE state)
	{
		Mechanism componentInChildren = me.gameObject.GetComponentInChildren<Mechanism>();
		if (state == TRIGGER_STATE.ENTER)
		{
			if (componentInChildren.MType == Mechanism.MechanismType.CURE)
			{
				ActionController component = other.gameObject.GetComponent<ActionController>();
				float curePercentage = componentInChildren._attributeList._attribute[19];
				component.OnCure(curePercentage);
				component.SendMessage("OnHandleSepcialEquipmentSkill", EQUIPMENT_SKILL_TYPE.EXTRA_RECOVER_MP_BY_CURE_MECHANISM, SendMessageOptions.DontRequireReceiver);
				componentInChildren.SendMessage("OnSleep", SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				componentInChildren.SendMessage("OnActive", SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (state == TRIGGER_STATE.EXIT && componentInChildren.MType != Mechanism.MechanismType.RANDOM_BUFF)
		{
			componentInChildren.SendMessage("OnDeactive", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Forwards every trigger state to the buff's OnHandleTrigger. RequireReceiver makes Unity log
	/// an error when nothing handles the message.
	/// </summary>
	public static void HandleMechanismBuffTrigger(Collider me, Collider other, int triggerId, TRIGGER_STATE state)
	{
		MechanismBuff componentInChildren = me.gameObject.GetComponentInChildren<MechanismBuff>();
		componentInChildren.SendMessage("OnHandleTrigger", other, SendMessageOptions.RequireReceiver);
	}
}
