using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J12: the player falls, the revive window opens; the first revive is free, the next costs the level's
    /// hard currency; giving up (confirmed) fails the level and its popup leads to the store. A death shows the revive
    /// hint once a battle and stops a boss rush round's timer.</summary>
    public class J12_DeathReviveTests : GameTest
    {
        [Fact]
        public void ReviveFreeThenPaidThenGiveUp()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal");
            PlayerWarrior player = combat.PlayerController;
            ResurgeWindow window = combat._resureWindow;
            int hc = GWalletHelper.LocalHardCurrency;

            Fall(player);
            Assert.True(window.IsShowing());
            Assert.Equal(1, TutorialManager.Instance.GetTutorialGameSave("revive_hint")._times);   // the revive hint
            HomeScene.Tap(window._button2);                   // revive: the first one is free
            CombatScene.RunUntil(() => player.IsAlive && !window.IsShowing());
            Assert.True(player.IsAlive);
            Assert.Equal(hc, GWalletHelper.LocalHardCurrency);

            Fall(player);
            HomeScene.Tap(window._button2);                   // revive: level 1 asks 1 hard currency
            CombatScene.RunUntil(() => player.IsAlive);
            Assert.Equal(hc - 1, GWalletHelper.LocalHardCurrency);
            Assert.Equal(1, PlayerPrefs.GetInt("CrashHc"));    // spent in the level, refunded if it crashes

            Fall(player);
            Assert.Equal(1, TutorialManager.Instance.GetTutorialGameSave("revive_hint")._times);   // once a battle
            HomeScene.Tap(window._button1);                   // give up, then Yes
            GeneralPopupControl popup = Object.FindObjectOfType(typeof(GeneralPopupControl)) as GeneralPopupControl;
            HomeScene.Tap(popup._leftButton);
            CombatScene.RunUntil(() => popup._message.Text == LanguageTextManager.GetString("IDS_TITLE_FAILED"));
            Assert.True(combat.MissionFinishInvoded);
            Assert.Equal(LanguageTextManager.GetString("IDS_TITLE_FAILED"), popup._message.Text);

            HomeScene.Tap(popup._actionButton);               // OK: to the store
            Assert.True(GameManager.Instance.GoToStore);
            CombatScene.RunUntil(() => Application.loadedLevelName == HomeScene.Scene);
            Assert.Equal(GameManager.State.HOME, GameManager.Instance.CurrentState);
        }

        [Fact]
        public void ADeathInABossRushRoundPausesAndHidesItsTimer()
        {
            CombatController combat = CombatScene.Enter("dungeon_05_level_01");
            BossRushTimerController timer = BossRushTimerController.Instance;
            CombatScene.WalkInto("trigger_0");
            CombatScene.RunUntil(() => timer.isStart() && timer.isShow());

            Fall(combat.PlayerController);

            Assert.False(timer.isStart());
            Assert.False(timer.isShow());
        }

        // A lethal blow, as ActionController.OnHurt deals it (once the warrior is no longer shielded by a revive).
        static void Fall(PlayerWarrior player)
        {
            CombatScene.RunUntil(() =>
            {
                player.ReduceHp(player.HitPoint, "Skeleton_01", false, EW_HIT_DOT_TYPE_SET.UNVALID);
                return !player.IsAlive;
            });
            player.SetNextState(EW_STATE_LIST.STATE_DIE);
            CombatScene.RunUntil(() => CombatController.Instance._resureWindow.IsShowing());
        }
    }
}
