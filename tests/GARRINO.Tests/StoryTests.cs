using System.Linq;
using GARRINO.Common;
using GARRINO.Core;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GARRINO.Tests
{
    public class StoryTests : UnityTest
    {
        static Text[] Texts() { return GameObject.FindGameObjectsWithTag(Tag.UI.Scenario.Text).Select(g => g.GetComponent<Text>()).ToArray(); }

        [Fact]
        public void OpeningPlaysPageByPageByTapsThenAdvancesTheStepAndUnloads()
        {
            Scenes.LoadMasterData();
            var s = Scenes.RegisterStoryScene();
            var played = false;
            // As the splash does for a first start: load the scene, listen for the end, fade it in.
            SceneController.OnLoadAsyncAdditiveObservable(SceneName.Scenario).Subscribe(scene =>
            {
                var root = scene.GetRootGameObjects().Single();
                root.GetComponent<ScenarioController>().OnDidPlayObservable().Subscribe(_ => played = true);
                root.GetComponent<Fader>().In();
            });

            // Page 1, narrator: the still image and a line fading in; Skip finishes it and the marker blinks.
            Assert.True(Engine.RunUntil(() => Texts().Length == 1, 2));
            Assert.Equal("image_1", s.Image.sprite.name);
            Assert.Equal("A small room with no windows.", Texts()[0].text);
            Engine.Run(1);
            Assert.True(Texts()[0].color.a < 1f && s.Skip.gameObject.activeSelf);
            s.Skip.onClick.Invoke();
            Engine.Run(0.15f);
            Assert.Equal(1f, Texts()[0].color.a);
            Assert.False(s.Skip.gameObject.activeSelf);
            Assert.True(s.Triangle.color.a > 0f);

            // The marker goes on: the second line stacks under the first and ends on its own after 5.5 s.
            s.Next.onClick.Invoke();
            Engine.Step();
            Assert.Equal(0f, s.Triangle.color.a);
            Assert.Equal(2, Texts().Length);
            Assert.False(Engine.RunUntil(() => !s.Skip.gameObject.activeSelf, 5f));
            Assert.True(Engine.RunUntil(() => !s.Skip.gameObject.activeSelf, 1f));

            // Page 2, Mazo: the page is cleared, the line types out part by part with the Talk sound and Mazo sprite.
            s.Next.onClick.Invoke();
            Engine.Step();
            var line = Texts().Single();
            Assert.True(Engine.RunUntil(() => line.text == "Oh! ", 1));
            Assert.Equal("mazo_1", s.Image.sprite.name);
            Assert.Equal("se_talk", Scenes.LastSE("TalkSource"));
            Engine.Run(0.2f);
            Assert.Equal("Oh! ", line.text);
            Assert.True(Engine.RunUntil(() => !s.Skip.gameObject.activeSelf, 2));
            Assert.Equal("Oh! A visitor!", line.text);

            // The last line: Skip shows it whole at once.
            s.Next.onClick.Invoke();
            Engine.Run(0.1f);
            var first = line;
            line = Texts().Single(t => t != first);
            Assert.True(line.text.StartsWith("P") && line.text.Length < 9);
            s.Skip.onClick.Invoke();
            Assert.Equal("Please... hit me with something.", line.text);
            Assert.Equal("mazo_2", s.Image.sprite.name);

            // The last tap ends the opening: step 1, opening done, played fired, faded out and unloaded.
            Assert.False(played);
            s.Next.onClick.Invoke();
            Assert.True(Engine.RunUntil(() => !Scenes.IsLoaded(SceneName.Scenario), 2));
            Assert.True(played);
            Assert.Equal(1, PlayerPrefsManager.ScenarioStep);
            Assert.True(PlayerPrefsManager.DoneOpening);
            Assert.True(s.Root == null);
        }

        [Fact]
        public void The4000StoryOffersTheShareBeforeEndingAndFromDay90TheGameOverStoryPlaysInstead()
        {
            Scenes.LoadMasterData();
            Scenes.RegisterTutorialPopUpPrefab();
            var s = Scenes.RegisterStoryScene();
            System.Func<bool> gone = () => !Scenes.IsLoaded(SceneName.Scenario);
            System.Action play = () => SceneController.OnLoadAsyncAdditiveObservable(SceneName.Scenario)
                .Subscribe(scene => scene.GetRootGameObjects().Single().GetComponent<Fader>().In());
            PlayerPrefsManager.DoneOpening = true;
            PlayerPrefsManager.DoneTutorial = true;
            PlayerPrefsManager.ScenarioStep = 5;
            play();

            // The 4000-damage story's one line; after the last tap the share pop-up shows over it and the story waits.
            Assert.True(Engine.RunUntil(() => Texts().Length == 1, 2));
            s.Skip.onClick.Invoke();
            Assert.Equal("Four thousand! Tell your friends about me!", Texts()[0].text);
            Engine.Run(0.4f);
            s.Next.onClick.Invoke();
            Engine.Run(2);
            var no = Scenes.PopUpButton(Tag.UI.Tutorial.NoButton);
            Assert.True(no.transform.IsChildOf(s.Canvas.transform));
            Assert.Contains("Twitter", GameObject.FindGameObjectWithTag(Tag.UI.Tutorial.Description).GetComponent<Text>().text);
            Assert.False(gone());
            Assert.Equal(5, PlayerPrefsManager.ScenarioStep);

            // Declining closes the pop-up, then the story ends as usual.
            no.onClick.Invoke();
            Assert.True(Engine.RunUntil(gone, 3));
            Assert.Equal(6, PlayerPrefsManager.ScenarioStep);

            // Day 90 at the same step: the game-over story plays through and ends without a share offer.
            PlayerPrefsManager.ScenarioStep = 5;
            PlayerPrefsManager.Day = 90;
            play();
            Assert.True(Scenes.ReadScenario());
            Assert.Null(GameObject.FindGameObjectWithTag(Tag.UI.Tutorial.NoButton));
        }

        [Fact]
        public void WhichStoryPlaysFollowsTheSave()
        {
            var core = Scenes.LoadMasterData().GetScenarioCore();
            var all = core.GetScenarios();
            Assert.Equal(new[] { 0, 0, 300, 1000, 2000, 4000, 10000 }, all.Select(x => x.damageCondition));

            // The opening until it is done, then the tutorial story until the tutorial is done, whatever the step.
            PlayerPrefsManager.ScenarioStep = 3;
            Assert.Same(all[0], core.GetScenario());
            PlayerPrefsManager.DoneOpening = true;
            Assert.Same(all[1], core.GetScenario());
            PlayerPrefsManager.DoneTutorial = true;
            Assert.Same(all[3], core.GetScenario());

            // A story plays once the damage reaches the current step's threshold, with scenarios on and steps left.
            Assert.False(core.IsPlay(999));
            Assert.True(core.IsPlay(1000));
            PlayerPrefsManager.IsScenario = false;
            Assert.False(core.IsPlay(10000));
            PlayerPrefsManager.IsScenario = true;
            PlayerPrefsManager.ScenarioStep = all.Count;
            Assert.False(core.IsPlay(10000));

            // Game clear: the last threshold reached on the last step.
            Assert.True(core.IsGameClear(10000));
            PlayerPrefsManager.ScenarioStep = all.Count - 1;
            Assert.False(core.IsGameClear(9999));
            Assert.True(core.IsGameClear(10000));
            PlayerPrefsManager.ScenarioStep = all.Count - 2;
            Assert.False(core.IsGameClear(10000));

            // From day 90 the game-over story plays, before all else.
            PlayerPrefsManager.Day = 89;
            Assert.False(core.IsPlayGameOver());
            PlayerPrefsManager.Day = 90;
            Assert.True(core.IsPlayGameOver());
            PlayerPrefsManager.DoneOpening = false;
            Assert.Equal("Ninety days went by.", core.GetScenario().pages[0].paragraphs[0].text);

            // Done advances the step; only step 0 marks the opening done.
            core.Done();
            Assert.Equal(all.Count - 1, PlayerPrefsManager.ScenarioStep);
            Assert.False(PlayerPrefsManager.DoneOpening);
        }
    }
}
