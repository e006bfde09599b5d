/*
 * Drives gamepad navigation for one UI panel: it keeps a set of ButtonLink controls, tracks which
 * one is selected, and moves that selection by following each button's neighbour links when a
 * direction is pressed. Awake collects child buttons and an optional scroll list and makes this
 * controller their owner. Start then binds the face and trigger buttons to their inputs and icons.
 * Controllers are chained through previous, next and parent references, and
 * IGMPadCtrlManager.CurPadCtrl marks the active one; OnSelected and OnUnselected switch highlights
 * and icons as focus moves. ClickBtn sends a pressed gamepad button either to the selected button
 * or to a dedicated binding.
 */
using UnityEngine;

public class HandControl : MonoBehaviour
{
    /// <summary>
    /// Fixed bindings for each gamepad input. Start tags every non-null one with its matching
    /// GCBTNINPUT value and refreshes its icon, and ClickBtn invokes them directly.
    /// </summary>
    public ButtonLink _Gamepad_A;
    public ButtonLink _Gamepad_B;
    public ButtonLink _Gamepad_X;
    public ButtonLink _Gamepad_Y;
    public ButtonLink _Gamepad_LT;
    public ButtonLink _Gamepad_RT;
    public ButtonLink _Gamepad_PAUSE;

	/// <summary>
	/// Setting a new default clears the old default's highlight and also makes the new button the
	/// selected one, so the default and the selection start out equal.
	/// </summary>
	public ButtonLink DefaultBtn {
		get {return _defaultBtn; }
		set {
			if(_defaultBtn != null){				
				_defaultBtn.Selected = false;
			}
			_defaultBtn = value;
			SelectedBtn = _defaultBtn;
		}
	}
    /// <summary>
    /// Awake copies this into _selectedBtn without changing any Selected flag; the highlight only
    /// appears later, through OnSelected or the SelectedBtn setter.
    /// </summary>
    public ButtonLink _defaultBtn;
    public ButtonLink _selectedBtn;
	
	/// <summary>
	/// At most one button of this controller stays highlighted: the old button's Selected flag is
	/// cleared before the new one's is set. Assigning null only clears the highlight.
	/// </summary>
	public ButtonLink SelectedBtn {
		get { return _selectedBtn; }
		set {
			if(_selectedBtn != null){				
				_selectedBtn.Selected = false;
			}
			_selectedBtn = value;
			if(_selectedBtn != null){				
				_selectedBtn.Selected = true;
			}
		}
	}
    /// <summary>
    /// When set, Awake subscribes OnSelectedTab to the tab's gamepad click, so clicking the tab
    /// moves focus to this controller.
    /// </summary>
    public UIPanelTab _tab;
    public HandControl _prevHandCtrl;
    public HandControl _nextHandCtrl;
    /// <summary>
    /// Pressing B moves focus to this controller and may also invoke _parentBtn (see ClickBtn).
    /// </summary>
    public HandControl _parentHandCtrl;
    public ButtonLink _parentBtn;

    /// <summary>
    /// If this is left empty, Awake fills it with every ButtonLink found under this object.
    /// </summary>
    public ButtonLink[] _allBtns;
    /// <summary>
    /// Buttons that live inside the scroll list. These are not collected automatically, but they
    /// receive the same owner and icon updates.
    /// </summary>
    public ButtonLink[] _listBtns;

    public GameObject _tabGamepadIconObj;

    public UIPageScrollList _list;

    /// <summary>
    /// Exit targets for when the selection is a list item and the input runs across the list: left
    /// and right for a vertical list, up and down for a horizontal one.
    /// </summary>
    public ButtonLink _listBtnLeft;
    public ButtonLink _listBtnRight;
    public ButtonLink _listBtnUp;
    public ButtonLink _listBtnDown;

    private enum DIR
    {
        UP, DOWN, LEFT, RIGHT
    }
	
	/// <summary>
	/// The navigation methods set this to true just before they move the selection onto the list's
	/// current link. Nothing in this class resets it; callers clear it through DontScroll.
	/// </summary>
	private bool _dontScroll;
	public bool DontScroll{
		get { return _dontScroll; }
		set { _dontScroll = value; }
	}

    public void Awake()
    {
		
        // This is a direct field write, so no button is highlighted yet.
        _selectedBtn = _defaultBtn;
        if (_allBtns == null || _allBtns.Length == 0)
        {
            // GetComponentsInChildren without arguments skips inactive objects, so buttons on
            // disabled children are left out unless they are listed by hand.
            _allBtns = GetComponentsInChildren<ButtonLink>();
        }
        // This runs after the fill so that buttons found automatically also get this controller as
        // their owner.
        SetBtnLinksOwner();


        if (_tabGamepadIconObj != null)
        {
            // The tab icon stays hidden until SetTabIcon or SetIcon shows it.
            _tabGamepadIconObj.SetActive(false);
        }
        if (_list == null)
        {
            UIPageScrollList list = GetComponentInChildren<UIPageScrollList>();
            if (list != null)
                _list = list;
        }
        if (_list != null)
        {
            // Gives the list a reference back to this controller.
            _list._handCtrl = this;
        }
        if (_tab != null)
        {
            _tab.OnClickedWhenGamepad += OnSelectedTab;
        }

    }
	/// <summary>
	/// Runs each button's Awake again on demand. It relies on _allBtns having been filled by this
	/// controller's Awake.
	/// </summary>
	public void ButtonLinkAwake(){
        foreach (ButtonLink btn in _allBtns)
        {
            btn.Awake();
        }	
	}

    void Start()
    {
        // This runs in Start rather than Awake, so the bindings are applied after the Awake pass.
        SetBtnIcon();
    }
    public void SetBtnLinksOwner()
    {
        if (_allBtns != null)
        {
            foreach (ButtonLink btn in _allBtns)
            {
                btn._ownerHandCtrl = this;
            }
        }
        if (_listBtns != null)
        {
            foreach (ButtonLink btn in _listBtns)
            {
                btn._ownerHandCtrl = this;
            }
        }
    }
    /// <summary>
    /// Passing false hides every icon regardless of gamepad state. Passing true lets each button,
    /// and the tab, decide from the gamepad state.
    /// </summary>
    public void SetIcon(bool active)
    {
        foreach (ButtonLink btn in _allBtns)
        {
            btn.SetIcon(active);
        }
        foreach (ButtonLink btn in _listBtns)
        {
            btn.SetIcon(active);
        }
        SetTabIcon(active);
    }
    /// <summary>
    /// Shows the tab icon only while GamePadManager reports a gamepad enabled.
    /// </summary>
    public void SetTabIcon()
    {
        if (_tabGamepadIconObj != null)
        {
            if (GamePadManager.Instance.GamePadEnabled)
                _tabGamepadIconObj.SetActive(true);
            else
                _tabGamepadIconObj.SetActive(false);
        }
    }
    /// <summary>
    /// The icon is shown only when both the caller's flag and the gamepad state allow it.
    /// </summary>
    public void SetTabIcon(bool active)
    {
        if (_tabGamepadIconObj != null)
        {
            if (active && GamePadManager.Instance.GamePadEnabled)
                _tabGamepadIconObj.SetActive(true);
            else
                _tabGamepadIconObj.SetActive(false);
        }
    }
    /// <summary>
    /// Same as SetIcon(bool), but each button uses its own default rule.
    /// </summary>
    public void SetIcon()
    {
        foreach (ButtonLink btn in _allBtns)
        {
            btn.SetIcon();
        }
        foreach (ButtonLink btn in _listBtns)
        {
            btn.SetIcon();
        }
        SetTabIcon();
    }
    public void SetBtnIcon()
    {
        if (_Gamepad_A != null)
        {
            _Gamepad_A.gamepadBtn = GCBTNINPUT.A;
            _Gamepad_A.SetBtnIcon();
        }
        if (_Gamepad_B != null)
        {
            _Gamepad_B.gamepadBtn = GCBTNINPUT.B;
            _Gamepad_B.SetBtnIcon();
        }
        if (_Gamepad_X != null)
        {
            _Gamepad_X.gamepadBtn = GCBTNINPUT.X;
            _Gamepad_X.SetBtnIcon();
        }
        if (_Gamepad_Y != null)
        {
            _Gamepad_Y.gamepadBtn = GCBTNINPUT.Y;
            _Gamepad_Y.SetBtnIcon();
        }
        if (_Gamepad_LT != null)
        {
            _Gamepad_LT.gamepadBtn = GCBTNINPUT.LT;
            _Gamepad_LT.SetBtnIcon();
        }
        if (_Gamepad_RT != null)
        {
            _Gamepad_RT.gamepadBtn = GCBTNINPUT.RT;
            _Gamepad_RT.SetBtnIcon();
        }
        if (_Gamepad_PAUSE != null)
        {
            _Gamepad_PAUSE.gamepadBtn = GCBTNINPUT.PAUSE;
            _Gamepad_PAUSE.SetBtnIcon();
        }
    }

    /// <summary>
    /// Moves the selection left or right. A list item in a vertical list leaves the list through
    /// _listBtnLeft or _listBtnRight. Any other button either jumps into the list or walks up to
    /// three neighbours to find one that can be selected. If nothing qualifies, the selection stays
    /// where it is.
    /// </summary>
    public void ChangeBtnH(bool leftward)
    {
        if (_selectedBtn == null)
            return;
        // All navigation is frozen while both tutorial flags are set.
        if (TutorialManager.Instance.IsTutorialUI && TutorialManager.Instance.IsTutorialSkill)
            return;
        if (_list != null && _selectedBtn.IsItem && _list.orientation == UIScrollList.ORIENTATION.VERTICAL)
        {
            // Input is ignored while the list auto-scrolls, so the selection cannot move
            // mid-scroll.
            if (_list.AutoScrolling)
                return;
            if (leftward)
            {
                if (_listBtnLeft != null)
                {
                    if (_listBtnLeft.CanBeSelected)
                        SelectedBtn = _listBtnLeft;
                    else if (_listBtnLeft._left.CanBeSelected)
                        SelectedBtn = _listBtnLeft._left;
                }
            }
            else
            {
                if (_listBtnRight != null)
                {
                    if (_listBtnRight.CanBeSelected)
                        SelectedBtn = _listBtnRight;
                    else if (_listBtnRight._right.CanBeSelected)
                        SelectedBtn = _listBtnRight._right;
                }

            }


        }
        else
        {
            if (_list != null && _list._curLink != null)
            {
                // Because && binds tighter than ||, this reads as (leftward && _leftToItem) ||
                // (!leftward && _rightToItem).
                if (leftward && _selectedBtn._leftToItem || (!leftward && _selectedBtn._rightToItem))
                {
                    if (_list.AutoScrolling)
                        return;
					// The flag is set before the selection changes, so code that reacts to the new
					// selection can already see it.
					_dontScroll = true;
					SelectedBtn = _list._curLink;   
					return;
                }
            }
            // Example: the buttons to the left run B, then C, then D. If B cannot be selected but
            // C can, btn becomes C. If none of the three can, btn stays null.
            ButtonLink btn = null;
            if (leftward)
            {
                if (_selectedBtn._left != null)
                {
                    if (_selectedBtn._left.CanBeSelected)
                        btn = _selectedBtn._left;
                    else if (_selectedBtn._left._left != null)
                    {
                        if(_selectedBtn._left._left.CanBeSelected)
                            btn = _selectedBtn._left._left;
                        else if (_selectedBtn._left._left._left != null && _selectedBtn._left._left._left.CanBeSelected)
                            btn = _selectedBtn._left._left._left;
                    }
                }
            }
            else
            {
                if (_selectedBtn._right != null)
                {
                    if (_selectedBtn._right.CanBeSelected)
                        btn = _selectedBtn._right;
                    else if (_selectedBtn._right._right != null)
                    {
                        if (_selectedBtn._right._right.CanBeSelected)
                            btn = _selectedBtn._right._right;
                        else if (_selectedBtn._right._right._right != null && _selectedBtn._right._right._right.CanBeSelected)
                            btn = _selectedBtn._right._right._right;
                    }
                }
            }
            if (btn == null)
            {
                if (_list != null && _list._curLink != null)
                {
                    // If no neighbour qualified, the move still enters the list when the adjacent
                    // button is flagged to lead into an item.
                    if (leftward && _selectedBtn._left != null && _selectedBtn._left._leftToItem || !leftward && _selectedBtn._right != null && _selectedBtn._right._rightToItem)
                    {
                        if (!_list.AutoScrolling)
                        {
							_dontScroll = true;
							btn = _list._curLink; 
                        }
                    }
                }
            }
            if (btn != null)
            {
				SelectedBtn = btn;
                // Landing on a skill upgrade item also fires its click, so moving onto it
                // activates it.
                if (SelectedBtn.gameObject.name.Contains("SkillUpgradeItem"))
                    SelectedBtn.OnClicked();

			}
        }
    }
    /// <summary>
    /// Vertical counterpart of ChangeBtnH, with extra rules for the home-screen mbox buttons.
    /// </summary>
    public void ChangeBtnV(bool upward)
    {
        if (_selectedBtn == null)
            return;
        if (TutorialManager.Instance.IsTutorialUI && TutorialManager.Instance.IsTutorialSkill)
            return;
        // In the HOME state, a MBoxUIController on this object blocks vertical moves while its
        // free button is inactive or its open buttons are hidden.
        if(GameManager.Instance.CurrentState == GameManager.State.HOME){
            MBoxUIController MBox = GetComponent<MBoxUIController>();
            if(MBox != null)
            {
                if(!MBox._freeBtn.gameObject.activeSelf || MBox._openBtn.IsHidden() || MBox._openAllBtn.IsHidden())
                    return;
            }
        }
        if (_list != null && _selectedBtn.IsItem && _list.orientation == UIScrollList.ORIENTATION.HORIZONTAL)
        {
            if (_list.AutoScrolling)
                return;
            if (upward)
            {
                if (_listBtnUp != null)
                {
                    if (_listBtnUp.CanBeSelected)
                        SelectedBtn = _listBtnUp;
                    else if (_listBtnUp._up.CanBeSelected)
                        SelectedBtn = _listBtnUp._up;
                }
            }
            else
            {
                if (_listBtnDown != null)
                {
                    // Going down prefers the selected item's own _down, then that button's right
                    // neighbour, and only then _listBtnDown and the button below it. This branch
                    // is only reached when _listBtnDown is set.
                    if (_selectedBtn._down && _selectedBtn._down.CanBeSelected)
                        SelectedBtn = _selectedBtn._down;
                    else if (_selectedBtn._down && _selectedBtn._down._right && _selectedBtn._down._right.CanBeSelected)
                        SelectedBtn = _selectedBtn._down._right;
                    else if (_listBtnDown.CanBeSelected)
                        SelectedBtn = _listBtnDown;
                    else if (_listBtnDown._down.CanBeSelected)
                        SelectedBtn = _listBtnDown._down;
                }

            }


        }
        else
        {
            if (_list != null && _list._curLink != null)
            {
                 // An mboxButton also enters the list when the button above it and both of that
                 // button's sides cannot be selected.
                 if (upward && _selectedBtn._upToItem || (!upward && _selectedBtn._downToItem) || 
                    (upward && _selectedBtn.gameObject.name == "mboxButton" && !_selectedBtn._up.CanBeSelected && !_selectedBtn._up._right.CanBeSelected && !_selectedBtn._up._left.CanBeSelected)
                    )
                {
                    if (_list.AutoScrolling)
                        return;
					_dontScroll = true;
					SelectedBtn = _list._curLink;  
                    return;
                }
            }
            ButtonLink btn = null;
            if (upward)
            {
                if (_selectedBtn._up != null)
                {
                    // When the button above an mboxButton cannot be selected, its left and then
                    // its right neighbour are tried before walking further up.
                    if (!_selectedBtn._up.CanBeSelected && _selectedBtn.gameObject.name == "mboxButton")
                    {
                        if (_selectedBtn._up._left && _selectedBtn._up._left.CanBeSelected)
                            btn = _selectedBtn._up._left;
                        else if (_selectedBtn._up._right && _selectedBtn._up._right.CanBeSelected)
                            btn = _selectedBtn._up._right;
                    }
                    if (btn == null)
                    {
                        if (_selectedBtn._up.CanBeSelected)
                            btn = _selectedBtn._up;
                        else if (_selectedBtn._up._up != null)
                        {
                            if (_selectedBtn._up._up.CanBeSelected)
                                btn = _selectedBtn._up._up;
                            else if (_selectedBtn._up._up._up != null && _selectedBtn._up._up._up.CanBeSelected)
                                btn = _selectedBtn._up._up._up;
                        }
                    }
                }
            }
            else
            {
                if (_selectedBtn._down != null)
                {
                    if (_selectedBtn._down.CanBeSelected)
                        btn = _selectedBtn._down;
                    else if (_selectedBtn._down._down != null)
                    {
                        if(_selectedBtn._down._down.CanBeSelected)
                            btn = _selectedBtn._down._down;
                        else if (_selectedBtn._down._down._down != null && _selectedBtn._down._down._down.CanBeSelected)
                            btn = _selectedBtn._down._down._down;
                    }
                }
            }
            if (btn == null)
            {
                if (_list != null && _list._curLink != null)
                {
                    // Mirrors the horizontal fallback: an adjacent button flagged to lead into an
                    // item sends the selection to the list's current link.
                    if (upward && _selectedBtn._up != null && _selectedBtn._up._upToItem ||
                        !upward && _selectedBtn._down != null && _selectedBtn._down._downToItem)
                    {
                        if (!_list.AutoScrolling)
                        {
							_dontScroll = true;
							btn = _list._curLink; 
                        }
                    }
                }
            }
            if (btn != null)
            {
                SelectedBtn = btn;
                if (SelectedBtn.gameObject.name.Contains("SkillUpgradeItem"))
                    SelectedBtn.OnClicked();
            }
        }
    }
	
	/// <summary>
	/// Clicks the selected button only when it reports that it can be clicked.
	/// </summary>
	public void ClickBtn(){
		if(_selectedBtn != null && _selectedBtn.CanBeClicked){
			_selectedBtn.OnClicked();				
		}
	}
	
    /// <summary>
    /// Sends a gamepad button to either the selected button or a dedicated binding, depending on
    /// the input and on which controller this is.
    /// </summary>
    public void ClickBtn(GCBTNINPUT btn)
    {
        if (btn == GCBTNINPUT.A)
        {
            // On the mbox and skill upgrade controllers, and on the controllers chained after the
            // skill one, A runs the A binding instead of clicking the selection. The second
            // controller after the skill one does this only when its A binding is clickable.
            if (this == MBoxUIController.Instance.handCtrl || this == SkillUpgradeController.Instance.handCtrl ||this == SkillUpgradeController.Instance.handCtrl._nextHandCtrl
                || (this == SkillUpgradeController.Instance.handCtrl._nextHandCtrl._nextHandCtrl && _Gamepad_A != null && _Gamepad_A.CanBeClicked))
            {
                // During the skill tutorial, A clicks the selected button instead.
                if (!TutorialManager.Instance.IsTutorialSkill)
                    _Gamepad_A.InvokeMethod();
                else
                    ClickBtn();
            }
            else
            {
                ClickBtn();
            }
        }
        else if (btn == GCBTNINPUT.B)
        {
            if (_parentHandCtrl != null)
            {
                // Pressing B returns focus to the parent controller first.
                IGMPadCtrlManager.Instance.CurPadCtrl = _parentHandCtrl;
                //inventory
                InventoryFilterController i = transform.parent.GetComponent<InventoryFilterController>();
                StoreCategoryController sc = transform.parent.GetComponent<StoreCategoryController>();

                // The parent button is not invoked when this object's transform parent carries an
                // inventory filter or store category controller.
                if (i == null && sc == null)
                {
                    _parentBtn.InvokeMethod();
                }
            }
            else if (_Gamepad_B != null && _Gamepad_B.CanBeClicked)
            {
                _Gamepad_B.InvokeMethod();
            }
        }
        else if (btn == GCBTNINPUT.X)
        {
            if (_Gamepad_X != null && _Gamepad_X.CanBeClicked)
            {
                _Gamepad_X.InvokeMethod();
            }
        }
        else if (btn == GCBTNINPUT.Y)
        {
            // This is true when the active controller is one of three shop or rank controllers.
            bool pvpShopBuyCredit = (IGMPadCtrlManager.Instance.CurPadCtrl == PromotionIAPController.Instance.handCtrl._prevHandCtrl ||
                                     IGMPadCtrlManager.Instance.CurPadCtrl == PvPRankController.Instance.handCtrl ||
                                     IGMPadCtrlManager.Instance.CurPadCtrl == PvPRankController.Instance.handCtrl._prevHandCtrl);
            // The condition reduces to pvpShopBuyCredit || IsItem.
            if (_selectedBtn != null && (pvpShopBuyCredit || (!pvpShopBuyCredit && _selectedBtn.IsItem)))
            {
                if (_selectedBtn._detailBtn != null && !_selectedBtn._detailBtn.IsHidden() && _selectedBtn._detailBtn.controlIsEnabled)
                    _selectedBtn._detailBtn.scriptWithMethodToInvoke.Invoke(_selectedBtn._detailBtn.methodToInvoke, 0f);
                else if (_Gamepad_Y != null && _Gamepad_Y.CanBeClicked)
                    _Gamepad_Y.InvokeMethod();
            }
            else
            {
                if (_Gamepad_Y != null && _Gamepad_Y.CanBeClicked)
                    _Gamepad_Y.InvokeMethod();
            }
        }
        else if (btn == GCBTNINPUT.LT)
        {
            if (_Gamepad_LT != null && _Gamepad_LT.CanBeClicked)
            {
                _Gamepad_LT.InvokeMethod();
            }
            else
            {
                // With no clickable LT binding, LT changes tab backward and RT changes tab
                // forward.
                IGMPadCtrlManager.Instance.ChangeTab(false);
            }
        }
        else if (btn == GCBTNINPUT.RT)
        {
            if (_Gamepad_RT != null && _Gamepad_RT.CanBeClicked)
            {
                _Gamepad_RT.InvokeMethod();
            }
            else
            {
                IGMPadCtrlManager.Instance.ChangeTab(true);
            }
        }
        else if (btn == GCBTNINPUT.PAUSE)
        {
            if (_Gamepad_PAUSE != null && _Gamepad_PAUSE.CanBeClicked)
            {
                _Gamepad_PAUSE.InvokeMethod();
            }
        }
    }
    
    /// <summary>
    /// Gives this controller focus. Icons follow whether pad control is enabled, and the remembered
    /// selection gets its highlight back, or the default button is selected if nothing was
    /// remembered.
    /// </summary>
    public void OnSelected()
    {
        OnSelectedTab();
        SetIcon(IGMPadCtrlManager.Instance.PadCtrlEnabled);
        if (_selectedBtn != null)
        {
            _selectedBtn.Selected = IGMPadCtrlManager.Instance.PadCtrlEnabled;
        }
        else if (_defaultBtn != null)
        {
            SelectedBtn = _defaultBtn;
        }
    }
    public void OnSelectedTab()
    {        
        if (_tab != null && !_tab.IsHidden() && _tab.controlIsEnabled)
        {
            // The tab is switched on and then activated, either through its named method or, if
            // none is set, through a simulated tap sent to its input delegate.
            _tab.Value = true;
            if (_tab.methodToInvoke != string.Empty)
            {
                _tab.scriptWithMethodToInvoke.Invoke(_tab.methodToInvoke, 0f);
            }
            else if (_tab.InputDelegate != null)
            {
                POINTER_INFO touch = new POINTER_INFO();
                touch.evt = POINTER_INFO.INPUT_EVENT.TAP;
                touch.targetObj = _tab;
                _tab.InputDelegate(ref touch);
            }
        }
        
        // This makes this controller the manager's active one and skips the assignment when it
        // already is.
        if (IGMPadCtrlManager.Instance.CurPadCtrl != this)
        {
            IGMPadCtrlManager.Instance.CurPadCtrl = this;
        }
    }
    /// <summary>
    /// Hides icons and the highlight but keeps _selectedBtn, so that a later OnSelected restores
    /// the same button.
    /// </summary>
    public void OnUnselected()
    {
        SetIcon(false);
        if (_selectedBtn != null)
            _selectedBtn.Selected = false;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
