/*
 * Fills and redraws one item card in an inventory or store list. FillData caches the ItemInventory
 * with its ItemData, ItemInfo and EquipAttList, then SetupItemCard builds the inventory layout or
 * the store layout according to CardMode. The inventory layout replaces the icon and mask under
 * the anchor, then sets lock, equipped, new, sell price and score-comparison visuals for each item
 * type. It also records _itemType, which the Refresh methods branch on afterwards. The Selected,
 * IsLocked and IsNew setters store the flag and redraw the matching sprites at once, while taps go
 * to InventoryController and the detail button calls ShowDetail by name.
 */
using UnityEngine;

public class ItemCardBoxController : MonoBehaviour
{
	public enum CardMode
	{
		INVENTORY = 0,
		STORE = 1,
		NONE = 2,
	}

	// prefabs
	public SpriteText _itemName;

	public SpriteText _itemScore;

	public SpriteText _itemBasicValue;
	
	public SpriteText _maxValue;
	
	public UIButton _detailButton;

	public Transform _itemIconAnchor;

	public SpriteBase _itemBasicValueIconAtt;

	public SpriteBase _itemBasicValueIconDef;

	public SpriteText _sellPrice;

	public SpriteText _sellButtonText;

	public SpriteBase _locked;

	public SpriteBase _attIcon;

	public SpriteBase _defIcon;

	public SpriteText _lockText;

	public SpriteText _itemCount;

	public SpriteText _itemUsageDes;
	
	public SpriteText _itemAttributesCountText;

	public SpriteBase _highlight;

	public SpriteBase _equippedBar;

	public SpriteText _equippedText;

	public SpriteBase _newBar;
	
	public SpriteText _newText;

	public Animation _hightLightAnimation;
	
	public SpriteBase[] _upgradeEffectTip;
	
	public PackedSprite _fancyHatIcon;

	private ItemInventory _itemInventory;

	private ItemData _itemData;

	private ItemInfo _itemInfo;

	private StoreData _storeData;

	private EquipAttList _attList;

	/// <summary>
	/// Set by FillData; decides whether SetupItemCard runs the inventory layout, the store layout,
	/// or nothing for NONE.
	/// </summary>
	private CardMode _mode;

	private bool _equipted;

	/// <summary>
	/// Assigned only inside SetupInventory's type switch, so the count, attribute and score refresh
	/// methods do no type-specific work until an inventory setup has run for a matching type.
	/// </summary>
	private ItemData.ItemType _itemType;

	private bool _selected;

	private bool _isLocked = false;
	
	private bool _isNew;

	/// <summary>
	/// Color markup placed between the "@ " prefix and the formatted number in each sell-price text
	/// this class builds.
	/// </summary>
	public string _priceColorTag = "[#FF0000]";

	/// <summary>
	/// FillData sets this by comparing the card's inventory entry with InventoryController's
	/// selected entry; the setter shows or hides the highlight and starts or stops its animation.
	/// </summary>
	public bool Selected{
		get { return _selected; }
		set {
			_selected = value;
			RefreshHighlight();
		}
	}

	/// <summary>
	/// The setter only toggles the lock sprite and lock text; the text itself is written by
	/// SetupInventory when the player's level is below the item's enable level.
	/// </summary>
	public bool IsLocked{
		get { return _isLocked; }
		set { 
			_isLocked = value;
			RefreshLockedInfo();
		}
	}
	
	/// <summary>
	/// SetupInventory resets this to false, then sets it true for weapons and armor whose inventory
	/// entry is flagged new.
	/// </summary>
	public bool IsNew
	{
		get { return _isNew; }
		set {
			_isNew = value;
			RefreshNewInfo();
		}
	}
	
	public void RefreshNewInfo()
	{
		if(_isNew){
			_newBar.Hide(false);
			_newText.Text = LanguageTextManager.GetString("IDS_NEW");
		}else{
			_newBar.Hide(true);
			_newText.Text = string.Empty;
		}
	}
	
	public ItemInventory ItemInventory{
		get{ return _itemInventory; }
	}

	public ItemData ItemData{
		get{ return _itemData; }
	}

	public ItemInfo ItemInfo{
		get{ return _itemInfo; }
	}

	public EquipAttList AttList{
		get{ return _attList; }
	}

	public void RefreshLockedInfo()
	{
		if(_isLocked)
		{
			_locked.Hide(false);
			_lockText.Hide(false);
		}
		else
		{
			_locked.Hide(true);
			_lockText.Hide(true);
		}
	}

	public void RefreshHighlight(){
		_highlight.Hide(!_selected);

		if(_selected){
			_hightLightAnimation.Play();
		}else{
			_hightLightAnimation.Stop();
		}
	}

	/// <summary>
	/// Reads equipped state from _itemInfo. When the item is equipped, the new bar is hidden and
	/// the inventory entry's IsNew flag is cleared, so the marker does not come back on the next
	/// setup. The score comparison is then rebuilt, since it is measured against whatever is
	/// equipped in the same class.
	/// </summary>
	public void RefreshEquipInfo(){

		if(_itemInfo.IsEquiped){
			_equippedBar.Hide(false);
			_equippedText.Text = LanguageTextManager.GetString("IDS_EQUIPPED");
			_newBar.Hide(true);
			_newText.Text = string.Empty;
			ItemInventory inv = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(_itemInfo);
			inv.IsNew = false;
		}else{

			_equippedBar.Hide(true);
			_equippedText.Text = string.Empty;
		}

		SetBasicValueText();
	}

	/// <summary>
	/// Only drugs and elements get a stack count here, written as "x" plus the amount (amount 3
	/// gives "x3"), unlike the own-label text SetupInventory writes; other types leave the text
	/// unchanged.
	/// </summary>
	public void RefreshCountInfo(){
		if(_itemType == ItemData.ItemType.Drug || _itemType == ItemData.ItemType.Element){
			ItemInventory inv = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(_itemInfo);
			_itemCount.Text = "x" + inv.Amount.ToString();
				
		}
	}
	
	private void SetAttributeCount()
	{
		if(_itemType == ItemData.ItemType.Weapon || _itemType == ItemData.ItemType.Armor){
			int count = _attList.GetAttCount();
			if(count>0)
			{
				_itemAttributesCountText.Text = string.Empty;
			}else{
				_itemAttributesCountText.Text = string.Empty;
			}
		}else{
			_itemAttributesCountText.Text = string.Empty;
		}
	}

	/// <summary>
	/// Public entry for redoing the comparison against the equipped item without a full FillData.
	/// </summary>
	public void RefreshBasicValueText(){
		
		SetBasicValueText();
	}

	/// <summary>
	/// For weapons and armor, compares this card's inventory score with the score of the item
	/// equipped for the same _class. Higher shows the score plus " U" in green, equal shows it bare
	/// in a fixed RGB color, and lower shows it plus " D" in red; for example, card 120 against
	/// equipped 100 reads "120 U". Other types leave the text untouched.
	/// </summary>
	private void SetBasicValueText(){
		if(_itemType == ItemData.ItemType.Weapon || _itemType == ItemData.ItemType.Armor){
			ItemInfo equippedInfo = GameManager.Instance.PlayerProfile.GetEquippedItemInfo(_itemData._class);
			ItemInventory equippedInv = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(equippedInfo);
			int equippedScore = equippedInv.GetScore();

			int cardScore = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(_itemInfo).GetScore();

			if(cardScore > equippedScore){
				_itemBasicValue.Text = cardScore.ToString() + " U";
				_itemBasicValue.Color = Color.green;
			}else
			if(cardScore == equippedScore){
				_itemBasicValue.Text = cardScore.ToString();
				_itemBasicValue.Color = new Color(0.8352941f, 0.77254903f, 0.6f);
			}else{
				_itemBasicValue.Text = cardScore.ToString() + " D";
				_itemBasicValue.Color = Color.red;
			}
		}
		
	}

	/// <summary>
	/// If this card's ButtonLink has no down neighbour, links it to the owner hand controller's
	/// button whose GameObject is named ButtonUpgrade; the loop stops at the first match, and
	/// nothing changes if none is found.
	/// </summary>
	void Start()
	{
		ButtonLink buttonLink = GetComponent<ButtonLink>();
		if (buttonLink)
		{
			if(buttonLink._down == null && buttonLink._ownerHandCtrl)
			{
				for(int i=0;i<buttonLink._ownerHandCtrl._allBtns.Length;i++)
				{
					if(buttonLink._ownerHandCtrl._allBtns[i].gameObject.name == "ButtonUpgrade")
					{
						buttonLink._down = buttonLink._ownerHandCtrl._allBtns[i];
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// While selected, reapplies the highlight's current color every frame.
	/// </summary>
	void Update(){
	 	if(_selected){
			_highlight.SetColor(_highlight.color);
		}
	}

	/// <summary>
	/// Call this before any Refresh method, since they read the fields cached here; item must be
	/// non-null because its members are read directly. In STORE mode a null storeData only logs an
	/// error, and SetupStore then skips all setup. Selected is assigned after setup because both
	/// layouts hide the highlight, and the setter shows it again for the selected entry.
	/// </summary>
	public void FillData(CardMode mode, ItemInventory item, StoreData storeData)
	{
		_mode = mode;
		_itemInventory = item;
		_itemData = item.ItemData;
		_storeData = storeData;
		_itemInfo = item.ItemInfo;		
		_attList = item.EquipAttList;

		if (_mode == CardMode.STORE && _storeData == null)
		{
			Logger.logError(LOG_TYPE.ItemCardController, "miss the storeData");
		}

		SetupItemCard();

		if(item==InventoryController.Instance.SelectItemInventory){
			Selected = true;
		}else{
			Selected = false;
		}
	}

	private void SetupItemCard()
	{
		switch (_mode)
		{
		case CardMode.INVENTORY:
			SetupInventory();
			break;
		case CardMode.STORE:
			SetupStore();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Shows the first equip attribute's HitValues cast to int, which drops any fraction (37.8
	/// shows as 37), so _equipAttributes needs at least one entry. It then rebuilds the forge
	/// description from the item level and attributes.
	/// </summary>
	public void RefreshAtt(){
		_itemBasicValue.Text = ((int)_attList._equipAttributes[0].HitValues).ToString();
		
		int level = _itemData._level;
		string equipArmorStr = StringUtils.GetEquipmentForgeStr(level,_attList);
		
		_itemUsageDes.Hide(false);
		_itemUsageDes.Text = equipArmorStr;
		
		SetAttributeCount();
	}
	
	/// <summary>
	/// Sell price is the score times the item's _sellPrice factor, cut to int: score 150 with
	/// factor 0.4 gives 60, shown as "@ ", the color tag, then the split-number string.
	/// </summary>
	public void RefreshScore(){
		int score = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(_itemInfo).GetScore();
		_itemScore.Text = score.ToString();

		// for artwork test
		_itemScore.Text = string.Empty;

		int sellPrice = (int)(score*_itemData._sellPrice);
		_sellPrice.Text = "@ "+ _priceColorTag + StringUtils.GetSplitNumberString(sellPrice);
	}

	/// <summary>
	/// Resets the shared markers to hidden and IsNew to false, swaps the icon and mask children
	/// under the anchor, then fills the content for the item's type. Nothing runs when _itemData is
	/// null.
	/// </summary>
	private void SetupInventory()
	{
		if (null != _itemData)
		{
			_itemName.Text = LanguageTextManager.GetString(_itemData._displayName);
			_itemName.Color = MBoxItemController._itemNameDefaultColor;
			
			if(GameManager.Instance.IsSpecialEquipment(_itemData._nameId)){
				_fancyHatIcon.Hide(false);
			}else{
				_fancyHatIcon.Hide(true);
			}
			
			_highlight.Hide(true);
			_locked.Hide(true);
			_lockText.Hide(true);
			_itemScore.Hide(true);
			_equippedBar.Hide(true);
			_equippedText.Text = string.Empty;
			IsNew = false;
			
			for(int i = 0; i < _upgradeEffectTip.Length; i ++)
			{
				 _upgradeEffectTip[i].Hide(true);
			}

			// Cards can be refilled, so old children are found by name. They are detached before
			// Destroy because Destroy only takes effect at the end of the frame, and the detach
			// keeps them out of the anchor in the meantime.
			Transform iconTrans = _itemIconAnchor.Find("icon");
			if (null != iconTrans)
			{
				iconTrans.parent = null;
				Destroy(iconTrans.gameObject);
			}

			Transform maskTrans = _itemIconAnchor.Find("mask");
			if(null != maskTrans)
			{
				maskTrans.parent = null;
				Destroy(maskTrans.gameObject);
			}

			if (null !=  _itemData.PicPrefab)
			{
				// Named "icon" so the next setup can find and remove it; local z of -1 keeps it
				// behind the mask placed at -1.1.
				GameObject newGO = (GameObject)Instantiate(_itemData.PicPrefab);
				newGO.name = "icon";
				newGO.transform.parent = _itemIconAnchor;
				newGO.transform.localPosition = new Vector3(0, 0, -1);
			}

			switch(ItemData.GetItemType(_itemData))
			{
				case ItemData.ItemType.Weapon:
					// Shows each upgrade tip whose index IsEffectShouldShine approves and plays
					// its first animation; the others stay hidden from the reset above.
					for(int i = 0; i < _upgradeEffectTip.Length; i ++)
					{
						 if(_itemInventory.IsEffectShouldShine(i))
						 {
						 	_upgradeEffectTip[i].Hide(false);
						 	_upgradeEffectTip[i].PlayAnim(0);
						 }
					}

					// Named "mask" for later removal and tinted with the item's mask color;
					// MaskPrefab and its PackedSprite must exist for weapons and armor.
					GameObject mask =  (GameObject)Instantiate(_itemData.MaskPrefab);
					mask.name = "mask";
					mask.transform.parent = _itemIconAnchor;
					mask.transform.localPosition = new Vector3(0,0,-1.1f);
					mask.GetComponent<PackedSprite>().Color = _itemData._maskColor;

					_itemScore.Hide(false);
					//use item info to calcuate the final score
					int score = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(_itemInfo).GetScore();
					_itemScore.Text = score.ToString();

					// for artwork test
					_itemScore.Text = string.Empty;


					WeaponData data = (WeaponData) _itemData;
					int playerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
					// Items above the player's level are locked, and the lock text fills the
					// localized level-limit template with the enable level as its format argument.
					if(playerLevel >= data._enableLevel)
					{
						IsLocked = false;
					}
					else
					{
						IsLocked = true;
						string tp = LanguageTextManager.GetString("IDS_LEVEL_LIMIT");
						_lockText.Text = string.Format(tp, data._enableLevel);
					}
					
					// _rareColor is one-based: the value minus one indexes _rareColors, so 1 picks
					// the first color.
					_itemName.Color = MBoxItemController._rareColors[data._rareColor - 1];

					_itemType = ItemData.ItemType.Weapon;
					_attIcon.Hide(false);
					_defIcon.Hide(true);

					if(_itemInfo.IsEquiped){
						_equippedBar.Hide(false);
						_equippedText.Text = LanguageTextManager.GetString("IDS_EQUIPPED");
					}else{
						_equippedBar.Hide(true);
						_equippedText.Text = string.Empty;
					}

					//Sell
					_sellButtonText.Hide(false);
					_sellPrice.Hide(false);

					// Uses the same score-times-factor formula as RefreshScore, with the score
					// computed above.
					int sellPrice = (int)(score*_itemData._sellPrice);
					_sellPrice.Text = "@ "+ _priceColorTag + StringUtils.GetSplitNumberString(sellPrice);
					_sellPrice.UpdateMesh();

					//detail
					_detailButton.Hide(false);
					// The button invokes ShowDetail on this card by method name, so renaming
					// ShowDetail would break the button.
					_detailButton.scriptWithMethodToInvoke = this;
					_detailButton.methodToInvoke = "ShowDetail";

					//Count
					_itemCount.Hide(true);

					//Power
					_itemBasicValue.Hide(false);
					SetBasicValueText();
					
					int level = _itemData._level;
					string equipWeaponStr = StringUtils.GetEquipmentForgeStr(level,_attList);
					
					_itemUsageDes.Hide(false);
					_itemUsageDes.Text = equipWeaponStr;
					
					// Only a true flag changes anything here; otherwise IsNew stays false from the
					// reset at the top of this method.
					ItemInventory itemInv = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(_itemInfo);
					if(itemInv.IsNew)
					{
						IsNew = true;
					}

					// Shows the localized max label followed by the craft maximum for this
					// inventory entry.
					int maxAmmo = CraftManager.GetInventoryItemMaxValue(_itemInventory);
					_maxValue.Text = LanguageTextManager.GetString("IDS_MAX") + " " + maxAmmo.ToString();

				break;

				case ItemData.ItemType.Armor:
					
					GameObject mask1 =  (GameObject)Instantiate(_itemData.MaskPrefab);
					mask1.transform.parent = _itemIconAnchor;
					mask1.name = "mask";
					mask1.transform.localPosition = new Vector3(0,0,-1.1f);
					mask1.GetComponent<PackedSprite>().Color = _itemData._maskColor;

					// Armor follows the weapon path without upgrade tips, and shows the defence
					// icon instead of the attack icon.
					ArmorData armor = (ArmorData) _itemData;
					int playerLevel1 = GameManager.Instance.PlayerProfile.CurrentLevel;
					if(playerLevel1 >= armor._enableLevel)
					{
						IsLocked = false;
					}
					else
					{
						IsLocked = true;
						string tp = LanguageTextManager.GetString("IDS_LEVEL_LIMIT");
						_lockText.Text = string.Format(tp, armor._enableLevel);
					}
					
					_itemName.Color = MBoxItemController._rareColors[armor._rareColor - 1];
					
					//Icon
					_itemType = ItemData.ItemType.Armor;
					_attIcon.Hide(true);
					_defIcon.Hide(false);
					
					if(_itemInfo.IsEquiped){
						_equippedBar.Hide(false);
						_equippedText.Text = LanguageTextManager.GetString("IDS_EQUIPPED");
					}else{
						_equippedBar.Hide(true);
						_equippedText.Text = string.Empty;
					}
					
					//Sell
					_sellButtonText.Hide(false);
					_sellPrice.Hide(false);
					int score1 = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(_itemInfo).GetScore();
					int sellPrice1 = (int)(score1*_itemData._sellPrice);
					_sellPrice.Text = "@ " + _priceColorTag + StringUtils.GetSplitNumberString(sellPrice1);
					
					//detail
					_detailButton.Hide(false);
					_detailButton.scriptWithMethodToInvoke = this;
					_detailButton.methodToInvoke = "ShowDetail";
					
					//Count
					_itemCount.Hide(true);
					
					//Power
					_itemBasicValue.Hide(false);
					SetBasicValueText();
					
					_itemUsageDes.Hide(false);
					// One specific armor nameId gets empty max-value and attribute text; every
					// other armor shows its craft maximum and armor attribute string.
					if(_itemData._nameId!="DH_warrior0")
					{
						int maxArmorValue = CraftManager.GetInventoryItemMaxValue(_itemInventory);
						_maxValue.Text = LanguageTextManager.GetString("IDS_MAX") + " " + maxArmorValue.ToString();
						_itemUsageDes.Text = StringUtils.GetArmorAttributeStr(armor._level,_attList);
					}
					else
					{
						_maxValue.Text = string.Empty;
						_itemUsageDes.Text = string.Empty;
					}

					ItemInventory itemInv1 = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(_itemInfo);
					if(itemInv1.IsNew)
					{
						IsNew = true;
					}
					
				break;

				case ItemData.ItemType.Drug:

					// Drugs and elements hide the sell, detail and power elements and show the
					// owned amount after the localized own label.
					_itemType = ItemData.ItemType.Drug;
					_attIcon.Hide(true);
					_defIcon.Hide(true);
					_sellButtonText.Hide(true);
					_sellPrice.Hide(true);

					_sellPrice.Text = string.Empty;

					_detailButton.Hide(true);

					_itemCount.Hide(false);
					ItemInventory drugInv = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(_itemInfo);
					string allOwnString = LanguageTextManager.GetString("IDS_OWN");
					
					_itemCount.Text = allOwnString + drugInv.Amount.ToString();
					
					//Power
					_itemBasicValue.Hide(true);
					_itemBasicValue.Text = string.Empty;

					_itemUsageDes.Hide(false);
					_itemUsageDes.Text = string.Empty;
					_maxValue.Text = string.Empty;
				break;

				case ItemData.ItemType.Element:

					_itemType = ItemData.ItemType.Element;
					_attIcon.Hide(true);
					_defIcon.Hide(true);
					_sellButtonText.Hide(true);
					_sellPrice.Hide(true);
					
					_sellPrice.Text = string.Empty;
					
					_detailButton.Hide(true);
					
					_itemCount.Hide(false);
					ItemInventory eleInv = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(_itemInfo);
					string ownEleString = LanguageTextManager.GetString("IDS_OWN");
					
					_itemCount.Text = ownEleString + eleInv.Amount.ToString();
					
					//Power
					_itemBasicValue.Hide(true);
					_itemBasicValue.Text = string.Empty;
					
					_itemUsageDes.Hide(false);
					_itemUsageDes.Text = string.Empty;
					_maxValue.Text = string.Empty;
				break;

			}     
			
			// Runs after the switch so _itemType already reflects this item.
			SetAttributeCount();
		}
	}

	/// <summary>
	/// Chooses the icon as follows. If _storeIcon tests true, the entry's StoreIcon is used.
	/// Otherwise an entry holding exactly one item uses that item's picture from the item database.
	/// Any other entry logs an error and gets no icon.
	/// </summary>
	private void SetupStore()
	{
		if (null != _storeData)
		{
			// name
			_itemName.Text = _storeData._displayName;
			_highlight.Hide(true);

			GameObject PicPrefab = null;

			if(_storeData._storeIcon){
				PicPrefab = _storeData.StoreIcon;
			}
			else if (_storeData.Items.Length == 1)
			{
				string itemId = _storeData.Items[0].ItemID;
				ItemData itemData = GameManager.Instance.ItemDatabase[itemId];
				PicPrefab = itemData.PicPrefab;
			}
			else
			{
				Logger.logError(LOG_TYPE.ItemCardController, "Store Data Error");
			}

			// icon
			if (null != PicPrefab)
			{
				GameObject newGO = (GameObject)Instantiate(PicPrefab);
				newGO.transform.parent = _itemIconAnchor;
				newGO.transform.localPosition = new Vector3(0, 0, -1);
			}
		}
	}

	/// <summary>
	/// Returns early when PluginManager's open check is true; otherwise reports this card and its
	/// inventory entry to InventoryController, if one exists.
	/// </summary>
	public void OnTap()
	{
		if(PluginManager.Instance.IsTapJoyOpen()){
			return;
		}

		if(null != InventoryController.Instance)
			InventoryController.Instance.OnItemSelected(this, this.ItemInventory);
	}

	/// <summary>
	/// Lets a selected card's highlight animate again after the object is re-enabled, since
	/// RefreshHighlight plays it only when Selected is set.
	/// </summary>
	private void OnEnable()
	{
		if(_selected){
			_hightLightAnimation.Play();
		}
	}

	/// <summary>
	/// Blocked by the same plugin check as OnTap, and while the UI tutorial is active but
	/// unfinished. Otherwise it opens the item detail in inventory mode and calls ShowAd with
	/// false.
	/// </summary>
	public void ShowDetail()
	{
		if(PluginManager.Instance.IsTapJoyOpen()){
			return;
		}

		if(!TutorialManager.Instance.IsTutorialUIFInish && TutorialManager.Instance.IsTutorialUI){
			return;
		}

		ItemDetailController.Instance.ShowDetail(_itemData, _itemInfo, ItemDetailController.ItemDetailMode.MODE_INVENTORY);

		PluginManager.Instance.ShowAd(false);
	}
}
