// Stand-in support for the vendor plugins: the small values a plugin keeps on the device (wallet balance, launch
// count, device ids), kept here as text files under Application.persistentDataPath/plugins.
using System.IO;
using UnityEngine;

internal static class PluginFiles
{
    private static string PathOf(string name)
    {
        return Path.Combine(Path.Combine(Application.persistentDataPath ?? string.Empty, "plugins"), name);
    }

    internal static string ReadText(string name)
    {
        string path = PathOf(name);
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }

    internal static void WriteText(string name, string value)
    {
        string path = PathOf(name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, value);
    }

    internal static int ReadInt(string name)
    {
        int value;
        return int.TryParse(ReadText(name), out value) ? value : 0;
    }

    internal static void WriteInt(string name, int value)
    {
        WriteText(name, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>A random id made once for this install and kept.</summary>
    internal static string StableId(string name)
    {
        string id = ReadText(name);
        if (string.IsNullOrEmpty(id))
        {
            id = System.Guid.NewGuid().ToString("N");
            WriteText(name, id);
        }
        return id;
    }
}
