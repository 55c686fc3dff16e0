using System.Linq;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.UI.Common;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GARRINO.Tests
{
    /// <summary>The parts of the Tutorial scene that a chapter test taps or reads.</summary>
    internal sealed class TutorialScene
    {
        public GameObject Root;
        public Transform PopUpRoot;
        public Button Veil;
        public SpriteRenderer BlackVeil;
        public TutorialEventListener Sphere, Cube;
        public TutorialDesignator Arrow, Finger;

        /// <summary>The shown pop-up's message, or null when none is open.</summary>
        public string Message
        {
            get { var d = GameObject.FindGameObjectWithTag(Tag.UI.Tutorial.Description); return d == null ? null : d.GetComponent<Text>().text; }
        }

        /// <summary>Waits for the pop-up's fade-in, taps the veil and waits for the fade-out.</summary>
        public void Dismiss()
        {
            Engine.Run(0.4f);
            Veil.onClick.Invoke();
            Engine.Run(0.4f);
        }

        /// <summary>A pointer-down on a click catcher, as the event system delivers a tap.</summary>
        public static void Tap(TutorialEventListener listener)
        {
            ((IPointerDownHandler)listener).OnPointerDown(new PointerEventData(EventSystem.current));
            Engine.Step();
        }

        public static bool Shown(TutorialDesignator d) { return d.transform.GetChild(0).gameObject.activeSelf; }
        public static Vector3 At(TutorialDesignator d) { return ((RectTransform)d.transform).anchoredPosition3D; }
    }

    internal static partial class Scenes
    {
        /// <summary>The descriptions of every pop-up on screen, made from the "Prefabs/PopUp" prefab.</summary>
        internal static string[] PopUpTexts()
        {
            return GameObject.FindGameObjectsWithTag(Tag.UI.Tutorial.Description).Select(g => g.GetComponent<Text>().text).ToArray();
        }

        /// <summary>The "Prefabs/PopUp" prefab: background, description, yes/no buttons, point icon and text,
        /// each named and tagged as TutorialPopUp and the other pop-ups look them up.</summary>
        internal static void RegisterTutorialPopUpPrefab()
        {
            var root = UiNode("PopUp", null, null);
            var bg = UiNode<Image>("Background", root.transform, Tag.UI.Tutorial.Background);
            UiNode<Text>("Description", bg.transform, Tag.UI.Tutorial.Description);
            var yes = UiNode<Button>("YesButton", bg.transform, Tag.UI.Tutorial.YesButton);
            UiNode<Text>("YesText", yes.transform);
            UiNode<Button>("NoButton", bg.transform, Tag.UI.Tutorial.NoButton);
            UiNode<Image>("PointIcon", bg.transform, Tag.UI.Tutorial.PointIcon);
            UiNode<Text>("Point", bg.transform, Tag.UI.Tutorial.Point);
            Engine.RegisterAsset(Path.Prefab.PopUp, root);
        }

        /// <summary>Registers the Tutorial scene: one root (TutorialPresenter, tagged Tutorial/Root) holding the
        /// pop-up root, the tap veil, the black veil, the sphere and cube click catchers, the arrow and finger.</summary>
        internal static TutorialScene RegisterTutorialScene()
        {
            RegisterTutorialPopUpPrefab();
            var t = new TutorialScene();
            Engine.RegisterScene(SceneName.Tutorial, () =>
            {
                t.Root = new GameObject("Tutorial") { tag = Tag.Tutorial.Root };
                t.Root.AddComponent<TutorialPresenter>();
                var canvas = UiNode<Canvas>("Canvas", t.Root.transform);
                t.Veil = UiNode<Button>("Veil", canvas.transform, Tag.UI.Tutorial.Veil);
                t.Veil.targetGraphic = t.Veil.gameObject.AddComponent<Image>();
                t.PopUpRoot = UiNode<RectTransform>("PopUpRoot", canvas.transform, Tag.UI.Tutorial.PopUpRoot);
                t.Arrow = Designator("Arrow", canvas.transform, Tag.UI.Tutorial.DownArrow);
                t.Finger = Designator("Finger", canvas.transform, Tag.UI.Tutorial.Finger);
                t.BlackVeil = new GameObject("BlackVeil") { tag = Tag.Tutorial.Veil }.AddComponent<SpriteRenderer>();
                t.BlackVeil.color = new Color(0, 0, 0, 0);
                t.BlackVeil.gameObject.AddComponent<Collider>();
                t.BlackVeil.transform.SetParent(t.Root.transform, false);
                t.Sphere = Catcher("Sphere", t.Root.transform, Tag.Tutorial.Sphere);
                t.Cube = Catcher("Cube", t.Root.transform, Tag.Tutorial.Cube);
            });
            return t;
        }

        static TutorialDesignator Designator(string name, Transform parent, string tag)
        {
            var d = UiNode<TutorialDesignator>(name, parent, tag);
            UiNode<Image>("Image", d.transform);
            return d;
        }

        static TutorialEventListener Catcher(string name, Transform parent, string tag)
        {
            return Node(name, parent, tag, typeof(Collider), typeof(TutorialEventListener)).GetComponent<TutorialEventListener>();
        }

        /// <summary>Loads the Tutorial scene and starts a chapter, as Main, Result and LevelUp do.</summary>
        internal static void StartTutorial(TutorialStep step)
        {
            SceneController.OnLoadAsyncAdditiveObservable(SceneName.Tutorial).Subscribe(scene =>
            {
                var presenter = scene.GetRootGameObjects().Single().GetComponent<TutorialPresenter>();
                presenter.Initialize(step);
                presenter.Animate();
            });
        }

        internal static bool TutorialLoaded { get { return IsLoaded(SceneName.Tutorial); } }
    }
}
