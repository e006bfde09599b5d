// Stand-in for the Unity player's own part (the engine is not on this machine): the scene's objects, the frame
// loop (Start before an object's first Update; Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines,
// then destroys and level loads at the end of each frame), Run until Application.Quit, and Reset for tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        const float FixedStep = 0.02f;

        static readonly List<WeakReference<Object>> s_AllObjects = new List<WeakReference<Object>>();
        static int s_AllObjectsCompactAt = 1024;
        static readonly List<GameObject> s_SceneObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<PendingInvoke> s_DelayedDestroys = new List<PendingInvoke>();
        static readonly List<PendingLoad> s_PendingLoads = new List<PendingLoad>();
        static readonly Dictionary<string, int> s_LevelIndices = new Dictionary<string, int>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        static readonly Dictionary<string, Type> s_ComponentTypes = new Dictionary<string, Type>();

        static int s_Frame;
        static double s_FixedTime;
        static bool s_Quit;
        static bool s_QuitHandled;
        internal static string s_LoadedLevelName = "";

        class PendingInvoke
        {
            public Object target;
            public string method;
            public double due;
        }

        class PendingLoad
        {
            public string level;
            public bool additive;
            public AsyncOperation op;
        }

        /// <summary>Folder of the data assets (data/&lt;AssetName&gt;.json).</summary>
        public static string DataPath { get; set; } = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "data");

        /// <summary>Folder for PlayerPrefs and saves; Application.persistentDataPath returns it.</summary>
        public static string PersistentDataPath { get; set; } =
            System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-stand-in-persistent");

        /// <summary>True once Application.Quit has been called.</summary>
        public static bool QuitRequested
        {
            get { return s_Quit; }
        }

        /// <summary>The URLs passed to Application.OpenURL, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Destroys every object without callbacks, resets the clock, the level and the quit flag, and
        /// reloads PlayerPrefs from PersistentDataPath.</summary>
        public static void Reset()
        {
            foreach (WeakReference<Object> w in s_AllObjects)
            {
                Object o;
                if (w.TryGetTarget(out o)) o.m_Destroyed = true;
            }
            s_AllObjects.Clear();
            s_SceneObjects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_DelayedDestroys.Clear();
            s_PendingLoads.Clear();
            s_LevelIndices.Clear();
            s_Assets.Clear();
            OpenedUrls.Clear();
            s_Frame = 0;
            s_FixedTime = 0;
            s_Quit = false;
            s_QuitHandled = false;
            s_LoadedLevelName = "";
            Time.Reset();
            Application.ResetState();
            Resources.ResetState();
            Input.ConnectJoystick(null);
            PlayerPrefs.Reload();
        }

        /// <summary>Runs frames until Application.Quit or maxFrames frames; returns the number run.</summary>
        public static int Run(int maxFrames)
        {
            int n = 0;
            while (!s_Quit && n < maxFrames)
            {
                RunFrame();
                n++;
            }
            FinishQuit();
            return n;
        }

        /// <summary>Runs one frame of 1/30 s.</summary>
        public static void RunFrame()
        {
            if (s_Quit)
            {
                FinishQuit();
                return;
            }
            WWW.WaitForPending(10000);
            s_Frame++;
            Time.Advance();

            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started && IsRunning(mb))
                {
                    mb.m_Started = true;
                    Call(mb, "Start", null, false);
                }
            }
            while (s_FixedTime + FixedStep <= Time.s_Time + 1e-6)
            {
                s_FixedTime += FixedStep;
                CallAll("FixedUpdate");
            }
            CallAll("Update");
            RunInvokes();
            RunCoroutines(false);
            CallAll("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            RunLevelLoads();
            Input.EndFrame();
            if (s_Quit) FinishQuit();
        }

        static bool IsRunning(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_Awoken && mb.m_Enabled && mb.m_GameObject.activeInHierarchy;
        }

        static void CallAll(string method)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started && IsRunning(mb)) Call(mb, method, null, false);
            }
        }

        // ---- objects and the scene ----

        internal static void RegisterObject(Object o)
        {
            s_AllObjects.Add(new WeakReference<Object>(o));
            if (s_AllObjects.Count >= s_AllObjectsCompactAt)
            {
                s_AllObjects.RemoveAll(w =>
                {
                    Object t;
                    return !w.TryGetTarget(out t) || t.m_Destroyed;
                });
                s_AllObjectsCompactAt = Math.Max(1024, s_AllObjects.Count * 2);
            }
        }

        internal static void AddGameObject(GameObject go)
        {
            if (!go.m_IsAsset) s_SceneObjects.Add(go);
        }

        internal static GameObject[] SceneObjects()
        {
            return s_SceneObjects.ToArray();
        }

        internal static GameObject CreatePlaceholderPrefab(string name)
        {
            return new GameObject(name, true);
        }

        // Live objects of a type in creation order; without includeAll only scene objects that are active.
        internal static List<Object> LiveObjects(Type type, bool includeAll)
        {
            List<Object> found = new List<Object>();
            foreach (WeakReference<Object> w in s_AllObjects.ToArray())
            {
                Object o;
                if (!w.TryGetTarget(out o) || o.m_Destroyed || !type.IsInstanceOfType(o)) continue;
                if (!includeAll)
                {
                    GameObject go = o as GameObject;
                    Component c = o as Component;
                    if (c != null)
                    {
                        go = c.m_GameObject;
                        if (go == null) continue;
                    }
                    if (go != null && (go.m_IsAsset || !go.activeInHierarchy)) continue;
                }
                found.Add(o);
            }
            return found;
        }

        internal static Object[] ToTypedArray(Type type, List<Object> items)
        {
            if (!typeof(Object).IsAssignableFrom(type)) return new Object[0];
            Array a = Array.CreateInstance(type, items.Count);
            for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
            return (Object[])a;
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in s_SceneObjects)
                {
                    if (go.m_Name == name && go.activeInHierarchy) return go;
                }
                return null;
            }
            bool rooted = name.StartsWith("/", StringComparison.Ordinal);
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in s_SceneObjects)
            {
                if (go.m_Name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                Transform t = go.transform;
                int i = parts.Length - 1;
                while (i > 0 && (object)t.m_Parent != null && t.m_Parent.m_GameObject.m_Name == parts[i - 1])
                {
                    t = t.m_Parent;
                    i--;
                }
                if (i == 0 && (!rooted || (object)t.m_Parent == null)) return go;
            }
            return null;
        }

        internal static Type FindComponentType(string name)
        {
            return FindType(name, typeof(Component));
        }

        // A class of that name (without namespace) deriving from baseType, in any loaded assembly.
        internal static Type FindType(string name, Type baseType)
        {
            string key = baseType.FullName + "|" + name;
            Type found;
            if (s_ComponentTypes.TryGetValue(key, out found)) return found;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && t.Name == name && baseType.IsAssignableFrom(t) && !t.IsAbstract)
                    {
                        s_ComponentTypes[key] = t;
                        return t;
                    }
                }
            }
            return null;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform) || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: cannot add a component of type " + type);
                return null;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !go.m_IsAsset)
            {
                s_Behaviours.Add(mb);
                if (go.activeInHierarchy) AwakeAndEnable(mb);
            }
            return c;
        }

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake", null, false);
            }
            if (mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Call(mb, "OnEnable", null, false);
        }

        // ---- activation ----

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            if (go.m_IsAsset) return;
            bool nowActive = go.activeInHierarchy;
            if (wasActive == nowActive) return;
            if (nowActive) Activate(go.transform);
            else Deactivate(go.transform, true);
        }

        internal static void OnParentChanged(GameObject go, bool wasActive)
        {
            OnActiveChanged(go, wasActive);
        }

        static void Activate(Transform t)
        {
            GameObject go = t.m_GameObject;
            if (!go.m_ActiveSelf || go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed && go.activeInHierarchy) AwakeAndEnable(mb);
            }
            foreach (Transform child in t.m_Children.ToArray()) Activate(child);
        }

        static void Deactivate(Transform t, bool top)
        {
            GameObject go = t.m_GameObject;
            if (!top && !go.m_ActiveSelf) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || !mb.m_Awoken || mb.m_Destroyed) continue;
                StopCoroutines(mb, null);
                if (mb.m_Enabled) Call(mb, "OnDisable", null, false);
            }
            foreach (Transform child in t.m_Children.ToArray()) Deactivate(child, false);
        }

        internal static void OnBehaviourEnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !mb.m_Awoken || mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
            Call(mb, mb.m_Enabled ? "OnEnable" : "OnDisable", null, false);
        }

        // ---- destroying ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f)
            {
                s_DelayedDestroys.Add(new PendingInvoke { target = obj, due = Time.s_Time + t });
            }
            else if (!s_DestroyQueue.Contains(obj))
            {
                s_DestroyQueue.Add(obj);
            }
        }

        static void RunDestroys()
        {
            foreach (PendingInvoke d in s_DelayedDestroys.ToArray())
            {
                if (Time.s_Time + 1e-6 >= d.due)
                {
                    s_DelayedDestroys.Remove(d);
                    s_DestroyQueue.Add(d.target);
                }
            }
            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (!go.m_IsAsset && go.activeInHierarchy) Deactivate(go.transform, true);
                DestroyTree(go.transform);
                Transform parent = go.transform.m_Parent;
                if ((object)parent != null) parent.m_Children.Remove(go.transform);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                // A Transform passed to Destroy is skipped here without any message, while Unity
                // logs an error that the Transform can't be destroyed and the GameObject should be
                // destroyed instead.
                if (c is Transform) return;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.m_Awoken)
                {
                    StopCoroutines(mb, null);
                    if (mb.m_Enabled && mb.m_GameObject.activeInHierarchy) Call(mb, "OnDisable", null, false);
                    Call(mb, "OnDestroy", null, false);
                }
                c.m_GameObject.m_Components.Remove(c);
                RemoveComponent(c);
                return;
            }
            // Any other engine object, such as a ScriptableObject, is only marked destroyed here
            // and gets neither OnDisable nor OnDestroy, while Unity sends both to a
            // ScriptableObject that is destroyed.
            obj.m_Destroyed = true;
        }

        static void DestroyTree(Transform t)
        {
            GameObject go = t.m_GameObject;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy", null, false);
            }
            foreach (Transform child in t.m_Children.ToArray()) DestroyTree(child);
            foreach (Component c in go.m_Components) RemoveComponent(c);
            go.m_Destroyed = true;
            s_SceneObjects.Remove(go);
        }

        static void RemoveComponent(Component c)
        {
            c.m_Destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            s_Behaviours.Remove(mb);
            StopCoroutines(mb, null);
            s_Invokes.RemoveAll(i => (object)i.target == (object)mb);
        }

        // ---- level loading and quitting ----

        internal static AsyncOperation QueueLevelLoad(string level, bool additive)
        {
            AsyncOperation op = new AsyncOperation();
            s_PendingLoads.Add(new PendingLoad { level = level, additive = additive, op = op });
            return op;
        }

        // A loaded scene is empty (scenes are not written): loading unloads the objects not kept by
        // DontDestroyOnLoad, then the kept scripts get OnLevelWasLoaded. An additive load adds nothing.
        static void RunLevelLoads()
        {
            while (s_PendingLoads.Count > 0)
            {
                PendingLoad load = s_PendingLoads[0];
                s_PendingLoads.RemoveAt(0);
                if (!load.additive)
                {
                    foreach (GameObject go in s_SceneObjects.ToArray())
                    {
                        if (!go.m_Destroyed && (object)go.transform.m_Parent == null && !go.m_DontDestroyOnLoad)
                        {
                            DestroyNow(go);
                        }
                    }
                    s_LoadedLevelName = load.level;
                    int index;
                    if (!s_LevelIndices.TryGetValue(load.level, out index))
                    {
                        // Indices are handed out in order of first load, starting at 1, so the
                        // first level loaded gets 1 and a second new one gets 2; Unity instead
                        // passes the level's build-settings index to OnLevelWasLoaded.
                        index = s_LevelIndices.Count + 1;
                        s_LevelIndices[load.level] = index;
                    }
                    load.op.m_IsDone = true;
                    foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                    {
                        if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Call(mb, "OnLevelWasLoaded", index, true);
                    }
                }
                load.op.m_IsDone = true;
                RunDestroys();
            }
        }

        internal static void RequestQuit()
        {
            s_Quit = true;
        }

        static void FinishQuit()
        {
            if (!s_Quit || s_QuitHandled) return;
            s_QuitHandled = true;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Call(mb, "OnApplicationQuit", null, false);
            }
            PlayerPrefs.Save();
        }

        // ---- messages ----

        // The script's own method of that name (public or not, declared on it or a base script): with an argument
        // the one taking a single parameter, else the one taking none; without an argument only the latter.
        internal static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            string key = type.AssemblyQualifiedName + "|" + name + "|" + withArg;
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found)) return found;
            MethodInfo none = null;
            MethodInfo one = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0 && none == null) none = m;
                    if (n == 1 && one == null) one = m;
                }
                if (none != null || one != null) break;
            }
            found = withArg ? (one ?? none) : none;
            s_Methods[key] = found;
            return found;
        }

        // Calls a script's message method if it has one; a method returning IEnumerator starts as a coroutine.
        // An exception is logged, as the engine does, and the frame goes on.
        static bool Call(Object target, string method, object arg, bool withArg)
        {
            MethodInfo m = FindMethod(target.GetType(), method, withArg);
            if (m == null) return false;
            object[] args;
            if (m.GetParameters().Length == 0)
            {
                args = new object[0];
            }
            else
            {
                Type pt = m.GetParameters()[0].ParameterType;
                if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
                args = new object[] { arg };
            }
            object result;
            try
            {
                result = m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return true;
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
                return true;
            }
            IEnumerator routine = result as IEnumerator;
            MonoBehaviour mb = target as MonoBehaviour;
            if (routine != null && mb != null) StartCoroutine(mb, routine, null);
            return true;
        }

        internal static void SendCallback(Object target, string method)
        {
            Call(target, method, null, false);
        }

        internal static void SendMessage(GameObject go, string method, object value, SendMessageOptions options)
        {
            bool received = false;
            if (!go.m_Destroyed && go.activeInHierarchy)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.m_Destroyed && Call(mb, method, value, value != null)) received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + method + " has no receiver!");
            }
        }

        internal static void ScheduleInvoke(MonoBehaviour mb, string method, float time)
        {
            s_Invokes.Add(new PendingInvoke { target = mb, method = method, due = Time.s_Time + time });
        }

        static void RunInvokes()
        {
            foreach (PendingInvoke inv in s_Invokes.ToArray())
            {
                if (Time.s_Time + 1e-6 < inv.due) continue;
                s_Invokes.Remove(inv);
                if (!inv.target.m_Destroyed) Call(inv.target, inv.method, null, false);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (mb.m_Destroyed || mb.m_GameObject.m_IsAsset || !mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(mb, routine, methodName);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb, string methodName)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if ((object)co.m_Owner == (object)mb && (methodName == null || co.m_MethodName == methodName)) co.m_Done = true;
            }
        }

        // Runs a coroutine up to its next yield; a yielded IEnumerator runs nested, inside the same coroutine.
        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_Done = true;
                    return;
                }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count > 0) continue;
                    co.m_Done = true;
                    ResumeWaiters(co);
                    return;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                Coroutine waited = y as Coroutine;
                if (waited != null && waited.m_Done) continue;
                co.m_Wait = y;
                co.m_WaitSetFrame = s_Frame;
                WaitForSeconds wait = y as WaitForSeconds;
                if (wait != null) co.m_WaitUntil = Time.s_Time + wait.m_Seconds;
                return;
            }
        }

        // A coroutine waiting for one that has just ended goes on at once, in the same frame.
        static void ResumeWaiters(Coroutine finished)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (!co.m_Done && (object)co.m_Wait == (object)finished && !co.m_Owner.m_Destroyed) Step(co);
            }
        }

        static bool IsReady(Coroutine co, bool endOfFrame)
        {
            object w = co.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || co.m_WaitSetFrame >= s_Frame) return false;
            if (w is WaitForSeconds) return Time.s_Time + 1e-6 >= co.m_WaitUntil;
            Coroutine other = w as Coroutine;
            if (other != null) return other.m_Done;
            AsyncOperation op = w as AsyncOperation;
            if (op != null) return op.isDone;
            WWW www = w as WWW;
            if (www != null) return www.isDone;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed)
                {
                    co.m_Done = true;
                    continue;
                }
                if (IsReady(co, endOfFrame)) Step(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }
    }
}
