using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J36: in a stage build, holding a finger on the top-left corner for over a second opens the cheat
    /// menu, which pauses the game; a live build ignores the same touch.</summary>
    public class J36_CheatMenuTests : GameTest
    {
        [Fact]
        public void HoldingTheCornerOpensTheCheatMenuOnlyInAStageBuild()
        {
            Boot.BehindSignatureCheck();
            EngineHost.Run(2);
            Touch corner = new Touch();
            corner.position = new Vector2(10f, Screen.height - 10f);
            corner.phase = TouchPhase.Moved;
            try
            {
                Input.SetTouches(corner);
                EngineHost.Run(45);
                Assert.Equal(1f, Time.timeScale);           // live build: no cheats

                AppManager._isStageBuild = true;            // the stage build of the same code
                EngineHost.Run(20);
                Assert.Equal(1f, Time.timeScale);           // not held long enough yet
                EngineHost.Run(25);
                Assert.Equal(0f, Time.timeScale);           // the menu is open and the game paused
            }
            finally
            {
                AppManager._isStageBuild = false;
                Input.SetTouches();
                Time.timeScale = 1f;
            }
        }
    }
}
