// Stand-in for UnityEngine's ScriptableObject (the engine is not on this machine): a data object outside any
// GameObject; CreateInstance makes one and calls its Awake and OnEnable as the engine does.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T so = (T)Activator.CreateInstance(typeof(T), true);
            EngineHost.SendCallback(so, "Awake");
            EngineHost.SendCallback(so, "OnEnable");
            return so;
        }
    }
}
