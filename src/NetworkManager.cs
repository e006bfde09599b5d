/*
 * Runs the game's multiplayer session over Photon, with Unity's built-in networking and a
 * VALMELORNetworkManager packet path as alternative transports. Public methods such as
 * ConnectToPhotonCloudServer, LaunchServer, JoinRoom, LeaveRoom, Disconnect, StartLevel and
 * BindNetworkComponent start an operation. The networking callbacks on this same component finish
 * it, updating the shared flags _isServer, _isMultiplayerEnabled and _isConnected and driving
 * popups, lobby screens and IntentionManager. Connect, create, join, leave and back-to-master
 * steps start the DoCheckingTimeOut coroutine by name, and several callbacks stop it by that name
 * once the step resolves. A level start is broadcast with the stage id and a bullet seed, and
 * networked objects are spawned on remote peers with matching view IDs or a guid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Plugins.ASocial;
using UnityEngine;

/// <summary>
/// A scene component reached through the static Instance property. Unity drives Awake, Start,
/// Update, OnGUI and OnDestroy, and the networking libraries call the private On... methods by
/// name, so renaming one of them silently detaches it.
/// </summary>
public class NetworkManager : MonoBehaviour 
{
	/// <summary>
	/// Keys for player custom properties. SetPlayerInfo uses the ToString name of a member as the
	/// Hashtable key, so renaming Level or Title changes the key other peers read.
	/// </summary>
	public enum PlayerCustomPropertiesType
	{
		Level,
		Attack,
		Defense,
		Title,
		INVALID
	}
	
	/// <summary>
	/// Keys for room custom properties, used by their ToString names in SetRoomInfo and in the
	/// lobby property list built by LaunchServer. Renaming a member changes the key stored on the
	/// server.
	/// </summary>
	public enum RoomCustomPropertiesType
	{
		LevelID, 
		PLAYER_LV,
		Title,

		C0,
		C1,
		C5,
		C6,
		
		GUID,
		PHOTON_FLG,
		CONNECT_STATUS,
		INVALID
	}
	
	/// <summary>
	/// Chooses between plain Photon matchmaking and a GameCenter-invite flow that also uses Photon.
	/// It decides room visibility in LaunchServer, the version string in DoConnectToServer, the
	/// screen shown after connecting, and where a failed join sends the player.
	/// </summary>
	public enum MULTI_CONNECTION_MODE
	{
		PURE_PHOTON_MODE,
        GC_INVITE_PHOTON_MODE
	}
	
	#region Constant Data Members
	private const int CONNECT_COUNT_ALLOWED = 32;
	public const string LEVEL_ID = "Level_ID";
	#endregion Constant Data Members		
	
	#region Public Data Members				
	/// <summary>
	/// Awake resets this to PURE_PHOTON_MODE, so a value set in the inspector does not survive
	/// startup.
	/// </summary>
	public MULTI_CONNECTION_MODE _multiConnMode = MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
	public bool _isGCHost = false;
	/// <summary>
	/// Written by DoTestConnection, shown in the OnGUI debug text and compared pairwise by
	/// CanConnectTo.
	/// </summary>
	public ConnectionTesterStatus connectionTestResult = ConnectionTesterStatus.Undetermined;
	#endregion Public Data Members	
	
	#region Private Data Members			
	private string _matchClientAlias = string.Empty;
	private bool _isMultiplayerEnabled = false;
    /// <summary>
    /// Set when the host-lost popup is shown in PvE. While it is true, pressing Escape runs
    /// OnHandleDisconnected, which clears it again.
    /// </summary>
    public bool isDisconnectedShown = false;
	private string testStatus = "Testing network connection capabilities.";
	private string testMessage = "Test in progress";
	private string shouldEnableNatMessage = string.Empty;
	/// <summary>
	/// Port for the Unity-networking server in LaunchServer. It also appears in the port-blocked
	/// message of DoTestConnection.
	/// </summary>
	private int PORT = 25000;
	/// <summary>
	/// DoConnectToServer picks the TCP or UDP port according to LateGameConst.IsTcpProtocolEnabled
	/// and switches the Photon protocol to match.
	/// </summary>
	public  int DEFAULT_TCP_PORT = 4530;
	public int DEFAULT_UDP_PORT = 5055;
    /// <summary>
    /// Limit in seconds, compared with timeElapsedConnecting both in the disconnect wait of
    /// DoConnectToServer and in DoCheckingTimeOut.
    /// </summary>
    public float CONNECTING_TIME_OUT = 25f;
	public GameObject _networkSyncComponentPrefab;
	public bool _isRealiableEnabled = false;
	/// <summary>
	/// True while this peer acts as room host. OnCreatedRoom and the PvP master hand-over set it.
	/// Disconnect, LeaveRoom, JoinRoom, JoinRandomRoom and the failure callbacks clear it, and
	/// Disconnect first copies it into wasRoomMaster.
	/// </summary>
	public bool _isServer = false;
	public bool _useNat = false;
	public bool _isShowDebugInfo = false;
	/// <summary>
	/// Set for non-master clients in OnJoinedRoom and for everyone when the level loads. While
	/// false, the debug GUI shows the room list.
	/// </summary>
	private bool _isConnected = false;	
    private float timer = 0.0f;
    /// <summary>
    /// probingPublicIP, timer and doneTesting carry DoTestConnection's state between its restarts.
    /// </summary>
    private bool probingPublicIP = false;
    private bool doneTesting = false;
    /// <summary>
    /// Only DoCheckingTimeOut adds frame time to this. DoConnectToServer reads it and resets it,
    /// and both routines zero it when they start or finish.
    /// </summary>
    private float timeElapsedConnecting = 0f;
	
	/// <summary>
	/// Room joined by TryConnect.
	/// </summary>
	private string roomName = "myRoom";
	private bool _isShowDisconnectMsg = true;
	private bool _isPVPEnabled = false;
	private Vector2 scrollPos = Vector2.zero;				
	/// <summary>
	/// Starts true, which hides the region buttons in OnGUI. They are drawn only while this is
	/// false and the game is in the HOME state.
	/// </summary>
	private bool _isSelectedServerRegion = true;
	#endregion Private Data Member		
	
	#region ForPhoton
	/// <summary>
	/// Raw transport flag. The IsPhotonEnabled property hides it behind the VALMELOR check, but
	/// OnRPCNetworkLoadedLevel and OnFailedToConnect use the field directly.
	/// </summary>
	private bool _isPhotonEnabled = true;
	private PhotonView _photonView;
	/// <summary>
	/// Both delays are stored in seconds and shown in the debug GUI as whole milliseconds. They are
	/// set from outside through DelayTimeRPC and DelayTime.
	/// </summary>
	private double _delayTimeRPC = 0.0;
	private double _delayTime = 0.0;
	/// <summary>
	/// Reused tables. SetRoomInfo and SetPlayerInfo clear them before refilling, so keys from an
	/// earlier room or mode do not carry over.
	/// </summary>
	private Hashtable _roomInfo = new Hashtable();
	private Hashtable _playerInfo = new Hashtable();
	/// <summary>
	/// Fourth underscore-separated field of the last stage id received in OnRPCNetworkLoadedLevel,
	/// parsed as a 16-bit integer.
	/// </summary>
	private int lastLevelPrefix;
	/// <summary>
	/// Zero-based player index. OnJoinedRoom sets it to the Photon player ID minus one, so player
	/// ID 1 gives 0 and ID 2 gives 1. OnDestroy resets it to 0.
	/// </summary>
	private int _NID = 0;
	/// <summary>
	/// Peers that reported a finished level load: the Unity list for Unity networking and the
	/// Photon list for Photon. Both are cleared at each level start, and a Photon player is removed
	/// when they disconnect.
	/// </summary>
	private List<NetworkPlayer> _loadLevelSuccessPlayerList_Unity = new List<NetworkPlayer>();
	private List<PhotonPlayer> _loadLevelSuccessPlayerList = new List<PhotonPlayer>();	
	/// <summary>
	/// Player count captured when the level-start RPC arrives. With Unity networking it is the
	/// number of connections plus one for this peer.
	/// </summary>
	private int _playerCountStartLevel = 0;
	private GUIStyle myStyle = new GUIStyle();
	private GUIStyle myStyleLabel = new GUIStyle();
	#endregion
	
	private static NetworkManager _instance = null;
	/// <summary>
	/// Finds the component the first time it is needed and caches it. OnDestroy nulls the cache so
	/// the next access searches again, and the search returns null when no NetworkManager exists in
	/// the scene.
	/// </summary>
	public static NetworkManager Instance { get { if(null == _instance) { _instance = GameObject.FindObjectOfType(typeof(NetworkManager)) as NetworkManager; } return _instance; } }
	public string MatchClientAlias 
    { 
        get { return _matchClientAlias; } 
        set { _matchClientAlias = value; }
    }
	
	/// <summary>
	/// Reads the room-creator flag of the VALMELOR local participant, not
	/// PhotonNetwork.isMasterClient, even on the Photon path.
	/// </summary>
	public static bool IsMasterClient { get { return VALMELORNetworkManager.Instance.LocalParticipant.IsRoomCreator; } }
	
	/// <summary>
	/// With VALMELOR active, multiplayer always reads as disabled here.
	/// </summary>
	public bool IsMultiplayerEnabled { get {return VALMELORNetworkManager.UsingVALMELOR ? false : _isMultiplayerEnabled;} set { _isMultiplayerEnabled = value; }}
	
	public GameObject NetworkSyncComponentPrefab { get{return _networkSyncComponentPrefab;} }
	
	public bool IsShowDisconnectMsg { get { return _isShowDisconnectMsg ; } set{ _isShowDisconnectMsg = value;} }
	
	/// <summary>
	/// Under VALMELOR both reading and writing go to VALMELORNetworkManager.Instance.IsPVPEnabled,
	/// leaving _isPVPEnabled untouched.
	/// </summary>
	public bool IsPVPEnabled { get {  return VALMELORNetworkManager.UsingVALMELOR ? VALMELORNetworkManager.Instance.IsPVPEnabled : _isPVPEnabled; } set { if(VALMELORNetworkManager.UsingVALMELOR) { VALMELORNetworkManager.Instance.IsPVPEnabled = value; } else {_isPVPEnabled = value; } } }
	
	/// <summary>
	/// Looks up the PhotonView on this GameObject on first use and caches it. Awake gives it a
	/// fixed view ID.
	/// </summary>
	public PhotonView PhotonView { get { if(null == _photonView) { _photonView = this.GetComponent<PhotonView>(); } return _photonView; } }
	
	/// <summary>
	/// With VALMELOR active this is always false. Setting it switches the Unity networkView to the
	/// opposite state, so only one transport's view is active at a time.
	/// </summary>
	public bool IsPhotonEnabled { get{return VALMELORNetworkManager.UsingVALMELOR ? !VALMELORNetworkManager.UsingVALMELOR : _isPhotonEnabled;} set { _isPhotonEnabled = value; if(_isPhotonEnabled) { this.networkView.enabled = false; } else { this.networkView.enabled = true; }} }
	
	public double DelayTimeRPC { get { return _delayTimeRPC; } set { _delayTimeRPC = value;} }
	
	public double DelayTime { get { return _delayTime; } set { _delayTime = value;} }
	
	/// <summary>
	/// Players connected to the Photon server overall. PlayerCounts below counts only the players
	/// in the current room.
	/// </summary>
	public int PlayerCountOnline { get{ return PhotonNetwork.countOfPlayers; } }
	
	public List<NetworkPlayer> LoadLevelSuccessPlayerList_Unity{ get{ return _loadLevelSuccessPlayerList_Unity; } }
	public List<PhotonPlayer> LoadLevelSuccessPlayerList { get { return _loadLevelSuccessPlayerList; } }	
	
	public int NID { get{ return _NID; } set{ _NID = value; } }
	
	public int PlayerCounts{ get{ return PhotonNetwork.playerList.Length; } }

    /// <summary>
    /// Reading this can change state. If Photon has no player name, it draws a random guest number
    /// and stores it as PhotonNetwork.playerName. Random.Range with ints excludes the upper bound,
    /// so a MAX_GUEST_NAME_COUNT of 1000 yields names "1" to "999".
    /// </summary>
    public string NickName
    {
        get
        {
            if (string.IsNullOrEmpty(PhotonNetwork.playerName))
            {
                int highestNameNumber = GameManager.Instance.LateGameConst.MAX_GUEST_NAME_COUNT;
                return PhotonNetwork.playerName = UnityEngine.Random.Range(1, highestNameNumber).ToString();
            }
            return PhotonNetwork.playerName;
        }
    }

    /// <summary>
    /// Draws a new guest number in the same range as NickName and draws again, by recursion, until
    /// the result differs from the previous name. OnDisconnectedFromPhoton calls it after this peer
    /// hosted a PvP room.
    /// </summary>
    public void ResetNickname()
    {
        Logger.log(LOG_TYPE.PvPBattle, "ResetNickname");
        string nameBefore = PhotonNetwork.playerName;
        int highestNameNumber = GameManager.Instance.LateGameConst.MAX_GUEST_NAME_COUNT;
        PhotonNetwork.playerName = UnityEngine.Random.Range(1, highestNameNumber).ToString();
        if (PhotonNetwork.playerName == nameBefore)
        {
            ResetNickname();
        }
    }
	/// <summary>
	/// NickName placed into the localized IDS_MULTI_USERNAME_PREFIX format string. Reading it can
	/// therefore generate a guest name.
	/// </summary>
	public string NickNameFull
	{
		get
		{
			return string.Format(LanguageTextManager.GetString("IDS_MULTI_USERNAME_PREFIX"), NickName);	
		}
	}
	
	public int PlayerCountStartLevel { get { return _playerCountStartLevel; }}
	
	/// <summary>
	/// Set by Disconnect from _isServer before that flag is cleared, so OnDisconnectedFromPhoton
	/// can still tell that this peer had hosted.
	/// </summary>
	private bool wasRoomMaster = false;
	
	#region INTERNAL_METHOD
	
	#region Unity系
	// Use this for initialization
	private void Awake()
	{		
		// Setting IsPhotonEnabled to true also disables the Unity networkView. The fixed view ID 1
		// gives every peer the same PhotonView for the RPCs sent by StartLevel and
		// BindNetworkComponent.
		IsPVPEnabled  = false;
		this.IsPhotonEnabled = true;
		PhotonView.viewID = 1;
		_isMultiplayerEnabled = false;			
		
		myStyle.fontSize = 50;
		myStyle.normal.textColor = Color.white;
		myStyle.border = new RectOffset(0,10, 0, 10);
		
		myStyleLabel.fontSize = 18;
		myStyleLabel.normal.textColor = Color.white;
		
		_multiConnMode =MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
		
		// Rooms are created in a named SQL lobby by LaunchServer, so the default lobby is not
		// joined on connect.
		PhotonNetwork.autoJoinLobby = false;
		PhotonNetwork.EnableLobbyStats = true;		
		
		// Routes every Unity log message to LogCallback, which turns a NAT punchthrough error into
		// an OnFailedToConnect call.
		Application.RegisterLogCallback(new Application.LogCallback(this.LogCallback));		
	}
	
	// Use this for initialization
	private void Start()
	{		
		// The game starts in Photon offline mode. ConnectToPhotonCloudServer switches it off
		// before connecting.
		PhotonNetwork.offlineMode = true;
		      
		TestConnection();
	}	
	
	private void OnDestroy()
	{
		// Clearing _instance lets a later NetworkManager be found by Instance after this one is
		// destroyed.
		NID = 0;
		PhotonNetwork.Disconnect();
		_instance = null;
	}
	
	public void OnGUI()
	{
		// Half the screen size, used to centre the buttons. On a 1280x720 screen w is 640 and h is
		// 360, so the three region buttons sit at x 290, 540 and 790 with y 310.
		int w = Screen.width / 2;
		int h = Screen.height / 2;
		
        if (!_isSelectedServerRegion && GameManager.Instance.CurrentState == GameManager.State.HOME)
        {
        	GUILayout.Label ("Please select server region first ----------- !");             
            
            if(GUI.Button(new Rect (w -100 -250 , h-50 , 200 , 100),"Server US"))
            {
				print("Select Server : " + EW_CONST.PHOTON_SERVER_US);
				PhotonNetwork.PhotonServerSettings.ServerAddress = EW_CONST.PHOTON_SERVER_US;
				_isSelectedServerRegion = true;
			}
			else if(GUI.Button(new Rect (w -100 , h-50 , 200 , 100),"Server EU"))
            {
				print("Select Server : " + EW_CONST.PHOTON_SERVER_EU);
				PhotonNetwork.PhotonServerSettings.ServerAddress = EW_CONST.PHOTON_SERVER_EU;
				_isSelectedServerRegion = true;
			}
			else if(GUI.Button(new Rect (w -100 +250 , h-50 , 200 , 100),"Server ASIA"))
            {
				print("Select Server : " + EW_CONST.PHOTON_SERVER_ASIA);
				PhotonNetwork.PhotonServerSettings.ServerAddress = EW_CONST.PHOTON_SERVER_ASIA;
				_isSelectedServerRegion = true;
			}
        }
		
		// Everything after the region buttons is debug output. It is switched on by OnNetworkStart
		// and off when a network level loads.
		if(!_isShowDebugInfo)
		{
			return;
		}
					
		// The room list is drawn only before this peer counts as connected. Each JOIN button joins
		// by room name straight through Photon.
		if(!_isConnected)
		{
		    GUILayout.BeginArea(new Rect((Screen.width - 400) / 2, (Screen.height - 300) / 2, 400, 300));
		    { // Room List
		        scrollPos = GUILayout.BeginScrollView(scrollPos);
		        RoomInfo[] roomsInfo = PhotonNetwork.GetRoomList();
		        foreach(RoomInfo roomInfo in roomsInfo)
		        {
		            GUILayout.BeginHorizontal();
		            GUILayout.Label(roomInfo.name + " " + roomInfo.playerCount + "/" + roomInfo.maxPlayers);
		            if (GUILayout.Button("JOIN"))
		            {
		                PhotonNetwork.JoinRoom(roomInfo.name);	                					
		            }
		            GUILayout.EndHorizontal();
		        }
		        GUILayout.EndScrollView();
		    }
		    GUILayout.EndArea();
		
			if(_isServer && PhotonNetwork.playerList.Length > 1)
			{
				if(GUI.Button(new Rect(w-100, h-50 , 200 , 100),"Start"))				
				{
					print("You clicked the Host button!");
				}
			}
		}
		
		// Later branches replace this text, so "finding host..." survives only when Photon is
		// neither joined nor connected to master.
		string statusMessage = string.Empty;
		if(CombatController.Instance && !_isServer)
		{
			statusMessage = "finding host...";
		}
	
		if(PhotonNetwork.connectionStateDetailed == PeerState.Joined)
		{
			statusMessage = "Connection status: Server!";	
			
			// The player list includes this peer, so two players in the room show as one
			// connection.
			statusMessage += "\nConnection: " + (PhotonNetwork.playerList.Length-1);
			
			if((PhotonNetwork.playerList.Length-1)>=1)
			{
				statusMessage += "\n\nPing to first player: " + PhotonNetwork.GetPing();
			}
            statusMessage += "\nPlayerID = " + this.NID;
		}
		else if(PhotonNetwork.connectionStateDetailed == PeerState.ConnectedToMaster)
		{
			statusMessage = "Connection status: Client!\nWaiting for start...\n";
			
            statusMessage += "\nPing to server: " + PhotonNetwork.GetPing();
            statusMessage += "\nPlayerID = " + this.NID;
		}
		
		if(IsPhotonEnabled)
		{
			statusMessage += "\nGet Photon Ping: " + PhotonNetwork.GetPing();
		}
		
		if(_isConnected)
		{
			string rpc_delay, sync_delay;
			
			// Seconds turned into whole milliseconds by truncation: 0.0456 s becomes 45 ms.
			int iTmpRPC = (int)(this._delayTimeRPC*1000);	//ms
			rpc_delay = iTmpRPC.ToString();
			
			int iTmpSer = (int)(this._delayTime*1000);	//ms
			sync_delay = iTmpSer.ToString();
			
			if(!IsPhotonEnabled && Network.connections.Length > 0)
			{
				statusMessage += "\nGet Network Last Ping: " + Network.GetLastPing(Network.connections[0]) + " , Avg Ping : " + Network.GetAveragePing(Network.connections[0]);
			}
			
			statusMessage += "\nnetwork package [RPC delay]= " + rpc_delay + " ms\n[sync delay]= " + sync_delay + " ms";			
		}		

		statusMessage += "\nnetwork type = " + connectionTestResult;
		
		// The status box is anchored 120 pixels above the bottom. For an odd screen height, h*2 is
		// one pixel less than the height.
		GUILayout.BeginArea(new Rect(0, h*2 - 120, 500, 100), string.Empty);
		GUILayout.Label(statusMessage, myStyleLabel);
		GUILayout.EndArea();
	}
	#endregion Unity系
	
	/// <summary>
	/// Same localized formatting as NickNameFull, but for any given name, such as another player's.
	/// </summary>
	public string GetPlayerNameFull (string playerName)
	{
		return string.Format(LanguageTextManager.GetString("IDS_MULTI_USERNAME_PREFIX"), playerName);
	}
	
	public void OnNetworkStart()
	{
		_isShowDebugInfo = true;
	}	
	
	/// <summary>
	/// Publishes this player's level, as a string, and current title id as Photon custom
	/// properties. OnJoinedRoom calls it after joining, so other peers see the values.
	/// </summary>
	private void SetPlayerInfo()
	{
		_playerInfo.Clear();
			
		_playerInfo.Add(PlayerCustomPropertiesType.Level.ToString(), GameManager.Instance.PlayerProfile.CurrentLevel.ToString());
		_playerInfo.Add(PlayerCustomPropertiesType.Title.ToString(), GameManager.Instance.GetCurrentTitleData()._id);
		 
		PhotonNetwork.player.SetCustomProperties(_playerInfo);
	}
	
	/// <summary>
	/// Builds the room property table that LaunchServer passes to CreateRoom. OnCreatedRoom
	/// rebuilds it from the current game state after the room exists.
	/// </summary>
	private void SetRoomInfo()
	{
		_roomInfo.Clear();
		_roomInfo[RoomCustomPropertiesType.LevelID.ToString()] = (object)GameManager.Instance.SelectedStageId;
		_roomInfo[RoomCustomPropertiesType.PLAYER_LV.ToString()] = GameManager.Instance.PlayerProfile.CurrentLevel;
		_roomInfo[RoomCustomPropertiesType.Title.ToString()] = GameManager.Instance.GetCurrentTitleData()._id;
		
		// The key count depends on the branch: five in PvE (LevelID, PLAYER_LV, Title, C0, C5),
		// six in PvP practice (adds C6) and seven in tournament PvP (adds C1 and C6). LaunchServer
		// sizes its lobby key list from this count.
		if(!IsPVPEnabled)
		{
			// C0: playerLevel, C5: stageID
			_roomInfo[RoomCustomPropertiesType.C0.ToString()] = GameManager.Instance.PlayerProfile.CurrentLevel;
			_roomInfo[RoomCustomPropertiesType.C5.ToString()] = GameManager.Instance.SelectedStageId;
		}
		else
		{
			// Practice rooms put the power score in C0. Tournament rooms put the PvP score in C0
			// and the power score in C1. Both store the GCID in C5 and a mode label in C6.
			if(PvPManager.Instance.IsPractice)
			{
				_roomInfo[RoomCustomPropertiesType.C0.ToString()] = PvPManager.Instance.PowerScore;
				_roomInfo[RoomCustomPropertiesType.C5.ToString()] = HttpManager.Instance.GCID;
				_roomInfo[RoomCustomPropertiesType.C6.ToString()] = "Practice";
			}
			else
			{
				_roomInfo[RoomCustomPropertiesType.C0.ToString()] = PvPManager.Instance.Score;
				_roomInfo[RoomCustomPropertiesType.C1.ToString()] = PvPManager.Instance.PowerScore;
				_roomInfo[RoomCustomPropertiesType.C5.ToString()] = HttpManager.Instance.GCID;
				_roomInfo[RoomCustomPropertiesType.C6.ToString()] = "Tournament";
			}			
		}
	}
	
	/// <summary>
	/// Photon callback after this peer creates a room. The guid and addresses are only logged, and
	/// only when NAT punchthrough is in use. The peer then takes the server role and tells the PvP
	/// UI.
	/// </summary>
	private void OnCreatedRoom()
	{
		string guid = "None";
		if (_useNat)
		{
			guid = Network.player.guid;
			Logger.log(LOG_TYPE.NetworkDebug, "==> GUID is " + guid + ". Use this on clients to connect with NAT punchthrough.");
			Logger.log(LOG_TYPE.NetworkDebug, "==> Local IP/port is " + Network.player.ipAddress + "/" + Network.player.port + ". Use this on clients to connect directly.");
		}
		
		SetRoomInfo();
		
		_isServer = true;
		
		if(PvPUIController.Instance != null)
		{
			PvPUIController.Instance.onCreatedRoom();
		}
	}
	
	/// <summary>
	/// Any join marks multiplayer as active. When the room fills and this peer is master, it closes
	/// and hides the room, disables the start or lobby buttons on the home screen, and starts the
	/// level. For example, with maxPlayers 2 the second player's arrival triggers StartLevel.
	/// </summary>
	private void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		_isMultiplayerEnabled = true;
		
		if(PhotonNetwork.room.maxPlayers == PhotonNetwork.room.playerCount && PhotonNetwork.isMasterClient)
		{
			PhotonNetwork.room.open = false;
			PhotonNetwork.room.visible = false;
			if(GameManager.Instance.CurrentState == GameManager.State.HOME)
			{
				if(IsPVPEnabled)
				{
					PvPUIController.Instance._startBtn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				}
				else
				{
                    LobbyController.Instance.DisableAllLobbyButtons();
				}
			}
	
			StartLevel();
		}
	}

    /// <summary>
    /// Cleans up after a peer leaves, then shows the mode-specific message. JoinRoom turns off
    /// Photon's automatic cleanup of player objects, which is why remote player objects are removed
    /// here by hand.
    /// </summary>
    private void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        Logger.log(LOG_TYPE.PvPBattle, "OnPhotonPlayerDisconnected");
        LoadLevelSuccessPlayerList.Remove(player);
        Logger.log(LOG_TYPE.NetworkDebug, "Clean up after player " + player);

        // Buffered RPCs and network objects are removed only for a departing master client.
        if (player.isMasterClient)
        {
            PhotonNetwork.RemoveRPCs(player);
            PhotonNetwork.DestroyPlayerObjects(player);
        }

        // Removes every object tagged Player that is not locally owned, stopping its buffer
        // effects first.
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");

        foreach (GameObject go in players)
        {
            PlayerWarrior pw = go.GetComponent<PlayerWarrior>();
            if (pw && pw.IsMine == false)
            {
                BufferEffect.StopAllBuffer(pw);
                GameManager.Instance.DestoryObject(go);
            }
        }

        // Under VALMELOR, IsMultiplayerEnabled reads false, so this block is skipped. It ends by
        // clearing the flag, except when an early return for a non-combat state or a pre-fight PvP
        // disconnect leaves first.
        if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay && IsMultiplayerEnabled)
        {

            if (!IsPVPEnabled)
            {
                // PvE
                if (player.ID == 1)
                {
                    // Connection to host closed, show warning and quit the mission.
                    string message = LanguageTextManager.GetString("IDS_POPUP_DISCONNECTED_WITH_HOST");
                    ButtonConfig button = new ButtonConfig();
                    button._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
                    button.script = this;
                    button._method = "OnHandleDisconnected";
                    GameManager.Instance.ShowStateMessagePopup(message, button);
                    isDisconnectedShown = true;
                    IntentionManager.Instance.onOtherQuit(true);
                }
                else
                {// other player disconnected
                    if (GameManager.Instance.CurrentState != GameManager.State.COMBAT)
                    {
                        return;
                    }

                    string playerPrefab = string.Empty;
                    if (!IsPVPEnabled)
                    {
                        playerPrefab = LanguageTextManager.GetString("IDS_YOUR_FRIEND");
                    }
                    else
                    {
                        playerPrefab = LanguageTextManager.GetString("IDS_YOUR_OPPONENT");
                    }

                    var message = string.Format(LanguageTextManager.GetString("IDS_LOST_PLAYER"), playerPrefab);
                    MessageController.Instance.AddMessage(message, MessageController.Instance.SHOW_INTERVAL, true);

                    IntentionManager.Instance.onOtherQuit(false);
                }

            }
            else
            {
                // PvP
                if (GameManager.Instance.CurrentState != GameManager.State.COMBAT)
				{
					return;
				}

            	// The remaining peer takes over the server role when the VALMELOR participant
            	// state marks it as room creator.
            	if (IsMasterClient && !_isServer)
            	{
            		Logger.log(LOG_TYPE.PvPBattle, "self set to masterclient.");
            		_isServer = true;
            	}
                    
                // A disconnect before the first round began shows a plain disconnected popup and
                // ends handling without the win message.
                if (!PvPManager.Instance.IsPvPFighting && PvPManager.Instance.CurRound == 0)
                {
                    string message = LanguageTextManager.GetString("IDS_MULTI_DISCONNECTED_FROM_SERVER");
                    ButtonConfig button = new ButtonConfig();
                    button._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
                    button.script = this;
                    button._method = "OnHandleDisconnected";
                    GameManager.Instance.ShowStateMessagePopup(message, button);

                    PvPManager.Instance.CurRound = 0;

                    return;
                }

                string playerPrefab = string.Empty;
                if (!IsPVPEnabled)
                {
                    playerPrefab = LanguageTextManager.GetString("IDS_YOUR_FRIEND");
                }
                else
                {
                    playerPrefab = LanguageTextManager.GetString("IDS_YOUR_OPPONENT");
                }

                // During or after a fight, the opponent's departure is announced, followed by the
                // in-game PvP win message, and PvPManager is told the other side left.
                var message1 = string.Format(LanguageTextManager.GetString("IDS_LOST_PLAYER"), playerPrefab);
                MessageController.Instance.AddMessage(message1, MessageController.Instance.SHOW_INTERVAL, true);
                MessageController.Instance.AddMessage(LanguageTextManager.GetString("IDS_PVPSUMMWIN_INGAME"));
                PvPManager.Instance.OnOtherDisconnected();

                PvPManager.Instance.CurRound = 0;
                IntentionManager.Instance.onOtherQuit(false);
            }
            IsMultiplayerEnabled = false;
        }
    }
	
	/// <summary>
	/// Closes the state popup and restores normal game speed by setting Time.timeScale to 1.
	/// </summary>
	private void ResumeAfterLostPlayer()
	{
		StateMessagePopupManager.Instance.Close();
		Time.timeScale = 1;
	}
	/// <summary>
	/// Popup handler called by name. It stops any running timeout, suppresses further disconnect
	/// popups, closes both popup managers and reports an error to the PvP UI. If Photon is no
	/// longer connected it returns to the GameCenter lobby or to home.
	/// </summary>
	private void OnHandleClose()
	{
		StopCoroutine("DoCheckingTimeOut");
		
		_isShowDisconnectMsg = false;
		StateMessagePopupManager.Instance.Close();
		PopupManager.Instance.Close();
		
		PvPUIController.Instance.onError();
		if(!PhotonNetwork.connected)
		{
			if(GameCenterMultiplayerManager.IsConnneted)
			{
				HomeUIController.Instance.DoToGCLobby();
			}
			else
			{
				HomeUIController.Instance.GoToHome();
			}
		}
	}
	
	/// <summary>
	/// Handler for the Close button of most disconnect popups, and for Escape while
	/// isDisconnectedShown is set. It stops any timeout, suppresses further disconnect popups and
	/// then routes the player according to game state and mode.
	/// </summary>
	private void OnHandleDisconnected()
	{
		StopCoroutine("DoCheckingTimeOut");
		
		_isShowDisconnectMsg = false;
        isDisconnectedShown = false;
		StateMessagePopupManager.Instance.Close();
        PopupManager.Instance.Close();
		// In combat, PvP goes back to the GameCenter, practice or PvP lobby. PvE ends the mission
		// as failed if the summary screen is not showing, and otherwise goes to the GameCenter
		// lobby or home.
		if(GameManager.Instance.CurrentState == GameManager.State.COMBAT)
		{
			if(IsPVPEnabled)
			{
				if(PvPManager.Instance.IsPractice)
				{
					if(PvPManager.Instance.IsUsingGameCenter)
					{
						CombatController.Instance.BackToGCLobby();
					}
					else
					{
						CombatController.Instance.BackToPracticeLobby();
					}
				}
				else
					CombatController.Instance.BackToPvpLobby();

			}
            else if (!MultiSummaryController.Instance.IsShowing)
            {
                CombatController.Instance.MissionFinished(false, false);
            }
            else if (GameCenterMultiplayerManager.IsConnneted)
            {
                HomeUIController.Instance.DoToGCLobby();
            }
            else
            {
                HomeUIController.Instance.GoToHome();
            }
		}
		else if(GameManager.Instance.CurrentState == GameManager.State.HOME)
		{
			// On the home screen, a connected non-GameCenter PvP session only reports an error to
			// the PvP UI. Otherwise the player goes to the GameCenter lobby, or the PvP UI is
			// hidden and the home screen shown.
			if(IsPVPEnabled && PhotonNetwork.connected && !PvPManager.Instance.IsUsingGameCenter)
			{
				PvPUIController.Instance.onError();
			}
            else if (GameCenterMultiplayerManager.IsConnneted)
            {
                HomeUIController.Instance.DoToGCLobby();
            }
            else
            {
                PvPUIController.Instance.hide(false);
                HomeUIController.Instance.GoToHome();
            }
		}
	}

    /// <summary>
    /// Photon callback after leaving a room. Outside the HOME state it only clears popups. At home
    /// it reconnects when fully disconnected, and otherwise waits for the master server under a
    /// BACK_TO_MASTER timeout, which OnConnectedToMaster stops.
    /// </summary>
    private void OnLeftRoom()
    {
        StopCoroutine("DoCheckingTimeOut");

        if (null != StateMessagePopupManager.Instance)
        {
            StateMessagePopupManager.Instance.Close();
        }
        
        if (GameManager.Instance.CurrentState != GameManager.State.HOME)
		{
			return;
		}
		
		if(!PhotonNetwork.connected && PhotonNetwork.connectionState == ConnectionState.Disconnected)
		{
			ConnectToPhotonCloudServer();
		}
		else
		{
        	StartCoroutine("DoCheckingTimeOut", EW2_TimeOutType.BACK_TO_MASTER);
		}
    }
	
	/// <summary>
	/// Reaching the master server ends any pending timeout. In pure Photon PvE on the home screen
	/// with a tower selected, it shows the lobby.
	/// </summary>
	private void OnConnectedToMaster()
	{
		StopCoroutine("DoCheckingTimeOut");
		
		if(_multiConnMode == MULTI_CONNECTION_MODE.PURE_PHOTON_MODE)
		{
	        if(GameManager.Instance.CurrentState == GameManager.State.HOME)
			{
				if(!IsPVPEnabled && null != GameManager.Instance.SelectedTowerId )
				{
					LobbyController.Instance.Show();
				}
			}
		}
	}		
	
    /// <summary>
    /// Photon callback after joining or creating a room. It ends the pending timeout and join
    /// popup, marks multiplayer active, derives NID, refreshes the lobby card that started matching
    /// and publishes player properties.
    /// </summary>
    private void OnJoinedRoom()
    {
		StopCoroutine("DoCheckingTimeOut");
		StateMessagePopupManager.Instance.Close();
		_isMultiplayerEnabled = true;

		Logger.log(LOG_TYPE.NetworkDebug, "Connected to server");
		_NID = PhotonNetwork.player.ID - 1;
		
		// Only the first card in the matching state is handled. Its match button is re-enabled and
		// focused only while the room still has free slots.
		for(int i=0; i< LobbyController.Instance.lobbyCards.Length ; i++)
		{
			if(LobbyController.Instance.lobbyCards[i] != null && LobbyController.Instance.lobbyCards[i].IsMatching)
			{
				if(PhotonNetwork.room.playerCount < PhotonNetwork.room.maxPlayers)
				{
					LobbyController.Instance.lobbyCards[i]._matchButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
					LobbyController.Instance.handCtrl.SelectedBtn = LobbyController.Instance.lobbyCards[i].GetComponent<ButtonLink>();
				}
				
				break;
			}
		}
		
		SetPlayerInfo();
		
		// In 1-vs-1 PvP the PvP UI handles the join. Other PvP modes dismiss the PvP panel and
		// open the room screen.
		if(IsPVPEnabled)
		{
			if(PvPUIController.Instance != null)
			{
				if(PvPManager.Instance.PvPGameMode == PvPManager.PVP_GameMode.PVP_1VS1)
				{
					PvPUIController.Instance.onJoinRoom();
				}
				else
				{
					PvPUIController.Instance._panel.Dismiss();
					HomeUIController.Instance.GoToRoom();
					RoomController.Instance.Show();
				}
			}
		}
		
		// IntentionManager hears onCreateRoom before onJoinRoom when this peer is master.
		if(PhotonNetwork.isMasterClient)
		{
			IntentionManager.Instance.onCreateRoom();
		}
		IntentionManager.Instance.onJoinRoom();
		
		// IsMasterClient reads the participant state from VALMELORNetworkManager, not from Photon. On
		// the Photon path, the master client is marked connected only later, when the level is
		// loaded.
		if(!IsMasterClient)	
		{			
			_isConnected = true;				
		}
    }
	
	/// <summary>
	/// Unity-networking disconnect callback, ignored under VALMELOR. In multiplayer mode it shows a
	/// disconnected popup unless messages are suppressed, and tells the PvP UI.
	/// </summary>
	private void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		if(VALMELORNetworkManager.UsingVALMELOR)
		{
			return;
		}
		
		_isMultiplayerEnabled = false;
		
		if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay)
		{
			if(!IsShowDisconnectMsg)
			{
				return;
			}
			
			if(null != StateMessagePopupManager.Instance)
			{
				StateMessagePopupManager.Instance.Close();
			}
		
			if (IsShowDisconnectMsg)
			{
				string message = LanguageTextManager.GetString("IDS_MULTI_DISCONNECTED_FROM_SERVER");
				ButtonConfig button = new ButtonConfig();
				button._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
				button.script = this;
				button._method = "OnHandleDisconnected";
				GameManager.Instance.ShowStateMessagePopup(message, button);
				

			}
			
			if(PvPUIController.Instance != null)
			{
				PvPUIController.Instance.onError();
			}
		}
		
	}

    /// <summary>
    /// Unity reports a failed NAT punchthrough only as an error log line, so error messages
    /// starting with this text, compared ordinally, are turned into a connection failure.
    /// </summary>
    private void LogCallback(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Error && condition.StartsWith("Receiving NAT punchthrough attempt from target", System.StringComparison.Ordinal))
        {
            OnFailedToConnect(NetworkConnectionError.NATPunchthroughFailed);
        }
    }
	
	/// <summary>
	/// Falls back to Photon by writing the field directly rather than the property, so
	/// networkView.enabled is left as it is.
	/// </summary>
	private void OnFailedToConnect(NetworkConnectionError error)
	{        
        this._isPhotonEnabled = true;
		
		Logger.log(LOG_TYPE.NetworkDebug, "Could not connect to server: "+error);
	}
	
	/// <summary>
	/// Room creation failed: the host role and multiplayer flag are dropped, and a popup is shown
	/// whose button calls Close on PopupManager.
	/// </summary>
	private void OnPhotonCreateRoomFailed()
	{
        _isServer = false;
        _isMultiplayerEnabled = false;
        

		string message = LanguageTextManager.GetString("IDS_MULTI_FAILED_CREATE_GAME");
		string btnStr = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");		
		PopupManager.Instance.ShowGeneralPopup(message, btnStr, PopupManager.Instance, "Close");
		if(PvPUIController.Instance != null)
		{
			PvPUIController.Instance.onError();
		}
		
		IntentionManager.Instance.onCreateRoomFail();
	}
	
	/// <summary>
	/// Photon disconnect callback. It returns at once when IsPhotonEnabled reads false, which
	/// includes every VALMELOR session. Otherwise it clears multiplayer and shows mode-specific UI.
	/// IntentionManager and other components on this object are notified after the multiplayer-mode
	/// handling.
	/// </summary>
	private void OnDisconnectedFromPhoton()
	{
        if(!Instance.IsPhotonEnabled)
        {
            return;
        }
		Logger.log(LOG_TYPE.PvPBattle, "OnDisconnectedFromPhoton");
        _isMultiplayerEnabled = false;

        if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay)
        {

			if(Instance.IsPVPEnabled)
			{
				// A GameCenter PvP session with disconnect messages suppressed skips the popup and
				// PvP error UI, but still gets the state reset below.
				if(PvPManager.Instance.IsUsingGameCenter && !IsShowDisconnectMsg)
				{
				}
				else
				{
					// pvp
					if(null != StateMessagePopupManager.Instance)
					{
						StateMessagePopupManager.Instance.Close();
					}
					
					// The popup appears when a fight is on past round 0, or when no fight has
					// started at round 0. A fight flagged at round 0, or no fight past round 0,
					// shows nothing.
					if((PvPManager.Instance.IsPvPFighting && PvPManager.Instance.CurRound > 0) ||(!PvPManager.Instance.IsPvPFighting && PvPManager.Instance.CurRound == 0))
					{
						string message = LanguageTextManager.GetString("IDS_MULTI_DISCONNECTED_FROM_SERVER");
						ButtonConfig button = new ButtonConfig();
						button._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
						button.script = this;
						button._method = "OnHandleDisconnected";
						GameManager.Instance.ShowStateMessagePopup(message, button);
					}

					if(PvPUIController.Instance != null)
					{
						PvPUIController.Instance.onError();
					}
				}
				
				// A peer that hosted, as recorded by Disconnect or still holding the server role,
				// gets a fresh guest name and gives up the role.
				if(wasRoomMaster || _isServer)
				{
					ResetNickname();
					_isServer = false;
				}
				
				PvPManager.Instance.CurRound = 0;
				PvPManager.Instance.OnSelfDisconnected();
			}
			else
			{			
				// pve
	
				if(!IsShowDisconnectMsg)
				{
					return;
				}
				
				if(null != StateMessagePopupManager.Instance)
				{
					StateMessagePopupManager.Instance.Close();
				}
			
				// PvE Disconnection
				if (IsShowDisconnectMsg)
				{
					string message = LanguageTextManager.GetString("IDS_MULTI_DISCONNECTED_FROM_SERVER");
					ButtonConfig button = new ButtonConfig();
					button._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
					button.script = this;
					button._method = "OnHandleDisconnected";
					GameManager.Instance.ShowStateMessagePopup(message, button);
				}
				
				if(PvPUIController.Instance != null)
				{
					PvPUIController.Instance.onError();
				}
			}
        }
		IntentionManager.Instance.onDisconnect();
		
		// DontRequireReceiver keeps the broadcast from logging an error when no component on this
		// GameObject handles OnEventDisconnectFromServer.
		this.SendMessage("OnEventDisconnectFromServer", UnityEngine.SendMessageOptions.DontRequireReceiver);
	}
	
	
	/// <summary>
	/// The connection attempt failed. It stops the DoConnectToServer coroutine by name, drops the
	/// host and multiplayer flags and suppresses later disconnect popups, then shows a
	/// cannot-connect popup whose button calls OnHandleDisconnected.
	/// </summary>
	private void OnFailedToConnectToPhoton()
	{
        StopCoroutine("DoConnectToServer");
        timeElapsedConnecting = 0f;
		StateMessagePopupManager.Instance.Close();
		
		_isServer = false;
        _isMultiplayerEnabled = false;

		ButtonConfig button1 = new ButtonConfig();
		button1._text = LanguageTextManager.GetString("IDS_MULTI_RETRY");
		button1.script = this;
		button1._method = "Retry";
		
		ButtonConfig button2 = new ButtonConfig();
		button2._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
		button2.script = this;
		button2._method = "OnHandleDisconnected";
		
        IsShowDisconnectMsg = false;

		if(PvPUIController.Instance != null)
		{
			PvPUIController.Instance.onError();
		}
		IntentionManager.Instance.onDisconnect();

		GameManager.Instance.ShowStateMessagePopup(LanguageTextManager.GetString("IDS_MULTI_CANNOT_CONNECT_TO_SERVER"), button2);
	}
	
	/// <summary>
	/// Join failed. A PvE player is sent back to the room lobby, or to the GameCenter lobby in
	/// invite mode. In PvP, only a GameCenter practice player gets a popup, while the PvP UI and
	/// IntentionManager are notified in every case.
	/// </summary>
	private void OnPhotonJoinRoomFailed()
	{
        StopCoroutine("DoCheckingTimeOut");
		StateMessagePopupManager.Instance.Close();
		
		string message = LanguageTextManager.GetString("IDS_MULTI_FAILED_JOIN_GAME");
		string btnStr = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
		
		if(!IsPVPEnabled)
		{
			if(_multiConnMode != MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
			{
				PopupManager.Instance.ShowGeneralPopup(message, btnStr, RoomController.Instance, "BackToLobby");
			}
			else
			{
				PopupManager.Instance.ShowGeneralPopup(message, btnStr, HomeUIController.Instance, "DoToGCLobby");
			}
		}
		else
		{
			if(PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter)
			{
				PopupManager.Instance.ShowGeneralPopup(message, btnStr, HomeUIController.Instance, "DoToGCLobby");
			}
		}

		if(PvPUIController.Instance != null)
		{
			PvPUIController.Instance.onJoinRoomFailed();
		}
		
		IntentionManager.Instance.onJoinRoomFail();
	}
	
	/// <summary>
	/// In pure Photon mode, a failed random join is handed back to the lobby or PvP UI matching
	/// logic. In invite mode nothing happens.
	/// </summary>
	private void OnPhotonRandomJoinFailed()
	{
		if(_multiConnMode == MULTI_CONNECTION_MODE.PURE_PHOTON_MODE)
		{
			if(!IsPVPEnabled)
			{
				LobbyController.Instance.HandleMatching();
			}
			else
			{
				PvPUIController.Instance.HandleMatching();
			}
		}		
	}
	
	private void CancelReconnect()
	{
		StateMessagePopupManager.Instance.Close();
        PopupManager.Instance.Close();
	}
	
	
	/// <summary>
	/// Synchronous level entry: hides the debug GUI, marks the peer connected and enters COMBAT. If
	/// already in COMBAT it re-enters with the extra true argument.
	/// </summary>
	private void OnNetworkLoadedLevel()
	{	
		_isShowDebugInfo = false;
		
		_isConnected = true;
		
		if(	GameManager.Instance.CurrentState != GameManager.State.COMBAT)
		{
			GameManager.Instance.GotoState(GameManager.State.COMBAT);
		}
		else
		{			
			GameManager.Instance.GotoState(GameManager.State.COMBAT, true);
		}						
	}
	

	/// <summary>
	/// Same entry as OnNetworkLoadedLevel, but one frame after the state change it pauses network
	/// traffic unless the settings transfer data during loading.
	/// </summary>
	private IEnumerator OnNetworkLoadedLevelCoroutine()
	{
		_isShowDebugInfo = false;
		
		_isConnected = true;
		
		if(GameManager.Instance.CurrentState != GameManager.State.COMBAT)
		{
			GameManager.Instance.GotoState(GameManager.State.COMBAT);		
		}
		else
		{
			GameManager.Instance.GotoState(GameManager.State.COMBAT, true);
		}

		yield return null;

		if(!GameManager.Instance.LateGameConst.IsTransferDataInLoading)
		{
			TransferDataEnabled(false);
		}
	}
	
    /// <summary>
    /// Joins the room named by the roomName field.
    /// </summary>
    public void TryConnect(string guid)
    {        
        Logger.log(LOG_TYPE.NetworkDebug, "Try to Connect Server2");
		PhotonNetwork.JoinRoom(roomName);      
    }

    private void UpdateInput()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {

            if(isDisconnectedShown)
            {
                OnHandleDisconnected();
            }
        }

    }

    /// <summary>
    /// Input is ignored until a PopupManager exists, so Escape cannot reach OnHandleDisconnected
    /// early in startup.
    /// </summary>
    private void Update()
    {
        if (!PopupManager.Instance)
        {
            return;
        }

        UpdateInput();
    }

    /// <summary>
    /// Creates a room hosted by this peer. On the Unity path it first starts a two-connection
    /// server on PORT, using NAT when no public address exists. The Photon room is named after
    /// NickName and listed in an SQL lobby with the properties from SetRoomInfo.
    /// </summary>
    public void LaunchServer()
    {               
		if(!IsPhotonEnabled)
        {
			_useNat = !Network.HavePublicAddress();
			Logger.log(LOG_TYPE.NetworkDebug, "Try to Start Server" + _useNat);    
			        
	        Network.maxConnections = 2;
			Network.InitializeServer(2, PORT, _useNat);
        }
		
		SetRoomInfo();
		
		// These keys become lobby-visible and match the _roomInfo keys by position. In PvE the
		// count is five, filling indexes 0 to 4. Tournament PvP fills up to index 6 and practice
		// up to 5.
		string[] roomProps = new string[_roomInfo.Count];
		
		roomProps[0] = RoomCustomPropertiesType.LevelID.ToString();
		roomProps[1] = RoomCustomPropertiesType.PLAYER_LV.ToString();
		roomProps[2] = RoomCustomPropertiesType.Title.ToString();
		roomProps[3] = RoomCustomPropertiesType.C0.ToString();
		
		if(!IsPVPEnabled)
		{
			roomProps[4] = RoomCustomPropertiesType.C5.ToString();
		}
		else if(IsPVPEnabled)
		{
			if(!PvPManager.Instance.IsPractice)
			{
				roomProps[4] = RoomCustomPropertiesType.C1.ToString();
				roomProps[5] = RoomCustomPropertiesType.C5.ToString();
				roomProps[6] = RoomCustomPropertiesType.C6.ToString();
			}
			else
			{
				roomProps[4] = RoomCustomPropertiesType.C5.ToString();
				roomProps[5] = RoomCustomPropertiesType.C6.ToString();
			}
		}
		
		bool isVisible = true;
		
		// GameCenter-invite rooms are hidden, so they are reached only by name, not by browsing or
		// random matching.
		if(_multiConnMode == MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
		{
			isVisible = false;
		}
		
		string lobbyId = string.Empty;
		
		if(!IsPVPEnabled)
		{
			lobbyId = LobbyController.Instance.SelectedLobbyID;
		}
		else
		{
			lobbyId = PvPUIController.Instance.LobbyID;
		}
		
		// PvP rooms take PvPManager's player count as the size limit, and all others allow two
		// players.
		PhotonNetwork.CreateRoom(NickName, isVisible, 
	                         	true, IsPVPEnabled ? PvPManager.Instance.PlayerCount : 2,
	                         	_roomInfo, roomProps, lobbyId, LobbyType.SqlLobby);

        IntentionManager.Instance.NetState = IntentionManager.NetworkState.creatingRoom;
		// OnJoinedRoom stops this timeout by name. Otherwise it expires after CONNECTING_TIME_OUT
		// seconds and reports an error.
		StartCoroutine("DoCheckingTimeOut", EW2_TimeOutType.CREATEING_ROOM);
    }
	
	/// <summary>
	/// Remembers whether this peer hosted before clearing the role, then disconnects from Photon.
	/// </summary>
	public void Disconnect()
	{
		if(_isServer)
		{
			wasRoomMaster = true;
		}
		else
		{
			wasRoomMaster = false;
		}
		
		_isServer = false;
		_isMultiplayerEnabled = false;
		
		PhotonNetwork.Disconnect();
	}
	
	/// <summary>
	/// A LEAVING_ROOM timeout is started only while the PvP UI is in a room or searching.
	/// OnLeftRoom stops it.
	/// </summary>
	public void LeaveRoom()
	{
		_isServer = false;
		_isMultiplayerEnabled = false;
		PhotonNetwork.LeaveRoom();
		
		if(PvPUIController.Instance)
		{
			if(PvPUIController.Instance.IsInRoom || PvPUIController.Instance.IsSearching)
			{
				StartCoroutine("DoCheckingTimeOut", EW2_TimeOutType.LEAVING_ROOM);
			}
		}
	}
	
	public void JoinRoom( string roomName, string guid )
	{
		Logger.log(LOG_TYPE.NetworkDebug, "Join Room = " + roomName + ", guid = " + guid);
		// With automatic cleanup off, a departing player's network objects stay in the scene until
		// OnPhotonPlayerDisconnected removes them.
		PhotonNetwork.autoCleanUpPlayerObjects = false;
		
		_isServer = false;
		_isMultiplayerEnabled = false;
        if(!IsPhotonEnabled)
        {
            // On the Unity path the Unity connection is made by guid, and the Photon room is
            // joined either way.
            Network.Connect(guid);
        }

		PhotonNetwork.JoinRoom(roomName);
		
		// The joining popup is shown for PvE and GameCenter practice PvP, matching the cases in
		// which DoCheckingTimeOut shows its connecting popup.
		if(!IsPVPEnabled || (PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter))
		{
			PopupManager.Instance.Close();
			
			string message = LanguageTextManager.GetString("IDS_JOINING_ROOM");
			GameManager.Instance.ShowStateMessagePopup(message, null);
		}
	
		
		StartCoroutine("DoCheckingTimeOut", EW2_TimeOutType.JOINING_ROOM);
		
     	IntentionManager.Instance.NetState = IntentionManager.NetworkState.joiningRoom;
	}

	/// <summary>
	/// Joins any open room. A failure arrives in OnPhotonRandomJoinFailed, and no timeout is
	/// started here.
	/// </summary>
	public void JoinRandomRoom()
	{
        _isServer = false;
        _isMultiplayerEnabled = false;

		PhotonNetwork.JoinRandomRoom();

     	IntentionManager.Instance.NetState = IntentionManager.NetworkState.joiningRoom;
	}
	
	/// <summary>
	/// Retry button handler: closes popups and reconnects. Reading NickName makes sure a guest name
	/// exists.
	/// </summary>
	private void Retry()
	{
		StateMessagePopupManager.Instance.Close();
        PopupManager.Instance.Close();
		ConnectToPhotonCloudServer();
		string name = Instance.NickName;
		Logger.log(LOG_TYPE.NetworkDebug, "nickname = " + name);
	}

    /// <summary>
    /// Shows a state popup whose button calls the named method on this component.
    /// </summary>
    public void PopUpErrorMessage(string errMsg, string buttonName, string invokeMethodName)
    {
        string message = errMsg;
        ButtonConfig button = new ButtonConfig();
        button._text = buttonName;
        button.script = this;
        button._method = invokeMethodName;
        GameManager.Instance.ShowStateMessagePopup(message, button);
    }
	/// <summary>
	/// Waits for any Photon disconnect in progress to finish, then connects with a version string
	/// and port chosen from the build, mode and settings. It is started by name from
	/// ConnectToPhotonCloudServer so OnFailedToConnectToPhoton can stop it.
	/// </summary>
	private IEnumerator DoConnectToServer(string serverAddress)
	{
		if(PhotonNetwork.connectionState == ConnectionState.Disconnecting)
		{
			if(!IsPVPEnabled || (PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter))
			{
				PopupManager.Instance.Close();
				
				string message = LanguageTextManager.GetString("IDS_MULTI_CONNECTING");
				GameManager.Instance.ShowStateMessagePopup(message, null);
                timeElapsedConnecting = 0f;
			}
		}
		
        // Polls every 0.2 s while Photon is still disconnecting, showing the time-out popup once
        // timeElapsedConnecting passes CONNECTING_TIME_OUT.
        while (PhotonNetwork.connectionState == ConnectionState.Disconnecting)
        {
        	ConsoleManager.Instance.OutputToConsole("Connecting time elapsed = " + timeElapsedConnecting, EW_OUTPUT_TYPE.NETWORK);
            if (timeElapsedConnecting > CONNECTING_TIME_OUT)
            {
				PopupManager.Instance.Close();

                if(HomeUIController.Instance && HomeUIController.Instance.isShowingPVP)
                {
                    this.PopUpErrorMessage(LanguageTextManager.GetString("IDS_CONNECTING_TIME_OUT"), LanguageTextManager.GetString("IDS_BUTTON_CLOSE"), "OnHandleDisconnected");
                }
            
                
                timeElapsedConnecting = 0f;
        		IntentionManager.Instance.onTimeOut();
                yield break;
            }
            
            yield return new WaitForSeconds(0.2f);
        }
        
        // A connect is attempted only from a fully disconnected state. Any other state ends the
        // coroutine without connecting.
        if(PhotonNetwork.connectionState != ConnectionState.Disconnected)
        {
            yield break;
        }
        
		if (!PhotonNetwork.connected)
		{
			// Photon matches players only within the same game version, so this string splits the
			// player pool by build, device level and PvP mode. A live pure-Photon practice PvP
			// client sends the live version, "_", its device level, then "_pvp_mode_practice".
			string gameVersion = string.Empty;
            string appID = PhotonNetwork.PhotonServerSettings.AppID;
			if(AppManager._isStageBuild)
			{
				gameVersion = EW_CONST.PHOTON_CONNECT_VERSION_STAGE + "_" + GameManager.Instance.DeviceLevel;
				
				if(IsPVPEnabled)
				{
					gameVersion += "_pvp_mode" + (PvPManager.Instance.IsPractice?"_practice":string.Empty);
				}
			}
            else if(_multiConnMode == MULTI_CONNECTION_MODE.PURE_PHOTON_MODE)
            {
                gameVersion = EW_CONST.PHOTON_CONNECT_VERSION_LIVE + "_" + GameManager.Instance.DeviceLevel;
				
				if(IsPVPEnabled)
				{
					gameVersion += "_pvp_mode" + (PvPManager.Instance.IsPractice?"_practice":string.Empty);
				}
            }
			else
            {				
                gameVersion = EW_CONST.PHOTON_CONNECT_VERSION_LIVE;
			}
			
			Logger.log(LOG_TYPE.NetworkDebug, "serverAddress = " + serverAddress);
			int port = 0;
			if(GameManager.Instance.LateGameConst.IsTcpProtocolEnabled)
			{
				port = DEFAULT_TCP_PORT;
				PhotonNetwork.SwitchToProtocol(ExitGames.Client.Photon.ConnectionProtocol.Tcp);
			}
			else
			{
				port = DEFAULT_UDP_PORT;
				PhotonNetwork.SwitchToProtocol(ExitGames.Client.Photon.ConnectionProtocol.Udp);
			}
			PhotonNetwork.Connect(serverAddress, port, appID, gameVersion);
			// Reading NickName here gives the player a name right after connect starts.
			string name = Instance.NickName;
			Logger.log(LOG_TYPE.NetworkDebug, "nickname = " + name);

			// This timeout watches for the Connected state and then opens the next screen.
			StartCoroutine("DoCheckingTimeOut", EW2_TimeOutType.CONNECTING_TO_SERVER);
		}
	}
	
    /// <summary>
    /// Runs one network step against a CONNECTING_TIME_OUT deadline, one frame at a time. Only
    /// CONNECTING_TO_SERVER ends early by itself, on reaching Connected. Other types run until a
    /// callback stops the coroutine by name or time runs out, which reports an error to the PvP UI
    /// and IntentionManager.
    /// </summary>
    public IEnumerator DoCheckingTimeOut(EW2_TimeOutType type)
	{
        timeElapsedConnecting = 0f;
        StateMessagePopupManager.Instance.Close();

		// The connecting popup is shown for PvE steps other than creating or leaving a room, and
		// for GameCenter practice PvP.
		if((!IsPVPEnabled && type != EW2_TimeOutType.CREATEING_ROOM && type != EW2_TimeOutType.LEAVING_ROOM) || (PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter))
		{
			string message = LanguageTextManager.GetString("IDS_MULTI_CONNECTING");
			
			GameManager.Instance.ShowStateMessagePopup(message, null);
		}

        float timeOut = CONNECTING_TIME_OUT;
        while (timeElapsedConnecting <= timeOut)
        {
            timeElapsedConnecting += Time.deltaTime;

            switch(type)
            {
                case EW2_TimeOutType.CONNECTING_TO_SERVER:// check connecting to server status
                    if(PhotonNetwork.connectionState == ConnectionState.Connected)
                    {
                        StateMessagePopupManager.Instance.Close();
                        IntentionManager.Instance.onConnectToPhotonSuccess();
                        if(_multiConnMode == MULTI_CONNECTION_MODE.PURE_PHOTON_MODE)
                        {
                            if(!IsPVPEnabled)
                            {
                                HomeUIController.Instance.GoToStageSelect();
                            }
                        }
                        else
                        {
                            HomeUIController.Instance.OnShowGCLobbyUI();
                        }
                        yield break;
                    }
                    break;
                case EW2_TimeOutType.CREATEING_ROOM:
                case EW2_TimeOutType.JOINING_ROOM:
                case EW2_TimeOutType.MATCHING:

                    break;
                // While leaving in PvP on the home screen, onLeaveRoom is called on each frame
                // until the coroutine is stopped or times out.
                case EW2_TimeOutType.LEAVING_ROOM:
					if(IsPVPEnabled)
					{
	                    StateMessagePopupManager.Instance.Close();
						if(GameManager.Instance.CurrentState == GameManager.State.HOME)
						{
							PvPUIController.Instance.onLeaveRoom();
						}
					}
                    break;
                case EW2_TimeOutType.BACK_TO_MASTER:
                    StateMessagePopupManager.Instance.Close();
                    break;
            }

            yield return null;
        }
        
        timeElapsedConnecting = 0f;
		if(PvPUIController.Instance != null)
		{
			PvPUIController.Instance.onError();
		}
		IntentionManager.Instance.onTimeOut();
        StateMessagePopupManager.Instance.Close();
		// The timed-out popup is shown only in the popup-eligible modes and only while the home UI
		// is showing PvP.
		if(!IsPVPEnabled || (PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter))
		{
			if(HomeUIController.Instance && HomeUIController.Instance.isShowingPVP)
			{
				PopUpErrorMessage(LanguageTextManager.GetString("IDS_CONNECTING_TIME_OUT"),LanguageTextManager.GetString("IDS_BUTTON_CLOSE"), "OnHandleDisconnected");
			}
		}
		
		Logger.log(LOG_TYPE.NetworkDebug, "end of DoCheckingTimeOut , type " + type);
    }
	
	/// <summary>
	/// Returns the server address for the stored region, using the PvP table in PvP. With no region
	/// selected it falls back to index 0 of the non-PvP table.
	/// </summary>
	public string GetStoragedServerAddress()
	{
		if(GameManager.Instance.PlayerProfile.ServerAreaHaveSelected)
		{
			int serverAreaID = GameManager.Instance.PlayerProfile.ServerAreaId;
			if(IsPVPEnabled)
			{
				return GameManager.Instance.LateGameConst.PHOTON_SERVER_ADDRESS_PVP[serverAreaID];
			}
			else
			{
				return GameManager.Instance.LateGameConst.PHOTON_SERVER_ADDRESS[serverAreaID];
			}
		}
		else
		{
			return GameManager.Instance.LateGameConst.PHOTON_SERVER_ADDRESS[0];
		}		
	}
	
	/// <summary>
	/// Leaves the offline mode set in Start and connects to the address in the Photon server
	/// settings.
	/// </summary>
	public void ConnectToPhotonCloudServer()
	{
        PhotonNetwork.offlineMode = false;
		string serverAddress = PhotonNetwork.PhotonServerSettings.ServerAddress;
		ConnectToPhotonCloudServer(serverAddress);
	}	

	/// <summary>
	/// Drops any host role and multiplayer flag, then starts DoConnectToServer by name so it can be
	/// stopped by name.
	/// </summary>
	public void ConnectToPhotonCloudServer(string serverAddress)
	{	
		_isServer = false;
		_isMultiplayerEnabled = false;

		StartCoroutine("DoConnectToServer", serverAddress);
	}

	/// <summary>
	/// Picks a new bullet random seed and broadcasts it with the stage id through the active
	/// transport, so every peer starts the same stage with the same seed. The buffered RPC targets
	/// include this peer.
	/// </summary>
	public void StartLevel()
	{
		CombatController.BULLET_RANDOM_SEED = Time.realtimeSinceStartup;
		
		if(VALMELORNetworkManager.UsingVALMELOR)
		{
			Packet networkPacket = Packet.BuildPacketToWrite(PlayGameServices.ParticipantID, "VALMELORNetworkManager_GO", this.GetType().FullName, VALMELORNetworkManager.Method_Names.OnNetworkLoadedLevel.ToString(),
				new object[]{GameManager.Instance.SelectedStageId, CombatController.BULLET_RANDOM_SEED});
			
			networkPacket.SendPacket(true);
			
			// The VALMELOR packet goes to the other participants, so the local handler is called
			// directly as well.
			VALMELORNetworkManager.Instance.OnNetworkLoadedLevel(networkPacket);
		}
		else if(Instance.IsPhotonEnabled)
		{
			Instance.PhotonView.RPC("OnRPCNetworkLoadedLevel", PhotonTargets.AllBuffered, GameManager.Instance.SelectedStageId, CombatController.BULLET_RANDOM_SEED);
		}
		else
		{
			Instance.networkView.RPC("OnRPCNetworkLoadedLevel", RPCMode.AllBuffered, GameManager.Instance.SelectedStageId, CombatController.BULLET_RANDOM_SEED);
		}
	}

	public void TestConnection()
	{
	}

	/// <summary>
	/// Polls Unity's connection test and restarts itself every 0.2 s until a result sets
	/// doneTesting. It then logs the NAT conclusion, leaving _useNat set for LaunchServer.
	/// </summary>
	public IEnumerator DoTestConnection()
	{
		connectionTestResult = Network.TestConnection();
		switch(connectionTestResult)
		{
			case ConnectionTesterStatus.Error:
				testMessage = "Problem determining NAT capabilities";
				doneTesting = true;
				break;
			case ConnectionTesterStatus.Undetermined:
				testMessage = "Undetermined NAT capabilities";
				doneTesting = false;
				break;
			case ConnectionTesterStatus.PublicIPIsConnectable:
				testMessage = "Directly connectable public IP address.";
				_useNat = false;
				doneTesting = true;
				break;
			// On the first port-blocked result it starts a NAT test and sets a 10 s deadline. Once
			// a later pass sees the deadline passed, it settles on NAT punchthrough.
			case ConnectionTesterStatus.PublicIPPortBlocked:
				testMessage = "Non-connectable public IP address (port " + PORT + " blocked), running a server is impossible.";
				_useNat = false;
				if(!probingPublicIP)
				{
					connectionTestResult = Network.TestConnectionNAT();
					probingPublicIP = true;
					testStatus = "Testing if blocked public IP can be circumvented";
					timer = Time.time + 10f;
				}
				else if(Time.time > timer)
				{
					probingPublicIP = false;
					_useNat = true;
					doneTesting = true;
				}
				break;
			// doneTesting is left unchanged, so the test repeats if it was still false.
			case ConnectionTesterStatus.PublicIPNoServerStarted:
				testMessage = "Public IP address but server not initialized, it must be started to check server accessibility. Restart connection test when ready.";
				break;
			case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
			case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
				testMessage = "Limited NAT punchthrough capabilities. Cannot connect to all types of NAT servers. Running a server is ill advised as not everyone can connect.";
				_useNat = true;
				doneTesting = true;
				break;
			case ConnectionTesterStatus.NATpunchthroughFullCone:
			case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
				testMessage = "NAT punchthrough capable. Can connect to all servers and receive connections from all clients. Enabling NAT punchthrough functionality.";
				_useNat = true;
				doneTesting = true;
				break;
			default:
				testMessage = "Error in test routine, got " + connectionTestResult;
				break;
		}

		if(doneTesting)
		{
			Debug.Log("_useNat = " + _useNat);
			if(_useNat)
			{
				shouldEnableNatMessage = "When starting a server the NAT punchthrough feature should be enabled (useNat parameter)";
			}
			else
			{
				shouldEnableNatMessage = "NAT punchthrough not needed";
			}
			testStatus = "Done testing";
			Debug.Log(testMessage);
			Debug.Log(testMessage);
			Debug.Log(shouldEnableNatMessage);
			Debug.Log(testStatus);
		}
		else
		{
			yield return new WaitForSeconds(0.2f);
			yield return StartCoroutine(DoTestConnection());
		}
	}

	/// <summary>
	/// Returns false only for these three pairings of limited-NAT types: port-restricted with
	/// symmetric in either order, and symmetric with symmetric. Port-restricted with
	/// port-restricted, and any other pair, return true.
	/// </summary>
	public bool CanConnectTo(ConnectionTesterStatus type1, ConnectionTesterStatus type2)
	{
		if(type1 == ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted && type2 == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric)
		{
			return false;
		}
		if(type1 == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric && type2 == ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted)
		{
			return false;
		}
		if(type1 == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric && type2 == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Unity callback when the local server starts. It logs the guid and addresses clients need to
	/// reach it.
	/// </summary>
	private void OnServerInitialized()
	{
		Debug.Log("OnServerInitialized ...... _useNat = " + _useNat);
		string info = "==> GUID is " + Network.player.guid + ". Use this on clients to connect with NAT punchthrough.";
		info += "\n==> Local IP/port is " + Network.player.ipAddress + "/" + Network.player.port;
		info += "\n==> external IP/port is " + Network.player.externalIP + "/" + Network.player.externalPort + ". Use this on clients to connect directly.";
		Debug.Log(info);
		ConsoleManager.Instance.OutputToConsole(info, EW_OUTPUT_TYPE.NETWORK);
	}

	/// <summary>
	/// Unity callback for a client that connected to a Unity server. It marks multiplayer active
	/// and reports success.
	/// </summary>
	private void OnConnectedToServer()
	{
		_isMultiplayerEnabled = true;
		ConsoleManager.Instance.OutputToConsole("Connected to server", EW_OUTPUT_TYPE.NETWORK);
		if(PvPUIController.Instance != null)
		{
			PvPUIController.Instance.onConnectedToServer();
		}
		IntentionManager.Instance.onConnectToPhotonSuccess();
	}
	
	/// <summary>
	/// Level-start handler run on every peer. It resets the load-finished lists, records the player
	/// count and stores the stage id and seed. It then parses the stage prefix and enters combat
	/// with network traffic gated by the transfer setting.
	/// </summary>
	[RPC]
	private void OnRPCNetworkLoadedLevel(string stageID, float bullet_random_seed)
	{
		LoadLevelSuccessPlayerList_Unity.Clear();
		LoadLevelSuccessPlayerList.Clear();
		if(Instance._isPhotonEnabled)
		{
			_playerCountStartLevel = PhotonNetwork.playerList.Length;
		}
		else
		{
			_playerCountStartLevel = Network.connections.Length+1;
		}

		// Split the level string, so we can get the connectionPrefix.
		// Doing it with stringsplit, so we can split any levelName at _ chars. Allowing for future expansion.
		
		GameManager.Instance.SelectedStageId = stageID.ToString();
		CombatController.BULLET_RANDOM_SEED = bullet_random_seed;
		
		char separator = '_';
		string[] tempLevel = stageID.Split(separator);
		// The stage id needs at least four underscore-separated parts, and the fourth must parse
		// as a short. An id such as "a_b_c_7" gives prefix 7 and logs "b", while fewer parts or a
		// non-number throws.
		short prefix = System.Int16.Parse(tempLevel[3]);
		Logger.log(LOG_TYPE.NetworkDebug, "Loading level " + tempLevel[1] + " with prefix "+prefix);
		this.lastLevelPrefix = prefix;
		
		
		Logger.log(LOG_TYPE.NetworkDebug, "lastLevelPrefix = " + this.lastLevelPrefix);
		
		// With IsTransferDataInLoading set, traffic is paused and then resumed before entering
		// combat synchronously. Otherwise the coroutine pauses it one frame after the state
		// change.
		if(GameManager.Instance.LateGameConst.IsTransferDataInLoading)
		{
			TransferDataEnabled(false);
		}
	
		
		if(GameManager.Instance.LateGameConst.IsTransferDataInLoading)
		{
			TransferDataEnabled(true);
			OnNetworkLoadedLevel();
		}
		else
		{
			StartCoroutine("OnNetworkLoadedLevelCoroutine");				
		}
	}

    /// <summary>
    /// Records each Photon peer that reports a finished load. The list is cleared at level start
    /// and trimmed on disconnect.
    /// </summary>
    [RPC]
    void OnRPCLoadLevelFinish(bool isSuccess, PhotonMessageInfo info)
    {
        LoadLevelSuccessPlayerList.Add(info.sender);
    }
    
	[RPC]
    void OnRPCLoadLevelFinishUnity(bool isSuccess, NetworkMessageInfo info)
    {
        LoadLevelSuccessPlayerList_Unity.Add(info.sender);
    }
	
	/// <summary>
	/// Spawns, on a remote peer, an object created by BindNetworkComponent on its owner. A name
	/// matching index 1 of the player prefab names uses PlayerPrefab, and any other matching index
	/// uses PlayerDualPrefab. Unmatched names are pooled enemies. The sender's view IDs are bound
	/// so both sides share them.
	/// </summary>
	[RPC]
	void OnRPCNetworkInstanceObjectByPhoton(int reliable_ID, int UnReliable_ID,int RPC_ID, string prefabName, Vector3 position, Quaternion rotation, PhotonMessageInfo info)
	{
        GameObject prefab = null;
        GameObject go = null;
		bool isPlayer = false;
		for (int i = 0; i < CombatController.Instance._playerPrefabNames.Length; i++)
		{
			if (prefabName.Equals(CombatController.Instance._playerPrefabNames[i]))
			{
				if(i == 1)
				{
					prefab = CombatController.Instance.PlayerPrefab;
				}
				else
				{
					prefab = CombatController.Instance.PlayerDualPrefab;
				}
				go = GameManager.Instance.InstanceObjectLocal(prefab, position, rotation);
				isPlayer = true;
				break;
			}
		}
		
		if(!isPlayer)
		{
			bool isBoss = false;
			prefab = CombatController.Instance.GetEnemyPrefabByName(prefabName, out isBoss);
			
			go = GameObjectPool.Instance.AcquireLocal(prefab, position, rotation);
		}
		
        IObjectEW objectEW = go.GetComponent<IObjectEW>();                                    
        
        GameObject networkSyncGO = GameObjectPool.Instance.AcquireLocal(NetworkSyncComponentPrefab, Vector3.zero, Quaternion.identity);
        NetworkComponentController ncc = networkSyncGO.GetComponent<NetworkComponentController>() as NetworkComponentController;
		// On the Photon path the Unity sync component stays off. The Unity and VALMELOR paths switch it
		// on.
		ncc._networkSyncCom.gameObject.SetActive(false);
        ncc.BindNetworkViewByPhoton(objectEW, reliable_ID, UnReliable_ID, RPC_ID);

        // Enemies join the combat enemy list and are scaled up by the common factor on arena
        // levels.
        if (objectEW.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY)
        {
			if(CombatController.Instance.IsArenaLevel())
			{
				objectEW.transform.localScale *= CombatController.EnemyCommonScaleFactor;
			}
            CombatController.Instance.Enemys.Add(objectEW as ActionController);
        }
    }
	
	/// <summary>
	/// Receiver for the "OnNetworkInstanceObject" packet built in BindNetworkComponent. The
	/// parameter order must match that packet's argument array. Objects are identified by ownerID,
	/// tag and guid rather than view IDs.
	/// </summary>
	public void OnNetworkInstanceObject(string prefabName, string ownerID, string tag, string guid, Vector3 position, Quaternion rotation)
	{
        GameObject prefab = null;
        GameObject go = null;
		bool isPlayer = false;
		for (int i = 0; i < CombatController.Instance._playerPrefabNames.Length; i++)
		{
			if (prefabName.Equals(CombatController.Instance._playerPrefabNames[i]))
			{
				if(i == 1)
				{
					prefab = CombatController.Instance.PlayerPrefab;
				}
				else
				{
					prefab = CombatController.Instance.PlayerDualPrefab;
				}
				go = GameManager.Instance.InstanceObjectLocal(prefab, position, rotation);
				isPlayer = true;
				break;
			}
		}
		
		if(!isPlayer)
		{
			bool isBoss = false;
			prefab = CombatController.Instance.GetEnemyPrefabByName(prefabName, out isBoss);
			
			go = GameObjectPool.Instance.AcquireLocal(prefab, position, rotation);
		}
		
        IObjectEW objectEW = go.GetComponent<IObjectEW>();                                    
        
        GameObject networkSyncGO = GameObjectPool.Instance.AcquireLocal(NetworkSyncComponentPrefab, Vector3.zero, Quaternion.identity);
        NetworkComponentController ncc = networkSyncGO.GetComponent<NetworkComponentController>() as NetworkComponentController;
		ncc.ownerID = ownerID;
		ncc.tag = tag;
		ncc.guid = guid;
		ncc._networkSyncCom.gameObject.SetActive(true);
        // Default view IDs are passed because the VALMELOR path identifies the object by the guid
        // and owner set just above.
        ncc.BindNetworkViewByUnity(objectEW, default(NetworkViewID), default(NetworkViewID), default(NetworkViewID));
        if (objectEW.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY)
        {
			if(CombatController.Instance.IsArenaLevel())
			{
				objectEW.transform.localScale *= CombatController.EnemyCommonScaleFactor;
			}
            CombatController.Instance.Enemys.Add(objectEW as ActionController);
        }
		

        ActionController networkActionController = objectEW as ActionController;
        if (networkActionController == null)
        {
            Logger.logError(LOG_TYPE.Normal, "OnNetworkInstanceObject AC is NULL!!");
        }
        else
        {
            // The object is registered by guid so later VALMELOR packets can find its controller.
            VALMELORNetworkManager.Instance.GUIDToActionControllerMap[networkActionController.Networkcontroller.guid] = networkActionController;
        }
	}
	
	/// <summary>
	/// Unity-networking counterpart of the Photon spawn RPC. It passes isBoss to the pool and does
	/// not apply arena scaling.
	/// </summary>
	[RPC]
	void OnRPCNetworkInstanceObjectByUnity(NetworkViewID reliable_ID, NetworkViewID UnReliable_ID,NetworkViewID RPC_ID, string prefabName, Vector3 position, Quaternion rotation, NetworkMessageInfo info)
	{
        GameObject prefab = null;
        GameObject go = null;
		bool isPlayer = false;
		for (int i = 0; i < CombatController.Instance._playerPrefabNames.Length; i++)
		{
			if (prefabName.Equals(CombatController.Instance._playerPrefabNames[i]))
			{
				if(i == 1)
				{
					prefab = CombatController.Instance.PlayerPrefab;
				}
				else
				{
					prefab = CombatController.Instance.PlayerDualPrefab;
				}
				go = GameManager.Instance.InstanceObjectLocal(prefab, position, rotation);
				isPlayer = true;
				break;
			}
		}
		
		if(!isPlayer)
		{
			bool isBoss = false;
			prefab = CombatController.Instance.GetEnemyPrefabByName(prefabName, out isBoss);
			
			go = GameObjectPool.Instance.AcquireLocal(prefab, position, rotation, isBoss);
		}
		
        IObjectEW objectEW = go.GetComponent<IObjectEW>();                                    
        
        GameObject networkSyncGO = GameObjectPool.Instance.AcquireLocal(NetworkSyncComponentPrefab, Vector3.zero, Quaternion.identity);
        NetworkComponentController ncc = networkSyncGO.GetComponent<NetworkComponentController>() as NetworkComponentController;
		ncc._networkSyncCom.gameObject.SetActive(true);
        ncc.BindNetworkViewByUnity(objectEW, reliable_ID, UnReliable_ID, RPC_ID);
        if (objectEW.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY)
        {
            CombatController.Instance.Enemys.Add(objectEW as ActionController);
        }

	}	

	/// <summary>
	/// Gives a locally created object its network sync component, then tells the other peers to
	/// spawn a copy bound to the same identity. On Photon or Unity networking these are view IDs,
	/// and under VALMELOR a guid.
	/// </summary>
	public void BindNetworkComponent(GameObject observer, string observerPrefabName, Vector3 position, Quaternion rotation)
	{
        if(IsPhotonEnabled)
        {
			
			IObjectEW objectEW = observer.GetComponent<IObjectEW>();
			int reliable_ID = 0;
			int UnReliable_ID = 0;
			int RPC_ID = 0;
			if(objectEW.Networkcontroller == null)
			{
		        GameObject go = GameObjectPool.Instance.AcquireLocal(NetworkSyncComponentPrefab, Vector3.zero, Quaternion.identity);
		        NetworkComponentController ncc = go.GetComponent<NetworkComponentController>() as NetworkComponentController;
				ncc._networkSyncCom.gameObject.SetActive(false);
				
		        // sync sometimes stack, to prevent the problem, just have the player forcely allocate another viewID.
				if(ncc._thisPhotonViewUnreliable.owner == null || ncc._thisPhotonViewReliable.owner == null || ncc._thisPhotonViewRPC.owner == null)
				{
					reliable_ID = PhotonNetwork.AllocateViewID();
			        UnReliable_ID = PhotonNetwork.AllocateViewID();
			        RPC_ID = PhotonNetwork.AllocateViewID();
				}
				else
				{
					reliable_ID = ncc._thisPhotonViewReliable.viewID;
					UnReliable_ID = ncc._thisPhotonViewUnreliable.viewID;
					RPC_ID  = ncc._thisPhotonViewRPC.viewID;
				}
				
				ncc.BindNetworkViewByPhoton(objectEW, reliable_ID, UnReliable_ID, RPC_ID);
			}
			else
			{
				objectEW.Networkcontroller._networkSyncCom.gameObject.SetActive(false);
				
		        // sync sometimes stack, to prevent the problem, just have the player forcely allocate another viewID.
				if(objectEW.Networkcontroller._thisPhotonViewUnreliable.owner == null || objectEW.Networkcontroller._thisPhotonViewReliable.owner == null || objectEW.Networkcontroller._thisPhotonViewRPC.owner == null)
				{
					reliable_ID = PhotonNetwork.AllocateViewID();
			        UnReliable_ID = PhotonNetwork.AllocateViewID();
			        RPC_ID = PhotonNetwork.AllocateViewID();
				}
				else
				{
					reliable_ID = objectEW.Networkcontroller._thisPhotonViewReliable.viewID;
					UnReliable_ID = objectEW.Networkcontroller._thisPhotonViewUnreliable.viewID;
					RPC_ID  = objectEW.Networkcontroller._thisPhotonViewRPC.viewID;
				}

				objectEW.Networkcontroller.BindNetworkViewByPhoton(objectEW, reliable_ID, UnReliable_ID, RPC_ID);
			}
            // Sent to Others without buffering, so only peers already in the room create the copy.
            Instance.PhotonView.RPC("OnRPCNetworkInstanceObjectByPhoton", PhotonTargets.Others, reliable_ID, UnReliable_ID, RPC_ID, observerPrefabName, position, rotation);        	
        }
        else
        {	
			// Under VALMELOR these stay default, because objects are matched by guid instead of
			// Unity view IDs.
			NetworkViewID reliable_ID = new NetworkViewID();
			NetworkViewID UnReliable_ID = new NetworkViewID();
			NetworkViewID RPC_ID = new NetworkViewID();
			if(!VALMELORNetworkManager.UsingVALMELOR)
			{
				reliable_ID = Network.AllocateViewID();
		        UnReliable_ID = Network.AllocateViewID();
		        RPC_ID = Network.AllocateViewID();
			}
	        
			IObjectEW objectEW = observer.GetComponent<IObjectEW>();
			if(objectEW.Networkcontroller == null)
			{
		        GameObject go = GameObjectPool.Instance.AcquireLocal(NetworkSyncComponentPrefab, Vector3.zero, Quaternion.identity);
		        NetworkComponentController ncc = go.GetComponent<NetworkComponentController>() as NetworkComponentController;
				
				// A VALMELOR identity is assigned only to a newly acquired controller. An existing
				// controller keeps its ownerID, tag and guid.
				if(VALMELORNetworkManager.UsingVALMELOR)
				{
					ncc.ownerID = VALMELORNetworkManager.Instance.LocalParticipant.ParticipantID;
					ncc.tag = VALMELORNetworkManager.Instance.GetNewGameObjectTag(ncc.name);
					ncc.guid = VALMELORNetworkManager.GetNewGUID();
				}
				
				ncc._photonSyncCom.gameObject.SetActive(false);
				ncc.BindNetworkViewByUnity(objectEW, reliable_ID, UnReliable_ID, RPC_ID);
			}
			else
			{
				objectEW.Networkcontroller._photonSyncCom.gameObject.SetActive(false);
				objectEW.Networkcontroller.BindNetworkViewByUnity(objectEW, reliable_ID, UnReliable_ID, RPC_ID);
			}
			
			if(VALMELORNetworkManager.UsingVALMELOR)
			{
				// The packet names this class and the OnNetworkInstanceObject method for the
				// receiver, and registers the object by guid locally too.
				Packet networkPacket = Packet.BuildPacketToWrite(PlayGameServices.ParticipantID, gameObject.name, this.GetType().FullName, "OnNetworkInstanceObject", new object[]{observerPrefabName, objectEW.Networkcontroller.ownerID, objectEW.Networkcontroller.tag, objectEW.Networkcontroller.guid, position, rotation});
				
				networkPacket.SendPacket(true);
				
				ActionController networkActionController = objectEW as ActionController;
				if (networkActionController == null)
		        {
		            Logger.logError(LOG_TYPE.Normal, "OnNetworkInstanceObject AC is NULL!!");
		        }
				else
				{
					VALMELORNetworkManager.Instance.GUIDToActionControllerMap[networkActionController.Networkcontroller.guid] = networkActionController;
				}
			}
			else
			{
            	Instance.networkView.RPC("OnRPCNetworkInstanceObjectByUnity", RPCMode.Others, reliable_ID, UnReliable_ID, RPC_ID, observerPrefabName, position, rotation);
			}
        }
	}

    /// <summary>
    /// Pauses or resumes both the incoming message queue and sending for group 0 on the active
    /// transport.
    /// </summary>
    public void TransferDataEnabled(bool isEnable)
    {
        if(IsPhotonEnabled)
        {
			PhotonNetwork.isMessageQueueRunning = isEnable;
			PhotonNetwork.SetSendingEnabled(0, isEnable);

        }
        else
        {
			Network.isMessageQueueRunning = isEnable;
			Network.SetSendingEnabled(0, isEnable);
            
        }
    }
	
	#endregion
}
