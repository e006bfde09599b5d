/*
 * A store list row for a box item. fillData looks up the item from the first entry's id and asks
 * MBoxManager for its store type and attribute list. It then hides all optional widgets, rebuilds
 * the icon and name, and shows the widgets for that type. The detail button opens
 * ItemDetailController with those cached values, and selection swaps between the normal and
 * highlighted backgrounds.
 */
using UnityEngine;

public class MBoxItemController : MonoBehaviour {
	
	public SpriteBase 	_attIcon;
	public SpriteBase 	_defIcon;
	public SpriteText 	_name;
	public SpriteText	_amount;
	public SpriteText	_attribute;
	public SpriteText	_maxScore;
	public SpriteText	_basicScore;
	public Transform	_iconAnchor;
	public UIButton		_detialButton;
	public SpriteBase	_bg;
	public SpriteBase	_selectBg;
	
	private StoreData				_data;
	private EW_STORE_ITEM_TYPE		_type;
	private ItemData				_itemData;
	private EquipAttList			_attrList;
	
	/// <summary>
	/// Name colours for equipment, indexed by rarity minus one, so rarity must be 1 to 4.
	/// </summary>
	public static Color[] _rareColors = new Color[]{
		new Color(255f / 255f, 255f / 255f, 255f / 255f),
		new Color(41f / 255f, 131f / 255f, 240f / 255f),
		new Color(255f / 255f, 136f / 255f, 42f / 255f),
		new Color(146f / 255f, 49f / 255f, 255f / 255f),
	};
	public static Color _itemNameDefaultColor = new Color(255f / 255f, 255f / 255f, 255f / 255f);

	private void hideAll()
	{
		_attIcon.Hide(true);
		_defIcon.Hide(true);
		_amount.Hide(true);
		_attribute.Hide(true);
		_maxScore.Hide(true);
		_detialButton.Hide(true);
		// Clearing the target disables ShowDetail until setupEquipment wires it again.
		_detialButton.scriptWithMethodToInvoke = null;
		_basicScore.Hide(true);
	}
	
	void Start () 
	{
		_detialButton.scriptWithMethodToInvoke = this;
		_detialButton.methodToInvoke = "ShowDetail";
		
		_detialButton.controlIsEnabled = true;
		
		setNotSelect();
	}
	
	void OnDestroy ()
	{
		_data = null;
		_itemData = null;
		_attrList = null;
	}
	
	public void setSelect(StoreData data)
	{
		// Matches by reference. A different entry leaves this row unchanged, and it never clears
		// the highlight; setNotSelect does that.
		if (data == _data)
		{
			_bg.Hide(true);
			_selectBg.Hide(false);
		}
	}
	
	public void disableButton(bool isDisable)
	{
		_detialButton.controlIsEnabled = !isDisable;
		_detialButton.collider.enabled = !isDisable;
	}
	
	public void setNotSelect()
	{
		_bg.Hide(false);
		_selectBg.Hide(true);
	}
	
	void Update () {
	
	}
	
	private void ShowDetail()
	{
		ItemDetailController.Instance.ShowDetail(_data, _itemData, _attrList, MBoxManager.Instance.GetStoreItemScore(_attrList,_itemData), ItemDetailController.ItemDetailMode.MODE_MBOX,false);
	}
	
	public void fillData(StoreData data)
	{
		//fill data
		_data = data;
		// Only the first item in the entry decides the icon, type and attributes.
		_itemData = GameManager.Instance.ItemDatabase[_data.Items[0].ItemID];
		_type = MBoxManager.Instance.GetStoreItemType(_data, _itemData);
		
		_attrList = MBoxManager.Instance.GetAttList(_itemData, _type);
		
		// Hiding first resets widgets left over from a previous fill before the type-specific
		// setup reveals its own. Armor, weapon, drug, bank and element types are handled, and any
		// other type shows only icon and name.
		hideAll();
		setupCommon();
		if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR || _type == EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON)
		{
			setupEquipment();
		}	
		else if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_DRUG)
		{
			setupDrug();
		}
		else if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_BANK)
		{
			setupIAP();
		}
		else if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_ELEMENT)
		{
			setupElement();
		}
	
	}
	
	private void setupCommon()
	{
		//clear obj
		Transform transform = _iconAnchor.Find("icon");
		if (null != transform)
		{
			transform.parent = null;
			GameObject.Destroy(transform.gameObject);
		}
		
		transform = _iconAnchor.Find("mask");
		if (null != transform)
		{
			transform.parent = null;
			GameObject.Destroy(transform.gameObject);
		}
		
		GameObject go = Instantiate(_data.StoreIcon) as GameObject;
		go.name = "icon";
		go.transform.parent = _iconAnchor;
		go.transform.localPosition = new Vector3(0, 0, -1);
		go.transform.localScale = new Vector3(1, 1, 1);
		
		_name.Text = LanguageTextManager.GetString(_data._displayName);
		_name.Color = _itemNameDefaultColor;
	}
	
	private void setupEquipment()
	{
		// The mask sits at z -1.1 against the icon's -1 and is tinted with the item's mask colour.
		GameObject go = Instantiate(_itemData.MaskPrefab) as GameObject;
		go.name = "mask";
		go.transform.parent = _iconAnchor;
		go.transform.localPosition = new Vector3(0, 0, -1.1f);
		go.transform.localScale = new Vector3(1, 1, 1);
		
		PackedSprite maskPacket = go.GetComponent<PackedSprite>();
		
		maskPacket.Color = _itemData._maskColor;
		
		_maxScore.Hide(false);
		_basicScore.Hide(false);
		_detialButton	.Hide(false);
		_attribute.Hide(false);
		// Armor shows the defence icon and weapons the attack icon; both colour the name by
		// rarity.
		if (_type == EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR)
		{
			_defIcon.Hide(false);
			ArmorData data = (ArmorData)_itemData;
			_name.Color = _rareColors[data._rareColor-1];
		}
		else
		{
			_attIcon.Hide(false);
			WeaponData data = (WeaponData)_itemData;
			_name.Color = _rareColors[data._rareColor-1];
		}
		_attribute.Text = StringUtils.GetEquipmentForgeStr(_itemData, _attrList);
		_basicScore.Text = MBoxManager.Instance.GetStoreItemScore(_attrList,_itemData).ToString();
		
		_detialButton.scriptWithMethodToInvoke = this;
		_detialButton.methodToInvoke = "ShowDetail";
		
		// Shows the localised max label followed by the item's maximum value from CraftManager.
		_maxScore.Text = LanguageTextManager.GetString("IDS_MAX")+" "+CraftManager.GetStoreItemMaxValue(_itemData);
	}
	
	private void setupDrug()
	{
		_amount.Hide(false);
		_amount.Text = "x" + _data.Items[0].Count;
	}
	
	private void setupElement()
	{
		_amount.Hide(false);
		_amount.Text = "x" + _data.Items[0].Count;
		
	}
	
	private void setupIAP()
	{
		_amount.Hide(false);
		// The gem price takes priority, and coins are shown only when the gem cost is zero or
		// less; each uses a localised format string.
		if (_data._iapCost._hcCount > 0)
			_amount.Text = string.Format(LanguageTextManager.GetString("IDS_NAME_GEMS"), _data._iapCost._hcCount);
		else
			_amount.Text = string.Format(LanguageTextManager.GetString("IDS_NAME_COINS"), _data._iapCost._scCount);
		
		
	}
	
	public void freeData()
	{
		
	}
}
