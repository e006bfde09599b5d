/*
 * Runs a promotion purchase panel made of a row of tabs, a store card and a free-spins label. Each
 * tab is bound to a product ID, and the store card and label show the selected product and the
 * spins it grants. Awake wires the buttons and sizes the ID array. Start copies product IDs from
 * PromotionManager's free-spin list, then InitTabs binds them to tabs and selects the first one.
 * Show and Hide toggle the tabs and a flag on HomeUIController, and tapping a tab refills the
 * card. OnPurchaseSucceed credits spins and records success, and OnBackToHome reads that record.
 */
using UnityEngine;

public class PromotionIAPController : MonoBehaviour 
{
    /// <summary>
    /// Matched by index with _tabPackIds (text keys) and _tabPackProductIDs, so both arrays need at
    /// least as many entries as there are tabs.
    /// </summary>
    public UIPanelTab[] _packTabs;
    public string[]  _tabPackIds;
    public SpriteText _message;
    public SpriteText _title;
    public SpriteText _freeSpinText;
    public UIButton _buyButton;
    public UIButton _backButton;
    public StoreCardBoxController _storeCardController;

    /// <summary>
    /// Sized in Awake from _tabPackIds and filled in Start, so the promotion's free-spin list must
    /// not have more entries than _tabPackIds.
    /// </summary>
    private string[] _tabPackProductIDs;

    static PromotionIAPController _instance = null;
    public bool IsPurchasing
    {
        get{ return _isPurchasing;}
    }
    public static PromotionIAPController Instance
    {
        get{ 
            // The second test uses Unity's overloaded bool, which is false for a destroyed object
            // whose C# reference is still non-null, so a stale instance is replaced by a fresh
            // scene search.
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(PromotionIAPController)) as PromotionIAPController;
            }
            return _instance; 
        }
    }

    private void Awake()
    {
        _title.Text = LanguageTextManager.GetString("IDS_SERVER_SELECT");
        _message.Text = LanguageTextManager.GetString("IDS_SERVER_SELECT_TIPS");
        // Buttons call back by method name, so these strings must match the method names exactly.
        _backButton.scriptWithMethodToInvoke = this;
        _backButton.methodToInvoke = "OnBackToHome";
        _buyButton.Text = LanguageTextManager.GetString("IDS_BUTTON_BUY");
        _buyButton.scriptWithMethodToInvoke = this;
        _buyButton.methodToInvoke = "OnBuy";
        
        // Must exist before Start writes into it, which Awake guarantees by running first.
        _tabPackProductIDs = new string[_tabPackIds.Length];
        
    }

    // Use this for initialization
    void Start()
    {
        // Entry i of the promotion list becomes the product for tab i.
        for(int i = 0; i < PromotionManager.Instance._dataList._iapFreeSpinsList.Count; i++)
        {
            _tabPackProductIDs[i] = PromotionManager.Instance._dataList._iapFreeSpinsList[i]._id;
        }
        InitTabs();
    }

    private void OnDestroy()
    {
        
    }

    void InitTabs() 
    {
        for (int i = 0; i < _packTabs.Length; i++)
        {
            _packTabs[i].Text = LanguageTextManager.GetString(_tabPackIds[i]);
            // Data carries the product ID that OnTabPackTapped reads back on a tap.
            _packTabs[i].Data = _tabPackProductIDs[i];
            _packTabs[i].AddInputDelegate(OnTabPackTapped);
        }
        
        // Fills the card for the first product, which requires the IDs to be copied already.
        ResetFillData();
    }
    
    public void RefreshIAPPrice()
    {
        
        _storeCardController.RefreshIAPPrice();
    }
    
    private bool _isPurchasing = false;
    private bool _purchasedSuccess = false;


    public void Show()
    {
        // Selects tab 0 before the card is refilled for the first product, so the highlighted tab
        // and the card agree; IsPurchasing stays true from here until Hide.
        EnableTab(true);
        ResetFillData();
        _isPurchasing = true;
        // Hands pad navigation to this panel's HandControl.
        IGMPadCtrlManager.Instance.CurPadCtrl = handCtrl;
        HomeUIController.Instance.IAPPromotionIsShown = true;

    }
    
    public void Hide()
    {
        EnableTab(false);
        _isPurchasing = false;
        HomeUIController.Instance.IAPPromotionIsShown = false;


    }
    
    void OnBuy()
    {

    }

    public HandControl handCtrl;
    
    public void OnBackToHome()
    {
        // Hide clears the shared shown flag before leaving for home.
        Hide();
        HomeUIController.Instance.GoToHome();
        
        // success && expiration time ,close promotion
        if(_purchasedSuccess && !PromotionManager.Instance.IAPPromotion.isInTime())
        {
            // Runs only after a purchase succeeded while this controller existed.
            PromotionManager.Instance.CloseIAPPromotion();
        }
    }
    
    public void EnableTab(bool enable)
    {
        // All tabs are cleared first, then tab 0 is selected, so at least one tab is required.
        if(enable)
        {
            for (int i = 0; i < _packTabs.Length; i++)
            {
                _packTabs[i].Hide(false);
                _packTabs[i].Value = false;
            }
            _packTabs[0].Hide(false);
            _packTabs[0].Value = true;
        }
        else
        {
            for (int i = 0; i < _packTabs.Length; i++)
            {
                _packTabs[i].Hide(true);
                _packTabs[i].Value = false;
            }
        }
    }
    
    
    public void OnTabPackTapped(ref POINTER_INFO ptr)
    {
        // Pointer events other than a tap are ignored.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            string productID = (string)ptr.targetObj.Data;
            FillDataByProductID(productID);
            
            ButtonLink buttonLink = _storeCardController._buyButton.GetComponent<ButtonLink>();
            // Only the tab with this GameObject name links the buy button's navigation to the gift
            // detail button; any other tab clears that link.
            if(ptr.targetObj.gameObject.name == "TabPack5")
            {
                buttonLink._detailBtn = _storeCardController._iapGiftButton;
            }
            else
            {
                buttonLink._detailBtn = null;
            }
        }
    }
    
    
    public void OnPurchaseSucceed(string id)
    {
        // The spin count is looked up by the purchased product ID and inserted into the localized
        // message.
        int spinCount = PromotionManager.Instance.GetPromotionIAPFreeSpins(id);
        GameManager.Instance.PlayerProfile.AddFreeSpins(spinCount);
        string content = LanguageTextManager.GetString("IDS_PROMOTION_IAP_FREE_SPIN_RECEIVE");
        content = string.Format(content, spinCount);
        NotificationConfig.createNotification(content, 3f);
        _purchasedSuccess = true;
    }
    
    
    void ResetFillData()
    {
        //default select first packs
        string productID = _tabPackProductIDs[0];
        FillDataByProductID(productID);
    }
    
    /// <summary>
    /// Refreshes the card and the free-spin label together from one product ID, so the two cannot
    /// show different products.
    /// </summary>
    void FillDataByProductID(string productID)
    {
        StoreData storeData = StoreDataManager.Instance.GetStoreData(productID);
        _storeCardController.FillData(storeData);
        
        int spinCount = PromotionManager.Instance.GetPromotionIAPFreeSpins(productID);
        _freeSpinText.Text = string.Format(LanguageTextManager.GetString("IDS_PVP_RANK_MBOX_FREE"), spinCount);
    }
}
