/*
 * Static entry points for an ad plugin. All four methods have empty bodies, and Init does not
 * store its arguments, so the id fields change only if something else assigns them.
 */
using UnityEngine;

[System.Serializable]
public class PluginAdMarval
{
	public static string _SiteID_iPhone;
	public static string _SiteID_iPad;
	public static string _ParnterID;
	
	public static void Init(string idForIphone,string idForIpad,string partnerID)
	{
	}
	
	public static void Update()
	{
	}

	public static void HideAd()
	{
	}
	
	public static void Destroy()
	{
	}
}
