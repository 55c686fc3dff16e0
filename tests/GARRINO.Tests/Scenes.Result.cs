/*
 * Builds the Result scene and its digit counters for tests, opens it with given day figures, and
 * reads the counters back. RCounter gives each of its five digit slots sprites named "0" to "9",
 * so ResultCounter can rebuild the shown number as text from sprite names. SeedRoll fixes Random
 * so that one chosen Range(0, 100) roll passes a test's check.
 */
using System;
using System.Linq;
using System.Reflection;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.UI.Main;
using GARRINO.UI.Result;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace GARRINO.Tests
{
    internal static partial class Scenes
    {
        /// <summary>A digit-image counter: NumberPresenter slots left to right, sprite i named "i".</summary>
        static GameObject RCounter(string tag, Transform parent, params Type[] types)
        {
            // The object is both named after its tag and tagged with it.
            var go = UiNode(tag, parent, tag, types);
            var digits = Enumerable.Range(0, 10).Select(i => NamedSprite(i.ToString())).ToArray();
            for (int i = 0; i < 5; i++)
            {
                var d = UiNode("Digit" + i, go.transform, null, typeof(Image), typeof(NumberPresenter));
                // Slots are 40 units apart, left to right. ResultCounter sorts by this x value,
                // not by child order.
                d.transform.localPosition = new Vector3(i * 40, 0, 0);
                Field(d.GetComponent<NumberPresenter>(), "_sprites", digits);
            }
            return go;
        }

        /// <summary>What a counter shows: its visible digits, left to right.</summary>
        internal static string ResultCounter(string tag)
        {
            // Slots with zero alpha are dropped, so hidden digits vanish from the text. For
            // example, five slots showing 0, 0, 1, 2, 3 with the first two transparent read "123".
            // With no visible slot, the result is an empty string.
            return string.Concat(GameObject.FindGameObjectWithTag(tag).GetComponentsInChildren<NumberPresenter>()
                .OrderBy(p => p.transform.localPosition.x).Select(p => p.GetComponent<Image>())
                .Where(i => i.color.a > 0).Select(i => i.sprite.name));
        }

        /// <summary>The Result scene (one root: ResultController and its Fader) and the Prefabs/PopUp prefab; onBuilt sees the root.</summary>
        internal static void ResultScene(Action<GameObject> onBuilt = null)
        {
            Engine.RegisterScene(SceneName.Result, () =>
            {
                // This is the scene's only root object, which ShowResult relies on through Single.
                var t = UiNode("Root", null, Tag.Result.Root, typeof(ResultController), typeof(Fader)).transform;
                UiNode("Day", t, Tag.UI.Result.Day, typeof(Text));
                UiNode("Damage", t, Tag.UI.Result.Damage, typeof(Text));
                // Each button is named and tagged with the same tag, so PopUpButton and
                // LeaveResult find it by that tag.
                foreach (var tag in new[] { Tag.UI.Result.NextButton, Tag.UI.Result.MissionButton, Tag.UI.Result.UpgradeButton, Tag.UI.Result.TwitterButton })
                    UiNode(tag, t, tag, typeof(Image), typeof(Button));
                UiNode("MissionNew", t, Tag.UI.Result.MissionNewIcon, typeof(Image));
                UiNode("UpgradeNew", t, Tag.UI.Result.UpgradeNewIcon, typeof(Image));
                UiNode("PopUps", t, Tag.UI.Result.Root, typeof(PopUpPresenterManager));
                RCounter(Tag.UI.Result.DamagePoint, t, typeof(PointMover), typeof(ImageNumberAnimator));
                RCounter(Tag.UI.Result.MissionPoint, t, typeof(PointMover), typeof(ImageNumberAnimator));
                RCounter(Tag.UI.Result.TotalPoint, t, typeof(ImageNumberAnimator));
                var movie = UiNode("Movie", t, Tag.UI.Result.MovieButton, typeof(Image), typeof(Button), typeof(PresentButtonAnimator));
                Field(movie.GetComponent<PresentButtonAnimator>(), "_effect", UiNode("Effect", movie.transform, null, typeof(Image)).GetComponent<Image>());
                onBuilt?.Invoke(t.gameObject);
            });

            // The pop-up prefab is registered outside the builder, so it is in place before the
            // scene loads.
            RegisterTutorialPopUpPrefab();
        }

        /// <summary>Opens the result screen as MainController does at the end of a day.</summary>
        internal static void ShowResult(int day, int damage, int missionBonus)
        {
            SceneController.OnLoadAsyncAdditiveObservable(SceneName.Result).Subscribe(s =>
                s.GetRootGameObjects().Single().GetComponent<ResultController>().Initialize(new ResultInfo(day, damage, missionBonus)));
        }

        /// <summary>Seeds Random so that its n-th Range(0, 100) roll (from 0) passes the check.</summary>
        internal static void SeedRoll(int n, Func<int, bool> ok)
        {
            // Tries seeds 0, 1, 2 and onward, with no upper bound.
            for (int s = 0; ; s++)
            {
                UnityEngine.Random.InitState(s);
                // Draws and discards the first n rolls. For n = 2, rolls 0 and 1 are skipped and
                // roll 2 is checked.
                for (int i = 0; i < n; i++) UnityEngine.Random.Range(0, 100);
                // Reseeding with the winning seed replays the same sequence. The code under test
                // then gets that roll as its n-th draw, provided nothing else draws from Random
                // first.
                if (ok(UnityEngine.Random.Range(0, 100))) { UnityEngine.Random.InitState(s); return; }
            }
        }

        internal static Button PopUpButton(string tag) { return GameObject.FindGameObjectWithTag(tag).GetComponent<Button>(); }
    }
}
