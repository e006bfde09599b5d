/*
 * Drives the options screen: it wires each tab, toggle and button to handlers in this class, fills
 * their labels with localized strings, and keeps the toggles in step with the sound, notification
 * and store settings they control. Awake registers the singleton and sets up the unbind button and
 * the hand-navigation panels; Start then runs SetupTabs and the more-games badge setup. Tab
 * handlers refresh what their panel shows and call SetupBtnLink, which re-links the privacy and
 * back buttons to the active panel's buttons. The iCloud save and load flows go through
 * GameManager and report back with popups. On the About tab, Update scrolls the credits list.
 */
using UnityEngine;
using System;
using PlayHaven;

/// <summary>
/// Throughout this class a toggle's state 0 is the "on" label and state 1 is the "off" label, as
/// set in SetupTabs. The hide-store-item toggle is the one place where state 1 stands for the
/// setting being true.
/// </summary>
public class OptionsController : MonoBehaviour
{
	public UIPanelTab _soundTab;
	public UIPanelTab _serverTab;
	public UIPanelTab _aboutTab;
	public UIPanelTab _iCloudTab;

	public UIButton _backButton;
	public UIButton _moreGame;
	public UIButton _saveGame;
	public UIButton _loadGame;
	public UIStateToggleBtn _musicButton;
	public UIStateToggleBtn _soundButton;
	public UIStateToggleBtn _hideItemInStoreButton;
	public UIButton _privacyButton;
	public UIButton _unbindBtn;
	public SpriteText _unbindText;
	public SpriteText _uidText;
	public SpriteText _uid;
	public SpriteText _hideItemInStoreText;
	public UIStateToggleBtn _notificationButton;
	public SpriteText _notificationText;
	public SpriteText _aboutText;
	public SpriteText _iCloudText1;
	public SpriteText _iCloudText2;
	public SpriteText _soundText1;
	public SpriteText _soundText2;
	public GameObject _itemCardPrefab;
	public UIScrollList _aboutList;
	public PackedSprite _moreGameBadgeBg;
	public SpriteText _moreGameBadgeText;

	/// <summary>
	/// True only while the About tab is showing; Update scrolls the credits list only while this is
	/// set, and every other tab handler and the back button clear it.
	/// </summary>
	private bool _inAbout = false;
	/// <summary>
	/// Current position of the about list, passed to ScrollListTo. It runs from -0.05 up to 1.2 and
	/// then wraps.
	/// </summary>
	private float _scrollPos = 0;
	/// <summary>
	/// Assigned only on the non-VALMELOR path in SetupTabs; ServerTabTapped calls Refresh on it.
	/// </summary>
	private ServerCfgController _serverCfgController;

	public HandControl handCtrl;
	
    // Singleton instance for this class
    private static OptionsController _instance = null;	
	public static OptionsController Instance
	{
        get {
			return _instance;
		}
    }

    private void OnDestroy()
    {
        // Clears the singleton so Instance returns null once this screen is gone.
        _instance = null;
    }
	
	void Awake()
	{
        _instance = this;
		// Buttons call their handler by the method name stored as a string, so renaming a handler
		// means updating the matching string here and in SetupTabs.
		_unbindBtn.scriptWithMethodToInvoke = this;
		_unbindBtn.methodToInvoke = "onUnbind";
		_unbindText.Text = LanguageTextManager.GetString("IDS_PVP_UNLOCK_GC_BUTTON_ANDROID");
		
		// Walks every child transform, inactive ones excluded, to find the hand-navigation panels
		// by their GameObject names.
		Transform[] ts = this.GetComponentsInChildren<Transform>();
		foreach(Transform t in ts)
		{
			if (t.gameObject.name == "Panel1")
			{
				HandControl hc = t.gameObject.GetComponent<HandControl>();
				// Panel1's next link now goes two steps ahead and Panel3's previous link goes two
				// steps back, so hand navigation skips whatever panel lies between them in the
				// chain.
				hc._nextHandCtrl = hc._nextHandCtrl._nextHandCtrl;
			}
			else if (t.gameObject.name == "Panel3")
			{
				HandControl hc = t.gameObject.GetComponent<HandControl>();
				hc._prevHandCtrl = hc._prevHandCtrl._prevHandCtrl;
			}
		}
		
		_uidText.Text = LanguageTextManager.GetString("IDS_USER_ID");
		// The user ID stays blank until SoundTabTapped fills it for a player who has entered PvP.
		_uid.Text = string.Empty;
	}

	public void SetupMoreGamesButton()
	{
		// A count of 3 shows the badge with the text "3"; zero or a negative count hides both the
		// badge background and its text.
		int badgeCount = PluginManager.Instance.GetBadgeNumber();
		if (badgeCount > 0 )
		{
			_moreGameBadgeBg.Hide(false);
			_moreGameBadgeText.Hide(false);
			_moreGameBadgeText.Text = badgeCount.ToString();
		}
		else
		{
			_moreGameBadgeBg.Hide(true);
			_moreGameBadgeText.Hide(true);
		}
	}
	
	/// <summary>
	/// Asks for confirmation before unbinding. Yes calls doUnbind on this object, and No calls
	/// Close on PopupManager directly.
	/// </summary>
	public void onUnbind()
	{
		ButtonConfig btn_yes = new ButtonConfig();
		btn_yes.script = this;
		btn_yes._method = "doUnbind";
		btn_yes._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
		
		ButtonConfig btn_no = new ButtonConfig();
		btn_no.script = PopupManager.Instance;
		btn_no._method = "Close";
		btn_no._text = LanguageTextManager.GetString("IDS_BUTTON_NO");

		PopupManager.Instance.ShowPopup(string.Empty,
			LanguageTextManager.GetString("IDS_PVP_UNLOCK_GC_ANDROID"),
			string.Empty, string.Empty, null,
			btn_yes, null,
			btn_no, null
			);
	}
	
	/// <summary>
	/// Replaces the confirmation with a connecting message and then sends the unbind request.
	/// </summary>
	private void doUnbind()
	{
		PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_CONNECTING"));
		HttpManager.Instance.requestUnbind();
	}
	
	/// <summary>
	/// 1. Initilize tab's text
	/// 2. Remove the server tab in VALMELOR
	/// </summary>
	private void SetupTabs()
	{
		// With VALMELOR the server tab is hidden and the iCloud and About tabs move left by its width
		// to close the gap. Without VALMELOR the server config controller is looked up and refreshed
		// instead.
		if (VALMELORNetworkManager.UsingVALMELOR)
		{
			_serverTab.Hide(true);
			
			// The iCloud and About tabs are found by their paths under TabsOptions.
			GameObject iCloudGO = this.transform.Find("TabsOptions/TabICloud").gameObject;
			if (iCloudGO != null)
			{
				// Each tab moves left by exactly the hidden server tab's width.
				Vector3 offset = new Vector3(-_serverTab.width, 0, 0);
				iCloudGO.transform.position += offset;
			}
			GameObject aboutGO = this.transform.Find("TabsOptions/TabAbout").gameObject;
			if (aboutGO != null)
			{
				Vector3 offset = new Vector3(-_serverTab.width, 0, 0);
				aboutGO.transform.position += offset;
			}
		}
		else
		{
			_serverCfgController = this.GetComponentInChildren<ServerCfgController>();
			_serverCfgController.Refresh();
		}

		_soundTab.scriptWithMethodToInvoke = this;
		_soundTab.methodToInvoke = "SoundTabTapped";
		
		_aboutTab.scriptWithMethodToInvoke = this;
		_aboutTab.methodToInvoke = "AboutTabTapped";
		
		_iCloudTab.scriptWithMethodToInvoke = this;
		_iCloudTab.methodToInvoke = "ICloudTabTapped";
		
		_soundTab.Text = LanguageTextManager.GetString("IDS_SOUND_OPTIONS");

		// The iCloud panel's two description texts are looked up by name under TabsOptions/Panel4.
		Transform ot = this.gameObject.transform.FindChild("TabsOptions");
		ot= ot.FindChild("Panel4");
		GameObject cg; SpriteText st;

		cg = ot.gameObject.transform.Find("iCloudText1").gameObject;
		st = cg.GetComponent<SpriteText>();
		st.Text = LanguageTextManager.GetString("IDS_ICLOUD_SAVE_OR_LOAD_ANDROID");

		cg = ot.gameObject.transform.Find("iCloudText2").gameObject;
		st = cg.GetComponent<SpriteText>();
		st.Text = LanguageTextManager.GetString("IDS_ICLOUD_LOGIN_ANDROID");

		_serverTab.Text = LanguageTextManager.GetString("IDS_SERVER");		
		_iCloudTab.Text = LanguageTextManager.GetString("IDS_ICLOUD_ANDROID");
		_aboutTab.Text = LanguageTextManager.GetString("IDS_ABOUT");
		_soundText1.Text = LanguageTextManager.GetString("IDS_SOUND");
		_soundText2.Text = LanguageTextManager.GetString("IDS_MUSIC");
		
		_notificationText.Text = LanguageTextManager.GetString("IDS_NOTIFICATION");
		_notificationButton.scriptWithMethodToInvoke = this;
		_notificationButton.methodToInvoke = "NotificationButtonTapped";
		_notificationButton.stateLabels[0] = LanguageTextManager.GetString("IDS_ON");
		_notificationButton.stateLabels[1] = LanguageTextManager.GetString("IDS_OFF");
		_hideItemInStoreText.Text = LanguageTextManager.GetString("IDS_NAME_SETTING_EQUIPMENT_DISPLAY");

		// The notification toggle is set twice. The saved AndroidNotifications preference further
		// down determines its final state.
		if (PluginManager._localPushNotification)
		{
			_notificationButton.SetToggleState(0);
		}
		else
		{
			_notificationButton.SetToggleState(1);
		}
		
		_backButton.scriptWithMethodToInvoke = this;
		_backButton.methodToInvoke = "BackButtonTapped";
		
		_musicButton.scriptWithMethodToInvoke = this;
		_musicButton.methodToInvoke = "MusicButtonTapped";

		_hideItemInStoreButton.scriptWithMethodToInvoke = this;
		_hideItemInStoreButton.methodToInvoke = "HideItemButtonTapped";
		
		_soundButton.scriptWithMethodToInvoke = this;
		_soundButton.methodToInvoke = "SoundButtonTapped";
	
		_saveGame.spriteText.Text = LanguageTextManager.GetString("IDS_ICLOUD_SAVE");
		_saveGame.scriptWithMethodToInvoke = this;
		_saveGame.methodToInvoke = "SaveButtonTapped";
		
		_loadGame.spriteText.Text = LanguageTextManager.GetString("IDS_ICLOUD_LOAD");
		_loadGame.scriptWithMethodToInvoke = this;
		_loadGame.methodToInvoke = "LoadButtonTapped";
		
		_moreGame.Text = LanguageTextManager.GetString("IDS_MORE_GAME");
		_moreGame.scriptWithMethodToInvoke = this;
		_moreGame.methodToInvoke = "MoreGameButtonTapped";

		_privacyButton.Text = LanguageTextManager.GetString("IDS_PRIVACY_BUTTON");
		_privacyButton.scriptWithMethodToInvoke = this;
		_privacyButton.methodToInvoke = "PrivacyButtonTapped";
		
		_musicButton.stateLabels[0] = LanguageTextManager.GetString("IDS_ON");
		_musicButton.stateLabels[1] = LanguageTextManager.GetString("IDS_OFF");
		_soundButton.stateLabels[0] = LanguageTextManager.GetString("IDS_ON");
		_soundButton.stateLabels[1] = LanguageTextManager.GetString("IDS_OFF");
		_hideItemInStoreButton.stateLabels[0] = LanguageTextManager.GetString("IDS_ON");
		_hideItemInStoreButton.stateLabels[1] = LanguageTextManager.GetString("IDS_OFF");
		
		if (SoundManager.Instance.EnableBGM)
		{
			_musicButton.SetToggleState(0);
		}
		else
		{
			_musicButton.SetToggleState(1);
		}
		
		if (SoundManager.Instance.EnableSFX)
		{
			_soundButton.SetToggleState(0);
		}
		else
		{
			_soundButton.SetToggleState(1);
		}
		
		// Only the exact string "true" counts as enabled. A missing key or any other value shows
		// the toggle as off.
		if (PlayerPrefs.GetString("AndroidNotifications")=="true")
		{
			_notificationButton.SetToggleState(0);
		}
		else
		{
			_notificationButton.SetToggleState(1);
		}
		

		// A profile that hides store items by power shows toggle state 1.
		if (GameManager.Instance.PlayerProfile.IsHideStoreItemByPower)
		{
			_hideItemInStoreButton.SetToggleState(1);
		}
		else 
		{
			_hideItemInStoreButton.SetToggleState(0);
		}
		
		// setup about list
		_aboutList.AddItem(_itemCardPrefab);
		// The version name fills the localized about template, and the plugin license text is
		// appended after it.
		String about = string.Format(LanguageTextManager.GetString("IDS_ABOUT_CONTENT_ANDROID"), AJavaTools.GameInfo.GetVersionName());
		about += Zenmetor.Plugins.AJavaTools_Private.Licensing.GetPluginsLicenses();
	    string sReplace = "\n";
		// Literal backslash-n sequences in the combined text become real line breaks. A blank line
		// and the build tag are then added at the end.
		_aboutText.Text = about.Replace("\\n", sReplace);
		_aboutText.Text += "\n\n" + AJavaTools.Properties.GetBuildTag();

		// Runs last so the iCloud tab and the save and load buttons match the platform's current
		// support.
		RefreshICloud();
	}
	
	/// <summary>
	/// Flips the toggle and applies the new value in four places: the PluginManager flag, the
	/// platform notification manager, the saved AndroidNotifications preference that SetupTabs
	/// reads back, and an analytics event. PlayerPrefs.Save writes the preference to disk right
	/// away.
	/// </summary>
	public void NotificationButtonTapped()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		if (_notificationButton.ToggleState() == 0)
		{
			_notificationButton.SetToggleState(1);
			PluginManager._localPushNotification = false;
			
			ANotificationManager.SetEnabled(false);
			PlayerPrefs.SetString("AndroidNotifications", "false");
			PlayerPrefs.Save();
			AStats.Flurry.LogEvent("NOTIFICATIONS_TOGGLED", "false");
		}
		else
		{
			_notificationButton.SetToggleState(0);
			PluginManager._localPushNotification = true;
			
			ANotificationManager.SetEnabled(true);
			PlayerPrefs.SetString("AndroidNotifications", "true");
			PlayerPrefs.Save();
			AStats.Flurry.LogEvent("NOTIFICATIONS_TOGGLED", "true");
		}
	}
	
	/// <summary>
	/// Without system support the iCloud tab is both hidden and disabled. With support, the tab is
	/// shown, and save and load are enabled only when CheckICloudAvailable reports an available
	/// account.
	/// </summary>
	private void RefreshICloud()
	{
		if (!PluginICloud.IsSystemSupport)
		{
			_iCloudTab.Hide(true);
			_iCloudTab.controlIsEnabled = false;
		}
		else
		{
			_iCloudTab.controlIsEnabled = true;
			_iCloudTab.Hide(false);

			if (PluginICloud.CheckICloudAvailable())
			{
				_saveGame.controlIsEnabled = true;
				_loadGame.controlIsEnabled = true;
			}
			else
			{
				_saveGame.controlIsEnabled = false;
				_loadGame.controlIsEnabled = false;
			}
		}
	}

	/// <summary>
	/// Unity passes false when the app resumes, so iCloud availability is checked again in case it
	/// changed while the app was paused.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		if (pause == false)
		{
			RefreshICloud();
		}
	}
	
	public void ICloudTabTapped()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		_inAbout = false;
		RefreshICloud();
		SetupBtnLink();
	}
	
	/// <summary>
	/// State 0 switches to 1 and sets the profile's hide flag to true; any other state switches
	/// back to 0 and clears the flag.
	/// </summary>
	public void HideItemButtonTapped()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		if (_hideItemInStoreButton.ToggleState() == 0)
		{
			_hideItemInStoreButton.SetToggleState(1);
			GameManager.Instance.PlayerProfile.IsHideStoreItemByPower = true;
		}
		else 
		{
			_hideItemInStoreButton.SetToggleState(0);
			GameManager.Instance.PlayerProfile.IsHideStoreItemByPower = false;
		}
	}
	
	public void MusicButtonTapped()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		if (_musicButton.ToggleState() == 0)
		{
			_musicButton.SetToggleState(1);
			SoundManager.Instance.EnableBGM = false;
		}
		else 
		{
			_musicButton.SetToggleState(0);
			SoundManager.Instance.EnableBGM = true;
		}
	}

	/// <summary>
	/// Selects a tab from code by setting its Value.
	/// </summary>
	public void EnableSound()
	{
		_soundTab.Value = true;
	}

	public void EnableICloud()
	{
		_iCloudTab.Value = true;
	}

	/// <summary>
	/// The click sound plays only after effects are switched on, so switching them off makes no
	/// sound.
	/// </summary>
	public void SoundButtonTapped()
	{
		if (_soundButton.ToggleState() == 0)
		{
			_soundButton.SetToggleState(1);
			SoundManager.Instance.EnableSFX = false;
		}
		else 
		{
			_soundButton.SetToggleState(0);
			SoundManager.Instance.EnableSFX = true;
			SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		}
	}
	
	/// <summary>
	/// Before re-linking navigation, the panel is refreshed from live state. The unbind button and
	/// user ID label appear only for players who have entered PvP, and the music and sound toggles
	/// are resynced with SoundManager in case they changed elsewhere.
	/// </summary>
	public void SoundTabTapped()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		_inAbout = false;
		
		_unbindBtn.controlIsEnabled = PvPManager.Instance.HasEnterPvP;
		_uidText.Hide(!PvPManager.Instance.HasEnterPvP);
		if (PvPManager.Instance.HasEnterPvP)
		{
			_uid.Text = PvPManager.Instance.UserID;
		}
		else
		{
			_uid.Text = string.Empty;
		}
		
		if (SoundManager.Instance.EnableBGM)
		{
			_musicButton.SetToggleState(0);
		}
		else
		{
			_musicButton.SetToggleState(1);
		}
		if (SoundManager.Instance.EnableSFX)
		{
			_soundButton.SetToggleState(0);
		}
		else
		{
			_soundButton.SetToggleState(1);
		}
		
		SetupBtnLink();
	}
	
	public void ServerTabTapped()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		_inAbout = false;
		_serverCfgController.Refresh();
		SetupBtnLink();
	}
	
	/// <summary>
	/// The list restarts from the top only when entering About from another tab. Tapping About
	/// again while it is showing keeps the current scroll position.
	/// </summary>
	public void AboutTabTapped()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		if (_inAbout == false)
		{
			_inAbout = true;
			_scrollPos = 0;
			_aboutList.ScrollListTo(_scrollPos);
		}	
		
		SetupBtnLink();
	}
	
	/// <summary>
	/// Network and sign-in checks come first; if either returns false, nothing else happens, not
	/// even the click sound. The save result picks the message, and the OK button is passed in a
	/// different button slot for success and failure. Either way the OK button calls
	/// SaveICloudDone.
	/// </summary>
	public void SaveButtonTapped()
	{
		if ( !GameManager.Instance.AttemptNetworkAction(delegate { return; }) )
			return;
		if ( !GameManager.Instance.AttemptSignIn() )
			return;
		
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		
		ButtonConfig btn = new ButtonConfig();
		btn._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
		btn.script = this;
		btn._method = "SaveICloudDone";
		
		bool ret = GameManager.Instance.SaveToICloud();
		if (ret)
		{
			PopupManager.Instance.ShowPopup(
				string.Empty, LanguageTextManager.GetString("IDS_ICLOUD_SAVE_FILE_QUEUE_ANDROID"),
				string.Empty, string.Empty, null,
				null, btn,
				null, null
			);
		}
		else
		{
			PopupManager.Instance.ShowPopup(
				string.Empty, LanguageTextManager.GetString("IDS_POPUP_BU_HC"),
				string.Empty, string.Empty, null,
				btn, null,
				null, null
			);
		}
	}
	
	public void SaveICloudDone()
	{
		PopupManager.Instance.Close();
	}
	
	public void LoadICloudDone()
	{
		PopupManager.Instance.Close();
	}
	
	/// <summary>
	/// Callback passed to LoadFromICloud. SUCCESS and FAILED close the waiting popup opened by
	/// LoadButtonTapped before showing their own message. After a successful load, the stage select
	/// screen, if present, recomputes its tower lock states.
	/// </summary>
	public void LoadICloudResult(GameManager.ICloudResultState rr, int surplusSeconds)
	{
		ButtonConfig btn = new ButtonConfig();
		btn._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
		btn.script = this;
		btn._method = "LoadICloudDone";
		
		switch (rr)
		{
			case GameManager.ICloudResultState.SUCCESS:
				PopupManager.Instance.Close();
				PopupManager.Instance.ShowPopup(
					string.Empty, LanguageTextManager.GetString("IDS_ICLOUD_SAVE_FILE_SUCCESSFULLY_LOADED_ANDROID"),
					string.Empty, string.Empty, null,
					null, btn,
					null, null
				);
				// Refresh tower
				if (null != StageSelectController.Instance)
				{
					StageSelectController.Instance.RefreshTowerLockStats();
				}
				break;
			case GameManager.ICloudResultState.FAILED:
				PopupManager.Instance.Close();
				PopupManager.Instance.ShowPopup(
					string.Empty, LanguageTextManager.GetString("IDS_ICLOUD_UNABLE_FIND_FILE_ANDROID"),
					string.Empty, string.Empty, null,
					null, btn,
					null, null
				);
				break;
			case GameManager.ICloudResultState.COOLDOWNING:
				string format = LanguageTextManager.GetString("IDS_ICLOUD_LOAD_CD");
				// The cooldown message shows the configured cooldown length as a TimeSpan; for
				// example, 90 seconds formats as 00:01:30.
				TimeSpan ts = new TimeSpan(0, 0, GameManager.Instance.LateGameConst._iCloudLoadCDTimeSeconds);
				PopupManager.Instance.ShowPopup(
					string.Empty, string.Format(format, ts.ToString()),
					string.Empty, string.Empty, null,
					null, btn,
					null, null
				);
				break;
		}
	}
	
	public void LoadButtonTapped()
	{
		if ( !GameManager.Instance.AttemptNetworkAction(delegate { return; }) )
			return;
		if ( !GameManager.Instance.AttemptSignIn() )
			return;
		
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		
		// A popup with no buttons stays up while the load runs. LoadICloudResult replaces it when
		// the result arrives.
		PopupManager.Instance.ShowPopup(
			string.Empty, LanguageTextManager.GetString("IDS_ICLOUD_LOAD"),
			string.Empty, string.Empty, null,
			null, null,
			null, null
		);
		
		// The load runs as a coroutine on this component with 15 as its first argument, so it
		// stops if this object is destroyed.
		StartCoroutine(GameManager.Instance.LoadFromICloud(15f, LoadICloudResult));
	}
	
	public void MoreGameButtonTapped()
	{
		Debug.Log("MoreGamesTapped");
		// Unlike save and load, the result of AttemptNetworkAction is ignored here.
		GameManager.Instance.AttemptNetworkAction(PluginManager.Instance.ShowPlayHaven_MoreGame);
	}
	
	public void ClosePopup()
	{
		PopupManager.Instance.Close();
	}
	
	public void PrivacyButtonTapped()
	{
		Application.OpenURL("http://www.publisher.example/legal");
	}
	
	public void BackButtonTapped()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		_inAbout = false;
		// Navigates home and then clears the options-showing flag on HomeUIController.
		HomeUIController.Instance.GoToHome(false);
		HomeUIController.Instance.isShowingOptions = false;
	}
	
	void Start()
	{
		// SetupTabs must run before any tab handler, because it assigns the handlers and the
		// server config controller.
		SetupTabs();
		SetupMoreGamesButton();
		
		if (!GameManager.Instance.IsServerTimeValid())
		{
			GameManager.Instance.requestServerTime();
		}
	}
	
	void Update()
	{
		// Each frame the position grows by 0.03 times the frame time. Going from 0 to 1.2 takes 40
		// seconds, and after wrapping to -0.05 each later pass takes about 41.7 seconds. Because
		// the position is reset below 1.2 on the same frame it passes that value, scrolling never
		// stops while About is open.
		if (true == _inAbout)
		{
			if (_scrollPos < 1.2f)
			{
				_scrollPos += 0.03f * Time.deltaTime;
				if (_scrollPos > 1.2f)
				{
					_scrollPos = -0.05f;
				}
				_aboutList.ScrollListTo(_scrollPos);
			}
		}
	}
	
	/// <summary>
	/// Re-links the directional navigation for the panel now showing. Only the links named here are
	/// reassigned; links from an earlier tab stay in place unless overwritten.
	/// </summary>
	private void SetupBtnLink()
	{
		ButtonLink privacyLink = _privacyButton.GetComponent<ButtonLink>();
		ButtonLink backLink = _backButton.GetComponent<ButtonLink>();

		// The next hand-control panel's list moves down to the privacy button, and privacy no
		// longer moves up into a list item.
		handCtrl._nextHandCtrl._listBtnDown = privacyLink;
		privacyLink._upToItem = false;
		
		if (_soundTab.Value)
		{
			ButtonLink notificationLink = _notificationButton.GetComponent<ButtonLink>();
			ButtonLink unbindLink = _unbindBtn.GetComponent<ButtonLink>();
			
			// On the sound tab, privacy links up to the notification toggle and left to the unbind
			// button, and back links right to unbind.
			privacyLink._up = notificationLink;
			privacyLink._left = unbindLink;
			
			backLink._right = unbindLink;
		}
		else if (_aboutTab.Value)
		{
			privacyLink._left = backLink;
			backLink._right = privacyLink;
		}
		else if (_iCloudTab)
		{
			ButtonLink loadGameLink = _loadGame.GetComponent<ButtonLink>();
			privacyLink._up = loadGameLink;
			privacyLink._left = backLink;
			backLink._right = privacyLink;
		}
	}
}
