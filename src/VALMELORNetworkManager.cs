/*
 * Runs the two-player online session: it subscribes to PlayGameServices and
 * MultiplayerPacketManager events, moves a Lobby_Status state machine from matchmaking through a
 * level handshake into the match, and routes every incoming packet to a method chosen by name
 * through reflection. Packets addressed to this object's name call its own public methods, so the
 * peers run the handshake by sending method names to each other: OnDeterminePlayerCompatibility,
 * LevelIsUnlocked, ReceiveRoomInfo and ReceivePlayerInfo. Packets for other objects go to a
 * component found by name, while sync methods wait in per-owner queues until
 * ProcessNetworkSyncPacket drains them. Init must run once before any Reset, because it creates
 * the collections that Reset clears. The disconnection handlers choose the popup and the screen to
 * return to from game mode, PvP state and game state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Zenmetor.Plugins.ASocial;
using Zenmetor.Plugins.AMiscUtils;

public class VALMELORNetworkManager : MonoBehaviour
{
    /// <summary>
    /// Every packet this class sends names this object as its target, and ProcessPacket sends
    /// packets carrying this name to this manager's own methods, so both peers must use the same
    /// value.
    /// </summary>
    public const string gameObjectName = "VALMELORNetworkManager_GO";
    
    #region Constants
    /// <summary>
    /// MIN_PLAYERS and MAX_PLAYERS are passed to AutoMatch as they are; invitations use MAX_PLAYERS
    /// - 1 because the local player already fills one slot, which leaves exactly one invitee.
    /// </summary>
    public const int MIN_PLAYERS = 1;
    public const int MAX_PLAYERS = 2;
    #endregion

    #region Network Methods Enumerations
    // Keep methods in the same order as this list for easier comparisons
    public static List<string> NetworkSync_Methods = new List<string>()
    {
        NetworkSync_Method_Type.UpdateTranslation.ToString(),
        NetworkSync_Method_Type.OnRPCChangeState.ToString(),
        NetworkSync_Method_Type.UpdateGeneric.ToString(),
        NetworkSync_Method_Type.OnRPCDestroyObject.ToString(),
        NetworkSync_Method_Type.OnRPCBind.ToString(),
        NetworkSync_Method_Type.OnNetworkHurt.ToString(),
        NetworkSync_Method_Type.OnRPCPlayEffect.ToString(),
        NetworkSync_Method_Type.OnRPCShowShield.ToString(),
        NetworkSync_Method_Type.OnRPCSetNextBossState.ToString(),
        NetworkSync_Method_Type.OnRPCSetBossIsGod.ToString()
    };
    /// <summary>
    /// Every member here must also appear in NetworkSync_Methods. ProcessPacket queues a packet per
    /// owner only when its method name is in that list, so a member missing there would be routed
    /// by object name instead of being queued.
    /// </summary>
    public enum NetworkSync_Method_Type {
        UpdateTranslation,
        OnRPCChangeState,
        UpdateGeneric,
        OnRPCDestroyObject,
        OnRPCBind,
        OnNetworkHurt,
        OnRPCPlayEffect,
        OnRPCShowShield,
        OnRPCSetNextBossState,
        OnRPCSetBossIsGod
    };
    /// <summary>
    /// ReceiveRoomInfo and ReceivePlayerInfo are sent as packet method names and resolved by
    /// ProcessPacket with GetMethod, so they must exactly match public methods of this class;
    /// renaming either side breaks the handshake.
    /// </summary>
    public enum Method_Names {
        ReceiveRoomInfo,
        ReceivePlayerInfo,
        OnNetworkLoadedLevel,
        OnNetworkInstanceObject,
    };
    public enum EW2_TimeOutType
    {
        CONNECTING_TO_SERVER,
        DISCONNECTING_FROM_SERVER,
        CREATEING_ROOM,
        JOINING_ROOM,
        LEAVING_ROOM,
        MATCHING,
    };

    // VALMELOR
    public enum Lobby_Status {
        /// <summary>
        /// The order of these members matters: IsMultiplayerMode, onDestroy and onPeersLeft compare
        /// statuses with &gt; and &gt;=. For example, a peer leaving at EXCHANGING_ROOMINFO, which
        /// lies after DETERMINING_ROOM_CREATOR and before STARTING_MATCH, restarts the lobby
        /// instead of ending a match. CHILLING must stay first as the idle state.
        /// </summary>
        CHILLING,
        WAITING_FOR_ROOM_CREATION,
        WAITING_FOR_PLAYERS,				// Wait Room
        DETERMINING_ROOM_CREATOR,
        DETERMINING_LEVEL_IS_UNLOCKED,
        EXCHANGING_ROOMINFO,
        EXCHANGING_CUTOM_PLAYERINFO,
        FINDING_IDEAL_PLAYERS,
        SELECTING_LEVEL,
        STARTING_MATCH,
        IN_A_MATCH
    }
    #endregion

    #region Singleton
    private static VALMELORNetworkManager instance = null;
    /// <summary>
    /// Lazily creates a GameObject that is kept across scene loads and adds the component to it, so
    /// no scene has to contain one; Init still has to be called separately before the lobby methods
    /// are used.
    /// </summary>
    public static VALMELORNetworkManager Instance {
        get {
            if (instance == null) {
                GameObject gameManagerObject = new GameObject(gameObjectName);
                DontDestroyOnLoad(gameManagerObject);
                gameManagerObject.AddComponent<VALMELORNetworkManager>();
                instance = gameManagerObject.GetComponent<VALMELORNetworkManager>();
            }
            return instance;
        }
    }

    // return when VALMELOR is enabled. could be also easily switched to WNP
    public static bool UsingVALMELOR {
    	get { return true; }
    }

    /// If Multiplayer Mode has been selected by the players. So any state from MP Lobby to the match itself is considered to be in this mode.
    public bool IsMultiplayerMode {
        // True for every status from WAITING_FOR_ROOM_CREATION through IN_A_MATCH, since
        // everything after CHILLING counts as multiplayer.
        get { return _status > Lobby_Status.CHILLING; }
    }

    public bool IsPVPEnabled { get; set; }

    // NETWORK STATUS FOR CURRENT SESSION
	public Lobby_Status MP_Lobby_Status {
    	get { return _status; }
	}

    public bool IsAutoMatchMode { 
        get {return _isAutoMatchMode;}
        set {_isAutoMatchMode = value;}
    }
    /// <summary>
    /// _isCreateRoom is set only by CreateRoom. Together with _isAutoMatchMode it separates plain
    /// auto-match from room creation: plain auto-match picks a random level in SetRoomInfo and
    /// shows the animated popup in Update, while room creation keeps the selected stage.
    /// </summary>
    bool _isCreateRoom = false;
    public bool _isAutoMatchMode = false;
    /// <summary>
    /// The current lobby step. Only this class writes it, and Reset returns it to CHILLING.
    /// </summary>
    Lobby_Status _status = Lobby_Status.CHILLING;
    /// <summary>
    /// RoomInfo, PlayerInfo and ParticipantsInfo stay null until Init. ReceiveRoomInfo replaces
    /// RoomInfo with the peer's table instead of filling the existing one.
    /// </summary>
    public Hashtable RoomInfo;
    public Hashtable PlayerInfo;
    public Hashtable ParticipantsInfo;
    
    public int PlayerCountStartLevel {
    	// Counts the participants PlayGameServices reports at the moment of the call; nothing is
    	// cached.
    	get { return PlayGameServices.Participants.Count; }
    }
    public PlayGameServices.Participant LocalParticipant {
        get { return PlayGameServices.GetLocalParticipant(); }
    }
    public bool IsServer {
        // Asks the service on every access, so the answer always reflects the current room.
        get { return LocalParticipant.IsRoomCreator; }
    }
    public int LoadedPlayersCount {
        get {
            // OnNetworkPlayerLoadedInLevel packets increment this count, and
            // ResetLoadedPlayersCount sets it to zero; OnNetworkLoadedLevel calls that reset
            // first.
            return loadedPlayersCount;
        }
    }
    public bool IsResolvingCloudDataConflict {
        get { return isResolvingCloudDataConflict; }
    }
    /// <summary>
    /// Becomes true only from the second connection failure on; see onConnectionToVALMELORFailed.
    /// </summary>
    public bool SiginToVALMELORFailed {
        get { return signInFailed; }
    }
    #endregion

    #region SIL
    private Logger Log = null;
    private bool isServer;
    private int loadedPlayersCount = 0;
    private bool isResolvingCloudDataConflict = false;
    private bool signInFailed = false;
    private List<GameObject> gameObjectsForMessaging;
    /// <summary>
    /// Holds the numeric fourth part of the stage id, set in OnNetworkLoadedLevel.
    /// </summary>
    private int lastLevelPrefix = 0;
    /// <summary>
    /// True only after InviteFriends or InviteFriendsForPvP. In OnDeterminePlayerCompatibility it
    /// makes this side push its own selected stage to the peer.
    /// </summary>
    private bool invitationSender = false;
    /// <summary>
    /// The stage id most recently received from the peer in OnDeterminePlayerCompatibility.
    /// </summary>
    private string otherPlayersSelectedLevelID;
    #endregion

    #region Object Reusing
    /// <summary>
    /// Maps object names to tags handed out by GetNewGameObjectTag. Every Reset clears it, so tag
    /// numbering starts again from tag0.
    /// </summary>
    Dictionary<string, string> GameObjectTags;
    /// <summary>
    /// Maps an owner identifier to an ActionController, read by
    /// ProcessNetworkSyncPacketImmediately.
    /// </summary>
    public Hashtable GUIDToActionControllerMap;
    private Hashtable PreviouslyFoundGameObjects;        // Saving FindGameObjects results for use on subsequent loops
    /// <summary>
    /// Maps an owner identifier to a Queue of sync packets waiting for ProcessNetworkSyncPacket.
    /// Reset and ResetRoom clear it, which drops anything not yet drained.
    /// </summary>
    private Hashtable MessagesPendingProcessing;
    #endregion

    /// <summary>
    /// Starts the services and builds every collection, then calls Reset. It must come before
    /// Reset, ResetRoom and the matchmaking calls, which would otherwise run into null tables.
    /// </summary>
    public void Init()
    {
        PlayGameServices.Init(false, true, 7);
        MultiplayerPacketManager.Instance.Init();

        RoomInfo = new Hashtable();
        PlayerInfo = new Hashtable();
        ParticipantsInfo = new Hashtable();
        gameObjectsForMessaging = new List<GameObject>();
        GameObjectTags = new Dictionary<string, string>();
        PreviouslyFoundGameObjects = new Hashtable();
        GUIDToActionControllerMap = new Hashtable();
        MessagesPendingProcessing = new Hashtable();
        Log = new Logger("VALMELORNetworkManager");
        Reset();
    }
    public void ResetLoadedPlayersCount()
    {
        loadedPlayersCount = 0;
    }
    /// <summary>
    /// Leaves any current match, restores the base room variant from the version table indexed by
    /// device level, and empties all lobby, cache and queue state. Unlike ResetRoom it also sets
    /// the status back to CHILLING and clears the auto-match, create-room and invitation flags. The
    /// error popup's OK button calls this method by name.
    /// </summary>
    public void Reset()
    {
        PlayGameServices.LeaveMatch();
        Logger.log(LOG_TYPE.Normal, "VALMELOR Version Num " + EW_CONST.VALMELOR_CONNECT_VERSION[GameManager.Instance.DeviceLevelToIndex]);
        PlayGameServices.SetRoomVariant(EW_CONST.VALMELOR_CONNECT_VERSION[GameManager.Instance.DeviceLevelToIndex]);

        _status = Lobby_Status.CHILLING;
        _isAutoMatchMode = false;
        _isCreateRoom = false;
        invitationSender = false;
        RoomInfo.Clear();

        PlayerInfo.Clear();
        ParticipantsInfo.Clear();
        gameObjectsForMessaging.Clear();
        GameObjectTags.Clear();
        PreviouslyFoundGameObjects.Clear();
        MessagesPendingProcessing.Clear();
        MultiplayerPacketManager.Instance.Reset();
        GUIDToActionControllerMap.Clear();
        // The network id counter on NetworkManager starts again from zero for the next session.
        NetworkManager.Instance.NID = 0;
		if (PopupManager.Instance != null)
		{
			PopupManager.Instance.Close();
		}
    }
    /// <summary>
    /// Clears the same data as Reset but leaves _status and the mode flags unchanged, so the lobby
    /// step survives while the room data is discarded.
    /// </summary>
    public void ResetRoom()
    {
        PlayGameServices.LeaveMatch();
        Logger.log(LOG_TYPE.Normal, "VALMELOR Version Num " + EW_CONST.VALMELOR_CONNECT_VERSION[GameManager.Instance.DeviceLevelToIndex]);
        PlayGameServices.SetRoomVariant(EW_CONST.VALMELOR_CONNECT_VERSION[GameManager.Instance.DeviceLevelToIndex]);

        RoomInfo.Clear();

        PlayerInfo.Clear();
        ParticipantsInfo.Clear();
        gameObjectsForMessaging.Clear();
        GameObjectTags.Clear();
        PreviouslyFoundGameObjects.Clear();
        MessagesPendingProcessing.Clear();
        MultiplayerPacketManager.Instance.Reset();
        GUIDToActionControllerMap.Clear();

        NetworkManager.Instance.NID = 0;
		if (PopupManager.Instance != null)
		{
			PopupManager.Instance.Close();
		}
    }

    /// <summary>
    /// When OnApplicationPause is called, PVP is unprepareable due to its strict time limit.
    /// </summary>
    /// <param name="paused">If set to <c>true</c> paused.</param>
    public void OnApplicationPause(bool paused) {
        // Only pausing acts; resuming does nothing here. In PvP the local player is reported as
        // disconnected. Otherwise HandlePlayerDisconnection runs its remote-player cleanup, which
        // ends with Reset unless it returns early.
        if(paused) {
            if(IsPVPEnabled) {
                PvPManager.Instance.OnSelfDisconnected();
            } else {
                HandlePlayerDisconnection();
            }
        }
    }

    /// <summary>
    /// Reset runs first, so the flags set below are the only state this call leaves behind. If the
    /// player is not signed in, only the service call happens and the status stays CHILLING.
    /// </summary>
    public void AutoMatch()
    {
        Logger.log(LOG_TYPE.Normal, "AutoMatch");
        Reset();
        PlayGameServices.AutoMatch(MIN_PLAYERS,MAX_PLAYERS);
        
        invitationSender = false;
        if (PlayGameServices.IsSignedIn) {
            SetPlayerInfo();

            String str = LanguageTextManager.GetString("IDS_GAMECENTER_CREATE_ROOM");
            PopupManager.Instance.ShowTextPopup(str);
                
           _isAutoMatchMode = true;
            _status = Lobby_Status.WAITING_FOR_ROOM_CREATION;
            // Restarting animTimer makes the dot animation in Update wait a full 0.1 s before its
            // first redraw.
            animTimer = Time.realtimeSinceStartup;
        }
    }

   /// <summary>
   /// Encodes the selected stage in the room variant as the version constant plus the stage's
   /// 1-based position in the sorted level list. For example, the third stage gives version + 3. A
   /// stage missing from the list gives IndexOf -1, so the variant falls back to the plain version.
   /// </summary>
   public void InviteFriends()
    {
        Logger.log(LOG_TYPE.Normal, "InviteFriends");
        Reset();
      
        LevelData level = GameManager.Instance.LevelManager[GameManager.Instance.SelectedStageId];
        List<LevelData> levelList = GameManager.Instance.LevelManager.GetSortedLevelList();   
        int invitevariant = levelList.IndexOf(level) + 1;

        Logger.log(LOG_TYPE.Normal, "VALMELOR Version Num " + EW_CONST.VALMELOR_CONNECT_VERSION[GameManager.Instance.DeviceLevelToIndex] + "InviteVariant = " + invitevariant);
        PlayGameServices.SetRoomVariant(EW_CONST.VALMELOR_CONNECT_VERSION[GameManager.Instance.DeviceLevelToIndex] + invitevariant);
        
        // Invites MAX_PLAYERS - 1 players, because the local player fills one of the two slots.
        PlayGameServices.SendInvites(MIN_PLAYERS,MAX_PLAYERS-1);
        
        _isAutoMatchMode = false;
        _isCreateRoom = false;
        // Neither mode flag is set, so Update shows no animated popup and SetRoomInfo keeps the
        // selected stage; Reset has already left the status at CHILLING.
        invitationSender = true;      

     }
    /// <summary>
    /// Uses the same stage-encoded variant as InviteFriends but then auto-matches. Setting
    /// _isCreateRoom stops SetRoomInfo from replacing the chosen stage with a random one.
    /// </summary>
    public void CreateRoom()
    {
        Logger.log(LOG_TYPE.Normal, "CreateRoom");
        Reset();

        LevelData level = GameManager.Instance.LevelManager[GameManager.Instance.SelectedStageId];
        List<LevelData> levelList = GameManager.Instance.LevelManager.GetSortedLevelList();
        int invitevariant = levelList.IndexOf(level) + 1;
        Logger.log(LOG_TYPE.Normal, "VALMELOR Version Num " + EW_CONST.VALMELOR_CONNECT_VERSION[GameManager.Instance.DeviceLevelToIndex] + "InviteVariant = " + invitevariant);
        PlayGameServices.SetRoomVariant(EW_CONST.VALMELOR_CONNECT_VERSION[GameManager.Instance.DeviceLevelToIndex] + invitevariant);

        PlayGameServices.AutoMatch(MIN_PLAYERS,MAX_PLAYERS);
        
        invitationSender = false;
        if (PlayGameServices.IsSignedIn) {
            SetPlayerInfo();

            String str = LanguageTextManager.GetString("IDS_GAMECENTER_CREATE_ROOM");
            
           _isAutoMatchMode = true;
            _isCreateRoom = true;
            _status = Lobby_Status.WAITING_FOR_ROOM_CREATION;
            animTimer = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// PvP rooms take their variant from GetRoomVariantForPvP, which works from the player's score
    /// instead of a stage position.
    /// </summary>
    public void CreateRoomForPvP(bool inviteFriends = false) {
        Logger.log(LOG_TYPE.Normal, "CreateRoomForPvP()");
        Reset();
        PlayGameServices.SetRoomVariant(GetRoomVariantForPvP(PvPManager.Instance.IsPractice));
        PlayGameServices.AutoMatch(MIN_PLAYERS,MAX_PLAYERS);
        invitationSender = false;
        if (PlayGameServices.IsSignedIn) {
            _isAutoMatchMode = true;
            _status = Lobby_Status.WAITING_FOR_ROOM_CREATION;
        }

    }
    /// <summary>
    /// Sends one invitation with the score-based PvP variant. When signed in, the status goes
    /// straight to WAITING_FOR_PLAYERS without waiting for room creation.
    /// </summary>
    public void InviteFriendsForPvP() {
        Logger.log(LOG_TYPE.Normal, "CreateRoomForPvP()");
        Reset(); 
        PlayGameServices.SetRoomVariant(GetRoomVariantForPvP(PvPManager.Instance.IsPractice));
        PlayGameServices.SendInvites(MIN_PLAYERS, MAX_PLAYERS - 1);
        invitationSender = true;
        if (PlayGameServices.IsSignedIn) {
            _status = Lobby_Status.WAITING_FOR_PLAYERS;
        }
    
    }

    /// <summary>
    /// Adds a score-based offset to a start index chosen by mode: practice uses the practice start,
    /// and tournaments use the power-score or the score start. Power score is divided by
    /// VALMELOR_PVP_MAX_POWERSCORE and score by 2147483648, one above int.MaxValue; the fraction is
    /// then multiplied by VALMELOR_PVP_SCALE_FACTOR. With a scale factor of 10 and half the
    /// maximum, 0.5 × 10 = 5, so the variant is the start index + 5.
    /// </summary>
    public int GetRoomVariantForPvP(bool isPractice) {
        bool usePowerScore = PvPManager.Instance.UsePowerScoreForPvP();
        Logger.log(LOG_TYPE.Normal, "GetRoomVariantForPvP(isPractice) | usePowerScore?" + usePowerScore + " |PvPManager.Instance.PowerScore=" + PvPManager.Instance.PowerScore + " |PvPManager.Instance.Score=" + PvPManager.Instance.Score + "");
        int roomVariant = 0;
        int initIndex = isPractice ? EW_CONST.VALMELOR_PVP_POWERSCORE_START_IDX_FOR_PRACTICE : (usePowerScore ? EW_CONST.VALMELOR_PVP_POWERSCORE_START_IDX_FOR_TOURNEMENT : EW_CONST.VALMELOR_PVP_SCORE_START_IDX_FOR_TOURNEMENT);
        Logger.log(LOG_TYPE.Normal, "initial start index = " + initIndex);
        float scaledPowerVariant = usePowerScore ? ((float)PvPManager.Instance.PowerScore / (float)EW_CONST.VALMELOR_PVP_MAX_POWERSCORE) * EW_CONST.VALMELOR_PVP_SCALE_FACTOR
                                : ((float)PvPManager.Instance.Score / 2147483648.0f) * EW_CONST.VALMELOR_PVP_SCALE_FACTOR;
        Logger.log(LOG_TYPE.Normal, "scaledPowerVariant = " + scaledPowerVariant);
        // Math.Round with 0 digits rounds halves to the even neighbour, so 2.5 becomes 2 and 3.5
        // becomes 4. Changing the rounding would move players into different variants.
        roomVariant = (int)Math.Round(scaledPowerVariant, 0);
        return roomVariant + initIndex;
    }

    /// <summary>
    /// Builds the table the creator sends in SendRoomInfo. In plain auto-match the selected stage
    /// is first replaced by a random unlocked level, so this is where the stage both peers play is
    /// chosen.
    /// </summary>
    public void SetRoomInfo()
    {
        RoomInfo.Clear();
        
        if (_isAutoMatchMode && !_isCreateRoom)
        {
	        GameManager.Instance.SelectedStageId = PickRandomRoom ();
        }
        RoomInfo[NetworkManager.RoomCustomPropertiesType.LevelID.ToString()] = GameManager.Instance.SelectedStageId;
        int player_lv = GameManager.Instance.PlayerProfile.CurrentLevel;
        RoomInfo[NetworkManager.RoomCustomPropertiesType.PLAYER_LV.ToString()] = player_lv;
        RoomInfo[NetworkManager.RoomCustomPropertiesType.Title.ToString()] = GameManager.Instance.GetCurrentTitleData()._id;
    }

    /// <summary>
    /// Hands out one stable tag per object name in order of first request: the first name gets
    /// tag0, the second tag1, and asking again for the first still returns tag0. ProcessPacket
    /// delivers a packet to every object that shares the target's tag.
    /// </summary>
    public string GetNewGameObjectTag(string _gameObjectName)
    {
        if (!GameObjectTags.ContainsKey(_gameObjectName))
        {
            GameObjectTags.Add(_gameObjectName, "tag"+GameObjectTags.Count);
        }
        return GameObjectTags[_gameObjectName];
    }
    #region PlayerInfo
    /// <summary>
    /// Clear must come first, because Hashtable.Add throws on a duplicate key. The level is stored
    /// as a string and the title as the title data id.
    /// </summary>
    private void SetPlayerInfo()
    {
        PlayerInfo.Clear();
        PlayerInfo.Add(NetworkManager.PlayerCustomPropertiesType.Level.ToString(), GameManager.Instance.PlayerProfile.CurrentLevel.ToString());
        PlayerInfo.Add(NetworkManager.PlayerCustomPropertiesType.Title.ToString(), GameManager.Instance.GetCurrentTitleData()._id);
    }
    #endregion

    #region GUI Diagonostics
    /// <summary>
    /// Returns an empty builder for every status other than the four listed, and Update skips the
    /// popup when it is empty.
    /// </summary>
    private StringBuilder GetStatus()
    {
        StringBuilder sb = new StringBuilder();
        switch (_status) {
            case Lobby_Status.CHILLING:         // Zero Value
                break;
            case Lobby_Status.WAITING_FOR_ROOM_CREATION:
                sb.Append(LanguageTextManager.GetString("IDS_GAMECENTER_CREATE_ROOM"));
                break;
            case Lobby_Status.WAITING_FOR_PLAYERS:
                sb.Append(LanguageTextManager.GetString("IDS_GAMECENTER_WAITING_ROOM"));
                break;
            case Lobby_Status.EXCHANGING_ROOMINFO:
                sb.Append(LanguageTextManager.GetString("IDS_ROOM_INFO"));
                break;
            case Lobby_Status.EXCHANGING_CUTOM_PLAYERINFO:
                sb.Append(LanguageTextManager.GetString("IDS_PLAYER_INFO"));
                break;
        }
        return sb;
    }
    
    /// <summary>
    /// Does nothing while NetworkManager has PvP on. Otherwise Escape goes back to the lobby during
    /// any non-idle status, and in plain auto-match the status popup is redrawn every 0.1 s of real
    /// time with cycling dots.
    /// </summary>
    private void Update() {
        if(NetworkManager.Instance.IsPVPEnabled) {
            return;
        }
        if (_status != Lobby_Status.CHILLING) {
            if (Input.GetKeyUp(KeyCode.Escape)) {
                if (RoomController.Instance != null) {
                    RoomController.Instance.BackToLobby();
                }
            }
        }
        if(_isAutoMatchMode && !_isCreateRoom)
        {
            StringBuilder sb = GetStatus();
            if(_status == Lobby_Status.WAITING_FOR_ROOM_CREATION) {

            }
            if(_status == Lobby_Status.WAITING_FOR_PLAYERS) {

            }
            if(sb.Length > 0) {
                // Uses real time, so the animation keeps running while game time is scaled or
                // paused.
                if((Time.realtimeSinceStartup - animTimer) > 0.1f) {				
                    animTimer = Time.realtimeSinceStartup;
                    // counter runs from 0 to 3 and then wraps. A value of 1 appends " .  ", 2
                    // appends " .. ", and 0 or 3 append " ...". The popup therefore cycles through
                    // ..., ., .., ... before the reset at 4 starts the cycle again.
                    if(counter > 3)
                        counter = 0;
                    if(counter == 1)
                        sb.Append(" .  ");
                    else if(counter == 2)
                        sb.Append(" .. ");
                    else 
                        sb.Append(" ...");
					// The old popup is closed and a new one is opened with the updated text on
					// every tick.
					PopupManager.Instance.Close();
					PopupManager.Instance.ShowTextPopup(sb.ToString());
                    counter ++;
                }
            }
			
        }
    }
    #endregion

    #region Connection Delegates
    /// <summary>
    /// Subscribes every service and packet callback as soon as the component exists, which happens
    /// inside Instance, so events are handled even before Init has run.
    /// </summary>
    void Awake() {
        IsPVPEnabled = false;
        
        PlayGameServices.onConnectedToVALMELORHandler += onConnectedToVALMELOR;
        PlayGameServices.onConnectionToVALMELORFailed += onConnectionToVALMELORFailed;
        PlayGameServices.onRoomCreatedHandler += onRoomCreated;
        PlayGameServices.onRoomConnectedHandler += onConnectedToMatch;
        PlayGameServices.onLeftRoomHandler += onMatchEnded;
        PlayGameServices.onPeerLeftHandler += onPeersLeft;
        PlayGameServices.onCloudConflictHandler += onCloudConflict;

        MultiplayerPacketManager.onPacketReceived += onReveivedPacket;
        PlayGameServices.onConnectedToRoomHandler += onConnectedToRoom;
        PlayGameServices.onDisconnectedFromVALMELORHandler += onDisconnectedFromVALMELOR;
        PlayGameServices.onDisconnectedFromRoomHandler += onDisconnectedFromRoom;
        PlayGameServices.onPeersConnectedHandler += onPeersConnected;
        PlayGameServices.onPeersDisconnectedHandler += onPeersDisconnected;
        PlayGameServices.onJoinedRoomHandler += onJoinedRoom;
        PlayGameServices.onUserCancelledInvitingFriendsHandler += onUserCancelledInvitingFriends;
        PlayGameServices.onUserCancelledAccpetingInviteHandler += onUserCancelledAccpetingInvite;
        PlayGameServices.onPoorConnectivityDiconnectFromMatchHandler += onTriggerDisconnectionDueToPoorConnectivity;
    }
    /// <summary>
    /// Removes the same handlers Awake added and leaves the match if the lobby had got past
    /// WAITING_FOR_ROOM_CREATION.
    /// </summary>
    void onDestroy() {
        PlayGameServices.onConnectedToVALMELORHandler -= onConnectedToVALMELOR;
        PlayGameServices.onConnectionToVALMELORFailed -= onConnectionToVALMELORFailed;
        PlayGameServices.onRoomCreatedHandler -= onRoomCreated;
        PlayGameServices.onRoomConnectedHandler -= onConnectedToMatch;
        PlayGameServices.onLeftRoomHandler -= onMatchEnded;
        PlayGameServices.onPeerLeftHandler -= onPeersLeft;
        PlayGameServices.onCloudConflictHandler -= onCloudConflict;
    
        MultiplayerPacketManager.onPacketReceived -= onReveivedPacket;
        PlayGameServices.onConnectedToRoomHandler -= onConnectedToRoom;
        PlayGameServices.onDisconnectedFromVALMELORHandler -= onDisconnectedFromVALMELOR;
        PlayGameServices.onDisconnectedFromRoomHandler -= onDisconnectedFromRoom;
        PlayGameServices.onPeersConnectedHandler -= onPeersConnected;
        PlayGameServices.onPeersDisconnectedHandler -= onPeersDisconnected;
        PlayGameServices.onJoinedRoomHandler -= onJoinedRoom;
        PlayGameServices.onUserCancelledInvitingFriendsHandler -= onUserCancelledInvitingFriends;
        PlayGameServices.onUserCancelledAccpetingInviteHandler -= onUserCancelledAccpetingInvite;
        PlayGameServices.onPoorConnectivityDiconnectFromMatchHandler -= onTriggerDisconnectionDueToPoorConnectivity;
        if (_status > Lobby_Status.WAITING_FOR_ROOM_CREATION) {
            PlayGameServices.LeaveMatch();
        }
    }
    void onDisconnectedFromVALMELOR(object sender, EventArgs args) {
    
    }
    void onConnectedToRoom(object sender, EventArgs args) {
    
    }
    void onDisconnectedFromRoom(object sender, EventArgs args) {
    
    }
    void onPeersConnected(object sender, EventArgs args) {
    }
    void onPeersDisconnected(object sender, EventArgs args) {
    }
    void onJoinedRoom(object sender, EventArgs args) {

    }
    /// <summary>
    /// Backing out of the invite screen returns to idle and resets the PvP UI if one exists; the
    /// next handler does the same.
    /// </summary>
    void onUserCancelledInvitingFriends(object sender, EventArgs args) {
        Reset();
        if(PvPUIController.Instance != null) {
            PvPUIController.Instance.Reset();
        }
    }
    void onUserCancelledAccpetingInvite(object sender, EventArgs args) {
        Reset();
        if(PvPUIController.Instance != null) {
            PvPUIController.Instance.Reset();
        }
    }
    /// <summary>
    /// Handled exactly like losing the server connection.
    /// </summary>
    void onTriggerDisconnectionDueToPoorConnectivity(object sender, EventArgs args) {
        Logger.log(LOG_TYPE.Normal, "onTriggerDisconnectionDueToPoorConnectivity");
        HandleDisconnectionFromServer();
    }
    /// <summary>
    /// Clears the failure flag and tells the main menu. If a matchmaking request was pending,
    /// meaning the status is WAITING_FOR_ROOM_CREATION, it is replayed: auto-match when that flag
    /// is set, invitations otherwise.
    /// </summary>
    void onConnectedToVALMELOR(object sender, EventArgs args)
    {
        Logger.log(LOG_TYPE.Normal, "onConnectedToVALMELOR");
        signInFailed = false;
		
		if (MainMenuController.Instance)
		{
			MainMenuController.Instance.onGPlusSignInSuccess();
		}

        if(_status == Lobby_Status.WAITING_FOR_ROOM_CREATION) {
            if(_isAutoMatchMode) {
                AutoMatch();
            }
            else {
                InviteFriends();
            }
        }
    }
    /// <summary>
    /// On first launch the server copy wins without asking. Otherwise a popup shows both save
    /// sizes, with a missing save shown as 0. Its buttons call ResolveUsingServerData or
    /// ResolveUsingLocalData by method name, so those names must not change.
    /// isResolvingCloudDataConflict stays true until one of the buttons is pressed.
    /// </summary>
    void onCloudConflict(object sender, EventArgs args) {
        Logger.log(LOG_TYPE.Normal, "onCloudConflict");
		if (AJavaTools.Util.IsFirstLaunch()) {
			ResolveUsingServerData();
			return;
		}
        isResolvingCloudDataConflict = true;
        byte[] localSave = PlayGameServices.GetcloudSave();
        byte[] serverSave = PlayGameServices.GetCloudSaveServerData();
        ButtonConfig cfg1 = new ButtonConfig();
        cfg1._text = "Server Data";
        cfg1.script = this;
        cfg1._method = "ResolveUsingServerData";
        ButtonConfig cfg2 = new ButtonConfig();
        cfg2._text = "Local Data";
        cfg2.script = this;
        cfg2._method = "ResolveUsingLocalData";
        PopupManager.Instance.ShowPopup("Cloud Data and Local Data Conflicted!", 
            LanguageTextManager.GetString("IDS_LOCAL_DATA_SIZE") + "=" + (localSave == null ? "0" : localSave.Length.ToString()) + LanguageTextManager.GetString("IDS_BYTES") + "\n" + 
            LanguageTextManager.GetString("IDS_DATA_SIZE") + "=" + (serverSave == null ? "0" : serverSave.Length.ToString()) + LanguageTextManager.GetString("IDS_BYTES") + "\n" +
            LanguageTextManager.GetString("IDS_RESOLVE_USING") + "\n"
            , string.Empty, string.Empty, null, cfg1, null, cfg2, null);
    }
    /// <summary>
    /// After the server copy is chosen, the save is reloaded from the cloud; choosing the local
    /// copy triggers no reload.
    /// </summary>
    void ResolveUsingServerData() {
        Logger.log(LOG_TYPE.Normal, "ResolveUsingServerData");
        PlayGameServices.ResolveConflict(true);
        isResolvingCloudDataConflict = false;
        PopupManager.Instance.Close();
        PlayGameServices.LoadFromCloud();
    }
    void ResolveUsingLocalData() {
        Logger.log(LOG_TYPE.Normal, "ResolveUsingLocalData");
        PlayGameServices.ResolveConflict(false);
        isResolvingCloudDataConflict = false;
        PopupManager.Instance.Close();
    }
    /// <summary>
    /// From STARTING_MATCH on, a leaving peer is handled as a dropped player. From
    /// DETERMINING_ROOM_CREATOR up to SELECTING_LEVEL the lobby restarts with the Unknown issue.
    /// Earlier statuses ignore the event.
    /// </summary>
    void onPeersLeft(object sender, EventArgs args)
    {
        Logger.logError(LOG_TYPE.Normal, "onPeersLeft()");
        if(_status >= Lobby_Status.STARTING_MATCH) {
            HandlePlayerDisconnection();
        }
        else if(_status >= Lobby_Status.DETERMINING_ROOM_CREATOR) {
            RestartLobbyFlow(PlayerMatching_Issue_Type.Unknown);
        }
    }
    void onConnectionToVALMELORFailed(object sender, EventArgs args)
    {
        Logger.log(LOG_TYPE.Normal, "onConnectionToVALMELORFailed");
        // The first failure only raises connectionFailCount from 0 to 1, and only later failures
        // set signInFailed. Nothing here resets the counter, so after one failure every further
        // failure sets the flag. The main menu is told every time.
        if(connectionFailCount > 0) {
            signInFailed = true;
        }
        if(connectionFailCount == 0) {
            connectionFailCount ++;
        }

		if (MainMenuController.Instance)
		{
			MainMenuController.Instance.onGPlusSignInFailed();
		}
    }
    int connectionFailCount = 0;
    void onRoomCreated(object sender, EventArgs args)
    {
        Logger.log(LOG_TYPE.Normal, "onRoomCreated");
        // The room now exists, but the peer may still be missing, so the lobby waits for players.
        _status = Lobby_Status.WAITING_FOR_PLAYERS;
    }
    void onConnectedToMatch(object sender, EventArgs args)
    {
        // Chooses between PvP and co-op. PvP applies when NetworkManager already has PvP on, or
        // when the room variant is at least the practice start index and below the score
        // tournament start index. Any other variant takes the co-op handshake below.
        Logger.log(LOG_TYPE.Normal, "onConnectedToMatch() CreatorID = " + PlayGameServices.GetRoomCreatorID() + "Local Participant RoomCreator? " + LocalParticipant.IsRoomCreator + "NetworkManager.Instance.IsPVPEnabled? " + NetworkManager.Instance.IsPVPEnabled);
        int variance = PlayGameServices.GetRoomVariant();
        
        if(NetworkManager.Instance.IsPVPEnabled || (variance >= EW_CONST.VALMELOR_PVP_POWERSCORE_START_IDX_FOR_PRACTICE && variance < EW_CONST.VALMELOR_PVP_SCORE_START_IDX_FOR_TOURNEMENT)) {
            Logger.log(LOG_TYPE.Normal, "Playing PvP and is it Parctice? " + PvPManager.Instance.IsPractice);
            // pg1 flow gets called only when one users accepts game invites outside of the game
            if(!NetworkManager.Instance.IsPVPEnabled || !IsMultiplayerMode) {
                Logger.log(LOG_TYPE.Normal, "Handling accepting invites from outside the game for PvP Invites!!!");
                // Asks the peer to pause its heartbeat for 7 seconds when the home UI is absent or
                // already loaded, then waits in WaitForGameToBeReady before entering PvP.
                if(HomeUIController.Instance == null || HomeUIController.Instance.IsGameLoaded) {
                    SendMessageToPauseHeartBeatUpdate(7);
                }
                
                StartCoroutine(WaitForGameToBeReady());
                
            } else {
                _status = Lobby_Status.STARTING_MATCH;
                // If the lobby screen is open, the non-creator also asks the creator to show its
                // battle button; otherwise the creator starts the PvP level directly.
                if(GameCenterLobbyController.Instance.IsShowing) {
                    Logger.log(LOG_TYPE.Normal, "GameCenterLobbyController.Instance.IsShowing");

                    SendMessageToShowBattleButton();
                    
                    GameCenterLobbyController.Instance.onPlayersJoinedMatch();
                    PvPUIController.Instance.onJoinRoomVALMELOR();
                    
                } else {
                    PvPUIController.Instance.onJoinRoomVALMELOR();
                    if(LocalParticipant.IsRoomCreator) {
                        PvPUIController.Instance.startPvPLevel();
                    }
                    
                }
            }
            
        } else {
            // In co-op each peer sends its selected stage and auto-match flag to the other, which
            // starts the compatibility check in OnDeterminePlayerCompatibility.
            Packet packet = Packet.BuildPacketToWrite(LocalParticipant.ParticipantID, gameObjectName, 
                                                      GetType().FullName, 
                                                      "OnDeterminePlayerCompatibility", GameManager.Instance.SelectedStageId, IsAutoMatchMode);
            
            packet.SendPacket(true);
            _status = Lobby_Status.DETERMINING_ROOM_CREATOR;
        }
    }
    private void SendMessageToShowBattleButton() {
        // Only the non-creator sends this, and the creator receives it in
        // ShowGameLobbyControllerBattleButton. That method's single object parameter can hold a
        // Packet, so ProcessPacket passes the packet itself rather than this empty string.
        if(Instance.LocalParticipant.IsRoomCreator == false) {
            Packet packet = Packet.BuildPacketToWrite(PlayGameServices.ParticipantID, gameObjectName, 
                                                      GetType().FullName, "ShowGameLobbyControllerBattleButton", new object[] { string.Empty });
            packet.SendPacket(true);
        }
    }
    private void SendMessageToPauseHeartBeatUpdate(float seconds) {
        // The peer runs ReceivedPauseHeartBeatUpdate. Its float parameter cannot hold a Packet, so
        // the float arrives as the method's only argument.
        Packet packet = Packet.BuildPacketToWrite(PlayGameServices.ParticipantID, gameObjectName, 
                                                      GetType().FullName, "ReceivedPauseHeartBeatUpdate", seconds);
            
        packet.SendPacket(true);
    }
    /// <summary>
    /// Pauses heartbeat update.
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public void ReceivedPauseHeartBeatUpdate(float seconds) {
        Logger.log(LOG_TYPE.Normal, "ReceivedPauseHeartBeatUpdate(" + seconds + ")");
        MultiplayerPacketManager.Instance.ToggleHeartBeatUpdate(seconds);
    }
    IEnumerator WaitForGameToBeReady() {
        // Polls once per frame until the home UI reports the game as loaded. It then switches to
        // PvP practice in multiplayer mode at STARTING_MATCH, opens the lobby panel if it is
        // hidden, and sends the battle button request.
        while(HomeUIController.Instance == null || !HomeUIController.Instance.IsGameLoaded) {
            Logger.log(LOG_TYPE.Normal, "WaitForGameToBeReady()...");
            yield return null;
        }
        
        NetworkManager.Instance.IsPVPEnabled = true;
        PvPManager.Instance.IsPractice = true;
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
        _status = Lobby_Status.STARTING_MATCH;
        if(!GameCenterLobbyController.Instance.IsShowing) {
            
            PvPUIController.Instance.LaunchGCPanel();
            
        }
        GameCenterLobbyController.Instance.onPlayersJoinedMatch();
        PvPUIController.Instance.onJoinRoomVALMELOR();
        SendMessageToShowBattleButton();
        SceneManager._instance.HideAll();
    }
    public void ShowGameLobbyControllerBattleButton(object data) {
        Logger.log(LOG_TYPE.Normal, "ShowGameLobbyControllerBattleButton()");
        StartCoroutine(WaitForGCLobbyControllerToOpen());
    }
    IEnumerator WaitForGCLobbyControllerToOpen() {
        // Waits frame by frame because the lobby may still be opening when the request arrives.
        while(GameCenterLobbyController.Instance == null || !GameCenterLobbyController.Instance.IsShowing) {
            Logger.log(LOG_TYPE.Normal, "WaitForGCLobbyControllerToOpen()...");
            yield return null;
        }
        
        GameCenterLobbyController.Instance.ShowBattleButton();
    }
    public void RestartLobbyFlow(Packet p)
    {
        Logger.log(LOG_TYPE.Normal, "RestartLobbyFlow(Packet)");
        // Handles a restart request from the peer: the first parameter carries the issue as an
        // int, which is cast back to the enum.
        RestartLobbyFlow((PlayerMatching_Issue_Type)(int)p.GetParameters()[0], false);
    }
    void DisconnectOtherPlayer(PlayerMatching_Issue_Type issue)
    {
        Logger.log(LOG_TYPE.Normal, "DisconnectOtherPlayer issue " + issue);
        Packet p = Packet.BuildPacketToWrite(PlayGameServices.ParticipantID, gameObjectName, GetType().FullName,
                                             "RestartLobbyFlow", new object[] { issue });
        p.SendPacket(true);

        float time = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < time + 0.05f)
        {
            Logger.log(LOG_TYPE.Normal, "Waiting to send packet!");
        }
    }
    enum PlayerMatching_Issue_Type
    {
        Unknown,
        VersionNamePlusDeviceLevel,
        RoomCreatorIDNull,
        LevelLocked
    };
    void RestartLobbyFlow(PlayerMatching_Issue_Type issue, bool calledMySelf = true)
    {
        Logger.log(LOG_TYPE.Normal, "RestartLobbyFlow issue " + issue);
        // In auto-match the search simply starts again and no popup is shown. Otherwise the status
        // returns to CHILLING and an error popup appears whose OK button calls Reset by name. The
        // Unknown issue gives an empty message, and for LevelLocked the creator and the joiner see
        // different texts.
        if (IsAutoMatchMode)
        {
            AutoMatch();
            return;
        }

        string strPopUp = string.Empty;
        if (issue == PlayerMatching_Issue_Type.RoomCreatorIDNull)
        {
            strPopUp = LanguageTextManager.GetString("IDS_ERROR_ROOM");
            
        } else if(issue == PlayerMatching_Issue_Type.VersionNamePlusDeviceLevel)
        {
            strPopUp = LanguageTextManager.GetString("IDS_GAME_NO_COMPATIBLE");
        }
        else if (issue == PlayerMatching_Issue_Type.LevelLocked)
        {
            if (LocalParticipant.IsRoomCreator)
            {
                strPopUp = LanguageTextManager.GetString("IDS_OP_LEVEL_NOT_UNLOCKED");
            }
            else
            {
                strPopUp = LanguageTextManager.GetString("IDS_LEVEL_NOT_UNLOCKED");
            }
        }

        _status = Lobby_Status.CHILLING;

		PopupManager.Instance.Close();

        ButtonConfig cfg1 = new ButtonConfig();
        cfg1._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
        cfg1.script = this;
        cfg1._method = "Reset";
        PopupManager.Instance.ShowPopup(string.Empty, strPopUp, string.Empty, string.Empty, null, null, cfg1, null, null);
    }
    void onReveivedPacket(object sender, ReceivedPacketEventArgs args)
    {
        ProcessPacket(args.GetPacket());
    }
    void onMatchEnded(object sender, EventArgs args)
    {
        Logger.log(LOG_TYPE.Normal, "onMatchEnded");

        // Only the status changes; the room tables stay filled until the next Reset.
        _status = Lobby_Status.CHILLING;
    } 

    /// <summary>
    /// Called by name from the Close button of the disconnect popups. Stopping by string only
    /// affects coroutines started under that name. After clearing the disconnect flags and popups
    /// it picks a screen: the lobby's main menu if the lobby is open. In combat PvP goes to the
    /// matching lobby, and co-op ends the mission unless the summary is showing. At home it shows
    /// the PvP error or the home or lobby screen.
    /// </summary>
    private void OnHandleDisconnected()
    {
		NetworkManager.Instance.StopCoroutine("DoCheckingTimeOut");

        NetworkManager.Instance.IsShowDisconnectMsg = false;
        NetworkManager.Instance.isDisconnectedShown = false;
        StateMessagePopupManager.Instance.Close();
        PopupManager.Instance.Close();
        if(GameCenterLobbyController.Instance != null && GameCenterLobbyController.Instance.IsShowing) {
            GameCenterLobbyController.Instance.BackToMainMenu();
            return;
        }
        if(GameManager.Instance.CurrentState == GameManager.State.COMBAT) {
            if(IsPVPEnabled) {
				if (PvPManager.Instance.IsPractice)
				{
					if (PvPManager.Instance.IsUsingGameCenter)
					{
						CombatController.Instance.BackToGCLobby();
					}
					else
					{
						CombatController.Instance.BackToPracticeLobby();
					}
				}
				else
				{
					CombatController.Instance.BackToPvpLobby();
				}
            }
            else {
                if(!MultiSummaryController.Instance.IsShowing) {
                    CombatController.Instance.MissionFinished(false, false);
                } else {
                    if(GameCenterMultiplayerManager.IsConnneted) {
                        HomeUIController.Instance.DoToGCLobby();
                    } else {
                        HomeUIController.Instance.GoToHome();
                    }
                }
            }
        } else if(GameManager.Instance.CurrentState == GameManager.State.HOME) {
            if(IsPVPEnabled && !PvPManager.Instance.IsUsingGameCenter) {
                PvPUIController.Instance.onError();
            } else {
                if(GameCenterMultiplayerManager.IsConnneted) {
                    HomeUIController.Instance.DoToGCLobby();
                }
                else {
                    PvPUIController.Instance.hide(false);
                    HomeUIController.Instance.GoToHome();
                }
            }
        }       
    }
    public void OnLeftRoom() {
        Logger.log(LOG_TYPE.Normal, "OnLeftRoom");

		NetworkManager.Instance.StopCoroutine("DoCheckingTimeOut");
        if (StateMessagePopupManager.Instance)
        {
            StateMessagePopupManager.Instance.Close();
		}
    }

	public void HandleDisconnectionFromServer()
	{
        // If at the end of PVP game, return
        if ( PvpSummaryController.Instance != null && PvpSummaryController.Instance.IsShowing ) return;

		// Nothing happens while the PvP summary is showing. Only Multiplay mode shows any UI, and
		// IntentionManager.onDisconnect runs on every path that does not return early.
		Logger.log(LOG_TYPE.Normal, "HandleDisconnectionFromServer");
		if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay)
		{
			if (NetworkManager.Instance.IsPVPEnabled)
			{
                if(StateMessagePopupManager.Instance) {
					StateMessagePopupManager.Instance.Close();
				}
				// The popup appears only when fighting past round 0, or when not yet fighting at
				// round 0. A fight still at round 0, or a finished fight with rounds played, gets
				// no popup but still reports the error and the self-disconnect.
				if((PvPManager.Instance.IsPvPFighting && PvPManager.Instance.CurRound > 0) || 
				   (!PvPManager.Instance.IsPvPFighting && PvPManager.Instance.CurRound == 0))
				{
					string msg = LanguageTextManager.GetString("IDS_MULTI_DISCONNECTED_FROM_SERVER");
					ButtonConfig cfg1 = new ButtonConfig();
					cfg1._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
					cfg1.script = this;
					cfg1._method = "OnHandleDisconnected";
					GameManager.Instance.ShowStateMessagePopup(msg, cfg1);
				}
				if (PvPUIController.Instance != null)
				{
					PvPUIController.Instance.onError();
				}
				PvPManager.Instance.CurRound = 0;
				PvPManager.Instance.OnSelfDisconnected();
			}
			else 
			{
				if(!NetworkManager.Instance.IsShowDisconnectMsg)
				{
					// this line of code is so that whenever player exits game, 
					//    it calls onDestroy(), which calls PlayGameServices.LeaveMatch()
					//    which automatically disconnects from match, and then also all of participants
					//    receive onPeersLeft(). If not handled properly, there would be a loop of these callbacks
					return;
				}

                if(StateMessagePopupManager.Instance) {
					StateMessagePopupManager.Instance.Close();
				}

				if(NetworkManager.Instance.IsShowDisconnectMsg)
				{
					string msg = LanguageTextManager.GetString("IDS_MULTI_DISCONNECTED_FROM_SERVER");
					ButtonConfig cfg1 = new ButtonConfig();
					cfg1._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
					cfg1.script = this;
					cfg1._method = "OnHandleDisconnected";
					GameManager.Instance.ShowStateMessagePopup(msg, cfg1);
				}
				if (PvPUIController.Instance != null)
				{
					PvPUIController.Instance.onError();
				}
			}
		}
        IntentionManager.Instance.onDisconnect();
	}

	public void HandlePlayerDisconnection()
	{
        // If at the end of PVP game, return
        if ( PvpSummaryController.Instance != null && PvpSummaryController.Instance.IsShowing ) return;

		// First stops the buffers of every remote PlayerWarrior (IsMine false), removes it from
		// CombatController and destroys it, so only the local player remains. The messages shown
		// then depend on the mode. Early returns below skip the final Reset.
		Logger.log(LOG_TYPE.Normal, "HandlePlayerDisconnection()");

		// clear out all BufferEffects?
		GameObject[] tempPlayers = GameObject.FindGameObjectsWithTag("Player");
		foreach(GameObject go in tempPlayers) {
			PlayerWarrior po = go.GetComponent <PlayerWarrior>();
			if(po && !po.IsMine) {

				BufferEffect.StopAllBuffer(po);

				CombatController.Instance.PlayerControllers.Remove(po);
				GameManager.Instance.DestoryObject(go);
			}
		}

		Debug.Log("tester: In HandlePlayerDisconnection");
		if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay)
		{
			Debug.Log("tester : Selected Multiplay");
			if (IsMultiplayerMode)
			{
				Debug.Log("tester : IsMultiplayerMode true");
				if (!IsPVPEnabled)
				{
					// Participant index 1 gets the lost-host popup and onOtherQuit(true); any
					// other index gets only an in-combat message.
					if (LocalParticipant.ParticipantIndex == 1)
					{
                        string msg = LanguageTextManager.GetString("IDS_POPUP_DISCONNECTED_WITH_HOST");
						ButtonConfig cfg1 = new ButtonConfig();
						cfg1._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
						cfg1.script = this;
						cfg1._method = "OnHandleDisconnected";
						GameManager.Instance.ShowStateMessagePopup(msg, cfg1);
						NetworkManager.Instance.isDisconnectedShown = true;

                        IntentionManager.Instance.onOtherQuit(true);
					}
					else
					{
						if (GameManager.Instance.CurrentState != GameManager.State.COMBAT)
							return;
						string playerDis = string.Empty;
						if (!IsPVPEnabled)
						{
							playerDis = LanguageTextManager.GetString("IDS_YOUR_FRIEND");
						}
						else
						{
							playerDis = LanguageTextManager.GetString("IDS_YOUR_OPPONENT");
						}
						string msg = string.Format(LanguageTextManager.GetString("IDS_LOST_PLAYER"), playerDis);
						MessageController.Instance.AddMessage(msg, MessageController.Instance.SHOW_INTERVAL, true);

                        IntentionManager.Instance.onOtherQuit(false);
					}
				}
				else
				{
                    Logger.log(LOG_TYPE.Normal, "tester : PvP true");
					// Outside combat, with a lobby controller present but hidden, nothing more is
					// done.
					if ((GameManager.Instance.CurrentState != GameManager.State.COMBAT)
                        && GameCenterLobbyController.Instance != null
                        && !GameCenterLobbyController.Instance.IsShowing
                        )
						return;
                    Logger.log(LOG_TYPE.Normal, "tester: Combat true");
					// If Disconnected before combat stage, kill the PvP match
					if (!PvPManager.Instance.IsPvPFighting && PvPManager.Instance.CurRound == 0)
					{
						string msg = LanguageTextManager.GetString("IDS_MULTI_DISCONNECTED_FROM_SERVER");
						ButtonConfig cfg1 = new ButtonConfig();
						cfg1._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
						cfg1.script = this;
						cfg1._method = "OnHandleDisconnected";
						GameManager.Instance.ShowStateMessagePopup(msg, cfg1);
						PvPManager.Instance.CurRound = 0;
						return;
					}
					string playerDis = string.Empty;
					if (!IsPVPEnabled)
					{
						playerDis = LanguageTextManager.GetString("IDS_YOUR_FRIEND");
					}
					else
					{
						playerDis = LanguageTextManager.GetString("IDS_YOUR_OPPONENT");
					}
					string msg2 = string.Format(LanguageTextManager.GetString("IDS_LOST_PLAYER"), playerDis);
					MessageController.Instance.AddMessage(msg2, MessageController.Instance.SHOW_INTERVAL, true);
					// The remaining player is told they won, and PvPManager records that the
					// opponent left.
					MessageController.Instance.AddMessage(LanguageTextManager.GetString("IDS_PVPSUMMWIN_INGAME"));
					PvPManager.Instance.OnOtherDisconnected();
					PvPManager.Instance.CurRound = 0;

                    IntentionManager.Instance.onOtherQuit(false);
				}
			}
		}

		Reset();
	}
    public void OnDeterminePlayerCompatibility(Packet p)
    {
        if (_status == Lobby_Status.CHILLING)
        {// If you're back from the match already, cancel OnDeterminePlayerCompatibility()
            return ;
        }

        // The peer's message carries its stage id and its auto-match flag; the stage is also kept
        // in otherPlayersSelectedLevelID.
        string stageID = otherPlayersSelectedLevelID = (string)p.GetParameters()[0];
        bool otherPlayerIsAutoMatch = (bool)p.GetParameters()[1];
        Logger.log(LOG_TYPE.Normal, "OnDeterminePlayerCompatibility() selectedStageID = " + stageID + " otherPlayerIsAutoMatch = " + otherPlayerIsAutoMatch + "LocalParticipant RoomCreator?" + LocalParticipant.IsRoomCreator);
        LevelData level = null;
        // A stage that ResolveLevelData cannot resolve is answered the same way as a locked one,
        // with LevelIsUnlocked(false).
        bool needToJoin = GameManager.Instance.ResolveLevelData(stageID, out level);

        if (!needToJoin)
        {
            SendMessageLevelIsUnloacked(false, otherPlayerIsAutoMatch);
            return;
        }
        
        bool towerIsUnlocked = GameManager.Instance.PlayerProfile.IsTowerUnLocked(level._towerId);
        bool levelIsUnlocked = GameManager.Instance.PlayerProfile.IsLevelUnLocked(level._levelId);

        if (!towerIsUnlocked || !levelIsUnlocked)
        {
            SendMessageLevelIsUnloacked(false, otherPlayerIsAutoMatch);
            return;
        }

        // The inviter sends its own stage to the peer, so both sides play the inviter's choice.
        if(invitationSender) {
            Logger.log(LOG_TYPE.Normal, "Sending message to setlevelID");
            p = null;
            p = Packet.BuildPacketToWrite(PlayGameServices.ParticipantID, gameObjectName,
               GetType().FullName, "SetSelectedLevel", GameManager.Instance.SelectedStageId);
            p.SendPacket(true);
        }
        
        // Only the joiner confirms. The creator waits for that confirmation in LevelIsUnlocked and
        // then sends the room info.
        if (! LocalParticipant.IsRoomCreator)
        {
            SendMessageLevelIsUnloacked(true);
        }
        
		_status = Lobby_Status.DETERMINING_LEVEL_IS_UNLOCKED;
    }

	 public void SendMessageLevelIsUnloacked(bool isUnlocked, bool otherPlayerIsAutoMatch = false)
    {
        // Sends the result together with this side's auto-match flag. When the level is locked and
        // neither side is auto-matching, this side also restarts with a popup; a true result never
        // restarts.
        Logger.log(LOG_TYPE.Normal, "SendMessageLevelIsUnloacked() isUnlocked = " + isUnlocked + " otherPlayerIsAutoMatch = " + otherPlayerIsAutoMatch);
        Packet p = Packet.BuildPacketToWrite(PlayGameServices.ParticipantID, gameObjectName,
               GetType().FullName, "LevelIsUnlocked", new object[] { isUnlocked, IsAutoMatchMode});
        p.SendPacket(true);
        
        if (!isUnlocked && !otherPlayerIsAutoMatch && !IsAutoMatchMode)
        {
            RestartLobbyFlow(PlayerMatching_Issue_Type.LevelLocked);
            return;
        }
    }
 
 	public void LevelIsUnlocked(Packet p)
    {
        // When the level is locked and both sides are auto-matching, a new random unlocked level
        // is proposed back through OnDeterminePlayerCompatibility, so the pair keeps trying
        // levels. Any other failure restarts with a popup. On success the creator builds and sends
        // the room info.
        bool isUnlocked = (bool)p.GetParameters()[0];
        bool otherPlayerIsAuto = (bool)p.GetParameters()[1];
        Logger.log(LOG_TYPE.Normal, "LevelIsUnlocked() isUnlocked " + isUnlocked + ", otherPlayerAuto = " + otherPlayerIsAuto);
        if (!isUnlocked)
        {
            if (IsAutoMatchMode && otherPlayerIsAuto)
            {
                Packet pp = Packet.BuildPacketToWrite(LocalParticipant.ParticipantID, gameObjectName, 
                       GetType().FullName, "OnDeterminePlayerCompatibility", PickRandomRoom(), IsAutoMatchMode);                
                pp.SendPacket(true);
            }
            else {
                
                RestartLobbyFlow(PlayerMatching_Issue_Type.LevelLocked);
            }
            return;
        }
        
        if (LocalParticipant.IsRoomCreator)
        {
            SetRoomInfo();      
            SendRoomInfo();
        }
        
        _status = Lobby_Status.EXCHANGING_ROOMINFO;
    }
    public void SetSelectedLevel(Packet p)
    {
        // Arrives from the inviter and overwrites the local selection before the room info is
        // built.
        Logger.log(LOG_TYPE.Normal, "SetSelectedLevel() setting it to " + p.GetParameters()[0]);
        GameManager.Instance.SelectedStageId = (string)p.GetParameters()[0];
    }

    public GameObject GetPreviousFoundGameObject(string _gameObjectName)
    {
        // Reads the cache only. It returns null for names never found, and the object it returns
        // may since have been destroyed.
        return (GameObject)PreviouslyFoundGameObjects[_gameObjectName];
    }

    #endregion

    #region Process Packet
    void ProcessPacket(Packet p)
    {
        Type type = null;
        MethodInfo method = null;

        // Packets for this object call the public method of the same name here. Sync packets with
        // an owner id are queued. Anything else goes to the named GameObject's component, or to
        // every object sharing its tag or type.
        if (p.GetGameObjectName() == gameObjectName)
        {
            type = GetType();
            // Type.GetMethod(string) only finds public methods, so private handlers here cannot be
            // reached by packets, and two public overloads with the same name would throw.
            method = type.GetMethod(p.GetMethodName());
            if (method != null)
            {
                Logger.log(LOG_TYPE.Normal, "*** ProcessPacket() Invoking method onself " + p.GetMethodName());
                ParameterInfo[] methodParams = method.GetParameters();
                // A method with one parameter whose type can hold a Packet receives the packet;
                // any other single parameter receives the packet's parameters as arguments. For
                // example, ReceivedPauseHeartBeatUpdate(float) gets the float, while
                // ShowGameLobbyControllerBattleButton(object) gets the Packet.
                bool takesPacket = methodParams.Length != 1 || methodParams[0].ParameterType.IsAssignableFrom(typeof(Packet));
                method.Invoke(this, takesPacket ? new object[] { p } : p.GetParameters());
            }
            else
            {
                Logger.logError(LOG_TYPE.Normal, "*** ProcessPacket() Unable to invoke method onself " + p.GetMethodName());
            }
            return;
        }
        // Sync packets with an owner id are not delivered here; they are held per owner until
        // ProcessNetworkSyncPacket runs for that controller.
        if (NetworkSync_Methods.Contains(p.GetMethodName()) && !string.IsNullOrEmpty(p.NetworkOwnerIdentifier()))
        {
            Queue q = (Queue)MessagesPendingProcessing[p.NetworkOwnerIdentifier()];
            if (q == null)
            {
                q = new Queue();
            }
            q.Enqueue(p);

            MessagesPendingProcessing[p.NetworkOwnerIdentifier()] = q;
            return;
        }
        // Found objects are cached by name. A cached object that has been destroyed compares equal
        // to null through Unity's == operator, so it is looked up again.
        GameObject gameObject = (GameObject)PreviouslyFoundGameObjects[p.GetGameObjectName()];
        if (gameObject == null)
        {
            gameObject = GameObject.Find(p.GetGameObjectName());
            PreviouslyFoundGameObjects[p.GetGameObjectName()] = gameObject;
        }
        if (gameObject == null)
        {
            Logger.logError(LOG_TYPE.Normal, "Couldn't find gameObject " + p.GetGameObjectName() + " will not be invoking method " + p.GetMethodName());
            return;
        }
        ActionController ac = gameObject.GetComponent<ActionController>();

        // Objects with an ActionController pass the packet on to every object with the same tag;
        // the first tagged object without the controller aborts the rest of the loop.
        if (ac != null)
        {
            GameObject[] gameobjectArray = GameObject.FindGameObjectsWithTag(gameObject.tag);
            if (gameobjectArray.Length == 0)
            {
                Logger.logError(LOG_TYPE.Normal, "*** ProcessPacket() Looking for gameobjects with Tag " + gameObject.tag + " and found " + gameobjectArray.Length + " for " + p.GetGameObjectName() + ", " + p.GetMethodName());
                return;
            }
            foreach (GameObject go in gameobjectArray)
            {
                ac = go.GetComponent<ActionController>();
                if (ac == null)
                {
                    Logger.logError(LOG_TYPE.Normal, "*** ProcessPacket() Unable to find ActionController for gameobject " + go.name);
                    return;
                }
                InvokeMethod(go, p);
            }
        }
        else
        {
            // RndBuffMgr packets go to every RndBuffMgr in the scene, not only to the named one.
            RndBuffMgr rm = gameObject.GetComponent<RndBuffMgr>();
            if (rm != null)
            {
                RndBuffMgr[] rmArray = FindSceneObjectsOfType(typeof(RndBuffMgr)) as RndBuffMgr[];
                foreach (RndBuffMgr r in rmArray)
                {
                    InvokeMethod(r.gameObject, p);
                }
            }
            else
            {
                InvokeMethod(gameObject, p);
            }
        }

    }

    void InvokeMethod(GameObject go, Packet p)
    {
        // Finds the component by the packet's component name and calls the method with the
        // packet's parameters, private methods included. An exception is logged and then falls
        // through to the generic failure log; nothing is rethrown.
        MonoBehaviour method = (MonoBehaviour)go.GetComponent(p.GetComponentName());
        if (method == null)
        {
            Logger.logError(LOG_TYPE.Normal, "*** InvokeMethod() unable to find Mono for  ComponentName = " + p.GetComponentName() + " methodName " + p.GetMethodName() + ", gmaeObject = " + go.name);
            return;
        }
        Type ty = method.GetType();
        if (ty != null)
        {
            try
            {
                ty.InvokeMember(p.GetMethodName(), BindingFlags.InvokeMethod |
                                       BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                                       Type.DefaultBinder, method, p.GetParameters());
                return;
            }
            catch (Exception e)
            {
                Log.E(e.ToString());
            }
        }
        Logger.logError(LOG_TYPE.Normal, "*** InvokeMethod() unable to invoke method on gameobject " + p.GetGameObjectName() +
                     ", ComponentName = " + p.GetComponentName() + ", methodName " + p.GetMethodName() + ", gmaeObject = " + go.name);
    }
    /// <summary>
    /// Processes the network sync packet immediately.
    /// </summary>
    /// <param name="p">P.</param>
    public void ProcessNetworkSyncPacketImmediately(Packet p)
    {
        try
        {
            // Skips the pending queue: the controller is looked up by owner id in
            // GUIDToActionControllerMap and the method runs at once. A missing entry or an
            // exception is only logged.
            ActionController ac = (ActionController)GUIDToActionControllerMap[p.NetworkOwnerIdentifier()];
            if (ac == null)
            {
                Logger.logError(LOG_TYPE.Normal, "AC is null for " + p.GetMethodName() + " for Component " + p.GetComponentName() + " for gameobject " + p.GetGameObjectName()+ " GUID ="+ p.NetworkOwnerIdentifier());
                return;
            }
            Type ty = ac.GetType();
            ty.InvokeMember(p.GetMethodName(), BindingFlags.InvokeMethod |
                                       BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                                       Type.DefaultBinder, ac, p.GetParameters());
        }
        catch (Exception e)
        {
            Logger.logError(LOG_TYPE.Normal, "ERROR while invoking method " + p.GetMethodName() + " for Component " + p.GetComponentName() + " for gameobject " + p.GetGameObjectName() + " ERROR: "+e.ToString());
        }
    }
    /// <summary>
    /// Processes the network sync packet.
    /// </summary>
    /// <param name="controller">Controller.</param>
    public void ProcessNetworkSyncPacket(ActionController controller)
    {
        // The queue key is the controller's Networkcontroller.guid, which has to equal the owner
        // identifier the packets were queued under.
        Queue q = (Queue)MessagesPendingProcessing[controller.Networkcontroller.guid];
        if (q == null || q.Count == 0)
        {
            return;
        }
        // The count is taken before the loop, so packets added while these run wait for the next
        // call. With 3 queued and 1 added during processing, 3 run now and 1 stays queued.
        int pendingCount = q.Count;
        for (int i = 0; i < pendingCount; i++)
        {
            Packet p = (Packet)q.Dequeue();
            if (p == null)
            {
                Logger.logError(LOG_TYPE.Normal, "*** ProcessNetworkSyncPacket() packet dequeued is NULL, for gameobject " + controller.name);
                // A null entry ends the drain, and any packets behind it stay queued.
                return;
            }
            if (NetworkSync_Methods.Contains(p.GetMethodName()))
            {
                try
                {
                    ActionController ac = controller.GetComponent<ActionController>();
                    Type ty = ac.GetType();
                    ty.InvokeMember(p.GetMethodName(), BindingFlags.InvokeMethod |
                                       BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                                       Type.DefaultBinder, ac, p.GetParameters());
                }
                catch (Exception e)
                {
                    Logger.logError(LOG_TYPE.Normal, "ERROR while invoking method " + p.GetMethodName() + " for Component " + p.GetComponentName() + " for gameobject " + p.GetGameObjectName() + " ERROR: " + e.ToString());
                }
            }
        }
    }
    #endregion

    #region GameFlow
    public void SendRoomInfo()
    {
        Logger.log(LOG_TYPE.Normal, "***SendRoomInfo()");
        // The creator sends this after the joiner confirms the level; the peer receives the table
        // in ReceiveRoomInfo.
        Packet p = Packet.BuildPacketToWrite(PlayGameServices.ParticipantID, gameObjectName, GetType().FullName,
                                             Method_Names.ReceiveRoomInfo.ToString(), RoomInfo);
        p.SendPacket(true);
    }
    public void ReceiveRoomInfo(Packet p)
    {
        Logger.log(LOG_TYPE.Normal, "*** ReceiveRoomInfo()");
        // Replaces the local table with the received one, then answers with this player's info. A
        // null table ends the handshake at this point.
        RoomInfo = (Hashtable)p.GetParameters()[0];
        if (RoomInfo == null)
        {
            Log.E("*** ReceiveRoomInfo() RoomInfo NULL!!!");
            return;
        }
        SetPlayerInfo();

        SendLocalPlayerInfo();
        _status = Lobby_Status.EXCHANGING_CUTOM_PLAYERINFO;
    }

    void SendLocalPlayerInfo()
    {
        // Sends nothing once the lobby is back at CHILLING.
        if (_status == Lobby_Status.CHILLING)
        {
            return;
        }
        Logger.log(LOG_TYPE.Normal, "***SendLocalPlayerInfo()");
        Packet p = Packet.BuildPacketToWrite(PlayGameServices.ParticipantID, gameObjectName, GetType().FullName,
                                             Method_Names.ReceivePlayerInfo.ToString(), PlayerInfo);
        p.SendPacket(true);
    }
    public void ReceivePlayerInfo(Packet p)
    {
        if (_status == Lobby_Status.CHILLING)
        {
            return;
        }
        Logger.log(LOG_TYPE.Normal, "*** ReceivePlayerInfo()");
        // The creator answers each incoming player info with its own, while the joiner only stores
        // what it gets, so each side ends up with one entry and the exchange stops.
        if (PlayGameServices.GetLocalParticipant().IsRoomCreator)
        {
            SetPlayerInfo();
            SendLocalPlayerInfo();
        }

        // Keyed by the sender's participant id. Reaching one entry, the single peer in a
        // two-player room, moves the side to STARTING_MATCH and opens the room screen.
        ParticipantsInfo[p.GetParticipantsID()] = (Hashtable)p.GetParameters()[0];

        if (ParticipantsInfo.Count == 1)
        {
            _status = Lobby_Status.STARTING_MATCH;
        
            StateMessagePopupManager.Instance.Close();
            HomeUIController.Instance.GoToRoom();
            RoomController.Instance.Show();
			PopupManager.Instance.Close();
        }    
    }

    public string PickRandomRoom()
    {
        // Used for plain auto-match and for proposing a new level after a locked one.
        return GameManager.Instance.PlayerProfile.GetRandomUnlockedLevel();
    }
    
    public void OnNetworkLoadedLevel(Packet p)
    {
		Instance.ResetLoadedPlayersCount();
        // The parameters are the stage id and the bullet random seed, which is copied into
        // CombatController.
        string sID = (string)p.GetParameters()[0];
        float bullet_random_seed = (float)p.GetParameters()[1];
        _status = Lobby_Status.IN_A_MATCH;

		Logger.log(LOG_TYPE.Normal, "OnNetworkLoadedLevel() stageID = " + sID + " bullet_random_seed = " + bullet_random_seed);

		GameManager.Instance.SelectedStageId = sID.ToString();
		CombatController.BULLET_RANDOM_SEED = bullet_random_seed;
        // Splits the stage id on '_' and parses its fourth part as an int: "a_b_c_12" gives
        // lastLevelPrefix 12. An id with fewer than four parts, or with a non-numeric fourth part,
        // throws.
        char[] delimiterChars = {'_'};
        string[] words = sID.Split(delimiterChars);
        int level = int.Parse(words[3]);
        Logger.log(LOG_TYPE.Normal, "Loading level " + words[1] + " with prefix " + level);
        lastLevelPrefix = level;
		

        Logger.log(LOG_TYPE.Normal, "lastLevelPrefix = " + lastLevelPrefix);

        if (GameManager.Instance.CurrentState != GameManager.State.COMBAT)
        {		
            GameManager.Instance.GotoState(GameManager.State.COMBAT);
        }
        else {
            // Already in COMBAT, GotoState is called with true as its second argument.
            GameManager.Instance.GotoState(GameManager.State.COMBAT, true);
        }
    }
	/// <summary>
	/// counter and animTimer drive the dot animation in Update; being static, they are shared by
	/// any instance.
	/// </summary>
	static int counter = 0;
	static float animTimer = 0.0f;
    public void OnNetworkPlayerLoadedInLevel(Packet p)
    {
        Logger.log(LOG_TYPE.Normal, "OnNetworkPlayerLoadedInLevel() loadedPlayersCount " + loadedPlayersCount);
        // Each peer's load notification adds one; the total is read through LoadedPlayersCount.
        loadedPlayersCount++;
    }
    #endregion
	
	public static string GetNewGUID()
	{
		// Returns a new random GUID in its default hyphenated string form on every call.
		return Guid.NewGuid().ToString();
	}
}
