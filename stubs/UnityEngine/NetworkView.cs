// Stand-in for UnityEngine's legacy NetworkView (the engine is not on this machine): local only. An RPC for All,
// AllBuffered or Server (this process is the only player, so the server too), or for the local player, calls the
// [RPC] method of that name on the scripts of this GameObject at once; Others reach no one.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class NetworkView : Behaviour
    {
        public NetworkViewID viewID { get; set; }

        public bool isMine
        {
            // This is always true here. In Unity, isMine is true only for a view whose ID this
            // player owns.
            get { return true; }
        }

        public static NetworkView Find(NetworkViewID viewID)
        {
            foreach (Object o in EngineHost.LiveObjects(typeof(NetworkView), true))
            {
                NetworkView v = (NetworkView)o;
                if (v.viewID == viewID && !v.gameObject.m_IsAsset) return v;
            }
            return null;
        }

        public void RPC(string name, RPCMode mode, params object[] args)
        {
            if (mode == RPCMode.Others || mode == RPCMode.OthersBuffered) return;
            Deliver(name, args);
        }

        /// <summary>
        /// The target argument is ignored, so the method always runs at once on this GameObject's
        /// scripts. Unity sends the RPC to the given player only.
        /// </summary>
        public void RPC(string name, NetworkPlayer target, params object[] args)
        {
            Deliver(name, args);
        }

        void Deliver(string name, object[] args)
        {
            if (args == null) args = new object[0];
            bool received = false;
            foreach (Component c in gameObject.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                MethodInfo m = FindRpc(mb.GetType(), name);
                if (m == null) continue;
                received = true;
                ParameterInfo[] ps = m.GetParameters();
                object[] callArgs = args;
                if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo))
                {
                    callArgs = new object[args.Length + 1];
                    Array.Copy(args, callArgs, args.Length);
                    callArgs[args.Length] = new NetworkMessageInfo(Network.time);
                }
                try
                {
                    m.Invoke(mb, callArgs);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                catch (ArgumentException e)
                {
                    Debug.LogException(e);
                }
            }
            if (!received) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + gameObject.name + "'");
        }

        static MethodInfo FindRpc(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.IsDefined(typeof(RPC), true)) return m;
                }
            }
            return null;
        }
    }
}
