using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J33: a first launch goes from the boot into the tutorial level, whose scripted lessons open and
    /// close on their conditions: the first shows its hint a second in and ends when the player walks into the
    /// tutorial trigger; the next lesson waits for it.</summary>
    public class J33_TutorialTests : GameTest
    {
        [Fact]
        public void TheFirstLaunchPlaysTheTutorialLevelsLessonsInTurn()
        {
            GameManager game = Boot.BehindSignatureCheck();
            Loading(game._sceneManager);
            string tutorial = game.LevelManager.GetTutorialLevel();
            string map = game.MapManager[game.LevelManager[tutorial]._mapGroup[0]]._sceneId;
            CombatScene.RunUntil(() => Application.loadedLevelName == map && !game._sceneManager.IsLoadingScene());
            Assert.Equal(tutorial, game.SelectedStageId);
            Assert.True(TutorialManager.Instance.IsTutorialLevel);

            CombatController combat = CombatScene.Build();
            // The lessons' pulse effect (a particle prefab) on the buttons and the stick.
            GameObject pulse = combat._buttonInput._particle;
            if (pulse == null || pulse.GetComponent<ParticlePlayer>() == null)
            {
                GameObject prefabs = new GameObject("tutorial prefabs");
                prefabs.SetActive(false);
                pulse = combat._buttonInput._particle = Child(prefabs, "pulse");
                HomeScene.Fill(pulse.AddComponent<ParticlePlayer>(), 1);
            }
            // The tutorial level's own trigger (scene layout): walking in ends the first lesson.
            GameObject lesson = new GameObject("tutorial_0");
            lesson.transform.parent = GameObject.Find("scene_0").transform;
            lesson.AddComponent<BoxCollider>();
            lesson.AddComponent<Trigger>().Type = Trigger.TYPE.TUTORIAL;
            CombatScene.RunUntil(() => combat.IsLevelStart && combat.PlayerController != null);

            Assert.False(combat._joyStick.IsActiveMove);
            EngineHost.Run(40);                                  // the first lesson opens after a second
            Assert.True(combat._joyStick.IsActiveMove);
            Assert.False(TutorialManager.Instance.IsFinish("move"));

            CombatScene.WalkInto("tutorial_0");
            EngineHost.Run(2);
            Assert.True(TutorialManager.Instance.IsFinish("move"));
            Assert.False(TutorialManager.Instance.IsFinish("attack"));
        }

        // The enter-point scene's loading screens, which SceneManager finds by name.
        static void Loading(SceneManager scenes)
        {
            if (scenes._loadingPrefab != null) return;
            GameObject holder = new GameObject("loading prefabs");
            holder.SetActive(false);
            Object.DontDestroyOnLoad(holder);
            Child(Child(holder, "loading2"), "loadingFull");
            scenes._loadingPrefab2 = holder.transform.Find("loading2").gameObject;
            GameObject quick = Child(Child(holder, "loading"), "loadingQuick");
            Child(quick, "LoadingText").AddComponent<SpriteText>();
            Child(quick, "pvpText").AddComponent<SpriteText>();
            Child(quick, "LoadingPicture");
            Child(quick, "buffIcon");
            Child(Child(quick, "ProgressBarBg"), "ProgressBar").AddComponent<UIProgressBar>();
            scenes._loadingPrefab = holder.transform.Find("loading").gameObject;
            if (scenes._loadingMaterial == null) scenes._loadingMaterial = new Material();
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }
    }
}
