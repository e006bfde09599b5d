/*
 * Shows a modal popup announcing a newly unlocked title. Show fills in localized texts, wires both
 * buttons from caller configs, swaps the anchored icon for a fresh copy of the current title's
 * prefab and brings the panel in. While the popup is up, it flags the summary screen and sends pad
 * input to the popup's own hand control. Close clears the flag and gives input back to the pad
 * control that Show saved, so Show has to run first.
 */
using UnityEngine;

public class DragonPopupController : MonoBehaviour 
{
    /// <summary>
    /// Assigned in Awake, so Instance is null until a popup has awoken, and the most recently
    /// awoken popup wins.
    /// </summary>
    private static DragonPopupController _instance = null;
    public static DragonPopupController Instance
    {
        get
        {
            return _instance;
        }
    }

    public UIButton _leftButton;
    public UIButton _rightButton;
    public SpriteText _congratulationText;
    public SpriteText _UnlockedText;
    public SpriteText _titleNameText;
    public SpriteText _checkText;
    public HandControl _handControl;
    /// <summary>
    /// The pad control that was active when Show ran; Close puts it back as the current control.
    /// </summary>
    private HandControl _storeControl;
    public Transform _iconAnchor;
    public UIPanel _panel;

    void Awake()
    {
        _instance = this;
    }

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public void Show(ButtonConfig leftButtonConfig, ButtonConfig rightButtonConfig)
    {
        SummaryUIController.Instance.isShowingNewTitleUnlocked = true;
        // This must be captured before the pad control is overwritten a few lines below, or Close
        // would have nothing to return input to.
        _storeControl = IGMPadCtrlManager.Instance.CurPadCtrl;
        if (CombatController.Instance)
        {
            CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.POPUP;
        }
        IGMPadCtrlManager.Instance.CurPadCtrl = _handControl;

        _congratulationText.Text = LanguageTextManager.GetString("IDS_RENOWN_UNLOCK_TITLE");
        _checkText.Text = LanguageTextManager.GetString("IDS_RENOWN_UNLOCK_DESCRIPTION");

        _leftButton.scriptWithMethodToInvoke = leftButtonConfig.script;
        _leftButton.methodToInvoke = leftButtonConfig._method;
        _leftButton.Text = leftButtonConfig._text;
        _rightButton.scriptWithMethodToInvoke = rightButtonConfig.script;
        _rightButton.methodToInvoke = rightButtonConfig._method;
        _rightButton.Text = rightButtonConfig._text;

        DragonTitleData curData = GameManager.Instance.GetCurrentTitleData();
        _titleNameText.Text = LanguageTextManager.GetString(curData._name);
        // Removes the icon left by an earlier Show so that repeated calls do not stack icons; the
        // new copy also gets the name "icon" so the next call can find it.
        Transform iconTransform = _iconAnchor.Find("icon");
        if (null != iconTransform)
        {
            Object.Destroy(iconTransform.gameObject);
        }

        GameObject temp = Object.Instantiate(curData.PicPrefab) as GameObject;
        temp.name = "icon";
        temp.transform.parent = _iconAnchor;
        temp.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
        

        _panel.BringIn();
    }

    public void Close()
    {
        SummaryUIController.Instance.isShowingNewTitleUnlocked = false;
        if (CombatController.Instance)
        {
            CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.POPUP;
        }

        IGMPadCtrlManager.Instance.CurPadCtrl = _storeControl;
        _panel.Dismiss();
    }
}
