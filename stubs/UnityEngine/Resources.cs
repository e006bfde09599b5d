// Stand-in for UnityEngine's Resources (the engine is not on this machine): Load gives the data asset of data/ of that
// name where one exists (as EngineHost.LoadAsset reads it); the game's art is not on this machine, so otherwise it
// gives a blank prefab placeholder (an empty GameObject outside the scene, the same one for the same path);
// FindObjectsOfTypeAll lists every live object, in the scene or not.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o;
            if (s_Loaded.TryGetValue(path, out o) && o) return o;
            int slash = path.LastIndexOf('/');
            o = EngineHost.LoadAsset(systemTypeInstance, path) as Object
                ?? EngineHost.CreatePlaceholderPrefab(slash < 0 ? path : path.Substring(slash + 1));
            s_Loaded[path] = o;
            return o;
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return EngineHost.ToTypedArray(type, EngineHost.LiveObjects(type, true));
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.m_IsDone = true;
            return op;
        }

        internal static void ResetState()
        {
            s_Loaded.Clear();
        }
    }
}
