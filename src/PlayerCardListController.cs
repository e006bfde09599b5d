/*
 * Drives the row of player cards in a room. Awake caches the PlayerCardBoxController on each
 * object in _playerlist and deactivates every card. When UsingVALMELOR is set, Show fills one card
 * per participant a single time. Otherwise, Show resets the cards and starts a coroutine that runs
 * every frame: it calls ResetData to blank and show as many cards as the mode allows and to update
 * the room's open and visible flags, then refills the cards from PhotonNetwork.playerList sorted
 * by ID. Outside the VALMELOR path, Hide and OnDestroy stop that coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Plugins.ASocial;

public class PlayerCardListController : MonoBehaviour {

    public GameObject _playerCardBoxPrefab;

    public List<PhotonPlayer> _playerList = new List<PhotonPlayer>();
    /// <summary>
    /// Inspector-assigned card objects. Each must carry a PlayerCardBoxController, and there must
    /// be at least as many as there are participants or players, because those are indexed straight
    /// into playCardControllers.
    /// </summary>
    public List<GameObject> _playerlist;
	private bool _isLocked;

	public bool IsLocked
	{
		get{return _isLocked;}
		set{_isLocked = value;}
	}

	private PlayerCardBoxController[] playCardControllers;
    void Awake()
    {
		
		playCardControllers = new PlayerCardBoxController[_playerlist.Count];
		for (var i=0; i<_playerlist.Count; i++) {
			playCardControllers[i] = _playerlist[i].GetComponent<PlayerCardBoxController>();
			playCardControllers[i].gameObject.SetActive(false);		
		}
	}
	
	void OnDestroy()
	{
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            return;
        }
        StopUpdatePlayerList();
	}
	
	public void Show()
	{
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            // The room creator gets NID 0 and every other participant gets 1.
            NetworkManager.Instance.NID = (VALMELORNetworkManager.Instance.LocalParticipant.IsRoomCreator ? 0 : 1);
            for (int i = 0; i < PlayGameServices.Participants.Count; i++)
            {
                playCardControllers[i].SetupPlayerCard(PlayGameServices.Participants[i]);
                playCardControllers[i].gameObject.SetActive(true);
            }

            if (VALMELORNetworkManager.Instance.LocalParticipant.IsRoomCreator)
            {
                RoomController.Instance._startButton.SetActive(true);
            }
            return;        
        }

        ResetData();
        foreach (PlayerCardBoxController playerController in playCardControllers)
        {
            playerController.ResetPrefab();
        }

        StartUpdatePlayerList();
	}
	
	public void Hide()
	{
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            return;
        }
        StopUpdatePlayerList();
	}
	
	void StartUpdatePlayerList()
	{
		// The coroutine is started by its string name, so the StopCoroutine call by the same name
		// in StopUpdatePlayerList can stop it.
		StartCoroutine("UpdatePlayerCardList");
	}
	
	void StopUpdatePlayerList()
	{
		StopCoroutine("UpdatePlayerCardList");
	}

    public void ResetData()
	{	
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            return;
        }
        _playerList.Clear();
		
		// Two cards are shown normally, or four when PvP is enabled in deathmarch mode. Cards at
		// an index at or beyond this count are deactivated.
		int maxPlayerNumber = 2;
		if(NetworkManager.Instance.IsPVPEnabled && PvPManager.Instance.PvPGameMode == PvPManager.PVP_GameMode.PVP_DEATHMARCH)
		{
			maxPlayerNumber = 4;			
		}
		
		for(int i = 0; i<playCardControllers.Length; i++)
		{
			if(i < maxPlayerNumber)
			{
				playCardControllers[i].SetupPlayerCard((PhotonPlayer)null);
				if(!playCardControllers[i].gameObject.activeSelf)
				{
					playCardControllers[i].gameObject.SetActive(true);
				}
			}
			else
			{
				if(playCardControllers[i].gameObject.activeSelf)
				{
					playCardControllers[i].gameObject.SetActive(false);
				}	
			}
		}
		
		if(PhotonNetwork.room != null)
		{
            // While seats remain, the room is opened, and it is made visible unless the mode is GC
            // invite. With more than one player in deathmarch, the master client gets the start
            // button and sets _isServer. In every other case the start button is hidden.
            if (PhotonNetwork.room.playerCount < PhotonNetwork.room.maxPlayers)
            {
                PhotonNetwork.room.open = true;
                if (NetworkManager.Instance._multiConnMode != NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
                {
                    PhotonNetwork.room.visible = true;
                }
				
				if(PhotonNetwork.room.playerCount > 1 && PvPManager.Instance.PvPGameMode == PvPManager.PVP_GameMode.PVP_DEATHMARCH)
				{
					if(NetworkManager.IsMasterClient)
                    {
						RoomController.Instance._startButton.SetActive(true);
						NetworkManager.Instance._isServer = true;
					}
				}
                else
                {
                    RoomController.Instance._startButton.SetActive(false);
                }
            }
            else
            {
                // A full room is closed and, outside GC invite mode, hidden. The start button is
                // shown only if _isServer was already set.
                PhotonNetwork.room.open = false;
                if (NetworkManager.Instance._multiConnMode != NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
                {
                    PhotonNetwork.room.visible = false;
                }

                if (NetworkManager.Instance._isServer)
                {
                    RoomController.Instance._startButton.SetActive(true);
                }
            }
        }
	}

    public int CompareIndices(PhotonPlayer p1, PhotonPlayer p2)
    {
		// Sorts players by ascending Photon ID. For example, IDs 3 and 1 give 2, so the player
		// with ID 1 comes first.
		return p1.ID - p2.ID;
    }

    public IEnumerator UpdatePlayerCardList()
	{
		while(true)
		{
			PhotonPlayer[] players = PhotonNetwork.playerList;
			// ResetData runs on every pass, so the cards of players who left fall back to the
			// waiting text before the current players are written in.
			ResetData();
			
			for (int i=0; i<players.Length; ++i)
			{	
				_playerList.Add(players[i]);			
			}
			
			if(_playerList.Count > 0)
			{
				_playerList.Sort(CompareIndices);				
			}
			
			
			for (int i=0; i<_playerList.Count; ++i)
			{	
				PhotonPlayer player = _playerList[i];
				if(player.isLocal)
				{
					// NID becomes the local player's position in the ID-sorted list. For example,
					// with IDs 1 and 4, the player with ID 4 gets 1.
					NetworkManager.Instance.NID = i;
				}
				playCardControllers[i].SetupPlayerCard(player);
			}
			
			// Waits one frame, so the refresh repeats every frame until StopUpdatePlayerList runs.
			yield return null;
		}	
	}
	
}
