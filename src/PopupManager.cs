/*
 * Owns a shared general popup and an optional level recommend popup, and spawns floating currency
 * and text pops. Each modal Show method first calls Close and stores the current pad control in
 * _saveControl. It then sets _isSaveControl, marks combat input as showing a popup, and hands the
 * pad to the popup's hand control before bringing the panel in. Close undoes this: it restores the
 * stored control once, dismisses both panels and clears home UI flags. Button callbacks are given
 * as a script plus a method name string, and several point back at this manager's Close and GoTo
 * methods.
 */
using System;
using UnityEngine;

public class PopupManager : MonoBehaviour
{
    /// <summary>
    /// Set by Close when the closed message matches one of three texts. The next Update then clears
    /// HomeUIController's isShowingMessageClose before its Escape check, so Escape no longer
    /// triggers Close through that flag.
    /// </summary>
    private bool waitAFrame;

    /// <summary>
    /// A single general popup is instantiated from this prefab in Start, and every text and button
    /// popup below reuses that one instance.
    /// </summary>
    public GameObject _generalPopupPrefab;
    private UIPanelBase _generalPopupPanel;
    private GeneralPopupControl _generalControl;

    public GameObject _levelRecommendPopupPrefab;
    private UIPanelBase _levelRecommendPopupPanel;
    private LevelRecommendPopupController _levelRecommendPopupController;

    /// <summary>
    /// _hcScPopPrefab serves both the currency pops and the shop count pop, while _textFlowUpPrefab
    /// serves ShowTextFloatUp.
    /// </summary>
    public GameObject _hcScPopPrefab;
    public GameObject _textFlowUpPrefab;
    public GameObject _hcIconPrefab;

    private static PopupManager _instance = null;

    public static PopupManager Instance
    {
        get
        {
            // The !_instance test also catches a destroyed Unity object that is not yet a true
            // null, so a stale reference is replaced by a fresh search.
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(PopupManager)) as PopupManager;
            }

            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// Pad control that was active before a popup took over input. Close puts it back only while
    /// _isSaveControl is true, then clears that flag.
    /// </summary>
    private HandControl _saveControl;

    public HandControl SaveControl
    {
        get
        {
            return _saveControl;
        }
        set
        {
            _saveControl = value;
        }
    }

    private bool _isSaveControl = false;

    public bool IsSaveControl
    {
        get
        {
            return _isSaveControl;
        }
    }

    // Use this for initialization
    void Start ()
    {
        // When Instance is this object, the popup fields are still unassigned at this point, so
        // both of Close's guarded blocks are skipped.
        Instance.Close();

        GameObject generalPopup = Instantiate(_generalPopupPrefab) as GameObject;
        _generalPopupPanel = generalPopup.GetComponent<UIPanelBase>();
        _generalControl = generalPopup.GetComponent<GeneralPopupControl>();

        // In combat, or without a prefab, the level recommend fields stay null.
        // DisableLevelRecommendRightButton and the ShowLevelRecommend methods dereference them, so
        // they need this popup to have been created here.
        if (_levelRecommendPopupPrefab != null && GameManager.Instance.CurrentState != GameManager.State.COMBAT)
        {
            GameObject levelRecommendPopup = Instantiate(_levelRecommendPopupPrefab) as GameObject;
            _levelRecommendPopupPanel = levelRecommendPopup.GetComponent<UIPanelBase>();
            _levelRecommendPopupController = levelRecommendPopup.GetComponent<LevelRecommendPopupController>();
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (HomeUIController.Instance)
        {
            // Runs one frame after a Close that matched one of the three flagged messages.
            if (waitAFrame)
            {
                waitAFrame = false;
                HomeUIController.Instance.isShowingMessageClose = false;
            }

            // Escape closes popups only while the home UI reports that a closable message is
            // showing.
            if (Input.GetKeyUp(KeyCode.Escape) && HomeUIController.Instance.isShowingMessageClose)
            {
                this.Close();
            }
        }
    }

    public void DisableLevelRecommendRightButton()
    {
        _levelRecommendPopupController.DisableRightButton();
    }

    /// <summary>
    /// Each of the four variants fills the controller for one kind of recommended item, then goes
    /// through ShowLevelRecommend for the pad swap and the bring-in.
    /// </summary>
    public void ShowLevelRecommendWeapon(ButtonConfig leftButtonUpConfig, ButtonConfig leftButtonDownConfig, ButtonConfig rightButtonConfig, StoreData data)
    {
        this._levelRecommendPopupController.SetupRecommendWeapon(leftButtonUpConfig, leftButtonDownConfig, rightButtonConfig, data);
        this.ShowLevelRecommend();
    }

    public void ShowLevelRecommendArmor(ButtonConfig leftButtonUpConfig, ButtonConfig leftButtonDownConfig, ButtonConfig rightButtonConfig, StoreData data)
    {
        this._levelRecommendPopupController.SetupRecommendArmor(leftButtonUpConfig, leftButtonDownConfig, rightButtonConfig, data);
        this.ShowLevelRecommend();
    }

    public void ShowLevelRecommendHpPotion(ButtonConfig leftButtonUpConfig, ButtonConfig leftButtonDownConfig, ButtonConfig rightButtonConfig, StoreData data)
    {
        this._levelRecommendPopupController.SetupRecommendHp(leftButtonUpConfig, leftButtonDownConfig, rightButtonConfig, data);
        this.ShowLevelRecommend();
    }

    public void ShowLevelRecommendRagePotion(ButtonConfig leftButtonUpConfig, ButtonConfig leftButtonDownConfig, ButtonConfig rightButtonConfig, StoreData data)
    {
        this._levelRecommendPopupController.SetupRecommendRage(leftButtonUpConfig, leftButtonDownConfig, rightButtonConfig, data);
        this.ShowLevelRecommend();
    }

    public void ShowLevelRecommend()
    {
        // Closing first restores any saved pad control. The value saved below is therefore the
        // control from before any popup, not the previous popup's own hand control.
        this.Close();

        if (CombatController.Instance)
        {
            CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.POPUP;
        }

        // Hands pad input to the level recommend popup; Close restores _saveControl.
        _saveControl = IGMPadCtrlManager.Instance.CurPadCtrl;
        Logger.log(LOG_TYPE.HandCtrl, "_saveControl set to " + _saveControl.gameObject.name);
        _isSaveControl = true;
        IGMPadCtrlManager.Instance.CurPadCtrl = _levelRecommendPopupController.handCtrl;
        _levelRecommendPopupPanel.BringIn();
    }

    /// <summary>
    /// Nothing is spawned for a count of zero or less. For example, a count of 3 shows "+3" 30
    /// units above pos, with pos.z added to the prefab's own z.
    /// </summary>
    public void ShowShopBuyItemCountPopup(int count, Vector3 pos)
    {
        if (count > 0)
        {
            string counterString = "+" + count.ToString();

            GameObject hcScPopObj = Instantiate(_hcScPopPrefab) as GameObject;
            hcScPopObj.transform.position = new Vector3(pos.x, pos.y + 30, hcScPopObj.transform.position.z + pos.z);
            hcScPopObj.GetComponent<HcScPopupController>().setMessage(counterString);
        }
    }

    public void ShowHcScPopup(int hcCount, int scCount, Vector3 pos)
    {
        ShowHcScPopup(hcCount, scCount, pos, false);
    }

    public void ShowHcScPopup(int hcCount, int scCount, Vector3 pos, bool isLoot)
    {
        // A zero amount spawns nothing. A negative amount gets no plus sign because ToString
        // already prints the minus, so -5 gives "-5#".
        if (hcCount != 0)
        {
            string counterString = string.Empty;
            if (hcCount > 0)
            {
                counterString = "+";
            }

            string message = counterString + hcCount.ToString() + "#";

            GameObject hcObj = null;

            // In combat the pop comes from GameObjectPool; elsewhere a new instance is created.
            if (GameManager.Instance.CurrentState == GameManager.State.COMBAT)
            {
                hcObj = GameObjectPool.Instance.AcquireLocal(_hcScPopPrefab,
                                                                    pos,
                                                                    Quaternion.identity);
            }
            else
            {
                hcObj = Instantiate(_hcScPopPrefab) as GameObject;
            }
            // The first pop sits 30 units above pos and the second 8 units above it, so both
            // amounts appear stacked when both are non-zero. z keeps the object's current value.
            hcObj.transform.position = new Vector3(pos.x, pos.y + 30, hcObj.transform.position.z);
            hcObj.GetComponent<HcScPopupController>().setMessage(message);
        }

        if (scCount != 0)
        {
            string counterString = string.Empty;
            if (scCount > 0)
            {
                counterString = "+";
            }

            string message = counterString + scCount.ToString() + "@";

            // For loot while the coin buff is on, half the amount is shown with an "x2" tag, so
            // scCount 10 shows "+5@ x2". Integer division rounds an odd count down, so 7 shows
            // "+3@ x2".
            if (isLoot && GameManager.Instance.IsCoinBuffOn)
            {
                message = counterString + (scCount / 2).ToString() + "@ x2";
            }

            GameObject scObj = null;

            if (GameManager.Instance.CurrentState == GameManager.State.COMBAT)
            {
                scObj = GameObjectPool.Instance.AcquireLocal(_hcScPopPrefab,
                                                                    pos,
                                                                    Quaternion.identity);
            }
            else
            {
                scObj = Instantiate(_hcScPopPrefab) as GameObject;
            }
            scObj.transform.position = new Vector3(pos.x, pos.y + 8, scObj.transform.position.z);
            scObj.GetComponent<HcScPopupController>().setMessage(message);
        }
    }

    public void ShowTextFloatUp(string textFormat, float value, Vector3 pos)
    {
        // value is formatted into textFormat first, so "+{0}" with 12.5 gives "+12.5". The text is
        // spawned only for a positive value, and pos.z is added to the object's z.
        textFormat = string.Format(textFormat, value);
        if (value > 0.0f)
        {
            GameObject textObj = null;

            if (GameManager.Instance.CurrentState == GameManager.State.COMBAT)
            {
                textObj = GameObjectPool.Instance.AcquireLocal(_textFlowUpPrefab,
                                                                    pos,
                                                                    Quaternion.identity);
            }
            else
            {
                textObj = Instantiate(_textFlowUpPrefab) as GameObject;
            }

            textObj.transform.position = new Vector3(pos.x, pos.y + 30.0f, textObj.transform.position.z + pos.z);
            textObj.GetComponent<HcScPopupController>().setMessage(textFormat);
        }
    }

    /// <summary>
    /// Shows the general popup with one button whose tap calls method on script.
    /// </summary>
    public void ShowGeneralPopup(string message, string buttonText, MonoBehaviour script, string method)
    {
        this.Close();

        if (CombatController.Instance)
        {
            CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.POPUP;
        }

        _saveControl = IGMPadCtrlManager.Instance.CurPadCtrl;
        Logger.log(LOG_TYPE.HandCtrl, "_saveControl set to " + _saveControl.gameObject.name);
        _isSaveControl = true;
        IGMPadCtrlManager.Instance.CurPadCtrl = _generalControl._handControl;

        if (_generalControl && _generalPopupPanel)
        {
            _generalControl.ConfigPopUp(message, buttonText, script, method);
            _generalPopupPanel.BringIn();

            if(HomeUIController.Instance)
            {
                // isShowingAnyPopUp is cleared again in Close.
                HomeUIController.Instance.isShowingAnyPopUp = true;
            }
        }
    }

    /// <summary>
    /// Its OK button calls this manager's Close by name. Unlike ShowGeneralPopup, ShowTextPopup and
    /// ShowPopup, it leaves HomeUIController's isShowingAnyPopUp unchanged.
    /// </summary>
    public void showMessClosePopup(string message)
    {
        this.Close();

        if (CombatController.Instance)
        {
            CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.POPUP;
        }

        _saveControl = IGMPadCtrlManager.Instance.CurPadCtrl;
        Logger.log(LOG_TYPE.HandCtrl, "_saveControl set to " + _saveControl.gameObject.name);
        _isSaveControl = true;
        IGMPadCtrlManager.Instance.CurPadCtrl = _generalControl._handControl;

        if (_generalControl && _generalPopupPanel)
        {
            _generalControl.ConfigPopUp(message, LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "Close");
            _generalPopupPanel.BringIn();
        }
    }

    public void ShowTextPopup(string message)
    {
        this.Close();

        _saveControl = IGMPadCtrlManager.Instance.CurPadCtrl;
        Logger.log(LOG_TYPE.HandCtrl, "_saveControl set to " + _saveControl.gameObject.name);
        _isSaveControl = true;

        if (CombatController.Instance)
        {
            CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.POPUP;
        }

        IGMPadCtrlManager.Instance.CurPadCtrl = _generalControl._handControl;

        if (_generalControl && _generalPopupPanel)
        {
            _generalControl.ConfigPopUp(message);
            _generalPopupPanel.BringIn();

            if (HomeUIController.Instance)
            {
                HomeUIController.Instance.isShowingAnyPopUp = true;
            }
        }
    }

    /// <summary>
    /// Unlike ShowPopup, this method saves and swaps the pad control only when both popup objects
    /// exist.
    /// </summary>
    public void ShowDeconstructPopup(string message, string itemCount, string lowMessage, GameObject itemIcon, ButtonConfig actionConfig, ButtonConfig closeConfig)
    {
        this.Close();

        if (_generalControl && _generalPopupPanel)
        {
            _saveControl = IGMPadCtrlManager.Instance.CurPadCtrl;
            Logger.log(LOG_TYPE.HandCtrl, "_saveControl set to " + _saveControl.gameObject.name);
            _isSaveControl = true;

            if (CombatController.Instance)
            {
                CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.POPUP;
            }

            IGMPadCtrlManager.Instance.CurPadCtrl = _generalControl._handControl;

            // actionConfig fills the middle button slot; the left, right and close slots are null
            // and the middle message is empty.
            _generalControl.ConfigPopUp(message, string.Empty, lowMessage, itemCount, itemIcon, null, actionConfig, null, null);
            _generalPopupPanel.BringIn();

            if (HomeUIController.Instance)
            {
                HomeUIController.Instance.isShowingAnyPopUp = true;
            }
        }
    }

    public void ShowPopup(string upperMessage, string midMessage, string lowMessage, string itemCount, GameObject itemIcon, ButtonConfig buttonLeft, ButtonConfig buttonMid, ButtonConfig buttonRight, ButtonConfig closeButton)
    {
        this.Close();

        // Logging is skipped for a null control, so a null current control is stored here and
        // later restored as null by Close.
        _saveControl = IGMPadCtrlManager.Instance.CurPadCtrl;
        if (_saveControl != null && _saveControl.gameObject != null)
        {
            Logger.log(LOG_TYPE.HandCtrl, "_saveControl set to " + _saveControl.gameObject.name);
        }
        _isSaveControl = true;

        if (CombatController.Instance)
        {
            CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.POPUP;
        }

        IGMPadCtrlManager.Instance.CurPadCtrl = _generalControl._handControl;

        if (_generalControl && _generalPopupPanel)
        {
            _generalControl.ConfigPopUp(upperMessage, midMessage, lowMessage, itemCount, itemIcon, buttonLeft, buttonMid, buttonRight, closeButton);
            _generalPopupPanel.BringIn();

            if (HomeUIController.Instance)
            {
                HomeUIController.Instance.isShowingAnyPopUp = true;
            }
        }
    }

    /// <summary>
    /// Reverses a Show call. It restores the saved pad control once, resets the hand icon and
    /// dismisses the general popup, then dismisses the level recommend popup if it was created.
    /// With nothing open, the icon reset and dismiss calls still run.
    /// </summary>
    public void Close()
    {
        if (_generalControl && _generalPopupPanel)
        {
            if (_isSaveControl)
            {
                if (CombatController.Instance)
                {
                    CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.POPUP;
                }

                IGMPadCtrlManager.Instance.CurPadCtrl = _saveControl;
                // Clearing the flag makes any later Close leave the current pad control alone
                // until a Show saves one again.
                _isSaveControl = false;
            }

            _generalControl._handControl.SetIcon();
            _generalPopupPanel.Dismiss();

            if (HomeUIController.Instance)
            {
                // The displayed message text is compared against three localized strings, and a
                // match arms waitAFrame for the Escape handling in Update.
                if(_generalControl._message.text.Equals(LanguageTextManager.GetString("IDS_PVP_PRACTICE_HINT_GC_ANDROID"))
                    || _generalControl._message.text.Equals(LanguageTextManager.GetString("IDS_PVP_DAILY_REWARD_POPUP"))
                    || _generalControl._message.text.Equals(LanguageTextManager.GetString("IDS_PVP_GC_UNBIND_SUCCESS")))
                {
                    waitAFrame = true;
                }

                HomeUIController.Instance.isShowingAnyPopUp = false;
                if (HomeUIController.Instance.isShowingStageSelect)
                {
                    HomeUIController.Instance.isShowingHcNotEnough = false;
                    HomeUIController.Instance.isShowingStageSelect = true;
                    HomeUIController.Instance.isShowingTowerSelect = true;
                }
            }
        }

        if (_levelRecommendPopupController && _levelRecommendPopupPanel)
        {
            _levelRecommendPopupPanel.Dismiss();
        }
    }

    /// <summary>
    /// In combat, Yes opens the purchase confirm through GoToBuyHc. Elsewhere it goes to the store
    /// through GoToBankHc, and isShowingHcNotEnough is cleared again straight away. No calls Close.
    /// The buttons are wired by method name strings, so renaming those methods breaks them.
    /// </summary>
    public void ShowHcNotEnough()
    {
        HomeUIController.Instance.isShowingHcNotEnough = true;
        string upperMessage = LanguageTextManager.GetString("IDS_POPUP_BU_HC_ANDROID");
        ButtonConfig midButtonConfig = new ButtonConfig();
        midButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
        midButtonConfig.script = this;

        if (GameManager.Instance.CurrentState == GameManager.State.COMBAT)
        {
            midButtonConfig._method = "GoToBuyHc";
        }
        else
        {
            HomeUIController.Instance.isShowingHcNotEnough = false;
            midButtonConfig._method = "GoToBankHc";
        }

        ButtonConfig closeButtonConfig = new ButtonConfig();
        closeButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
        closeButtonConfig.script = this;
        closeButtonConfig._method = "Close";
        // Yes goes into ShowPopup's left slot and No into its right slot, while the middle and
        // close slots stay null.
        this.ShowPopup(string.Empty, upperMessage, string.Empty, string.Empty, null, midButtonConfig, null, closeButtonConfig, null);
    }

    public void ShowUpgradeFailBuyHcTip()
    {
        string upperMessage = LanguageTextManager.GetString("IDS_TUTORIAL_UPGRADE_WEAPON_HC_ANDROID");
        ButtonConfig leftButtonConfig = new ButtonConfig();
        leftButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
        leftButtonConfig.script = this;
        leftButtonConfig._method = "UpgradeFailBuyHcTipYesTapped";
        ButtonConfig rightButtonConfig = new ButtonConfig();
        rightButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
        rightButtonConfig.script = this;
        rightButtonConfig._method = "UpgradeFailBuyHcTipNoTapped";
        this.ShowPopup(string.Empty, upperMessage, string.Empty, string.Empty, null, leftButtonConfig, null, rightButtonConfig, null);
    }

    public void UpgradeFailBuyHcTipYesTapped()
    {
        this.GoToBankHc();

        // Both tip handlers read the selected inventory item's name id and the player's level,
        // then report "yes" or "no" through FlurryManager. Both need an item selected in
        // InventoryController.
        string itemSelected = InventoryController.Instance.SelectItemInventory.ItemData._nameId;
        int levelhave = GameManager.Instance.PlayerProfile.CurrentLevel;

        FlurryManager.Instance.SendEvent_EquipmentUpgradeFailIapPopup(itemSelected, "yes", levelhave);
    }

    public void UpgradeFailBuyHcTipNoTapped()
    {
        this.Close();

        string itemSelected = InventoryController.Instance.SelectItemInventory.ItemData._nameId;
        int levelhave = GameManager.Instance.PlayerProfile.CurrentLevel;

        FlurryManager.Instance.SendEvent_EquipmentUpgradeFailIapPopup(itemSelected, "no", levelhave);
    }

    public void GoToBuyHc()
    {
        this.Close();
        IAPManager.Instance.ShowIapPurchaseConfirmHc();
    }

    /// <summary>
    /// While stage select is showing, its "goVip" element is hidden through AAds.Custom and the
    /// three home UI flags are cleared. The store then opens on its Hc page, and an open item pack
    /// detail is closed last.
    /// </summary>
    public void GoToBankHc()
    {
        if (HomeUIController.Instance.isShowingStageSelect)
        {
            AAds.Custom.Hide("goVip");

            HomeUIController.Instance.isShowingHcNotEnough = false;
            HomeUIController.Instance.isShowingStageSelect = false;
            HomeUIController.Instance.isShowingTowerSelect = false;
        }

        this.Close();
        HomeUIController.Instance.DoGoToStore();
        StoreUIController.Instance.GoToHc();

        if (ItemPackDetailController.Instance.Showing)
        {
            ItemPackDetailController.Instance.ClosePackDetail();
        }
    }

    /// <summary>
    /// Same steps as GoToBankHc, but the store opens through GoToSc.
    /// </summary>
    public void GoToBankSc()
    {
        if (HomeUIController.Instance.isShowingStageSelect)
        {
            AAds.Custom.Hide("goVip");

            HomeUIController.Instance.isShowingHcNotEnough = false;
            HomeUIController.Instance.isShowingStageSelect = false;
            HomeUIController.Instance.isShowingTowerSelect = false;
        }

        this.Close();
        HomeUIController.Instance.DoGoToStore();
        StoreUIController.Instance.GoToSc();

        if (ItemPackDetailController.Instance.Showing)
        {
            ItemPackDetailController.Instance.ClosePackDetail();
        }
    }

    /// <summary>
    /// Uses the IDS_POPUP_BU_SC text. In combat Yes calls GoToBuyHc, elsewhere GoToBankSc;
    /// isShowingHcNotEnough is set here and cleared in neither branch.
    /// </summary>
    public void ShowScNotEnough()
    {
        HomeUIController.Instance.isShowingHcNotEnough = true;
        string upperMessage = LanguageTextManager.GetString("IDS_POPUP_BU_SC");
        ButtonConfig midButtonConfig = new ButtonConfig();
        midButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
        midButtonConfig.script = this;

        if (GameManager.Instance.CurrentState == GameManager.State.COMBAT)
        {
            midButtonConfig._method = "GoToBuyHc";
        }
        else
        {
            midButtonConfig._method = "GoToBankSc";
        }

        ButtonConfig closeButtonConfig = new ButtonConfig();
        closeButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
        closeButtonConfig.script = this;
        closeButtonConfig._method = "Close";
        this.ShowPopup(string.Empty, upperMessage, string.Empty, string.Empty, null, midButtonConfig, null, closeButtonConfig, null);
    }

    /// <summary>
    /// Closes the popups before opening the IAP purchase confirm.
    /// </summary>
    public void GoToBuySc()
    {
        this.Close();
        IAPManager.Instance.ShowIapPurchaseConfirmSc();
    }
}
