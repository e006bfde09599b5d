using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Mystery-box draws: each plain draw counts every guaranteed prize one closer; a prize whose count
    /// is due comes next, and its count (and those of higher-level prizes) starts over.</summary>
    public class MysteryBoxRollTests : GameTest
    {
        [Fact]
        public void PlainDrawsCountDownAndADuePrizeComesNext()
        {
            GameManager game = Boot.BehindSignatureCheck();
            PlayerProfile profile = game.PlayerProfile;
            profile.MBoxCountSave["weapon_sword_03"] = 1;   // saved: one draw left
            EngineHost.RunFrame();
            MBoxManager box = MBoxManager.Instance;
            MBoxData sword2 = box._list._list.First(p => p._id == "weapon_sword_02");
            MBoxData sword3 = box._list._list.First(p => p._id == "weapon_sword_03");
            MBoxData potion = box._list._list.First(p => p._id == "potion_hp");

            box.getOpenReward();   // a plain draw
            Assert.Equal(sword2._count - 1, profile.MBoxCountSave["weapon_sword_02"]);
            Assert.Equal(0, sword3.CurrentCount);
            Assert.False(profile.MBoxCountSave.ContainsKey("potion_hp"));   // never guaranteed
            Assert.Equal(potion._count, potion.CurrentCount);

            int[] draws = box.getOpenAllRewards(3);
            Assert.Equal("weapon_sword_03", box.RandomList[draws[0]]._id);
            // The due prize starts over (then the two plain draws after it count it down again);
            // lower-level prizes tick on at the due draw too.
            Assert.Equal(sword3._count - 2, profile.MBoxCountSave["weapon_sword_03"]);
            Assert.Equal(sword2._count - 4, profile.MBoxCountSave["weapon_sword_02"]);
        }
    }
}
