// Stand-in for the vendor's ASocial packet manager (the Unity object through which the plugin delivers received
// room packets and keeps the room's heartbeat): made on first use like the plugin's; with no room (not signed in)
// no packet is ever received, so onPacketReceived is never raised.
using System;
using UnityEngine;
using Zenmetor.Plugins.ASocial;

public class MultiplayerPacketManager : MonoBehaviour
{
    private static MultiplayerPacketManager _instance;

    public static event EventHandler<ReceivedPacketEventArgs> onPacketReceived;

    public static MultiplayerPacketManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("MultiplayerPacketManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<MultiplayerPacketManager>();
            }
            return _instance;
        }
    }

    public void Init()
    {
    }

    /// <summary>Drops what the last room left: nothing, as no room was joined.</summary>
    public void Reset()
    {
    }

    public void ToggleHeartBeatUpdate(float seconds)
    {
    }
}
