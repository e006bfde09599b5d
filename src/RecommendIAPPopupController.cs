/*
 * Fills and shows a two-offer purchase popup. Setup writes each RecommendIAPItem's name, counts,
 * price and buy callback into the left or right column, moves its icon under that column's anchor,
 * and starts the IAP flow with IntentionManager. Show saves the current pad control and hands
 * input to this popup; Hide restores that control, clears the combat recommended-popup flag and
 * dismisses the panel. The close button, wired in Start, ends the IAP flow before hiding.
 */
using UnityEngine;


/// <summary>
/// Data for one offer column; _buttonConfig supplies both the buy callback and the price text shown
/// beside the button.
/// </summary>
public class RecommendIAPItem
{
    public string _displayName;
    public ButtonConfig _buttonConfig;
    public GameObject _itemIcon;
    public string _itemCount;
    public string _freeItemCount;
}

public class RecommendIAPPopupController : MonoBehaviour
{
    public UIPanel _panel;

    public UIButton _closeButton;

    public SpriteText _leftItemName;
    public Transform _leftItemIconAnchor;
    public SpriteText _leftItemCount;
    public SpriteText _leftFreeItemCount;
    public UIButton _leftButton;
    public SpriteText _leftPriceText;

    public SpriteText _rightItemName;
    public Transform _rightItemIconAnchor;
    public SpriteText _rightItemCount;
    public SpriteText _rightFreeItemCount;
    public UIButton _rightButton;
    public SpriteText _rightPriceText;

    public HandControl _handControl;
    private HandControl _saveControl;

    public SpriteText _tipMessage;

    private static RecommendIAPPopupController _instance = null;

    public static RecommendIAPPopupController Instance
    {
        get
        {
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(RecommendIAPPopupController)) as RecommendIAPPopupController;
            }

            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Both items, their button configs and their icons must be non-null. Each icon object is
    /// reparented into the popup and renamed "icon", so the next Setup finds and destroys it before
    /// placing the new one.
    /// </summary>
    public void Setup(RecommendIAPItem itemLeft, RecommendIAPItem itemRight, string tipMessage)
    {
        _leftItemName.Text = itemLeft._displayName;

        _leftItemCount.Text = itemLeft._itemCount;
        _leftFreeItemCount.Text = itemLeft._freeItemCount;

        _leftButton.scriptWithMethodToInvoke = itemLeft._buttonConfig.script;
        _leftButton.methodToInvoke = itemLeft._buttonConfig._method;
        _leftButton.Text = LanguageTextManager.GetString("IDS_BUTTON_BUY");
        _leftPriceText.Text = itemLeft._buttonConfig._text;

        Transform leftIconTransform = _leftItemIconAnchor.Find("icon");
        if (null != leftIconTransform)
        {
            Destroy(leftIconTransform.gameObject);
        }

        itemLeft._itemIcon.name = "icon";
        itemLeft._itemIcon.transform.parent = _leftItemIconAnchor;
        itemLeft._itemIcon.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);

        _rightItemName.Text = itemRight._displayName;

        _rightItemCount.Text = itemRight._itemCount;
        _rightFreeItemCount.Text = itemRight._freeItemCount;

        _rightButton.scriptWithMethodToInvoke = itemRight._buttonConfig.script;
        _rightButton.methodToInvoke = itemRight._buttonConfig._method;
        _rightButton.Text = LanguageTextManager.GetString("IDS_BUTTON_BUY");
        _rightPriceText.Text = itemRight._buttonConfig._text;

        Transform rightIconTransform = _rightItemIconAnchor.Find("icon");
        if (null != rightIconTransform)
        {
            Destroy(rightIconTransform.gameObject);
        }

        itemRight._itemIcon.name = "icon";
        itemRight._itemIcon.transform.parent = _rightItemIconAnchor;
        itemRight._itemIcon.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);

        _tipMessage.Text = tipMessage;

        // Called on every Setup. closeButtonTaped calls endIapFlow, but Hide alone does not.
        IntentionManager.Instance.startIapFlow(true);
    }

    // Use this for initialization
    void Start()
    {
        this._closeButton.scriptWithMethodToInvoke = this;
        this._closeButton.methodToInvoke = "closeButtonTaped";
    }
	
	// Update is called once per frame
	void Update()
    {
	}

    /// <summary>
    /// Must precede Hide, which restores the control saved here. A second Show without a Hide in
    /// between overwrites the saved control with this popup's own hand control.
    /// </summary>
    public void Show()
    {
        _saveControl = IGMPadCtrlManager.Instance.CurPadCtrl;

        if (CombatController.Instance)
        {
            CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.POPUP;
        }

        IGMPadCtrlManager.Instance.CurPadCtrl = _handControl;

        this._panel.BringIn();
    }

    /// <summary>
    /// Reached by name through the close button set up in Start.
    /// </summary>
    void closeButtonTaped()
    {
        IntentionManager.Instance.endIapFlow();

        this.Hide();
    }

    public void Hide()
    {
        if (CombatController.Instance)
        {
            CombatController.Instance.isShowingRecommendedIAPPopUp = false;
        }

        if (CombatController.Instance)
        {
            CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.POPUP;
        }

        IGMPadCtrlManager.Instance.CurPadCtrl = _saveControl;

        this._panel.Dismiss();
    }
}
