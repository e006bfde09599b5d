// Stand-in for Photon PUN's PhotonNetwork (PUN is not on this machine). The Photon cloud is a game's server and is
// not rebuilt: this is a client whose "server" lives in this process. Connecting succeeds at once; rooms are made,
// listed and joined here with their custom properties (a room goes away when its last player leaves); the local
// player (id 1) is the only player and the master client of its room. Each operation's callbacks
// (OnConnectedToPhoton, OnConnectedToMaster or OnJoinedLobby, OnCreatedRoom, OnJoinedRoom, OnPhotonCreateRoomFailed,
// OnPhotonJoinRoomFailed, OnPhotonRandomJoinFailed, OnLeftRoom, OnLeftLobby, OnDisconnectedFromPhoton) are sent, as
// PUN sends them, to every script of the scene by name, on the next frame while isMessageQueueRunning is on. The
// client's state lives with a handler object in the scene, so EngineHost.Reset, which destroys every object, starts a
// fresh client.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class PhotonNetwork
{
    internal const int MaxViewIds = 1000;

    sealed class Client
    {
        public PhotonHandler handler;
        public ConnectionState state = ConnectionState.Disconnected;
        public readonly PhotonPlayer player = new PhotonPlayer(true, 1);
        public readonly List<Room> rooms = new List<Room>();
        public Room room;
        public string lobby;
        public ServerSettings settings;
        public bool offlineMode;
        public bool autoJoinLobby = true;
        public bool enableLobbyStats;
        public bool autoCleanUpPlayerObjects = true;
        public bool isMessageQueueRunning = true;
        public int lastViewId;
        public readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
        public readonly Queue<KeyValuePair<string, object>> callbacks = new Queue<KeyValuePair<string, object>>();
    }

    static Client s_Client;

    static Client Current
    {
        get
        {
            if (s_Client == null || s_Client.handler == null)
            {
                s_Client = new Client();
                GameObject go = new GameObject("PhotonHandler");
                Object.DontDestroyOnLoad(go);
                s_Client.handler = go.AddComponent<PhotonHandler>();
            }
            return s_Client;
        }
    }

    // ---- state ----

    public static ConnectionState connectionState
    {
        get { return Current.state; }
    }

    public static PeerState connectionStateDetailed
    {
        get
        {
            Client c = Current;
            if (c.state != ConnectionState.Connected)
            {
                return PeerState.Disconnected;
            }
            return c.room != null ? PeerState.Joined : PeerState.ConnectedToMaster;
        }
    }

    public static bool connected
    {
        get { return Current.state == ConnectionState.Connected; }
    }

    public static bool offlineMode
    {
        get { return Current.offlineMode; }
        set { Current.offlineMode = value; }
    }

    public static bool autoJoinLobby
    {
        get { return Current.autoJoinLobby; }
        set { Current.autoJoinLobby = value; }
    }

    public static bool EnableLobbyStats
    {
        get { return Current.enableLobbyStats; }
        set { Current.enableLobbyStats = value; }
    }

    public static bool autoCleanUpPlayerObjects
    {
        get { return Current.autoCleanUpPlayerObjects; }
        set { Current.autoCleanUpPlayerObjects = value; }
    }

    public static bool isMessageQueueRunning
    {
        get { return Current.isMessageQueueRunning; }
        set { Current.isMessageQueueRunning = value; }
    }

    public static ServerSettings PhotonServerSettings
    {
        get
        {
            Client c = Current;
            if (c.settings == null)
            {
                c.settings = ScriptableObject.CreateInstance<ServerSettings>();
            }
            return c.settings;
        }
    }

    public static PhotonPlayer player
    {
        get { return Current.player; }
    }

    public static string playerName
    {
        get { return Current.player.name; }
        set { Current.player.name = value ?? ""; }
    }

    public static PhotonPlayer[] playerList
    {
        get
        {
            Client c = Current;
            return c.room != null ? c.room.m_Players.ToArray() : new PhotonPlayer[] { c.player };
        }
    }

    public static Room room
    {
        get { return Current.room; }
    }

    public static bool isMasterClient
    {
        get { return Current.room != null; }
    }

    // Players on the server: the local one while connected.
    public static int countOfPlayers
    {
        get { return Current.state == ConnectionState.Connected ? 1 : 0; }
    }

    // The server's clock: the time since start-up, which timeScale does not slow.
    public static double time
    {
        get { return Time.realtimeSinceStartup; }
    }

    // The lobbies known to the server with their players (lobby statistics are sent only when enabled).
    public static List<TypedLobbyInfo> Lobbies
    {
        get
        {
            Client c = Current;
            if (!c.enableLobbyStats || c.state != ConnectionState.Connected)
            {
                return null;
            }
            List<TypedLobbyInfo> lobbies = new List<TypedLobbyInfo>();
            if (c.lobby != null)
            {
                LobbyStats(lobbies, c.lobby).UserCount++;
            }
            foreach (Room r in c.rooms)
            {
                LobbyStats(lobbies, r.m_Lobby).UserCount += r.playerCount;
            }
            return lobbies;
        }
    }

    static TypedLobbyInfo LobbyStats(List<TypedLobbyInfo> lobbies, string name)
    {
        foreach (TypedLobbyInfo info in lobbies)
        {
            if (info.Name == name)
            {
                return info;
            }
        }
        TypedLobbyInfo added = new TypedLobbyInfo();
        added.Name = name;
        lobbies.Add(added);
        return added;
    }

    public static RoomInfo[] GetRoomList()
    {
        List<RoomInfo> list = new List<RoomInfo>();
        foreach (Room r in Current.rooms)
        {
            if (r.visible)
            {
                list.Add(r);
            }
        }
        return list.ToArray();
    }

    // No network lies between this client and its server.
    public static int GetPing()
    {
        return 0;
    }

    // ---- operations ----

    public static void SwitchToProtocol(ExitGames.Client.Photon.ConnectionProtocol protocol)
    {
    }

    public static void Connect(string serverAddress, int port, string appID, string gameVersion)
    {
        Client c = Current;
        if (c.state == ConnectionState.Connected)
        {
            Debug.LogWarning("PhotonNetwork.Connect: already connected");
            return;
        }
        c.state = ConnectionState.Connected;
        Queue("OnConnectedToPhoton", null);
        OnMaster(c);
    }

    public static void Disconnect()
    {
        Client c = Current;
        if (c.state != ConnectionState.Connected)
        {
            return;
        }
        LeaveCurrentRoom(c);
        c.lobby = null;
        c.state = ConnectionState.Disconnected;
        Queue("OnDisconnectedFromPhoton", null);
    }

    public static void JoinLobby(string lobbyName, LobbyType lobbyType)
    {
        Client c = Current;
        if (c.state != ConnectionState.Connected || c.room != null)
        {
            Debug.LogError("PhotonNetwork.JoinLobby: not connected to the master server");
            return;
        }
        c.lobby = lobbyName ?? "";
        Queue("OnJoinedLobby", null);
    }

    public static void LeaveLobby()
    {
        Client c = Current;
        if (c.lobby == null)
        {
            return;
        }
        c.lobby = null;
        Queue("OnLeftLobby", null);
    }

    public static void CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers,
        Hashtable customRoomProperties, string[] propsToListInLobby, string lobbyName, LobbyType lobbyType)
    {
        Client c = Current;
        if (string.IsNullOrEmpty(roomName))
        {
            roomName = System.Guid.NewGuid().ToString();
        }
        if (c.state != ConnectionState.Connected || c.room != null || FindRoom(c, roomName) != null)
        {
            Queue("OnPhotonCreateRoomFailed", null);
            return;
        }
        Room r = new Room(roomName, maxPlayers, lobbyName ?? "");
        r.open = isOpen;
        r.visible = isVisible;
        if (customRoomProperties != null)
        {
            foreach (DictionaryEntry entry in customRoomProperties)
            {
                r.customProperties[entry.Key] = entry.Value;
            }
        }
        c.rooms.Add(r);
        EnterRoom(c, r);
        Queue("OnCreatedRoom", null);
        Queue("OnJoinedRoom", null);
    }

    public static void JoinRoom(string roomName)
    {
        Client c = Current;
        Room r = FindRoom(c, roomName);
        if (c.state != ConnectionState.Connected || c.room != null || r == null || !CanJoin(r))
        {
            Queue("OnPhotonJoinRoomFailed", null);
            return;
        }
        EnterRoom(c, r);
        Queue("OnJoinedRoom", null);
    }

    // Joins the first open, visible room of that lobby with a free place. The SQL filter is not evaluated: the only
    // rooms of this process are the local player's own.
    public static void JoinRandomRoom(string lobbyName, LobbyType lobbyType, string sqlLobbyFilter)
    {
        Client c = Current;
        if (c.state == ConnectionState.Connected && c.room == null)
        {
            foreach (Room r in c.rooms)
            {
                if (r.m_Lobby == (lobbyName ?? "") && r.visible && CanJoin(r))
                {
                    EnterRoom(c, r);
                    Queue("OnJoinedRoom", null);
                    return;
                }
            }
        }
        Queue("OnPhotonRandomJoinFailed", null);
    }

    // Joins a random room of the lobby the client is in.
    public static void JoinRandomRoom()
    {
        JoinRandomRoom(Current.lobby, LobbyType.JOIN_IF_OPEN, null);
    }

    public static void LeaveRoom()
    {
        Client c = Current;
        if (c.room == null)
        {
            return;
        }
        LeaveCurrentRoom(c);
        Queue("OnLeftRoom", null);
        OnMaster(c);
    }

    // No RPC is buffered in this process: no player can join later to receive it.
    public static void RemoveRPCs(PhotonPlayer targetPlayer)
    {
    }

    // Objects are not instantiated over the network in this process, so a player owns none to destroy.
    public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
    {
    }

    // Nothing is sent to another player from this process.
    public static void SetSendingEnabled(int group, bool enabled)
    {
    }

    public static int AllocateViewID()
    {
        Client c = Current;
        int id;
        do
        {
            c.lastViewId = c.lastViewId % (MaxViewIds - 1) + 1;
            id = c.player.ID * MaxViewIds + c.lastViewId;
        }
        while (FindView(id) != null);
        return id;
    }

    // ---- the client's own parts ----

    static Room FindRoom(Client c, string roomName)
    {
        foreach (Room r in c.rooms)
        {
            if (r.name == roomName)
            {
                return r;
            }
        }
        return null;
    }

    // On the master server (after Connect or a left room): into the default lobby when autoJoinLobby is on.
    static void OnMaster(Client c)
    {
        if (c.autoJoinLobby)
        {
            c.lobby = "";
            Queue("OnJoinedLobby", null);
        }
        else
        {
            Queue("OnConnectedToMaster", null);
        }
    }

    static bool CanJoin(Room r)
    {
        return r.open && (r.maxPlayers <= 0 || r.playerCount < r.maxPlayers);
    }

    static void EnterRoom(Client c, Room r)
    {
        c.lobby = null;
        r.m_Players.Add(c.player);
        c.room = r;
    }

    static void LeaveCurrentRoom(Client c)
    {
        if (c.room == null)
        {
            return;
        }
        c.room.m_Players.Remove(c.player);
        if (c.room.playerCount == 0)
        {
            c.rooms.Remove(c.room);
        }
        c.room = null;
    }

    internal static void RegisterView(PhotonView view, int oldId, int newId)
    {
        Client c = Current;
        PhotonView registered;
        if (oldId != 0 && c.views.TryGetValue(oldId, out registered) && (object)registered == view)
        {
            c.views.Remove(oldId);
        }
        if (newId != 0)
        {
            c.views[newId] = view;
        }
    }

    internal static PhotonView FindView(int viewId)
    {
        PhotonView view;
        if (Current.views.TryGetValue(viewId, out view) && view != null)
        {
            return view;
        }
        return null;
    }

    static void Queue(string callback, object arg)
    {
        Current.callbacks.Enqueue(new KeyValuePair<string, object>(callback, arg));
    }

    internal static void DeliverCallbacks()
    {
        Client c = s_Client;
        if (c == null || !c.isMessageQueueRunning || c.callbacks.Count == 0)
        {
            return;
        }
        KeyValuePair<string, object>[] pending = c.callbacks.ToArray();
        c.callbacks.Clear();
        foreach (KeyValuePair<string, object> callback in pending)
        {
            HashSet<GameObject> sent = new HashSet<GameObject>();
            foreach (Object o in Object.FindObjectsOfType(typeof(MonoBehaviour)))
            {
                GameObject go = ((MonoBehaviour)o).gameObject;
                if (sent.Add(go))
                {
                    go.SendMessage(callback.Key, callback.Value, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
