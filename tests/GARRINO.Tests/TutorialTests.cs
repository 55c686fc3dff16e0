using System.Linq;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.Trap;
using GARRINO.UI.Common;
using GARRINO.UI.Main;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GARRINO.Tests
{
    public class TutorialTests : UnityTest
    {
        static RectTransform MainNode(string name, string tag, Vector3 position, Vector2 size)
        {
            var r = Scenes.UiNode<RectTransform>(name, null, tag);
            r.position = position;
            r.sizeDelta = size;
            return r;
        }

        [Fact]
        public void FirstAttackSelectsTheBombWaitsForTwoBombsThenStartsPlay()
        {
            Scenes.LoadMasterData();
            var t = Scenes.RegisterTutorialScene();
            // What the chapter points at in Main: two trap buttons, their manager, the play button.
            PlayPresenter play = null;
            TrapButtonPresenterManager traps = null;
            Engine.Build(() =>
            {
                new GameObject("MainController") { tag = Tag.Core.MainController }.AddComponent<MainController>();
                MainNode("Spike", Tag.UI.Main.TrapButton.Button, new Vector3(100, -500, 0), new Vector2(100, 100));
                MainNode("Bomb", Tag.UI.Main.TrapButton.Button, new Vector3(-50, -500, 0), new Vector2(100, 100));
                traps = MainNode("TrapButtons", Tag.UI.Main.TrapButton.Root, Vector3.zero, Vector2.zero).gameObject.AddComponent<TrapButtonPresenterManager>();
                traps.enabled = false;   // its button building is another job's; the chapter uses ForcePrepare only
                var button = MainNode("PlayButton", Tag.UI.Main.PlayButton, new Vector3(200, -600, 0), new Vector2(120, 80));
                button.gameObject.AddComponent<Image>();
                button.gameObject.AddComponent<Button>();
                play = button.gameObject.AddComponent<PlayPresenter>();
                Set(play, "_fg", Scenes.UiNode<Image>("Fg", button));
            });
            var prepared = TrapType.None;
            traps.OnPrepareTrapObservable().Subscribe(x => prepared = x);
            var playing = false;
            play.OnPlayObservable().Subscribe(_ => playing = true);

            Scenes.StartTutorial(TutorialStep.FirstAttack);
            Assert.True(Engine.RunUntil(() => t.Message != null, 1));
            Assert.StartsWith("処刑施設へようこそ。", t.Message);
            t.Dismiss();
            Assert.Equal(0.4f, t.BlackVeil.color.a, 3);

            // The arrow points at the leftmost trap button; a tap there selects the bomb.
            Assert.True(TutorialScene.Shown(t.Arrow) && t.Sphere.gameObject.activeSelf);
            Assert.Equal(new Vector3(-50, -500, 0), t.Sphere.transform.position);
            Assert.Equal(new Vector3(-50, -355, 0), TutorialScene.At(t.Arrow));
            Assert.False(t.Veil.targetGraphic.raycastTarget);
            TutorialScene.Tap(t.Sphere);
            Assert.Equal(TrapType.Bomb, prepared);
            Assert.Equal(TrapType.Bomb, Get(traps, "_currentTrapType"));
            Assert.Equal("se_bukiselect", Scenes.LastSE());
            Assert.False(TutorialScene.Shown(t.Arrow) || t.Sphere.gameObject.activeSelf);

            // "Place two bombs": the finger shows where, taps reach the room, and the installer reports each bomb.
            Assert.Contains("爆弾を２つ置いてみましょう。", t.Message);
            t.Dismiss();
            Assert.True(TutorialScene.Shown(t.Finger));
            Assert.Equal(-170f, TutorialScene.At(t.Finger).y);
            Assert.False(t.Sphere.GetComponent<Collider>().enabled || t.BlackVeil.GetComponent<Collider>().enabled);
            var presenter = GameObject.FindGameObjectWithTag(Tag.Tutorial.Root).GetComponent<TutorialPresenter>();
            presenter.Install1Trap();
            Engine.Step();
            Assert.Equal(-320f, TutorialScene.At(t.Finger).y);
            Assert.Null(t.Message);
            presenter.Install2Trap();
            Engine.Step();
            Assert.False(TutorialScene.Shown(t.Finger));
            Assert.True(t.Sphere.GetComponent<Collider>().enabled && t.BlackVeil.GetComponent<Collider>().enabled);

            // Then the play button: a tap on it starts the day and the Tutorial scene unloads.
            Assert.StartsWith("準備が整いました。", t.Message);
            t.Dismiss();
            Assert.Equal(new Vector3(260, -600, 0), t.Sphere.transform.position);
            Assert.False(playing);
            TutorialScene.Tap(t.Sphere);
            Assert.True(playing);
            Assert.Equal("se_play", Scenes.LastSE());
            Assert.True(Engine.RunUntil(() => !Scenes.TutorialLoaded, 1));
        }

        [Fact]
        public void SecondAttackPointsAtMoneyAndSlotsClearsTheTrapsAndSavesTheTutorialDone()
        {
            Scenes.LoadMasterData();
            var t = Scenes.RegisterTutorialScene();
            ClearPresenter clear = null;
            Engine.Build(() =>
            {
                new GameObject("MainController") { tag = Tag.Core.MainController }.AddComponent<MainController>();
                MainNode("MoneyText", Tag.UI.Main.MoneyText, new Vector3(-300, -600, 0), new Vector2(100, 40));
                MainNode("AmountText", Tag.UI.Main.AmountText, new Vector3(-150, -600, 0), new Vector2(100, 40));
                var button = MainNode("ClearButton", Tag.UI.Main.ClearButton, new Vector3(300, 600, 0), new Vector2(80, 80));
                button.gameObject.AddComponent<Image>();
                button.gameObject.AddComponent<Button>();
                clear = button.gameObject.AddComponent<ClearPresenter>();
            });
            var cleared = 0;
            clear.OnClearObservable().Subscribe(_ => cleared++);   // as Wallet and Amount listen

            Scenes.StartTutorial(TutorialStep.SecondAttack);
            Assert.True(Engine.RunUntil(() => t.Message != null, 1));
            // The money text, then the slot text: the arrow points 100 above each; a tap anywhere goes on.
            foreach (var x in new[] { -300f, -150f })
            {
                t.Dismiss();
                Assert.Equal(new Vector3(x, -500, 0), TutorialScene.At(t.Arrow));
                t.Veil.onClick.Invoke();
                Engine.Step();
            }
            Assert.StartsWith("配置した武器は", t.Message);
            t.Dismiss();
            // The garbage box: a tap on it clears every trap.
            Assert.StartsWith("ゴミ箱をタップすると", t.Message);
            t.Dismiss();
            Assert.Equal(new Vector3(340, 560, 0), t.Sphere.transform.position);
            TutorialScene.Tap(t.Sphere);
            Assert.Equal(1, cleared);
            Assert.Equal("se_dustbox", Scenes.LastSE());
            Assert.True(Engine.RunUntil(() => t.Message != null, 1.5f));
            Assert.StartsWith("配置を工夫しながら", t.Message);
            t.Dismiss();
            Assert.Contains("Good Luck!!!", t.Message);
            Assert.False(PlayerPrefsManager.DoneTutorial);
            t.Dismiss();
            Assert.True(PlayerPrefsManager.DoneTutorial);
            Assert.True(Engine.RunUntil(() => !Scenes.TutorialLoaded, 1));
        }

        /// <summary>Places a button of a loaded screen: its position and size, as the layout would.</summary>
        static void Place(string tag, Vector3 position, Vector2 size)
        {
            var r = (RectTransform)GameObject.FindGameObjectWithTag(tag).transform;
            r.position = position;
            r.sizeDelta = size;
        }

        /// <summary>The first result screen (before the tutorial is done), with the Upgrade and Tutorial scenes ready.</summary>
        static TutorialScene FirstResultScreen(int damage, int missionBonus)
        {
            Scenes.LoadMasterData();
            Scenes.ResultScene();
            Scenes.LevelUpScene();
            var t = Scenes.RegisterTutorialScene();
            Scenes.ShowResult(1, damage, missionBonus);
            Assert.True(Engine.RunUntil(() => t.Message != null, 2));
            Place(Tag.UI.Result.UpgradeButton, new Vector3(100, -400, 0), new Vector2(200, 80));
            return t;
        }

        [Fact]
        public void FirstResultGivesHundredPointsAndTheTapOnUpgradeOpensTheUpgradeScreen()
        {
            var t = FirstResultScreen(95, 0);
            Assert.StartsWith("マゾォにダメージを与えると", t.Message);
            Assert.True(PlayerPrefsManager.DoneResultTutorial);
            Engine.Run(3);   // the player reads while the counters roll
            Assert.Equal("10", Scenes.ResultCounter(Tag.UI.Result.TotalPoint));
            t.Dismiss();
            Assert.Equal(110, PlayerPrefsManager.Point);
            Engine.Run(2);
            Assert.Equal("110", Scenes.ResultCounter(Tag.UI.Result.TotalPoint));

            // The sphere covers the Upgrade button's centre, the arrow points down at it; a tap there opens the upgrade screen.
            Assert.Equal(new Vector3(200, -440, 0), t.Sphere.transform.position);
            Assert.Equal(new Vector3(200, -295, 0), TutorialScene.At(t.Arrow));
            Assert.False(t.Veil.targetGraphic.raycastTarget);
            Assert.False(Scenes.IsLoaded(SceneName.LevelUp));
            TutorialScene.Tap(t.Sphere);
            Assert.Equal("se_button", Scenes.LastSE());
            Assert.True(Engine.RunUntil(() => Scenes.IsLoaded(SceneName.LevelUp), 1));
            // The upgrade screen then starts the next chapter in a fresh Tutorial scene.
            Assert.True(Engine.RunUntil(() => t.Message != null && t.Message.StartsWith("置ける武器の"), 2));
        }

        [Fact]
        public void FirstResultMessageLeavesAnUnlockPopUpShownBesideItAsItWas()
        {
            PlayerPrefsManager.MaxDamage = 450;
            FirstResultScreen(450, 0);
            Assert.True(Engine.RunUntil(() => Scenes.PopUpTexts().Any(m => m.StartsWith("マゾォにダメージを与えると")), 2));
            Assert.Contains("Sawが開放されました！", Scenes.PopUpTexts());
            Assert.Single(GameObject.FindGameObjectsWithTag(Tag.UI.Tutorial.YesButton));
        }

        [Fact]
        public void FirstPowerUpUpgradesMoneyAndAmountGoesBackAndTheNextTapLeavesTheResult()
        {
            var t = FirstResultScreen(95, 0);   // a weak first day: 10, and the gift of 100 pays for both upgrades (50 + 50)
            Place(Tag.UI.Result.NextButton, new Vector3(-300, -500, 0), new Vector2(200, 80));
            t.Dismiss();
            TutorialScene.Tap(t.Sphere);
            Assert.True(Engine.RunUntil(() => t.Message != null && t.Message.StartsWith("置ける武器の"), 3));
            Place(Tag.UI.LevelUp.MoneyButton, new Vector3(-150, 300, 0), new Vector2(300, 120));
            Place(Tag.UI.LevelUp.AmountButton, new Vector3(150, 300, 0), new Vector2(300, 120));
            Place(Tag.UI.LevelUp.BackButton, new Vector3(-350, 600, 0), new Vector2(100, 60));
            t.Dismiss();

            // The cube covers each button in turn (rect.y / 2 below its centre pivot); each tap upgrades it.
            Assert.Equal(new Vector3(-150, 270, 0), t.Cube.transform.position);
            Assert.Equal(new Vector3(300, 120, 1), t.Cube.transform.localScale);
            TutorialScene.Tap(t.Cube);
            Assert.Equal(2, PlayerPrefsManager.MoneyLevel);
            Assert.Equal(60, PlayerPrefsManager.Point);
            Assert.Equal("se_powerup", Scenes.LastSE());
            Assert.Equal(new Vector3(150, 270, 0), t.Cube.transform.position);
            TutorialScene.Tap(t.Cube);
            Assert.Equal(2, PlayerPrefsManager.AmountLevel);
            Assert.Equal(new[] { "Lv.2", "Lv.2" }, new[] { Tag.UI.LevelUp.MoneyButton, Tag.UI.LevelUp.AmountButton }
                .Select(x => GameObject.FindGameObjectWithTag(x).transform.Find("Level").GetComponent<Text>().text));

            // Back: the sphere on the back button, the arrow 100 below pointing up; the tap closes the upgrade screen.
            Assert.False(t.Cube.gameObject.activeSelf);
            Assert.Equal(new Vector3(-300, 570, 0), t.Sphere.transform.position);
            Assert.Equal(new Vector3(-300, 470, 0), TutorialScene.At(t.Arrow));
            TutorialScene.Tap(t.Sphere);
            Assert.Equal("se_button2", Scenes.LastSE());
            Assert.True(Engine.RunUntil(() => !Scenes.IsLoaded(SceneName.LevelUp), 2));
            Assert.Equal(10, PlayerPrefsManager.Point);
            Assert.Equal("10", Scenes.ResultCounter(Tag.UI.Result.TotalPoint));

            // Then Next on the result screen: the tap leaves the result and the Tutorial scene unloads.
            Assert.Equal(new Vector3(-200, -540, 0), t.Sphere.transform.position);
            Assert.Equal(new Vector3(-200, -395, 0), TutorialScene.At(t.Arrow));
            Assert.True(Scenes.IsLoaded(SceneName.Result));
            TutorialScene.Tap(t.Sphere);
            Assert.True(Engine.RunUntil(() => !Scenes.IsLoaded(SceneName.Result) && !Scenes.TutorialLoaded, 2));
            Assert.False(PlayerPrefsManager.DoneTutorial);
        }
    }
}
