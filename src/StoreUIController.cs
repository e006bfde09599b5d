/*
 * Builds and runs a scrolling in-game store screen. On Start it scales the scroll list to the
 * screen and waits for the store data manager. It then filters the language-specific store table
 * down to the entries this player may see, judged by level, time window, item power, the one-time
 * recommendation and matching wallet recommendations. It sorts those entries by category position
 * and then by item order, and fills the list while recording the first row of each category and of
 * the first hard- and soft-currency purchase. Filter buttons and the GoTo methods scroll to those
 * recorded rows, ReSetupStore and UpdateList repeat the load, sort and fill sequence, and the
 * other methods pass taps to other managers, refresh visible cards or route the back button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Plugins.AAds;
using Zenmetor.Plugins.ABackend;
using Zenmetor.IAP;
using Zenmetor.Plugins.AInAppPurchase;

/// <summary>
/// Scene controller reached through Instance. _storeDataList and the index fields hold valid values
/// only after InitStoreDataList, SortStoreDataList and SetupList have run, in that order.
/// </summary>
public class StoreUIController : MonoBehaviour
{
    /// <summary>
    /// Cached instance. OnDestroy clears it so that the Instance getter searches the scene again.
    /// </summary>
    private static StoreUIController _instance = null;
    public GameObject _storeItemPrefab;
    /// <summary>
    /// The full language-specific table from StoreDataManager, before any filtering. GetStoreData
    /// searches this table, not the visible list.
    /// </summary>
    private StoreDataList _storeData;
    public UIButton _buttonBack;
    /// <summary>
    /// The visible, sorted entries. Row i of the scroll list shows element i through FillData.
    /// </summary>
    private List<StoreData> _storeDataList;
    public UIPageScrollList _scrollList;
    public List<StoreData> StoreDataList { get { return _storeDataList; } }
    /// <summary>
    /// The category list whose order sets both the filter buttons and the sort priority.
    /// </summary>
    public StoreCategoryDataList _storeCategoryDataList;
    public UIButton _buttonMoreGame;
    public PackedSprite _moreGameBadgeBg;
    public SpriteText _moreGameBadgeText;
    /// <summary>
    /// Maps a category id to its position in _storeCategoryDataList._categories. StoreDataCompare
    /// reads it, so it must be built before any sort.
    /// </summary>
    private Dictionary<string, int> _storeCategoryIdOrder;
    /// <summary>
    /// Maps a category id to the first list row of that category. SetupList rebuilds it and
    /// CategorySelected reads it.
    /// </summary>
    private Dictionary<string, int> _storeCategoryIndex;
    public UIButton _btnFreeGems;
    public bool isShowingCurreny = false;
    /// <summary>
    /// First row of an IAP entry whose hard-currency count is above zero. -1 means no such row, and
    /// GoToHc then does not scroll.
    /// </summary>
    private int _storeIAPHcIndex = -1;
    /// <summary>
    /// First row of an IAP entry with no positive hard-currency count but a positive soft-currency
    /// count. -1 means none, and GoToSc then does not scroll.
    /// </summary>
    private int _storeIAPScIndex = -1;
    /// <summary>
    /// First row whose first item is special equipment of the GANGNUM_STYLE_DANCE skill type, or -1
    /// when there is none.
    /// </summary>
    private int _gangnamItemIndex = -1;
    public bool maskNetworkReachable = false;
    private bool networkReachable = true;
    private bool _needRest = false;
    /// <summary>
    /// Inspector height of the viewable area, captured once on the first layout pass. -1 marks it
    /// as unset, so later passes scale from the original height rather than from a height that is
    /// already scaled.
    /// </summary>
    private float _baseListHeight = -1f;
    /// <summary>
    /// Base for the _order given to entries matched to a wallet recommendation: the recommendation
    /// at array index i gives iapStartposition + i + 1, so with 75 the first one gives 76.
    /// </summary>
    public int iapStartposition = 75;
    public static StoreUIController Instance {
        get{
            // The second test uses Unity's overloaded bool conversion, which is false for a
            // destroyed object, so a reference to a destroyed controller is replaced by a fresh
            // scene search. The result is null when no controller is in the scene.
            if (_instance == null || !_instance) {
                _instance = FindObjectOfType(typeof(StoreUIController)) as StoreUIController;              
            }
            return _instance;
        }
    }
 
    public StoreCategoryController _storeCategoryController;
    public UIButton _mboxButton;
    public SpriteText _mboxButtonText;
    public ParticleSystem _mboxEffect;
    public HandControl handCtrl;

    void OnDestroy()
    {
        _instance = null;
    }

    IEnumerator Start()
    {
        // Example: an inspector height of 400 on a screen 960 pixels high gives 960 * 400 / 640 =
        // 600. A later UpdateList still starts from 400, so the height does not grow on each call.
        if (_baseListHeight < 0f)
        {
            _baseListHeight = _scrollList.viewableArea.y;
        }
        float listHeight = _baseListHeight;
        _scrollList.viewableArea.y = Screen.height * listHeight / 640f;
        _scrollList.viewableArea.x = Screen.width;
        _scrollList.SetupCameraAndSizes();
        
        // Waits for the whole load before going on. The category order must be built before the
        // sort, because the comparer looks up each entry's category in it.
        yield return StartCoroutine(InitStoreDataList());
        
        InitCategoryOrder();
        SortStoreDataList();

        SetupFilter();
        SetupList();
        
        SetupMoreGamesButton();

        // Buttons name their handler by string, so renaming BackButtonTapped, showMBox or
        // FreeGemsTapped means changing these strings to match.
        _buttonBack.scriptWithMethodToInvoke = this;
        _buttonBack.methodToInvoke = "BackButtonTapped";

        _mboxButton.scriptWithMethodToInvoke = this;
        _mboxButton.methodToInvoke = "showMBox"; 

        _mboxButtonText.Text = LanguageTextManager.GetString("IDS_MBOX_NAME");

        // The free gems button is optional and is wired only when it is assigned.
        if (null != _btnFreeGems)
        {
            _btnFreeGems.scriptWithMethodToInvoke = this;
            _btnFreeGems.methodToInvoke = "FreeGemsTapped";
            _btnFreeGems.Text = LanguageTextManager.GetString("IDS_FREE_GEMS_ANDROID");
        }
        // The MBox button stays hidden until the tutorial UI is finished. hideMboxButton(false)
        // shows it again.
        if(!TutorialManager.Instance.IsTutorialUIFInish)
        {
            hideMboxButton(true);
        }
    }

    public void hideMboxButton(bool isHide)
    {
        // Hides or shows the button and its text together, stopping the particle effect while they
        // are hidden and playing it while they are shown.
        _mboxButton.Hide(isHide);
        if(isHide)
        {
            _mboxEffect.Stop();
        }
        else
        {
            _mboxEffect.Play();
        }
        _mboxButtonText.Hide(isHide);
    }

    public void SetupMoreGamesButton()
    {
        _buttonMoreGame.scriptWithMethodToInvoke = this;
        _buttonMoreGame.methodToInvoke = "OnMoreGamesButtonTapped";
        _buttonMoreGame.Text = LanguageTextManager.GetString("IDS_MORE_GAME");
        // Any badge count above zero shows both badge parts with the number. Zero or less hides
        // both.
        int badge = PluginManager.Instance.GetBadgeNumber();
        if (badge > 0)
        {
            _moreGameBadgeBg.Hide(false);
            _moreGameBadgeText.Hide(false);
            _moreGameBadgeText.Text = badge.ToString();
        }
        else
        {
            _moreGameBadgeBg.Hide(true);
            _moreGameBadgeText.Hide(true);
        }
    }

    public void OnMoreGamesButtonTapped()
    {
        GameManager.Instance.AttemptNetworkAction(PluginManager.Instance.ShowPlayHaven_MoreGame);
    }
    public void ReSetupStore()
    {
        StartCoroutine(ResetStore());
    }

    /// <summary>
    /// Reloads, re-sorts and refills the list without rebuilding the category order or the filters,
    /// so it relies on the category dictionary from an earlier Start or UpdateList. An entry whose
    /// category is missing from that dictionary makes the indexer in StoreDataCompare throw
    /// KeyNotFoundException.
    /// </summary>
    private IEnumerator ResetStore()
    {
        yield return StartCoroutine(InitStoreDataList());
        SortStoreDataList();
        SetupList();
    }

    void OnApplicationPause(bool pause)
    {
    }
    
    public void ClosePopup()
    {
        PopupManager.Instance.Close();
    }
    
    void SetupFilter()
    {
        // Filter buttons are created from the same category list that sets the sort order, and
        // selecting one calls CategorySelected with a category string.
        _storeCategoryController.CreateFilters(_storeCategoryDataList._categories);
        _storeCategoryController._eventFilterSelected = CategorySelected;
    }
    
    string GetCategoryName(string id)
    {
        return _storeCategoryDataList.GetCategoryName(id);
    }
	
    public void BeginTutorial()
    {
        // The tutorial turns off the free gems button and touch scrolling, and FinishTutorial
        // turns both back on.
        _btnFreeGems.controlIsEnabled = false;
        _scrollList.touchScroll = false;
    }
            
    public void FinishTutorial()
    {
        _btnFreeGems.controlIsEnabled = true;
        _scrollList.touchScroll = true;
    }
    
    public void FillData(IUIListObject listObj, int index)
    {
        // The scroll list calls this for each row it fills. The row index equals the position in
        // the sorted _storeDataList, and the row prefab must carry a StoreCardBoxController.
        listObj.gameObject.GetComponent<StoreCardBoxController>().FillData(this._storeDataList[index]);
    }
    
    /// <summary>
    /// No per-row cleanup is done when the scroll list releases a row.
    /// </summary>
    public void FreeData(IUIListObject listObj, int index)
    {
    }
    
    public void SetupList()
    {
        _scrollList.ClearList(true);
        // Touch scrolling follows the tutorial state: it is off while the tutorial UI is active
        // and on otherwise.
        if(TutorialManager.Instance.IsTutorialUI)
        {
            _scrollList.touchScroll = false;
        }
        else
        {
            _scrollList.touchScroll = true;
        }
        // The rows and all recorded indexes are rebuilt only when GameManager.Instance exists.
        // Otherwise the list stays cleared and the old index values remain.
        if (null != GameManager.Instance)
        {

            // The row count equals the entry count, so the index passed to FillData stays in range
            // of _storeDataList.
            _scrollList.Init(_storeDataList.Count, _storeItemPrefab);
            _scrollList.EventFillData = FillData;
            _scrollList.EventFreeData = FreeData;
            _storeCategoryIndex = new Dictionary<string, int>();
            // The indexes are reset before the scan so that a refresh keeps no row from the
            // previous list.
            _gangnamItemIndex = -1;
            _storeIAPHcIndex = -1;
            _storeIAPScIndex = -1;
            int index = 0;
            string lastCategory = string.Empty;
            foreach(StoreData data in _storeDataList)
            {
                EQUIPMENT_SKILL_TYPE estype = EQUIPMENT_SKILL_TYPE.NORMAL;
                // Reads Items[0], so every visible entry needs at least one item. estype is filled
                // by reference and is checked only when the call returns true.
                bool isSpecialEquipment = GameManager.Instance.IsSpecialEquipment(data.Items[0].ItemID, ref estype);
                if(isSpecialEquipment)
                {
                    if (estype == EQUIPMENT_SKILL_TYPE.GANGNUM_STYLE_DANCE)
                    {
                        if (_gangnamItemIndex == -1)
                        {
                            _gangnamItemIndex = index;
                        }
                    }
                }
                // For an IAP entry a positive hard-currency count takes priority, and the
                // soft-currency count is checked only when the hard count is zero or less. Each
                // index keeps only its first match, because the -1 test fails after the first
                // assignment.
                if(data._isIap)
                {
                    if(data.IapCost._hcCount > 0)
                    {
                        if(_storeIAPHcIndex == -1)
                        {
                            _storeIAPHcIndex = index;
                        }
                    }
                    else if(data.IapCost._scCount > 0)
                    {
                        if(_storeIAPScIndex == -1)
                        {
                            _storeIAPScIndex = index;
                        }
                    }
                }
                // The list is sorted by category, so entries of one category are next to each
                // other and this records the first row of each. If a category came back later in
                // the list, this assignment would overwrite its row with the later one.
                if (lastCategory != data.Category)
                {
                    lastCategory = data.Category;
                    _storeCategoryIndex[lastCategory] = index;
                }
                index++;
            }
        }
    }
    
    IEnumerator InitStoreDataList()
    {
        // The player level and the PST time from TimeUtils are read once, before the wait, and are
        // used for every entry.
        int playerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
        System.DateTime dtPTSNow = TimeUtils.GetPSTDateTime();
        
        // wait until StoreDataManager is ready
        while (!StoreDataManager.Instance.IsReady)
        {
            // Yields one frame per check until the manager is ready, with no timeout.
            yield return null;
        }
        
        _storeData = StoreDataManager.Instance.GetStoreDataListByLang();
        
        // A new list is built on each call, so no entry from a previous load stays in it.
        _storeDataList = new List<StoreData>();
       
        foreach(StoreData data in _storeData._dataTable)
        {
            bool visibleTimeLimit = false;
            bool inTimeLimit = false;
            // "0" means there is no time window. Any other value is parsed together with the end
            // time by splitting on commas, and the entry is inside the window when now lies
            // between start and end, both ends included.
            if(data._visibleStartTime != "0")
            {
                visibleTimeLimit = true;
                System.DateTime dtStart = TimeUtils.ConvertFromStringWithSplit(data._visibleStartTime,",");
                System.DateTime dtEnd = TimeUtils.ConvertFromStringWithSplit(data._visibleEndTime,",");
                
                if(dtPTSNow.CompareTo(dtStart) >= 0 && dtPTSNow.CompareTo(dtEnd) <= 0)
                {
                    inTimeLimit = true;
                }
            }
			
            var isHideByPower = IsStoreItemShouldHidenByPower(data);

            // An entry can also appear when it is the player's one-time recommended IAP, that
            // recommendation has not been bought, and local time lies between the start and start
            // plus duration. Example: a start of 10:00 with a one-hour duration shows it from
            // 10:00 through 11:00 inclusive. This window uses DateTime.Now, while the visibility
            // window above uses the PST time.
            bool isRecommendIapAndVisible = false;
            // check if this is one time iap recommend
            if (!GameManager.Instance.PlayerProfile.IsIapRecommendBought && data._isIap && data._isJustOneTimeRecommendIap)
            {
                //check if it's the correct iap
				if(data.IapCost.IapId.Equals(GameManager.Instance.PlayerProfile.IapRecommendId))
                {
                    System.DateTime localNow = System.DateTime.Now;
                    string recommendStartTimeStr = GameManager.Instance.PlayerProfile.IapRecommendStartTime;

                    System.DateTime dtStart = TimeUtils.ConvertFromStringWithSplit(recommendStartTimeStr, ",");
                    System.TimeSpan tsDuration = TimeUtils.GetTimeSpanFromString(data._justOneTimeRecommendIapDuration);

                    // The start string is parsed a second time to build the end, so dtEnd is
                    // always dtStart plus the duration.
                    System.DateTime dtEnd = TimeUtils.ConvertFromStringWithSplit(recommendStartTimeStr, ",");
                    dtEnd = dtEnd.Add(tsDuration);

                    if (localNow.CompareTo(dtStart) >= 0 && localNow.CompareTo(dtEnd) <= 0)
                    {
                        isRecommendIapAndVisible = true;
                    }
                }
            }

			// The four nested tests must all pass: visible or an active recommendation, a required
			// level no higher than the player's, inside the window when one is set, and not hidden
			// by power. An entry that fails any of them is dropped.
			if (data.VisibleOnStore || isRecommendIapAndVisible)
	        {
				if(data._visibleLevel <= playerLevel)
				{
					if(inTimeLimit || !visibleTimeLimit)
					{
						if(!isHideByPower)
						{
							Debug.Log("Setting Cards");
							// Subscription ids are tested before the plain ids because
							// "iap_hc_1_sub" also contains "iap_hc_1", so moving the plain
							// branches above these would send subscription entries there. Contains
							// is a substring test, so longer ids that share the same prefix match
							// too.
							if ( data._id.Contains("iap_hc_1_sub") )
							{
								// Scans the wallet recommendations in order for the first
								// subscription whose plan name contains "1.99", and only while
								// subscriptions are supported. On a match it replaces the store
								// SKU, sets the order if recommendations are available, adds the
								// entry and stops. With no match the entry is left out of the
								// store.
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == true && AInAppPurchase.IsSubscriptionSupported == true )
									{
										if( GWalletHelper.combined_recommendations[i].sub.m_planName.Contains("1.99")
										)
										{
											if( GWalletHelper.IsIAPRecommendationAvailable() == true ){
											data._order = iapStartposition + (i + 1);
											}
											// The subscription's store SKU replaces the IAP id on
											// the entry object itself.
											data.IapCost._iapId = GWalletHelper.combined_recommendations[i].sub.m_storeSkuCode;
											
											_storeDataList.Add(data);	
											Debug.Log("Adding iap_hc_1_sub");
											break;
										}
									}
								}
							}
							else if ( data._id.Contains("iap_hc_2_sub") )
							{
								// Same pattern as the iap_hc_1_sub branch, with a plan name that
								// must contain "4.99".
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == true && AInAppPurchase.IsSubscriptionSupported == true)
									{
										if( GWalletHelper.combined_recommendations[i].sub.m_planName.Contains("4.99")
										)
										{
											if( GWalletHelper.IsIAPRecommendationAvailable() == true ){
											data._order = iapStartposition + (i + 1);
											}
											data.IapCost._iapId = GWalletHelper.combined_recommendations[i].sub.m_storeSkuCode;
											_storeDataList.Add(data);
											Debug.Log("Adding iap_hc_2_sub");
											break;
										}
									}
								}
							}
							else if ( data._id.Contains("iap_hc_3_sub") )
							{
								// Same pattern with "9.99". This is a substring test, so plan
								// names containing 19.99, 49.99 or 99.99 also pass it, and the
								// first such subscription in array order is used.
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == true && AInAppPurchase.IsSubscriptionSupported == true)
									{
										if( GWalletHelper.combined_recommendations[i].sub.m_planName.Contains("9.99")
										)
										{
											if( GWalletHelper.IsIAPRecommendationAvailable() == true ){
											data._order = iapStartposition + (i + 1);
											}
											data.IapCost._iapId = GWalletHelper.combined_recommendations[i].sub.m_storeSkuCode;
											_storeDataList.Add(data);
											Debug.Log("Adding iap_hc_3_sub");
											break;
										}
									}
								}
							}
							else if ( data._id.Contains("iap_hc_4_sub") )
							{
								// Same pattern with "19.99".
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == true && AInAppPurchase.IsSubscriptionSupported == true)
									{
										if( GWalletHelper.combined_recommendations[i].sub.m_planName.Contains("19.99")
										)
										{
											if( GWalletHelper.IsIAPRecommendationAvailable() == true ){
											data._order = iapStartposition + (i + 1);
											}
											data.IapCost._iapId = GWalletHelper.combined_recommendations[i].sub.m_storeSkuCode;
											_storeDataList.Add(data);
											Debug.Log("Adding iap_hc_4_sub");
											break;
										}
									}
								}
							}
							else if ( data._id.Contains("iap_hc_5_sub") )
							{
								// Same pattern with "49.99".
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == true && AInAppPurchase.IsSubscriptionSupported == true)
									{
										if( GWalletHelper.combined_recommendations[i].sub.m_planName.Contains("49.99")
										)
										{
											if( GWalletHelper.IsIAPRecommendationAvailable() == true ){
											data._order = iapStartposition + (i + 1);
											}
											data.IapCost._iapId = GWalletHelper.combined_recommendations[i].sub.m_storeSkuCode;
											_storeDataList.Add(data);
											Debug.Log("Adding iap_hc_5_sub");
											break;
										}
									}
								}
							}
							else if ( data._id.Contains("iap_hc_6_sub") )
							{
								// Same pattern with "99.99".
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == true && AInAppPurchase.IsSubscriptionSupported == true)
									{
										if( GWalletHelper.combined_recommendations[i].sub.m_planName.Contains("99.99")
										)
										{
											if( GWalletHelper.IsIAPRecommendationAvailable() == true ){
											data._order = iapStartposition + (i + 1);	
											}
											data.IapCost._iapId = GWalletHelper.combined_recommendations[i].sub.m_storeSkuCode;
											_storeDataList.Add(data);
											Debug.Log("Adding iap_hc_6_sub");
											break;
										}
									}
								}
							}
							else if(GWalletHelper.IsIAPRecommendationAvailable() && data._id.Contains("iap_hc_1") )
							{
								// Plain hard-currency entries reach these branches only when
								// recommendations are available; otherwise they fall to the final
								// else and are added unchanged. Here the entry is kept only if a
								// non-subscription recommendation's item name contains the same id
								// fragment, and it is dropped otherwise.
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == false 
									&& GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_hc_1")
									)
									{
										if( GWalletHelper.IsIAPRecommendationAvailable() == true ){
										data._order = iapStartposition + (i + 1);
										}
										data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
										// The currency count comes from the recommendation's
										// m_displayUrl through Convert.ToInt32, which throws
										// FormatException for a non-numeric string and
										// OverflowException for a value beyond the int range.
										data.IapCost._hcCount = System.Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
							   			data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
							   			// The price label is the locale prefix plus the value
							   			// divided by 100. Example: the default locale with
							   			// m_currencyValue "199" gives 199 / 100.0 = 1.99 and the
							   			// label "$ 1.99", while "500" gives "$ 5" because the
							   			// double prints without trailing zeros.
							   			data.IapCost._iapIdAndroid = GetCurrencyType () +  System.Convert.ToString( System.Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) /100.0);
							   			
										_storeDataList.Add(data);
										Debug.Log("Adding iap_hc_1");
										break;
									}
								}
							}
							else if(GWalletHelper.IsIAPRecommendationAvailable() && data._id.Contains("iap_hc_2") )
							{
								// Same as the iap_hc_1 branch, matched on "iap_hc_2".
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == false 
									&& GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_hc_2")
									)
									{
										if( GWalletHelper.IsIAPRecommendationAvailable() == true ){
										data._order = iapStartposition + (i + 1);
										}
										data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
										data.IapCost._hcCount = System.Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
							   			data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
							   			data.IapCost._iapIdAndroid = GetCurrencyType () +  System.Convert.ToString( System.Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) /100.0);
							   			
										_storeDataList.Add(data);
										Debug.Log("Adding iap_hc_2");
										break;
									}
								}
							}
							else if(GWalletHelper.IsIAPRecommendationAvailable() && data._id.Contains("iap_hc_3") )
							{
								// Same as the iap_hc_1 branch, matched on "iap_hc_3".
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == false 
									&& GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_hc_3")
									)
									{
										if( GWalletHelper.IsIAPRecommendationAvailable() == true ) {
										data._order = iapStartposition + (i + 1);
										}
										data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
										data.IapCost._hcCount = System.Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
							   			data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
							   			data.IapCost._iapIdAndroid = GetCurrencyType () +  System.Convert.ToString( System.Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) /100.0);
							   			
										_storeDataList.Add(data);
										Debug.Log("Adding iap_hc_3");
										break;
									}
								}
							}
							else if(GWalletHelper.IsIAPRecommendationAvailable() && data._id.Contains("iap_hc_4") )
							{
								// Same as the iap_hc_1 branch, matched on "iap_hc_4".
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == false 
									&& GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_hc_4")
									)
									{
										if( GWalletHelper.IsIAPRecommendationAvailable() == true ){
										data._order = iapStartposition + (i + 1);
										}
										data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
										data.IapCost._hcCount = System.Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
							   			data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
							   			data.IapCost._iapIdAndroid = GetCurrencyType () +  System.Convert.ToString( System.Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) /100.0);
							   			
										_storeDataList.Add(data);
										Debug.Log("Adding iap_hc_4");
										break;
									}
								}
							}
							else if(GWalletHelper.IsIAPRecommendationAvailable() && data._id.Contains("iap_hc_5") )
							{
								// Same as the iap_hc_1 branch, matched on "iap_hc_5".
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == false 
									&& GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_hc_5")
									)
									{
										if( GWalletHelper.IsIAPRecommendationAvailable() == true ){
										data._order = iapStartposition + (i + 1);
										}
										data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
										data.IapCost._hcCount = System.Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
							   			data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
							   			data.IapCost._iapIdAndroid = GetCurrencyType () +  System.Convert.ToString( System.Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) /100.0);
							   			
										_storeDataList.Add(data);
										Debug.Log("Adding iap_hc_5");
										break;
									}
								}
							}
							else if(GWalletHelper.IsIAPRecommendationAvailable() && data._id.Contains("iap_hc_6") )
							{
								// Same as the iap_hc_1 branch, matched on "iap_hc_6".
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == false 
									&& GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_hc_6")
									)
									{
										if( GWalletHelper.IsIAPRecommendationAvailable() == true ){
										data._order = iapStartposition + (i + 1);
										}
										data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
										data.IapCost._hcCount = System.Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
							   			data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
							   			data.IapCost._iapIdAndroid = GetCurrencyType () +  System.Convert.ToString( System.Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) /100.0);
							   			
										_storeDataList.Add(data);
										Debug.Log("Adding iap_hc_6");
										break;
									}
								}
							}
							else if(GWalletHelper.IsIAPRecommendationAvailable() && data._id.Contains("iap_sc_1") )
							{
								// The soft-currency branches mirror the hard-currency ones but
								// write the count to _scCount, which SetupList uses to find the
								// first soft-currency row.
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == false 
									&& GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_sc_1")
									)
									{
										if( GWalletHelper.IsIAPRecommendationAvailable() == true ){
										data._order = iapStartposition + (i + 1);
										}
										data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
										data.IapCost._scCount = System.Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
							   			data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
							   			data.IapCost._iapIdAndroid = GetCurrencyType () +  System.Convert.ToString( System.Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) /100.0);
							   			
										_storeDataList.Add(data);
										Debug.Log("Adding iap_sc_1");
										break;
									}
								}
							}
							else if(GWalletHelper.IsIAPRecommendationAvailable() && data._id.Contains("iap_sc_2") )
							{
								// Same as the iap_sc_1 branch, matched on "iap_sc_2".
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == false 
									&& GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_sc_2")
									)
									{
										if( GWalletHelper.IsIAPRecommendationAvailable() == true ){
										data._order = iapStartposition + (i + 1);
										}
										data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
										data.IapCost._scCount = System.Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
							   			data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
							   			data.IapCost._iapIdAndroid = GetCurrencyType () +  System.Convert.ToString( System.Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) /100.0);
							   			
										_storeDataList.Add(data);
										Debug.Log("Adding iap_sc_2");
										break;
									}
								}
							}
							else if(GWalletHelper.IsIAPRecommendationAvailable() && data._id.Contains("iap_sc_3") )
							{
								// Same as the iap_sc_1 branch, matched on "iap_sc_3".
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == false 
									&& GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_sc_3")
									)
									{
										if( GWalletHelper.IsIAPRecommendationAvailable() == true ){
										data._order = iapStartposition + (i + 1);
										}
										data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
										data.IapCost._scCount = System.Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
							   			data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
							   			data.IapCost._iapIdAndroid = GetCurrencyType () +  System.Convert.ToString( System.Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) /100.0);
							   			
										_storeDataList.Add(data);
										Debug.Log("Adding iap_sc_3");
										break;
									}
								}
							}
							else if(GWalletHelper.IsIAPRecommendationAvailable() && data._id.Contains("iap_sc_4") )
							{
								// Same as the iap_sc_1 branch, matched on "iap_sc_4".
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == false 
									&& GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_sc_4")
									)
									{
										if( GWalletHelper.IsIAPRecommendationAvailable() == true ){
										data._order = iapStartposition + (i + 1);
										}
										data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
										data.IapCost._scCount = System.Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
							   			data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
							   			data.IapCost._iapIdAndroid = GetCurrencyType () +  System.Convert.ToString( System.Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) /100.0);
							   			
										_storeDataList.Add(data);
										Debug.Log("Adding iap_sc_4");
										break;
									}
								}
							}
							else if(GWalletHelper.IsIAPRecommendationAvailable() && data._id.Contains("iap_sc_5") )
							{
								// Same as the iap_sc_1 branch, matched on "iap_sc_5".
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == false 
									&& GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_sc_5")
									)
									{
										if( GWalletHelper.IsIAPRecommendationAvailable() == true ){
										data._order = iapStartposition + (i + 1);
										}
										data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
										data.IapCost._scCount = System.Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
							   			data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
							   			data.IapCost._iapIdAndroid = GetCurrencyType () +  System.Convert.ToString( System.Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) /100.0);
							   			
										_storeDataList.Add(data);
										Debug.Log("Adding iap_sc_5");
										break;
									}
								}
							}
							else if(GWalletHelper.IsIAPRecommendationAvailable() && data._id.Contains("iap_sc_6") )
							{
								// Same as the iap_sc_1 branch, matched on "iap_sc_6".
								for( int i = 0 ; i < GWalletHelper.combined_recommendations.Length ; i ++ )
								{
									if( GWalletHelper.combined_recommendations[i].isSubscription == false 
									&& GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_sc_6")
									)
									{
										if( GWalletHelper.IsIAPRecommendationAvailable() == true ){
										data._order = iapStartposition + (i + 1);
										}
										data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
										data.IapCost._scCount = System.Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
							   			data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
							   			data.IapCost._iapIdAndroid = GetCurrencyType () +  System.Convert.ToString( System.Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) /100.0);
							   			
										_storeDataList.Add(data);
										Debug.Log("Adding iap_sc_6");
										break;
									}
								}
							}
							else
							{
								// Entries that match no id pattern, and plain IAP entries when no
								// recommendation is available, are added as they are.
								_storeDataList.Add(data);
							}
					   }
					}
				}
			}
		}
    }
    
    /// <summary>
    /// Returns true only when the profile option to hide by power is on, the entry lacks the
    /// _notHidenByItemPower flag, the entry is a single weapon or armor, and both its score and its
    /// maximum value are below those of the equipped item of the same class. Equal values keep the
    /// entry visible.
    /// </summary>
    private bool IsStoreItemShouldHidenByPower(StoreData data)
    {
        if (!GameManager.Instance.PlayerProfile.IsHideStoreItemByPower || data._notHidenByItemPower) {
            return false;
        }
        var type = GetStoreItemType(data);
        if (type != EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR && type != EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON) {
            return false;
        }
        // equip
        var itemData = GameManager.Instance.ItemDatabase[data.Items[0].ItemID];
        var itemInfo = GameManager.Instance.PlayerProfile.GetEquippedItemInfo(itemData._class);
        var inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(itemInfo);
        var inventoryScore = inventory.GetScore();
        var inventoryValueMax = CraftManager.GetInventoryItemMaxValue(inventory);
        // data
        var attList = GetAttList(itemData);
        var dataScore = GetStoreItemScore(attList, itemData);
        var dataValueMax	= CraftManager.GetStoreItemMaxValue(itemData);

        if (dataScore < inventoryScore && dataValueMax < inventoryValueMax) {
            return true;
        }
        
        return false;
    }

    private int GetStoreItemScore(EquipAttList attList, ItemData data)
    {
        // Adds up each attribute's HitValues times its per-level value from CraftManager, with
        // weapons and armor using different lookups. Other item types score 0. The int cast
        // truncates the float sum, so 12.9 becomes 12.
        float score = 0;
        if (ItemData.GetItemType(data) == ItemData.ItemType.Armor)
        {
            foreach (EquipAttributes att in attList._equipAttributes)
            {
                score = score + att.HitValues * CraftManager.GetArmorAttValue(att.HitParames, data._level);
            }
        }
        else if (ItemData.GetItemType(data) == ItemData.ItemType.Weapon)
        {
            foreach (EquipAttributes att in attList._equipAttributes)
            {
                score = score + att.HitValues * CraftManager.GetWeaponAttValue(att.HitParames, data._level);
            }
        }
        return (int)score;
    }
    
    private EquipAttList GetAttList(ItemData data)
    {
        // Creates a new EquipAttList ScriptableObject on each call. It holds the base stat at its
        // minimum, physical damage for weapons or physical resist for armor, plus each of up to
        // three extra attributes at its minimum. Other item types get an empty list.
        EquipAttList test = ScriptableObject.CreateInstance<EquipAttList>();
        test.name = "CreateAttForPurchaseStoreItem";
        
        switch(ItemData.GetItemType(data))
        {
        case ItemData.ItemType.Weapon:
            // The cast assumes a Weapon item type always comes as a WeaponData instance; any other
            // runtime type throws InvalidCastException. The armor case makes the same assumption
            // for ArmorData.
            WeaponData wData = (WeaponData)data;
            int basicMin = wData._basicAttMin;
            test.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, basicMin, true);
            // An attribute id of null or "0" marks an empty slot, which is skipped.
            if(wData._attrId1 != null && wData._attrId1 != "0")
            {
                EW_HIT_PARAMS param = CraftManager.ParseAttribute(wData._attrId1);
                test.AddParam(param, wData._attrMin1, true);
            }
            if(wData._attrId2 != null && wData._attrId2 != "0")
            {
                EW_HIT_PARAMS param = CraftManager.ParseAttribute(wData._attrId2);
                test.AddParam(param, wData._attrMin2, true);
            }
            if(wData._attrId3 != null && wData._attrId3 != "0")
            {
                EW_HIT_PARAMS param = CraftManager.ParseAttribute(wData._attrId3);
                test.AddParam(param, wData._attrMin3, true);
            }
            break;
        case ItemData.ItemType.Armor:
            ArmorData aData = (ArmorData)data;
            int basicDefMin = aData._basicDefMin;
            test.AddParam(EW_HIT_PARAMS.PHYSICAL_RESIST, basicDefMin, true);
            if(aData._attrId1 != null && aData._attrId1 != "0")
            {
                EW_HIT_PARAMS param = CraftManager.ParseAttribute(aData._attrId1);
                test.AddParam(param, aData._attrMin1, true);
            }
            if(aData._attrId2 != null && aData._attrId2 != "0")
            {
                EW_HIT_PARAMS param = CraftManager.ParseAttribute(aData._attrId2);
                test.AddParam(param, aData._attrMin2, true);
            }
            if(aData._attrId3 != null && aData._attrId3 != "0")
            {
                EW_HIT_PARAMS param = CraftManager.ParseAttribute(aData._attrId3);
                test.AddParam(param, aData._attrMin3, true);
            }
            break;
        default:
            break;
        }
        return test;
    }
    
    private EW_STORE_ITEM_TYPE GetStoreItemType(StoreData data)
    {
        // Any IAP entry is a bank item and an entry with more than one item is a pack. Otherwise
        // the type of Items[0] decides, and unmatched types stay STORE_ITEM_NONE.
        EW_STORE_ITEM_TYPE type = EW_STORE_ITEM_TYPE.STORE_ITEM_NONE;
        if(data._isIap)
        {
            type = EW_STORE_ITEM_TYPE.STORE_ITEM_BANK;
        }
        else
        {
            if(data.Items.Length > 1)
            {
                type = EW_STORE_ITEM_TYPE.STORE_ITEM_PACK;
            }
            else
            {
                ItemData iData = GameManager.Instance.ItemDatabase[data.Items[0].ItemID];
                switch(ItemData.GetItemType(iData))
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
        }
        return type;
    }
    
    private void InitCategoryOrder()
    {
        // An id's position in the category list becomes its sort key. A duplicate id keeps the
        // later position, because the indexer overwrites the earlier one.
        _storeCategoryIdOrder = new Dictionary<string, int>();    
        int c = 0;
        foreach(StoreCategoryData cd in _storeCategoryDataList._categories)
        {
            _storeCategoryIdOrder[cd._categoryId] = c;
            c++;
        }
    }

    private void SortStoreDataList()
    {
        _storeDataList.Sort(StoreDataCompare);
    }

    /// <summary>
    /// Builds one key per entry as (100 − category position) × 10000 + (100 − Order) and returns −1
    /// when the first key is larger, so larger keys come first: earlier categories lead, and within
    /// a category a lower Order leads. Example: category 0 with Order 5 gives 1,000,095 and
    /// category 1 with Order 2 gives 990,098, so the first sorts ahead. The grouping by category
    /// holds only while Order values differ by less than 10000. List.Sort is unstable, so entries
    /// with equal keys may swap.
    /// </summary>
    private int StoreDataCompare(StoreData item1, StoreData item2)
    {
        int order1 = 0;
        int order2 = 0;
        int n = 10000;
        order1 = (100 - _storeCategoryIdOrder[item1.Category]) * n + (100 - item1.Order);
        order2 = (100 - _storeCategoryIdOrder[item2.Category]) * n + (100 - item2.Order);

        if (order1 > order2)
        {
            return -1;
        }
        else if (order1 == order2)
        {
            return 0;
        }

        return 1;
    }
    // Update is called once per frame
	
    void Update()
    {
    }

    public void CategorySelected(string category)
    {

        // Scrolls to the first row of the chosen category. A category with no visible entries is
        // ignored.
        if (_storeCategoryIndex.ContainsKey(category))
        {
            _scrollList.ScrollToItemIndex(_storeCategoryIndex[category], 1);
        }
    }

    public void GoToHc()
    {
        // Public flag set to true here and in GoToSc. Nothing in this class sets it back.
        isShowingCurreny = true;

        // For the build type checked here, the build-specific ad is hidden and then shown again at
        // a width of Screen.width / 1.7, so a screen 1024 pixels wide gives 602. The "goVip"
        // custom ad is hidden on every build.
        if (AJavaTools.Properties.GetBuildType() == "amazon")
        {
            AAds.Amazon.Hide();
        }
        AAds.Custom.Hide("goVip");
        if (AJavaTools.Properties.GetBuildType() == "amazon")
        {
            AAds.Amazon.Show((int)(Screen.width / 1.7f), 0, 81);
        }
        // Scrolls only when SetupList found a hard-currency IAP row.
        if (_storeIAPHcIndex != -1)
        {
            _scrollList.ScrollToItemIndex(_storeIAPHcIndex, 1);
        }
    }

    public void GoToSc()
    {
        isShowingCurreny = true;
        if (AJavaTools.Properties.GetBuildType() == "amazon")
        {
            AAds.Amazon.Hide();
        }
        AAds.Custom.Hide("goVip");
     
        // Unlike GoToHc, this also calls GWalletHelper.ShowNotification with "BANK" before
        // scrolling to the first soft-currency row.
        GWalletHelper.ShowNotification( "BANK" );
        
        if (AJavaTools.Properties.GetBuildType() == "amazon")
        {
            AAds.Amazon.Show((int)(Screen.width / 1.7f), 0, 81);
        }
        if (_storeIAPScIndex != -1)
        {
            _scrollList.ScrollToItemIndex(_storeIAPScIndex, 1);
        }
    }

    public void RefreshIAPPrice()
    {
        // Asks every row now in the scroll list to refresh its price. Each row must carry a
        // StoreCardBoxController.
        for (int i = 0; i < _scrollList.Count; i++)
        {
            _scrollList.GetItem(i).gameObject.GetComponent<StoreCardBoxController>().RefreshIAPPrice();
        }
    }
    
    void showMBox()
    {
		// Does nothing while PluginManager.IsTapJoyOpen returns true.
		if(PluginManager.Instance.IsTapJoyOpen())
		{
			return;
		}
        PluginManager.Instance.ShowAd(false);
        // Ends the home tutorial if it is active, then moves to the MBox screen and sets its From
        // to 1 before playing the open sound. The game is saved last.
        if(TutorialManager.Instance.IsTutorialUI)
        {
            HomeUIController.Instance.FinishTutorial();
        }
        HomeUIController.Instance.GoToMBox();
        MBoxUIController.Instance.From = 1;
        SoundManager.Instance.PlaySoundEffect("ui_inventory_open");
        HomeStatesBarController.Instance.Show(true);
        GameManager.Instance.Save();
    }


    public void BackButtonTapped()
    {

		// Does nothing while PluginManager.IsTapJoyOpen returns true, so the store stays open.
		if(PluginManager.Instance.IsTapJoyOpen())
		{
			return;
		}
        // Marks the store as closed and hides all custom ads before routing.
        HomeUIController.Instance.isShowingStore = false;
        AAds.Custom.HideAll();
        if (AJavaTools.Properties.GetBuildType() == "amazon")
        {
            AAds.Amazon.Hide();
        }
        PluginManager.Instance.ShowAd(false);
        if(TutorialManager.Instance.IsTutorialUI)
        {
            HomeUIController.Instance.FinishTutorial();
        }
        // The game is saved before any navigation.
        GameManager.Instance.Save();
        // DirectBackToLevelSelect is checked before GameManager.BackToLevelSelect, and only the
        // flag that is used gets cleared. In either case a set FromMultiPlayer flag is cleared and
        // sends the player home instead of to level select. With neither flag set the player goes
        // home.
        if(InventoryController.Instance.DirectBackToLevelSelect)
        {
            InventoryController.Instance.DirectBackToLevelSelect = false;
            if(GameManager.Instance.FromMultiPlayer)
            {
                GameManager.Instance.FromMultiPlayer = false;
                HomeUIController.Instance.GoToHome();
            }
            else
            {
                HomeUIController.Instance.GoToLevelSelect();
            }
        }
        else if(GameManager.Instance.BackToLevelSelect)
        {
            GameManager.Instance.BackToLevelSelect = false;
            if(GameManager.Instance.FromMultiPlayer)
            {
                GameManager.Instance.FromMultiPlayer = false;
                HomeUIController.Instance.GoToHome();
            }
            else
            {
                HomeUIController.Instance.GoToLevelSelect();
            }    
        }
        else
        {
            HomeUIController.Instance.GoToHome();
        }
    }

    public void GoToNextFloor()
    {
        // Replaces the selected stage with the level manager's next level and switches to combat.
        // The save comes afterwards, so it records the new stage.
        string stageID = GameManager.Instance.SelectedStageId;
        string nextID = GameManager.Instance.LevelManager.GetNextLevel(stageID);
        GameManager.Instance.SelectedStageId = nextID;
        GameManager.Instance.GotoState(GameManager.State.COMBAT);
        GameManager.Instance.Save();

    }
    
    public void RefreshOwnCount()
    {
        // Same row walk as RefreshIAPPrice, refreshing the owned count on each card.
        for (int i = 0; i < _scrollList.Count; i++)
        {
            _scrollList.GetItem(i).gameObject.GetComponent<StoreCardBoxController>().RefreshOwnCount();
        }
    }

    /// <summary>
    /// Runs the same layout, load, category order, sort, filter and list steps as Start, but wires
    /// no buttons. Unlike ReSetupStore it rebuilds the category order, so categories added since
    /// the last load are handled. CreateFilters is called again on each run.
    /// </summary>
    public IEnumerator UpdateList()
    {
        Debug.Log("In UpdateList");
        if (_baseListHeight < 0f)
        {
            _baseListHeight = _scrollList.viewableArea.y;
        }
        float listHeight = _baseListHeight;
        _scrollList.viewableArea.y = Screen.height * listHeight / 640f;
        _scrollList.viewableArea.x = Screen.width;
        _scrollList.SetupCameraAndSizes();
        
        yield return StartCoroutine(InitStoreDataList());
        
        InitCategoryOrder();
        SortStoreDataList();
        
        SetupFilter();
        SetupList();
    }
    
    public void RefreshBasicValue()
    {
        for (int i = 0; i < _scrollList.Count; i++)
        {
            // Same row walk as RefreshIAPPrice, refreshing basic values.
            _scrollList.GetItem(i).gameObject.GetComponent<StoreCardBoxController>().RefreshBasicValue();
        }
    }
    
    public void GoToInventory()
    {
        HomeUIController.Instance.GoToInventory();
    }
    
    public void RemoveItem(StoreCardBoxController controller)
    {
        // Removes the row through its UIListItemContainer. _storeDataList and the recorded row
        // indexes are left as they are.
        UIListItemContainer item = controller.gameObject.GetComponent<UIListItemContainer>();
        _scrollList.RemoveItem(item, true, true);
    }
    
    public StoreData GetStoreData(string id)
    {
        // Searches the full table, so entries hidden from the list can still be found. Returns the
        // first entry with a matching Id, or null. InitStoreDataList must have run at least once
        // so that _storeData is set.
        foreach (var data in _storeData._dataTable)
        {
            if (data.Id == id)
            {
                return data;
            }
        }
        
        return null;
    }
	
	public void FreeGemsTapped(){
		PopupManager.Instance.Close();
		// Closes any popup, then stops if GameManager.checkIsHCWillFull(1000) returns true.
		// Otherwise it goes on to TapJoyTapped, which closes popups again and launches
		// Advertising.LaunchGetFreeCredits through AttemptNetworkAction.
		if(GameManager.Instance.checkIsHCWillFull(1000))
		{
			return;
		}
		TapJoyTapped();
	}
    
    public void TapJoyTapped()
    {
		PopupManager.Instance.Close();
        GameManager.Instance.AttemptNetworkAction(Advertising.LaunchGetFreeCredits);
    }
    
    public void AdColonyTapped()
    {
		PopupManager.Instance.Close();
        PluginManager.Instance.ShowAdColony();
    }
    
    public void HideFilter()
    {
        _storeCategoryController.HideFilter();
    }

    public void GoToGangnamItem()
    {
        // Scrolls only when SetupList found such an entry.
        if(_gangnamItemIndex != -1)
            _scrollList.ScrollToItemIndex(_gangnamItemIndex,1);
        
    }

    private string GetCurrencyType(){

        // Reads the locale again for each comparison. "default" or null gives "$ ", "ko" gives "W
        // ", and "ja" gives the single character at index 3 of the IDS_ANDROID_23 string;
        // Substring throws if that string is shorter than four characters. Any other locale gives
        // an empty prefix.
        if( "default" == AJavaTools.Properties.GetBuildLocale() || AJavaTools.Properties.GetBuildLocale() == null ){
            return "$ ";
        }else if( "ko" == AJavaTools.Properties.GetBuildLocale() ){
            return "W ";
        }else if( "ja" == AJavaTools.Properties.GetBuildLocale() ){
            string japaneseText = LanguageTextManager.GetString("IDS_ANDROID_23");
            return japaneseText.Substring(3,1);
        }

        return string.Empty;
    }

    public void SetBtnLinks()
    {
        // Sets _upToItem on the ButtonLink attached to the back button.
        ButtonLink _buttonBackLink = _buttonBack.GetComponent<ButtonLink>();
        _buttonBackLink._upToItem = true;
    }
}
