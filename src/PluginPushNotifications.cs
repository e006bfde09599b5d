/*
 * Static entry points for push notifications. Every method body is empty, and Init does not store
 * its keys.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PluginPushNotifications
{
	public static string _PushKey;
	public static string _SecretKey;

	public static void Init(string pushKey,string secretKey)
	{
	}

	public static void AddLocalPushNotication()
	{
	}

	public static void ClearLocalPushNotification()
	{
	}

	public static void ClearBadge()
	{
	}
}
