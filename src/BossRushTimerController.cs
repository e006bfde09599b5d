/*
 * Counts down the boss rush time in whole seconds, shows it as mm:ss, and flashes a highlight once
 * the time falls below a configured limit. The timer is shown and hidden by moving it between two
 * z positions. show, hide, startTimer, pause and resume do nothing unless ShouldRun was set true.
 * sync applies an outside state, and refreshTime pushes each change back to CombatController while
 * running. Awake sets the static Instance and OnDestroy clears it.
 */
using UnityEngine;
using System;

public class BossRushTimerController : MonoBehaviour {
	public SpriteText _timeText;
	public SpriteBase _bg;
	public SpriteText	_text;
	public SpriteBase	_flash;
	public Animation	_anim;
	public float		_hideZ;
	public float		_showZ;
	
	private float _timeCount;
	private bool _isShow;
	private bool _isStart;
	private Transform _tran;
	private bool _isHeight;
	
	private const float UPDATE_TIME = 1.0f;
	
	/// <summary>
	/// Remaining seconds. It counts down from this value.
	/// </summary>
	private int _maxTime = 60;
	
	private bool _isLockTimerForAddTime;
	private bool _shouldRun = false;
	
	// Use this for initialization
	void Awake () {
		instance = this;
		_timeCount = 0;
		_tran = transform;
		hide();
		
		_anim.Stop();
	}
	
	void Start()
	{
		_text.Text = LanguageTextManager.GetString("IDS_NAME_BOSS_RUSH_TIMER");
	}
	
	// Update is called once per frame
	void Update () {
		// Ticks only when running, shown and started. Each full second decrements the count, and
		// resetting _timeCount to 0 drops the leftover fraction.
		if (_shouldRun && _isShow && _isStart) {
			_timeCount += Time.deltaTime;
			
			if(_timeCount >= UPDATE_TIME)
			{
				_maxTime--;
				if(_maxTime <= 0)
				{
					// Reaching zero stops the timer, which makes isFinish true.
					_isStart = false;
				}
				
				refreshTime();
				_timeCount = 0;
			}
		}
		
		// The highlight check runs every frame, even while the timer is stopped.
		if(_maxTime < GameManager.Instance.LateGameConst.BossRushTimerHeightLimit)
		{
			startHeightLight(true);
			_flash.Color = _flash.color;
		}
		else
		{
			startHeightLight(false);
		}
	}
	
	private void startHeightLight(bool isStart)
	{
		// Acts only on a change, so the animation is not restarted every frame.
		if(isStart == _isHeight)
		{
			return;
		}
		
		_isHeight = isStart;
		
		if(_isHeight)
		{
			_anim.Play("itemHighlight");
		}
		else
		{
			_anim.Stop();
			// Stopping clears the flash by setting its alpha to 0.
			_flash.Color = new Color(_flash.Color.r, _flash.Color.g, _flash.Color.b, 0.0f);
		}
	}
	
	public int getCurrentTime()
	{
		return _maxTime;
	}
	
	public bool isShow()
	{
		return _isShow;
	}
	
	public bool isStart()
	{
		return _isStart;
	}
	
	public bool isFinish()
	{
		return !_isStart && _maxTime <= 0;
	}
	
	private void setLeftTime(int min, int second)
	{
		string time = String.Format("{0:D2}:{1:D2}", min, second);
		_timeText.Text = time; 
	}
	
	/// <summary>
	/// For example, 125 seconds shows "02:05" and a negative value shows "00:00". D2 is a minimum
	/// width, so 100 minutes or more shows three digits.
	/// </summary>
	public void refreshTime()
	{
		int sec = _maxTime;
		int min = 0;
		if(sec < 0)
		{
			sec = 0;
		}
		else
		{
			min = (int)(sec / 60);
			sec = sec - min * 60;
		}
		
		setLeftTime(min, sec);
		
		if (_shouldRun) {
			CombatController.Instance.SyncBossRushTime();
		}
	}
	
	/// <summary>
	/// While locked for added time, syncs that say the timer is stopped are ignored. The first sync
	/// with isStart true clears the lock. Position changes only when the shown flag changes.
	/// </summary>
	public void sync(int time, bool isShow, bool isStart)
	{
		if (_isLockTimerForAddTime && !isStart)
		{
			return;
		}
		_isLockTimerForAddTime = false;
		
		_maxTime = time;
		_isStart = isStart;
		if(_isShow != isShow)
		{
			_isShow = isShow;
			if(_isShow)
			{
				_tran.position = new Vector3(0, 0, _showZ);
			}
			else
			{
				_tran.position = new Vector3(0, 0, _hideZ);
			}
		}
		
		refreshTime();
	}
	
	public void show()
	{
		if (!_shouldRun) {
			return;
		}
		_isShow = true;
		_tran.position = new Vector3(0, 0, _showZ);
		
		CombatController.Instance.SyncBossRushTime();
	}
	
	public void hide()
	{
		if (!_shouldRun) {
			return;
		}
		_isShow = false;
		_tran.position = new Vector3(0, 0, _hideZ);
		
		CombatController.Instance.SyncBossRushTime();
	}
	
	public void startTimer(int maxTime)
	{
		if (!_shouldRun) {
			return;
		}
		
		_isStart = true;
		_maxTime = maxTime;
		_timeCount = 0;
		
		refreshTime();
	}
	
	/// <summary>
	/// Unlike the other controls, this runs even when ShouldRun is false.
	/// </summary>
	public void lockTimerForAddTime()
	{
		_isStart = true;
		_isLockTimerForAddTime = true;
	}
	
	public void pause()
	{
		if (!_shouldRun) {
			return;
		}
		_isStart = false;
	}
	
	public void resume()
	{
		if (!_shouldRun) {
			return;
		}
		
		_isStart = true;
	}
	
	private static BossRushTimerController instance = null;
	
	public static BossRushTimerController Instance
	{
		get {return instance;}
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	/// <summary>
	/// Must be set true before show, hide, startTimer, pause and resume take effect.
	/// </summary>
	public bool ShouldRun {
		set {
			_shouldRun = value;
		}
	}
}
