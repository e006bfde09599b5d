/*
 * Drives one boss rush stage button. It shows the stage number, remaining count, reward amount
 * with an HC or SC icon, rank and recommended level, and switches its visuals by
 * BossRushButtonState. The reward number is shown through a PromotionUI registered with the
 * "Multiple_boss_rush_reward" promotion data. setReward registers it and hide unregisters it.
 * canClick combines the state with the remaining tries from BossRushManager.
 */
using UnityEngine;
using System;

public class BossRushSelectButtonController : MonoBehaviour {
	public UIButton _button;
	
	public SpriteText _iconText;
	
	public SpriteText _rewardText;
	public SpriteText _remainText;
	public SpriteText _numberText;
	
	public SpriteBase _icon;
	
	public SpriteText _rankText;
	
	public SpriteText _rewardNumberText;
	
	public SpriteBase _title;
	public SpriteBase _cornerL;
	public SpriteBase _cornerR;
	
	public SpriteBase _lineL;
	public SpriteBase _lineR;
	
	public SpriteBase _disableIcon;
	
	public SpriteBase _hcIcon;
	public SpriteBase _scIcon;
	
	public SpriteText _recommendLevel;
	
	private int _index;
	private BossRushButtonState _state;
	private PromotionUI _promotionUI;
	
	/// <summary>
	/// This field is static, so every instance shares it, and each Awake overwrites it with its own
	/// number text color.
	/// </summary>
	private static Color _oldColor;
	private static Color DisableColor = new Color(1, 0, 0);
	
	/// <summary>
	/// Shows a 1-based number but stores the 0-based index as the button's Data. For example, Index
	/// = 2 displays "3".
	/// </summary>
	public int Index {
		get {return _index;}
		set { 
			_index = value;
			_iconText.Text = _index + 1 + string.Empty;
			_button.Data = _index;
		}
	}
	
	public UIButton Button {
		get {return _button;}
	}
	
	// Use this for initialization
	void Awake () {
		_oldColor = _numberText.Color;
		// Created with zero values. The reward amount is set in setReward.
		_promotionUI = new PromotionUI(0, 0, false, _rewardNumberText);
	}
	
	void Start()
	{
		_remainText.Text = LanguageTextManager.GetString("IDS_NAME_BOSS_RUSH_REMAIN");
		_rewardText.Text = LanguageTextManager.GetString("IDS_NAME_BOSS_RUSH_REWARD");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Unregisters the promotion UI whether hiding or showing, so a button shown again needs
	/// setReward to register it again.
	/// </summary>
	public void hide(bool isHide)
	{
		PromotionData data = PromotionManager.Instance.getPromotionData("Multiple_boss_rush_reward");
		data.removeUI(_promotionUI);
		
		_button.Hide(isHide);
		_button.controlIsEnabled = !isHide;
		
		_iconText.Hide(isHide);
		
		_rewardText.Hide(isHide);
		_remainText.Hide(isHide);
		_numberText.Hide(isHide);
		
		_icon.Hide(isHide);
		
		_rankText.Hide(isHide);
		
		_rewardNumberText.Hide(isHide);
		_hcIcon.Hide(isHide);
		_scIcon.Hide(isHide);
		
		_title.Hide(isHide);
		_cornerL.Hide(isHide);
		_cornerR.Hide(isHide);
		
		_lineL.Hide(isHide);
		_lineR.Hide(isHide);
		
		_disableIcon.Hide(isHide);
		
		_recommendLevel.Hide(isHide);
	}
	
	public Vector3 getFlashEffectPosition()
	{
		Vector3 pos = _button.transform.position;
		// Returns the button position moved 5 units lower on z.
		return new Vector3(pos.x, pos.y, pos.z-5);
	}
	
	public void setNumber(int number)
	{
		_numberText.Text = number + string.Empty;
	}
	
	public void setReward(int number, bool isHc)
	{
		_hcIcon.Hide(!isHc);
		_scIcon.Hide(isHc);
		
		// The amount is set before the UI is registered.
		_promotionUI._originalInt = number;
		PromotionData data = PromotionManager.Instance.getPromotionData("Multiple_boss_rush_reward");
		data.addUI(_promotionUI);
	}
	
	public void setRank(string rank)
	{
		_rankText.Text = rank;
	}
	
	public void setRecommendLevel(int level) {
		// A level of 0 means no recommendation and blanks the text.
		if (level == 0) {
			_recommendLevel.Text = string.Empty;
			return;
		}
		
		_recommendLevel.Text = string.Format( LanguageTextManager.GetString("IDS_RECOMMENDED_LEVEL_IN_DUNGEON"), level );
	}
	
	/// <summary>
	/// LOCK disables the button and hides the icon, rank and number. CURRENT enables it with only
	/// the number shown. FINISH adds the icon and rank. DISABLE disables it, shows the disable
	/// marker and turns the number red when no tries remain. Any other value only records the
	/// state.
	/// </summary>
	public void setState(BossRushButtonState state)
	{
		_state = state;
		if (state == BossRushButtonState.E_BRBS_LOCK) {
			_icon.Hide(true);
			_button.controlIsEnabled = false;
			_rankText.Hide(true);
			_iconText.Hide(true);
			_disableIcon.Hide(true);
			
			_numberText.Color = _oldColor;
		}
		else if(state == BossRushButtonState.E_BRBS_CURRENT)
		{
			_icon.Hide(true);
			_button.controlIsEnabled = true;
			_rankText.Hide(true);
			_iconText.Hide(false);
			_disableIcon.Hide(true);
			
			_numberText.Color = _oldColor;
		}
		else if(state == BossRushButtonState.E_BRBS_FINISH)
		{
			_icon.Hide(false);
			_button.controlIsEnabled = true;
			_rankText.Hide(false);
			_iconText.Hide(false);
			_disableIcon.Hide(true);
			
			_numberText.Color = _oldColor;
		}
		else if(state == BossRushButtonState.E_BRBS_DISABLE)
		{
			_icon.Hide(true);
			_button.controlIsEnabled = false;
			_rankText.Hide(false);
			_iconText.Hide(false);
			_disableIcon.Hide(false);
			
			if (BossRushManager.Instance.getRemainTimes(_index) > 0)
			{
				_numberText.Color = _oldColor;
			}
			else
			{
				_numberText.Color = DisableColor;
			}
		}
	}
	
	/// <summary>
	/// Only CURRENT or FINISH with at least one remaining try is clickable.
	/// </summary>
	public bool canClick()
	{
		if (BossRushManager.Instance.getRemainTimes(_index) <= 0
			|| _state == BossRushButtonState.E_BRBS_LOCK
			|| _state == BossRushButtonState.E_BRBS_DISABLE
		    )
		{
			return false;
		}
		return true;
	}
}
