/*
 * Shows a purchase recommendation for a weapon, armor, HP potion or rage item. Each SetupRecommend
 * method takes the icon, price, score, attribute text and localized messages from a StoreData
 * entry and passes them to the shared Setup, which lays out buttons, texts and icon. Only the
 * weapon path registers _promotionUI with the promotion record, and close unregisters it.
 * _promotionUI is built in Awake, so Awake must have run before SetupRecommendWeapon.
 */
using UnityEngine;

public class LevelRecommendPopupController : MonoBehaviour 
{
	public UIButton _leftButtonUp;
	public UIButton _leftButtonDown;
    public UIButton _rightButton;
    public SpriteBase _attIcon;
    public SpriteBase _defIcon;
    public SpriteText _basicValue;
    public SpriteText _attText;
    public SpriteText _priceText;
    public SpriteText _itemCountText;
    public SpriteText _recommendItemText;
    public SpriteText _descText;
    public Transform _iconAnchor;
    /// <summary>
    /// Although public, this is replaced in Awake by a newly built promotion UI.
    /// </summary>
    public PromotionUI _promotionUI;
    public SpriteBase _saleOffBg;
    public SpriteBase _saleOffFlash;
    public SpriteText _saleOffText;
    public HandControl handCtrl;

	void Awake()
	{
		// The promotion UI writes prices into _priceText with a currency prefix and controls the sale
		// flags.
		_promotionUI = new PromotionUI(0,0.0f,false,_priceText);
		_promotionUI._addtionStr = "# ";
		_promotionUI.addFlag(_saleOffBg);
		_promotionUI._offText = _saleOffText;
		_promotionUI.addFlag(_saleOffFlash);
	}

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

    /// <summary>
    /// Looks up the first store item in the item database. The cast throws InvalidCastException if
    /// that item is not a WeaponData.
    /// </summary>
    public void SetupRecommendWeapon(ButtonConfig leftButtonUpConfig, ButtonConfig leftButtonDownConfig, ButtonConfig rightButtonConfig, StoreData data)
    {
        // Get Data
        string itemId = data.Items[0]._itemID;
        ItemData itemData = GameManager.Instance.ItemDatabase[itemId];
        WeaponData weaponData = (WeaponData)itemData;

        GameObject itemIcon = Object.Instantiate(itemData.PicPrefab) as GameObject;
        // The mask copy is tinted with the weapon's mask colour and placed under the icon, one
        // unit back on local z, so it moves with the icon when Setup reparents it.
        GameObject itemMask = Object.Instantiate(itemData.MaskPrefab) as GameObject;
        itemMask.GetComponent<PackedSprite>().Color = weaponData._maskColor;
        itemMask.transform.parent = itemIcon.transform;
        itemMask.transform.localPosition = new Vector3(0f, 0f, -1f);

        string priceString = string.Empty;
        Cost cost = data.BuyCost;
        // Hard currency wins whenever it is above zero. For example, HardCurrency 0 and
        // SoftCurrency 800 give "@ 800", and the promotion base price becomes 800 with the "@ "
        // prefix.
        if (cost.HardCurrency > 0)
		{
			
            priceString = "# " + cost.HardCurrency.ToString();
			_promotionUI._originalInt = cost.HardCurrency;
			_promotionUI._addtionStr = "# ";
		}
        else
		{
            priceString = "@ " + cost.SoftCurrency.ToString();
			_promotionUI._originalInt = cost.SoftCurrency;
			_promotionUI._addtionStr = "@ ";
		}

		// Setup gets showAttIcon true, so it skips writing _priceText and hiding the sale
		// decorations. The priceString passed on is then unused, and the price display is left to
		// the registered promotion UI.
		PromotionData tempData = PromotionManager.Instance.getPromotionData("Recommended_weapon_discount");
		tempData.addUI(_promotionUI);
        int score = UiUtils.GetStoreItemScore(data);
        string basicValue = score.ToString();

        EquipAttList attList = UiUtils.GetStoreEquipmentAttList(data);
 
        
        string big_att = StringUtils.GetEquipmentForgeStr(itemData._level, attList);

        string recommendItem = LanguageTextManager.GetString("IDS_RECOMMEND_WEAPON");
        string adviceMessage = LanguageTextManager.GetString("IDS_RECOMMEND_WEAPON_ENTER_STAGE");

        Setup(leftButtonUpConfig, leftButtonDownConfig, rightButtonConfig, true,false,basicValue,big_att, priceString, string.Empty, recommendItem, adviceMessage, itemIcon);
	}

    /// <summary>
    /// Same data path as the weapon, but with no promotion. It shows the defence icon, and Setup
    /// writes the price and hides the sale decorations. The local named weaponData holds the
    /// ArmorData.
    /// </summary>
    public void SetupRecommendArmor(ButtonConfig leftButtonUpConfig, ButtonConfig leftButtonDownConfig, ButtonConfig rightButtonConfig, StoreData data)
    {
        string itemId = data.Items[0]._itemID;
        ItemData itemData = GameManager.Instance.ItemDatabase[itemId];
        ArmorData weaponData = (ArmorData)itemData;

        GameObject itemIcon = Object.Instantiate(itemData.PicPrefab) as GameObject;
        GameObject itemMask = Object.Instantiate(itemData.MaskPrefab) as GameObject;
        itemMask.GetComponent<PackedSprite>().Color = weaponData._maskColor;
        itemMask.transform.parent = itemIcon.transform;
        itemMask.transform.localPosition = new Vector3(0f, 0f, -1f);

        string priceString = string.Empty;
        Cost cost = data.BuyCost;
        if (cost.HardCurrency > 0)
            priceString = "# " + cost.HardCurrency.ToString();
        else
            priceString = "@ " + cost.SoftCurrency.ToString();

        int score = UiUtils.GetStoreItemScore(data);
        string basicValue = score.ToString();

        EquipAttList attList = UiUtils.GetStoreEquipmentAttList(data);
        string big_att = StringUtils.GetEquipmentForgeStr(itemData._level, attList);

        string recommendItem = LanguageTextManager.GetString(itemData._displayName);
        string adviceMessage = LanguageTextManager.GetString("IDS_RECOMMEND_ARMOR_LEAVE_STAGE");

        Setup(leftButtonUpConfig, leftButtonDownConfig, rightButtonConfig, false, true,basicValue,big_att, priceString, string.Empty, recommendItem, adviceMessage, itemIcon);
	}

    /// <summary>
    /// The quantity tops the potion stock up to the recommend line, and it is always priced in soft
    /// currency. For example, a line of 5, 2 owned and a per-level price of 30 give "x 3" and "@
    /// 90".
    /// </summary>
    public void SetupRecommendHp(ButtonConfig leftButtonUpConfig, ButtonConfig leftButtonDownConfig, ButtonConfig rightButtonConfig, StoreData data)
    {
        GameObject itemIcon = Object.Instantiate(data.StoreIcon) as GameObject;
        string priceString = string.Empty;

        int drugInventoryCount = GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(0);

        int needCount = GameManager.Instance.LateGameConst.hpPotionRecommendLine - drugInventoryCount;
        int myLevel = GameManager.Instance.PlayerProfile.CurrentLevel;

        int perPrice = PotionManager.Instance.GetHpPotionPrice(myLevel);
        int price = needCount * perPrice;

        string countString = "x " + needCount.ToString();
        priceString = "@ " + price.ToString();

        string item_name = LanguageTextManager.GetString(data._displayName);
        string adviceMessage = LanguageTextManager.GetString("IDS_RECOMMEND_HP_LEAVE_STAGE");

        Setup(leftButtonUpConfig, leftButtonDownConfig, rightButtonConfig, false, false,string.Empty,string.Empty, priceString, countString, item_name, adviceMessage, itemIcon);
    }

    /// <summary>
    /// The price comes from BuyCost as in the armor path, and the count comes from the first store
    /// item.
    /// </summary>
    public void SetupRecommendRage(ButtonConfig leftButtonUpConfig, ButtonConfig leftButtonDownConfig, ButtonConfig rightButtonConfig, StoreData data)
    {
        GameObject itemIcon = Object.Instantiate(data.StoreIcon) as GameObject;

        string priceString = string.Empty;
        Cost cost = data.BuyCost;
        if (cost.HardCurrency > 0)
            priceString = "# " + cost.HardCurrency.ToString();
        else
            priceString = "@ " + cost.SoftCurrency.ToString();

        string countString = "x " + data.Items[0].Count.ToString();

        string item_name = LanguageTextManager.GetString(data._displayName);
        string adviceMessage = LanguageTextManager.GetString("IDS_RECOMMEND_RP_LEAVE_STAGE");

        Setup(leftButtonUpConfig, leftButtonDownConfig, rightButtonConfig, false, false, string.Empty, string.Empty, priceString, countString, item_name, adviceMessage, itemIcon);
	}

    /// <summary>
    /// Shared layout step. A button with a null config is hidden. The right button is re-enabled on
    /// every call, which undoes any earlier DisableRightButton.
    /// </summary>
    public void Setup(ButtonConfig leftButtonUpConfig, ButtonConfig leftButtonDownConfig, ButtonConfig rightButtonConfig, bool showAttIcon, bool showDefIcon, string basicValue, string attText,   
                        string priceText, string itemCountText, string recommendItemText, string descText, GameObject icon )
    {
        ConfigButton(_leftButtonUp, leftButtonUpConfig);
        ConfigButton(_leftButtonDown, leftButtonDownConfig);
        ConfigButton(_rightButton, rightButtonConfig);
        _rightButton.controlIsEnabled = true;

        _attIcon.Hide(!showAttIcon);
        _defIcon.Hide(!showDefIcon);
        _basicValue.Text = basicValue;
        _attText.Text = attText;
        // Only when the attack icon is hidden, which is every path except the weapon path, does
        // this write the price and hide the sale decorations.
        if(!showAttIcon)
        {
			_saleOffBg.Hide(true);
			_saleOffFlash.Hide(true);
			_saleOffText.Hide(true);
			_priceText.Text = priceText;
        }
        
        _itemCountText.Text = itemCountText;
        _recommendItemText.Text = recommendItemText;
        _descText.Text = descText;

        // Removes any earlier icon. The two-argument Vector3 leaves z at 0, so the new icon sits
        // one unit down on local y.
        Transform iconTransform = _iconAnchor.FindChild("icon");
        if (null != iconTransform)
        {
            Object.Destroy(iconTransform.gameObject);
        }

        if (null != icon)
        {
            icon.name = "icon";
            Transform transform = icon.transform;
            transform.parent = _iconAnchor;
            transform.localPosition = new Vector3(0.0f, -1.0f);
        }
    }
	
	/// <summary>
	/// Only unregisters the weapon promotion UI from the promotion record; nothing on screen is
	/// dismissed here.
	/// </summary>
	public void close()
	{
		PromotionData tempData = PromotionManager.Instance.getPromotionData("Recommended_weapon_discount");
		tempData.removeUI(_promotionUI );
	}
	
	public void DisableRightButton()
	{
		_rightButton.controlIsEnabled = false;
	}

    /// <summary>
    /// A non-null config shows, enables and wires the button; a null config hides and disables it
    /// but keeps its old text and target.
    /// </summary>
    void ConfigButton(UIButton button, ButtonConfig config)
    {
        if (config != null)
        {
            button.controlIsEnabled = true ;
            button.Hide(false);
            button.scriptWithMethodToInvoke = config.script ;
            button.methodToInvoke = config._method;
            button.Text = config._text;
        }
        else
        {
            button.controlIsEnabled = false;
            button.Hide(true);
        }
    }
}
