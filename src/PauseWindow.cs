/*
 * Drives the in-combat pause menu: resume, leaving for a menu after a yes/no confirmation, music
 * and sound toggles, and attack and defend buff purchases. Awake builds two PromotionUI price
 * displays. Start localizes labels, wires buttons to methods by name, records the shown position
 * and parks the window off screen. Show and MoveIn bring the window back and register the price
 * displays with the "Buff_potions_discount" promotion, while MoveOut unregisters them and hides
 * the window again. Update polls Escape once the tutorial UI is finished, and isShowingAnyPopUp
 * records whether the exit confirmation is open so Escape can close it.
 */
using UnityEngine;

public class PauseWindow : MonoBehaviour {
	public SpriteText _title;
	public UIButton _button1;
	public SpriteText _button1Text;
	public UIButton _button2;
	public SpriteText _button2Text;
	public UIButton _button3;
	public SpriteText _button3Text;
	public UIButton _button4;
	public SpriteText _button4Text;
	
	/// <summary>
	/// Position captured in Start while the window is shown. MoveIn restores it and MoveOut mirrors
	/// its z, so IsShowing depends on this z being positive.
	/// </summary>
	private Vector3 _oldPos;
	/// <summary>
	/// Set while the exit confirmation popup is open; updateInput and OnSelectNo clear it.
	/// </summary>
	public bool isShowingAnyPopUp;
	public SpriteText _buffTitle;
	public SpriteText _buffTip;
	public SpriteText _buffAttackTip;
	public SpriteText _buffAttackNumber;
	public SpriteText _buffAttackBuy;
	public SpriteText _buffAttackUsed;
	public UIButton _buffAttackButton;
	public SpriteText _buffDefendTip;
	public SpriteText _buffDefendNumber;
	public SpriteText _buffDefendBuy;
	public SpriteText _buffDefendUsed;
	public UIButton _buffDefendButton;
	
	
	/// <summary>
	/// Price displays for the two buffs, created in Awake and registered with the discount
	/// promotion only while the window is moved in.
	/// </summary>
	private PromotionUI _promotionUIAtt;
	private PromotionUI _promotionUIDef;
	
	public SpriteBase _saleOffBgAtt;
	public SpriteBase _saleOffFlashAtt;
	public SpriteText _saleOffTextAtt;
	
	public SpriteBase _saleOffBgDef;
	public SpriteBase _saleOffFlashDef;
	public SpriteText _saleOffTextDef;
	
	public HandControl _handControl;
	
    private void Awake() {
		// Awake runs before Start, so both displays exist by the time Start's MoveOut unregisters
		// them.
		_promotionUIAtt = new PromotionUI(GameManager.Instance.LateGameConst.AttackBuffPrice, 0, false, _buffAttackNumber);
		_promotionUIDef = new PromotionUI(GameManager.Instance.LateGameConst.DefendBuffPrice, 0, false, _buffDefendNumber);
		
		_promotionUIAtt._addtionStr = "# ";
		_promotionUIDef._addtionStr = "# ";
		
		_promotionUIAtt._offText = _saleOffTextAtt;
		_promotionUIAtt.addFlag(_saleOffBgAtt);
		_promotionUIAtt.addFlag(_saleOffFlashAtt);

		_promotionUIDef._offText = _saleOffTextDef;
		_promotionUIDef.addFlag(_saleOffBgDef);
		_promotionUIDef.addFlag(_saleOffFlashDef);
		

	}
	
	/// <summary>
	/// Combined labels such as the sound name plus the on text, built once in Start and reused by
	/// UpdateMusicAndSoundText; they stay empty until Start runs.
	/// </summary>
	private string soundOn = string.Empty;
	private string soundOff = string.Empty;
	private string musicOn = string.Empty;
	private string musicOff = string.Empty;
	
	// Use this for initialization
	void Start () {
		
		_buffTitle.Text = LanguageTextManager.GetString("IDS_BUFF_TITLE");
		_buffTip.Text = LanguageTextManager.GetString("IDS_BUFF_TIP");
		_buffAttackTip.Text = string.Format(LanguageTextManager.GetString("IDS_BUFF_ATTACK_TIP"), GameManager.Instance.LateGameConst.AttackBuffEffect.ToString());
		_buffAttackBuy.Text = LanguageTextManager.GetString("IDS_BUFF_BUY");
		_buffAttackUsed.Text = LanguageTextManager.GetString("IDS_BUFF_USED");
		
		_buffDefendTip.Text = string.Format(LanguageTextManager.GetString("IDS_BUFF_DEFEND_TIP"), GameManager.Instance.LateGameConst.DefendBuffEffect.ToString());
		_buffDefendBuy.Text = LanguageTextManager.GetString("IDS_BUFF_BUY");
		_buffDefendUsed.Text = LanguageTextManager.GetString("IDS_BUFF_USED");
		
		_buffAttackUsed.Hide(true);
		_buffDefendUsed.Hide(true);
		
		// In PvP the buff buttons start disabled, and Show does not re-check their affordability
		// in PvP.
		if(NetworkManager.Instance.IsPVPEnabled)
		{
			_buffAttackButton.controlIsEnabled = false;
			_buffDefendButton.controlIsEnabled = false;
		}
		
		// Buttons call back by method name string, so renaming OnBuyAttackBuff, OnBuyDefendBuff,
		// OnResume, ShowExitConfirm, ChangeMusic or ChangeSound breaks this wiring without any
		// compile error.
		_buffAttackButton.scriptWithMethodToInvoke = this;
		_buffAttackButton.methodToInvoke = "OnBuyAttackBuff";
		
		_buffDefendButton.scriptWithMethodToInvoke = this;
		_buffDefendButton.methodToInvoke = "OnBuyDefendBuff";
		
		// Must be recorded before MoveOut below, which moves the window away from this position.
		_oldPos = transform.position;
		_button1.scriptWithMethodToInvoke = this;
		_button1.methodToInvoke = "OnResume";
		
		_button2.scriptWithMethodToInvoke = this;
		_button2.methodToInvoke = "ShowExitConfirm";
		
		_button3.scriptWithMethodToInvoke = this;
		_button3.methodToInvoke = "ChangeMusic";
		
		_button4.scriptWithMethodToInvoke = this;
		_button4.methodToInvoke = "ChangeSound";
		
		_title.Text = LanguageTextManager.GetString("IDS_PAUSE_TITLE");
		_button1Text.Text = LanguageTextManager.GetString("IDS_PAUSE_BUTTON_RESUME");
		_button2Text.Text = LanguageTextManager.GetString("IDS_PAUSE_BUTTON_MAIN_MENU");
		
		soundOn = LanguageTextManager.GetString("IDS_SOUND") + " " + LanguageTextManager.GetString("IDS_ON");
		soundOff = LanguageTextManager.GetString("IDS_SOUND") + " " + LanguageTextManager.GetString("IDS_OFF");
		musicOn = LanguageTextManager.GetString("IDS_MUSIC") + " " + LanguageTextManager.GetString("IDS_ON");
		musicOff = LanguageTextManager.GetString("IDS_MUSIC") + " " + LanguageTextManager.GetString("IDS_OFF");
		
		UpdateMusicAndSoundText();
		// The window starts hidden, and Show is what brings it in.
		MoveOut();
	}
	
	/// <summary>
	/// Handles Escape in priority order: it is ignored while the resurge window is up, it closes
	/// the exit confirmation if that is open, and otherwise it calls OnResume when the pause window
	/// is not at its shown position.
	/// </summary>
	void updateInput()
	{
		if(UnityEngine.Input.GetKeyUp(KeyCode.Escape))
		{
			if(CombatController.Instance.isShowingResurgeWindow)
			{
				return;
			}
			else if(isShowingAnyPopUp)
			{
				// Pause is re-applied before the confirmation popup is closed.
				isShowingAnyPopUp = false;
				CombatController.Instance.Pause();
				PopupManager.Instance.Close();
			}
			else if(!IsShowing())
			{
				OnResume();	
			}
		}
	}
	// Update is called once per frame
	void Update () {
		// Input is ignored until the tutorial UI has finished.
		if(TutorialManager.Instance.IsTutorialUIFInish)
		{
			updateInput();
		}
	}
	
	/// <summary>
	/// Buys the attack buff for hard currency. It takes the configured price, scales it while the
	/// discount promotion is in time, then either charges the player and applies the buff or opens
	/// the purchase popup. For example, a balance of 8 against a price of 10 goes to GoIAPPopup and
	/// nothing is charged.
	/// </summary>
	public void OnBuyAttackBuff()
	{
		int price = GameManager.Instance.LateGameConst.AttackBuffPrice;
		PromotionData data = PromotionManager.Instance.getPromotionData("Buff_potions_discount");
        if (data.isInTime()) {
			price = data.scaleInt(price);
		}
		
		if(GameManager.Instance.PlayerProfile.CurrentHardCurrency >= price)
		{
			// The wallet debit, UseHcInGame and the tracking call all receive the same possibly
			// discounted price.
			GWalletHelper.SubtractCurrency(price, "DEBIT_IN_APP_PURCHASE", "Buy Attack Buff");
			CombatController.Instance.UseHcInGame(price);
			
			// Nothing in this class reactivates the buy button, so the attack buff can be bought
			// once for the life of this window.
			_buffAttackButton.gameObject.SetActive(false);
			_buffAttackUsed.Hide(false);
			CombatController.Instance.PlayerController.AddPotionAttBuff();
			
			PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_IN_GAME,
			                                        PluginManager.HcConsumeType2.damageBuff,
			                                        price,
			                                        GameManager.Instance.GetPlayerCount());
            PluginManager.Instance.trackInMissionAction("Damage_Used");

			// Re-evaluates whether the other buff is still affordable now that the balance has
			// dropped.
			CheckBuffButtons();
		}
		else
		{
			CombatController.Instance.GoIAPPopup ();
		}
	}
	
	/// <summary>
	/// Follows the same flow as OnBuyAttackBuff, using the defend price, the defend buff and its
	/// own tracking labels.
	/// </summary>
	public void OnBuyDefendBuff()
	{
		int price = GameManager.Instance.LateGameConst.DefendBuffPrice;
		PromotionData data = PromotionManager.Instance.getPromotionData("Buff_potions_discount");
        if (data.isInTime()) {
			price = data.scaleInt(price);
		}
		
		if(GameManager.Instance.PlayerProfile.CurrentHardCurrency >= price)
		{
			GWalletHelper.SubtractCurrency(price, "DEBIT_IN_APP_PURCHASE", "Buy Defend Buff");
			CombatController.Instance.UseHcInGame(price);
			
			_buffDefendButton.gameObject.SetActive(false);
			_buffDefendUsed.Hide(false);
			CombatController.Instance.PlayerController.AddPotionDefBuff();
			PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_IN_GAME,
			                                        PluginManager.HcConsumeType2.defenceBuff,
			                                        price,
			                                        GameManager.Instance.GetPlayerCount());
            PluginManager.Instance.trackInMissionAction("Defense_Used");

			CheckBuffButtons();
		}
		else
		{
			CombatController.Instance.GoIAPPopup ();
		}
	}
	
	/// <summary>
	/// Reads the current BGM and SFX flags and relies on the labels built in Start.
	/// </summary>
	private void UpdateMusicAndSoundText()
	{
		if(SoundManager.Instance.EnableBGM)
		{
			_button3Text.Text = musicOn;
		}
		else
		{
			_button3Text.Text = musicOff;
		}
		
		if(SoundManager.Instance.EnableSFX)
		{
			_button4Text.Text = soundOn;
		}
		else
		{
			_button4Text.Text = soundOff;
		}
	}
	
	/// <summary>
	/// Toggles background music; the click sound plays only when music has just been turned on.
	/// </summary>
	public void ChangeMusic(){
		
		SoundManager.Instance.EnableBGM = !SoundManager.Instance.EnableBGM;	
		UpdateMusicAndSoundText();
		if(SoundManager.Instance.EnableBGM)
		{
			SoundManager.Instance.PlaySoundEffect("ui_button_normal01");				
		}
	}
	
	/// <summary>
	/// Toggles sound effects and plays the click only when effects are now on, so turning them off
	/// is silent.
	/// </summary>
	public void ChangeSound(){
		
		SoundManager.Instance.EnableSFX = !SoundManager.Instance.EnableSFX;
		UpdateMusicAndSoundText();
		if(SoundManager.Instance.EnableSFX)
		{
			SoundManager.Instance.PlaySoundEffect("ui_button_normal01");				
		}
	}
	/// <summary>
	/// Opens the exit confirmation. Any existing popup is closed first, and the flag lets Escape
	/// dismiss the new one. Yes goes to OnMainMenu and No goes to OnSelectNo.
	/// </summary>
	public void ShowExitConfirm()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");	
		PopupManager.Instance.Close();
		isShowingAnyPopUp = true;

		ButtonConfig yesButton = new ButtonConfig();
		yesButton._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
		yesButton.script = this;
		yesButton._method = "OnMainMenu";
		ButtonConfig noButton = new ButtonConfig();
		noButton._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
		noButton.script = this;
		noButton._method = "OnSelectNo";
		string content = string.Empty;
        // The message depends on the mode: PvP outside practice, PvP practice, or PvE.
        if (NetworkManager.Instance.IsPVPEnabled)
        {
            if (!PvPManager.Instance.IsPractice)
                content = LanguageTextManager.GetString("IDS_POPUP_MAINMENUPVP");
            else
                content = LanguageTextManager.GetString("IDS_PVP_PRACTICE_QUIT_POPUP");
        }
        else
        {
            content = LanguageTextManager.GetString("IDS_POPUP_MAINMENUPVE");
        }
		
		PopupManager.Instance.ShowPopup(string.Empty,
			content,
			string.Empty, string.Empty,
			null, yesButton,
			null, noButton,
			null);		
	}
	
	public void OnSelectNo()
	{
		isShowingAnyPopUp = false;
		PopupManager.Instance.Close();
	}
	
	/// <summary>
	/// Leaves combat for a menu. It stops the music, resumes combat, and then picks the
	/// destination. Multiplayer with GC_INVITE_PHOTON_MODE returns to the GC lobby and exits early.
	/// Otherwise PvP goes to the practice lobby or the PvP lobby, and PvE goes home.
	/// </summary>
	public void OnMainMenu()
	{
		SoundManager.Instance.StopBGM(0.1f);
		CombatController.Instance.Resume();
        CombatController.Instance.CheckSendWaveEvent("menu");
		NetworkManager.Instance.IsShowDisconnectMsg = false;
        if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay) {
            FlurryManager.Instance.SendEvent_MultiplayerEnd(GameManager.Instance.SelectedStageId, "pause");
            if(NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE) {
                if(NetworkManager.Instance.IsPVPEnabled)
                {
                    PvPManager.Instance.IsPlayerQuitPvP = true;
                }
			    CombatController.Instance.BackToGCLobby(); 
                // This early return also skips the quit-mission tracking at the end.
                return;
            }            
        }
        if(NetworkManager.Instance.IsPVPEnabled)
		{
			PvPManager.Instance.IsPlayerQuitPvP = true;
			NetworkManager.Instance.IsShowDisconnectMsg = false;
            if(NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
                CombatController.Instance.BackToGCLobby();
            else if (PvPManager.Instance.IsPractice)
                CombatController.Instance.BackToPracticeLobby();
            else
                CombatController.Instance.BackToPvpLobby();
		}
		else
		{
			CombatController.Instance.BackHome();
		}
		
		// Quitting a mission is tracked only outside PvP.
		if(!NetworkManager.Instance.IsPVPEnabled)
		{
			PluginManager.Instance.trackQuitMission();
		}
	}
	
	/// <summary>
	/// Clearing CurPadCtrl takes gamepad focus away from this window's HandControl.
	/// </summary>
	public void OnResume()
	{
		CombatController.Instance.Resume();
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");

		IGMPadCtrlManager.Instance.CurPadCtrl = null;
	}
	
	/// <summary>
	/// Brings the window in, marks pause as the menu now showing and gives gamepad focus to
	/// _handControl. Buff affordability is refreshed only outside PvP, and IsPlayerQuitPvP is reset
	/// on every show.
	/// </summary>
	public void Show()
	{
		MoveIn();
		CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.PAUSE;
		IGMPadCtrlManager.Instance.CurPadCtrl = _handControl;
		
		if(!NetworkManager.Instance.IsPVPEnabled)
		{
			CheckBuffButtons();
		}
		
		PvPManager.Instance.IsPlayerQuitPvP = false;
	}
	
	/// <summary>
	/// The window counts as shown when z is above zero. MoveIn restores _oldPos and MoveOut sets z
	/// to -_oldPos.z, so for example z is 5 when shown and -5 when hidden.
	/// </summary>
	public bool IsShowing()
	{
		if(transform.position.z > 0)
			return true;
			
		return false;	 
	}
	
	/// <summary>
	/// Unregisters both price displays from the discount promotion before hiding. It also moves x
	/// and y to zero, while MoveIn restores the full position.
	/// </summary>
	public void MoveOut()
	{
		
		PromotionData data = PromotionManager.Instance.getPromotionData("Buff_potions_discount");
		data.removeUI(_promotionUIAtt);
		data.removeUI(_promotionUIDef);		 
		
		transform.position = new Vector3(0, 0, -_oldPos.z);
	}
	
	/// <summary>
	/// Registers the price displays so they follow the discount promotion while the window is
	/// visible.
	/// </summary>
	public void MoveIn()
	{
		PromotionData data = PromotionManager.Instance.getPromotionData("Buff_potions_discount");
		data.addUI(_promotionUIAtt);
		data.addUI(_promotionUIDef);
		
		transform.position = _oldPos;	 
	}
	
	/// <summary>
	/// Unregisters both price displays from the discount promotion.
	/// </summary>
	void onDestroy() {
		PromotionData data = PromotionManager.Instance.getPromotionData("Buff_potions_discount");
		data.removeUI(_promotionUIAtt);
		data.removeUI(_promotionUIDef);
	}
	
	/// <summary>
	/// Runs only when multiplayer is enabled. It enables each buff button if the balance covers
	/// that buff's possibly discounted price. For example, a balance of 15 with a defend price of
	/// 20 and an attack price of 10 disables defend and enables attack.
	/// </summary>
	private void CheckBuffButtons()
	{
		if(NetworkManager.Instance.IsMultiplayerEnabled)
		{
			int price = GameManager.Instance.LateGameConst.DefendBuffPrice;
			PromotionData data = PromotionManager.Instance.getPromotionData("Buff_potions_discount");
	        if (data.isInTime()) {
				price = data.scaleInt(price);
			}
		    _buffDefendButton.controlIsEnabled = (GameManager.Instance.PlayerProfile.CurrentHardCurrency >= price);
			
			price = GameManager.Instance.LateGameConst.AttackBuffPrice;
			data = PromotionManager.Instance.getPromotionData("Buff_potions_discount");
	        if (data.isInTime()) {
				price = data.scaleInt(price);
			}
	        _buffAttackButton.controlIsEnabled = (GameManager.Instance.PlayerProfile.CurrentHardCurrency >= price);
		}
	}
}
