/*
 * Runs the multiplayer room screen and serves as a scene-wide instance that is found on first use.
 * Show turns on the info backdrop and the player list, then sets the room title, level and stage
 * names and the host-wait text, using either the VALMELOR room data or the current Photon room. An
 * unknown level ID sends the player out through BackToLobby. BackToLobby clears the home screen's
 * room flags, leaves the room and picks a lobby by connection mode and PvP setting. StartLevel
 * closes and hides the Photon room before starting play outside the VALMELOR path.
 */
using UnityEngine;
using System.Collections;
using Zenmetor.Plugins.ASocial;
using Zenmetor.Plugins.ASocial.ZenmetorMISC;

public class RoomController : MonoBehaviour {
	
	private static RoomController _instance = null;
	
	public static RoomController Instance
	{
		get
		{
			// The !_instance check uses Unity's object test, so a destroyed instance also triggers
			// a new FindObjectOfType. OnDestroy clears the field as well. The getter returns null
			// if the scene has no RoomController.
			if(_instance == null || !_instance)
			{
				_instance = (RoomController)FindObjectOfType(typeof(RoomController));
			}	
			return _instance;
		}
	}
	
	public PlayerCardListController _playerListController;
	public SpriteText _roomNameText;
	public SpriteText _levelNameText;
	public SpriteText _stageNameText;
	public GameObject _gcRoomNameText;	
	public GameObject _startButton;
	public SpriteText _startButtonText;
	public SpriteText _waitingText;
	
	// the bg sprites and bottom line sprite
	public PackedSprite _infoBG;
	public PackedSprite _infoLine;
	public HandControl handCtrl;
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	// Use this for initialization
	void Start () {
		
		_startButtonText.Text = LanguageTextManager.GetString("IDS_START");
		_waitingText.Text = string.Empty;
	}
	
	public void Clear()
	{
		_roomNameText.Text = string.Empty;
		_levelNameText.Text = string.Empty;
		_stageNameText.Text = string.Empty;
		_waitingText.Text = string.Empty;

		_playerListController.ResetData();
	}
	
	public void Show()
	{
		_infoBG.renderer.enabled = true;
		_infoLine.renderer.enabled = true;

		_playerListController.Show();
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            if (_gcRoomNameText != null)
            {
                _gcRoomNameText.renderer.enabled = false;
            }
            // The title takes the last participant flagged as room creator. If no participant is
            // flagged, the title keeps its earlier text.
            foreach (var p in PlayGameServices.Participants)
            {
                if (p.IsRoomCreator)
                {
                    _roomNameText.Text = string.Format(LanguageTextManager.GetString("IDS_ROOM"), p.DisplayName);
                }
            }
            PlayGameServices.Participant localParticipant = VALMELORNetworkManager.Instance.LocalParticipant;

            if (!localParticipant.IsRoomCreator)
            {
                _waitingText.Text = LanguageTextManager.GetString("IDS_MULTI_WAIT_HOST");
            }

            NetworkManager.RoomCustomPropertiesType pLobbyPropertiesType = NetworkManager.RoomCustomPropertiesType.INVALID;
            
            Hashtable pPropertyTable = VALMELORNetworkManager.Instance.RoomInfo;
            string levelID = string.Empty;
            foreach (string pKey in pPropertyTable.Keys)
            {
                pLobbyPropertiesType = NetworkManager.RoomCustomPropertiesType.INVALID;
                if (pKey == NetworkManager.RoomCustomPropertiesType.LevelID.ToString())
                {
                    pLobbyPropertiesType = NetworkManager.RoomCustomPropertiesType.LevelID;
                }
                // ToString is called on every value, so a null value throws even under a key other
                // than LevelID.
                string val = pPropertyTable[pKey].ToString();
                
                // Only the LevelID key sets levelID.
                switch (pLobbyPropertiesType)
                {
                    case NetworkManager.RoomCustomPropertiesType.LevelID:
                        
                            levelID = val;
                        
                        break;
                }
            }
            
            string pLevelName;
            string pStageTitleName;
            string pStageKey;

            // Without a LevelID key, levelID stays empty and is passed as it is. A false result
            // logs the ID and leaves through BackToLobby.
            bool isLevelIDIsValid = GameManager.Instance.ResolveLevelInfo(levelID, out pLevelName, out pStageTitleName, out pStageKey);
            if (!isLevelIDIsValid)
			{
				//we dont have this levelID
				Logger.logError(LOG_TYPE.Normal,"Dont have that level = " + levelID);
				BackToLobby();
				return;
			}
			_levelNameText.Text = pLevelName;
            _stageNameText.Text = pStageTitleName;

            return;
        }

		RoomInfo room = PhotonNetwork.room;
		// In GC invite mode the title goes to SetGCRoomNameText at scale 0.8. The host's own alias
		// is used for the host, and MatchClientAlias is used for the joining side.
		if(NetworkManager.Instance != null && NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
		{
            if(_gcRoomNameText != null)
            {
                _gcRoomNameText.renderer.enabled = true;
            }
			string nameStr = string.Empty;
			if(NetworkManager.Instance._isGCHost)
			{
				nameStr = string.Format(LanguageTextManager.GetString("IDS_ROOM") ,GameCenterBinding.playerAlias());
				SetGCRoomNameText(nameStr, 0.8f);
			}
			else
			{	
				nameStr = string.Format(LanguageTextManager.GetString("IDS_ROOM") , NetworkManager.Instance.MatchClientAlias);
				SetGCRoomNameText(nameStr, 0.8f);
			}
		}
		else
		{
            if(_gcRoomNameText != null)
            {
                _gcRoomNameText.renderer.enabled = false;
            }
			
			_roomNameText.Text = string.Format(LanguageTextManager.GetString("IDS_ROOM"), NetworkManager.Instance.GetPlayerNameFull(room.name));
		}
		
		string roomLevelID = string.Empty;
		// If no key matches LevelID, roomLevelID stays empty when it reaches ResolveLevelInfo.
		foreach (string pKey in room.customProperties.Keys)
		{
			if (pKey == NetworkManager.RoomCustomPropertiesType.LevelID.ToString())
			{
				roomLevelID = room.customProperties[pKey].ToString();
				break;
			}
		}
		
		string levelName;
		string stageTitleName;
		string stageKey;

		bool isValid = GameManager.Instance.ResolveLevelInfo(roomLevelID, out levelName, out stageTitleName, out stageKey);
		if(!isValid)
		{
			//we dont have this levelID
			Logger.logError(LOG_TYPE.Normal,"Dont have that level = " + roomLevelID);
			BackToLobby();
			return;
		}
		
		// In PvP the level and stage labels keep their earlier text, and the backdrop that was
		// turned on at the top of Show is switched off again.
		if(!NetworkManager.Instance.IsPVPEnabled)
		{
			_levelNameText.Text = levelName;
			_stageNameText.Text = stageTitleName;
		}
		else
		{
			// we do not have levelname and stagename in pvp mode
			_infoBG.renderer.enabled = false;
			_infoLine.renderer.enabled = false;
		}
		
		if(!NetworkManager.IsMasterClient)
		{
			_waitingText.Text = LanguageTextManager.GetString("IDS_MULTI_WAIT_HOST");
		}
		
		// Pad control is handed to this screen's HandControl only on the Photon path, because the
		// VALMELOR path has already returned.
		IGMPadCtrlManager.Instance.CurPadCtrl = handCtrl;
	}
	
	public void Hide()
	{	
		_playerListController.Hide();
	}
	
	public void BackToLobby()
	{
        // These flags are cleared on both paths, so the home UI no longer treats the room, stage
        // or tower screens as showing.
        HomeUIController.Instance.isShowingMultiplayerRoom = false;
        HomeUIController.Instance.isShowingStageSelect = false;
        HomeUIController.Instance.isShowingTowerSelect = false;

        // The VALMELOR path resets its manager and always returns to the plain lobby, skipping the
        // Photon leave, state reset and tracking steps below.
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            VALMELORNetworkManager.Instance.Reset();
            
            PopupManager.Instance.Close();
            HomeUIController.Instance.DoGoToLobby();
            return;
        }

        _playerListController.Hide();
        PopupManager.Instance.Close();

        NetworkManager.Instance.LeaveRoom();
        IntentionManager.Instance.NetState = IntentionManager.NetworkState.none;

        PluginManager.Instance.trackBackRoom();
		
		// Outside GC invite mode the target is DoGoToLobby, or DoGotoPVPLobby with PvP. In invite
		// mode it is DoToGCLobby, or the same PvP lobby with PvP.
		if(NetworkManager.Instance._multiConnMode != NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
		{
			if(!NetworkManager.Instance.IsPVPEnabled)
			{
				HomeUIController.Instance.DoGoToLobby();
			}
			else
			{
				HomeUIController.Instance.DoGotoPVPLobby();
			}
		}
		else
		{
			if(!NetworkManager.Instance.IsPVPEnabled)
			{
				HomeUIController.Instance.DoToGCLobby();
			}
			else
			{
				HomeUIController.Instance.DoGotoPVPLobby();
			}
		}
    }
	
	void StartLevel()
	{	
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            SoundManager.Instance.PlaySoundEffect("ui_button_fight");
            NetworkManager.Instance.StartLevel();
        }
        else
        {
            SoundManager.Instance.PlaySoundEffect("ui_button_fight");
            // Closing and hiding the Photon room before StartLevel stops other players from
            // joining it or seeing it in the lobby once play begins.
            PhotonNetwork.room.open = false;
            PhotonNetwork.room.visible = false;
            NetworkManager.Instance.StartLevel();
        }
	}
	
	public void SetGCRoomNameText(string nickName, float scale)
	{
	}
}
