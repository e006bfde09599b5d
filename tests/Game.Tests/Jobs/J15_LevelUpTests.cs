using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J15: a killed enemy gives its XP; reaching a level shows it on the HUD, plays the level-up banner and
    /// opens the dungeons of that level.</summary>
    public class J15_LevelUpTests : GameTest
    {
        [Fact]
        public void AKillLevelsThePlayerUpAndOpensTheDungeonOfTheNewLevel()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal");
            PlayerProfile profile = GameManager.Instance.PlayerProfile;
            profile.AddXP(100 + 159);                  // level 2, one XP short of level 3 (dungeon_01 opens at 3)
            Assert.False(profile.IsTowerUnLocked("dungeon_01"));

            GameObject.Find("scene_0/trigger_0").GetComponent<Trigger>().OnTriggerEnter(combat.Player.GetComponent<Collider>());
            CombatScene.RunUntil(() => combat.Enemys.Count > 0 && !string.IsNullOrEmpty(combat.Enemys[0]._id));
            ActionController skeleton = combat.Enemys[0];
            skeleton.ReduceHp(skeleton.HitPoint, "Player", false, EW_HIT_DOT_TYPE_SET.UNVALID);   // a lethal blow
            skeleton.SetNextState(EW_STATE_LIST.STATE_DIE);
            CombatScene.RunUntil(() => profile.CurrentLevel == 3);

            Assert.Equal(3, profile.CurrentLevel);
            Assert.Equal("3", combat._hud._level.Text);
            Assert.True(profile.IsTowerUnLocked("dungeon_01"));
            Assert.True(profile.IsLevelUnLocked("dungeon_01_level_01"));
            CombatScene.RunUntil(() => BannerText() != null);                    // the banner comes a second later
            Assert.Equal(LanguageTextManager.GetString("IDS_LEVEL_UP_BIG"), BannerText());
        }

        static string BannerText()
        {
            SpriteText text = Object.FindObjectsOfType(typeof(SpriteText)).Cast<SpriteText>()
                .FirstOrDefault(t => t.Text == LanguageTextManager.GetString("IDS_LEVEL_UP_BIG"));
            return text == null ? null : text.Text;
        }
    }
}
