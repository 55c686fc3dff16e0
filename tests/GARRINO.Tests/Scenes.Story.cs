using System;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.UI.Scenario;
using UnityEngine;
using UnityEngine.UI;

namespace GARRINO.Tests
{
    /// <summary>The parts of the Scenario scene that a story test taps or reads.</summary>
    internal sealed class StoryScene
    {
        public GameObject Root;
        public Button Next, Skip;
        public Image Image, Triangle;
        public Canvas Canvas;
    }

    internal static partial class Scenes
    {
        /// <summary>Registers the Scenario scene: one root with Fader and ScenarioController, its canvas, the
        /// scenario image, the next (marker) and skip buttons, the blinking triangle and the text prefab; onBuilt sees the root.</summary>
        internal static StoryScene RegisterStoryScene(Action<GameObject> onBuilt = null)
        {
            var parts = new StoryScene();
            Engine.RegisterScene(SceneName.Scenario, () =>
            {
                var root = UiNode("Scenario", null, null, typeof(Fader), typeof(ScenarioController));
                var controller = root.GetComponent<ScenarioController>();
                parts.Root = root;
                parts.Canvas = UiNode<Canvas>("Canvas", root.transform);
                parts.Image = UiNode<Image>("ScenarioImage", parts.Canvas.transform, Tag.UI.Scenario.ScenarioImage);
                parts.Image.color = Consts.s_clearColor;
                parts.Next = UiNode<Button>("ScenarioButton", parts.Canvas.transform, Tag.UI.Scenario.Button);
                parts.Skip = UiNode<Button>("SkipButton", parts.Canvas.transform);
                parts.Triangle = UiNode<Image>("Triangle", parts.Next.transform);
                var triangle = parts.Triangle.gameObject.AddComponent<TrianglePresenter>();
                var text = UiNode<Text>("Text", null, Tag.UI.Scenario.Text);
                Engine.RegisterAsset("Prefabs/ScenarioText", text.gameObject);
                Field(controller, "_baseDuration", 0.05f);
                Field(controller, "_scenarioButton", parts.Next);
                Field(controller, "_skipButton", parts.Skip);
                Field(controller, "_triangle", triangle);
                Field(controller, "_textPrefab", text);
                Field(controller, "_canvas", parts.Canvas);
                onBuilt?.Invoke(root);
            });
            return parts;
        }

    }
}
