// Stand-in for UnityEngine's Object (the engine is not on this machine): name, Destroy at the end of the frame,
// DontDestroyOnLoad, Instantiate, FindObjectOfType(s), an instance id, and Unity's "destroyed equals null" comparisons.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal string m_Name = "";
        internal bool m_Destroyed;

        public Object()
        {
            EngineHost.RegisterObject(this);
        }

        public string name
        {
            // Reading the name of a destroyed object still returns it here, unlike Unity, which
            // throws a MissingReferenceException.
            get
            {
                Component c = this as Component;
                if (c != null && (object)c.m_GameObject != null) return c.m_GameObject.m_Name;
                return m_Name;
            }
            set
            {
                Component c = this as Component;
                if (c != null && (object)c.m_GameObject != null) c.m_GameObject.m_Name = value;
                else m_Name = value;
            }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // Unity's comparison: a destroyed object equals null, two live objects are equal when they are the same one.
        static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = (object)lhs == null;
            bool rhsNull = (object)rhs == null;
            if (lhsNull && rhsNull) return true;
            if (rhsNull) return lhs.m_Destroyed;
            if (lhsNull) return rhs.m_Destroyed;
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareBaseObjects(exists, null);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if ((object)o == null && other != null) return false;
            return CompareBaseObjects(this, o);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // An id of its own for each object while the program runs.
        public int GetInstanceID()
        {
            return base.GetHashCode();
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            EngineHost.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!obj) return;
            EngineHost.DestroyNow(obj);
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (!target) return;
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (c != null) go = c.gameObject;
            // Any GameObject, child or root, is marked here, unlike Unity, which keeps only root
            // GameObjects, or components on them, across loads and only warns for a child.
            if (go != null) go.m_DontDestroyOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            return EngineHost.Clone(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return EngineHost.Clone(original, position, rotation);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineHost.LiveObjects(type, false)) return o;
            return null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return EngineHost.ToTypedArray(type, EngineHost.LiveObjects(type, false));
        }

        public static Object[] FindSceneObjectsOfType(Type type)
        {
            return FindObjectsOfType(type);
        }
    }
}
