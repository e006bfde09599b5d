/*
 * Runs in-app purchasing: it loads IAP store rows from StoreDataManager, asks the billing plugin
 * for store prices, starts purchases, and turns receipts into currency, items, saved profile data
 * and analytics events. Start subscribes the receipt, failure, cancel and store-item handlers, and
 * OnDestroy removes them. BuyProduct sets _isPurchaseTransactionning and shows a loading popup. A
 * receipt, failure or cancel clears the flag, or Update's timeout counter does when none arrives.
 * Products are keyed by lower-cased id in _iapStoreData, and prices are keyed by the SKU strings
 * the store returns in _iapStorePriceData. Start also keeps a 7-day double-coin flag in
 * PlayerPrefs that subscription receipts refresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Zenmetor.Plugins.AInAppPurchase;


public class IAPManager : MonoBehaviour
{
	/// <summary>
	/// Seconds between Update's periodic checks when the game is not paused.
	/// </summary>
	private const float UPDATE_TIME = 3f;
	/// <summary>
	/// Count of periodic ticks allowed before a pending purchase is treated as timed out. At one
	/// tick per UPDATE_TIME, the timeout fires on roughly the twelfth tick, about 36 seconds after
	/// it starts counting.
	/// </summary>
	private const int TIMEOUT_TIME = 10;
	
	/// <summary>
	/// The language-specific store table. Its rows feed _iapStoreData, and ClearStoreDataList
	/// releases their icons.
	/// </summary>
	private StoreDataList 	_storeDataList;
	/// <summary>
	/// IAP rows keyed by lower-cased IapId. Every indexer lookup in this class throws if the id was
	/// not loaded by InitIapStoreData, so purchases must start only after that coroutine has run.
	/// </summary>
	private Dictionary<string, StoreData> 	_iapStoreData;	
	/// <summary>
	/// Localized price strings keyed by the SKU exactly as the store reported it. It stays null
	/// until the first successful store-items response.
	/// </summary>
	private Dictionary<string, string> _iapStorePriceData;
	// IN_APP begin
	private string[] IAP_PRODUCT_LIST = new string[]{	"com.zenmetor.ewarriors2.HC_10", "com.zenmetor.ewarriors2.HC_20", "com.zenmetor.ewarriors2.HC_30", "com.zenmetor.ewarriors2.HC_40", "com.zenmetor.ewarriors2.HC_50", "com.zenmetor.ewarriors2.HC_60", 	// HeartStone
														                                 "com.zenmetor.ewarriors2.SC_10", "com.zenmetor.ewarriors2.SC_20", "com.zenmetor.ewarriors2.SC_30", "com.zenmetor.ewarriors2.SC_40", "com.zenmetor.ewarriors2.SC_50", "com.zenmetor.ewarriors2.SC_60",
														                                 "com.zenmetor.ewarriors2.HC_70", "com.zenmetor.ewarriors2.HC_80", "com.zenmetor.ewarriors2.HC_90","com.zenmetor.ewarriors2.HC_100","com.zenmetor.ewarriors2.HC_110","com.zenmetor.ewarriors2.HC_120","com.zenmetor.ewarriors2.HC_130","com.zenmetor.ewarriors2.HC_140"	};
	// IAP_PRODUCT_LIST dollar value
	private int[] IAP_USD_LIST = new int[]{	199, 499, 999, 1999, 4999, 9999, 	// HeartStone
											199, 499, 999, 1999, 4999, 9999,
											99, 199, 1999, 4999, 9999,1999,4999,9999};	// IAP_PRODUCT_LIST must match IAP_USD_LIST count
	// IN_APP end
	
	private CInAppPurchaseProduct[] _validProductList;
	
	/// <summary>
	/// Counts Update ticks (frames while paused, UPDATE_TIME intervals otherwise) during a pending
	/// purchase. It is reset whenever no purchase is pending.
	/// </summary>
	private int _timeOut = 0;
	private float _time = 0f;
	private float _iapTime = 0f;
	/// <summary>
	/// Static master switch. While it is false, its initial value, Update returns at once and no
	/// polling or timeout runs.
	/// </summary>
	public static bool _isIapOn = false;
	private bool _isSymbolSent = false;
	public bool _isPurchaseTransactionning = false;
	private string _preferedIapProductId;
	private string _preferedIapProductId2;
	/// <summary>
	/// Set by BuyProduct. Subscription receipts report revenue only once it is true, so a
	/// subscription receipt that arrives before any BuyProduct call in this session is not
	/// reported.
	/// </summary>
	bool MATReporting = false;
	
	/// <summary>
	/// Holds the pending request while the TStore confirmation alert is open, so that
	/// AndroidTStorePurchase can issue it later.
	/// </summary>
	private bool androidTStoreSubscription = false;
	private string androidTStoreProductID = string.Empty;
	
	private string _oneTimeRecommendIapId;
	
	
	//-------------------------------
	// IAP recommend popup
	public IapPopupDataBase _iapPopupDataBase;

	// IAP one time recommend popup
	public IapOneTimeRecommendDataBase _iapOneTimeRecommendDataBase;
	
	/// <summary>
	/// Returns the USD price in cents for a product by matching it against IAP_PRODUCT_LIST by
	/// case-insensitive prefix in list order, or 0 if nothing matches. Because it matches by
	/// prefix, a subscription SKU such as "com.zenmetor.ewarriors2.hc_60.sub" resolves to the HC_60
	/// entry: 9999 cents, reported as 99.99 by the callers.
	/// </summary>
	public int getIapDollar(string iapId)
	{
		for (int i = 0; i < IAP_PRODUCT_LIST.Length; i++) {
			if (iapId.ToLower().StartsWith(IAP_PRODUCT_LIST[i].ToLower()))
				return IAP_USD_LIST[i];
		}
		return 0;
	}
	
	/// <summary>
	/// Lazily found scene instance. The extra !_instance test catches a Unity object that was
	/// destroyed but not yet nulled.
	/// </summary>
	private static IAPManager _instance = null;
	public  static IAPManager Instance
	{ 
      get 
      {
          if ((_instance == null) || !_instance)
              _instance = FindObjectOfType(typeof (IAPManager)) as IAPManager;
          return _instance; 
      }
	}
	
	/// <summary>
	/// Detaches all four plugin handlers before destroying the plugin, so that no callback reaches
	/// this destroyed component. Clearing _instance makes the next Instance access search the scene
	/// again.
	/// </summary>
	void OnDestroy()
	{
		AInAppPurchase.ReceiptReceived -= HandleReceiptReceived;
		AInAppPurchase.PurchaseFailed -= HandlePurchaseFailed;
		AInAppPurchase.PurchaseCancelled -= HandlePurchaseCancelled;
		AInAppPurchase.StoreItemsReceived -= HandleStoreItemsReceived;
		AInAppPurchase.Destroy();
		_instance = null;
	}
	
	// Use this for initialization
	void Start () 
	{	
		// Starts loading store data as a coroutine, then initializes both billing plugins and
		// attaches the handlers. The store-item query runs last, after the double-coin state is
		// settled.
		Logger.log(LOG_TYPE.StoreData, "============ IAP ============= init");
		
		StartCoroutine(InitIapStoreData());
		ICInAppPurchase.GetInstance().Init(IAP_PRODUCT_LIST);

		InAppPurchaseProperties aProps = new InAppPurchaseProperties();
		aProps.MobileAppTrackingRevenueTracking = false;
		AInAppPurchase.Init(aProps);
		
		AInAppPurchase.ReceiptReceived += HandleReceiptReceived;
		AInAppPurchase.PurchaseFailed += HandlePurchaseFailed;
		AInAppPurchase.PurchaseCancelled += HandlePurchaseCancelled;
		AInAppPurchase.StoreItemsReceived += HandleStoreItemsReceived;

		// Set last restore transaction request time
		
		if (AJavaTools.Util.IsFirstLaunch())
		{
			// storing first time record in preferences if its a first time launch
			PlayerPrefs.SetString("AndroidLastRestoreTransactionRequestTime" , DateTime.Now.ToString());
			// A first launch starts with the restore time set to now and the double-coin flag off.
			PlayerPrefs.SetString("AndroidLastRecordedDoubleCoinFlag", "false");

		} else {
			// The default of now only applies if the key is missing. Writing the value back keeps
			// the key present for later launches.
			string lastRestoreTransactionRequestTime = PlayerPrefs.GetString("AndroidLastRestoreTransactionRequestTime", DateTime.Now.ToString());
			
			// store back last record in preferences if it exists since we do have the record saved already
			PlayerPrefs.SetString("AndroidLastRestoreTransactionRequestTime" , lastRestoreTransactionRequestTime);
	
			
			// The stored string came from DateTime.Now.ToString(), so it is parsed back with
			// Convert.ToDateTime under the same culture.
			DateTime lastRestoreTransactionRequestTimeDt = Convert.ToDateTime(lastRestoreTransactionRequestTime);
			// Fractional days since the last recorded subscription receipt. For example, 7.5 days
			// exceeds the limit and forces double coin off.
			double elapsedTime = (DateTime.Now - lastRestoreTransactionRequestTimeDt).TotalDays;
			
			// Since last time of recording, => forced double coin to false
			// There are cases that user never login at this point and launch our game. 
			// additional checking may necessary
			
			if(elapsedTime > 7 || 
				(PlayerPrefs.GetString("AndroidLastRecordedDoubleCoinFlag", "false") == "false")) { // if never recorded before, always false && elapsed
				
				// Double coin stays on only while the flag is "true" and no more than 7 days have
				// passed since HandleReceiptReceived last recorded the subscription.
				GameManager.Instance.forceDoubleCoin = false;
				PlayerPrefs.SetString("AndroidLastRecordedDoubleCoinFlag", "false");
				
			} else if(PlayerPrefs.GetString("AndroidLastRecordedDoubleCoinFlag") == "true"){
			// If record said that there are forced double coin
			// Even though the new purchase history is older than 7 days
			// We going to set forceDoubleCoin flag ON because last record or pre-existing record says so.
			
				GameManager.Instance.forceDoubleCoin = true;
			}
		}
		
		// Requests prices for the SKU set; HandleStoreItemsReceived handles the response.
		QueryInitialStoreItems();
	}
	
	
	/// <summary>
	/// Polls once per frame until StoreDataManager reports ready, then indexes only the IAP rows by
	/// lower-cased IapId. Dictionary.Add throws on a repeated id, so the table is expected to hold
	/// each IAP id once.
	/// </summary>
	IEnumerator InitIapStoreData()
	{
		while (!StoreDataManager.Instance.IsReady)
			yield return null;

		_storeDataList = (StoreDataList)StoreDataManager.Instance.GetStoreDataListByLang();
		_iapStoreData = new Dictionary<string, StoreData>();
		foreach (StoreData data in _storeDataList._dataTable)
		{
			if (data._isIap)
				_iapStoreData.Add(data.IapCost.IapId.ToLower(), data);
		}
	}
	
	/// <summary>
	/// Drops references to loaded store icons on every row. It does nothing if the store data has
	/// not loaded yet.
	/// </summary>
	public void ClearStoreDataList()
	{
		if (_storeDataList == null)
			return;
		
		foreach (StoreData data in _storeDataList._dataTable)
		{
			data._storeIcon = null;
		}		
	}
		
	// Update is called once per frame
	void Update () 
	{
		// Has two polling modes. While combat is paused, the checks run every frame and time out
		// after more than 1800 frames. Otherwise they run every UPDATE_TIME seconds and time out
		// after TIMEOUT_TIME ticks. Both modes require billing support.
		if (!_isIapOn)
			return;
		
		// The paused branch uses unscaled frame counting rather than Time.deltaTime, so it keeps
		// timing out while the game is paused.
		if (CombatController._inPause)
		{
			if (IsAvailable() && IsTurnedOn())
			{
				if (_isPurchaseTransactionning)
				{
					CheckTransactionnStatus();
				}	
				
				CheckIAPSuccessList();
				
				if (_isPurchaseTransactionning)
				{
					// The check happens before the increment, so the timeout fires on the tick
					// after _timeOut reaches 1801. It then hides the loading popup, clears the
					// pending flag and shows the timeout popup.
					if (_timeOut > 1800)
					{
						_timeOut = 0;

						HideTransactionnMessage();
						_isPurchaseTransactionning = false;
						ShowTimeOutMessage();	
					}
					_timeOut++;
				} else
					_timeOut = 0;
			}
			return;
		}
			
		// Accumulates scaled time. When it passes UPDATE_TIME, it resets to zero and does one
		// round of product, transaction and timeout checks.
		_time += Time.deltaTime;
		if (_time > UPDATE_TIME)
		{
			_time = 0f;
			
			if (IsAvailable() && IsTurnedOn())
			{
				// The product list is refreshed only while some network is reachable. The
				// transaction and timeout checks run either way.
				if (Application.internetReachability != NetworkReachability.NotReachable)
				{
					UpdateProductList();
				}
				
				if (_isPurchaseTransactionning)
				{
					CheckTransactionnStatus();
				}					
				
				CheckIAPSuccessList();
				
				if (_isPurchaseTransactionning)
				{
					// With TIMEOUT_TIME at 10, the counter reaches 11 after eleven ticks, and the
					// twelfth tick triggers the timeout.
					if (_timeOut > TIMEOUT_TIME)
					{
						_timeOut = 0;
						
						HideTransactionnMessage();
						_isPurchaseTransactionning = false;
						ShowTimeOutMessage();	
					}
					_timeOut++;
				} else
					_timeOut = 0;
			}
		}
	}
	
	public void UpdateProductList()
	{
	}
	
	private void CheckTransactionnStatus()
	{
	}
	
	/// <summary>
	/// Maps a plugin transaction state to the PlayHaven.PurchaseResolution enum. SUCCESS maps to
	/// Buy, CANCELLED to Cancel, and FAILED or any other state to Error.
	/// </summary>
	public PlayHaven.PurchaseResolution ConvertToPHPurchaseResolutionType (ICInAppPurchase.TRANSACTION_STATE nVal)
	{
	    switch(nVal)
	    {
	        case ICInAppPurchase.TRANSACTION_STATE.SUCCESS:
	            return PlayHaven.PurchaseResolution.Buy;
	        case ICInAppPurchase.TRANSACTION_STATE.CANCELLED:
	            return PlayHaven.PurchaseResolution.Cancel;
	        case ICInAppPurchase.TRANSACTION_STATE.FAILED:
	            return PlayHaven.PurchaseResolution.Error;
	    }
	    return PlayHaven.PurchaseResolution.Error;
	}
	
	public void CheckIAPSuccessList()
	{
	}
	
	/// <summary>
	/// Starts a purchase only when billing is supported. The id is lower-cased for the plugin and
	/// for the _iapStoreData lookups. On TStore builds, an alert replaces the direct request, and
	/// AndroidTStorePurchase makes the request when the alert reports back. The pending flag, the
	/// loading popup and _iapTime are set in every branch, including the alert path.
	/// </summary>
	public void BuyProduct(string pruductId, bool subscription = false)
	{
		MATReporting = true;

		if (IsAvailable() && IsTurnedOn())
		{
			if (AJavaTools.Properties.IsBuildTStore())
			{
				string alert = string.Empty;
				androidTStoreProductID = pruductId.ToLower();
				androidTStoreSubscription = subscription;
				// Picks hard currency if the row grants any, otherwise soft currency. The count is
				// inserted into the localized alert text together with the store price string,
				// which is null if prices have not arrived.
				bool isHc = _iapStoreData[androidTStoreProductID].IapCost._hcCount > 0 ? true : false;
				int singedHcCount = isHc ? _iapStoreData[androidTStoreProductID].IapCost._hcCount : _iapStoreData[androidTStoreProductID].IapCost._scCount;
				if (isHc)
				{
					alert += string.Format(LanguageTextManager.GetString("IDS_TSTORE_PURCHASE_HC"), singedHcCount.ToString(), GetProductPriceStr(androidTStoreProductID));
				} else
				{
					alert += string.Format(LanguageTextManager.GetString("IDS_TSTORE_PURCHASE_SC"), singedHcCount.ToString(), GetProductPriceStr(androidTStoreProductID));
				}
				
				// The alert reports its result by calling AndroidTStorePurchase on this GameObject
				// by name.
				AJavaTools.UI.ShowAlert(gameObject.name, 
					"AndroidTStorePurchase", 
					string.Empty,
					alert,
					LanguageTextManager.GetString("IDS_BUTTON_OK"),
					LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE"),
					string.Empty);
			} else if (subscription) {
				AInAppPurchase.RequestPurchase(pruductId.ToLower(), ItemType.Subscription, "subscription");
			} else {
				AInAppPurchase.RequestPurchase(pruductId.ToLower());
			}
			
			_isPurchaseTransactionning = true;
			
			ShowTransactionnMessage();	
			
			_iapTime = Time.realtimeSinceStartup;
		}
	}
	
	/// <summary>
	/// Callback from the TStore alert. The info string is parsed as an int, and only -1 issues the
	/// stored purchase request; any other value does nothing. Convert.ToInt32 throws on non-numeric
	/// text.
	/// </summary>
	public void AndroidTStorePurchase(string info)
	{
		int selectIdx = System.Convert.ToInt32(info);
		
		if (selectIdx == -1)
			if (androidTStoreSubscription) {
				AInAppPurchase.RequestPurchase(androidTStoreProductID.ToLower(), ItemType.Subscription, "subscription");
			} else {
				AInAppPurchase.RequestPurchase(androidTStoreProductID.ToLower());
			}
	}
	
	/// <summary>
	/// The loading popup is skipped on amazon and TStore builds, which is why the failure and
	/// success popups also skip those builds.
	/// </summary>
	private void ShowTransactionnMessage()
	{
		if (AJavaTools.Properties.GetBuildType() ==  "amazon" || AJavaTools.Properties.IsBuildTStore())
			return;
		
		if (null == PopupManager.Instance)
			return;
		
		string message = LanguageTextManager.GetString("IDS_BUTTON_LOADING");
		PopupManager.Instance.ShowTextPopup(message);
	}
	
	private void HideTransactionnMessage()
	{
		if (null == PopupManager.Instance)
			return;
		
		PopupManager.Instance.Close();		
	}
	
	private void ShowTimeOutMessage()
	{
		if (AJavaTools.Properties.IsBuildTStore())
			return;
		
		if (null == PopupManager.Instance)
			return;
		
		string message = LanguageTextManager.GetString("IDS_CONNECTING_TIME_OUT");
		PopupManager.Instance.ShowGeneralPopup(message, LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "ClosePop");		
	}
	
	/// <summary>
	/// Shows the gift popup with an instance of the item's picture prefab. If the item has a mask
	/// prefab, it is parented under the icon, tinted with the item's mask colour and offset one
	/// unit down.
	/// </summary>
	private void ShowSusscessWithExtraItem(ItemData iData)
	{
		string message = LanguageTextManager.GetString("IDS_GIFT_POPUP_TEXT");
		GameObject icon = Instantiate(iData.PicPrefab) as GameObject;
		// add mask
		if (null != iData.MaskPrefab)
		{
			GameObject maskObj = Instantiate(iData.MaskPrefab) as GameObject;
			Transform t = maskObj.transform;
			t.parent = icon.transform;
			maskObj.GetComponent<PackedSprite>().Color = iData._maskColor;
			t.localPosition = new Vector3(0f, -1.0f, 0.0f);	
		}
		
		ButtonConfig okButton = new ButtonConfig();
		okButton._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
		okButton.script = this;
		okButton._method = "ClosePop";
		
		PopupManager.Instance.ShowPopup(message, "", "", "", icon, null, okButton, null, null);
	}
	
	/// <summary>
	/// Both currency cases use the same success text. With neither count positive, the message
	/// stays empty, but the popup is still shown.
	/// </summary>
	private void ShowSuccessMessage(int hcCount, int scCount)
	{
		if (AJavaTools.Properties.GetBuildType() ==  "amazon" || AJavaTools.Properties.IsBuildTStore())
			return;
		
		string message = string.Empty;
		
		if (hcCount > 0)
			message = LanguageTextManager.GetString("IDS_IAP_PURCHASE_SUCCESSFUL");
		else if (scCount > 0)
			message = LanguageTextManager.GetString("IDS_IAP_PURCHASE_SUCCESSFUL");
		
		if (null == PopupManager.Instance)
			return;
		
		PopupManager.Instance.ShowGeneralPopup(message, LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "ClosePop");		
	}
	
	private void ClosePop()
	{
		if (null == PopupManager.Instance)
			return;
		
		PopupManager.Instance.Close();	
	}
	
	private void ShowFailedMessage()
	{
		if (AJavaTools.Properties.GetBuildType() ==  "amazon" || AJavaTools.Properties.IsBuildTStore())
			return;
		
		if (null == PopupManager.Instance)
			return;
		
		// Closes the loading popup before opening the failure popup, so the two do not stack.
		PopupManager.Instance.Close();
		
		string message = LanguageTextManager.GetString("IDS_IAP_PURCHASE_FAILED");
		PopupManager.Instance.ShowGeneralPopup(message, LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "ClosePop");
	}

	/// <summary>
	/// Credits a completed purchase. The id must be lower-cased and present in _iapStoreData. Sale
	/// counts replace the normal counts while IsIapProductOnSale is true. Currency goes to the
	/// wallet helper and to the profile, bundle items go into the inventory, the profile is saved,
	/// and analytics run. The popup shown depends on whether the bundle had a valid item and on how
	/// many item packs it has.
	/// </summary>
	private void HandlePurchaseSuccess(string successProductID)
	{
		if (successProductID != null)
		{
			// Each indexer here throws KeyNotFoundException if the id was not loaded into
			// _iapStoreData.
			Debug.Log ("DEV--_iapStoreData[successProductID]" + _iapStoreData[successProductID]);
			Debug.Log ("DEV--__iapStoreData[successProductID].IapCost" + _iapStoreData[successProductID].IapCost);
			
			int hcCount = _iapStoreData[successProductID].IapCost._hcCount;
			int scCount = _iapStoreData[successProductID].IapCost._scCount;
			
			if (IsIapProductOnSale(successProductID))
			{
				hcCount = _iapStoreData[successProductID].SaleOffIapCost._hcCount;
				scCount = _iapStoreData[successProductID].SaleOffIapCost._scCount;
			}
				
			// Soft and hard currency are credited through GWalletHelper, and soft currency is also
			// added directly to the local profile.
			GWalletHelper.AddSoftCurrency(scCount, "CREDIT_SC", successProductID);
			GWalletHelper.AddCurrency(hcCount, "CREDIT_GC_PURCHASE", successProductID);
			GameManager.Instance.PlayerProfile.AddSoftCurrency(scCount);
				
			bool hasExtraItem = false;
			ItemData extraItem = null;
			StoreData sData = _iapStoreData[successProductID];
			// An ItemID of "0" marks an empty slot. Armor and weapons get generated attributes and
			// a gift-tracking call. Drugs and elements are added with the pack's count, and the
			// store's owned count is refreshed. Other item types mark hasExtraItem without adding
			// anything.
			foreach (ItemPack pack in sData.Items)
			{
				string idStr = pack.ItemID;
				if ("0" != idStr)
					extraItem = GameManager.Instance.ItemDatabase[idStr];
				if (null != extraItem)
				{
					hasExtraItem = true;
					
					//handle item here
					ItemData.ItemType type = ItemData.GetItemType(extraItem);
					if (type == ItemData.ItemType.Armor || 
					    type == ItemData.ItemType.Weapon)
					{
						EquipAttList attList = UiUtils.GetAttList(extraItem);
						ItemInfo iInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
						GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(extraItem, iInfo, attList);
						PluginManager.Instance.trackGift(successProductID);
					}
					else if (type == ItemData.ItemType.Drug ||
					         type == ItemData.ItemType.Element)
					{
						ItemInfo iInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
						GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(extraItem, iInfo, pack.Count);
						StoreUIController.Instance.RefreshOwnCount();
					}
				}
			}
			
			// A one-time recommended IAP is recorded on the profile, and the store is rebuilt if
			// it is open.
			if (sData._isJustOneTimeRecommendIap)
			{
				GameManager.Instance.PlayerProfile.IsIapRecommendBought = true;
				
				if (null != StoreUIController.Instance)
					StoreUIController.Instance.ReSetupStore();
			}
			
			// The price string comes from the store price cache. The 0f and the counts are passed
			// through unchanged to the profile's purchase record.
			GameManager.Instance.PlayerProfile.BuyIAP(successProductID, GetProductPriceStr(successProductID), 0f, hcCount, scCount);
			
			if(PromotionIAPController.Instance && PromotionIAPController.Instance.IsPurchasing)
			{
				PromotionIAPController.Instance.OnPurchaseSucceed(_iapStoreData[successProductID]._id);
			}
				
			GameManager.Instance.Save();
			
			if (hcCount > 0)
				PluginManager.Instance.trackGainHc("HC_IAP", hcCount);
			
			bool isHc = hcCount > 0 ? true : false;
			int singedHcCount = isHc ? hcCount : scCount;
			// The source is in-game while in combat and the store otherwise. The tracked count is
			// hard currency if any was granted, else soft currency.
			PluginManager.HcSource hcSrc = GameManager.Instance.CurrentState == GameManager.State.COMBAT ? PluginManager.HcSource.E_HCS_IN_GAME : PluginManager.HcSource.E_HCS_STORE;
			PluginManager.Instance.trackIAPPurchase(hcSrc, isHc, successProductID, singedHcCount, GetProductPriceStr(successProductID));
			if (!isHc)
				PluginManager.Instance.trackGainSc("Iap", singedHcCount);
			
			if (_iapStoreData[successProductID]._isJustOneTimeRecommendIap)
			{
				int playerCurrentLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
				FlurryManager.Instance.SendEvent_RecommendedIapPopupBuySucceed(successProductID, playerCurrentLevel);
			}
			
			// A bundle with one pack shows the item-icon popup, a bundle with three packs shows
			// the plain success popup, and any other pack count shows no popup.
			if (!hasExtraItem)
			{
				ShowSuccessMessage(hcCount, scCount);
			} else {
				// show message with item icon
				if (1 == sData.Items.Length)
				    ShowSusscessWithExtraItem(extraItem);
				else if (3 == sData.Items.Length)
					ShowSuccessMessage(hcCount, scCount);
			}
		}
	}
	
	/// <summary>
	/// Grants only the first item pack of a subscription product, and only armor or weapons are
	/// added. It returns quietly if store data has not loaded or the SKU is not an IAP row. The
	/// gift popup appears whenever that slot holds a known item, even one of another type.
	/// </summary>
	private void AwardExtraItem(string successProductID)
	{
		if (_iapStoreData == null || !_iapStoreData.ContainsKey(successProductID))
			return;
		
		bool hasExtraItem = false;
		ItemData extraItem = null;
		StoreData sData = _iapStoreData[successProductID];
		string idStr = sData.Items[0].ItemID;
		if ("0" != idStr)
			extraItem = GameManager.Instance.ItemDatabase[idStr];
		if (null != extraItem)
		{
			hasExtraItem = true;
			
			//handle item here
			ItemData.ItemType type = ItemData.GetItemType(extraItem);
			if (type == ItemData.ItemType.Armor || 
			    type == ItemData.ItemType.Weapon)
			{
				EquipAttList attList = UiUtils.GetAttList(extraItem);
				ItemInfo iInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
				GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(extraItem, iInfo, attList);
			}
		}
		
		if (hasExtraItem)
		{
            ShowSusscessWithExtraItem(extraItem);	
        }
	}
	
	private void FindFitHcProduct(int hcNeedCount, int scNeedCount)
	{
		if (hcNeedCount > 0)
		{
			
		}
	}
	
	/// <summary>
	/// Returns the lower-cased id of the row with the fewest hard-currency units, or null if no row
	/// grants any. A minValue of 0 means "none yet", which works because only positive counts are
	/// considered. For example, counts 50, 20 and 100 yield the row with 20.
	/// </summary>
	private string FindMinHcProduct()
	{
		string minProductID = null;
		int minValue = 0;
		foreach (StoreData data in _iapStoreData.Values)
		{
			if (data.IapCost._hcCount > 0)
			{
				if (0 == minValue)
				{
					minValue = data.IapCost._hcCount;	
					minProductID = data.IapCost.IapId.ToLower();
				} else
				{
					if (data.IapCost._hcCount < minValue)
					{
						minValue = data.IapCost._hcCount;	
						minProductID = data.IapCost.IapId.ToLower();
					}	
				}
			}
						
		}
		
		return minProductID;
	}
	
	/// <summary>
	/// The recommended ids come straight from the late-game constants, with no check that they
	/// exist in _iapStoreData.
	/// </summary>
	private string FindRecommendHcProduct()
	{
		string recommendedIAP = GameManager.Instance.LateGameConst.RecommendIAPHcId;
		
		return recommendedIAP;
	}
	
	private string FindRecommendHcProduct2()
	{
		string recommendedIAP = string.Empty;
		
		recommendedIAP = GameManager.Instance.LateGameConst.RecommendIAPHcId_2;		// have no alternatives
		
		return recommendedIAP;
	}
	
	private string FindRecommendScProduct()
	{
		string recommendedIAP = GameManager.Instance.LateGameConst.RecommnedIAPScId;
		
		return recommendedIAP;

	}
	
	private string FindRecommendScProduct2()
	{
		string recommendedIAP = string.Empty;
		
		recommendedIAP = GameManager.Instance.LateGameConst.RecommnedIAPScId_2;		// have no alternatives
		
		return recommendedIAP;
		

	}
	
	/// <summary>
	/// Works the same way as FindMinHcProduct, but over soft-currency counts.
	/// </summary>
	private string FindMinScProduct()
	{
		string minProductID = null;
		int minValue = 0;
		foreach (StoreData data in _iapStoreData.Values)
		{
			if (data.IapCost._scCount > 0)
			{
				if (0 == minValue)
				{
					minValue = data.IapCost._scCount;	
					minProductID = data.IapCost.IapId.ToLower();
				} else
				{
					if (data.IapCost._scCount < minValue)
					{
						minValue = data.IapCost._scCount;	
						minProductID = data.IapCost.IapId.ToLower();
					}	
				}
			}
						
		}				
		
		return minProductID;
	}
	
	/// <summary>
	/// Builds the two-product recommendation popup for hard currency from the two configured ids.
	/// Both ids must be IAP rows, or the indexers throw. The ids are kept in _preferedIapProductId
	/// and _preferedIapProductId2, because the popup buttons call BuyPreferedProduct and
	/// BuyPreferedProduct2 by method name and those read the fields.
	/// </summary>
	public void ShowIapPurchaseConfirmHc()
	{
		if (null == RecommendIAPPopupController.Instance)
			return;
		
		string iapId1 = FindRecommendHcProduct().ToLower();
		string iapId2 = FindRecommendHcProduct2().ToLower();
		if (iapId1 != null && iapId2 != null)
		{
			CombatController.Instance.isShowingRecommendedIAPPopUp = true;
			
			_preferedIapProductId = iapId1;
			_preferedIapProductId2 = iapId2;
			
			#region Left Panel
			
			StoreData sData = _iapStoreData[_preferedIapProductId];
			string iapCountStr = string.Empty;
			if (sData.IapCost._hcCount > 0)
				iapCountStr = LanguageTextManager.GetString("IDS_NAME_CREDITS");
			else if (sData.IapCost._scCount > 0)
				iapCountStr = LanguageTextManager.GetString("IDS_NAME_COINS");
			
			// The displayed amount is hard plus soft currency, formatted with digit grouping and
			// placed into the localized name template.
			int iapCount = sData.IapCost._hcCount + sData.IapCost._scCount;
			string iapCountString = StringUtils.GetSplitNumberString(iapCount);
			iapCountStr = string.Format(iapCountStr, iapCountString);
			 
			string freeCountStr = string.Empty;
			// A "free" bonus line is shown only when the row has a positive _bonusAdd.
			if (sData.IapCost._bonusAdd > 0)
			{
				string freeCountString = StringUtils.GetSplitNumberString(sData.IapCost._bonusAdd);
				string tempFreeCountStr = LanguageTextManager.GetString("IDS_FREE_IAP");
				freeCountStr = string.Format(tempFreeCountStr, freeCountString);
			}
				
			
			string buyStr = Instance.GetProductPriceStr(_preferedIapProductId);

			ButtonConfig buyConfigLeft = new ButtonConfig();
			buyConfigLeft._text = buyStr;
			buyConfigLeft.script = this;
			buyConfigLeft._method = "BuyPreferedProduct";
			
			GameObject iconLeft = Instantiate(sData.StoreIcon) as GameObject;
			
			RecommendIAPItem leftItem = new RecommendIAPItem();
			leftItem._buttonConfig = buyConfigLeft;
			leftItem._displayName = LanguageTextManager.GetString(sData._displayName);
            leftItem._itemCount = iapCountStr;
            leftItem._freeItemCount = freeCountStr;
            leftItem._itemIcon = iconLeft;
			#endregion
			
			#region Right Panel
			StoreData sData2 = _iapStoreData[_preferedIapProductId2];
			string iapCountStr2 = string.Empty;
			if (sData.IapCost._hcCount > 0)
				iapCountStr2 = LanguageTextManager.GetString("IDS_NAME_CREDITS");
			else if (sData.IapCost._scCount > 0)
				iapCountStr2 = LanguageTextManager.GetString("IDS_NAME_COINS");
			
			int iapCount2 = sData2.IapCost._hcCount + sData2.IapCost._scCount;
			string iapCountString2 = StringUtils.GetSplitNumberString(iapCount2);
			iapCountStr2 = string.Format(iapCountStr2, iapCountString2);
				
			string buyStr2 = Instance.GetProductPriceStr(_preferedIapProductId2);
				
			ButtonConfig buyConfigRight = new ButtonConfig();
			buyConfigRight._text = buyStr2;
			buyConfigRight.script = this;
			buyConfigRight._method = "BuyPreferedProduct2";
				
			GameObject iconRight = Instantiate(sData2.StoreIcon) as GameObject;
			
			string freeCountStr2 = string.Empty;
			if (sData2.IapCost._bonusAdd > 0)
			{
				string freeCountString2 = StringUtils.GetSplitNumberString(sData2.IapCost._bonusAdd);
				string tempFreeCountStr2 = LanguageTextManager.GetString("IDS_FREE_IAP");
				freeCountStr2 = string.Format(tempFreeCountStr2, freeCountString2);
			}
			
			RecommendIAPItem rightItem = new RecommendIAPItem();
			rightItem._buttonConfig = buyConfigRight;
			rightItem._displayName = LanguageTextManager.GetString(sData2._displayName);
            rightItem._itemCount = iapCountStr2;
            rightItem._freeItemCount = freeCountStr2;
            rightItem._itemIcon = iconRight;
			#endregion
			
			// The connection-loss warning is added when either networking layer reports
			// multiplayer. The second check overwrites the first with the same text.
			string additionalCaption = string.Empty;
			if (VALMELORNetworkManager.UsingVALMELOR && VALMELORNetworkManager.Instance.IsMultiplayerMode)
			{
				string extraInfo = LanguageTextManager.GetString("IDS_WARNING_LOSE_CONNECTION");
				additionalCaption = extraInfo;
			}
			if (NetworkManager.Instance.IsMultiplayerEnabled)
			{
				string extraInfo = LanguageTextManager.GetString("IDS_WARNING_LOSE_CONNECTION");
				additionalCaption = extraInfo;
			}
			
			RecommendIAPPopupController.Instance.Setup(leftItem, rightItem, additionalCaption);
			RecommendIAPPopupController.Instance.Show();
		}
	}
	
	/// <summary>
	/// Same popup as ShowIapPurchaseConfirmHc, built from the soft-currency recommendation ids. The
	/// warning here checks for VALMELOR server mode rather than multiplayer mode.
	/// </summary>
	public void ShowIapPurchaseConfirmSc()
	{
		if (null == RecommendIAPPopupController.Instance)
			return;
		
		string iapId1 = FindRecommendScProduct().ToLower();
		string iapId2 = FindRecommendScProduct2().ToLower();
		if (iapId1 != null && iapId2 != null)
		{	
			CombatController.Instance.isShowingRecommendedIAPPopUp = true;
			
			_preferedIapProductId = iapId1;
			_preferedIapProductId2 = iapId2;
			
			StoreData sData = _iapStoreData[_preferedIapProductId];
			#region Left Panel
			string iapCountStr = string.Empty;
			if (sData.IapCost._hcCount > 0)
				iapCountStr = LanguageTextManager.GetString("IDS_NAME_CREDITS");
			else if (sData.IapCost._scCount > 0)
				iapCountStr = LanguageTextManager.GetString("IDS_NAME_COINS");
			
			int iapCount = sData.IapCost._hcCount + sData.IapCost._scCount;
			string iapCountString = StringUtils.GetSplitNumberString(iapCount);
			iapCountStr = string.Format(iapCountStr, iapCountString);
			
			string buyStr = Instance.GetProductPriceStr(_preferedIapProductId);

			ButtonConfig buyConfigLeft = new ButtonConfig();
			buyConfigLeft._text = buyStr;
			buyConfigLeft.script = this;
			buyConfigLeft._method = "BuyPreferedProduct";
			
			GameObject iconLeft = Instantiate(sData.StoreIcon) as GameObject;
			
			string freeCountStr = string.Empty;
			if (sData.IapCost._bonusAdd > 0)
			{
				string freeCountString = StringUtils.GetSplitNumberString(sData.IapCost._bonusAdd);
				string tempFreeCountStr = LanguageTextManager.GetString("IDS_FREE_IAP");
				freeCountStr = string.Format(tempFreeCountStr, freeCountString);
			}
				
			RecommendIAPItem leftItem = new RecommendIAPItem();
			leftItem._buttonConfig = buyConfigLeft;
			leftItem._displayName = LanguageTextManager.GetString(sData._displayName);
            leftItem._itemCount = iapCountStr;
            leftItem._freeItemCount = freeCountStr;
            leftItem._itemIcon = iconLeft;
			#endregion
			
			#region Right Panel
			StoreData sData2 = _iapStoreData[_preferedIapProductId2];
			string iapCountStr2 = string.Empty;
			if (sData.IapCost._hcCount > 0)
				iapCountStr2 = LanguageTextManager.GetString("IDS_NAME_CREDITS");
			else if (sData.IapCost._scCount > 0)
				iapCountStr2 = LanguageTextManager.GetString("IDS_NAME_COINS");
			
			int iapCount2 = sData2.IapCost._hcCount + sData2.IapCost._scCount;
			string iapCountString2 = StringUtils.GetSplitNumberString(iapCount2);
			iapCountStr2 = string.Format(iapCountStr2, iapCountString2);
				
			string buyStr2 = Instance.GetProductPriceStr(_preferedIapProductId2);
				
			ButtonConfig buyConfigRight = new ButtonConfig();
			buyConfigRight._text = buyStr2;
			buyConfigRight.script = this;
			buyConfigRight._method = "BuyPreferedProduct2";
				
			GameObject iconRight = Instantiate(sData2.StoreIcon) as GameObject;
			
			string freeCountStr2 = string.Empty;
			if (sData2.IapCost._bonusAdd > 0)
			{
				string freeCountString2 = StringUtils.GetSplitNumberString(sData2.IapCost._bonusAdd);
				string tempFreeCountStr2 = LanguageTextManager.GetString("IDS_FREE_IAP");
				freeCountStr2 = string.Format(tempFreeCountStr2, freeCountString2);
			}
			
			RecommendIAPItem rightItem = new RecommendIAPItem();
			rightItem._buttonConfig = buyConfigRight;
			rightItem._displayName = LanguageTextManager.GetString(sData2._displayName);
            rightItem._itemCount = iapCountStr2;
            rightItem._freeItemCount = freeCountStr2;
            rightItem._itemIcon = iconRight;
			#endregion
			
			string additionalCaption = string.Empty;
			if (VALMELORNetworkManager.UsingVALMELOR && VALMELORNetworkManager.Instance.IsServer)
			{
				string extraInfo = LanguageTextManager.GetString("IDS_WARNING_LOSE_CONNECTION");
				additionalCaption = extraInfo;
			}
			if (NetworkManager.Instance.IsMultiplayerEnabled)
			{
				string extraInfo = LanguageTextManager.GetString("IDS_WARNING_LOSE_CONNECTION");
				additionalCaption = extraInfo;
			}
			
			RecommendIAPPopupController.Instance.Setup(leftItem, rightItem, additionalCaption);
			RecommendIAPPopupController.Instance.Show();
		}
		
	}
	
	/// <summary>
	/// Left-button callback of the recommendation popup. It hides the popup and then buys the
	/// stored id if the plugin reports it is on; otherwise it shows the unavailable message.
	/// Purchase-attempt analytics follow the purchase request and use the "small" choice label.
	/// </summary>
	public void BuyPreferedProduct()
	{
		if (null != RecommendIAPPopupController.Instance)
			RecommendIAPPopupController.Instance.Hide();
		
		if (ICInAppPurchase.GetInstance().IsTurnedOn())
		{
			if (_preferedIapProductId != null)
			{
				BuyProduct(_preferedIapProductId);  
				
				int playerCurrentLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
				int playerCount = GameManager.Instance.GetPlayerCount();
				bool isHc = _iapStoreData[_preferedIapProductId].IapCost._hcCount > 0 ? true : false;
				int singedHcCount = isHc ? _iapStoreData[_preferedIapProductId].IapCost._hcCount : _iapStoreData[_preferedIapProductId].IapCost._scCount;
				PluginManager.Instance.trackIAPPurchaseAttempt(PluginManager.HcSource.E_HCS_IN_GAME, isHc, _preferedIapProductId, singedHcCount, playerCount);
				FlurryManager.Instance.SendEvent_IngameIAPPopupChoice(_preferedIapProductId, "small", playerCurrentLevel);
			}
		} else {
			
			string message = LanguageTextManager.GetString("IDS_APP_TEXT1");
			string button = LanguageTextManager.GetString("IDS_BUTTON_OK");
			if (null != PopupManager.Instance)
			{
				PopupManager.Instance.ShowGeneralPopup(message, button, this, "ClosePop");
			}
		}
	}

	/// <summary>
	/// Right-button callback; it matches BuyPreferedProduct but uses the second stored id and the
	/// "usual" choice label.
	/// </summary>
	public void BuyPreferedProduct2()
	{
		if (null != RecommendIAPPopupController.Instance)
			RecommendIAPPopupController.Instance.Hide();
		
		if (ICInAppPurchase.GetInstance().IsTurnedOn())
		{
			if (_preferedIapProductId2 != null)
			{
				BuyProduct(_preferedIapProductId2); 
				
				int playerCurrentLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
				int playerCount = GameManager.Instance.GetPlayerCount();
				bool isHc = _iapStoreData[_preferedIapProductId2].IapCost._hcCount > 0 ? true : false;
				int singedHcCount = isHc ? _iapStoreData[_preferedIapProductId2].IapCost._hcCount : _iapStoreData[_preferedIapProductId2].IapCost._scCount;
				PluginManager.Instance.trackIAPPurchaseAttempt(PluginManager.HcSource.E_HCS_IN_GAME, isHc, _preferedIapProductId2, singedHcCount, playerCount);
				FlurryManager.Instance.SendEvent_IngameIAPPopupChoice(_preferedIapProductId2, "usual", playerCurrentLevel);
			}
		} else {
			
			string message = LanguageTextManager.GetString("IDS_APP_TEXT1");
			string button = LanguageTextManager.GetString("IDS_BUTTON_OK");
			if (null != PopupManager.Instance)
			{
				PopupManager.Instance.ShowGeneralPopup(message, button, this, "ClosePop");
			}
		}
	}
	
	/// <summary>
	/// Linear scan of the plugin's valid-product array using an exact, case-sensitive id match. It
	/// returns false while the array is null.
	/// </summary>
	public bool IsProductValid(string productID)
	{
		bool result = false;
		if (_validProductList != null)
		{
			foreach (CInAppPurchaseProduct p in _validProductList)
			{
				if (p.GetProductIdentifier() == productID)
				{
					result = true;
					break;
				}
			}	
		}
		
		return result;
	}
	
	public bool IsTurnedOn()
	{
		return true;
	}
	
	/// <summary>
	/// Returns true if billing is supported
	/// </summary>
	/// <returns></returns>
	public bool IsAvailable()
	{
		return AInAppPurchase.IsBillingSupported;
	}
	
	/// <summary>
	/// Looks up the cached store price by lower-cased id, so a hit requires the store to have
	/// reported the SKU in lower case. It returns null when prices are missing, and callers pass
	/// that null straight into UI and analytics.
	/// </summary>
	public string GetProductPriceStr(string productID)
	{
		if(_iapStorePriceData != null && _iapStorePriceData.ContainsKey(productID.ToLower())) {
			Debug.Log("**SUBSCRIPTION DEBUG** productID: " + productID.ToLower() + " " + _iapStorePriceData[productID.ToLower()]);
			return _iapStorePriceData[productID.ToLower()];
		}
		Debug.Log("**SUBSCRIPTION DEBUG** productID: " + productID + " does not exist");
		return null;
	}
	
	/// <summary>
	/// A sale applies only when both bounds are set (not "0"), the current PST time lies within
	/// them inclusive of both ends, and _saleOff is positive beyond float noise. Bounds use the
	/// comma-split date format read by TimeUtils.
	/// </summary>
	public bool IsIapProductOnSale(string productId)
	{
		bool ret = false;
		StoreData sData = _iapStoreData[productId];
		DateTime currentPSTTime = TimeUtils.GetPSTDateTime();
		if(sData._saleStartTime !="0" && sData._saleEndTime !="0") {
			DateTime saleStartTime = TimeUtils.ConvertFromStringWithSplit(sData._saleStartTime, ",");
			DateTime saleEndTime = TimeUtils.ConvertFromStringWithSplit(sData._saleEndTime, ",");

			if( (currentPSTTime.CompareTo(saleEndTime) <= 0) && 
				(currentPSTTime.CompareTo(saleStartTime) >= 0) && 
				(sData._saleOff > 0.00001f) )
			{
				ret = true;
			}
		}
		
		return ret;
	}
	
	public StoreData GetIapProductStoreData(string productId)
	{
		return _iapStoreData[productId];
	}
	
	/// <summary>
	/// Scans the whole table and keeps the last row whose consumed id matches exactly, falling back
	/// to the default id when none match.
	/// </summary>
	public string GetIapPopupIapId(string mostExpensiveIapId)
	{
		string recommendIapId = _iapPopupDataBase._defaultRecommendIapId;
		foreach (IapPopupData tmpPopupData in _iapPopupDataBase._dataTable)
		{
			if (tmpPopupData._mostConsumeIapId.Equals(mostExpensiveIapId))
				recommendIapId = tmpPopupData._recommendIapId;
		}
		
		return recommendIapId;
	}
	
	/// <summary>
	/// Returns the first row's recommendation for an exact match on the last IAP id, or an empty
	/// string when none match.
	/// </summary>
	public string GetOneTimeRecommendIapId(string lastIapId)
	{
		string recommendIapId = string.Empty;
		foreach (IapOneTimeRecommendData tmpPopupData in _iapOneTimeRecommendDataBase._dataTable)
		{
			if (tmpPopupData._lastIapId.Equals(lastIapId))
			{
				recommendIapId = tmpPopupData._recommendIapId;
				break;
			}
		}
		return recommendIapId;
	}
	
	public bool ShouldShowIapOneTimeRecommend()
	{
		return false;
	}
	
	public bool TryShowIapOneTimeRecommend()
	{
		return false;
	}

	public void OnRecommendIapPopBuyButtonTapped()
	{
		IapOneTimeRecommendPopupController.Instance.Close();
		BuyOneTimeRecommendIap();
	}
	
	public void BuyOneTimeRecommendIap()
	{
		BuyProduct(_oneTimeRecommendIapId);
	}
	
	public void OnRecommendIapPopLaterButtonTapped()
	{
		IapOneTimeRecommendPopupController.Instance.Close();
	}
	

	/// <summary>
	/// Handles a store receipt. An in-app SKU is matched case-insensitively against
	/// IAP_PRODUCT_LIST, credited in lower case and reported as revenue. A subscription is
	/// forwarded to the wallet, may refresh the double-coin record and grants its extra item. Any
	/// other type is only logged and not confirmed. The loading popup and pending flag are cleared
	/// in every case.
	/// </summary>
	private void HandleReceiptReceived(object sender, ReceiptReceivedEventArgs e)
	{
		Receipt receipt = (Receipt)e.Receipt;
		
		string sku = receipt.SKU;
		ItemType type = receipt.Type;
		// Tests the InAppPurchase bit rather than equality, so a combined type that includes that
		// bit still takes this branch.
		if ((type & ItemType.InAppPurchase) != 0)
		{	
			string successProductID = null;
			foreach (string productID in IAP_PRODUCT_LIST)
			{
				if (string.Equals(sku, productID, StringComparison.CurrentCultureIgnoreCase))
				{
					successProductID = productID;
					break;
				}
			}
			
			Debug.Log ("DEV--HandleReceiptRecieved");
			
			if (successProductID != null)
			{
				HandlePurchaseSuccess(successProductID.ToLower());
				AStats.MobileAppTracking.RevenueTracking ("iap_purchased", Convert.ToDouble((getIapDollar (successProductID.ToLower ())/100.0f).ToString ()), "USD");
				if (global::Zenmetor.Plugins.AAds.SessionMFacade.Initialized && global::Zenmetor.Plugins.AAds.SessionMFacade.Supported) {
					global::Zenmetor.Plugins.AAds.SessionMFacade.LogAction ("EWARRIORS2_ACHIEVE_IAP");
				}
			}
			
			// The receipt is confirmed even when the SKU matched no known product.
			receipt.Confirm();
		}
		else if (type == ItemType.Subscription)
		{
			// Send data to wallet server before confirming subscription
			string json = string.Format("{{\"nonce\":-100, \"orders\":[{0}]}}", receipt.Data);
			// The JSON wraps the raw receipt data in an orders array; the doubled braces are
			// string.Format escapes for literal braces.
			GWallet.Subscribe(json, AInAppPurchase.UserID);
			
			// store forceDoubleCoins flag and subscription time
			if(sku.Contains("com.zenmetor.ewarriors2.hc_60.sub")) {
	
				// Refreshes the record that Start reads: flag "true" and the current time, which
				// restarts the 7-day double-coin window.
				PlayerPrefs.SetString("AndroidLastRecordedDoubleCoinFlag", "true");
				
				GameManager.Instance.forceDoubleCoin = true;
				PlayerPrefs.SetString("AndroidLastRestoreTransactionRequestTime" , DateTime.Now.ToString());
			}

			AwardExtraItem(sku.ToLower());
			if (MATReporting)
			{
				if (global::Zenmetor.Plugins.AAds.SessionMFacade.Initialized && global::Zenmetor.Plugins.AAds.SessionMFacade.Supported) {
					global::Zenmetor.Plugins.AAds.SessionMFacade.LogAction ("EWARRIORS2_ACHIEVE_IAP");
				}
				AStats.MobileAppTracking.RevenueTracking ("iap_purchased", Convert.ToDouble((getIapDollar (sku.ToLower ())/100.0f).ToString ()), "USD");
				global::Zenmetor.Kontagent.Kontagent.RevenueTracking(getIapDollar (sku.ToLower ()));
			}
			
			receipt.Confirm();
		}
		else
		{
			string message = string.Format("Unexpected item type (sku={0}, type={1})", sku, receipt.Type);
			Debug.LogError(message);
		}		
		
		HideTransactionnMessage();
		_isPurchaseTransactionning = false;
	}
	
	
	
	/// <summary>
	/// Failure events raised by a query rather than a purchase are ignored, so they neither clear
	/// the pending flag nor show popups. On amazon and TStore builds, only the flag is cleared.
	/// </summary>
	private void HandlePurchaseFailed(object sender, ReceiptReceivedEventArgs e)
	{
		if (e.IsQueried)
			return;
		
		bool isAmazonOrTStore = AJavaTools.Properties.GetBuildType() == "amazon" || AJavaTools.Properties.IsBuildTStore();
		
		if (!isAmazonOrTStore)
		{
			HideTransactionnMessage();
			ShowFailedMessage();
		}
		
		_isPurchaseTransactionning = false;
	}
	
	
	/// <summary>
	/// A cancellation is handled exactly like a failure, including the same failure popup.
	/// </summary>
	private void HandlePurchaseCancelled(object sender, ReceiptReceivedEventArgs e)
	{
		if (e.IsQueried)
			return;
		
		bool isAmazonOrTStore = AJavaTools.Properties.GetBuildType() == "amazon" || AJavaTools.Properties.IsBuildTStore();
		
		if (!isAmazonOrTStore)
		{
			HideTransactionnMessage();
			ShowFailedMessage();
		}
		
		_isPurchaseTransactionning = false;
	}
	
	/// <summary>
	/// Builds the SKU list for the price query. Outside TStore it starts with the wallet
	/// recommendations, adding subscription SKUs only where subscriptions are supported or on
	/// google builds. The fixed hc/sc 10–60 set is added when no recommendation is available or on
	/// TStore. The hc 70–140 set is added outside TStore. SKUs are lower-case here, which matches
	/// GetProductPriceStr's lower-cased lookup.
	/// </summary>
	private void QueryInitialStoreItems()
	{
		IList<string> requested_skus = new List<string>();
		
		Debug.Log("**SUBSCRIPTION DEBUG** QueryInitialStoreItems");
		if (!AJavaTools.Properties.IsBuildTStore())
		{
			for(int i = 0; i < GWalletHelper.combined_recommendations.Length; i++) {
				if(GWalletHelper.combined_recommendations[i].isSubscription) {
	        		if(AInAppPurchase.IsSubscriptionSupported || AJavaTools.Properties.GetBuildType () == "google")
						requested_skus.Add(GWalletHelper.combined_recommendations[i].sub.m_storeSkuCode);        				
	        	} else {
					requested_skus.Add(GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode);    
	        	}
			}
		}
		
		Debug.Log("**SUBSCRIPTION DEBUG** GWalletHelper.IsIAPRecommendationAvailable() = " + GWalletHelper.IsIAPRecommendationAvailable());
		if (!GWalletHelper.IsIAPRecommendationAvailable() || AJavaTools.Properties.IsBuildTStore())
		{
			requested_skus.Add("com.zenmetor.ewarriors2.hc_10");
			requested_skus.Add("com.zenmetor.ewarriors2.hc_20");
			requested_skus.Add("com.zenmetor.ewarriors2.hc_30");
			requested_skus.Add("com.zenmetor.ewarriors2.hc_40");
			requested_skus.Add("com.zenmetor.ewarriors2.hc_50");
			requested_skus.Add("com.zenmetor.ewarriors2.hc_60");
			requested_skus.Add("com.zenmetor.ewarriors2.sc_10");
			requested_skus.Add("com.zenmetor.ewarriors2.sc_20");
			requested_skus.Add("com.zenmetor.ewarriors2.sc_30");
			requested_skus.Add("com.zenmetor.ewarriors2.sc_40");
			requested_skus.Add("com.zenmetor.ewarriors2.sc_50");
			requested_skus.Add("com.zenmetor.ewarriors2.sc_60");
		}
		
		if (!AJavaTools.Properties.IsBuildTStore())
		{
			requested_skus.Add("com.zenmetor.ewarriors2.hc_70");
			requested_skus.Add("com.zenmetor.ewarriors2.hc_80");
			requested_skus.Add("com.zenmetor.ewarriors2.hc_90");
			requested_skus.Add("com.zenmetor.ewarriors2.hc_100");
			requested_skus.Add("com.zenmetor.ewarriors2.hc_110");
			requested_skus.Add("com.zenmetor.ewarriors2.hc_120");
			requested_skus.Add("com.zenmetor.ewarriors2.hc_130");
			requested_skus.Add("com.zenmetor.ewarriors2.hc_140");
		}
		
		Debug.Log("**SUBSCRIPTION DEBUG** AInAppPurchase.QueryStoreItems(requested_skus);");
		AInAppPurchase.QueryStoreItems(requested_skus);
	}
	
	/// <summary>
	/// On success, fills the price cache with every returned item. Dictionary.Add throws if a SKU
	/// is already cached, so a second successful response that repeats a SKU would fail. A
	/// non-success response leaves the cache unchanged.
	/// </summary>
	private void HandleStoreItemsReceived(object sender, StoreItemsReceivedEventArgs e)
	{		
		if (e.Status == ResponseStatus.Success)
		{
			if(_iapStorePriceData == null) {
				_iapStorePriceData = new Dictionary<string, string>();
			}
			
			IList<ItemDescription> items = e.Items;
			foreach(ItemDescription d in items)
			{
				string sku = d.SKU;
				string title = d.Title;
				string description = d.Description;
				string price = d.Price;
				ItemType type = d.Type;
				
				Debug.Log("**SUBSCRIPTION DEBUG** Adding " + sku + " price " + price);
				_iapStorePriceData.Add(sku, price);
			}
		}
		else
		{
			
		}
	}
	
	/// <summary>
	/// Unlike GetProductPriceStr, this checks the id exactly as given, without lower-casing it.
	/// </summary>
	public bool CheckPriceExist(string productID)
	{
		if(_iapStorePriceData != null && _iapStorePriceData.ContainsKey(productID)) {
			return true;
		}
		return false;
	}
}
