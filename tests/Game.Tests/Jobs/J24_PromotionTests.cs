using Xunit;

namespace Game.Tests
{
    public class J24_PromotionTests : GameTest
    {
        [Fact]
        public void SalesCountDownAndOpeningAFloorStartsItsOffer()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_03_normal");
            PlayerProfile profile = GameManager.Instance.PlayerProfile;
            PromotionData sale = PromotionManager.Instance.getPromotionData(PromotionManager.UPGRADE_SC);
            int left = sale.RemainingSec;

            // Winning opens floor 4, which has an unlock offer ("unlock_" + its id) in the promotion table.
            combat.MissionFinished(true, true);
            UnityEngine.EngineHost.Run(90);

            Assert.True(profile.IsLevelUnLocked("tower_01_level_04_normal"));
            PromotionData offer = PromotionManager.Instance.GetPromotionIAPData(PromotionManager.IAP_PROMOTION_UNLOCK + "tower_01_level_04_normal");
            Assert.NotEqual(string.Empty, profile.IapPromotionEndTime);
            Assert.InRange(PromotionManager.Instance.GetPromtionIAPRemainingTime(), (int)(offer._duration * 3600) - 60, (int)(offer._duration * 3600));

            // A running sale ticks down once a (real) second while frames run.
            Assert.True(sale.isInTime());
            Assert.InRange(left - sale.RemainingSec, 2, 4);
        }
    }
}
