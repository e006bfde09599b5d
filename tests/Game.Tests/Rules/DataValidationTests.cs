using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DataValidationTests : GameTest
    {
        [Fact]
        public void EachLimitFlagsTheProfileAndTheFlagStaysUntilTheCheatResetsIt()
        {
            GameManager game = Boot.BehindSignatureCheck();
            EngineHost.RunFrame();
            GameConst limits = game.LateGameConst;
            Assert.True(game.IsAllDataValid);

            // PvP power score above the server's ceiling; back under it, the profile stays flagged.
            PvPManager.Instance.setPowerScore(limits.PVPPowerScoreVerify + 1);
            Assert.False(game.IsAllDataValid);
            PvPManager.Instance.setPowerScore(limits.PVPPowerScoreVerify);
            Assert.False(game.IsAllDataValid);
            game.PlayerProfile.IsDataValid = true; // the cheat menu's "Reset Data Validation"
            Assert.True(game.IsAllDataValid);

            // An equipped slot found tampered in a fight, until its flag is cleared.
            game.SetEquipmentDataInValidFlg(EW_EQUIP_TYPE.HELM);
            Assert.True(game.HasEquipmentDataInValidFlg(EW_EQUIP_TYPE.HELM));
            Assert.False(game.HasEquipmentDataInValidFlg(EW_EQUIP_TYPE.ARM));
            Assert.False(game.IsAllDataValid);
            game.ClearEquipmentDataInValidFlg(EW_EQUIP_TYPE.HELM);
            game.PlayerProfile.IsDataValid = true;
            Assert.True(game.IsAllDataValid);

            // Hard currency: the cap itself is allowed, one more is not.
            GWalletHelper.LocalHardCurrency = limits.HcLimited;
            Assert.True(game.IsAllDataValid);
            GWalletHelper.LocalHardCurrency = limits.HcLimited + 1;
            Assert.False(game.IsAllDataValid);
        }
    }
}
