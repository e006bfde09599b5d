using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J43_CoinBuffTests : GameTest
    {
        [Fact]
        public void DuringTheConfiguredWindowTheCoinBuffIsOnAndTheTowerScreenSaysSo()
        {
            GameManager game = HomeScene.Enter();
            EngineHost.Run(30); // the buff is checked every second

            // data/GameConst.json switches the buff on at 200% for a window around today.
            Assert.True(game.IsCoinBuffOn);
            Assert.Equal(game.LateGameConst.coinBuffEffect, game.CoinBuffEffect);

            StageSelectController stages = HomeScene.Add<StageSelectController>();
            stages.Show(true);
            Assert.False(stages._doubleCoinBuffTipText.IsHidden());
        }
    }
}
