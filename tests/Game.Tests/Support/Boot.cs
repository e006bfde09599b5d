using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Start;
using UnityEngine;
using Zenmetor.Plugins.AAds;
using Zenmetor.Plugins.ASocial;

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

            // GameManager.Awake from the step after AJavaTools.Util.VerifySignature(), in its order.
            AStats.MobileAppTracking.Init();
            AAds.Init();
            AAds.Tapjoy.Init(root.name, "640x100");
            AAds.Tapjoy.SetPadding(0, 0, Screen.width / 10, 0);
            AAds.PlayHaven.Init(root.name);
            AAds.ChartBoost.Init();
            VideoAds.Init();
            VideoAds.VideoAdsAwarded += Handler<EventHandler<VideoAdsAwardEventArgs>>(game, "HandleVideoAdsAward");
            VALMELORNetworkManager.Instance.Init();
            PlayGameServices.onCloudLoadSuccessHandler += Handler<EventHandler>(game, "onCloudLoadSuccess");
            PlayGameServices.onCloudLoadNoDataHandler += Handler<EventHandler>(game, "onCloudLoadNoData");
            PlayGameServices.onCloudLoadNetworkErrorHandler += Handler<EventHandler>(game, "onCloudLoadNetworkError");
            PlayGameServices.onCloudLoadNetworkErrorNoDataHandler += Handler<EventHandler>(game, "onCloudLoadNetworkErrorNoData");
            Facebook.Init();
            AAds.Custom.Init("vipViewBenefits", root.name, "vipvb");
            AAds.Custom.Init("vipFreeZenmetorCredits", root.name, "vipfreeglucredits");
            AAds.Custom.Init("goVip", root.name, "govipoff", "govipon");
            bool notificationsEnabled = AJavaTools.Util.IsFirstLaunch()
                ? PlayerPrefs.GetString("AndroidNotifications", "true") == "true"
                : PlayerPrefs.GetString("AndroidNotifications") == "true";
            ANotificationManager.Init();
            ANotificationManager.SetEnabled(notificationsEnabled);
            root.AddComponent("GWalletHelper");
            if (AJavaTools.Properties.GetBuildType() == "amazon")
            {
                AAds.Amazon.Init("600x90");
                AAds.Amazon.SetPadding(0, 0, Screen.width / 10, 0);
            }
            Application.targetFrameRate = 30;
            game._playerWithDual = true;
            Set(game, "_instance", game);
            PlayerPrefs.SetString("_versionUrl", game.LateGameConst._versionUrl);
            PlayerPrefs.SetInt("_useVersionUrl", game.LateGameConst._useVersionUrl ? 1 : 0);
            PlayerPrefs.SetString("_bundleS3Url", game.LateGameConst._bundleS3Url);
            PlayerPrefs.SetString("_bundleCDNUrl", game.LateGameConst._bundleCDNUrl);
            PlayerPrefs.SetInt("_useS3WhenCdnFail", game.LateGameConst._useS3WhenCdnFail ? 1 : 0);
            PlayerPrefs.Save();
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
                PlayerPrefs.Save();
            }
            string machineName = DeviceNameChecker.GetMachineName();
            DeviceNameChecker.GetDeviceLevelFromSetting(game._lodSettings);
            int lod = SystemInfo.processorCount > 2 ? 4 : SystemInfo.processorCount == 2 ? 3
                : Array.IndexOf(LowEndGpus, SystemInfo.graphicsDeviceName) >= 0 ? 2 : 0;
            Shader.globalMaximumLOD = lod == 4 ? 550 : lod == 3 ? 450 : 250;
            QualitySettings.antiAliasing = lod >= 3 ? 2 : 0;
            Set(game, "_lodLevel", lod);
            object device = Get(game, "_deviceInfo");   // a struct: its box is set, then put back
            device.GetType().GetField("isHighResolution").SetValue(device, Screen.width > 1000 || machineName.Contains("standalone"));
            device.GetType().GetField("shadowLevel").SetValue(device, 0);
            device.GetType().GetField("DeviceLevel").SetValue(device, lod);
            Set(game, "_deviceInfo", device);
            BladeSlide.isEffectOn = lod >= game.LateGameConst.BladeSlideEnableLevel;
            AAds.Tapjoy.GetPoints();
            AAds.Tapjoy.ClearPoints();
            if (Social.Active != null && Social.localUser.authenticated == false)
                Social.localUser.Authenticate(success => Debug.Log("SocialPlatform Authentication " + (success ? "successful" : "failed")));
            game.forceDoubleCoin = false;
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

        static readonly string[] LowEndGpus = { "PowerVR SGX 543", "Mali-400 MP", "Adreno 205", "Adreno (TM) 220", "Adreno 220",
            "ULP GeForce", "NVIDIA Tegra", "NVIDIA Tegra 3" };

        // A private method of the target as the handler the code subscribes with.
        static T Handler<T>(object target, string method) where T : class
        {
            return Delegate.CreateDelegate(typeof(T), target, target.GetType().GetMethod(method, Any)) as T;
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
