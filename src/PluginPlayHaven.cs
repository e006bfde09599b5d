/*
 * Static wrapper for a content-request plugin. Init stores the token and key, and ShowWindow asks
 * PlayHavenInterface for the content of one placement. GetBadgeNumber returns 0 as a constant.
 */
using UnityEngine;


[System.Serializable]
public class PluginPlayHaven
{
    public static string _token;
    public static string _secretKey;

    public static void Init(string token, string secretKey)
    {
		_token = token;
		_secretKey = secretKey;
    }
	
	public static void ShowWindow(string placement)
	{
		// When there is no network, the request is skipped and nothing is reported.
		if( Application.internetReachability == NetworkReachability.NotReachable )
			return;
		
		PlayHavenInterface.StartPublisherContentRequest(placement, false, false);
	}
	
    public static int GetBadgeNumber()
	{
		return 0;
	}
}
