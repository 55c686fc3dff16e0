/*
 * Builds two things for tests: the mission popup root used inside Main, and the separate Mission
 * list scene, each with a prefab it instantiates. MissionWindow registers its window prefab, then
 * builds the root at once and returns it. MissionListScene only registers the item prefab and a
 * builder, which runs when the scene loads.
 */
using System;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.UI.Main;
using GARRINO.UI.Mission;
using UnityEngine;
using UnityEngine.UI;

namespace GARRINO.Tests
{
    internal static partial class Scenes
    {
        /// <summary>The Main scene's mission popup root (under parent) with its window prefab (RectTransform, Text child).</summary>
        internal static MissionWindowRoot MissionWindow(Transform parent = null)
        {
            // The window prefab is built outside any scene and starts at anchored position (0,
            // 100).
            var prefab = UiNode("MissionWindow", null, null, typeof(Image));
            ((RectTransform)prefab.transform).anchoredPosition = new Vector2(0, 100);
            UiNode("Text", prefab.transform, null, typeof(Text));
            Engine.RegisterAsset("Prefabs/MissionWindow", prefab);
            // The root is assigned inside the Engine.Build callback and read back after Build
            // returns.
            MissionWindowRoot root = null;
            Engine.Build(() =>
            {
                root = UiNode<MissionWindowRoot>("MissionWindowRoot", parent);
                Field(root, "_prefab", prefab);
            });
            return root;
        }

        /// <summary>The Mission scene: one root with Fader + MissionController, a back button and the mission list; onBuilt sees the root.</summary>
        internal static void MissionListScene(Action<GameObject> onBuilt = null)
        {
            var item = UiNode("MissionItem", null, null, typeof(Image));
            UiNode("Title", item.transform, null, typeof(Text));
            UiNode("PointText", item.transform, null, typeof(Text));
            UiNode("CompleteIcon", item.transform, null, typeof(Image));
            Engine.RegisterAsset("Prefabs/MissionItem", item);
            Engine.RegisterScene(SceneName.Mission, () =>
            {
                var root = UiNode(SceneName.Mission, null, null, typeof(Canvas), typeof(Fader), typeof(MissionController));
                // The scene's single root also serves as the controller's canvasRoot.
                Field(root.GetComponent<MissionController>(), "canvasRoot", root.transform);
                UiNode("BackButton", root.transform, Tag.UI.Mission.BackButton, typeof(Image), typeof(Button));
                var content = UiNode("Content", root.transform, null, typeof(GridLayoutGroup));
                // The item manager sits on its own Scroll child. It is given the item prefab, plus
                // the content transform and grid it fills.
                var manager = UiNode("Scroll", root.transform, null).AddComponent<MissionItemManager>();
                Field(manager, "_item", item);
                Field(manager, "_content", content.transform);
                Field(manager, "_grid", content.GetComponent<GridLayoutGroup>());
                onBuilt?.Invoke(root);
            });
        }
    }
}
