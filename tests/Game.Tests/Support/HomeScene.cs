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
    /// component field, a child's transform per Transform field, empty arrays and strings, new [Serializable] class
    /// instances; prefab/GameObject fields stay null for the caller), then activated (Awake runs; Start on the next frame).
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
            LoadingPrefabs(game._sceneManager);
            Popups();
            Cheats();
            ItemArt();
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
            go.transform.parent = Prefabs().transform;
            T component = go.AddComponent<T>();
            Fill(component, 2);
            return component;
        }

        /// <summary>
        /// The menu's player model (PlayerSimple) as the scene holds it: the character (a CharacterController, the attack
        /// node, the hiding spot) and its model (animation viewer and clip table with an idle clip, no art).
        /// </summary>
        public static PlayerSimple MenuPlayer()
        {
            return Add<PlayerSimple>(p =>
            {
                p.gameObject.AddComponent<CharacterController>();
                p._player = p.transform;
                p._hidePlayerTrans = Child(p.gameObject, "hide").transform;
                Child(p.gameObject, "attack_offset");
                for (int i = 0; i < p._stateCode.Length; i++) p._stateCode[i].code = new int[8];
                GameObject model = Child(p.gameObject, "model");
                Animation animation = model.AddComponent<Animation>();
                AniClip clips = model.AddComponent<AniClip>();
                AnimationClip idle = new AnimationClip();
                idle.name = "idle";
                idle.length = 0.6f;
                animation.AddClip(idle, idle.name);
                clips._aniInfo = new AniClip.AniInfo[] { new AniClip.AniInfo() };
                clips._aniInfo[0].Name = idle.name;
                model.AddComponent<AnimationViewer>();
            });
        }

        /// <summary>The HOME screens' manager (HomeUIController with its panel manager on its own object).</summary>
        public static HomeUIController Home()
        {
            if (HomeStatesBarController.Instance == null) Add<HomeStatesBarController>();
            return Add<HomeUIController>(h => h.gameObject.AddComponent<UIPanelManager>());
        }

        /// <summary>The store screen with its category table from data/.</summary>
        public static StoreUIController Store()
        {
            return Add<StoreUIController>(s =>
                s._storeCategoryDataList = (StoreCategoryDataList)EngineHost.LoadAsset(typeof(StoreCategoryDataList), "StoreCategoryDataList"));
        }

        /// <summary>HOME with the inventory screen shown, its upgrade button opening the forge beside it.</summary>
        public static EquipmentUpgradeController Forge(out InventoryController screen)
        {
            Home();
            OfferScreen();
            MenuPlayer();
            Store();
            ForgeResult();
            EquipmentUpgradeController forge = Add<EquipmentUpgradeController>();
            screen = Add<InventoryController>(s =>
            {
                s._buttonUpgrade.scriptWithMethodToInvoke = s;
                s._buttonUpgrade.methodToInvoke = "UpGrade";
            });
            Show(screen.handCtrl);
            EngineHost.Run(2);
            return forge;
        }

        /// <summary>The forge's result screen with its floating result text.</summary>
        public static EquipmentUpgradeSuccessUIController ForgeResult()
        {
            return Add<EquipmentUpgradeSuccessUIController>(s =>
            {
                TextPopController pop = Prefab<TextPopController>();
                pop.gameObject.AddComponent<UIPanel>();
                s._SuccessFailPopPrefab = pop.gameObject;
            });
        }

        /// <summary>The limited-offer screen (its tabs one a promotion pack), which other screens ask whether a purchase runs.</summary>
        public static PromotionIAPController OfferScreen()
        {
            return Add<PromotionIAPController>(c =>
            {
                int packs = PromotionManager.Instance._dataList._iapFreeSpinsList.Count;
                c._tabPackIds = new string[packs];
                c._packTabs = new UIPanelTab[packs];
                for (int i = 0; i < packs; i++)
                {
                    c._tabPackIds[i] = "IDS_PROMOTION_IAP_PACK_" + i;
                    c._packTabs[i] = Child(c.gameObject, "TabPack" + i).AddComponent<UIPanelTab>();
                }
            });
        }

        /// <summary>
        /// The main menu as HOME holds it: its panels (the second holds the option button, which Start sets the buttons it
        /// makes beside), its parts filled, and the button prefabs its Start loads from Resources.
        /// </summary>
        public static MainMenuController Menu()
        {
            if (MBoxUIController.Instance == null)
                Add<MBoxUIController>(b =>
                {
                    b._mboxPromotion._promotionID = PromotionManager.MBOX;
                    b._mboxPromotion._values = new[] { new PromotionValue(), new PromotionValue() };
                });
            GameObject go = new GameObject("MainMenuController");
            go.SetActive(false);
            Child(go, "menuPanel");
            Child(Child(go, "optionPanel"), "OptionButton");
            MainMenuController menu = go.AddComponent<MainMenuController>();
            Fill(menu, 3);
            menu._btnQuestExclamationGreen = Child(go, "exclamationGreen");
            menu._btnQuestExclamationGreen.AddComponent<PackedSprite>();
            menu._btnQuestExclamationYellow = Child(go, "exclamationYellow");
            menu._btnQuestExclamationYellow.AddComponent<PackedSprite>();
            menu._pvpTourAcitveEffect = Child(go, "pvpTourActiveEffect");
            menu._pvpTourAcitveEffect.AddComponent<MeshRenderer>();
            // The sign-in/out buttons (a label beside each) and the panel they open, with its three buttons.
            foreach (string button in new[] { "gPlusSignOutBtn", "gPlusSignInBtn" })
            {
                GameObject prefab = Resource(button);
                prefab.AddComponent<UIButton>();
                Child(prefab, "label").AddComponent<SpriteText>();
            }
            GameObject panel = Resource("gPlusPanel");
            panel.AddComponent<HandControl>();
            foreach (string button in new[] { "launchLeaderboardsBtn", "launchAchievementsBtn", "SignInBtn" })
                Child(panel, button).AddComponent<UIButton>();
            go.SetActive(true);
            return menu;
        }

        // A prefab of the game's Resources folder: Resources.Load serves it by its name.
        static GameObject Resource(string name)
        {
            GameObject prefab = Child(Prefabs(), name);
            ((Dictionary<string, UnityEngine.Object>)typeof(Resources).GetField("s_Loaded", BindingFlags.Static | BindingFlags.NonPublic)
                .GetValue(null))[name] = prefab;
            return prefab;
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

        // Prefabs live under an inactive holder kept across scene loads; a new holder after the engine is reset.
        static GameObject Prefabs()
        {
            if (s_Prefabs == null)
            {
                s_Prefabs = new GameObject("prefabs (not in the scene)");
                s_Prefabs.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(s_Prefabs);
            }
            return s_Prefabs;
        }

        // The enter-point scene's loading screens (SceneManager finds their parts by name).
        static void LoadingPrefabs(SceneManager scenes)
        {
            if (scenes._loadingPrefab == null)
            {
                GameObject quick = Child(Prefabs(), "loading");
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
                GameObject full = Child(Prefabs(), "loading2");
                Child(full, "loadingFull");
                scenes._loadingPrefab2 = full;
            }
            if (scenes._loadingMaterial == null) scenes._loadingMaterial = new Material();
        }

        /// <summary>
        /// The enter-point scene's popups, given to PopupManager before its Start runs (the first frame after Boot): the
        /// general popup and the level-recommendation popup (both kept across scenes) and the floating counters.
        /// </summary>
        public static void Popups()
        {
            PopupManager popups = PopupManager.Instance;
            if (popups._generalPopupPrefab == null)
            {
                GeneralPopupControl general = Prefab<GeneralPopupControl>();
                general.gameObject.AddComponent<UIPanel>();
                general.gameObject.AddComponent<DontDestroy>();
                popups._generalPopupPrefab = general.gameObject;
            }
            if (popups._levelRecommendPopupPrefab == null)
            {
                LevelRecommendPopupController recommend = Prefab<LevelRecommendPopupController>();
                recommend.gameObject.AddComponent<UIPanel>();
                recommend.gameObject.AddComponent<DontDestroy>();
                popups._levelRecommendPopupPrefab = recommend.gameObject;
            }
            if (popups._hcScPopPrefab == null)
            {
                HcScPopupController counter = Prefab<HcScPopupController>();
                popups._hcScPopPrefab = counter.gameObject;
            }
        }

        /// <summary>The enter-point scene's cheat menu's prefab: its FPS readout (the text FPS writes to), shown on demand.</summary>
        public static void Cheats()
        {
            CheatManager cheats = (CheatManager)UnityEngine.Object.FindObjectOfType(typeof(CheatManager));
            if (cheats._profilePrefab != null) return;
            cheats._profilePrefab = Child(Prefabs(), "profile");
            cheats._profilePrefab.AddComponent<MeshRenderer>();
            cheats._profilePrefab.AddComponent<SpriteText>();
            cheats._profilePrefab.AddComponent<FPS>();
        }

        /// <summary>
        /// The items' art as their assets hold it: an icon sprite for every item and, for gear, the card frame (mask
        /// sprite) that cards tint with the item's colour; the art itself is not on this machine.
        /// </summary>
        public static void ItemArt()
        {
            GameObject mask = Child(Prefabs(), "item mask");
            mask.AddComponent<PackedSprite>();
            foreach (ItemData item in GameManager.Instance.ItemDatabase)
            {
                if (item._picPrefab == null || item._picPrefab.GetComponent<PackedSprite>() == null)
                {
                    GameObject icon = Child(Prefabs(), "icon " + item._nameId);
                    icon.AddComponent<PackedSprite>();
                    item._picPrefab = icon;
                }
                ItemData.ItemType type = ItemData.GetItemType(item);
                if ((type == ItemData.ItemType.Weapon || type == ItemData.ItemType.Armor) && item.MaskPrefab == null)
                    item._maskPrefab = mask;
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
            if (type == typeof(string)) return string.Empty;   // Unity serializes an unset string as ""
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (owner == null || depth <= 0) return null;
                if (type == typeof(Transform)) return Child(owner.gameObject, name).transform;
                Type concrete = Concrete(type);
                if (concrete == null) return null;
                GameObject child = new GameObject(name);
                child.transform.parent = owner.transform;
                Component c = child.AddComponent(concrete);
                // The game's own parts are filled too; a gamepad hand control one level deep, its links only their lists.
                if (c != null && concrete.Assembly == typeof(GameManager).Assembly)
                    Fill(c, c is ButtonLink ? 0 : c is HandControl ? Math.Min(1, depth - 1) : depth - 1);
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

        internal static Type Concrete(Type type)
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
