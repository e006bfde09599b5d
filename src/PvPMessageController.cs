/*
 * Singleton controller for the PvP between-round message: Awake publishes the instance and
 * OnDestroy clears it. As a CountDownCallBack it reacts when the PvP timer runs out, and onSubTime
 * counts _nextTime down. Either path hides the panel and asks CombatController to start the next
 * round.
 */
using UnityEngine;

public class PvPMessageController : MonoBehaviour, CountDownCallBack {
	
	public SpriteText _roundText;
	public SpriteText _nextText;
	public SpriteText _resultText;
	public UIPanel _panel;
	
	private static PvPMessageController _instance;
	private bool _isShow;
	private int _nextTime;
	public static PvPMessageController Instance{
		get{return _instance;}
	}
	
	void Awake() {
		_instance = this;
	}
	
	// Use this for initialization
	void Start () {	
	
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public bool isShow()
	{
		return _isShow;
	}
	
	private void setNextText()
	{
		_nextText.Text = string.Format(LanguageTextManager.GetString("next round: {0:D}"),_nextTime);
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	public void show(int round, int result)
	{
		_isShow = true;
	}
	
	public void onCountDownTimeUp(TimerController sender , int passTime)
	{
		// Time-up events from any timer other than PvPManager's timerPVP are ignored.
		if(sender == PvPManager.Instance.timerPVP)
		{
			hide();
			nextRound();
		}
	}
	
	/// <summary>
	/// Each tick lowers _nextTime and refreshes the label; starting from 3, the third call reaches
	/// 0 and advances the round.
	/// </summary>
	public void onSubTime()
	{
		_nextTime--;
		setNextText();
		if(_nextTime <= 0)
		{
			hide();
			nextRound();
		}
	}
	
	public void hide()
	{
		_isShow = false;
		_panel.Dismiss();
	}
	
	public void nextRound()
	{
		CombatController.Instance.onNextRound();	
	}
}
