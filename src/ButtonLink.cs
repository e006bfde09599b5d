/*
 * Gives a UI control the data gamepad navigation needs: links to other ButtonLink instances in
 * four directions, the button it drives, and hand controllers to enter or return to. Awake finds
 * the target button, hooks its gamepad click to OnClicked, marks list items, and caches the icon
 * children under gamepadIconObj, hiding them all. The Selected setter lets a pad controller move
 * focus here, which scrolls an owning list to this item and toggles the highlight. A gamepad click
 * runs InvokeMethod, which may move the current pad controller's selection here, fires the
 * button's named method or tap delegate, and may switch IGMPadCtrlManager's current controller to
 * the child or parent hand.
 */
using UnityEngine;

public class ButtonLink : MonoBehaviour
{
	//--------------------------------
	// Variable
	//--------------------------------
	// Link
	public ButtonLink	_left						= null;
	public ButtonLink	_right						= null;
	public ButtonLink	_up							= null;
	public ButtonLink	_down						= null;
	public bool			_leftToItem					= false;
	public bool			_rightToItem				= false;
	public bool			_upToItem					= false;
	public bool			_downToItem					= false;
	
	// Handle
	public HandControl	_childHandCtrl				= null;
	/// <summary>
	/// _ownerHandCtrl supplies the scroll list and the DontScroll flag read when this list item is
	/// selected; _childHandCtrl above is the controller InvokeMethod switches into.
	/// </summary>
	public HandControl	_ownerHandCtrl				= null;
	
	//tooltip visual
	public GCBTNINPUT	gamepadBtn					= GCBTNINPUT.NONE;
	/// <summary>
	/// Root of the icon children, found by the child name gamepadIconObj in Awake; gamepadBtn above
	/// picks which one of the seven icons SetBtnIcon shows, and NONE or any other value shows none.
	/// </summary>
	public GameObject	gamepadIconObj				= null;
	/// <summary>
	/// Highlight that RefreshUI shows while this link is selected under pad control.
	/// </summary>
	private GameObject	selectedEffectObj			= null;
	
	/// <summary>
	/// Icon children cached in Awake; they stay null when no child named gamepadIconObj exists.
	/// </summary>
	private GameObject	gamepadIconA				= null;
	private GameObject	gamepadIconB				= null;
	private GameObject	gamepadIconX				= null;
	private GameObject	gamepadIconY				= null;
	private GameObject	gamepadIconLT				= null;
	private GameObject	gamepadIconRT				= null;
	private GameObject	gamepadIconPAUSE			= null;
	
	// target
	public AutoSpriteControlBase		_button				= null;
	public UIButton		_detailBtn					= null;
	/// <summary>
	/// When false, InvokeMethod never moves the pad controller's selection onto this link.
	/// </summary>
	public	bool		autoSelect					= true;
	
	// this instance is an item in an item list.
	private	bool		_isItem				= false;
	
	// Attribute
	private bool		_selected			= false;
	
	// Visual
	public	float		_scale				= 1.2f;
	/// <summary>
	/// Offset added to the scroll list's CurIndex when this item is selected; -1 until assigned.
	/// </summary>
	public	int			itemIndex			= -1;
	
	//--------------------------------
	// Function
	//--------------------------------
	public bool IsItem
	{
		get
		{
			return( _isItem );
		}
	}
	
	/// <summary>
	/// Write-only; the flag is stored first so OnItemSelectedChange and RefreshUI read the new
	/// value, and setting false only clears the highlight.
	/// </summary>
	public bool Selected
	{
		set
		{
			_selected = value;
			OnItemSelectedChange();
			RefreshUI();
		}
	}
	
	/// <summary>
	/// A list item is always selectable; any other link needs a button that exists, is shown,
	/// enabled and active itself, while CanBeClicked below skips the active check.
	/// </summary>
	public bool CanBeSelected
	{
		get
		{
			return( ( _button != null && !_button.IsHidden() && _button.controlIsEnabled && _button.gameObject.activeSelf ) || _isItem );
		}
	}
	
	public bool CanBeClicked
	{
		get
		{
			return( ( _button != null && !_button.IsHidden() && _button.controlIsEnabled ) );
		}
	}
	
	public void Awake()
	{
		// Find target button
		if(_button == null)
		{
			// Without an inspector value, the first UIButton on this object or its children is
			// taken, then the first UIStateToggleBtn; InvokeMethod acts only on these two types.
			_button = gameObject.GetComponentInChildren<UIButton>();
			if(_button == null)
			{	// May be UIStateToggleBtn
				_button = gameObject.GetComponentInChildren<UIStateToggleBtn>();
			}
		}
		if(_button != null)
		{
			// Gamepad presses on the button call OnClicked, which runs InvokeMethod.
			_button.OnClickedWhenGamepad += OnClicked;
		}
		if( GetComponent<UIListItemContainer>() != null )
		{
			_isItem = true;
		}

		//tooltip visual
		if(transform.Find("gamepadIconObj") == null)
			return;
		
		// Every child named below must exist under gamepadIconObj, since Find returns null for a
		// missing name and reading gameObject from it throws.
		gamepadIconObj = transform.Find("gamepadIconObj").gameObject;
		selectedEffectObj	= gamepadIconObj.transform.Find("selectedEffectObj").gameObject;
		gamepadIconA	= gamepadIconObj.transform.Find("gamepadIconA").gameObject;
		gamepadIconB	= gamepadIconObj.transform.Find("gamepadIconB").gameObject;
		gamepadIconX	= gamepadIconObj.transform.Find("gamepadIconX").gameObject;
		gamepadIconY	= gamepadIconObj.transform.Find("gamepadIconY").gameObject;
		gamepadIconLT	= gamepadIconObj.transform.Find("gamepadIconLT").gameObject;
		gamepadIconRT	= gamepadIconObj.transform.Find("gamepadIconRT").gameObject;
		gamepadIconPAUSE	= gamepadIconObj.transform.Find("gamepadIconPAUSE").gameObject;
		
		// Icons and highlight start hidden; SetIcon and RefreshUI turn them on later.
		selectedEffectObj.SetActive(false);
		gamepadIconObj.SetActive(false);
		gamepadIconA.SetActive(false);
		gamepadIconB.SetActive(false);
		gamepadIconX.SetActive(false);
		gamepadIconY.SetActive(false);
		gamepadIconLT.SetActive(false);
		gamepadIconRT.SetActive(false);
		gamepadIconPAUSE.SetActive(false);
	}
	
	void Start()
	{
		if (gamepadIconObj == null)
		{
			return;
		}
	}
	
	void Update()
	{
		
	}
	
	/// <summary>
	/// With a gamepad enabled only the icon for gamepadBtn is switched on and the others keep their
	/// state; without one all seven are hidden, which needs the icon fields from Awake.
	/// </summary>
	public void SetGamepadIcon()
	{
		if(GamePadManager.Instance.GamePadEnabled)
		{
			SetBtnIcon();
		}else{
			gamepadIconA.SetActive(false);
			gamepadIconB.SetActive(false);
			gamepadIconX.SetActive(false);
			gamepadIconY.SetActive(false);
			gamepadIconLT.SetActive(false);
			gamepadIconRT.SetActive(false);
			gamepadIconPAUSE.SetActive(false);
		}
	}
	
	/// <summary>
	/// Like the parameterless form, but active=false hides all seven icons even with a gamepad
	/// enabled.
	/// </summary>
	public void SetGamepadIcon(bool active)
	{
		if(active && GamePadManager.Instance.GamePadEnabled)
		{
			SetBtnIcon();
		}else{
			gamepadIconA.SetActive(false);
			gamepadIconB.SetActive(false);
			gamepadIconX.SetActive(false);
			gamepadIconY.SetActive(false);
			gamepadIconLT.SetActive(false);
			gamepadIconRT.SetActive(false);
			gamepadIconPAUSE.SetActive(false);
		}
	}
	
	/// <summary>
	/// Shows the icon root when active and either split screen is on in combat or a gamepad is
	/// enabled, and hides it otherwise except in split-screen combat. Example: active=false, split
	/// screen on, state COMBAT: neither branch runs so the root keeps its state, yet
	/// SetGamepadIcon(false) still hides every icon.
	/// </summary>
	public void SetIcon(bool active)
	{
		if(gamepadIconObj != null)
		{
			if(	
				active && ((AirPlayManager.Instance.SplitScreenEnabled && GameManager.Instance.CurrentState == GameManager.State.COMBAT) 
				|| GamePadManager.Instance.GamePadEnabled)
			)
			{
				gamepadIconObj.SetActive(true);
			}
			else if(!AirPlayManager.Instance.SplitScreenEnabled || GameManager.Instance.CurrentState != GameManager.State.COMBAT)
			{
				gamepadIconObj.SetActive(false);
			}
			SetGamepadIcon(active);
		}
		else
		{
            Logger.log(LOG_TYPE.HandCtrl,"gamepadIconObj nullllllll " + gameObject.name);	
		}
	}
	
	/// <summary>
	/// Same rules as SetIcon(true), except a hidden or inactive button hides the root for non-items
	/// and skips the show step; the icon step runs in every case and _button must be set.
	/// </summary>
	public void SetIcon()
	{
		if(gamepadIconObj != null)
		{
			if(_button.IsHidden() || !_button.gameObject.activeSelf)
			{
				if(!_isItem)	//hack for story reader
				{
					gamepadIconObj.SetActive(false);
				}
			}
			else if( 
				(AirPlayManager.Instance.SplitScreenEnabled && GameManager.Instance.CurrentState == GameManager.State.COMBAT) 
				|| GamePadManager.Instance.GamePadEnabled
			)
			{
				gamepadIconObj.SetActive(true);
			}
			else if(!AirPlayManager.Instance.SplitScreenEnabled || GameManager.Instance.CurrentState != GameManager.State.COMBAT)
			{
				gamepadIconObj.SetActive(false);
			}
			SetGamepadIcon();
		}
	}
	
	/// <summary>
	/// Only switches one icon on, so an icon shown for an earlier gamepadBtn value stays visible
	/// until SetGamepadIcon hides all seven.
	/// </summary>
	public void SetBtnIcon()
	{
		if(gamepadIconObj == null) return;
		if(gamepadBtn == GCBTNINPUT.A)
		{
			gamepadIconA.SetActive(true);
		}
		else if(gamepadBtn == GCBTNINPUT.B)
		{
			gamepadIconB.SetActive(true);
		}
		else if(gamepadBtn == GCBTNINPUT.X)
		{
			gamepadIconX.SetActive(true);
		}
		else if(gamepadBtn == GCBTNINPUT.Y)
		{
			gamepadIconY.SetActive(true);
		}
		else if(gamepadBtn == GCBTNINPUT.LT)
		{
			gamepadIconLT.SetActive(true);
		}
		else if(gamepadBtn == GCBTNINPUT.RT)
		{
			gamepadIconRT.SetActive(true);
		}
		else if(gamepadBtn == GCBTNINPUT.PAUSE)
		{
			gamepadIconPAUSE.SetActive(true);
		}
		
	}
	
	/// <summary>
	/// Only list items react, and only on selection: the link becomes the list's current link and
	/// the list scrolls to CurIndex + itemIndex, e.g. CurIndex 10 and itemIndex 3 give 13. A set
	/// DontScroll suppresses that one scroll and is cleared.
	/// </summary>
	private void OnItemSelectedChange()
	{
		if( _isItem == false)
			return;
		UIPageScrollList	scrollList	= _ownerHandCtrl._list;
		if(scrollList == null)
		{
            Logger.log(LOG_TYPE.HandCtrl,"list nullllllllllllll " + _ownerHandCtrl.gameObject.name);	
			return;
		}
		if( _selected )
		{
			scrollList._curLink = this;
			
			if(_ownerHandCtrl.DontScroll == false)
			{	
				scrollList.ScrollToItemIndex( scrollList.CurIndex + itemIndex, 1.0f );
			}
			else
			{	
				_ownerHandCtrl.DontScroll = false;
			}
			
			//do images and details info on select
			ItemCardBoxController	itemCtrl = GetComponent<ItemCardBoxController>();
			// Invoke by name is scheduled rather than called directly, so OnTap runs after this
			// setter returns.
			if(itemCtrl != null)
			{
				itemCtrl.Invoke("OnTap", 0.0f);
			}
		}
	}
	
	/// <summary>
	/// The highlight is on only when selected and IGMPadCtrlManager reports pad control enabled;
	/// with no button, an inactive button object or a hidden ButtonBuyAndEquip it is left as it is.
	/// </summary>
	private void RefreshUI()	
	{
		if(_button == null) return;	// Bounding box
		if(!_button.gameObject.activeSelf) return; // Inactive ( include parent inactive )
		
		if(_button.gameObject.name == "ButtonBuyAndEquip" && _button.IsHidden())
		{
			return;
		}
		
		if( _selected && IGMPadCtrlManager.Instance.PadCtrlEnabled )
		{
			if(_button.gameObject.name == "TouchButton")
			{
				if(selectedEffectObj)
				selectedEffectObj.SetActive(true);
			}
			else if(selectedEffectObj)
			{
				selectedEffectObj.SetActive(true);
			}
		}
		else
		{
			if(_button.gameObject.name == "TouchButton")
			{
				if(selectedEffectObj)
				selectedEffectObj.SetActive(false);
			}
			else if(selectedEffectObj)
			{
				selectedEffectObj.SetActive(false);
			}
		}
	}
	
	public void OnClicked()
	{
		InvokeMethod();
	}
	
	/// <summary>
	/// Selection moves here only from a match in the current controller's _allBtns under the test
	/// below, or in its _listBtns, and only when autoSelect is set and this link is not already
	/// selected.
	/// </summary>
	public void InvokeMethod()
	{
		foreach( ButtonLink buttonLink in IGMPadCtrlManager.Instance.CurPadCtrl._allBtns )
		{
			// A match in _allBtns counts only when this link is the controller's _Gamepad_Y, is
			// not its _Gamepad_B, and the controller has no LevelSelectController.
			if( buttonLink == this && IGMPadCtrlManager.Instance.CurPadCtrl.SelectedBtn != this && autoSelect &&
				 ( IGMPadCtrlManager.Instance.CurPadCtrl._Gamepad_B != this && IGMPadCtrlManager.Instance.CurPadCtrl._Gamepad_Y == this && IGMPadCtrlManager.Instance.CurPadCtrl.GetComponent<LevelSelectController>() == null )
				)
			{
				IGMPadCtrlManager.Instance.CurPadCtrl.SelectedBtn = this;
			}
		}
		
		foreach( ButtonLink listBtn in IGMPadCtrlManager.Instance.CurPadCtrl._listBtns )
		{
			if( listBtn == this && IGMPadCtrlManager.Instance.CurPadCtrl.SelectedBtn != this && autoSelect )
			{
				IGMPadCtrlManager.Instance.CurPadCtrl.SelectedBtn = this;
			}
		}
		
		// A UIButton runs its named method on scriptWithMethodToInvoke; without a script it calls
		// InputDelegate with a built TAP pointer event aimed at itself.
		if(_button is UIButton)
		{
			UIButton uiButton = _button as UIButton;
			if(uiButton.scriptWithMethodToInvoke != null)
			{
				uiButton.scriptWithMethodToInvoke.Invoke(uiButton.methodToInvoke, 0.0f);
			}
			else if(uiButton.InputDelegate != null)
			{
				POINTER_INFO ptr = new POINTER_INFO();
				ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
				ptr.targetObj = uiButton;
				uiButton.InputDelegate(ref ptr);
			}

			//Handling special Filter Button
			if (gameObject.name == "FilterButton")
			{
				// Negation of IsFilterShowing from the filter or store controller on the child
				// hand's parent; it stays false with no child hand or neither controller.
				bool isFilterShowing = false;
				if(_childHandCtrl != null)
				{
					InventoryFilterController filterController = _childHandCtrl.transform.parent.GetComponent<InventoryFilterController>();
					StoreCategoryController storeController = _childHandCtrl.transform.parent.GetComponent<StoreCategoryController>();
					if(filterController != null)
					{
						isFilterShowing = !filterController.IsFilterShowing;
					}
					else if(storeController !=null)
					{
						isFilterShowing = !storeController.IsFilterShowing;
					}
				}
				// True enters the child hand; false returns to the current controller's parent and
				// runs InvokeMethod on that parent's _parentBtn.
				if(_childHandCtrl != null && isFilterShowing)
				{//entering child hand
					IGMPadCtrlManager.Instance.CurPadCtrl = _childHandCtrl;
				}
				else if(IGMPadCtrlManager.Instance.CurPadCtrl._parentHandCtrl != null && !isFilterShowing)
				{//back to parent hand
					IGMPadCtrlManager.Instance.CurPadCtrl = IGMPadCtrlManager.Instance.CurPadCtrl._parentHandCtrl;		//back to parent
					if(IGMPadCtrlManager.Instance.CurPadCtrl._parentBtn != null)
					{//close parent UI
						IGMPadCtrlManager.Instance.CurPadCtrl._parentBtn.InvokeMethod();		//skip link
					}
				}
			}
		}
		else if(_button is UIStateToggleBtn)
		{
			// Only the script path flips the toggle before calling; the delegate path leaves the
			// state to the delegate.
			UIStateToggleBtn toggleBtn = _button as UIStateToggleBtn;
			if(toggleBtn.scriptWithMethodToInvoke != null)
			{
				toggleBtn.ToggleState();
				toggleBtn.scriptWithMethodToInvoke.Invoke(toggleBtn.methodToInvoke, 0.0f);
			}
			else if(toggleBtn.InputDelegate != null)
			{
				POINTER_INFO ptr = new POINTER_INFO();
				ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
				ptr.targetObj = toggleBtn;
				toggleBtn.InputDelegate(ref ptr);
			}
			// StateNum 0 after the call enters the child hand and StateNum 1 returns to the
			// parent; other states leave the current controller unchanged.
			if(_childHandCtrl != null && toggleBtn.StateNum == 0)
			{//entering child hand
				IGMPadCtrlManager.Instance.CurPadCtrl = _childHandCtrl;
			}
			else if(IGMPadCtrlManager.Instance.CurPadCtrl._parentHandCtrl != null && toggleBtn.StateNum == 1)
			{//back to parent
				IGMPadCtrlManager.Instance.CurPadCtrl = IGMPadCtrlManager.Instance.CurPadCtrl._parentHandCtrl;		//back to parent
				if(IGMPadCtrlManager.Instance.CurPadCtrl._parentBtn != null)
				{//close parent UI
					IGMPadCtrlManager.Instance.CurPadCtrl._parentBtn.InvokeMethod();		//skip link
				}
			}
		}
	}
}
