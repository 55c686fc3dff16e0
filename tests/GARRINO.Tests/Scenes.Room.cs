/*
 * Builds, inside a scene builder, the Main scene's playing field for trap tests: an orthographic
 * camera, the wallet and amount counters, the room area and physics walls, the trap pool with one
 * prefab per trap type, and the trap bar. TrapRoom creates the scene objects in the Start order
 * given on it and registers the prefabs they load by path. TrapPrefab and TrapButtonPrefab make
 * those prefabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.Room;
using GARRINO.Trap;
using GARRINO.UI.Common;
using GARRINO.UI.Main;
using Tulip;
using UnityEngine;
using UnityEngine.UI;

namespace GARRINO.Tests
{
    /// <summary>
    /// The Main scene's room, trap bar and trap pool as the scene and its prefabs hold them. World units are
    /// screen pixels of the 750x1334 reference screen, centred (the field camera is orthographic, size 667).
    /// Room areas: floor y -417..-267, roof y 417..567, walls x ±(275..375) for y -275..425, backs around x
    /// -195..195. Physics walls: floor y -397..-347, roof y 537..587, sides beyond x ±355. Traps: 60-unit
    /// sprites with a 72-unit outline.
    /// </summary>
    internal static partial class Scenes
    {
        /// <summary>Builds the room objects (run inside a scene builder); the Start order is the one that wires
        /// the lazily made streams (presenters, then Wallet/Amount, then the rooms and pool, then the trap bar).</summary>
        public static void TrapRoom()
        {
            // A 750x1334 screen with an orthographic size of 667, half of 1334, makes one world
            // unit equal one screen pixel.
            Screen.SetResolution(750, 1334, true);
            var unit = NamedSprite();

            var camera = Node("FieldCamera", null, Tag.Camera.FieldCamera).AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 667;
            // The camera sits at z -10, in front of the objects created at z 0.
            camera.transform.position = new Vector3(0, 0, -10);
            Node("MainController", null, Tag.Core.MainController).AddComponent<MainController>();

            var moneyText = Node("MoneyText", null, Tag.UI.Main.MoneyText, typeof(RectTransform));
            Field(moneyText.AddComponent<WalletPresenter>(), "_text", moneyText.AddComponent<Text>());
            var amountText = Node("AmountText", null, Tag.UI.Main.AmountText, typeof(RectTransform));
            amountText.AddComponent<Text>();
            amountText.AddComponent<AmountPresenter>();
            Node("Wallet", null, Tag.Core.Wallet).AddComponent<Wallet>();
            Node("Amount", null, Tag.Core.Amount).AddComponent<Amount>();

            var clear = Node("ClearButton", null, Tag.UI.Main.ClearButton, typeof(RectTransform));
            clear.AddComponent<Image>();
            clear.AddComponent<Button>();
            // Field returns its target, so both calls set the same presenter. The on and off
            // sprites are the same sprite.
            Field(Field(clear.AddComponent<ClearPresenter>(), "_onSprite", unit), "_offSprite", unit);

            var area = Node("RoomArea", null, Tag.Room.Area);
            foreach (var part in new[] { "Floor", "Roof", "LeftWall", "RightWall", "CenterBack", "LeftBack", "RightBack" })
            {
                // The floor, roof and walls are tagged Room/ followed by the part name, for
                // example Room/Floor. The three backs get no tag.
                var tag = part.EndsWith("Back") ? null : "Room/" + part;
                var r = Node(part, null, tag).AddComponent<SpriteRenderer>();
                r.sprite = unit;
                r.transform.SetParent(area.transform, false);
            }
            var drawer = area.AddComponent<RoomAreaDrawer>();
            // Each dictionary key names a drawer field, and its value is written into that field.
            // The cached area type list starts empty.
            foreach (var kv in new Dictionary<string, object> { { "_cachedRoomAreaTypes", new List<RoomAreaType>() }, { "_horizontalMargin", 0f },
                { "_wallHeight", 700f }, { "_topMargin", 100f }, { "_bottomMargin", 250f }, { "_verticalWidth", 750f }, { "_wallY", 75f },
                { "_roofFloorThickness", 150f }, { "_leftRightThickness", 100f } })
                Field(drawer, kv.Key, kv.Value);
            area.AddComponent<RoomAreaCore>();

            var physics = Node("PhysicsWall", null, Tag.Room.Physics);
            foreach (var part in new[] { "Floor", "Roof", "LeftWall", "RightWall" })
                Node(part, null, null).AddComponent<BoxCollider2D>().transform.SetParent(physics.transform, false);
            // This one object is both registered under Room/DividedWall and set as the locator's
            // _prefab.
            var divided = new GameObject("DividedWall");
            divided.AddComponent<BoxCollider2D>();
            Engine.RegisterAsset("Room/DividedWall", divided);
            var locator = physics.AddComponent<PhysicsWallLocator>();
            foreach (var kv in new Dictionary<string, object> { { "_horizontalMargin", 20f }, { "_topMargin", 130f }, { "_bottomMargin", 320f },
                { "_thickness", 50f }, { "_prefab", divided } })
                Field(locator, kv.Key, kv.Value);

            Node("PrefabPool", null, Tag.Core.PrefabPool).AddComponent<PrefabPoolManager>();
            // Every TrapType except None gets a prefab at the path that PrefabPathWithTrapType
            // gives for it.
            foreach (TrapType type in Enum.GetValues(typeof(TrapType)))
                if (type != TrapType.None) Engine.RegisterAsset(Path.Prefab.PrefabPathWithTrapType(type), TrapPrefab(type));
            var arrow = new GameObject("Arrow"); arrow.AddComponent<Arrow>();
            Engine.RegisterAsset(Path.Prefab.Arrow, arrow);
            var rocket = new GameObject("Rocket"); rocket.AddComponent<Rocket>();
            Engine.RegisterAsset(Path.Prefab.Rocket, rocket);
            Node("TrapRoot", null, Tag.Trap.Root).AddComponent<TrapPreparer>();

            var wipe = Node("ClearTrapAnimator", null, null).AddComponent<ClearTrapAnimator>();
            // _mask and _line each become a SpriteRenderer child, assigned to the field of the
            // same name.
            foreach (var part in new[] { "_mask", "_line" })
            {
                var r = Node(part, null, null).AddComponent<SpriteRenderer>();
                r.transform.SetParent(wipe.transform, false);
                Field(wipe, part, r);
            }
            Node("RoomSprite", null, Tag.Room.Sprite).AddComponent<DragCore>();

            Node("TrapButtonContent", null, Tag.UI.Main.TrapButton.Content, typeof(RectTransform));
            // TrapButtonPrefab also registers the prefab as UI/TrapButton, so the same object is
            // both the manager's field and a loadable asset.
            Field(Node("TrapButtonRoot", null, Tag.UI.Main.TrapButton.Root).AddComponent<TrapButtonPresenterManager>(), "_trapButtonPrefab", TrapButtonPrefab(unit));
            Node("Clicker", null, null).AddComponent<Clicker>();
        }

        /// <summary>A trap prefab: the placement parts on a 60-unit sprite with its "AreaSprite" outline child.</summary>
        static GameObject TrapPrefab(TrapType type)
        {
            var go = new GameObject(type.ToString()) { tag = Tag.Trap.Core };
            var body = go.AddComponent<SpriteRenderer>();
            // The body uses a 60-unit sprite, while the AreaSprite child uses the default sprite.
            body.sprite = NamedSprite(units: 60);
            var outline = new GameObject("AreaSprite").AddComponent<SpriteRenderer>();
            outline.sprite = NamedSprite();
            outline.transform.SetParent(go.transform, false);
            Field(go.AddComponent<TrapCore>(), "_type", type);
            // The area drawer is given only the body renderer, not the outline.
            Field(go.AddComponent<TrapAreaDrawer>(), "_renderers", new List<SpriteRenderer> { body });
            Field(Field(go.AddComponent<TrapSpriteSwitcher>(), "_backSprite", body.sprite), "_otherSprite", body.sprite);
            Field(go.AddComponent<DirectionSwitcher>(), "_target", go.transform);
            go.AddComponent<TrapMover>();
            go.AddComponent<TrapInstaller>();
            go.AddComponent<TrapPositionFixer>();
            go.AddComponent<Animator>();
            return go;
        }

        /// <summary>The trap bar's button prefab (a prefab reference of the manager, never in the scene).</summary>
        static GameObject TrapButtonPrefab(Sprite sprite)
        {
            var go = new GameObject("TrapButton", typeof(RectTransform)) { tag = Tag.UI.Main.TrapButton.Button };
            var button = go.AddComponent<Button>();
            var presenter = go.AddComponent<TrapButtonPresenter>();
            foreach (var part in new[] { "_bg", "_key", "_fg", "_gold", "_disable", "_frame", "_cost" })
            {
                var child = new GameObject(part, typeof(RectTransform));
                child.transform.SetParent(go.transform, false);
                // _cost gets a Text, and each of the other six children gets an Image.
                Field(presenter, part, part == "_cost" ? (Component)child.AddComponent<Text>() : child.AddComponent<Image>());
            }
            // The button's target graphic is the _bg image, read back from the presenter just
            // after it was set.
            button.targetGraphic = (Graphic)Read(presenter, "_bg");
            Field(presenter, "_button", button);
            Field(presenter, "_container", new SpriteContainer { enableBg = sprite });
            // Every TrapType, None included, maps to the same sprite.
            Field(presenter, "_spriteMap", Enum.GetValues(typeof(TrapType)).Cast<TrapType>().Select(t => new TrapTypeSpritePair { type = t, sprite = sprite }).ToList());
            // The prefab is registered under UI/TrapButton as well as returned.
            Engine.RegisterAsset("UI/TrapButton", go);
            return go;
        }



    }
}
