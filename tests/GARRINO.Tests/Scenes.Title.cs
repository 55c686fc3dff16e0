using System;
using System.Collections.Generic;
using System.Linq;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.Doll;
using GARRINO.UI.LevelUp;
using GARRINO.UI.Main;
using GARRINO.UI.Title;
using Tulip;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace GARRINO.Tests
{
    internal static partial class Scenes
    {
        /// <summary>The title scene and the scenes its menu and debug screen open, as their scene files hold them.</summary>
        internal static class Title
        {
            internal static GameObject Go(Transform parent, string name, string tag = null, params Type[] types) { return Node(name, parent, tag, types); }

            internal static T Ui<T>(Transform parent, string name, string tag = null) where T : Component
            {
                return Go(parent, name, tag, typeof(T)).GetComponent<T>();
            }

            internal static void LoadMasterData()
            {
                SingletonMonoBehaviour<CommonController>.Instance.OnInitObservable(MasterDataMode.Local).Subscribe();
            }

            /// <summary>Title: root with Fader and TitleController, the tagged menu buttons, the sound and privacy buttons.</summary>
            internal static GameObject Build(Sprite on = null, Sprite off = null)
            {
                GameObject root = null;
                Engine.Build(() =>
                {
                    root = Go(null, "Title", null, typeof(Fader), typeof(TitleController));
                    foreach (var tag in new[] { Tag.UI.Title.PlayButton, Tag.UI.Title.LevelUpButton, Tag.UI.Title.MissionButton, Tag.UI.Title.DebugButton })
                        Go(root.transform, tag.Substring(9), tag, typeof(Image), typeof(Button));
                    var sound = Go(root.transform, "SoundButton", Tag.UI.Title.SoundButton, typeof(Image), typeof(Button), typeof(SoundButton));
                    Field(sound.GetComponent<SoundButton>(), "_onSprite", on ?? NamedSprite());
                    Field(sound.GetComponent<SoundButton>(), "_offSprite", off ?? NamedSprite());
                    Go(root.transform, "PrivacyPolicyButton", null, typeof(Image), typeof(Button), typeof(PrivacyPolicyButton));
                });
                return root;
            }

            internal static Button Button(GameObject root, string name) { return root.transform.Find(name).GetComponent<Button>(); }

            /// <summary>Registers a scene whose single root carries a Fader (plus the given components); onBuilt sees the root.</summary>
            static void Register(string scene, Action<GameObject> fill, Action<GameObject> onBuilt, params Type[] types)
            {
                Engine.RegisterScene(scene, () =>
                {
                    var root = Go(null, scene, null, new[] { typeof(Fader) }.Concat(types).ToArray());
                    Ui<Image>(root.transform, "Background");
                    fill?.Invoke(root);
                    onBuilt?.Invoke(root);
                });
            }

            /// <summary>Main: what MainController.Initialize looks up by tag (presenters, doll, game timer, day banner).</summary>
            internal static void RegisterMain(Action<GameObject> onBuilt)
            {
                Register(SceneName.Main, root =>
                {
                    var t = root.transform;
                    Field(Go(t, "RemainDay", Tag.UI.Main.RemainDay, typeof(RemainDayPresenter)).GetComponent<RemainDayPresenter>(), "_dayText", Ui<Text>(t, "RemainDayText"));
                    Field(Go(t, "Point", Tag.UI.Main.Point, typeof(PointPresenter)).GetComponent<PointPresenter>(), "_pointText", Ui<Text>(t, "PointText"));
                    Go(Ui<Image>(t, "DamageSlider").transform, "NewIcon", Tag.UI.Main.NewIcon, typeof(Image), typeof(NewIconPresenter));
                    Go(t, "Doll", Tag.Doll.Core, typeof(DollDouble));
                    Go(t, "GameTime", Tag.Core.GameTimeManager, typeof(GameTimeDouble));
                    Go(t, "Canvas", Tag.UI.Main.Root, typeof(CanvasScaler));
                    var day = Go(t, "Day", Tag.UI.Main.Day, typeof(DayPresenter)).GetComponent<DayPresenter>();
                    Field(day, "_number", Ui<Text>(t, "DayNumber"));
                    Field(day, "_suffix", Ui<Text>(t, "DaySuffix"));
                    Field(day, "_root", Ui<Image>(t, "DayRoot").rectTransform);
                    Field(day, "_duration", 0.2f);
                    Go(t, "Appearance", Tag.Doll.AppearanceAnimator, typeof(SpriteRenderer), typeof(Animator), typeof(DollAppearanceAnimator));
                }, onBuilt, typeof(MainController));
            }

            /// <summary>LevelUp: back button, point text, Money/Amount buttons and the trap button prefab.</summary>
            internal static void RegisterLevelUp(Action<GameObject> onBuilt)
            {
                var prefab = LevelUpButton(null, "LevelUpButton");
                Engine.RegisterAsset("Prefabs/LevelUpButton", prefab.gameObject);
                Register(SceneName.LevelUp, root =>
                {
                    var t = root.transform;
                    var c = root.GetComponent<LevelUpController>();
                    Ui<Button>(t, "Back", Tag.UI.LevelUp.BackButton);
                    Ui<Text>(t, "Point", Tag.UI.LevelUp.Point);
                    Go(t, "PurchaseGrid", Tag.UI.LevelUp.PurchaseGrid);
                    Field(c, "_moneyButtonPresenter", LevelUpButton(t, "Money"));
                    Field(c, "_amountButtonPresenter", LevelUpButton(t, "Amount"));
                    Field(c, "_buttonPrefab", prefab.gameObject);
                    Field(c, "_weaponRoot", Go(t, "Weapons").transform);
                    Field(c, "canvasRoot", t);
                }, onBuilt, typeof(LevelUpController));
            }

            static LevelUpButtonPresenter LevelUpButton(Transform parent, string name)
            {
                var p = Go(parent, name, null, typeof(LevelUpButtonPresenter)).GetComponent<LevelUpButtonPresenter>();
                Field(p, "_bg", Ui<Image>(p.transform, "Bg"));
                Field(p, "_icon", Ui<Image>(p.transform, "Icon"));
                Field(p, "_spriteMap", Enum.GetValues(typeof(LevelUpButtonType)).Cast<LevelUpButtonType>()
                    .Select(type => new LevelUpButtonTypeSpritePair { type = type, sprite = NamedSprite() }).ToList());
                Ui<Text>(p.transform, "Level"); Ui<Text>(p.transform, "Cost"); Ui<Image>(p.transform, "Key"); Ui<Image>(p.transform, "Disable");
                return p;
            }

            internal static void RegisterMission(Action<GameObject> onBuilt)
            {
                Register(SceneName.Mission, root => Ui<Button>(root.transform, "Back", Tag.UI.Mission.BackButton), onBuilt, typeof(MissionController));
            }

            /// <summary>Scenario as the debug screen needs it: a root with its transit.</summary>
            internal static void RegisterScenario(Action<GameObject> onBuilt) { Register(SceneName.Scenario, null, onBuilt); }

            /// <summary>Debug: DebugController with each serialized Button/Text/Slider/group made as its own child.</summary>
            internal static void RegisterDebug(Action<DebugController> onBuilt)
            {
                Engine.RegisterScene(SceneName.Debug, () =>
                {
                    var c = Go(null, "Debug", null, typeof(DebugController)).GetComponent<DebugController>();
                    foreach (var f in typeof(DebugController).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    {
                        if (f.FieldType == typeof(GameObject)) { var g = Go(c.transform, f.Name); g.SetActive(false); f.SetValue(c, g); }
                        else f.SetValue(c, Go(c.transform, f.Name, null, f.FieldType).GetComponent(f.FieldType));
                    }
                    onBuilt(c);
                });
            }
        }
    }

    /// <summary>The doll as MainController sees it: only its total-damage stream.</summary>
    public class DollDouble : MonoBehaviour, ITotalDamageAsObservable
    {
        public IObservable<int> OnTotalDamageAsObservable() { return new Subject<int>(); }
    }

    /// <summary>The game timer as MainController sees it: play and stop streams that never fire here.</summary>
    public class GameTimeDouble : MonoBehaviour, IObservableGameTime
    {
        public IObservable<Unit> OnGamePlayAsObservable() { return new Subject<Unit>(); }
        public IObservable<Unit> OnGameStopAsObservable() { return new Subject<Unit>(); }
    }
}
