/*
 * Drives one card in the store list. FillData stores a StoreData entry, looks up its first item,
 * sorts the entry into weapon, armor, element, drug, pack or bank, and then repaints the card's
 * widgets. SetupStoreCard runs a fixed sequence: shared setup, a per-type setup, score comparison,
 * sale pricing, the time-limit banner and the one-time recommended IAP timer. Later steps
 * overwrite price and score text written by earlier ones. Three coroutines, started by name, count
 * down the visibility, sale and recommendation windows. Buy and ShowDetail are button callbacks
 * wired by name, and they read state cached during setup, such as the sale flag and the owned
 * count.
 */
using System.Collections;
using System;
using UnityEngine;

public class StoreCardBoxController : MonoBehaviour
{
    /// <summary>
    /// Shown only for the fixed list of item name ids checked in SetupCommon, and hidden for every
    /// other item that has item data.
    /// </summary>
    public SpriteText pvpSpec;
    /// <summary>
    /// Entry last passed to FillData. Every setup method and Buy read it, so FillData must run
    /// before any of them.
    /// </summary>
    private StoreData _storeData;
    public StoreData StoreData
    {
        get { return _storeData; }
    }
    /// <summary>
    /// Data of the first item in the entry, looked up in FillData. For packs and bank entries it
    /// still refers to Items[0] only.
    /// </summary>
    private ItemData _itemData;
    /// <summary>
    /// Base attribute list built from the item's minimum stats by GetAttList. It feeds the score,
    /// the usage text and the detail view.
    /// </summary>
    private EquipAttList _attList;
    /// <summary>
    /// Card category chosen by GetStoreItemType. It picks the per-type setup in SetupStoreCard and
    /// the purchase path in Buy.
    /// </summary>
    private EW_STORE_ITEM_TYPE _type;
    public SpriteText _itemName;
    public SpriteText _itemScore;
    public SpriteText _itemBasicValue;
    public SpriteText _maxValue;
    public UIButton _detailButton;

    //right-side item price
    public SpriteText _sellPrice;
    public SpriteText _freeText;
    
    public Transform _itemIconAnchor;
    public SpriteBase _locked;
    public SpriteText _lockText;
    public SpriteBase _attIcon;
    public SpriteBase _defIcon;
    public SpriteText _itemCount;
    public SpriteText _itemUsageDes;
    public SpriteBase _featuredBar;
    public SpriteText _featuredText;
    public UIButton _buyButton;
    public SpriteText _ownCountText;
    /// <summary>
    /// Owned amount read from the inventory for drug and element cards. Buy compares it with the hp
    /// potion cap, so it is only as fresh as the last setup or RefreshOwnCount.
    /// </summary>
    int _ownCount;
    public SpriteText _attributeCountText;
    public SpriteBase _timeLimitBg;
    public SpriteText _timeLimitTextLimit;
    public SpriteText _timeLimitTextTime;

    public SpriteBase _iapRecommendTimeLimitBg;
    public SpriteText _iapRecommendLimitText;
    public SpriteText _iapRecommendTimeText;

    //On Sale
    public SpriteBase _onSaleBg;
    public SpriteText _onSaleNumberText;
    public SpriteText _onSaleText;
    public SpriteText _onSaleOldPriceText;
    /// <summary>
    /// Set by SetupSaleInfo when a sale is in effect. Buy and ShowDetail use it to charge or show
    /// the sale cost instead of the base cost.
    /// </summary>
    bool _isSaleOff;
    //sale time limit
    bool _isSaleOffLimit;
    /// <summary>
    /// Sale window bounds parsed from comma-split strings in SetupSaleInfo. CountDownSaleOffLimit
    /// reads them on every tick.
    /// </summary>
    DateTime _saleStartTime;
    DateTime _saleEndTime;

    //visible limit
    bool _isVisibleLimit;
    /// <summary>
    /// End of the visibility window. When the PST clock passes it, the card removes itself from the
    /// store list.
    /// </summary>
    DateTime _visibleEndTime;


    //New Ribbon
    public SpriteBase _newBg;
    public SpriteText _newText;

    //item pack
    public Transform _itemPackIconAnchorOne;
    public Transform _itemPackIconAnchorTwo;
    public Transform _itemPackIconAnchorThree;

    public SpriteText _itemPackCountTextOne;
    public SpriteText _itemPackCountTextTwo;
    public SpriteText _itemPackCountTextThree;

    //item pack icon scale
    public float _itemPackOneScale = .7f;
    /// <summary>
    /// Uniform scales for the second and third bundle icons. The first slot uses _itemPackOneScale,
    /// which defaults to 0.7.
    /// </summary>
    public float _itemPackTwoScale = .6f;
    public float _itemPackThreeScale = .6f;

    //iap
    public SpriteText _iapCountText;
    public SpriteText _iapBonusText;
    public UIButton _iapGiftButton;
    public SpriteText _iapGiftText;
    public Transform _iapGiftIconAnchor;

    //colortag
    public string _priceColorTag;
    /// <summary>
    /// Prefix strings placed before the price digits. The old price, the sale price and the normal
    /// price each use their own tag.
    /// </summary>
    public string _oldPriceColorTag;
    public string _onSalePriceColorTag;

    //major hat tag
    public PackedSprite  _fancyHatIcon;

    /// <summary>
    /// Only the buy button label is set here. All other text is written when FillData runs.
    /// </summary>
    void Start()
    {
        _buyButton.Text = LanguageTextManager.GetString("IDS_BUTTON_BUY");
    }

    /// <summary>
    /// Ends all countdowns while the card is inactive. OnEnable restarts the visibility and sale
    /// countdowns from their flags.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Restarts the countdowns whose flags the last FillData left set. Stopping by name first keeps
    /// a single instance running. The recommended IAP countdown is not restarted here.
    /// </summary>
    void OnEnable()
    {
        if (_isVisibleLimit)
        {
            StopCoroutine("CountDownVisibleLimit");
            StartCoroutine("CountDownVisibleLimit");
        }
        if (_isSaleOffLimit)
        {
            StopCoroutine("CountDownSaleOffLimit");
            StartCoroutine("CountDownSaleOffLimit");
        }
    }

    /// <summary>
    /// Entry point for filling or reusing a card. Order matters: _storeData is assigned before
    /// GetStoreItemType because that method reads the field, not its argument, for single-item
    /// entries. Items must hold at least one entry, since Items[0] is looked up unconditionally.
    /// </summary>
    public void FillData(StoreData data)
    {
        _storeData = data;
        _type = GetStoreItemType(data);
        _itemData = GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID];
        _attList = GetAttList(_itemData);
        SetupStoreCard();
    }

    void SetAttributeCount()
    {
        if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR || _type == EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON)
        {
            int attCount = _attList.GetAttCount();
            if (attCount > 0)
                _attributeCountText.Text = string.Empty;
            else
                _attributeCountText.Text = string.Empty;
        }
        else
            _attributeCountText.Text = string.Empty;
    }

    /// <summary>
    /// Counts down to _visibleEndTime once a second using the same PST clock as the sale checks.
    /// When the end time passes, the card asks the store list to remove it. This coroutine is
    /// started by name, so StopCoroutine by name, StopAllCoroutines or disabling the card ends it.
    /// </summary>
    private IEnumerator CountDownVisibleLimit()
    {
        // The PST clock is read again on each pass, so the text tracks real time. A card whose end
        // is already past skips the loop and is removed at once.
        while (TimeUtils.GetPSTDateTime().CompareTo(_visibleEndTime) <= 0)
        {
            TimeSpan leftTimeSpan = _visibleEndTime.Subtract(TimeUtils.GetPSTDateTime());
            _timeLimitTextTime.Text = TimeUtils.GetTimeString(leftTimeSpan);
            yield return new WaitForSeconds(1f);
        }

        //remove from scrollview
        StoreUIController.Instance.RemoveItem(this);
    }

    private IEnumerator CountDownSaleOffLimit()
    {
        // The loop condition uses the time read on the previous pass, so the exit can lag the real
        // end of the sale by up to one second.
        DateTime dtNow = TimeUtils.GetPSTDateTime();
        // Runs only while now is inside the inclusive window [start, end]. A sale that has not
        // started yet exits immediately.
        while (dtNow.CompareTo(_saleEndTime) <= 0 && dtNow.CompareTo(_saleStartTime) >= 0)
        {
            dtNow = TimeUtils.GetPSTDateTime();
            TimeSpan leftTimeSpan = _saleEndTime.Subtract(dtNow);
            _timeLimitTextTime.Text = TimeUtils.GetTimeString(leftTimeSpan);
            yield return new WaitForSeconds(1f);
        }
        // After the window closes, SetupSaleInfo finds the sale inactive and restores the normal
        // price. SetupTimeLimit then hides the banner unless a visibility limit is still active.
        SetupSaleInfo();
        SetupTimeLimit();
    }

    /// <summary>
    /// Counts down the one-time recommended IAP offer on the device's local clock, unlike the PST
    /// clock used by the other countdowns. Each pass recomputes the window from the profile's start
    /// string plus the entry's duration. It stops when the offer is bought, the start is cleared,
    /// the recommended id changes or now falls outside the window. The banner is then hidden.
    /// </summary>
    private IEnumerator CountDownOneTimeRecommendIapTimeLimit() {

        // The while condition repeats the eligibility rules of SetupOneTimeRecommendIapTimeLimit,
        // so a profile change during the countdown ends it on the next pass.
        while (_storeData._isIap && _storeData._isJustOneTimeRecommendIap && false == GameManager.Instance.PlayerProfile.IsIapRecommendBought && string.Empty != GameManager.Instance.PlayerProfile.IapRecommendStartTime && _storeData.IapCost.IapId.Equals(GameManager.Instance.PlayerProfile.IapRecommendId))
        {
            DateTime localNow = DateTime.Now;
            DateTime startTime = TimeUtils.ConvertFromStringWithSplit(GameManager.Instance.PlayerProfile.IapRecommendStartTime, ",");
            DateTime endTime = TimeUtils.ConvertFromStringWithSplit(GameManager.Instance.PlayerProfile.IapRecommendStartTime, ",");
            // The end is the start plus the entry's duration string. For example, a start at 10:00
            // with a two-hour duration gives an end of 12:00.
            TimeSpan span = TimeUtils.GetTimeSpanFromString(_storeData._justOneTimeRecommendIapDuration);
            endTime = endTime.Add(span);

            // Leaving the window breaks out without waiting and falls through to hiding the three
            // banner widgets.
            if (localNow.CompareTo(startTime) < 0 || localNow.CompareTo(endTime) > 0)
                break;

            TimeSpan leftTimeSpan = endTime.Subtract(localNow);
            _iapRecommendTimeText.Text = TimeUtils.GetTimeString(leftTimeSpan);
            yield return new WaitForSeconds(1f);
        }

        _iapRecommendTimeLimitBg.Hide(true);
        _iapRecommendLimitText.Hide(true);
        _iapRecommendTimeText.Hide(true);
    }

    /// <summary>
    /// Shows the recommendation banner and starts its countdown only for IAP entries flagged as
    /// one-time recommended, not yet bought, whose IAP id matches the profile's recommended id and
    /// whose window holds the local time. In every other case it stops the countdown and hides the
    /// three widgets.
    /// </summary>
    private void SetupOneTimeRecommendIapTimeLimit()
    {
        if (_storeData._isJustOneTimeRecommendIap && _storeData._isIap)
        {
            DateTime localNow = DateTime.Now;
            // The profile's start string is parsed here, before the condition below checks it
            // against the empty string.
            DateTime startTime = TimeUtils.ConvertFromStringWithSplit(GameManager.Instance.PlayerProfile.IapRecommendStartTime, ",");
            DateTime endTime = TimeUtils.ConvertFromStringWithSplit(GameManager.Instance.PlayerProfile.IapRecommendStartTime, ",");
            TimeSpan span = TimeUtils.GetTimeSpanFromString(_storeData._justOneTimeRecommendIapDuration);
            endTime = endTime.Add(span);

            if (localNow.CompareTo(startTime) >= 0 && localNow.CompareTo(endTime) <= 0 && false == GameManager.Instance.PlayerProfile.IsIapRecommendBought && string.Empty != GameManager.Instance.PlayerProfile.IapRecommendStartTime && _storeData.IapCost.IapId.Equals(GameManager.Instance.PlayerProfile.IapRecommendId))
            {
                // Restarted rather than only started, so refilling a recycled card never leaves
                // two countdowns writing the same label.
                StopCoroutine("CountDownOneTimeRecommendIapTimeLimit");
                StartCoroutine("CountDownOneTimeRecommendIapTimeLimit");
                _iapRecommendTimeLimitBg.Hide(false);
                _iapRecommendLimitText.Hide(false);
                _iapRecommendTimeText.Hide(false);
            }
            else
            {
                StopCoroutine("CountDownOneTimeRecommendIapTimeLimit");
                _iapRecommendTimeLimitBg.Hide(true);
                _iapRecommendLimitText.Hide(true);
                _iapRecommendTimeText.Hide(true);
            }
            
        }
        else
        {
            StopCoroutine("CountDownOneTimeRecommendIapTimeLimit");
            _iapRecommendTimeLimitBg.Hide(true);
            _iapRecommendLimitText.Hide(true);
            _iapRecommendTimeText.Hide(true);
        }
    }

    //setup common ui
    private void SetupStoreCard()
    {
        // SetupCommon runs first. It clears leftovers from a recycled card and writes the base
        // price, which later steps may overwrite.
        SetupCommon();

        // STORE_ITEM_NONE falls to the default case and keeps only the common setup.
        switch (_type)
        {
            case EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON:
                SetupWeapon();
                break;
            case EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR:
                SetupArmor();
                break;
            case EW_STORE_ITEM_TYPE.STORE_ITEM_ELEMENT:
                SetupElement();
                break;
            case EW_STORE_ITEM_TYPE.STORE_ITEM_DRUG:
                SetupDrug();
                break;
            case EW_STORE_ITEM_TYPE.STORE_ITEM_PACK:
                SetupPack();
                break;
            case EW_STORE_ITEM_TYPE.STORE_ITEM_BANK:
                SetupBank();
                break;
            default:
                break;
        }
        // Runs after the per-type setup and overwrites the plain score written by SetupWeapon and
        // SetupArmor with the comparison version.
        SetBasicValue();
        // Sale setup comes after the per-type setup, so the sale or normal price replaces any
        // price written there, including the level-based hp potion price.
        SetupSaleInfo();
        // SetupTimeLimit depends on flags set by SetupCommon and SetupSaleInfo. When neither limit
        // applies it calls StopAllCoroutines, so the recommended IAP countdown is started after
        // it.
        SetupTimeLimit();
        SetupOneTimeRecommendIapTimeLimit();
    }

    /// <summary>
    /// Decides whether the entry is on sale now and writes the sale badge, old price and current
    /// price. A sale exists when _saleOff is at least 1E-05. If both time strings are "0" the sale
    /// has no window; otherwise it applies only inside the PST window and also drives
    /// CountDownSaleOffLimit.
    /// </summary>
    private void SetupSaleInfo()
    {
        DateTime dtNow = TimeUtils.GetPSTDateTime();
        // Reset before evaluation so a card reused for an entry without a timed sale does not keep
        // the previous entry's flag.
        _isSaleOffLimit = false;
        bool isSale = false;
        if (_storeData._saleOff >= 1E-05f)
        {
            if (_storeData._saleStartTime != "0" && _storeData._saleEndTime != "0")
            {
                _saleStartTime = TimeUtils.ConvertFromStringWithSplit(_storeData._saleStartTime, ",");
                _saleEndTime = TimeUtils.ConvertFromStringWithSplit(_storeData._saleEndTime, ",");
                if (dtNow.CompareTo(_saleStartTime) >= 0 && dtNow.CompareTo(_saleEndTime) <= 0)
                {
                    isSale = true;
                    _isSaleOffLimit = true;
                }
                else
                {
                    isSale = false;
                }
            }
            else
            {
                isSale = true;
            }
        }

        // Always stopped first, so a refill cancels any countdown from the previous entry before
        // one may start again.
        StopCoroutine("CountDownSaleOffLimit");
        if (_isSaleOffLimit)
        {
            StartCoroutine("CountDownSaleOffLimit");
        }

        if (isSale)
        {
            _isSaleOff = true;
            _onSaleBg.Hide(false);
            // The small epsilon keeps float values just under a whole percent from truncating a
            // step low. For example, _saleOff 0.3 gives (int)(0.3001 * 100) = 30, shown as 30%.
            _onSaleNumberText.Text = ((int)((_storeData._saleOff + 0.0001f) * 100f)).ToString() + "%";
            if (_type != EW_STORE_ITEM_TYPE.STORE_ITEM_BANK)
                _onSaleText.Text = LanguageTextManager.GetString("IDS_SALE_OFF");
            else
                _onSaleText.Text = LanguageTextManager.GetString("IDS_IAP_SELL_BONUS");

            if (_type != EW_STORE_ITEM_TYPE.STORE_ITEM_BANK)
            {
                // The old price shows hard currency with the # prefix when any hard cost is set,
                // otherwise soft currency with @.
                if (_storeData.BuyCost.HardCurrency > 0)
                    _onSaleOldPriceText.Text = "# " + _oldPriceColorTag + StringUtils.GetSplitNumberString(_storeData.BuyCost.HardCurrency);
                else
                    _onSaleOldPriceText.Text = "@ " + _oldPriceColorTag + StringUtils.GetSplitNumberString(_storeData.BuyCost.SoftCurrency);

                // The hp potion's base price comes from PotionManager by player level, not from
                // BuyCost, so its old price is replaced here.
                if (null != _itemData && _itemData._nameId == "potion_hp")
                {
                    int playerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
                    int oldHpPotionPrice = PotionManager.Instance.GetHpPotionPrice(playerLevel);

                    _onSaleOldPriceText.Text = "@ " + _oldPriceColorTag + StringUtils.GetSplitNumberString(oldHpPotionPrice);
                }
            }
            else
            {
                _onSaleOldPriceText.Text = string.Empty;
            }
            // Non-bank cards show the separate sale cost. A sale cost of zero hard and zero soft
            // shows the free label instead of a price.
            Cost sellCost = _storeData._saleOffBuyCost;

            if (_type != EW_STORE_ITEM_TYPE.STORE_ITEM_BANK)
            {
                if (sellCost.HardCurrency == 0 && sellCost.SoftCurrency == 0)
                {
                    _sellPrice.Text = string.Empty;
                    _freeText.Text = LanguageTextManager.GetString("IDS_FREE");
                }
                else if (sellCost.HardCurrency > 0)
                {
                    _freeText.Text = string.Empty;
                    _sellPrice.Text = "# " + _onSalePriceColorTag + StringUtils.GetSplitNumberString(sellCost.HardCurrency);
                }
                else if (sellCost.SoftCurrency > 0)
                {
                    _freeText.Text = string.Empty;
                    _sellPrice.Text = "@ " + _onSalePriceColorTag + StringUtils.GetSplitNumberString(sellCost.SoftCurrency);
                }
            }
            else
            {
                // Bank entries show the sale amount of currency granted. It is formatted with the
                // hard or soft template depending on which base count is positive; with both zero
                // the format stays empty.
                string format = string.Empty;
                if (_storeData.IapCost._hcCount > 0)
                    format = LanguageTextManager.GetString("IDS_IAP_CARD_AMOUNT_HC_ANDROID");
                else if (_storeData.IapCost._scCount > 0)
                    format = LanguageTextManager.GetString("IDS_IAP_CARD_AMOUNT_SC");
                // Hard and soft counts are summed into one shown number. For example, 500 hard and
                // 0 soft give 500.
                int saleOffIapCost = _storeData.SaleOffIapCost._hcCount + _storeData.SaleOffIapCost._scCount;
                string countStr = StringUtils.GetSplitNumberString(saleOffIapCost);
                _iapCountText.Text = string.Format(format, countStr);

                // The bank price is the store's product price string for the IAP id, not a
                // currency cost.
                _sellPrice.Text = _priceColorTag + IAPManager.Instance.GetProductPriceStr(_storeData.IapCost.IapId);
                _freeText.Text = string.Empty;
            }

            if (null != _itemData && _itemData._nameId == "potion_hp")
            {
                int playerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
                // The sale price is the level price times _saleOff, rounded to nearest by adding
                // 0.5 before truncating. For example, 125 at 0.3 gives 37.5 + 0.5 = 38. Buy
                // computes the same value, so the charge matches the label.
                int hpPotionPrice = (int)(PotionManager.Instance.GetHpPotionPrice(playerLevel) * _storeData._saleOff + 0.5f);

                _sellPrice.Text = "@ " + _onSalePriceColorTag + StringUtils.GetSplitNumberString(hpPotionPrice);
                _freeText.Text = string.Empty;
            }
        }
        else
        {
            _isSaleOff = false;
            _onSaleBg.Hide(true);
            _onSaleNumberText.Text = string.Empty;
            _onSaleText.Text = string.Empty;
            _onSaleOldPriceText.Text = string.Empty;

            // Without a sale the badge is cleared and the base BuyCost is shown, mirroring the
            // sale branch.
            Cost sellCost = _storeData.BuyCost;

            if (_type != EW_STORE_ITEM_TYPE.STORE_ITEM_BANK)
            {
                if (sellCost.HardCurrency == 0 && sellCost.SoftCurrency == 0)
                {
                    _sellPrice.Text = string.Empty;
                    _freeText.Text = LanguageTextManager.GetString("IDS_FREE");
                }
                else if (sellCost.HardCurrency > 0)
                {
                    _freeText.Text = string.Empty;
                    _sellPrice.Text = "# " + _priceColorTag + StringUtils.GetSplitNumberString(sellCost.HardCurrency);
                }
                else if (sellCost.SoftCurrency > 0)
                {
                    _freeText.Text = string.Empty;
                    _sellPrice.Text = "@ " + _priceColorTag + StringUtils.GetSplitNumberString(sellCost.SoftCurrency);
                }
            }
            else
            {
                string format = string.Empty;
                if (_storeData.IapCost._hcCount > 0)
                    format = LanguageTextManager.GetString("IDS_IAP_CARD_AMOUNT_HC_ANDROID");
                else if (_storeData.IapCost._scCount > 0)
                    format = LanguageTextManager.GetString("IDS_IAP_CARD_AMOUNT_SC");
                int iapCost = _storeData.IapCost._hcCount + _storeData.IapCost._scCount;
                string countStr = StringUtils.GetSplitNumberString(iapCost);
                _iapCountText.Text = string.Format(format, countStr);
            }

            // The normal hp potion price is the level-based PotionManager price, which again
            // overrides BuyCost.
            if (null != _itemData && _itemData._nameId == "potion_hp")
            {
                int playerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
                int hpPotionPrice = PotionManager.Instance.GetHpPotionPrice(playerLevel);

                _sellPrice.Text = "@ " + _priceColorTag + StringUtils.GetSplitNumberString(hpPotionPrice);
                _freeText.Text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Shows the LIMIT banner when either a timed sale or a visibility limit is active. The
    /// remaining-time text itself is written by the countdowns.
    /// </summary>
    private void SetupTimeLimit()
    {
        if (_isSaleOffLimit || _isVisibleLimit)
        {
            _timeLimitBg.Hide(false);
            _timeLimitTextLimit.Text = LanguageTextManager.GetString("IDS_LIMIT");
        }
        else
        {
            // Stops every coroutine on this card, including any countdown started earlier in the
            // same refill.
            StopAllCoroutines();
            _timeLimitBg.Hide(true);
            _timeLimitTextLimit.Text = string.Empty;
            _timeLimitTextTime.Text = string.Empty;
        }
    }

    /// <summary>
    /// Resets widgets a recycled card may still carry. It then fills the name and its color, the
    /// base price, the icon, the featured and new ribbons, the lock state and the buy button. It
    /// also decides the visibility limit and starts its countdown.
    /// </summary>
    private void SetupCommon()
    {
        // With no item data, the PvP note keeps whatever visibility it had before.
        if (_itemData != null)
        {
            // A fixed set of item name ids gets the PvP info line, and every other item hides it.
            if ( _itemData._nameId == "SHOP_DAS_warrior_16ss_pvp_o_76"
                || _itemData._nameId == "SHOP_AD_warrior_16axe_pvp_o_76"
                || _itemData._nameId == "SHOP_DA_warrior16_pvp_o_76"
                || _itemData._nameId == "SHOP_DB_warrior16_pvp_o_76" 
                || _itemData._nameId == "SHOP_DH_warrior16_pvp_o_76" 
                || _itemData._nameId == "SHOP_DL_warrior16_pvp_o_76" 
                || _itemData._nameId == "SHOP_DS_warrior16_pvp_o_76"
                ) {
                pvpSpec.Text = LanguageTextManager.GetString("IDS_SHOP_PVP_INFO");
                pvpSpec.Hide(false);
            }
            else {
                pvpSpec.Hide(true);
            }
        }
        // The recommendation banner is hidden here and shown again only by
        // SetupOneTimeRecommendIapTimeLimit.
        _fancyHatIcon.Hide(true);
        _iapRecommendTimeLimitBg.Hide(true);
        _iapRecommendLimitText.Hide(true);
        _iapRecommendTimeText.Hide(true);
        
        //iap control
        _iapGiftButton.controlIsEnabled = false;
        // The gift button and text are hidden by default. SetupBank shows them for single-item
        // bank entries.
        _iapGiftButton.Hide(true);
        _iapGiftText.Hide(true);
        //destroy icon if exist for recycled cellview
        Transform iapIconTransform = _iapGiftIconAnchor.Find("icon");
        // Children are found by name, so the names given when icons are created must match these
        // lookups.
        if (null != iapIconTransform)
        {
            GameObject.Destroy(iapIconTransform.gameObject);
        }

        _maxValue.Text = string.Empty;
        // The display name is a language key that is resolved here.
        _itemName.Text = LanguageTextManager.GetString(_storeData._displayName);
        // Six subscription-style ids get the rare color at index 2, and everything else gets the
        // default name color. SetupWeapon and SetupArmor later override the color by rarity.
        if (_storeData._id.Equals("iap_hc_1_sub") || _storeData._id.Equals("iap_hc_2_sub") || _storeData._id.Equals("iap_hc_3_sub") || _storeData._id.Equals("iap_hc_4_sub") || _storeData._id.Equals("iap_hc_5_sub") || _storeData._id.Equals("iap_hc_6_sub"))
        {
            _itemName.Color = MBoxItemController._rareColors[2];
        }
        else {
            _itemName.Color = MBoxItemController._itemNameDefaultColor;
        }
        _iapCountText.Text = string.Empty;
        _iapBonusText.Text = string.Empty;
        // Writes the base price from BuyCost, which SetupSaleInfo rewrites afterwards.
        Cost cost = _storeData.BuyCost;
        if (cost.HardCurrency == 0 && cost.SoftCurrency == 0)
        {
            _sellPrice.Text = string.Empty;
            _freeText.Text = LanguageTextManager.GetString("IDS_FREE");
        }
        else if (cost.HardCurrency > 0)
        {
            _freeText.Text = string.Empty;
            _sellPrice.Text = "# " + _priceColorTag + StringUtils.GetSplitNumberString(cost.HardCurrency);
        }
        else if (cost.SoftCurrency > 0)
        {
            _freeText.Text = string.Empty;
            _sellPrice.Text = "@ " + _priceColorTag + StringUtils.GetSplitNumberString(cost.SoftCurrency);
        }

        Transform iconTransform = _itemIconAnchor.Find("icon");
        if (null != iconTransform)
        {
            // Unity destroys objects at the end of the frame, so the child is detached first.
            // Otherwise a still-parented old child would be found again by a later Find on the
            // same anchor.
            iconTransform.parent = null;
            GameObject.Destroy(iconTransform.gameObject);
        }
        Transform maskTransform = _itemIconAnchor.Find("mask");
        if (null != maskTransform)
        {
            maskTransform.parent = null;
            GameObject.Destroy(maskTransform.gameObject);
        }
        Transform packOneIconTransform = _itemPackIconAnchorOne.Find("bundleIcon1");
        if (null != packOneIconTransform)
        {
            packOneIconTransform.parent = null;
            GameObject.Destroy(packOneIconTransform.gameObject);
        }
        Transform packMarkTransform = _itemPackIconAnchorOne.Find("bundleMark");
        if (null != packMarkTransform)
        {
            packMarkTransform.parent = null;
            GameObject.Destroy(packMarkTransform.gameObject);
        }
        Transform packTwoIconTransform = _itemPackIconAnchorTwo.Find("bundleIcon2");
        if (null != packTwoIconTransform)
        {
            packTwoIconTransform.parent = null;
            GameObject.Destroy(packTwoIconTransform.gameObject);
        }

        Transform packThreeIconTransform = _itemPackIconAnchorThree.Find("bundleIcon3");
        if (null != packThreeIconTransform)
        {
            packThreeIconTransform.parent = null;
            GameObject.Destroy(packThreeIconTransform.gameObject);
        }

        // The new icon is named "icon" so the next refill of this card can find and remove it.
        GameObject icon = Instantiate(_storeData.StoreIcon) as GameObject;
        icon.name = "icon";
        icon.transform.parent = _itemIconAnchor;
        icon.transform.localPosition = new Vector3(0, 0, -1);
        if (_storeData.SugestedItem)
        {
            _featuredBar.Hide(false);
            _featuredText.Text = LanguageTextManager.GetString("IDS_FEATURED");
        }
        else
        {
            _featuredBar.Hide(true);
            _featuredText.Text = string.Empty;
        }

        // The requirement string is either a PvP counter code or a boss id. A non-numeric id makes
        // Convert.ToInt32 throw, which leaves inputBossId at 0, so the id is handled as a boss id
        // below.
        string inputStr = _storeData.Requirement._dragonUnlockBossId;
        int inputBossId = 0;
        try
        {
            inputBossId = Convert.ToInt32(inputStr);
        }
        catch (Exception)
        {
           
        }

        bool isUnlock = false;
        string lockedText = string.Empty;
        // The string "0" means the entry has no unlock requirement.
        if (inputStr == "0")
        {
            isUnlock = true;
        }
        else if (inputBossId >= 100 && inputBossId <= 200)
        {
            // Numbers 100 to 200 encode a PvP battle count as the value minus 100. For example,
            // 130 needs 30 battles; with 12 finished, the lock text shows 18 left.
            int pvpPlusNum = inputBossId - 100;
            int leftPvpNum = pvpPlusNum - GameManager.Instance.PlayerProfile.PvPBattleFinishedSinceV420;
            if (leftPvpNum <= 0)
                isUnlock = true;
            else
            {
                lockedText = string.Format(LanguageTextManager.GetString("IDS_SHOP_PVPITEM_UNLOCK"), leftPvpNum);
            }
        }
        else if (GameManager.Instance.PlayerProfile.IsDragonBossKilled(inputStr))
        {
            isUnlock = true;
        }
        else
        {
            // Not unlocked by PvP count or boss kill, so the lock text names the boss, read from
            // the enemy data by the same id.
            string monsterName = GameManager.Instance.EnemyDataManager[inputStr]._name;
            string monsterLangName = LanguageTextManager.GetString(monsterName);
            lockedText = LanguageTextManager.GetString("IDS_SHOP_DRAGON_WEAPON_UNLOCK");
            string splitTag = "\n";
            // Literal backslash-n sequences in the localized text are turned into real newlines
            // before formatting.
            lockedText = lockedText.Replace("\\n", splitTag);
            lockedText = string.Format(lockedText, monsterLangName);
        }


        // An unlocked weapon or armor can still show the lock overlay with a level requirement
        // when the player's level is below the item's enable level. The buy button stays enabled
        // in that case.
        if (isUnlock)
        {
            _locked.Hide(true);
            _lockText.Text = string.Empty;
            _buyButton.controlIsEnabled = true;
            ItemData.ItemType itemType = ItemData.GetItemType(_itemData);
            int playerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
            string lockStr = LanguageTextManager.GetString("IDS_LEVEL_LIMIT");

            if (itemType == ItemData.ItemType.Weapon)
            {
                WeaponData weaponData = (WeaponData)_itemData;
                if (playerLevel < weaponData._enableLevel)
                {
                    _lockText.Text = string.Format(lockStr, weaponData._enableLevel);
                    _locked.Hide(false);
                }
            }
            else if (itemType == ItemData.ItemType.Armor)
            {
                ArmorData armorData = (ArmorData)_itemData;
                if (playerLevel < armorData._enableLevel)
                {
                    _lockText.Text = string.Format(lockStr, armorData._enableLevel);
                    _locked.Hide(false);
                }
            }
        }
        else
        {
            // A locked entry shows its unlock text and disables the buy button.
            _locked.Hide(false);
            _lockText.Text = lockedText;
            _buyButton.controlIsEnabled = false;
        }
        
        // The buy button calls Buy by name on this component.
        _buyButton.scriptWithMethodToInvoke = this;
        _buyButton.methodToInvoke = "Buy";
        _ownCountText.Text = string.Empty;
        SetAttributeCount();

        // Stopped before the check so a reused card never keeps the previous entry's countdown.
        StopCoroutine("CountDownVisibleLimit");
        // A start string of "0" marks no visibility limit. Otherwise only the end time is used,
        // parsed from a comma-split string.
        if (_storeData._visibleStartTime != "0")//input is 0 or a valid time
        {
            _isVisibleLimit = true;
            _visibleEndTime = TimeUtils.ConvertFromStringWithSplit(_storeData._visibleEndTime, ",");
            StartCoroutine("CountDownVisibleLimit");
        }
        else
        {
            _isVisibleLimit = false;
        }

        if (_storeData._isNew)
        {
            _newBg.Hide(false);
            _newText.Text = LanguageTextManager.GetString("IDS_NEW");
        }
        else
        {
            _newBg.Hide(true);
            _newText.Text = string.Empty;
        }


        // Bundle counts are cleared here. Only SetupPack and SetupBank fill them, and only for
        // items with a count above one.
        _itemPackCountTextOne.Text = string.Empty;
        _itemPackCountTextTwo.Text = string.Empty;
        _itemPackCountTextThree.Text = string.Empty;
    }

    /// <summary>
    /// Weapon cards show a rarity mask with the icon, the attack icon, a score, forge text, a
    /// rarity-colored name and the craft max value. They also enable the detail button.
    /// </summary>
    private void SetupWeapon()
    {
        #region fancy hat icon
        // GameManager's special-equipment check decides whether the hat icon is shown.
        if (GameManager.Instance.IsSpecialEquipment(_itemData._nameId))
        {
            _fancyHatIcon.Hide(false);
        }
        else {
            _fancyHatIcon.Hide(true);
        }
        #endregion
        // The mask is named "mask" so SetupCommon removes it on the next refill. It sits at z
        // -1.1, against -1 for the icon.
        GameObject maskIcon = Instantiate(_itemData.MaskPrefab) as GameObject;
        maskIcon.name = "mask";
        maskIcon.transform.parent = _itemIconAnchor;
        maskIcon.transform.localPosition = new Vector3(0, 0, -1.1f);
        maskIcon.GetComponent<PackedSprite>().Color = _itemData._maskColor;
        _defIcon.Hide(true);
        _attIcon.Hide(false);
        _itemBasicValue.Text = GetStoreItemScore(_attList, _itemData).ToString();
        _itemScore.Text = string.Empty;
        _detailButton.controlIsEnabled = true;
        _detailButton.Hide(false);
        _detailButton.scriptWithMethodToInvoke = this;
        _detailButton.methodToInvoke = "ShowDetail";
        _itemCount.Text = string.Empty;
        _itemUsageDes.Text = StringUtils.GetEquipmentForgeStr(_itemData, _attList);

        WeaponData weapon = (WeaponData)_itemData;
        // Rarity is 1-based and indexes the color table as rarity minus 1. For example, rarity 3
        // uses _rareColors[2].
        _itemName.Color = MBoxItemController._rareColors[weapon._rareColor - 1];

        // The max value comes from CraftManager for this item and is prefixed with the localized
        // MAX label.
        _maxValue.Text = LanguageTextManager.GetString("IDS_MAX") + " " + CraftManager.GetStoreItemMaxValue(_itemData).ToString();
    }

    /// <summary>
    /// Mirrors the weapon setup but shows the defense icon and the armor attribute text built from
    /// the item level and attributes.
    /// </summary>
    private void SetupArmor()
    {
        #region fancy hat icon
        if (GameManager.Instance.IsSpecialEquipment(_itemData._nameId))
        {
            _fancyHatIcon.Hide(false);
        }
        else {
            _fancyHatIcon.Hide(true);
        }
        #endregion

        GameObject maskIcon = Instantiate(_itemData.MaskPrefab) as GameObject;
        maskIcon.name = "mask";
        maskIcon.transform.parent = _itemIconAnchor;
        maskIcon.transform.localPosition = new Vector3(0, 0, -1.1f);
        maskIcon.GetComponent<PackedSprite>().Color = _itemData._maskColor;
        _defIcon.Hide(false);
        _attIcon.Hide(true);
        _itemBasicValue.Text = GetStoreItemScore(_attList, _itemData).ToString();
        _itemScore.Text = string.Empty;
        _detailButton.controlIsEnabled = true;
        _detailButton.Hide(false);
        _detailButton.scriptWithMethodToInvoke = this;
        _detailButton.methodToInvoke = "ShowDetail";
        _itemCount.Text = string.Empty;
        _itemUsageDes.Text = StringUtils.GetArmorAttributeStr(_itemData._level, _attList);

        ArmorData armor = (ArmorData)_itemData;
        _itemName.Color = MBoxItemController._rareColors[armor._rareColor - 1];

        _maxValue.Text = LanguageTextManager.GetString("IDS_MAX") + " " + CraftManager.GetStoreItemMaxValue(_itemData).ToString();
    }

    /// <summary>
    /// Drug cards show the stack count and how many the player already owns. The detail button is
    /// disabled and hidden.
    /// </summary>
    private void SetupDrug()
    {
        // The hp potion price depends on the player's level, so it is written here instead of from
        // BuyCost. SetupSaleInfo writes the final price later.
        if (_itemData._nameId == "potion_hp")
        {
            int playerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
            int hpPotionPrice = PotionManager.Instance.GetHpPotionPrice(playerLevel);

            _sellPrice.Text = "@ " + _priceColorTag + StringUtils.GetSplitNumberString(hpPotionPrice);
        }
        _defIcon.Hide(true);
        _attIcon.Hide(true);
        _itemBasicValue.Text = string.Empty;
        _itemScore.Text = string.Empty;
        _detailButton.controlIsEnabled = false;
        _detailButton.Hide(true);
        // The count is the amount granted per purchase, taken from the first item entry.
        _itemCount.Text = "x" + _storeData.Items[0].Count.ToString();
        _itemUsageDes.Text = string.Empty;

        // A missing inventory entry counts as none owned.
        ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(_itemData);
        if (inventory != null)
        {
            _ownCount = inventory.Amount;
        }
        else
            _ownCount = 0;
        _ownCountText.Text = LanguageTextManager.GetString("IDS_OWN") + _ownCount.ToString();
    }

    /// <summary>
    /// Element cards follow the drug layout without the potion pricing.
    /// </summary>
    private void SetupElement()
    {
        _defIcon.Hide(true);
        _attIcon.Hide(true);
        _itemBasicValue.Text = string.Empty;
        _itemScore.Text = string.Empty;
        _detailButton.controlIsEnabled = false;
        _detailButton.Hide(true);
        _itemCount.Text = "x" + _storeData.Items[0].Count.ToString();
        _itemUsageDes.Text = string.Empty;
        _ownCountText.Text = string.Empty;

        ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(_itemData);
        if (inventory != null)
        {
            _ownCount = inventory.Amount;
        }
        else
            _ownCount = 0;
        _ownCountText.Text = LanguageTextManager.GetString("IDS_OWN") + _ownCount.ToString();
    }

    /// <summary>
    /// Pack cards show up to three bundle icons from Items[0] to Items[2]. Each index is read
    /// without a length check, so Items must hold at least three entries.
    /// </summary>
    private void SetupPack()
    {
        _defIcon.Hide(true);
        _attIcon.Hide(true);
        _itemBasicValue.Text = string.Empty;
        _itemCount.Text = string.Empty;
        _itemUsageDes.Text = string.Empty;
        _itemScore.Text = string.Empty;
        _detailButton.controlIsEnabled = true;
        _detailButton.Hide(false);
        _detailButton.scriptWithMethodToInvoke = this;
        _detailButton.methodToInvoke = "ShowDetail";

        GameObject objPrefab = null;
        GameObject objData = null;

        // Icons come from each item's picture prefab. An item with no prefab is not drawn and gets
        // no count text.
        objPrefab = GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID].PicPrefab;
        if (objPrefab != null)
        {
            ItemData itemData = GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID];
            ItemData.ItemType itemType = ItemData.GetItemType(itemData);
            // Only a weapon in the first slot gets a rarity mask. The mask uses _itemData, which
            // is that same first item.
            if (itemType == ItemData.ItemType.Weapon)
            {
                GameObject maskIconObj = Instantiate(_itemData.MaskPrefab) as GameObject;
                maskIconObj.name = "bundleMark";
                maskIconObj.transform.parent = _itemPackIconAnchorOne;
                maskIconObj.transform.localPosition = new Vector3(0, 0, -1.1f);
                maskIconObj.transform.localScale = new Vector3(_itemPackOneScale, _itemPackOneScale, _itemPackOneScale);
                maskIconObj.GetComponent<PackedSprite>().Color = _itemData._maskColor;
            }
            objData = Instantiate(objPrefab) as GameObject;
            objData.transform.parent = _itemPackIconAnchorOne;
            objData.transform.localPosition = new Vector3(0, 0, -1);
            objData.transform.localScale = new Vector3(_itemPackOneScale, _itemPackOneScale, _itemPackOneScale);
            objData.name = "bundleIcon1";
            // A count of one leaves the slot's count text blank.
            if (_storeData.Items[0].Count > 1)
            {
                _itemPackCountTextOne.Text = "x" + _storeData.Items[0].Count.ToString();
            }
        }

        // The second and third slots never get a mask.
        objPrefab = GameManager.Instance.ItemDatabase[_storeData.Items[1].ItemID].PicPrefab;
        if (objPrefab != null)
        {
            objData = Instantiate(objPrefab) as GameObject;
            objData.transform.parent = _itemPackIconAnchorTwo;
            objData.transform.localPosition = new Vector3(0, 0, -1);
            objData.transform.localScale = new Vector3(_itemPackTwoScale, _itemPackTwoScale, _itemPackTwoScale);
            objData.name = "bundleIcon2";
            if (_storeData.Items[1].Count > 1)
            {
                _itemPackCountTextTwo.Text = "x" + _storeData.Items[1].Count.ToString();
            }
        }

        objPrefab = GameManager.Instance.ItemDatabase[_storeData.Items[2].ItemID].PicPrefab;
        if (objPrefab != null)
        {
            objData = Instantiate(objPrefab) as GameObject;
            objData.transform.parent = _itemPackIconAnchorThree;
            objData.transform.localPosition = new Vector3(0, 0, -1);
            objData.transform.localScale = new Vector3(_itemPackThreeScale, _itemPackThreeScale, _itemPackThreeScale);
            objData.name = "bundleIcon3";
            if (_storeData.Items[2].Count > 1)
            {
                _itemPackCountTextThree.Text = "x" + _storeData.Items[2].Count.ToString();
            }
        }
    }

    /// <summary>
    /// Builds bank (IAP) cards. With item data and one item, it shows a gift icon and a button that
    /// opens the IAP pack detail, plus the amount and bonus. With item data and three items, it
    /// shows pack-style icons and the detail button. Without item data it shows only the amount and
    /// bonus text. The shared tail then sets the name and the store price and clears item-only
    /// fields.
    /// </summary>
    private void SetupBank()
    {
        if (null != _itemData)
        {
            _iapGiftText.Hide(false);
            _iapGiftText.Text = LanguageTextManager.GetString("IDS_IAP_CARD_GIFT");

            // Other item counts skip both branches and get only the shared tail.
            if (_storeData.Items.Length == 1)
            {
                _iapGiftButton.controlIsEnabled = true;
                _iapGiftButton.Hide(false);
                _iapGiftButton.scriptWithMethodToInvoke = this;
                _iapGiftButton.methodToInvoke = "ShowIapPackDetail";

                //destroy icon if exist for recycled cellview
                Transform iconTransform = _iapGiftIconAnchor.Find("icon");
                // SetupCommon already removed this child; the lookup is repeated before the gift
                // icon is added.
                if (null != iconTransform)
                {
                    iconTransform.parent = null;
                    GameObject.Destroy(iconTransform.gameObject);
                }

                // This card must carry a ButtonLink. Its detail target is the gift button here and
                // the detail button in the three-item case.
                ButtonLink link = GetComponent<ButtonLink>();
                link._detailBtn = _iapGiftButton;

                GameObject icon = Instantiate(_itemData.PicPrefab) as GameObject;
                icon.name = "icon";
                icon.transform.parent = _iapGiftIconAnchor;
                icon.transform.localPosition = new Vector3(0, 0, -1);
                // The gift icon is shrunk to 0.3 on x and y.
                icon.transform.localScale = new Vector3(.3f, .3f, 1f);

                // Single-item bank cards use the IDS_IAP_CARD_AMOUNT_HC template for hard
                // currency. The other bank paths use the _ANDROID variant.
                string format = string.Empty;
                if (_storeData.IapCost._hcCount > 0)
                    format = LanguageTextManager.GetString("IDS_IAP_CARD_AMOUNT_HC");
                else if (_storeData.IapCost._scCount > 0)
                    format = LanguageTextManager.GetString("IDS_IAP_CARD_AMOUNT_SC");
                int iapCost = _storeData.IapCost._hcCount + _storeData.IapCost._scCount;
                string countStr = StringUtils.GetSplitNumberString(iapCost);
                _iapCountText.Text = string.Format(format, countStr);

                // Bonus text appears only for a positive bonus. Otherwise it stays as cleared by
                // SetupCommon.
                int bonusAdd = _storeData.IapCost._bonusAdd;
                if (bonusAdd > 0)
                {
                    string bonusAddStr = StringUtils.GetSplitNumberString(_storeData.IapCost._bonusAdd);
                    string freeText = LanguageTextManager.GetString("IDS_FREE_IAP");
                    _iapBonusText.Text = string.Format(freeText, bonusAddStr);
                }
                _detailButton.controlIsEnabled = false;
                _detailButton.Hide(true);
            }
            else if(_storeData.Items.Length == 3)
            {
                // Hides the first PackedSprite found under the main icon anchor, where SetupCommon
                // placed the store icon, so the bundle icons show instead.
                PackedSprite sprite = _itemIconAnchor.GetComponentInChildren<PackedSprite>();
                sprite.Hide(true);

                _detailButton.controlIsEnabled = true;
                _detailButton.Hide(false);
                _detailButton.scriptWithMethodToInvoke = this;
                _detailButton.methodToInvoke = "ShowDetail";

                ButtonLink link = GetComponent<ButtonLink>();
                link._detailBtn = _detailButton;

                GameObject objPrefab = null;
                GameObject objData = null;

                // Uses the same three-slot icon layout as SetupPack, including the weapon mask on
                // the first slot only.
                objPrefab = GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID].PicPrefab;
                if (objPrefab != null)
                {
                    ItemData itemData = GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID];
                    ItemData.ItemType itemType = ItemData.GetItemType(itemData);
                    if (itemType == ItemData.ItemType.Weapon)
                    {
                        GameObject maskIconObj = Instantiate(_itemData.MaskPrefab) as GameObject;
                        maskIconObj.name = "bundleMark";
                        maskIconObj.transform.parent = _itemPackIconAnchorOne;
                        maskIconObj.transform.localPosition = new Vector3(0, 0, -1.1f);
                        maskIconObj.transform.localScale = new Vector3(_itemPackOneScale, _itemPackOneScale, _itemPackOneScale);
                        maskIconObj.GetComponent<PackedSprite>().Color = _itemData._maskColor;
                    }
                    objData = Instantiate(objPrefab) as GameObject;
                    objData.transform.parent = _itemPackIconAnchorOne;
                    objData.transform.localPosition = new Vector3(0, 0, -1);
                    objData.transform.localScale = new Vector3(_itemPackOneScale, _itemPackOneScale, _itemPackOneScale);
                    objData.name = "bundleIcon1";
                    if (_storeData.Items[0].Count > 1)
                    {
                        _itemPackCountTextOne.Text = "x" + _storeData.Items[0].Count.ToString();
                    }
                }

                objPrefab = GameManager.Instance.ItemDatabase[_storeData.Items[1].ItemID].PicPrefab;
                if (objPrefab != null)
                {
                    objData = Instantiate(objPrefab) as GameObject;
                    objData.transform.parent = _itemPackIconAnchorTwo;
                    objData.transform.localPosition = new Vector3(0, 0, -1);
                    objData.transform.localScale = new Vector3(_itemPackTwoScale, _itemPackTwoScale, _itemPackTwoScale);
                    objData.name = "bundleIcon2";
                    if (_storeData.Items[1].Count > 1)
                    {
                        _itemPackCountTextTwo.Text = "x" + _storeData.Items[1].Count.ToString();
                    }
                }

                objPrefab = GameManager.Instance.ItemDatabase[_storeData.Items[2].ItemID].PicPrefab;
                if (objPrefab != null)
                {
                    objData = Instantiate(objPrefab) as GameObject;
                    objData.transform.parent = _itemPackIconAnchorThree;
                    objData.transform.localPosition = new Vector3(0, 0, -1);
                    objData.transform.localScale = new Vector3(_itemPackThreeScale, _itemPackThreeScale, _itemPackThreeScale);
                    objData.name = "bundleIcon3";
                    if (_storeData.Items[2].Count > 1)
                    {
                        _itemPackCountTextThree.Text = "x" + _storeData.Items[2].Count.ToString();
                    }
                }
            }
        }
        else
        {
            string format = string.Empty;
            if (_storeData.IapCost._hcCount > 0)
                format = LanguageTextManager.GetString("IDS_IAP_CARD_AMOUNT_HC_ANDROID");
            else if (_storeData.IapCost._scCount > 0)
                format = LanguageTextManager.GetString("IDS_IAP_CARD_AMOUNT_SC");
            int iapCost = _storeData.IapCost._hcCount + _storeData.IapCost._scCount;
            string countStr = StringUtils.GetSplitNumberString(iapCost);
            _iapCountText.Text = string.Format(format, countStr);

            int bonusAdd = _storeData.IapCost._bonusAdd;
            if (bonusAdd > 0)
            {
                string bonusAddStr = StringUtils.GetSplitNumberString(_storeData.IapCost._bonusAdd);
                string freeText = LanguageTextManager.GetString("IDS_FREE_IAP");
                // For the six subscription-style ids, the bonus line is the IAP cost's description
                // followed by the free label, not the formatted bonus amount.
                if (_storeData._id.Equals("iap_hc_1_sub") || _storeData._id.Equals("iap_hc_2_sub") || _storeData._id.Equals("iap_hc_3_sub") || _storeData._id.Equals("iap_hc_4_sub") || _storeData._id.Equals("iap_hc_5_sub") || _storeData._id.Equals("iap_hc_6_sub"))
                {
                    _iapBonusText.Text = _storeData._iapCost.Description + " " + LanguageTextManager.GetString("IDS_FREE");
                }
                else {
                    _iapBonusText.Text = string.Format(freeText, bonusAddStr);
                }
            }
            _detailButton.controlIsEnabled = false;
            _detailButton.Hide(true);
        }

        // Shared tail for all bank cards. The price here is the store's product price string;
        // SetupSaleInfo writes it again afterwards, and RefreshIAPPrice can replace it later.
        _itemName.Text = LanguageTextManager.GetString(_storeData._displayName);
        _sellPrice.Text = _priceColorTag + IAPManager.Instance.GetProductPriceStr(_storeData.IapCost.IapId);
        _freeText.Text = string.Empty;
        _defIcon.Hide(true);
        _attIcon.Hide(true);
        _itemBasicValue.Text = string.Empty;
        _itemScore.Text = string.Empty;
        _itemCount.Text = string.Empty;
        _itemUsageDes.Text = string.Empty;
        _ownCountText.Text = string.Empty;
    }

    /// <summary>
    /// Callback for the gift button wired in SetupBank.
    /// </summary>
    private void ShowIapPackDetail() {
        IAPPackDetailController.Instance.ShowIAPPackDetail(_storeData);
    }

    /// <summary>
    /// Builds a fresh attribute list from the item's minimum stats. Weapons get base physical
    /// damage and armor gets physical resist, then each of up to three extra attributes whose id is
    /// neither null nor "0". Other item types get an empty list. A new ScriptableObject is created
    /// on every call, including each call from Buy.
    /// </summary>
    private EquipAttList GetAttList(ItemData data)
    {
        EquipAttList attArray = ScriptableObject.CreateInstance<EquipAttList>();
        attArray.name = "CreateAttForPurchaseStoreItem";
        ItemData.ItemType slot = ItemData.GetItemType(data);
        if (slot == ItemData.ItemType.Weapon)
        {
            WeaponData weapon = (WeaponData)data;
            // The minimum base attack is used, not a range.
            Int32 basicAtt = weapon._basicAttMin;
            attArray.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, basicAtt, true);

            if (weapon._attrId1 != null && weapon._attrId1 != "0")
            {
                EW_HIT_PARAMS attr1 = CraftManager.ParseAttribute(weapon._attrId1);
                attArray.AddParam(attr1, weapon._attrMin1, true);
            }


            if (weapon._attrId2 != null && weapon._attrId2 != "0")
            {
                EW_HIT_PARAMS attr2 = CraftManager.ParseAttribute(weapon._attrId2);
                attArray.AddParam(attr2, weapon._attrMin2, true);
            }

            if (weapon._attrId3 != null && weapon._attrId3 != "0")
            {
                EW_HIT_PARAMS attr3 = CraftManager.ParseAttribute(weapon._attrId3);
                attArray.AddParam(attr3, weapon._attrMin3, true);
            }
        }
        else if (slot == ItemData.ItemType.Armor)
        {
            // Armor mirrors the weapon path, using the minimum base defense as physical resist.
            ArmorData armor = (ArmorData)data;
            Int32 basicDef = armor._basicDefMin;
            attArray.AddParam(EW_HIT_PARAMS.PHYSICAL_RESIST, basicDef, true);


            if (armor._attrId1 != null && armor._attrId1 != "0")
            {
                EW_HIT_PARAMS attr1 = CraftManager.ParseAttribute(armor._attrId1);
                attArray.AddParam(attr1, armor._attrMin1, true);
            }

            if (armor._attrId2 != null && armor._attrId2 != "0")
            {
                EW_HIT_PARAMS attr2 = CraftManager.ParseAttribute(armor._attrId2);
                attArray.AddParam(attr2, armor._attrMin2, true);
            }

            if (armor._attrId3 != null && armor._attrId3 != "0")
            {
                EW_HIT_PARAMS attr3 = CraftManager.ParseAttribute(armor._attrId3);
                attArray.AddParam(attr3, armor._attrMin3, true);
            }
        }

        return attArray;
    }

    /// <summary>
    /// The score is the sum of each attribute value times the weight CraftManager gives for that
    /// attribute at the item's level, truncated to int. For example, values 10 and 5 with weights
    /// 1.5 and 2 give 15 + 10 = 25. Items that are neither weapon nor armor score 0.
    /// </summary>
    private int GetStoreItemScore(EquipAttList attList, ItemData data)
    {
        float score = 0;
        if (ItemData.GetItemType(data) == ItemData.ItemType.Armor)
        {
            foreach (EquipAttributes att in attList._equipAttributes)
            {
                score += att.HitValues * CraftManager.GetArmorAttValue(att.HitParames, data._level);
            }
        }
        else if (ItemData.GetItemType(data) == ItemData.ItemType.Weapon)
        {
            foreach (EquipAttributes att in attList._equipAttributes)
            {
                score += att.HitValues * CraftManager.GetWeaponAttValue(att.HitParames, data._level);
            }
        }

        return (int)score;
    }

    /// <summary>
    /// IAP entries are bank cards; otherwise more than one item makes a pack, and a single item's
    /// type decides. Any other type stays STORE_ITEM_NONE.
    /// </summary>
    private EW_STORE_ITEM_TYPE GetStoreItemType(StoreData data)
    {
        EW_STORE_ITEM_TYPE type = EW_STORE_ITEM_TYPE.STORE_ITEM_NONE;
        if (data._isIap)
        {
            type = EW_STORE_ITEM_TYPE.STORE_ITEM_BANK;
        }
        else if (data.Items.Length > 1)
        {
            type = EW_STORE_ITEM_TYPE.STORE_ITEM_PACK;
        }
        else
        {
            // Reads the _storeData field, not the parameter, so it depends on FillData having
            // assigned the field first.
            ItemData itemData = GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID];
            ItemData.ItemType itemType = ItemData.GetItemType(itemData);
            switch (itemType)
            {
                case ItemData.ItemType.Weapon:
                    type = EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON;
                    break;
                case ItemData.ItemType.Armor:
                    type = EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR;
                    break;
                case ItemData.ItemType.Element:
                    type = EW_STORE_ITEM_TYPE.STORE_ITEM_ELEMENT;
                    break;
                case ItemData.ItemType.Drug:
                    type = EW_STORE_ITEM_TYPE.STORE_ITEM_DRUG;
                    break;
                default:
                    break;
            }
        }
        return type;
    }

    /// <summary>
    /// Buy button callback. Bank entries start a platform purchase. Packs charge once and add every
    /// item. Single items charge, add Items[0].Count of the item and show a count popup. Each path
    /// tracks the spend, and the inventory count text is refreshed at the end, including after a
    /// failed charge.
    /// </summary>
    public void Buy()
    {
        // Purchases are ignored while the TapJoy view is open.
        if (PluginManager.Instance.IsTapJoyOpen()) return;
        
        //Tutorial logical
        if (TutorialManager.Instance.IsTutorialUI)
        {
            // In the tutorial step after the first purchase, pressing buy finishes the tutorial
            // instead of buying. In other tutorial steps only the entry with id potion_hp can be
            // bought.
            if (TutorialManager.Instance.CurTutorialUIId.Equals("after_buy_110"))
            {
                HomeUIController.Instance.FinishTutorial();
                return;
            }
            else
            {
                if (!_storeData.Id.Equals("potion_hp"))
                {
                    return;
                }
            }
        }

        if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_BANK)
        {
            // When in-app purchase is turned off, a notice popup is shown and nothing is bought.
            if (!ICInAppPurchase.GetInstance().IsTurnedOn())
            {
                string content = LanguageTextManager.GetString("IDS_APP_TEXT1");
                string confirmLabel = LanguageTextManager.GetString("IDS_BUTTON_OK");

                PopupManager.Instance.ShowGeneralPopup(content, confirmLabel, StoreUIController.Instance, "ClosePopup");
                return;
            }

            // The purchase is abandoned when checkIsHCWillFull returns true for the granted hard
            // currency count.
            if (GameManager.Instance.checkIsHCWillFull(_storeData.IapCost._hcCount))
                return;

            Debug.Log("Purcahse: " + _storeData._id);

            // The six subscription-style ids pass true as BuyProduct's second argument, and all
            // others pass false.
            if (_storeData._id.Equals("iap_hc_1_sub") || _storeData._id.Equals("iap_hc_2_sub") || _storeData._id.Equals("iap_hc_3_sub") || _storeData._id.Equals("iap_hc_4_sub") || _storeData._id.Equals("iap_hc_5_sub") || _storeData._id.Equals("iap_hc_6_sub"))
                IAPManager.Instance.BuyProduct(_storeData.IapCost.IapId, true);
            else
                IAPManager.Instance.BuyProduct(_storeData.IapCost.IapId, false);

            #region track
            // Tracking reports the hard count when it is positive, otherwise the soft count.
            bool isHc = _storeData.IapCost._hcCount > 0;
            int count = (isHc) ? (_storeData.IapCost._hcCount) : (_storeData.IapCost._scCount);
            PluginManager.Instance.trackIAPPurchaseAttempt(PluginManager.HcSource.E_HCS_STORE, isHc, _storeData.IapCost.IapId, count, 0);
            #endregion
        }
        else if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_PACK)
        {
            Cost cost = new Cost();
            // Pack cost copies both currencies from the sale cost when the card was last set up as
            // on sale, otherwise from BuyCost.
            if (_isSaleOff)
            {
                cost.HardCurrency = _storeData._saleOffBuyCost.HardCurrency;
                cost.SoftCurrency = _storeData._saleOffBuyCost.SoftCurrency;
            }
            else
            {
                cost.HardCurrency = _storeData.BuyCost.HardCurrency;
                cost.SoftCurrency = _storeData.BuyCost.SoftCurrency;
            }

            // TryApplyCost decides whether the charge succeeds; items are added only when it
            // returns true.
            if (GameManager.Instance.PlayerProfile.TryApplyCost(cost, "Buy " + _storeData._displayName, "DEBIT_IN_APP_PURCHASE", "Buy " + _storeData._displayName))
            {
                for (int i = 0;  i < _storeData.Items.Length; i++)
                {
                    ItemData itemData = GameManager.Instance.ItemDatabase[_storeData.Items[i].ItemID];
                    ItemData.ItemType itemType = ItemData.GetItemType(itemData);
                    // Weapons and armor get a freshly built attribute list, and drugs and elements
                    // are added as stacks. Items of any other type are skipped.
                    if (itemType == ItemData.ItemType.Weapon || itemType == ItemData.ItemType.Armor)
                    {
                        ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
                        EquipAttList attList = GetAttList(itemData);
                        GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, itemInfo, attList, _storeData.Items[i].Count);
                    }
                    else if (itemType == ItemData.ItemType.Drug || itemType == ItemData.ItemType.Element)
                    {
                        ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
                        GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, itemInfo, _storeData.Items[i].Count);
                        // Owned counts on the store cards are refreshed after each stack is added.
                        StoreUIController.Instance.RefreshOwnCount();
                    }
                }
                string content = LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL");
                string confirmLabel = LanguageTextManager.GetString("IDS_BUTTON_OK");
                PopupManager.Instance.ShowGeneralPopup(content, confirmLabel, StoreUIController.Instance, "ClosePopup");
                SoundManager.Instance.PlaySoundEffect("ui_buy_sc");

                #region track store buy Of pack   

                // A cost with no soft currency is reported as hard currency spend, otherwise as
                // soft currency spend.
                if (cost.SoftCurrency <= 0)
                {
                    PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_STORE, _storeData.Id, PluginManager.HcConsumeType2.pack, cost.HardCurrency);

                }
                else {
                    PluginManager.Instance.trackScConsume("Health_Potion_In_Store", cost.SoftCurrency, _storeData.Id);
                }
                #endregion
            }
            else
            {
                // The shortfall popup picks hard or soft by BuyCost.
                if (_storeData.BuyCost.HardCurrency > 0)
                    PopupManager.Instance.ShowHcNotEnough();
                else
                    PopupManager.Instance.ShowScNotEnough();
            }
        }
        else
        {
            // Hp potions are capped. Once the owned count from the last refresh reaches
            // MAX_HP_POTION_COUNT, a popup states the limit and nothing is charged.
            if (_itemData._nameId == "potion_hp" && _ownCount >= GameManager.Instance.LateGameConst.MAX_HP_POTION_COUNT)
            {
                string tempString = LanguageTextManager.GetString("IDS_ONLY_BUY");
                string content = string.Format(tempString, GameManager.Instance.LateGameConst.MAX_HP_POTION_COUNT);
                string confirmLabel = LanguageTextManager.GetString("IDS_BUTTON_OK");
                PopupManager.Instance.ShowGeneralPopup(content, confirmLabel, StoreUIController.Instance, "ClosePopup");
                return;
            }

            // Hard currency follows the sale flag. Soft currency is the level price for hp
            // potions, or the sale or base soft cost for other items.
            Cost cost = new Cost();
            if (_isSaleOff)
            {
                cost.HardCurrency = _storeData._saleOffBuyCost.HardCurrency;
            }
            else
            {
                cost.HardCurrency = _storeData.BuyCost.HardCurrency;
            }
            //special case for health potions
            if (_itemData._nameId == "potion_hp")
            {
                int playerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
                cost.SoftCurrency = PotionManager.Instance.GetHpPotionPrice(playerLevel);
                if (_isSaleOff)
                {
                    // Uses the same rounding as the label. For example, 200 at 0.5 gives 100 + 0.5
                    // = 100.5, truncated to 100.
                    cost.SoftCurrency = (int)(cost.SoftCurrency * _storeData._saleOff + 0.5f);
                }
            }
            else if (_isSaleOff)
            {
                cost.SoftCurrency = _storeData._saleOffBuyCost.SoftCurrency;
            }
            else
            {
                cost.SoftCurrency = _storeData.BuyCost.SoftCurrency;
            }

            if (GameManager.Instance.PlayerProfile.TryApplyCost(cost, "Buy " + _storeData._displayName, "DEBIT_IN_APP_PURCHASE", "Buy " + _storeData._displayName))
            {
                // Equipment purchases show a success popup in addition to the count popup below.
                // Stackable purchases refresh the owned counts instead.
                if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR || _type == EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON)
                {
                    ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
                    EquipAttList attList = GetAttList(_itemData);
                    GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(_itemData, itemInfo, attList, _storeData.Items[0].Count);
                    string content = LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL");
                    string confirmLabel = LanguageTextManager.GetString("IDS_BUTTON_OK");
                    PopupManager.Instance.ShowGeneralPopup(content, confirmLabel, StoreUIController.Instance, "ClosePopup");
                }
                else if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_ELEMENT || _type == EW_STORE_ITEM_TYPE.STORE_ITEM_DRUG)
                {
                    ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
                    GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(_itemData, itemInfo, _storeData.Items[0].Count);
                    StoreUIController.Instance.RefreshOwnCount();
                }

                // The count popup appears at the buy button's world position.
                PopupManager.Instance.ShowShopBuyItemCountPopup(_storeData.Items[0].Count, _buyButton.transform.position);
                SoundManager.Instance.PlaySoundEffect("ui_buy_sc");

                #region track
                // A purchase during the tutorial moves it to the after_buy_110 step and points the
                // tutorial hand at the store back button. The next press of buy then finishes the
                // tutorial.
                if (TutorialManager.Instance.IsTutorialUI)
                {
                    TutorialManager.Instance.ExitTutorialUI("show_store_100");
                    TutorialManager.Instance.EnterTutorialUI("after_buy_110");
                    HomeUIController.Instance._storeBack.controlIsEnabled = true;
                    StoreUIController.Instance.handCtrl.SelectedBtn = HomeUIController.Instance._storeBack.GetComponent<ButtonLink>();
                }
                if (cost.SoftCurrency <= 0)//in store consume 
                {
                    // Hard currency spend is tagged by card type: equipment with armor or weapon,
                    // element, or rage for drugs.
                    PluginManager.HcConsumeType2 bt = PluginManager.HcConsumeType2.element;
                    PluginManager.HcConsumeType3 by = PluginManager.HcConsumeType3.none;
                    if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR || _type == EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON)
                    {
                        bt = PluginManager.HcConsumeType2.equipment;
                        if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR)
                        {
                            by = PluginManager.HcConsumeType3.armor;
                        }
                        else {
                            by = PluginManager.HcConsumeType3.weapon;
                        }
                    }
                    else if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_ELEMENT)
                    {
                        bt = PluginManager.HcConsumeType2.element;
                    }
                    else if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_DRUG)
                    {
                        bt = PluginManager.HcConsumeType2.rage;
                    }
                    PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_STORE, _storeData.Id, bt, by, cost.HardCurrency);
                }
                else {
                    PluginManager.Instance.trackScConsume("Health_Potion_In_Store", cost.SoftCurrency, _storeData.Id);
                }
                #endregion
            }
            else
            {
                if (_storeData.BuyCost.HardCurrency > 0)
                    PopupManager.Instance.ShowHcNotEnough();
                else
                    PopupManager.Instance.ShowScNotEnough();
            }
        }

        // Runs on every path that does not return early, including failed charges and bank
        // purchases that were only started.
        HomeUIController.Instance.RefreshInventoryCountText();
    }

    /// <summary>
    /// Detail button callback. Packs and three-item bank entries open the pack detail. Anything
    /// else calls ShowAd with false and opens the item detail with the store score and the sale
    /// flag.
    /// </summary>
    public void ShowDetail()
    {
        if (PluginManager.Instance.IsTapJoyOpen()) return;

        //Tutorial logic
        if (!TutorialManager.Instance.IsTutorialUIFInish)
        {
            // The detail view is blocked while a tutorial UI step is active and the tutorial is
            // not yet finished.
            if (TutorialManager.Instance.IsTutorialUI)
            {
                return;
            }
        }
        
        
        if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_PACK)
        {
            ItemPackDetailController.Instance.ShowItemPackDetail(_storeData);
        }
        else if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_BANK && _storeData.Items.Length == 3) {
            ItemPackDetailController.Instance.ShowItemPackDetail(_storeData);
        }
        else
        {
            PluginManager.Instance.ShowAd(false);
            // The score is recomputed from the cached attribute list instead of being read from
            // the label, which carries a suffix.
            ItemDetailController.Instance.ShowDetail(_storeData, _itemData, _attList, GetStoreItemScore(_attList, _itemData), ItemDetailController.ItemDetailMode.MODE_STORE, _isSaleOff);
        }
    }

    /// <summary>
    /// Rewrites the price of bank cards from the store's product price string, and leaves other
    /// cards untouched. Here the IAP id is lowercased before the lookup, unlike in SetupBank and
    /// SetupSaleInfo.
    /// </summary>
    public void RefreshIAPPrice()
    {
        if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_BANK)
        {
            _sellPrice.Text = _priceColorTag + IAPManager.Instance.GetProductPriceStr(StoreData.IapCost.IapId.ToLower());
        }
    }

    /// <summary>
    /// Only drug and element cards track owned counts. A missing inventory entry leaves _ownCount
    /// at its previous value rather than zero.
    /// </summary>
    public void RefreshOwnCount()
    {
        if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_DRUG || _type == EW_STORE_ITEM_TYPE.STORE_ITEM_ELEMENT)
        {
            ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(_itemData);
            if (inventory != null)
            {
                _ownCount = inventory.Amount;
            }
            _ownCountText.Text = LanguageTextManager.GetString("IDS_OWN") + _ownCount.ToString();
        }
    }

    /// <summary>
    /// Compares this item's score with the item currently equipped in the same class. A higher
    /// score gets the suffix U in green, a lower one the suffix D in red, and an equal one no
    /// suffix in the color (0.835, 0.773, 0.6). Non-equipment cards get empty text.
    /// </summary>
    private void SetBasicValue()
    {
        if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR || _type == EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON)
        {
            // Requires an equipped item of this class with an inventory entry, since inventory is
            // used without a null check.
            ItemInfo itemInfo = GameManager.Instance.PlayerProfile.GetEquippedItemInfo(_itemData._class);
            ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(itemInfo);
            int curScore = inventory.GetScore();
            int itemScore = GetStoreItemScore(_attList, _itemData);
            if (itemScore > curScore)
            {
                _itemBasicValue.Text = itemScore.ToString() + " U";
                _itemBasicValue.Color = Color.green;
            }
            else if (itemScore == curScore)
            {
                _itemBasicValue.Text = itemScore.ToString();
                _itemBasicValue.Color = new Color(0.8352941f, 0.7725490f, 0.6f);
            }
            else
            {
                _itemBasicValue.Text = itemScore.ToString() + " D";
                _itemBasicValue.Color = Color.red;
            }
        }
        else
        {
            _itemBasicValue.Text = string.Empty;
        }
    }

    /// <summary>
    /// Public wrapper so other code can redo the score comparison without refilling the card.
    /// </summary>
    public void RefreshBasicValue()
    {
        SetBasicValue();
    }
}
