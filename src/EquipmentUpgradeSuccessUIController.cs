/*
 * Shows the result of an equipment upgrade, success or failure, and decides where the home UI goes
 * when the player confirms it. Start creates a text pop under _popPosition and fills the fixed
 * labels. SetupItem must run after Start, since it writes into that pop controller. It fills the
 * labels, swaps in the caller's icon and mask, plays a sound, and on failure updates the fail
 * counter and tutorial state. OnTapOKButton, which SetupItem wires as the OK callback, advances
 * tutorial steps, refreshes the inventory and store views, and then navigates to the inventory or
 * back to the upgrade panel.
 */
using UnityEngine;
public class EquipmentUpgradeSuccessUIController : MonoBehaviour {

    public HandControl handCtrl;

    public SpriteText _itemName;
    public SpriteText _itemValue;
    public SpriteText _itemOldValue;
    public SpriteText _attAddTitleText;
    public SpriteText _attAddText;

    public Transform _itemIconAnchor;

    public SpriteBase   _attIcon;
    public SpriteBase _defIcon;

    public UIButton _okButton;
    public GameObject _SuccessFailPopPrefab;
    public Transform _popPosition;

    /// <summary>
    /// Created in Start from _SuccessFailPopPrefab. SetupItem sets its text and calls BringIn, so
    /// it is null until Start has run.
    /// </summary>
    private TextPopController _popController;

    public SpriteText _forgeText;
    public SpriteText _okButtonText;
    public SpriteText _titleText;
    public SpriteText _elementUpgradeResultText;
    public SpriteText _arrowText;
    public SpriteText _newAttributeText;

    /// <summary>
    /// Kept from SetupItem so that OnTapOKButton can treat element upgrades differently when it
    /// picks the next screen.
    /// </summary>
    private ItemData.ItemType _upgradeItemType;

    #region Instance
    private static EquipmentUpgradeSuccessUIController _instance = null;
    public static EquipmentUpgradeSuccessUIController Instance
    {
        get
        {
            // instance not set, attempt to retrieve singleton instance
            if (_instance == null ||
                !_instance)
            {
                // The second check catches a Unity object that was destroyed while its C#
                // reference is still set. In either case the scene is searched again, and the
                // result is null if no controller exists.
                _instance = FindObjectOfType(typeof(EquipmentUpgradeSuccessUIController))
                                as EquipmentUpgradeSuccessUIController;
            }

            return _instance;
        }
    }
    private void OnDestroy()
    {
        // Cleared on destroy, so the getter looks the controller up again on its next access.
        _instance = null;
    }
    #endregion
	// Use this for initialization
	void Start () {
        GameObject popup = Instantiate(_SuccessFailPopPrefab) as GameObject;
        _popController = popup.GetComponent<TextPopController>();

        // Parented under _popPosition with a zero local offset, so the pop appears exactly at that
        // anchor.
        popup.transform.parent = _popPosition;
        popup.transform.localPosition = new Vector3(0, 0, 0);

        _okButtonText.Text = LanguageTextManager.GetString("IDS_BUTTON_OK");
        _titleText.Text = LanguageTextManager.GetString("IDS_UPGRADE");
        _newAttributeText.Text = LanguageTextManager.GetString("IDS_NEW_ATTRIBUTE");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetupItem(ItemData.ItemType type, string name, int itemValue, int oldValue, string forgeText, string attAddText,
        GameObject icon, GameObject mask, bool isWeapon, bool isSuccess)
    {
        _upgradeItemType = type;
        
        // Only an exact empty string hides the new-attribute label. A null attAddText is not equal
        // to string.Empty, so it leaves the label shown.
        if (string.Empty == attAddText)
        {
            _newAttributeText.Hide(true);
        }
        else
        {
            _newAttributeText.Hide(false);
        }
        _itemValue.Text = itemValue.ToString();
        _attAddText.Text = attAddText;
        _forgeText.Text = forgeText;

        // Element items show no numeric values and no arrow text, only a success or fail line.
        // Other items show the old and new values with the arrow text and clear the result line.
        if (_upgradeItemType == ItemData.ItemType.Element)
        {
            _itemValue.Text = string.Empty;
            _itemOldValue.Text = string.Empty;
            if (isSuccess)
            {               
                _elementUpgradeResultText.Text = LanguageTextManager.GetString ("IDS_ELEMENT_UPGRADE_SUCCESS");
            }
            else
            {
                _elementUpgradeResultText.Text = LanguageTextManager.GetString ("IDS_ELEMENT_UPGRADE_FAIL");
            }
            _arrowText.Text = string.Empty;
        }
        else
        {
            _itemValue.Text = itemValue.ToString();
            _itemOldValue.Text = oldValue.ToString();
            _elementUpgradeResultText.Text = string.Empty;
            _arrowText.Text = "D";
        }

        // Any icon and mask from an earlier call are found by the names assigned below, then
        // detached and destroyed, so repeated calls leave only one of each under the anchor.
        Transform previousIcon = _itemIconAnchor.FindChild("icon");
        if (null != previousIcon)
        {
            // Detaching comes first because Destroy only takes effect at the end of the frame.
            // Without it, the old child would still sit under the anchor and be found by name
            // during this frame.
            previousIcon.parent = null;
            Destroy(previousIcon.gameObject);
        }
        Transform previousMask = _itemIconAnchor.FindChild("mask");
        if (null != previousMask)
        {
            previousMask.parent = null;
            Destroy(previousMask.gameObject);
        }
        // The passed objects are reparented, not copied. They are renamed so the next call can
        // find and remove them, and the mask sits 0.1 further along negative z than the icon.
        if (null != icon)
        {
            icon.transform.parent = _itemIconAnchor;
            icon.transform.localPosition = new Vector3(0, 0, -1);
            icon.transform.name = "icon";
        }
        if (null != mask)
        {
            mask.transform.parent = _itemIconAnchor;
            mask.transform.localPosition = new Vector3(0, 0, -1.1f);
            mask.transform.name = "mask";
        }
        
        // Element items show neither stat icon, Weapon shows the attack icon, and every other type
        // shows the defence icon.
        if (_upgradeItemType == ItemData.ItemType.Element)
        {
            _attIcon.Hide(true);
            _defIcon.Hide(true);
        }
        else if (ItemData.ItemType.Weapon == _upgradeItemType)
        {
            _attIcon.Hide(false);
            _defIcon.Hide(true);
        }
        else
        {
            _attIcon.Hide(true);
            _defIcon.Hide(false);
        }
        
        // The OK callback is bound by method name, so renaming OnTapOKButton silently breaks the
        // button.
        _okButton.scriptWithMethodToInvoke = this;
        _okButton.methodToInvoke = "OnTapOKButton";

        if (isSuccess)
        {
            _itemName.Text = LanguageTextManager.GetString("IDS_UPGRADE_SUCCESS");
            _popController._text.Text = LanguageTextManager.GetString("IDS_UPGRADE_SUCCESS");
            SoundManager.Instance.PlaySoundEffect("ui_upgrade_s");
        }
        else
        {
            // The stored count is raised before CheckShouldShowFailTip reads it.
            GameManager.Instance.PlayerProfile.EquipmentUpgradeFailedTimes++;
            _itemName.Text = LanguageTextManager.GetString("IDS_UPGRADE_FAIL");
            _popController._text.Text = LanguageTextManager.GetString("IDS_UPGRADE_FAIL");
            SoundManager.Instance.PlaySoundEffect("ui_upgrade_f");

            // The fail tutorial starts only for non-element items, and only while that tutorial is
            // unfinished.
            if (!TutorialManager.Instance.IsTutorialUpgradeFailFinish
                && _upgradeItemType != ItemData.ItemType.Element)
            {
                TutorialManager.Instance.IsTutorialUpgradeFail = true;
                TutorialManager.Instance.EnterTutorialUI("upgradeFail_10");
            }
            CheckShouldShowFailTip();
        }

        _popController.BringIn();
    }

    public void CheckShouldShowFailTip()
    {
        // A tip appears on every even count above zero: counts 2 and 4 show it, counts 1 and 3 do
        // not, and 0 never does.
        int times = GameManager.Instance.PlayerProfile.EquipmentUpgradeFailedTimes;
        //为了保证2次1次，取偶数，玩家可能升级时网不好，导致次数进入奇数情况
        if (times > 0 && times % 2 == 0 )
        {
            PopupManager.Instance.ShowUpgradeFailBuyHcTip();
        }

    }

    /// <summary>
    /// Order matters here. Tutorial steps advance first, then the inventory and store views
    /// refresh, and then navigation is chosen from the same tutorial flags.
    /// </summary>
    public void OnTapOKButton()
    {
        if (TutorialManager.Instance.IsTutorialUI)
        {
            TutorialManager.Instance.ExitTutorialUI("show_upgrade_success_80");
            TutorialManager.Instance.EnterTutorialUI("click_store_90");

            HomeUIController.Instance._storeTab.controlIsEnabled = true;

        }
        else if(TutorialManager.Instance.IsTutorialUpgradeFail == true && TutorialManager.Instance.IsTutorialUpgradeFailFinish == false)
        {
            TutorialManager.Instance.ExitTutorialUI("upgradeFail_10");
            TutorialManager.Instance.EnterTutorialUI("upgradeFail_20");
        }
        InventoryController.Instance.RefreshButtons();
        InventoryController.Instance.RefreshEquipInfo();
        StoreUIController.Instance.RefreshBasicValue();
        // While the fail tutorial is active and unfinished, the player goes back to the upgrade
        // panel, in step with the upgradeFail_20 stage entered above.
        if (TutorialManager.Instance.IsTutorialUpgradeFailFinish == false
            && TutorialManager.Instance.IsTutorialUpgradeFail == true)
        {
            EquipmentUpgradeController.Instance.SetupPanel();
            HomeUIController.Instance.GoToEquipmentUpgrade();
        }
        else
        {
            // Outside these tutorials, the player goes to the inventory for element upgrades, when
            // no item is selected, or when the item's forge count has reached its level plus two.
            // Otherwise the upgrade panel reopens. For a level 3 item, 4 forges reopen the panel
            // and 5 forges return to the inventory.
            ItemInventory selectedItem = InventoryController.Instance.SelectItemInventory;

            if (TutorialManager.Instance.IsTutorialUI)
            {
                HomeUIController.Instance.DoGoToInventory();

                // With a gamepad, a synthetic tap is sent straight to the store tab that was
                // enabled above.
                if (GamePadManager.Instance.GamePadEnabled)
                {
                    POINTER_INFO pi;
                    pi = new POINTER_INFO();
                    pi.evt = POINTER_INFO.INPUT_EVENT.TAP;
                    HomeUIController.Instance._storeTab.OnInput(pi);
                }


            }
            else if (_upgradeItemType == ItemData.ItemType.Element ||
                        null == selectedItem ||
                        selectedItem.GetForgedTime() >= (selectedItem.ItemData._level + 2))
            {
                HomeUIController.Instance.DoGoToInventory();

            }
            else
            {
                EquipmentUpgradeController.Instance.SetupPanel();
                HomeUIController.Instance.GoToEquipmentUpgrade();
            }
        }
        // Checked again after navigation, so the inventory's store-click tutorial hook runs in
        // every tutorial case, including the gamepad one.
        if (TutorialManager.Instance.IsTutorialUI)
        {
            InventoryController.Instance.Tutorial_click_store();
        }
    }
}
