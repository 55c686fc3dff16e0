/*
 * Holds each trap type's display name and the damage needed to unlock it; Setup parses them from a
 * JSON array, and the other methods look them up by type.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using SimpleJSON;
using GARRINO.Trap;
using GARRINO.Common;

namespace GARRINO.Core 
{
	/// <summary>
	/// Class name and unlock core.
	/// </summary>
	public class NameAndUnlockCore
	{
        List<NameAndUnlockMaster> _nameAndUnlockMasters;

        public void Setup(string data) 
        {
            var json = SimpleJSON.JSON.Parse(data);
            _nameAndUnlockMasters = new List<NameAndUnlockMaster>();
            json.Children.ToList().ForEach(child =>
            {
                var master = new NameAndUnlockMaster();
                master.damage = child["unlockDamage"].AsInt;
                master.name = (string)child["name"];
                // Enum.Parse throws on a type string that is not a TrapType member, which stops
                // the whole setup.
                master.type = this.TrapTypeWithString((string)child["type"]);
                _nameAndUnlockMasters.Add(master);
            });

            Debug.Log("---------- load name and unlock master ----------");
            _nameAndUnlockMasters.ForEach(master => {
                Debug.Log(master.ToString());
            });
        }

        TrapType TrapTypeWithString(string str)
        {
            return (TrapType)System.Enum.Parse(typeof(TrapType), str);
        }

        // true: locked.
        public bool GetIsLock(TrapType type)
        {
            if (PlayerPrefsManager.IsForceUnlock) { return false; } // 強制アンロック

            // A type stays locked while its unlock damage exceeds the saved max damage:
            // unlockDamage 500 is unlocked at MaxDamage 500 and locked at 499. First throws if the
            // type has no entry.
            var master = this._nameAndUnlockMasters.First(m => m.type == type);
            return master.damage > PlayerPrefsManager.MaxDamage;
        }

        public string GetName(TrapType type)
        {
            // Same lookup as GetIsLock; if a type appears twice, the first entry wins.
            var master = this._nameAndUnlockMasters.First(m => m.type == type);
            return master.name;
        }

        public List<NameAndUnlockMaster> GetNameAndUnlockMasters() { return _nameAndUnlockMasters; }
	}
}
