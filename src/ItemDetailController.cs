/*
 * Shows a comparison popup between a chosen item and the item the player has equipped in the same
 * class, and lets the player equip it or buy and equip it. One ShowDetail overload takes an owned
 * item and fills the left side from its inventory record. The other takes a store entry with
 * precomputed attributes and score, decides whether it is unlocked and shows its price. Both store
 * the mode and item in fields, fill both sides, take over pad control and bring the panel in. The
 * action button then calls Equip or BuyAndEquip by name, and both of those end in Hide, which
 * restores pad control, unhooks the promotion label, clears the fields and dismisses the panel.
 */
using System;
using UnityEngine;

public class ItemDetailController : MonoBehaviour
{
    /// <summary>
    /// Mode chosen by the caller of ShowDetail. MODE_MBOX and MODE_PVP_RANK hide the action button
    /// and the price. MODE_RECOMMEND_WEAPON applies the "Recommended_weapon_discount" promotion and
    /// can switch the button to Equip. MODE_INVENTORY and MODE_STORE re-enable ads in Hide, and
    /// MODE_STORE selects the store tracking branch in BuyAndEquip.
    /// </summary>
    public enum ItemDetailMode
    {
        MODE_INVENTORY,
        MODE_STORE,
        MODE_RECOMMEND_WEAPON,
        MODE_MBOX,
        MODE_PVP_RANK
    }
    
    /// <summary>
    /// Panel brought in at the end of each ShowDetail and dismissed in Hide.
    /// </summary>
    public UIPanelBase _panel;
    /// <summary>
    /// Pad control made current while the popup is open; Hide and the saved-control logic compare
    /// against it to tell whether this popup still owns input.
    /// </summary>
    public HandControl handCtrl;
    
    /// <summary>
    /// Pad control that was current when ShowDetail ran, so Hide can hand input back to it; reset
    /// to null after it is restored.
    /// </summary>
    private HandControl _lastHandCtrl;
    
    /// <summary>
    /// Extra label shown on the current side only when the shown item's name id is one of the seven
    /// ids listed in SetCurrentEquipmentItem; hidden for every other item.
    /// </summary>
    public SpriteText pvpSpec;
    
    public SpriteText _currentName;

    public SpriteText _currentForgeDesc;

    public SpriteText _currentLevel;

    public SpriteText _currentSellPrice;

    public SpriteText _currentBaseValue;

    public SpriteText _currentScore;

    public SpriteText _currentMaxValue;

    /// <summary>
    /// Label slots for the secondary attributes of the current item; FillAttList clears all of them
    /// and then packs the positive non-base attributes into them in order.
    /// </summary>
    public SpriteText[] _currentAttributeText;

    public PackedSprite _currentAttackIcon;

    public PackedSprite _currentDefenceIcon;

    public SpriteText _currentAttributeTitle;

    public Transform _currentIconAnchor;

    public PackedSprite _currentGangnamIcon;

    public SpriteText _currentGangnamText;

    public UIButton _actionButton;
    public SpriteText _equippedName;

    public SpriteText _equippedForgeDesc;

    public SpriteText _equippedLevel;

    public SpriteText _equippedSellPrice;

    public SpriteText _equippedBaseValue;

    public SpriteText _equippedScore;

    public SpriteText _equippedMaxValue;

    public SpriteText[] _equippedAttributeText;

    public PackedSprite _equippedAttackIcon;

    public PackedSprite _equippedDefenceIcon;

    public SpriteText _equippedAttributeTitle;

    public SpriteText _equippedTagText;

    public Transform _equippedIconAnchor;

    public PackedSprite _equippedGangnamIcon;

    public SpriteText _equippedGangnamText;
    public SpriteText _infoText;
    public SpriteText _titleText;

    /// <summary>
    /// Store entry of the item on show; set only by the store overload and nulled in Hide, which is
    /// why BuyAndEquip returns early when it is null.
    /// </summary>
    private StoreData _storeData;
    private ItemData _itemData;
    /// <summary>
    /// Inventory record of the shown item; the store overload never sets it, so Equip looks it up
    /// again in recommend mode.
    /// </summary>
    private ItemInfo _itemInfo;
    private ItemDetailMode _mode;
    /// <summary>
    /// When true, the sale-off cost of the store entry is shown and charged instead of its normal
    /// BuyCost.
    /// </summary>
    private bool _isSaleOff;

    /// <summary>
    /// Promotion hook bound to _currentSellPrice in Awake; it is registered with the promotion
    /// while a discounted recommended item is shown and removed in Hide.
    /// </summary>
    private PromotionUI _promotionUI;
    private static ItemDetailController _instance = null;
    /// <summary>
    /// Lazily finds the scene's controller. The check also catches a reference whose Unity object
    /// has been destroyed, so a reloaded scene gets a fresh lookup instead of a dead object.
    /// </summary>
    public static ItemDetailController Instance
    {
        get
        {
            if(_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(ItemDetailController)) as ItemDetailController;
            }

            return _instance;
        }
    }

    void Awake()
    {
        // Created here rather than per show so the same object can be added to and later removed
        // from the promotion data; _currentSellPrice is the label whose text it drives.
        _promotionUI = new PromotionUI(0,
                                    0.0f,
                                    false,
                                    _currentSellPrice);
    }

    // Use this for initialization
    void Start()
    {
        // Fixed captions are localized once at start; the data-dependent labels are filled on
        // every ShowDetail.
        _infoText.Text = LanguageTextManager.GetString("IDS_TAP_TO_EXIT");
        _titleText.Text = LanguageTextManager.GetString("IDS_COMPARE");
        _equippedTagText.Text = LanguageTextManager.GetString("IDS_EQUIPPED");
        _equippedGangnamText.Text = LanguageTextManager.GetString("IDS_JIANGNAN_STYLE_WEAPON_CONPARE");
        _currentGangnamText.Text = LanguageTextManager.GetString("IDS_JIANGNAN_STYLE_WEAPON_CONPARE");
    }

    void OnDestroy()
    {
        // Clears the static cache so Instance searches the scene again after this object goes
        // away.
        _instance = null;
    }

    public void ShowDetail(ItemData data,
                            ItemInfo info,
                            ItemDetailMode mode)
    {
        // Set for the whole time the popup is open and cleared in Hide (and early in a successful
        // BuyAndEquip) so the home UI knows a comparison is showing.
        HomeUIController.Instance.isShowingCompare = true;

        // Hides an on-screen ad slot while the popup covers the screen; which slot is hidden
        // depends on whether the wallet reports the player as a subscriber.
        if (GWalletHelper.IsDeviceSupported())
        {
            if (GWallet.IsSubscriber())
            {
                AAds.Custom.Hide("vipViewBenefits");
            }
            else
            {
                AAds.Custom.Hide("vipFreeZenmetorCredits");
            }
        }

        // For one build type the banner ad is also hidden; Hide shows it again at a fixed position
        // for the same build type.
        if (AJavaTools.Properties.GetBuildType() == "amazon")
        {
            AAds.Amazon.Hide();
        }


        _mode = mode;
        _itemData = data;
        _itemInfo = info;
        _isSaleOff = false;
        bool isEquipped = info.IsEquiped;

        // Must be set before SetItemInfo, because the fill methods and FillAttList read _isWeapon
        // to choose attack or defence icons and the attribute name table.
        if (ItemData.GetItemType(data) == ItemData.ItemType.Weapon)
        {
            _isWeapon = true;
        }
        else
        {
            _isWeapon = false;
        }

        // The button calls the method named by string on this script, so renaming Equip or
        // BuyAndEquip silently breaks the button.
        _actionButton.scriptWithMethodToInvoke = this;
        _actionButton.methodToInvoke = "Equip";
        _actionButton.Text = LanguageTextManager.GetString("IDS_BUTTON_EQUIP");

        // Items whose enable level is above the player's level keep the button visible but
        // disabled; for example, level 12 against an enable level of 15 gives a disabled Equip.
        int playerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
        int combatRequire = 0;
        if (_isWeapon)
        {
            // Anything that is not a weapon is cast to ArmorData here, so data of any other item
            // type would fail the cast.
            combatRequire = ((WeaponData)data)._enableLevel;
        }
        else
        {
            combatRequire = ((ArmorData)data)._enableLevel;
        }
        if (playerLevel < combatRequire)
        {
            _actionButton.controlIsEnabled = false;
        }
        else
        {
            _actionButton.controlIsEnabled = true;
        }

        // An item that is already equipped cannot be equipped again, so its button is hidden and
        // disabled regardless of the level check above.
        if (isEquipped)
        {
            _actionButton.Hide(true);
            _actionButton.controlIsEnabled = false;
        }
        else
        {
            _actionButton.Hide(false);
        }
        SetItemInfo(data, info);

       
        // Remembers the current pad control before replacing it with handCtrl; the log records
        // which control will be restored on Hide.
        _lastHandCtrl = IGMPadCtrlManager.Instance.CurPadCtrl;
        if (_lastHandCtrl != null)
        {
            Logger.log(LOG_TYPE.HandCtrl, _lastHandCtrl.gameObject.name);
        }
        else
        {
            Logger.log(LOG_TYPE.HandCtrl, "_lastHandCtrl set to null");
        }
        
        // set handctrl
        IGMPadCtrlManager.Instance.CurPadCtrl = handCtrl;
       
        SoundManager.Instance.PlaySoundEffect("ui_button_info");
        _panel.BringIn();
    }

    public void ShowDetail(StoreData storeData,
                            ItemData data,
                            EquipAttList currentItemAttList,
                            int currentScore,
                            ItemDetailMode mode,
                            bool isSaleOff)
    {
        HomeUIController.Instance.isShowingCompare = true;
        if (GWalletHelper.IsDeviceSupported())
        {
            if (GWallet.IsSubscriber())
            {
                AAds.Custom.Hide("vipViewBenefits");
            }
            else
            {
                AAds.Custom.Hide("vipFreeZenmetorCredits");
            }
        }

        if (AJavaTools.Properties.GetBuildType() == "amazon")
        {
            AAds.Amazon.Hide();
        }

        _mode = mode;
        _storeData = storeData;
        _itemData = data;
        _isSaleOff = isSaleOff;
        // The store requirement string does double duty: "0" means no requirement, a number from
        // 100 to 200 encodes a PvP battle count, and any other value is passed to the dragon-boss
        // check.
        string requireDragonBossKilled = _storeData.Requirement._dragonUnlockBossId;

        int requirePvpLevel = 0;
        try
        {
            // A value that does not parse leaves requirePvpLevel at 0, which falls outside 100 to
            // 200, so non-numeric ids go to the boss check below.
            requirePvpLevel =  System.Convert.ToInt32(requireDragonBossKilled);
        }
        catch(Exception)
        {}

        bool isUnLock = false;
        if (requireDragonBossKilled == "0")
        {
            isUnLock = true;
        }
        else if (requirePvpLevel >= 100 &&
            requirePvpLevel <= 200 ) 
        {
            // The needed battle count is the value minus 100; for example, 105 needs 5 finished
            // PvP battles, and with 3 finished leftPvpBattleWinTime is 2 and the item stays
            // locked.
            int requirePvpBattleWinTime = requirePvpLevel - 100;

            int leftPvpBattleWinTime =  requirePvpBattleWinTime - GameManager.Instance.PlayerProfile.PvPBattleFinishedSinceV420;
            
            // Once enough battles are finished, the item is still locked if the player's level is
            // below its enable level; in this branch both conditions must hold.
            if (leftPvpBattleWinTime <= 0)
            {
                int playerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
                int combatRequire = 0;
                if (ItemData.GetItemType(data) == ItemData.ItemType.Weapon)
                {
                    _isWeapon = true;
                }
                else
                {
                    _isWeapon = false;
                }
                if (_isWeapon)
                {
                    combatRequire = ((WeaponData)data)._enableLevel;
                }
                else
                {
                    combatRequire = ((ArmorData)data)._enableLevel;
                }
                
                if (playerLevel < combatRequire)
                {
                    isUnLock = false;
                }
                else
                    isUnLock = true;
            }
        }
        else if (GameManager.Instance.PlayerProfile.IsDragonBossKilled(requireDragonBossKilled))
        {
            isUnLock = true;
        }

        // A locked store item shows no action button at all, unlike the owned-item overload, which
        // only disables it.
        if (isUnLock)
        {
            _actionButton.scriptWithMethodToInvoke = this;
            _actionButton.methodToInvoke = "BuyAndEquip";
            _actionButton.Text = LanguageTextManager.GetString("IDS_BUTTON_BUY_EQUIP");
            _actionButton.controlIsEnabled = true;
            _actionButton.Hide(false);
        }
        else
        {
            _actionButton.controlIsEnabled = false;
            _actionButton.Hide(true);
        }

        // The price is re-shown on every call because MBOX and PVP_RANK modes hide it and the
        // label is shared between shows.
        _currentSellPrice.Hide(false);
        if (_mode == ItemDetailMode.MODE_RECOMMEND_WEAPON)
        {
            // A recommended item the player already owns is equipped rather than bought; the
            // button stays enabled only if the unlock check above passed.
            bool isAlreadyHave = false;
            if ( GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(_itemData) != null)
            {
                isAlreadyHave = true;
            }

            if (isAlreadyHave)
            {
                _actionButton.methodToInvoke = "Equip";
                _actionButton.Text = LanguageTextManager.GetString("IDS_BUTTON_EQUIP");
            }
        }
        else if(_mode == ItemDetailMode.MODE_MBOX || _mode == ItemDetailMode.MODE_PVP_RANK)
        {
            _actionButton.Hide(true);
            _currentSellPrice.Hide(true);
        }

        // Recomputed here because it is only set inside the PvP branch above; the fill methods
        // below depend on it.
        if (ItemData.GetItemType(data) == ItemData.ItemType.Weapon)
        {
            _isWeapon = true;
        }
        else
        {
            _isWeapon = false;
        }

        // set equipped item as compare
        ItemInfo equippedItemInfo = GameManager.Instance.PlayerProfile.GetEquippedItemInfo(data._class);
        ItemInventory equipedItemInven = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(equippedItemInfo);
        // The store overload uses the attributes and score passed in by the caller rather than
        // reading an inventory record, since the item is not owned yet.
        SetCurrentItemInfo(data, currentItemAttList, equipedItemInven.EquipAttList, currentScore, equipedItemInven.GetScore());
        SetEquippedItemInfo(equipedItemInven.ItemData, equippedItemInfo);

        _lastHandCtrl = IGMPadCtrlManager.Instance.CurPadCtrl;
        if (_lastHandCtrl != null)
        {
            Logger.log(LOG_TYPE.HandCtrl, _lastHandCtrl.gameObject.name);
        }
        else
        {
            Logger.log(LOG_TYPE.HandCtrl, "_lastHandCtrl set to null");
        }

        // set handctrl
        IGMPadCtrlManager.Instance.CurPadCtrl = handCtrl;

        SoundManager.Instance.PlaySoundEffect("ui_button_info");
        _panel.BringIn();
    }

    /// <summary>
    /// Fills both sides for an owned item: looks up the equipped item of the same class, then
    /// passes its attribute list and score to the current-side filler so the score arrow can be
    /// computed.
    /// </summary>
    private void SetItemInfo(ItemData data, ItemInfo info)
    {
        // set equipped item as compare
        ItemInfo equippedItemInfo = GameManager.Instance.PlayerProfile.GetEquippedItemInfo(data._class);
        ItemInventory equipedItemInven = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(equippedItemInfo);
        SetCurrentItemInfo(data, info, equipedItemInven.EquipAttList, equipedItemInven.GetScore());
        SetEquippedItemInfo(equipedItemInven.ItemData, equippedItemInfo);
    }

    /// <summary>
    /// Fills the current side for a store item. The price comes from _storeData, so this overload
    /// needs _storeData and _isSaleOff set first; the score is compared with equippedScore to add a
    /// suffix and color.
    /// </summary>
    private void SetCurrentItemInfo(ItemData data, 
                                    EquipAttList currentItemAttList, 
                                    EquipAttList equipedItemAttList,
                                    int currentScore, 
                                    int equippedScore)
    {
        _currentMaxValue.Text = LanguageTextManager.GetString("IDS_MAX") + " " + CraftManager.GetStoreItemMaxValue(data).ToString();

        // For this one name id the max-value label is left empty instead of showing a computed
        // maximum.
        if (data._nameId == "DH_warrior0")
            _currentMaxValue.Text = string.Empty;
        SetCurrentEquipmentItem(data);

        _currentName.Text = LanguageTextManager.GetString(data._displayName);

        ItemData.ItemType type = ItemData.GetItemType(data);
        if (type == ItemData.ItemType.Armor)
        {
            ArmorData armorData = (ArmorData)data;
            // Rare color values are 1-based: a _rareColor of 1 picks the first entry of the shared
            // color table.
            _currentName.Color = MBoxItemController._rareColors[armorData._rareColor - 1];
        }
        else if (type == ItemData.ItemType.Weapon)
        {
            WeaponData weaponData = (WeaponData)data;
            _currentName.Color = MBoxItemController._rareColors[weaponData._rareColor - 1];
        }

        EquipAttList equipAttList = currentItemAttList;

        // Forge text is set for every item, but for armor it is overwritten further down with the
        // armor attribute string.
        _currentForgeDesc.Text = GenerateForgeText(equipAttList, data._level);

        _currentLevel.Text = string.Empty;

        // Starts from an empty Cost and adds the store cost so the price shown is assembled the
        // same way BuyAndEquip charges it.
        Cost buyCost = new Cost();
        if (_isSaleOff)
        {
            buyCost += _storeData._saleOffBuyCost;
        }
        else
        {
            buyCost += _storeData.BuyCost;
        }

        // Hard currency wins when it is non-zero; a cost of 0 hard and 500 soft shows "@ 500",
        // while 20 hard shows "# 20" whatever the soft part is.
        if (buyCost.HardCurrency > 0)
        {
            _currentSellPrice.Text = "# " + buyCost.HardCurrency.ToString();
        }
        else
        {
            _currentSellPrice.Text = "@ " + buyCost.SoftCurrency.ToString();
        }

        // While the recommended-weapon discount is active, the promotion is given the undiscounted
        // amount and its prefix so it can render the discounted price on _currentSellPrice; Hide
        // removes this hook again.
        if (_mode == ItemDetailMode.MODE_RECOMMEND_WEAPON)
        {
            PromotionData promotiondata = PromotionManager.Instance.getPromotionData("Recommended_weapon_discount");
            if (promotiondata.isInTime())
            {
                
                if (buyCost.HardCurrency > 0)
                {
                    _promotionUI._originalInt = buyCost.HardCurrency;
                    _promotionUI._addtionStr = "# ";
                }
                else
                {
                    _promotionUI._originalInt = buyCost.SoftCurrency;
                    _promotionUI._addtionStr = "@ ";
                }
                promotiondata.addUI(_promotionUI);
            }
        }

        // The first attribute of the list is the base value shown on its own; FillAttList skips it
        // for the same reason.
        _currentBaseValue.Text = ((int)equipAttList._equipAttributes[0].HitValues).ToString();
        _currentScore.Text = currentScore.ToString();
        FillAttList(_currentAttributeText, equipAttList);

        SetIcon(_currentIconAnchor, data);

        // show score advantage
        if (currentScore > equippedScore)
        {
            _currentScore.Text += "U";
            _currentScore.Color = _valueAdvanceColor;
        }
        else if (currentScore < equippedScore)
        {
            _currentScore.Text += "D";
            _currentScore.Color = _valueLowColor;
        }
        else
        {
            _currentScore.Color = new Color(213.0f / 255.0f, 197.0f / 255.0f, 153.0f / 255.0f);
        }

        // attack or def text
        if (_isWeapon)
        {
            _currentAttackIcon.Hide(false);
            _currentDefenceIcon.Hide(true);
        }
        else
        {
            _currentForgeDesc.Text = StringUtils.GetArmorAttributeStr((int)data._level, equipAttList);
            _currentAttackIcon.Hide(true);
            _currentDefenceIcon.Hide(false);
        }

        // The attribute title only appears when there is at least one attribute beyond the base
        // value.
        if (equipAttList._equipAttributes.Length > 1)
        {
            _currentAttributeTitle.Text = LanguageTextManager.GetString("IDS_ATTRIBUTE_TITLE");
        }
        else
            _currentAttributeTitle.Text = string.Empty;
    }

    /// <summary>
    /// Updates the extra labels of the current side: the PvP note, keyed on the stored _itemData,
    /// and the special-equipment icon and description, keyed on the data argument.
    /// </summary>
    private void SetCurrentEquipmentItem(ItemData data)
    {
        if (_itemData != null)
        {
            if (_itemData._nameId == "SHOP_DAS_warrior_16ss_pvp_o_76"
                || _itemData._nameId == "SHOP_AD_warrior_16axe_pvp_o_76"
                || _itemData._nameId == "SHOP_DA_warrior16_pvp_o_76"
                || _itemData._nameId == "SHOP_DB_warrior16_pvp_o_76"
                || _itemData._nameId == "SHOP_DH_warrior16_pvp_o_76"
                || _itemData._nameId == "SHOP_DL_warrior16_pvp_o_76"
                || _itemData._nameId == "SHOP_DS_warrior16_pvp_o_76")
            {
                pvpSpec.Text = LanguageTextManager.GetString("IDS_SHOP_PVP_INFO");
                pvpSpec.Hide(false);
            }
            else
            {
                pvpSpec.Hide(true);
            }
        }

        EQUIPMENT_SKILL_TYPE type = EQUIPMENT_SKILL_TYPE.NORMAL;
        _currentGangnamText.Hide(true);
        _currentGangnamIcon.Hide(true);
        _currentGangnamText.Hide(true);
        // The special-equipment icon and text are hidden first so a previous item's badge does not
        // linger; they are shown with the item's description only when the game flags the name id
        // as special.
        if (GameManager.Instance.IsSpecialEquipment(data._nameId, ref type))
        {
            _currentGangnamIcon.Hide(false);
            _currentGangnamText.Hide(false);

            _currentGangnamIcon.PlayAnim(0, 0);

            string desc = GameManager.Instance.GetSpecialEquipmentDesc(data._nameId);
            _currentGangnamText.Text = desc;
        }
    }

    /// <summary>
    /// Same special-equipment badge logic as SetCurrentEquipmentItem, applied to the equipped side,
    /// without the PvP note.
    /// </summary>
    private void SetEquipedEquipmentItem(ItemData data)
    {
        EQUIPMENT_SKILL_TYPE type = EQUIPMENT_SKILL_TYPE.NORMAL;
        _equippedGangnamIcon.Hide(true);
        _equippedGangnamText.Hide(true);
        if (GameManager.Instance.IsSpecialEquipment(data._nameId, ref type))
        {
            _equippedGangnamIcon.Hide(false);
            _equippedGangnamText.Hide(false);

            _equippedGangnamIcon.PlayAnim(0, 0);

            string desc = GameManager.Instance.GetSpecialEquipmentDesc(data._nameId);
            _equippedGangnamText.Text = desc;
        }
    }

    /// <summary>
    /// Fills the current side for an owned item from its own inventory record; the sell price here
    /// is derived from the record's score rather than a store cost.
    /// </summary>
    private void SetCurrentItemInfo(ItemData data, ItemInfo info, EquipAttList equipedItemAttList, int equippedScore)
    {
        SetCurrentEquipmentItem(data);
        _currentName.Text = LanguageTextManager.GetString(data._displayName);

        ItemData.ItemType type = ItemData.GetItemType(data);
        if (type == ItemData.ItemType.Armor)
        {
            ArmorData armorData = (ArmorData)data;
            _currentName.Color = MBoxItemController._rareColors[armorData._rareColor - 1];
        }
        else if (type == ItemData.ItemType.Weapon)
        {
            WeaponData weaponData = (WeaponData)data;
            _currentName.Color = MBoxItemController._rareColors[weaponData._rareColor - 1];
        }

        ItemInventory itemInven = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(info);
        _currentMaxValue.Text = LanguageTextManager.GetString("IDS_MAX") + " " + CraftManager.GetInventoryItemMaxValue(itemInven).ToString();
        if (data._nameId == "DH_warrior0")
            _currentMaxValue.Text = string.Empty;

        EquipAttList equipAttList = itemInven.EquipAttList;

        _currentForgeDesc.Text = GenerateForgeText(equipAttList, data._level);

        _currentLevel.Text = string.Empty;

        // Sell price is the item's score times its sell-price factor, truncated to an int: a score
        // of 120 with a factor of 0.5 shows "@ 60".
        int sellPrice = (int)(itemInven.GetScore() * data._sellPrice);
        _currentSellPrice.Text = "@ " + sellPrice.ToString();
        int itemScore = itemInven.GetScore();
        _currentBaseValue.Text =((int)equipAttList._equipAttributes[0].HitValues).ToString();
        _currentScore.Text = itemScore.ToString();
        FillAttList(_currentAttributeText, equipAttList);

        SetIcon(_currentIconAnchor, data);

        // show score advantage
        if (itemScore > equippedScore)
        {
            _currentScore.Text += "U";
            _currentScore.Color = _valueAdvanceColor;
        }
        else if (itemScore < equippedScore)
        {
            _currentScore.Text += "D";
            _currentScore.Color = _valueLowColor;
        }
        else
        {
            _currentScore.Color = new Color(213.0f / 255.0f, 197.0f / 255.0f, 153.0f / 255.0f);
        }

        // attack or def text
        if (_isWeapon)
        {
            _currentAttackIcon.Hide(false);
            _currentDefenceIcon.Hide(true);
        }
        else
        {
            _currentForgeDesc.Text = StringUtils.GetArmorAttributeStr((int)data._level, equipAttList);
            _currentAttackIcon.Hide(true);
            _currentDefenceIcon.Hide(false);
        }

        if (equipAttList._equipAttributes.Length > 1)
        {
            _currentAttributeTitle.Text = LanguageTextManager.GetString("IDS_ATTRIBUTE_TITLE");
        }
        else
            _currentAttributeTitle.Text = string.Empty;
    }

    /// <summary>
    /// Fills the equipped side from the equipped item's inventory record. It adds no score suffix,
    /// because only the current side is compared.
    /// </summary>
    private void SetEquippedItemInfo(ItemData data, ItemInfo info)
    {
        _equippedName.Text = LanguageTextManager.GetString(data._displayName);

        ItemData.ItemType type = ItemData.GetItemType(data);
        if (type == ItemData.ItemType.Armor)
        {
            ArmorData armorData = (ArmorData)data;
            _equippedName.Color = MBoxItemController._rareColors[armorData._rareColor - 1];
        }
        else if (type == ItemData.ItemType.Weapon)
        {
            WeaponData weaponData = (WeaponData)data;
            _equippedName.Color = MBoxItemController._rareColors[weaponData._rareColor - 1];
        }
        ItemInventory itemInven = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(info);
        _equippedMaxValue.Text = LanguageTextManager.GetString("IDS_MAX") + " " + CraftManager.GetInventoryItemMaxValue(itemInven).ToString();
        if (data._nameId == "DH_warrior0")
            _equippedMaxValue.Text = string.Empty;

        EquipAttList equipAttList = itemInven.EquipAttList;
        // Updates the special-equipment badge of the equipped side before the rest of its labels.
        SetEquipedEquipmentItem(data);

        _equippedForgeDesc.Text = GenerateForgeText(equipAttList, data._level);

        _equippedLevel.Text = string.Empty;

        // Computed the same way as the current side's sell price: score times factor, truncated.
        int sellPrice = (int)(itemInven.GetScore() * data._sellPrice);
        _equippedSellPrice.Text = "@ " + sellPrice.ToString();

        _equippedBaseValue.Text = ((int)equipAttList._equipAttributes[0].HitValues).ToString();
        _equippedScore.Text = itemInven.GetScore().ToString();
        FillAttList(_equippedAttributeText, equipAttList);

        SetIcon(_equippedIconAnchor, data);

        // attack or def text
        if (_isWeapon)
        {
            _equippedAttackIcon.Hide(false);
            _equippedDefenceIcon.Hide(true);
        }
        else
        {
            _equippedForgeDesc.Text = StringUtils.GetArmorAttributeStr((int)data._level, equipAttList);
            _equippedAttackIcon.Hide(true);
            _equippedDefenceIcon.Hide(false);
        }

        if (equipAttList._equipAttributes.Length > 1)
        {
            _equippedAttributeTitle.Text = LanguageTextManager.GetString("IDS_ATTRIBUTE_TITLE");
        }
        else
            _equippedAttributeTitle.Text = string.Empty;
    }

    /// <summary>
    /// Writes secondary attributes into the label slots. Index 0 holds the base value and is
    /// skipped, and attributes whose value is 0 or less are skipped without advancing the slot. For
    /// example, values [base, 5, 0, 7] fill slot 0 with 5 and slot 1 with 7, so the array must hold
    /// at least as many slots as there are positive secondary attributes.
    /// </summary>
    private void FillAttList(SpriteText[] des, EquipAttList res)
    {        
        ClearAttList(des);
        
        int i = 0;
        foreach (EquipAttributes atts in res._equipAttributes)
        {
            if (i == 0)
            {
                i++;
                continue;
            }
            if ((int)atts.HitValues <= 0)
                continue;
            // Converts the attribute's hit parameter back to its key, then looks up the weapon or
            // armor name text depending on _isWeapon; the localized string is a format taking the
            // value as an int.
            string skillKey = CraftManager.ReverseParseAttribute(atts.HitParames);
            string key = string.Empty;
            if (_isWeapon)
                key = CraftManager.GetWeaponAttName(skillKey);
            else
                key = CraftManager.GetArmorAttName(skillKey);
            des[i - 1].Text = string.Format(LanguageTextManager.GetString(key), (int)atts.HitValues);

            // Nature attributes and forged attributes get different colors so the player can tell
            // them apart.
            if (atts.IsNature)
                des[i - 1].Color = _natureAttColor;
            else
                des[i - 1].Color = _forgeAttColor;
            i++;
        }
    }

    private string GenerateForgeText(EquipAttList list, int itemLevel)
    {
        return StringUtils.GetEquipmentForgeStr(itemLevel, list);
    }

    /// <summary>
    /// Empties every slot first so attributes from a previously shown item do not remain when the
    /// new one has fewer.
    /// </summary>
    private void ClearAttList(SpriteText[] list)
    {
        foreach (SpriteText att in list)
        {
            att.Text = string.Empty;
        }
    }

    /// <summary>
    /// Closes the popup and gives input back. Without a saved popup control, the remembered control
    /// is restored when one exists or when this popup's control is still current. With a saved
    /// control that is this popup's own, the saved control is redirected to the level-select or
    /// store panel, whichever sits at local z 0, so a later restore does not return to this closed
    /// popup.
    /// </summary>
    public void Hide()
    {
        if(PopupManager.Instance.IsSaveControl == false)
        {
            if (_lastHandCtrl != null || IGMPadCtrlManager.Instance.CurPadCtrl == handCtrl)
            {
                IGMPadCtrlManager.Instance.CurPadCtrl = _lastHandCtrl;
                _lastHandCtrl = null;
            }
        }
        else
        {  
            if(PopupManager.Instance.SaveControl == handCtrl)
            {
                if(LevelSelectController.Instance._panel.transform.localPosition.z == 0)
                    PopupManager.Instance.SaveControl = LevelSelectController.Instance.handCtrl;
                else if(StoreUIController.Instance.gameObject.GetComponent<UIPanel>().transform.localPosition.z == 0)
                    PopupManager.Instance.SaveControl = StoreUIController.Instance.handCtrl;

                Logger.log(LOG_TYPE.HandCtrl, "_saveControl set to " + PopupManager.Instance.SaveControl.gameObject.name);
            }
        }
        
        // Removes the hook added in SetCurrentItemInfo; this runs on every close, including shows
        // where it was never added.
        PromotionData promotiondata = PromotionManager.Instance.getPromotionData("Recommended_weapon_discount");
        promotiondata.removeUI(_promotionUI);

        // Clearing these makes later button presses on a closed popup do nothing in BuyAndEquip
        // and skip the equip call in Equip.
        _storeData = null;
        _itemData = null;
        _itemInfo = null;
        _panel.Dismiss();
    
        
        
        // Ads stay off during the tutorial UI; otherwise they are re-enabled only for inventory
        // and store modes, and the other modes leave ad state unchanged.
        if (TutorialManager.Instance.IsTutorialUI)
        {
            PluginManager.Instance.ShowAd(false);
        }
        else if (_mode == ItemDetailMode.MODE_INVENTORY || _mode == ItemDetailMode.MODE_STORE)
        {
            PluginManager.Instance.ShowAd(true);
        }
        
        HomeUIController.Instance.isShowingCompare = false;

        if (AJavaTools.Properties.GetBuildType() == "amazon")
        {
            AAds.Amazon.Show((int)(Screen.width / 1.7), 0, 81);
        }
    }

    /// <summary>
    /// Replaces the icon under an anchor. Any earlier children named "icon" and "mask" are
    /// destroyed first so repeated shows do not stack copies; the new mask is placed 0.1 behind the
    /// icon on z and tinted with the item's mask color.
    /// </summary>
    private void SetIcon (Transform anchor, ItemData data)
    {
        Transform child = anchor.FindChild("icon");
        if (null != child)
        {
            Destroy(child.gameObject);
        }

        Transform childMask = anchor.FindChild("mask");
        if (null != childMask)
        {
            Destroy(childMask.gameObject);
        }

        GameObject iconInstance = data.PicPrefab;
        GameObject icon = Instantiate(iconInstance) as GameObject;
        icon.transform.parent = anchor;
        icon.name = "icon";

        icon.transform.localPosition = new Vector3(0, 0, 0);

        GameObject maskInstance = data.MaskPrefab;
        GameObject mask = Instantiate(maskInstance) as GameObject;
        mask.transform.parent = anchor;
        mask.name = "mask";

        mask.transform.localPosition = new Vector3(0, 0, -0.1f);
        Color color = data._maskColor;
        mask.GetComponent<PackedSprite>().Color = color;

    }
    
    private int GetStoreItemScore(EquipAttList attList, ItemData data)
    {
        float result = 0.0f;
        if (ItemData.GetItemType(data) == ItemData.ItemType.Armor)
        {

            foreach (EquipAttributes att in attList._equipAttributes)
            {
                result += att.HitValues * CraftManager.GetArmorAttValue(att.HitParames, data._level);
            }
        }
        else if (ItemData.GetItemType(data) == ItemData.ItemType.Weapon)
        {
            foreach (EquipAttributes att in attList._equipAttributes)
            {
                result += att.HitValues * CraftManager.GetWeaponAttValue(att.HitParames, data._level);
            }
        }
        return (int)result;
    }

    /// <summary>
    /// Equips the shown owned item, then refreshes the player preview, the store values and the
    /// inventory view before closing. The refreshes and Hide run even when _itemData is null.
    /// </summary>
    public void Equip()
    {
        if (null != _itemData)
        {

            if (_mode == ItemDetailMode.MODE_RECOMMEND_WEAPON)
            {
                // In recommend mode the store overload never set _itemInfo, so the owned copy's
                // record is fetched from the inventory here.
                _itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(_itemData).ItemInfo;
            }

            ItemData.ItemType type = ItemData.GetItemType(_itemData);
            if (type == ItemData.ItemType.Weapon)
            {
                GameManager.Instance.PlayerProfile.EquipItem(_itemData, _itemInfo);
            }
            else if (type == ItemData.ItemType.Armor)
            {
                GameManager.Instance.PlayerProfile.EquipItem(_itemData, _itemInfo);
            }

            SoundManager.Instance.PlaySoundEffect("ui_equip");
        }

        PlayerSimple.Instance.UpdateEquips();
        StoreUIController.Instance.RefreshBasicValue();
        InventoryController.Instance.RefreshEquipInfo();
        InventoryController.Instance.RefreshButtons();

        // Rebuilds the recommended-item display so it reflects the newly equipped gear before the
        // popup closes.
        if(_mode == ItemDetailMode.MODE_RECOMMEND_WEAPON)
        {
            LevelSelectController.Instance.SetupRecommondWeaponOrArmor();
        }
        Hide();
    }

    /// <summary>
    /// Charges the store cost, adds one copy of the entry's first item with base attributes, equips
    /// it and sends purchase tracking; on failure it shows a not-enough-currency popup. It closes
    /// through Hide either way.
    /// </summary>
    public void BuyAndEquip()
    {
        if(_storeData == null)
            return;
        
        Cost buyCost = new Cost();
        if (_isSaleOff)
        {
            buyCost += _storeData._saleOffBuyCost;
        }
        else
        {
            buyCost += _storeData.BuyCost;
        }

        // Applies the same active discount that SetCurrentItemInfo displayed, scaling both
        // currencies before the charge is attempted.
        if (_mode == ItemDetailMode.MODE_RECOMMEND_WEAPON)
        {
            PromotionData promotiondata = PromotionManager.Instance.getPromotionData("Recommended_weapon_discount");
            if (promotiondata.isInTime())
            {
                buyCost.HardCurrency = promotiondata.scaleInt(buyCost.HardCurrency);
                buyCost.SoftCurrency = promotiondata.scaleInt(buyCost.SoftCurrency);
            }
        }

        if (GameManager.Instance.PlayerProfile.TryApplyCost(buyCost, "Equip " + _storeData._displayName, "DEBIT_IN_APP_PURCHASE", "Equip " + _storeData._displayName))
        {
            // buy
            HomeUIController.Instance.isShowingCompare = false;
            // Only the first item listed in the store entry is granted; it gets a fresh inventory
            // record and the attribute list built by GetAttList.
            ItemData item = GameManager.Instance.ItemDatabase[_storeData._items[0].ItemID];
            ItemInfo info = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
            EquipAttList list = GetAttList(item);
            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(item, info, list, 1);

            // equip
            ItemData.ItemType type = ItemData.GetItemType(item);
            if (null != item)
            {
                if (type == ItemData.ItemType.Weapon)
                {
                    GameManager.Instance.PlayerProfile.EquipItem(item, info);
                }
                else if (type == ItemData.ItemType.Armor)
                {
                    GameManager.Instance.PlayerProfile.EquipItem(item, info);
                }

                SoundManager.Instance.PlaySoundEffect("ui_equip");
            }

            PlayerSimple.Instance.UpdateEquips();
            StoreUIController.Instance.RefreshBasicValue();
            if(_mode == ItemDetailMode.MODE_RECOMMEND_WEAPON)
            {
                LevelSelectController.Instance.SetupRecommondWeaponOrArmor();
            }

            

            // Tracking depends on mode: recommended purchases log hard-currency use and a compare
            // buy, and store purchases with no soft cost log hard-currency use by weapon or armor,
            // otherwise soft-currency use.
            if(_mode == ItemDetailMode.MODE_RECOMMEND_WEAPON)
            {
                IntentionManager.Instance.IsBuyRecommned = true;
                PluginManager.Instance.trackHcConsume( PluginManager.HcSource.E_HCS_RECOMMEND, item._nameId, PluginManager.HcConsumeType2.stageSelect, buyCost.HardCurrency );
                PluginManager.Instance.trackCompareBuy(item._nameId);
            }
            else if (_mode == ItemDetailMode.MODE_STORE)
            {
                if (buyCost.SoftCurrency <= 0)
                {
                    PluginManager.HcConsumeType3 hcConsumeType3 = PluginManager.HcConsumeType3.weapon;
                    if(type == ItemData.ItemType.Armor)
                    {
                        hcConsumeType3 = PluginManager.HcConsumeType3.armor;   
                    }
                    PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_STORE, _storeData.Id, PluginManager.HcConsumeType2.equipment, hcConsumeType3, buyCost.HardCurrency);
                    PluginManager.Instance.trackCompareBuy(_storeData.Id);
                }
                else
                {
                    PluginManager.Instance.trackScConsume("Health_Potion_In_Store", buyCost.SoftCurrency, _storeData.Id);
                }
            }
        }
        else
        {
            // The popup chosen for insufficient funds is based on whether the entry's normal cost
            // includes hard currency.
            if (_storeData.BuyCost.HardCurrency > 0)
            {
                PopupManager.Instance.ShowHcNotEnough();
            }
            else
            {
                PopupManager.Instance.ShowScNotEnough();
            }
        }

        HomeUIController.Instance.RefreshInventoryCountText();
        Hide();
    }

    /// <summary>
    /// Builds the attribute list for a newly bought item from the item data's minimum values: the
    /// base physical damage or resist first, then up to three extra attributes whose id is neither
    /// null nor "0", in order. Other item types return an empty list.
    /// </summary>
    private EquipAttList GetAttList(ItemData data)
    {
        EquipAttList result = ScriptableObject.CreateInstance<EquipAttList>() as EquipAttList;
        result.name = "CreateAttForPurchaseStoreItem";

        switch (ItemData.GetItemType(data))
        {
            case ItemData.ItemType.Weapon:
                WeaponData weaponData = (WeaponData)data;

                int basicAttMin = weaponData._basicAttMin;
                result.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, basicAttMin, true);

                if (weaponData._attrId1 != null && weaponData._attrId1 != "0")
                {
                    EW_HIT_PARAMS attr1 = CraftManager.ParseAttribute(weaponData._attrId1);
                    result.AddParam(attr1, weaponData._attrMin1, true);
                }

                if (weaponData._attrId2 != null && weaponData._attrId2 != "0")
                {
                    EW_HIT_PARAMS attr2 = CraftManager.ParseAttribute(weaponData._attrId2);
                    result.AddParam(attr2, weaponData._attrMin2, true);
                }

                if (weaponData._attrId3 != null && weaponData._attrId3 != "0")
                {
                    EW_HIT_PARAMS attr3 = CraftManager.ParseAttribute(weaponData._attrId3);
                    result.AddParam(attr3, weaponData._attrMin3, true);
                }  
                break;
            case ItemData.ItemType.Armor:
                ArmorData armorData = (ArmorData)data;
                
                int basicDefMin = armorData._basicDefMin;
                result.AddParam(EW_HIT_PARAMS.PHYSICAL_RESIST, basicDefMin, true);

                if (armorData._attrId1 != null && armorData._attrId1 != "0")
                {
                    EW_HIT_PARAMS attr1 = CraftManager.ParseAttribute(armorData._attrId1);
                    result.AddParam(attr1, armorData._attrMin1, true);
                }

                if (armorData._attrId2 != null && armorData._attrId2 != "0")
                {
                    EW_HIT_PARAMS attr2 = CraftManager.ParseAttribute(armorData._attrId2);
                    result.AddParam(attr2, armorData._attrMin2, true);
                }

                if (armorData._attrId3 != null && armorData._attrId3 != "0")
                {
                    EW_HIT_PARAMS attr3 = CraftManager.ParseAttribute(armorData._attrId3);
                    result.AddParam(attr3, armorData._attrMin3, true);
                }
                break;
            default:
                break;
        }
        return result;
    }

    /// <summary>
    /// Score colors for the current side: advance when it beats the equipped item, low when it
    /// falls short.
    /// </summary>
    public Color _valueAdvanceColor;
    public Color _valueLowColor;
    /// <summary>
    /// Attribute label colors chosen in FillAttList by each attribute's IsNature flag.
    /// </summary>
    public Color _natureAttColor;
    public Color _forgeAttColor;

    /// <summary>
    /// Weapon or armor flag of the item on show, set by ShowDetail and read by every fill method
    /// and FillAttList; it must be set before any of them run.
    /// </summary>
    private bool _isWeapon = false;
}
