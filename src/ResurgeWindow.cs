/*
 * Drives the window shown when the player dies or a boss rush timer runs out. Show picks revive or
 * time-up mode, which sets the texts and points _button2 at OnRevive or OnAddTime, then rebuilds a
 * scroll list of the box and the loot in the temporary inventory. MoveIn and MoveOut park the
 * window on or off screen and pass gamepad focus to or from _handControl. _isOutOfScreen blocks
 * the paid actions while the window is hidden. Giving up goes through a yes/no popup that hides
 * the window and restores it if the player picks No.
 */
using UnityEngine;

public class ResurgeWindow : MonoBehaviour {

	public GameObject _box;
	public GameObject _resurgePanel;
	public UIScrollList _scollList;
	
	public SpriteText _title;
	public SpriteText _context;
	public SpriteText _tipText;
	public SpriteText _button1Text;
	public SpriteText _button2Text;
	public SpriteText _hcValue;
	public SpriteText _hcFree;
	
	public UIButton _button1;
	public UIButton _button2;
	public UIButton _buttonChangeCamera;
	public SpriteText _buttonChangeCameraText;
	
	public HandControl _handControl;
	
	
	public ButtonLink _cameraBtnLink;
	public ButtonLink _reviveBtnLink;
	public ButtonLink _giveupBtnLink;
	
	/// <summary>
	/// Width of one list panel, taken from the instantiated template in Show and used to total the
	/// width of the list.
	/// </summary>
	private float _panelW;
	private Vector3 _oldPos;
	/// <summary>
	/// True while the window is parked off screen; OnRevive and OnAddTime return early when it is
	/// set.
	/// </summary>
	private bool _isOutOfScreen;
	
	/// <summary>
	/// True while the give-up popup is open; MoveOut keeps gamepad focus when it is set.
	/// </summary>
	private bool _isShowingGiveup;
	/// <summary>
	/// Remembers which mode Show chose so DoGiveUp can pass it to IntentionManager.
	/// </summary>
	private bool _isTimeUp;

	public bool IsShowingGiveUp{
		get{return _isShowingGiveup;}
	}
	
	// Use this for initialization
	void Start () {	
		
		// Recorded before MoveOut below, which moves the window away from it; IsShowing relies on
		// its z being positive.
		_oldPos = transform.position;

        // The viewable width must be set before SetupCameraAndSizes so the list is sized to the
        // screen.
        _scollList.viewableArea.x = Screen.width;

		_scollList.SetupCameraAndSizes();
		
		_button1.scriptWithMethodToInvoke = this;
		_button1.methodToInvoke = "OnGiveUp";
		
		// The method _button2 calls is assigned per mode by setTimeUp or setRevive when Show runs.
		_button2.scriptWithMethodToInvoke = this;
		
		_buttonChangeCamera.scriptWithMethodToInvoke = this;
		_buttonChangeCamera.methodToInvoke = "OnChangeCamara";
		_buttonChangeCameraText.Text = LanguageTextManager.GetString("IDS_DIED_CAMERA");
		
		_button1Text.Text = LanguageTextManager.GetString("IDS_BUTTON_GIVE_UP");
		_hcFree.Text = LanguageTextManager.GetString("IDS_FREE");
		
		MoveOut();
	}
	
	/// <summary>
	/// Time-up mode turns _button2 into an add-time button and hides the camera switch. It
	/// re-enables _button2 whatever state an earlier showing left it in.
	/// </summary>
	private void setTimeUp()
	{
		_isTimeUp = true;
		_title.Text = LanguageTextManager.GetString("IDS_NAME_BOSS_RUSH_TIME_OVER");
		_button2Text.Text = LanguageTextManager.GetString("IDS_NAME_BOSS_RUSH_ADD_TIME");
		_button2.methodToInvoke = "OnAddTime";
		
		_tipText.Text = string.Empty;
		_button2.enabled = true;
		_button2.controlIsEnabled = true;
		
		_context.Text = LanguageTextManager.GetString("IDS_NAME_BOSS_RUSH_LOOT");
		
		_buttonChangeCamera.gameObject.SetActive(false);
		_buttonChangeCameraText.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Revive mode points _button2 at OnRevive and decides which controls and pad links exist.
	/// </summary>
	private void setRevive()
	{
		_isTimeUp = false;
		_button2.methodToInvoke = "OnRevive";
		_context.Text = LanguageTextManager.GetString("IDS_INFO_LOSE_WARNING");
		_title.Text = LanguageTextManager.GetString("IDS_INFO_MC_DEAD");
		if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay)
		{
			_tipText.Text = LanguageTextManager.GetString("IDS_INFO_LOSE_WARNING_MULTI");
		}
		else
		{
			_tipText.Text = string.Empty;
		}
		
		_button2Text.Text = LanguageTextManager.GetString("IDS_BUTTON_REVIVE");
		
		// With UsingVALMELOR, only the camera button's visibility changes, following the
		// multiplayer mode; the pad links are left as they were.
		if(VALMELORNetworkManager.UsingVALMELOR)
		{
			if( VALMELORNetworkManager.Instance.IsMultiplayerMode)
			{
				_buttonChangeCamera.gameObject.SetActive(true);
				_buttonChangeCameraText.gameObject.SetActive(true);
			}
			else
			{
				_buttonChangeCamera.gameObject.SetActive(false);
				_buttonChangeCameraText.gameObject.SetActive(false);
			}
		}
		else if(NetworkManager.Instance.IsMultiplayerEnabled)
		{
			
			// In multiplayer, the camera button sits between give-up and revive in pad navigation,
			// and revive is enabled only when the balance covers GetReviveHc.
			_buttonChangeCamera.gameObject.SetActive(true);
			_buttonChangeCameraText.gameObject.SetActive(true);
			
			_giveupBtnLink._left = _cameraBtnLink;
			
			_reviveBtnLink._right = _cameraBtnLink;
			
			if(GameManager.Instance.PlayerProfile.CurrentHardCurrency >= GameManager.Instance.PlayerProfile.GetReviveHc()){
				_reviveBtnLink._button.controlIsEnabled = true;
			}else{
				_reviveBtnLink._button.controlIsEnabled = false;
			}
		}
		else
		{
			_buttonChangeCamera.gameObject.SetActive(false);
			_buttonChangeCameraText.gameObject.SetActive(false);
			
			// In single player, give-up and revive link directly to each other.
			_giveupBtnLink._left = _reviveBtnLink;
			_reviveBtnLink._right = _giveupBtnLink;
		}
	}
	
	public void OnChangeCamara()
	{
		CombatController.Instance.ChangeCameraFollow();
	}
	
	/// <summary>
	/// Clears the give-up flag and tells the tutorial the revive button was not used. It asks for
	/// confirmation when a PopupManager exists and otherwise gives up at once. The boss rush timer
	/// is hidden in either case.
	/// </summary>
	public void OnGiveUp()
	{
		_isShowingGiveup = false;
		TutorialManager.Instance.OnReviveButton(false);
		if(PopupManager.Instance != null)
		{
			ShowGiveUpPopup();
		}
		else
		{
			DoGiveUp();
		}
		
		BossRushTimerController.Instance.hide();
	}
	
	/// <summary>
	/// Closes any popup and gives up the combat. It passes the time-up flag to IntentionManager
	/// before onExitCombat so the exit knows which mode ended.
	/// </summary>
	void DoGiveUp()
	{
		if(PopupManager.Instance != null)
			PopupManager.Instance.Close();
		CombatController.Instance.GiveUp();
		IntentionManager.Instance.IsTimeUp =  _isTimeUp;
		IntentionManager.Instance.onExitCombat();
	}
	
	/// <summary>
	/// The first revive is free and sets UseRreeHcToRevive. Later revives charge GetReviveHc, or
	/// open the need-currency popup when the balance is short. Without a GameManager the player
	/// revives with no charge.
	/// </summary>
	void OnRevive()
	{
		if(_isOutOfScreen)
			return;
				
		if(GameManager.Instance != null)
        {
            if (!GameManager.Instance.PlayerProfile.UseRreeHcToRevive) {
                GameManager.Instance.PlayerProfile.UseRreeHcToRevive = true;
                DoRevive();
            } else {
			    int price = GameManager.Instance.PlayerProfile.GetReviveHc();
					
			    if(GameManager.Instance.PlayerProfile.CurrentHardCurrency >= price)
			    {
				    GWalletHelper.SubtractCurrency(price, "DEBIT_IN_APP_PURCHASE", "Revive");
				    CombatController.Instance.UseHcInGame(price);
					int players = GameManager.Instance.GetPlayerCount();
				    PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_IN_GAME,
			                                            PluginManager.HcConsumeType2.revive,
			                                            price,
														players);
                    PluginManager.Instance.trackInMissionAction("Revive_Used");
				    DoRevive();
			    }
			    else
			    {
				    ShowNeedHc();
			    }
            }
        }
        else
        {
            DoRevive();
        }
	}
	
	/// <summary>
	/// Add-time goes ahead when the balance covers BossRushAddTimeCost; otherwise the need-currency
	/// popup opens.
	/// </summary>
	void OnAddTime()
	{
		if(_isOutOfScreen)
			return;
		
		int price = GameManager.Instance.LateGameConst.BossRushAddTimeCost;
		if(GameManager.Instance.PlayerProfile.CurrentHardCurrency >= price)
		{
			CombatController.Instance.addBossRushTime();
		}
		else
		{
			ShowNeedHc();
		}
	}
	
	private void DoRevive()
	{
		CombatController.Instance.Revive();
	}
	
	/// <summary>
	/// Replaces any open popup with a yes/no offer: Yes goes to DoBuy and the purchase
	/// confirmation, and No goes to DoClosePopup.
	/// </summary>
	public void ShowNeedHc()
	{
		PopupManager.Instance.Close();

		// PvM Need HC
		string content = LanguageTextManager.GetString("IDS_POPUP_BU_HC_ANDROID");

		ButtonConfig yesButton = new ButtonConfig();
		yesButton._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
		yesButton.script = this;
		yesButton._method = "DoBuy";
		ButtonConfig noButton = new ButtonConfig();
		noButton._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
		noButton.script = this;
		noButton._method = "DoClosePopup";
		
		PopupManager.Instance.ShowPopup(string.Empty, 
			content, 
			string.Empty, string.Empty,
			null, yesButton,
			null, noButton, null);
	}
	
	void DoBuy()
	{
		PopupManager.Instance.Close();
		IAPManager.Instance.ShowIapPurchaseConfirmHc();
	}
	
	/// <summary>
	/// _isShowingGiveup is set before MoveOut, so the window hides without dropping gamepad focus.
	/// Yes goes to DoGiveUp and No goes to DoClosePopup.
	/// </summary>
	public void ShowGiveUpPopup()
	{
		CombatController.Instance.isShowingGiveUpPopUp = true;
		_isShowingGiveup = true;
		MoveOut();
		PopupManager.Instance.Close();
		string content = LanguageTextManager.GetString("IDS_POPUP_EXIT");

		ButtonConfig yesButton = new ButtonConfig();
		yesButton._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
		yesButton.script = this;
		yesButton._method = "DoGiveUp";
		ButtonConfig noButton = new ButtonConfig();
		noButton._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
		noButton.script = this;
		noButton._method = "DoClosePopup";
		
		PopupManager.Instance.ShowPopup(string.Empty, 
			content, 
			string.Empty, string.Empty,
			null, yesButton,
			null, noButton, null);
	}
	
	/// <summary>
	/// Dismisses the popup and brings the window back, with MoveIn restoring gamepad focus.
	/// </summary>
	private void DoClosePopup() {
		_isShowingGiveup = false;
		PopupManager.Instance.Close();
		CombatController.Instance.isShowingGiveUpPopUp = false;
		MoveIn();
	}
	
	/// <summary>
	/// Sets the mode, shows either the price or the free label, moves the window in, then rebuilds
	/// the loot list from scratch.
	/// </summary>
	public void Show(bool isTimeUp)
	{
		if(isTimeUp)
		{
			setTimeUp();
			// Time-up mode always shows this fixed price text and never the free label.
			_hcValue.Text = "# x5";
			_hcFree.Hide(true);
			_hcValue.Hide(false);
		}
		else
		{
			setRevive();
			if(GameManager.Instance != null)
			    _hcValue.Text = "# x" + GameManager.Instance.PlayerProfile.GetReviveHc().ToString();
			// The free label shows until the free revive has been used, which matches the check in
			// OnRevive.
			if(GameManager.Instance.PlayerProfile.UseRreeHcToRevive) {
				_hcFree.Hide(true);
				_hcValue.Hide(false);
			} else {
				_hcFree.Hide(false);
				_hcValue.Hide(true);
			}
		}
		
		MoveIn();
		// Old entries are cleared so repeated Show calls do not stack panels.
		_scollList.ClearList(true);
		
		float _TotalW = 0;
		// The panel and box are instantiated even when they end up discarded, because their sizes
		// set _panelW and the icon size used for every item.
		GameObject boxPanel = GameObject.Instantiate(_resurgePanel) as GameObject;
		_panelW = boxPanel.GetComponent<UIListItem>().width;
		
		GameObject boxBtn = GameObject.Instantiate(_box) as GameObject;
		PackedSprite boxBtnPackSp = boxBtn.GetComponent<PackedSprite>();
		float icon_W = boxBtnPackSp.width;
		float icon_H = boxBtnPackSp.height;
		
		// The box panel is added only while the box is unopened, and it counts toward the total
		// width.
		if(!CombatController.Instance.BoxIsOpen)
		{
			boxBtn.transform.parent = boxPanel.transform.FindChild("Icon");
			boxBtn.transform.localPosition = Vector3.zero;
			boxBtn.transform.localRotation = Quaternion.identity;
			_TotalW += _panelW;
			_scollList.AddItem(boxPanel);
		}
		else
		{
			GameObject.Destroy(boxBtn);
			GameObject.Destroy(boxPanel);
		}
		
		// Sorting first makes the list order follow item score.
		GameManager.Instance.PlayerProfile.TempInventory.SortByScore();
		if(GameManager.Instance != null)
		{
			foreach(ItemInventory inventory in GameManager.Instance.PlayerProfile.TempInventory.Inventory)
			{
				GameObject _prefab = inventory.ItemData.PicPrefab;
		        // Items without a picture prefab are logged and left out, adding no width.
		        if(_prefab != null)
		        {
					GameObject refPanel = GameObject.Instantiate(_resurgePanel) as GameObject;
					_TotalW += _panelW;
					
					Transform refIconRoot;
					refIconRoot = refPanel.transform.FindChild("Icon");
			        GameObject icon = GameObject.Instantiate(_prefab) as GameObject;
					icon.transform.parent = refIconRoot;
					// Layering by z: background at 0, icon at -1, weapon mask at -2, count text at
					// -3.
					icon.transform.localPosition = new Vector3(0, 0, -1f);
					icon.transform.localRotation = Quaternion.identity;
					PackedSprite pkSp = icon.GetComponent<PackedSprite>();
					pkSp.SetSize(icon_W, icon_H);
					ItemData.ItemType type = (ItemData.GetItemType(inventory.ItemData));
					if(type == ItemData.ItemType.Armor)
					{
						ArmorData armorData = (ArmorData)inventory.ItemData;
						GameObject colorBg = GameObject.Instantiate(CombatController.Instance._combatBag.GetBgColorPrefab(armorData._rareColor)) as GameObject;
						colorBg.transform.parent = refIconRoot;
						colorBg.transform.localPosition = new Vector3(0,0,0);
						colorBg.transform.localRotation = Quaternion.identity;
					}
					else if(type == ItemData.ItemType.Weapon)
					{
						WeaponData weaponData = (WeaponData)inventory.ItemData;
						GameObject colorBg = GameObject.Instantiate(CombatController.Instance._combatBag.GetBgColorPrefab(weaponData._rareColor)) as GameObject;
						colorBg.transform.parent = refIconRoot;
						colorBg.transform.localPosition = new Vector3(0,0,0);
						colorBg.transform.localRotation = Quaternion.identity;
		
						GameObject mask = GameObject.Instantiate(inventory.ItemData.MaskPrefab) as GameObject;
						mask.transform.parent = refIconRoot;
						mask.transform.localPosition = new Vector3(0,0,-2f);
						mask.GetComponent<PackedSprite>().Color = inventory.ItemData._maskColor;
						mask.GetComponent<PackedSprite>().SetSize(icon_W, icon_H);
					}
					else
					{
						GameObject colorBg = GameObject.Instantiate(CombatController.Instance._combatBag.GetBgColorPrefab(1)) as GameObject;
						colorBg.transform.parent = refIconRoot;
						colorBg.transform.localPosition = new Vector3(0,0,0);
						colorBg.transform.localRotation = Quaternion.identity;
					}
					
					// Weapons and armor get no count; other items show an amount label such as x3
					// at the panel corner.
					if(type == ItemData.ItemType.Weapon || type == ItemData.ItemType.Armor)
					{
					
					}
					else
					{
						GameObject scollListCount = GameObject.Instantiate(CombatController.Instance._combatBag._textNumber) as GameObject;
						scollListCount.transform.parent = refIconRoot;
						scollListCount.transform.localPosition = new Vector3(35,-35,-3);
						scollListCount.transform.localRotation = Quaternion.identity;
						
						SpriteText countText = scollListCount.GetComponent<SpriteText>();
						countText.Text = "x" + inventory.Amount.ToString();
					}
					
					_scollList.AddItem(refPanel);
		        }
		        else{
			        Debug.LogError("PicPrefab is null");
		        }
			}
		}
		
		// Visible width in UI units for a view 640 units tall; the 1f makes the division floating
		// point. For example, 1024x768 gives 853.3, and three panels of 200 (600 in total) are
		// offset by 126.7 to center them, while a list wider than the view starts at 0.
		float viewableW = Screen.width * 1f/Screen.height * 640f;
		if(_TotalW < viewableW)
		{
			Vector3 pos = _scollList.transform.localPosition;
			pos.x = (viewableW - _TotalW)/2;
			_scollList.transform.localPosition = pos;
		}
		else
		{
			Vector3 pos = _scollList.transform.localPosition;
			pos.x = 0;
			_scollList.transform.localPosition = pos;
		}
	}
	
	/// <summary>
	/// The window counts as shown when z is above zero, as restored by MoveIn.
	/// </summary>
	public bool IsShowing()
	{
		if(transform.position.z > 0)
			return true;
			
		return false;	 
	}
	
	/// <summary>
	/// Hides the window by mirroring z and also zeroes x and y. Gamepad focus is released unless
	/// the give-up popup is showing.
	/// </summary>
	public void MoveOut()
	{
		_isOutOfScreen = true;
		transform.position = new Vector3(0, 0, -_oldPos.z);
		if(!_isShowingGiveup)
			IGMPadCtrlManager.Instance.CurPadCtrl = null;
	}
	
	/// <summary>
	/// Reports the _isOutOfScreen flag rather than the position.
	/// </summary>
	public bool isShow()
	{
		return !_isOutOfScreen;	
	}
	
	/// <summary>
	/// Restores the position, marks resurge as the menu now showing and gives gamepad focus to
	/// _handControl.
	/// </summary>
	public void MoveIn()
	{
		_isOutOfScreen = false;
		transform.position = _oldPos;
		CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.RESURGE;
		IGMPadCtrlManager.Instance.CurPadCtrl = _handControl;
	}
}
