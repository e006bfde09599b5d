/*
 * Runs a store panel that shows what a multi-item pack or a real-money bundle contains. It shows
 * the price, any sale discount and countdown timers, and it carries out the purchase.
 * ShowItemPackDetail marks the panel as showing and calls FillData, which sorts the store entry
 * into a type and builds an attribute list when the first item is a weapon or armor.
 * SetupStoreCard then fills the shared labels, the pack icons, the sale info and the timer text,
 * in that order. Two coroutines, started and stopped by name, update one shared time label every
 * second. The buy and close buttons call Buy and ClosePackDetail by method-name string, so
 * renaming either method breaks the buttons.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ItemPackDetailController : MonoBehaviour {
	
	// Basic
	public SpriteText		_itemName;
	/// <summary>
	/// SetupPack hides this icon and _defIcon, then shows only this one for a weapon first item, or
	/// only _defIcon for an armor one.
	/// </summary>
	public SpriteBase		_attIcon;
	public SpriteBase		_defIcon;
	public UIButton			_buyButton;
	public SpriteText		_buyButtonText;
	public SpriteText		_attributeCountText;
	/// <summary>
	/// Shows the store item's score against the equipped item's score, colored and tagged by
	/// SetBasicValue.
	/// </summary>
	public SpriteText		_itemBasicValue;
	public SpriteText		_maxValue;
	/// <summary>
	/// SetupCommon writes the normal price here first, and SetupSaleInfo then overwrites it with
	/// the sale or normal price.
	/// </summary>
	public SpriteText		_sellPrice;
	public SpriteText		_itemUsageDes;
	
	// Time Limit
	public SpriteText		_timeLimitTextLimit;
	/// <summary>
	/// Both countdown coroutines write to this label every second; SetupTimeLimit clears it only
	/// when neither limit is active.
	/// </summary>
	public SpriteText		_timeLimitTextTime;
	
	// Sale Off
	public SpriteBase		_onSaleBg;
	public SpriteText		_onSaleNumberText;
	public SpriteText		_onSaleText;
	public SpriteText		_onSaleOldPriceText;
	
	// Limit
	public SpriteText		_limitText;
	
	// ItemPack Props
	public Transform		_itemPackIconAnchorOne;
	/// <summary>
	/// Each pack slot's icon is created as a child of its anchor and scaled by that slot's scale
	/// factor.
	/// </summary>
	public Transform		_itemPackIconAnchorTwo;
	public Transform		_itemPackIconAnchorThree;
	public SpriteText		_itemPackCountTextOne;
	public SpriteText		_itemPackCountTextTwo;
	public SpriteText		_itemPackCountTextThree;
	/// <summary>
	/// Made the current pad controller while the panel is shown; ClosePackDetail hands control back
	/// to the store's controller.
	/// </summary>
	public HandControl		handCtrl;

	
	// Instance
	private static ItemPackDetailController _instance = null;
	
	// ItemPack Props
	private GameObject		_itemPackIconOne;
	/// <summary>
	/// A tinted overlay for a weapon first item, kept here so the next fill can destroy it before
	/// making a new one.
	/// </summary>
	private GameObject		_itemPackIconOneMask;
	private GameObject		_itemPackIconTwo;
	private GameObject		_itemPackIconThree;
	
	// Auto
	public UIPanel			_panel;
	public UIButton			_btnClose;
		
	// Design
	public float			_itemPackOneScale		= 0.7f;
	/// <summary>
	/// Uniform scales applied to the icons in slots two and three; slot one and its mask use
	/// _itemPackOneScale.
	/// </summary>
	public float			_itemPackTwoScale		= 0.6f;
	public float			_itemPackThreeScale		= 0.6f;
	
	// Color Tag
	public string			_priceColorTag;
	/// <summary>
	/// Prefixes put straight before the number in price strings, for the normal price, the
	/// struck-out old price and the sale price.
	/// </summary>
	public string			_oldPriceColorTag;
	public string			_onSalePriceColorTag;
	
	//Sale Off
	private bool			_isSaleOff				= false;
	/// <summary>
	/// True only for a sale with real start and end times while the current time is inside that
	/// window; it decides whether the sale countdown runs.
	/// </summary>
	private bool			_isSaleOffLimit			= false;
	private DateTime		_saleStartTime;
	private DateTime		_saleEndTime;
	
	// Visible Limit
	private bool			_isVisibleLimit				= false;
	/// <summary>
	/// Parsed from the store data in SetupCommon when a visibility limit exists;
	/// CountDownVisibleLimit counts down to it.
	/// </summary>
	private DateTime		_visibleEndTime;
	
	// Data
	private ItemData		_itemData;
	private EquipAttList	_attList;
	/// <summary>
	/// Set by GetStoreItemType in FillData; SetupStoreCard and Buy branch on it.
	/// </summary>
	private EW_STORE_ITEM_TYPE	_type;
	private StoreData		_storeData;
	
	// IsShowing
	private bool			_showing				= false;
	
	/// <summary>
	/// instance
	/// </summary>
	public static ItemPackDetailController Instance {
		get {
			// Falls back to a scene search when Awake has not set the instance yet, and keeps the
			// result for later calls.
			if (_instance == null) {
				_instance = FindObjectOfType(typeof(ItemPackDetailController)) as ItemPackDetailController;
			}
			
			return _instance;
		}
	}
	
	/// <summary>
	/// Showing
	/// </summary>
	public bool Showing {
		get { return _showing; }
	}
	
	/// <summary>
	/// StoreData
	/// </summary>
	public StoreData StoreData {
		get { return _storeData; }
	}
	
	
	// Use this for initialization
	void Awake() {
		// Set here so callers reach this object without a scene search once it has woken.
		_instance				= this;
	}

	// Use this for initialization
	void Start () {
		// Button and limit captions are localized once, at start.
		_buyButtonText.Text			= LanguageTextManager.GetString("IDS_BUTTON_BUY");
		_limitText.Text				= LanguageTextManager.GetString("IDS_LIMIT");
	}
	
	void OnDestroy() {
		_instance				= null;
	}
	
	void OnDisable() {
		// Coroutines started with a string name can only be stopped by the same string name, so
		// both timers are stopped here by name.
		if(_isVisibleLimit) {
			StopCoroutine("CountDownVisibleLimit");
		}

		if(_isSaleOffLimit) {
			StopCoroutine("CountDownSaleOffLimit");
		}
	}
	
	void OnEnable() {
		// A panel that is not showing never restarts its timers when it is enabled.
		if(_showing == false) {
			return;
		}
		
		if(_isVisibleLimit) {
			// Stopping before starting makes sure only one copy of each countdown runs.
			StopCoroutine("CountDownVisibleLimit");
			StartCoroutine("CountDownVisibleLimit");
		}
		
		if(_isSaleOffLimit) {
			StopCoroutine("CountDownSaleOffLimit");
			StartCoroutine("CountDownSaleOffLimit");
		}
	}
	
	public void ShowItemPackDetail(StoreData data) {
		// The showing flags are set before FillData, so anything that checks Showing during the
		// fill sees the panel as open.
		HomeUIController.Instance.isShowingPackDetails = true;
		
		_showing 				= true;
		
		FillData(data);
		
		// Pad input goes to this panel's hand control until ClosePackDetail returns it to the
		// store.
		IGMPadCtrlManager.Instance.CurPadCtrl = handCtrl;
		
		_panel.BringIn();
	}
	
	public void ClosePackDetail() {
		_showing 				= false;
		
		IGMPadCtrlManager.Instance.CurPadCtrl = StoreUIController.Instance.handCtrl;
		_panel.Dismiss();
	}
	
	// Fill Data
	private void FillData(StoreData data) {
		// The type is worked out first because both the check below and SetupStoreCard branch on
		// it.
		_type					= GetStoreItemType(data);
		_storeData				= data;
		
		// Only packs, and real-money bundles of exactly three items, are filled. SetupPack reads
		// Items[0] and Items[1], and Items[2] when there is one.
		if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_PACK
			|| (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_BANK && _storeData.Items.Length == 3))
		{
			ItemData item = GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID];
			
			ItemData.ItemType type = ItemData.GetItemType(item);
			
			if (type == ItemData.ItemType.Weapon 
				|| type == ItemData.ItemType.Armor) {
		
				// For equipment, the item and its minimum-stat attribute list are kept for
				// scoring, the forge text and the mask.
				_itemData		= GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID];
				_attList		= GetAttList(_itemData);
			} else {
				// For any other first item, _itemData is null, and later code for weapons and
				// armor is skipped.
				_itemData		= null;
			}
			
			SetupStoreCard();
		}
	}
	
	// Setup Card
	private void SetupStoreCard() {
		// SetupCommon must run first: it clears the count labels that SetupPack fills, and it
		// writes a price that SetupSaleInfo replaces.
		SetupCommon();
	
		switch(_type) {
		case EW_STORE_ITEM_TYPE.STORE_ITEM_PACK:
			SetupPack();
			break;
		case EW_STORE_ITEM_TYPE.STORE_ITEM_BANK:
			SetupPack();
			break;
		default:
			break;
		}
		
		// SetupTimeLimit reads _isSaleOffLimit, which SetupSaleInfo sets, so these two calls must
		// stay in this order.
		SetupSaleInfo();
		SetupTimeLimit();
	}
	
	/// <summary>
	/// Compares the store item's score, taken from its minimum attributes, with the score of the
	/// equipped item in the same class. For example, a store score of 120 against an equipped 100
	/// shows "120 U" in green, and 90 shows "90 D" in red.
	/// </summary>
	private void SetBasicValue() {
		ItemData item = GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID];
		
		ItemData.ItemType type = ItemData.GetItemType(_itemData);
		
		if (type == ItemData.ItemType.Weapon 
			|| type == ItemData.ItemType.Armor) {
			
			// Looks up the player's equipped item for the store item's class, then its inventory
			// entry to get that item's score.
			ItemInfo itemInfo = GameManager.Instance.PlayerProfile.GetEquippedItemInfo(item._class);
			
			ItemInventory itemInventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(itemInfo);
			
			int equippedItemScore = itemInventory.GetScore();
			
			int itemScore = GetStoreItemScore(_attList, item);
			
			if(itemScore > equippedItemScore) {
				_itemBasicValue.Text				= itemScore.ToString()+" U";
			
				_itemBasicValue.Color				= Color.green;
			} else if (itemScore == equippedItemScore) {
				_itemBasicValue.Text				= itemScore.ToString();
			
				// Equal scores show the plain number in a fixed neutral color.
				_itemBasicValue.Color				= new Color(213.0f / 255.0f, 197.0f / 255.0f, 153.0f / 255.0f);
			} else {
				_itemBasicValue.Text				= itemScore.ToString()+" D";
			
				_itemBasicValue.Color				= Color.red;
			}
		} else {
			_itemBasicValue.Text				= string.Empty;
		}
	}
	
	private void SetupCommon() {
		_itemName.Text						= LanguageTextManager.GetString(_storeData._displayName);
		
		Cost storeCost						= _storeData.BuyCost;
		
		// Hard currency is shown with "#" and wins when both currencies are set; soft currency is
		// shown with "@". For example, hard 0 and soft 500 gives "@ " + tag + "500", and both zero
		// leaves the price empty.
		if(storeCost.HardCurrency == 0 && storeCost.SoftCurrency == 0) {
			_sellPrice.Text					= string.Empty;
		} else if(storeCost.HardCurrency > 0) {
			_sellPrice.Text					= "# "+_priceColorTag+storeCost.HardCurrency.ToString();
		} else if(storeCost.SoftCurrency > 0) {
			_sellPrice.Text					= "@ "+_priceColorTag+storeCost.SoftCurrency.ToString();
		}
		
		// The buttons call methods on this object by name.
		_buyButton.scriptWithMethodToInvoke	= this;
		_buyButton.methodToInvoke			= "Buy";
		
		_btnClose.scriptWithMethodToInvoke			= this;
		_btnClose.methodToInvoke					= "ClosePackDetail";
		
		SetAttributeCount();
		
		// Visible Limit
		if(_storeData._visibleStartTime != "0") {
			// A start time of "0" means no visibility limit; otherwise the end time is parsed from
			// a comma-separated string and the countdown restarts.
			_isVisibleLimit						= true;
			
			_visibleEndTime						= TimeUtils.ConvertFromStringWithSplit(_storeData._visibleEndTime, ",");
			
			StopCoroutine("CountDownVisibleLimit");
			StartCoroutine("CountDownVisibleLimit");
		} else {
			_isVisibleLimit						= false;
			StopCoroutine("CountDownVisibleLimit");
		}
		
		// Count labels are cleared here; SetupPack writes a count only for items with more than
		// one unit.
		_itemPackCountTextOne.Text			= string.Empty;
		_itemPackCountTextTwo.Text			= string.Empty;
		_itemPackCountTextThree.Text		= string.Empty;
	}
	
	private void SetAttributeCount() {
		ItemData item = GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID];
		
		ItemData.ItemType type = ItemData.GetItemType(item);
		
		if (type == ItemData.ItemType.Weapon 
			|| type == ItemData.ItemType.Armor) {
		
			int attCount = _attList.GetAttCount();
		
			if (attCount > 0) {
				_attributeCountText.Text				= string.Empty;
			} else {
				_attributeCountText.Text				= string.Empty;
			}
		} else {
			_attributeCountText.Text				= string.Empty;
		}
	}
	
	private void SetupPack() {
		// Both stat icons and the value labels are reset, so a weapon or armor pack shown earlier
		// leaves nothing behind.
		_defIcon.Hide(true);
		_attIcon.Hide(true);
		_itemBasicValue.Text				= string.Empty;
		_itemUsageDes.Text					= string.Empty;
		
		GameObject spriteItem				= null;
		GameObject spriteMask				= null;
		
		// Slot one uses the first item; it is filled only when that item has a picture prefab.
		spriteItem						= GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID].PicPrefab;
		
		if(spriteItem != null) {
			ItemData item						= GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID];
			ItemData.ItemType type				= ItemData.GetItemType(item);
			
			if(_itemPackIconOneMask != null) {
				// The old weapon mask is destroyed on every fill that has a first picture, so
				// overlays do not pile up across refills.
				Destroy(_itemPackIconOneMask);
			}
			
			if (type == ItemData.ItemType.Weapon) {
				_attIcon.Hide(false);
				
				SetBasicValue();
				
				// The usage label shows the forge text built from this weapon's minimum-stat
				// attribute list.
				_itemUsageDes.Text			= StringUtils.GetEquipmentForgeStr(_itemData, _attList);
				
				GameObject spriteItemMask	= Instantiate(_itemData.MaskPrefab) as GameObject;
				
				spriteItemMask.transform.parent = _itemPackIconAnchorOne;
				// The mask is placed 0.1 further along negative z than the icon, which sits at
				// -1.0, and is tinted with the item's mask color.
				spriteItemMask.transform.localPosition = new Vector3(0.0f, 0.0f, -1.1f);
				spriteItemMask.transform.localScale = new Vector3(_itemPackOneScale, _itemPackOneScale, _itemPackOneScale);
		
				spriteItemMask.GetComponent<PackedSprite>().Color = _itemData._maskColor;
				
				_itemPackIconOneMask		= spriteItemMask;
			} else if (type == ItemData.ItemType.Armor) {
				_defIcon.Hide(false);
				
				SetBasicValue();
			}
			
			if(_itemPackIconOne != null) {
				// Any icon from an earlier fill is destroyed before the new one is created, and
				// the same is done for each slot.
				Destroy(_itemPackIconOne);
			}
			
			spriteMask						= Instantiate(spriteItem) as GameObject;
			_itemPackIconOne				= spriteMask;
				
            spriteMask.transform.parent		= _itemPackIconAnchorOne;
            spriteMask.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			spriteMask.transform.localScale = new Vector3(_itemPackOneScale, _itemPackOneScale, _itemPackOneScale);
			
			// The count appears only above one: a Count of 3 shows "x3", and a Count of 1 shows
			// nothing.
			if(_storeData.Items[0].Count > 1) {
				_itemPackCountTextOne.Text	= "x"+_storeData.Items[0].Count;
			}
		}
		
		// Pack 02
		spriteItem							= GameManager.Instance.ItemDatabase[_storeData.Items[1].ItemID].PicPrefab;
		
		// Slot two always reads Items[1]; FillData only lets through entries with at least two
		// items.
		if(spriteItem != null) {
			if(_itemPackIconTwo != null) {
				Destroy(_itemPackIconTwo);
			}
			
			spriteMask						= Instantiate(spriteItem) as GameObject;
			_itemPackIconTwo				= spriteMask;
				
            spriteMask.transform.parent		= _itemPackIconAnchorTwo;
            spriteMask.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			spriteMask.transform.localScale = new Vector3(_itemPackTwoScale, _itemPackTwoScale, _itemPackTwoScale);
		
			if(_storeData.Items[1].Count > 1) {
				_itemPackCountTextTwo.Text	= "x"+_storeData.Items[1].Count;
			}
		}
		
		// Pack 03
		if(_itemPackIconThree != null && _storeData.Items.Length < 3) {
			// When the pack has fewer than three items, the leftover third icon from an earlier
			// pack is removed.
			Destroy(_itemPackIconThree);
		}
		
		// Slot three is filled only when a third item exists.
		spriteItem							= _storeData.Items.Length > 2 ? GameManager.Instance.ItemDatabase[_storeData.Items[2].ItemID].PicPrefab : null;
		
		if(spriteItem != null) {
			if(_itemPackIconThree != null) {
				Destroy(_itemPackIconThree);
			}
			
			spriteMask						= Instantiate(spriteItem) as GameObject;
			_itemPackIconThree				= spriteMask;
				
            spriteMask.transform.parent		= _itemPackIconAnchorThree;
            spriteMask.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			spriteMask.transform.localScale = new Vector3(_itemPackThreeScale, _itemPackThreeScale, _itemPackThreeScale);
		
			if(_storeData.Items[2].Count > 1) {
				_itemPackCountTextThree.Text= "x"+_storeData.Items[2].Count;
			}
		}
		
		// Max Value
		_maxValue.Text						= LanguageTextManager.GetString("IDS_MAX")+" "+CraftManager.GetStoreItemMaxValue(_itemData).ToString();
	}
	
	private void SetupTimeLimit() {
		// When a limit is active, the label is left for the running coroutine to update.
		if(_isSaleOffLimit == false && _isVisibleLimit == false) {
			_timeLimitTextLimit.Text			= string.Empty;
			_timeLimitTextTime.Text				= string.Empty;
		}
	}
	
	// CountDown TimeLimit
	private IEnumerator CountDownVisibleLimit() {		
		// Timer
		while(TimeUtils.GetPSTDateTime().CompareTo(_visibleEndTime) <= 0) {
			// Writes the time left once a second until the current time passes the visibility end
			// time; the last text written then stays.
			TimeSpan span							= _visibleEndTime.Subtract(TimeUtils.GetPSTDateTime());
			_timeLimitTextTime.Text					= TimeUtils.GetTimeString(span);
			
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	private IEnumerator CountDownSaleOffLimit() {
		// The loop checks the window using the time read on the previous pass, so it stops one
		// tick after the sale leaves its window.
		DateTime dtNow							= TimeUtils.GetPSTDateTime();
		
		// Timer
		while(dtNow.CompareTo(_saleEndTime) <= 0 
			&& dtNow.CompareTo(_saleStartTime) >= 0) {
			
			dtNow								= TimeUtils.GetPSTDateTime();
			TimeSpan span						= _saleEndTime.Subtract(dtNow);
			_timeLimitTextTime.Text				= TimeUtils.GetTimeString(span);
			
			yield return new WaitForSeconds(1.0f);
		}
		
		// Close Sale Off
		SetupSaleInfo();
	}
	
	private void SetupSaleInfo() {
		// A sale counts when _saleOff is at least 0.00001 and it either has no times ("0") or the
		// current time is inside its parsed window. Only the timed case sets _isSaleOffLimit.
		DateTime dtNow							= TimeUtils.GetPSTDateTime();
		_isSaleOffLimit							= false;
		bool isSale								= false;
		
		if(_storeData._saleOff >= 0.00001f) {
			if(_storeData._saleStartTime != "0" && _storeData._saleEndTime != "0") {
				_saleStartTime					= TimeUtils.ConvertFromStringWithSplit(_storeData._saleStartTime, ",");
				_saleEndTime					= TimeUtils.ConvertFromStringWithSplit(_storeData._saleEndTime, ",");
				
				if(dtNow.CompareTo(_saleStartTime) >= 0 
					&& dtNow.CompareTo(_saleEndTime) <= 0) {
					isSale						= true;
					_isSaleOffLimit				= true;
				}
			} else {
				isSale							= true;
			}
		}
		
		// The sale countdown is always stopped by name and started again only for an active timed
		// sale, so a refill never runs two copies.
		StopCoroutine("CountDownSaleOffLimit");
		if(_isSaleOffLimit) {
			StartCoroutine("CountDownSaleOffLimit");
		}
		
		if(isSale) {
			_isSaleOff							= true;
			
			// On Sale
			_onSaleBg.Hide(false);
			// The small offset guards against float truncation. For example, 0.29 stored as
			// 0.28999 becomes 29.0 after the offset and shows "29%", not "28%".
			_onSaleNumberText.Text				= ((int)((_storeData._saleOff + 0.0001f) * 100f)).ToString()+"%";
			_onSaleText.Text					= LanguageTextManager.GetString("IDS_SALE_OFF");
			
			if(_storeData.BuyCost.HardCurrency > 0) {
				// The old price picks its currency from the regular cost: hard when above zero,
				// otherwise soft.
				_onSaleOldPriceText.Text		= "# "+_oldPriceColorTag+_storeData.BuyCost.HardCurrency.ToString();
			} else {
				_onSaleOldPriceText.Text		= "@ "+_oldPriceColorTag+_storeData.BuyCost.SoftCurrency.ToString();
			}
			
			if(_storeData._saleOffBuyCost.HardCurrency > 0) {
				// The sale price replaces the normal price label, using its own hard or soft
				// choice.
				_sellPrice.Text					= "# "+_onSalePriceColorTag+_storeData._saleOffBuyCost.HardCurrency.ToString();
			} else {
				_sellPrice.Text					= "@ "+_onSalePriceColorTag+_storeData._saleOffBuyCost.SoftCurrency.ToString();
			}
		} else {
			_isSaleOff							= false;
		
			// On Sale
			_onSaleBg.Hide(true);
			_onSaleNumberText.Text				= string.Empty;
			_onSaleText.Text					= string.Empty;
			_onSaleOldPriceText.Text			= string.Empty;
			
			// This repeats SetupCommon's price formatting, so a sale that has just ended shows the
			// normal price again.
			Cost storeCost						= _storeData.BuyCost;
			if(storeCost.HardCurrency > 0) {
				_sellPrice.Text					= "# "+_priceColorTag+storeCost.HardCurrency.ToString();
			} else if(storeCost.SoftCurrency > 0) {
				_sellPrice.Text					= "@ "+_priceColorTag+storeCost.SoftCurrency.ToString();
			} else {
				_sellPrice.Text					= string.Empty;
			}
		}
	}
	
	/// <summary>
	/// Gets the att list.
	/// </summary>
	/// <returns>
	/// The att list.
	/// </returns>
	/// <param name='data'>
	/// Data.
	/// </param>
	private EquipAttList GetAttList(ItemData data) {
		
		// Each call makes a new list holding the item's minimum stats. Weapons get physical damage
		// from _basicAttMin, and armor gets physical resist from _basicDefMin, cast to int so the
		// fraction is dropped. Up to three extra attributes are added, each at its minimum value,
		// when its id is neither null nor "0". Other item types return an empty list.
		EquipAttList attList			= ScriptableObject.CreateInstance<EquipAttList>();
		attList.name					= "CreateAttForPurchaseStoreItem";
		
		switch(ItemData.GetItemType(data)) {
		case ItemData.ItemType.Weapon:
			WeaponData sourceData		= (WeaponData) data;
			
			int damageValue				= sourceData._basicAttMin;
			
			attList.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, damageValue);
			
			if(sourceData._attrId1 != null && sourceData._attrId1 != "0") {
				EW_HIT_PARAMS att		= CraftManager.ParseAttribute(sourceData._attrId1);
				
				attList.AddParam(att, sourceData._attrMin1);
			}
			
			if(sourceData._attrId2 != null && sourceData._attrId2 != "0") {
				EW_HIT_PARAMS att		= CraftManager.ParseAttribute(sourceData._attrId2);
				
				attList.AddParam(att, sourceData._attrMin2);
			}
			
			if(sourceData._attrId3 != null && sourceData._attrId3 != "0") {
				EW_HIT_PARAMS att		= CraftManager.ParseAttribute(sourceData._attrId3);
				
				attList.AddParam(att, sourceData._attrMin3);
			}
			break;
			
		case ItemData.ItemType.Armor:
			ArmorData armor				= (ArmorData) data;
			
			int val						= (int) armor._basicDefMin;
			
			attList.AddParam(EW_HIT_PARAMS.PHYSICAL_RESIST, val);
			
			if(armor._attrId1 != null && armor._attrId1 != "0") {
				EW_HIT_PARAMS att		= CraftManager.ParseAttribute(armor._attrId1);
				
				attList.AddParam(att, armor._attrMin1);
			}
			
			if(armor._attrId2 != null && armor._attrId2 != "0") {
				EW_HIT_PARAMS att		= CraftManager.ParseAttribute(armor._attrId2);
				
				attList.AddParam(att, armor._attrMin2);
			}
			
			if(armor._attrId3 != null && armor._attrId3 != "0") {
				EW_HIT_PARAMS att		= CraftManager.ParseAttribute(armor._attrId3);
				
				attList.AddParam(att, armor._attrMin3);
			}
			
			break;
			
		default:
			break;
		}
		
		return attList;
	}
	
	/// <summary>
	/// Adds up each attribute's value times a weight for the item's type and level, then truncates
	/// the total. For example, values 10 and 5 with weights 2.0 and 1.5 give 27.5, which returns as
	/// 27.
	/// </summary>
	private int GetStoreItemScore(EquipAttList attList, ItemData data) {
		float score					= 0.0f;
		
		if(ItemData.GetItemType(data) == ItemData.ItemType.Armor) {
			foreach(EquipAttributes attributes in attList._equipAttributes) {
				score				+= attributes.HitValues * CraftManager.GetArmorAttValue(attributes.HitParames, data._level);
			}
		} else if(ItemData.GetItemType(data) == ItemData.ItemType.Weapon) {
			foreach(EquipAttributes attributes in attList._equipAttributes) {
				score				+= attributes.HitValues * CraftManager.GetWeaponAttValue(attributes.HitParames, data._level);
			}
		}
		
		return ((int) score);
	}
	
	private EW_STORE_ITEM_TYPE GetStoreItemType(StoreData data) {
		EW_STORE_ITEM_TYPE type					= EW_STORE_ITEM_TYPE.STORE_ITEM_NONE;
		
		// Real-money entries count as bundles whatever their item count; otherwise more than one
		// item makes a pack. A single item is typed by its kind, and any other kind stays NONE.
		if(data._isIap) {
			type								= EW_STORE_ITEM_TYPE.STORE_ITEM_BANK;
		} else if(data.Items.Length > 1) {
			type								= EW_STORE_ITEM_TYPE.STORE_ITEM_PACK;
		} else {
			ItemData item						= GameManager.Instance.ItemDatabase[data.Items[0].ItemID];
			
			switch(ItemData.GetItemType(item)) {
			case ItemData.ItemType.Weapon:
				type							= EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON;
				break;
			case ItemData.ItemType.Armor:
				type							= EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR;
				break;
			case ItemData.ItemType.Element:
				type							= EW_STORE_ITEM_TYPE.STORE_ITEM_ELEMENT;
				break;
			case ItemData.ItemType.Drug:
				type							= EW_STORE_ITEM_TYPE.STORE_ITEM_DRUG;
				break;
			default:
				break;
			}
		}
		
		return type;
	}
	
	/// <summary>
	/// A pack charges the sale or regular cost, chosen by _isSaleOff, and then grants every item. A
	/// bundle closes the panel, checks that in-app purchase is on and that hard currency would not
	/// overflow, then asks for the product. Any other type only refreshes the inventory count.
	/// </summary>
	private void Buy() {
		// Purchase
		if(_type == EW_STORE_ITEM_TYPE.STORE_ITEM_PACK) {
			
			Cost cost			= new Cost();
			// need to check sale off or not before buy
			if(_isSaleOff) {
				cost.HardCurrency	= _storeData._saleOffBuyCost.HardCurrency;
				cost.SoftCurrency	= _storeData._saleOffBuyCost.SoftCurrency;
			}
			else {
				cost.HardCurrency	= _storeData.BuyCost.HardCurrency;
				cost.SoftCurrency	= _storeData.BuyCost.SoftCurrency;
			}
			// TryApplyCost returning false means nothing is granted, and one of the not-enough
			// popups is shown instead.
			if(GameManager.Instance.PlayerProfile.TryApplyCost(cost, "Store Item Pack", "DEBIT_IN_APP_PURCHASE", "Store Item Pack")) {
				for (int i = 0 ; i < _storeData.Items.Length ; i++) {
					
					ItemData item						= GameManager.Instance.ItemDatabase[_storeData.Items[i].ItemID];
					ItemData.ItemType type				= ItemData.GetItemType(item);
					
					if(type == ItemData.ItemType.Weapon 
						|| type == ItemData.ItemType.Armor) {
						// Weapons and armor are added with a fresh minimum-stat attribute list;
						// drugs and elements are added by count only, and each one also refreshes
						// the store's owned-count display.
						ItemInfo info					= GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
						
						EquipAttList attList		= GetAttList(item);
						
						GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(item, info, attList, _storeData.Items[i].Count);
					} else if(type == ItemData.ItemType.Drug || type == ItemData.ItemType.Element) {
						ItemInfo info					= GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
						
						GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(item, info, _storeData.Items[i].Count);
						
						StoreUIController.Instance.RefreshOwnCount();
					}
				}
				
				string str									= LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL");
				string strConfirm							= LanguageTextManager.GetString("IDS_BUTTON_OK");
				// The popup's OK calls ClosePopup, which also closes this panel when it is still
				// showing.
				PopupManager.Instance.ShowGeneralPopup(str, strConfirm, this, "ClosePopup");
				SoundManager.Instance.PlaySoundEffect("ui_buy_sc");
				
				// Step #7.2
				if(_storeData.BuyCost.SoftCurrency <= 0)
				{
					// Entries whose regular soft-currency price is zero or less are tracked as
					// hard-currency spending, using the amount actually charged, which may be the
					// sale price.
					PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_STORE, _storeData.Id, PluginManager.HcConsumeType2.pack, cost.HardCurrency);
					PluginManager.Instance.trackCompareBuy(_storeData.Id);
				}
				else
				{
					// Health Potion - In-Store Purchase
					PluginManager.Instance.trackScConsume("Health_Potion_In_Store", _storeData.BuyCost.SoftCurrency, _storeData.Id);
				}
			} else {
				// The popup is chosen from the regular price, not from the sale price.
				if(_storeData.BuyCost.HardCurrency > 0) {
					PopupManager.Instance.ShowHcNotEnough();
				} else {
					PopupManager.Instance.ShowScNotEnough();
				}
			}
		} else if(_type == EW_STORE_ITEM_TYPE.STORE_ITEM_BANK) {
			// The popup and this panel are closed before anything else for a bundle purchase.
			ClosePopup();
			
			if(ICInAppPurchase.GetInstance().IsTurnedOn() == false) {
				string str					= LanguageTextManager.GetString("IDS_APP_TEXT1");
				string strConfirm			= LanguageTextManager.GetString("IDS_BUTTON_OK");
				
				PopupManager.Instance.ShowGeneralPopup(str, strConfirm, StoreUIController.Instance, "ClosePopup");
				return;
			}
			
			// No purchase is started when checkIsHCWillFull returns true for the bundle's
			// hard-currency amount.
			if(GameManager.Instance.checkIsHCWillFull(_storeData.IapCost._hcCount)) {
				return;
			}

			IAPManager.Instance.BuyProduct(_storeData.IapCost.IapId, false);
			
			// The tracking count is the hard-currency amount when it is positive, and the
			// soft-currency amount otherwise.
			bool isHardCurrency						= _storeData.IapCost._hcCount > 0;
			int count								= isHardCurrency ? _storeData.IapCost._hcCount : _storeData.IapCost._scCount;
			
			PluginManager.Instance.trackIAPPurchaseAttempt(PluginManager.HcSource.E_HCS_STORE, isHardCurrency, _storeData.IapCost.IapId, count, 0);
		}
		
		// Reached after any pack attempt, and for bundles only when a product request was made;
		// the early returns skip it.
		HomeUIController.Instance.RefreshInventoryCountText();
	}
	
	/**
	 * @see StoreUIController.ClosePopup
	 */
	public void ClosePopup() {
		// Closes the current popup, and closes the pack detail only if it is still showing, so
		// calling this twice is harmless.
		PopupManager.Instance.Close();
		if(Instance.Showing)
			Instance.ClosePackDetail();
	}
}
