// Stand-in for Photon PUN's PhotonView (PUN is not on this machine): a networked object's id. Views are found by
// viewID; a view's owner is the player its id was allocated to (ids below 1000 belong to the scene, owned by the
// master client; 0 is no id). An RPC meant for the local player (All, AllBuffered, MasterClient - the local player
// is the master - or the local PhotonPlayer) calls, at once, the method of that name marked [RPC] on each script of
// the view's GameObject whose parameters take the arguments (a last PhotonMessageInfo parameter gets the sender and
// time). Others/OthersBuffered reach no one: no other player exists in this process.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
    public ViewSynchronization synchronization = ViewSynchronization.Off;

    int m_ViewId;

    public int viewID
    {
        get { return m_ViewId; }
        set
        {
            PhotonNetwork.RegisterView(this, m_ViewId, value);
            m_ViewId = value;
        }
    }

    public PhotonPlayer owner
    {
        get
        {
            if (m_ViewId == 0)
            {
                return null;
            }
            int ownerId = m_ViewId / PhotonNetwork.MaxViewIds;
            PhotonPlayer local = PhotonNetwork.player;
            return ownerId == 0 || ownerId == local.ID ? local : null;
        }
    }

    public bool isMine
    {
        get { return owner == PhotonNetwork.player; }
    }

    public static PhotonView Find(int viewID)
    {
        return PhotonNetwork.FindView(viewID);
    }

    void OnDestroy()
    {
        PhotonNetwork.RegisterView(this, m_ViewId, 0);
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.MasterClient)
        {
            ExecuteRpc(methodName, parameters);
        }
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (targetPlayer != null && targetPlayer.isLocal)
        {
            ExecuteRpc(methodName, parameters);
        }
    }

    const BindingFlags DeclaredInstanceMethods =
        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    void ExecuteRpc(string methodName, object[] parameters)
    {
        object[] args = parameters ?? new object[0];
        PhotonMessageInfo info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time);
        bool received = false;
        foreach (UnityEngine.MonoBehaviour script in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo method = null;
            object[] callArgs = null;
            for (Type t = script.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour) && method == null;
                t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(DeclaredInstanceMethods))
                {
                    if (m.Name == methodName && m.IsDefined(typeof(RPC), true) && TryBind(m, args, info, out callArgs))
                    {
                        method = m;
                        break;
                    }
                }
            }
            if (method == null)
            {
                continue;
            }
            received = true;
            try
            {
                method.Invoke(script, callArgs);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
            }
        }
        if (!received)
        {
            Debug.LogError("PhotonView with ID " + m_ViewId + " has no method \"" + methodName
                + "\" marked [RPC] that takes " + args.Length + " argument(s)");
        }
    }

    static bool TryBind(MethodInfo m, object[] args, PhotonMessageInfo info, out object[] callArgs)
    {
        callArgs = null;
        ParameterInfo[] ps = m.GetParameters();
        bool takesInfo = ps.Length > 0 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
        int count = takesInfo ? ps.Length - 1 : ps.Length;
        if (count != args.Length)
        {
            return false;
        }
        for (int i = 0; i < count; i++)
        {
            Type pt = ps[i].ParameterType;
            bool fits = args[i] == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null
                : pt.IsInstanceOfType(args[i]);
            if (!fits)
            {
                return false;
            }
        }
        callArgs = new object[ps.Length];
        Array.Copy(args, callArgs, count);
        if (takesInfo)
        {
            callArgs[count] = info;
        }
        return true;
    }
}
