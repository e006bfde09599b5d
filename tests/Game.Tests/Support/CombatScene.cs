using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The combat scene's objects, which no scene file holds here: the level's layout (spawn points, triggers), the
    /// scene's managers, CombatController with its Inspector parts, and the player and enemy prefabs. Build() only
    /// builds (after the level's scene has loaded); Enter(stageId) goes there as the program does: Boot (a returning
    /// player: tutorials done), HOME, the stage picked, GotoState(COMBAT), frames until the map's scene is loaded,
    /// Build, frames until the level has begun.
    /// </summary>
    public static class CombatScene
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Boots, goes HOME, picks the stage, loads the combat state and builds the scene; returns once Begin has run.</summary>
        public static CombatController Enter(string stageId)
        {
            GameManager game = Boot.BehindSignatureCheck();
            LoadingPrefabs(game._sceneManager);
            TutorialManager.Instance.IsTutorialLevelFinish = true;
            TutorialManager.Instance.IsTutorialUIFInish = true;
            TutorialManager.Instance.IsTutorialBlockFinish = true;
            TutorialManager.Instance.IsTutorialAPFinished = true;
            RunUntil(() => game.CurrentState == GameManager.State.HOME && !game._sceneManager.IsLoadingScene());

            game.SelectedTowerId = game.LevelManager[stageId]._towerId;
            game.SelectedStageId = stageId;
            game.GotoState(GameManager.State.COMBAT);
            string scene = game.MapManager[game.LevelManager[stageId]._mapGroup[0]]._sceneId;
            RunUntil(() => Application.loadedLevelName == scene && !game._sceneManager.IsLoadingScene());
            CombatController combat = Build();
            RunUntil(() => combat.IsLevelStart && combat.PlayerController != null);
            return combat;
        }

        /// <summary>Runs frames until the condition holds (at most 600).</summary>
        public static void RunUntil(Func<bool> done)
        {
            for (int i = 0; i < 600 && !done(); i++) EngineHost.RunFrame();
        }

        /// <summary>Builds the combat scene's objects in the loaded level; their Start (and Begin) run on the next frame.</summary>
        public static CombatController Build()
        {
            GameObject prefabs = new GameObject("prefabs (not in the scene)");
            prefabs.SetActive(false);

            Layout();
            GameObject go = new GameObject("CombatController");
            go.SetActive(false);
            CombatController combat = go.AddComponent<CombatController>();
            combat._enemyList = (EnemyList)EngineHost.LoadAsset(typeof(EnemyList), "EnemyList");
            ButtonInput input = Child(go, "_buttonInput").AddComponent<ButtonInput>();
            combat._buttonInput = input;
            foreach (FieldInfo f in typeof(ButtonInput).GetFields(Fields))
            {
                if (!f.FieldType.IsArray || f.GetValue(input) != null) continue;
                Array a = Array.CreateInstance(f.FieldType.GetElementType(), 10);
                for (int i = 0; i < a.Length; i++) a.SetValue(Make(f.FieldType.GetElementType(), f.Name + "_" + i, input, 1), i);
                f.SetValue(input, a);
            }
            Wire(input, 2);
            Wire(combat, 3);
            combat._joyStick.gameObject.AddComponent<PackedSprite>();
            Ez<SpriteText>(combat._hud._titleText, "text");
            Ez<SpriteText>(combat._hud._otherTitleText, "text");
            combat._playerPrefab = PlayerPrefab(prefabs);
            combat._playerDualPrefab = combat._playerPrefab;
            foreach (Enemy enemy in combat._enemyList._allEnemys)
                enemy._prefab = EnemyPrefab(prefabs, enemy._id);
            Activate(go);
            Managers();
            return combat;
        }

        static void Layout()
        {
            new GameObject("pool_spawn_point");
            GameObject spawn = new GameObject("playerspawn");
            for (int i = 0; i < 4; i++) Child(spawn, "player_" + i);
            // One flat ground tile under the whole level, no walls.
            CollisionTile ground = new GameObject("collision_tile").AddComponent<CollisionTile>();
            CollisionTile.QuadNode floor = new CollisionTile.QuadNode();
            floor.rangeInXZ = new Rect(-100f, -100f, 200f, 200f);
            floor.normal = Vector3.up;
            CollisionTile.terrainInfo tile = new CollisionTile.terrainInfo();
            tile.grounds = new[] { floor };
            tile.walls = new CollisionTile.QuadNode[0];
            ground.tiles = new[] { tile };
            ground.tileSize = 200f;
            ground.offset = new Vector2(-100f, -100f);
            ground.tileCount = new Vector2(1f, 1f);
            GameObject scene = new GameObject("scene_0");
            for (int i = 0; i < 3; i++)
            {
                GameObject trigger = Child(scene, "trigger_" + i);
                trigger.SetActive(false);
                trigger.AddComponent<BoxCollider>();
                trigger.AddComponent<Trigger>()._triggerId = i;
                Child(trigger, "enemy").transform.position = new Vector3(0f, 0f, 5f);
                trigger.SetActive(true);
            }
            new GameObject("scene_1");
            new GameObject("scene_2");
        }

        // The scene's managers and screens (after CombatController: some hook onto it in Awake).
        static void Managers()
        {
            foreach (Type manager in new[] { typeof(DotManager), typeof(ParticleManager), typeof(AiManager),
                typeof(ArrowManager), typeof(HomeStatesBarController), typeof(LootObjFactory), typeof(EZCriticalBar),
                typeof(SummaryUIController), typeof(BossRushTimerController), typeof(SceneSettings) })
                Scene(manager, null);

            Scene(typeof(BloodBarManager), c =>
            {
                BloodBarManager bars = (BloodBarManager)c;
                bars.bars = new GameObject[2];
                for (int i = 0; i < 2; i++)
                {
                    bars.bars[i] = Child(c.gameObject, "bloodBar_" + i);
                    Wire(bars.bars[i].AddComponent<EZBloodBar>(), 1);
                }
            });
            Scene(typeof(MonsterNameManager), c =>
            {
                MonsterNameManager names = (MonsterNameManager)c;
                names._monsterName = Child(c.gameObject, "monsterName");
                Wire(names._monsterName.AddComponent<MonsterName>(), 1);
            });
            Scene(typeof(MessageController), c =>
            {
                Ez<UIPanel>(c.gameObject, "messageFontMoveIn");
                Ez<UIPanel>(c.gameObject, "messageFontMoveOut");
                GameObject scroll = Ez<UIPanel>(c.gameObject, "messageScoll").gameObject;
                Ez<PackedSprite>(scroll, "messagebg");
                Ez<PackedSprite>(scroll, "messageleft");
                Ez<PackedSprite>(scroll, "messageright");
            });
            Scene(typeof(CameraController), c =>
            {
                Child(c.gameObject, "cameraeffect").AddComponent<Animation>();
                GameObject core = Child(c.gameObject, "coreCamera");
                core.tag = "MainCamera";
                core.AddComponent<Camera>();
                AnimationClip shake = new AnimationClip();
                shake.name = "shake";
                core.AddComponent<Animation>().clip = shake;
                core.AddComponent<UnderWater>();
            });
        }

        static Component Scene(Type type, Action<Component> pieces)
        {
            GameObject go = new GameObject(type.Name);
            go.SetActive(false);
            Component c = go.AddComponent(type);
            if (pieces != null) pieces(c);
            Wire(c, 2);
            Activate(go);
            return c;
        }

        // The warrior as its prefab holds it: a collider, the attack node, the model (animation viewer and clip
        // table, no clips), and one module child for each of its states.
        static GameObject PlayerPrefab(GameObject prefabs)
        {
            GameObject player = Actor(prefabs, "Player");
            PlayerWarrior warrior = player.AddComponent<PlayerWarrior>();
            warrior._attributeList = ScriptableObject.CreateInstance<AttributeList>();
            Modules(warrior, typeof(AttackBase), typeof(SkillBase), typeof(HurtBase), typeof(DashBase), typeof(WarriorDefense),
                typeof(ChargeBase), typeof(ReviveBase));

            return player;
        }

        static GameObject EnemyPrefab(GameObject prefabs, string id)
        {
            GameObject enemy = Actor(prefabs, id);
            ActionController actor = enemy.AddComponent<ActionController>();
            Modules(actor, typeof(AttackBase), typeof(HurtBase), typeof(AI));
            enemy.AddComponent<LootTrigger>();

            return enemy;
        }

        static GameObject Actor(GameObject prefabs, string name)
        {
            GameObject go = Child(prefabs, name);
            go.AddComponent<BoxCollider>();
            Child(go, "attack_offset");
            Child(go, "bloodBarPos");
            Child(go, "CameraTarget");
            GameObject model = Child(go, "model");
            model.AddComponent<AniClip>();
            model.AddComponent<AnimationViewer>();
            return go;
        }

        static void Modules(ActionController actor, params Type[] modules)
        {
            for (int i = 0; i < actor._stateCode.Length; i++) actor._stateCode[i].code = new int[8];
            foreach (Type module in modules)
            {
                // A module's own settings (arrays, tables), its link to its owner and its own transform.
                Component c = Child(actor.gameObject, module.Name).AddComponent(module);
                foreach (FieldInfo f in module.GetFields(Fields))
                {
                    if (f.FieldType.IsAssignableFrom(actor.GetType()) && f.FieldType != typeof(object) && f.GetValue(c) == null)
                        f.SetValue(c, actor);
                    else if (f.FieldType == typeof(Transform) && f.Name == "_thisTransform")
                        f.SetValue(c, c.transform);
                }
                Wire(c, 2, false);
                AttackBase attack = c as AttackBase;
                if (attack != null)
                {
                    // A three-hit physical combo, in reach at up to 2 units.
                    attack._maxLvl = attack._currentLvl = 3;
                    attack._aniClipName = new[] { "attack01", "attack02", "attack03" };
                    attack._attackSequence = new[] { 1, 2, 3 };
                    attack._paramsScale = new[] { 1f, 1f, 1f };
                    attack._attackDistanceMax = 2f;
                    attack._damageSetEnabled = new[] { new DamageSetEnabled(), new DamageSetEnabled(), new DamageSetEnabled() };
                }
            }
        }

        // The loading screens of the enter-point scene's SceneManager (kept across loads), when it has none.
        static void LoadingPrefabs(SceneManager scenes)
        {
            if (scenes._loadingPrefab != null) return;
            GameObject holder = new GameObject("loading prefabs");
            holder.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(holder);
            GameObject full = Child(holder, "loading2");
            Child(full, "loadingFull");
            scenes._loadingPrefab2 = full;
            GameObject quick = Child(holder, "loading");
            GameObject q = Child(quick, "loadingQuick");
            Child(q, "LoadingText").AddComponent<SpriteText>();
            Child(q, "pvpText").AddComponent<SpriteText>();
            Child(q, "LoadingPicture");
            Child(q, "buffIcon");
            Child(Child(q, "ProgressBarBg"), "ProgressBar").AddComponent<UIProgressBar>();
            scenes._loadingPrefab = quick;
            if (scenes._loadingMaterial == null) scenes._loadingMaterial = new Material();
        }

        /// <summary>
        /// Activates a built part (its Awake run): the scene's objects awake children first, so a part finds its
        /// pieces set up by their own Awake.
        /// </summary>
        static void Activate(GameObject root)
        {
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            Collect(root.transform, scripts);
            foreach (MonoBehaviour script in scripts)
                typeof(MonoBehaviour).GetField("m_Awoken", Fields).SetValue(script, true);
            root.SetActive(true);
            foreach (MonoBehaviour script in scripts)
            {
                if (!script.gameObject.activeInHierarchy) continue;
                for (Type type = script.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    MethodInfo awake = type.GetMethod("Awake", Fields | BindingFlags.DeclaredOnly);
                    if (awake == null) continue;
                    try { awake.Invoke(script, null); }
                    catch (TargetInvocationException e) { Debug.LogError("Exception: " + e.InnerException); }
                    break;
                }
            }
        }

        // Children before their parent.
        static void Collect(Transform t, List<MonoBehaviour> into)
        {
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), into);
            into.AddRange(t.gameObject.GetComponents<MonoBehaviour>());
        }

        /// <summary>
        /// Fills the null Inspector fields of a scene part (on an inactive object) as a scene would hold them: a child
        /// object for each component or GameObject field, the child's own transform for a Transform field, new
        /// [Serializable] class instances (also in arrays the class sized), empty arrays otherwise; the game's own
        /// components made this way are filled the same way, depth levels deep.
        /// </summary>
        public static void Wire(object target, int depth)
        {
            Wire(target, depth, true);
        }

        // parts: also make the component and GameObject fields (else only tables: arrays, [Serializable] classes).
        static void Wire(object target, int depth, bool parts)
        {
            Component owner = target as Component;
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) continue;
                    object value = f.GetValue(target);
                    if (value == null)
                    {
                        value = Make(f.FieldType, f.Name, owner, depth, parts);
                        if (value != null) f.SetValue(target, value);
                    }
                    else if (f.FieldType.IsArray && depth > 0)
                    {
                        Array a = (Array)value;
                        Type e = f.FieldType.GetElementType();
                        for (int i = 0; i < a.Length; i++)
                            if (a.GetValue(i) == null) a.SetValue(Make(e, f.Name + "_" + i, owner, depth, parts), i);
                    }
                }
            }
        }

        static object Make(Type type, string name, Component owner, int depth)
        {
            return Make(type, name, owner, depth, true);
        }

        static object Make(Type type, string name, Component owner, int depth, bool parts)
        {
            if (type == typeof(string)) return null;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (!parts && (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))) return null;
            if (owner != null && depth > 0 && type == typeof(GameObject)) return Child(owner.gameObject, name);
            if (owner != null && depth > 0 && type == typeof(Transform)) return Child(owner.gameObject, name).transform;
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (owner == null || depth <= 0) return null;
                Type concrete = Concrete(type);
                if (concrete == null) return null;
                GameObject child = Child(owner.gameObject, name);
                Component c = child.AddComponent(concrete);
                // EZ GUI controls draw through a renderer on their own object.
                if (concrete.Assembly == typeof(UIButton).Assembly && child.GetComponent<Renderer>() == null)
                    child.AddComponent<MeshRenderer>();
                if (c != null && concrete.Assembly == typeof(GameManager).Assembly && !(c is ButtonLink)) Wire(c, depth - 1);
                return c;
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return null;
            if (type.IsClass && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null && depth > 0)
            {
                object o = Activator.CreateInstance(type);
                Wire(o, depth - 1, parts);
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

        // An EZ GUI part: the control and the renderer it draws with.
        static T Ez<T>(GameObject parent, string name) where T : Component
        {
            GameObject go = Child(parent, name);
            go.AddComponent<MeshRenderer>();
            return go.AddComponent<T>();
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }
    }
}
