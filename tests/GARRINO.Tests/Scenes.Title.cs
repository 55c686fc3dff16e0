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
                    root = Node("Title", null, null, typeof(Fader), typeof(TitleController));
                    foreach (var tag in new[] { Tag.UI.Title.PlayButton, Tag.UI.Title.LevelUpButton, Tag.UI.Title.MissionButton, Tag.UI.Title.DebugButton })
                        Node(tag.Substring(9), root.transform, tag, typeof(Image), typeof(Button));
                    var sound = Node("SoundButton", root.transform, Tag.UI.Title.SoundButton, typeof(Image), typeof(Button), typeof(SoundButton));
                    Field(sound.GetComponent<SoundButton>(), "_onSprite", on ?? NamedSprite());
                    Field(sound.GetComponent<SoundButton>(), "_offSprite", off ?? NamedSprite());
                    Node("PrivacyPolicyButton", root.transform, null, typeof(Image), typeof(Button), typeof(PrivacyPolicyButton));
                });
                return root;
            }

            internal static Button Button(GameObject root, string name) { return root.transform.Find(name).GetComponent<Button>(); }

            /// <summary>Registers a scene whose single root carries a Fader (plus the given components); onBuilt sees the root.</summary>
            static void Register(string scene, Action<GameObject> fill, Action<GameObject> onBuilt, params Type[] types)
            {
                Engine.RegisterScene(scene, () =>
                {
                    var root = Node(scene, null, null, new[] { typeof(Fader) }.Concat(types).ToArray());
                    UiNode<Image>("Background", root.transform);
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
                    Field(Node("RemainDay", t, Tag.UI.Main.RemainDay, typeof(RemainDayPresenter)).GetComponent<RemainDayPresenter>(), "_dayText", UiNode<Text>("RemainDayText", t));
                    Field(Node("Point", t, Tag.UI.Main.Point, typeof(PointPresenter)).GetComponent<PointPresenter>(), "_pointText", UiNode<Text>("PointText", t));
                    Node("NewIcon", UiNode<Image>("DamageSlider", t).transform, Tag.UI.Main.NewIcon, typeof(Image), typeof(NewIconPresenter));
                    Node("Doll", t, Tag.Doll.Core, typeof(DollDouble));
                    Node("GameTime", t, Tag.Core.GameTimeManager, typeof(GameTimeDouble));
                    Node("Canvas", t, Tag.UI.Main.Root, typeof(CanvasScaler));
                    var day = Node("Day", t, Tag.UI.Main.Day, typeof(DayPresenter)).GetComponent<DayPresenter>();
                    Field(day, "_number", UiNode<Text>("DayNumber", t));
                    Field(day, "_suffix", UiNode<Text>("DaySuffix", t));
                    Field(day, "_root", UiNode<Image>("DayRoot", t).rectTransform);
                    Field(day, "_duration", 0.2f);
                    Node("Appearance", t, Tag.Doll.AppearanceAnimator, typeof(SpriteRenderer), typeof(Animator), typeof(DollAppearanceAnimator));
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
                    UiNode<Button>("Back", t, Tag.UI.LevelUp.BackButton);
                    UiNode<Text>("Point", t, Tag.UI.LevelUp.Point);
                    Node("PurchaseGrid", t, Tag.UI.LevelUp.PurchaseGrid);
                    Field(c, "_moneyButtonPresenter", LevelUpButton(t, "Money"));
                    Field(c, "_amountButtonPresenter", LevelUpButton(t, "Amount"));
                    Field(c, "_buttonPrefab", prefab.gameObject);
                    Field(c, "_weaponRoot", Node("Weapons", t).transform);
                    Field(c, "canvasRoot", t);
                }, onBuilt, typeof(LevelUpController));
            }

            static LevelUpButtonPresenter LevelUpButton(Transform parent, string name)
            {
                var p = Node(name, parent, null, typeof(LevelUpButtonPresenter)).GetComponent<LevelUpButtonPresenter>();
                Field(p, "_bg", UiNode<Image>("Bg", p.transform));
                Field(p, "_icon", UiNode<Image>("Icon", p.transform));
                Field(p, "_spriteMap", Enum.GetValues(typeof(LevelUpButtonType)).Cast<LevelUpButtonType>()
                    .Select(type => new LevelUpButtonTypeSpritePair { type = type, sprite = NamedSprite() }).ToList());
                UiNode<Text>("Level", p.transform); UiNode<Text>("Cost", p.transform); UiNode<Image>("Key", p.transform); UiNode<Image>("Disable", p.transform);
                return p;
            }

            internal static void RegisterMission(Action<GameObject> onBuilt)
            {
                Register(SceneName.Mission, root => UiNode<Button>("Back", root.transform, Tag.UI.Mission.BackButton), onBuilt, typeof(MissionController));
            }

            /// <summary>Scenario as the debug screen needs it: a root with its transit.</summary>
            internal static void RegisterScenario(Action<GameObject> onBuilt) { Register(SceneName.Scenario, null, onBuilt); }

            /// <summary>Debug: DebugController with each serialized Button/Text/Slider/group made as its own child.</summary>
            internal static void RegisterDebug(Action<DebugController> onBuilt)
            {
                Engine.RegisterScene(SceneName.Debug, () =>
                {
                    var c = Node("Debug", null, null, typeof(DebugController)).GetComponent<DebugController>();
                    foreach (var f in typeof(DebugController).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    {
                        if (f.FieldType == typeof(GameObject)) { var g = Node(f.Name, c.transform); g.SetActive(false); f.SetValue(c, g); }
                        else f.SetValue(c, Node(f.Name, c.transform, null, f.FieldType).GetComponent(f.FieldType));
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
