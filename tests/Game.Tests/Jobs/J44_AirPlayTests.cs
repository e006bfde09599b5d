/*
 * Enters home and checks that AirPlayManager's level is 4. After split screen is requested, it
 * checks that neither split screen nor pad control comes on.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J44_AirPlayTests : GameTest
    {
        [Fact]
        public void OnThisAndroidBuildTheSecondScreenStaysOffWhileTheLoadedSceneIsTracked()
        {
            HomeScene.Enter();

            Assert.Equal(4, AirPlayManager.Instance.CurLvl);

            AirPlayManager.Instance.EnableSplitScreen();
            EngineHost.Run(2);

            Assert.False(AirPlayManager.Instance.SplitScreenEnabled);
            Assert.False(IGMPadCtrlManager.Instance.PadCtrlEnabled);
        }
    }
}
