/*
 * Counts down whole seconds and writes them into a SpriteText in one of four formats. Ticks come
 * from a repeating one-second TimerManager event, or from _delegateScript when it implements
 * TimerDelegate. Each onTimeUp subtracts the elapsed seconds and notifies the CountDownCallBack at
 * or below zero. A sender sends its remaining time to other peers by RPC on each tick; a receiver
 * ignores start, stop, pause and ticks and takes its time only from onReceiveSubTime.
 */
using UnityEngine;

public class TimerController : MonoBehaviour, TimerCallBack
{
	public enum TimeFormat
	{
		hour_min,		//IDS_PVP_COUNT_DOWN_H_M
		min_second,		//{0:D2}:{1:D2}
		second,			//{0:D2}
		hour_min_second,//{0:D2}:{1:D2}:{2:D2}
	}
	
	public enum NetworkFlag
	{
		recevier,
		sender,
		none,
	}
	
	public TimeFormat _format = TimeFormat.min_second;
	public bool _isShow = true;
	public SpriteText _text;
	public string _customFormat = "{0}";
	public MonoBehaviour _callBackScript;
	public GameObject[] _hideItems;
	public NetworkFlag _networkFlag = NetworkFlag.none;
	public bool _useRealTime;
	public MonoBehaviour _delegateScript;
	public int _id;
		
	private int _currentTime = 0;
	private bool _isPause = false;
	private CountDownCallBack _callBack;
	private TimerDelegate _delegate;
	private float _pauseTime;
	private string _formatText;
	
	/// <summary>
	/// Setting the time also runs one tick, so assigning 10 leaves 9 and redraws the text; a
	/// receiver keeps 10 without a redraw.
	/// </summary>
	public int curTime
	{
		get { return _currentTime; }
		set
		{
			_currentTime = value;
			onTimeUp( 0, 0 );
		}
	}
	
	public TimeFormat Format
	{
		get { return _format; }
		set
		{
			_format = value;
			setFormatText();
		}
	}
	
	public CountDownCallBack CallBack
	{
		get { return _callBack; }
	}
	
	public void ConnectCallbackScript( MonoBehaviour script )
	{
		_callBack = script as CountDownCallBack;
	}
	
	void Awake()
	{
		// A script that is unassigned or lacks the interface casts to null, and that path is
		// skipped.
		_callBack = _callBackScript as CountDownCallBack;
		if ( _delegateScript != null )
		{
			_delegate = _delegateScript as TimerDelegate;
		}
		
		setFormatText();
		if ( string.IsNullOrEmpty( _customFormat ) )
		{
			_customFormat = "{0}";
		}
	}
	
	void setFormatText()
	{
		switch( _format )
		{
			case TimeFormat.hour_min:
				_formatText = LanguageTextManager.GetString( "IDS_PVP_COUNT_DOWN_H_M" );
				break;
			case TimeFormat.min_second:
				_formatText = "{0:D2}:{1:D2}";
				break;
			case TimeFormat.second:
				_formatText = "{0:D2}";
				break;
			case TimeFormat.hour_min_second:
				_formatText = "{0:D2}:{1:D2}:{2:D2}";
				break;
			default:
				break;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	void OnDestroy()
	{
		_callBack = null;
		stop();
	}
	
	public void hide( bool hide )
	{
		if ( _hideItems == null )
		{
			return;
		}
		foreach( GameObject item in _hideItems )
		{
			item.SetActive( !hide );
		}		
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	/// <summary>
	/// Stops any earlier registration so that only one tick source runs, then sets the time, tells
	/// peers when sending, and draws the first value.
	/// </summary>
	public void startTimer( int second )
	{
		Logger.log( LOG_TYPE.Normal, "startTimer(" + second + ")" );
		
		if ( _networkFlag == NetworkFlag.recevier )
		{
			return;	
		}
		stop();
		
		if ( _delegate != null )
		{
			_delegate.onStartTimer( second, _id, _useRealTime );
		}
		else
		{
			TimerManager.Instance.register( 1.0f, this, true, _useRealTime );
		}
		_currentTime = second;
		
		if ( _networkFlag == NetworkFlag.sender )
		{
			sysnTimer();
		}
			
		setTimeText();
	}
	
	public void stop()
	{
		if ( _networkFlag == NetworkFlag.recevier )
		{
			return;
		}
		
		// Even with no TimerManager instance, the pause flag is still cleared.
		_isPause = false;
		if ( TimerManager.Instance != null )
		{
			if ( _delegate != null )
			{
				_delegate.onRemoveTimer( _id, _useRealTime );
			}
			else
			{
				TimerManager.Instance.removeAllOfOne( this, _useRealTime );
			}
		}	
	}
	
	public void pause( bool isPause )
	{
		if ( _networkFlag == NetworkFlag.recevier )
		{
			return;	
		}
		if ( _isPause == isPause )
		{
			return;
		}
		
		// Pausing removes the tick and keeps the value the removal returns in _pauseTime. Resuming
		// registers a single event after 1 − _pauseTime seconds, e.g. 0.7 s when 0.3 was kept.
		// _isPause stays true until that event's onTimeUp restores the repeating tick.
		if ( isPause )
		{
			if ( _delegate != null )
			{
				_pauseTime = _delegate.onRemoveTimer( _id, _useRealTime );
			}
			else
			{
				_pauseTime = TimerManager.Instance.removeEvent( this, _useRealTime );
			}
			
			_isPause = true;
		}
		else
		{
			TimerManager.Instance.register( 1.0f-_pauseTime, this, false, _useRealTime );
		}
	}
	
	#region TimerCallBack implementation
	public void onTimeUp( int id, float passTime )
	{
		if ( _networkFlag == NetworkFlag.recevier )
		{
			return;	
		}
		
		if ( _isPause )
		{
			if ( _delegate != null )
			{
				_delegate.onStartTimer( _currentTime, _id, _useRealTime );
			}
			else
			{
				TimerManager.Instance.register( 1, this, true, _useRealTime );
			}
			_isPause = false;
		}
		
		// passTime is truncated and one more second is added, so 0 removes 1 second and 2.4
		// removes 3.
		int second = (int)(passTime) + 1;	
		_currentTime -= second;
		
		setTimeText();
			
		// At or below zero, the tick is removed and the callback receives the overshoot: from 1
		// with passTime 1.5, the time becomes -1 and 1 is passed. Peers are synced only when the
		// count lands exactly on 0.
		if ( _currentTime <= 0 )
		{
			stop();		
			if(_currentTime == 0)
			{
				if (_networkFlag == NetworkFlag.sender)
				{
					sysnTimer();
				}
			}
			if ( _callBack != null )
			{
				_callBack.onCountDownTimeUp( this, -_currentTime );
			}
        }
		else if ( _networkFlag == NetworkFlag.sender )
		{
			sysnTimer();
		}
	}
	#endregion
		
	private void setTimeText()
	{
		if ( _text == null )
		{
			return;
		}

		// min_second turns 125 into 02:05, hour_min_second turns 3725 into 01:02:05, and hour_min
		// drops the seconds.
		int hour, min;
		int time = _currentTime;
		string text = string.Empty;
		switch( _format )
		{
			case TimeFormat.hour_min:
				hour = time / 3600;
				time = time % 3600;
				min = time / 60;
			text = string.Format( _formatText, hour, min );
				break;
			case TimeFormat.min_second:
				min = time / 60;
				time = time % 60;
			text = string.Format( _formatText, min, time );
				break;
			case TimeFormat.second:
			text = string.Format( _formatText, time );
				break;
			case TimeFormat.hour_min_second:
				hour = time / 3600;
				time = time % 3600;
				min = time / 60;
				time = time % 60;
			text = string.Format( _formatText, hour, min, time );
				break;
			default:
				break;
		}

		_text.Text = string.Format( _customFormat, text );
	}
	
	private void sysnTimer()
	{
		CombatController.Instance.SendRPC( "OnRPCReceiveSubTime", RPCMode.Others, new object[] { _currentTime } );
	}
	
	/// <summary>
	/// Receiver only: takes the sender's time as is and reports time up, with zero overshoot, each
	/// time a value at or below zero arrives.
	/// </summary>
	public void onReceiveSubTime( int time )
	{
		if ( _networkFlag != NetworkFlag.recevier )
		{
			return;
		}
		
		_currentTime = time;
		
		setTimeText();
		
		if ( _currentTime <= 0 )
		{
			if ( _callBack != null )
			{
				_callBack.onCountDownTimeUp( this, 0 );
			}
		}
	}	
	
	public void HideText(bool isHide)
	{
		if (_text != null)
		{
			_text.Hide( isHide );
		}
	}
}
