/*
 * Runs the screen that upgrades the weapon, armor piece or element currently selected in the
 * inventory. SetupPanel reads that selection and computes the soft- and hard-currency prices, the
 * element cost and level, and the success rate. It then fills the item and element cards and
 * enables the buttons that match what the player owns. The upgrade buttons call UpgradeWithSc or
 * UpgradeWithHc, which check funds, set _forceSuccess and call Upgrade. Upgrade hides the
 * controls, plays the panel-and-flash coroutine, then rolls, charges and applies the outcome
 * before opening the result screen. Cost fields written during setup are read by these later
 * checks and charges, so SetupPanel must run before any button is used.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Scene-level controller reached through the lazy Instance property. Its private cost fields are
/// only valid after SetupPanel has run for the current selection.
/// </summary>
public class EquipmentUpgradeController : MonoBehaviour {
	public UIPanel _itemPanel;
	public UIPanel _elementPanel;

	public ParticleSystem _flashEffect;

	/// <summary>
	/// Seconds StartUpgradeAnimation waits after bringing both panels in, before it plays the
	/// flash.
	/// </summary>
	public float _panelAnimationTime;
	/// <summary>
	/// Seconds waited after the flash starts; the outcome is only resolved once this wait ends.
	/// </summary>
	public float _flashEffectTime;

	public Transform _itemCardIconAnchor;
	public Transform _elementCardIconAnchor;

	public SpriteText _successNumber;
	public SpriteBase _itemAttIcon, _itemDefIcon;
	public SpriteText _baseValue, _itemDesc;
	public SpriteText _itemCountText, _elementCountText;

	public UIButton _buyMoreElementButton;
	public SpriteText _buyMoreElementButtonText;
	public SpriteText _elementLackCountText;
	public SpriteText _elementHcCostText;
	public SpriteText _elementLackDescText;

	public UIButton _upgradeButton;
	public SpriteText _upgradeButtonText;
	public SpriteText _upgradeCostText;
	public SpriteText _itemUpgradeText;
	public SpriteText _elementUpgradeTip;
	public SpriteText _addValue;

	public PackedSprite _upgradeSaleOffBgSc;
	public PackedSprite _upgradeSaleOffFlashSc;
	public SpriteText _upgradeSaleOffTextSc;

	public UIButton _upgradeHcButton;
	public SpriteText _upgradeHcButtonText;
	public SpriteText _upgradeHcCostText;
	public PackedSprite _upgradeSaleOffBgHc;
	public PackedSprite _upgradeSaleOffFlashHc;
	public SpriteText _upgradeSaleOffTextHc;

	public SpriteText _titleText;
	public SpriteText _successRateText1;
	public SpriteText _successRateText2;

	private PromotionUI _promotionSc;
	private PromotionUI _promotionHc;

	public UIButton _backButton;
	/// <summary>
	/// Soft-currency price before any promotion. It is overwritten by the item-card setup, and an
	/// active promotion scales it again when it is checked and charged.
	/// </summary>
	private int _cost = 5000;
	/// <summary>
	/// Number of elements of level _elementLevel taken from the inventory on every attempt, whether
	/// it succeeds or fails.
	/// </summary>
	private int _elementCost = 1;
	/// <summary>
	/// Level of the element the upgrade consumes. It also picks the element icon and the
	/// per-element price used by BuyElement.
	/// </summary>
	private int _elementLevel = 1;
	/// <summary>
	/// Resting z of the soft-currency button, captured in Awake. Both hide helpers offset from this
	/// one value, so the hard-currency button is restored to the same z.
	/// </summary>
	private float _oldButtonZ;
	/// <summary>
	/// When true the attempt succeeds without a roll and is charged in hard currency. UpgradeWithHc
	/// sets it and UpgradeWithSc clears it.
	/// </summary>
	private bool _forceSuccess = false;
	/// <summary>
	/// Hard-currency price of a guaranteed upgrade, with the sale percentage already applied when
	/// that sale is on.
	/// </summary>
	private int _addSuccessRateHcToCost = 0;
	/// <summary>
	/// Shortfall of elements computed by ElementIsEnough, for example 3 when the player holds 2 of
	/// 5. ReCheckStates and BuyElement price the purchase from it.
	/// </summary>
	private int _elementToBuy = 0;
	/// <summary>
	/// Set for a few frames by BlockInput; both upgrade handlers return immediately while it is
	/// true.
	/// </summary>
	private bool _blockInput = false;
	private static EquipmentUpgradeController _instance = null;
	
	/// <summary>
	/// Lazy singleton. The second test uses Unity's overloaded bool, which is false for a destroyed
	/// object, so a stale reference is replaced by a fresh scene lookup.
	/// </summary>
	public static EquipmentUpgradeController Instance {
		get {
			if (_instance == null || !_instance) {
				_instance = FindObjectOfType(typeof(EquipmentUpgradeController)) as EquipmentUpgradeController;
			}
			return _instance;
		}
	}

	/// <summary>
	/// Sets the block flag and clears it after five yielded frames, so repeated taps on an upgrade
	/// button within that window are ignored.
	/// </summary>
	private IEnumerator BlockInput()
	{
		_blockInput = true;
		for(int i = 0; i < 5; ++i)
		{
			yield return null;
		}
		_blockInput = false;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// Leaves only the soft-currency upgrade button usable and points the guiding hand at it.
	/// </summary>
	public void TutorialDisableButton()
	{
		_upgradeHcButton.controlIsEnabled = false;
		_backButton.controlIsEnabled = false;
		
		handCtrl.SelectedBtn = _upgradeButton.GetComponent<ButtonLink>();
	}

	public void TutorialEnableButton()
	{
		_upgradeHcButton.controlIsEnabled = true;
		_backButton.controlIsEnabled = true;
	}
	
	/// <summary>
	/// Hides the element texts and pushes both upgrade buttons back in z (or restores them). While
	/// the tutorial UI is active the back button stays disabled whatever the argument.
	/// </summary>
	public void HideItems(bool hide) {
		_elementCountText.Hide(hide);
		_elementLackCountText.Hide(hide);
		_elementLackDescText.Hide(hide);
		hideUpgradeButtonSc(hide);
		hideUpgradeButtonHc(hide);

		if (TutorialManager.Instance.IsTutorialUI) {
			_backButton.controlIsEnabled = false;
		} else {
			_backButton.controlIsEnabled = !hide;
		}

	}

	/// <summary>
	/// The button calls its handler by name, so renaming BackToInventory would silently break the
	/// back button.
	/// </summary>
	void Start() {
		_backButton.scriptWithMethodToInvoke = this;
		_backButton.methodToInvoke = "BackToInventory";
	}
	
	/// <summary>
	/// The z has to be read here, before any hide call has moved the button. Each price label gets
	/// a PromotionUI with a prefix and its own sale-flag sprites.
	/// </summary>
	void Awake () {

		_oldButtonZ = _upgradeButton.transform.localPosition.z;

		_promotionHc = new PromotionUI (0, 0, false, _upgradeHcCostText);
		_promotionSc = new PromotionUI (0, 0, false, _upgradeCostText);
		_promotionHc._addtionStr = "# ";
		_promotionSc._addtionStr = "@ ";
		
		_promotionSc.addFlag (_upgradeSaleOffBgSc);
		_promotionSc._offText = _upgradeSaleOffTextSc;
		_promotionSc.addFlag( _upgradeSaleOffFlashSc );

		_promotionHc.addFlag (_upgradeSaleOffBgHc);
		_promotionHc._offText = _upgradeSaleOffTextHc;
		_promotionHc.addFlag( _upgradeSaleOffFlashHc );
	}
	
	private ItemData.ItemType _upgradeItemType;
	public GameObject[] _elementIconPrefab;
	public GameObject _dustIconPrefab;

	/// <summary>
	/// Every frame, writes the button's own width and height and the two flash sprites' own colours
	/// back through their setters.
	/// </summary>
	void Update(){
		_buyMoreElementButton.SetSize(_buyMoreElementButton.width, _buyMoreElementButton.height);

		_upgradeSaleOffFlashHc.SetColor(_upgradeSaleOffFlashHc.Color);
		_upgradeSaleOffFlashSc.SetColor(_upgradeSaleOffFlashSc.Color);
	}

	/// <summary>
	/// Keeps x and y and moves the button 200 units back along z when hiding; passing false puts it
	/// back at the captured z.
	/// </summary>
	void hideUpgradeButtonSc(bool isHide){
		Vector3 orginP = _upgradeButton.transform.localPosition;
		_upgradeButton.transform.localPosition = new Vector3(orginP.x , orginP.y,isHide?_oldButtonZ-200f:_oldButtonZ);
	}

	void hideUpgradeButtonHc(bool isHide){
		Vector3 orginP = _upgradeHcButton.transform.localPosition;
		_upgradeHcButton.transform.localPosition = new Vector3(orginP.x , orginP.y,isHide?_oldButtonZ-200f:_oldButtonZ);
	}

	/// <summary>
	/// Set by the item-card setup and false for elements. It selects the dragon cost table in
	/// SetupSuccessDetail and in the roll.
	/// </summary>
	private bool _isDragonEquipment = false;
	/// <summary>
	/// The order of these calls matters. SetupItemCard fills the type, costs and element level that
	/// the element card, the promotion labels and ReCheckStates then read. The first line hides ads
	/// for one build type only.
	/// </summary>
	public void SetupPanel() {
		if (AJavaTools.Properties.GetBuildType() == "amazon") AAds.Amazon.Hide();
		ResetItems();
		SetupItemCard();
		SetupElementCard();
		SetupUpgradeButton();
		SetupSuccessDetail();
		ReCheckStates();
		SetupTitleAndText();
	}
	
	/// <summary>
	/// Dismisses the panels that StartUpgradeAnimation brought in and shows the controls again,
	/// which undoes the state left by a previous attempt.
	/// </summary>
	public void ResetItems() {
		_itemPanel.Dismiss();
		_elementPanel.Dismiss();
		HideItems(false);
	}

	private void SetupTitleAndText(){
		_titleText.Text = LanguageTextManager.GetString("IDS_UPGRADE");
		_successRateText1.Text = LanguageTextManager.GetString("IDS_SUCCESS_RATE");

		// Both branches currently assign the same text key.
		if (_upgradeItemType == ItemData.ItemType.Element)
			_successRateText2.Text = LanguageTextManager.GetString("IDS_SUCCESS_RATE");
		else				
			_successRateText2.Text = LanguageTextManager.GetString("IDS_SUCCESS_RATE");
	}
	private ItemInventory _upgradeItemInventory;
	/// <summary>
	/// Keeps the selected inventory entry so that Upgrade and the upgrade methods can detect
	/// whether the selection changed in the meantime. Item types other than weapon, armor and
	/// element leave the earlier cost fields untouched.
	/// </summary>
	private void SetupItemCard() {
		_upgradeItemInventory = InventoryController.Instance.SelectItemInventory;
		ItemData itemData =  InventoryController.Instance.SelectItemInventory.ItemData;;
		_upgradeItemType = ItemData.GetItemType(itemData);

		switch (_upgradeItemType) {
			case ItemData.ItemType.Weapon:
			case ItemData.ItemType.Armor:
				SetupItemCardEquipment();
				break;
			case ItemData.ItemType.Element:
				SetupItemCardElement();
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// An element upgrade consumes the sum of the two construction counts, so counts of 3 and 2
	/// give a cost of 5 and a tip formatted with 5 and 1. It uses elements of the item's own level.
	/// </summary>
	private void SetupItemCardElement() {
		
		_isDragonEquipment = false;
		ItemData itemData =  InventoryController.Instance.SelectItemInventory.ItemData;
		ElementConstructionData elementData = CraftManager.GetElementConstructionData(itemData._nameId);
		_elementCost = elementData._elementCount1 + elementData._elementCount2;
		_itemCountText.Text = string.Empty;
		int totalElementCount = elementData._elementCount1 + elementData._elementCount2;
		string strUpgradeTip = LanguageTextManager.GetString("IDS_ELEMENT_UPGRADE_BEFORE");
		_elementUpgradeTip.Text = string.Format(strUpgradeTip,totalElementCount,1);

		// Adding 0.5 before truncating rounds the discounted price to the nearest whole number;
		// for example 0.8 × 1250 + 0.5 = 1000.5, which becomes 1000.
		if (GameManager.Instance.IsUpgradeItemScOnSale()) {
			_cost = (int)(GameManager.Instance.LateGameConst._upgradeItemSalePercent_Sc * elementData._scCost + 0.5f);
		}
		else
		{
			_cost = elementData._scCost;
		}
		_elementLevel = itemData._level;
		if (GameManager.Instance.IsUpgradeItemHcOnSale())
		{
			_addSuccessRateHcToCost = (int)(elementData._hcCost * GameManager.Instance.LateGameConst._upgradeItemSalePercent_Hc + 0.5f);
		}
		else
		{
			_addSuccessRateHcToCost = elementData._hcCost;
		}
		
		_baseValue.Text = string.Empty;
		_itemDesc.Text = string.Empty;
		_addValue.Text = string.Empty;
		
		// For the "de" system language, the display name is placed before the upgrade word instead
		// of after it.
		if(LanguageTextManager.CurSystemLang == "de"){
			_itemUpgradeText.Text = LanguageTextManager.GetString(itemData._displayName) + " " + LanguageTextManager.GetString("IDS_UPGRADE");
		}
		else{
			_itemUpgradeText.Text = LanguageTextManager.GetString("IDS_UPGRADE") + " " + LanguageTextManager.GetString(itemData._displayName);
		}
		_itemAttIcon.Hide(true);
		_itemDefIcon.Hide(true);
		
		// The old icon is detached before Destroy. Destroy only takes effect at the end of the
		// frame, so the new child named "icon" below is the only one a later lookup finds.
		Transform icon = _itemCardIconAnchor.FindChild("icon");
		if (null != icon) {
			icon.parent = null;
			Destroy(icon.gameObject);
		}

		Transform mask = _itemCardIconAnchor.FindChild("mask");
		if (null != mask) {
			mask.parent = null;
			Destroy(mask.gameObject);
		}

		// The new icon is named "icon" so that the next setup can find it and remove it.
		if (null != itemData.PicPrefab) {
			GameObject instanceIcon = Instantiate(itemData.PicPrefab) as GameObject;
			instanceIcon.transform.parent = _itemCardIconAnchor;
			instanceIcon.transform.localPosition = new Vector3(0, 0, -1);
			instanceIcon.transform.name = "icon";
			instanceIcon.transform.localScale = new Vector3(1,1,1);
		}
	}
	
	/// <summary>
	/// Prices the next forge. For non-dragon gear, the element cost comes from the forge table for
	/// the forge number GetForgedTime()+1. The currency comes from a cost database keyed by item
	/// level, rare colour and current forge count. Dragon gear uses one table keyed by the current
	/// forge count, and that table also supplies the element level.
	/// </summary>
	private void SetupItemCardEquipment() {
		_elementUpgradeTip.Text = string.Empty;
		ItemData selectedItemData =  InventoryController.Instance.SelectItemInventory.ItemData;
		
		ItemInfo itemInfo =  InventoryController.Instance.SelectItemInventory.ItemInfo;
		ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory( itemInfo );
		
		EquipAttList equipAttributes =  InventoryController.Instance.SelectItemInventory.EquipAttList;

		// Only read by the non-dragon cost lookup; the weapon or armor branch below always
		// overwrites it.
		int rareColor = 1;
		bool isWeapon = false;		
		if (ItemData.ItemType.Weapon == _upgradeItemType) {
			WeaponData weaponData = (WeaponData)selectedItemData;
			rareColor = weaponData._rareColor;	
			_isDragonEquipment = weaponData._isDragon;
			isWeapon = true;
		}else {
			ArmorData armorData = (ArmorData)selectedItemData;
			_isDragonEquipment = armorData._isDragon;
			rareColor = armorData._rareColor;
		}
		
		
		if (!_isDragonEquipment) {
			ForgeCostData forgeCost = CraftManager.GetForgeCost (inventory.GetForgedTime () + 1, isWeapon);
			_elementCost = forgeCost._elementCost;
			_itemCountText.Text = string.Empty;
			
			Cost cost = null;
			if(isWeapon){
				cost = GameManager.Instance.EquipmentUpdateCostDataBase.GetCostData(selectedItemData._level, rareColor, inventory.GetForgedTime());
			}else{
				cost = GameManager.Instance.ArmorEquipmentUpdateCostDataBase.GetCostData(selectedItemData._level, rareColor, inventory.GetForgedTime());
			}
			
			if (GameManager.Instance.IsUpgradeItemScOnSale()){
				_cost = (int)(cost.SoftCurrency * GameManager.Instance.LateGameConst._upgradeItemSalePercent_Sc + 0.5f);
			}
			else
			{
				_cost = cost.SoftCurrency;
			}
			_elementLevel = selectedItemData._level;
			if (GameManager.Instance.IsUpgradeItemHcOnSale())
			{
				_addSuccessRateHcToCost = (int)(cost.HardCurrency * GameManager.Instance.LateGameConst._upgradeItemSalePercent_Hc + 0.5f);
			}
			else
			{
				_addSuccessRateHcToCost = cost.HardCurrency;
			}
		} else {
			DragonEquipmentUpgradeCostData forgeCost = GameManager.Instance.GetDragonEquipmentUpgradeCostData(inventory.GetForgedTime(), isWeapon);
			_itemCountText.Text = string.Empty;
			_elementCost = forgeCost.ElementCost;
			if (GameManager.Instance.IsUpgradeItemScOnSale()){
				_cost = (int)(forgeCost.Price.SoftCurrency * GameManager.Instance.LateGameConst._upgradeItemSalePercent_Sc + 0.5f);
			}
			else
			{
				_cost = forgeCost.Price.SoftCurrency;
			}
			_elementLevel = forgeCost._elementLevel;
			if (GameManager.Instance.IsUpgradeItemHcOnSale())
			{
				_addSuccessRateHcToCost = (int)(forgeCost.Price.HardCurrency * GameManager.Instance.LateGameConst._upgradeItemSalePercent_Hc + 0.5f);
			}
			else
			{
				_addSuccessRateHcToCost = forgeCost.Price.HardCurrency;
			}
		}
		
		int score = inventory.GetScore ();
		_baseValue.Text = score.ToString ();
		
		int minAtt = 0;
		// Previews the main-stat gain of the next forge as base × effect + extra, for example 100
		// × 0.1 + 5 = 15. UpgradeWeaponOrArmor applies the same increment on success.
		minAtt = (int)(equipAttributes._equipAttributes[0].HitValues * CraftManager.GetForgeEffect(inventory.GetForgedTime() + 1, isWeapon, _isDragonEquipment) + 
			CraftManager.GetForgeExtraAttack(inventory.GetForgedTime() + 1, isWeapon, _isDragonEquipment));

		
		int attMinValue = 0;
		int attMaxValue = 0;
		// A random-attribute range is added only when the next forge grants a new attribute.
		// Otherwise both ends stay 0, and the text reads "+ 15-15".
		if (CraftManager.GetForgeHasNewAttribute(inventory.GetForgedTime() + 1, isWeapon, _isDragonEquipment)) {

			if(isWeapon){
				CraftManager.GetWeaponUpgradeAttRange(selectedItemData._level,_isDragonEquipment, out attMinValue, out attMaxValue);
			}else{
				CraftManager.GetArmorUpgradeAttRange(selectedItemData._level,_isDragonEquipment, out attMinValue, out attMaxValue);
			}
		}
		
		
		attMinValue = attMinValue + (int)minAtt;
		attMaxValue = attMaxValue + (int)minAtt;
		
		_addValue.Text = "+ " + attMinValue.ToString() + "-"  + attMaxValue.ToString();
		
		int level = selectedItemData._level;
		// The weapon string is built first and replaced with the armor string when the item is not
		// a weapon.
		string upgradeStr = StringUtils.GetEquipmentForgeStr(level, equipAttributes);

		if (!isWeapon) {
			upgradeStr = StringUtils.GetArmorAttributeStr (level, equipAttributes);
		}
		
		_itemDesc.Text = upgradeStr;
		
		if(LanguageTextManager.CurSystemLang == "de"){
			_itemUpgradeText.Text = LanguageTextManager.GetString(selectedItemData._displayName) + " " + LanguageTextManager.GetString("IDS_UPGRADE");
		}
		else{
			_itemUpgradeText.Text = LanguageTextManager.GetString("IDS_UPGRADE") + " " + LanguageTextManager.GetString(selectedItemData._displayName);
		}
		switch (ItemData.GetItemType(selectedItemData)) {
			case ItemData.ItemType.Weapon:
				_itemAttIcon.Hide(false);
				_itemDefIcon.Hide(true);
				break;
			case ItemData.ItemType.Armor:
				_itemAttIcon.Hide(true);
				_itemDefIcon.Hide(false);
				break;
			default:
				break;
		}

		Transform icon = _itemCardIconAnchor.FindChild("icon");
		if (null != icon) {
			icon.parent = null;
			Destroy(icon.gameObject);
		}

		// Any old mask is removed in the same way as the icon, so one setup never stacks a second
		// mask.
		Transform mask = _itemCardIconAnchor.FindChild("mask");
		if (null != mask) {
			mask.parent = null;
			Destroy(mask.gameObject);
		}

		if (null != selectedItemData.PicPrefab) {
			GameObject instanceIcon = Instantiate(selectedItemData.PicPrefab) as GameObject;

			instanceIcon.transform.parent = _itemCardIconAnchor;
			instanceIcon.transform.localPosition = new Vector3(0, 0, -1);
			instanceIcon.transform.localScale = new Vector3(1,1,1);
			instanceIcon.transform.name = "icon";
		}

		// The mask sits 0.1 further along negative z than the icon and takes the item's mask
		// colour.
		if (null != selectedItemData.MaskPrefab) {
			GameObject instanceMask = Instantiate(selectedItemData.MaskPrefab) as GameObject;
			
			instanceMask.transform.name = "mask";
			instanceMask.transform.parent = _itemCardIconAnchor;
			instanceMask.transform.localPosition = new Vector3(0, 0, -1.1f);
			instanceMask.transform.localScale = new Vector3(1,1,1);
			
			instanceMask.GetComponent<PackedSprite>().Color = selectedItemData._maskColor;
		}
	}
	
	/// <summary>
	/// Shows the icon of the element level that the upgrade consumes. It instantiates the prefab
	/// unconditionally, so GetElementData must return data for _elementLevel.
	/// </summary>
	private void SetupElementCard() {
		
		ItemData eleData = null;
		eleData = GameManager.Instance.GetElementData(_elementLevel);	
				
		if (_upgradeItemType == ItemData.ItemType.Element) {
			_elementCountText.Text = string.Empty;
		} else if (_upgradeItemType == ItemData.ItemType.Armor||_upgradeItemType == ItemData.ItemType.Weapon) {
			_elementCountText.Text = string.Empty;
		}
		
		Transform icon = _elementCardIconAnchor.FindChild("icon");
		if (null != icon) {
			Destroy(icon.gameObject);
			icon = null;
		}
		
		GameObject instantiateIcon = Instantiate(eleData.PicPrefab) as GameObject;
		instantiateIcon.transform.parent = _elementCardIconAnchor;
		instantiateIcon.transform.name = "icon";
		instantiateIcon.transform.localPosition = new Vector3(0, 0, -1);
		instantiateIcon.transform.localScale = new Vector3(1,1,1);
		
	}
	
	
	
	/// <summary>
	/// Sets each PromotionUI's base price from the costs computed in the item-card setup and hands
	/// it to its promotion record through addUI.
	/// </summary>
	private void SetupUpgradeButton() {

		PromotionData promotionDataSc = PromotionManager.Instance.getPromotionData ("Upgrade_equipment_discount_sc");
		PromotionData promotionDataHc = PromotionManager.Instance.getPromotionData ("Upgrade_equipment_discount_hc");
		
		_upgradeButtonText.Text = LanguageTextManager.GetString ("IDS_BUTTON_UPGRADE");

		_promotionSc._originalInt = _cost;
		promotionDataSc.addUI (_promotionSc);



		_upgradeHcButtonText.Text = LanguageTextManager.GetString ("IDS_BUTTON_UPGRADE");
		_promotionHc._originalInt = _addSuccessRateHcToCost;
		promotionDataHc.addUI (_promotionHc);
	}
	
	
	/// <summary>
	/// Converts the fraction to a whole percent. The extra 0.001 keeps a product such as 28.9999
	/// from truncating to 28. Non-dragon gear reads the rate for the next forge number, and dragon
	/// gear reads it for the current forge count.
	/// </summary>
	private void SetupSuccessDetail() {
		
		ItemInfo itemInfo = InventoryController.Instance.SelectItemInventory.ItemInfo;
		
		ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory( itemInfo );
		
		
		if(_upgradeItemType == ItemData.ItemType.Weapon || _upgradeItemType == ItemData.ItemType.Armor)
		{
			if (!_isDragonEquipment) {
				int successValue = (int)(CraftManager.GetForgeCost (inventory.GetForgedTime () + 1, _upgradeItemType == ItemData.ItemType.Weapon)._successRate * 100 + 0.001f);
				_successNumber.Text = successValue.ToString () + "%";
			} else {
				bool isWeapon = false;
				if(_upgradeItemType == ItemData.ItemType.Weapon){
					isWeapon = true;
				}
				int successValue = (int)(GameManager.Instance.GetDragonEquipmentUpgradeCostData(inventory.GetForgedTime(), isWeapon).SuccessRate * 100 + 0.001f);
				_successNumber.Text = successValue.ToString () + "%";
			}
		} else {
			
			ItemData itemData = InventoryController.Instance.SelectItemInventory.ItemData;
			ElementConstructionData elementData = CraftManager.GetElementConstructionData(itemData._nameId);
			
			int successValue = (int)(elementData._successRate * 100 + 0.001f);
			_successNumber.Text = successValue.ToString () + "%";
		}
	}
	

	/// <summary>
	/// Closes any pending upgrade-fail tutorial step before it leaves the screen.
	/// </summary>
	private void BackToInventory() {
		FinishTutorialUpgradeFail ();
		HomeUIController.Instance.DoGoToInventory();
		SoundManager.Instance.PlaySoundEffect("ui_button_back");
	}
	
	
	public HandControl handCtrl;
	
	/// <summary>
	/// Besides returning the result, this updates the lack texts and _elementToBuy. Holding 2 of 5
	/// shows a red "2/5" and sets _elementToBuy to 3. Elements return true without counting. Any
	/// other type returns false.
	/// </summary>
	private bool ElementIsEnough() {
		// get the element 
		int playerHasNum = 0;
		
		playerHasNum = GameManager.Instance.PlayerProfile.PlayerInventory.GetElementCount(_elementLevel);
		
		if (_upgradeItemType == ItemData.ItemType.Weapon||_upgradeItemType == ItemData.ItemType.Armor) {
			_elementLackCountText.Text = playerHasNum.ToString() + "/" + _elementCost.ToString();
			if (playerHasNum >= _elementCost) {
				_elementLackDescText.Hide(true);
				_elementLackCountText.Color = Color.green;
				_elementToBuy = 0;
			} else {
				_elementLackDescText.Hide(false);
				string lackString = LanguageTextManager.GetString("IDS_UPGRADE_ELEMENT_PROMPT");
				_elementLackDescText.Text = string.Format(lackString, (_elementCost - playerHasNum).ToString());
				_elementLackDescText.Color = Color.red;
				_elementLackCountText.Color = Color.red;
				_elementToBuy = _elementCost - playerHasNum;
			}
			return playerHasNum >= _elementCost;
		} else if (_upgradeItemType == ItemData.ItemType.Element) {
			_elementLackDescText.Hide(true);
			_elementLackCountText.Text = string.Empty;
			_elementCountText.Color = Color.green;
			_elementToBuy = 0;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Applies the same promotion scaling that the soft-currency charge uses, so the check and the
	/// charge compare the same amount.
	/// </summary>
	private bool MoneyIsEnough() {
		int currentMoney = GameManager.Instance.PlayerProfile.CurrentSoftCurrency;
		int needMoney = _cost;
		PromotionData pd = PromotionManager.Instance.getPromotionData ("Upgrade_equipment_discount_sc");
		if (pd.isInTime ()) {
			needMoney = pd.scaleInt(needMoney);
		}
		if (currentMoney >= needMoney) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Runs at most once: it exits the tutorial step and flips the flags so that later calls do
	/// nothing.
	/// </summary>
	public void FinishTutorialUpgradeFail()
	{	
		if(TutorialManager.Instance.IsTutorialUpgradeFail && !TutorialManager.Instance.IsTutorialUpgradeFailFinish)
		{
			TutorialManager.Instance.ExitTutorialUI("upgradeFail_20");
			TutorialManager.Instance.IsTutorialUpgradeFailFinish = true;
			TutorialManager.Instance.IsTutorialUpgradeFail = false;
		}
	
	}
	
	/// <summary>
	/// When elements are short, this shows the buy button priced at per-element price × shortfall
	/// (for example 20 × 3 = 60), disables both upgrade buttons and points the hand at the buy
	/// button. When elements are enough, it hides the buy controls and wires and enables both
	/// upgrade buttons. The tutorial UI then disables the hard-currency button again.
	/// </summary>
	private void ReCheckStates() {
		if (!ElementIsEnough()) {			
				
			_buyMoreElementButton.Hide(false);
			_buyMoreElementButtonText.Hide(false);
			_buyMoreElementButton.controlIsEnabled = true;
			_buyMoreElementButton.scriptWithMethodToInvoke = this;
			_buyMoreElementButton.methodToInvoke = "BuyElement";
			_buyMoreElementButtonText.Text = LanguageTextManager.GetString("IDS_BUTTON_BUY");		
			_elementHcCostText.Hide(false);
			int hcPrice = 0;
            hcPrice=GameManager.Instance.GetElementHcPrice(_elementLevel);
			int costHc = hcPrice * _elementToBuy;
			_elementHcCostText.Text = "#" + costHc.ToString();
			
			
			handCtrl.SelectedBtn=_buyMoreElementButton.GetComponent<ButtonLink>();			
			_upgradeButton.controlIsEnabled = false;
			_upgradeHcButton.controlIsEnabled = false;
			
			_upgradeHcButton.scriptWithMethodToInvoke = this;
			_upgradeHcButton.methodToInvoke = "UpgradeWithHc";
		} else {
			_buyMoreElementButton.Hide(true);
			_buyMoreElementButtonText.Hide(true);
			_buyMoreElementButton.controlIsEnabled = false;
			_elementHcCostText.Hide(true);
			_upgradeButton.controlIsEnabled = true;
			_upgradeButton.scriptWithMethodToInvoke = this;
			_upgradeButton.methodToInvoke = "UpgradeWithSc";
			_upgradeHcButton.controlIsEnabled = true;
			_upgradeHcButton.scriptWithMethodToInvoke = this;
			_upgradeHcButton.methodToInvoke = "UpgradeWithHc";
			
			handCtrl.SelectedBtn=_upgradeHcButton.GetComponent<ButtonLink>();
			
			if(TutorialManager.Instance.IsTutorialUI)
			{
				_upgradeHcButton.controlIsEnabled = false;
			}
		}
		
	}
	
	/// <summary>
	/// If the inventory selection changed since setup, this returns before hiding anything or
	/// charging.
	/// </summary>
	public void Upgrade() {
		HomeUIController.Instance.isShowingEquipmentUpgrade = false;
		//if user's inventory has change on this time
		//do nothing
		if(_upgradeItemInventory != InventoryController.Instance.SelectItemInventory)
		{
			
			return;
		}
		HideItems(true);
		StartCoroutine(StartUpgradeProcess());
	}
	
	/// <summary>
	/// Resolves the outcome only after the animation finishes. Item types other than these three
	/// only play the animation.
	/// </summary>
	public IEnumerator StartUpgradeProcess() {
		
		
		
		yield return StartCoroutine(StartUpgradeAnimation());
		
		
		if (_upgradeItemType == ItemData.ItemType.Weapon || _upgradeItemType == ItemData.ItemType.Armor) {
			UpgradeWeaponOrArmor();
		}else if (_upgradeItemType == ItemData.ItemType.Element) {
			UpgradeElement();
		}
	}
		
	/// <summary>
	/// Rolls the element's success rate unless the upgrade is forced. It then charges one currency
	/// and consumes the input elements. On success it adds one element of the target's level; on
	/// failure it shows the dust icon on the result screen.
	/// </summary>
	private void UpgradeElement() {
			ItemData itemData = InventoryController.Instance.SelectItemInventory.ItemData;
			ElementConstructionData elementData = CraftManager.GetElementConstructionData(itemData._nameId);
		
			string targetElementId = elementData._targetElementId;
			ElementData targetEleData =(ElementData) GameManager.Instance.ItemDatabase[targetElementId];
			int requireLevel = itemData._level;
			
			bool upgradeSucceeded = false;
			
			// _forceSuccess used for hc 
			if (_forceSuccess || RollUtility.IsHit(elementData._successRate)) {		
				upgradeSucceeded = true;
			} 
		
			//if user's inventory has change on this time
			//this operation is invalid and this item will not be destroy
			if(_upgradeItemInventory != InventoryController.Instance.SelectItemInventory)
				upgradeSucceeded = false;
			
			// The forced path charges the stored hard-currency price. The other path debits soft
			// currency both through the wallet helper and in the profile.
			if (_forceSuccess) {
 				GWalletHelper.SubtractCurrency(_addSuccessRateHcToCost, "DEBIT_IN_APP_PURCHASE", itemData._nameId + "Upgrade");
				PluginManager.Instance.trackUpgradeItem(true, true, false, _addSuccessRateHcToCost, itemData._nameId, requireLevel, _upgradeItemType);
			} else {
				GWalletHelper.SubtractSoftCurrency(_cost, "DEBIT_SC", "EW2_" + itemData._nameId + "Upgrade");
				GameManager.Instance.PlayerProfile.AddSoftCurrency(-_cost);
				PluginManager.Instance.trackScConsume("Upgrade", _cost);
				PluginManager.Instance.trackUpgradeItem(upgradeSucceeded, false, false, _cost, itemData._nameId, requireLevel, _upgradeItemType);
			}
			
			
			// Elements are consumed whether the upgrade succeeded or failed.
			GameManager.Instance.PlayerProfile.PlayerInventory.ChangeElementCount(_elementLevel, -_elementCost);
			
			InventoryController.Instance.RefreshCountInfo();
			StoreUIController.Instance.RefreshOwnCount();
		
			GameObject newElementPrefab = null;
			if (upgradeSucceeded) {
				// If a successful target has no picture prefab, null is passed to the result
				// screen.
				if (null != targetEleData.PicPrefab) {
					newElementPrefab = Instantiate(targetEleData.PicPrefab) as GameObject;
				}
			} else {
				newElementPrefab = Instantiate(_dustIconPrefab) as GameObject;
			}
		
			
			if (upgradeSucceeded) {
				GameManager.Instance.PlayerProfile.PlayerInventory.ChangeElementCount(targetEleData._level, 1);
			}
		
			EquipmentUpgradeSuccessUIController.Instance.SetupItem(_upgradeItemType, itemData._displayName, 
																	0, 0, string.Empty, string.Empty, 
																	newElementPrefab, null, false, upgradeSucceeded);
		
			HomeUIController.Instance.GoToEquipmentUpgradeSuccess();
	}
	
	/// <summary>
	/// Rolls the upgrade, changes the item's attributes in place on success, charges, consumes
	/// elements and opens the result screen. On stage builds with the max-equip cheat enabled, the
	/// attempt is forced to succeed and the method returns after changing the attributes, without
	/// charging.
	/// </summary>
	private void UpgradeWeaponOrArmor() {
		
		if (AppManager._isStageBuild && CheatManager._EquipMaxValueEnabled)
		{
			_forceSuccess = true;
		}
		
		ItemData selectedItemData = InventoryController.Instance.SelectItemInventory.ItemData;
		EquipAttList equipAttributes = InventoryController.Instance.SelectItemInventory.EquipAttList;
		
		ItemInfo itemInfo = InventoryController.Instance.SelectItemInventory.ItemInfo;
		ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(itemInfo);
		
		EquipAttributes forgeEffect = null;
		
		bool isWeapon = false;
		bool isDragonEquip = false;
		switch (ItemData.GetItemType(selectedItemData)) {
			case ItemData.ItemType.Weapon:
				WeaponData weaponData = (WeaponData)selectedItemData;
				// The new-attribute candidate is generated on every attempt, but it is only read
				// on success.
				forgeEffect = CraftManager.GenerateWeaponCraft(selectedItemData._level, null, weaponData._isDragon);
				isDragonEquip = weaponData._isDragon;
				isWeapon = true;
			break;
			case ItemData.ItemType.Armor:
				ArmorData armorData = (ArmorData)selectedItemData;
				forgeEffect = CraftManager.GenerateArmorUpgradeCraft(selectedItemData._level, armorData._isDragon);
				isDragonEquip = armorData._isDragon;
				
			break;
			default:
			break;
		}
		
		
		
		bool upgradeSucceeded = false;
		// _forceSuccess used for hc 
		if (_forceSuccess) {
			upgradeSucceeded = true;
		} else {	
			float successRate = 0;
			// Uses the same tables as SetupSuccessDetail, so the displayed percentage matches the
			// rate rolled here.
			if (!_isDragonEquipment) {
				successRate = CraftManager.GetForgeCost (inventory.GetForgedTime () + 1, isWeapon)._successRate;
			} else {
				DragonEquipmentUpgradeCostData forgeCost = GameManager.Instance.GetDragonEquipmentUpgradeCostData(inventory.GetForgedTime(), isWeapon);
				successRate = forgeCost.SuccessRate;
			}
			upgradeSucceeded = RollUtility.IsHit (successRate);
		}

		
		//if user's inventory has change on this time
		//this operation is invalid and this item will not be destroy
		if(_upgradeItemInventory != InventoryController.Instance.SelectItemInventory)
			upgradeSucceeded = false;
		
		// The tutorial UI always succeeds, regardless of the roll or the selection check.
		if( TutorialManager.Instance.IsTutorialUI ){
			upgradeSucceeded = true;
		}

		string extraGotStr = string.Empty;
		
		// Captured before the attributes change so that the result screen can compare the old and
		// new scores.
		int curForgedTimes = inventory.GetForgedTime();
		int oldScore = inventory.GetScore();
		
		
		if (upgradeSucceeded) {
			float forgeEffect1 = CraftManager.GetForgeEffect(inventory.GetForgedTime() + 1, isWeapon, _isDragonEquipment);
			
			float forgeExtraAttack = CraftManager.GetForgeExtraAttack(
				inventory.GetForgedTime() + 1,isWeapon, _isDragonEquipment);

			
			// Applies the previewed increment: 100 with an effect of 0.1 becomes 110, and then 115
			// after an extra attack of 5.
			equipAttributes._equipAttributes[0].HitValues += equipAttributes._equipAttributes[0].HitValues * forgeEffect1;
			equipAttributes._equipAttributes[0].HitValues += forgeExtraAttack;
		
			bool hasNewAttribute = CraftManager.GetForgeHasNewAttribute(
					inventory.GetForgedTime() + 1, 
					isWeapon,_isDragonEquipment);
			
			float addValue = 0;
			if (hasNewAttribute) {
				
				addValue = forgeEffect.HitValues;
				
			}
			
			// AddParam runs on every success; when the forge grants no new attribute it is passed
			// 0.
			equipAttributes.AddParam(forgeEffect.HitParames.ToString(), addValue,false);

			if (hasNewAttribute) {
				string attStr = LanguageTextManager.GetString(CraftManager._attStr);
				extraGotStr = string.Format(attStr,forgeEffect.HitValues.ToString());
			}
		}
		
		// Cheat path: only the count displays are refreshed. There is no charge, no element use
		// and no result screen.
		if (AppManager._isStageBuild && CheatManager._EquipMaxValueEnabled && _forceSuccess)
		{
			InventoryController.Instance.RefreshCountInfo();
			StoreUIController.Instance.RefreshOwnCount();
			return;
		}
		
		// The hard-currency charge is scaled by the promotion when it is active, matching
		// IsHcEnough.
		if (_forceSuccess) {
			PromotionData pd = PromotionManager.Instance.getPromotionData("Upgrade_equipment_discount_hc");
			int forceCost = _addSuccessRateHcToCost;
			if(pd.isInTime())
			{
				forceCost = pd.scaleInt(forceCost);
			}
			
			GWalletHelper.SubtractCurrency(forceCost, "DEBIT_IN_APP_PURCHASE", selectedItemData._nameId);
			
			PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_UPGRADE, selectedItemData._nameId, PluginManager.HcConsumeType2.upgradeEquipment, forceCost, curForgedTimes);
			
			PluginManager.Instance.trackUpgradeItem(true, true, isDragonEquip, forceCost, selectedItemData._nameId, curForgedTimes, _upgradeItemType);
			
		} else {

			PromotionData pd = PromotionManager.Instance.getPromotionData("Upgrade_equipment_discount_sc");
			int forceCost = _cost;
			if(pd.isInTime())
			{
				forceCost = pd.scaleInt(forceCost);
			}

			GWalletHelper.SubtractSoftCurrency(forceCost, "DEBIT_SC", "EW2_" + selectedItemData._nameId);
			GameManager.Instance.PlayerProfile.AddSoftCurrency(-forceCost);
			PluginManager.Instance.trackUpgradeItem(upgradeSucceeded, false, isDragonEquip, forceCost, selectedItemData._nameId, curForgedTimes, _upgradeItemType);
			PluginManager.Instance.trackScConsume("Upgrade", forceCost);
		}
		
		// Elements are consumed on both success and failure.
		GameManager.Instance.PlayerProfile.PlayerInventory.ChangeElementCount(_elementLevel, -_elementCost);
		InventoryController.Instance.RefreshCountInfo();
		StoreUIController.Instance.RefreshOwnCount();
		
		// A successful weapon upgrade makes the player refresh their equipment.
		if (isWeapon && upgradeSucceeded) {
			PlayerSimple.Instance.UpdateEquips();
		}
		
		// The popup is anchored at the button that was used and shows the stored price as a
		// negative amount.
		if (_forceSuccess) {
			PopupManager.Instance.ShowHcScPopup(-_addSuccessRateHcToCost,0,_upgradeHcButton.transform.position);
		}
		else
		{
			PopupManager.Instance.ShowHcScPopup(0,-_cost,_upgradeButton.transform.position);
		}
		
		int newScore = inventory.GetScore();

		string equipmentUpgradeStr = StringUtils.GetEquipmentForgeStr(selectedItemData._level, equipAttributes);
		
		if (!isWeapon) {
			equipmentUpgradeStr = StringUtils.GetArmorAttributeStr (selectedItemData._level, equipAttributes);
		}
		
		GameObject newItemPrefab = null;     
		if (null != selectedItemData.PicPrefab) {
			newItemPrefab = Instantiate(selectedItemData.PicPrefab) as GameObject;
		}
		GameObject newItemMask = null;     
		if (null != selectedItemData.MaskPrefab) {
			newItemMask = Instantiate(selectedItemData.MaskPrefab) as GameObject;
			newItemMask.GetComponent<PackedSprite>().Color = selectedItemData._maskColor;
		}
		
		EquipmentUpgradeSuccessUIController.Instance.SetupItem(_upgradeItemType, selectedItemData._displayName, 
																newScore, oldScore, equipmentUpgradeStr, extraGotStr, 
																newItemPrefab, newItemMask, isWeapon, upgradeSucceeded);
		
		HomeUIController.Instance.GoToEquipmentUpgradeSuccess();
		
		if (upgradeSucceeded) {
			
			
			//Flurry
			int eaNum = 0;
			// For analytics, counts the attributes that are not marked IsNature.
			foreach (EquipAttributes equipAtt in equipAttributes._equipAttributes) {
				if (!equipAtt.IsNature) {
					eaNum++;
				}
			}
			int stageIndex = GameManager.Instance.PlayerProfile.CurrentLevel;
			if (ItemData.ItemType.Weapon == _upgradeItemType) {
				FlurryManager.Instance.SendEvent_WeaponUpgradeSuccess(stageIndex, eaNum, selectedItemData._nameId);
				GameManager.Instance.PlayerProfile.UpgradeWeaponTimes ++;
			}
		}
	}
	
	/// <summary>
	/// Holds for _panelAnimationTime plus _flashEffectTime in total before the caller resolves the
	/// upgrade.
	/// </summary>
	IEnumerator StartUpgradeAnimation() {
		_itemPanel.BringIn();
		_elementPanel.BringIn();
		
		yield return new WaitForSeconds(_panelAnimationTime);
		_flashEffect.Play();
		yield return new WaitForSeconds(_flashEffectTime);
	}
	
	/// <summary>
	/// Hard-currency path. It drops the tap while input is blocked, hides the buy-element controls
	/// and forces success before starting the upgrade. The button sound plays in both branches.
	/// </summary>
	public void UpgradeWithHc() {
		if(_blockInput)
		{
			return;
		}
		StartCoroutine(BlockInput());
		FinishTutorialUpgradeFail();

		if (IsHcEnough()) {
			_buyMoreElementButton.Hide(true);
			_buyMoreElementButtonText.Hide(true);
			_buyMoreElementButton.controlIsEnabled = false;
			_elementHcCostText.Hide(true);
			_forceSuccess = true;
			SoundManager.Instance.PlaySoundEffect("ui_upgrade_flow");
			Upgrade();
		} else {
			ShowHcNotEnough();
		}
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
	}
	
	/// <summary>
	/// Clears _forceSuccess so that a previous hard-currency attempt does not make this one free of
	/// the roll. The tutorial step exits after the upgrade coroutine has started.
	/// </summary>
	public void UpgradeWithSc() {
		if(_blockInput)
		{
			return;
		}
		StartCoroutine(BlockInput());
		FinishTutorialUpgradeFail();
		
		if (MoneyIsEnough()) {
			SoundManager.Instance.PlaySoundEffect("ui_upgrade_flow");
			_forceSuccess = false;
			Upgrade();

			if(TutorialManager.Instance.IsTutorialUI){
				TutorialManager.Instance.ExitTutorialUI("show_upgrade_70");
			}

		} else {
			ShowScNotEnough();
		}
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
	}
	
	/// <summary>
	/// Compares the current hard currency with the guaranteed-upgrade price, scaled by the
	/// promotion when it is active.
	/// </summary>
	private bool IsHcEnough() {
		bool isEnough = false;
		
		int currentHc = GameManager.Instance.PlayerProfile.CurrentHardCurrency;
		int needHc = _addSuccessRateHcToCost;
		PromotionData pd = PromotionManager.Instance.getPromotionData ("Upgrade_equipment_discount_hc");
		if (pd.isInTime ()) {
			needHc = pd.scaleInt(needHc);
		}
		if (currentHc >= needHc) {
			isEnough = true;
		}
		
		return isEnough;
	}
	/// <summary>
	/// Closes any open popup first so that only the not-enough notice is shown.
	/// </summary>
	public void ShowHcNotEnough()
	{
		PopupManager.Instance.Close();
		PopupManager.Instance.ShowHcNotEnough();
	}
	public void ShowScNotEnough()
	{
		PopupManager.Instance.Close();
		PopupManager.Instance.ShowScNotEnough();
	}
	
	/// <summary>
	/// Buys exactly the current shortfall: 3 missing elements at 20 each costs 60. On success it
	/// adds the elements and reruns ReCheckStates, which now finds enough elements and enables the
	/// upgrade buttons. costHc is computed before that rerun resets _elementToBuy.
	/// </summary>
	public void BuyElement() {
		FinishTutorialUpgradeFail();
		
		int currentHc = GameManager.Instance.PlayerProfile.CurrentHardCurrency;
		int hcPrice = 0;
		hcPrice=GameManager.Instance.GetElementHcPrice(_elementLevel);
						
		int costHc = hcPrice * _elementToBuy;		
		
		if (currentHc >= costHc) {
			GWalletHelper.SubtractCurrency(costHc, "DEBIT_IN_APP_PURCHASE", "Buy Element");
			GameManager.Instance.PlayerProfile.PlayerInventory.ChangeElementCount(_elementLevel, _elementToBuy);
			
			
			ReCheckStates();	
			PopupManager.Instance.ShowHcScPopup(-costHc,0,_buyMoreElementButton.transform.position);
			
			string elementItemId = GameManager.Instance.GetElementData (_elementLevel)._nameId;	
			PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_UPGRADE, elementItemId
												, PluginManager.HcConsumeType2.elementInUpgrade, costHc);
		} else {
			PopupManager.Instance.Close();
			PopupManager.Instance.ShowHcNotEnough();
		}
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
	}
}
