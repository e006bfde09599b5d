/*
 * Assembles the persistent managers in code the way a saved scene would hold them. Build creates
 * an inactive root carrying GameManager, SceneManager and DontDestroy, gives each further manager
 * its own child object, and fills the serialized fields with data assets looked up by name through
 * Load. Create then activates the root in one step. Nothing may read these fields before that
 * activation, and no manager is awake until it happens, so a caller that needs to adjust fields
 * first can call Build alone and activate the root afterwards.
 */
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The enter-point scene as the Unity player loads it: the "GameManager" object (GameManager, SceneManager,
    /// DontDestroy) with the persistent managers as its children, their Inspector fields set to the data assets of
    /// data/, and only then awoken: GameManager first, then each manager in the order below.
    /// </summary>
    public static class EnterPointScene
    {
        /// <summary>Builds the scene and runs its Awakes; returns the "GameManager" object.</summary>
        public static GameObject Create()
        {
            // Build returns the tree still inactive, so every field below is already set when this
            // activation triggers the first Awake.
            GameObject root = Build();
            // The scene is loaded: Awake (and OnEnable) of GameManager's own object first, then of its children.
            root.SetActive(true);
            // From here on, statics set in Awake are live, for example TimerManager.Instance;
            // before Create they are still null.
            return root;
        }

        /// <summary>Builds the scene's objects, inactive, with their fields set; no Awake has run yet.</summary>
        public static GameObject Build()
        {
            // Built inactive, so AddComponent runs no Awake. Activating the root at the end makes every object
            // active (found by FindObjectOfType) with its fields set before the first Awake runs, as in a loaded scene.
            GameObject root = new GameObject("GameManager");
            // A new GameObject starts active, and AddComponent on an active object runs Awake at
            // once. Deactivating before the first AddComponent is what keeps GameManager from
            // waking with empty fields.
            root.SetActive(false);

            GameManager game = root.AddComponent<GameManager>();
            SceneManager scenes = root.AddComponent<SceneManager>();
            root.AddComponent<DontDestroy>();

            // SceneManager sits on the same root object, so the reference is wired directly rather
            // than found by a search.
            game._sceneManager = scenes;
            // Array order is what GameManager's indexes see: weapon lists at 0, armor at 1, drug
            // at 2, element at 3. Reordering these entries changes which list each index reaches.
            game._itemDataList = new ItemDataList[]
            {
                Load<ItemDataList>("WeaponDataList"),
                Load<ItemDataList>("ArmorDataList"),
                Load<ItemDataList>("DrugDataList"),
                Load<ItemDataList>("ElementDataList"),
            };
            game._enemyDataList = Load<EnemyDataBase>("EnemyDataBase");
            game._enemyDataList2 = Load<EnemyDataBase>("EnemyDataBase2");
            game._buffDataBase = Load<BuffDataBase>("BuffDataBase");
            game._levelDataBase = Load<LevelDataBase>("LevelDataBase");
            game._levelCacheEnemyCfg = Load<LevelEnemyCacheConfig>("LevelEnemyCacheConfig");
            // One skill-upgrade database per route, in the order dash, defense, charge; indexes
            // into this array depend on that order.
            game._skillUpgradeDataBase = new SkillUpgradeDataBase[]
            {
                Load<SkillUpgradeDataBase>("SkillUpgradeDataBase_Dash"),
                Load<SkillUpgradeDataBase>("SkillUpgradeDataBase_Defense"),
                Load<SkillUpgradeDataBase>("SkillUpgradeDataBase_Charge"),
            };
            // Same rule as above: towers, dungeons and PvP sit at indexes 0, 1 and 2.
            game._mapDataBaseList = new MapDataBase[]
            {
                Load<MapDataBase>("MapDataBase_Towers"),
                Load<MapDataBase>("MapDataBase_Dungeons"),
                Load<MapDataBase>("MapDataBase_PvP"),
            };
            game._towerDataBase = Load<TowerDataBase>("TowerDataBase");
            game._initialGameSave = Load<SaveDocumentAsset>("InitialGameSave");
            game._levelTable = Load<PlayerLevelConfigDataBase>("PlayerLevelConfigDataBase");
            game._endlessDataTable = Load<EndlessDataBase>("EndlessDataBase");
            game._lodSettings = Load<DeviceLODSetting>("DeviceLODSetting");
            game._gameConst = Load<GameConst>("GameConst");
            game._equipmentUpdateCostDataList = Load<EquipmentUpdateCostDataList>("EquipmentUpdateCostDataList");
            game._armorEquipmentUpdateCostDataList = Load<EquipmentUpdateCostDataList>("ArmorEquipmentUpdateCostDataList");
            game._dragonEquipmentUpgradeDataBase = Load<DragonEquipmentUpgradeCostDataBase>("DragonEquipmentUpgradeCostDataBase");
            game._dragonArmorUpgradeDataBase = Load<DragonEquipmentUpgradeCostDataBase>("DragonArmorUpgradeCostDataBase");
            game._specialEquipmentList = Load<SpecialEquipmentList>("SpecialEquipmentList");
            game._dragonLevelAwardDataBase = Load<DragonLevelAwardDataBase>("DragonLevelAwardDataBase");
            game._dragonTitleDataBase = Load<DragonTitleDataBase>("DragonTitleDataBase");
            game._levelRecommendDataBase = Load<LevelRecommendDataBase>("LevelRecommendDataBase");
            game._matchMakingDB = Load<EW2.MatchMakingDataBase>("MatchMakingDataBase");

            // Managers with no fields to set still get their own child, so each one appears in the
            // hierarchy under its type name.
            Add<AppManager>(root);

            TutorialManager tutorial = Add<TutorialManager>(root);
            tutorial._tutorialDataLevel = Load<TutorialDataLevel>("TutorialDataLevel");
            tutorial._tutorialDataGame = Load<TutorialDataGame>("TutorialDataGame");
            tutorial._tutorialDataUI = Load<TutorialDataUI>("TutorialDataUI");
            tutorial._tutorialTip = Load<TutorialTip>("TutorialTip");

            SoundManager sound = Add<SoundManager>(root);
            sound._backgroundMusicList = Load<SoundClipList>("SoundClipList_Background");
            sound._battleMusicList = Load<SoundClipList>("SoundClipList_Battle");
            sound._peaceMusicList = Load<SoundClipList>("SoundClipList_Peace");
            sound._soundClipList = Load<SoundClipList>("SoundClipList_Sfx");

            // NetworkManager reaches its PhotonView (view id 1) and its legacy NetworkView on its own object.
            GameObject network = Child(root, "NetworkManager");
            // Both view components live on the same object as NetworkManager because it looks them
            // up on its own object rather than through a reference field.
            network.AddComponent<NetworkView>();
            network.AddComponent<PhotonView>();
            network.AddComponent<NetworkManager>();

            Add<PvPManager>(root)._dataList = Load<PvPDataList>("PvPDataList");

            IAPManager iap = Add<IAPManager>(root);
            iap._iapPopupDataBase = Load<IapPopupDataBase>("IapPopupDataBase");
            iap._iapOneTimeRecommendDataBase = Load<IapOneTimeRecommendDataBase>("IapOneTimeRecommendDataBase");

            Add<PromotionManager>(root)._dataList = Load<PromotionDataList>("PromotionDataList");
            // The ad placements the scene names, one an occasion.
            PluginManager plugins = Add<PluginManager>(root);
            // The values are plain placement names passed through as strings; renaming one here
            // changes which placement that occasion requests.
            plugins._PlayHavenPlacementMoregame = "more_games";
            plugins._PlayHavenPlacementLaunchgame = "game_launch";
            plugins._PlayHavenPlacementStoreLaunch = "store_launch";
            plugins._PlayHavenPlacementTjclosed = "tapjoy_closed";
            plugins._PlayHavenPlacementIapCancelledInStore = "iap_cancelled_in_store";
            plugins._PlayHavenPlacementTutorialStart = "tutorial_start";
            plugins._PlayHavenPlacementTutorialEnd = "tutorial_end";
            plugins._PlayHavenPlacementLevelCompleted = "level_completed";
            Add<PopupManager>(root);
            Add<StateMessagePopupManager>(root);
            // Mission lists go in this order: the main list at index 0, the daily list at index 1.
            Add<MissionManager>(root)._dataList = new MissionDataList[]
            {
                Load<MissionDataList>("MissionDataList"),
                Load<MissionDataList>("MissionDataList_Daily"),
            };
            Add<DailyBonusManager>(root)._dataBase = Load<DailyBonusDataList>("DailyBonusDataList");
            Add<BossRushManager>(root)._levelDatas = Load<BossRushLevelDataList>("BossRushLevelDataList");
            Add<MBoxManager>(root)._list = Load<MBoxDataList>("MBoxDataList");

            StoreDataManager store = Add<StoreDataManager>(root);
            store._storeDataConfig = Load<StoreDataConfig>("StoreDataConfig");
            store._iconList = Load<StoreIconList>("StoreIconList");

            Add<HttpManager>(root);

            // ConsoleManager writes to a GUIText on its own object.
            GameObject console = Child(root, "ConsoleManager");
            // The GUIText is created first so it can be handed straight to _output; no lookup is
            // needed once the console wakes.
            GUIText output = console.AddComponent<GUIText>();
            console.AddComponent<ConsoleManager>()._output = output;

            Add<CheatManager>(root);
            Add<IGMPadCtrlManager>(root);
            Add<AirPlayManager>(root);

            CraftManager craft = Add<CraftManager>(root);
            craft._weaponCraftDic = Load<ForgeAttributeDataBase>("WeaponForgeAttributeDataBase");
            craft._armorCraftDic = Load<ForgeAttributeDataBase>("ArmorForgeAttributeDataBase");
            craft._armorUpgradeCraftDic = Load<ForgeAttributeDataBase>("ArmorUpgradeForgeAttributeDataBase");
            craft._dragonWeaponUpgradeCraftDic = Load<ForgeAttributeDataBase>("DragonWeaponUpgradeForgeAttributeDataBase");
            craft._dragonArmorUpgradeCraftDic = Load<ForgeAttributeDataBase>("DragonArmorUpgradeForgeAttributeDataBase");
            craft._forgeCostDataBase = Load<ForgeCostDataBase>("ForgeCostDataBase");
            craft._armorForgeCostDataBase = Load<ForgeCostDataBase>("ArmorForgeCostDataBase");
            craft._forgeEffectDataBase = Load<ForgeEffectDataBase>("ForgeEffectDataBase");
            craft._dragonForgeEffectDataBase = Load<ForgeEffectDataBase>("DragonForgeEffectDataBase");
            craft._armorForgeEffectDataBase = Load<ForgeEffectDataBase>("ArmorForgeEffectDataBase");
            craft._dragonArmorForgeEffectDataBase = Load<ForgeEffectDataBase>("DragonArmorForgeEffectDataBase");
            craft._elementConstructionDataBase = Load<ElementConstructionDataBase>("ElementConstructionDataBase");

            Add<DeconstructManager>(root)._deconstructDataBase = Load<DeconstructDataBase>("DeconstructDataBase");
            Add<PotionManager>(root)._potionPriceDataBase = Load<PotionPriceDataBase>("PotionPriceDataBase");

            LootManager loot = Add<LootManager>(root);
            loot._monsterLootDataBase = Load<MonsterLootDataBase>("MonsterLootDataBase");
            loot._mapLootDataBase = Load<MapLootDataBase>("MapLootDataBase");
            // Launch speeds of the drops of a kill, one each (a kill drops up to 5 rolls of up to 2 items).
            loot._lootForce = new Vector3[]
            {
                new Vector3(0f, 6f, 2f), new Vector3(2f, 6f, 0f), new Vector3(0f, 6f, -2f), new Vector3(-2f, 6f, 0f),
                new Vector3(1.5f, 7f, 1.5f), new Vector3(-1.5f, 7f, 1.5f), new Vector3(1.5f, 7f, -1.5f), new Vector3(-1.5f, 7f, -1.5f),
                new Vector3(0f, 8f, 3f), new Vector3(3f, 8f, 0f), new Vector3(0f, 8f, -3f), new Vector3(-3f, 8f, 0f),
            };

            Add<IntentionManager>(root);
            Add<IAPRecommendManager>(root);
            Add<ZenmetorPushManager>(root);
            Add<GiftManager>(root);
            // TimerManager's Awake sets its static Instance. Other managers reaching
            // TimerManager.Instance during their own Awake depend on it having woken first.
            Add<TimerManager>(root);
            Add<GameObjectPool>(root);
            Add<GamePadManager>(root)._inputMappings = Load<GamePadInputMappings>("GamePadInputMappings");
            Add<MaterialManager>(root);
            Add<ComboCounter>(root);
            Add<CommonHitEffect>(root);
            // The root is returned inactive; Create or the caller activates it.
            return root;
        }

        static GameObject Child(GameObject parent, string name)
        {
            // The child takes the inactive root as parent, so it is inactive in the hierarchy even
            // though its own active flag is set. That is why components added to it do not wake
            // either.
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }

        static T Add<T>(GameObject parent) where T : Component
        {
            // The object is named after the component's type, for example Add<TimerManager> gives
            // a child called "TimerManager". Each call makes a fresh object, so every manager
            // added this way is alone on its object.
            return Child(parent, typeof(T).Name).AddComponent<T>();
        }

        static T Load<T>(string name) where T : ScriptableObject
        {
            // The cast with as also yields null when an asset exists under that name but has
            // another type, so a wrong type is reported below the same way as a missing asset.
            T asset = EngineHost.LoadAsset(typeof(T), name) as T;
            if (asset == null)
            {
                // Only an error is logged. The null still goes into the field, and the build
                // continues, so a missing asset shows up later as a null field in the manager that
                // reads it.
                Debug.LogError("EnterPointScene: data/" + name + ".json is missing");
            }
            return asset;
        }
    }
}
