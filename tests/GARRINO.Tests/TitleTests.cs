/*
 * Drives the title screen and the shared UI transitions through simulated frames and checks their
 * visible effects. Each test builds the scene with the `S` helpers and calls `Engine.Step` once
 * before it touches buttons, so start-up code has run. Scene loads are observed through hooks
 * registered with `Scenes`; each hook records the root's name and subscribes to the root's
 * transit-in. Timing checks use `Engine.Run` and `Engine.RunUntil` with a time budget, so a
 * transition that never completes fails as a false assertion rather than hanging.
 */
using System.Collections.Generic;
using System.Linq;
using GARRINO.Ad;
using GARRINO.Common;
using GARRINO.Core;
using Tulip;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using S = GARRINO.Tests.Scenes.Title;

namespace GARRINO.Tests
{
    public class TitleTests : UnityTest
    {
        /// <summary>
        /// Reads the `Text` of a direct or path-named child; `Find` returns null when the child is
        /// absent, so a wrong name ends in an exception here rather than a failed assertion.
        /// </summary>
        static string Text(GameObject root, string child) { return root.transform.Find(child).GetComponent<Text>().text; }

        [Fact]
        public void MenuButtonsLoadTheirSceneOnceAndRunItsTransitIn()
        {
            // Marks the tutorial as done and seeds 250 points; the points are checked against the
            // level-up screen's label further down.
            PlayerPrefsManager.DoneTutorial = true;
            PlayerPrefsManager.Point = 250;
            var loads = new List<string>();
            var ins = new List<string>();
            var roots = new Dictionary<string, GameObject>();
            // Shared by all three target scenes. `loads` records build order, `roots` keeps each
            // root for later lookups, and `ins` records when each scene finishes its transit-in.
            System.Action<GameObject> hook = root =>
            {
                loads.Add(root.name); roots[root.name] = root;
                root.GetComponent<IObservableTransit>().OnDidInAsObservable().Subscribe(_ => ins.Add(root.name));
            };
            Scenes.RegisterMain(onBuilt: hook); Scenes.LevelUpScene(hook); Scenes.MissionListScene(hook);
            var title = S.Build();
            Engine.Step();
            Assert.Equal("bgm_top", Scenes.Source("BgmSource").clip.name);
            // In this build setup the debug entry stays hidden on the title screen.
            Assert.False(S.Button(title, "DebugButton").gameObject.activeSelf);

            var play = S.Button(title, "PlayButton");
            // The double click checks that a repeated press still yields a single Main load, which
            // the exact `loads` sequence below confirms.
            play.onClick.Invoke(); play.onClick.Invoke();
            Assert.Equal("se_button", Scenes.LastSE());
            Assert.True(Engine.RunUntil(() => ins.Contains(SceneName.Main), 2));
            Assert.Equal("90", Scenes.Main.RemainDay.text);   // MainController.Initialize ran

            S.Button(title, "LevelUpButton").onClick.Invoke();
            Assert.True(Engine.RunUntil(() => ins.Contains(SceneName.LevelUp), 2));
            Assert.Equal("250", Text(roots[SceneName.LevelUp], "Point"));      // LevelUpController.Initialize ran

            S.Button(title, "MissionButton").onClick.Invoke();
            Assert.True(Engine.RunUntil(() => ins.Contains(SceneName.Mission), 2));
            Engine.Run(0.5f);
            // The extra half second gives any late or duplicate load time to show up. Comparing
            // `loads` to `ins` then shows each scene ran its transit-in exactly once, in load
            // order.
            Assert.Equal(new[] { SceneName.Main, SceneName.LevelUp, SceneName.Mission }, loads);
            Assert.Equal(loads, ins);
        }

        [Fact]
        public void SoundButtonMutesEverySourceAndSavesThenRestores()
        {
            // Two distinct sprites let `Assert.Same` tell the on and off icons apart.
            Sprite on = Scenes.NamedSprite(), off = Scenes.NamedSprite();
            var image = S.Build(on, off).transform.Find("SoundButton").GetComponent<Image>();
            Engine.Step();
            var sources = AudioManager.Instance.GetComponentsInChildren<AudioSource>();
            Assert.Same(on, image.sprite);

            image.GetComponent<Button>().onClick.Invoke();
            // The fallback here (1) differs from the expected value (0), so the assertion only
            // passes if the key was actually written. The restore check uses the opposite fallback
            // for the same reason.
            Assert.Equal(0, PlayerPrefs.GetInt("Sound", 1));
            Assert.Same(off, image.sprite);
            // Muting reaches every `AudioSource` under the audio manager, not only the one that
            // plays the click.
            Assert.All(sources, a => Assert.Equal(0f, a.volume));

            Engine.Run(0.4f);
            image.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(1, PlayerPrefs.GetInt("Sound", 0));
            Assert.Same(on, image.sprite);
            Assert.All(sources, a => Assert.Equal(1f, a.volume));
        }

        [Fact]
        public void PrivacyPolicyButtonOpensThePolicyAddress()
        {
            var title = S.Build();
            Engine.Step();
            S.Button(title, "PrivacyPolicyButton").onClick.Invoke();
            // The URL open is observed through the log line the test host writes for
            // `Application.OpenURL`.
            Assert.Contains("Application.OpenURL: " + URL.PrivacyPolicy(), Log);
        }

        [Fact]
        public void PrivacyPolicyButtonIsHiddenOnIPhone()
        {
            Engine.Platform = RuntimePlatform.IPhonePlayer;
            var title = S.Build();
            Engine.Step();
            // Only the platform is switched here; everything else matches the previous test.
            Assert.False(title.transform.Find("PrivacyPolicyButton").gameObject.activeSelf);
        }

        [Fact]
        public void DebugScreenSavesItsSettingsDumpsTablesAndPlaysAScenario()
        {
            Scenes.LoadMasterData();
            PlayerPrefsManager.Point = 5;
            PlayerPrefsManager.TimeScale = 2f;
            DebugController debug = null;
            // Captures the controller when the debug scene builds it, so its private fields can be
            // read by name through `Get`.
            S.RegisterDebug(c => debug = c);
            var scenarioIns = 0;
            Scenes.RegisterStoryScene(root => root.GetComponent<IObservableTransit>().OnDidInAsObservable().Subscribe(_ => scenarioIns++));
            // Loaded additively on top of the current scenes. The 0.1 s run lets the controller
            // initialise before its fields are read.
            SceneManager.LoadSceneAsync(SceneName.Debug, LoadSceneMode.Additive);
            Engine.Run(0.1f);
            System.Func<string, object> f = name => Get(debug, name);
            System.Action<string> click = name => ((Button)f(name)).onClick.Invoke();

            // The stored time scale of 2 reads back as slider 0.5, and slider 0.25 shows 1.500.
            // Both pairs fit timeScale = 1 + 2 × value.
            var slider = (Slider)f("_timeScaleSlider");
            Assert.Equal(0.5f, slider.value);
            slider.value = 0.25f;
            Assert.Equal("1.500", ((Text)f("_timeScaleText")).text);

            // Starting from 5 points, the expected 1105 means the first button adds 100 and the
            // second adds 1000.
            click("_pointButton"); click("_point1000AddButton");
            Assert.Equal(1105, PlayerPrefsManager.Point);
            Assert.Equal("1105", ((Text)f("_point")).text);

            // The scenario flag turns off, the force-unlock flag turns on, and advancing the day
            // leaves `Day` at 90.
            click("_scenarioToggleButton"); click("_unlockButton"); click("_advanceDayButton");
            Assert.Equal(new object[] { "OFF", false, "ON", true, 90 },
                new object[] { ((Text)f("_scenarioToggle")).text, PlayerPrefsManager.IsScenario, ((Text)f("_unlockText")).text, PlayerPrefsManager.IsForceUnlock, PlayerPrefsManager.Day });

            Assert.Contains("Bomb", ((Text)f("_trapDataText")).text);
            click("_confirmTrapDataButton");
            Assert.True(((GameObject)f("_trapDataGroup")).activeSelf);
            click("_trapDataBackButton");
            Assert.False(((GameObject)f("_trapDataGroup")).activeSelf);

            // Up, up, down moves the scenario step from its start to 1, and `_scenarioButton` then
            // plays that step's story scene.
            click("_scenarioUpButton"); click("_scenarioUpButton"); click("_scenarioDownButton");
            click("_scenarioButton");
            Assert.Equal(1, PlayerPrefsManager.ScenarioStep);
            Assert.True(Engine.RunUntil(() => scenarioIns == 1, 2));

            // Reset clears saved prefs such as `Point`. `TimeScale` still ends at the slider's 1.5
            // after back, and the debug scene unloads, which nulls the captured controller.
            click("_resetButton");
            Assert.False(PlayerPrefs.HasKey("Point"));
            click("_backButton");
            Engine.Run(0.1f);
            Assert.Equal(1.5f, PlayerPrefsManager.TimeScale);
            Assert.False(Scenes.IsLoaded(SceneName.Debug));
            Assert.True(debug == null);
        }

        [Fact]
        public void FaderFadesEveryGraphicInAndOutBlockingInput()
        {
            var es = SingletonMonoBehaviour<CommonController>.Instance.GetEventSystem();
            // The graphics sit at two depths, one directly under the root and one under `Group`,
            // so the fade is shown to reach nested children.
            var root = Scenes.Node("Root", null, null, typeof(Fader));
            var image = Scenes.UiNode<Image>("Image", root.transform);
            var sprite = Scenes.UiNode<SpriteRenderer>("Sprite", Scenes.Node("Group", root.transform).transform);
            var fader = root.GetComponent<Fader>();
            int ins = 0, outs = 0;
            fader.OnDidInAsObservable().Subscribe(_ => ins++);
            fader.OnDidOutAsObservable().Subscribe(_ => outs++);

            fader.In();
            // `In` sets every alpha to 0 right away, before any frame runs.
            Assert.Equal(new[] { 0f, 0f }, new[] { image.color.a, sprite.color.a });
            Engine.Run(0.15f);
            // Input is blocked mid-fade and re-enabled only once the `In` or `Out` event fires.
            Assert.False(es.enabled);
            Assert.InRange(image.color.a, 0.1f, 0.99f);
            Assert.True(Engine.RunUntil(() => ins == 1, 1));
            Assert.True(es.enabled);
            Assert.Equal(new[] { 1f, 1f }, new[] { image.color.a, sprite.color.a });

            fader.Out();
            Assert.False(es.enabled);
            Assert.True(Engine.RunUntil(() => outs == 1, 1));
            Assert.True(es.enabled);
            Assert.Equal(new[] { 0f, 0f }, new[] { image.color.a, sprite.color.a });
            Assert.Equal(1, ins);
        }

        [Fact]
        public void TopInSliderSlidesThePanelDownAndBackUpBlockingInput()
        {
            var es = SingletonMonoBehaviour<CommonController>.Instance.GetEventSystem();
            var root = Scenes.Node("Root", null, null, typeof(TopInSlider));
            var panel = Scenes.UiNode<Image>("Panel", root.transform).rectTransform;
            // The panel height of 200 is the distance the slider moves the panel.
            panel.sizeDelta = new Vector2(300, 200);
            Set(root.GetComponent<TopInSlider>(), "_target", panel);
            var slider = root.GetComponent<TopInSlider>();
            int ins = 0, outs = 0;
            slider.OnDidInAsObservable().Subscribe(_ => ins++);
            slider.OnDidOutAsObservable().Subscribe(_ => outs++);

            slider.In();
            // `In` first places the panel one height up (y = 200) and then slides it to 0. `Out`
            // returns it to 200.
            Assert.Equal(200f, panel.anchoredPosition.y);
            Engine.Run(0.1f);
            Assert.False(es.enabled);
            Assert.True(Engine.RunUntil(() => ins == 1, 1));
            Assert.True(es.enabled);
            Assert.Equal(0f, panel.anchoredPosition.y);

            slider.Out();
            Assert.False(es.enabled);
            Assert.True(Engine.RunUntil(() => outs == 1, 1));
            Assert.True(es.enabled);
            Assert.Equal(200f, panel.anchoredPosition.y);
        }
    }
}
