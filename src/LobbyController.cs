/*
 * Runs the matchmaking lobby for the selected tower. Show joins the Photon lobby named after the
 * tower in pure Photon mode, fills the card array from the tower's matchmaking data and starts the
 * player-count coroutine; Hide leaves the lobby and stops that coroutine. A card's Match calls
 * StartMatching, which keeps the lobby's unlocked levels, picks one at random as the selected
 * stage, hands control to HandleMatching and disables the back and card buttons, while
 * StopMatching leaves the room. The player-count dictionary is created in Start and cleared in
 * Hide, so Hide relies on Start having run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LobbyController : MonoBehaviour {
	
	private static LobbyController _instance = null;
	public static LobbyController Instance { 
		get {
			// Searches the scene again when the cache is empty or its object has been destroyed;
			// the result is null if no instance exists.
			if(_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(LobbyController)) as LobbyController;
			}
			return _instance; 
		}
	}
	
	private ArrayList levelIdsUnlocked = new ArrayList();
	
	public LobbyCardBoxController[] lobbyCards = new LobbyCardBoxController[10];
	private EW2.LobbyInfo _selectedLobbyInfo = null;
	/// <summary>
	/// Valid only after StartMatching has stored a lobby; until then _selectedLobbyInfo is null.
	/// </summary>
	public string SelectedLobbyID
	{
		get {return _selectedLobbyInfo._lobbyID;}
	}
	private int _matchTotalStep;
	private int _currentMatchStep = 0;
	private string[] _multiplayerConditions = null;
	private bool _isLevelIDFilterNeeded = false;
	
	public UIButton _backButton = null;

	private Dictionary<string, int> _lobbyPlayerOnlineDic = null;
	
	/// <summary>
	/// Hide runs first, so a connected pure-Photon session leaves the lobby before the collections
	/// and the cached instance are dropped.
	/// </summary>
	void OnDestroy()
	{
		Hide();
		
		_lobbyPlayerOnlineDic.Clear();
		_lobbyPlayerOnlineDic = null;
		levelIdsUnlocked.Clear();
		levelIdsUnlocked = null;
		_instance = null;
	}
	
	void Start () 
	{
		_lobbyPlayerOnlineDic = new Dictionary<string, int>();

		_backButton.scriptWithMethodToInvoke = this;
		_backButton.methodToInvoke = "Back";

        _message.Text = LanguageTextManager.GetString("IDS_PVE_LOBBY_MATCH_INTRO");
        _playerOnlineTotalCountInTower = 0;
	}

    private int _playerOnlineTotalCountInTower = 0;
    public HandControl handCtrl;
	
	public void Show()
	{
        HomeUIController.Instance.isShowingMatchPlayer = true;
		if(NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE)
		{
			PhotonNetwork.JoinLobby(GameManager.Instance.SelectedTowerId, LobbyType.JOIN_IF_OPEN);
			_message.Hide(false);
		}
		else
		{
			_message.Hide(true);
		}

        _voiceButton.methodToInvoke = "OnTapVoiceButton";
        _voiceButton.scriptWithMethodToInvoke = this;
		
		_voiceButton.Hide(true);

		NetworkManager.Instance.LeaveRoom();
		NetworkManager.Instance.LoadLevelSuccessPlayerList.Clear();

		
		string towerId = GameManager.Instance.SelectedTowerId;
		_title.Text = LanguageTextManager.GetString(GameManager.Instance.GetTowerData(towerId)._towerName);
		
		EW2.MatchMakingData matchMakingData = GameManager.Instance.GetMatchMakingData(towerId);
		
		// Cards are matched to lobby infos by index: with 10 card slots and 3 infos, cards 0 to 2
		// are initialised and cards 3 to 9 are cleared. Empty slots are skipped, and with no
		// matchmaking data the cards keep what they showed before.
		if(matchMakingData != null)
		{
			for(int i=0; i<lobbyCards.Length; i++)
			{
				if(lobbyCards[i] != null)
				{
					if(i < matchMakingData._lobbyInfo.Length)
					{
						lobbyCards[i].Init(matchMakingData._lobbyInfo[i]);
					}
					else
					{
						lobbyCards[i].ClearLobbyInfo();
					}
				}
			}
		}

        _backButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		
		// Started by name so that the StopCoroutine call in Hide can stop it.
		StartCoroutine("UpdatePlayerCountInLobbies");

        IGMPadCtrlManager.Instance.CurPadCtrl = handCtrl;
	}
	
	public void Hide()
	{
		// Both manager instances are checked before use. The lobby is left only in multiplayer, in
		// pure Photon mode, while connected and not in the Disconnected state.
		if(GameManager.Instance && NetworkManager.Instance)
		{
			if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay && 
				NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE && 
				PhotonNetwork.connected && 
				PhotonNetwork.connectionStateDetailed != PeerState.Disconnected)
			{
				PhotonNetwork.LeaveLobby();
			}
		}		
		
		_lobbyPlayerOnlineDic.Clear();
		StopCoroutine("UpdatePlayerCountInLobbies");
	}
	
	void OnEventDisconnectFromServer()
	{
		Hide();
	}
	
	IEnumerator UpdatePlayerCountInLobbies()
	{
        yield break;
	}


    // Update is called once per frame
    void Update()
    {
    }
	
	#region Menu response
	/// <summary>
	/// Clears the match-screen flags and sets the level-select network state before hiding and
	/// returning to stage selection.
	/// </summary>
	public void Back()
	{
        HomeUIController.Instance.isShowingMatchPlayer = false;
        HomeUIController.Instance.isShowingMatchPlayerCancel = false;
        IntentionManager.Instance.NetState = IntentionManager.NetworkState.inLevelSelect;
		
		PluginManager.Instance.trackMatchMenuBack();
		Hide();

        HomeUIController.Instance.DoToStageSelect();
	}
	
	/// <summary>
	/// Hide runs before the mode is set, so whether it leaves the lobby depends on the previous
	/// mode.
	/// </summary>
	public void GoToCreateRoom()
	{
		AAds.Custom.Hide("goVip");
		Hide();
		RoomController.Instance.Clear();
		
		NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
        HomeUIController.Instance.GoToStageSelect();
	}
	
	private void RandomJoin()
	{
		AAds.Custom.Hide("goVip");
		// The mode is set before Hide, so Hide leaves the lobby whenever it is connected in
		// multiplayer.
		NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
		Hide();
		NetworkManager.Instance.JoinRandomRoom();
	}
	#endregion
	
	public void StartMatching(EW2.LobbyInfo lobbyInfo)
	{
		// Leaves the Photon lobby without the mode and connection checks that Hide makes.
		PhotonNetwork.LeaveLobby();
		_selectedLobbyInfo = lobbyInfo;
		
		_multiplayerConditions = lobbyInfo._multiplayerConditions;
		_matchTotalStep = _multiplayerConditions.Length;
		_currentMatchStep = 0;
		
		levelIdsUnlocked.Clear();
		
		// filter to find unlocked level ids
		for(int i=0; i<lobbyInfo._levelIdArr.Length; i++)
		{
			LevelData ld = null;
			if(!GameManager.Instance.ResolveLevelData(lobbyInfo._levelIdArr[i], out ld))
			{
				break;
			}
			else
			{
				bool isUnlocked = GameManager.Instance.PlayerProfile.IsLevelUnLocked(ld._levelId);
				if(isUnlocked)
				{
					levelIdsUnlocked.Add(lobbyInfo._levelIdArr[i]);
				}
			}
		}
		
		// Flags that some levels were dropped: 4 levels with 3 unlocked gives true, and all 4
		// unlocked gives false.
		if(levelIdsUnlocked.Count < lobbyInfo._levelIdArr.Length)
		{
			_isLevelIDFilterNeeded = true;
		}
		else
		{
			_isLevelIDFilterNeeded = false;
		}
		
		// generate random level id
		int index = Random.Range(0, levelIdsUnlocked.Count);
		GameManager.Instance.SelectedStageId = (string)levelIdsUnlocked[index];
		
		HandleMatching();
		
		_backButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		DisableAllLobbyButtons();
	}
	
	/// <summary>
	/// Does nothing unless VALMELOR is in use. The auto-match flag set by the VALMELOR lobby
	/// chooses between creating a room and inviting friends.
	/// </summary>
	public void HandleMatching()
	{
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            	if(VALMELORNetworkManager.Instance._isAutoMatchMode)
            		VALMELORNetworkManager.Instance.CreateRoom();
            	else
            		VALMELORNetworkManager.Instance.InviteFriends();
        }
	}
	
	public void DisableAllLobbyButtons()
	{
		for(int i=0; i<lobbyCards.Length; i++)
		{
			if(lobbyCards[i] != null)
			{
				lobbyCards[i]._matchButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			}
		}
	}
	
	/// <summary>
	/// The buttons stay disabled here; each card's cooldown in LobbyCardBoxController brings them
	/// back.
	/// </summary>
	public void StopMatching()
	{
		NetworkManager.Instance.LeaveRoom();

		DisableAllLobbyButtons();
	}

    public SpriteText _message = null;
    public SpriteText _title = null;
    public SpriteText _playerCountOnline = null;
    public SpriteText _server = null;
    public UIStateToggleBtn _voiceButton = null;

    void OnTapVoiceButton()
    {
        GameCenterLobbyController.OnVoiceEnableChanged(ref _voiceButton);
    }
		
}
