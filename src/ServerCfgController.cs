/*
 * Lets the player pick a Photon server area from a paged button list and shows which servers are
 * in maintenance. Awake registers the panel in one of two statics by its object name and wires the
 * OK button. Start sizes the arrays from PHOTON_SERVER_ADDRESS and hands FillData to the scroll
 * list, which binds each button and recomputes the spacing. Refresh and Update read the
 * isServerOnLine PlayerPrefs string, where a '1' at a server's index means online. OnSelectServer
 * switches the server address and stores the choice in the profile, and OnOK routes on from there.
 */
using UnityEngine;

public class ServerCfgController : MonoBehaviour {
 
	/// <summary>
	/// These values are passed to SetToggleState as int: ON is 0 and OFF is 1.
	/// </summary>
	public enum TOGGLE_STATE 
	{
		ON = 0,
		OFF ,
	}
	
	public SpriteText _message; 
	public SpriteText _title;	
	private UIStateToggleBtn[] _serverBtn;
	private SpriteText[] _onLineText;
	public UIButton _okButton;
	private UIPageScrollList _serverBtnlist;
	public GameObject _serverBtnPrefab;
	public HandControl handCtrl;
	
	public static ServerCfgController instanceServerPanel;
	public static ServerCfgController instanceOptionPanel;
	
	
	/// <summary>
	/// ServerAreaId is used directly as an index, so the button for that area must already have
	/// been filled.
	/// </summary>
	public string CurrentServerText
	{
        get
        {
		    int pCurrentServerAreaId = GameManager.Instance.PlayerProfile.ServerAreaId;
		    return _serverBtn[pCurrentServerAreaId].Text;
	    }
    }
	
	void Awake()
	{
		// Only objects named ServerPanel or Panel2 register; any other name leaves both statics
		// unchanged.
		if(this.gameObject.name == "ServerPanel")
		{
			instanceServerPanel = this;
		}
		else if(this.gameObject.name == "Panel2")
		{
			instanceOptionPanel = this;
		}
		
		_serverBtnlist = this.gameObject.GetComponentInChildren<UIPageScrollList>();	
		
		if(_okButton != null)
		{	
			_okButton.Text = LanguageTextManager.GetString("IDS_BUTTON_OK");
			_okButton.scriptWithMethodToInvoke = this;
			_okButton.methodToInvoke = "OnOK";
			
			ButtonLink button = _okButton.GetComponent<ButtonLink>(); 
			// handCtrl must be assigned whenever _okButton is, and the OK button needs a
			// ButtonLink component.
			handCtrl._listBtnDown = button;
			button._upToItem = true;
		}
		
		_title.Text = LanguageTextManager.GetString("IDS_SERVER_SELECT");
		_message.Text = LanguageTextManager.GetString("IDS_SERVER_SELECT_TIPS");	
		
	}
	
	void Start()
	{
		int serverNum = GameManager.Instance.LateGameConst.PHOTON_SERVER_ADDRESS.Length;
		// One slot per configured address. FillData fills each slot as its list item arrives, so
		// earlier slots can still be null.
		_serverBtn = new UIStateToggleBtn[serverNum];
		_onLineText = new SpriteText[serverNum];
		_serverBtnlist.Init(serverNum , _serverBtnPrefab);
		_serverBtnlist.EventFillData = FillData;
        _serverBtnlist.EventFreeData = FreeData;
	}

	public void FillData (IUIListObject listObj,int index)
	{
		GameObject pGOBtn = ((IUIObject)listObj).gameObject;
		_serverBtn[index] = pGOBtn.GetComponentInChildren<UIStateToggleBtn>();
		SpriteText[] listTxts = pGOBtn.GetComponentsInChildren<SpriteText>();
		foreach(SpriteText txt in listTxts)
		{
			if(txt.gameObject.name == "onLine")
			{
				_onLineText[index] = txt;
			}
		}
		
		float btnWidth = 0.0f;
		// The spacing spreads the widest filled button evenly. Example: a viewable width of 650
		// leaves 600; three buttons 150 wide use 450, and the remaining 150 split over 2 gaps
		// gives 75 each.
		float serverBtnlistWidth = _serverBtnlist.viewableArea.x - 50.0f;		
		for (int i=0 ; i < _serverBtn.Length ; i++)
		{
			if (_serverBtn[i] == null)
				continue;
			btnWidth = (_serverBtn[i].width > btnWidth? _serverBtn[i].width:btnWidth);			
		}
		
		// A single button has no gap, so the spacing is left alone.
		if(_serverBtn.Length > 1)
		{
			_serverBtnlist.itemSpacing = (serverBtnlistWidth - _serverBtn.Length*btnWidth) / (_serverBtn.Length - 1);
			_serverBtnlist.SetupCameraAndSizes();
		}
		
		// PHOTON_SERVER_NAME_IDS must line up index for index with PHOTON_SERVER_ADDRESS.
		string pServerNameID = GameManager.Instance.LateGameConst.PHOTON_SERVER_NAME_IDS[index];
		_serverBtn[index].Text = LanguageTextManager.GetString(pServerNameID);		
		_serverBtn[index].AddInputDelegate(OnSelectServer);
	}
	
	public void FreeData (IUIListObject listObj,int index)
	{
		
	}
	
	void OnDestroy()
	{	
		_serverBtnlist = null;
		_serverBtn = null;
	}
	
	public void Refresh()
	{
		// Returns until Start has run and the first slot has been filled.
		if(_serverBtn == null || _serverBtn.Length == 0)
		{
			return;
		}
		if(_serverBtn[0] == null)
		{
			return;
		}
		float btnWidth = 0.0f;
		float serverBtnlistWidth = _serverBtnlist.viewableArea.x - 50.0f;
		
		string str101 = string.Empty;
		
		if(PlayerPrefs.HasKey("isServerOnLine"))
		{		
			str101 = PlayerPrefs.GetString("isServerOnLine");
		}
		
		for (int i = 0 ; i < _serverBtn.Length ; i++)
		{
			_serverBtn[i].SetToggleState((int)TOGGLE_STATE.OFF);		
			// Here btnWidth ends up as the last button's width, whereas FillData uses the widest
			// button.
			btnWidth = _serverBtn[i].width;
			
			if(!string.IsNullOrEmpty(str101))
			{
				// Example: "110" marks servers 0 and 1 as online and server 2 as in maintenance.
				_onLineText[i].Text = (str101[i] == '1' ? string.Empty : LanguageTextManager.GetString("IDS_SERVER_IN_MAINTENANCE"));
			}
			else
			{
				_onLineText[i].Text = string.Empty;
			}
						
			
			if(_serverBtn.Length > 1)
			{
				_serverBtnlist.itemSpacing = (serverBtnlistWidth - _serverBtn.Length*btnWidth) / (_serverBtn.Length - 1);
			}
		}
		
		// On a first visit server 0 is selected. A stored area at or beyond the button count also
		// falls back to 0 and rewrites the profile.
		if(!GameManager.Instance.PlayerProfile.ServerAreaHaveSelected)
		{
			// default value is Server_01
			_serverBtn[0].SetToggleState((int)TOGGLE_STATE.ON);
			GameManager.Instance.PlayerProfile.ServerAreaId = (int)0;
		}
		else
		{
			int serverIndex = GameManager.Instance.PlayerProfile.ServerAreaId;
			if(serverIndex < _serverBtn.Length)
			{
				_serverBtn[serverIndex].SetToggleState((int)TOGGLE_STATE.ON);
			}
			else // robust
			{
				_serverBtn[0].SetToggleState((int)TOGGLE_STATE.ON);
				GameManager.Instance.PlayerProfile.ServerAreaId = (int)0;	
			}
		}
    }
	
	public void Hide()
	{
	}
	
	void OnOK()
	{ 
        // The selection is marked as made even if the player never tapped a server.
        GameManager.Instance.PlayerProfile.ServerAreaHaveSelected = true;

        //OnLine
        if(!string.IsNullOrEmpty(_onLineText[GameManager.Instance.PlayerProfile.ServerAreaId].Text))
        {
            HomeUIController.Instance.GoToHome();
            return;
        }

        if(NetworkManager.Instance.IsPVPEnabled)
		{	
			if(PvPManager.Instance.IsPractice)
			{
				HomeUIController.Instance.GotoPVPLobbyPractice(true);
			}
			else
			{
				HomeUIController.Instance.gotoPvPLobby();
			}
			return;
		}
		
		// Pure Photon mode connects to the cloud server at the address last set by OnSelectServer.
		// Any other mode goes to room creation through GameCenterLobbyController.
		if(NetworkManager.Instance._multiConnMode ==  NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE)
		{	
			NetworkManager.Instance.ConnectToPhotonCloudServer();
		}
		else
		{
			GameCenterLobbyController.Instance.DoToCreateGCRoom();
		}
	}
	
	void Update()
	{
		// Repeats the maintenance labelling every frame, so a changed isServerOnLine value shows
		// without reopening the panel. Slots that are not yet filled are skipped.
		if(_serverBtn != null)
		{
			string str101 = string.Empty;
			if(PlayerPrefs.HasKey("isServerOnLine"))
			{
				str101 = PlayerPrefs.GetString("isServerOnLine");
			}
			
			for (int i = 0 ; i < _serverBtn.Length ; i++)
			{	
				if(_serverBtn[i] == null)
					continue;
				
				if(!string.IsNullOrEmpty(str101))
				{
					_onLineText[i].Text = (str101[i] == '1' ? string.Empty : LanguageTextManager.GetString("IDS_SERVER_IN_MAINTENANCE"));
				}
				else
				{
					_onLineText[i].Text = string.Empty;
				}
			}
		}
	}
	
	
	void GoToCreateRoom()
	{
		Hide();
		RoomController.Instance.Clear();
	}   
	
	public void OnSelectServer(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{			
			UIStateToggleBtn targetBtn = (UIStateToggleBtn)ptr.targetObj;
			// Every button is set to OFF, and the tapped one is turned ON again at the end, so
			// only the tapped button ends up selected.
			targetBtn.SetToggleState((int)TOGGLE_STATE.OFF);
			
			for (int i = 0 ; i < _serverBtn.Length; i++)
			{
				if(_serverBtn[i] != targetBtn)
				{
					_serverBtn[i].SetToggleState((int)TOGGLE_STATE.OFF);
				}
				else
				{   
					// set the player profile here
					SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
					
					// Index i picks both the address and the stored ServerAreaId, so the button
					// order must match PHOTON_SERVER_ADDRESS.
					PhotonNetwork.PhotonServerSettings.ServerAddress = GameManager.Instance.LateGameConst.PHOTON_SERVER_ADDRESS[i];
					if(ConsoleManager.Instance)
					{
						ConsoleManager.Instance.OutputToConsole("Switch ServerAddress to [" + PhotonNetwork.PhotonServerSettings.ServerAddress + "]", EW_OUTPUT_TYPE.NETWORK);
					}
					
					GameManager.Instance.PlayerProfile.ServerAreaId = i;
					GameManager.Instance.PlayerProfile.ServerAreaHaveSelected = true;
					targetBtn.SetToggleState((int)TOGGLE_STATE.ON);
				}
			}
		}
	}   
}
