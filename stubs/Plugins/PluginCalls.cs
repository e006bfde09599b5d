// Stand-in support for the vendor plugins (none runs on this machine): the record of what src sends to the
// analytics, tracking, notification, alert and ad plugins. Each entry is also written with Debug.Log; tests read Sent.
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class PluginCalls
{
    /// <summary>One entry a call, e.g. "AStats.Flurry.LogEvent(NOTIFICATIONS_TOGGLED, true)".</summary>
    public static readonly List<string> Sent = new List<string>();

    internal static void Record(string call, params object[] args)
    {
        StringBuilder sb = new StringBuilder(call);
        sb.Append('(');
        for (int i = 0; i < args.Length; i++)
        {
            if (i > 0)
                sb.Append(", ");
            Append(sb, args[i]);
        }
        sb.Append(')');
        string entry = sb.ToString();
        Sent.Add(entry);
        Debug.Log("[plugin] " + entry);
    }

    private static void Append(StringBuilder sb, object value)
    {
        if (value == null)
        {
            sb.Append("null");
            return;
        }
        IDictionary dict = value as IDictionary;
        if (dict == null)
        {
            sb.Append(value);
            return;
        }
        sb.Append('{');
        bool first = true;
        foreach (DictionaryEntry e in dict)
        {
            if (!first)
                sb.Append(", ");
            first = false;
            sb.Append(e.Key).Append('=');
            Append(sb, e.Value);
        }
        sb.Append('}');
    }
}
