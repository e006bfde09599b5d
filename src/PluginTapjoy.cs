/*
 * Wraps the Tapjoy plugin. Init stores the keys, initializes the plugin, caches the point balance,
 * starts the poll timer and registers the video handler. Update is meant to run every frame. Each
 * time the timer runs out, it re-reads the points and reports any change to the single registered
 * point handler. It also watches for the offerwall going from open to closed, and shows a
 * PlayHaven placement when that happens.
 */
using UnityEngine;
using Zenmetor;
	
[System.Serializable]
public class PluginTapjoy
{
	public static string _appKey;
	public static string _secretKey;

	/// <summary>
	/// Seconds between point polls; at 60 frames per second, 10 seconds is about 600 Update calls.
	/// </summary>
	private static float _timeStep = 10f;
	private static float _tik;

	private static uint _tapjoyPoint;
	public delegate void TapjoyPointHandler(uint totalPnt);
	private static TapjoyPointHandler _tapjoyPntHandler;

	public static void Init(string appKey, string secretKey, bool showVideo, Tapjoy.VideoAdStateChangedHandler videoHandler)
	{
		_appKey = appKey;
		_secretKey = secretKey;
		Tapjoy.Initialize(_appKey, _secretKey, showVideo);
		_tapjoyPoint = Tapjoy.GetPoints();
		_tik = _timeStep;
		RegisterVideoCallback(videoHandler);
	}

	public static void RegisterVideoCallback(Tapjoy.VideoAdStateChangedHandler handler)
	{
		// Uses +=, so registering the same handler again, including through Init, subscribes it
		// again.
		Tapjoy.onVideoAdStateChanged += handler;
	}
	public static void RegisterPointCallback(TapjoyPointHandler handler)
	{
		// Replaces any earlier handler; only one point handler is kept.
		_tapjoyPntHandler = handler;
	}
	private static bool _isTapJoyOpen_LastRecord = false;
	public static void Update()
	{
		_tik -= Time.deltaTime;
		if (_tik <= 0)
		{
			uint newPoint = Tapjoy.GetPoints();
			// The handler hears only about changes. The cache is updated even when no handler is
			// set, so a handler registered later is told only about changes after that.
			if (newPoint != _tapjoyPoint && _tapjoyPntHandler != null)
			{
				_tapjoyPntHandler(newPoint);
			}
			_tapjoyPoint = newPoint;
			_tik = _timeStep;
		}

		// Edge detection: PlayHaven is shown once, on the first Update after the open state turns
		// from true to false.
		if (_isTapJoyOpen_LastRecord == true && IsTapJoyOpen() == false)
			PluginManager.Instance.ShowPlayHaven(PluginManager.Instance._PlayHavenPlacementTjclosed);
		_isTapJoyOpen_LastRecord = IsTapJoyOpen();
	}

	public static uint GetTapjoyPoint()
	{
		return _tapjoyPoint;
	}

	public static void ResumeTapjoy()
	{
	}
	
	public static void Destroy()
	{
	}
	
	public static void ActionComplete(string id)
	{
		TapjoyPlugin.ActionComplete(id);
	}
	
	public static void ShowTapjoy()
	{
		Tapjoy.OpenOfferwall();
	}
	
	public static bool IsTapJoyOpen()
	{		
		return false;
	}
}
