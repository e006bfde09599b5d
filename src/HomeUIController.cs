/*
 * Runs the home menu. It moves between the menu's panels through the UIPanelManager, and its
 * public isShowing flags record which screen or popup is open, so each Escape press can pick the
 * right way back. Start copies one-shot navigation requests from GameManager into the private
 * _goto fields. Update then acts on at most one request per frame, clearing both copies before it
 * navigates. Most GoTo methods follow the same order: set the screen flag, show or hide the status
 * bar and the store and inventory tabs, Dismiss the current panel, hand the pad control to the new
 * screen, then BringIn the panel by name. Multiplayer entry can first run a version check through
 * AppManager, and a polling coroutine then decides which lobby to open.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using static AStats;

/// <summary>
/// The screen flags further down are public, so code outside this class can read and change the
/// same navigation state that updateInput acts on.
/// </summary>
public class HomeUIController : MonoBehaviour
{

	/// <summary>
	/// Awake overwrites this with the UIPanelManager on the same GameObject, so any value set in
	/// the Inspector is replaced.
	/// </summary>
	public UIPanelManager _panelManager;
	
	/// <summary>
	/// BeginTutorialDelay disables these three back buttons so the tutorial cannot be left, and
	/// FinishTutorial enables them again.
	/// </summary>
	public UIButton _inventoryBack;
	public UIButton _storeBack;
	public UIButton _upgradeBack;
	
	/// <summary>
	/// InitTabs wires these tabs by method name, and EnableTab shows, hides and locks them together
	/// with the count text.
	/// </summary>
	public UIPanelTab _storeTab;
	public UIPanelTab _inventoryTab;
	/// <summary>
	/// Shows "owned/size" while the tabs are visible, and is set to an empty string whenever
	/// EnableTab hides the tabs.
	/// </summary>
	public SpriteText _inventoryCountText;
	
	/// <summary>
	/// RefreshInventoryCountText picks one of these three colours by comparing the owned count with
	/// the yellow line and the inventory size.
	/// </summary>
	public Color _inventoryColorSafe;
	public Color _inventoryColorWarnning;
	public Color _inventoryColorFull;
	
	/// <summary>
	/// Awake reads the ServerCfgController from this panel, so it must be assigned before Awake
	/// runs.
	/// </summary>
	public UIPanel _serverCfg;
	
	private ServerCfgController _serverCfgController;
	
	/// <summary>
	/// Returns null until Awake has fetched the controller.
	/// </summary>
	public ServerCfgController ServerController
	{
		get { return _serverCfgController; }
	}
	
	private static HomeUIController _instance = null;
	
	/// <summary>
	/// The "!_instance" test uses Unity's overloaded bool, so a destroyed controller also starts a
	/// new scene search. The getter returns null if no HomeUIController is in the scene.
	/// </summary>
	public static HomeUIController Instance
	{
		get 
		{
			if (_instance == null || !_instance)
			{
				_instance = GameObject.FindObjectOfType(typeof(HomeUIController)) as HomeUIController;
			}

			return _instance;
		}
	}
	
	/// <summary>
	/// Clearing the cache makes the next Instance call search the scene again instead of returning
	/// the destroyed object.
	/// </summary>
	private void OnDestroy()
	{
		_instance = null;
	}
	
	/// <summary>
	/// When this is true on entry to the inventory, ResetNewInfo is skipped for that visit. Both
	/// entry paths set it back to false afterwards.
	/// </summary>
	public bool IsThereNewInInventory
	{
		set{_isThereNewInInventory = value;}
		get{return _isThereNewInInventory;}
	}
	
	private void Awake()
	{
		// Hides the tabs and the status bar before any screen is chosen. EnableTab(false) writes
		// to both tabs and the count text, so these must already be assigned.
		EnableTab(false);
		HomeStatesBarController.Instance.Show(false);
		_panelManager = GetComponent<UIPanelManager>();
		_serverCfgController = _serverCfg.GetComponent<ServerCfgController>();
		// The launch notification is shown only when the wallet display is not already up.
		if(!GWalletHelper.IsGWalletDisplayActive())
		{
			GWalletHelper.ShowNotification("LAUNCH");
		}
				
		// Keeps the new-item markers on the first inventory visit; see DoGoToInventory.
		_firstGotoInventory = true;
		
		// Without arguments, GetComponentsInChildren returns the root and its active descendants
		// only, so inactive objects with these names are not visited.
		Transform[] all = GetComponentsInChildren<Transform>();
		
		
		foreach(Transform t in all)
		{
			// Only PlayerCount and ServerText objects that are active and sit directly under an
			// object named LobbyPanel are hidden. Objects with the same names elsewhere are left
			// alone.
			if (t.name == "PlayerCount" || t.name == "ServerText")
			{
			
				if(t.gameObject && t.gameObject.activeSelf && t.parent && t.parent.gameObject && t.parent.gameObject.name == "LobbyPanel")
					t.gameObject.SetActive(false);
			}
			// The build check runs once for each transform. On that build, both names for the
			// more-games button are hidden wherever they appear.
			if(AJavaTools.Properties.IsBuildTStore())
			{
				if (t.name == "ButtonMoreGames" || t.name == "MoreGameButton")
				{
					if(t.gameObject && t.gameObject.activeSelf)
					{
						t.gameObject.SetActive(false);
					}
				}
			}
		}
		
	}
	
	private void Start()
	{
		
		// Without a GameManager, every _goto field stays false and the launch checks are skipped.
		// The tabs are still set up, and the owned purchases are still queried.
		if(null != GameManager.Instance)
		{
			
			_gotoInventory = GameManager.Instance.GoToInventory;
			_gotoStore = GameManager.Instance.GoToStore;
			_gotoLevelSelect = GameManager.Instance.GoToLevelSelect;
			_gotoLobby = GameManager.Instance.GoToLobby;
			_gotoSkill = GameManager.Instance.GoToSkill;
			_gotoTowerSelect = GameManager.Instance.GotoTowerSelect;
			_gotoOption = GameManager.Instance.GoToOption;
			_gotoGCLobby = GameManager.Instance.GoToGCLobby;
			_gotoDragonTitle = GameManager.Instance.GoToDratonTitle;
			_gotoPvpLobby = GameManager.Instance.GoToPvpLobby;
			_gotoPracticeLobby = GameManager.Instance.GoToPracticeLobby;
			_gotoPromotionIAP = GameManager.Instance.GoToPromotionIAP;
			
			// The launch extras run only on a plain arrival at home: no navigation request is
			// pending and both tutorials are finished. Option and dragon-title requests are not
			// part of this test, so they do not block the extras.
			if (!_gotoInventory && !_gotoStore && !_gotoLevelSelect && !_gotoLobby && !_gotoGCLobby && !_gotoSkill
				&& !_gotoTowerSelect && !_gotoPvpLobby && !_gotoPracticeLobby && !_gotoPromotionIAP
				&& TutorialManager.Instance.IsTutorialLevelFinish && TutorialManager.Instance.IsTutorialUIFInish)
			{
				// FirstEnterMainMenu switches once between two paths. The first arrival may show
				// the launch placement and report achievements. Later arrivals check the daily
				// bonus and fetch, then clear, the points balance.
				if (GameManager.Instance.FirstEnterMainMenu)
				{
					GameManager.Instance.FirstEnterMainMenu = false;
					
					if (GameManager.Instance.NeedShowPlayHaven)
					{
						GameManager.Instance.NeedShowPlayHaven = false;
						PluginManager.Instance.ShowPlayHaven_LaunchGame();
					}
					
					if (MissionManager.Instance != null)
					{
						MissionManager.Instance.ReportAllReportAchievements();
					}
				}
				else
				{
					DailyBonusManager.Instance.CheckDailyBonus();
					AAds.Tapjoy.GetPoints();
					AAds.Tapjoy.ClearPoints();
				}
			}
			
			// The in-app purchase flag is set whenever a GameManager exists, even when a request
			// is pending.
			IAPManager._isIapOn = true;
		}

		InitTabs();
		
		Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.QueryOwnedItems();
	
		// Set last, after the tabs are wired and the purchase query has been started.
		IsGameLoaded = true;
	}
	
	/// <summary>
	/// The tabs call back by method name, so OnTabStoreTapped and OnTabInventoryTapped must keep
	/// exactly these names or the taps will do nothing.
	/// </summary>
	private void InitTabs()
	{
		_storeTab.Text = LanguageTextManager.GetString("IDS_BUTTON_SHOP");
		_storeTab.scriptWithMethodToInvoke = this;
		_storeTab.methodToInvoke = "OnTabStoreTapped";

		_inventoryTab.Text = LanguageTextManager.GetString("IDS_BUTTON_INVENTORY");
		_inventoryTab.scriptWithMethodToInvoke = this;
		_inventoryTab.methodToInvoke = "OnTabInventoryTapped";
	}
	
	/// <summary>
	/// Update calls this only after the UI tutorial is finished. A comparison view deferred by
	/// waitingAFrame is closed first. Escape then runs an ordered if/else chain, so only the first
	/// matching branch acts on each press, and the order of the branches sets the priority.
	/// </summary>
	private void updateInput()
	{
		// waitingAFrame is set by the multiplayer branch while a comparison view is open. One
		// frame later the compare flag is cleared here. The item detail is hidden and the tabs are
		// disabled only when no PvP screen is showing.
		if (waitingAFrame)
		{
			waitingAFrame = false;
			isShowingCompare = false;
			if (!isShowingPVP)
			{
				ItemDetailController.Instance.Hide();
				
				EnableTab(false);
			}
		}
		
		// GetKeyUp fires once, on release. Unity also reports the Android back button as Escape.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			
			// The not-enough-currency popup comes before everything else. Closing it re-enters the
			// screen found under it. The equipment-upgrade check is a separate if, so it can run
			// together with one branch of the chain below.
			if (isShowingHcNotEnough)
			{
				isShowingHcNotEnough = false;
				
				PopupManager.Instance.Close();
				
				if(isShowingEquipmentUpgrade)
				{
					GoToEquipmentUpgrade();
				}
				
				// The screen under the popup is searched in a fixed order: pack details, compare,
				// store, inventory, skills, level select, then tower select. The tabs are hidden
				// only when none of them is set.
				if (isShowingPackDetails )
				{
				
					DoGoToStore();
				
				}
				else if (isShowingCompare)
				{
					
					DoGoToStore();
				
				}
				else if (isShowingStore)
				{
				
					DoGoToStore();
				
				}
				else if (isShowingInventory)
				{
					
					DoGoToInventory();
					
				}
				else if (isShowingSkills)
				{
				
					GoToSkillUpgrade();
				
				}
				else if (isShowingStageSelect)
				{
				
					GoToLevelSelect();
				
				}
				else if (isShowingTowerSelect)
				{
				
					// Tower select is restored through GoToStageSelect, which sets
					// isShowingTowerSelect again and replays the forward camera move.
					GoToStageSelect();
				
				}
				else if (isShowingSkills)
				{
				
					GoToSkillUpgrade();
				
				}
				else
				{
					EnableTab(false);
				}
			
			
			}
			else if (GangnumIsShown)
			{
				// 강남 팝업 처리.
			}
			else if(IAPPromotionIsShown)
			{
				IAPPromotionIsShown = false;
				PromotionIAPController.Instance.OnBackToHome();
			}
			else if(isShowingIAPPackDetails) // iap 팩 상세보기에서는 이런식으로 처리.
			{
				IAPPackDetailController.Instance.CloseIAPPackDetail();
			}
			else 
			if (isShowingAnyPopUp)
			{
				isShowingAnyPopUp = false;
				PopupManager.Instance.Close();
				
				if (isShowingStore)
				{
				
					GoToStore();
				
				}
			}
			else
			if (isShowingMysteryBox)
			{
				if(isShowingCompare)
				{
					ItemDetailController.Instance.Hide();
					isShowingCompare = false;
				}
				else if(!ignoreBackKey)
				{
					isShowingMysteryBox = false;
					MBoxUIController.Instance.back();
				}
			}
			else
			if (isShowingStore && !isShowingCompare && !isShowingPackDetails && !isShowingDailyBonus)
			{
				// The currency sub-view flag is cleared before the store handles its own back
				// step.
				if(StoreUIController.Instance.isShowingCurreny)
				{
					StoreUIController.Instance.isShowingCurreny = false;
				}
				
				StoreUIController.Instance.BackButtonTapped();
				
			}
			else 
			if (isShowingInventory && !isShowingCompare && !isShowingEquipmentUpgrade && !isShowingDailyBonus)
			{
				
				InventoryController.Instance.BackButtonTapped();
				
			}
			else
			if (isShowingSkills)
			{
				
				SkillUpgradeController.Instance.BackButtonTapped();
				
			}
			else
			if (isShowingQuest)
			{
				
				//홈으로.
				MissionUIController.Instance.CloseMissionPanel();
			}
			else 
			if (isShowingStageSelect && !isShowingMultiplayLobby)
			{
				if(isShowingCompare)
				{
					isShowingCompare = false;
					ItemDetailController.Instance.Hide();
					
					return;
				}
				else if (isSowingLevelRecommendWeapon)
				{
					//this is handled on the GoToLevelSelect() function.
					return;
				}
				else if (!LevelSelectController.Instance.BlockButton)
				{
					LevelSelectController.Instance.BackToTowerSelect();
					isShowingStageSelect = false;
					
					// The custom ad is hidden on the way back to the tower view.
					AAds.Custom.Hide("goVip");
				}
				
			}
			else 
			if (isShowingTowerSelect && !isShowingMultiplayLobby)
			{
				GoToHome();
				isShowingTowerSelect = false;
			}
			else 
			if (isShowingMultiplayLobby)
			{
				if (!isShowingCompare)
				{
					if (isShowingMatchPlayer)
					{
						if (!isShowingMatchPlayerCancel)
						{
							isShowingMatchPlayer = false;
							LobbyController.Instance.Back();
						}
					}
					else
					if (isShowingStageSelect)
					{
						if (!LevelSelectController.Instance.BlockButton)
						{
							isShowingStageSelect = false;
							isShowingTowerSelect = true;
							LevelSelectController.Instance.BackToTowerSelect();
						}
					}
					else
					if (isShowingTowerSelect && !isShowingMultiplayerRoom)
					{
						// For example, from the lobby's tower view the tower, stage and match
						// flags are cleared, StageSelectController goes home, and DoGoToLobby sets
						// isShowingMultiplayLobby again and re-enters the lobby.
						isShowingTowerSelect = false;
						isShowingStageSelect = false;
						isShowingMatchPlayerCancel = false;
						isShowingMatchPlayer = false;
						
						StageSelectController.Instance.BackToHome();
						DoGoToLobby();
					}
					else
					if (isShowingMultiplayerRoom)
					{
						isShowingTowerSelect = false;
						isShowingStageSelect = false;
						isShowingMultiplayerRoom = false;
						isShowingMatchPlayerCancel = false;
						isShowingMatchPlayer = false;
						
						RoomController.Instance.BackToLobby();
					}
					else
					{
						// The final fallback clears every multiplayer flag before GoToHome, which
						// clears the main screen flags as well.
						isShowingTowerSelect = false;
						isShowingStageSelect = false;
						isShowingMultiplayerRoom = false;
						isShowingMultiplayLobby = false;	
						isShowingMatchPlayerCancel = false;
						isShowingMatchPlayer = false;
						GoToHome();
					}
				}
				else
				{
					// The top of updateInput closes the comparison view on the next frame.
					waitingAFrame = true;
				}
				
			}
			else
			if (isShowingOptions)
			{
				isShowingOptions = false;
				OptionsController.Instance.BackButtonTapped();
			}
			else if (isShowingEquipmentUpgrade)
			{
				InventoryController.Instance.BackButtonTapped();
				DoGoToInventory();
			}
			else 
			if (isShowingCompare)
			{
				
				ItemDetailController.Instance.Hide();
				EnableTab(false);
				isShowingCompare = false;
				
				if(!isShowingPVP)
				{
					if(isShowingInventory)
					{
						DoGoToInventory();
					}
					else
					{
						DoGoToStore();
					}
				}
			}
			else 
			if (isShowingPackDetails)
			{
				
				ItemPackDetailController.Instance.ClosePackDetail();
				EnableTab(false);
				isShowingPackDetails = false;
				
				if(isShowingStore)
				{
					DoGoToStore();
				}
								
			}				
			else 
			if (isShowingDailyBonus)
			{

				isShowingDailyBonus = false;
                DailyBonusUIControler.Instance.CloseDailyBonus();
			}
			else
			if ( isRenownPointsShown)
			{
				isRenownPointsShown = false;
				GoToHome();

                MainMenuController.Instance.CheckDragonTitleTip();
			}
			else 
			if (!isShowingMessageClose && !isShowingPVP && !isShowingRewards)
			{
				if(!GWalletHelper.IsGWalletDisplayActive())
				{
					isShowingAnyPopUp = true;
					ButtonConfig btnYes = new ButtonConfig();
					btnYes._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
					// The Yes and No buttons call DoExit and DoClosePopup by name on this object.
					btnYes.script = this;
					btnYes._method = "DoExit";
					ButtonConfig btnNo = new ButtonConfig();
					btnNo._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
					btnNo.script = this;
					btnNo._method = "DoClosePopup";
					
					PopupManager.Instance.ShowPopup(
						LanguageTextManager.GetString("IDS_EXIT_TITLE"),
						LanguageTextManager.GetString("IDS_EXIT_PROMPT"),
						string.Empty,
						string.Empty,
						null,
						btnYes,
						null,
						btnNo,
						null);
				}	
			}
		}
	}
	
	/// <summary>
	/// The No button of the exit prompt. Clearing the flag lets a later Escape open the prompt
	/// again.
	/// </summary>
	void DoClosePopup()
	{
		isShowingAnyPopUp = false;
		PopupManager.Instance.Close();
	}
	
	/// <summary>
	/// Clears the scheduled notifications, adds a local push, and ends the stats session before the
	/// delayed quit.
	/// </summary>
	void DoExit()
	{
		ANotificationManager.ClearScheduledNotifications();
		PluginPushNotifications.AddLocalPushNotication();
		AStats.Flurry.EndSession();
		StartCoroutine(CoQuit());
	}
	
	/// <summary>
	/// WaitForSeconds counts scaled time, so the quit needs Time.timeScale above zero to be
	/// reached.
	/// </summary>
	IEnumerator CoQuit()
	{
		yield return new WaitForSeconds(0.5f);
		Application.Quit();
	}
	
	/// <summary>
	/// The native exit prompt calls this by name, through the GameObject name passed in Update, to
	/// undo the pause.
	/// </summary>
	private void resumeGame()
	{
		Time.timeScale = 1.0f;
	}
	
	private void Update()
	{
		// Before the UI tutorial is finished, Escape skips the whole back chain and only shows the
		// native exit prompt.
		if (TutorialManager.Instance.IsTutorialUIFInish)
			updateInput();
		else
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			// Pauses only if the game is not already paused. The prompt gets this object's name
			// and "resumeGame" so it can call back to resume.
			if (Time.timeScale > 0.001f)
			{
				Time.timeScale = 0.0f;
			}
			AJavaTools.UI.ShowExitPrompt(gameObject.name, "resumeGame");
		}
		
		// Requests are checked in a fixed order, and only the first one set is handled this frame;
		// any others wait for later frames. GameManager's copy is cleared along with the local one
		// so the same request is not read again on the next Start.
		if (_gotoInventory)
		{
			GameManager.Instance.GoToInventory = false;
			_gotoInventory = false;
			InventoryController.Instance.DirectBackToLevelSelect = true;
			DoGoToInventory();
			// An inventory request that arrives during the UI tutorial also starts the tutorial
			// lock-down.
			if (TutorialManager.Instance.IsTutorialUI)
			{
				BeginTutorialUI();
 
			}	
		}
		else if (_gotoStore)
		{
			GameManager.Instance.GoToStore = false;
			_gotoStore = false;
			DoGoToStore();
			
			// After a store request, at most one recommendation popup is offered, in this order:
			// an armor piece if some armor type needs improving, otherwise HP potions below the
			// recommend line, otherwise rage potions below theirs.
			if (GameManager.Instance.NeedTryShowFailRecommendInStore)
			{
				GameManager.Instance.NeedTryShowFailRecommendInStore = false;
				
				string stageId = GameManager.Instance.SelectedStageId;
				
				LevelRecommendData recommendData = GameManager.Instance.GetLevelRecommendData(stageId);
				
				int my_hp_potion_count = GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount((int)ItemData.DrugType.HPPotion);
				int my_rage_potion_count = GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount((int)ItemData.DrugType.RagePotion);		
				
				// EW_EQUIP_TYPE.MAX means no armor type needs improving, so the potion checks run
				// instead.
				EW_EQUIP_TYPE type = GameManager.Instance.PlayerProfile.GetArmorTypeNeedImproveMost(recommendData._armorScore);
				
				if (type != EW_EQUIP_TYPE.MAX)
				{
					StoreData storeData = null;
				
					// Each armor type maps to its own recommended store id in LevelRecommendData.
					// Types not listed leave storeData null.
					switch (type)
					{
					case EW_EQUIP_TYPE.ARM:
						storeData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorArm);
						break;
					case EW_EQUIP_TYPE.BREAST:
						storeData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorBreast);
						break;
					case EW_EQUIP_TYPE.HELM:
						storeData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorHead);
						break;
					case EW_EQUIP_TYPE.LEG:
						storeData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorLeg);
						break;
					case EW_EQUIP_TYPE.SHOUDER:
						storeData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorShoulder);
						break;
					}
				
					// If the lookup returns null, no popup appears, and the potion branches are
					// skipped because they are else-if branches.
					if (storeData != null)
					{
						// Cancel calls ClosePopup and the buy button calls
						// BuyAndEquipLevelRecommendArmor, both by name on this object.
						ButtonConfig btnLater = new ButtonConfig();
						btnLater.script = this;
						//this is equal to cancel
						btnLater._method = "ClosePopup";
						btnLater._text = LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE");
						ButtonConfig btnBuyAndEquip = new ButtonConfig();
						btnBuyAndEquip.script = this;
						btnBuyAndEquip._method = "BuyAndEquipLevelRecommendArmor";
						btnBuyAndEquip._text = LanguageTextManager.GetString("IDS_BUTTON_BUY_EQUIP");
						PopupManager.Instance.ShowLevelRecommendArmor(null, btnLater, btnBuyAndEquip, storeData);
					}
				}
				else if (my_hp_potion_count < GameManager.Instance.LateGameConst.hpPotionRecommendLine)
				{
					ButtonConfig btnLater = new ButtonConfig();
					btnLater.script = this;
					btnLater._method = "ClosePopup";
					btnLater._text = LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE");
					ButtonConfig btnBuy = new ButtonConfig();
					btnBuy.script = this;
					btnBuy._method = "BuyRecommendHpPotion";
					btnBuy._text = LanguageTextManager.GetString("IDS_BUTTON_BUY");	
					string storeId = GameManager.Instance.LateGameConst.hpRecommendStoreId;
					StoreData storeData = StoreDataManager.Instance.GetStoreData(storeId);
					PopupManager.Instance.ShowLevelRecommendHpPotion(null, btnLater, btnBuy, storeData);	
				}
				else if (my_rage_potion_count < GameManager.Instance.LateGameConst.ragePotionRecommendLine)
				{
					ButtonConfig btnLater = new ButtonConfig();
					btnLater.script = this;
					btnLater._method = "ClosePopup";
					btnLater._text = LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE");
					ButtonConfig btnBuy = new ButtonConfig();
					btnBuy.script = this;
					btnBuy._method = "BuyRecommendRagePotion";
					btnBuy._text = LanguageTextManager.GetString("IDS_BUTTON_BUY");		
					string storeId = GameManager.Instance.LateGameConst.rageRecommendStoreId;
					StoreData storeData = StoreDataManager.Instance.GetStoreData(storeId);
					PopupManager.Instance.ShowLevelRecommendRagePotion(null, btnLater, btnBuy, storeData);
				}								
			}		
		}
		else if (_gotoGCLobby)
		{
			GameManager.Instance.GoToGCLobby = false;
			_gotoGCLobby = false;

			GoToGCLobby();
		}
		else if (_gotoLevelSelect)
		{
			GameManager.Instance.GoToLevelSelect = false;
			_gotoLevelSelect = false;
			// When the stage is the last normal-mode stage and its endless-mode unlock message has
			// not been marked, it is marked as shown before level select opens.
			string stageId = GameManager.Instance.SelectedStageId;
			if (!GameManager.Instance.LevelManager.IsEndLessModeUnlockMessageShowed(stageId) &&
				GameManager.Instance.LevelManager.IsNormalModeLast(stageId))
			{
				GameManager.Instance.LevelManager.SetEndlessModeUnlockShowed(stageId);
			}
			GoToLevelSelect();

		}
		else if (_gotoLobby)
		{
			GameManager.Instance.GoToLobby = false;
			_gotoLobby = false;
			
			DoGoToLobby();
		}
		else if (_gotoSkill)
		{
			GameManager.Instance.GoToSkill = false;
			_gotoSkill = false;
			
			GoToSkillUpgrade();
		}
		else if (_gotoTowerSelect)
		{
			GameManager.Instance.GotoTowerSelect = false;
			_gotoTowerSelect = false;
			
			GoToSinglePlay();
		}
		else if (_gotoOption)
		{
			GameManager.Instance.GoToOption = false;
			_gotoOption = false;
			
			GoToOption();
		}
		else if (_gotoDragonTitle)
		{
			GameManager.Instance.GoToDratonTitle = false;
			_gotoDragonTitle = false;
			
			GoToDragonTitle();
		}
		else if (_gotoPvpLobby)
		{
			GameManager.Instance.GoToPvpLobby = false;
			_gotoPvpLobby = false;
			
			// A PvP request opens the practice lobby or the regular lobby, depending on
			// PvPManager.IsPractice at the time it is handled.
			if (PvPManager.Instance.IsPractice)
			{
				PvPManager.Instance.EnterPracticeLobby(false);
			}
			else
			{
				PvPManager.Instance.enterPvPLobby();
			}
		}
		else if (_gotoPracticeLobby)
		{
			GameManager.Instance.GoToPracticeLobby = false;
			_gotoPracticeLobby = false;
			
			PvPManager.Instance.EnterPracticeLobby(false);
		}
		else if (_gotoPromotionIAP)
		{
			GameManager.Instance.GoToPromotionIAP = false;
			_gotoPromotionIAP = false;

			GoToPromotionIAP();
		}
		
		// Any non-default invite state is reset first, so each invite starts the coroutine only
		// once.
		if (GameManager.Instance.GCInviteState != (int)GCDataPasser.GCInviteState_t.GCInviteDefault)
		{
			GameManager.Instance.GCInviteState = (int)GCDataPasser.GCInviteState_t.GCInviteDefault;
			StartCoroutine(DelayHandleGCInvite(2f));
		}
	} // End of Update
	
	/// <summary>
	/// Called by name from the popup buttons built in this class.
	/// </summary>
	public void ClosePopup()
	{
		PopupManager.Instance.Close();
	}
	
	/// <summary>
	/// Reads the store entry again from LateGameConst instead of from the popup. Only the first
	/// item of that entry is used.
	/// </summary>
	public void BuyRecommendRagePotion()
	{
		string rageStoreId = GameManager.Instance.LateGameConst.rageRecommendStoreId;
		StoreData storeData = StoreDataManager.Instance.GetStoreData(rageStoreId);
		ItemData itemData = GameManager.Instance.ItemDatabase[storeData.Items[0].ItemID];
		Cost buyCost = UiUtils.GetStoreItemBuyCost(storeData);
		// TryApplyCost charges the player only on success. On success, Items[0].Count units are
		// added and the store's owned counts are refreshed.
		if (GameManager.Instance.PlayerProfile.TryApplyCost(buyCost, "Buy Recommended Rage Potion", "DEBIT_IN_APP_PURCHASE", "Buy Recommended Rage Potion"))
		{
			ItemInfo iteminfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
			GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, iteminfo, storeData.Items[0].Count);
			
			string message = LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL");
			string btnString = LanguageTextManager.GetString("IDS_BUTTON_OK");
			PopupManager.Instance.ShowGeneralPopup(message, btnString, this, "ClosePopup");
			StoreUIController.Instance.RefreshOwnCount();
			
			// The hard-currency amount is cast to int for tracking.
			PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_RECOMMEND," ",
				PluginManager.HcConsumeType2.popup, PluginManager.HcConsumeType3.rage,(int)buyCost.HardCurrency);
		}
		else
		{
			SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
			// On failure, the hard-currency popup is shown if the cost has any hard currency, and
			// the soft-currency popup otherwise.
			if (buyCost.HardCurrency > 0)
			{
				PopupManager.Instance.ShowHcNotEnough();
			}
			else
			{
				PopupManager.Instance.ShowScNotEnough();
			}
		}
	}
	
	public void BuyRecommendHpPotion()
	{
		int my_hp_potion_count = GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount((int)ItemData.DrugType.HPPotion);
		int need_hp_potion_count = GameManager.Instance.LateGameConst.hpPotionRecommendLine - my_hp_potion_count;
		int currentPlayerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
		int priceofUsedItem = PotionManager.Instance.GetHpPotionPrice(currentPlayerLevel);
		int totalNeededPrice = need_hp_potion_count * priceofUsedItem;		
		int currentSoftCurrency = GameManager.Instance.PlayerProfile.CurrentSoftCurrency;	
		
		// The comparison is strictly greater than, so holding exactly 120 shows the not-enough
		// popup.
		if (currentSoftCurrency > totalNeededPrice)
		{
			string hpRecommendStoreId = GameManager.Instance.LateGameConst.hpRecommendStoreId;
			StoreData store_data = StoreDataManager.Instance.GetStoreData(hpRecommendStoreId);
			ItemData item_data = GameManager.Instance.ItemDatabase[store_data.Items[0].ItemID];
			ItemInfo item_info = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
			// Adds the shortfall count, not the store entry's item count.
			GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(item_data, item_info, need_hp_potion_count);
			string message = LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL");
			string btnString = LanguageTextManager.GetString("IDS_BUTTON_OK");
			PopupManager.Instance.ShowGeneralPopup(message, btnString, this, "ClosePopup");
			StoreUIController.Instance.RefreshOwnCount();
			
			string stage_id = GameManager.Instance.SelectedStageId;
			FlurryManager.Instance.SendEvent_BuyRecommendHpPotionInPopup(stage_id, currentPlayerLevel);
		}
		else
		{
			PopupManager.Instance.ShowScNotEnough();
		}
	}
	
	/// <summary>
	/// Runs the same armor-type selection again against the current profile, so the piece bought
	/// matches the one offered as long as the profile has not changed.
	/// </summary>
	public void BuyAndEquipLevelRecommendArmor()
	{
		string stageId = GameManager.Instance.SelectedStageId;
		LevelRecommendData recommendData = GameManager.Instance.GetLevelRecommendData(stageId);				
		EW_EQUIP_TYPE type = GameManager.Instance.PlayerProfile.GetArmorTypeNeedImproveMost(recommendData._armorScore);	
		StoreData storeData = null;
		
		switch (type)
		{
		case EW_EQUIP_TYPE.ARM:
			storeData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorArm);
			break;
		case EW_EQUIP_TYPE.BREAST:
			storeData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorBreast);
			break;
		case EW_EQUIP_TYPE.HELM:
			storeData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorHead);
			break;
		case EW_EQUIP_TYPE.LEG:
			storeData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorLeg);
			break;
		case EW_EQUIP_TYPE.SHOUDER:
			storeData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorShoulder);
			break;
		}		
		
		// The display name is included in the description strings passed with the charge.
		if (GameManager.Instance.PlayerProfile.TryApplyCost(storeData.BuyCost, "EquipRecommendArmor " + storeData._displayName, 
			"DEBIT_IN_APP_PURCHASE", "EquipRecommendArmor " + storeData._displayName))
		{
			SoundManager.Instance.PlaySoundEffect("ui_equip");
				
			ItemData item_data = GameManager.Instance.ItemDatabase[storeData._items[0].ItemID];
			ItemInfo item_info = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
						
			EquipAttList attList = UiUtils.GetAttList(item_data);
			// One copy is added, with attributes taken from UiUtils.GetAttList.
			GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(item_data, item_info, attList, 1);			
			
			if (item_data != null)
			{
				// Weapons and armor are both equipped into their slots. Any other item type is
				// added to the inventory but not equipped.
				ItemData.ItemType itemType = ItemData.GetItemType(item_data);			
				// decide to which slot to equip it
				if (itemType == ItemData.ItemType.Weapon)
				{
					GameManager.Instance.PlayerProfile.EquipItem(item_data, item_info);	
				}
				else if (itemType == ItemData.ItemType.Armor)
				{
					GameManager.Instance.PlayerProfile.EquipItem(item_data, item_info);
				}
				
				SoundManager.Instance.PlaySoundEffect("ui_equip");				
			}
		
			// The player preview and the store values are refreshed so the new gear shows at once.
			PlayerSimple.Instance.UpdateEquips();
			StoreUIController.Instance.RefreshBasicValue();			
			
			string message = LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL");
			string btnString = LanguageTextManager.GetString("IDS_BUTTON_OK");
			PopupManager.Instance.ShowGeneralPopup(message, btnString, this, "ClosePopup");
			PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_RECOMMEND,item_data._nameId,
				PluginManager.HcConsumeType2.popup, PluginManager.HcConsumeType3.armor,(int)storeData.BuyCost.HardCurrency);
		}
		else
		{
			SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
			if (storeData.BuyCost.HardCurrency > 0)
			{
				PopupManager.Instance.ShowHcNotEnough();
			}
			else
			{
				PopupManager.Instance.ShowScNotEnough();
			}
		}			
	}
	
	/// <summary>
	/// Switches to multiplayer with the invite connection mode at once. After the wait it only
	/// writes a log line.
	/// </summary>
	private IEnumerator DelayHandleGCInvite(float time)
	{		
		GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;	
		NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE;
		yield return new WaitForSeconds(time);
		Debug.Log("DelayHandleGCInvite:" + time);
	}

	/// <summary>
	/// Both GoToPanel overloads skip the call when there is no panel manager, unlike the direct
	/// _panelManager calls elsewhere.
	/// </summary>
	private void GoToPanel(string name)
	{
		if (null != _panelManager)
		{
			_panelManager.BringIn(name);
		}
	}	
	
	private void GoToPanel(int index)
	{
		if (null != _panelManager)
		{
			_panelManager.BringIn(index);
		}
	}
	
	
	/// <summary>
	/// No screen flag is set here, so Escape falls through to later branches while this panel is
	/// up.
	/// </summary>
	public void GoToBlackSmith()
	{
		_panelManager.Dismiss();
		_panelManager.BringIn("BlackSmithPanel");
		
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
	}
	
	/// <summary>
	/// The flag routes Escape to the mystery-box branch. The pad control is handed over before the
	/// panel is brought in.
	/// </summary>
	public void GoToMBox()
	{
		isShowingMysteryBox = true;
		SoundManager.Instance.PlaySoundEffect("ui_inventory_open");
		HomeStatesBarController.Instance.Show(true);
		
		_panelManager.Dismiss();
		IGMPadCtrlManager.Instance.CurPadCtrl = MBoxUIController.Instance.handCtrl;
		
		_panelManager.BringIn("MBoxPanel");
		MBoxUIController.Instance.show();
		
		EnableTab(false);
	}

    /// <summary>
    /// True only when none of these ten flags is set. Flags such as compare, room or pack details
    /// are not checked.
    /// </summary>
    public bool IsAtMainMenu
    {
        get{
            return (!isShowingAnyPopUp
                    && !isShowingStore
                    && !isShowingInventory
                    && !isShowingSkills
                    && !isShowingQuest
                    && !isShowingStageSelect
                    && !isShowingTowerSelect
                    && !isShowingMultiplayLobby
                    && !isShowingOptions
                    && !isShowingMysteryBox);
        }
    }

	/// <summary>
	/// Clears exactly the ten flags that IsAtMainMenu reads, so IsAtMainMenu is true straight
	/// afterwards.
	/// </summary>
	public void GoToHome()
	{
		isShowingAnyPopUp = false;
		isShowingStore = false;
		isShowingInventory = false;
		isShowingSkills = false;
		isShowingQuest = false;
		isShowingStageSelect = false;
		isShowingTowerSelect = false;
		isShowingMultiplayLobby = false;
		isShowingOptions = false;
		isShowingMysteryBox = false;
		
		NetworkManager.Instance.IsPVPEnabled = false;
		
		if (AndroidSessionMButton.Instance)
		{
			AndroidSessionMButton.Instance.UpdateAchievements();
		}
		
		// Clears the selected tower id and marks PvP as disabled.
		GameManager.Instance.SelectedTowerId = null;
		
		// Disconnects without a disconnect message. Offline mode is switched on only if the
		// connection state already reads Disconnected.
		NetworkManager.Instance.IsShowDisconnectMsg = false;
		NetworkManager.Instance.Disconnect();
		if (PhotonNetwork.connectionState == ConnectionState.Disconnected) {
			PhotonNetwork.offlineMode = true;
		}

		HomeStatesBarController.Instance.Show(false);
		PlayerSimple.Instance.Show(true);
		StageSelectController.Instance.Show(false);
		EnableTab(false);
		
		MainMenuController.Instance.hideMultiPanel(true);
		MainMenuController.Instance.hideSinglePanel(true);
		MainMenuController.Instance.hideMissionPanel(true);
		
		// Plays the tower camera clip backwards from its end (speed -1, time set to the clip
		// length), reversing the move made in DoToStageSelect.
		_moveToTowerAnimation.clip = _moveToTowerAnimClip;
		_moveToTowerAnimation[_moveToTowerAnimClip.name].speed = -1f;
		_moveToTowerAnimation[_moveToTowerAnimClip.name].time = _moveToTowerAnimation[_moveToTowerAnimClip.name].length;
		_moveToTowerAnimation.Play();
		_panelManager.Dismiss();
		
		IGMPadCtrlManager.Instance.CurPadCtrl = MainMenuController.Instance.handCtrl;
		_panelManager.BringIn("HomePanel");
		SoundManager.Instance.PlaySoundEffect("ui_button_back");
		
		// Resets the game mode to single play and the connection mode to plain Photon.
		GameManager.Instance.SelectedGameMode = GameManager.GameMode.SinglePlay;
		NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
		
		PluginManager.Instance.ShowAd(false);
		
		// Each return home also re-runs the points, daily bonus and mission checks and the main
		// menu tips.
		AAds.Tapjoy.GetPoints();
		AAds.Tapjoy.ClearPoints();
		
		DailyBonusManager.Instance.CheckDailyBonus();
		
		MissionManager.Instance.CheckMission();
		
		MainMenuController.Instance.CheckPvpPromoState();
		MainMenuController.Instance.CheckQuestTipState();
		MainMenuController.Instance.CheckMBoxHintState();
		MainMenuController.Instance.CheckNewSkillTip();
		MainMenuController.Instance.CheckICloudButton();
		MainMenuController.Instance.CheckDailyQuest();
		
		PvPManager.Instance.IsUsingGameCenter = false;
	}
		
	/// <summary>
	/// A lighter return home. It does not clear the screen flags, the tower id, the connection mode
	/// or the disconnect-message flag, and it does not run the daily, mission or tip checks. The
	/// camera move is optional.
	/// </summary>
	public void GoToHome(bool needPlayCameraAni)
	{
		NetworkManager.Instance.Disconnect();
		if (PhotonNetwork.connectionState == ConnectionState.Disconnected) {
			PhotonNetwork.offlineMode = true;
		}
		
		HomeStatesBarController.Instance.Show(false);
		PlayerSimple.Instance.Show(true);
		StageSelectController.Instance.Show(false);
		
		if (needPlayCameraAni)
		{
			_moveToTowerAnimation.clip = _moveToTowerAnimClip;
			_moveToTowerAnimation[_moveToTowerAnimClip.name].speed = -1f;
			_moveToTowerAnimation[_moveToTowerAnimClip.name].time = _moveToTowerAnimation[_moveToTowerAnimClip.name].length;
			_moveToTowerAnimation.Play();
		}
		
		_panelManager.Dismiss();
		
		IGMPadCtrlManager.Instance.CurPadCtrl = MainMenuController.Instance.handCtrl;
		_panelManager.BringIn("HomePanel");
		SoundManager.Instance.PlaySoundEffect("ui_button_back");
		
		GameManager.Instance.SelectedGameMode = GameManager.GameMode.SinglePlay;
			
		PluginManager.Instance.ShowAd(false);
		
		AAds.Tapjoy.GetPoints();
		AAds.Tapjoy.ClearPoints();
		
		if (AndroidSessionMButton.Instance)
		{
			AndroidSessionMButton.Instance.UpdateAchievements();
		}
		
		PvPManager.Instance.IsUsingGameCenter = false;
	}

	/// <summary>
	/// Clears the equipment-upgrade flag and sets the inventory flag, so Escape treats the
	/// inventory as the current screen.
	/// </summary>
	public void DoGoToInventory()
	{
		isShowingEquipmentUpgrade = false;
		isShowingInventory = true;

		if(AJavaTools.Properties.GetBuildType() == "amazon")
		{
			// The Screen.width / 1.7 result is truncated to an int for the banner position.
			AAds.Amazon.Show((int)(Screen.width / 1.7), 0, 81);
		}
		
		SoundManager.Instance.PlaySoundEffect("ui_inventory_tab");
		HomeStatesBarController.Instance.Show(true);
		// EnableTab(true) selects the store tab, so the inventory tab is switched on right after
		// it.
		EnableTab(true);
		_inventoryTab.Value = true;
		
		InventoryFilterController.Instance.HideFilter();

		// Markers are reset only on a later visit with no new items flagged. For example, the
		// first visit keeps them, and a later visit with IsThereNewInInventory true keeps them
		// too. Both flags are then cleared.
		if(!_firstGotoInventory && !IsThereNewInInventory)
		{
			InventoryController.Instance.ResetNewInfo();
		}
		IsThereNewInInventory = false;
		_firstGotoInventory = false;
		InventoryController.Instance.SetupList();
		InventoryController.Instance.SetupMoreGamesButton();
		
		_panelManager.Dismiss();
		
		IGMPadCtrlManager.Instance.CurPadCtrl = InventoryController.Instance.handCtrl;
		InventoryController.Instance.SetBtnLinks();
		_panelManager.BringIn("InventoryPanel");

		// During the UI tutorial, ads are hidden and the Gangnam popup check is skipped.
		if (TutorialManager.Instance.IsTutorialUI)
		{
			PluginManager.Instance.ShowAd(false);
		}
		else
		{
			
			CheckGangnamPopup();
			
			PluginManager.Instance.ShowAd(true);
			PluginManager.Instance.ShowPlayHaven("inventory_open");
		}
	}
	
	/// <summary>
	/// If the UI tutorial is not finished, it starts here and the mystery-box button is hidden.
	/// Otherwise the button is shown.
	/// </summary>
	public void GoToInventory()
	{
		DoGoToInventory();
		
		if (!TutorialManager.Instance.IsTutorialUIFInish)
		{
			TutorialManager.Instance.IsTutorialUI = true;
			BeginTutorialUI();
			InventoryController.Instance.hideMboxButton(true);
		}
		else
		{
			InventoryController.Instance.hideMboxButton(false);
		}
	}
	
	/// <summary>
	/// Sets no flag and hands over no pad control.
	/// </summary>
	public void GoToWeaponUpgrade()
	{
		PluginManager.Instance.ShowAd(false);
		EnableTab(false);
		
		_panelManager.Dismiss();
		_panelManager.BringIn("WeaponUpgradePanel");
	}
	
	public void GoToEquipmentUpgradeSuccess()
	{
		PluginManager.Instance.ShowAd(false);
		_panelManager.Dismiss();
		
		IGMPadCtrlManager.Instance.CurPadCtrl = EquipmentUpgradeSuccessUIController.Instance.handCtrl;
		_panelManager.BringIn("UpgradeSuccessPanel");
		// During the tutorial, this screen moves it on to its upgrade-success step.
		if (TutorialManager.Instance.IsTutorialUI)
		{
			TutorialManager.Instance.EnterTutorialUI("show_upgrade_success_80");
		}
	}
	public void GoToWeaponDeconstruct()
	{
		_panelManager.Dismiss();
		_panelManager.BringIn("DeconstructPanel");
	}
	
	public void GoToEquipmentUpgrade()
	{
		// The flag makes Escape return to the inventory. In the tutorial, the upgrade buttons are
		// disabled before the panel appears.
		isShowingEquipmentUpgrade = true;
		
		PluginManager.Instance.ShowAd(false);
		EnableTab(false);
		
		_panelManager.Dismiss();
		
		IGMPadCtrlManager.Instance.CurPadCtrl = EquipmentUpgradeController.Instance.handCtrl;
		if (TutorialManager.Instance.IsTutorialUI)
		{
			EquipmentUpgradeController.Instance.TutorialDisableButton();
		}

		_panelManager.BringIn("EquipmentUpgradePanel");
	}
	
	/// <summary>
	/// Starts combat as a single-player client on the first level in the table. The network flags
	/// are set only when a NetworkManager exists, but the stage and state change happen anyway.
	/// </summary>
	public void GoToFight()
	{
		if (GameManager.Instance)
		{			
			if (NetworkManager.Instance)
			{
				GameManager.Instance.IsSinglePlayer = true;
				NetworkManager.Instance._isServer = false;
			}
			
			GameManager.Instance.SelectedStageId = GameManager.Instance._levelDataBase._dataTable[0]._levelId;
			GameManager.Instance.GotoState(GameManager.State.COMBAT);
		}
	}
	
	/// <summary>
	/// The same as GoToFight, but with the second level in the table (index 1).
	/// </summary>
	public void GoToFightStage2()
	{
		if (GameManager.Instance)
		{			
			if (NetworkManager.Instance)
			{
				GameManager.Instance.IsSinglePlayer = true;
				NetworkManager.Instance._isServer = false;
			}
			
			GameManager.Instance.SelectedStageId = GameManager.Instance._levelDataBase._dataTable[1]._levelId;
			GameManager.Instance.GotoState(GameManager.State.COMBAT);
		}
	}
	
	/// <summary>
	/// Resets the VALMELOR manager only when it is in use and an instance exists, then opens the
	/// tower view.
	/// </summary>
	public void GoToSinglePlay()
	{
		GameManager.Instance.SelectedGameMode = GameManager.GameMode.SinglePlay;
		
		if (VALMELORNetworkManager.UsingVALMELOR && VALMELORNetworkManager.Instance)
		{
			VALMELORNetworkManager.Instance.Reset();
		}
		
		GoToStageSelect();
	}
	
	/// <summary>
	/// When bundles are enabled, a version check runs first and CheckDownloadFinish continues into
	/// the lobby. Otherwise the lobby opens directly.
	/// </summary>
	public void gotoPvPLobby()
	{
		PvPManager.Instance.IsPractice = false;
		
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");

		GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay; // 화면에서 선택만 가능하고 이후 게임 진행은 pvp 이지만 photon pvp place 화면 위해..

		if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled && !_dontChcekForceUpdate)
		{
			ShowWaitingCheck();
		}
		else
		{
			DoGotoPVPLobby();
		}
	}
	
	/// <summary>
	/// Steps run in order and can stop early: the server region must be chosen, the stored address
	/// is applied, the data must be valid, and only then does Photon go online and connect if it is
	/// not connected.
	/// </summary>
	public void DoGotoPVPLobby()
	{
		NetworkManager.Instance.TestConnection();
		
		PluginManager.Instance.ShowAd(false);
		NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
		
		if (!GameManager.Instance.PlayerProfile.ServerAreaHaveSelected)
		{
			DoGoToServerSelect();	// Select Server Location First
			return;
		}
		
		PhotonNetwork.PhotonServerSettings.ServerAddress = NetworkManager.Instance.GetStoragedServerAddress();
		
		if (!GameManager.Instance.IsAllDataValid)
		{
		NetworkManager.Instance.PopUpErrorMessage(LanguageTextManager.GetString("IDS_DATA_INVALID_POPUP"),
			LanguageTextManager.GetString("IDS_BUTTON_CLOSE"), "OnHandleDisconnected");
			return;
		}

		NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
		
		NetworkManager.Instance.IsShowDisconnectMsg = true;
		PhotonNetwork.offlineMode = false;
		GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
		
		if (!PhotonNetwork.connected)
		{
			NetworkManager.Instance.ConnectToPhotonCloudServer();
		}
		
		HomeStatesBarController.Instance.Show(false);
		PlayerSimple.Instance.Show(true);
		EnableTab(false);
		_panelManager.Dismiss();

		PvPUIController.Instance.show();
	}
	
	/// <summary>
	/// Marks the session as practice and resets VALMELOR before the same optional version check.
	/// </summary>
	public void GotoPVPLobbyPractice(bool isPopup)
	{
		Logger.log (LOG_TYPE.Normal, "GotoPVPLobbyPractice(" + isPopup + ")");
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");

		PvPManager.Instance.IsPractice = true;
		VALMELORNetworkManager.Instance.Reset();
		
		if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled && !_dontChcekForceUpdate)
		{
			ShowWaitingCheck();
		}
		else
		{
			DoToPVPLobbyPractice(isPopup);
		}
	}
	
	/// <summary>
	/// With VALMELOR, the Photon setup and server selection are skipped; the shared steps below still
	/// switch Photon to online and connect if needed.
	/// </summary>
	public void DoToPVPLobbyPractice(bool isPopup)
	{
		// Without VALMELOR, an unchosen server region stops the method at server select, before
		// any of the shared steps run.
		if (!VALMELORNetworkManager.UsingVALMELOR)
		{	
			NetworkManager.Instance.TestConnection();
			
			PluginManager.Instance.ShowAd(false);
			
			if (!VALMELORNetworkManager.UsingVALMELOR && !GameManager.Instance.PlayerProfile.ServerAreaHaveSelected)
			{
				DoGoToServerSelect();	// Select Server Location First
				return;
			}
			
			PhotonNetwork.PhotonServerSettings.ServerAddress = NetworkManager.Instance.GetStoragedServerAddress();
	
			PhotonNetwork.offlineMode = false;
			
			if (!PhotonNetwork.connected)
			{
				NetworkManager.Instance.ConnectToPhotonCloudServer();
			}	
		}

		NetworkManager.Instance.IsShowDisconnectMsg = true;
		PhotonNetwork.offlineMode = false;
		
		GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
		
		// Unlike DoGotoPVPLobby, this data check runs after Photon has already been switched
		// online.
		if (!GameManager.Instance.IsAllDataValid)
		{
		NetworkManager.Instance.PopUpErrorMessage(LanguageTextManager.GetString("IDS_DATA_INVALID_POPUP"),
			LanguageTextManager.GetString("IDS_BUTTON_CLOSE"), "OnHandleDisconnected");
			return;
		}
				
		if (!PhotonNetwork.connected)
		{
			NetworkManager.Instance.ConnectToPhotonCloudServer();
		}	
		
		NetworkManager.Instance.IsShowDisconnectMsg = true;
		
		GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
		
		HomeStatesBarController.Instance.Show(false);
		PlayerSimple.Instance.Show(true);
		EnableTab(false);
		_panelManager.Dismiss();
		
		// Hides every scene before the practice UI is shown, as a popup or not as isPopup says.
		SceneManager._instance.HideAll();
		PvPUIController.Instance.showPractice(isPopup);
	}
	
	/// <summary>
	/// Sets the tower-select flag, because DoToStageSelect opens the tower view.
	/// </summary>
	public void GoToStageSelect()
	{
		isShowingTowerSelect = true;
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		DoToStageSelect();
	}
	
	/// <summary>
	/// Shows the tower view and moves the camera towards it. In multiplayer, DoGoToLobby also calls
	/// this once Photon is connected.
	/// </summary>
	public void DoToStageSelect()
	{
		PluginManager.Instance.ShowAd(false);
		
		HomeStatesBarController.Instance.Show(false);
		EnableTab(false);
		StageSelectController.Instance.Show(true);

		_panelManager.Dismiss();
		IGMPadCtrlManager.Instance.CurPadCtrl = StageSelectController.Instance.handCtrl;
		_panelManager.BringIn("StageSelect");

		PlayerSimple.Instance.Show(true);
		
		// Looks up "CameraAnchors/towerSelection" by path, so that object must exist in the scene
		// with a TowerViewAnimation.
		GameObject towerSelection = GameObject.Find("CameraAnchors/towerSelection");
		TowerViewAnimation animHandler = towerSelection.GetComponent<TowerViewAnimation>();
		animHandler.ResetPosition();
		
		_moveToTowerAnimation.clip = _moveToTowerAnimClip;
		// Plays forward at _moveToTowerAnimSpeed. GoToHome plays the same clip at -1 to go back.
		_moveToTowerAnimation[_moveToTowerAnimClip.name].speed = _moveToTowerAnimSpeed;
		_moveToTowerAnimation.Play();
		
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		
		if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay)
		{
			IntentionManager.Instance.NetState = IntentionManager.NetworkState.inLevelSelect;
		}
	}
		
	/// <summary>
	/// Starts combat on the first level in the table, as the multiplayer host.
	/// </summary>
	public void GoToHost()
	{
		PluginManager.Instance.ShowAd(false);
		
		if (GameManager.Instance)
		{
			if (NetworkManager.Instance)
			{
				GameManager.Instance.IsSinglePlayer = false;
				NetworkManager.Instance._isServer = true;
			}
			
			GameManager.Instance.SelectedStageId = GameManager.Instance._levelDataBase._dataTable[0]._levelId;
			GameManager.Instance.GotoState(GameManager.State.COMBAT);
		}
	}
	
	/// <summary>
	/// Sets the store flag and builds the store screen. A mystery box or PvP UI still open on top
	/// is hidden after the store panel is brought in.
	/// </summary>
	public void DoGoToStore()
	{
		isShowingStore = true;
		if (TutorialManager.Instance.IsTutorialUIFInish)
		{
			if(AJavaTools.Properties.GetBuildType() == "amazon")
			{
				AAds.Amazon.Show((int)(Screen.width / 1.7), 0, 81);
			}
		}
		
		SoundManager.Instance.PlaySoundEffect("ui_inventory_tab");
		HomeStatesBarController.Instance.Show(true);
		
		StoreUIController.Instance.HideFilter();
		StoreUIController.Instance.SetupMoreGamesButton();
		
		EnableTab(true);
		_panelManager.Dismiss();
		StoreUIController.Instance.SetBtnLinks();
		IGMPadCtrlManager.Instance.CurPadCtrl = StoreUIController.Instance.handCtrl;
		_panelManager.BringIn("StorePanel");
		
		if (MBoxUIController.Instance != null && MBoxUIController.Instance.isShow())
		{
			MBoxUIController.Instance.hide();
		}
		
		if (PvPUIController.Instance != null && PvPUIController.Instance.IsShowing)
		{
			PvPUIController.Instance.hide(false);
		}

		if (TutorialManager.Instance.IsTutorialUI)
		{
			PluginManager.Instance.ShowAd(false);
		}
		else
		{
			// A one-time IAP recommendation takes precedence. The Gangnam check runs only when
			// that recommendation is not shown.
			if(!IAPManager.Instance.TryShowIapOneTimeRecommend())
			{
				CheckGangnamPopup();
			}
			
			PluginManager.Instance.ShowAd(true);
		}
		
		if(TutorialManager.Instance.IsTutorialUIFInish)
		{
			PluginManager.Instance.ShowPlayHaven(PluginManager.Instance._PlayHavenPlacementStoreLaunch);
		}
	}
	
	/// <summary>
	/// While the UI tutorial is unfinished, the store button opens the inventory and starts the
	/// tutorial there.
	/// </summary>
	public void GoToStore()
	{
		if (!TutorialManager.Instance.IsTutorialUIFInish)
		{
			TutorialManager.Instance.IsTutorialUI = true;
			BeginTutorialUI();
			DoGoToInventory();
			StoreUIController.Instance.hideMboxButton(true);
		}
		else
		{
			StoreUIController.Instance.hideMboxButton(false);
			DoGoToStore();
		}
	}
	
	public void GoToSkillUpgrade()
	{
		isShowingSkills = true;
		
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		
		PluginManager.Instance.ShowAd(false);		
		HomeStatesBarController.Instance.Show(true);
		
		_panelManager.Dismiss();
		IGMPadCtrlManager.Instance.CurPadCtrl = SkillUpgradeController.Instance.handCtrl;
		_panelManager.BringIn("SkillUpgradePanel");
	}

	/// <summary>
	/// The unbind button is enabled and the user id shown only after the player has entered PvP.
	/// Otherwise the id text is set to an empty string.
	/// </summary>
	public void GoToOption()
	{
		isShowingOptions = true;
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		
		HomeStatesBarController.Instance.Show(false);

		_panelManager.Dismiss();
		OptionsController.Instance.EnableSound();
		OptionsController.Instance.SetupMoreGamesButton();
		IGMPadCtrlManager.Instance.CurPadCtrl = OptionsController.Instance.handCtrl;
		_panelManager.BringIn("Options");
		
		OptionsController.Instance._unbindBtn.controlIsEnabled = PvPManager.Instance.HasEnterPvP;
		OptionsController.Instance._uidText.Hide(!PvPManager.Instance.HasEnterPvP);
		if (PvPManager.Instance.HasEnterPvP)
		{
			OptionsController.Instance._uid.Text = PvPManager.Instance.UserID;
		}
		else
		{
			OptionsController.Instance._uid.Text = string.Empty;
		}
	}

	/// <summary>
	/// Opens the options panel in its iCloud mode and hands the pad control to the options screen's
	/// previous control.
	/// </summary>
	public void GoToICloud()
	{
		isShowingOptions = true;
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		
		HomeStatesBarController.Instance.Show(false);

		_panelManager.Dismiss();
		IGMPadCtrlManager.Instance.CurPadCtrl = OptionsController.Instance.handCtrl._prevHandCtrl;
		OptionsController.Instance.EnableICloud();
		_panelManager.BringIn("Options");
	}
	
	/// <summary>
	/// The lock-down runs after 0.1 s, so the controllers are reached one short wait later.
	/// </summary>
	private void BeginTutorialUI()
	{
		StartCoroutine(BeginTutorialDelay( 0.1f)); 
	}
	
	private IEnumerator BeginTutorialDelay(float time)
	{
		yield return new WaitForSeconds(time);
		
		// Saving is turned off for the rest of the tutorial. Each lock below is undone by
		// FinishTutorial.
		GameManager.Instance.DontSave = true;
		InventoryController.Instance.EnterTutorialUpgrade();
		HomeStatesBarController.Instance.DisableBuyButton();
		InventoryController.Instance.TutorialLockScroll();
		
		StoreUIController.Instance.BeginTutorial();
		
		EquipmentUpgradeController.Instance.TutorialDisableButton();
		
		_storeTab.controlIsEnabled = false;
		_inventoryTab.controlIsEnabled = false;
		
		_inventoryBack.controlIsEnabled = false;
		_storeBack.controlIsEnabled = false;
		_upgradeBack.controlIsEnabled = false;
	}
	
	/// <summary>
	/// Reverses every lock set by BeginTutorialDelay, marks the UI tutorial finished, and reports
	/// completion.
	/// </summary>
	public void FinishTutorial()
	{
		GameManager.Instance.DontSave = false;
		
		TutorialManager.Instance.ExitTutorialUI("after_buy_110");
		TutorialManager.Instance.IsTutorialUIFInish = true;
		TutorialManager.Instance.IsTutorialUI = false;
		
		
		HomeStatesBarController.Instance.EnableBuyButton();
		InventoryController.Instance.TutorialUnlockScroll();
		StoreUIController.Instance.FinishTutorial();
		
		EquipmentUpgradeController.Instance.TutorialEnableButton();
		
		_storeTab.controlIsEnabled = true;
		_inventoryTab.controlIsEnabled = true;
		_storeBack.controlIsEnabled = true;
		_inventoryBack.controlIsEnabled = true;
		_upgradeBack.controlIsEnabled = true;
		
		TutorialManager.Instance.FinishTutorialUI();

		MobileAppTracking.TrackAction("TUTORIAL_COMPLETED");
		AAds.Tapjoy.ActionComplete(AJavaTools.Properties.GetProperty("TAPJOY_PPA_TUTORIAL_COMPLETE", null));

		PluginManager.Instance.ShowPlayHaven(PluginManager.Instance._PlayHavenPlacementTutorialEnd);
	}
	
	/// <summary>
	/// Starts combat on the first level in the table, as a multiplayer client.
	/// </summary>
	public void GoToJoin()
	{
		if (GameManager.Instance)
		{			
			if (NetworkManager.Instance)
			{
				GameManager.Instance.IsSinglePlayer = false;
				NetworkManager.Instance._isServer = false;
			}
			GameManager.Instance.SelectedStageId = GameManager.Instance._levelDataBase._dataTable[0]._levelId;
			GameManager.Instance.GotoState(GameManager.State.COMBAT);
		}
	}
	
	/// <summary>
	/// Retry runs the version check again. Cancel closes the popup.
	/// </summary>
	public void ShowDownloadVersionFail()
	{
		PopupManager.Instance.Close();
		
		ButtonConfig btnRetry = new ButtonConfig();
		btnRetry._text = LanguageTextManager.GetString("IDS_MULTI_RETRY");
		btnRetry.script = this;
		btnRetry._method = "DoRetry";
		
		ButtonConfig btnClose = new ButtonConfig();
		btnClose._text = LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE");
		btnClose.script = this;
		btnClose._method = "DoCancel";
		
		PopupManager.Instance.ShowPopup(
			string.Empty,
			LanguageTextManager.GetString("IDS_MULTI_FAILED_CONNECT_NETWORK"),
			string.Empty,
			string.Empty,
			null,
			btnRetry,
			null,
			btnClose,
			null);
	}
	
	public void DoRetry()
	{
		ShowWaitingCheck();
	}
	
	/// <summary>
	/// Goes home only in a practice session that uses Game Center with PvP enabled. In every other
	/// case the popup just closes.
	/// </summary>
	public void DoCancel()
	{
		PopupManager.Instance.Close();
		
		if (NetworkManager.Instance != null && NetworkManager.Instance.IsPVPEnabled && PvPManager.Instance != null && PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter)
		{
			GoToHome();
		}
	}
	
	public void ShowNeedUpdate()
	{
		PopupManager.Instance.Close();
		
		ButtonConfig btnYes = new ButtonConfig();
		btnYes._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
		btnYes.script = this;
		btnYes._method = "DoUpdateYes";
	
		ButtonConfig btnNo = new ButtonConfig();
		btnNo._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
		btnNo.script = this;
		btnNo._method = "DoUpdateNo";
		
		PopupManager.Instance.ShowPopup(
			string.Empty,
			LanguageTextManager.GetString("IDS_MULTI_NEW_UPDATE"),
			string.Empty,
			string.Empty,
			null,
			btnYes,
			null,
			btnNo,
			null);
	}
	
	/// <summary>
	/// Restarts the app through AppManager, which applies the new version.
	/// </summary>
	public void DoUpdateYes()
	{
		PopupManager.Instance.Close();
		
		AppManager.Instance.Restart();
	}
	
	public void DoUpdateNo()
	{
		PopupManager.Instance.Close();
	}
	
	/// <summary>
	/// The popup has no buttons, so only CheckDownloadFinish can replace it.
	/// </summary>
	public void ShowWaitingCheck()
	{
		PopupManager.Instance.Close();
		
		PopupManager.Instance.ShowPopup(
			string.Empty,
			LanguageTextManager.GetString("IDS_MULTI_CHECK_NETWORK"),
			string.Empty,
			string.Empty,
			null,
			null,
			null,
			null,
			null);
			
		AppManager.Instance.ForceDownloadVersionInfo();
		
		StartCoroutine(CheckDownloadFinish());
	}
	
	/// <summary>
	/// Polls once per frame until the download finishes, then acts once and stops. On failure it
	/// shows the retry popup, if a restart is needed it asks about updating, and otherwise it
	/// resumes the pending entry.
	/// </summary>
	IEnumerator CheckDownloadFinish()
	{
		while (true)
		{
			yield return null;
			
			if (AppManager.Instance.DownloadVersionInfoFinish)
			{
				if (AppManager.Instance.IsVersionDownloadSuccess())
				{
					if (AppManager.Instance.RestartNeeded)
					{
						ShowNeedUpdate();
					}
					else
					{
						PopupManager.Instance.Close();
						
						// In plain Photon mode, PvP disabled goes to the lobby, practice goes to
						// the practice lobby, and everything else goes to the PvP lobby. Any other
						// mode becomes Game Center host.
						if (NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE)
						{
							if (!NetworkManager.Instance.IsPVPEnabled)
							{
								DoGoToLobby();
							}
							else if (PvPManager.Instance.IsPractice)
							{
								DoToPVPLobbyPractice(true);
							}
							else
							{
								DoGotoPVPLobby();
							}
							
						}
						else
						{
							NetworkManager.Instance._isGCHost = true;
							DoToGCLobby();
						}
					}
				}
				else
				{
					ShowDownloadVersionFail();
				}
				
				yield break;
			}
		}
	}

	/// <summary>
	/// Runs the version check or enters the lobby directly, as gotoPvPLobby does.
	/// </summary>
	public void GoToLobby()
	{
		// Only the next line is conditional. Under VALMELOR, the connection mode is left as it was.
		if (!VALMELORNetworkManager.UsingVALMELOR)
		NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
		
		GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay; // 화면에서 선택만 가능하고 이후 게임 진행은 pvp 이지만 photon pvp place 화면 위해..
		
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		
		if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled && !_dontChcekForceUpdate)
		{
			ShowWaitingCheck();
		}
		else
		{
			DoGoToLobby();
		}
	}
	
	void MultiplayerErrorMessageDone()
	{
		PopupManager.Instance.Close();
	}
	
	public void DoGoToLobby()
	{
		// VALMELOR needs Play Services on the device; without it, an error is shown and the lobby flag
		// is not set.
		if (VALMELORNetworkManager.UsingVALMELOR && !Zenmetor.Plugins.ASocial.PlayGameServices.IsPlayServicesSupportedOnDevice())
		{
			ButtonConfig btnOk = new ButtonConfig();
			btnOk._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
			btnOk.script = this;
			btnOk._method = "MultiplayerErrorMessageDone";
			
			PopupManager.Instance.ShowPopup(
				string.Empty,
				LanguageTextManager.GetString("IDS_MULTIPLAYER_NOT_SUPPORTED"),
				string.Empty,
				string.Empty,
				null,
				null,
				btnOk,
				null,
				null);
				
			return;
		}
		
		// Set before the path split, so the flag is on even if the Photon path stops early.
		isShowingMultiplayLobby = true;
		AAds.Custom.Hide("goVip");
		if (VALMELORNetworkManager.UsingVALMELOR)
		{			
			GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
			
			PluginManager.Instance.ShowAd(false);
			
			HomeStatesBarController.Instance.Show(false);
			PlayerSimple.Instance.Show(true);
			EnableTab(false);
			// The VALMELOR path brings in its lobby panel by the name of its clone.
			VALMELORLobbyController.Instance.Show();
			_panelManager.Dismiss();
			_panelManager.BringIn("VALMELORLobbyPanel(Clone)");
			
			RoomController.Instance.Hide();
		}
		else
		{
		
			NetworkManager.Instance.TestConnection();
			
			PluginManager.Instance.ShowAd(false);
			
			// The Photon path chooses the server first, then applies the stored address and checks
			// the data.
			if (!GameManager.Instance.PlayerProfile.ServerAreaHaveSelected)
			{
				DoGoToServerSelect();	// Select Server Location First
				return;
			}
			
			PhotonNetwork.PhotonServerSettings.ServerAddress = NetworkManager.Instance.GetStoragedServerAddress();
	
			if (!GameManager.Instance.IsAllDataValid)
			{
			NetworkManager.Instance.PopUpErrorMessage(LanguageTextManager.GetString("IDS_DATA_INVALID_POPUP"),
				LanguageTextManager.GetString("IDS_BUTTON_CLOSE"), "OnHandleDisconnected");
				return;
			}

			NetworkManager.Instance.IsShowDisconnectMsg = true;
			PhotonNetwork.offlineMode = false;
			GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
			IntentionManager.Instance.NetState = IntentionManager.NetworkState.goingToLobby;
			
			// When not connected, this only starts the connection and does not bring in a panel.
			// When already connected, it opens the tower view.
			if (!PhotonNetwork.connected)
			{	
				NetworkManager.Instance.ConnectToPhotonCloudServer();
			}
			else
			{
				DoToStageSelect();
			}
		}
	}
	
	/// <summary>
	/// Brings in the lobby panel, records the lobby visit and a connection attempt, and sets the
	/// network state to inLobby.
	/// </summary>
	public void OnShowLobbyUI()
	{
		HomeStatesBarController.Instance.Show(false);
		PlayerSimple.Instance.Show(true);
		EnableTab(false);
		_panelManager.Dismiss();
		_panelManager.BringIn("LobbyPanel");
		RoomController.Instance.Hide();
		LobbyController.Instance.Show();
		
		PluginManager.Instance.trackMultiLobby();
		PluginManager.Instance.trackConnectToPhoton("Attempt", string.Empty);
		
		IntentionManager.Instance.NetState = IntentionManager.NetworkState.inLobby;
	}
	
	/// <summary>
	/// Game Center lobby entry. It uses the invite connection mode and marks this player as host,
	/// either directly or after the version check.
	/// </summary>
	public void GoToGCLobby()
	{
		PluginManager.Instance.trackGCLobby();
		
		NetworkManager.Instance.TestConnection();
		
		GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
		NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE;
		
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		
		if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled && !_dontChcekForceUpdate)
		{
			ShowWaitingCheck();
		}
		else
		{
			if (!GameManager.Instance.IsAllDataValid)
			{
			NetworkManager.Instance.PopUpErrorMessage(LanguageTextManager.GetString("IDS_DATA_INVALID_POPUP"),
				LanguageTextManager.GetString("IDS_BUTTON_CLOSE"), "OnHandleDisconnected");
				return;
			}
			
			NetworkManager.Instance._isGCHost = true;
			
			DoToGCLobby();
		}
	}
	
	/// <summary>
	/// Closes the version-check popup before the data check, so an invalid-data error is not left
	/// behind it.
	/// </summary>
	public void DoToGCLobby()
	{
		PopupManager.Instance.Close();
		
		if (!GameManager.Instance.IsAllDataValid)
		{
			NetworkManager.Instance.PopUpErrorMessage(LanguageTextManager.GetString("IDS_DATA_INVALID_POPUP"),
			LanguageTextManager.GetString("IDS_BUTTON_CLOSE"), "OnHandleDisconnected");
			return;
		}
		
		NetworkManager.Instance.IsShowDisconnectMsg = true;
		PhotonNetwork.offlineMode = false;
		GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
		
		OnShowGCLobbyUI();
	}
	
	public void OnShowGCLobbyUI()
	{
		HomeStatesBarController.Instance.Show(false);
		PlayerSimple.Instance.Show(true);
		EnableTab(false);
		_panelManager.Dismiss();
		_panelManager.BringIn("GameCenterLobbyPanel");
		RoomController.Instance.Hide();
		GameCenterLobbyController.Instance.Show();
	}
	
	/// <summary>
	/// Always dismisses the current panel, but brings in the server panel only when no region is
	/// chosen yet; otherwise no panel is shown.
	/// </summary>
	public void DoGoToServerSelect()
	{
		PluginManager.Instance.ShowAd(false);
		
		_panelManager.Dismiss();
		if (!GameManager.Instance.PlayerProfile.ServerAreaHaveSelected)
		{
			IGMPadCtrlManager.Instance.CurPadCtrl = ServerCfgController.instanceServerPanel.handCtrl;
			_panelManager.BringIn("ServerPanel");
			_serverCfgController.Refresh();
		}
	}
	
	public void GoToRoom()
	{
		// The flags are set on the cached Instance. In the room, Escape goes back to the lobby
		// through the room branch.
		Instance.isShowingStageSelect = false;
		Instance.isShowingMultiplayerRoom = true;
		AAds.Custom.Hide("goVip");
		
		PluginManager.Instance.ShowAd(false);
		
		RoomController.Instance.Clear();
		HomeStatesBarController.Instance.Show(false);
		PlayerSimple.Instance.Show(true);
		EnableTab(false);
		_panelManager.Dismiss();
		IGMPadCtrlManager.Instance.CurPadCtrl = RoomController.Instance.handCtrl;
		_panelManager.BringIn("RoomPanel");
		
		// The start button is hidden on entry.
		RoomController.Instance._startButton.SetActive(false);
	}
	
	/// <summary>
	/// Marks level select as shown and hides the tower view, while keeping the status bar visible.
	/// </summary>
	public void GoToLevelSelect()
	{
		isShowingStageSelect = true;
		PluginManager.Instance.ShowAd(false);
		
		HomeStatesBarController.Instance.Show(true);
		EnableTab(false);
		StageSelectController.Instance.Show(false);
		LevelSelectController.Instance.Setup();
		_panelManager.Dismiss();
		// If a popup saved the tower view's pad control, the saved control is swapped for the
		// level select one, so closing the popup restores the right screen.
		if (PopupManager.Instance.SaveControl && StageSelectController.Instance.handCtrl == PopupManager.Instance.SaveControl)
		{
			PopupManager.Instance.SaveControl = LevelSelectController.Instance.handCtrl;
		}
		else
		{
			IGMPadCtrlManager.Instance.CurPadCtrl = LevelSelectController.Instance.handCtrl;
		}

		_panelManager.BringIn("LevelSelectPanel");
		
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
	}
	
	/// <summary>
	/// Sets the quest flag, so Escape closes the mission panel.
	/// </summary>
	public void GoToQuest()
	{
		isShowingQuest = true;
		
		if (AJavaTools.Properties.GetBuildType() == "amazon")
		{
			AAds.Amazon.Show((int)(Screen.width / 1.7), 0, 81);
		}
		
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		PluginManager.Instance.ShowAd(true);
        MissionUIController.Instance.OpenMissionPanel();
		
		_panelManager.Dismiss();
		IGMPadCtrlManager.Instance.CurPadCtrl = MissionUIController.Instance.handCtrl;
		_panelManager.BringIn("MissionPanel");
	}
	
	public void GoToDragonTitle()
	{
		// This flag routes Escape to the branch that returns home and checks the dragon title tip.
		isRenownPointsShown = true;
		
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        HomeStatesBarController.Instance.Show(true);
		PluginManager.Instance.ShowAd(false);
		
		_panelManager.Dismiss();
		IGMPadCtrlManager.Instance.CurPadCtrl = DragonTitleUIController.instance.handCtrl;
		_panelManager.BringIn("DragonTitlePanel");
	}
	
	/// <summary>
	/// Brings in the promotion panel. Escape leaves it only while IAPPromotionIsShown is set.
	/// </summary>
	public void GoToPromotionIAP()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		HomeStatesBarController.Instance.Show(false);
		PluginManager.Instance.ShowAd(false);
		
		_panelManager.Dismiss();
		_panelManager.BringIn("PromotionIAPPanel");
		PromotionIAPController.Instance.Show();
	}
	
	public void RefreshInventoryCountText()
	{
		if (PromotionIAPController.Instance.IsPurchasing)
		{
			return;
		}
		
		int inventorySize = GameManager.Instance.LateGameConst.InventorySize;
		int inventoryOwn = GameManager.Instance.PlayerProfile.PlayerInventory.GetWeaponAndArmorCount();
		int yellowLine = GameManager.Instance.LateGameConst.InventoryYellowLine;
		if (inventoryOwn >= inventorySize)
		{
			_inventoryCountText.Color = _inventoryColorFull;
		}
		else if (inventoryOwn >= yellowLine)
		{
			_inventoryCountText.Color = _inventoryColorWarnning;
		}
		else
		{
			_inventoryCountText.Color = _inventoryColorSafe;
		}
		
		_inventoryCountText.Text = inventoryOwn.ToString() + "/" + inventorySize.ToString();
	}
	
	/// <summary>
	/// Showing the tabs selects the store tab and refreshes the count. Hiding them disables both
	/// tabs and empties the count text.
	/// </summary>
	public void EnableTab(bool enable)
	{
		if (enable)
		{
			_storeTab.controlIsEnabled = true;
			_storeTab.Hide(false);
			_storeTab.Value = true;
			_inventoryTab.controlIsEnabled = true;
			_inventoryTab.Hide(false);
			_inventoryTab.Value = false;
			
			RefreshInventoryCountText();
			
			// While the UI tutorial is running, the inventory tab stays visible but locked.
			if (!TutorialManager.Instance.IsTutorialUIFInish && TutorialManager.Instance.IsTutorialUI)
			{
				_inventoryTab.controlIsEnabled = false;
			}
		}
		else
		{
			_storeTab.controlIsEnabled = false;
			_storeTab.Hide(true);
			_inventoryTab.controlIsEnabled = false;
			_inventoryTab.Hide(true);
			_inventoryCountText.Text = string.Empty;
		}
	}
	
	/// <summary>
	/// Switches the flags from inventory to store and refreshes the store's links and filters.
	/// </summary>
	public void OnTabStoreTapped()
	{
		isShowingStore = true;
		isShowingInventory = false;
		SoundManager.Instance.PlaySoundEffect("ui_inventory_open");
		
		InventoryFilterController.Instance.HideFilter();
		StoreUIController.Instance.HideFilter();
		
		StoreUIController.Instance.SetBtnLinks();
    	StoreUIController.Instance.SetupMoreGamesButton();
				
		if (!TutorialManager.Instance.IsTutorialUI && !IAPManager.Instance.TryShowIapOneTimeRecommend())
		{
			CheckGangnamPopup();
		}

		// In the tutorial, tapping the store moves it to the show-store step and then locks the
		// store tab so it cannot be tapped again.
		if (TutorialManager.Instance.IsTutorialUI)
		{
			TutorialManager.Instance.ExitTutorialUI("click_store_90");
			TutorialManager.Instance.EnterTutorialUI("show_store_100");
			Instance._storeTab.controlIsEnabled = false;
        }
		
		if(TutorialManager.Instance.IsTutorialUIFInish)
		{
			PluginManager.Instance.ShowPlayHaven(PluginManager.Instance._PlayHavenPlacementStoreLaunch);
		}
	}
	
	/// <summary>
	/// Uses the same new-marker rule as DoGoToInventory, including clearing both flags afterwards.
	/// </summary>
	public void OnTabInventoryTapped()
	{
		isShowingInventory = true;
		isShowingStore = false;
        
		SoundManager.Instance.PlaySoundEffect("ui_inventory_open");
		StoreUIController.Instance.HideFilter();
       
		InventoryFilterController.Instance.HideFilter();
		InventoryController.Instance.SetBtnLinks();
	
		if(!_firstGotoInventory && !IsThereNewInInventory)
		{
			InventoryController.Instance.ResetNewInfo();
		}
		IsThereNewInInventory = false;
		_firstGotoInventory = false;
		InventoryController.Instance.SetupList();
		InventoryController.Instance.SetupMoreGamesButton();
		
		// Not gated on the tutorial here; CheckGangnamPopup itself requires both tutorials to be
		// finished.
		CheckGangnamPopup();

        PluginManager.Instance.ShowPlayHaven("inventory_open");
   }

	/// <summary>
	/// Shows the popup only when all five conditions hold: no Gangnam equipment owned, both
	/// tutorials finished, the popup not shown before, and the popup switched on. The ads are
	/// hidden first.
	/// </summary>
	public void CheckGangnamPopup()
	{
		if (!GameManager.Instance.IsOwnGangumEquipment() 
			&& TutorialManager.Instance.IsTutorialLevelFinish 
			&& TutorialManager.Instance.IsTutorialUIFInish 
			&& !GameManager.Instance.PlayerProfile.HavePopupGuangnum
			&& GameManager.Instance.LateGameConst.isGangnamPopupOn)
		{
			AAds.Custom.HideAll();
			if (AJavaTools.Properties.GetBuildType() == "amazon")
			{
				AAds.Amazon.Hide();
			}
			GangnamPopupController.Instance.Show();
		}
	}
	
	private GameObject _shopFlash;
	
	/// <summary>
	/// The one clip is played forward into the tower view and backward on the way home.
	/// </summary>
	public Animation 	_moveToTowerAnimation;
		
	public AnimationClip _moveToTowerAnimClip;
	public float _moveToTowerAnimSpeed = 1f;
	
	/// <summary>
	/// Start fills these from GameManager, and Update consumes one per frame.
	/// </summary>
	private bool _gotoInventory = false;
	private bool _gotoStore = false;
	private bool _gotoLevelSelect = false;
	private bool _gotoLobby = false;
	private bool _gotoGCLobby = false;
	private bool _gotoSkill = false;
	private bool _gotoTowerSelect = false;
	private bool _gotoOption = false;
	
	/// <summary>
	/// Public screen and popup flags. updateInput's Escape chain decides what to do from them, and
	/// the GoTo methods set or clear them.
	/// </summary>
	public bool isShowingHcNotEnough = false;
	public bool isShowingAnyPopUp = false;
	public bool isShowingStore = false;
	public bool isShowingInventory = false;
	public bool isShowingSkills = false;
	public bool isShowingQuest = false;
	public bool isShowingStageSelect = false;
	public bool isShowingTowerSelect = false;
	public bool isShowingMultiplayLobby = false;
	public bool isShowingMultiplayerRoom = false;
	public bool isShowingMatchPlayer = false;
	public bool isShowingMatchPlayerCancel = false;
	public bool isShowingOptions = false;
	public bool isShowingCompare = false;
	public bool isShowingPackDetails = false;
	public bool isShowingEquipmentUpgrade = false;
	public bool isShowingDailyBonus = false;
	public bool GangnumIsShown = false;
	public bool isRenownPointsShown = false;
    public bool isShowingIAPPackDetails = false;
	public bool isSowingLevelRecommendWeapon = false;
	public bool isShowingMysteryBox = false;
	public bool ignoreBackKey = false;
	public bool isShowingMessageClose = false;
	public bool isShowingPVP = false;
	public bool isShowingLeaderBoards = false;
	public bool isShowingRewards = false;
	public bool isShowingChallengeFriends = false;
	public bool isShowingCancel = false;
	public bool isShowingTournamentReward = false;

	/// <summary>
	/// Set by the multiplayer Escape branch when a comparison view is open, and cleared at the
	/// start of the next updateInput.
	/// </summary>
	bool waitingAFrame = false;

	/// <summary>
	/// Becomes true at the end of Start.
	/// </summary>
	public bool IsGameLoaded = false;
	public bool IAPPromotionIsShown = false;

	private bool _gotoDragonTitle = false;
	private bool _gotoPvpLobby = false;
	private bool _gotoPracticeLobby = false;
	private bool _gotoPromotionIAP = false;
	/// <summary>
	/// True until the first inventory visit, so that visit keeps its new-item markers.
	/// </summary>
	private bool _firstGotoInventory = true;
	private bool _isThereNewInInventory = false;
	
	/// <summary>
	/// When true, lobby entry skips the version check.
	/// </summary>
	private bool _dontChcekForceUpdate = false;
}
