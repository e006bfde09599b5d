/*
 * Fills and shows a detail panel for one store pack, taking over gamepad focus while it is open
 * and handing it back when it closes. ShowIAPPackDetail fills every label and icon from a
 * StoreData through FillData, saves the current pad controller, installs this panel's own, brings
 * the panel in and raises the home UI's flag. The OK button is wired to CloseIAPPackDetail, which
 * reverses those steps. The live instance is published through a static field set in Awake and
 * cleared in OnDestroy. Show and Close need to alternate: a second Show before a Close would save
 * this panel's own controller as the one to restore.
 */
using UnityEngine;

public class IAPPackDetailController : MonoBehaviour {

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance returns null whenever no panel object
    /// exists and callers must check for that.
    /// </summary>
    private static IAPPackDetailController _instance = null;
    
    public static IAPPackDetailController Instance { 
	    get {
		    return _instance;
	    }
    }


    //=======================================
    //panel object
   public UIPanel _panel;

    //button object
    public UIButton       _okButton;
    //item info object
    public PackedSprite   _attIcon;
    public PackedSprite   _defIcon;
    public Transform      _extraItemIconAnchor;
    public SpriteText     _basicValue;
    public SpriteText     _maxValue;
    public SpriteText     _attDescText;
    public SpriteText     _extraItemCount;

    //IAP box item info
    public Transform      _iapItemIconAnchor;
    public SpriteText     _iapCurrencyCount;
    public SpriteText     _iapCurrencyExtraCount;
    public SpriteText     _iapItemCount;

    //sale off
    public PackedSprite   _saleOffBg;
    public SpriteText     _saleOffNumber;
    public SpriteText     _saleOffText;

    //txt
    public SpriteText _titleText;
    public SpriteText _descText;
    
    //gamepad support
    public HandControl handCtrl;
    
    /// <summary>
    /// The pad controller that had focus before the panel opened; CloseIAPPackDetail hands focus
    /// back to it and then clears it.
    /// </summary>
    private HandControl _lastHandCtrl;
    
    void Awake(){
	    _instance = this;
    }    

    void OnDestroy(){
	    _instance = null;
    }    
    
    public void ShowIAPPackDetail(StoreData data)
    {        
        // The content is filled before the panel is brought in, so the panel never appears with
        // the previous pack's text and icons.
        FillData(data);
        
        //set current PadController
        _lastHandCtrl = IGMPadCtrlManager.Instance.CurPadCtrl;
        if(_lastHandCtrl != null)
            Logger.log(LOG_TYPE.HandCtrl, _lastHandCtrl.gameObject.name);
        else
            Logger.log(LOG_TYPE.HandCtrl, "_lastHandCtrl set to null");
        
        IGMPadCtrlManager.Instance.CurPadCtrl = this.handCtrl; 
        
        _panel.BringIn();
        
        // Raised here and lowered in CloseIAPPackDetail, so the home UI can tell the panel is
        // open.
        HomeUIController.Instance.isShowingIAPPackDetails = true;
    }
    
    public void CloseIAPPackDetail()
    {
        //restore old PadController
        if(_lastHandCtrl != null || IGMPadCtrlManager.Instance.CurPadCtrl == this.handCtrl){
            IGMPadCtrlManager.Instance.CurPadCtrl = _lastHandCtrl;    
            _lastHandCtrl = null;
        }
        
        _panel.Dismiss();
        
        HomeUIController.Instance.isShowingIAPPackDetails = false;
    }
    
    void FillData(StoreData data)
    {
        _titleText.Text = LanguageTextManager.GetString(data._displayName);
        SetupIAPItem(data);
        SetupExtraItem(data);
        SetupSaleOff(data);

        _okButton.Text = LanguageTextManager.GetString("IDS_BUTTON_OK");
        // The button calls its target by method name, so renaming CloseIAPPackDetail silently
        // breaks the OK button.
        _okButton.scriptWithMethodToInvoke = this;
        _okButton.methodToInvoke = "CloseIAPPackDetail";
    }
    
    void SetupIAPItem(StoreData data)
    {
        //setup item icon
        Transform itemIcon = _iapItemIconAnchor.FindChild("icon");        
        if(null != itemIcon) {
            Destroy(itemIcon.gameObject);        
        }
        
        GameObject iconObj = (GameObject)GameObject.Instantiate(data.StoreIcon);
        iconObj.name = "icon";
        
        Transform iconEntity = iconObj.transform;        
        iconEntity.parent = _iapItemIconAnchor;
        // Sits one unit along z from the anchor so the icon is layered apart from the anchor's own
        // graphics.
        iconEntity.localPosition = new Vector3(0, 0, -1);
        
        //setup count and bonus
        //count
        string format = string.Empty;
        // Gems take precedence over coins when choosing the label format. For example, _hcCount 0
        // and _scCount 5000 picks the coins format with the split form of 5000. When both counts
        // are zero the format stays empty, so the label ends up empty.
        if(data.IapCost._hcCount > 0)
        {
            format = LanguageTextManager.GetString("IDS_NAME_GEMS");
        }        
        else if(data.IapCost._scCount > 0)
        {
            format = LanguageTextManager.GetString("IDS_NAME_COINS");
        }
        
        // Both counts are summed, so the shown number is correct whichever single currency the
        // pack carries.
        int count = data.IapCost._hcCount + data.IapCost._scCount;
        string count_str = StringUtils.GetSplitNumberString(count);
        _iapCurrencyCount.Text = string.Format(format, count_str);
        
        //extra        
        int bonus = data.IapCost._bonusAdd;
        // With no bonus the extra-count label is cleared.
        if(bonus > 0)
        {
            string bonus_str = StringUtils.GetSplitNumberString(data.IapCost._bonusAdd);
            string initFormat = LanguageTextManager.GetString("IDS_FREE_IAP");
            _iapCurrencyExtraCount.Text = string.Format(initFormat, bonus_str);
        }
        else
        {
            _iapCurrencyExtraCount.Text = string.Empty;
        }
    }
    
    void SetupExtraItem(StoreData data)
    {
        //setup item icon
        string itemId = data.Items[0].ItemID;
        ItemData itemData = GameManager.Instance.ItemDatabase[itemId];
        ItemData.ItemType type = ItemData.GetItemType(itemData);
        if(type == ItemData.ItemType.Armor || type == ItemData.ItemType.Weapon)
        {
            Transform itemIcon = _extraItemIconAnchor.FindChild("icon");        
            if(null != itemIcon) {
                Destroy(itemIcon.gameObject);        
            }
            
            GameObject iconObj = (GameObject)GameObject.Instantiate(itemData.PicPrefab);
            iconObj.name = "icon";
            
            Transform iconEntity = iconObj.transform;
            
            //add mask
            GameObject maskObject = (GameObject)GameObject.Instantiate(itemData.MaskPrefab);
            Transform maskEntity = maskObject.transform;
            PackedSprite mask = maskObject.GetComponent<PackedSprite>();
            mask.Color = itemData._maskColor;
            
            maskEntity.parent = iconEntity;
            maskEntity.localPosition = new Vector3(0, 0, -1);
            
            iconEntity.parent = _extraItemIconAnchor;
            iconEntity.localPosition = new Vector3(0, 0, -1);
            
            //setup item's data
            EquipAttList att = UiUtils.GetAttList(itemData);
            // Weapons show the attack icon and forge text; armor shows the defence icon and
            // attribute text. Exactly one of the two icons is visible.
            if(type == ItemData.ItemType.Weapon)
            {
                _attIcon.Hide(false);
                _defIcon.Hide(true);            
                _attDescText.Text = StringUtils.GetEquipmentForgeStr(itemData._level, att);
            }                            
            else            
            {
                _attIcon.Hide(true);
                _defIcon.Hide(false);            
                _attDescText.Text = StringUtils.GetArmorAttributeStr(itemData._level, att);
            }            
           
            //score and counting
            _basicValue.Text = UiUtils.GetStoreItemScore(itemData).ToString();
            _maxValue.Text   = LanguageTextManager.GetString("IDS_MAX") + " " + CraftManager.GetStoreItemMaxValue(itemData).ToString();
            
            _descText.Text = GameManager.Instance.GetSpecialEquipmentDesc(itemId);
        }
    }
    
    void SetupSaleOff(StoreData data)
    {
        if(UiUtils.IsStoreItemOnSale(data))
        {
            _saleOffBg.Hide(false);
            _saleOffNumber.Hide(false);
            // The small addition guards against float truncation. For example, a _saleOff of 0.3f
            // can be stored just under 0.3, and times 100 that would truncate to 29; adding 0.0001
            // first gives 30, shown as "30%".
            _saleOffNumber.Text = (int)((data._saleOff+0.0001f)*100) + "%";
            _saleOffText.Hide(false);
            _saleOffText.Text = LanguageTextManager.GetString("IDS_SALE_OFF");
        }
        else
        {
            _saleOffBg.Hide(true);
            _saleOffNumber.Hide(true);
            _saleOffText.Hide(true);
        }
    }
    
    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
