/*
 * Drives the inventory screen: a paged scroll list of the player's non-drug items, Equip, Upgrade
 * and Sell buttons whose state follows the selected item, and jump shortcuts to the first item of
 * each equipment category. SetupList sorts the player's inventory, copies its non-drug items into
 * _inventoryList, sizes the list, hooks FillData so cards are filled on demand, and records in
 * inventoryFilter the first row of each category. Selecting a card sets _selectItemInventory and
 * calls RefreshButtons; the action methods read that selection, and Sell rebuilds the list data
 * after removing an item. A five-frame BlockInput coroutine stops rapid taps from acting twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static AJavaTools;
using static AAds;
using Zenmetor.Plugins;

/// <summary>
/// This class control the UI in InventoryUI scene
/// The scene is used to choose weapon on the check or ui_control
/// </summary>
public class InventoryController : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Label colours paired with each button's controlIsEnabled state in RefreshButtons, so
    /// disabled buttons also look disabled.
    /// </summary>
    public Color _buttonEnableColor;
    public Color _buttonDisableColor;

    public UIPageScrollList   _list;
   
    public UIButton           _buttonEquip;
    public UIButton           _buttonUpgrade;
    public UIButton           _buttonSell;    
    public UIButton           _buttonBack;
    public UIButton           _tapjoyButton;
    public SpriteText         _buttonEquipText;
    public SpriteText         _buttonUpgradeText;
    public SpriteText         _buttonSellText;
    
    public UIButton   _buttonMoreGame;
    public PackedSprite  _moreGameBadgeBg;
    public SpriteText _moreGameBadgeText;
    
    public GameObject _itemCardPrefab;
    
    public UIButton   _mboxButton;
    public SpriteText _mboxButtonText;
    public ParticleSystem _mboxEffect;
    public Color[] _rareColors;
   
    /// <summary>
    /// True for five frames after an accepted selection or action. Selection, Equip, Upgrade and
    /// Sell all return early while it is set.
    /// </summary>
    private bool _blockInput = false;
    public bool       maskNetworkReachable = false;
    /// <summary>
    /// Filtered copy of the player's inventory. Row i of _list always shows element i, so its Count
    /// must match the list's item count.
    /// </summary>
    private List<ItemInventory> _inventoryList;
    private ItemInventory       _selectItemInventory;
    private bool                _directBackToLevelSelect = false;

    public HandControl handCtrl;

    #endregion
   
    #region Properties
    private static InventoryController _instance = null;
    /// <summary>
    /// Nine slots indexed by InventoryFilterType. Each holds the list row of the first item in that
    /// category, or -1 when there is none.
    /// </summary>
    private int[] inventoryFilter = new int[9];
    private bool networkReachable = true;
    
    public int[] InventoryFilter
    {
    	get {
    		return inventoryFilter;
    	}
    }
    
    public ItemInventory SelectItemInventory
    {
        get { return _selectItemInventory; }
    }
    
    public bool DirectBackToLevelSelect
    {
        get { return _directBackToLevelSelect;}
        set { _directBackToLevelSelect = value; }
    }

    public static InventoryController Instance 
    { 
        get 
	    {
		    // Falls back to a scene search when the cached reference is null or points at a
		    // destroyed object. It can still return null when no controller exists.
		    if (_instance == null || !_instance) {
			    _instance = FindObjectOfType(typeof(InventoryController)) as InventoryController;
		    }
		    return _instance;
	    }
    }
    #endregion
 
    #region Core Functions
    void OnDestroy()
    {
        // Unhooks the list callbacks so the list cannot call back into a destroyed controller.
        _list.EventFillData      -= FillData;
        _list.EventFreeData      -= FreeData;        
	    _selectItemInventory      = null;

        _instance = null;
        StopAllCoroutines();
    }

    // Use this for initialization
    void Start()
    {
        //adjust list's size and position for different resolutions.
        float oldCenterY = _list.viewableArea.y;
        _list.viewableArea.x = Screen.width;
        // Rescales the stored y from a 640-pixel-high reference. For example, y 320 on a
        // 960-pixel-high screen becomes 960 * 320 / 640 = 480.
        _list.viewableArea.y = Screen.height * oldCenterY / 640f;
        _list.SetupCameraAndSizes();
        
        //setup
        InventoryController controller = InventoryController.Instance;
        SetupList();
        SetupMoreGamesButton();
        controller.RefreshButtons();

        //listen the back button and mbox
        _buttonBack.scriptWithMethodToInvoke = this;
        // These buttons call their handlers by method name, so renaming BackButtonTapped, showMBox
        // or FreeGemTapped breaks the buttons without a compile error.
        _buttonBack.methodToInvoke = "BackButtonTapped";
        
        _mboxButton.scriptWithMethodToInvoke = this;
        _mboxButton.methodToInvoke = "showMBox";
        
        //setup the text of Action-Button
        _buttonEquipText.Text = LanguageTextManager.GetString("IDS_BUTTON_EQUIP");
        _buttonSellText.Text = LanguageTextManager.GetString("IDS_BUTTON_SELL");
        _buttonUpgradeText.Text = LanguageTextManager.GetString("IDS_BUTTON_UPGRADE");
        _mboxButtonText.Text = LanguageTextManager.GetString("IDS_MBOX_NAME");

        // listen tapjoy button
        if (null != _tapjoyButton) {
            _tapjoyButton.scriptWithMethodToInvoke = this;
            _tapjoyButton.methodToInvoke = "FreeGemTapped";
            _tapjoyButton.Text = LanguageTextManager.GetString("IDS_FREE_GEMS_ANDROID");
        }
        
        //tutorial button hide and show
        if (!TutorialManager.Instance.IsTutorialUIFInish) {
            // Until the tutorial UI is finished, the mbox entry point and its effect stay hidden.
            hideMboxButton(true);
        }
    }
    
    /// <summary>
    /// Keeps the button, its label and its particle effect in step: hiding stops the effect and
    /// showing restarts it.
    /// </summary>
    public void hideMboxButton(bool isHide){
        _mboxButton.Hide(isHide);
        if (isHide) {
            _mboxEffect.Stop();
        }
        else{
            _mboxEffect.Play();
        }
        _mboxButtonText.Hide(isHide);
    }
    
    //------shopping
    public void SetupMoreGamesButton(){
        _buttonMoreGame.scriptWithMethodToInvoke = this;
        _buttonMoreGame.methodToInvoke = "OnMoreGamesButtonTapped";        
        _buttonMoreGame.Text = LanguageTextManager.GetString("IDS_MORE_GAME");        
        
        int badgeNumber = PluginManager.Instance.GetBadgeNumber();
        // The badge background and number are shown only for a positive badge count, so zero
        // leaves no empty badge.
        if(badgeNumber > 0)
        {
            _moreGameBadgeBg.Hide(false);
            _moreGameBadgeText.Hide(false);
            _moreGameBadgeText.Text = badgeNumber.ToString();
        }
        else
        {
            _moreGameBadgeBg.Hide(true);
            _moreGameBadgeText.Hide(true);
        }        
    }
    
    public void OnMoreGamesButtonTapped(){	    
        GameManager.Instance.AttemptNetworkAction(PluginManager.Instance.ShowPlayHaven_MoreGame);
    }

    private void showMBox(){
        // Ignored while IsTapJoyOpen reports its overlay open, like the other action handlers, so
        // taps cannot pass through that overlay.
        if(PluginManager.Instance.IsTapJoyOpen())
            return;
        //mbox opens from inventory
        MBoxUIController.Instance.From = 2;
        HomeUIController.Instance.GoToMBox();
        SoundManager.Instance.PlaySoundEffect("ui_inventory_open");
        HomeStatesBarController.Instance.Show(true);
        // make sure the playerprofile's data is up to date for interruption during mbox's openning anime.
        GameManager.Instance.Save();
    }

    public void BackButtonTapped()
    {
        if(PluginManager.Instance.IsTapJoyOpen())
            return;
        
	    // Leaving the screen clears the home UI flag, hides ads and clears the IsNew mark on every
	    // item, so items no longer appear new on the next visit.
	    HomeUIController.Instance.isShowingInventory = false;
	
	    AAds.Custom.HideAll();
	    if (AJavaTools.Properties.GetBuildType() == "amazon") {
		AAds.Amazon.Hide();
	    }
        Instance.ResetNewInfo();
	
	    PluginManager.Instance.ShowAd(false);
	
        // DirectBackToLevelSelect is consumed once and reset here. A multiplayer origin overrides
        // it and goes home instead, and FromMultiPlayer is cleared too.
        if(DirectBackToLevelSelect)
        {
            DirectBackToLevelSelect = false;
            if (GameManager.Instance.FromMultiPlayer) {
                GameManager.Instance.FromMultiPlayer = false;
                HomeUIController.Instance.GoToHome();
            }
            else {
           	    HomeUIController.Instance.GoToLevelSelect();
            }
        }
        else
        {
            HomeUIController.Instance.GoToHome();       
        }
        
        // The profile is saved last, so the cleared IsNew marks are stored.
        GameManager.Instance.Save();
    }
    #region tutorial
    public void TutorialUnlockScroll()
    {
        _list.touchScroll = true;
        _tapjoyButton.controlIsEnabled = true;
    }

    /// <summary>
    /// Besides locking scrolling, gamepad focus is put on the Upgrade button, which the tutorial
    /// step expects next.
    /// </summary>
    public void TutorialLockScroll()
    {
        _list.touchScroll = false;
        _tapjoyButton.controlIsEnabled = false;
        handCtrl.SelectedBtn = _buttonUpgrade.GetComponent<ButtonLink>();
    }
    #endregion
    /// <summary>
    /// View will call DirectUpdate at any time, just fill data here.
    /// </summary>
    public void FillData(IUIListObject listObj, int index)
    {
        // The row index maps directly into _inventoryList. The list's count must have been set
        // from that same list (Init or ResetListCount), or this indexes out of range.
        ItemInventory item = _inventoryList[index];     
        ItemCardBoxController controller = 
            (listObj as IUIObject).gameObject.GetComponent<ItemCardBoxController>();
        if(null != controller){          
            controller.FillData(ItemCardBoxController.CardMode.INVENTORY, item, null);
        }
    }
    
    /// <summary>
    /// Free Data will be called at intialize and clear list
    /// so only clear what you did in FillData
    /// </summary>
    public void FreeData(IUIListObject listObj, int index)
    {
    }
    
    public void ReFreshList() {
        // Clears the list's rows before SetupList rebuilds the data and sets the count again.
        _list.ClearList(true);
        SetupList(); 
    }
    
    public void SetupList()
    {
        //change list touchScrollable
        if (TutorialManager.Instance.IsTutorialUI) {
            // Touch scrolling is off while the tutorial UI runs and is turned back on otherwise.
            _list.touchScroll = false;
        }
        else {
            _list.touchScroll = true;
        }

    	if (null != GameManager.Instance) 
    	{
           PlayerInventory  playerInv = GameManager.Instance.PlayerProfile.PlayerInventory;
           // Sorting happens before the copy, so row order and the first-row indices recorded in
           // inventoryFilter both follow the sorted order.
           playerInv.Sort();

           //copy list
           //free old test all the time, in case we forget to call free
           if(null != _inventoryList)
           {
                _inventoryList.Clear();

                _inventoryList = null;
           }
       
    	   _inventoryList = new List<ItemInventory>();
    	   List<ItemInventory> tempInventoryList = playerInv.Inventory;
    	   
    	   foreach(ItemInventory item in tempInventoryList) {
    	   	 // Items of the drug class are left out of the list.
    	   	 if(item.ItemData._class != (int)ItemData.ClassTyep.EC_DRUG) {
    	   	 	_inventoryList.Add(item);
    	   	 }
    	   }
    	
           //set new list count
           _list.Init(_inventoryList.Count, _itemCardPrefab);

            // Plain assignment replaces any earlier handler, so repeated SetupList calls do not
            // stack callbacks.
            _list.EventFillData      = FillData;
            _list.EventFreeData      = FreeData;
   
            //init filter
            ResetFilter();
            int i = 0;
	        foreach(ItemInventory item in _inventoryList) {
	        	ItemData data = item.ItemData;
	        	// The type and class form one code. For example, _type 2 and _class 3 give 23. Any
	        	// code in the single-hand weapon range collapses to the single-hand tag, and
	        	// anything at or above the double-hand tag collapses to the double-hand tag.
	        	int itemType = data._type * 10 + data._class;
	        	if(itemType >= (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_SINGLE_HAND_WEAPON 
	        	   && itemType < (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_DOUBLE_HAND_WEAPON)
	        	{
	        		itemType = (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_SINGLE_HAND_WEAPON;
	        	}                                
                    
                else if(itemType >= (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_DOUBLE_HAND_WEAPON) {
	        		itemType = (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_DOUBLE_HAND_WEAPON;
	        	}
	            
	            switch(itemType)
	            {
                    case (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_SINGLE_HAND_WEAPON:
                      // Only a slot still at -1 is written, so the first matching row wins.
                      // Because the data is sorted, that is the first card of its category.
                      if(inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_SINGLE_WEAPON] == -1){
                          inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_SINGLE_WEAPON] = i;
                      }
                      break;
                     
                     case (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_DOUBLE_HAND_WEAPON:
                        if(inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_DOUBLE_WEAPON] == -1){
                          inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_DOUBLE_WEAPON] = i;
                        }
                        break;
                        
                    case (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_HELM:
                        if(inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_HELM] == -1){
                          inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_HELM] = i;
                        }
                        break;
                    
                    case (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_BREAST: 
                        if(inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_BREAST] == -1){
                          inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_BREAST] = i;
                        }
                        break; 
                      
                    case (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_SHOULDER: 
                        if(inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_SHOULDER] == -1){
                          inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_SHOULDER] = i;
                        }
                        break;
                      
                    case (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_ARM: 
                        if(inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_ARM] == -1){
                          inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_ARM] = i;
                        }
                        break;
                      
                    case (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_LEG: 
                        if(inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_LEG] == -1){
                          inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_LEG] = i;
                        }
                        break;
                        
                    case (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_ELEMENT: 
                        if(inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_ELEMENT] == -1){
                          inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_ELEMENT] = i;
                        }
                        break;
                        
                    case (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_DRUG:
                        if(inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_DRUG] == -1){
                          inventoryFilter[(int)InventoryFilterType.EW_INVENTORY_FILTER_DRUG] = i;
                        }
                        break;
                        
                     default:
                        break;
	            }
                // The counter advances for every item, including those falling to default, so it
                // stays equal to the row index.
                i = i + 1;
	        }//element
    	}//valid

        RefreshButtons();
    }
    
    public void SetBtnLinks()
    {
        ButtonLink equipBtn = _buttonEquip.GetComponent<ButtonLink>();
        ButtonLink updateBtn = _buttonUpgrade.GetComponent<ButtonLink>();
        ButtonLink sellBtn = _buttonSell.GetComponent<ButtonLink>();
        
        // All three action buttons get _upToItem set on their ButtonLink.
        equipBtn._upToItem = true;
        updateBtn._upToItem = true;
        sellBtn._upToItem = true;
    }
    
    public void OnItemSelected(ItemCardBoxController controller, ItemInventory item)
    {
        // During the tutorial UI, player taps are ignored; tutorial code selects items through
        // OnItemSelectedForce instead.
        if(TutorialManager.Instance.IsTutorialUI)
            return;
        
        OnItemSelectedForce(controller, item);
    }
    
    private IEnumerator BlockInput()
    {    
        // Set for five rendered frames: the loop yields null five times before clearing the flag.
        _blockInput = true;
        
        int index = 0;
        while(index < 5)
        {
            index ++;
            yield return null;
        }
        
        _blockInput = false;
    }
    
    private void SetSelectItemInventory(ItemInventory item)
    {
        _selectItemInventory = item;
    }
    
    public void OnItemSelectedForce(ItemCardBoxController controller, ItemInventory item)
    {
        //disable re-select
        if(item == _selectItemInventory)
            return;
        
        if(_blockInput)
            return;
        
        StartCoroutine(BlockInput());
        
        if(null != controller) 
        {            
            // The previous card is found by scanning the rows and is deselected first, so only one
            // card shows as selected.
            ItemCardBoxController lastSelectedCard = FindSelectedCard();
            if(null != lastSelectedCard)
            {
                lastSelectedCard.Selected = false;
            }
            
            _selectItemInventory = item;
            controller.Selected = true;
            
            SoundManager.Instance.PlaySoundEffect("ui_inventory_click");

            RefreshButtons();
        }
    }

    public ItemCardBoxController FindSelectedCard()
    { 
        // A linear scan comparing ItemInventory references. Returns null when nothing is selected
        // or no row holds the selected item.
        ItemCardBoxController result = null;
        
        if(_selectItemInventory != null)
        {
            for(int i = 0; i < _list.Count; i ++ )
            {
                ItemCardBoxController itemCardController = 
                        (_list.GetItem(i) as IUIObject).gameObject.GetComponent<ItemCardBoxController>();
                                          
                if(itemCardController.ItemInventory == _selectItemInventory)
                    return itemCardController;
            }
        }
        
        return result;
    }
    
    /* tutorial */
    public void Tutorial_click_store()
    {
        //reset item to null to hightlight upgrade button
        if(_selectItemInventory != null)
        {
            _selectItemInventory = null;
            RefreshButtons();
        }
    }
    
    /// <summary>
    /// refresh the focus status of Equip and Upgrade buttons
    /// </summary>
    public void RefreshButtons()
    {
        // With no selection, all three actions are disabled.
        if(_selectItemInventory == null)
        {
           _buttonEquip.controlIsEnabled = false;
            _buttonEquipText.Color = _buttonDisableColor;
           _buttonUpgrade.controlIsEnabled = false;
            _buttonUpgradeText.Color = _buttonDisableColor;
           _buttonSell.controlIsEnabled = false;
            _buttonSellText.Color = _buttonDisableColor;
        }
        else 
        {
            ItemData itemData = _selectItemInventory.ItemData;
            ItemData.ItemType type = ItemData.GetItemType(itemData);
            if(type == ItemData.ItemType.Weapon || type == ItemData.ItemType.Armor)
            {
                bool canEquip = false;
                if(itemData._nameId == "DH_warrior0")
                {
                    canEquip = true;
                }
                
                int playerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
                bool isEnableLevel = false;
                if(type == ItemData.ItemType.Weapon)
                {
                    WeaponData weapon = (WeaponData)itemData;
                    
                    // isEnableLevel ends up true when the player's level is below the item's
                    // _enableLevel, and then Equip is disabled. For example, player level 5 with
                    // _enableLevel 8 gives true.
                    if(playerLevel < weapon._enableLevel)
                    {
                        isEnableLevel = true;
                    }
                    
                }else
                {
                    ArmorData armor = (ArmorData)itemData;                    
                    if(playerLevel < armor._enableLevel) 
                    {
                        isEnableLevel = true;
                    }
                }

                ItemInfo itemInfo = _selectItemInventory.ItemInfo;
                // An equipped item can be neither equipped again nor sold.
                if(itemInfo.IsEquiped)
                {
                   
                    _buttonEquip.controlIsEnabled = false;
                    _buttonEquipText.Color = _buttonDisableColor;
                    _buttonSell.controlIsEnabled = false;
                    _buttonSellText.Color = _buttonDisableColor;
                }
                else
                {
                    if(isEnableLevel)
                    {                       
                        _buttonEquip.controlIsEnabled = false;
                        _buttonEquipText.Color = _buttonDisableColor;
                    }
                    else
                    {                        
                        _buttonEquip.controlIsEnabled = true;
                        _buttonEquipText.Color = _buttonEnableColor;
                    }
                    
                    if(canEquip)
                    {
                        _buttonSell.controlIsEnabled = true;
                        _buttonSellText.Color = _buttonEnableColor;
                    }
                    else
                    {
                        _buttonSell.controlIsEnabled = true;
                        _buttonSellText.Color = _buttonEnableColor;
                    }
                }
                
                //update button
                int grade = itemData._level;
                EquipAttList att = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(itemInfo).EquipAttList;
                int count = 0;
                foreach(EquipAttributes att_item in att._equipAttributes)
                {
                    if(!att_item.IsNature){
                        count ++;
                    }
                }
               
		        //not forge sum exceeds its level + 2 
                if(count < (grade + 2))
                {                   
                    if(type == ItemData.ItemType.Weapon) {
                        WeaponData weapon = (WeaponData)itemData;
                        if(weapon._enableLevel <= playerLevel) {
                            _buttonUpgrade.controlIsEnabled = true;
                            _buttonUpgradeText.Color = _buttonEnableColor;
                        }
                        else {
                            _buttonUpgrade.controlIsEnabled = false;
                            _buttonUpgradeText.Color = _buttonDisableColor;
                        }
                    }
                    else {
                        ArmorData armor = (ArmorData)itemData;
                        if(armor._enableLevel <= playerLevel && !canEquip) {
                            _buttonUpgrade.controlIsEnabled = true;
                            _buttonUpgradeText.Color = _buttonEnableColor;
                        }
                        else {
                            _buttonUpgrade.controlIsEnabled = false;
                            _buttonUpgradeText.Color = _buttonDisableColor;
                        }
                    }
                }
                else
                {
                    _buttonUpgrade.controlIsEnabled = false;
                    _buttonUpgradeText.Color = _buttonDisableColor;
                }
                
                //tutorial
                if(TutorialManager.Instance.IsTutorialUI)
                {
                    if(!itemInfo.IsEquiped) {
                        _buttonEquip.controlIsEnabled = false;
                        _buttonEquipText.Color = _buttonDisableColor;
                        _buttonUpgrade.controlIsEnabled = false;
                        _buttonUpgradeText.Color = _buttonDisableColor;
                        _buttonSell.controlIsEnabled = false;
                        _buttonSellText.Color = _buttonDisableColor;
                    }
                    else {
                        _buttonEquip.controlIsEnabled = false;
                        _buttonEquipText.Color = _buttonDisableColor;
                        _buttonUpgrade.controlIsEnabled = true;
                        _buttonUpgradeText.Color = _buttonEnableColor;
                        _buttonSell.controlIsEnabled = false;
                        _buttonSellText.Color = _buttonDisableColor;
                    }
                }
                
            }
            else if(type == ItemData.ItemType.Element)
            {
                // An element can be upgraded when the held amount covers both recipe counts. For
                // example, counts 3 and 2 need 5, so an amount of 5 enables Upgrade and 4 does
                // not. A missing recipe or the item named element_dragon keeps Upgrade disabled,
                // and elements can never be equipped or sold.
                ElementConstructionData tableData = 
                        CraftManager.GetElementConstructionData(itemData._nameId);
                
                int needCount = 0;
                if(tableData != null)
                {
                    needCount = tableData._elementCount1 + tableData._elementCount2;
                }
                int localCount = _selectItemInventory.Amount;
               
                _buttonEquip.controlIsEnabled = false;
                _buttonEquipText.Color = _buttonDisableColor;
                if(tableData != null && localCount >= needCount 
                   && itemData._nameId != "element_dragon")
                {                    
                    _buttonUpgrade.controlIsEnabled = true;
                    _buttonUpgradeText.Color = _buttonEnableColor;
                }
                else
                {
                    _buttonUpgrade.controlIsEnabled = false;
                    _buttonUpgradeText.Color = _buttonDisableColor;
                }
                    
                _buttonSell.controlIsEnabled = false;
                _buttonSellText.Color = _buttonDisableColor;
            }
            else
            {
               // Any other item type gets all three actions disabled.
               _buttonEquip.controlIsEnabled = false;
               _buttonEquipText.Color = _buttonDisableColor;
               
               _buttonUpgrade.controlIsEnabled = false;
               _buttonUpgradeText.Color = _buttonDisableColor;
                
               _buttonSell.controlIsEnabled = false;
               _buttonSellText.Color = _buttonDisableColor;
            }
        }
    }
    
    public void OnItemRemoved()
    {
        // Called after the selected item leaves the inventory, so the buttons never act on an item
        // that no longer exists.
        _selectItemInventory = null;
        RefreshButtons();
    }

    // Update is called once per frame
    void Update()
    {
               
    }
    
    public void Equip()
    {
        // The same guards as the other actions: the overlay, the input block and an empty
        // selection.
        if(PluginManager.Instance.IsTapJoyOpen())
            return;
        
        if(_blockInput)
            return;

        if(_selectItemInventory == null)
            return;
            
        StartCoroutine(BlockInput());
        
        if(_selectItemInventory != null)
        {
            ItemData data = _selectItemInventory.ItemData;
            ItemInfo info = _selectItemInventory.ItemInfo;
            
            if(null != data)
            {
                ItemData.ItemType type = ItemData.GetItemType(data);
                if(type == ItemData.ItemType.Weapon)
                {
                    // Weapons and armor equip through the same call; other types only play the
                    // sound.
                    GameManager.Instance.PlayerProfile.EquipItem(data, info);
                }
                else if(type == ItemData.ItemType.Armor)
                {
                    GameManager.Instance.PlayerProfile.EquipItem(data, info);
                }
                
                SoundManager.Instance.PlaySoundEffect("ui_equip");

            }
        }

        // Equipping changes the equipped marks on cards, which buttons are valid, the player
        // preview and the store's basic values, so all four are refreshed.
        RefreshEquipInfo();
        RefreshButtons();
        PlayerSimple.Instance.UpdateEquips();
        StoreUIController.Instance.RefreshBasicValue();
    }
    
    public void UpGrade()
    {
        if(PluginManager.Instance.IsTapJoyOpen())
            return;
        
        if(_blockInput) 
            return;
        
        if(_selectItemInventory == null)
            return;
        
        ItemData.ItemType type = ItemData.GetItemType(_selectItemInventory.ItemData);
        if(type != ItemData.ItemType.Armor && type != ItemData.ItemType.Weapon 
           && type != ItemData.ItemType.Element) 
        {
            return;
        }

        //check the equipment forge sum
        if(type == ItemData.ItemType.Armor || type == ItemData.ItemType.Weapon)
        {
            // Mirrors the RefreshButtons rule, using GetForgedTime against level + 2, so a fully
            // forged weapon or armor cannot open the upgrade screen. Elements skip this check.
            if(_selectItemInventory.GetForgedTime() >= (_selectItemInventory.ItemData._level + 2))
                return; 
        }

        StartCoroutine(BlockInput());

        // tutorial
        if(TutorialManager.Instance.IsTutorialUI) {
            TutorialManager.Instance.ExitTutorialUI("click_upgrade_60");
            TutorialManager.Instance.EnterTutorialUI("show_upgrade_70");
        }

        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        // The upgrade panel is set up from the current selection before the screen switches to it.
        EquipmentUpgradeController.Instance.SetupPanel();
        HomeUIController.Instance.GoToEquipmentUpgrade();
    }
    
    public void Sell()
    {
        if(PluginManager.Instance.IsTapJoyOpen())
            return;
        
        if(_blockInput)
            return;
        
        if(_selectItemInventory == null) 
            return;
        
        ItemData.ItemType type = ItemData.GetItemType(_selectItemInventory.ItemData);
        // Only unequipped weapons and armor can be sold.
        if(type != ItemData.ItemType.Armor && type != ItemData.ItemType.Weapon)
            return;
        
        if(_selectItemInventory.ItemInfo.IsEquiped)
            return;

        StartCoroutine(BlockInput());
        
        ItemData itemData = _selectItemInventory.ItemData;
        ItemInfo itemInfo = _selectItemInventory.ItemInfo;
        
        //get sell cost
        int score = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(itemInfo).GetScore ();
        // The price is the item's score times its _sellPrice factor, truncated. For example, score
        // 250 and factor 0.4 give 100 soft currency.
        int sell = (int)(score * itemData._sellPrice);
        GameManager.Instance.PlayerProfile.AddSoftCurrency(sell);
        PluginManager.Instance.trackGainSc("Equipment_Sold",sell);
        
        GameManager.Instance.PlayerProfile.RemoveItemInventory(itemInfo);
        // The data is rebuilt after removal and before the list count is reset, so FillData never
        // indexes past the shorter list. The selection is then cleared, because the sold item is
        // gone.
        RefreshInventoryList();
       
        _list.ResetListCount(_inventoryList.Count); 
        
        OnItemRemoved();

        SoundManager.Instance.PlaySoundEffect("ui_inventory_sell");
        PopupManager.Instance.ShowHcScPopup(0, sell, _buttonSell.transform.position);
        HomeUIController.Instance.RefreshInventoryCountText();
    }
    
    /// <summary>
    /// Uses the same drug filter as SetupList, but does not re-sort the inventory or recompute
    /// inventoryFilter.
    /// </summary>
    public void RefreshInventoryList(){
        // free old test all the time, in case we forget to call free
        if (null != _inventoryList) {
            _inventoryList.Clear();
            _inventoryList = null;
        }

        PlayerInventory thePlayerInv = GameManager.Instance.PlayerProfile.PlayerInventory;
        _inventoryList = new List<ItemInventory>();
        List<ItemInventory> tempInventoryList = thePlayerInv.Inventory;
           
        foreach(ItemInventory item in tempInventoryList) {
    	    if(item.ItemData._class != (int)ItemData.ClassTyep.EC_DRUG) {
    	   	    _inventoryList.Add(item);
    	    }
        }
    }
    
    public void ClosePopup()
    {
        PopupManager.Instance.Close();
    }

    #region tutorial
    public void EnterTutorialUpgrade()
    {
        if(TutorialManager.Instance.IsTutorialUI)
        {
            TutorialManager.Instance.EnterTutorialUI("click_upgrade_60");
              
            // Requires at least one row. The first card is selected through the Force path,
            // because OnItemSelected ignores taps during the tutorial.
            GameObject button = (_list.GetItem(0) as IUIObject).gameObject;
            if(null != button)
            {
                ItemCardBoxController buttonController = button.GetComponent<ItemCardBoxController>();                
                OnItemSelectedForce(buttonController, buttonController.ItemInventory);
            }
        }
    }
    #endregion

    public void RefreshEquipInfo()
    {
        // Assumes every row object carries an ItemCardBoxController; a row without one would throw
        // here.
        for(int i = 0; i < _list.Count; i ++) {
            ItemCardBoxController itemCardController = 
                    (_list.GetItem(i) as IUIObject).gameObject.GetComponent<ItemCardBoxController>();
            itemCardController.RefreshEquipInfo();
        }
    }

    public void RefreshCountInfo()
    {
        for(int i = 0; i < _list.Count; i ++) {
            ItemCardBoxController itemCardController = 
                    (_list.GetItem(i) as IUIObject).gameObject.GetComponent<ItemCardBoxController>();
            itemCardController.RefreshCountInfo();
        }       
    }
            
    public void ResetNewInfo(){
        PlayerInventory  playerInv = GameManager.Instance.PlayerProfile.PlayerInventory;
        List<ItemInventory> tempInventoryList = playerInv.Inventory;
        
        // Clears the mark on every inventory item, including the drug items that the list hides.
        foreach(ItemInventory item in tempInventoryList) {
            item.IsNew = false;
        }
    }

    public void JumpTo(InventoryFilterType filter)
    {
    	if (PluginManager.Instance.IsTapJoyOpen()) 
    	    return;

        // A slot at -1 means no item of that category, so nothing scrolls or plays. The filter
        // panel is hidden in either case.
        if(inventoryFilter[(int)filter] != -1)
        {
           SoundManager.Instance.PlaySoundEffect("ui_button_normal03");
           _list.ScrollToItemIndex(inventoryFilter[(int)filter], 1.0f);
        }
        
        InventoryFilterController.Instance.HideFilter();
    }
    
    public void JumpToSingleWeapon()
    {
        JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_SINGLE_WEAPON);
    }
    
    public void JumpToDoubleWeapon()
    {
        JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_DOUBLE_WEAPON);
    }
    
    public void JumpToHead()
    {
        JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_HELM);
    }
    
    public void JumpToBreast()
    {
        JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_BREAST);
    }
    
    public void JumpToShoulder()
    {
        JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_SHOULDER);
    }

    public void JumpToArm()
    {
        JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_ARM);
    }
    
    public void JumpToLeg()
    {
        JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_LEG);
    }
    
    public void JumpToElement()
    {
        JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_ELEMENT);
    }
    
    public void JumpToDrug()
    {
        JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_DRUG);
    }

    public void ResetFilter()
    {
        // Writes -1 into all nine slots, which marks every category as having no item until
        // SetupList fills them.
        int count = inventoryFilter.Length;
        for(int i = 0; i < count; i ++  )
        {
            inventoryFilter[i] = -1;
        }
    }
    
    public int GetItemTypeInventory(ItemData data)
    {
        // Uses the same collapse as SetupList. For example, any code from the single-hand tag up
        // to just below the double-hand tag returns the single-hand tag, and every higher code
        // returns the double-hand tag.
        int itemType = data._type * 10 + data._class;
        if(itemType >= (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_SINGLE_HAND_WEAPON 
	        && itemType < (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_DOUBLE_HAND_WEAPON)
        {
	        itemType = (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_SINGLE_HAND_WEAPON;
        }                                
        else if(itemType >= (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_DOUBLE_HAND_WEAPON) 
	    {
	        itemType = (int)ItemData.EquipTypeTag.EC_EQUIP_TYPE_DOUBLE_HAND_WEAPON;
	    }
        
        return itemType;
    }

    #endregion
		#region about videos
		public void FreeGemTapped()
		{        
            // The popup is closed first, then the free-credits offer is launched through
            // AttemptNetworkAction.
            PopupManager.Instance.Close();
            TapJoyTapped();
		}

		public void TapJoyTapped()
		{
			GameManager.Instance.AttemptNetworkAction(Zenmetor.Plugins.AAds.Advertising.LaunchGetFreeCredits);
		}

		public void AdColonyTapped()
		{      
            // Closes the popup before the video is shown through PluginManager.
            PopupManager.Instance.Close();
            PluginManager.Instance.ShowAdColony();
		}

        
		#endregion
	

}
