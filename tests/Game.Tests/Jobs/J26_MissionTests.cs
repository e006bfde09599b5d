/*
 * Finishes a kill quest by adding its target number of kills, then has the mission manager mark it
 * finished. The test taps the quest card's reward button twice, so coins must rise by a single
 * reward. The quest must then record its reward as taken, and the button must end disabled.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J26_MissionTests : GameTest
    {
        [Fact]
        public void AFinishedQuestPaysItsRewardOnceFromItsCard()
        {
            GameManager game = HomeScene.Enter();
            PlayerProfile profile = game.PlayerProfile;
            MissionData quest = MissionManager.Instance.getMissionById("kill_skeleton_1");
            for (int i = 0; i < quest.TargetNumber; i++) profile.AddKill(quest.SubMissionType);

            // Arriving HOME checks the quests against the player's counters.
            MissionManager.Instance.CheckMission();
            Assert.True(profile.MissionIsFinished(quest.Id));

            ItemMissionCardController card = HomeScene.Add<ItemMissionCardController>(c =>
            {
                // A labelText child with a sprite text is placed under the card's button before
                // FillData is called on the card.
                GameObject button = new GameObject("button");
                button.transform.parent = c.transform;
                new GameObject("labelText").transform.parent = button.transform;
                button.transform.FindChild("labelText").gameObject.AddComponent<SpriteText>();
            });
            card.FillData(quest);
            int sc = profile.CurrentSoftCurrency;
            HomeScene.Tap(card._btnGetReward);
            HomeScene.Tap(card._btnGetReward);

            Assert.Equal(sc + quest.Reward, profile.CurrentSoftCurrency);
            Assert.True(profile.MissionHasGetReward(quest.Id));
            Assert.False(card._btnGetReward.controlIsEnabled);
        }
    }
}
