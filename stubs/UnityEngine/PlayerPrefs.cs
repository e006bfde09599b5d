// Stand-in for UnityEngine's PlayerPrefs (the engine is not on this machine): int and string preferences kept in
// memory and written by Save (and on quit) to PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> s_Ints = new Dictionary<string, int>();
        static readonly Dictionary<string, string> s_Strings = new Dictionary<string, string>();
        static bool s_Loaded;

        static string FilePath
        {
            get { return Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.json"); }
        }

        public static bool HasKey(string key)
        {
            EnsureLoaded();
            return s_Ints.ContainsKey(key) || s_Strings.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            EnsureLoaded();
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            EnsureLoaded();
            int v;
            return s_Ints.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            EnsureLoaded();
            s_Strings.Remove(key);
            s_Ints[key] = value;
        }

        public static string GetString(string key)
        {
            EnsureLoaded();
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            EnsureLoaded();
            string v;
            return s_Strings.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            EnsureLoaded();
            s_Ints.Remove(key);
            s_Strings[key] = value;
        }

        public static void DeleteKey(string key)
        {
            EnsureLoaded();
            s_Ints.Remove(key);
            s_Strings.Remove(key);
        }

        public static void Save()
        {
            EnsureLoaded();
            JsonData root = new JsonData();
            root.SetJsonType(JsonType.Object);
            JsonData ints = new JsonData();
            ints.SetJsonType(JsonType.Object);
            foreach (KeyValuePair<string, int> kv in s_Ints) ints[kv.Key] = kv.Value;
            JsonData strings = new JsonData();
            strings.SetJsonType(JsonType.Object);
            foreach (KeyValuePair<string, string> kv in s_Strings) strings[kv.Key] = kv.Value;
            root["ints"] = ints;
            root["strings"] = strings;
            Directory.CreateDirectory(EngineHost.PersistentDataPath);
            File.WriteAllText(FilePath, root.ToJson());
        }

        static void EnsureLoaded()
        {
            if (!s_Loaded) Reload();
        }

        // Drops what is in memory and reads the file again (EngineHost.Reset).
        internal static void Reload()
        {
            s_Loaded = true;
            s_Ints.Clear();
            s_Strings.Clear();
            if (!File.Exists(FilePath)) return;
            JsonData root = JsonMapper.ToObject(File.ReadAllText(FilePath));
            if (root.Keys.Contains("ints"))
            {
                foreach (string key in root["ints"].Keys) s_Ints[key] = (int)root["ints"][key];
            }
            if (root.Keys.Contains("strings"))
            {
                foreach (string key in root["strings"].Keys) s_Strings[key] = (string)root["strings"][key];
            }
        }
    }
}
