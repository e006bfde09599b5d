/*
 * Drives the lobby panel for matches made through the ASocial play services. Instance builds the
 * panel on first use from a Resources prefab, adds it to HomeUIController's panel manager and
 * caches its component, and OnDestroy clears the cache so that the next access builds a new panel.
 * createRoom and InviteFriends reset the network manager, set the _isAutoMatchMode flag to true or
 * false and go to stage selection. LobbyController.HandleMatching later reads that flag to decide
 * between creating a room and inviting friends.
 */
using UnityEngine;
using Zenmetor.Plugins.ASocial;

public class VALMELORLobbyController : MonoBehaviour {
	private static VALMELORLobbyController _instance = null;
	public static VALMELORLobbyController Instance { 
		get {
			// Only a plain null test is used, so a new panel is created whenever nothing is
			// cached; the component is looked up by its type name string.
			if(_instance == null)
			{
   				GameObject panel_obj = (GameObject)Instantiate(Resources.Load("VALMELORLobbyPanel"));
				HomeUIController.Instance._panelManager.AddChild(panel_obj);
				_instance = panel_obj.GetComponent("VALMELORLobbyController") as VALMELORLobbyController;
			}
			return _instance; 
		}
	}
	
    private void Awake()
    {

    }
	
    private void OnDestroy()
    {
		Logger.log(LOG_TYPE.Normal, "PSGLobby OnDestroy()");
		_instance = null;
    }
	
	public SpriteText _title = null;
    public SpriteText _autoMatchButtonText = null;
    public UIButton _inviteFriendsButton = null;
    public UIButton _viewInvitesButton = null;
    public UIButton _createRoomButton = null;
	
	/// <summary>
	/// Activates the cached instance's object rather than this one, and wires only the
	/// invite-friends callback; the other buttons get text only.
	/// </summary>
	public void Show()
	{
		_instance.gameObject.SetActive(true);
		
		_title.Text = LanguageTextManager.GetString("IDS_LOBBY");

	    _autoMatchButtonText.Text = LanguageTextManager.GetString("IDS_QUICK_JOIN");

        _inviteFriendsButton.Text = LanguageTextManager.GetString("IDS_INVITES_FRIEND");
        _inviteFriendsButton.methodToInvoke = "InviteFriends";
        _inviteFriendsButton.scriptWithMethodToInvoke = this;
		
        _viewInvitesButton.Text = LanguageTextManager.GetString("IDS_VIEW_INVITES");
		
		_createRoomButton.Text = LanguageTextManager.GetString("IDS_MASSAGE_CREATING_ROOM_ANDROID");	

        HandControl handCtrl = base.GetComponentInChildren<HandControl>();
        if (handCtrl && IGMPadCtrlManager.Instance)
        {
            IGMPadCtrlManager.Instance.CurPadCtrl = handCtrl;
        }
	}
	
	public void BackToMainMenu()
	{
		// Clears the four panel flags before going home.
		HomeUIController.Instance.isShowingTowerSelect = false;
		HomeUIController.Instance.isShowingStageSelect = false;
		HomeUIController.Instance.isShowingMultiplayerRoom = false;
		HomeUIController.Instance.isShowingMultiplayLobby = false;
		
		HomeUIController.Instance.GoToHome();
	}
	
	/// <summary>
	/// When the player is not signed in, a tap only starts sign-in, and a later tap starts
	/// auto-matching.
	/// </summary>
	private void AutoMatch()
	{
		Debug.Log("AutoMatch");
		if(!PlayGameServices.IsSignedIn)
		{
			PlayGameServices.SignIn();
		}
		else
		{
			VALMELORNetworkManager.Instance.AutoMatch();
		}
	}
	
	private void createRoom()
	{
		Debug.Log("createRoom");
		// Reset comes before the flag is set, so the value set here is the one left in place.
		VALMELORNetworkManager.Instance.Reset();
		VALMELORNetworkManager.Instance._isAutoMatchMode = true;
		GoToCreateRoom();
	}
	
	private void InviteFriends()
	{
		Debug.Log("InviteFriends");
		VALMELORNetworkManager.Instance.Reset();
		VALMELORNetworkManager.Instance._isAutoMatchMode = false;
		GoToCreateRoom();
	}
	
	private void ViewInvites()
	{
		Debug.Log("ViewInvites");
		
		PlayGameServices.ViewInvites();
	}
	
	public void GoToCreateRoom()
	{
		RoomController.Instance.Clear();
		HomeUIController.Instance.GoToStageSelect();
	}
}
