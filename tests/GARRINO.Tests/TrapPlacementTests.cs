/*
 * Tests drive trap placement in the loaded Main room through real UI and pointer events, then read
 * back trap objects, UI texts and physics colliders. Load sets saved progress before the scene
 * loads. Choose selects a trap button, and Drag sends pointer down, drag and up to the room
 * sprite. Each test starts from Load, so the selection, money and slots read afterwards all follow
 * from the calls made in that test.
 */
using System.Linq;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.Room;
using GARRINO.Trap;
using GARRINO.UI.Main;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace GARRINO.Tests
{
    public class TrapPlacementTests : UnityTest
    {
        /// <summary>
        /// Expected outline colours of a dragged trap's AreaSprite: Green while it hovers over a
        /// free spot, Red while it overlaps a placed trap.
        /// </summary>
        static readonly Color Green = new Color(0.701f, 0.949f, 0.411f, 0.5f), Red = new Color(1f, 0.243f, 0.25f, 0.5f);

        /// <summary>Loads the room with the tutorial done and traps unlocked up to the given best damage.</summary>
        void Load(int maxDamage)
        {
            // The prefs are written before master data and the scene load. Engine.Run(0.1f) then
            // advances time so the asynchronous load finishes before any lookup.
            PlayerPrefsManager.DoneTutorial = true;
            PlayerPrefsManager.MaxDamage = maxDamage;
            Scenes.LoadMasterData();
            Engine.RegisterScene(SceneName.Main, Scenes.TrapRoom);
            SceneManager.LoadSceneAsync(SceneName.Main);
            Engine.Run(0.1f);
        }

        static TrapButtonPresenter Button(TrapType type)
        {
            // Buttons are children in enum order from value 1, so a TrapType with value 1 maps to
            // child 0.
            return GameObject.FindWithTag(Tag.UI.Main.TrapButton.Content).transform.GetChild((int)type - 1).GetComponent<TrapButtonPresenter>();
        }

        /// <summary>
        /// Searches only the button's direct children. First throws if no child has that name.
        /// </summary>
        static Image Part(TrapType type, string part) { return Button(type).transform.Cast<Transform>().First(t => t.name == part).GetComponent<Image>(); }

        /// <summary>Chooses a trap as Clicker does after a tap, past the bar's repeat-click throttle.</summary>
        static void Choose(TrapType type) { Engine.Run(0.35f); Button(type).Click(); Engine.Step(); }

        /// <summary>Touches the room at a world point, drags to another and lifts, as the event system sends it.</summary>
        static void Drag(Vector3 from, Vector3 to, System.Action whileDragging = null)
        {
            var room = GameObject.FindWithTag(Tag.Room.Sprite);
            // The offset turns a world point into a screen position, for example world (-200,
            // -300) into screen (175, 367). A drag with equal ends acts as a tap.
            var data = new PointerEventData(EventSystem.current) { position = new Vector2(from.x + 375, from.y + 667) };
            ExecuteEvents.Execute(room, data, ExecuteEvents.pointerDownHandler);
            data.position = new Vector2(to.x + 375, to.y + 667);
            ExecuteEvents.Execute(room, data, ExecuteEvents.dragHandler);
            // Runs after the drag event and before the lift, so the callback sees the trap while
            // it is still held.
            whileDragging?.Invoke();
            ExecuteEvents.Execute(room, data, ExecuteEvents.pointerUpHandler);
            // One step lets the pointer-up handling settle before callers read traps, money or
            // slots.
            Engine.Step();
        }

        static GameObject[] Traps() { return GameObject.FindGameObjectsWithTag(Tag.Trap.Core); }
        static string Money() { return GameObject.FindWithTag(Tag.UI.Main.MoneyText).GetComponent<Text>().text; }
        static string Slots() { return GameObject.FindWithTag(Tag.UI.Main.AmountText).GetComponent<Text>().text; }
        /// <summary>
        /// Rounding absorbs float noise so positions compare exactly, for example a floor bomb at
        /// (-200, -335).
        /// </summary>
        static Vector2 At(GameObject trap) { var p = trap.transform.position; return new Vector2(Mathf.Round(p.x), Mathf.Round(p.y)); }
        /// <summary>
        /// Reads the colour of the trap's AreaSprite child, which the placement outline uses.
        /// </summary>
        static Color Outline(GameObject trap) { return trap.transform.Find("AreaSprite").GetComponent<SpriteRenderer>().color; }
        /// <summary>Bomb..Teleport, the buttons unlocked at 1000 damage: which take clicks.</summary>
        static bool[] Enabled() { return Enumerable.Range(1, 9).Select(i => Button((TrapType)i)._button.enabled).ToArray(); }

        /// <summary>Publishes a game state on MainController's own state stream, as its Play/Result/Stop do.</summary>
        static void Send(GameState state)
        {
            ((Subject<GameState>)GameObject.FindWithTag(Tag.Core.MainController).GetComponent<MainController>().OnGameStateObservable()).OnNext(state);
        }

        [Fact]
        public void TapOnTrapButtonSelectsItAndUnaffordableButtonsAreDisabled()
        {
            Load(5000);
            Engine.Platform = RuntimePlatform.Android;
            Assert.Equal(Consts.s_visibleColor, Part(TrapType.RocketLauncher, "_key").color);
            Assert.False(Button(TrapType.RocketLauncher)._button.enabled);

            Scenes.Tap(Button(TrapType.Gun).gameObject);
            Assert.Equal("se_bukiselect", Scenes.LastSE());
            Assert.Equal(Consts.s_visibleColor, Part(TrapType.Gun, "_frame").color);

            // A tap at (330, 100) on the right wall places the Gun. The remaining 120 then keeps
            // MachineGun disabled and Bow enabled.
            Drag(new Vector3(330, 100), new Vector3(330, 100));
            Assert.Equal("120", Money());
            Assert.False(Button(TrapType.MachineGun)._button.enabled);
            Assert.True(Button(TrapType.Bow)._button.enabled);
            Assert.Equal(Consts.s_visibleColor, Part(TrapType.RocketLauncher, "_key").color);
        }

        [Fact]
        public void TrapBarFollowsPlayStopAndClearAndDisablesAtTheSlotAndTeleportLimits()
        {
            Load(1000);
            Choose(TrapType.Bomb);
            // During Play all nine buttons refuse clicks, and Stop gives them back.
            Send(GameState.Play);
            Assert.DoesNotContain(true, Enabled());
            Send(GameState.Stop);
            Assert.DoesNotContain(false, Enabled());
            // Stop also drops the Bomb selection, so the tap that follows places nothing.
            Assert.Equal(Consts.s_clearColor, Part(TrapType.Bomb, "_frame").color);
            Drag(new Vector3(-200, -300), new Vector3(-200, -300));
            Assert.Empty(Traps());

            Choose(TrapType.Bomb);
            Drag(new Vector3(-200, -300), new Vector3(-200, -300));
            // Clear, after its 0.6 s of animation, likewise leaves no trap selected.
            GameObject.FindWithTag(Tag.UI.Main.ClearButton).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Engine.Run(0.6f);
            Drag(new Vector3(100, -300), new Vector3(100, -300));
            Assert.Empty(Traps());

            Choose(TrapType.Teleport);
            Drag(new Vector3(-200, -300), new Vector3(-200, -300));
            // After one teleport pair only the Teleport button is disabled.
            Assert.Equal(new[] { true, true, true, true, true, true, true, true, false }, Enabled());
            Choose(TrapType.Bomb);
            // The pair uses two of the three slots, so this bomb fills the last one and every
            // button disables.
            Drag(new Vector3(100, -300), new Vector3(100, -300));
            Assert.DoesNotContain(true, Enabled());
        }

        [Fact]
        public void TrapIsPlacedOnTheFloorAndADropOnAnotherTrapReturnsIt()
        {
            Load(0);
            Choose(TrapType.Bomb);
            Color during = default(Color);
            // The bomb is lifted at y = -100 and dropped at -300. It snaps to the floor at y =
            // -335.
            Drag(new Vector3(-200, -100), new Vector3(-200, -300), () => during = Outline(Traps().Single()));
            var bomb = Traps().Single();
            Assert.Equal(Green, during);
            Assert.Equal(new Vector2(-200, -335), At(bomb));
            Assert.Equal("se_put", Scenes.LastSE());
            // A bomb costs 50 from 300 and one of 3 slots.
            Assert.Equal(new[] { "250", "2" }, new[] { Money(), Slots() });

            // Dropped at x = -170 it overlaps the bomb at -200, so it shows Red and is removed.
            // Money and slots stay at 250 and 2.
            Drag(new Vector3(100, -300), new Vector3(-170, -300), () => during = Outline(Traps().Single(t => t != bomb)));
            Assert.Equal(Red, during);
            Assert.Equal(new[] { bomb }, Traps());
            Assert.Equal(new[] { "250", "2" }, new[] { Money(), Slots() });

            // Touching the placed bomb moves it rather than placing a new one.
            Drag(new Vector3(-190, -320), new Vector3(150, -300));
            Assert.Equal(new[] { bomb }, Traps());
            Assert.Equal(new Vector2(150, -335), At(bomb));
        }

        [Fact]
        public void FirstTeleportGetsItsPartnerOnTheRoofAndTheWallsAreDivided()
        {
            Load(1000);
            Choose(TrapType.Teleport);
            Drag(new Vector3(-200, -300), new Vector3(-200, -300));
            var pair = Traps().OrderBy(t => t.transform.position.y).ToArray();
            // The floor teleport sits at y = -340 and its partner on the roof at y = 525, at the
            // same x.
            Assert.Equal(new[] { new Vector2(-200, -340), new Vector2(-200, 525) }, pair.Select(At));
            // The pair costs 100 of the 300.
            Assert.Equal("200", Money());
            var physics = GameObject.FindWithTag(Tag.Room.Physics).transform;
            Assert.False(physics.Find("Floor").GetComponent<BoxCollider2D>().enabled);
            Assert.False(physics.Find("Roof").GetComponent<BoxCollider2D>().enabled);
            Assert.True(physics.Find("LeftWall").GetComponent<BoxCollider2D>().enabled);
            var gaps = physics.GetComponentsInChildren<BoxCollider2D>().Where(c => c.name.StartsWith("DividedWall"))
                .Select(c => c.bounds).OrderBy(b => b.center.y).ThenBy(b => b.center.x).Select(b => (b.min.x, b.max.x)).ToArray();
            // Floor and roof each split into two DividedWall pieces across the -375..375 room,
            // leaving a 72-wide gap from -236 to -164 around x = -200.
            Assert.Equal(new[] { (-375f, -236f), (-164f, 375f), (-375f, -236f), (-164f, 375f) }, gaps);

            // Dragging one end of the pair off the floor removes both ends.
            Drag(new Vector3(-200, -320), new Vector3(0, 0));
            Assert.Empty(Traps());
        }

        [Fact]
        public void ChoosingSpikeDrawsRoofAndWallsAndMapsPositionsToThem()
        {
            Load(0);
            Choose(TrapType.Spike);
            var area = GameObject.FindWithTag(Tag.Room.Area);
            var drawn = area.GetComponentsInChildren<SpriteRenderer>().Where(r => r.color.a > 0).Select(r => r.name);
            // Ordering by name length gives Roof (4), LeftWall (8), RightWall (9).
            Assert.Equal(new[] { "Roof", "LeftWall", "RightWall" }, drawn.OrderBy(n => n.Length));
            var drawer = area.GetComponent<RoomAreaDrawer>();
            // For Spike, a floor point and the room centre map to None, while wall and roof points
            // map to their areas.
            Assert.Equal(new[] { RoomAreaDetailType.None, RoomAreaDetailType.RightWall, RoomAreaDetailType.Roof, RoomAreaDetailType.None },
                new[] { new Vector3(0, -330), new Vector3(330, 100), new Vector3(0, 500), new Vector3(0, 0) }.Select(drawer.GetRoomAreaDetailTypeWithPosition));
            // Get reports Floor for the same point that GetRoomAreaDetailTypeWithPosition maps to
            // None under Spike.
            Assert.Equal(RoomAreaDetailType.Floor, drawer.Get(new Vector3(0, -330)));
            Send(GameState.Play);
            // drawn is a lazy query, so this re-reads the alphas after Play has hidden the areas.
            Assert.Empty(drawn);
        }

        [Fact]
        public void ClearReturnsEveryTrapAndRestoresWallsAndBudget()
        {
            Load(1000);
            Choose(TrapType.Teleport);
            Drag(new Vector3(-200, -300), new Vector3(-200, -300));
            Choose(TrapType.Bomb);
            Drag(new Vector3(100, -300), new Vector3(100, -300));
            // Teleport costs 100 and Bomb 50, so 300 falls to 150. The pair plus the bomb use all
            // 3 slots.
            Assert.Equal(new[] { "3", "150", "0" }, new[] { Traps().Length.ToString(), Money(), Slots() });

            GameObject.FindWithTag(Tag.UI.Main.ClearButton).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal("se_dustbox", Scenes.LastSE());
            Engine.Run(0.6f);
            Assert.Empty(Traps());
            // Clearing refunds the whole 300 and all 3 slots.
            Assert.Equal(new[] { "300", "3" }, new[] { Money(), Slots() });
            var physics = GameObject.FindWithTag(Tag.Room.Physics);
            Assert.True(physics.transform.Find("Floor").GetComponent<BoxCollider2D>().enabled);
            // The floor collider is back and no DividedWall pieces remain after the clear.
            Assert.DoesNotContain(physics.GetComponentsInChildren<BoxCollider2D>(), c => c.name.StartsWith("DividedWall"));
        }
    }
}
