/*
 * Binds the coin and XP promotion widgets to the PromotionManager, so each promotion can drive its
 * own background, label and countdown text.
 */
using UnityEngine;

public class DoubleCoinBuffController : MonoBehaviour {
	
	public SpriteBase _doubleCoinBuffBG;
	public SpriteText _doubleCoinBuffText;
	public SpriteText _doubleCoinBuffCountDownText;
	
	public SpriteBase _doubleXPBuffBG;
	public SpriteText _doubleXPBuffText;
	public SpriteText _doubleXPBuffCountDownText;
	
	PromotionUI _xpUI;
	PromotionUI _coinUI;
	
	void Awake()
	{
		// Each PromotionUI wraps one background, one label and one countdown text.
		_xpUI = new PromotionUI(0,0,false,null);
		_xpUI.addFlag(_doubleXPBuffBG);
		_xpUI.addText(_doubleXPBuffText);
		_xpUI._timer = _doubleXPBuffCountDownText;
		
		_coinUI = new PromotionUI(0,0,false,null);
		_coinUI.addFlag(_doubleCoinBuffBG);
		_coinUI.addText(_doubleCoinBuffText);
		_coinUI._timer = _doubleCoinBuffCountDownText;
		
	}
		
	void Start () {
		// The +0.1 stops truncation from losing a percent when the float falls just short; for
		// example 1.15 times 100 is 114.99, which becomes 115.
		string s = " x"+(int)(PromotionManager.Instance.CoinPromotion._ratio*100+0.1)+"%";
		_doubleCoinBuffText.Text = LanguageTextManager.GetString("IDS_NAME_COINS_PROMOTION")+s;
		s = " x" + (int)(PromotionManager.Instance.XPPromotion._ratio*100+0.1)+"%";
		_doubleXPBuffText.Text = LanguageTextManager.GetString("IDS_EXP")+s;
		// The two PromotionUI objects added here are removed in OnDestroy, so the manager does not
		// keep updating destroyed widgets.
		PromotionManager.Instance.XPPromotion.addUI(_xpUI);
		PromotionManager.Instance.CoinPromotion.addUI(_coinUI);
	}
	
	void OnDestroy()
	{
		PromotionManager.Instance.XPPromotion.removeUI(_xpUI);
		PromotionManager.Instance.CoinPromotion.removeUI(_coinUI);
	}
	
	
	void Update () {
	}
}
