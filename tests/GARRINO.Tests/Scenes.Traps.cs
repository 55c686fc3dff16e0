using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GARRINO.Blood;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.Doll;
using GARRINO.Test;
using GARRINO.Trap;
using Tulip;
using UniRx;
using UnityEngine;

namespace GARRINO.Tests
{
    /// <summary>
    /// The part of the main scene that traps play in: the game state source (the game's GameControllerDummy,
    /// whose stream a test also pushes Stop/Play into as MainController would), the doll (DollCore with its
    /// managers and a body prefab whose "Breast" is the one Doll/Body part), the blood presenter, the prefab
    /// pool and the trap root. Traps are taken from the pool as TrapPreparer does.
    /// </summary>
    internal sealed class TrapRoom
    {
        public Subject<GameState> State;
        public DollCore Doll;
        public List<HitParameter> Hits = new List<HitParameter>();
        public BloodPresenter Blood;
        public PrefabPoolManager Pool;
        public GameObject Root;
        public Sprite NormalSprite, CircleSprite;

        public GameObject Breast { get { return GameObject.FindGameObjectWithTag(Tag.Doll.Body); } }
        public Rigidbody2D Body { get { return Breast.GetComponent<Rigidbody2D>(); } }
        public int Damage { get { return Hits.Sum(h => h.damage); } }
        /// <summary>Blood the scratches left on the breast (DollBloodManager's upper-body total).</summary>
        public int Scratch { get { return ((List<DollDamageByType>)Scenes.Read(Doll.GetComponent<DollBloodManager>(), "_container")).First(d => d.bodyType == BodyType.UpperBody).damage; } }
        public void Play() { State.OnNext(GameState.Play); }
        /// <summary>The engine reporting the doll's body entering the trap's trigger.</summary>
        public void Touch(GameObject trap) { trap.SendMessage("OnTriggerEnter2D", Breast.GetComponent<Collider2D>()); }
        /// <summary>Moves the whole doll body so that its breast is at p.</summary>
        public void MoveDoll(Vector3 p) { var root = GameObject.FindGameObjectWithTag(Tag.Doll.BodyRoot).transform; root.position += p - Breast.transform.position; }

        /// <summary>Registers the trap prefab (Trap/Core root with TrapCore of the type, plus what build adds),
        /// takes it from the pool under the trap root, initializes it and runs its Start.</summary>
        public GameObject Trap(TrapType type, Vector3 position, Action<GameObject> build)
        {
            var path = "Prefabs/" + type;
            Engine.Build(() =>
            {
                var prefab = new GameObject(type.ToString()) { tag = Tag.Trap.Core };
                Scenes.Field(prefab.AddComponent<TrapCore>(), "_type", type);
                build(prefab);
                Engine.RegisterAsset(path, prefab);
            });
            Pool.Prepare(path, 1);
            var trap = Pool.Get(path, Root.transform);
            trap.transform.position = position;
            trap.GetComponent<TrapCore>().Initialize();
            Engine.Step();
            return trap;
        }

        /// <summary>The room's surfaces: Room/Area (RoomAreaDrawer: floor at y -647, roof at y 647, walls at x +-355)
        /// and Room/Physics (PhysicsWallLocator with its four colliders), as the main scene holds them.</summary>
        public void Walls()
        {
            Engine.Build(() =>
            {
                var area = new GameObject("Area") { tag = Tag.Room.Area };
                var drawer = area.AddComponent<GARRINO.Room.RoomAreaDrawer>();
                foreach (var f in new[] { "_verticalWidth", "_roofFloorThickness", "_leftRightThickness" }) Scenes.Field(drawer, f, f == "_verticalWidth" ? 750f : 40f);
                Scenes.Field(drawer, "_wallHeight", 1334f);
                foreach (var n in new[] { "Floor", "Roof", "LeftWall", "RightWall", "CenterBack", "LeftBack", "RightBack" })
                    Scenes.Node(n, area.transform, null, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = Scenes.NamedSprite();
                var physics = new GameObject("Physics") { tag = Tag.Room.Physics };
                Scenes.Field(physics.AddComponent<GARRINO.Room.PhysicsWallLocator>(), "_thickness", 40f);
                foreach (var n in new[] { "Floor", "Roof", "LeftWall", "RightWall" }) Scenes.Node(n, physics.transform, null, typeof(BoxCollider2D));
            });
            Engine.Step();
        }
    }

    internal static partial class Scenes
    {
        internal static Animator TrapAnimator(GameObject go, params (string name, float length)[] clips)
        {
            var a = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
            a.runtimeAnimatorController = new RuntimeAnimatorController(clips.Select(c => new AnimationClip { name = c.name, length = c.length }).ToArray());
            return a;
        }

        /// <summary>
        /// Builds the room with the game stopped (the controller's first Play, then Stop) and the doll
        /// spawned with its breast at (0, 300), as after the appearance animation; the game is not yet in Play (call room.Play() once the traps are placed).
        /// </summary>
        internal static TrapRoom AttackRoom()
        {
            LoadMasterData();
            CommonController.Instance.GetMissionCore().OnCompleteObservable().Subscribe();
            var room = new TrapRoom { NormalSprite = NamedSprite(), CircleSprite = NamedSprite() };
            DollAppearanceAnimator appear = null;
            Engine.Build(() =>
            {
                var body = new GameObject("Body") { tag = Tag.Doll.BodyRoot };
                var breast = Node("Breast", body.transform, null, typeof(Rigidbody2D), typeof(PolygonCollider2D));
                breast.tag = Tag.Doll.Body;
                breast.layer = LayerMask.NameToLayer("Body");
                breast.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(-20, -20), new Vector2(20, -20), new Vector2(20, 20), new Vector2(-20, 20) };
                Field(breast.AddComponent<DollPart>(), "_bodyType", BodyType.UpperBody);
                Engine.RegisterAsset("Prefabs/Doll", body);

                var blood = new GameObject("BloodUnit") { tag = Tag.Blood.Unit };
                blood.AddComponent<SpriteRenderer>();
                Engine.RegisterAsset("Test/BloodUnit", blood);

                var main = new GameObject("MainController") { tag = Tag.Core.MainController };
                room.State = (Subject<GameState>)main.AddComponent<GameControllerDummy>().OnGameStateObservable();

                var doll = new GameObject("Doll") { tag = Tag.Doll.Core };
                room.Doll = doll.AddComponent<DollCore>();
                doll.AddComponent<DollBloodManager>();
                doll.AddComponent<DollBurnManager>();
                room.Doll.OnTotalDamageAsObservable().Subscribe();
                room.Doll.OnDamageAsObservable().Subscribe(room.Hits.Add);
                appear = new GameObject("Appearance") { tag = Tag.Doll.AppearanceAnimator }.AddComponent<DollAppearanceAnimator>();

                room.Blood = new GameObject("Blood") { tag = Tag.Blood.Root }.AddComponent<BloodPresenter>();
                foreach (var f in new[] { "_bloodPrefab", "_circlePrefab", "_minCirclePrefab", "_sprayPrefab" }) Field(room.Blood, f, blood);
                Field(room.Blood, "_normalBlood", new List<Sprite> { room.NormalSprite });
                Field(room.Blood, "_circleBlood", new List<Sprite> { room.CircleSprite });

                room.Pool = new GameObject("Pool") { tag = Tag.Core.PrefabPool }.AddComponent<PrefabPoolManager>();
                room.Root = new GameObject("TrapRoot") { tag = Tag.Trap.Root };
                room.Root.AddComponent<AbsorbRepellerManager>();
            });
            Engine.Step();
            room.State.OnNext(GameState.Stop);
            appear.DidSpawn();
            Engine.Step();
            return room;
        }
    }
}
