/*
 * Registers and builds the Main scene for tests, along with the Result and Scenario scenes it
 * leads to, then drives a day: opening Main, pressing play, placing traps, reading the scenario
 * and leaving the result screen. RegisterMain must run first. Each time the Main builder runs, it
 * adds the scene name to Loaded and fills the static Main with handles to the parts it made.
 * StartMain and PressPlay then read those handles. The helpers that wait step the engine with
 * Engine.Run and RunUntil, each under a time limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.Doll;
using GARRINO.Trap;
using GARRINO.UI;
using GARRINO.UI.Main;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GARRINO.Tests
{
    /// <summary>The Main scene (one root, as the code requires) and the Result and Scenario scenes it opens.</summary>
    internal static partial class Scenes
    {
        /// <summary>
        /// Holds the parts that BuildMain creates, so tests can read texts and press buttons
        /// without searching the hierarchy.
        /// </summary>
        internal sealed class MainScene
        {
            public GameObject Root;
            public Fader Fader;
            public DayPresenter Day;
            public RectTransform Banner;
            public Text DayNumber, RemainDay, Point, Money, Amount;
            public Slider DamageSlider;
            public Image NewIcon, StopImage, HomeImage;
            public List<Image> DamageDigits;
            public Button Play, Clear, Home;
            public DollCore Doll;
            public Wallet Wallet;
            public GARRINO.Core.Amount AmountCore;
        }

        /// <summary>
        /// Stays null until the Main builder runs. RegisterMain resets it, and StartMain waits for
        /// it to be set.
        /// </summary>
        internal static MainScene Main;
        /// <summary>Scene names in the order the game loaded them.</summary>
        internal static readonly List<string> Loaded = new List<string>();
        /// <summary>
        /// Ten sprites named digit_0 to digit_9, indexed by digit and shared by every row that
        /// DigitRow builds.
        /// </summary>
        internal static readonly Sprite[] Digits = Enumerable.Range(0, 10).Select(i => NamedSprite("digit_" + i)).ToArray();

        /// <summary>
        /// Adds T to the component's own GameObject and returns it, so a component can stand in for
        /// its object.
        /// </summary>
        static T Add<T>(Component c) where T : Component { return c.gameObject.AddComponent<T>(); }

        /// <summary>Digit images under a counter, left to right.</summary>
        static List<Image> DigitRow(Transform parent, int count)
        {
            return Enumerable.Range(0, count).Select(i =>
            {
                var img = UiNode<Image>("Digit" + i, parent);
                // Slots sit 30 units apart, so a row of five lies at x 0, 30, 60, 90 and 120 in
                // index order.
                img.transform.localPosition = new Vector3(i * 30, 0, 0);
                Field(img.gameObject.AddComponent<NumberPresenter>(), "_sprites", Digits);
                return img;
            }).ToList();
        }

        /// <summary>Loads the bundled master data, registers Main (onBuilt sees its root), Result (with the pop-up prefab), Scenario and the doll prefab.</summary>
        internal static void RegisterMain(float maxTimeWithoutDamage = 3f, float timeScale = 1f, Action<GameObject> onBuilt = null)
        {
            // Clearing Loaded and Main first stops a previous test's scene history and handles
            // from leaking into this one.
            Loaded.Clear();
            Main = null;
            LoadMasterData();
            // The doll prefab is a bare object with one child named Breast.
            var doll = new GameObject("DollBody");
            new GameObject("Breast").transform.SetParent(doll.transform);
            Engine.RegisterAsset("Prefabs/Doll", doll);
            // The builder closes over the two timing values, so every load of Main uses the values
            // given to this call.
            Engine.RegisterScene(SceneName.Main, () => { Loaded.Add(SceneName.Main); BuildMain(maxTimeWithoutDamage, timeScale); onBuilt?.Invoke(Main.Root); });
            ResultScene(_ => Loaded.Add(SceneName.Result));
            RegisterStoryScene(_ => Loaded.Add(SceneName.Scenario));
        }

        static void BuildMain(float maxTimeWithoutDamage, float timeScale)
        {
            // Main is assigned before any part exists, and Root right after, so the static handle
            // is already in place while the rest is built.
            var m = Main = new MainScene();
            var root = m.Root = new GameObject("Main", typeof(RectTransform));
            root.tag = Tag.Core.MainController;
            m.Fader = root.AddComponent<Fader>();
            root.AddComponent<MainController>();
            // Start order: the timer sets the game speed before the play button keeps it for resuming;
            // the counters ask for the wallet's, amount's and doll's streams before those publish.
            var timer = Node("GameTimeManager", root.transform, Tag.Core.GameTimeManager).AddComponent<GameTimeManager>();
            // The timer gets a fresh property plus the caller's limits. With the defaults,
            // _maxTimeWithoutDamage is 3 and _timeScale is 1.
            Field(timer, "_timeWithoutDamage", new FloatReactiveProperty());
            Field(timer, "_maxTimeWithoutDamage", maxTimeWithoutDamage);
            Field(timer, "_timeScale", timeScale);
            var canvas = UiNode<CanvasScaler>("Canvas", root.transform, Tag.UI.Main.Root);
            canvas.referenceResolution = new Vector2(1080, 1920);
            var ui = canvas.transform;

            m.Day = UiNode<DayPresenter>("DayBanner", ui, Tag.UI.Main.Day);
            m.Banner = UiNode<RectTransform>("Banner", m.Day.transform);
            m.DayNumber = UiNode<Text>("Number", m.Banner);
            Field(m.Day, "_root", m.Banner); Field(m.Day, "_number", m.DayNumber); Field(m.Day, "_suffix", UiNode<Text>("Suffix", m.Banner));
            Field(m.Day, "_duration", 0.5f); Field(m.Day, "_stayInterval", 1f);

            m.RemainDay = UiNode<Text>("RemainDay", ui, Tag.UI.Main.RemainDay);
            Field(Add<RemainDayPresenter>(m.RemainDay), "_dayText", m.RemainDay);
            m.Point = UiNode<Text>("Point", ui, Tag.UI.Main.Point);
            Field(Add<PointPresenter>(m.Point), "_pointText", m.Point);

            MissionWindow(ui);

            m.DamageSlider = UiNode<Slider>("DamageSlider", ui);
            m.DamageSlider.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 40);
            Add<DamageSliderPresenter>(m.DamageSlider);
            m.NewIcon = UiNode<Image>("NewIcon", m.DamageSlider.transform, Tag.UI.Main.NewIcon);
            m.NewIcon.rectTransform.sizeDelta = new Vector2(40, 40);
            Add<NewIconPresenter>(m.NewIcon);

            var damage = UiNode<ImageNumberAnimator>("DamageNumber", ui);
            // Five digit slots go under the damage counter.
            m.DamageDigits = DigitRow(damage.transform, 5);
            Add<DamageImageNumberPresenter>(damage);

            m.Money = UiNode<Text>("Money", ui, Tag.UI.Main.MoneyText);
            Field(Add<WalletPresenter>(m.Money), "_text", m.Money);
            m.Amount = UiNode<Text>("Amount", ui, Tag.UI.Main.AmountText);
            Add<AmountPresenter>(m.Amount);

            m.Clear = UiNode<Button>("ClearButton", ui, Tag.UI.Main.ClearButton);
            Add<Image>(m.Clear);
            var clear = Add<ClearPresenter>(m.Clear);
            Field(clear, "_onSprite", NamedSprite("clear_on")); Field(clear, "_offSprite", NamedSprite("clear_off"));

            m.Play = UiNode<Button>("PlayButton", ui, Tag.UI.Main.PlayButton);
            Add<Image>(m.Play).material = new Material((Shader)null);
            Add<WhiteOutPlayButton>(m.Play);
            var play = Add<PlayPresenter>(m.Play);
            Field(play, "_fg", UiNode<Image>("Fg", m.Play.transform)); Field(play, "_triangleSprite", NamedSprite("triangle")); Field(play, "_rodSprite", NamedSprite("rod"));

            m.StopImage = Add<Image>(UiNode<Button>("StopButton", ui));
            Add<StopButton>(m.StopImage);

            m.Home = UiNode<Button>("HomeButton", ui);
            m.HomeImage = Add<Image>(m.Home);
            Add<WhiteOutButton>(m.Home);
            var home = Add<HomePresenter>(m.Home);
            // The home presenter is given the scene root's Fader, the same Fader that StartMain
            // waits on.
            Field(home, "_button", m.Home); Field(home, "_img", m.HomeImage); Field(home, "_fader", m.Fader);
            Field(home, "_onSprite", NamedSprite("home_on")); Field(home, "_offSprite", NamedSprite("home_off"));

            Node("DollAppearance", root.transform, Tag.Doll.AppearanceAnimator, typeof(SpriteRenderer), typeof(Animator), typeof(DollAppearanceAnimator));
            m.Doll = Node("Doll", root.transform, Tag.Doll.Core, typeof(DollCore), typeof(DollBloodManager), typeof(DollBurnManager)).GetComponent<DollCore>();

            m.Wallet = Node("Wallet", root.transform, Tag.Core.Wallet).AddComponent<Wallet>();
            m.AmountCore = Node("Amount", root.transform, Tag.Core.Amount).AddComponent<GARRINO.Core.Amount>();
        }

        /// <summary>Opens Main as the title's play button does and runs until its fade-in is over.</summary>
        internal static void StartMain()
        {
            SceneController.OnLoadAsyncAdditiveObservable(SceneName.Main).Subscribe(scene =>
            {
                var root = scene.GetRootGameObjects().Single();
                root.GetComponent<MainController>().Initialize();
                root.GetComponent<IObservableTransit>().In();
            });
            var done = false;
            // The first wait, at most 2 seconds, lasts until the builder has run. The Fader to
            // watch exists only after that.
            Engine.RunUntil(() => Main != null && Main.Fader != null, 2f);
            // The end of the fade-in is caught by subscribing to the Fader. A second wait of at
            // most 3 seconds then runs until it fires.
            Main.Fader.OnDidInAsObservable().Subscribe(_ => done = true);
            Engine.RunUntil(() => done, 3f);
        }

        /// <summary>Runs until the play button takes clicks (3.5 s after it starts), then presses it.</summary>
        internal static void PressPlay()
        {
            // Running 3.6 seconds passes the 3.5-second lock by 0.1 s. One more frame runs after
            // the click.
            Engine.Run(3.6f);
            Main.Play.onClick.Invoke();
            Engine.Step();
        }

        /// <summary>A placed trap as the installer leaves it: tagged Trap/Core, initialized from the masters.</summary>
        internal static TrapCore PlaceTrap(TrapType type)
        {
            TrapCore core = null;
            Engine.Build(() =>
            {
                var go = new GameObject(type + "Trap") { tag = Tag.Trap.Core };
                core = go.AddComponent<TrapCore>();
                Field(core, "_type", type);
            });
            // Initialize is called after Engine.Build returns, when the trap type is already set
            // on the core.
            core.Initialize();
            return core;
        }

        internal static bool IsLoaded(string scene) { return SceneManager.GetSceneByName(scene).isLoaded; }

        internal static AudioSource Source(string name) { return AudioManager.Instance.transform.Find(name).GetComponent<AudioSource>(); }

        /// <summary>Name of the clip that AudioManager's source last played ("SeSource" for most effects).</summary>
        internal static string LastSE(string source = "SeSource") { var clip = Source(source).lastPlayedClip; return clip == null ? null : clip.name; }

        /// <summary>Taps skip and next, as a reader does, until the Scenario scene is gone.</summary>
        internal static bool ReadScenario()
        {
            // Waits up to 3 seconds for the scene to appear before tapping.
            Engine.RunUntil(() => IsLoaded(SceneName.Scenario), 3f);
            // Runs at most 100 rounds. Each round taps skip and then next, with 0.35 s after each
            // tap, so the loop can spend up to 70 seconds of game time before it stops.
            for (var i = 0; i < 100 && IsLoaded(SceneName.Scenario); i++)
            {
                // The root and controller are fetched again each round, after the loop condition
                // has checked that the scene is still loaded.
                var root = SceneManager.GetSceneByName(SceneName.Scenario).GetRootGameObjects().Single();
                var c = root.GetComponent<ScenarioController>();
                ((Button)Read(c, "_skipButton")).onClick.Invoke();
                Engine.Run(0.35f);
                ((Button)Read(c, "_scenarioButton")).onClick.Invoke();
                Engine.Run(0.35f);
            }
            // Returns true only if the scene was unloaded within those rounds.
            return !IsLoaded(SceneName.Scenario);
        }

        /// <summary>Presses Next on the result screen and runs until Result is unloaded.</summary>
        internal static bool LeaveResult()
        {
            // Waits up to 5 seconds for both the scene and its next button, then runs one more
            // second before pressing.
            Engine.RunUntil(() => IsLoaded(SceneName.Result) && GameObject.FindGameObjectWithTag(Tag.UI.Result.NextButton) != null, 5f);
            Engine.Run(1f);
            GameObject.FindGameObjectWithTag(Tag.UI.Result.NextButton).GetComponent<Button>().onClick.Invoke();
            // Waits up to 3 seconds for Result to unload and returns RunUntil's result.
            return Engine.RunUntil(() => !IsLoaded(SceneName.Result), 3f);
        }

    }
}
