using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The HOME scene's screens, which no scene file holds here: each call makes one controller the way the scene
    /// would hold it, its Inspector reference fields filled with plain objects (a child object per component field,
    /// empty arrays, new [Serializable] class instances; prefab/GameObject fields stay null for the caller).
    /// </summary>
    public static class HomeScene
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Makes the controller on a new object, fills its fields, then activates it (Awake runs).</summary>
        public static T Add<T>() where T : MonoBehaviour
        {
            return Add<T>(null);
        }

        /// <summary>As Add, with a hook that sets fields before Awake runs.</summary>
        public static T Add<T>(Action<T> beforeAwake) where T : MonoBehaviour
        {
            GameObject go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            T component = go.AddComponent<T>();
            Fill(component, 3);
            if (beforeAwake != null) beforeAwake(component);
            go.SetActive(true);
            return component;
        }

        /// <summary>A finger's tap on an EZ GUI control.</summary>
        public static void Tap(AutoSpriteControlBase control)
        {
            POINTER_INFO ptr = new POINTER_INFO();
            ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
            control.OnInput(ptr);
        }

        /// <summary>Fills the null Inspector fields of a component on an inactive object (or an inactive parent).</summary>
        public static void Fill(object target, int depth)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f) || f.GetValue(target) != null) continue;
                    object value = Make(f.FieldType, f.Name, target as Component, depth);
                    if (value != null) f.SetValue(target, value);
                }
            }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            return f.IsPublic || f.GetCustomAttributes(typeof(SerializeField), true).Length > 0;
        }

        static object Make(Type type, string name, Component owner, int depth)
        {
            if (type == typeof(string)) return null;
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (owner == null || depth <= 0 || type == typeof(Transform)) return null;
                Type concrete = Concrete(type);
                if (concrete == null) return null;
                GameObject child = new GameObject(name);
                child.transform.parent = owner.transform;
                Component c = child.AddComponent(concrete);
                if (c != null && concrete.Assembly != typeof(GameObject).Assembly && concrete.Assembly != typeof(UIButton).Assembly)
                    Fill(c, depth - 1);
                return c;
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return null;
            if (type.IsClass && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null && depth > 0)
            {
                object o = Activator.CreateInstance(type);
                Fill(o, depth - 1);
                return o;
            }
            return null;
        }

        static readonly Dictionary<Type, Type> s_Concrete = new Dictionary<Type, Type>();

        static Type Concrete(Type type)
        {
            if (!type.IsAbstract) return type;
            Type found;
            if (s_Concrete.TryGetValue(type, out found)) return found;
            found = new[] { typeof(UIButton).Assembly, typeof(GameManager).Assembly }
                .SelectMany(a => a.GetTypes())
                .Where(x => !x.IsAbstract && type.IsAssignableFrom(x))
                .OrderBy(x => x.Name, StringComparer.Ordinal)
                .FirstOrDefault();
            s_Concrete[type] = found;
            return found;
        }
    }
}
