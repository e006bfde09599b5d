/*
 * Keeps one tower's select button pinned over a world-space anchor and fills it with that tower's
 * name, lock state and requirement text. RefreshLockStats runs from Start and can be called again
 * later. It enables or disables the button and stores the tower id in the button's Data.
 * OnButtonTapped reads that Data back, so a tap on a locked button does nothing. Show sets
 * visibility and, in networked play, starts or stops a coroutine that polls Photon lobby counts
 * once a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places itself over a world-space anchor each frame and shows one tower's name, lock state,
/// unlock requirement and, outside solo and VALMELOR play, the players online in its lobbies.
/// </summary>
public class TowerSelectButtonController : MonoBehaviour {

    public UIButton _selectButton;
    public string _towerId;
    public Transform _anchor;
    public SpriteText _towerName;
    public SpriteText _towerUnlockRequirementText;

    public PackedSprite _lockIcon;

    public bool _isDungeon;
    public Camera _mainCamera;
    Camera _uiCamera;
	Transform _transform;

	// players online in lobby
	public SpriteText _playersOnlineText;
	Dictionary<string, int> _lobbyPlayerOnlineDic;
	int _playerOnlineTotalCountInTower;

    /// <summary>
    /// Set by RefreshLockStats and read by Show and LateUpdate; its default of false means a Show
    /// before the first refresh treats the tower as unlocked.
    /// </summary>
    bool _locked;
	
	// Use this for initialization
	void Awake () {
        _transform = transform;
        _uiCamera = UIManager.mainCamera;

		_lobbyPlayerOnlineDic = new Dictionary<string,int>();
	}

	void OnDestroy()
	{
		StopCoroutine("UpdatePlayerCountInLobbies");

		_lobbyPlayerOnlineDic.Clear();
		_lobbyPlayerOnlineDic = null;
	}

    public void RefreshLockStats()
    {
        TowerData data = GameManager.Instance.GetTowerData(_towerId);

        // An unlocked tower gets its id as the button's Data, which OnButtonTapped needs in order
        // to act; a recommended level of zero leaves the requirement text empty.
        if (GameManager.Instance.PlayerProfile.IsTowerUnLocked(_towerId))
        {
            _selectButton.controlIsEnabled = true;
            _selectButton.AddInputDelegate(this.OnButtonTapped);     
            _selectButton.Data = _towerId;            
            
            _locked = false;
            if (data._recommendLevel == 0)
            {
                _towerUnlockRequirementText.Text = string.Empty;
            }
            else
            {
                _towerUnlockRequirementText.Text = string.Format(LanguageTextManager.GetString("IDS_RECOMMENDED_LEVEL"), data._recommendLevel);
            }
        }
        else
        {
            // Locked dungeons format their requirement text with the unlock level, other towers
            // with the name of data.preTowerId; clearing Data makes any later tap a no-op.
            if (_isDungeon)
            {
                string rawDesc = LanguageTextManager.GetString(data.unlockDescStringId);
                _towerUnlockRequirementText.Text = string.Format(rawDesc, data._unlockLevel);
            }
            else
            {
                string rawDesc = LanguageTextManager.GetString(data.unlockDescStringId);
                string preTowerName = GameManager.Instance.GetTowerName(data.preTowerId);
                _towerUnlockRequirementText.Text = string.Format(rawDesc, preTowerName);
            }
            _locked = true;
            _selectButton.Data = null;
            _selectButton.controlIsEnabled = false;            
        }

        _towerName.Text = GameManager.Instance.GetTowerName(_towerId);
    }

    void Start()
    {
        if (GameManager.Instance != null) {
            RefreshLockStats();
        }
    }

    public void Show(bool show)
    {
        if (show)
        {
            _towerUnlockRequirementText.Hide (false);
            _towerName.Hide(false);
            _selectButton.Hide(false);            
            // A locked tower stays visible but cannot be tapped, and the lock icon shows only
            // while locked.
            _selectButton.controlIsEnabled = !_locked;

            _lockIcon.Hide(!_locked);
       
        } else
        {
            _towerUnlockRequirementText.Hide (true);
            _towerName.Hide(true);
            _selectButton.Hide(true);
            _lockIcon.Hide(true);
            _selectButton.controlIsEnabled = false;
        }

		// Player counts come from Photon lobbies, so they are hidden in solo play and when VALMELOR
		// networking is used.
		if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay
			|| VALMELORNetworkManager.UsingVALMELOR)
        {
            _playersOnlineText.Hide (true);
			
        } else
        {
			// In networked modes the requirement text is hidden even when show is true, and the
			// players-online text takes its place.
			_towerUnlockRequirementText.Hide(true);
            _playersOnlineText.Hide (false);

            // retrieve the player count in each towers
			
			if (show)
			{
				StartCoroutine("UpdatePlayerCountInLobbies");
			}
			else
			{
				StopCoroutine("UpdatePlayerCountInLobbies");
			}
        }
    }

	void OnEventDisconnectFromServer()
	{
		StopCoroutine("UpdatePlayerCountInLobbies");
	}

    /// <summary>
    /// Looks up the tower's match-making data once, then each second adds the users in the lobby
    /// named after _towerId to those in each lobby listed in that data. Example: lobbies {tower: 3,
    /// extra: 4} with "extra" listed gives 7. Lobbies missing from the dictionary add nothing, and
    /// a null PhotonNetwork.Lobbies shows 0.
    /// </summary>
    IEnumerator UpdatePlayerCountInLobbies()
    {
		EW2.MatchMakingData matchMakingData = GameManager.Instance.GetMatchMakingData(_towerId);

        while (true)
        {
			_playerOnlineTotalCountInTower = 0;
			
			if (PhotonNetwork.Lobbies != null)
			{
				_lobbyPlayerOnlineDic.Clear();
				foreach (var lobbyInfo in PhotonNetwork.Lobbies)
				{
					_lobbyPlayerOnlineDic[lobbyInfo.Name] = lobbyInfo.UserCount;
				}
							
				if (_lobbyPlayerOnlineDic.ContainsKey(_towerId))
				{
					_playerOnlineTotalCountInTower = _lobbyPlayerOnlineDic[_towerId];
				}
				
				if (matchMakingData != null)
				{
					foreach (var lobbyInfo in matchMakingData._lobbyInfo)
					{
						if (_lobbyPlayerOnlineDic.ContainsKey(lobbyInfo._lobbyID))
						{
							_playerOnlineTotalCountInTower += _lobbyPlayerOnlineDic[lobbyInfo._lobbyID];
						}
                    }
                }
            }

            _playersOnlineText.Text = string.Format(LanguageTextManager.GetString("IDS_PLAYERS_ONLINE"), _playerOnlineTotalCountInTower);

            yield return new WaitForSeconds(1);
        }
    }

    void LateUpdate()
    {
        if (_mainCamera != null && _uiCamera != null && _anchor != null)
        {
            // Projects the anchor through the main camera into viewport space, then back out
            // through the UI camera at a fixed depth of 200, so the button sits over the anchor on
            // screen; the control's own z is kept.
            Vector3 topLeftCornerInViewPort = _mainCamera.WorldToViewportPoint(_anchor.position);
            topLeftCornerInViewPort.z = 200;
            Vector3 cornerWorld = _uiCamera.ViewportToWorldPoint(topLeftCornerInViewPort);
            _transform.position = new Vector3(cornerWorld.x, cornerWorld.y, _transform.position.z);
            
            if (!_locked)
            {
                // prevent display update issue when splitscreen mode is on 
                _selectButton.SetSize(_selectButton.width, _selectButton.height);
            }
        }
    }

    /* Select tower */
    public void OnButtonTapped(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            // Data holds the tower id only when RefreshLockStats found the tower unlocked, so the
            // null check ignores taps on locked towers.
            string selectedTowerId = (string)ptr.targetObj.Data;

            if (selectedTowerId != null && GameManager.Instance != null)
            {   
                // The selection is stored before the server time check, so it stays set even when
                // the time error popup is shown and navigation is skipped.
                GameManager.Instance.SelectedTowerId = selectedTowerId;

                // Boss Rush is disabled while time is in-valid.
                bool serverTimeError = false;
                if (selectedTowerId == "dungeon_05" 
                    || selectedTowerId == "dungeon_05_h") {
                    if (!GameManager.Instance.IsServerTimeValid()) {
                        GameManager.Instance.requestServerTime();
                        PopupManager.Instance.showMessClosePopup(LanguageTextManager.GetString("IDS_GET_SERVER_TIME_ERROR"));
                        serverTimeError = true;
                    }
                }

                if (!serverTimeError)
                {
                    if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay)
                    {
                        HomeUIController.Instance.GoToLevelSelect();
                    } else
                    {
						HomeUIController.Instance.OnShowLobbyUI();
                    }
                }

				// Outside split screen and multiplayer mode, two dungeon ids trigger a named
				// placement call; this block runs whether or not the time check failed.
				if (! AirPlayManager.Instance.SplitScreenEnabled)
				{
					if (GameManager.Instance.SelectedGameMode != GameManager.GameMode.Multiplay)
					{
						if (selectedTowerId == "dungeon_04")
						{
							PluginManager.Instance.ShowPlayHaven("dragon_lair_launch");
						}
                        if (selectedTowerId == "dungeon_05")
						{
							PluginManager.Instance.ShowPlayHaven("boss_rush_launch");
						}
					}
				}
            }
        }
    }
}
