// Stand-in for UnityEngine's GameObject (the engine is not on this machine): a named, tagged object in the scene
// with a Transform and components; active state, AddComponent (Awake/OnEnable at once), GetComponent*, Find by name
// or path, FindWithTag, and SendMessage by reflection.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_DontDestroyOnLoad;
        string m_Tag = "Untagged";

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool isAsset)
        {
            m_Name = name;
            m_IsAsset = isAsset;
            Transform t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            EngineHost.AddGameObject(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return (Transform)m_Components[0]; }
        }

        public string tag
        {
            get { return m_Tag; }
            set { m_Tag = value; }
        }

        /// <summary>
        /// This stub keeps any int. Unity accepts only layers 0 to 31 and logs an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; (object)t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            EngineHost.OnActiveChanged(this, wasActive);
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return EngineHost.AddComponent(this, componentType);
        }

        public Component AddComponent(string className)
        {
            Type type = EngineHost.FindComponentType(className);
            if (type == null)
            {
                Debug.LogError("AddComponent: no script class named '" + className + "'");
                return null;
            }
            return AddComponent(type);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T) return (T)(object)c;
            }
            return default(T);
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                {
                    if (t.Name == type || t.FullName == type) return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T) found.Add((T)(object)c);
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        // Unity's order: this object first, then its children depth first; inactive objects are skipped.
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            if (activeInHierarchy) CollectInChildren(transform, found);
            return found.ToArray();
        }

        static void CollectInChildren<T>(Transform t, List<T> found)
        {
            if (!t.m_GameObject.m_ActiveSelf) return;
            foreach (Component c in t.m_GameObject.m_Components)
            {
                if (c is T) found.Add((T)(object)c);
            }
            foreach (Transform child in t.m_Children.ToArray())
            {
                CollectInChildren(child, found);
            }
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            EngineHost.SendMessage(this, methodName, value, options);
        }

        public static GameObject Find(string name)
        {
            return EngineHost.FindGameObject(name);
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// Any tag is searched as given, so a tag that is not defined gives an empty array in this
        /// stub, and null from FindWithTag and FindGameObjectWithTag. Unity throws a UnityException
        /// for an undefined tag instead.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in EngineHost.SceneObjects())
            {
                if (go.m_Tag == tag && go.activeInHierarchy) found.Add(go);
            }
            return found.ToArray();
        }
    }
}
