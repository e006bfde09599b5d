/*
 * Drives a two-player lobby panel in which the local player is either host or guest. Show wires
 * the button callbacks, leaves any current room, resets the aliases and calls OnHostChanged, which
 * chooses buttons and status text from NetworkManager's _isGCHost flag. Show then hides the join
 * button and scans the child transforms, which sets the name and icon fields it uses afterwards.
 * From there the create button leads to GoToCreateGCRoom, switch host to OnSwitchHost and back to
 * BackToMainMenu, while ShowBattleButton and onPlayersJoinedMatch update the panel as a match
 * forms. HomeUIController's isShowingChallengeFriends flag is shared with Update, which lets
 * Escape go back only while that flag is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Plugins.ASocial;

public class GameCenterLobbyController : MonoBehaviour {
	
	private static GameCenterLobbyController _instance = null;
	/// <summary>
	/// Returns the cached scene instance and searches the scene again when the cache is empty or
	/// its object has been destroyed, since Unity's overloaded null test catches both. The result
	/// is null if no such component exists in the scene.
	/// </summary>
	public static GameCenterLobbyController Instance { 
		get {
			if(_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(GameCenterLobbyController)) as GameCenterLobbyController;
			}
			return _instance; 
		}
	}
	
	public SpriteText _message = null;
	public SpriteText _title = null;
	
	public SpriteText _hostStatusInfo = null;
	public SpriteText _clientStatusInfo = null;
	
	public UIButton _createButton = null;
	public UIButton _JoinButton = null;
	public UIButton _SwitchHostButton = null;
	
	public UIButton _backButton = null;
	public UIStateToggleBtn _voiceButton = null;
	/// <summary>
	/// Index values passed to the voice toggle's SetToggleState; ON is 0.
	/// </summary>
	public enum TOGGLE_STATE
	{
		ON = 0,
		OFF = 1,
	}
	
	public GameObject _hostPhoto = null;
	public GameObject _clientPhoto = null;
	public Texture2D _defPhotoTexture = null;
	
	public GameObject _hostGCName = null;
	public GameObject _clientName = null;
	
	/// <summary>
	/// Filled by RetrieveGameCenterPhoto, with the order of the pair swapped between the host and
	/// guest branches of OnHostChanged.
	/// </summary>
	string _hostId = null;
	string _clientId = null;
	
	string _hostAlias = null;
	string _clientAlias = null;
	
	string _hostServerAddress = null;
	public string HostServerAddress
	{
		get{return _hostServerAddress;}
		set{_hostServerAddress = value;}
	}
	
	string _matchClientAlias = null;
	public string MatchClientAlias
	{
		get{return _matchClientAlias;}
	}
	
	string _invitedRoomName = null;
	public string InvitedRoomName
	{
		get{return _invitedRoomName;}
		set{_invitedRoomName = value;}
	}
	
	/// <summary>
	/// True between Show and Hide; GameCenterplayerDataLoaded returns early while it is false.
	/// </summary>
	bool _showing = false;
	public bool IsShowing
	{
		get{return _showing;}
	}
	
	bool _isAutoJoinEnabled = false;
	public bool IsAutoJoinEnabled
	{
		get{return _isAutoJoinEnabled;}
		set{_isAutoJoinEnabled = value;}
	}
	
	/// <summary>
	/// Auto-join starts enabled, so the guest branch of OnHostChanged keeps the join button hidden
	/// until something clears the flag.
	/// </summary>
	void Awake () 
	{
		_isAutoJoinEnabled = true;
	}
	
	void OnDestroy ()
	{
		_instance = null;
	}
	
	public void Show ()
	{
        _title.Text = LanguageTextManager.GetString("IDS_LOBBY");

        _createButton.Text = LanguageTextManager.GetString("IDS_BUTTON_CREATE");
        _createButton.methodToInvoke = "GoToCreateGCRoom";
        _createButton.scriptWithMethodToInvoke = this;

        _JoinButton.Text = LanguageTextManager.GetString("IDS_PVP_BATTLE_START");
        _JoinButton.methodToInvoke = "Join";
        _JoinButton.scriptWithMethodToInvoke = this;


        _voiceButton.methodToInvoke = "OnTapVoiceButton";
        _voiceButton.scriptWithMethodToInvoke = this;

        _SwitchHostButton.Text = LanguageTextManager.GetString("IDS_BUTTON_SWITCH_HOST");
        _SwitchHostButton.methodToInvoke = "OnSwitchHost";
        _SwitchHostButton.scriptWithMethodToInvoke = this;


        _backButton.methodToInvoke = "BackToMainMenu";
        _backButton.scriptWithMethodToInvoke = this;

        // Leaving the room and clearing the list of players who loaded the level means the lobby
        // opens outside any room.
        NetworkManager.Instance.LeaveRoom();
        NetworkManager.Instance.LoadLevelSuccessPlayerList.Clear();

        _showing = true;
		
		_hostAlias = string.Empty;
		_clientAlias = string.Empty;
		
		_matchClientAlias = string.Empty;
		NetworkManager.Instance.MatchClientAlias = string.Empty;
		
		// Picks the host or guest layout. The join button state it sets is overridden a few lines
		// below, where the join button is hidden in both cases.
		OnHostChanged();
		
		// The toggle is reset to ON (index 0) and passed to the handler before the button itself
		// is hidden.
		_voiceButton.SetToggleState((int)TOGGLE_STATE.ON);
		OnVoiceEnableChanged(ref _voiceButton);
		_voiceButton.gameObject.SetActive(false);
		
		_message.gameObject.SetActive(false);
		_clientStatusInfo.gameObject.SetActive(false);
        _JoinButton.Hide(true);
        // This must run before the name and icon lines below, because hostName, clientName,
        // hostIcon and clientIcon are assigned only while the children are scanned and stay null
        // until then.
        ProcessChildren(base.GetComponentsInChildren<Transform>());

        // In practice PvP the switch-host option is removed, the create button is relabelled as a
        // start button and the title is built from two strings.
        if (NetworkManager.Instance.IsPVPEnabled)
        {
            if (PvPManager.Instance.IsPractice)
            {
                _SwitchHostButton.gameObject.SetActive(false);
                _createButton.Text = LanguageTextManager.GetString("IDS_START");
                _title.Text = LanguageTextManager.GetString("IDS_PVP_PRACTICE_LOBBY") + LanguageTextManager.GetString("IDS_PVP_GC_LOBBY");
            }
        }



        // The host slot shows the local display name, and the guest slot waits until
        // onPlayersJoinedMatch fills it. The thumbnail is applied only when present, so otherwise
        // the icon keeps its current texture.
        hostName.Text = PlayGameServices.GetDisplayName();
        clientName.Text = LanguageTextManager.GetString("IDS_WAITING");

        if (VALMELORNetworkManager.Instance.LocalParticipant.ProfilePictureThumbnail != null)
        {
          hostIcon.SetTexture(VALMELORNetworkManager.Instance.LocalParticipant.ProfilePictureThumbnail);
        }
        IGMPadCtrlManager.Instance.CurPadCtrl = handCtrl;
	}
	
	/// <summary>
	/// StopCoroutine with a name stops only coroutines that were started with StartCoroutine using
	/// that same name.
	/// </summary>
	public void Hide ()
	{
		_showing = false;
		_hostStatusInfo.Text = string.Empty;
		_clientStatusInfo.Text = string.Empty;

		StopCoroutine("AutoJoinRoom");
	}
	
	/// <summary>
	/// Set by BackToMainMenu so that the next Update clears HomeUIController's
	/// isShowingChallengeFriends instead of the current call; code that reads the flag later in the
	/// same frame still sees it set.
	/// </summary>
	bool waitAFrame = false;

	void Update ()
	{
        // While the friend-challenge or invite views are open, Escape is ignored and any pending
        // waitAFrame clear waits until they close.
        if (PvPUIController.Instance.IsChanllengingFriends || PvPUIController.Instance.IsViewingInvites) 
        {
            return;
        }
	
		if(HomeUIController.Instance)
		{
			if(waitAFrame)
			{
				waitAFrame = false;
                HomeUIController.Instance.isShowingChallengeFriends = false;
			}
			// Because the deferred clear above runs before this check, a later Escape press does
			// not run BackToMainMenu again unless the flag has been set again, for example by
			// OnHostChanged.
			if(Input.GetKeyUp(KeyCode.Escape) 
				&& HomeUIController.Instance.isShowingChallengeFriends)
			{
				BackToMainMenu();
			}
		}		
	}
	
	/// <summary>
	/// Resets the network manager, hides the panel and disconnects from the match before routing:
	/// practice PvP returns through EnterPracticeLobby(false), and every other case goes home.
	/// </summary>
	public void BackToMainMenu()
	{
		Logger.log(LOG_TYPE.Normal, "BackToMainMenu()");
		
		waitAFrame = true;
		VALMELORNetworkManager.Instance.Reset();
		
		Hide();

        GameCenterMultiplayerBinding.disconnectFromMatch();
		
		if (NetworkManager.Instance.IsPVPEnabled)
        {
            if (PvPManager.Instance.IsPractice)
            {
                PvPManager.Instance.EnterPracticeLobby(false);
            }
            else
            {
                HomeUIController.Instance.GoToHome();
            }
        }
        else
        {
         HomeUIController.Instance.GoToHome();
        }
	}
	
	/// <summary>
	/// When no server area has been chosen, the connection mode is set to GC_INVITE_PHOTON_MODE
	/// before going to server selection, and no room is created here. Otherwise DoToCreateGCRoom
	/// runs at once.
	/// </summary>
	void GoToCreateGCRoom()
	{
		if(!GameManager.Instance.PlayerProfile.ServerAreaHaveSelected)
		{

            NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE;
            
            HomeUIController.Instance.DoGoToServerSelect();
            return;
        }
        DoToCreateGCRoom();
    }

    /// <summary>
    /// Stores the saved server address and connects to it only if Photon is not already connected.
    /// Non-PvP play goes to stage selection. PvP sets the selected stage from PvPManager before
    /// LaunchServer, and a practice game that uses Game Center also shows a room-created popup.
    /// </summary>
    public void DoToCreateGCRoom()
    {
        string hostServerAddress = NetworkManager.Instance.GetStoragedServerAddress();
        _hostServerAddress = hostServerAddress;
		if(!PhotonNetwork.connected)
			NetworkManager.Instance.ConnectToPhotonCloudServer(_hostServerAddress);

		Hide();
		RoomController.Instance.Clear();

		NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE;
		if (NetworkManager.Instance.IsPVPEnabled)
		{
			GameManager.Instance.SelectedStageId = PvPManager.Instance.getLevelId();
			NetworkManager.Instance.LaunchServer();
			
            if(PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter)
            {
                string message = LanguageTextManager.GetString("IDS_GAMECENTER_CREATE_ROOM");
                GameManager.Instance.ShowStateMessagePopup(message, null, null);
            }
		}
        else
        {
            HomeUIController.Instance.DoToStageSelect();
        }
	}
	
	
	public void Join()
	{
        PvPUIController.Instance.startPvPLevel();
	}
	
	/// <summary>
	/// Polls once per frame until Photon reports connected. It stops if no invited room name is
	/// set, and otherwise waits one second before joining that room with an empty second argument.
	/// </summary>
	IEnumerator AutoJoinRoom()
	{
		while(!PhotonNetwork.connected)
		{
			yield return null;
		}
		
		if(InvitedRoomName.Length <= 0)
		{
			yield break;
		}
		
		yield return new WaitForSeconds(1.0f);
		
		NetworkManager.Instance.JoinRoom(InvitedRoomName, string.Empty);
	}
	
	/// <summary>
	/// Drops the host role and re-enables auto-join, so OnHostChanged takes the guest branch with
	/// the join button hidden and the waiting text shown.
	/// </summary>
	void OnSwitchHost()
	{
		NetworkManager.Instance._isGCHost = false;
		IsAutoJoinEnabled = true;
		OnHostChanged();
	}
	
	public void OnHostChanged()
	{
        // Setting this flag is what arms the Escape handling in Update.
        if (HomeUIController.Instance)
        {
            HomeUIController.Instance.isShowingChallengeFriends = true;
        }
		// The host branch passes the local identifier first and the first match player second, and
		// the guest branch passes them in the reverse order.
		if(NetworkManager.Instance._isGCHost)
		{
            _createButton.Hide(false);
            _SwitchHostButton.Hide(false);
            _JoinButton.Hide(true);
			
			_message.Text = LanguageTextManager.GetString("IDS_GAMECENTER_HOST_MASSAGE_ANDROID");

            _hostStatusInfo.Text = LanguageTextManager.GetString("IDS_GAMECENTER_WAITING_IN_LOBBY");

            _clientStatusInfo.Text = LanguageTextManager.GetString("IDS_GAMECENTER_READY");
			
			RetrieveGameCenterPhoto(GameCenterBinding.playerIdentifier(), 
				GameCenterMultiplayerBinding.GetFirstMatchPlayId());
		}
		else
		{
            _createButton.Hide(true);
            _SwitchHostButton.Hide(true);

            // With auto-join on, the guest waits and the join button stays hidden; with it off,
            // the guest joins by pressing the join button.
            if (_isAutoJoinEnabled)
            {
                _hostStatusInfo.Text = LanguageTextManager.GetString("IDS_GAMECENTER_WAITING_IN_LOBBY");
                _JoinButton.Hide(true);
            }
            else
            {
                _JoinButton.Hide(false);
            }

            _message.Text = LanguageTextManager.GetString("IDS_GAMECENTER_GUEST_MASSAGE");

            _clientStatusInfo.Text = LanguageTextManager.GetString("IDS_GAMECENTER_READY");
			RetrieveGameCenterPhoto(GameCenterMultiplayerBinding.GetFirstMatchPlayId(), GameCenterBinding.playerIdentifier());
		}
	}
	
	
	
	void OnTapVoiceButton()
	{
		OnVoiceEnableChanged(ref _voiceButton);
	}
	
	public static void OnVoiceEnableChanged(ref UIStateToggleBtn voiceButton)
	{
    }
	
	#region GameCenter photo retrieval
	
	
	
	/// <summary>
	/// Only records the two ids: the host id first and the client id second, in the order
	/// OnHostChanged passes them.
	/// </summary>
	public void RetrieveGameCenterPhoto (string hostId, string clientId)
	{
		_hostId = hostId;
		_clientId = clientId;
	}
	
	void GameCenterplayerDataLoaded (List<GameCenterPlayer> playerList, int id)
	{
		if (!_showing)
		{
			return;
		}
	}
	#endregion
	
	/// <summary>
	/// Resuming (paused is false) resets the PvP UI flags; pausing does nothing here.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if (!paused)
		{
            PvPUIController.Instance.ResetFlags();
		}
	}
	
	/// <summary>
	/// Turns auto-match off, marks the session as a friend challenge, then fills the guest slot
	/// from the first participant whose id differs from the local one. The loop breaks there, so
	/// with several remote participants only the first one listed is shown, and a missing thumbnail
	/// leaves the previous icon texture.
	/// </summary>
	public void onPlayersJoinedMatch()
	{
		PvPUIController.Instance.ResetFlags();
		VALMELORNetworkManager.Instance.IsAutoMatchMode = false;
		PvPUIController.IsPvPChallengeFriends = true;
		
        foreach (Zenmetor.Plugins.ASocial.PlayGameServices.Participant p in Zenmetor.Plugins.ASocial.PlayGameServices.Participants)
		{
            if (p.ParticipantID != VALMELORNetworkManager.Instance.LocalParticipant.ParticipantID)
			{
				{
                    clientName.Text = p.DisplayName;

                    if (p.ProfilePictureThumbnail != null)
                    {
                      clientIcon.SetTexture(p.ProfilePictureThumbnail);
                    }
					break;
				}
            }
        }
	}
	
	/// <summary>
	/// Only the room creator gets the join button, and the selected stage is set from PvPManager
	/// before the button is shown.
	/// </summary>
	public void ShowBattleButton()
	{
        if (VALMELORNetworkManager.Instance.LocalParticipant.IsRoomCreator)
        {
            GameManager.Instance.SelectedStageId = PvPManager.Instance.getLevelId();
            _JoinButton.Hide(false);
        }
	}
	
    private SpriteText hostName;
    private PackedSprite hostIcon;
    private SpriteText clientName;
    private PackedSprite clientIcon;
    public GCUI _gcUI;
    public HandControl handCtrl;
    /// <summary>
    /// The array is gathered in Show before any icon is added, so new copies are not scanned. Each
    /// GameCenterIcon gets a copy of the resource prefab under its parent, moved 5 units left and
    /// down and scaled to 0.85; an icon at local (100, 40, 0) gives a copy at (95, 35, 0). The
    /// original is then deactivated, and because GetComponentsInChildren skips inactive objects by
    /// default, a later Show adds no second copy.
    /// </summary>
    public void ProcessChildren(Transform[] allChildren)
    {
        foreach(Transform trans in allChildren)
        {
            if(trans.name == "GameCenterIcon")
            {
                UnityEngine.Object iconObject = Resources.Load("valmelor_controllerIcon");
                GameObject icon = (GameObject)Instantiate(iconObject);
                icon.transform.parent = trans.gameObject.transform.parent.transform;
                icon.transform.localPosition = new Vector3(trans.gameObject.transform.localPosition.x - 5
                                                                , trans.gameObject.transform.localPosition.y - 5
                                                                , trans.gameObject.transform.localPosition.z);
                icon.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);

                trans.gameObject.SetActive(false);
            }
            if(trans.name == "StatusText")
            {
                trans.gameObject.SetActive(false);
            }
            // NameErrorText and HeadIcon are told apart only by their parent's name, HostInfo or
            // ClientInfo; a match under any other parent is ignored.
            if(trans.name == "NameErrorText")
            {
                if(trans.parent.name == "HostInfo")
                {
                    hostName = trans.GetComponent<SpriteText>();
                    
                    hostName.SetCharacterSize(35);
                }
                else if(trans.parent.name == "ClientInfo")
                {
                    clientName = trans.GetComponent<SpriteText>();
                    clientName.SetCharacterSize(35);
                }
            }
            if(trans.name == "HeadIcon")
            {
                if(trans.parent.name == "HostInfo")
                {
                    hostIcon = trans.GetComponent<PackedSprite>();
                }
                else if(trans.parent.name == "ClientInfo")
                {
                    clientIcon = trans.GetComponent<PackedSprite>();
                }
            }
        }
    }
	
}
