/*
 * Builds the LevelUp scene and its two prefabs for tests, opens the scene the way the title screen
 * does, finds a level-up button by its icon and taps it. LevelUpScene must run before ShowLevelUp,
 * because the load uses the scene builder and assets that LevelUpScene registers. LevelUpButton
 * makes the prefab and also the Money and Amount buttons inside the scene. LevelUpButtonOf finds a
 * button by matching against the sprite names that LevelUpButton gives its icons.
 */
using System;
using System.Linq;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.UI.Common;
using GARRINO.UI.LevelUp;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GARRINO.Tests
{
    internal static partial class Scenes
    {
        /// <summary>A level-up button: Button + LevelUpButtonPresenter with Disable, Level, Cost and Key children.</summary>
        static GameObject LevelUpButton(string name, Transform parent, string tag)
        {
            // The root object serves as both the presenter's background image and the clickable
            // button. The Icon child's image is the one whose sprite LevelUpButtonOf reads.
            var go = UiNode(name, parent, tag, typeof(Image), typeof(Button), typeof(LevelUpButtonPresenter));
            var icon = UiNode("Icon", go.transform, null, typeof(Image));
            UiNode("Disable", go.transform, null, typeof(Image));
            UiNode("Key", go.transform, null, typeof(Image));
            UiNode("Level", go.transform, null, typeof(Text));
            UiNode("Cost", go.transform, null, typeof(Text));
            var p = go.GetComponent<LevelUpButtonPresenter>();
            Field(p, "_bg", go.GetComponent<Image>());
            Field(p, "_icon", icon.GetComponent<Image>());
            // Every LevelUpButtonType gets a sprite named after its enum value. A button whose
            // icon shows type X therefore has a sprite named "X", which is the name a test passes
            // to LevelUpButtonOf.
            Field(p, "_spriteMap", Enum.GetValues(typeof(LevelUpButtonType)).Cast<LevelUpButtonType>()
                .Select(t => new LevelUpButtonTypeSpritePair { type = t, sprite = NamedSprite(t.ToString()) }).ToList());
            return go;
        }

        /// <summary>
        /// The LevelUp scene (one root: LevelUpController, its Fader and the Clicker), the trap button prefab it
        /// instantiates, and the Prefabs/DelayPopUp prefab (a background and a close button that fade); onBuilt sees the root.
        /// </summary>
        internal static void LevelUpScene(Action<GameObject> onBuilt = null)
        {
            // The prefab is built once, outside any scene, with no parent or tag. The same object
            // is registered as an asset and later set as the controller's _buttonPrefab.
            var prefab = LevelUpButton("LevelUpButton", null, null);
            Engine.RegisterAsset("Prefabs/LevelUpButton", prefab);
            Engine.RegisterScene(SceneName.LevelUp, () =>
            {
                // The scene has a single root, and ShowLevelUp depends on that when it calls
                // Single over the scene's root objects.
                var root = UiNode(SceneName.LevelUp, null, Tag.LevelUp.Root, typeof(LevelUpController), typeof(Fader), typeof(Clicker));
                var t = root.transform;
                UiNode("Back", t, Tag.UI.LevelUp.BackButton, typeof(Image), typeof(Button));
                UiNode("Point", t, Tag.UI.LevelUp.Point, typeof(Text));
                var content = UiNode("Content", t, null, typeof(ContentShrinker));
                ((RectTransform)content.transform).sizeDelta = new Vector2(750, 2400);
                var grid = UiNode("PurchaseGrid", content.transform, Tag.UI.LevelUp.PurchaseGrid, typeof(PurchaseHider));
                // Three plain purchase buttons sit under the grid that carries PurchaseHider.
                for (int i = 0; i < 3; i++) UiNode("Buy" + i, grid.transform, null, typeof(Image), typeof(Button));
                var c = root.GetComponent<LevelUpController>();
                Field(c, "_moneyButtonPresenter", LevelUpButton("Money", content.transform, Tag.UI.LevelUp.MoneyButton).GetComponent<LevelUpButtonPresenter>());
                Field(c, "_amountButtonPresenter", LevelUpButton("Amount", content.transform, Tag.UI.LevelUp.AmountButton).GetComponent<LevelUpButtonPresenter>());
                Field(c, "_buttonPrefab", prefab);
                Field(c, "_weaponRoot", UiNode("Weapons", content.transform, null).transform);
                Field(c, "_onSprite", NamedSprite("on"));
                Field(c, "_offSprite", NamedSprite("off"));
                Field(c, "canvasRoot", UiNode("Canvas", t, null).transform);
                // The callback runs only after every controller field is set, so it sees a fully
                // wired root.
                onBuilt?.Invoke(root);
            });

            // The pop-up prefab is built outside the scene builder, so it is registered as soon as
            // LevelUpScene returns rather than when the scene loads.
            var popUp = UiNode("DelayPopUp", null, null, typeof(DelayPopUp));
            var bg = UiNode("Background", popUp.transform, null, typeof(Image));
            var close = UiNode("Close", popUp.transform, null, typeof(Image), typeof(Button));
            Field(popUp.GetComponent<DelayPopUp>(), "images", new[] { bg.GetComponent<Image>(), close.GetComponent<Image>() });
            Field(popUp.GetComponent<DelayPopUp>(), "button", close.GetComponent<Button>());
            Engine.RegisterAsset("Prefabs/DelayPopUp", popUp);
        }

        /// <summary>Opens the upgrade screen as the title's level-up button does.</summary>
        internal static void ShowLevelUp()
        {
            SceneController.OnLoadAsyncAdditiveObservable(SceneName.LevelUp).Subscribe(s =>
            {
                var root = s.GetRootGameObjects().Single();
                // Initialize runs before In. Single throws if the loaded scene has zero roots or
                // several.
                root.GetComponent<LevelUpController>().Initialize();
                root.GetComponent<IObservableTransit>().In();
            });
        }

        /// <summary>A level-up button by what its icon shows (Money, Amount or a trap name).</summary>
        internal static GameObject LevelUpButtonOf(string icon)
        {
            // Single throws unless exactly one button matches. The Money and Amount buttons match
            // either by icon sprite name or by their tags. A button whose icon has no sprite can
            // match only through those tags.
            return GameObject.FindObjectsOfType<LevelUpButtonPresenter>().Select(p => p.gameObject)
                .Single(g => g.transform.Find("Icon").GetComponent<Image>().sprite?.name == icon
                    || (icon == "Money" && g.CompareTag(Tag.UI.LevelUp.MoneyButton)) || (icon == "Amount" && g.CompareTag(Tag.UI.LevelUp.AmountButton)));
        }

        /// <summary>A finger taps the object: the press selects it, then a short touch reaches the Clicker (phones only).</summary>
        internal static void Tap(GameObject go)
        {
            ((IPointerDownHandler)go.GetComponent<Button>()).OnPointerDown(new PointerEventData(EventSystem.current));
            // Both touches are at the same point, and each is followed by one frame. The Clicker
            // therefore sees a Began frame and then an Ended frame with no movement between them.
            Input.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(100, 100) });
            Engine.Step();
            Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = new Vector2(100, 100) });
            Engine.Step();
            // Clearing the touches stops later frames from still seeing a finger down.
            Input.SetTouches();
        }
    }
}
