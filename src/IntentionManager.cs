/*
 * Tracks analytics for combat sessions, in-app purchase flows and multiplayer connection progress
 * by forwarding events to PluginManager. A single instance registers itself in Awake and clears
 * the static reference in OnDestroy. Outside code sets flags such as arena, time-up and
 * combat-finished, and sets NetState to begin a connection attempt. The callbacks then advance a
 * small state machine from going to lobby through level select, room and game, and report success
 * or failure for the stage it was in. onEnterCombat records the starting currency and weapon that
 * onExitCombat later compares and reports.
 */
using LitJson;
using System.Linq;
using System;
using UnityEngine;

/// <summary>
/// * update acording to T-981
/// </summary>
public class IntentionManager : MonoBehaviour
{

	/// <summary>
	/// Reset by onEnterLevelRecommend and set through IsBuyRecommned; onExitLevelRecommend reports
	/// a "not bought" event only while this flag stays false.
	/// </summary>
	bool _isBuyRecommend = false;
	/// <summary>
	/// Soft currency captured at combat start; onExitCombat subtracts it to find the amount earned.
	/// </summary>
	int _startCombatSc = 0;
	bool _isInGame = false;
	string _weaponWhenCombat;
	bool _isCombatFinish;
	bool _isTimeUp;
	bool _isArena = false;
	/// <summary>
	/// Connection progress. onDisconnect and onTimeOut both return it to none whatever stage it was
	/// in.
	/// </summary>
	NetworkState _networkState = NetworkState.none;
	
	private static IntentionManager _instance = null;
	
	public static IntentionManager Instance
	{
		get { return _instance; }
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	public NetworkState NetState {
		set {
			_networkState = value;
		}
	}
	
	public bool IsArena {
		set {
			_isArena = value;
		}
	}
	
	public bool IsTimeUp {
		set {
			_isTimeUp = value;
		}
	}
	
	public bool isCombatFinish
	{
		set
		{
			_isCombatFinish = value;
		}
	}
	public bool IsBuyRecommned
	{
		set
		{
			_isBuyRecommend = value;
		}
	}

	public void onExitLevelRecommend(string id)
	{
        if (!_isBuyRecommend)
        {
            PluginManager.Instance.trackNotBuyRecommend(id);
        }
	}

	public void onEnterLevelRecommend()
	{
		_isBuyRecommend = false;
	}

	/// <summary>
	/// Clears the finished flag first, so an exit that is not preceded by isCombatFinish = true is
	/// reported as a failed mission.
	/// </summary>
	public void onEnterCombat()
	{
		_isCombatFinish = false;
        //check power score and track if needed
        PvPManager.Instance.checkPowerScore();
		_startCombatSc = GameManager.Instance.PlayerProfile.CurrentSoftCurrency;
		_weaponWhenCombat = GameManager.Instance.PlayerProfile.getEquipmentWeaponId();
		PluginManager.Instance.trackStartMission(_weaponWhenCombat);
		if (_isArena)
		{
			bool isHeadTohead = GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay;
			PluginManager.Instance.trackArenaStart(isHeadTohead);
		}
		// A match counts as started only when the player arrived from a room. Moving the state to
		// inGame lets onExitCombat close the match later.
		if (_networkState == NetworkState.inRoom)
		{
			_networkState = NetworkState.inGame;
			PluginManager.Instance.trackMathStart();
            PluginManager.Instance.trackPVEMatchMakingRules("Match_Succeed");
		}
    }

	public void onExitCombat()
	{
		if( _isCombatFinish)
		{
			PluginManager.Instance.trackFinishMission(_weaponWhenCombat);
            // The completion placement is skipped in split-screen, in multiplayer, and for the
            // listed tower and dungeon ids. The stage id is first converted to its normal-level
            // form, and then the suffix is added.
            if (!AirPlayManager.Instance.SplitScreenEnabled && GameManager.Instance.SelectedGameMode
            != GameManager.GameMode.Multiplay && !GameManager.Instance.SelectedTowerId.Contains("tower_02")
                            && !GameManager.Instance.SelectedTowerId.Contains("dungeon_01")
                            && !GameManager.Instance.SelectedTowerId.Contains("dungeon_02"))
            {
                string nomalLevelId = LevelManager.changeToNormalLevel(GameManager.Instance.SelectedStageId);
				PluginManager.Instance.ShowPlayHaven(nomalLevelId + "_complete");
			}
		}
		else
		{
			PluginManager.Instance.trackFailMission(_weaponWhenCombat);
            if (!AirPlayManager.Instance.SplitScreenEnabled && GameManager.Instance.SelectedGameMode != GameManager.GameMode.Multiplay
                             && !GameManager.Instance.SelectedTowerId.Contains("tower_02")
                             && !GameManager.Instance.SelectedTowerId.Contains("dungeon_01")
                             && !GameManager.Instance.SelectedTowerId.Contains("dungeon_02"))
            {
                string nomalLevelId = LevelManager.changeToNormalLevel(GameManager.Instance.SelectedStageId);
                PluginManager.Instance.ShowPlayHaven(nomalLevelId + "_fail");
			}
		}
		// Only gains are reported. Starting with 500 and leaving with 650 tracks 150, while ending
		// at 400 gives -100 and nothing is sent.
		int sc = GameManager.Instance.PlayerProfile.CurrentSoftCurrency - _startCombatSc;
		if (sc > 0)
		{
			PluginManager.Instance.trackGainSc("Mission", sc);
		}
		if (_isArena)
		{
			bool isHeadTohead = GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay;
			if(_isCombatFinish)
			{
				PluginManager.Instance.trackArenaFinish(isHeadTohead);
			}
			else
			{
				// A failed arena run reports whether it ended for a reason other than the clock.
				// _isTimeUp is not reset in this class, so its last value carries into later runs.
				PluginManager.Instance.trackArenaFail(isHeadTohead, !_isTimeUp);
			}
		}
		// Closes the match only if onEnterCombat opened it.
		if (_networkState == NetworkState.inGame)
		{
			PluginManager.Instance.trackInGameSuccess();
			_networkState = NetworkState.none;
		}
	}

	

	/// <summary>
	/// Remembers whether the purchase flow began in a game so that endIapFlow can report it.
	/// </summary>
	public void startIapFlow(bool isInGame)
	{
		this._isInGame = isInGame;
	}

	public void endIapFlow()
	{
		PluginManager.Instance.trackExitIap(_isInGame);
	}

	// Unity Method

	void Awake()
	{
		_instance = this;
	}

	void Start()
	{

	}

	void Update()
	{

	}

	/// <summary>
	/// Each pre-game stage reports its own failure label, and creating or joining a room also
	/// reports a failed matchmaking attempt. The none state reports nothing.
	/// </summary>
	public void onDisconnect()
	{
		switch(_networkState)
		{
		case NetworkState.goingToLobby:
			PluginManager.Instance.trackConnectToPhoton("Fail","Failed_To_Connect");
			break;
		case NetworkState.creatingRoom:
            PluginManager.Instance.trackLobbyFail("Lobby_Match_Create_Fail","Disconnected_From_Photon");
            PluginManager.Instance.trackPVEMatchMakingRules("Match_Fail");
			break;
		case NetworkState.inLevelSelect:
			PluginManager.Instance.trackLobbyFail("Level_Select_Drop","Disconnected_From_Photon");
			break;
		case NetworkState.inLobby:
			PluginManager.Instance.trackLobbyFail("Lobby_Drop","Disconnected_From_Photon");
			break;
		case NetworkState.joiningRoom:
			PluginManager.Instance.trackLobbyFail("Lobby_Match_Join_Fail","Disconnected_From_Photon");
            PluginManager.Instance.trackPVEMatchMakingRules("Match_Fail");
			break;
		case NetworkState.inRoom:
			PluginManager.Instance.trackRoomFail("Disconnected_From_Photon");
			break;
		case NetworkState.inGame:
			PluginManager.Instance.trackInGameFail("In_Game_Drop","Disconnected_From_Photon");
			break;
		default:
			break;
		}
		_networkState = NetworkState.none;
	}
    public void onConnectToPhotonSuccess()
	{
		// A success counts only for an attempt that was started as goingToLobby; the callback is
		// ignored in any other state.
		if (_networkState == NetworkState.goingToLobby) {
            _networkState = NetworkState.inLevelSelect;
			PluginManager.Instance.trackConnectToPhoton("Succeed",string.Empty);
		}
	}
	/// <summary>
	/// Only the connecting, joining and creating stages have timeout reports, but every state is
	/// reset to none.
	/// </summary>
	public void onTimeOut()
	{
		switch(_networkState)
		{
		case NetworkState.goingToLobby:
			PluginManager.Instance.trackConnectToPhoton("Fail","Time_Out");
			break;
		case NetworkState.joiningRoom:
                PluginManager.Instance.trackLobbyFail("Lobby_Match_Join_Fail", "Time_out");
                PluginManager.Instance.trackPVEMatchMakingRules("Match_Fail");
			break;
		case NetworkState.creatingRoom:
                PluginManager.Instance.trackLobbyFail("Lobby_Match_Create_Fail", "Time_out");
                PluginManager.Instance.trackPVEMatchMakingRules("Match_Fail");
			break;
		default:
			break;
		}
		_networkState = NetworkState.none;
	}
	public void onOtherQuit(bool isOtherHost)
	{
		if(_networkState == NetworkState.inGame)
		{
			if(isOtherHost)
			{
                PluginManager.Instance.trackInGameSuccess();
                _networkState = NetworkState.none;
			}
				PluginManager.Instance.trackInGameFail("In_Game_Drop_Other","Player_Disconnected_From_Photon");
			
		}
	}

	public void onJoinRoom()
	{
		// Joining and creating both lead to inRoom, and the flag passed to trackLobbySuccess tells
		// them apart (true for a join).
		if (_networkState == NetworkState.joiningRoom) {
            _networkState = NetworkState.inRoom;
			PluginManager.Instance.trackLobbySuccess(true);
		}
	}
	public void onJoinRoomFail()
	{
		// A failed join leaves the state at joiningRoom, so a later timeout or disconnect can
		// still report it.
		if (_networkState == NetworkState.joiningRoom) {
			PluginManager.Instance.trackLobbyFail("Lobby_Match_Join_Fail","Join_Room_Failed");
            PluginManager.Instance.trackPVEMatchMakingRules("Match_Fail");
		}
	}

	public void onCreateRoom()
	{
		if (_networkState == NetworkState.creatingRoom) {
			_networkState = NetworkState.inRoom;
			PluginManager.Instance.trackLobbySuccess(false);
		}
	}
	public void onCreateRoomFail()
	{
		if (_networkState == NetworkState.creatingRoom) {
            PluginManager.Instance.trackLobbyFail("Lobby_Match_Create_Fail", "Create_Room_Failed");
            PluginManager.Instance.trackPVEMatchMakingRules("Match_Fail");
		}
	}

	/// <summary>
	/// none serves both as the idle state and as the value that disconnects, timeouts and finished
	/// matches reset to.
	/// </summary>
	public enum NetworkState
	{
		none,goingToLobby,inLevelSelect,inLobby,creatingRoom,inRoom,joiningRoom,inGame
	}
}
