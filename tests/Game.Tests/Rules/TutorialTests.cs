using Xunit;

namespace Game.Tests
{
    /// <summary>Tutorial rules: a lesson's enter and exit conditions, and the tutorial progress in the save.</summary>
    public class TutorialTests : GameTest
    {
        [Fact]
        public void ALessonOpensOnItsEnterConditionAndEndsOnlyOnItsOwnExitEvent()
        {
            Boot.BehindSignatureCheck();
            TutorialManager tutorials = TutorialManager.Instance;
            Tutorial lesson = new Tutorial();
            lesson._id = "kill_then_press";
            lesson._enterConditions = new[] { Condition(ConditionType.kill_number, 2) };
            lesson._exitConditions = new[] { Condition(ConditionType.press_button, 1) };
            lesson.Reset();
            lesson.BeginEnterCheck();

            tutorials.OnKillEnemy();
            lesson.Update();
            tutorials.OnPressButton(1);          // not listened to before the lesson opens
            lesson.Update();
            Assert.False(lesson.Finish);

            tutorials.OnKillEnemy();
            lesson.Update();                     // two kills: the lesson opens and listens for its button
            tutorials.OnPressButton(2);
            lesson.Update();
            Assert.False(lesson.Finish);
            tutorials.OnPressButton(1);
            lesson.Update();
            Assert.True(lesson.Finish);
        }

        [Fact]
        public void TutorialProgressRoundTripsThroughTheSaveAndOldSavesSkipTheTutorial()
        {
            GameManager game = Boot.BehindSignatureCheck();
            TutorialManager tutorials = TutorialManager.Instance;
            SaveObject before = new SaveObject();                // the flags are static: put them back after
            TutorialManager.Save(before, null);
            try
            {
                tutorials.IsTutorialLevelFinish = true;
                tutorials.IsTutorialUIFInish = false;
                tutorials.IsTutorialSkillFinish = true;
                SaveObject saved = new SaveObject();
                TutorialManager.Save(saved, null);

                tutorials.IsTutorialLevelFinish = false;
                tutorials.IsTutorialSkillFinish = false;
                TutorialManager.Load(saved, null);
                Assert.True(tutorials.IsTutorialLevelFinish);
                Assert.True(tutorials.IsTutorialSkillFinish);
                Assert.False(tutorials.IsTutorialUIFInish);

                game.Versions.Add(GameManager.VER_1);    // a save from version 1
                TutorialManager.Load(saved, null);
                Assert.True(tutorials.IsTutorialUIFInish);
                Assert.True(tutorials.IsTutorialBlockFinish);
            }
            finally
            {
                game.Versions.Remove(GameManager.VER_1);
                TutorialManager.Load(before, null);
            }
        }

        static TutorialCondition Condition(ConditionType type, int value)
        {
            TutorialCondition condition = new TutorialCondition();
            condition._type = type;
            condition._valueInt = value;
            return condition;
        }
    }
}
