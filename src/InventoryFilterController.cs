/*
 * Builds and runs a pop-up panel of nine inventory filter buttons. Start creates the buttons from
 * a prefab, lays them out, points each one at a named method on InventoryController, and chains
 * their ButtonLinks for pad navigation before hiding the panel. Tapping the filter button toggles
 * the panel. Showing it first enables or disables each button from InventoryController's filter
 * array; hiding it gives pad control back to the inventory's hand control if this panel held it.
 */
using UnityEngine;

public class InventoryFilterController : MonoBehaviour {

	public UIPanelBase _filterPanel;
	public UIButton[] _filterButtons;
	public HandControl handCtrl;
	public UIButton _filterButton;
	public Transform _originPos;
	public GameObject _filterButtonPrefab;
	
	private bool _isFilterShowing;
	public bool IsFilterShowing
	{ get { return _isFilterShowing; } }


	private static InventoryFilterController _instance = null;
	public static InventoryFilterController Instance
	{
		get
		{
			// Unity's overloaded bool test also catches an instance that has been destroyed, so
			// the scene is searched again in that case.
			if(_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(InventoryFilterController)) as InventoryFilterController;
			}

			return _instance;
		}
	}

	void OnDestroy() {
		// Clearing the cache makes the next Instance call search the scene again.
		_instance = null;
	}

	void Start () {
		_filterButton.scriptWithMethodToInvoke = this;
		_filterButton.methodToInvoke = "FilterButtonTaped";

		// The count of nine must match the nine cases in SetupButton, because both arrays are
		// sized from it.
		int btnNum = 9;
		_filterButtons = new UIButton[btnNum];
		handCtrl._allBtns = new ButtonLink[btnNum];

		// 버튼 만들기
		for( int i=0; i<btnNum; i++ )
		{
			GameObject obj = Instantiate( _filterButtonPrefab ) as GameObject;
			UIButton button = obj.GetComponent<UIButton>();
			ButtonLink buttonLink = obj.GetComponent<ButtonLink>();
			handCtrl._allBtns[i] = buttonLink;

			if( button )
			{
				float buttonWidth = button.width;
				float buttonHeigth = button.height;

				obj.transform.parent = _filterPanel.transform;
				// Buttons fill in blocks of six along one axis; for example i=7 gives col 1 and
				// row 1, so it sits one button width across and one height down.
				int col = i / 6;
				int row = i % 6;
				obj.transform.localPosition = new Vector3( (0 + col*buttonWidth) ,( (-1)*buttonHeigth*row ) , -1f );

				SetupButton( i , button);
				
				_filterButtons[i] = button;
			}
		}

		// 버튼 링크 맺기
		{
			handCtrl.DefaultBtn = handCtrl._allBtns[0];
			// 핸드 컨트롤 오너 연결 - 패드 제어
			handCtrl.SetBtnLinksOwner();

			// The links form an open vertical chain: the first has only a down link, the last only
			// an up link, and there is no wrap-around.
			handCtrl._allBtns[0]._down = handCtrl._allBtns[1];
			handCtrl._allBtns[handCtrl._allBtns.Length-1]._up = handCtrl._allBtns[handCtrl._allBtns.Length-2];	
			
			for( int i=1 ; i<handCtrl._allBtns.Length-1 ; i++ )
			{
				handCtrl._allBtns[i]._up = handCtrl._allBtns[i-1];	
				handCtrl._allBtns[i]._down = handCtrl._allBtns[i+1];
				
			}
		}


		HideFilter();
	}

	void Update () {
	
	}

	public void RefreshButtons()
	{
		int[] inventoryFilter = InventoryController.Instance.InventoryFilter;
		int size = inventoryFilter.Length;
		// Entries of -1 disable the matching button. The loop runs over the filter array's length,
		// so that array must not be longer than the button array.
		for( int i=0; i<size; i++)
		{
			if( inventoryFilter[i] == -1 )
			{
				_filterButtons[i].controlIsEnabled = false;
			}
			else
			{
				_filterButtons[i].controlIsEnabled = true;
			}
		}
	}

	void SetupButton(int index, UIButton button)
	{
		// Each button calls its method by name on InventoryController; an index outside 0–8 leaves
		// the method name empty.
		button.scriptWithMethodToInvoke = InventoryController.Instance;
		FilterItemController filterItemController = button.gameObject.GetComponent<FilterItemController>();
		string methodToIvoke = string.Empty;


		switch(index)
		{
		case 0:
			filterItemController.SetText("IDS_FILTER_SINGLE");
			methodToIvoke = "JumpToSingleWeapon";
			break;

		case 1: // weapon
			filterItemController.SetText("IDS_FILTER_HEAVY");
			methodToIvoke = "JumpToDoubleWeapon";
			break;

		case 2: // armor
			filterItemController.SetText("IDS_FILTER_HELM");
			methodToIvoke = "JumpToHead";
			break;

		case 3:
			filterItemController.SetText("IDS_FILTER_SHOULDER");
			methodToIvoke = "JumpToShoulder";
			break;

		case 4:
			filterItemController.SetText("IDS_FILTER_CHEST");
			methodToIvoke = "JumpToBreast";
			break;

		case 5:
			filterItemController.SetText("IDS_FILTER_ARMS");
			methodToIvoke = "JumpToArm";
			break;

		case 6:
			filterItemController.SetText("IDS_FILTER_LEGS");
			methodToIvoke = "JumpToLeg";
			break;

		case 7:
			filterItemController.SetText("IDS_FILTER_ELEMENT");
			methodToIvoke = "JumpToElement";
			break;

		case 8:
			filterItemController.SetText("IDS_FILTER_POTIONS");
			methodToIvoke = "JumpToDrug";
			break;

		default:
			break;
		}

		button.methodToInvoke = methodToIvoke;
	}

	public void FilterButtonTaped()
	{
		// The tap is ignored while the TapJoy view is open or tutorial UI is active, and the sound
		// plays only when the toggle goes ahead.
		if(PluginManager.Instance.IsTapJoyOpen())
		{
			return;
		}

		// 튜토리얼 중에는 누를 수 없음.
		if( TutorialManager.Instance.IsTutorialUI ) {
			return;
		} 

		SoundManager.Instance.PlaySoundEffect("ui_button_normal03");

		if(_isFilterShowing)
		{
			HideFilter();
		}
		else
		{
			ShowFilter();
		}
	}

	public void ShowFilter()
	{
		// Buttons are refreshed before the panel slides in, so their enabled states are already
		// correct when it appears.
		RefreshButtons();

		_isFilterShowing = true;
		_filterPanel.BringIn();
	}

	public void HideFilter()
	{
		_isFilterShowing = false;
		
		// Pad control is handed back only when this panel's hand control currently owns it.
		if (IGMPadCtrlManager.Instance.CurPadCtrl == handCtrl)
			IGMPadCtrlManager.Instance.CurPadCtrl = InventoryController.Instance.handCtrl;

		_filterPanel.Dismiss();
	}
}
