/*
 * Fills one player's card in a room screen with a name, a level label and, for participants, a
 * title icon, from either a participant's property table or a Photon player's custom properties.
 * Start and ResetPrefab put the card back to a blank state by switching off the photo and
 * name-picture objects and calling Hide(false) on the name text. ResetPrefab also clears
 * _initialized, so SetGCProfilePhotoAndName can run again. Both SetupPlayerCard overloads walk the
 * property keys, keep only those that match the Level or Title enum names, and format the level
 * through the IDS_LEVEL string.
 */
using UnityEngine;
using System.Collections;
using Zenmetor.Plugins.ASocial;

public class PlayerCardBoxController : MonoBehaviour {

	public SpriteText _NIDText;
	public SpriteText _playerName;	
	public SpriteText _playerLevel;
	public GameObject _playerProfilePhoto;
	public GameObject _playerNamePic;
	public Transform _titleIconAnchor;
    public GCUI _gcName;
    /// <summary>
    /// Makes SetGCProfilePhotoAndName load only once; ResetPrefab and OnDestroy clear it.
    /// </summary>
    private bool _initialized;
	
	// Use this for initialization
	void Start () 
	{
		//By default , we need to hide player profileGameObject.
		if (_playerProfilePhoto != null) {
			_playerProfilePhoto.SetActive(false);
		}
		
		_playerName.Hide(false);
		
		if (_playerProfilePhoto != null) {
			_playerProfilePhoto.SetActive(false);
		}
		
		if (_playerNamePic != null) {
			_playerNamePic.SetActive(false);
		}
	}
    private void OnDestroy() {
        _initialized = false;
    }
    
    // Update is called once per frame
    void Update () 
	{
	}
	
	public void ResetPrefab()
	{
        _initialized = false;
        _playerName.Hide(false);
		
		if (_playerProfilePhoto != null) {
			_playerProfilePhoto.SetActive(false);
		}
		
		if (_playerNamePic != null) {
			_playerNamePic.SetActive(false);
		}
	}
	
	/// <summary>
	/// A null or empty ParticipantID leaves the card untouched. When the ID equals
	/// PlayGameServices.ParticipantID, the local PlayerInfo table is used; otherwise the table is
	/// looked up by ID in ParticipantsInfo.
	/// </summary>
	public void SetupPlayerCard (PlayGameServices.Participant participant)
    {
        if (!string.IsNullOrEmpty(participant.ParticipantID))
        {						
            Logger.log(LOG_TYPE.Normal,"*** SetupPlayerCard() for Player with Display Name = " + participant.DisplayName);
            _playerName.Text = participant.DisplayName;
            NetworkManager.PlayerCustomPropertiesType playerCustomPropertiesType = NetworkManager.PlayerCustomPropertiesType.INVALID;

            Hashtable customProperties = null;
            if (participant.ParticipantID == PlayGameServices.ParticipantID)
            {
                customProperties = VALMELORNetworkManager.Instance.PlayerInfo;
            }
            else
            {
                // The cast throws if the stored entry is not a Hashtable. A missing ID gives null,
                // and the foreach below then throws.
                customProperties = (Hashtable)VALMELORNetworkManager.Instance.ParticipantsInfo[participant.ParticipantID];
            }
            // The property type is matched afresh for each key, and a key that is neither Level
            // nor Title is skipped.
            foreach (string pKey in customProperties.Keys)
            {
                playerCustomPropertiesType = NetworkManager.PlayerCustomPropertiesType.INVALID;
                if (pKey == NetworkManager.PlayerCustomPropertiesType.Level.ToString())
                {
                    playerCustomPropertiesType = NetworkManager.PlayerCustomPropertiesType.Level;
                }
                else if (pKey == NetworkManager.PlayerCustomPropertiesType.Title.ToString())
                {
                    playerCustomPropertiesType = NetworkManager.PlayerCustomPropertiesType.Title;
                }
                if (playerCustomPropertiesType == NetworkManager.PlayerCustomPropertiesType.INVALID)
                {
                    continue;
                }
                // Level and Title values are cast to string, so a non-string value throws here.
                string val = (string)customProperties[pKey];
                switch (playerCustomPropertiesType)
                {
                    case NetworkManager.PlayerCustomPropertiesType.Level:
                        // Example: if IDS_LEVEL resolves to "Lv.{0}" and val is "12", the label
                        // reads "Lv.12".
                        _playerLevel.Text = string.Format(LanguageTextManager.GetString("IDS_LEVEL"), val);
                        break;
                    case NetworkManager.PlayerCustomPropertiesType.Title:
                        // The Title value is used as the key to look up the title data whose
                        // PicPrefab becomes the icon.
                        DragonTitleData itemData = GameManager.Instance.GetDragonTitleData(val);

                        // update the titleIcon
                        if (null != _titleIconAnchor)
                        {
                            // Any earlier child named "icon" is destroyed first so that repeated
                            // calls do not stack icons. Unity destroys it at the end of the frame.
                            // The new object is renamed "icon" so the next call can find it.
                            Transform icon = _titleIconAnchor.Find("icon");
                            if (null != icon)
                            {
                                Destroy(icon.gameObject);
                            }

                            GameObject sprite = Instantiate(itemData.PicPrefab) as GameObject;
                            sprite.name = "icon";
                            sprite.transform.parent = _titleIconAnchor;
                            // The icon is centred on the anchor in x and y and offset by -1 on the
                            // local z axis.
                            sprite.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
                        }
                        break;
                    default:
                        //Shouldn't come here
                        break;
                }

            }
        }
    }
	
	/// <summary>
	/// A null player shows the localized waiting text with an empty level and returns. Otherwise
	/// the name comes from GetPlayerNameFull and the level is cleared, so only a Level property can
	/// fill it again.
	/// </summary>
	public void SetupPlayerCard (PhotonPlayer player)
	{	
		if(player != null)
		{	
			_playerName.Text = NetworkManager.Instance.GetPlayerNameFull(player.name);
            _playerLevel.Text = string.Empty;
        }
        else
		{
			_playerName.Text = LanguageTextManager.GetString("IDS_WAITING");
            _playerLevel.Text = string.Empty;
            return;
		}		
		
		NetworkManager.PlayerCustomPropertiesType playerCustomPropertiesType = NetworkManager.PlayerCustomPropertiesType.INVALID;

        // Same per-key matching as the participant overload; Title is recognised but draws no
        // icon for Photon players.
        foreach(string pKey in player.customProperties.Keys)
        {
            playerCustomPropertiesType = NetworkManager.PlayerCustomPropertiesType.INVALID;
            if (pKey == NetworkManager.PlayerCustomPropertiesType.Level.ToString())
            {
                playerCustomPropertiesType = NetworkManager.PlayerCustomPropertiesType.Level;
            }
            else if (pKey == NetworkManager.PlayerCustomPropertiesType.Title.ToString())
            {
                playerCustomPropertiesType = NetworkManager.PlayerCustomPropertiesType.Title;
            }

            if (playerCustomPropertiesType == NetworkManager.PlayerCustomPropertiesType.INVALID)
            {
                continue;
            }
		    string val = (string)player.customProperties[pKey];
			switch(playerCustomPropertiesType)
			{
	           case NetworkManager.PlayerCustomPropertiesType.Level:
	                _playerLevel.Text = string.Format(LanguageTextManager.GetString("IDS_LEVEL"), val);
            		break;
           		case NetworkManager.PlayerCustomPropertiesType.Title:
                    break;
				default:
					//Shouldn't come here
					break;
			}
		}
	}

    /// <summary>
    /// Runs only on the first call after creation or ResetPrefab. It sets the name to the
    /// IDS_PVP_GC_NAME_ERROR text, then asks _gcName to load the single ID passed in.
    /// </summary>
    public void SetGCProfilePhotoAndName(string playerId, string playerName)
    {
        if (_initialized)
        {
            return;
        }
        _initialized = true;
        // NickName
        _playerName.Text = LanguageTextManager.GetString("IDS_PVP_GC_NAME_ERROR");
        if (_gcName != null)
        {
            _gcName.GCIds = new string[]{playerId};
            _gcName.load(true);
        }
    }
}
