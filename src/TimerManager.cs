using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Calls a TimerCallBack back when its time is up. Timers run on the game clock (Time.time, which
/// stops with the time scale) or, for the Real methods and useRealTime, on the real clock
/// (Time.realtimeSinceStartup). A repeating timer comes back every interval; the others are
/// removed when they fire. Each timer carries the id it is registered with, 0 when none is given.
/// </summary>
public class TimerManager : MonoBehaviour
{
	private class Timer
	{
		public TimerCallBack _callBack;
		public int _id;
		public float _interval;
		public float _due;
		public bool _repeat;
		public bool _removed;
	}

	private static TimerManager _instance = null;
	public static TimerManager Instance
	{
		get
		{
			return _instance;
		}
	}

	private List<Timer> _timers = new List<Timer>();
	private List<Timer> _realTimers = new List<Timer>();

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	void Update()
	{
		Process(_timers, Time.time);
		Process(_realTimers, Time.realtimeSinceStartup);
	}

	/// <summary>
	/// Fires every timer of the list that is due. Callbacks may register or remove timers; a timer
	/// removed by an earlier callback of the same frame does not fire.
	/// </summary>
	private void Process(List<Timer> timers, float now)
	{
		if (timers.Count == 0)
		{
			return;
		}

		Timer[] current = timers.ToArray();
		foreach (Timer timer in current)
		{
			if (timer._removed || timer._due > now)
			{
				continue;
			}

			float passTime = now - timer._due;
			if (timer._repeat && timer._interval > 0f)
			{
				// A late tick skips the whole intervals it missed, so the next one stays on the
				// original beat.
				timer._due += timer._interval * ((int)(passTime / timer._interval) + 1);
			}
			else
			{
				timer._removed = true;
				timers.Remove(timer);
			}
			timer._callBack.onTimeUp(timer._id, passTime);
		}
	}

	private float Now(bool useRealTime)
	{
		return useRealTime ? Time.realtimeSinceStartup : Time.time;
	}

	private void Add(float time, TimerCallBack callBack, int id, bool repeat, bool useRealTime)
	{
		Timer timer = new Timer();
		timer._callBack = callBack;
		timer._id = id;
		timer._interval = time;
		timer._due = Now(useRealTime) + time;
		timer._repeat = repeat;
		(useRealTime ? _realTimers : _timers).Add(timer);
	}

	/// <summary>
	/// Removes callBack's timers with id from the list (every id when allIds) and returns the first
	/// removed one, or null.
	/// </summary>
	private Timer Remove(List<Timer> timers, TimerCallBack callBack, int id, bool allIds)
	{
		Timer first = null;
		for (int i = timers.Count - 1; i >= 0; i--)
		{
			Timer timer = timers[i];
			if (timer._callBack == callBack && (allIds || timer._id == id))
			{
				timer._removed = true;
				timers.RemoveAt(i);
				first = timer;
			}
		}
		return first;
	}

	/// <summary>
	/// Calls callBack with id once, time seconds from now on the game clock.
	/// </summary>
	public void register(float time, TimerCallBack callBack, int id)
	{
		Add(time, callBack, id, false, false);
	}

	/// <summary>
	/// Calls callBack with id 0 after time seconds, again every time seconds when repeat is set.
	/// </summary>
	public void register(float time, TimerCallBack callBack, bool repeat, bool useRealTime)
	{
		Add(time, callBack, 0, repeat, useRealTime);
	}

	/// <summary>
	/// Calls callBack with id once, time seconds from now on the real clock.
	/// </summary>
	public void registerReal(float time, TimerCallBack callBack, int id)
	{
		Add(time, callBack, id, false, true);
	}

	public void registerReal(float time, TimerCallBack callBack, int id, bool repeat)
	{
		Add(time, callBack, id, repeat, true);
	}

	public void registerReal(float time, TimerCallBack callBack, bool repeat)
	{
		Add(time, callBack, 0, repeat, true);
	}

	/// <summary>
	/// Cancels callBack's id 0 timer on the chosen clock and returns how long it had been
	/// running since its last start or tick, so it can be resumed for the rest of its interval.
	/// 0 when there was none.
	/// </summary>
	public float removeEvent(TimerCallBack callBack, bool useRealTime)
	{
		Timer timer = Remove(useRealTime ? _realTimers : _timers, callBack, 0, false);
		if (timer == null)
		{
			return 0f;
		}
		return Now(useRealTime) - (timer._due - timer._interval);
	}

	/// <summary>
	/// Cancels callBack's id 0 timers.
	/// </summary>
	public void removeEventReal(TimerCallBack callBack)
	{
		removeEventReal(callBack, 0);
	}

	/// <summary>
	/// Cancels callBack's timers with id on either clock and returns the seconds that were left
	/// on the first one, 0 when there was none.
	/// </summary>
	public float removeEventReal(TimerCallBack callBack, int id)
	{
		Timer timer = Remove(_realTimers, callBack, id, false);
		bool isReal = timer != null;
		Timer gameTimer = Remove(_timers, callBack, id, false);
		if (timer == null)
		{
			timer = gameTimer;
		}
		if (timer == null)
		{
			return 0f;
		}
		return Mathf.Max(0f, timer._due - Now(isReal));
	}

	/// <summary>
	/// Cancels every timer of callBack on both clocks.
	/// </summary>
	public void removeAllOfOne(TimerCallBack callBack)
	{
		Remove(_timers, callBack, 0, true);
		Remove(_realTimers, callBack, 0, true);
	}

	/// <summary>
	/// Cancels every timer of callBack on the chosen clock.
	/// </summary>
	public void removeAllOfOne(TimerCallBack callBack, bool useRealTime)
	{
		Remove(useRealTime ? _realTimers : _timers, callBack, 0, true);
	}

	/// <summary>
	/// Ends the span now on the game clock.
	/// </summary>
	public void getSpanTime(TimerSpan span)
	{
		span._end = Time.time;
	}
}
