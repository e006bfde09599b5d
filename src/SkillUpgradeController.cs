/*
 * Runs the skill upgrade screen: one tab per skill, three upgrade routes per skill, buy buttons
 * for a single upgrade or for every remaining one, and the skill tutorial steps. Each refresh
 * filters the serialized upgrade tables by the key "<skill>_<route>" and fills the item
 * controllers of each route with the matching rows. Selecting an item updates the description and
 * the soft- and hard-currency buttons, whose prices go through promotion helpers built in Awake. A
 * purchase writes the new level to the player profile, then coroutines play effects, advance the
 * selection and refresh everything. Input is held back in two ways: a five-frame flag that guards
 * taps, and a collider enabled while animations run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillUpgradeController : MonoBehaviour {
	
	// Public members
	//===================================================
	
	public PackedSprite _dashIcon;
	/// <summary>
	/// Defense and charge icons are hidden together with their tabs in CheckSkillState while those
	/// skills are not unlocked.
	/// </summary>
	public PackedSprite _defenseIcon;
	public PackedSprite _chargeIcon;
	
	public SpriteText _skillUpgradeTitle;
	
	/// <summary>
	/// Tab values are read in OnItemSelected to decide which hand guide in the handCtrl chain
	/// points at the selected item.
	/// </summary>
	public UIPanelTab _dashTab;
	public UIPanelTab _defenseTab;
	public UIPanelTab _chargeTab;
		
	/// <summary>
	/// "New" badges per tab, shown or hidden in RefreshNewIcons from the GameManager tip checks.
	/// </summary>
	public SpriteBase _dashNewIcon;
	public SpriteBase _defenseNewIcon;
	public SpriteBase _chargeNewIcon;
	
	public SpriteText _damageRouteText;
	public SpriteText _rageRouteText;
	public SpriteText _specialRouteText;
	
	public SpriteText _upgradeDescription;
	public UIPanel _descPanel;
	
	/// <summary>
	/// Soft-currency buy button; its lock background and text show the required level when the item
	/// is in the level-limit state.
	/// </summary>
	public UIButton _upgradeButtonSc;
	public SpriteText _upgradeButtonScUpgradeText;
	public SpriteText _upgradeButtonScPriceText;
	public SpriteBase _upgradeButtonScLevelLockBg;
	public SpriteText _upgradeButtonScLevelLockText;
	
	/// <summary>
	/// Hard-currency buy button; during the tutorial it can be kept disabled through
	/// _dontActiveHcButton.
	/// </summary>
	public UIButton _upgradeButtonHc;
	public SpriteText _upgradeButtonHcUpgradeText;
	public SpriteText _upgradeButtonHcPriceText;
	
	/// <summary>
	/// Buys every remaining upgrade of the selected skill at once; its sale-off labels show only
	/// while the late-game upgrade-all percent is below 1.
	/// </summary>
	public UIButton _upgradeAllButton;
	public SpriteBase _upgradeAllSaleOffBg;
	public SpriteText _upgradeAllSaleOffNumberText;
	public SpriteText _upgradeAllSaleOffText;
	public SpriteText _upgradeAllButtonText;
	public SpriteText _upgradeAllButtonPriceText;
	
	public UIButton _backButton;
	
	/// <summary>
	/// One controller per upgrade slot and route; RefreshDamageItems, RefreshRageItems and
	/// RefreshSpecialItems fill them in table order, and slots with no matching row get null data.
	/// </summary>
	public SkillUpgradeItemController[] _itemDamageControllers;
	public SkillUpgradeItemController[] _itemRageControllers;
	public SkillUpgradeItemController[] _itemSpecialControllers;
	
	/// <summary>
	/// Z position of the hard-currency button, recorded in Awake; all three hide helpers restore
	/// their button to this same z.
	/// </summary>
	private float _buttonOldZ;
	
	/// <summary>
	/// Tables of upgrade rows; each row carries the attribute id ("&lt;skill&gt;_&lt;route&gt;"),
	/// its index within the route, costs, level lock and description id.
	/// </summary>
	public SkillUpgradeDataBase[] _skillUpgradeDataBase;
	
	/// <summary>
	/// Seconds to wait after the upgrade flash before the item is marked upgraded or the
	/// upgrade-all levels are written.
	/// </summary>
	public float _timeAfterFlash;
	public float _timeAfterUnlock;
	
	/// <summary>
	/// Enabled through BlockInput(bool) while upgrade animations run, separately from the
	/// frame-based _blockInput flag.
	/// </summary>
	public BoxCollider _animationInputBlocker;

	// Private members
	//===================================================
	private Dictionary<string, SkillUpgradeData> _skillUpgradeDataDictionary;
	/// <summary>
	/// Set for five frames by the BlockInput coroutine; OnItemSelected and the buy handlers return
	/// at once while it is true.
	/// </summary>
	private bool 						_blockInput = false;
	/// <summary>
	/// Currently highlighted item; null until the first OnItemSelected call, and
	/// RefreshUpgradeButtons hides both buy buttons while it is null.
	/// </summary>
	private SkillUpgradeItemController 	_itemSelected;

	/// <summary>
	/// Price display helpers for the SC, HC and upgrade-all buttons; each holds the base price and
	/// its sale flags and is passed to a PromotionData through addUI.
	/// </summary>
	private PromotionUI _promotionSC;
	private PromotionUI _promotionHC;
	private PromotionUI _promotionAll;
	
	public SpriteBase _saleOffBgSc;
	public SpriteBase _saleOffFlashSc;
	public SpriteText _saleOffTextSc;
	
	public SpriteBase _saleOffBgHc;
	public SpriteBase _saleOffFlashHc;
	public SpriteText _saleOffTextHc;
	
	public SpriteBase _saleOffBgAll;
	public SpriteText _saleOffTextOff;
	public SpriteText _saleOffTextAll;
	
	public HandControl handCtrl;
	
	/// <summary>
	/// Set by TutorialSkill3 so that EnableUpgradeHcButton keeps the HC button disabled for the
	/// rest of the tutorial; StartTutorialSkill and FinishTutorialSkill clear it.
	/// </summary>
	private bool _dontActiveHcButton;
	
	#region singleton
	private static SkillUpgradeController _instance = null;
	public static SkillUpgradeController Instance {
		get {
			// The second test also catches a destroyed Unity object, which compares equal to null
			// through Unity's overloaded bool even when the C# reference is set.
			if( (_instance == null) || !_instance)
			{
				// Lazy lookup in the loaded scene; the result is cached until OnDestroy clears it.
				_instance = FindObjectOfType(typeof(SkillUpgradeController)) as SkillUpgradeController;
			}

			return _instance;
		}
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	#endregion
	
	/// <summary>
	/// Starts on the dash skill; the tab handlers change it, and every key built with
	/// GetSkillUpgradeKey depends on it.
	/// </summary>
	private string _selectedSkillName = EW_CONST.SKILL_UPGRADE_TYPE_DASH;
	
	/// <summary>
	/// Dash has no check here, so its tab is never disabled by this method; defense and charge are
	/// enabled only when the profile's SkillUnlock holds their key.
	/// </summary>
	public void CheckSkillState()
	{
		bool state = GameManager.Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE");
		_defenseTab.controlIsEnabled    = state;
		_defenseIcon.Hide(!state);
		
		state = GameManager.Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE");
		_chargeTab.controlIsEnabled    = state;
		_chargeIcon.Hide(!state);
	}
	
	/// <summary>
	/// Holds _blockInput for five frames so that repeated taps arriving in the same few frames are
	/// ignored; each guarded handler starts a new run after passing its check.
	/// </summary>
	private IEnumerator BlockInput()
	{
		_blockInput = true;
		int frame=0;
		while(frame<5)
		{
			frame++;
			yield return null;
		}
		_blockInput = false;
	}
	
	/// <summary>
	/// Each badge depends only on its own GameManager tip check, whichever tab is currently
	/// selected.
	/// </summary>
	public void RefreshNewIcons()
	{
		if(GameManager.Instance.IsNewDashSkillUpgradeTip())
		{
			_dashNewIcon.Hide(false);
		}
		else
		{
			_dashNewIcon.Hide(true);
		}
		
		if(GameManager.Instance.IsNewBlockSkillUpgradeTip())
		{
			_defenseNewIcon.Hide(false);
		}
		else
		{
			_defenseNewIcon.Hide(true);
		}
		
		if(GameManager.Instance.IsNewChargeSkillUpgradeTip())
		{
			_chargeNewIcon.Hide(false);
		}
		else
		{
			_chargeNewIcon.Hide(true);
		}
		
	}
	
	/// <summary>
	/// The promotion helpers are built here, before Start, so that RefreshItems and
	/// RefreshUpgradeButtons can hand them to PromotionData on the first refresh.
	/// </summary>
	void Awake()
	{
		
		_promotionHC = new PromotionUI(0, 0.0f, false, _upgradeButtonHcPriceText);
		_promotionHC._addtionStr  = "#";
		_promotionHC.addFlag(_saleOffBgHc);
		_promotionHC.addFlag(_saleOffFlashHc);
		_promotionHC._offText = _saleOffTextHc;
		
		_promotionSC = new PromotionUI(0, 0.0f, false, _upgradeButtonScPriceText);
		_promotionSC._addtionStr  = "@";
		_promotionSC.addFlag(_saleOffBgSc);
		_promotionSC.addFlag(_saleOffFlashSc);
		_promotionSC._offText = _saleOffTextSc;
		
		// The upgrade-all helper gets no sale flags; its sale labels are shown and hidden directly
		// in RefreshUpgradeAllButton, and it is marked special with an empty extra-off text.
		_promotionAll = new PromotionUI(0, 0.0f, false, _upgradeAllButtonPriceText);
		_promotionAll._addtionStr  = "#";
		_promotionAll._offText = _saleOffTextAll;
		_promotionAll._isSpaciel = true;
		_promotionAll._additionalOffText = string.Empty;
		
		// All three buy buttons are later moved relative to this one z value, so they are assumed
		// to share the hard-currency button's depth.
		_buttonOldZ = _upgradeButtonHc.transform.localPosition.z;
	}
	
	/// <summary>
	/// Order matters: items must be filled by RefreshItems before FindDefaultSelectedItem reads
	/// their states, and the tutorial check runs last so it can override the button states set
	/// before it.
	/// </summary>
	void Start ()
	{
		_skillUpgradeTitle.Text = LanguageTextManager.GetString("IDS_SKILL");
		
		SetupTabs();
		SetupRouteText();
		SetupUpgradeButtons();
		
		RefreshItems();
		// With no item selected yet, this call hides both buy buttons; FindDefaultSelectedItem
		// then refreshes them again through OnItemSelected.
		RefreshUpgradeButtons();
		
		_backButton.scriptWithMethodToInvoke = this;
		_backButton.methodToInvoke = "BackButtonTapped";
		
		FindDefaultSelectedItem();
		
		CheckSkillState();
		CheckTutorialSkill();
	}
	
	/// <summary>
	/// Enters the tutorial only when the skill tutorial is active and not yet finished, and starts
	/// it at step "skill_10".
	/// </summary>
	public void CheckTutorialSkill()
	{
		//tutorial
		if(!TutorialManager.Instance.IsTutorialSkillFinish)
		{		
			if(TutorialManager.Instance.IsTutorialSkill)
			{
				StartTutorialSkill();
				TutorialManager.Instance.EnterTutorialUI("skill_10");
			}
		}
	}
	
	/// <summary>
	/// Leaves only the soft-currency button usable, points the hand guide at it, and disables the
	/// HC, back, upgrade-all, item and home buy buttons.
	/// </summary>
	public void StartTutorialSkill()
	{
		_dontActiveHcButton = false;
		
		_upgradeButtonSc.controlIsEnabled = true;
		handCtrl.SelectedBtn =_upgradeButtonSc.GetComponent<ButtonLink>();
			
		_upgradeButtonHc.controlIsEnabled = false;
		_backButton.controlIsEnabled = false;
		_upgradeAllButton.controlIsEnabled = false;
		SetButtonState(false);
		HomeStatesBarController.Instance.DisableBuyButton();
	}
	
	/// <summary>
	/// Reverses StartTutorialSkill; called from BackButtonTapped when the tutorial's last step is
	/// left.
	/// </summary>
	public void FinishTutorialSkill()
	{
		_dontActiveHcButton = false;
			
		_upgradeButtonHc.controlIsEnabled = true;
		_backButton.controlIsEnabled = true;
		_upgradeAllButton.controlIsEnabled = true;
		SetButtonState(true);
		HomeStatesBarController.Instance.EnableBuyButton();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	/// <summary>
	/// Labels come from LanguageTextManager, so they follow the current language whenever Start
	/// runs.
	/// </summary>
	private void SetupRouteText()
	{
		_damageRouteText.Text = LanguageTextManager.GetString("IDS_SKILL_DAMAGE");
		_rageRouteText.Text = LanguageTextManager.GetString("IDS_SKILL_RAGE");
		_specialRouteText.Text = LanguageTextManager.GetString("IDS_SKILL_SPECIAL");
	}
	
	// Setup catgory tab
	//==========================================
	private void SetupTabs()
	{
		// The tab controls call the named method on this script by name when tapped, so renaming a
		// handler breaks the binding.
		_dashTab.scriptWithMethodToInvoke = this;
		_dashTab.methodToInvoke = "DashTabTapped";
		
		_defenseTab.scriptWithMethodToInvoke = this;
		_defenseTab.methodToInvoke = "DefenseTabTapped";
		
		_chargeTab.scriptWithMethodToInvoke = this;
		_chargeTab.methodToInvoke = "ChargeTabTapped";
		
		_dashTab.Text = LanguageTextManager.GetString("IDS_SKILL_DASH");
		_defenseTab.Text = LanguageTextManager.GetString("IDS_SKILL_DEFENSE");
		_chargeTab.Text = LanguageTextManager.GetString("IDS_SKILL_CHARGE");
	}
	//==========================================
	
	// Setup upgrade buttons
	//==========================================
	private void SetupUpgradeButtons()
	{
		// All three buttons get the same upgrade label here; RefreshUpgradeAllButton later
		// replaces the upgrade-all label.
		_upgradeButtonSc.scriptWithMethodToInvoke = this;
		_upgradeButtonSc.methodToInvoke = "ScButtonTapped";
		_upgradeButtonScUpgradeText.Text = LanguageTextManager.GetString("IDS_BUTTON_UPGRADE");
		
		_upgradeButtonHc.scriptWithMethodToInvoke = this;
		_upgradeButtonHc.methodToInvoke = "HcButtonTapped";
		_upgradeButtonHcUpgradeText.Text = LanguageTextManager.GetString("IDS_BUTTON_UPGRADE");
		
		_upgradeAllButton.scriptWithMethodToInvoke = this;
		_upgradeAllButton.methodToInvoke = "UpgradeAllButtonTapped";
		_upgradeAllButtonText.Text = LanguageTextManager.GetString("IDS_BUTTON_UPGRADE");
		
	}
	
	/// <summary>
	/// Refreshes the three routes, the badges and the upgrade-all button for the current
	/// _selectedSkillName; it does not change the selection or the SC/HC buttons.
	/// </summary>
	public void RefreshItems()
	{
		RefreshDamageItems();
		RefreshRageItems();
		RefreshSpecialItems();
		RefreshNewIcons();
		RefreshUpgradeAllButton();
	}
	
	/// <summary>
	/// In the tutorial only the labels and sale-off marks are updated, and the method returns
	/// before the button's enabled state or position is touched. Outside the tutorial the button is
	/// enabled and moved into place when IsUpgradeAllButtonEnabled allows it, and disabled and
	/// moved away otherwise.
	/// </summary>
	public void RefreshUpgradeAllButton()
	{
		PromotionData data = PromotionManager.Instance.getPromotionData("Upgrade_skill_discount_hc");

		if(TutorialManager.Instance.IsTutorialSkill)
		{
			if(IsUpgradeAllButtonEnabled())
			{
				_upgradeAllButtonPriceText.Hide(false);
				_upgradeAllButtonText.Hide(false);
				_upgradeAllButtonText.Text =  LanguageTextManager.GetString("IDS_UPGRADE_ALL");
				
				// A percent below 1 marks a discount: at 0.8 the upgrade-all price is 80 percent
				// of the summed costs.
				if(GameManager.Instance.LateGameConst._upgradeAllHcCostPercent < 1.0f ){
					_upgradeAllSaleOffBg.Hide(false);
					_upgradeAllSaleOffNumberText.Hide(false);
					_upgradeAllSaleOffText.Hide(false);
					_upgradeAllSaleOffText.Text =LanguageTextManager.GetString("IDS_SALE_OFF");
					
					int upgradeAllHcCost = GetUpgradeAllHcCost();
					_promotionAll._originalInt = upgradeAllHcCost;
					_promotionAll._additonalOff = GameManager.Instance.LateGameConst._upgradeAllHcCostPercent;
					data.addUI(_promotionAll);
				}else{
					_upgradeAllSaleOffBg.Hide(true);
					_upgradeAllSaleOffNumberText.Hide(true);
					_upgradeAllSaleOffText.Hide(true);
				}
			}
			return;
		}
		if (IsUpgradeAllButtonEnabled())
		{	
			_upgradeAllButton.controlIsEnabled = true;
			hideUpgradeAllButton(false);

			// GetUpgradeAllHcCost already applies the late-game percent; the promotion data may
			// scale the price further when its promotion is running.
			int upgradeAllHcCost = GetUpgradeAllHcCost();
			_promotionAll._originalInt = upgradeAllHcCost;
			data.addUI(_promotionAll);
			
			
			_promotionAll._originalInt = upgradeAllHcCost;
			_promotionAll._additonalOff = GameManager.Instance.LateGameConst._upgradeAllHcCostPercent;
			data.addUI(_promotionAll);

			_upgradeAllButtonText.Text =  LanguageTextManager.GetString("IDS_UPGRADE_ALL");
			if(GameManager.Instance.LateGameConst._upgradeAllHcCostPercent < 1.0f ){
				_upgradeAllSaleOffBg.Hide(false);
				_upgradeAllSaleOffNumberText.Hide(false);
				_upgradeAllSaleOffText.Hide(false);
				_upgradeAllSaleOffText.Text =LanguageTextManager.GetString("IDS_SALE_OFF");
			}else{
				_upgradeAllSaleOffBg.Hide(true);
				_upgradeAllSaleOffNumberText.Hide(true);
				_upgradeAllSaleOffText.Hide(true);
			}
		}
		else
		{
			_upgradeAllButton.controlIsEnabled = false;
			hideUpgradeAllButton(true);
			
			_upgradeAllSaleOffBg.Hide(true);
			_upgradeAllSaleOffNumberText.Hide(true);
			_upgradeAllSaleOffText.Hide(true);
			
		}
	}
	
	/// <summary>
	/// Collects the rows whose attribute id equals "&lt;skill&gt;_damage route key" in table order,
	/// so slot i shows the i-th matching row; for example, three matching rows and four slots leave
	/// the fourth slot filled with null.
	/// </summary>
	public void RefreshDamageItems()
	{
		string skillUpgradeKey = GetSkillUpgradeKey(_selectedSkillName, EW_CONST.SKILL_UPGRADE_ROUTE_DAMAGE);
		
		List<SkillUpgradeData> list = new List<SkillUpgradeData>();
		foreach(SkillUpgradeDataBase database in _skillUpgradeDataBase)
		{
			foreach(SkillUpgradeData data in database._dataTable)
			{
				if(data._attributeId.Equals(skillUpgradeKey))
				{
					list.Add(data);
				}
			}
		}
		
		for(int i =0; i < list.Count; i++)
		{
			_itemDamageControllers[i].FillData(list[i]);
		}
		
		for(int i= list.Count; i < _itemDamageControllers.Length; i++)
		{
			_itemDamageControllers[i].FillData(null as SkillUpgradeData);
		}
	}
	
	/// <summary>
	/// Same filtering as RefreshDamageItems, using the rage route key and the rage slots.
	/// </summary>
	public void RefreshRageItems()
	{
		string skillUpgradeKey = GetSkillUpgradeKey(_selectedSkillName, EW_CONST.SKILL_UPGRADE_ROUTE_RAGE);
		
		List<SkillUpgradeData> list = new List<SkillUpgradeData>();
		foreach(SkillUpgradeDataBase database in _skillUpgradeDataBase)
		{
			foreach(SkillUpgradeData data in database._dataTable)
			{
				if(data._attributeId.Equals(skillUpgradeKey))
				{
					list.Add(data);
				}
			}
		}
		
		for(int i =0; i < list.Count; i++)
		{
			_itemRageControllers[i].FillData(list[i]);
		}
		
		for(int i= list.Count; i < _itemRageControllers.Length; i++)
		{
			_itemRageControllers[i].FillData(null as SkillUpgradeData);
		}
	}
	
	/// <summary>
	/// Same filtering as RefreshDamageItems, using the special route key and the special slots.
	/// </summary>
	public void RefreshSpecialItems()
	{
		string skillUpgradeKey = GetSkillUpgradeKey(_selectedSkillName, EW_CONST.SKILL_UPGRADE_ROUTE_SPECIAL);
		
		List<SkillUpgradeData> list = new List<SkillUpgradeData>();
		foreach(SkillUpgradeDataBase database in _skillUpgradeDataBase)
		{
			foreach(SkillUpgradeData data in database._dataTable)
			{
				if(data._attributeId.Equals(skillUpgradeKey))
				{
					list.Add(data);
				}
			}
		}
		
		for(int i =0; i < list.Count; i++)
		{
			_itemSpecialControllers[i].FillData(list[i]);
		}
		
		for(int i= list.Count; i < _itemSpecialControllers.Length; i++)
		{
			_itemSpecialControllers[i].FillData(null as SkillUpgradeData);
		}
	}
	
	/// <summary>
	/// Toggles only the touch buttons of the item slots; tabs and buy buttons are left as they are.
	/// </summary>
	public void SetButtonState(bool active)
	{
		foreach(SkillUpgradeItemController controller in _itemSpecialControllers)
		{
			controller._touchButton.controlIsEnabled = active;
		}
		
		foreach(SkillUpgradeItemController controller in _itemDamageControllers)
		{
			controller._touchButton.controlIsEnabled = active;
		}
		
		foreach(SkillUpgradeItemController controller in _itemRageControllers)
		{
			controller._touchButton.controlIsEnabled = active;
		}
	}
	
	/// <summary>
	/// Chooses the first item that can be bought, searching the special route, then damage, then
	/// rage; ready and level-limit states both count. With none, it falls back to the first special
	/// slot.
	/// </summary>
	public void FindDefaultSelectedItem()
	{
		SkillUpgradeItemController itemDefault = null;
		
		// Search for special item first
		foreach(SkillUpgradeItemController controller in _itemSpecialControllers)
		{
			// The first match wins and returns at once, so a later route is searched only when
			// every earlier slot is locked, upgraded or empty.
			if(controller.State == SkillUpgradeItemController.SKILL_UPGRADE_ITEM_STATE.STATE_READY_TO_UPGRADE ||
				controller.State == SkillUpgradeItemController.SKILL_UPGRADE_ITEM_STATE.STATE_READY_TO_UPGRADE_LEVEL_LIMIT)
			{
				itemDefault = controller;
				OnItemSelected(itemDefault);
			    return;	
			}
		}
		
		// If cannot found any of the special item
		// Search for damage item
		foreach(SkillUpgradeItemController controller in _itemDamageControllers)
		{
			if(controller.State == SkillUpgradeItemController.SKILL_UPGRADE_ITEM_STATE.STATE_READY_TO_UPGRADE ||
				controller.State == SkillUpgradeItemController.SKILL_UPGRADE_ITEM_STATE.STATE_READY_TO_UPGRADE_LEVEL_LIMIT)
			{
				itemDefault = controller;
				OnItemSelected(itemDefault);
			    return;	
			}
		}
		
		// If cannot found any of the damage item
		// Search for rage item
		foreach(SkillUpgradeItemController controller in _itemRageControllers)
		{
			if(controller.State == SkillUpgradeItemController.SKILL_UPGRADE_ITEM_STATE.STATE_READY_TO_UPGRADE ||
				controller.State == SkillUpgradeItemController.SKILL_UPGRADE_ITEM_STATE.STATE_READY_TO_UPGRADE_LEVEL_LIMIT)
			{
				itemDefault = controller;
				OnItemSelected(itemDefault);
			    return;	
			}
		}
		
		// Cannot find any of the upgradable item
		// Default selecte special 1 (fw kill all/ block counter/ charge bullet)
		itemDefault = _itemSpecialControllers[0];
		OnItemSelected(itemDefault);
		
		return;		
	}
	
	/// <summary>
	/// Builds the key used both for the table attribute ids and for the profile levels, for example
	/// "A" and "B" give "A_B".
	/// </summary>
	public string GetSkillUpgradeKey(string skillName, string upgradeRoute)
	{
		return skillName + "_" + upgradeRoute;
	}
	
	/// <summary>
	/// Ignored while _blockInput is set; otherwise it starts a new five-frame block, moves the
	/// highlight, points the hand guide for the active tab, shows the description and refreshes the
	/// buy buttons.
	/// </summary>
	public void OnItemSelected(SkillUpgradeItemController controller)
	{
		if(_blockInput)
			return;
		
		StartCoroutine(BlockInput());
		
		if(null != _itemSelected)
		{
			_itemSelected.Selected = false;
		}
		
		_itemSelected = controller;
		_itemSelected.Selected = true;
		
		if(_dashTab.Value)
		{
			handCtrl.SelectedBtn =_itemSelected.GetComponent<ButtonLink>();
		}
		else if(_defenseTab.Value)
		{
			// The hand guides form a chain: the first handles dash, the next one defense, and the
			// one after that charge.
			handCtrl._nextHandCtrl.SelectedBtn =_itemSelected.GetComponent<ButtonLink>();
		}
		else if(_chargeTab.Value)
		{
			handCtrl._nextHandCtrl._nextHandCtrl.SelectedBtn =_itemSelected.GetComponent<ButtonLink>();
		}
		
		// Reads Data without a null check, so the selected item is expected to hold a row.
		string description = LanguageTextManager.GetString(_itemSelected.Data._descriptionStrId);
		_upgradeDescription.Text = description;
		// Dismiss followed by BringIn replays the panel's entry transition each time the selection
		// changes.
		_descPanel.Dismiss();
		_descPanel.BringIn();
		RefreshUpgradeButtons();
	}
	
	/// <summary>
	/// Hiding moves the button 200 units toward negative z from _buttonOldZ; showing puts it back
	/// at _buttonOldZ, keeping x and y.
	/// </summary>
	private void hideUpgradeButtonSc(bool isHide)
	{
		Vector3 old = _upgradeButtonSc.transform.localPosition;
		Vector3 n = new Vector3(old.x, old.y, isHide ? _buttonOldZ-200 : _buttonOldZ);
		_upgradeButtonSc.transform.localPosition = n;
	}
	
	private void hideUpgradeButtonHc(bool isHide)
	{
		Vector3 old = _upgradeButtonHc.transform.localPosition;
		Vector3 n = new Vector3(old.x, old.y, isHide ? _buttonOldZ-200 : _buttonOldZ);
		_upgradeButtonHc.transform.localPosition = n;
	}
	
	private void hideUpgradeAllButton(bool isHide)
	{
		Vector3 old = _upgradeAllButton.transform.localPosition;
		Vector3 n = new Vector3(old.x, old.y, isHide ? _buttonOldZ-200 : _buttonOldZ);
		_upgradeAllButton.transform.localPosition = n;
	}
	
	/// <summary>
	/// Locked, empty and already upgraded items hide both buy buttons. A ready item shows both at
	/// their normal costs. A level-limited item shows the SC button disabled with the required
	/// level and prices the HC button at the special HC cost.
	/// </summary>
	public void RefreshUpgradeButtons()
	{
		// Hide both SC and HC button
		if(null == _itemSelected ||
		   _itemSelected.State == SkillUpgradeItemController.SKILL_UPGRADE_ITEM_STATE.STATE_LOCKED ||
		   _itemSelected.State == SkillUpgradeItemController.SKILL_UPGRADE_ITEM_STATE.STATE_NULL ||
		   _itemSelected.State == SkillUpgradeItemController.SKILL_UPGRADE_ITEM_STATE.STATE_UPGRADED)
		{
			EnableUpgradeScButton(false);
			EnableUpgradeHcButton(false);
			
			_upgradeButtonScLevelLockBg.Hide(true);
			_upgradeButtonScLevelLockText.Hide(true);
		}
		else if(_itemSelected.State == SkillUpgradeItemController.SKILL_UPGRADE_ITEM_STATE.STATE_READY_TO_UPGRADE)
		{
			EnableUpgradeScButton(true);
			EnableUpgradeHcButton(true);
			
			_upgradeButtonScLevelLockBg.Hide(true);
			_upgradeButtonScLevelLockText.Hide(true);
			
			PromotionData data = PromotionManager.Instance.getPromotionData("Upgrade_skill_discount_hc");
			_promotionHC._originalInt = _itemSelected.Data._costHc;
			data.addUI(_promotionHC);
			
			data = PromotionManager.Instance.getPromotionData("Upgrade_skill_discount_sc");
			_promotionSC._originalInt = _itemSelected.Data._costSc;
			data.addUI(_promotionSC);
			
		}
		else if(_itemSelected.State == SkillUpgradeItemController.SKILL_UPGRADE_ITEM_STATE.STATE_READY_TO_UPGRADE_LEVEL_LIMIT)
		{
			EnableUpgradeScButton(true);
			// EnableUpgradeScButton(true) has just enabled and shown the button; this line keeps
			// it visible but not tappable until the level requirement is met.
			_upgradeButtonSc.controlIsEnabled = false;
			
			_upgradeButtonScLevelLockBg.Hide(false);
			_upgradeButtonScLevelLockText.Hide(false);
			
			_upgradeButtonScLevelLockText.Text = _itemSelected.Data._levelLock.ToString();
			
			EnableUpgradeHcButton(true);
			
			PromotionData data = PromotionManager.Instance.getPromotionData("Upgrade_skill_discount_hc");
			_promotionHC._originalInt = _itemSelected.Data._costSpecialHc;
			data.addUI(_promotionHC);
			
			data = PromotionManager.Instance.getPromotionData("Upgrade_skill_discount_sc");
			_promotionSC._originalInt = _itemSelected.Data._costSc;
			data.addUI(_promotionSC);
			
		}
	}
	
	/// <summary>
	/// Sums the levels still missing in the three routes, treating 4 as the top level, which is
	/// also the value UpgradeAll writes. Levels 4, 4 and 3 give 1, so the button stays off; 2, 4
	/// and 4 give 2, so it is on.
	/// </summary>
	private bool IsUpgradeAllButtonEnabled()
	{
		int notMaxLevelCount = 0;
		
		string keyDamage = GetSkillUpgradeKey(_selectedSkillName, EW_CONST.SKILL_UPGRADE_ROUTE_DAMAGE);
		int levelDamage = GameManager.Instance.PlayerProfile.GetSkillUpgradLevel(keyDamage);
		
		string keyRage = GetSkillUpgradeKey(_selectedSkillName, EW_CONST.SKILL_UPGRADE_ROUTE_RAGE);
		int levelRage = GameManager.Instance.PlayerProfile.GetSkillUpgradLevel(keyRage);
		
		string keySpecial = GetSkillUpgradeKey(_selectedSkillName, EW_CONST.SKILL_UPGRADE_ROUTE_SPECIAL);
		int levelSpecial = GameManager.Instance.PlayerProfile.GetSkillUpgradLevel(keySpecial);
		
		notMaxLevelCount = (4 - levelDamage) + 
						   (4 - levelRage) + 
						   (4 - levelSpecial);
		
		// With only one upgrade left, the single-item buttons cover it, so buying all is offered
		// only for two or more.
		if(notMaxLevelCount <= 1)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Adds the special HC cost of every row whose index is above the current level of its route,
	/// then applies the late-game percent and truncates. Example: rage at level 2 with rows 3 and 4
	/// costing 10 and 21 gives 31; at 0.75 that is 23.25, returned as 23.
	/// </summary>
	public int GetUpgradeAllHcCost()
	{
		int totalCost = 0;
		
		string keyDamage = GetSkillUpgradeKey(_selectedSkillName, EW_CONST.SKILL_UPGRADE_ROUTE_DAMAGE);
		int levelDamage = GameManager.Instance.PlayerProfile.GetSkillUpgradLevel(keyDamage);
		
		string keyRage = GetSkillUpgradeKey(_selectedSkillName, EW_CONST.SKILL_UPGRADE_ROUTE_RAGE);
		int levelRage = GameManager.Instance.PlayerProfile.GetSkillUpgradLevel(keyRage);
		
		string keySpecial = GetSkillUpgradeKey(_selectedSkillName, EW_CONST.SKILL_UPGRADE_ROUTE_SPECIAL);
		int levelSpecial = GameManager.Instance.PlayerProfile.GetSkillUpgradLevel(keySpecial);
		
		foreach(SkillUpgradeDataBase database in _skillUpgradeDataBase)
		{			
			foreach(SkillUpgradeData data in database._dataTable)
			{
				// Each row is compared with the three keys in turn and counted for the first one
				// it matches.
				if(keyDamage == data._attributeId )
				{
					if(data._index > levelDamage)
					{
						totalCost += data._costSpecialHc;
					}
				}
				else if(keyRage == data._attributeId )
				{
					if(data._index > levelRage)
					{
						totalCost += data._costSpecialHc;
					}
				}
				else if(keySpecial == data._attributeId )
				{
					if(data._index > levelSpecial)
					{
						totalCost += data._costSpecialHc;
					}
				}
			}
		}
		
		totalCost = (int) (GameManager.Instance.LateGameConst._upgradeAllHcCostPercent * totalCost);

		return totalCost;
	}
	
	/// <summary>
	/// Enables the button and moves it into view, or disables it and moves it away, in one call.
	/// </summary>
	public void EnableUpgradeScButton(bool enable)
	{
		_upgradeButtonSc.controlIsEnabled = enable;
		hideUpgradeButtonSc(!enable);
	}
	
	public void EnableUpgradeHcButton(bool enable)
	{
		// During the tutorial, once _dontActiveHcButton is set, the HC button can still be moved
		// into view but stays disabled.
		if(TutorialManager.Instance.IsTutorialSkill && _dontActiveHcButton){
			_upgradeButtonHc.controlIsEnabled = false;
		}else{
		_upgradeButtonHc.controlIsEnabled = enable;
		}
		
		hideUpgradeButtonHc(!enable);
	}
	
	/// <summary>
	/// The tab handlers differ only in the skill name they set; each refreshes the items for the
	/// new skill and then picks its default item.
	/// </summary>
	public void DashTabTapped()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		_selectedSkillName = EW_CONST.SKILL_UPGRADE_TYPE_DASH;
		RefreshItems();
		FindDefaultSelectedItem();
	}
	
	public void DefenseTabTapped()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		_selectedSkillName = EW_CONST.SKILL_UPGRADE_TYPE_DEFENSE;
		RefreshItems();
		FindDefaultSelectedItem();
	}
	
	public void ChargeTabTapped()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		_selectedSkillName = EW_CONST.SKILL_UPGRADE_TYPE_CHARGE;
		RefreshItems();
		FindDefaultSelectedItem();
	}
	
	/// <summary>
	/// Runs the tutorial's third step after the given delay: the hand guide was already moved to
	/// the back button, which is enabled here while both buy buttons are disabled.
	/// </summary>
	private IEnumerator TutorialSkill3(float time)
	{
		yield return new WaitForSeconds(time);
		
		TutorialManager.Instance.ExitTutorialUI("skill_20");
		TutorialManager.Instance.EnterTutorialUI("skill_30");
		
		_backButton.controlIsEnabled = true;
		_upgradeButtonHc.controlIsEnabled = false;
		_upgradeButtonSc.controlIsEnabled = false;
		
		_dontActiveHcButton = true;
	}
	
	/// <summary>
	/// Buys the selected item with soft currency only in the ready state, and returns early with a
	/// popup if the balance is too low. The tutorial steps below run whenever no early return
	/// happens, even if the item was not ready.
	/// </summary>
	public void ScButtonTapped()
	{
		if(_blockInput)
			return;
		
		StartCoroutine( BlockInput() );
		
		if(null != _itemSelected &&
		   _itemSelected.State == SkillUpgradeItemController.SKILL_UPGRADE_ITEM_STATE.STATE_READY_TO_UPGRADE)
		{
			int currentPrice = _itemSelected.Data._costSc;
			PromotionData data = PromotionManager.Instance.getPromotionData("Upgrade_skill_discount_sc");
			if (data.isInTime())
			{
				// A running promotion rescales the price, and the same scaled price is both
				// checked against the balance and charged.
				currentPrice = data.scaleInt(currentPrice);
			}
			
			int currentSc = GameManager.Instance.PlayerProfile.CurrentSoftCurrency;
			if(currentPrice > currentSc)
			{
				PopupManager.Instance.ShowScNotEnough();
				return;
			}
			
			SoundManager.Instance.PlaySoundEffect("ui_upgrade_skill_s");
			// The soft-currency balance is lowered both through the wallet helper and directly on
			// the profile.
			GWalletHelper.SubtractSoftCurrency(currentPrice, "DEBIT_SC","EW2_" + _itemSelected.Data._descriptionStrId);
			GameManager.Instance.PlayerProfile.AddSoftCurrency(-currentPrice);
			
			int level = _itemSelected.Data._index;
			string label = _itemSelected.Data._attributeId + "_" + level.ToString();
			
			// The analytics label is the attribute id plus the row index, for example "A_B_2".
			PluginManager.Instance.trackScConsume("Skill", currentPrice, label);
			UpgradeSelectedSkill();
			
			GameManager.Instance.PlayerProfile.UpgradeSkillTimes++;
		}
		
		if(TutorialManager.Instance.IsTutorialSkill){
			
			TutorialManager.Instance.ExitTutorialUI("skill_10");
			TutorialManager.Instance.EnterTutorialUI("skill_20");
			
			_upgradeButtonSc.controlIsEnabled = false;
			_upgradeButtonHc.controlIsEnabled = false;
			handCtrl.SelectedBtn =_backButton.GetComponent<ButtonLink>();
			
			// 2.5 seconds after the purchase, TutorialSkill3 moves the tutorial to step
			// "skill_30".
			StartCoroutine(TutorialSkill3(2.5f));
		}
	}
	
	/// <summary>
	/// Prices every remaining upgrade of the current skill, applies a running promotion, and
	/// upgrades all routes only when the hard-currency balance covers the result; otherwise it
	/// shows a popup.
	/// </summary>
	public void UpgradeAllButtonTapped()
	{
		if(_blockInput)
			return;
		
		StartCoroutine( BlockInput() );
		int totalCost = GetUpgradeAllHcCost();
		PromotionData data = PromotionManager.Instance.getPromotionData("Upgrade_skill_discount_hc");
		if (data.isInTime()){
			totalCost = data.scaleInt(totalCost);
		}
		
		int currentHc = GameManager.Instance.PlayerProfile.CurrentHardCurrency;
		if(currentHc >= totalCost)
		{
			GWalletHelper.SubtractCurrency(totalCost, "DEBIT_IN_APP_PURCHASE","Skills Upgrade");
			
			UpgradeAll();
			
			PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_SKILL, _selectedSkillName, PluginManager.HcConsumeType2.skillUpgradeAll , totalCost);
			
		}
		else
		{
			PopupManager.Instance.ShowHcNotEnough();
		}
	}
	
	public void UpgradeAll()
	{
		StartCoroutine(DoUpgradeAllAnimation());
	}
	
	/// <summary>
	/// Plays the flash on every slot above its route's current level, waits _timeAfterFlash, then
	/// sets all three routes to 4 and adds the number of flashed slots to the upgrade count. The
	/// blocker collider holds back taps for the whole wait.
	/// </summary>
	private IEnumerator DoUpgradeAllAnimation()
	{
		BlockInput(true);
		
		string keyDamage = GetSkillUpgradeKey(_selectedSkillName, EW_CONST.SKILL_UPGRADE_ROUTE_DAMAGE);
		int levelDamage = GameManager.Instance.PlayerProfile.GetSkillUpgradLevel(keyDamage);
		
		string keyRage = GetSkillUpgradeKey(_selectedSkillName, EW_CONST.SKILL_UPGRADE_ROUTE_RAGE);
		int levelRage = GameManager.Instance.PlayerProfile.GetSkillUpgradLevel(keyRage);
		
		string keySpecial = GetSkillUpgradeKey(_selectedSkillName, EW_CONST.SKILL_UPGRADE_ROUTE_SPECIAL);
		int levelSpecial = GameManager.Instance.PlayerProfile.GetSkillUpgradLevel(keySpecial);
		
		// Counts the slots upgraded by this purchase; for example, levels 2, 4 and 3 give 2 + 0 +
		// 1 = 3 when every slot holds a row.
		int newUpgradeTimes = 0;
		
		foreach(SkillUpgradeItemController itemController in _itemDamageControllers)
		{
			// Reads Data on every slot, so each slot in the three arrays is expected to hold a row
			// here.
			if(itemController.Data._index > levelDamage)
			{
				itemController.PlayUpgradeEffect();
				newUpgradeTimes++;
			}
		}
		
		foreach(SkillUpgradeItemController itemController in _itemRageControllers)
		{
			if(itemController.Data._index > levelRage)
			{
				itemController.PlayUpgradeEffect();
				newUpgradeTimes++;
			}
		}
		
		foreach(SkillUpgradeItemController itemController in _itemSpecialControllers)
		{
			if(itemController.Data._index > levelSpecial)
			{
				itemController.PlayUpgradeEffect();
				newUpgradeTimes++;
			}
		}
		
		yield return new WaitForSeconds(_timeAfterFlash);
		
		GameManager.Instance.PlayerProfile.SetSkillUpgradeLevel(keyDamage, 4);
		GameManager.Instance.PlayerProfile.SetSkillUpgradeLevel(keyRage, 4);
		GameManager.Instance.PlayerProfile.SetSkillUpgradeLevel(keySpecial, 4);
		
		GameManager.Instance.PlayerProfile.UpgradeSkillTimes += newUpgradeTimes;
		
		
		
		// Reloading the items and picking a new default makes the screen show the new levels right
		// after the wait.
		RefreshItems();
		FindDefaultSelectedItem();
		BlockInput(false);
	}
	
	/// <summary>
	/// Handles both purchasable states: a ready item costs its HC price and a level-limited item
	/// its special HC price, each scaled by a running promotion. Any other state, or no selection,
	/// does nothing.
	/// </summary>
	public void HcButtonTapped()
	{
		if(_blockInput)
			return;
		
		StartCoroutine( BlockInput() );
		
		if(null != _itemSelected)
		{
			int currentHc = GameManager.Instance.PlayerProfile.CurrentHardCurrency;
			
			if(_itemSelected.State == SkillUpgradeItemController.SKILL_UPGRADE_ITEM_STATE.STATE_READY_TO_UPGRADE)
			{
				int currentPrice = _itemSelected.Data._costHc;
				PromotionData data = PromotionManager.Instance.getPromotionData("Upgrade_skill_discount_hc");
				if (data.isInTime()){
					currentPrice = data.scaleInt(currentPrice);
				}
				if(currentPrice > currentHc)
				{
					PopupManager.Instance.ShowHcNotEnough();
					return;
				}
				SoundManager.Instance.PlaySoundEffect("ui_upgrade_skill_s");
				GWalletHelper.SubtractCurrency(currentPrice, "DEBIT_IN_APP_PURCHASE","Skills Upgrade");
				
				// The analytics event receives the player's level, not the row index; the index
				// only goes into the label.
				int level = GameManager.Instance.PlayerProfile.CurrentLevel;
				int index = _itemSelected.Data._index;
				string label = _itemSelected.Data._attributeId + "_" + index.ToString();
				FlurryManager.Instance.SendEvent_SkillUpgrade_hc(level, label);
				
				PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_SKILL, label, PluginManager.HcConsumeType2.skillUPgrade, currentPrice);
				
				UpgradeSelectedSkill();
				
				GameManager.Instance.PlayerProfile.UpgradeSkillTimes += 1;
				
			}
			else if(_itemSelected.State == SkillUpgradeItemController.SKILL_UPGRADE_ITEM_STATE.STATE_READY_TO_UPGRADE_LEVEL_LIMIT)
			{
				int currentPrice = _itemSelected.Data._costSpecialHc;
				PromotionData data = PromotionManager.Instance.getPromotionData("Upgrade_skill_discount_hc");
				if (data.isInTime()){
					currentPrice = data.scaleInt(currentPrice);
				}
				
				if(currentPrice > currentHc)
				{
					PopupManager.Instance.ShowHcNotEnough();
					return;
				}
				SoundManager.Instance.PlaySoundEffect("ui_upgrade_skill_s");
				GWalletHelper.SubtractCurrency(currentPrice, "DEBIT_IN_APP_PURCHASE","Skills Upgrade");
				
				int level = GameManager.Instance.PlayerProfile.CurrentLevel;
				int index = _itemSelected.Data._index;
				string label = _itemSelected.Data._attributeId + "_" + index.ToString();
				FlurryManager.Instance.SendEvent_SkillUpgrade_hc(level, label);
				
				PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_SKILL, label, PluginManager.HcConsumeType2.skillUPgrade, currentPrice);
				
				UpgradeSelectedSkill();
				
				GameManager.Instance.PlayerProfile.UpgradeSkillTimes += 1;
			}
		}
	}
	
	/// <summary>
	/// The profile level is written before any animation, so the saved progress holds even if the
	/// animation is interrupted; the level becomes the index of the bought row.
	/// </summary>
	public void UpgradeSelectedSkill()
	{
		int index = _itemSelected.Data._index;
		string key = _itemSelected.Data._attributeId;
		GameManager.Instance.PlayerProfile.SetSkillUpgradeLevel(key, index);

		
		StartCoroutine(DoUpgradeAnimation());
	}
	
	/// <summary>
	/// Flash, then mark the item upgraded; outside the tutorial it then moves the selection to the
	/// next row in the same route and plays its unlock animation before refreshing. In the tutorial
	/// the selection stays on the bought item.
	/// </summary>
	private IEnumerator DoUpgradeAnimation()
	{
		BlockInput(true);
		
		yield return StartCoroutine(PlayUpgradeFlashEffect());
		
		SkillUpgradeItemController itemNext = null;
		
		if(!TutorialManager.Instance.IsTutorialSkill)
		{
			itemNext = FindNextItem();
		}
		
		if(null != itemNext)
		{
			_itemSelected = itemNext;
			yield return StartCoroutine(PlayUnlockAnimation());
		}
		RefreshItems();
		// This call runs well after the five-frame tap block has expired, so it is not ignored by
		// the _blockInput check.
		OnItemSelected(_itemSelected);
		
		BlockInput(false);
	}
	
	/// <summary>
	/// The item is marked upgraded only after the flash delay, so the flash plays over its previous
	/// look.
	/// </summary>
	private IEnumerator PlayUpgradeFlashEffect()
	{
		_itemSelected.PlayUpgradeEffect();
		
		yield return new WaitForSeconds(_timeAfterFlash);
		
		_itemSelected.SetUpgraded();
	}
	
	private IEnumerator PlayUnlockAnimation()
	{
		_itemSelected.PlayUnlockAnimation();
		SoundManager.Instance.PlaySoundEffect("ui_upgrade_skill_lock");
		
		yield return new WaitForSeconds(_timeAfterUnlock);
		
		_itemSelected.StopUnlockAnimation();
	}
	
	/// <summary>
	/// Saves first, finishes the tutorial if its last step is open, then goes back to level select
	/// or to home depending on the GameManager flags, clearing those flags on the way.
	/// </summary>
	public void BackButtonTapped()
	{
		GameManager.Instance.Save();
		if(!TutorialManager.Instance.IsTutorialSkillFinish)
		{
			if(TutorialManager.Instance.IsTutorialSkill)
			{
				TutorialManager.Instance.ExitTutorialUI("skill_30");
				FinishTutorialSkill();
				TutorialManager.Instance.IsTutorialSkillFinish = true;
				TutorialManager.Instance.IsTutorialSkill = false;
			}
		}
		
		if(GameManager.Instance.BackToLevelSelect)
		{
			GameManager.Instance.BackToLevelSelect = false;
			// When arriving from multiplayer, the back button goes home even though level select
			// was requested.
			if(GameManager.Instance.FromMultiPlayer)
			{
				HomeUIController.Instance.GoToHome();
				GameManager.Instance.FromMultiPlayer = false;
			}else
			{
				HomeUIController.Instance.GoToLevelSelect();
			}
			
		}
		else
		{
			HomeUIController.Instance.isShowingSkills = false;
			HomeUIController.Instance.GoToHome();	
		}	
	}
	
	/// <summary>
	/// Looks for the row with the same attribute id and the next index across all three routes; it
	/// returns null when the selected row is the last of its route or when there is no such slot.
	/// </summary>
	private SkillUpgradeItemController FindNextItem()
	{
		SkillUpgradeItemController next = null;
		
		foreach(SkillUpgradeItemController itemController in _itemDamageControllers)
		{
			if( _itemSelected.Data._attributeId.Equals(itemController.Data._attributeId) &&
			    _itemSelected.Data._index + 1 == itemController.Data._index ) 
			{ 
				return itemController; 
			}
		}
		
		foreach(SkillUpgradeItemController itemController in _itemRageControllers)
		{
			if( _itemSelected.Data._attributeId.Equals(itemController.Data._attributeId) &&
			    _itemSelected.Data._index + 1 == itemController.Data._index ) 
			{ 
				return itemController; 
			}
		}
		
		foreach(SkillUpgradeItemController itemController in _itemSpecialControllers)
		{
			if( _itemSelected.Data._attributeId.Equals(itemController.Data._attributeId) &&
			    _itemSelected.Data._index + 1 == itemController.Data._index ) 
			{ 
				return itemController; 
			}
		}
		
		return next;
	}
	
	/// <summary>
	/// Turns the animation input blocker on or off; this overload is unrelated to the coroutine of
	/// the same name, which sets _blockInput.
	/// </summary>
	public void BlockInput(bool block)
	{
		_animationInputBlocker.enabled = block;
	}
}
