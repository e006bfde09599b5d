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

        // Holds the prefabs of this scene: inactive, so they never run; Instantiate makes live copies.
        static GameObject s_Prefabs;

        // Holds the game's asset prefabs (item models), kept across loads.
        static GameObject s_Assets;

        /// <summary>The item assets' models (each weapon's), once per boot.</summary>
        static void Assets()
        {
            if (s_Assets != null) return;
            s_Assets = new GameObject("assets (not in the scene)");
            s_Assets.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(s_Assets);
            foreach (ItemData item in GameManager.Instance.ItemDatabase)
            {
                if (item is WeaponData) item._instancePrefab = Weapon(s_Assets, "model_" + item._nameId, 0f);
                // Its icon and the icon's mask (sprites), as the loot bag and the revive window list them.
                item._picPrefab = Child(s_Assets, item._picPrefabId);
                item._picPrefab.AddComponent<PackedSprite>();
                item._maskPrefab = Child(s_Assets, "mask_" + item._nameId);
                item._maskPrefab.AddComponent<PackedSprite>();
                // What a kill drops: a body that falls, a box the player walks into, the pickup.
                GameObject drop = Child(s_Assets, "drop_" + item._nameId);
                drop.AddComponent<Rigidbody>();
                drop.AddComponent<BoxCollider>().isTrigger = true;
                drop.AddComponent<LootObject>();
                item._dropPrefab = drop;
            }
            // LootManager's coin (an enter-point scene prefab): a burst that flies, then the pickup worth the roll's coins.
            GameObject coin = Child(s_Assets, "lootMoney");
            ParticleLoot burst = coin.AddComponent<ParticleLoot>();
            burst._particleEffect = Effect(s_Assets, "lootMoney_effect");
            burst._particleEffect.GetComponent<ParticleSystem>().loop = false;   // one short burst
            burst._particleEffect.GetComponent<ParticleSystem>().duration = 0.5f;
            burst._lootObject = Child(s_Assets, "coin");
            burst._lootObject.AddComponent<BoxCollider>().isTrigger = true;
            burst._lootObject.AddComponent<LootObject>();
            ((LootManager)UnityEngine.Object.FindObjectOfType(typeof(LootManager)))._lootMoney = coin;
            // The save was loaded before these models were here (a launch has them from the start): the profile takes
            // the worn items' models again.
            typeof(PlayerProfile).GetMethod("RefreshEquipmentPrefabs", Fields).Invoke(GameManager.Instance.PlayerProfile, null);
        }

        /// <summary>A prefab of this scene (under an inactive holder, so it never runs; its copies do).</summary>
        public static GameObject Prefab(string name)
        {
            return Child(s_Prefabs, name);
        }

        /// <summary>Boots, goes HOME, picks the stage, loads the combat state and builds the scene; returns once Begin has run.</summary>
        public static CombatController Enter(string stageId)
        {
            return Enter(stageId, null);
        }

        /// <summary>As Enter, with the player's profile set up (after its load, before the level) by the caller.</summary>
        public static CombatController Enter(string stageId, Action<PlayerProfile> player)
        {
            GameManager game = Home(player);

            game.SelectedTowerId = game.LevelManager[stageId]._towerId;
            game.SelectedStageId = stageId;
            game.GotoState(GameManager.State.COMBAT);
            string scene = game.MapManager[game.LevelManager[stageId]._mapGroup[0]]._sceneId;
            RunUntil(() => Application.loadedLevelName == scene && !game._sceneManager.IsLoadingScene());
            CombatController combat = Build();
            RunUntil(() => combat.IsLevelStart && combat.PlayerController != null);
            Born(combat.PlayerController);
            return combat;
        }

        /// <summary>
        /// A first launch: Boot, GameManager's start goes into the tutorial level (not yet finished), its map loads,
        /// the scene is built; returns once Begin has run.
        /// </summary>
        public static CombatController EnterTutorial()
        {
            GameManager game = Boot.BehindSignatureCheck();
            Assets();
            LoadingPrefabs(game._sceneManager);
            Popups(PopupManager.Instance);
            HomeScene.Cheats();
            string tutorial = game.LevelManager.GetTutorialLevel();
            string scene = game.MapManager[game.LevelManager[tutorial]._mapGroup[0]]._sceneId;
            RunUntil(() => Application.loadedLevelName == scene && !game._sceneManager.IsLoadingScene());
            CombatController combat = Build();
            RunUntil(() => combat.IsLevelStart && combat.PlayerController != null);
            Born(combat.PlayerController);
            return combat;
        }

        // The end of the warrior's birth clip (the clip's event); it stands idle.
        static void Born(PlayerWarrior player)
        {
            RunUntil(() => player.CurrentState == (short)EW_STATE_LIST.STATE_BORN);
            player.AniViewer.SendMessage("AniOver", (int)EW_STATE_LIST.STATE_BORN);
            RunUntil(() => player.CurrentState == (short)EW_STATE_LIST.STATE_IDLE);
        }

        /// <summary>The player walks into a trigger of the first area (its collider enters the trigger's).</summary>
        public static void WalkInto(string trigger)
        {
            GameObject.Find("scene_0/" + trigger).GetComponent<Trigger>().OnTriggerEnter(CombatController.Instance.Player.collider);
        }

        /// <summary>A lethal blow to each enemy, as ActionController.OnHurt deals it.</summary>
        public static void KillAll(CombatController combat)
        {
            foreach (ActionController enemy in combat.Enemys.ToArray())
            {
                enemy.ReduceHp(enemy.HitPoint, "Player", false, EW_HIT_DOT_TYPE_SET.UNVALID);
                enemy.SetNextState(EW_STATE_LIST.STATE_DIE);
            }
        }

        /// <summary>The room's co-op match is on (what the room's start leaves: IN_A_MATCH).</summary>
        public static void InMatch()
        {
            typeof(VALMELORNetworkManager).GetField("_status", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(VALMELORNetworkManager.Instance, VALMELORNetworkManager.Lobby_Status.IN_A_MATCH);
        }

        /// <summary>
        /// A map's random buff area (mechanism/scene00): a RndBuffMgr with the given id and its buff points, each a
        /// MECHANISM_BUFF trigger holding a MechanismBuff that offers the given buffs. Its Start runs next frame.
        /// </summary>
        public static RndBuffMgr BuffArea(int id, int points, params BuffData[] buffs)
        {
            GameObject mechanisms = GameObject.Find("mechanism/scene00");
            if (mechanisms == null) mechanisms = Child(new GameObject("mechanism"), "scene00");
            GameObject area = Child(mechanisms, "rndBuff_" + id);
            area.SetActive(false);
            RndBuffMgr manager = area.AddComponent<RndBuffMgr>();
            manager.ID = id;
            manager.reactiveIntervalMin = 1f;
            manager.reactiveIntervalMax = 2f;
            for (int i = 0; i < points; i++)
            {
                GameObject point = Child(area, "buffPoint_" + i);
                point.transform.position = new Vector3(3f * i, 0f, 2f);
                point.AddComponent<BoxCollider>();
                point.AddComponent<Trigger>().Type = Trigger.TYPE.MECHANISM_BUFF;
                MechanismBuff buff = Child(point, "buff").AddComponent<MechanismBuff>();
                buff._buffData = buffs;
                buff._effect = Effect("buffPoint_effect_" + i);
            }
            Activate(area);
            return manager;
        }

        /// <summary>
        /// Boots a returning player (tutorials done, the profile set up by the caller) and runs until GameManager's
        /// start has gone HOME.
        /// </summary>
        public static GameManager Home(Action<PlayerProfile> player)
        {
            GameManager game = Boot.BehindSignatureCheck();
            Assets();
            if (player != null) player(game.PlayerProfile);
            LoadingPrefabs(game._sceneManager);
            Popups(PopupManager.Instance);
            HomeScene.Cheats();
            TutorialManager.Instance.IsTutorialLevelFinish = true;
            TutorialManager.Instance.IsTutorialUIFInish = true;
            TutorialManager.Instance.IsTutorialBlockFinish = true;
            TutorialManager.Instance.IsTutorialAPFinished = true;
            RunUntil(() => game.CurrentState == GameManager.State.HOME && !game._sceneManager.IsLoadingScene());
            return game;
        }

        /// <summary>Runs frames until the condition holds (at most 600).</summary>
        public static void RunUntil(Func<bool> done)
        {
            for (int i = 0; i < 600 && !done(); i++) EngineHost.RunFrame();
        }

        /// <summary>Builds the combat scene's objects in the loaded level; their Start (and Begin) run on the next frame.</summary>
        public static CombatController Build()
        {
            s_Prefabs = new GameObject("prefabs (not in the scene)");
            s_Prefabs.SetActive(false);
            GameObject prefabs = s_Prefabs;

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
            input._particle = Effect("buttonPulse");   // the lessons' pulse on a button or the stick
            combat._levelUpPrefab = Prefab("levelUp");
            combat._levelUpPrefab.AddComponent<UIPanel>();
            Ez<SpriteText>(combat._levelUpPrefab, "Text");
            // The low HP and rage tips: a text box (its "Text") and an arrow at the potion button.
            foreach (string tip in new[] { "hpTip", "rageTip" })
            {
                GameObject text = Prefab(tip + "Text");
                Ez<SpriteText>(text, "Text");
                typeof(CombatController).GetField("_" + tip + "Text").SetValue(combat, text);
                typeof(CombatController).GetField("_" + tip + "Arrow").SetValue(combat, Prefab(tip + "Arrow"));
            }
            Wire(combat, 3);
            // The loot list's cells (revive window, combat bag): a list item with its icon spot, the box icon.
            foreach (GameObject cell in new[] { combat._resureWindow._resurgePanel, combat._combatBag._resurgePanel })
            {
                cell.AddComponent<UIListItem>();
                Child(cell, "Icon");
            }
            combat._resureWindow._box.AddComponent<PackedSprite>();
            combat._combatBag._box.AddComponent<PackedSprite>();
            combat._combatBag._textNumber.AddComponent<SpriteText>();
            // The windows sit in front of the UI camera (z > 0) when shown; hidden, they move to the mirrored z.
            foreach (Component window in new Component[] { combat._resureWindow, combat._combatBag, combat._pauseWindow })
                window.transform.position = new Vector3(0f, 0f, 10f);
            combat._joyStick.gameObject.AddComponent<PackedSprite>();
            Ez<SpriteText>(combat._hud._titleText, "text");
            Ez<SpriteText>(combat._hud._otherTitleText, "text");
            combat._playerPrefab = PlayerPrefab(prefabs);
            combat._playerDualPrefab = combat._playerPrefab;
            Assets();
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
            // Five: the arena's rounds use triggers 0-4.
            for (int i = 0; i < 5; i++)
            {
                GameObject trigger = Child(scene, "trigger_" + i);
                trigger.SetActive(false);
                trigger.AddComponent<BoxCollider>();
                trigger.AddComponent<Trigger>()._triggerId = i;
                Child(trigger, "enemy").transform.position = new Vector3(0f, 0f, 5f);
                // Where a wave's boss and special enemies step in.
                Child(trigger, "boss").transform.position = new Vector3(0f, 0f, 8f);
                Child(trigger, "special").transform.position = new Vector3(3f, 0f, 5f);
                trigger.SetActive(true);
            }
            new GameObject("scene_1");
            new GameObject("scene_2");
            // The cut scenes' look-at points (the arena's opening and each round's spawn): a CameraFocus with its
            // view, which the camera blends to before calling the focus back.
            foreach (string focus in new[] { "cameraFocus", "cameraFocus_1", "cameraFocus_spawn" })
            {
                GameObject go = new GameObject(focus);
                go.AddComponent<CameraFocus>();
                FeatureCamera view = Child(go, "view").AddComponent<FeatureCamera>();
                view.Target = go.transform;
            }
            new GameObject("magicWall").tag = "MagicWall";
            // The door from the first map to the second (a gate, door 0): its look-at view, its mesh's collider
            // (closed), its opening clip and the trigger behind it that closes it once the player has passed.
            GameObject gate = new GameObject("door_0");
            gate.tag = "gate";
            gate.AddComponent<FeatureCamera>().Target = gate.transform;
            MechanismSimple door = gate.AddComponent<MechanismSimple>();
            door._normalModel = Child(gate, "normal");
            Child(door._normalModel, "doorMesh").AddComponent<BoxCollider>();
            AnimationClip open = new AnimationClip();
            open.name = "open";
            open.length = 1f;
            door.anim = gate.AddComponent<Animation>();
            door.anim.AddClip(open, "open");
            GameObject close = Child(gate, "closeDoor");
            close.AddComponent<BoxCollider>();
            close.AddComponent<Trigger>().Type = Trigger.TYPE.CLOSE_DOOR;
        }

        // The scene's managers and screens (after CombatController: some hook onto it in Awake).
        static void Managers()
        {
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
            // At most two enemies attack at once.
            Scene(typeof(AiManager), c => ((AiManager)c)._maxTicketsCanHave = 2);
            // The effect each damage over time shows on its target.
            Scene(typeof(DotManager), c =>
            {
                DotManager dots = (DotManager)c;
                dots._freezeEffect = Effect("dot_freeze");
                dots._burningEffect = Effect("dot_burning");
                dots._bloodEffect = Effect("dot_blood");
                dots._poisonEffect = Effect("dot_poison");
            });
            foreach (Type manager in new[] { typeof(ParticleManager),
                typeof(HomeStatesBarController), typeof(LootObjFactory), typeof(EZCriticalBar),
                typeof(SummaryUIController), typeof(MultiSummaryController), typeof(BossRushTimerController),
                typeof(SceneSettings) })
                Scene(manager, null);

            Scene(typeof(ArrowManager), c =>
            {
                ArrowManager arrows = (ArrowManager)c;
                arrows._arrowUp = Prefab("arrowUp");
                arrows._arrowUp.AddComponent<MeshRenderer>();
                arrows._arrowUp.AddComponent<PackedSprite>();
                Wire(arrows._arrowUp.AddComponent<Arrow>(), 1);
                arrows._door = Prefab("door");
                arrows._door.AddComponent<MeshRenderer>();
                arrows._door.AddComponent<PackedSprite>();
                Wire(arrows._door.AddComponent<Arrow>(), 1);
            });
            Scene(typeof(BloodBarManager), c =>
            {
                BloodBarManager bars = (BloodBarManager)c;
                bars.bars = new GameObject[4];
                for (int i = 0; i < bars.bars.Length; i++)
                {
                    bars.bars[i] = Prefab("bloodBar_" + i);
                    Wire(bars.bars[i].AddComponent<EZBloodBar>(), 1);
                }
            });
            Scene(typeof(MonsterNameManager), c =>
            {
                MonsterNameManager names = (MonsterNameManager)c;
                names._monsterName = Prefab("monsterName");
                Wire(names._monsterName.AddComponent<MonsterName>(), 1);
            });
            Scene(typeof(MessageController), c =>
            {
                // The loot message's colour tag of each rarity (1-3).
                ((MessageController)c)._equipmentRareColorTags = new[] { "[#FFFFFF]", "[#40FF40]", "[#FFC000]" };
                Ez<UIPanel>(c.gameObject, "messageFontMoveIn");
                Ez<UIPanel>(c.gameObject, "messageFontMoveOut");
                GameObject scroll = Ez<UIPanel>(c.gameObject, "messageScoll").gameObject;
                Ez<PackedSprite>(scroll, "messagebg");
                Ez<PackedSprite>(scroll, "messageleft");
                Ez<PackedSprite>(scroll, "messageright");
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
            player.tag = "Player";
            PlayerWarrior warrior = player.AddComponent<PlayerWarrior>();
            warrior._type = string.Empty;   // serialized: "" (enemies get theirs at spawn)
            warrior._attributeList = ScriptableObject.CreateInstance<AttributeList>();
            warrior._attributeList._attribute[(int)EW_HIT_PARAMS.RUNSPEED] = 4f;
            warrior._id = "Player";
            // It steps in with its birth clip and effect.
            warrior._needBorn = true;
            warrior._bornEffect = Effect("Player_born");
            // The effect each buff shows on the warrior, one entry a buff type.
            warrior._BufferEffects = new BufferEffectsConf[16];
            for (int i = 0; i < warrior._BufferEffects.Length; i++)
            {
                warrior._BufferEffects[i] = new BufferEffectsConf();
                warrior._BufferEffects[i].Name = (EW_BUFFER_TYPE)i;
                warrior._BufferEffects[i]._BufferEffect = Effect("buff_" + (EW_BUFFER_TYPE)i);
                warrior._BufferEffects[i]._IsFollowOwner = true;
            }
            warrior._bufferEffectPos = Child(player, "bufferEffectPos").transform;
            Modules(warrior, typeof(AttackBase), typeof(SkillBase), typeof(HurtBase), typeof(DashBase), typeof(WarriorDefense),
                typeof(ChargeBase), typeof(ReviveBase));

            return player;
        }

        static GameObject EnemyPrefab(GameObject prefabs, string id)
        {
            GameObject enemy = Actor(prefabs, id);
            enemy.tag = "enemy";
            ActionController actor = enemy.AddComponent<ActionController>();
            // The enemy's AI after its kind (EnemyData._type): archers keep their distance, the others close in
            // (their path from the NavMeshAgent).
            EnemyData data = GameManager.Instance.EnemyDataManager[id];
            Type ai = data != null && data._type == "range" ? typeof(ArcherAI) : typeof(SkeletonAI);
            enemy.AddComponent<NavMeshAgent>();
            actor._needBorn = true;
            actor._bornEffect = Effect(id + "_born");
            Modules(actor, typeof(AttackBase), typeof(HurtBase), ai);
            enemy.AddComponent<LootTrigger>();
            actor._weapon11 = Weapon(id + "_weapon", 0f);

            return enemy;
        }

        /// <summary>
        /// A weapon model: its Attacker (main weapon; its attribute list, as the item or enemy asset holds it, gives the
        /// base physical damage) and the hit box (collider + MessageReciever) that touches what it strikes.
        /// </summary>
        public static GameObject Weapon(string name, float attack)
        {
            return Weapon(s_Prefabs, name, attack);
        }

        static GameObject Weapon(GameObject holder, string name, float attack)
        {
            GameObject weapon = Child(holder, name);
            Attacker attacker = weapon.AddComponent<Attacker>();
            attacker._weaponType = EW_WEAPON_TYPE.WEAPON_MAIN;
            attacker._hitSound = "hit";
            attacker._criticleHitSound = "hit_critical";
            attacker._attributeList = ScriptableObject.CreateInstance<EquipAttList>();
            attacker._attributeList.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, attack);
            GameObject hit = Child(weapon, "hit");
            hit.AddComponent<BoxCollider>().isTrigger = true;
            hit.AddComponent<MessageReciever>().parent = attacker;
            attacker._hitObject = hit;
            // Where its skills' and parries' range hits start.
            attacker._skillFireTransform = Child(weapon, "skillFire").transform;
            return weapon;
        }

        /// <summary>A particle effect prefab (its ParticlePlayer with one particle system).</summary>
        public static GameObject Effect(string name)
        {
            return Effect(s_Prefabs, name);
        }

        static GameObject Effect(GameObject holder, string name)
        {
            GameObject effect = Child(holder, name);
            ParticlePlayer player = effect.AddComponent<ParticlePlayer>();
            player._systemParticles = new[] { effect.AddComponent<ParticleSystem>() };
            player._customParticles = new Animation[0];
            return effect;
        }

        static GameObject Actor(GameObject prefabs, string name)
        {
            GameObject go = Child(prefabs, name);
            go.AddComponent<BoxCollider>();
            Child(go, "attack_offset");
            Child(go, "bloodBarPos");
            Child(go, "CameraTarget");
            GameObject model = Child(go, "model");
            Animation animation = model.AddComponent<Animation>();
            AniClip clips = model.AddComponent<AniClip>();
            string[] names = { "idle", "run", "attack01", "attack02", "attack03", "skill01", "skill02", "skill03", "skill04",
                "hurt", "die", "defence", "charge", "revive", "born", "stand" };
            clips._aniInfo = new AniClip.AniInfo[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                AnimationClip clip = new AnimationClip();
                clip.name = names[i];
                clip.length = 0.6f;
                animation.AddClip(clip, names[i]);
                if (names[i] == "idle" || names[i] == "run") animation[names[i]].wrapMode = WrapMode.Loop;
                clips._aniInfo[i] = new AniClip.AniInfo();
                clips._aniInfo[i].Name = names[i];
            }
            ParticleListArray particles = model.AddComponent<ParticleListArray>();
            particles._particleList = new ParticleList[0];
            model.AddComponent<AnimationViewer>()._particleListArray = particles;
            return go;
        }

        static void Modules(ActionController actor, params Type[] modules)
        {
            // Each state's clips (index into the model's clip table); the modules fill their own states.
            string[] clips = Array.ConvertAll(actor.transform.Find("model").GetComponent<AniClip>()._aniInfo, info => info.Name);
            for (int i = 0; i < actor._stateCode.Length; i++)
            {
                string clip;
                switch ((EW_STATE_LIST)i)
                {
                    case EW_STATE_LIST.STATE_BORN: clip = "born"; break;
                    case EW_STATE_LIST.STATE_RUN: case EW_STATE_LIST.STATE_RUNRANDOM: clip = "run"; break;
                    case EW_STATE_LIST.STATE_DIE: case EW_STATE_LIST.STATE_DESTORY: clip = "die"; break;
                    case EW_STATE_LIST.STATE_STAND: clip = "stand"; break;
                    case EW_STATE_LIST.STATE_DEFENCE: clip = "defence"; break;
                    case EW_STATE_LIST.STATE_REVIVE: clip = "revive"; break;
                    default: clip = "idle"; break;
                }
                actor._stateCode[i].code = new int[8];
                for (int j = 0; j < 8; j++) actor._stateCode[i].code[j] = Array.IndexOf(clips, clip);
            }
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
                HurtBase hurt = c as HurtBase;
                if (hurt != null)
                {
                    hurt._tinyHurt = hurt._normalHurt = hurt._knockback = hurt._recoil = hurt._down = hurt._dizzy = new[] { "hurt" };
                    hurt._knockDie = new[] { "die", "die", "die" };
                    hurt._hitInfo.SpeedMax = 2f;
                }
                ReviveBase revive = c as ReviveBase;
                if (revive != null) revive._aniClipName = new[] { "revive" };   // getting up again
                SkillBase skill = c as SkillBase;
                if (skill != null)
                {
                    // The dash skill: four clips, its upgrade table from data/.
                    skill._aniClipName = new[] { "skill01", "skill02", "skill03", "skill04" };
                    skill._damageSetEnabled = new[] { new DamageSetEnabled(), new DamageSetEnabled(), new DamageSetEnabled(), new DamageSetEnabled() };
                    skill._upgradeDataList = (DashSkillUpgradeDataList)EngineHost.LoadAsset(typeof(DashSkillUpgradeDataList), "DashSkillUpgradeDataList");
                    skill._attackDistanceMax = 4f;
                    skill._godTime = new[] { 0.3f, 0.3f, 0.3f, 0.3f };
                }
                WarriorDefense defense = c as WarriorDefense;
                if (defense != null)
                    defense._upgradeDataList = (DefenseSkillUpgradeDataList)EngineHost.LoadAsset(typeof(DefenseSkillUpgradeDataList), "DefenseSkillUpgradeDataList");
                ChargeBase charge = c as ChargeBase;
                if (charge != null)
                {
                    // Three charge levels (their hold times from the upgrade table in data/).
                    charge._upgradeDataList = (ChargeSkillUpgradeDataList)EngineHost.LoadAsset(typeof(ChargeSkillUpgradeDataList), "ChargeSkillUpgradeDataList");
                    charge._aniClipName = new[] { "charge", "charge", "charge", "charge" };
                    charge._holdTimeThresholdMS = new int[3];
                    charge._godTime = new[] { 0f, 0f, 0.5f, 0f };
                    charge._chargingEffectNames = new[] { "charge0", "charge1", "charge2", "charge3" };
                    charge._damageSetEnabled = new[] { new DamageSetEnabled(), new DamageSetEnabled(), new DamageSetEnabled(), new DamageSetEnabled() };
                }
            }
        }

        // The enter-point scene's popups (kept across loads), when PopupManager has none: the general popup, the
        // floating currency and text counters.
        static void Popups(PopupManager popups)
        {
            if (popups._generalPopupPrefab != null) return;
            GameObject holder = new GameObject("popup prefabs");
            holder.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(holder);
            GameObject general = Child(holder, "generalPopup");
            general.AddComponent<UIPanel>();
            general.AddComponent<DontDestroy>();
            Wire(general.AddComponent<GeneralPopupControl>(), 2);
            popups._generalPopupPrefab = general;
            popups._hcScPopPrefab = Child(holder, "hcScPop");
            Wire(popups._hcScPopPrefab.AddComponent<HcScPopupController>(), 1);
            popups._textFlowUpPrefab = Child(holder, "textFlowUp");
            Wire(popups._textFlowUpPrefab.AddComponent<HcScPopupController>(), 1);
            popups._hcIconPrefab = Child(holder, "hcIcon");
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
            // The engine serializes a string field as "" when the Inspector leaves it empty.
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (!parts && (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))) return null;
            if (owner != null && depth > 0 && type == typeof(GameObject)) return Child(owner.gameObject, name);
            if (owner != null && depth > 0 && type == typeof(Transform)) return Child(owner.gameObject, name).transform;
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (owner == null || depth <= 0) return null;
                Type concrete = HomeScene.Concrete(type);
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
