/*
 * Finalizes the placement of a trap object. Complete checks the trap's position and bounds against
 * the room area and the other traps, and asks the wallet and amount whether installing is allowed.
 * It then either fixes the trap to the surface it sits on or returns it to the prefab pool.
 * Teleport traps are kept in pairs: placing the first one takes a partner from the pool, positions
 * it, and completes it through this same class. The partner goes on the mirrored surface when that
 * spot is free, otherwise into the first wide enough gap on a candidate surface. Collaborators
 * found by tag are cached lazily, while the set of traps is queried again on every use because
 * fixing and releasing change it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.Room;
using GARRINO.UI.Common;
using GARRINO.UI.Main;
using Tulip;
using Vector3 = UnityEngine.Vector3;

namespace GARRINO.Trap
{
    /// <summary>
    /// Implementing ICompletableInstallTrap lets InstallMoreTeleportIfNeed complete a freshly
    /// pooled partner through the interface, reaching this same Complete logic on that object.
    /// </summary>
    public class TrapInstaller : MonoBehaviour, ICompletableInstallTrap
    {
        /// <summary>
        /// Each cached reference starts null and is filled by its getter on first use, so a tag or
        /// component search runs once per instance rather than on every call.
        /// </summary>
        private ITrapCore _iTrapCore;
        private IBoundsable _iBoundsable;
        private IGettableBoundsList _iGettableBoundsList;
        private IWallet _iWallet;
        private IAmount _iAmount;
        private IRoomAreaDetailTypeableWithPosition _iRoomAreaDetailTypeableWithPosition;
        private PrefabPoolManager _prefabPoolManager;
        private PhysicsWallLocator _physicWallLocator;

        private Subject<Unit> _tutorialStream;

        private ITrapCore GetITrapCore()
        {
            return _iTrapCore ?? (_iTrapCore = GetComponent<ITrapCore>());
        }

        private IBoundsable GetIBoundsable()
        {
            return _iBoundsable ?? (_iBoundsable = GetComponent<IBoundsable>());
        }

        private IGettableBoundsList GetIGettableBoundsList()
        {
            // The room area object is found by tag. If no object carries that tag, the call to
            // GetComponent on the null result throws.
            return _iGettableBoundsList ?? (_iGettableBoundsList = GameObject.FindGameObjectWithTag(Tag.Room.Area).GetComponent<IGettableBoundsList>());
        }

        private IWallet GetIWallet()
        {
            return _iWallet ?? (_iWallet = GameObject.FindGameObjectWithTag(Tag.Core.Wallet).GetComponent<IWallet>());
        }

        private IAmount GetIAmount()
        {
            return _iAmount ?? (_iAmount = GameObject.FindGameObjectWithTag(Tag.Core.Amount).GetComponent<IAmount>());
        }

        private IRoomAreaDetailTypeableWithPosition GetIRoomAreaDetailTypeableWithPosition()
        {
            // This looks up the same room area object as GetIGettableBoundsList, but through a
            // different interface, and caches it separately.
            return _iRoomAreaDetailTypeableWithPosition ?? (_iRoomAreaDetailTypeableWithPosition = GameObject.FindGameObjectWithTag(Tag.Room.Area).GetComponent<IRoomAreaDetailTypeableWithPosition>());
        }

        private PrefabPoolManager GetPrefabPoolManager()
        {
            return _prefabPoolManager ?? (_prefabPoolManager = GameObject.FindGameObjectWithTag(Tag.Core.PrefabPool).GetComponent<PrefabPoolManager>());
        }

        private PhysicsWallLocator GetPhysicsWallLocator()
        {
            return _physicWallLocator ??
                   (_physicWallLocator = GameObject.FindGameObjectWithTag(Tag.Room.Physics)
                       .GetComponent<PhysicsWallLocator>());
        }

        public void Complete()
        {
            // Bounds of every other trap are collected, and this object is excluded so the
            // candidate is not tested against itself.
            var areaBoundsList = GetIGettableBoundsList().GetBoundsList();
            var trapBoundsList =
                GameObject.FindGameObjectsWithTag(Tag.Trap.Core)
                    .Where(g => g != gameObject)
                    .Select(g => g.GetComponent<IBoundsable>().GetBounds()).ToList();
            // The && chain stops early, so the wallet and amount are consulted only after the
            // placement check passes.
            if (TrapInstallChecker.Check(gameObject.transform.position, GetIBoundsable().GetBounds(),
                areaBoundsList, trapBoundsList) && GetIWallet().CanInstall() && GetIAmount().CanInstall())
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(SEType.InstallTrap);
                // The surface type is taken from the trap's current position and handed to the
                // fixer, which receives it as its only argument.
                var roomAreaDetailType =
                    GetIRoomAreaDetailTypeableWithPosition().Get(transform.position);
                gameObject.GetComponent<ITrapPositionFixer>().Fix(roomAreaDetailType);

                // This runs after the fix so that a first teleport is counted, and its partner is
                // created within this call.
                InstallMoreTeleportIfNeed();

                // Both counts run after any partner was added, so placing a first teleport already
                // makes the count two.
                if (!PlayerPrefsManager.DoneTutorial &&
                    GameObject.FindGameObjectsWithTag(Tag.Trap.Core).Count() == 1)
                {
                    GameObject.FindGameObjectWithTag(Tag.Tutorial.Root).GetComponent<TutorialPresenter>().Install1Trap();
                }
                if (!PlayerPrefsManager.DoneTutorial &&
                    GameObject.FindGameObjectsWithTag(Tag.Trap.Core).Count() == 2)
                {
                    GameObject.FindGameObjectWithTag(Tag.Tutorial.Root).GetComponent<TutorialPresenter>().Install2Trap();
                }
            }
            else
            {
                // This trap is released first so that UninstallTeleportsIfNeed counts only the
                // teleports that remain.
                GetPrefabPoolManager().Release(gameObject);
                UninstallTeleportsIfNeed();
            }

            // Fetch runs on both the success and the failure path.
            GetIWallet().Fetch();
            GetIAmount().Fetch();

            // The physics walls are re-divided using the bounds of all current teleports, and that
            // list can be empty when no teleport is present.
            if (GameObject.FindGameObjectsWithTag(Tag.Trap.Core).Any())
            {
                var teleportGameObjects =
                GameObject.FindGameObjectsWithTag(Tag.Trap.Core).Where(g => g.GetComponent<ITrapCore>().GetTrapType() == TrapType.Teleport);
            var teleportBoundsList = teleportGameObjects.Select(g => g.GetComponent<IBoundsable>().GetBounds()).ToList();
            GetPhysicsWallLocator().DivideWall(teleportBoundsList);
            }

            // After a teleport is handled, the trap buttons are reset to TrapType.None whatever
            // the outcome.
            if (GetComponent<ITrapCore>().GetTrapType() == TrapType.Teleport)
            {
                GameObject.FindGameObjectWithTag(Tag.UI.Main.TrapButton.Root).GetComponent<TrapButtonPresenterManager>().ForcePrepare(TrapType.None);
            }
        }

        /// <summary>
        /// This acts only when exactly one teleport exists, meaning the one just fixed. Once the
        /// partner exists, the count is two, so a repeated call returns immediately.
        /// </summary>
        private void InstallMoreTeleportIfNeed()
        {
            var gameObjects = GameObject.FindGameObjectsWithTag(Tag.Trap.Core);
            var trapCores = gameObjects.Select(g => g.GetComponent<ITrapCore>());
            if (trapCores.Count(core => core.GetTrapType() == TrapType.Teleport) != 1)
            {
                return;
            }
            var root = GameObject.FindGameObjectWithTag(Tag.Trap.Root);
            // The partner is taken from the pool under the trap root and initialized. The
            // "FirstTrigger" and "SecondTrigger" triggers are then set on this object's Animator
            // and the partner's Animator respectively.
            var t = GetPrefabPoolManager().Get(Path.Prefab.PrefabPathWithTrapType(TrapType.Teleport),
                root.transform);
            t.GetComponents<IInitializableTrap>().ToList().ForEach(i => i.Initialize());
            GetComponent<Animator>().SetTrigger("FirstTrigger");
            t.GetComponent<Animator>().SetTrigger("SecondTrigger");
            t.transform.position = Vector3.zero;
            var roomAreaDetailType = GetIRoomAreaDetailTypeableWithPosition().Get(transform.position);
            var tRoomAreaDetailType = RoomAreaDetailType.None;
            // Placement order is the mirrored spot if it is free, otherwise the first gap found by
            // CanInstallOther. If neither works, it falls back to the mirrored spot even though
            // that spot overlaps another trap.
            if (CanInstallSymmetry(roomAreaDetailType))
            {
                t.transform.position = SymmetryPosition(roomAreaDetailType, transform.position);
                tRoomAreaDetailType = SymmetryRoomAreaDetailType(roomAreaDetailType);
            }
            else
            {
                Vector3 position;
                RoomAreaDetailType tr;
                if (CanInstallOther(roomAreaDetailType, out position, out tr))
                {
                    Debug.logger.Log("can install other");
                    Debug.logger.Log(position);
                    Debug.logger.Log(tr);
                    t.transform.position = position;
                tRoomAreaDetailType = tr;
            }
                else
                {
                    Debug.logger.Log("can not install");
                    t.transform.position = SymmetryPosition(roomAreaDetailType, transform.position);
                    tRoomAreaDetailType = SymmetryRoomAreaDetailType(roomAreaDetailType);
                }
            }
            // The partner is redrawn at its new position before Complete checks its bounds.
            t.GetComponents<IRedrawableTrap>().ToList().ForEach(i => i.Redraw());
            // Completing the partner re-enters Complete on that object; at that point two
            // teleports exist, so the partner's InstallMoreTeleportIfNeed returns early and no
            // third teleport is spawned. A partner that fails its checks is released together
            // with this teleport, and neither is fixed.
            t.GetComponents<ICompletableInstallTrap>().ToList().ForEach(i => i.Complete());
            // If this object has become inactive while the partner completed, the rest is skipped,
            // so the partner is not fixed and the walls are not divided again.
            if (!gameObject.activeSelf) { return; }
            // The partner is fixed with the surface type chosen above rather than one looked up at
            // its position.
            t.GetComponent<ITrapPositionFixer>().Fix(tRoomAreaDetailType);

            var teleportGameObjects =
                GameObject.FindGameObjectsWithTag(Tag.Trap.Core).Where(g => g.GetComponent<ITrapCore>().GetTrapType() == TrapType.Teleport);
            var teleportBoundsList = teleportGameObjects.Select(g => g.GetComponent<IBoundsable>().GetBounds()).ToList();
            GetPhysicsWallLocator().DivideWall(teleportBoundsList);

            GameObject.FindGameObjectWithTag(Tag.UI.Main.TrapButton.Root).GetComponent<TrapButtonPresenterManager>().ForcePrepare(TrapType.None);
        }

        /// <summary>
        /// A copy of this trap's bounds is moved onto the opposite surface's coordinate: y for roof
        /// or floor, x for walls. The copy is then tested for intersection against every other
        /// trap. For example, a roof trap centred at (2, 5, 0) with the floor object at y = -5 is
        /// tested at (2, -5, 0). Because Bounds is a struct, the trap's own bounds are left
        /// unchanged.
        /// </summary>
        private bool CanInstallSymmetry(RoomAreaDetailType roomAreaDetailType)
        {
            var gameObjects = GameObject.FindGameObjectsWithTag(Tag.Trap.Core);
            var candidateBound = GetComponent<IBoundsable>().GetBounds();
            var symmetryObject = GameObject.FindGameObjectWithTag(SymmetryTag(roomAreaDetailType));
            var candidate = candidateBound;

            if (roomAreaDetailType == RoomAreaDetailType.Roof ||
                roomAreaDetailType == RoomAreaDetailType.Floor)
            {
                candidate.center = new Vector3(candidate.center.x, symmetryObject.transform.position.y,
                    candidate.center.z);
            }
            else
            {
                candidate.center = new Vector3(symmetryObject.transform.position.x, candidate.center.y,
                    candidate.center.z);
            }
            var boundsEnumerable = gameObjects.Where(g => g != this.gameObject).Select(g => g.GetComponent<IBoundsable>().GetBounds());
            return !boundsEnumerable.Any(b => b.Intersects(candidate));
        }
        
        /// <summary>
        /// The map is rebuilt on each call. A type outside the four surfaces, such as None, throws
        /// KeyNotFoundException.
        /// </summary>
        private RoomAreaDetailType SymmetryRoomAreaDetailType(RoomAreaDetailType roomAreaDetailType)
        {
            var dict = new Dictionary<RoomAreaDetailType, RoomAreaDetailType>();
            dict.Add(RoomAreaDetailType.Roof, RoomAreaDetailType.Floor);
            dict.Add(RoomAreaDetailType.Floor, RoomAreaDetailType.Roof);
            dict.Add(RoomAreaDetailType.LeftWall, RoomAreaDetailType.RightWall);
            dict.Add(RoomAreaDetailType.RightWall, RoomAreaDetailType.LeftWall);
            return dict[roomAreaDetailType];
        }

        /// <summary>
        /// This returns the tag of the opposite room surface object and, like
        /// SymmetryRoomAreaDetailType, throws for any type it does not map.
        /// </summary>
        private string SymmetryTag(RoomAreaDetailType roomAreaDetailType)
        {
            var dict = new Dictionary<RoomAreaDetailType, string>();
            dict.Add(RoomAreaDetailType.Roof, Tag.Room.Floor);
            dict.Add(RoomAreaDetailType.Floor, Tag.Room.Roof);
            dict.Add(RoomAreaDetailType.LeftWall, Tag.Room.RightWall);
            dict.Add(RoomAreaDetailType.RightWall, Tag.Room.LeftWall);
            return dict[roomAreaDetailType];
        }

        /// <summary>
        /// Only one axis is replaced with the opposite surface's coordinate, y for roof or floor
        /// and x for walls, and the other two are kept from basePosition.
        /// </summary>
        private Vector3 SymmetryPosition(RoomAreaDetailType roomAreaDetailType, Vector3 basePosition)
        {
            var symmetryObject = GameObject.FindGameObjectWithTag(SymmetryTag(roomAreaDetailType));
            if (roomAreaDetailType == RoomAreaDetailType.Roof ||
                roomAreaDetailType == RoomAreaDetailType.Floor)
            {
                var position = basePosition;
                position.y = symmetryObject.transform.position.y;
                return position;
            }
            else
            {
                var position = basePosition;
                position.x = symmetryObject.transform.position.x;
                return position;
            }
        }

        /// <summary>
        /// Candidate surfaces are tried in order, and Any stops at the first surface where the trap
        /// fits. That surface and its position are written to the captured temporaries and returned
        /// through the out parameters. When nothing fits, the out values stay None and the zero
        /// vector.
        /// </summary>
        private bool CanInstallOther(RoomAreaDetailType roomAreaDetailType, out Vector3 retPosition, out RoomAreaDetailType retRoomAreaDetailType)
        {
            var roomAreaDetailTypes = OtherCandidateRoomAreaDetailType(roomAreaDetailType);
            var gameObjects = GameObject.FindGameObjectsWithTag(Tag.Trap.Core);
            // Unlike CanInstallSymmetry, this list includes this trap itself, so its own bounds
            // can occupy space on the surface being measured.
            var boundsEnumerable = gameObjects.Select(g => g.GetComponent<IBoundsable>().GetBounds());
            var bounds = GetComponent<IBoundsable>().GetBounds();
            // The needed length is the larger of width and height. For example, a size of (1.5,
            // 0.8) needs a gap of 1.5.
            float currentLength = Mathf.Max(bounds.size.x, bounds.size.y);
            Debug.logger.Log($"length: {currentLength}");
            Debug.logger.Log($"count: {gameObjects.Count()}");

            var tempDetailType = RoomAreaDetailType.None;
            var tempPosition = Vector3.zero;

            var result = roomAreaDetailTypes.Any(detailType =>
            {
                var boundsWithRoomAreaDetailType = GameObject.FindGameObjectWithTag(Tag.Room.Area)
                    .GetComponent<IBoundsWithRoomAreaDetailType>();
                var roomAreaBounds = boundsWithRoomAreaDetailType.BoundsWithRoomAreaDetaileType(detailType);
                var boundsTemp = boundsEnumerable.Where(b => b.Intersects(roomAreaBounds));

                // A surface with no intersecting trap accepts the partner at its centre without
                // measuring gaps.
                if (!boundsTemp.Any())
                {
                    tempDetailType = detailType;
                    tempPosition = roomAreaBounds.center;
                    return true;
                }
                
                // Traps are sorted along the surface's running axis: x for floor and roof, y for
                // walls.
                var orderd = boundsTemp.OrderBy(b =>
                {
                    if (detailType == RoomAreaDetailType.Floor || detailType == RoomAreaDetailType.Roof)
                    {
                        // 横
                        return b.center.x;
                    }
                    else
                    {
                        // 縦
                        return b.center.y;
                    }
                }).ToList();
                // Gaps are measured from the area's start edge to the first trap, then between
                // each pair of neighbours, then from the last trap to the end edge, so n traps
                // give n + 1 gaps.
                var spaces = new List<float>();
                spaces.Add(SpaceWithRoomAreaDetailType(roomAreaBounds.min, orderd.First().min, detailType));
                if (orderd.Count() >= 2)
                {
                    orderd.Take(orderd.Count() - 1).ToList().ForEach(b =>
                    {
                        var index = orderd.ToList().IndexOf(b);
                        spaces.Add(SpaceWithRoomAreaDetailType(b.max, orderd[index + 1].min, detailType));
                    });
                }

                spaces.Add(SpaceWithRoomAreaDetailType(orderd.Last().max, roomAreaBounds.max, detailType));
                Debug.logger.Log("compare");
                spaces.ForEach(s =>
                {
                    Debug.logger.Log(s);
                });
                // The first gap that fits wins, and the partner is centred in it. Index 0 measures
                // from the area's min edge, and index i measures from the max of the (i-1)th
                // sorted trap. For example, on a floor from x 0 to 10 with traps spanning 2–3 and
                // 6–7, the gaps are 2, 3 and 3. A length of 2.5 then picks index 1, giving x = 3 +
                // 3/2 = 4.5.
                var isInstallable = spaces.Any(space => space >= currentLength);
                if (isInstallable)
                {
                    tempDetailType = detailType;
                    var space = spaces.Find(s => s >= currentLength);
                    var index = spaces.FindIndex(s => s >= currentLength);
                    if (index == 0)
                    {
                        if (detailType == RoomAreaDetailType.Floor ||
                        detailType == RoomAreaDetailType.Roof)
                        {
                            tempPosition = new Vector3(roomAreaBounds.min.x + space / 2, roomAreaBounds.center.y,
                                roomAreaBounds.center.z);
                        }
                        else
                        {
                            tempPosition = new Vector3(roomAreaBounds.center.x, roomAreaBounds.min.y + space / 2,
                                roomAreaBounds.center.z);
                        }
                    }
                    else
                    {
                        if (detailType == RoomAreaDetailType.Floor ||
                        detailType == RoomAreaDetailType.Roof)
                        {
                            tempPosition = new Vector3(orderd[index - 1].max.x + space / 2, roomAreaBounds.center.y,
                                roomAreaBounds.center.z);
                        }
                        else
                        {
                            tempPosition = new Vector3(roomAreaBounds.center.x, orderd[index - 1].max.y + space / 2,
                                roomAreaBounds.center.z);
                        }

                    }
                }
                return isInstallable;
            });
            
            retPosition = tempPosition;
            retRoomAreaDetailType = tempDetailType;
            return result;
        }

        /// <summary>
        /// Each list tries the opposite surface first, then the two adjacent ones, and the original
        /// surface last. RightWall and any unlisted type fall through to the final list.
        /// </summary>
        private RoomAreaDetailType[] OtherCandidateRoomAreaDetailType(RoomAreaDetailType roomAreaDetailType)
        {
            if (roomAreaDetailType == RoomAreaDetailType.Floor)
            {
                return new[]
                {
                    RoomAreaDetailType.Roof, RoomAreaDetailType.LeftWall, RoomAreaDetailType.RightWall, RoomAreaDetailType.Floor
                };
            }
            if (roomAreaDetailType == RoomAreaDetailType.Roof)
            {
                return new[]
                {
                    RoomAreaDetailType.Floor, RoomAreaDetailType.RightWall, RoomAreaDetailType.LeftWall, RoomAreaDetailType.Roof
                };
            }
            if (roomAreaDetailType == RoomAreaDetailType.LeftWall)
            {
                return new[]
                {
                    RoomAreaDetailType.RightWall, RoomAreaDetailType.Roof, RoomAreaDetailType.Floor, RoomAreaDetailType.LeftWall
                };
            }
            return new[]
            {
                    RoomAreaDetailType.LeftWall, RoomAreaDetailType.Floor, RoomAreaDetailType.Roof, RoomAreaDetailType.RightWall
                };
        }

        /// <summary>
        /// This is the distance along the surface's running axis only, and the absolute value makes
        /// the order of a and b irrelevant.
        /// </summary>
        private float SpaceWithRoomAreaDetailType(Vector3 a, Vector3 b, RoomAreaDetailType roomAreaDetailType)
        {
            if (roomAreaDetailType == RoomAreaDetailType.Floor ||
                roomAreaDetailType == RoomAreaDetailType.Roof)
            {
                return Mathf.Abs(b.x - a.x);
            }
            else
            {
                return Mathf.Abs(b.y - a.y);
            }
        }

        /// <summary>
        /// Called after this trap's release, so when exactly one teleport remains found, that
        /// unpaired teleport is released as well. Any other count leaves teleports untouched.
        /// </summary>
        private void UninstallTeleportsIfNeed()
        {
            var gameObjects = GameObject.FindGameObjectsWithTag(Tag.Trap.Core);
            if (gameObjects.Count(g => g.GetComponent<ITrapCore>().GetTrapType() == TrapType.Teleport) != 1)
            {
                return;
            }
            var teleports = gameObjects.Where(g => g.GetComponent<ITrapCore>().GetTrapType() == TrapType.Teleport);
            teleports.ToList().ForEach(t => GetPrefabPoolManager().Release(t));
        }
    }
}
