// Stand-in support for the vendor plugins: a native plugin answers a request later, from its own thread, through
// the Unity player; this hidden object delivers the stand-ins' answers on the next frame the same way.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PluginDispatcher : MonoBehaviour
{
    private static PluginDispatcher _runner;
    private static readonly List<Action> _pending = new List<Action>();

    /// <summary>Runs the answer on the next frame's Update.</summary>
    internal static void Later(Action answer)
    {
        if (_runner == null)
        {
            // A new player (or one reset by the host) holds no answers of the last one.
            _pending.Clear();
            GameObject go = new GameObject("PluginDispatcher");
            DontDestroyOnLoad(go);
            _runner = go.AddComponent<PluginDispatcher>();
        }
        _pending.Add(answer);
    }

    public void Update()
    {
        if (_pending.Count == 0)
            return;
        Action[] due = _pending.ToArray();
        _pending.Clear();
        foreach (Action answer in due)
            answer();
    }
}
