/*
 * Checks RollUtility's hit rates and weighted picks by counting seeded draws. It then checks
 * LootManager's kill loot: item ids come from the skeleton's table, or from the stage's table for
 * a loot-type-1 kill in a dungeon stage.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LootRollTests : GameTest
    {
        // RollUtility: a hit rate in [0, 1], weighted picks (a weight's share of the total, weight 0 never).
        [Fact]
        public void RollsFollowHitRatesAndWeights()
        {
            // Seeded so the counts below repeat from run to run.
            Random.seed = 11;
            RollData none = new RollData { _value = "none", _weight = 0 };
            RollData three = new RollData { _value = "three", _weight = 3 };
            RollData five = new RollData { _value = "five", _weight = 5 };
            int hits = 0, threes = 0;
            for (int i = 0; i < 4000; i++)
            {
                Assert.False(RollUtility.IsHit(0f));
                Assert.True(RollUtility.IsHit(1f));
                if (RollUtility.IsHit(0.25f)) hits++;
                RollData picked = RollUtility.GetRollResult(new[] { none, three, five });
                Assert.NotSame(none, picked);
                if (picked == three) threes++;
            }
            // Over 4000 draws, a 0.25 rate expects 1000 hits and weight 3 of 8 expects 1500 picks,
            // each allowed ±120.
            Assert.InRange(hits, 880, 1120);
            Assert.InRange(threes, 1380, 1620);
            // An empty array yields null. The int-weight overload returns an index: 0 for a lone
            // zero weight, and 1 for weights 0 and 2.
            Assert.Null(RollUtility.GetRollResult(new RollData[0]));
            Assert.Equal(0, RollUtility.GetRollResult(new[] { 0 }));
            Assert.Equal(1, RollUtility.GetRollResult(new[] { 0, 2 }));
        }

        // LootManager.GetMonsterLoot: a kill rolls from the monster's table; in a dungeon a loot-type-1 kill rolls
        // from the stage's table instead.
        [Fact]
        public void AKillRollsFromTheMonstersOrTheDungeonStagesTable()
        {
            GameManager game = Boot.BehindSignatureCheck();
            EngineHost.RunFrame();
            HashSet<string> skeleton = new HashSet<string> { "money", "element_1", "armor_helm_01", "weapon_sword_01" };
            HashSet<string> stage = new HashSet<string> { "money", "element_3", "armor_breast_03", "weapon_sword_03" };
            // A rate of 0 drops nothing; with rate 1, each of 50 draws comes from the skeleton's
            // set.
            Assert.Null(LootManager.GetMonsterLoot("Skeleton_01", 0, 0f));
            Assert.All(Enumerable.Range(0, 50), i => Assert.Contains(LootManager.GetMonsterLoot("Skeleton_01", 0, 1f)._value, skeleton));

            game.SelectedStageId = "dungeon_01_level_02";
            // With a dungeon stage selected, type 1 kills roll from the stage's set, while type 0
            // kills still use the monster's.
            Assert.All(Enumerable.Range(0, 50), i => Assert.Contains(LootManager.GetMonsterLoot("Skeleton_01", 1, 1f)._value, stage));
            Assert.All(Enumerable.Range(0, 50), i => Assert.Contains(LootManager.GetMonsterLoot("Skeleton_01", 0, 1f)._value, skeleton));
        }
    }
}
