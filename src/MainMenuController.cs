/*
 * Drives the home screen's main menu: it localizes and wires the menu buttons, slides the story,
 * battle and quest sub-panels in and out, and keeps badge icons in step with the mission, PvP,
 * promotion and profile managers. Awake caches sprites and builds the two PromotionUI groups and
 * the slide speed. Start registers those groups with PromotionManager, which OnDestroy undoes, and
 * spawns the gifting, session and (when UsingVALMELOR is set) Google Play buttons from Resources,
 * splicing them into the gamepad ButtonLink graph. Update runs a once-per-second daily countdown
 * on real time, advances any running slide, shows or hides plug-in buttons, repairs gamepad links
 * around whichever sign button is active, and syncs the IAP promotion button with its timer.
 * Buttons call back into this class by method name through scriptWithMethodToInvoke and
 * methodToInvoke.
 */
using System;
using System.Collections;
using Zenmetor.Plugins.AAds;
using Zenmetor.Plugins.ASocial;
using UnityEngine;
using Object = UnityEngine.Object;
using PlayGameServices = Zenmetor.Plugins.ASocial.PlayGameServices;
using Application = UnityEngine.Application;
using NetworkReachability = UnityEngine.NetworkReachability;
using Resources = UnityEngine.Resources;
using SystemInfo = UnityEngine.SystemInfo;
using Time = UnityEngine.Time;
using WaitForSeconds = UnityEngine.WaitForSeconds;
/// <summary>
/// Implements CountDownCallBack so TimerControllers can report expiry through onCountDownTimeUp;
/// Start connects the IAP promotion timer this way.
/// </summary>
public class MainMenuController : MonoBehaviour, CountDownCallBack 
{
	
	/// <summary>
	/// Seconds a sub-panel takes to slide from its start x to _stopTrans; Awake divides the
	/// distance by it, so it must be above zero.
	/// </summary>
	public float 						_showPanelTime = 0.5f;
	public GameObject					_btnQuestExclamationGreen;
    public GameObject                   _btnQuestExclamationYellow;
    public PackedSprite                 _iconPvpPromo;
    
    /// <summary>
    /// PackedSprite components of the two exclamation objects; CheckQuestTipState shows at most one
    /// of them at a time.
    /// </summary>
    PackedSprite                        _exclamationGreen;
    PackedSprite                        _exclamationYellow;
    /// <summary>
    /// Every entry is shown or hidden together by CheckMBoxHintState.
    /// </summary>
    public PackedSprite[]               _mBoxHint;
    public PackedSprite                 _newQuestFlag;
	public PackedSprite                 _newRewanBtnFlag;
    public PackedSprite                 _rewardQuestFlag;
    public SpriteText                   _singlePlayerText;
    public SpriteText                   _multiPlayerText;
    public SpriteText                   _shopText;
    public SpriteText                   _inventoryText;
    public SpriteText                   _skillText;
    public SpriteText                   _questText;
    public TimerController              _pvpTimer;
    public SpriteText                   _pvpTimerText;
	public SpriteText                   _missionText;
	public SpriteText                   _rewanText;
    public UIButton                     _missionBtn;
	public UIButton                     _rewanBtn;
    public SpriteBase                   _newSkillAlertIcon;
    public PackedSprite                 _gamecenterIcon;              
    public PackedSprite                 _singleGameCenterIcon;          

    /// <summary>
    /// Groups the double-XP flags and texts of both panels so PromotionManager's XP promotion can
    /// drive them as one; registered in Start and removed in OnDestroy.
    /// </summary>
    private PromotionUI                 _xpPromotion                    = null;
    /// <summary>
    /// iCloud pedding spin icon
    /// </summary>
    public UIButton                     _iCloudButton; 

    public UIStateToggleBtn _storyBtn;
    public UIStateToggleBtn _multiplayerBtn;
    public UIStateToggleBtn _questBtn;

    public UIButton                     _multiBtnLobby;
    public UIButton                     _multiBtnGameCenter;
    public UIButton                     _singleLobby;
    public UIButton                     _singleGameCenter;
    public UIButton                     _singlePlayerBtn;
    
    public PackedSprite                 _singlePlayerDoubleCoinBG;
    public PackedSprite                 _multiPlayerDoubleCoinBG;

    public PackedSprite                 _singlePlayerDoubleXpBG;
    public PackedSprite                 _multiPlayerDoubleXpBG;

    public PackedSprite                 _singlePlayerDoubleCoinFlash;
    public PackedSprite                 _multiPlayerDoubleCoinFlash;
    public PackedSprite                 _singlePlayerDoubleXpFlash;
    public PackedSprite                 _multiPlayerDoubleXpFlash;
    
    public SpriteText                   _singlePlayerDoubleCoinText;
    public SpriteText                   _multiPlayerDoubleCoinText;
    public SpriteText                   _singlePlayerDoubleXpText;
    public SpriteText                   _multiPlayerDoubleXpText;
    public SpriteText                   _pvpLvlMinNotReached;

    public UIButton                     _dragonTitleButton;
    public SpriteText                   _dragonTitleButtonText;
	public PackedSprite					_dragonTitleNewIcon;
	
	public SpriteBase                   _dailyMissionTip;
    public SpriteBase                   _dailyMissionFlash;
    public SpriteText                   _dailyMissionText;

    public Transform                    _singleTrans;
    public Transform                    _multiTrans;
    public Transform                    _missionTrans;
    public Transform                    _stopTrans;
	
    /// <summary>
    /// Whole seconds left on the daily countdown; Update decrements it and reloads it from
    /// MissionManager when it reaches zero.
    /// </summary>
    int 								_dailyCountSeconds;
    /// <summary>
    /// Fraction of the current second still to elapse; Update subtracts real time from it, and each
    /// crossing of zero takes one second off _dailyCountSeconds.
    /// </summary>
    float 								_dailyCountDownTimer = 1;
	/// <summary>
	/// Last "HH:MM" string built by convertToTimerString, exposed through getCountDownStr.
	/// </summary>
	string 								_countDownStr;
	
	GameObject gPlusPanel = null;
	bool gPlusPanelShowing = false; // This is checking whether the gPlus panel is active or not , so we can set the gamepadctrl to use that panel.
	/// <summary>
	/// The "SignInBtn" inside gPlusPanel; its text flips between sign in and sign out as the
	/// sign-in state changes.
	/// </summary>
	UIButton realSignInBtn;
	UIButton googlePlusSigInBtn;
    UIButton googlePlusSignOutBtn;

    GameObject androidGiftingGO;
    public GameObject androidSessionMGO;
	
	/// <summary>
	/// Links of the spawned buttons, kept so Update can re-point neighbours when one sign button
	/// replaces its twin. Set only when UsingVALMELOR holds and the iCloud and option links exist;
	/// otherwise they stay null and Update's checks skip them.
	/// </summary>
	ButtonLink _gSignInBL;
	ButtonLink _gSignOutBL;
	HandControl _gPanelHandControl;
	/// <summary>
	/// The link that sat to the right of the iCloud button before Start inserted the new buttons;
	/// the sign buttons point right to it.
	/// </summary>
	ButtonLink _questBL;
	ButtonLink _sessionMBL;

	/// <summary>
	/// Local x where every slide starts, read from _singleTrans in Awake.
	/// </summary>
	float               				_oldX;
    /// <summary>
    /// Slide velocity in local units per second; negative when _stopTrans is left of the start,
    /// which is the direction Update's stop test expects.
    /// </summary>
    float               				_speed;
    /// <summary>
    /// Panel currently sliding; null while no slide is running.
    /// </summary>
    Transform           				_selectTrans;
    public 	GameObject 					_pvpTourAcitveEffect;
    public	SpriteBase					_pvpTourEndIcon;
	private static MainMenuController _instance = null;
	/// <summary>
	/// Returns the instance set in Awake or, when that is null before Awake or after OnDestroy,
	/// searches the scene on each call until one is found; the result can still be null.
	/// </summary>
	public static MainMenuController Instance
	{
		get
		{
			if (_instance == null) 
				_instance = FindObjectOfType (typeof(MainMenuController)) as MainMenuController;
			return _instance;
		}
	}

	public HandControl handCtrl;
    
	
	public UIButton _promotionIAPBtn;
	
    void Awake()
    {
        // Set here so other objects can use Instance in their own Start without a scene search.
        _instance = this;

        // Both exclamation objects must carry a PackedSprite, since the later Hide calls
        // dereference these without checks.
        _exclamationGreen         			= _btnQuestExclamationGreen.GetComponent<PackedSprite>();
        _exclamationYellow        			= _btnQuestExclamationYellow.GetComponent<PackedSprite>();

        _xpPromotion = new PromotionUI(0, 0);
        _xpPromotion.addFlag(_singlePlayerDoubleXpFlash);
        _xpPromotion.addFlag(_singlePlayerDoubleXpBG);
        _xpPromotion.addText(_singlePlayerDoubleXpText);      
        _xpPromotion.addFlag(_multiPlayerDoubleXpBG);
        _xpPromotion.addFlag(_multiPlayerDoubleXpFlash);
        _xpPromotion.addText(_multiPlayerDoubleXpText);

        _coinPromotion = new PromotionUI(0, 0);
        _coinPromotion.addFlag(_singlePlayerDoubleCoinFlash);
        _coinPromotion.addFlag(_singlePlayerDoubleCoinBG);
        _coinPromotion.addText(_singlePlayerDoubleCoinText);      
        _coinPromotion.addFlag(_multiPlayerDoubleCoinBG);
        _coinPromotion.addFlag(_multiPlayerDoubleCoinFlash);
        _coinPromotion.addText(_multiPlayerDoubleCoinText);

        // Slide speed example: start x 200, stop x 50 and _showPanelTime 0.5 give (50 - 200) / 0.5
        // = -300 units per second. All three panels share this start and speed because only
        // _singleTrans is measured.
        _oldX = _singleTrans.localPosition.x;
        float disX = (_stopTrans.localPosition.x - _oldX);
        _speed = disX / _showPanelTime; 

        // Placeholder until the PvP rank timer reports a value; onCountDownTimeUp writes it back
        // when that timer ends.
        _pvpTimerText.Text = "--:--:--";

        handCtrl = gameObject.GetComponent<HandControl>();
		
		
		// The IAP promotion timer is created at runtime, counts on real time and is given the
		// promotion button's text object; IsPromotionIAPAcitve reads its curTime.
		_promotionIAPTimer = gameObject.AddComponent<TimerController>();
		_promotionIAPTimer._useRealTime = true;
		_promotionIAPTimer._text = _promotionIAPBtn.spriteText;
    }

    /// <summary>
    /// Expired timers are told apart by sender: the PvP timer resets its label and asks PvPManager
    /// for a new rank time, the IAP timer closes the promotion. Any other sender is ignored.
    /// </summary>
    public void onCountDownTimeUp(TimerController sender, int passTime)
    {
        if (sender == _pvpTimer)
        {
            _pvpTimerText.Text = "--:--:--";
            PvPManager.Instance.requestRankTime(false);
        }
		else if (sender == _promotionIAPTimer)
		{
			PromotionManager.Instance.OnCloseIAPPromotion();
		}
    }

    void OnDestroy()
    {
        // Stops coroutines, clears the singleton and unregisters the two PromotionUI groups added
        // in Start, so PromotionManager stops updating sprites of this destroyed menu.
        StopAllCoroutines();
        _instance = null;
        PromotionManager.Instance.XPPromotion.removeUI(_xpPromotion);
        PromotionManager.Instance.CoinPromotion.removeUI(_coinPromotion);
    }

    void Start()
    {
        // From here PromotionManager decides whether the double-coin and double-XP marks of both
        // panels show.
        PvPManager.Instance.startRankTimer();
        PromotionManager.Instance.XPPromotion.addUI(_xpPromotion);
        PromotionManager.Instance.CoinPromotion.addUI(_coinPromotion);

        _dailyMissionText.Text = LanguageTextManager.GetString("IDS_PVP_LOBBY");
        _dragonTitleButtonText.Text = LanguageTextManager.GetString("IDS_MBOX_NAME");

        // Percent label from the coin ratio: ratio 1.5 gives (int)(150 + 0.1) = 150 and " x150%";
        // the 0.1 keeps a float product like 149.9999 from truncating to 149. The same variable is
        // reused for the XP ratio below.
        string xpPromotionRatio = " x" + (int)(PromotionManager.Instance.CoinPromotion._ratio * 100 + 0.1) + "%";
        _singlePlayerDoubleCoinText.Text = LanguageTextManager.GetString("IDS_NAME_COINS_PROMOTION") + xpPromotionRatio;
        _multiPlayerDoubleCoinText.Text = LanguageTextManager.GetString("IDS_NAME_COINS_PROMOTION") + xpPromotionRatio;

        xpPromotionRatio = " x" + (int)(PromotionManager.Instance.XPPromotion._ratio * 100 + 0.1) + "%";
        _singlePlayerDoubleXpText.Text = LanguageTextManager.GetString("IDS_EXP") + xpPromotionRatio;
        _multiPlayerDoubleXpText.Text = LanguageTextManager.GetString("IDS_EXP") + xpPromotionRatio;

        _singlePlayerText.Text = LanguageTextManager.GetString("IDS_BUTTON_STORY");
        _multiPlayerText.Text = LanguageTextManager.GetString("IDS_BUTTON_BATTLE");
        _shopText.Text = LanguageTextManager.GetString("IDS_BUTTON_SHOP");
        _inventoryText.Text = LanguageTextManager.GetString("IDS_BUTTON_INVENTORY");
        _skillText.Text = LanguageTextManager.GetString("IDS_SKILL");
        _questText.Text = LanguageTextManager.GetString("IDS_QUEST");
		_missionText.Text = LanguageTextManager.GetString("IDS_QUEST");
		_rewanText.Text = LanguageTextManager.GetString("IDS_DRAGON_POINT_TITLE");
        
       

        // Handlers are bound by method name as a string, so each method named in these assignments
        // must keep that exact name.
        _missionBtn.scriptWithMethodToInvoke = HomeUIController.Instance;
        _missionBtn.methodToInvoke = "GoToQuest";
		_rewanBtn.scriptWithMethodToInvoke = this;
        _rewanBtn.methodToInvoke = "GoToDragonTitle";
		
		 _iCloudButton.scriptWithMethodToInvoke = this;
		 _iCloudButton.methodToInvoke = "GoToiCloud";

        _dragonTitleButton.scriptWithMethodToInvoke = HomeUIController.Instance;
        _dragonTitleButton.methodToInvoke = "GoToMBox";

        _multiplayerBtn.scriptWithMethodToInvoke = this;
		_multiplayerBtn.methodToInvoke = "OnClick_PVP";
		// Toggle state 1 is the collapsed look of a category button and 0 the opened look; all
		// three start collapsed and their sub-buttons are hidden below.
		_multiplayerBtn.SetToggleState(1);
		
		_questBtn.SetToggleState(1);
		
		// The reward button's hidden state doubles as the quest panel's open flag for onClickQuest
		// and hideMissionPanel.
		_rewanBtn.Hide(true);

		
		_storyBtn.scriptWithMethodToInvoke = this;
		_storyBtn.methodToInvoke = "OnClick_Story";
		_storyBtn.SetToggleState(1);

		//multiplayer
		_multiBtnLobby.Text = LanguageTextManager.GetString("IDS_PVP_LOBBY");
		_multiBtnLobby.scriptWithMethodToInvoke = this;
		_multiBtnLobby.methodToInvoke = "gotoPvPLobby";
		_multiBtnLobby.Hide (true);
		
		_multiBtnGameCenter.Text = LanguageTextManager.GetString("IDS_PVP_PRACTICE_LOBBY");
		_multiBtnGameCenter.scriptWithMethodToInvoke = this;
		_multiBtnGameCenter.methodToInvoke = "gotoPvPGameCenter";
		_multiBtnGameCenter.Hide (true);

		//story
        _singlePlayerBtn.Text = LanguageTextManager.GetString("IDS_BUTTON_SINGLE_PLAY");
        _singlePlayerBtn.scriptWithMethodToInvoke = HomeUIController.Instance;
        _singlePlayerBtn.methodToInvoke = "GoToSinglePlay";
        _singlePlayerBtn.Hide(true);

        _singleLobby.Text = LanguageTextManager.GetString("IDS_BUTTON_MULTI_PLAY");
        _singleLobby.scriptWithMethodToInvoke = this;
        _singleLobby.methodToInvoke = "OnClick_Multiplayer_Android";
        _singleLobby.Hide(true);

        _singleGameCenter.Text = LanguageTextManager.GetString("IDS_GAMECENTER_ANDROID");
        _singleGameCenter.scriptWithMethodToInvoke = HomeUIController.Instance;
        _singleGameCenter.methodToInvoke = "GoToGCLobby";
        _singleGameCenter.Hide(true);

		_singleGameCenterIcon.Hide (true);		
		_gamecenterIcon.Hide (true);		
		
		// Expects the second child of this object to be the button panel holding a child named
		// "OptionButton"; spawned buttons are parented to it and placed in a row to its right.
		var panel = gameObject.transform.GetChild(1);
		var optionButton = panel.gameObject.transform.Find("OptionButton").gameObject;
		
		#region Instantiate Gifting Logo
		androidGiftingGO = GetButtonGO("AAdsGiftButton");
		androidGiftingGO.transform.parent = panel;
		// World positions set after parenting: gifting 135 units right of the option button,
		// session at 205 and the Google Play buttons at 275, all on the option button's y and z.
		androidGiftingGO.transform.position = new Vector3(optionButton.transform.position.x + 135f, optionButton.transform.position.y, optionButton.transform.position.z);
		#endregion
		
		#region Instantiate Session Magic Logo
		androidSessionMGO = GetButtonGO("AAdsSessionMButton");
		androidSessionMGO.transform.parent = panel;
		androidSessionMGO.transform.position = new Vector3(optionButton.transform.position.x + 135 + 70, optionButton.transform.position.y, optionButton.transform.position.z);
		#endregion

		// Google Play controls are built only when UsingVALMELOR is set; otherwise the sign
		// fields, gPlusPanel and the extra links stay null.
		if(VALMELORNetworkManager.UsingVALMELOR)
		{
			var panel2 = gameObject.transform.GetChild(1);
			var optionButton2 = panel2.gameObject.transform.Find("OptionButton").gameObject;

			#region Instantiate Google Plus Button
			GameObject clone = null;
			// The sign-out and sign-in buttons share one spot; ToggleButtonVisibility below keeps
			// only one of them active.
			clone = GetButtonGO("gPlusSignOutBtn");
			googlePlusSignOutBtn = clone.GetComponent<UIButton>();
			googlePlusSignOutBtn.scriptWithMethodToInvoke = this;
			clone.transform.parent = panel2;
			clone.transform.position = new Vector3(optionButton2.transform.position.x + 135 + 140 , optionButton2.transform.position.y, optionButton2.transform.position.z);
			
			// create sign in button.
			GameObject clone2 = null;
			clone2 = GetButtonGO("gPlusSignInBtn");
			googlePlusSigInBtn = clone2.GetComponent<UIButton>();
			googlePlusSigInBtn.scriptWithMethodToInvoke = this;
			clone2.transform.parent = panel2;
			clone2.transform.position = new Vector3(optionButton2.transform.position.x + 135 + 140, optionButton2.transform.position.y, optionButton2.transform.position.z);
			
			// Panel of leaderboard, achievement and sign-in buttons, placed above and left of the
			// sign buttons and inactive until ShowGPlusPanel toggles it.
			gPlusPanel = GetButtonGO("gPlusPanel");
			gPlusPanel.transform.position = new Vector3(clone2.transform.position.x - 30 , clone2.transform.position.y + 82 ,clone2.transform.position.z);
			gPlusPanel.SetActive(false);
			gPlusPanel.transform.parent = panel2;
			
			UIButton leaderBoardBtn = gPlusPanel.transform.Find("launchLeaderboardsBtn").GetComponent<UIButton>();
			leaderBoardBtn.scriptWithMethodToInvoke = this;
            leaderBoardBtn.Text = LanguageTextManager.GetString("IDS_LEADERBOARDS");
			
			UIButton achievementBtn = gPlusPanel.transform.Find("launchAchievementsBtn").GetComponent<UIButton>();
			achievementBtn.scriptWithMethodToInvoke = this;
            achievementBtn.Text = LanguageTextManager.GetString("IDS_ACHIEVEMENTS");
			
			// Gamepad links are rewired only when the iCloud and option buttons both exist with
			// ButtonLinks. The row then runs iCloud, gifting, session, the active sign button, and
			// the old right neighbour of iCloud, and every new link shares the option button's up
			// neighbour.
			if (((_iCloudButton != null) && (_iCloudButton.gameObject != null)) && (optionButton != null))
			{
				ButtonLink blICloud = _iCloudButton.gameObject.GetComponent<ButtonLink>();
				ButtonLink blOptionBtn = optionButton.GetComponent<ButtonLink>();
				if ((blICloud != null) && (blOptionBtn != null))
				{
					//Android Gifting
					ButtonLink androidGiftingBL = androidGiftingGO.GetComponentInChildren<ButtonLink>();
					androidGiftingBL.gamepadIconObj = androidGiftingGO.transform.FindChild("gamepadIconObj").gameObject;
					
					//Android Session Magic
					_sessionMBL = androidSessionMGO.GetComponentInChildren<ButtonLink>();
					_sessionMBL.gamepadIconObj = androidSessionMGO.transform.FindChild("gamepadIconObj").gameObject;
					
					//G+ Sign In
					_gSignInBL = clone.GetComponentInChildren<ButtonLink>();
					_gSignInBL.gamepadIconObj = clone.transform.FindChild("gamepadIconObj").gameObject;
					
					//G+ Sign Out
					_gSignOutBL = clone2.GetComponentInChildren<ButtonLink>();
					_gSignOutBL.gamepadIconObj = clone2.transform.FindChild("gamepadIconObj").gameObject;
					blICloud._up = blOptionBtn._up;
					// Read before iCloud's right link is overwritten on the next step, so the sign
					// buttons can still point to it.
					_questBL = blICloud._right;
					//iCloud -> Android Gifting
					blICloud._right = androidGiftingBL;
					//iCloud <- Android Gifting
					androidGiftingBL._left = blICloud;
					//Android Gifting-> Android Session Magic
					androidGiftingBL._right = _sessionMBL;
					androidGiftingBL._up = blOptionBtn._up;
					//Android Gifting <- Android Session Magic
					_sessionMBL._left = androidGiftingBL;
					_sessionMBL._up = blOptionBtn._up;
					_gSignInBL._up = blOptionBtn._up;
					_gSignInBL._left = _sessionMBL;
					_gSignInBL._right = _questBL;
					_gSignOutBL._up = blOptionBtn._up;
					_gSignOutBL._left = _sessionMBL;
					_gSignOutBL._right = _questBL;
					// The owner HandControl rescans its children so the spawned buttons join its
					// list before SetBtnLinksOwner runs.
					blICloud._ownerHandCtrl._allBtns = blICloud._ownerHandCtrl.gameObject.GetComponentsInChildren<ButtonLink>();
					blICloud._ownerHandCtrl.SetBtnLinksOwner();

					// For  g plus panel 
					if(gPlusPanel != null)
					{
						// The panel's own HandControl is nested under the menu's, and both sign
						// buttons name it as their child control.
						_gPanelHandControl = gPlusPanel.GetComponent<HandControl>();
						_gPanelHandControl._parentHandCtrl = blICloud._ownerHandCtrl;
						_gSignInBL._childHandCtrl = _gPanelHandControl;
						_gSignOutBL._childHandCtrl = _gPanelHandControl;					
					}
				}
			}

			// leaderBoardBtn is reused for the panel's sign-in button, whose label says sign out
			// when already signed in.
			leaderBoardBtn = gPlusPanel.transform.Find("SignInBtn").GetComponent<UIButton>();
			leaderBoardBtn.scriptWithMethodToInvoke = this;
			// Setting Btn.Text , based on plus.isSignedIn or not.
			if (PlayGameServices.IsSignedIn) 
			{
				leaderBoardBtn.Text = LanguageTextManager.GetString("IDS_SIGN_OUT");
				var labelGameObj = googlePlusSignOutBtn.gameObject.transform.FindChild("label").gameObject;
				if(labelGameObj != null)
				{
					var labelText = labelGameObj.GetComponent<SpriteText>();
					
					if (!string.IsNullOrEmpty(PlayGameServices.GetDisplayName()))
					{
						labelText.Text = "[" + PlayGameServices.GetDisplayName() + "]";
					}
					else
					{
						labelText.Text = LanguageTextManager.GetString("IDS_DISPLAY_NAME");
					}
					
					// Places the label right of the sign button: button x 400, label width 60 and
					// button width 40 give 400 + 30 + 20 + 10 = 460. The signed-out label below
					// omits the 10.
					labelText.transform.position = new Vector3(googlePlusSigInBtn.transform.position.x + labelText.GetWidth(labelText.Text) / 2.0f 
										+ googlePlusSigInBtn.width / 2.0f 
										// Offset from GPlus and Sign out buttons in the middle.
										+ 10, 
										labelGameObj.transform.position.y, labelGameObj.transform.position.z);
				}
				
			} else 
			{
				leaderBoardBtn.Text = LanguageTextManager.GetString("IDS_SIGN_IN");
				var labelGameObj = googlePlusSigInBtn.gameObject.transform.FindChild("label").gameObject;
				if(labelGameObj != null)
				{
					var labelText = labelGameObj.GetComponent<SpriteText>();
					
					labelText.Text = "[" + LanguageTextManager.GetString("IDS_SIGN_IN") + "]";
					labelText.transform.position = new Vector3(googlePlusSigInBtn.transform.position.x + labelText.GetWidth(labelText.Text) / 2.0f 
										+ googlePlusSigInBtn.width / 2.0f 
										, 
										labelGameObj.transform.position.y, labelGameObj.transform.position.z);
				}
				
			}
			realSignInBtn = leaderBoardBtn;
			
			
			// Unsupported devices get neither sign button; otherwise exactly one is active,
			// matching IsSignedIn.
			if (!PlayGameServices.IsPlayServicesSupportedOnDevice()) 
			{
				ToggleButtonVisibility(googlePlusSigInBtn, false);
				ToggleButtonVisibility(googlePlusSignOutBtn, false);
			} else 
			{
				if(PlayGameServices.IsSignedIn)
				{
					ToggleButtonVisibility(googlePlusSigInBtn, false);
					ToggleButtonVisibility(googlePlusSignOutBtn, true);
				}
				else
				{
					ToggleButtonVisibility(googlePlusSigInBtn, true);
					ToggleButtonVisibility(googlePlusSignOutBtn, false);
				}
			}
			#endregion
		}
		
		
		// Gamepad input goes to this menu's HandControl once setup is done.
		IGMPadCtrlManager.Instance.CurPadCtrl = handCtrl;
		
		//IAP promotion
		_promotionIAPBtn.Text = LanguageTextManager.GetString("IDS_PROMOTION_IAP_ANDROID");
		_promotionIAPBtn.scriptWithMethodToInvoke = this;
		_promotionIAPBtn.methodToInvoke = "GoToPromotionIAP";
		// Connecting this object routes the timer's expiry to onCountDownTimeUp, which closes the
		// promotion.
		_promotionIAPTimer.Format = TimerController.TimeFormat.hour_min_second;
		_promotionIAPTimer.ConnectCallbackScript(this);
		PromotionManager.Instance.TryOpenIAPPromotion();

		// Missions are set and checked before the badge checks below read them.
		MissionManager.Instance.setAllCurrentMission();
		MissionManager.Instance.CheckMission(); 
        CheckPvpPromoState();
        CheckQuestTipState();
        CheckMBoxHintState();
        CheckNewSkillTip();
		CheckDailyQuest();
		CheckICloudButton();
		CheckDragonTitleTip();

        // Seeds the clock so the first Update's delta is one frame rather than all time since
        // startup, which would otherwise drain the daily countdown at once.
        _lastTime = Time.realtimeSinceStartup;
        _pvpTourAcitveEffect.renderer.enabled = true;

        if (GamePadManager.Instance.GamePadEnabled)
        {
            // Instructions appear one second after start, and only if their controller still
            // exists then.
            this.StartCoroutine(ShowGamepadInstruction());
        }
	}

    IEnumerator ShowGamepadInstruction()
    {
        yield return new WaitForSeconds(1f);
        if (GamepadInstructionController.Instance != null)
            GamepadInstructionController.Instance.Show(false);
    }

    public void CheckPvpPromoState()
    {
        // The promo icon shows exactly while PvPManager reports InPromo.
        if (PvPManager.Instance.InPromo)
        {
            _iconPvpPromo.Hide(false);
        }
        else
        {
            _iconPvpPromo.Hide(true);            
        }
    }
    public void CheckQuestTipState()
    {
        if (MissionManager.Instance != null)
        {
            // All four quest marks are cleared first; the green pair then shows for a new mission
            // or, failing that, the yellow pair for a claimable reward, so a new mission wins when
            // both apply. Nothing changes without a MissionManager.
            _exclamationGreen.Hide(true);
            _exclamationYellow.Hide(true);
            _newQuestFlag.Hide(true);
            _rewardQuestFlag.Hide(true);

            if (MissionManager.Instance.HasNewMission())
            {
                _exclamationGreen.Hide(false);
                _newQuestFlag.Hide(false);
            }
            else if (MissionManager.Instance.HasCanGetRewardMission())
            {
                _exclamationYellow.Hide(false);
                _rewardQuestFlag.Hide(false);
            }
        }
    }
    public void CheckMBoxHintState()
    {
        // Hints show when the profile has free MBox time above zero or the MBox promotion is in
        // its time window, and hide otherwise; nothing changes when GameManager or the promotion
        // is missing.
        if (GameManager.Instance != null && MBoxUIController.Instance._mboxPromotion != null)
        {
            if (GameManager.Instance.PlayerProfile.FreeMboxTime > 0 || MBoxUIController.Instance._mboxPromotion.IsInTime)
            {
                foreach (var i in _mBoxHint)
                {
                    i.Hide(false);
                }
            }
            else
            {
                foreach (var i in _mBoxHint)
                {
                    i.Hide(true);
                }
            }
        }
    }
    void onClickQuest()
    {
		// A visible reward button means the quest panel is open, so the click closes it; otherwise
		// it opens and slides in from _oldX.
		bool ishidden = !_rewanBtn.IsHidden();
		
        _questBtn.SetState(ishidden ? 1 : 0);
        hideMissionPanel(ishidden);
        if(!ishidden) startShowPanel(_missionTrans);
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
    }

    public void CheckDailyQuest()
    {
        if (MissionManager.Instance != null)
        {
            bool dailyHidden = !MissionManager.Instance.hasDailyQuest();

            // Reloads the count and restarts the sub-second accumulator at a full second, so the
            // next tick comes one second later.
            _dailyCountSeconds = MissionManager.Instance.getDailyMissionTime();
            _dailyCountDownTimer = 1;
            convertToTimerString(_dailyCountSeconds);
        }
    }

    public void setTimerText()
    {
        // Shows the tournament-start string while the rank is closed and the lobby string
        // otherwise.
        _dailyMissionText.Text = LanguageTextManager.GetString(PvPManager.Instance.IsRankClose ? "IDS_PVP_TOURNAMENT_START" : "IDS_PVP_LOBBY");
         
    }

    public void CheckNewSkillTip()
    {
        // The alert icon follows GameManager's new-skill-upgrade check.
        if (GameManager.Instance.IsShowNewSkillUpgradeTip())
        {
            _newSkillAlertIcon.Hide(false);
        }
        else
        {
            _newSkillAlertIcon.Hide(true);
        }
    }

    public void CheckDragonTitleTip()
    {
        // The title button's new icon and the reward button flag both follow IsAnyTitleUnAwarded.
        if (GameManager.Instance.IsAnyTitleUnAwarded())
        {
            _dragonTitleNewIcon.Hide(false);
            _newRewanBtnFlag.Hide(false);
        }
        else
        {
            _dragonTitleNewIcon.Hide(true);
            _newRewanBtnFlag.Hide(true);
        }
    }

    public void GoToiCloud()
    {
        HomeUIController.Instance.GoToICloud();
    }

    public void GoToDragonTitle()
    {
        HomeUIController.Instance.GoToDragonTitle();
    }

    public void CheckICloudButton()
    {
        // The iCloud button is enabled and shown only where PluginICloud reports support.
        if (PluginICloud.IsSystemSupport)
        {
            _iCloudButton.controlIsEnabled = true;
            _iCloudButton.Hide(false);
        }
        else
        {
            _iCloudButton.controlIsEnabled = false;
            _iCloudButton.Hide(true);
        }
    }

    /// <summary>
    /// Real time at the previous Update; written in Start and on every frame.
    /// </summary>
    float _lastTime = 0;
	void Update () 
    {
        // Real time keeps the daily countdown at wall-clock pace whatever the game's time scale.
        float curTime = Time.realtimeSinceStartup;
        float ds = curTime - _lastTime;
        _lastTime = Time.realtimeSinceStartup;

	    _dailyCountDownTimer -= ds;

        if (_dailyCountDownTimer <= 0)
        {
            // Catches up whole seconds after long frames: with 1 s left and a 2.5 s frame the
            // accumulator goes -1.5, -0.5, 0.5, taking two seconds off the count and ending in (0,
            // 1].
            while (_dailyCountDownTimer <= 0)
            {
                _dailyCountDownTimer += 1;
                _dailyCountSeconds -= 1;
            }

            if (_dailyCountSeconds <= 0)
            {
                // At zero MissionManager checks for a refresh and the count restarts from its new
                // daily time.
                MissionManager.Instance.checkRefreash();
                _dailyCountSeconds = MissionManager.Instance.getDailyMissionTime();            
            }

            

            convertToTimerString(_dailyCountSeconds);
        }
		

        if (_selectTrans != null)
        {
            Vector3 position = new Vector3(_selectTrans.localPosition.x, _selectTrans.localPosition.y, _selectTrans.localPosition.z);
            
            // Moves by _speed on scaled time until x is at or left of _stopTrans, then snaps there
            // and ends the slide.
            if (position.x <= _stopTrans.localPosition.x)
            {
                position.x = _stopTrans.localPosition.x;
                _selectTrans.localPosition = position;
                _selectTrans = null;
            }
            else
            {
                position.x = position.x + _speed * Time.deltaTime;
                _selectTrans.localPosition = position;
            }

        }

        UpdatePVPTourStatsIcon();
		if(androidGiftingGO != null )
		{
            // Plug-in buttons follow their service's Supported flag every frame, changing active
            // state only on a mismatch.
            if (Gifting.Supported == true)
			{
                if (androidGiftingGO.activeSelf == false)
				{
					androidGiftingGO.SetActive(true);
				}
			}
			else if(androidGiftingGO.activeSelf == true)
			{
				androidGiftingGO.SetActive(false);
			}			
		}
		if(androidSessionMGO != null )
		{
			if (SessionMFacade.Supported == true)
			{
				if (androidSessionMGO.activeSelf == false)
				{
					androidSessionMGO.SetActive(true);
				}
			}
			else if(androidSessionMGO.activeSelf == true)
			{
				androidSessionMGO.SetActive(false);
			}			
		}

		// Keeps the session button's right link on a live sign button: a deactivated target is
		// swapped for its twin, and an empty link takes whichever sign button is active. Unity's
		// bool checks skip this when the links were never made.
		if(_sessionMBL && _sessionMBL._right && _sessionMBL._right.gameObject && !_sessionMBL._right.gameObject.activeSelf)
		{
			if(_sessionMBL._right == _gSignInBL)
			{
				_sessionMBL._right = _gSignOutBL;
			}
			else
			{
				_sessionMBL._right = _gSignInBL;
			}
		}
		else if(_sessionMBL && !_sessionMBL._right)
		{
			if(_gSignInBL.gameObject.activeSelf)
			{
				_sessionMBL._right = _gSignInBL;
			}
			else if(_gSignOutBL.gameObject.activeSelf)
			{
				_sessionMBL._right = _gSignOutBL;
			}
		}
		
		// Same repair for the quest link's left side; a left link pointing at anything other than
		// the two sign buttons is moved to the active one.
		if(_questBL && _questBL._left && _questBL._left.gameObject && !_questBL._left.gameObject.activeSelf)
		{
			if(_questBL._left == _gSignInBL)
			{
				_questBL._left = _gSignOutBL;
			}
			else
			{
				_questBL._left = _gSignInBL;
			}
		}
		else if(_questBL && (_questBL._left != _gSignInBL) && (_questBL._left != _gSignOutBL) )
		{
			if(_gSignInBL.gameObject.activeSelf)
			{
				_questBL._left = _gSignInBL;
			}
			else if(_gSignOutBL.gameObject.activeSelf)
			{
				_questBL._left = _gSignOutBL;
			}
		}
		
		// The panel's HandControl gets the currently active sign button as its parent button.
		if(_gPanelHandControl && _gSignInBL && _gSignOutBL)
		{
			if(_gSignInBL.gameObject && _gSignInBL.gameObject.activeSelf
				&& ((_gPanelHandControl._parentBtn == _gSignOutBL) || (_gPanelHandControl._parentBtn == null)))
			{
				_gPanelHandControl._parentBtn = _gSignInBL;
			}
			else if(_gSignOutBL.gameObject && _gSignOutBL.gameObject.activeSelf
				&& ((_gPanelHandControl._parentBtn == _gSignInBL) || (_gPanelHandControl._parentBtn == null)))
			{
				_gPanelHandControl._parentBtn = _gSignOutBL;
			}
		}

        // Runs every frame so the IAP button appears and disappears with its timer.
        UpdatePromotionIAPState();
	}
    
    public void UpdatePVPTourStatsIcon()
    {

        // The tournament end icon shows while the rank is closed, the daily-mission flash
        // otherwise.
        if (PvPManager.Instance.IsRankClose)
        {
            _pvpTourEndIcon.Hide(false); 
            _dailyMissionFlash.Hide(true);
        }
        else
        {
            _pvpTourEndIcon.Hide(true);
            _dailyMissionFlash.Hide(false);
        }
    }
	
	string convertToTimerString(int seconds)
	{
        // Formats HH:MM and drops leftover seconds: 3725 gives 1 hour, 125 left, 2 minutes,
        // "01:02". The result is also cached in _countDownStr, which callers here rely on instead
        // of the return value.
        int hours = seconds / 3600;
        seconds %= 3600;
        int minutes = seconds / 60;
        _countDownStr = string.Format("{0:D2}:{1:D2}", hours, minutes);
		
		return _countDownStr;
	}
	public int getCountDownSecond()
	{
		// Lets other UI read the live daily countdown.
		return _dailyCountSeconds;
	}
	
	public string getCountDownStr()
	{
		return _countDownStr;
	}

    public void OnClick_Multiplayer()
    {
        HomeUIController.Instance.GoToLobby();//hack
    }

	void OnClick_Multiplayer_Android()
	{
        // Stops when AttemptSignIn returns false, and opens the lobby only if Play Game Services
        // report a signed-in player.
        if (!GameManager.Instance.AttemptSignIn())
        {
            return;
        }
        
        

		if(PlayGameServices.IsSignedIn)
		{
            HomeUIController.Instance.GoToLobby();//hack			
		}		  
	}

    //PVP, singe-Lobby,single-GameCenter
    public void hideMultiPanel(bool isHide)
    {
        // The tournament effect shows only while the panel is open and the rank is not closed.
        // Opening also shows the level notice, which OnClick_PVP hides again when the level is
        // high enough.
        if (!PvPManager.Instance.IsRankClose)
            _pvpTourAcitveEffect.renderer.enabled = !isHide;
        else
            _pvpTourAcitveEffect.renderer.enabled = false;


		_pvpLvlMinNotReached.Hide(isHide);
        _multiBtnLobby.Hide(isHide);
		_multiplayerBtn.SetToggleState(isHide ? 1 : 0);
        _multiBtnGameCenter.Hide(isHide);
    }
	
	//story, lobby, gamecenter 
    public void hideSinglePanel(bool isHide)
    {
        // Shows or hides the lobby and single-play buttons and sets the story toggle to match;
        // sliding is left to the caller.
        _singleLobby.Hide(isHide);
        _singlePlayerBtn.Hide(isHide);
		_storyBtn.SetToggleState(isHide ? 1 : 0);
    }

    //quest, avatar
    public void hideMissionPanel(bool isHide)
    {
		
		
		// Returns early when already in the requested state so the z shift never stacks: hiding
		// moves the panel -500 on z in its own space, showing moves it +500.
		if(_rewanBtn.IsHidden() == isHide)
		{
			return;
		}
		
        _rewanBtn.Hide(isHide);
        _missionBtn.Hide(isHide);
		_questBtn.SetToggleState(isHide ? 1 : 0);
		
		_missionTrans.Translate(0, 0, isHide ? -500 : 500 );
    }

    void startShowPanel(Transform trans)
    {
        // Jumps the panel to the shared start x, keeping y and z, and hands it to Update to slide
        // toward _stopTrans.
        Vector3 newPos = new Vector3(_oldX, trans.localPosition.y, trans.localPosition.z);
        trans.localPosition = newPos;
        _selectTrans = trans;
    }
	
	public void OnClick_PVP()
	{
		// Opens the battle panel if its lobby button is hidden and closes it otherwise; the story
		// panel always closes. Below the minimum PvP level the unlock notice shows with that level
		// and both lobby buttons are disabled.
		bool ishidden = !_multiBtnLobby.IsHidden();
        _multiplayerBtn.SetState(ishidden ? 1 : 0);		
        hideMultiPanel(ishidden);
        if(!ishidden)
        {
			if (GameManager.Instance.PlayerProfile.CurrentLevel < GameManager.Instance.LateGameConst.pvpLvlMin)
			{
				_pvpLvlMinNotReached.Text = string.Format(LanguageTextManager.GetString("IDS_DUNGEON_UNLOCK"), GameManager.Instance.LateGameConst.pvpLvlMin);
				_pvpLvlMinNotReached.Hide(false);
				_multiBtnLobby.controlIsEnabled = false;
				_multiBtnGameCenter.controlIsEnabled = false;
				_pvpTourAcitveEffect.renderer.enabled = false;
			}
			else
			{
				_pvpLvlMinNotReached.Hide(true);
				_multiBtnLobby.controlIsEnabled = true;
				_multiBtnGameCenter.controlIsEnabled = true;
			}

			
			startShowPanel(_multiTrans);
        }
	    hideSinglePanel(true);
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
	}
	public void gotoPvPLobby()
    {
        // Checks run in order: sign-in, tracking, the saved server flag (a missing key counts as
        // online, any value other than 1 as down), then profile validity; any failure stops before
        // the lobby.
        if (!GameManager.Instance.AttemptSignIn())
        {
            return;
        }

        PluginManager.Instance.trackPressPvP(false);

        if(PlayerPrefs.HasKey("isPvPServerOnLine") && PlayerPrefs.GetInt("isPvPServerOnLine") != 1){
            PopupManager.Instance.showMessClosePopup( LanguageTextManager.GetString("IDS_PVP_SERVER_DOWN"));
            return;
        }
			
		if (!GameManager.Instance.PlayerProfile.IsValid)
		{
			PopupManager.Instance.showMessClosePopup(LanguageTextManager.GetString("IDS_PVP_PRACTICE_HINT_JB_ANDROID"));
			return;			
		}		
		
        PvPManager.Instance.enterPvPLobby();
	}
	public void gotoPvPGameCenter()
	{
        // The practice lobby needs only a successful sign-in attempt.
        if (!GameManager.Instance.AttemptSignIn())
        {
            return;
        }

        PluginManager.Instance.trackPressPvP(true);
		PvPManager.Instance.EnterPracticeLobby(true);
	}
	public void OnClick_Story()
	{
        // Mirrors OnClick_PVP for the story panel; it always closes the battle panel and clears
        // IsPVPEnabled.
        bool ishidden = !_singleLobby.IsHidden();
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		
		 _storyBtn.SetState(ishidden ? 1 : 0);
        
        hideSinglePanel(ishidden);
        if(!ishidden)
        {
           startShowPanel(_singleTrans);
        }
		
		
        hideMultiPanel(true);
		NetworkManager.Instance.IsPVPEnabled = false;
	}
	
	
	public void GoToPromotionIAP()
	{
		HomeUIController.Instance.GoToPromotionIAP();
	}
	
	/// <summary>
	/// Added in Awake; PromotionIAPTimer exposes it and IsPromotionIAPAcitve reads its curTime.
	/// </summary>
	TimerController _promotionIAPTimer;

    private PromotionUI _coinPromotion = null;

	private void UpdatePromotionIAPState()
	{
		// Acts only when timer state and button visibility disagree, activating before Hide(false)
		// and hiding before deactivating.
		if(IsPromotionIAPAcitve)
		{
			if(_promotionIAPBtn.IsHidden())
			{
				_promotionIAPBtn.gameObject.SetActive(true);
				_promotionIAPBtn.Hide(false);
			}
		}
		else
		{
			if(!_promotionIAPBtn.IsHidden())
			{
				_promotionIAPBtn.Hide(true);
				_promotionIAPBtn.gameObject.SetActive(false);
			}			
		}
	}
	
	public TimerController PromotionIAPTimer
	{
		get
		{
			return _promotionIAPTimer;
		}
	}
	
	public bool IsPromotionIAPAcitve
	{
		get
		{
			// True while the timer has time left; zero or less means no active promotion.
			return _promotionIAPTimer.curTime > 0;
		}
	}
	
	GameObject GetButtonGO(string prefabName)
	{
		// Loads a prefab by name from Resources and returns a new instance, or null when the
		// loaded object is not a GameObject.
		Object buttonPrefab = Resources.Load(prefabName);
		return Instantiate(buttonPrefab) as GameObject;
	}

	void ToggleButtonVisibility(UIButton button, bool visible)
	{
		// Hide and active state are set together because Update's link repair reads activeSelf.
		button.Hide(!visible);
		button.gameObject.SetActive(visible);
	}
	
	void googlePlus_SignOut()
	{
		Debug.Log("googlePlus_SignOut");
		// Swaps in the sign-in button and relabels it in brackets, using the same placement rule
		// as Start.
		PlayGameServices.SignOut();
		ToggleButtonVisibility(googlePlusSigInBtn, true);
		ToggleButtonVisibility(googlePlusSignOutBtn, false);
		var labelGameObj = googlePlusSigInBtn.gameObject.transform.FindChild("label").gameObject;
		if(labelGameObj != null)
		{
			var labelText = labelGameObj.GetComponent<SpriteText>();
			
			labelText.Text = "[" + LanguageTextManager.GetString("IDS_SIGN_IN") + "]";
			labelText.transform.position = new Vector3(googlePlusSigInBtn.transform.position.x + labelText.GetWidth(labelText.Text) / 2.0f 
								+ googlePlusSigInBtn.width / 2.0f 
								, 
								labelGameObj.transform.position.y, labelGameObj.transform.position.z);
		}	
	}
	
	void googlePlus_SignIn()
	{
		Debug.Log("googlePlus_SignIn");
		// Works as a toggle: a signed-in player is signed out. Otherwise an offline device gets an
		// OK popup and no attempt, and during an attempt the sign-in button stays disabled until
		// onGPlusSignInSuccess or onGPlusSignInFailed re-enables it.
		if(PlayGameServices.IsSignedIn)
		{
			googlePlus_SignOut();
			realSignInBtn.Text = LanguageTextManager.GetString("IDS_SIGN_IN");
		}
		else
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				ButtonConfig closeBtn = new ButtonConfig();
				
				closeBtn._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
				closeBtn.script = this; 
				closeBtn._method = "ClosePopup"; 
				
				PopupManager.Instance.ShowPopup(string.Empty, LanguageTextManager.GetString("IDS_ICLOUD_REQUIRE_INTERNET_ANDROID"), string.Empty, string.Empty, null, null, closeBtn, null, null);
				return;				
			}

			PlayGameServices.SignIn();
			googlePlusSigInBtn.enabled = false;
		}
    }

    public void ClosePopup()
    {
        // OK handler for the offline popups; clears the home screen's popup flag and closes the
        // popup.
        HomeUIController.Instance.isShowingAnyPopUp = false;
        PopupManager.Instance.Close();
    }
	
	void ShowGPlusPanel()
	{
		// Offline, the panel keeps its state and an OK popup shows; online, each call flips the
		// panel. Whenever the panel ends up showing, gamepad control moves to its HandControl.
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log("Not Connected to Internet");
			string sTitle = LanguageTextManager.GetString("IDS_ICLOUD_REQUIRE_INTERNET");
			ButtonConfig btnClose = new ButtonConfig();
			
			btnClose._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
			btnClose._method = "ClosePopup";
			btnClose.script = this;
			HomeUIController.Instance.isShowingAnyPopUp = true;
			PopupManager.Instance.ShowPopup(string.Empty, sTitle, string.Empty, string.Empty, null, null, btnClose, null, null);
		}
		else
		{
			Debug.Log("ShowGPlusPanel ");
			gPlusPanelShowing = !gPlusPanelShowing;
			gPlusPanel.SetActive(gPlusPanelShowing);
			
			
		}

        if (gPlusPanelShowing)
        {
            IGMPadCtrlManager.Instance.CurPadCtrl = _gPanelHandControl;
        }
	}
	
	void ShowLeaderboards()
	{
		Debug.Log("ShowLeaderboards");
		// Leaderboards and achievements open through GameManager.AttemptNetworkAction rather than
		// directly.
		GameManager.Instance.AttemptNetworkAction(PlayGameServices.ShowLeaderboards);
	}
	
	void ShowAchievements()
	{
		Debug.Log("ShowAchievements");
		GameManager.Instance.AttemptNetworkAction(PlayGameServices.ShowAchievements);
	}

	
	public void onGPlusSignInSuccess()
	{
		// Completes a sign-in: swaps in the sign-out button, re-enables the sign-in button,
		// relabels the panel button, and shows the display name in brackets, or a stock string
		// when the name is empty.
		ToggleButtonVisibility(googlePlusSigInBtn, false);
		ToggleButtonVisibility(googlePlusSignOutBtn, true);
		googlePlusSigInBtn.enabled = true;
		realSignInBtn.Text = LanguageTextManager.GetString("IDS_SIGN_OUT");
		var labelGameObj = googlePlusSignOutBtn.gameObject.transform.FindChild("label").gameObject;
		if(labelGameObj != null)
		{
			var labelText = labelGameObj.GetComponent<SpriteText>();
			
			if (!string.IsNullOrEmpty(PlayGameServices.GetDisplayName()))
			{
				labelText.Text = "[" + PlayGameServices.GetDisplayName() + "]";
			}
			else
			{
				labelText.Text = LanguageTextManager.GetString("IDS_DISPLAY_NAME");
			}
			
			// Setting text position for meets middle of the screen.
			labelText.transform.position = new Vector3(googlePlusSigInBtn.transform.position.x + labelText.GetWidth(labelText.Text) / 2.0f 
								+ googlePlusSigInBtn.width / 2.0f 
								// Offset from GPlus and Sign out buttons in the middle.
								+ 10, 
								labelGameObj.transform.position.y, labelGameObj.transform.position.z);
		}	
	}
	public void onGPlusSignInFailed()
	{
		// Re-enables the sign-in button that googlePlus_SignIn disabled for the attempt.
		googlePlusSigInBtn.enabled = true;
	}
}
