using Xunit;

namespace Game.Tests
{
    /// <summary>What a won floor opens (LevelManager on the level and tower tables of data/, as a won level asks it).</summary>
    public class UnlockTests : GameTest
    {
        [Fact]
        public void NextFloorEndlessFloorAndNextTower()
        {
            GameManager game = Boot.BehindSignatureCheck();
            LevelManager levels = game.LevelManager;
            PlayerProfile profile = game.PlayerProfile;

            // The next floor of the same tower and kind; the last floor gives itself, the tutorial nothing.
            Assert.Equal("tower_01_level_03_normal", levels.GetNextLevel("tower_01_level_02_normal"));
            Assert.Equal("tower_01_level_02_normal_h", levels.GetNextLevel("tower_01_level_01_normal_h"));
            Assert.Equal("tower_01_level_06_hard", levels.GetNextLevel("tower_01_level_06_hard"));
            Assert.Equal(string.Empty, levels.GetNextLevel("tower_01_level_00_tutorial"));

            // Endless floor 1 opens after the tower's last normal floor only.
            levels.TryUnlockEndless("tower_02_level_01_normal");
            Assert.False(profile.IsLevelUnLocked("tower_02_level_01_endless"));
            levels.TryUnlockEndless("tower_02_level_02_normal");
            Assert.True(profile.IsLevelUnLocked("tower_02_level_01_endless"));

            // The next tower and its first floor open after a tower's last floor (normal or hard), not from a dungeon.
            levels.TryUnlockNextTower("tower_01_level_03_normal");
            levels.TryUnlockNextTower("dungeon_01_level_03");
            Assert.False(profile.IsTowerUnLocked("tower_02"));
            levels.TryUnlockNextTower("tower_01_level_04_normal_h");
            Assert.True(profile.IsTowerUnLocked("tower_02"));
            Assert.True(profile.IsLevelUnLocked("tower_02_level_01_normal"));
            Assert.False(profile.IsLevelUnLocked("tower_02_level_01_normal_h"));

            // A dungeon opens with its first floor (all its floors are endless ones).
            profile.UnlockTower("dungeon_01");
            Assert.True(profile.IsLevelUnLocked("dungeon_01_level_01"));
            Assert.False(profile.IsLevelUnLocked("dungeon_01_level_02"));

            // Hard mode opens the first hard floor of every unlocked tower.
            profile.FixUnlockTower();
            Assert.True(profile.IsLevelUnLocked("tower_01_level_01_normal_h"));
            Assert.True(profile.IsLevelUnLocked("tower_02_level_01_normal_h"));
        }
    }
}
