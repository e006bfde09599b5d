using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The HOME scene's screens, which no scene file holds here. Enter() goes HOME as the program does (Boot, a
    /// returning player whose tutorials are done, frames until the HOME scene is loaded); Add() then makes one screen
    /// the way the scene would hold it: its Inspector reference fields filled with plain objects (a child object per
    /// component field, empty arrays, new [Serializable] class instances; prefab/GameObject fields stay null for the
    /// caller), then activated (Awake runs; Start on the next frame).
    /// </summary>
    public static class HomeScene
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        public const string Scene = "WorldMap_first_playable";

        static GameObject s_Prefabs;

        /// <summary>Boots behind the signature check and runs frames until the HOME scene is loaded.</summary>
        public static GameManager Enter()
        {
            GameManager game = Boot.BehindSignatureCheck();
            s_Prefabs = new GameObject("prefabs (not in the scene)");
            s_Prefabs.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(s_Prefabs);
            LoadingPrefabs(game._sceneManager);
            PopupPrefabs(PopupManager.Instance);
            TutorialManager.Instance.IsTutorialLevelFinish = true;
            TutorialManager.Instance.IsTutorialUIFInish = true;
            TutorialManager.Instance.IsTutorialBlockFinish = true;
            TutorialManager.Instance.IsTutorialAPFinished = true;
            TutorialManager.Instance.IsTutorialSkillFinish = true;
            RunUntil(() => game.CurrentState == GameManager.State.HOME && Application.loadedLevelName == Scene
                && !game._sceneManager.IsLoadingScene());
            return game;
        }

        /// <summary>Runs frames until the condition holds (at most 600).</summary>
        public static void RunUntil(Func<bool> done)
        {
            for (int i = 0; i < 600 && !done(); i++) EngineHost.RunFrame();
        }

        /// <summary>Makes the screen on a new object, fills its fields, then activates it (Awake runs).</summary>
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

        /// <summary>A prefab (an object outside the scene) holding T, filled as Add fills a screen.</summary>
        public static T Prefab<T>() where T : MonoBehaviour
        {
            GameObject go = new GameObject(typeof(T).Name + " prefab");
            go.transform.parent = s_Prefabs.transform;
            T component = go.AddComponent<T>();
            Fill(component, 2);
            return component;
        }

        /// <summary>The screen is the one shown: the gamepad focus (which popups save and give back) is on it.</summary>
        public static void Show(HandControl screen)
        {
            IGMPadCtrlManager.Instance.CurPadCtrl = screen;
        }

        /// <summary>A finger's tap on an EZ GUI control.</summary>
        public static void Tap(AutoSpriteControlBase control)
        {
            POINTER_INFO ptr = new POINTER_INFO();
            ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
            control.OnInput(ptr);
        }

        // The enter-point scene's loading screens (SceneManager finds their parts by name).
        static void LoadingPrefabs(SceneManager scenes)
        {
            if (scenes._loadingPrefab == null)
            {
                GameObject quick = Child(s_Prefabs, "loading");
                GameObject q = Child(quick, "loadingQuick");
                Child(q, "LoadingText").AddComponent<SpriteText>();
                Child(q, "pvpText").AddComponent<SpriteText>();
                Child(q, "LoadingPicture");
                Child(q, "buffIcon");
                Child(Child(q, "ProgressBarBg"), "ProgressBar").AddComponent<UIProgressBar>();
                scenes._loadingPrefab = quick;
            }
            if (scenes._loadingPrefab2 == null)
            {
                GameObject full = Child(s_Prefabs, "loading2");
                Child(full, "loadingFull");
                scenes._loadingPrefab2 = full;
            }
            if (scenes._loadingMaterial == null) scenes._loadingMaterial = new Material();
        }

        // The enter-point scene's popups: the general popup (kept across scenes) and the floating counters.
        static void PopupPrefabs(PopupManager popups)
        {
            if (popups._generalPopupPrefab == null)
            {
                GeneralPopupControl general = Prefab<GeneralPopupControl>();
                general.gameObject.AddComponent<UIPanel>();
                general.gameObject.AddComponent<DontDestroy>();
                popups._generalPopupPrefab = general.gameObject;
            }
            if (popups._hcScPopPrefab == null)
            {
                HcScPopupController counter = Prefab<HcScPopupController>();
                popups._hcScPopPrefab = counter.gameObject;
            }
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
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
            if (f.IsInitOnly || f.IsLiteral || f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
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
                // The game's own parts are filled too; gamepad links only get their lists.
                if (c != null && concrete.Assembly == typeof(GameManager).Assembly)
                    Fill(c, c is HandControl || c is ButtonLink ? 0 : depth - 1);
                return c;
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || !type.IsClass) return null;
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null && depth > 0)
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
