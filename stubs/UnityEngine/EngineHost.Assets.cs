// Stand-in for the Unity player's own part (the engine is not on this machine): Instantiate's cloning of a
// GameObject tree with its components' serialized fields (references inside the tree point at the copies), and
// the data assets read from data/<name>.json into objects by their C# field names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using LitJson;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        const int MaxDepth = 10;
        const string ScriptKey = "m_Script";
        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly object NotCopied = new object();
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        // ---- Instantiate ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original.m_Destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Component comp = original as Component;
            GameObject srcGo = comp != null ? comp.m_GameObject : original as GameObject;
            if (srcGo == null)
            {
                // A GameObject-free object is copied member by member, so reference-typed fields
                // such as arrays and lists stay shared with the original, whereas Unity's
                // Instantiate gives the copy its own copies of the serialized data.
                Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(original, null);
                copy.m_Name = original.m_Name + "(Clone)";
                RegisterObject(copy);
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(new ReferenceComparer());
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            Transform root = CloneTree(srcGo.transform, null, map, pairs);
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);

            root.m_GameObject.m_Name = srcGo.m_Name + "(Clone)";
            root.localScale = srcGo.transform.localScale;
            root.localPosition = position.HasValue ? position.Value : srcGo.transform.position;
            root.localRotation = rotation.HasValue ? rotation.Value : srcGo.transform.rotation;
            if (root.m_GameObject.m_ActiveSelf) Activate(root);
            return (Object)map[original];
        }

        static Transform CloneTree(Transform src, Transform parent, Dictionary<object, object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject s = src.m_GameObject;
            GameObject go = new GameObject(s.m_Name, false);
            go.tag = s.tag;
            go.layer = s.layer;
            go.m_ActiveSelf = s.m_ActiveSelf;
            Transform t = go.transform;
            t.localPosition = src.localPosition;
            t.localRotation = src.localRotation;
            t.localScale = src.localScale;
            if ((object)parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            map[s] = go;
            map[src] = t;
            foreach (Component c in s.m_Components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.m_Components.Add(copy);
                MonoBehaviour mb = copy as MonoBehaviour;
                if (mb != null) s_Behaviours.Add(mb);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.m_Children) CloneTree(child, t, map, pairs);
            return t;
        }

        // The engine's own components copy all their state; the game's scripts copy their serialized fields.
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            bool engineType = src.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if (!engineType && !IsSerialized(f)) continue;
                    object v = DeepCopy(f.GetValue(src), map, 0, engineType);
                    if (v != NotCopied) f.SetValue(dst, v);
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static object DeepCopy(object v, Dictionary<object, object> map, int depth, bool engineType)
        {
            if (v == null) return null;
            Object o = v as Object;
            if (o != null)
            {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string || type.IsValueType) return v;
            if (depth >= MaxDepth) return NotCopied;
            Array arr = v as Array;
            if (arr != null)
            {
                if (arr.Rank != 1) return NotCopied;
                Array copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    object e = DeepCopy(arr.GetValue(i), map, depth + 1, engineType);
                    if (e != NotCopied) copy.SetValue(e, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v)
                {
                    object e = DeepCopy(item, map, depth + 1, engineType);
                    list.Add(e == NotCopied ? null : e);
                }
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
                && !(type.IsGenericType && !engineType))
            {
                object copy = NewInstance(type);
                CopyFields(v, copy, map);
                return copy;
            }
            return NotCopied;
        }

        static object NewInstance(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }

        // ---- data assets ----

        /// <summary>Reads data/&lt;name&gt;.json into a new instance of type, or of the subclass its "m_Script" names
        /// (a ScriptableObject gets Awake and OnEnable after its fields are set); null when the file is missing. The
        /// same name gives the same instance until Reset.</summary>
        public static object LoadAsset(Type type, string name)
        {
            Object cached;
            if (s_Assets.TryGetValue(name, out cached) && cached && type.IsInstanceOfType(cached)) return cached;
            string path = Path.Combine(DataPath, name + ".json");
            if (!File.Exists(path)) return null;
            JsonData json = JsonMapper.ToObject(File.ReadAllText(path));
            object target = NewInstance(ScriptType(json, type));
            Object asset = target as Object;
            if (asset != null)
            {
                asset.m_Name = name;
                s_Assets[name] = asset;
            }
            Populate(target, json, 0);
            if (target is ScriptableObject)
            {
                SendCallback((Object)target, "Awake");
                SendCallback((Object)target, "OnEnable");
            }
            return target;
        }

        // As an asset file records its script, "m_Script": "<ClassName>" picks a subclass of the declared type.
        static Type ScriptType(JsonData json, Type declared)
        {
            if (json == null || !json.IsObject || !json.Keys.Contains(ScriptKey) || !json[ScriptKey].IsString) return declared;
            Type t = FindType((string)json[ScriptKey], declared);
            return t ?? declared;
        }

        static void Populate(object target, JsonData json, int depth)
        {
            if (json == null || !json.IsObject) return;
            foreach (string key in json.Keys)
            {
                if (key == ScriptKey) continue;
                FieldInfo f = FindSerializedField(target.GetType(), key);
                if (f == null)
                {
                    // Unity drops serialized data for a field that no longer exists without a
                    // message; this stub logs a warning for each unknown key and goes on.
                    Application.WriteLog(LogType.Warning, "Data asset: " + target.GetType().Name + " has no field '" + key + "'");
                    continue;
                }
                f.SetValue(target, FromJson(json[key], f.FieldType, depth + 1));
            }
        }

        static FieldInfo FindSerializedField(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, InstanceFields);
                if (f != null && !f.IsStatic && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))) return f;
            }
            return null;
        }

        static object FromJson(JsonData v, Type type, int depth)
        {
            if (v == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return v.IsString ? (string)v : v.ToJson();
            if (type.IsEnum)
            {
                if (v.IsString) return Enum.Parse(type, (string)v);
                return Enum.ToObject(type, Convert.ToInt64(Raw(v), CultureInfo.InvariantCulture));
            }
            if (type.IsPrimitive) return Convert.ChangeType(Raw(v), type, CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                int n = v.IsArray ? v.Count : 0;
                Array a = Array.CreateInstance(et, n);
                for (int i = 0; i < n; i++) a.SetValue(FromJson(v[i], et, depth + 1), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                if (v.IsArray)
                {
                    for (int i = 0; i < v.Count; i++) list.Add(FromJson(v[i], et, depth + 1));
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type)) return ObjectFromJson(v, type, depth);
            if (depth > MaxDepth || !v.IsObject) return type.IsValueType ? Activator.CreateInstance(type) : null;
            object obj = NewInstance(ScriptType(v, type));
            Populate(obj, v, depth);
            return obj;
        }

        static object Raw(JsonData v)
        {
            if (v.IsInt) return (int)v;
            if (v.IsLong) return (long)v;
            if (v.IsDouble) return (double)v;
            if (v.IsBoolean) return (bool)v;
            if (v.IsString) return (string)v;
            return 0;
        }

        // A field holding an engine object: a ScriptableObject named by a string is that data asset, one given as
        // a JSON object is read in place; prefabs, components of prefabs, textures and the like get blank
        // placeholders (the art is not on this machine).
        static object ObjectFromJson(JsonData v, Type type, int depth)
        {
            string name = v.IsString ? (string)v : type.Name;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (v.IsString) return LoadAsset(type, name);
                if (!v.IsObject) return null;
                Type script = ScriptType(v, type);
                if (script.IsAbstract) return null;
                ScriptableObject so = (ScriptableObject)NewInstance(script);
                so.m_Name = script.Name;
                Populate(so, v, depth);
                SendCallback(so, "Awake");
                SendCallback(so, "OnEnable");
                return so;
            }
            if (type == typeof(GameObject) || type == typeof(Object)) return Resources.Load(name);
            if (type == typeof(Transform)) return CreatePlaceholderPrefab(name).transform;
            if (typeof(Component).IsAssignableFrom(type))
            {
                Type script = ScriptType(v, type);
                if (script.IsAbstract) return null;
                Component c = AddComponent(CreatePlaceholderPrefab(name), script);
                if (v.IsObject) Populate(c, v, depth);
                return c;
            }
            if (type.IsAbstract) return null;
            Object o = (Object)NewInstance(type);
            o.m_Name = name;
            return o;
        }
    }
}
