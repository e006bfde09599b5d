// Stand-in for Photon PUN's Extensions (PUN is not on this machine): ToStringFull writes a dictionary's entries
// as PUN's does, "{key=value, ...}".
using System.Collections;
using System.Collections.Generic;

public static class Extensions
{
    public static string ToStringFull(this IDictionary origin)
    {
        List<string> entries = new List<string>();
        foreach (DictionaryEntry entry in origin)
            entries.Add(entry.Key + "=" + entry.Value);
        return "{" + string.Join(", ", entries) + "}";
    }
}
