/*
 * Shows the items gathered into the player's temporary inventory as a horizontal scroll list of
 * icon cells. Start records the bag's shown position, then parks it off by flipping its z; MoveIn
 * and MoveOut switch between the two positions, and IsShowing reads z to tell which one is active.
 * Show rebuilds the list on each call, layering background, icon, weapon mask and an arrow or
 * count inside each cell, then centres the row when it is narrower than the screen. A full-screen
 * transparent button closes the bag, except after the mission finish has been invoked.
 */
using UnityEngine;

public class CombatBag : MonoBehaviour {
	public GameObject _box;
	public GameObject _resurgePanel;
	
	public GameObject _bgColor1;
	public GameObject _bgColor2;
	public GameObject _bgColor3;

	public GameObject _arrowUp;
	public GameObject _arrowDown;
	public GameObject _textNumber;

	public UIScrollList _scollList;

	public SpriteText _context;
	public UIButton _fullScreenButton;
	
	private float _panelW;
	
	private Vector3 _oldPos;
	
	void Start(){
		_oldPos = transform.position;
		_scollList.viewableArea.x = Screen.width;
		_scollList.SetupCameraAndSizes();
		
		// The button covers the screen with a transparent colour, so a tap anywhere calls CloseBag
		// by name.
		_fullScreenButton.scriptWithMethodToInvoke = this;
		_fullScreenButton.methodToInvoke = "CloseBag";
		_fullScreenButton.Color = new Color(0, 0, 0, 0);
		_context.Text = LanguageTextManager.GetString("IDS_TUTORIAL_YOU_HAVE_GOT");
		MoveOut();
	}
	
	public void CloseBag(){
		// Once the mission finish is invoked the bag stays open, matching Show, which hides the
		// close button in that state.
		if (!CombatController.Instance.MissionFinishInvoded)
		{
			MoveOut();
		}
	}
	
	/// <summary>
	/// Rarity 3 maps to _bgColor1, 2 to _bgColor2, and any other value, including the 1 passed for
	/// other items, to _bgColor3.
	/// </summary>
	public GameObject GetBgColorPrefab(int rareColor){
		if (rareColor == 3){
			return _bgColor1;
		}
		else if (rareColor == 2) {
			return _bgColor2;
		}
		else {
			return _bgColor3;
		}
	}
	
	public void Show(){
		if (CombatController.Instance.MissionFinishInvoded){
			_fullScreenButton.gameObject.SetActive(false);
		}
		else {
			_fullScreenButton.gameObject.SetActive(true);
		}
		MoveIn();
		_scollList.ClearList(true);
		float panelSumW = 0;
		// Temporary copies of the panel and box prefabs are made only to read their sizes, then
		// destroyed.
		GameObject temp = Instantiate(_resurgePanel) as GameObject;
		_panelW = temp.GetComponent<UIListItem>().width;
		GameObject temp1 = Instantiate(_box) as GameObject;
		PackedSprite box_sprite = temp1.GetComponent<PackedSprite>();
		float box_w = box_sprite.width;
		float box_h = box_sprite.height;
		Destroy(temp);
		Destroy(temp1);
		
		GameManager.Instance.PlayerProfile.TempInventory.SortByScore();
		if (GameManager.Instance != null)
		{
			foreach (ItemInventory itemInv in GameManager.Instance.PlayerProfile.TempInventory.Inventory)
			{
				GameObject icon = itemInv.ItemData.PicPrefab;
				if (icon != null) {
					GameObject cell = Instantiate(_resurgePanel) as GameObject;
					// Only items with a pic prefab add width, so panelSumW matches the cells
					// actually added.
					panelSumW += _panelW;
					Transform iconTransform = cell.transform.FindChild("Icon");
					GameObject obj = Instantiate(icon) as GameObject;
					obj.transform.parent = iconTransform;
					// Local z sets the layering inside a cell: background 0, icon -1, weapon mask
					// -2, arrow or count -3.
					obj.transform.localPosition = new Vector3(0, 0, -1);
					obj.transform.localRotation = Quaternion.identity;
					PackedSprite sprite = obj.GetComponent<PackedSprite>();
					sprite.SetSize(box_w, box_h);
		
					ItemData.ItemType itemType = ItemData.GetItemType(itemInv.ItemData);
					if (itemType == ItemData.ItemType.Armor){
						ArmorData armor = (ArmorData)itemInv.ItemData;
						GameObject bgColor = Instantiate(GetBgColorPrefab(armor._rareColor)) as GameObject;
						bgColor.transform.parent = iconTransform;
						bgColor.transform.localPosition = new Vector3(0, 0, 0);
						bgColor.transform.localRotation = Quaternion.identity;
					}
					else if (itemType == ItemData.ItemType.Weapon){
						WeaponData weapon = (WeaponData)itemInv.ItemData;
						GameObject bgColor = Instantiate(GetBgColorPrefab(weapon._rareColor)) as GameObject;
						bgColor.transform.parent = iconTransform;
						bgColor.transform.localPosition = new Vector3(0, 0, 0);
						bgColor.transform.localRotation = Quaternion.identity;
						
						GameObject mask = Instantiate(itemInv.ItemData.MaskPrefab) as GameObject;
						mask.transform.parent = iconTransform;
						mask.transform.localPosition = new Vector3(0, 0, -2);
					
						mask.GetComponent<PackedSprite>().Color = itemInv.ItemData._maskColor;
						mask.GetComponent<PackedSprite>().SetSize(box_w, box_h);
					}
					else {
						GameObject bgColor = Instantiate(GetBgColorPrefab(1)) as GameObject;
						bgColor.transform.parent = iconTransform;
						bgColor.transform.localPosition = new Vector3(0, 0, 0);
						bgColor.transform.localRotation = Quaternion.identity;
					}
					
					if (itemType == ItemData.ItemType.Weapon || itemType == ItemData.ItemType.Armor){
						ItemInfo itemInfo =
							GameManager.Instance.PlayerProfile.GetEquippedItemInfo(itemInv.ItemData._class);
						// The arrow compares against the equipped item of the same class; arrowUp
						// only when the new score is strictly higher, so equal scores show
						// arrowDown.
						ItemInventory item_inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(itemInfo);
						int old_item_score = item_inventory.GetScore();
						
						int new_item_score = itemInv.GetScore();
						GameObject arrow = null;
						if (new_item_score > old_item_score){
							arrow = _arrowUp;
						}
						else {
							arrow = _arrowDown;
						}
						GameObject arrowObj = Instantiate(arrow) as GameObject;
						arrowObj.transform.parent = iconTransform;
						arrowObj.transform.localPosition = new Vector3(35, -35, -3);
						arrowObj.transform.localRotation = Quaternion.identity;
					}
					else {
						GameObject number = Instantiate(_textNumber) as GameObject;
						number.transform.parent = iconTransform;
						number.transform.localPosition = new Vector3(35, -35, -3);
						number.transform.localRotation = Quaternion.identity;
						SpriteText textNumber = number.GetComponent<SpriteText>();
						// Non-equipment items show their stack size, for example "x3".
						textNumber.Text = "x" + itemInv.Amount.ToString();
					}
					
					_scollList.AddItem(cell);
				}
				else {
					Debug.LogError("PicPrefab is null:" + itemInv.ItemData._nameId);
				}
			}
		}
		
		// The width is screen aspect times 640; at 1024x768 it is 853.3, so three 200-wide panels
		// (600) give pos.x = (853.3 - 600) / 2 = 126.7.
		float viewable_width =1f * Screen.width / Screen.height * 640;
		
		if (panelSumW < viewable_width){
			Vector3 pos = _scollList.gameObject.transform.localPosition;
			pos.x = (viewable_width - panelSumW)/2;
			_scollList.gameObject.transform.localPosition = pos;
		}
		else {
			Vector3 pos = _scollList.gameObject.transform.localPosition;
			pos.x = 0;
			_scollList.gameObject.transform.localPosition = pos;
		}
	}
	
	public bool IsShowing(){
		// Positive z counts as shown, so the check separates the two states only when the recorded
		// z is positive; a z of 0 reads as hidden both ways.
		if (transform.position.z > 0){
			return true;
		}
		return false;
	}
	
	public void MoveOut(){
		// Mirrors the recorded z and zeroes x and y, so MoveIn restores the exact start position.
		transform.position =
		new Vector3(0, 0, -_oldPos.z);
	}
	
	public void MoveIn(){
		transform.position = _oldPos;
	}
}
