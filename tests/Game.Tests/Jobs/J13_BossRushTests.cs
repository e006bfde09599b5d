using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J13: a boss rush run: each round's timer runs out into the time-up window, whose paid extra time
    /// (hard currency) restarts the round's timer; the ghouls drop from the stage's loot table; five cleared rounds win
    /// the run, which counts against the day's runs and pays the stage's reward.</summary>
    public class J13_BossRushTests : GameTest
    {
        [Fact]
        public void ExtraTimeIsPaidAndFiveClearedRoundsWinTheRun()
        {
            // dungeon_05_level_01: rounds of 70, 70, 85, 85, 105 s; 3 runs a day; 800 SC.
            CombatController combat = CombatScene.Enter("dungeon_05_level_01");
            BossRushTimerController timer = BossRushTimerController.Instance;
            ResurgeWindow window = combat._resureWindow;
            PlayerProfile profile = GameManager.Instance.PlayerProfile;
            int hc = GWalletHelper.LocalHardCurrency;
            int cost = GameManager.Instance.LateGameConst.BossRushAddTimeCost;

            // Round 1 opens once the player stands in the arena; its 70 s run out.
            CombatScene.WalkInto("trigger_0");
            Run(2700, () => window.IsShowing());
            Assert.True(timer.isFinish());
            Assert.True(window.IsShowing());

            HomeScene.Tap(window._button2);                                   // "add time"
            EngineHost.RunFrame();
            Assert.Equal(hc - cost, GWalletHelper.LocalHardCurrency);
            Assert.False(window.IsShowing());
            Assert.False(timer.isFinish());

            // Each round's enemies are beaten; the next round follows in the next trigger.
            int sc = profile.CurrentSoftCurrency;
            for (int round = 0; round < 5; round++)
            {
                Run(900, () => combat.Enemys.Count > 0 && combat.Enemys.All(e => !string.IsNullOrEmpty(e._id) && e.IsAlive) && Settled(combat));
                Assert.NotEmpty(combat.Enemys);
                CombatScene.KillAll(combat);
                if (round == 3)
                {
                    // The ghouls loot from the stage's table (seeded: a hit, then the stage's element_3).
                    EngineHost.RunFrame();
                    Assert.Contains(Object.FindObjectsOfType(typeof(LootObject)), o => ((LootObject)o).LootObjId == "element_3");
                }
                if (round < 4)
                {
                    Run(900, () => Armed("trigger_" + (round + 1)));
                    CombatScene.WalkInto("trigger_" + (round + 1));
                }
            }
            Run(900, () => combat.MissionFinishInvoded);
            Assert.Equal(1, BossRushManager.Instance.getFinishCount(0));
            Assert.Equal(2, BossRushManager.Instance.getRemainTimes(0));
            Run(900, () => profile.CurrentSoftCurrency > sc);
            Assert.Equal(sc + 800, profile.CurrentSoftCurrency);
        }

        static void Run(int frames, System.Func<bool> done)
        {
            for (int i = 0; i < frames && !done(); i++) EngineHost.RunFrame();
        }

        // A round's enemies arrive within 3 s of each other; wait until no more are on the way.
        static int s_Last;
        static int s_Still;
        static bool Settled(CombatController combat)
        {
            if (combat.Enemys.Count != s_Last) { s_Last = combat.Enemys.Count; s_Still = 0; return false; }
            return ++s_Still > 100;
        }

        static bool Armed(string trigger)
        {
            return GameObject.Find("scene_0/" + trigger).GetComponent<BoxCollider>().enabled;
        }
    }
}
