using UnityEngine;

/// <summary>
/// Debug-build aid that GameManager starts first thing in Awake; it notes in the log that the
/// build runs with debug checks.
/// </summary>
public class NullPointer
{
	public static void Init()
	{
		Logger.log(LOG_TYPE.Normal, "NullPointer.Init: debug build");
	}
}
