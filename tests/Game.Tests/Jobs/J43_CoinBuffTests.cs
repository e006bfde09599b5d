using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J43_CoinBuffTests : GameTest
    {
        [Fact]
        public void DuringTheConfiguredWindowCoinsAreMultipliedAndTheTowerScreenSaysSo()
        {
            GameManager game = Boot.BehindSignatureCheck();
            EngineHost.Run(35);

            // data/GameConst.json switches the buff on at 200% for a window around today.
            Assert.True(game.IsCoinBuffOn);
            Assert.Equal(game.LateGameConst.coinBuffEffect, game.CoinBuffEffect);

            StageSelectController stages = HomeScene.Add<StageSelectController>();
            stages.Show(true);
            Assert.False(stages._doubleCoinBuffTipText.IsHidden());
        }
    }
}
