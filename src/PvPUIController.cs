/*
 * Runs the PvP lobby screen, which has a ranked mode and a practice mode. Awake binds each button
 * to a handler on this script by method name, creates the view-invites button and chains pad
 * navigation as Back, view-invites, Start. show or showPractice fills the panel from PvPManager,
 * and waitForRoom enables Start half a second later. onStart then begins matchmaking through
 * VALMELORNetworkManager and turns Start into a cancel button. Network callbacks (onJoinRoom,
 * onJoinRoomFailed, onError, onLeaveRoom) move the screen between searching, in-room and idle,
 * with reset restoring idle. While _isChallengingFriends or _isViewingInvites is set, Update does
 * nothing and onCancel skips resetting the VALMELOR manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Plugins.ASocial;


/// <summary>
/// CountDownCallBack lets a TimerController call onCountDownTimeUp, which refills energy for the
/// time that has passed.
/// </summary>
public class PvPUIController : MonoBehaviour , CountDownCallBack
{
     
	public UIButton _startBtn;
    public SpriteText _rankText;
    public SpriteText _rankNum;
    public SpriteText _powerText;
    public SpriteText _winText;
    public SpriteText _powerNum;
	
	public SpriteText _practicePowerNum;
    public SpriteText _winNum;
    public SpriteText _startBtnText;
    public SpriteText _txtWinStreak;
    public UIButton _backBtn;
    public SpriteText _title;
    public UIButton _rankBtn;
    public UIPanel _panel;
    public SpriteText _stateText;
    public PackedSprite _bg;
    public TimerController _timer;
	
	public UIButton _addPower;
	public SpriteText _addPowerText;
	public UIButton _changeMode;
	public SpriteText _changeModeText;
	
    public SpriteText _energyText;
    public UIMove[] _energys;
    public SpriteText _maxText;
	public SpriteText _practiceDes;
    public SpriteText _scoreNum;
	public UIButton _rewardBtn;
	public SpriteBase _rewardSign;
    public SpriteText _promoDiscount;
    public SpriteText _promoTimerText;

    /// <summary>
    /// Set by hide(true); the next Update clears HomeUIController.isShowingPVP, so the flag drops
    /// one frame after the panel leaves rather than at once.
    /// </summary>
    private bool waitAFrame = false;
    private bool onceIsEnough = false;
    
    public GCUI _gcUI;
	public UIButton _gcButton;
	public SpriteText _playerCountOnline;
	
	public GameObject _lobbyObj;
	public GameObject _practiceObj;

    public HandControl handCtrl;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; if a second controller awakes, it takes over the
	/// reference.
	/// </summary>
	private static PvPUIController _instance;
    private List<RoomInfo> _rooms = new List<RoomInfo>();
    private RoomInfo _selectedRoom = null;
    [HideInInspector]
	public bool _needToCheckEnergy = true;
	
    private bool _isInRoom = false;
    private bool _hasStart = false;
    private bool _isShowing = false;
    private bool _isSearching = false;
	public bool _isShowReward = false;
	/// <summary>
	/// HandleMatching makes one JoinRandomRoom attempt per step. With 1 total step, the first call
	/// uses match condition 0 and moves the step to 1, and the next call creates a room through
	/// LaunchServer.
	/// </summary>
	private int _matchTotalStep = 1;
	private int _currMatchStep = 0;
	
	/// <summary>
	/// -1 means no wait is being timed. onCreatedRoom and onJoinRoom store Time.time here, and
	/// Update reports the wait once after waitEventTime (120 s), then sets -1 again.
	/// </summary>
	float waitStartTime = -1.0f;
    float waitEventTime = 120.0f;
    
    /// <summary>
    /// Created from a Resources prefab in Awake and parented to this object, so it moves and is
    /// destroyed with the panel.
    /// </summary>
    private GameObject pvp_view_invites = null;
    UIButton pvp_view_invites_btn = null;
    
    /// <summary>
    /// Static, so it is shared by every instance; reset sets it back to false each time the lobby
    /// returns to idle.
    /// </summary>
    public static bool IsPvPChallengeFriends = false; 
    
    /// <summary>
    /// Set by the coroutines that open the Game Center panel and cleared only by ResetFlags; while
    /// set, Update returns at once, so Escape and the mode-based button visibility are not handled.
    /// </summary>
    private bool _isChallengingFriends = false;
    private bool _isViewingInvites = false;
    

    public static PvPUIController Instance
	{
		get
		{
			return _instance;
		}
	}
	
	public bool IsSearching
	{
		get
		{
			return _isSearching;
		}
	}
	
	public bool IsInRoom
	{
	    get
		{
		    return _isInRoom;
		}
	}
	
	public bool IsShowing
	{
	    get
		{
		    return _isShowing;
		}
	}
	
	/// <summary>
	/// The lobby name HandleMatching passes to JoinRandomRoom, so practice and ranked players only
	/// match within their own lobby.
	/// </summary>
	public string LobbyID
	{
	    get
		{
		    if (PvPManager.Instance.IsPractice)
			    return "PVP_PRACTICE";
			else
			    return "PVP";
		}
	}
	
	/// <summary>
	/// Buttons call their handler through methodToInvoke, a method name looked up on
	/// scriptWithMethodToInvoke, so renaming a handler silently breaks its button. _startBtn gets
	/// its method name later, from reset (onStart) and from onStart or onJoinRoom (onCancel).
	/// </summary>
	void Awake()
	{
		_instance = this;
        _rankText.Text = LanguageTextManager.GetString("IDS_PVP_PERSONAL_RANK");
        _powerText.Text = LanguageTextManager.GetString("IDS_PERSONAL_POWER_POINTS");
        _winText.Text = LanguageTextManager.GetString("IDS_PVP_WINNING_RATE");
        _energyText.Text = LanguageTextManager.GetString("IDS_PVP_BATTLE_ENERGY");
        _maxText.Text = LanguageTextManager.GetString("IDS_MAX");
		_addPowerText.Text = LanguageTextManager.GetString("IDS_PVP_ADD_ENERGY");
        _rewardBtn.scriptWithMethodToInvoke = this;
        _rewardBtn.methodToInvoke = "openReward";
        
		_rankBtn.scriptWithMethodToInvoke = this;
        _rankBtn.methodToInvoke = "onCheckRank";
		_backBtn.scriptWithMethodToInvoke = this;
		_backBtn.methodToInvoke = "hide";
		_startBtn.scriptWithMethodToInvoke = this;
		
		
		_addPower.scriptWithMethodToInvoke = this;
		_addPower.methodToInvoke = "addPower";
		_changeMode.scriptWithMethodToInvoke = this;
		_changeMode.methodToInvoke = "changeMode";
		_gcButton.scriptWithMethodToInvoke = this;
		_gcButton.methodToInvoke = "onClickGC";

        _changeModeText.Text = LanguageTextManager.GetString("IDS_PVP_ONE_ON_ONE");

        // The prefab's ButtonLink may be absent; the link steps below check it before wiring
        // navigation.
        pvp_view_invites = (GameObject) Instantiate(Resources.Load("pvp_view_invites"));
        pvp_view_invites.transform.parent = gameObject.transform;
        ButtonLink pvp_view_invites_btnLink = pvp_view_invites.GetComponent<ButtonLink>();

        // This replaces the onClickGC binding made above, so the GC button calls InviteFriends.
        _gcButton.methodToInvoke = "InviteFriends";

        Transform[] objs = GetComponentsInChildren<Transform>();

        ButtonLink startBtnLink = null;
        foreach ( Transform obj in objs )
        {
            // These two children are switched off every time Awake runs, whatever their state in
            // the scene.
            if (obj.name == "gcIcon" || obj.name == "playerCount") 
            {
                if ((obj.gameObject) && obj.gameObject.activeSelf)
                {
                    obj.gameObject.SetActive(false);
                }
                continue;
            }
            
            // Lays out the view-invites and GC buttons on either side of Start. The view-invites
            // width ends at 250 × 0.9 = 225, so with Start at x = 0 the GC button goes to x = 225
            // and view-invites to x = -(225 - 10) = -215.
            if ( obj.name == "gcButton")
            {
               //-- Setup View Game Invites button.
               pvp_view_invites_btn = pvp_view_invites.GetComponent<UIButton>();
               pvp_view_invites_btn.width = 250;
               
               SpriteText text = pvp_view_invites.GetComponentInChildren<SpriteText>();
               text.Text = LanguageTextManager.GetString("IDS_VIEW_INVITES");
               text.SetCharacterSize(30.0f);
               
               text = _gcButton.gameObject.GetComponentInChildren<SpriteText>();
               text.SetCharacterSize(30.0f);
               _gcButton.width = 300;
               
               pvp_view_invites_btn.methodToInvoke = "ViewInvites";
               pvp_view_invites_btn.scriptWithMethodToInvoke = this;
               pvp_view_invites_btn.width = pvp_view_invites_btn.width * 0.9f;

               //-- position.
               obj.transform.localPosition = new Vector3(_startBtn.transform.localPosition.x + pvp_view_invites_btn.width,
                                                         obj.transform.localPosition.y, obj.transform.localPosition.z);

               pvp_view_invites.transform.localPosition = new Vector3(_startBtn.transform.localPosition.x - (pvp_view_invites_btn.width-10.0f),
                                                         obj.transform.localPosition.y, obj.transform.localPosition.z);

               Transform[] objs2 = obj.GetComponentsInChildren<Transform>();
               foreach ( Transform obj2 in objs2 )
               {
                    if ( obj2.name == "text")
                    {
                        // This shifts world position, not local position, so the 23-unit shift of
                        // the GC label depends on the panel's scale.
                        obj2.position = new Vector3(obj2.position.x-23, obj2.position.y, obj2.position.z);

                        break;
                    }
                }

            } else
            if ( obj.name == "startBtn")
            {
                startBtnLink = obj.gameObject.GetComponent<ButtonLink>();
                if (pvp_view_invites_btnLink)
                {
                    pvp_view_invites_btnLink._right = startBtnLink;
                    startBtnLink._left = pvp_view_invites_btnLink;
                }
            } else
            if ( obj.name == "BackButton")
            {
                ButtonLink backButtonLink = obj.gameObject.GetComponent<ButtonLink>();
                if (pvp_view_invites_btnLink)
                {
                    pvp_view_invites_btnLink._left = backButtonLink;
                    backButtonLink._right = pvp_view_invites_btnLink;
                }
            }
        }

        // Collected after the links above are rewired, so the hand controller sees the final pad
        // navigation.
        if (handCtrl)
        {
 	        handCtrl._allBtns = GetComponentsInChildren<ButtonLink>();
            handCtrl.SetBtnLinksOwner();
        }
	}
	
	void changeMode()
	{
	}
	
	/// <summary>
	/// Does nothing during a search. With no energy left, it opens the add-energy offer with its
	/// out-of-energy title instead of leaving.
	/// </summary>
	void onClickGC()
	{
	    if (_isSearching)
		    return;
        if (PvPManager.Instance.LeftTimes <= 0) 
		{
			addPower(true);
			return;
		}
		
		StartCoroutine("doStartGC");
	}
	
	/// <summary>
	/// Marks the session as Game Center and disconnects from Photon without the usual message. If
	/// the state already reads Disconnected right after the call, Photon is switched to offline
	/// mode. The two 0.3 s pauses space out the disconnect, the panel dismissal without going home,
	/// and the jump to the GC lobby.
	/// </summary>
	IEnumerator doStartGC()
	{
        PvPManager.Instance.IsUsingGameCenter = true;
        NetworkManager.Instance.IsShowDisconnectMsg = false;
        NetworkManager.Instance.Disconnect();
        if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
            PhotonNetwork.offlineMode = true;
        yield return new WaitForSeconds(0.3f);
        hide(false);
        yield return new WaitForSeconds(0.3f);
		HomeUIController.Instance.GoToGCLobby();
	}
	
	// Use this for initialization
	void Start() 
    {
        // Every time the panel starts, the game mode is forced to 1 vs 1, and the promo countdown
        // is told to write into this panel's label.
        PvPManager.Instance.PvPGameMode = PvPManager.PVP_GameMode.PVP_1VS1;
        PvPManager.Instance._promoTimer._text = _promoTimerText;
        _promoDiscount.gameObject.SetActive(PvPManager.Instance.InPromo);
        
        string formatString = "{0}";
        // The "{0}" format passes the text through unchanged, so a promo ratio of 0.25 shows as
        // "25%".
        Instance._promoDiscount.Text = string.Format(formatString, Mathf.RoundToInt(PvPManager.Instance.PromoData._ratio * 100) + "%");
	}
    
    void openReward()
    {
        PvPRewardListController.Instance.show();
    }
	
	void addPower()
	{
	    addPower(false);
	}
	
	/// <summary>
	/// Ignored during a search, so energy cannot be bought while matchmaking is running.
	/// </summary>
	void addPower(bool hasTitle)
	{
	    if (_isSearching)
		    return;
		
        showAddPowerPopup(hasTitle);
    }

    /// <summary>
    /// Yes calls doAddPower on this script by name, and No calls Close on PopupManager. The gem
    /// cost fills the localized message, and the title appears only when hasTitle is true, which is
    /// the out-of-energy path.
    /// </summary>
    public void showAddPowerPopup(bool hasTitle)
    {
        ButtonConfig yesBtn = new ButtonConfig();
        yesBtn._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
        yesBtn.script = this;
        yesBtn._method = "doAddPower";

        ButtonConfig noBtn = new ButtonConfig();
        noBtn._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
        noBtn.script = PopupManager.Instance;
        noBtn._method = "Close";

        string msg = string.Empty;
        msg = LanguageTextManager.GetString("IDS_PVP_ADD_ENERGY_POPUP_ANDROID");

        int gemCost = PvPManager.Instance.getAddPowerCost();
        msg = string.Format(msg, gemCost);

        PopupManager.Instance.ShowPopup(hasTitle ? LanguageTextManager.GetString("IDS_PVP_NO_ENERGY") : string.Empty,
                                        msg,string.Empty,string.Empty, null, yesBtn, null, noBtn, null);
    }
	
	//This method would only be called from the popup triggered by the above method.
	void doAddPower()
	{
	    // The popup is closed before energy is bought.
	    PopupManager.Instance.Close();
	    PvPManager.Instance.addPower();
	}
	
	/// <summary>
	/// Each icon before LeftTimes plays as filled and the rest as empty. For example, with 5 icons
	/// and LeftTimes 3, icons 0–2 get play(0, false) and icons 3–4 get play(0, true). The add
	/// button is live only below MaxTimes, and the MAX label shows only at MaxTimes.
	/// </summary>
	public void setEnergyPrograss()
	{
	    for (int i = 0; i < _energys.Length; i++)
		{
		    if (i < PvPManager.Instance.LeftTimes)
                _energys[i].play(0, false);
			else
			    _energys[i].play(0, true);
		}
		
		if (PvPManager.Instance.LeftTimes != PvPManager.Instance.MaxTimes)
		    _addPower.controlIsEnabled = true;
		else
		    _addPower.controlIsEnabled = false;
		_maxText.gameObject.SetActive(PvPManager.Instance.LeftTimes == PvPManager.Instance.MaxTimes);
	}
	
    public void onCountDownTimeUp(TimerController sender, int passTime)
    {
        // passTime is the elapsed time the timer reports; PvPManager turns it into energy before
        // the icons are redrawn.
        PvPManager.Instance.recoverPower(passTime);
        setEnergyPrograss();
    }
	
	void onCheckRank()
	{
        // While the rank panel is open, a second rank request is not sent.
        if (PvPRankController.Instance.isShow())
            return;
        PvPManager.Instance.requestRank();
	}
	
	private void closePopup()
	{
	    PopupManager.Instance.Close();
	}
	
	/// <summary>
	/// When the tournament is closed, only a notice popup is shown; otherwise the status bar is
	/// hidden and the rank panel opens with the reward count.
	/// </summary>
	public void onReceiveRank(bool isRankClose)
	{
	    if (isRankClose)
		{
		    PopupManager.Instance.ShowGeneralPopup(LanguageTextManager.GetString("IDS_PVP_TOURNAMENT_END") ,LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "closePopup");
			return;
		}
		
		HomeStatesBarController.Instance.Show(false);
		PvPRankController.Instance.show(PvPManager.Instance.RankRewardNumber);
	}
    
    public void preShow()
    {
    }
	
	/// <summary>
	/// Started by name in onStart so that onCancel, onJoinRoom, onJoinRoomVALMELOR and
	/// onJoinRoomFailed can stop it with StopCoroutine("timeOutPvPLobby"). If none of them runs
	/// within 20 s, the connection is dropped.
	/// </summary>
	private IEnumerator timeOutPvPLobby()
    {
        yield return new WaitForSeconds(20.0f);
        NetworkManager.Instance.Disconnect();
    }
    
    public void show()
    {
        // Pad control goes to this panel before the already-showing check, so calling show again
        // still takes back the controller.
        if (PopupManager.Instance.IsSaveControl)
            PopupManager.Instance.SaveControl = handCtrl;
        else
            IGMPadCtrlManager.Instance.CurPadCtrl = handCtrl;
        if (_isShowing == true)
            return;
        _isSearching = false;
        _isShowing = true;

        HomeStatesBarController.Instance.EnableBuyButton();
        _panel.BringIn();
        // reset leaves Start enabled; it is disabled again below until waitForRoom runs, and stays
        // disabled when the tournament is closed, because waitForRoom is then never started.
        reset();

        _gcUI.GCIds = new string[]{HttpManager.Instance.GCID};
        _gcUI.load();

        _scoreNum.Text = PvPManager.Instance.Score + string.Empty;
        // Rank is zero-based and negative means unranked, so rank 0 shows as "# 1" and -1 shows as
        // "--".
        if (PvPManager.Instance.Rank < 0)
        {
            _rankNum.Text = "--";
        } else
        {
            _rankNum.Text = "# " + (PvPManager.Instance.Rank + 1);
        }

        int pvpWinningStreak = GameManager.Instance.PlayerProfile.PvPWinningStreak;
        _txtWinStreak.Text = string.Format(LanguageTextManager.GetString("IDS_PVPSTREAKCOUNT"), pvpWinningStreak);

        // A streak of 0 or 1 is hidden, so the label appears only from two wins in a row.
        if ( pvpWinningStreak > 1 )
            _txtWinStreak.Hide(false);
        else
            _txtWinStreak.Hide(true);

        // With no games played the rate stays 0 and avoids dividing by zero; for example, 7 wins
        // of 10 games gives 70 %.
        float currentPvpWinRate = 0;
        if (PvPManager.Instance.PvPTimes > 0)
            currentPvpWinRate = ((float)PvPManager.Instance.WinTimes) / ((float)PvPManager.Instance.PvPTimes) * 100;
        _winNum.Text = Mathf.RoundToInt(currentPvpWinRate) + "%";
        _powerNum.Text = PvPManager.Instance.PowerScore + string.Empty;
		_practicePowerNum.Text = PvPManager.Instance.PowerScore + string.Empty;
        setEnergyPrograss();
        _startBtn.controlIsEnabled = false;
        if (!PvPManager.Instance.IsRankClose)
        {
            _stateText.Text = LanguageTextManager.GetString("IDS_PVP_LOBBY_CONNECTING");
            StartCoroutine(waitForRoom());
        } else
        {
            _stateText.Text = LanguageTextManager.GetString("IDS_PVP_TOURNAMENT_END");
        }
        HomeStatesBarController.Instance.Show(true);
		onSetDaily();
		
		// Each of these popups is one-shot: its flag is cleared as soon as it is shown.
		if (PvPManager.Instance.ShouldShowScorePopup)
		{
		    PopupManager.Instance.ShowGeneralPopup(LanguageTextManager.GetString("IDS_PVP_DAILY_REWARD_POPUP"),LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "closePopup");
		    PvPManager.Instance.ShouldShowScorePopup = false;
		}
		if (_isShowReward)
		{
			PvPRewardPanelControl.Instance.show();
			_isShowReward = false;
		}

        if (HomeUIController.Instance)
            HomeUIController.Instance.isShowingPVP = true;
    }

	/// <summary>
	/// Unlike show, this has no already-showing guard, and it sets the lobby and practice objects
	/// directly after reset instead of trusting IsPractice. The hint reads the invalid-profile text
	/// first, then the no-GCID text, then the Game Center text. The hint popup opens only when
	/// isPopup is true and PracticePopupTime is 0.
	/// </summary>
	public void showPractice(bool isPopup)
	{
        if (PopupManager.Instance.IsSaveControl)
            PopupManager.Instance.SaveControl = handCtrl;
        else
            IGMPadCtrlManager.Instance.CurPadCtrl = handCtrl;
	    _isSearching = false;
        HomeStatesBarController.Instance.EnableBuyButton();
        _isShowing = true;
		PvPManager.Instance.checkPowerScore();
			
		_panel.BringIn();
        reset();
		
		_lobbyObj.SetActive(false);
		_practiceObj.SetActive(true);
		
		StartCoroutine(waitForRoom());
        
        HomeStatesBarController.Instance.Show(true);
        _title.Text = LanguageTextManager.GetString("IDS_PVP_PRACTICE_LOBBY");
        _practicePowerNum.Text = PvPManager.Instance.PowerScore + string.Empty;
        _txtWinStreak.Hide(true);

        setEnergyPrograss();
		
		if (GameManager.Instance.PlayerProfile.IsValid == false)
		{
			_practiceDes.Text = LanguageTextManager.GetString("IDS_PVP_PRACTICE_HINT_JB_ANDROID");
		}
        else if (string.IsNullOrEmpty(HttpManager.Instance.GCID))
		{
		    if (HomeUIController.Instance)
                HomeUIController.Instance.isShowingPVP = true;

            _practiceDes.Text = LanguageTextManager.GetString("IDS_PVP_PRACTICE_HINT_NOGC_ANDROID");
			if (isPopup && PvPManager.Instance.PracticePopupTime == 0)
            {
                if (HomeUIController.Instance)
                    HomeUIController.Instance.isShowingMessageClose = true;
				PopupManager.Instance.showMessClosePopup(LanguageTextManager.GetString("IDS_PVP_PRACTICE_HINT_NOGC_ANDROID"));
            }
		}
		else
		{
		    if (HomeUIController.Instance)
                HomeUIController.Instance.isShowingPVP = true;

		    _practiceDes.Text = LanguageTextManager.GetString("IDS_PVP_PRACTICE_HINT_GC_ANDROID");
		    
			if (isPopup && PvPManager.Instance.PracticePopupTime == 0)
            {
                if (HomeUIController.Instance)
                    HomeUIController.Instance.isShowingMessageClose = true;
				PopupManager.Instance.showMessClosePopup(LanguageTextManager.GetString("IDS_PVP_PRACTICE_HINT_GC_ANDROID"));
            }
		}
		
	}
	
	public void onSetDaily()
	{
	    PvPRewardListController.Instance.setup();
	}
	
	/// <summary>
	/// After 0.5 s, Start is enabled and any timed wait is dropped; this is the only place show's
	/// disabled Start gets turned back on.
	/// </summary>
	private IEnumerator waitForRoom()
    {
        yield return new WaitForSeconds(0.5f);

        _startBtn.controlIsEnabled = true;
        _stateText.Text = string.Empty;
        waitStartTime = -1.0f;    
    }
	
	public void hide()
	{
	    hide(true);
	}
	
	public void hide(bool isBackHome)
	{
	    // The panel refuses to close while the rank panel is open.
	    if (PvPRankController.Instance.isShow())
		    return;
        Logger.log(LOG_TYPE.Normal, "onCancel()");
        _isShowing = false;
        _panel.Dismiss();
        _rooms.Clear();
        onCancel();
		// Only a return home turns PvP networking off and schedules the isShowingPVP clear.
		// hide(false) keeps networking on for the Game Center flows.
		if (isBackHome)
		{
			onceIsEnough = false;
			waitAFrame = true;
			NetworkManager.Instance.IsPVPEnabled = false;
			HomeUIController.Instance.GoToHome();
		}
	}
	
	void onStart()
	{
	    if (PvPRankController.Instance.isShow())
		    return;
		
		// A missing key counts as online; any stored value other than 1 blocks matchmaking with
		// the server-down message.
		if ( PlayerPrefs.HasKey("isPvPServerOnLine") && 
             (PlayerPrefs.GetInt("isPvPServerOnLine") != 1))
		{
			NetworkManager.Instance.PopUpErrorMessage(LanguageTextManager.GetString("IDS_PVP_SERVER_DOWN"), LanguageTextManager.GetString("IDS_BUTTON_CLOSE"), "OnHandleDisconnected");
			return;
		}
		
		if (PvPManager.Instance.LeftTimes <= 0)
		{
			addPower(true);
			return;
		}
		
        // From here, Start becomes Cancel, the back, rank, reward, GC and view-invites buttons go
        // away, and isShowingCancel sends Escape to onCancel. reset or showStartBtn later undoes
        // all of this.
        StartCoroutine("timeOutPvPLobby");

        HomeStatesBarController.Instance.DisableBuyButton();
        _isSearching = true;
        _stateText.Text = LanguageTextManager.GetString("IDS_PVP_CONNECTING");
        _rooms.Clear();
        _rankBtn.controlIsEnabled = false;
		_rewardBtn.controlIsEnabled = false;
        _backBtn.gameObject.SetActive(false);
        _startBtnText.Text = LanguageTextManager.GetString("IDS_PVP_CANCEL");
        _startBtn.methodToInvoke = "onCancel";

        _gcButton.gameObject.SetActive(false);
        pvp_view_invites_btn.gameObject.SetActive(false);
        HomeUIController.Instance.isShowingCancel = true;
        // The stage is chosen before the room exists, so the room and any later LaunchServer use
        // the same level.
        GameManager.Instance.SelectedStageId = PvPManager.Instance.getLevelId();

        VALMELORNetworkManager.Instance.Reset();
        VALMELORNetworkManager.Instance.CreateRoomForPvP(false);
	}
	
	public void HandleMatching()
	{
		if (_currMatchStep < _matchTotalStep)
		{
			string conditionStr = PvPManager.Instance.GetMatchCondition(_currMatchStep);
			ConsoleManager.Instance.OutputToConsole("pvp match condition : " + conditionStr, EW_OUTPUT_TYPE.NETWORK);
			PhotonNetwork.JoinRandomRoom(LobbyID, LobbyType.SqlLobby, conditionStr);
			_currMatchStep++;
		}
		else
		{
			ConsoleManager.Instance.OutputToConsole("Not Found Match ! Create a new pvp room .", EW_OUTPUT_TYPE.NETWORK);
			GameManager.Instance.SelectedStageId = PvPManager.Instance.getLevelId();
			NetworkManager.Instance.LaunchServer();
		}
	}

    /// <summary>
    /// Each frame, the GC and view-invites buttons are kept shown in practice while the back button
    /// is visible, and kept hidden outside practice. The Escape and wait-time checks follow.
    /// </summary>
    void Update()
    {
        if (_isChallengingFriends || _isViewingInvites)
            return;

        if (waitAFrame)
        {
            waitAFrame = false;
            HomeUIController.Instance.isShowingPVP = false;
        }

        if (PvPManager.Instance.IsPractice)
        {
            if (!_backBtn.IsHidden())
            {
                _gcButton.gameObject.SetActive(true);

                if ( pvp_view_invites != null )
                    pvp_view_invites.SetActive(true);
            }
        } else
        {
            _gcButton.gameObject.SetActive(false);

            if ( pvp_view_invites != null )
                pvp_view_invites.SetActive(false);
        }

        if (Input.GetKeyUp(KeyCode.Escape) && !HomeUIController.Instance.isShowingTournamentReward)
        {
            // During a search Escape cancels; otherwise it closes the panel only when no message,
            // leaderboard or reward overlay is flagged.
            if (HomeUIController.Instance.isShowingCancel)
                onCancel();
            else
                if (!_backBtn.IsHidden() && HomeUIController.Instance && HomeUIController.Instance.isShowingPVP &&
                    !HomeUIController.Instance.isShowingMessageClose &&
                    !HomeUIController.Instance.isShowingLeaderBoards &&
                    !HomeUIController.Instance.isShowingRewards)
                    hide();    
        }

        if (waitStartTime != -1.0f && (Time.time - waitStartTime > waitEventTime))
        {
            PluginManager.Instance.trackPvPWait();
            waitStartTime = -1.0f;
        }	
    }

    void OnDestroy()
    {
        _instance = null;
    }
    
    /// <summary>
    /// Returns a negative value when p1 has the smaller ID, so a sort with it puts players in
    /// ascending ID order.
    /// </summary>
    int CompareIndices(PhotonPlayer p1, PhotonPlayer p2)
    {
    	return (p1.ID - p2.ID);
    }
    
    /// <summary>
    /// Needs PhotonNetwork.room to be set. Closing and hiding the room keeps any other player from
    /// joining once the fight begins.
    /// </summary>
    void startLevel()
    {
        SoundManager.Instance.PlaySoundEffect("ui_button_fight");
        PhotonNetwork.room.open = false;
        PhotonNetwork.room.visible = false;
        _hasStart = true;
        _startBtn.controlIsEnabled = false;
    }
    
    //Treat like the onCancelPressed of UI
    void onCancel()
    {
        // isShowingCancel is cleared before the rank check, so Escape stops routing here even when
        // the rest is skipped. Start is left disabled, so the onLeaveRoom that follows schedules
        // showStartBtn to restore the idle lobby.
        HomeUIController.Instance.isShowingCancel = false;
        
        if (PvPRankController.Instance.isShow())
            return;
            
        Logger.log(LOG_TYPE.Normal, "onCancel()");
        NetworkManager.Instance.LeaveRoom();

        if (!_isChallengingFriends && !_isViewingInvites)
           VALMELORNetworkManager.Instance.Reset();

        _startBtn.controlIsEnabled = false;
        _stateText.Text = string.Empty;
        StopCoroutine("timeOutPvPLobby");
    }

    /// <summary>
    /// Starts the wait clock that Update reports after 120 s.
    /// </summary>
    public void onCreatedRoom()
    {
        _stateText.Text = LanguageTextManager.GetString("IDS_PVP_SEARCHING");
        waitStartTime = Time.time;
    }
    
    /// <summary>
    /// Puts the screen back to idle: Start shows its start text and calls onStart, the other
    /// buttons come back, and the title and panel contents follow IsPractice.
    /// </summary>
    private void reset()
    {
        _startBtnText.Text = LanguageTextManager.GetString("IDS_PVP_BATTLE_START");
        _stateText.Text = string.Empty;
        waitStartTime = -1.0f;
        
        _startBtn.methodToInvoke = "onStart";
        _isInRoom = false;
        _hasStart = false;
        _startBtn.controlIsEnabled = true;
        _rankBtn.controlIsEnabled = true;
		_rewardBtn.controlIsEnabled = true;
        _backBtn.gameObject.SetActive(true);
		
		_lobbyObj.SetActive(!PvPManager.Instance.IsPractice);
		_practiceObj.SetActive(PvPManager.Instance.IsPractice);
		
		_changeMode.gameObject.SetActive(false);
		
        IsPvPChallengeFriends = false;
        if (PvPManager.Instance.IsPractice)
        {
            _title.Text = LanguageTextManager.GetString("IDS_PVP_PRACTICE_LOBBY");
        }
        else
        {
            _title.Text = LanguageTextManager.GetString("IDS_PVP_LOBBY");
        }
		onSetDaily();
    }

    /// <summary>
    /// Ignored when PvP networking is off or when practice runs through Game Center. Otherwise
    /// NetworkManager's DoCheckingTimeOut coroutine is stopped by name, the connection is dropped,
    /// and a visible panel returns to idle.
    /// </summary>
    public void onError()
    {
        if (!NetworkManager.Instance.IsPVPEnabled)
            return;
		
        if (PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter) 
            return;
        NetworkManager.Instance.StopCoroutine("DoCheckingTimeOut");
        NetworkManager.Instance.Disconnect();
        if (IsShowing)
            reset();
    }
    
    /// <summary>
    /// Needs PhotonNetwork.room to be set. Start, now acting as Cancel, is put back to the NORMAL
    /// state only while the room still has free places.
    /// </summary>
    public void onJoinRoom()
    {
        if (!NetworkManager.Instance.IsPVPEnabled)
            return;
		
        StopCoroutine("timeOutPvPLobby");
        _stateText.Text = LanguageTextManager.GetString("IDS_PVP_SEARCHING");
        _startBtnText.Text = LanguageTextManager.GetString("IDS_PVP_CANCEL");
        _startBtn.methodToInvoke = "onCancel";
        if (PhotonNetwork.room.playerCount < PhotonNetwork.room.maxPlayers)
            _startBtn.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        _isInRoom = true;
        waitStartTime = Time.time;
        
		NetworkManager.Instance.StopCoroutine("DoCheckingTimeOut");
    }

    /// <summary>
    /// Works like onJoinRoom for the VALMELOR path, but does not time the wait, leaves the
    /// room-size check out, and assigns the network ID.
    /// </summary>
    public void onJoinRoomVALMELOR()
    {
        Logger.log(LOG_TYPE.Normal, "onJoinRoomVALMELOR()");
        if (!NetworkManager.Instance.IsPVPEnabled)
        {
            Logger.log(LOG_TYPE.Normal, "onJoinRoomVALMELOR() bailing out as its not PVP.");
            return;
        }

        StopCoroutine("timeOutPvPLobby");
        _stateText.Text = LanguageTextManager.GetString("IDS_PVP_SEARCHING");
        _startBtnText.Text = LanguageTextManager.GetString("IDS_PVP_CANCEL");
        _startBtn.methodToInvoke = "onCancel";
        
        _isInRoom = true;
        
		NetworkManager.Instance.StopCoroutine("DoCheckingTimeOut");
        setNID_VALMELOR();
    }

	public void startPvPLevel()
	{
        Logger.log(LOG_TYPE.Normal, "startPvPLevel()");
		setNID_VALMELOR();
        SoundManager.Instance.PlaySoundEffect("ui_button_fight");
		NetworkManager.Instance.StartLevel();
        _hasStart = true;
        _startBtn.controlIsEnabled = false;
    }

    /// <summary>
    /// The room creator gets NID 0 and the other player gets 1.
    /// </summary>
    public void setNID_VALMELOR()
    {
        Logger.log(LOG_TYPE.Normal, "setNID_VALMELOR() going to be " + ((VALMELORNetworkManager.Instance.LocalParticipant.IsRoomCreator) ? 0 : 1));
		NetworkManager.Instance.NID = (VALMELORNetworkManager.Instance.LocalParticipant.IsRoomCreator) ?  0 : 1;
    }
    
    /// <summary>
    /// When joining fails, this player hosts instead: the level is picked and a server is launched.
    /// This is skipped for practice through Game Center and when PvP networking is off.
    /// </summary>
    public void onJoinRoomFailed()
    {
        if (!NetworkManager.Instance.IsPVPEnabled)
            return;
        if (PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter) 
            return;
            
        StopCoroutine("timeOutPvPLobby");
		GameManager.Instance.SelectedStageId = PvPManager.Instance.getLevelId();
        NetworkManager.Instance.LaunchServer();
    }

    public void onConnectedToServer()
    {
        if (!NetworkManager.Instance.IsPVPEnabled)
            return;
    }
    
    /// <summary>
    /// Restores the idle lobby 2 s after leaving a room, but only when Start is disabled, as
    /// onCancel and startLevel leave it.
    /// </summary>
    public void onLeaveRoom()
    {
        if (!NetworkManager.Instance.IsPVPEnabled)
            return;
        Logger.log(LOG_TYPE.Normal, "onLeaveRoom");
        // Only one restore of the start button is pending at a time. showStartBtn and hide(true)
        // clear onceIsEnough again.
        if (!_startBtn.controlIsEnabled && !onceIsEnough)
        {
            StartCoroutine(showStartBtn(2.0f));
            onceIsEnough = true;
        }
    }
    
    /// <summary>
    /// Runs reset, re-enables the buy button and ends the search. In practice it redraws through
    /// showPractice(false), so no hint popup appears.
    /// </summary>
    private IEnumerator showStartBtn(float time)
    {
        yield return new WaitForSeconds(time);
		NetworkManager.Instance.StopCoroutine("DoCheckingTimeOut");
        reset();
        onceIsEnough = false;
        _isSearching = false;
        HomeStatesBarController.Instance.EnableBuyButton();
        if (PvPManager.Instance.IsPractice)
            showPractice(false);
    }
    
    public bool IsChanllengingFriends
    {
        get
        {
            return( _isChallengingFriends);
        }
    }

    public bool IsViewingInvites
    {
        get
        {
            return( _isViewingInvites);
        }
    }
    
    /// <summary>
    /// The GC button is disabled until the coroutine's final step. hide(false) runs onCancel before
    /// _isChallengingFriends is set, so the VALMELOR manager is reset there as well as in the
    /// coroutine.
    /// </summary>
    void InviteFriends()
    {
        _gcButton.enabled = false;
        hide(false);
        StartCoroutine("InviteFriendsCR");
    }
    
    /// <summary>
    /// After the flag is set, Update stops working until ResetFlags. The one-second wait lets the
    /// GC lobby open before the invite UI is requested.
    /// </summary>
    IEnumerator InviteFriendsCR()
    {
        Logger.log(LOG_TYPE.Normal, "InviteFriendsCR");
        VALMELORNetworkManager.Instance.Reset();
        VALMELORNetworkManager.Instance._isAutoMatchMode = false;
        _isChallengingFriends = true;
        
        LaunchGCPanel();
        yield return new WaitForSeconds(1.0f);
        VALMELORNetworkManager.Instance.InviteFriendsForPvP();
        
        _gcButton.enabled = true;
    }

    /// <summary>
    /// Same order as InviteFriends: the button stays disabled, and the panel hides before the flag
    /// is set.
    /// </summary>
    void ViewInvites()
    {
        pvp_view_invites_btn.enabled = false;
        hide(false);
        StartCoroutine("ViewInvitesCR");
    }
    
    IEnumerator ViewInvitesCR()
    {
        Logger.log(LOG_TYPE.Normal, "ViewInvitesCR");

        _isViewingInvites = true;
        
        LaunchGCPanel();
        yield return new WaitForSeconds(1.0f);
        PlayGameServices.ViewInvites();
        
        pvp_view_invites_btn.enabled = true;
    }
    
    public void LaunchGCPanel()
    {
        // Game mode is switched to Multiplay before the lobby opens.
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
        HomeUIController.Instance.DoToGCLobby();
    }

    /// <summary>
    /// Leaves the PvP panel without returning home and opens the Game Center panel.
    /// </summary>
    public void onJoinedRoom()
    {
        Logger.log(LOG_TYPE.Normal, "onJoinedRoom");
        hide(false);
        LaunchGCPanel();
    }    
    
    /// <summary>
    /// Clearing both flags makes Update and onCancel work normally again.
    /// </summary>
    public void ResetFlags()
    {
        Logger.log(LOG_TYPE.Normal, "ResetFlags()");
        _isChallengingFriends = false;
        _isViewingInvites = false;   
    }
    
    /// <summary>
    /// Also backs out of the Game Center lobby when it is showing.
    /// </summary>
    public void Reset()
    {
        Logger.log(LOG_TYPE.Normal, "Reset()");
        ResetFlags();
        if (GameCenterLobbyController.Instance.IsShowing)
            GameCenterLobbyController.Instance.BackToMainMenu();
    }
}
