/*
 * Exercises each trap type in an `AttackRoom`, a prepared scene holding a doll, its breast
 * collider, a blood layer and a game-state stream. Each trap is assembled by `room.Trap` from a
 * type and a setup callback that adds the components and private fields under test through
 * `Field`, which returns the component so calls can be chained. Contact is simulated through
 * `room.Touch`, or by sending Unity collision and trigger messages directly. Results are read from
 * `room.Hits`, `room.Damage`, `room.Scratch`, the doll's body velocity, the last sound effect
 * played, and animator parameters. Time advances with `Engine.Run`, `Engine.Step` and
 * `Engine.RunUntil` so cooldowns and animations can be timed.
 */
using System.Collections.Generic;
using System.Linq;
using GARRINO.Blood;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.Trap;
using UniRx;
using UnityEngine;
using Xunit;
using static GARRINO.Tests.Scenes;

namespace GARRINO.Tests
{
    public class TrapAttackTests : UnityTest
    {
        /// <summary>
        /// Builds a trigger-based bomb. The detector and trigger collider let `Touch` reach it, and
        /// the repeller gets a magnification of 3 plus an `Effect` child whose animator shows the
        /// blast.
        /// </summary>
        static GameObject Bomb(TrapRoom room, Vector3 at)
        {
            return room.Trap(TrapType.Bomb, at, t =>
            {
                t.AddComponent<TrapDetector>();
                t.AddComponent<BoxCollider2D>().isTrigger = true;
                var effect = Node("Effect", t.transform, null, typeof(Animator));
                Field(Field(t.AddComponent<BombRepeller>(), "_magnification", 3f), "_effectAnimator", effect.GetComponent<Animator>());
            });
        }

        [Fact]
        public void TrapCoreTakesItsLevelsRowFollowsTheGameAndRepelsOnlyBodiesInPlay()
        {
            // Saved level 2 selects the bomb's level-2 row, which gives cost 55 and damage 45.
            PlayerPrefs.SetInt("Bomb_Level", 2);
            var room = AttackRoom();
            var bomb = Bomb(room, Vector3.zero);
            var core = bomb.GetComponent<TrapCore>();
            var states = new List<TrapState>();
            core.OnTrapStateObservable().Subscribe(states.Add);
            Assert.Equal(new object[] { 55, 45 }, new object[] { core.GetCost(), core.GetHitParameter().damage });

            // The first touch comes before `Play`, and the second comes while the breast is on
            // layer 15. Neither lands a hit, so only bodies on the `Body` layer during play are
            // hit.
            room.Touch(bomb);
            room.Play();
            room.Breast.layer = 15;
            room.Touch(bomb);
            room.Breast.layer = LayerMask.NameToLayer("Body");
            Assert.Empty(room.Hits);
            Assert.Equal(new[] { TrapState.Play }, states);

            // The first valid touch deals the full 45 and moves the trap from Play to Finish,
            // after which it can no longer attack.
            room.Touch(bomb);
            Assert.Equal(45, room.Damage);
            Assert.Equal(new[] { TrapState.Play, TrapState.Finish }, states);
            Assert.False(core.Attackable());

            // Stopping the game resets the trap to Init and makes it attackable again.
            room.State.OnNext(GameState.Stop);
            Assert.Equal(TrapState.Init, states.Last());
            Assert.True(core.Attackable());
        }

        [Fact]
        public void BombAttacksOnceAndBlowsTheDollAway()
        {
            var room = AttackRoom();
            var bomb = Bomb(room, new Vector3(100, 300));
            room.Play();
            room.Touch(bomb);
            Engine.Step();

            Assert.Equal("se_buki_bomb", LastSE());
            Assert.Equal(30, room.Scratch);
            Assert.True(bomb.transform.Find("Effect").GetComponent<Animator>().GetBool("Effect"));
            // The bomb sits at (100, 300), right of and above the doll, yet the push is purely
            // leftward with no vertical part.
            Assert.True(room.Body.velocity.x < 0 && Mathf.Abs(room.Body.velocity.y) < 1e-3f);
        }

        [Fact]
        public void SpringsPushAlongTheirDirectionAtMostOncePerFifthOfASecond()
        {
            var room = AttackRoom();
            var spring = room.Trap(TrapType.LeftSpring, new Vector3(0, 250), t =>
            {
                t.AddComponent<TrapDetector>();
                t.AddComponent<Animator>();
                Field(Field(t.AddComponent<SpringRepeller>(), "_direction", SpringDirection.Left), "_magnification", 3f);
            });
            room.Play();
            room.Touch(spring);
            Engine.Step();
            // A second touch one frame later is ignored; only one hit of 10 is recorded.
            room.Touch(spring);
            Engine.Step();

            Assert.Equal("se_buki_spring", LastSE());
            Assert.Equal(new[] { 10 }, room.Hits.Select(h => h.damage));
            Assert.True(spring.GetComponent<Animator>().GetBool("FireTrigger"));
            var v = room.Body.velocity;
            // `v.x < 0` with `v.x + v.y ≈ 0` means `v.y = -v.x > 0`, so the push goes up and to
            // the left at 45 degrees.
            Assert.True(v.x < 0 && Mathf.Abs(v.x + v.y) < 1e-3f);

            // After 0.2 s the cooldown has passed and a third touch counts as a second hit.
            Engine.Run(0.2f);
            room.Touch(spring);
            Assert.Equal(2, room.Hits.Count);
        }

        [Fact]
        public void SpikeHoldsAndWoundsTheDollForItsTimeThenSleeps()
        {
            var room = AttackRoom();
            var spike = room.Trap(TrapType.Spike, new Vector3(0, 250), t =>
            {
                t.AddComponent<TrapDetector>();
                t.AddComponent<Animator>();
                var r = t.AddComponent<SpikeRepeller>();
                // Holds the doll for 1.0 s, deals damage every 0.6 s, and rearms 2 s after it lets
                // go.
                Field(Field(Field(r, "_time", 1.0), "_damageInterval", 0.6), "_wakeUpTime", 2f);
            });
            var animator = spike.GetComponent<Animator>();
            room.Play();
            room.Touch(spike);

            Assert.Equal("se_buki_spike", LastSE());
            // The hold is done by making the body static; animation 1 is the grab and 2 is the
            // sleep state.
            Assert.Equal(RigidbodyType2D.Static, room.Body.bodyType);
            Assert.Equal(1, animator.GetInteger("Animation"));
            // At 0.7 s exactly one 20-damage tick has passed, and the doll is still held until the
            // 1.0 s hold ends.
            Engine.Run(0.7f);
            Assert.Equal(new[] { 20 }, room.Hits.Select(h => h.damage));
            Assert.Equal(20, room.Scratch);
            Assert.Equal(RigidbodyType2D.Static, room.Body.bodyType);
            Assert.True(Engine.RunUntil(() => room.Body.bodyType == RigidbodyType2D.Dynamic, 1f));
            Assert.Equal(2, animator.GetInteger("Animation"));
            Assert.Single(room.Hits);

            // Touching right after release does nothing while the spike sleeps. Touching on every
            // frame catches it again once the 2 s wake-up ends, within the 3 s budget.
            room.Touch(spike);
            Assert.Equal(RigidbodyType2D.Dynamic, room.Body.bodyType);
            Assert.True(Engine.RunUntil(() => { room.Touch(spike); return room.Body.bodyType == RigidbodyType2D.Static; }, 3f));
        }

        [Fact]
        public void SawAndAxeCutOnlyInPlayWithThrottledBloodyHits()
        {
            var room = AttackRoom();
            System.Func<TrapType, SEType, PolygonCollider2D> blade = (type, se) => room.Trap(type, new Vector3(0, 250), t =>
            {
                var rb = t.AddComponent<Rigidbody2D>();
                var col = Node("Blade", t.transform, null, typeof(PolygonCollider2D)).GetComponent<PolygonCollider2D>();
                // The rotator spins the blade at 90 deg/s, and the slash repeller allows one hit
                // per 0.5 s and plays the given sound.
                Field(Field(Field(t.AddComponent<PhysicsRotator>(), "_angularVelocity", 90f), "_rb", rb), "_collider", col);
                Field(Field(t.AddComponent<SlashRepeller>(), "_interval", 0.5f), "_seType", se);
            }).GetComponentInChildren<PolygonCollider2D>();
            var saw = blade(TrapType.Saw, SEType.Saw);
            var axe = blade(TrapType.Axe, SEType.Axe);
            // Simulates a hit on the breast at contact point (10, 280); the blood mark is expected
            // at that same point.
            System.Action<PolygonCollider2D> hit = b => b.gameObject.SendMessage("OnCollisionEnter2D",
                new Collision2D(room.Breast.GetComponent<Collider2D>(), b, new ContactPoint2D(new Vector2(10, 280), Vector2.up)));
            room.Play();
            Engine.Step();
            // The configured 90 becomes an angular velocity of -90, so the blade turns clockwise.
            Assert.Equal(-90f, saw.GetComponentInParent<Rigidbody2D>().angularVelocity);

            hit(saw);
            // The second hit inside the 0.5 s interval is dropped, leaving a single 15-damage hit.
            hit(saw);
            Assert.Equal("se_buki_saw", LastSE());
            Assert.Equal(new[] { 15 }, room.Hits.Select(h => h.damage));
            Assert.Equal(15, room.Scratch);
            var blood = room.Blood.GetComponentsInChildren<SpriteRenderer>();
            // The saw leaves a circle-sprite blood mark, while the axe below leaves the normal
            // sprite and deals 40.
            Assert.Same(room.CircleSprite, blood.Single().sprite);
            Assert.Equal(new Vector3(10, 280), blood.Single().transform.position);
            // Waiting out the full 0.5 s interval lets the next saw hit count.
            Engine.Run(0.5f);
            hit(saw);
            Assert.Equal(2, room.Hits.Count);

            hit(axe);
            Assert.Equal("se_buki_axe", LastSE());
            Assert.Equal(40, room.Hits.Last().damage);
            Assert.Same(room.NormalSprite, room.Blood.GetComponentsInChildren<SpriteRenderer>().Last().sprite);

            // Entering the result state disables the blade collider, so no cuts happen outside
            // play.
            room.State.OnNext(GameState.Result);
            Assert.False(saw.enabled);
        }

        [Fact]
        public void TeleportMovesTheDollToTheOtherPortalAndThrowsItOffThatSurface()
        {
            var room = AttackRoom();
            // Walls are added so each portal sits on a surface; the magnification is set on the
            // room-level `Teleporter`, not on a portal.
            room.Walls();
            Field(room.Root.AddComponent<Teleporter>(), "_magnification", 2f);
            System.Func<Vector3, GameObject> portal = at => room.Trap(TrapType.Teleport, at, t =>
            {
                t.AddComponent<TrapDetector>();
                t.AddComponent<Animator>();
                t.AddComponent<TeleportRepeller>();
            });
            // Floor and roof portals face each other at y = ±647.
            var floor = portal(new Vector3(0, -647));
            var roof = portal(new Vector3(0, 647));
            var breast = room.Breast;
            room.Play();
            room.Touch(floor);

            Assert.Equal("se_buki_teleport", LastSE());
            Assert.Equal(new[] { 20 }, room.Hits.Select(h => h.damage));
            // Touching the floor portal moves the breast to the roof portal's position and hides
            // it, and both portals count one attack.
            Assert.Equal(new Vector3(0, 647), breast.transform.position);
            Assert.False(breast.activeInHierarchy);
            Assert.Equal(new[] { 1, 1 }, new[] { floor, roof }.Select(p => ((IntReactiveProperty)Get(p.GetComponent<TrapCore>(), "_currentAttackCount")).Value));
            Engine.Run(0.1f);
            Assert.True(breast.activeInHierarchy);
            // After 0.1 s the doll reappears and is thrown away from the roof, straight down at
            // 100 units/s.
            Assert.Equal(new Vector2(0, -100), room.Body.velocity);
        }

        [Fact]
        public void BowShootsAnArrowThatSticksInTheDollAndReloadsAfterItsAnimation()
        {
            var room = AttackRoom();
            // Registers an arrow prefab under `Prefabs/Arrow` for the launcher to spawn; the arrow
            // uses magnification 2 for flight and 3 for knockback.
            Engine.Build(() =>
            {
                var arrow = new GameObject("Arrow");
                arrow.AddComponent<BoxCollider2D>();
                arrow.AddComponent<Rigidbody2D>();
                arrow.AddComponent<SpriteRenderer>().sprite = NamedSprite();
                Field(Field(arrow.AddComponent<Arrow>(), "_magnification", 2f), "_blowMagnification", 3f);
                Engine.RegisterAsset("Prefabs/Arrow", arrow);
            });
            var bow = room.Trap(TrapType.Bow, Vector3.zero, t =>
            {
                t.AddComponent<Animator>();
                Node("Launcher", t.transform, null, typeof(SpriteRenderer));
                // The launcher's range of 1000 covers the doll, and its interval is 0.1 s.
                Field(Field(t.AddComponent<ArrowLauncher>(), "range", 1000f), "interval", 0.1f);
            });
            var core = (IntReactiveProperty)Get(bow.GetComponent<TrapCore>(), "_currentAttackCount");
            room.Play();
            // No shot by 0.4 s and one by 0.6 s, so the first shot falls between the two.
            Engine.Run(0.4f);
            Assert.Equal(0, core.Value);
            Engine.Run(0.2f);
            Assert.Equal(1, core.Value);
            Assert.True(bow.GetComponent<Animator>().GetBool("FireTrigger"));
            Assert.Equal("se_buki_bow", LastSE());
            // Picks the arrow that sits directly under the room root, which is where the launcher
            // puts a shot in flight.
            var arrow = room.Root.GetComponentsInChildren<Arrow>().Single(a => a.transform.parent == room.Root.transform);
            var v = arrow.GetComponent<Rigidbody2D>().velocity;
            Assert.True(v.y > 99 && Mathf.Abs(v.x) < 1);

            // On hitting the breast the arrow reparents to it and deals 35, leaves a normal blood
            // mark and pushes the doll upward.
            arrow.SendMessage("OnTriggerEnter2D", room.Breast.GetComponent<Collider2D>());
            Engine.Step();
            Assert.Same(room.Breast.transform, arrow.transform.parent);
            Assert.Equal(new[] { 35 }, room.Hits.Select(h => h.damage));
            Assert.Equal(35, room.Scratch);
            Assert.Same(room.NormalSprite, room.Blood.GetComponentInChildren<SpriteRenderer>().sprite);
            Assert.True(room.Body.velocity.y > 0);

            Engine.Run(0.3f);
            Assert.Equal(1, core.Value);
            // The attack count stays at 1 until the fire animation reports completion through this
            // call; a second shot follows within 0.2 s of it.
            bow.GetComponent<ArrowLauncher>().DidFireAndPrepareAnimation();
            Engine.Run(0.2f);
            Assert.Equal(2, core.Value);
        }

        [Fact]
        public void AbsorbersSpendTheirAttacksSpinAndPullTheDollWithSummedDamage()
        {
            var room = AttackRoom();
            // Builds an absorber with a spinning `Fan` child. The repeller pulls at magnification
            // 3 with torque 2 for 1 s.
            System.Func<float, GameObject> absorb = x => room.Trap(TrapType.Absorb, new Vector3(x, 0), t =>
            {
                t.AddComponent<TrapDetector>();
                var rotator = Field(t.AddComponent<Rotator>(), "_target", Node("Fan", t.transform));
                Field(rotator, "_magnification", 360f);
                var r = Field(Field(t.AddComponent<AbsorbRepeller>(), "_magnification", 3f), "_torqueMagnification", 2f);
                Field(Field(r, "_attackDuration", 1f), "_rotater", rotator);
            });
            // The two absorbers sit mirrored at x = ±100, so their sideways pulls cancel.
            var left = absorb(-100);
            var right = absorb(100);
            var fan = left.transform.Find("Fan");
            room.Play();
            room.Touch(left);
            room.Touch(right);

            Assert.Equal("se_buki_absorb", LastSE());
            Assert.False(left.GetComponent<TrapCore>().Attackable());
            Engine.Run(0.3f);
            // The net pull is straight down, and the fan is spinning.
            Assert.True(room.Body.velocity.y < 0 && Mathf.Abs(room.Body.velocity.x) < 1e-3f);
            Assert.NotEqual(0f, fan.eulerAngles.z);
            Engine.Run(0.6f);
            // The two absorbers' damage arrives as one summed hit of 50, not as two hits.
            Assert.Equal(new[] { 50 }, room.Hits.Select(h => h.damage));
            Engine.Run(0.3f);
            // By 1.2 s the 1 s attack duration has ended, so the fan's angle stays fixed from here
            // on.
            var z = fan.eulerAngles.z;
            Engine.Run(0.2f);
            Assert.Equal(z, fan.eulerAngles.z);
        }

        [Fact]
        public void FireGunBurnsTheDollInRangeUntilItLeavesOrTheAttacksRunOut()
        {
            var room = AttackRoom();
            var gun = room.Trap(TrapType.FireGun, Vector3.zero, t =>
            {
                Node("Launcher", t.transform);
                Node("Fire", t.transform, null, typeof(Animator));
                Field(t.AddComponent<FireLauncher>(), "_range", 400f);
            });
            var fire = gun.transform.Find("Fire").GetComponent<Animator>();
            room.Play();
            Engine.Run(0.4f);
            Assert.Equal("se_buki_firegun", LastSE());
            Assert.Equal(new[] { 12, 12, 12 }, room.Hits.Select(h => h.damage));
            Assert.Equal(1, fire.GetInteger("Animation"));
            // The doll's burn manager holds the running total, 3 × 12 = 36.
            Assert.Equal(36, (int)Get(room.Doll.GetComponent<GARRINO.Doll.DollBurnManager>(), "_damage"));

            // At y = 500 the doll is outside the 400 range; burning stops and the fire animation
            // switches to 2.
            room.MoveDoll(new Vector3(0, 500));
            Engine.Run(0.5f);
            Assert.Equal(3, room.Hits.Count);
            Assert.Equal(2, fire.GetInteger("Animation"));

            // Back inside the range the gun resumes, and within 1 s the total reaches 6 hits.
            room.MoveDoll(new Vector3(0, 300));
            Engine.Run(1f);
            Assert.Equal(6, room.Hits.Count);
            Assert.Equal(2, fire.GetInteger("Animation"));
        }

        [Fact]
        public void MachineGunShootsTheDollInRangeEverySixFrames()
        {
            var room = AttackRoom();
            var gun = room.Trap(TrapType.MachineGun, Vector3.zero, t =>
            {
                Node("Launcher", t.transform);
                Node("Fire", t.transform, null, typeof(Animator));
                Node("Pipe", t.transform, null, typeof(Animator));
                Field(Field(t.AddComponent<MachineGunLauncher>(), "_range", 400f), "_magnification", 3f);
            });
            room.Play();
            // In 0.5 s the gun lands 5 hits of 8, 40 damage in all. This fits one shot every six
            // frames at 60 frames per second.
            Engine.Run(0.5f);

            Assert.Equal(1, gun.transform.Find("Pipe").GetComponent<Animator>().GetInteger("Animation"));
            Assert.Equal("se_buki_machinegun", LastSE("MachineGunSource"));
            // The machine gun's sound is read from its own `MachineGunSource` channel.
            Assert.Equal(Enumerable.Repeat(8, 5), room.Hits.Select(h => h.damage));
            Assert.Equal(40, room.Scratch);
            Assert.Equal(new Vector3(0, 280), room.Blood.GetComponentsInChildren<SpriteRenderer>().Last().transform.position);
            Assert.True(room.Body.velocity.y > 0);
            // The count stays at 10 after two more seconds, and the fire animation ends in state
            // 2.
            Engine.Run(2f);
            Assert.Equal(10, room.Hits.Count);
            Assert.Equal(2, gun.transform.Find("Fire").GetComponent<Animator>().GetInteger("Animation"));
        }

        [Fact]
        public void LaserGrowsToTheDollFadingInHitsOnLandingAndReArms()
        {
            var room = AttackRoom();
            var gun = room.Trap(TrapType.Gun, Vector3.zero, t =>
            {
                // The begin clip lasts 0.5 s and the end clip 0.3 s; these lengths set when the
                // beam appears.
                TrapAnimator(Node("LaserBegin", t.transform, null, typeof(Animator)), ("LaserBeginFire", 0.5f));
                TrapAnimator(Node("LaserEnd", t.transform, null, typeof(Animator)), ("LaserEndBegin", 0.3f));
                Node("Launcher", t.transform);
                Node("LaserStart", t.transform);
                var laser = Node("Laser", t.transform);
                Node("Ass", laser.transform, null, typeof(SpriteRenderer));
                System.Func<string, SpriteRenderer> part = n => { var r = Node(n, laser.transform, null, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>(); r.sprite = NamedSprite(); return r; };
                var l = laser.AddComponent<Laser>();
                foreach (var f in new[] { "_centers", "_tops", "_bottoms" }) Field(l, f, new List<SpriteRenderer> { part(f) });
                Field(Field(l, "_center1", part("Center1")), "_center2", part("Center2"));
                Field(Field(t.AddComponent<GunLauncher>(), "_range", 400f), "_magnification", 3f);
            });
            var center1 = gun.GetComponentsInChildren<SpriteRenderer>().First(r => r.name == "Center1");
            var end = gun.transform.Find("LaserEnd");
            var alphas = new List<float>();
            room.Play();
            // No hit occurs during the first 0.5 s while the begin clip plays. The beam's centre
            // alpha is then sampled each frame until the first hit.
            Engine.Run(0.5f);
            Assert.Empty(room.Hits);
            // A sampled alpha strictly between 0 and 1 shows the beam fades in rather than
            // appearing at once.
            Assert.True(Engine.RunUntil(() => { alphas.Add(center1.color.a); return room.Hits.Any(); }, 0.5f));

            Assert.Equal("se_buki_gun", LastSE());
            Assert.Contains(alphas, a => a > 0 && a < 1);
            Assert.Equal(50, room.Hits.Single().damage);
            // The beam end lands on the doll at (0, 280) and starts its `Begin` animation there.
            Assert.Equal(new Vector3(0, 280), end.position);
            Assert.True(end.GetComponent<Animator>().GetBool("Begin"));
            // Two frames pass before the knockback is read from the doll's velocity.
            Engine.Step();
            Engine.Step();
            Assert.True(room.Body.velocity.y > 0);
            // After 1.2 s more the gun has rearmed and hit a second time.
            Engine.Run(1.2f);
            Assert.Equal(2, room.Hits.Count);
        }

        [Fact]
        public void RocketLauncherFiresAHomingRocketThatExplodesOnTheDollAndReturnsToThePool()
        {
            var room = AttackRoom();
            Engine.Build(() =>
            {
                var rocket = new GameObject("Rocket");
                rocket.AddComponent<SpriteRenderer>();
                rocket.AddComponent<Rigidbody2D>();
                rocket.AddComponent<BoxCollider2D>().isTrigger = true;
                Node("Fire", rocket.transform, null, typeof(Animator));
                // The explosion clip lasts 0.5 s, and the rocket is returned to the pool once it
                // finishes.
                TrapAnimator(Node("Effect", rocket.transform, null, typeof(Animator)), ("BombEffect", 0.5f));
                Field(Field(rocket.AddComponent<Rocket>(), "_moveMagnification", 2f), "_explosiveMagnification", 3f);
                Engine.RegisterAsset(Path.Prefab.Rocket, rocket);
            });
            var launcher = room.Trap(TrapType.RocketLauncher, Vector3.zero, t =>
            {
                Node("Launcher", t.transform);
                Node("Pipe", t.transform);
                Node("PipeSmoke", t.transform, null, typeof(Animator));
                Field(t.AddComponent<RocketLauncher>(), "_range", 400f);
            });
            room.Play();
            // The launcher fires within 0.7 s and sets the pipe smoke's `Fire` flag. The rocket
            // starts moving straight up toward the doll.
            Engine.Run(0.7f);
            var rocket = room.Root.GetComponentsInChildren<Rocket>().Single();
            Assert.True(launcher.transform.Find("PipeSmoke").GetComponent<Animator>().GetBool("Fire"));
            var v = rocket.GetComponent<Rigidbody2D>().velocity;
            Assert.True(v.y > 99 && Mathf.Abs(v.x) < 1);

            // The explosion deals 120, plays its effect and pushes the doll upward.
            rocket.SendMessage("OnTriggerEnter2D", room.Breast.GetComponent<Collider2D>());
            Engine.Step();
            Engine.Step();
            Assert.Equal("se_buki_rocket", LastSE());
            Assert.Equal(new[] { 120 }, room.Hits.Select(h => h.damage));
            Assert.Equal(120, room.Scratch);
            Assert.True(rocket.transform.Find("Effect").GetComponent<Animator>().GetBool("Effect"));
            Assert.True(room.Body.velocity.y > 0);
            // After the 0.5 s effect the rocket is deactivated and reparented under `room.Pool`,
            // ready to be reused.
            Engine.Run(0.5f);
            Assert.False(rocket.gameObject.activeSelf);
            Assert.Same(room.Pool.transform, rocket.transform.parent);
        }
    }
}
