using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Start;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Tests begin behind the signature check. GameManager.Awake calls AJavaTools.Util.VerifySignature(), which this
    /// unsigned copy fails, and the game quits. So the scene is built by the start's own code and GameManager's
    /// Awake is taken up after that call: the same steps, in the same order, and the check itself is never run or
    /// passed. The other objects of the scene then awake as usual, and frames run.
    /// </summary>
    public static class Boot
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static GameManager BehindSignatureCheck()
        {
            GameObject root = EnterPointScene.Build();
            GameManager game = root.GetComponent<GameManager>();

            // The scene is loaded (active) with no Awake run by the engine; GameManager's is taken up here, then the
            // others' Awake run in the scene's order.
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            Collect(root.transform, scripts);
            foreach (MonoBehaviour script in scripts)
                typeof(MonoBehaviour).GetField("m_Awoken", Any).SetValue(script, true);
            root.SetActive(true);

            VALMELORNetworkManager.Instance.Init();
            ANotificationManager.Init();
            root.AddComponent("GWalletHelper");
            Set(game, "_instance", game);
            Set(game, "_itemDatabase", new ItemDatabase(game._itemDataList));
            Set(game, "_enemyDataManager", new EnemyDataManager(game._enemyDataList));
            Set(game, "_enemyDataManager2", new EnemyDataManager(game._enemyDataList2));
            Set(game, "_levelManager", new LevelManager(game._levelDataBase));
            Set(game, "_mapManager", new MapManager(game._mapDataBaseList));
            Set(game, "_playerProfile", new PlayerProfile((GameObject[])Get(game, "_equipmentPrefabs"), game._levelTable));
            Set(game, "_currentLvlData", new CurrentLvlData());
            Set(game, "_equipmentUpdateCostDataBase", new EquipmentUpdateCostDataBase(game._equipmentUpdateCostDataList));
            Set(game, "_armorEquipmentUpdateCostDataBase", new EquipmentUpdateCostDataBase(game._armorEquipmentUpdateCostDataList));
            game.Load();
            int crashHc = PlayerPrefs.GetInt("CrashHc", 0);
            if (crashHc > 0)
            {
                GWalletHelper.AddCurrency(crashHc, "CREDIT_IN_GAME_AWARD", "Refund for crash");
                PlayerPrefs.SetInt("CrashHc", 0);
            }
            game.InitCoinBuff();

            game.StartCoroutine((IEnumerator)typeof(GameManager).GetMethod("UpdateCoinBuff", Any).Invoke(game, null));

            foreach (MonoBehaviour script in scripts)
            {
                for (System.Type type = script.GetType(); script != game && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    MethodInfo awake = type.GetMethod("Awake", Any | BindingFlags.DeclaredOnly);
                    if (awake != null)
                    {
                        awake.Invoke(script, null);
                        break;
                    }
                }
            }
            return game;
        }

        static void Collect(Transform t, List<MonoBehaviour> into)
        {
            into.AddRange(t.gameObject.GetComponents<MonoBehaviour>());
            for (int i = 0; i < t.childCount; i++)
                Collect(t.GetChild(i), into);
        }

        public static object Get(object target, string field)
        {
            return target.GetType().GetField(field, Any).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, Any).SetValue(target, value);
        }
    }
}
