/*
 * Static holder for an app id and signature. Init has an empty body and does not set either field.
 */
using UnityEngine;

[System.Serializable]
public class PluginChartBoost
{
	public static string _appId;
	public static string _appSignature;
	
	public static void Init(string appId, string appSignature)
	{
	}
}
