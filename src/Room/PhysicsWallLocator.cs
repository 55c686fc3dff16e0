/*
 * Sizes four edge colliders around a room of Consts.s_width by Consts.s_height and can split them
 * into prefab segments that leave gaps where given bounds overlap them. Setup places the floor,
 * roof and side walls from the serialized margins and thickness. DivideWall re-enables those four,
 * destroys earlier segments, and for each wall that some bounds intersect, disables it and spawns
 * replacement pieces through DoDivideWall. _dividedWalls records the spawned pieces, so each later
 * DivideWall, Restore or DeactiveDividedWallTemporarily acts on what the previous call created.
 */
using GARRINO.Common;
using GARRINO.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Tulip.Extensions;
using UniRx;
using Unity.Linq;
using UnityEngine;

namespace GARRINO.Room
{
    public class PhysicsWallLocator : MonoBehaviour
    {
        /// <summary>
        /// Margins are measured inward from the room edges: each wall's inner face sits that far
        /// inside the room, and _thickness extends the collider outward from there.
        /// </summary>
        [SerializeField] float _horizontalMargin;
        [SerializeField] float _topMargin;
        [SerializeField] float _bottomMargin;
        [SerializeField] float _thickness;
        [SerializeField] GameObject _prefab;

        /// <summary>
        /// Segment objects spawned by the last DivideWall; destroyed and cleared at the start of
        /// the next one.
        /// </summary>
        List<GameObject> _dividedWalls = new List<GameObject>();

        BoxCollider2D _cachedFloor;
        /// <summary>
        /// Each wall is looked up once among all descendants by its exact name and then cached;
        /// First throws if no descendant has that name.
        /// </summary>
        BoxCollider2D _floor {
            get {
                return _cachedFloor ?? (_cachedFloor = gameObject.Descendants().First(go => go.name == "Floor").GetComponent<BoxCollider2D>());
            }
        }

        BoxCollider2D _cachedRoof;
        BoxCollider2D _roof {
            get
            {
                return _cachedRoof ?? (_cachedRoof = gameObject.Descendants().First(go => go.name == "Roof").GetComponent<BoxCollider2D>());
            }
        }

        BoxCollider2D _cachedLeftWall;
        BoxCollider2D _leftWall {
            get
            {
                return _cachedLeftWall ?? (_cachedLeftWall = gameObject.Descendants().First(go => go.name == "LeftWall").GetComponent<BoxCollider2D>());
            }
        }

        BoxCollider2D _cachedRightWall;
        BoxCollider2D _rightWall {
            get
            {
                return _cachedRightWall ?? (_cachedRightWall = gameObject.Descendants().First(go => go.name == "RightWall").GetComponent<BoxCollider2D>());
            }
        }

        void Start()
        {
            Setup();
            // Re-divides only on Stop and only when segments already exist, so the first division
            // has to come from an outside DivideWall call; after that, gaps are rebuilt from the
            // current teleport traps' bounds.
            GameObject.FindGameObjectWithTag(Tag.Core.MainController).GetComponent<IObservableGameState>().OnGameStateObservable()
             .Where(state => state == GameState.Stop)
             .Where(_ => _dividedWalls.Any())
             .Subscribe(_ => 
             {
                 var objects = GameObject.FindGameObjectsWithTag(Tag.Trap.Core).Where(g => g.GetComponent<Trap.ITrapCore>().GetTrapType() == Trap.TrapType.Teleport);
                 var bounds = objects.Select(g => g.GetComponent<Trap.IBoundsable>().GetBounds()).ToList();
                 DivideWall(bounds);
             });
        }

        public void Setup()
        {
            // With s_height 10, _bottomMargin 1 and _thickness 2, offset y is -5 + 1 - 1 = -5, so
            // the floor spans -6 to -4 and its top face sits one unit above the room's bottom
            // edge; the other walls mirror this.
            _floor.size = (new Vector2(Consts.s_width, _thickness));
            _floor.offset = new Vector2(0f, -Consts.s_height / 2f + _bottomMargin - _thickness / 2f);

            _roof.size = (new Vector2(Consts.s_width, _thickness));
            _roof.offset = new Vector2(0f, Consts.s_height / 2f - _topMargin + _thickness / 2f);

            _leftWall.size = (new Vector2(_thickness, Consts.s_height));
            _leftWall.offset = new Vector2(-Consts.s_width / 2f + _horizontalMargin - _thickness / 2f, 0f);

            _rightWall.size = (new Vector2(_thickness, Consts.s_height));
            _rightWall.offset = new Vector2(Consts.s_width / 2f - _horizontalMargin + _thickness / 2f, 0f);
        }

        public void DivideWall(List<Bounds> boundsList)
        {
            // All four are enabled first so each call starts from whole walls; DoDivideWall then
            // disables only those that get split.
            _floor.enabled = true;
            _roof.enabled = true;
            _leftWall.enabled = true;
            _rightWall.enabled = true;

            _dividedWalls.ForEach(go => DestroyObject(go));
            _dividedWalls.Clear();

            // Floor and roof are split along x, side walls along y; a bounds touching two walls
            // cuts both.
            var floorBoundList = boundsList.Where(b => _floor.bounds.Intersects(b)).ToList();
            DoDivideWall(floorBoundList, _floor, true);

            var roofBoundList = boundsList.Where(b => _roof.bounds.Intersects(b)).ToList();
            DoDivideWall(roofBoundList, _roof, true);

            var leftBoundList = boundsList.Where(b => _leftWall.bounds.Intersects(b)).ToList();
            DoDivideWall(leftBoundList, _leftWall, false);

            var rightBoundList = boundsList.Where(b => _rightWall.bounds.Intersects(b)).ToList();
            DoDivideWall(rightBoundList, _rightWall, false);
        }

        public void Restore()
        {
            DivideWall(new List<Bounds>());
        }

        void DoDivideWall(List<Bounds> boundsList, BoxCollider2D wall, bool isVertical)
        {
            if (boundsList.Any())
            {
                if (isVertical)
                {
                    DoDivideVertical(boundsList, wall);
                }
                else
                {
                    DoDivideHorizontal(boundsList, wall);
                }
            }
            // The wall stays on when nothing overlaps it and goes off when segments replace it.
            wall.enabled = !boundsList.Any();
        }

        void DoDivideVertical(List<Bounds> boundsList, BoxCollider2D wall)
        {
            var xList = new List<float>();
            boundsList.ForEach(b => xList.Add(b.min.x));
            boundsList.ForEach(b => xList.Add(b.max.x));
            var wallBounds = new Bounds(new Vector3(wall.offset.x, wall.offset.y, 0f), new Vector3(wall.size.x, wall.size.y, 0.1f));
            xList.Add(wallBounds.min.x);
            xList.Add(wallBounds.max.x);
            var orderdXList = xList.OrderBy(x => x).ToList();
            orderdXList.Where(x => orderdXList.IndexOf(x) % 2 != 0).ForEach(x => 
            {
                var index = orderdXList.IndexOf(x);
                var minX = orderdXList[index - 1];
                // Each piece is parented to this object, keeps the wall's full height and sits on
                // the wall's center line.
                var prefab = GameObject.Instantiate(_prefab, transform);
                var prefabCollider = prefab.GetComponent<BoxCollider2D>();
                prefabCollider.size = new Vector2(Mathf.Abs(x - minX), wall.size.y);
                prefabCollider.offset = new Vector2((x + minX) / 2f, wallBounds.center.y);
                _dividedWalls.Add(prefab);
            });
        }

        void DoDivideHorizontal(List<Bounds> boundsList, BoxCollider2D wall)
        {
            var yList = new List<float>();
            boundsList.ForEach(b => yList.Add(b.min.y));
            boundsList.ForEach(b => yList.Add(b.max.y));
            var wallBounds = new Bounds(new Vector3(wall.offset.x, wall.offset.y, 0f), new Vector3(wall.size.x, wall.size.y, 0.1f));
            yList.Add(wallBounds.min.y);
            yList.Add(wallBounds.max.y);
            var orderdYList = yList.OrderBy(y => y).ToList();
            orderdYList.Where(y => orderdYList.IndexOf(y) % 2 != 0).ForEach(y =>
            {
                var index = orderdYList.IndexOf(y);
                var minY = orderdYList[index - 1];
                var prefab = GameObject.Instantiate(_prefab, transform);
                var prefabCollider = prefab.GetComponent<BoxCollider2D>();
                prefabCollider.size = new Vector2(wall.size.x, Mathf.Abs(y - minY));
                prefabCollider.offset = new Vector2(wallBounds.center.x, (y + minY) / 2f);
                _dividedWalls.Add(prefab);
            });
        }

        public void DeactiveDividedWallTemporarily()
        {
            _dividedWalls.ForEach(wall => wall.GetComponent<BoxCollider2D>().enabled = false);
            _floor.enabled = true;
            _roof.enabled = true;
            _leftWall.enabled = true;
            _rightWall.enabled = true;
        }
    }
}
