/*
 * Serializable tables that a ScriptableObject asset holds: for each tower id, a list of lobbies
 * with their ids, name key, level ids, a player-level gate and multiplayer condition strings.
 */
using UnityEngine;
using System;

namespace EW2
{
	[System.Serializable]
	public class LobbyInfo
	{
	    public string _lobbyID;
	    public string _lobbyNameIDS;
	    public string[] _levelIdArr;
		public int _GCPlayerLvLimited = 0;//Zenmetor Cash Player Level Limited值为0时可以进入Lobby

		//[levelId,type(0 baseLoby; 1 taunLobby),maxWave,multiplier(float),priority(int)]
		public string[] _multiplayerConditions;
	}
	
	[System.Serializable]
	public class MatchMakingData
	{
		public string _towerId;
		public LobbyInfo[] _lobbyInfo;
	}
	
	public class MatchMakingDataBase : ScriptableObject
	{
    	public MatchMakingData[] _dataTable;
	}
}
