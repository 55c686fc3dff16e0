/*
 * Tracks mission progress within a run. Setup takes the mission rows, and OnDamage appends each
 * hit to a log and reruns the times, combo and damage checks against it. Complete marks a mission
 * done in PlayerPrefs, adds it to the run's list and emits its text on the completion stream.
 * Weapon numbers in missions are trap master ids, which CommonController's trap masters resolve to
 * a TrapType. Reset clears the run's log and completed list but not the saved done flags.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System;
using System.Linq;
using GARRINO.Common;
using GARRINO.Trap;
using Tulip;
using Tulip.Extensions;

namespace GARRINO.Core 
{
	[Serializable]
	/// <summary>
	/// Class mission core.
	/// </summary>
	public class MissionCore
	{
        // MARK: Fields

        #region Fields

        List<HitParameter> _hitParameterLog;
        /// <summary>
        /// _completedMissions holds only missions completed since the last Setup or Reset, and
        /// GetMissionBonus sums their rewardpoint (0 when empty).
        /// </summary>
        List<MissionMaster> _missions;
        List<MissionMaster> _completedMissions;
        Subject<int> _totalDamageStream;
        Subject<string> _completeStream;

        #endregion



        // MARK: Methods

        #region Public Methods

        public void Setup(List<MissionMaster> missions)
        {
            _missions = missions;

            Debug.Log("---------- load mission master ----------");
            _missions.ForEach(mission =>
            {
                Debug.Log(mission.ToString());
            });

            _completedMissions = new List<MissionMaster>();
            _hitParameterLog = new List<HitParameter>();
        }

        public void Reset()
        {
            _hitParameterLog.Clear();
            _completedMissions.Clear();
        }

        public void OnDamage(HitParameter data)
        {
            Debug.Log(data.ToString());

            // The hit is logged before the checks run so that every check sees it.
            _hitParameterLog.Add(data);
                                   
            CheckTimes();
            CheckCombo();
            CheckDamage();
        }

        public int GetMissionBonus()
        {
            return _completedMissions.Sum(mission => mission.rewardpoint);
        }

        #endregion



        #region Private Methods

        /// <summary>
        /// Damage missions have nonzero damage. When weapon1 is set, only hits of that trap type
        /// count: hits of 30 and 50 of that type plus 20 of another sum to 80 and complete a
        /// mission needing 80. When weapon1 is 0, every hit's damage counts.
        /// </summary>
        void CheckDamage()
        {
            var damageMissions = _missions.Where(mission => mission.damage != 0);

            // 複合条件の場合
            damageMissions.Where(mission => !PlayerPrefsManager.GetDoneMission(mission.number))
            .Where(mission => mission.weapon1 != 0)
            .ForEach(mission =>
            {
                var sum = _hitParameterLog
                    .Where(log => IsSameTrapType(log.type, mission.weapon1))
                    .Select(log => log.damage).Sum();

                if (sum >= mission.damage)
                {
                    Complete(mission);
                }
            });

            // 単一条件の場合
            var noWeapon1Damage = damageMissions.Where(mission => mission.weapon1 == 0);
            noWeapon1Damage.Where(mission => !PlayerPrefsManager.GetDoneMission(mission.number))
            .Where(mission => 
            {
                return _hitParameterLog.Select(log => log.damage).Sum() >= mission.damage;
            })
            .ForEach(mission =>
            {
                Complete(mission);
            });

        }

        void CheckTimes()
        {
            var timesMissions = _missions.Where(mission => mission.times != 0);

            // Keeps the first logged hit for each trapID, so one trap hitting several times counts
            // once: trapIDs 1, 1, 2 give two entries.
            var distinctHitDataLog = new List<HitParameter>();
            _hitParameterLog.ForEach(data =>
            {
                if (!distinctHitDataLog.Any(d => d.trapID == data.trapID))
                { 
                    distinctHitDataLog.Add(data);
                }
            });

            timesMissions.Where(mission => !PlayerPrefsManager.GetDoneMission(mission.number))
            .Where(mission => mission.times <= distinctHitDataLog.Count)
            .Where(mission => 
            {
                // A times mission completes once at least that many distinct traps of weapon1's
                // type have hit.
                return mission.times <=
                    distinctHitDataLog.Where(data => 
                    { 
                        return IsSameTrapType(data.type, mission.weapon1); 
                    }).Count();
            })
            .ForEach(mission =>
            {
                Complete(mission);
            });
        }

        void CheckCombo()
        {
            // Missions with neither damage nor times are combos, and a weapon3 of 0 marks a
            // two-hit combo.
            var comboMissions = _missions.Where(mission => mission.damage == 0 && mission.times == 0);
            // Two-hit combos compare the last two hits in order, the second-to-last against
            // weapon1 and the last against weapon2; a log ending A, B completes a combo of A then
            // B but not B then A.
            var twiceMissions = comboMissions.Where(mission => mission.weapon3 == 0);
            // Three-hit combos match the last three hits against weapon1, weapon2 and weapon3 in
            // the same way; the count filters keep the index reads inside the log.
            var threeMissions = comboMissions.Where(mission => mission.weapon3 != 0);

            // 2連発
            twiceMissions.Where(mission => !PlayerPrefsManager.GetDoneMission(mission.number))
            .Where(mission => { return 2 <= _hitParameterLog.Count; })
            .Where(mission => { return IsSameTrapType(_hitParameterLog[_hitParameterLog.Count-2].type, mission.weapon1); })
            .Where(mission => { return IsSameTrapType(_hitParameterLog[_hitParameterLog.Count-1].type, mission.weapon2); })
            .ForEach(mission => 
            {
                Complete(mission);
            });

            // 3連発
            threeMissions.Where(mission => !PlayerPrefsManager.GetDoneMission(mission.number))
            .Where(mission => { return 3 <= _hitParameterLog.Count; })
            .Where(mission => { return IsSameTrapType(_hitParameterLog[_hitParameterLog.Count-3].type, mission.weapon1); })
            .Where(mission => { return IsSameTrapType(_hitParameterLog[_hitParameterLog.Count-2].type, mission.weapon2); })
            .Where(mission => { return IsSameTrapType(_hitParameterLog[_hitParameterLog.Count-1].type, mission.weapon3); })
            .ForEach(mission => 
            {
                Complete(mission);
            });
        }

        /// <summary>
        /// The three spring variants count as one type: a CenterSpring hit matches a weapon whose
        /// trap master is named LeftSpring. Any other pair must be equal.
        /// </summary>
        bool IsSameTrapType(TrapType hitTrapType, int weaponNumber)
        {
            var trapType = ConvertTrapTypeFromWeaponNumber(weaponNumber);
            if (hitTrapType == TrapType.LeftSpring || hitTrapType == TrapType.CenterSpring || hitTrapType == TrapType.RightSpring)
            {
                if (trapType == TrapType.LeftSpring || trapType == TrapType.CenterSpring || trapType == TrapType.RightSpring)
                {
                    return true;
                }
            }
            return hitTrapType == trapType;
        }

        TrapType ConvertTrapTypeFromWeaponNumber(int weaponNumber)
        {
            // First throws if no trap master has this id, and Enum.Parse throws if the trap
            // master's name is not a TrapType member.
            var trapMaster = SingletonMonoBehaviour<CommonController>.Instance.GetTrapMasters().First(m => m.id == weaponNumber);
            return (TrapType)Enum.Parse(typeof(TrapType), trapMaster.name);
        }

        int ComboCout(MissionMaster mission)
        {
            // Number of hits the combo needs: 3 when weapon3 is set, otherwise 2.
            if (mission.weapon3 != 0)
            {
                return 3;
            }
            return 2;
        }

        void Complete(MissionMaster mission)
        {
            // The checks filter on this PlayerPrefs flag, so it is set before the mission is
            // recorded and announced.
            PlayerPrefsManager.SetDoneMission(mission.number);
            _completedMissions.Add(mission);

            Debug.Log("mission complete!\n" + mission.ToString());
            _completeStream.OnNext(mission.mission);
        }

        public IObservable<string> OnCompleteObservable()
        {
            // Complete emits on this subject, so it has to be obtained here before the first
            // mission completes.
            return _completeStream ?? (_completeStream = new Subject<string>());
        }

        public List<MissionMaster> GetMissions() { return _missions; }

        #endregion

	}
}
