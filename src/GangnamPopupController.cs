/*
 * Popup that describes one store item and, when OK is tapped, takes the player to that item in the
 * store. Show hides the ads, opens the panel and records in the player profile that the popup was
 * shown. OnOkButtonTapped clears the HomeUIController flag, shows the Amazon ad again on Amazon
 * builds, closes the panel and navigates.
 */
using UnityEngine;

public class GangnamPopupController : MonoBehaviour {

	public UIPanel _panel;
    public UIButton _okButton;
    public SpriteText _descText;


    #region Instance
    private static GangnamPopupController _instance = null;
    public static GangnamPopupController Instance
    {
        get { return _instance; }
        
    }

    private void OnDestroy()
    {
        _instance = null;
    }
    #endregion

    void Awake()
    {
        _instance = this;
    }
        
	// Use this for initialization
	void Start () 
	{
        _okButton.scriptWithMethodToInvoke = this;
        _okButton.methodToInvoke = "OnOkButtonTapped";

        _okButton.Text = LanguageTextManager.GetString("IDS_BUTTON_OK");
        _descText.Text = LanguageTextManager.GetString("IDS_JIANGNAN_STYLE_DESCRIPTION");

	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Show()
    {
        HomeUIController.Instance.GangnumIsShown = true;
        AAds.Custom.HideAll();
		// Only Amazon builds hide the Amazon ad, and OnOkButtonTapped shows it again under the
		// same check.
		if (AJavaTools.Properties.GetBuildType () == "amazon")
		{
			AAds.Amazon.Hide ();
		}
        _panel.BringIn();
        GameManager.Instance.PlayerProfile.HavePopupGuangnum = true;
    }

    public void Hide()
    {
        _panel.Dismiss();
    }

    public void OnOkButtonTapped()
    {
        HomeUIController.Instance.GangnumIsShown = false;
        if (GWalletHelper.IsDeviceSupported())
        {
        }

		if (AJavaTools.Properties.GetBuildType () == "amazon")
		{
			AAds.Amazon.Show((int) (Screen.width / 1.7), 0, 81);
		}

        Hide();
        HomeUIController.Instance.DoGoToStore();
        StoreUIController.Instance.GoToGangnamItem();
    }
}
