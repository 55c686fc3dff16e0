/*
 * Turns each trap type announced by the trap button root into the room areas that type can be
 * placed on, and hands that list to the RoomAreaDrawer on the same object. Start subscribes once;
 * on every emission the stored level for the type is read, the switch picks a per-type builder,
 * and the resulting list is drawn. Each builder returns a fresh list and none reads its level
 * argument, so the areas depend only on the type.
 */
using GARRINO.Common;
using GARRINO.Trap;
using GARRINO.UI.Main;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace GARRINO.Room
{
    public class RoomAreaCore : MonoBehaviour
    {
        void Start()
        {
            var drawer = GetComponent<RoomAreaDrawer>();

            // Single throws unless exactly one object has the trap button root tag.
            GameObject.FindGameObjectsWithTag(Tag.UI.Main.TrapButton.Root).Single().GetComponent<IObservablePrepare>().OnPrepareTrapObservable().Subscribe(trapType => 
            {
                var roomAreas = RoomAreaTypesFromTrapType(trapType);
                drawer.Draw(roomAreas);
            });
        }

        List<RoomAreaType> RoomAreaTypesFromTrapType(TrapType trapType)
        {
            // The level is read from PlayerPrefsManager on every emission, though no builder below
            // uses it.
            var level = PlayerPrefsManager.GetLevelWithTrapType(trapType);
            return RoomAreaTypeWithTrapTypeAndLevel(trapType, level);
        }

        List<RoomAreaType> RoomAreaTypeWithTrapTypeAndLevel(TrapType trapType, int level)
        {
            switch (trapType)
            {
                // None yields an empty list rather than null.
                case TrapType.None: return new List<RoomAreaType>();
                case TrapType.Bomb: return BombRoomAreaTypeWithLevel(level);
                case TrapType.LeftSpring: return LeftSpringRoomAreaTypeWithLevel(level);
                case TrapType.CenterSpring: return CenterSpringRoomAreaTypeWithLevel(level);
                case TrapType.RightSpring: return RightSpringRoomAreaTypeWithLevel(level);
                case TrapType.Spike: return SpikeRoomAreaTypeWithLevel(level);
                case TrapType.Saw: return SawRoomAreaTypeWithLevel(level);
                case TrapType.Axe: return AxeRoomAreaTypeWithLevel(level);
                case TrapType.Absorb: return AbsorbRoomAreaTypeWithLevel(level);
                case TrapType.Teleport: return TeleportRoomAreaTypeWithLevel(level);
                case TrapType.Bow: return BowRoomAreaTypeWithLevel(level);
                case TrapType.MachineGun: return MachineGunRoomAreaTypeWithLevel(level);
                case TrapType.FireGun: return FireGunRoomAreaTypeWithLevel(level);
                case TrapType.Gun: return GunRoomAreaTypeWithLevel(level);
                case TrapType.RocketLauncher: return RocketLauncherRoomAreaTypeWithLevel(level);
            }

            // Reached only for a value with no case above; the caller then passes null to Draw.
            return null;
        }

        /// <summary>
        /// Bomb is the only type allowed on all four areas.
        /// </summary>
        List<RoomAreaType> BombRoomAreaTypeWithLevel(int level)
        {
            var roomAreaTypes = new List<RoomAreaType>();
            roomAreaTypes.Add(RoomAreaType.Floor);
            roomAreaTypes.Add(RoomAreaType.Roof);
            roomAreaTypes.Add(RoomAreaType.Wall);
            roomAreaTypes.Add(RoomAreaType.Back);
            return roomAreaTypes;
        }

        /// <summary>
        /// The three spring types all map to the floor alone.
        /// </summary>
        List<RoomAreaType> LeftSpringRoomAreaTypeWithLevel(int level)
        {
            var roomAreaTypes = new List<RoomAreaType>();
            roomAreaTypes.Add(RoomAreaType.Floor);
            return roomAreaTypes;
        }

        List<RoomAreaType> CenterSpringRoomAreaTypeWithLevel(int level)
        {
            var roomAreaTypes = new List<RoomAreaType>();
            roomAreaTypes.Add(RoomAreaType.Floor);
            return roomAreaTypes;
        }

        List<RoomAreaType> RightSpringRoomAreaTypeWithLevel(int level)
        {
            var roomAreaTypes = new List<RoomAreaType>();
            roomAreaTypes.Add(RoomAreaType.Floor);
            return roomAreaTypes;
        }

        /// <summary>
        /// Spike uses Roof and Wall, the same pair as the shooting types below, listed in the other
        /// order.
        /// </summary>
        List<RoomAreaType> SpikeRoomAreaTypeWithLevel(int level)
        {
            var roomAreaTypes = new List<RoomAreaType>();
            roomAreaTypes.Add(RoomAreaType.Roof);
            roomAreaTypes.Add(RoomAreaType.Wall);
            return roomAreaTypes;
        }

        /// <summary>
        /// Saw, Axe and Absorb each map to the back area only.
        /// </summary>
        List<RoomAreaType> SawRoomAreaTypeWithLevel(int level)
        {
            var roomAreaTypes = new List<RoomAreaType>();
            roomAreaTypes.Add(RoomAreaType.Back);
            return roomAreaTypes;
        }

        List<RoomAreaType> AxeRoomAreaTypeWithLevel(int level)
        {
            var roomAreaTypes = new List<RoomAreaType>();
            roomAreaTypes.Add(RoomAreaType.Back);
            return roomAreaTypes;
        }

        List<RoomAreaType> AbsorbRoomAreaTypeWithLevel(int level)
        {
            var roomAreaTypes = new List<RoomAreaType>();
            roomAreaTypes.Add(RoomAreaType.Back);
            return roomAreaTypes;
        }

        /// <summary>
        /// Bow, MachineGun, FireGun, Gun and RocketLauncher each return Wall then Roof; their
        /// builders are separate, so changing one type's areas means editing only its own method.
        /// </summary>
        List<RoomAreaType> BowRoomAreaTypeWithLevel(int level)
        {
            var roomAreaTypes = new List<RoomAreaType>();
            roomAreaTypes.Add(RoomAreaType.Wall);
            roomAreaTypes.Add(RoomAreaType.Roof);
            return roomAreaTypes;
        }

        /// <summary>
        /// Teleport adds Floor to the Wall and Roof pair; these are the areas whose colliders
        /// PhysicsWallLocator cuts open around teleport traps.
        /// </summary>
        List<RoomAreaType> TeleportRoomAreaTypeWithLevel(int level)
        {
            var roomAreaTypes = new List<RoomAreaType>();
            roomAreaTypes.Add(RoomAreaType.Wall);
            roomAreaTypes.Add(RoomAreaType.Roof);
            roomAreaTypes.Add(RoomAreaType.Floor);
            return roomAreaTypes;
        }

        List<RoomAreaType> MachineGunRoomAreaTypeWithLevel(int level)
        {
            var roomAreaTypes = new List<RoomAreaType>();
            roomAreaTypes.Add(RoomAreaType.Wall);
            roomAreaTypes.Add(RoomAreaType.Roof);
            return roomAreaTypes;
        }

        List<RoomAreaType> FireGunRoomAreaTypeWithLevel(int level)
        {
            var roomAreaTypes = new List<RoomAreaType>();
            roomAreaTypes.Add(RoomAreaType.Wall);
            roomAreaTypes.Add(RoomAreaType.Roof);
            return roomAreaTypes;
        }

        List<RoomAreaType> GunRoomAreaTypeWithLevel(int level)
        {
            var roomAreaTypes = new List<RoomAreaType>();
            roomAreaTypes.Add(RoomAreaType.Wall);
            roomAreaTypes.Add(RoomAreaType.Roof);
            return roomAreaTypes;
        }

        List<RoomAreaType> RocketLauncherRoomAreaTypeWithLevel(int level)
        {
            var roomAreaTypes = new List<RoomAreaType>();
            roomAreaTypes.Add(RoomAreaType.Wall);
            roomAreaTypes.Add(RoomAreaType.Roof);
            return roomAreaTypes;
        }
    }
}
