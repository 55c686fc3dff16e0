/*
 * Drives the level-up screen: it reads the money, amount and trap master tables once, pushes an
 * UpdateData record per button (level, next cost and Enable/Disable/Lock state) and the current
 * point total to observers, and turns LevelUp requests into point deductions and level increments
 * saved through PlayerPrefsManager. Observers first obtain the point and update streams from the
 * getters, which create the subjects lazily; Initialize then emits into them and wires the
 * level-up pipeline. Each level-up is routed by button type to one spending handler, after which
 * every button record is recomputed from the new saved values. A successful purchase triggers the
 * same recompute.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UniRx;
using Tulip;
using GARRINO.Common;
using GARRINO.Trap;
using System.Collections.Generic;
using System.Linq;

namespace GARRINO.Core
{
    public class LevelUpCore
    {
        /// <summary>
        /// Point total, created lazily by OnChangePointObservable; Initialize emits into it without
        /// a null check, so that getter has to be called first or the emit throws
        /// NullReferenceException.
        /// </summary>
        private Subject<int> _pointStream;
        /// <summary>
        /// Per-button records, with the same lazy creation and requirement as the point stream; a
        /// Subject does not replay, so a subscriber attached after Initialize misses the initial
        /// records.
        /// </summary>
        private Subject<UpdateData> _updateDataStream;
        /// <summary>
        /// Created in Initialize, so LevelUp called before Initialize finds it null.
        /// </summary>
        private Subject<LevelUpButtonType> _levelUpStream;
        /// <summary>
        /// Button-state map stream, created lazily by OnChangeButtonStateObservable.
        /// </summary>
        private Subject<Dictionary<LevelUpButtonType, LevelUpButtonState>> _buttonStateStream;

        #region Interface

        /// <summary>
        /// The master lists read here are captured by every handler below, so the tables are read
        /// once per Initialize; owner only scopes the purchase subscription.
        /// </summary>
        public void Initialize(Component owner)
        {
            var commonController = SingletonMonoBehaviour<CommonController>.Instance;

            var moneyAndAmountMasters = commonController.GetMoneyAndAmountMasters();
            var trapMasters = commonController.GetTrapMasters();

            // Casts each index from 0 to the member count minus one to TrapType, which covers the
            // members only if they are numbered from 0 without gaps; None is dropped, so each
            // remaining trap gets one record.
            var trapTypes = Enumerable.Range(0, Enum.GetValues(typeof(TrapType)).Length)
                    .Select((int index) =>
                    {
                        return (TrapType)index;
                    })
                    .Where((TrapType type) => type != TrapType.None)
                    .ToList();

            trapTypes.ForEach((TrapType t) =>
            {
                var type = ConvertFromTrapTypeToLevelUpButtonType(t);
                _updateDataStream.OnNext(GetTrapUpdateData(type, trapMasters));
            });

            _updateDataStream.OnNext(GetMoneyUpdateData(moneyAndAmountMasters));
            _updateDataStream.OnNext(GetAmountUpdateData(moneyAndAmountMasters));

            // Initial point total for the display.
            _pointStream.OnNext(PlayerPrefsManager.Point);

            _levelUpStream = new Subject<LevelUpButtonType>();

            // The three routing filters are disjoint, so each request reaches exactly one spending
            // handler; they are subscribed before the refresh at the end, and a Subject notifies
            // observers in subscription order, so the refresh sees the already-updated level and
            // points.
            _levelUpStream
                .Where((LevelUpButtonType t) => t == LevelUpButtonType.Money)
                .Subscribe((LevelUpButtonType type) =>
                {
                    // Cost comes from the row for the current level: at MoneyLevel 3 the row with
                    // level 3 prices the step to 4. First throws InvalidOperationException if no
                    // row has that level, and this handler deducts without comparing against the
                    // balance.
                    var cost = moneyAndAmountMasters.First(d => d.level == PlayerPrefsManager.MoneyLevel).moneyLevelUpPointCost;

                    PlayerPrefsManager.Point -= cost;
                    PlayerPrefsManager.MoneyLevel++;

                    _pointStream.OnNext(PlayerPrefsManager.Point);
                });

            _levelUpStream
                .Where((LevelUpButtonType t) => t == LevelUpButtonType.Amount)
                .Subscribe((LevelUpButtonType type) =>
                {
                    var cost = moneyAndAmountMasters.First(d => d.level == PlayerPrefsManager.AmountLevel).amountLevelUpPointCost;

                    PlayerPrefsManager.Point -= cost;
                    PlayerPrefsManager.AmountLevel++;

                    _pointStream.OnNext(PlayerPrefsManager.Point);
                });

            _levelUpStream
                .Where((LevelUpButtonType t) => t != LevelUpButtonType.Money && t != LevelUpButtonType.Amount)
                .Subscribe((LevelUpButtonType type) =>
                {
                    // Button values sit one below TrapType values, so the button is shifted back
                    // to its trap before reading that trap's saved level.
                    var trapType = ConvertFromLevelUpButtonTypeToTrapType(type);
                    var level = PlayerPrefsManager.GetLevelWithTrapType(trapType);

                    // Trap masters hold rows for every trap; rows are matched by name against the
                    // enum member's text, then by the current level.
                    var cost = trapMasters.Where(d => d.name == trapType.ToString()).First(d => d.level == level).levelUpPointCost;

                    PlayerPrefsManager.Point -= cost;
                    PlayerPrefsManager.SetLevelWithTrapType(trapType, level + 1);

                    _pointStream.OnNext(PlayerPrefsManager.Point);
                });

            _levelUpStream
                .Subscribe((LevelUpButtonType type) =>
                {
                    UpdateAllData(moneyAndAmountMasters: moneyAndAmountMasters, trapMasters: trapMasters);
                });

            // A completed purchase can change the point total, so every button is recomputed.
            // The purchaser outlives the screen, so the subscription ends with the owner that hands it in.
            SingletonMonoBehaviour<CommonController>.Instance.OnSuccessPurchaseAsObservable()
                .Subscribe((Unit _) =>
                {
                    UpdateAllData(moneyAndAmountMasters: moneyAndAmountMasters, trapMasters: trapMasters);
                }).AddTo(owner);
        }

        /// <summary>
        /// Creates the subject on the first call; later calls return the same instance.
        /// </summary>
        public IObservable<int> OnChangePointObservable()
        {
            return _pointStream ?? (_pointStream = new Subject<int>());
        }

        public IObservable<UpdateData> OnChangeLevelCostTypeObservable()
        {
            return _updateDataStream ?? (_updateDataStream = new Subject<UpdateData>());
        }

        public IObservable<Dictionary<LevelUpButtonType, LevelUpButtonState>> OnChangeButtonStateObservable()
        {
            return _buttonStateStream ?? (_buttonStateStream = new Subject<Dictionary<LevelUpButtonType, LevelUpButtonState>>());
        }

        /// <summary>
        /// Pushes the request through the routing handlers wired in Initialize and then through the
        /// full refresh.
        /// </summary>
        public void LevelUp(LevelUpButtonType type)
        {
            _levelUpStream.OnNext(type);
        }
        #endregion

        #region Private

        /// <summary>
        /// Emits the same records as Initialize, in a different order: money and amount first, then
        /// traps.
        /// </summary>
        private void UpdateAllData(List<MoneyAndAmountMaster> moneyAndAmountMasters, List<TrapMaster> trapMasters)
        {
            _updateDataStream.OnNext(GetMoneyUpdateData(moneyAndAmountMasters));
            _updateDataStream.OnNext(GetAmountUpdateData(moneyAndAmountMasters));

            var trapTypes = Enumerable.Range(0, Enum.GetValues(typeof(TrapType)).Length)
                .Select((int index) =>
                {
                    return (TrapType)index;
                })
                .Where((TrapType type) => type != TrapType.None)
                .ToList();

            trapTypes.ForEach((TrapType type) =>
            {
                var buttonType = ConvertFromTrapTypeToLevelUpButtonType(type);
                _updateDataStream.OnNext(GetTrapUpdateData(buttonType, trapMasters));
            });
        }

        /// <summary>
        /// Offset of one between the enums: TrapType value 1 becomes button value 0 and value 3
        /// becomes 2; ConvertFromLevelUpButtonTypeToTrapType adds the one back, so the two
        /// round-trip.
        /// </summary>
        private LevelUpButtonType ConvertFromTrapTypeToLevelUpButtonType(TrapType type)
        {
            return (LevelUpButtonType)((int)type - 1);
        }

        private TrapType ConvertFromLevelUpButtonTypeToTrapType(LevelUpButtonType type)
        {
            return (TrapType)((int)type + 1);
        }

        /// <summary>
        /// Enable when the saved point total covers the current level's cost, else Disable; with a
        /// cost of 100, 120 points gives Enable and 80 gives Disable.
        /// </summary>
        private UpdateData GetMoneyUpdateData(List<MoneyAndAmountMaster> moneyAndAmountMasters)
        {
            var dataForMoney = new UpdateData();
            dataForMoney.type = LevelUpButtonType.Money;
            dataForMoney.level = PlayerPrefsManager.MoneyLevel;
            dataForMoney.cost = moneyAndAmountMasters.First(d => d.level == dataForMoney.level).moneyLevelUpPointCost;
            dataForMoney.state = PlayerPrefsManager.Point >= dataForMoney.cost ? LevelUpButtonState.Enable : LevelUpButtonState.Disable;

            return dataForMoney;
        }

        private UpdateData GetAmountUpdateData(List<MoneyAndAmountMaster> moneyAndAmountMasters)
        {
            var dataForAmount = new UpdateData();
            dataForAmount.type = LevelUpButtonType.Amount;
            dataForAmount.level = PlayerPrefsManager.AmountLevel;
            dataForAmount.cost = moneyAndAmountMasters.First(d => d.level == dataForAmount.level).amountLevelUpPointCost;
            dataForAmount.state = PlayerPrefsManager.Point >= dataForAmount.cost ? LevelUpButtonState.Enable : LevelUpButtonState.Disable;

            return dataForAmount;
        }

        /// <summary>
        /// Lock takes precedence over affordability: a locked trap reports Lock even when the
        /// points would cover the cost.
        /// </summary>
        private UpdateData GetTrapUpdateData(LevelUpButtonType type, List<TrapMaster> trapMasters)
        {
            var trapType = ConvertFromLevelUpButtonTypeToTrapType(type);
            var data = new UpdateData();

            data.level = PlayerPrefsManager.GetLevelWithTrapType(trapType);
            data.cost = trapMasters.Where(d => d.name == trapType.ToString()).First(d => d.level == data.level).levelUpPointCost;
            data.type = type;

            if (SingletonMonoBehaviour<CommonController>.Instance.GetNameAndUnlockCore().GetIsLock(ConvertFromLevelUpButtonTypeToTrapType(data.type)))
            {
                data.state = LevelUpButtonState.Lock;
            }
            else
            {
                data.state = PlayerPrefsManager.Point >= data.cost ? LevelUpButtonState.Enable : LevelUpButtonState.Disable;
            }

            return data;
        }

        /// <summary>
        /// Builds one state per button type in enum order. Money and Amount report Disable once
        /// their level equals MaxLevel; traps report Lock first, then Disable at MaxLevel or above,
        /// and otherwise compare points with the current level's cost.
        /// </summary>
        private Dictionary<LevelUpButtonType, LevelUpButtonState> GetButtonStates(List<TrapMaster> trapMasters, List<MoneyAndAmountMaster> moneyAndAmountMasters)
        {
            var dic = new Dictionary<LevelUpButtonType, LevelUpButtonState>();

            Enumerable.Range(0, Enum.GetValues(typeof(LevelUpButtonType)).Length)
                      .ToList()
                      .ForEach((int index) =>
                      {
                          // Indices are cast straight to LevelUpButtonType, so this covers the
                          // members only when they are numbered from 0 without gaps.
                          var type = (LevelUpButtonType)index;

                          if (type == LevelUpButtonType.Money || type == LevelUpButtonType.Amount)
                          {
                              var MaxLevel = 10;

                              if (type == LevelUpButtonType.Money)
                              {
                                  var level = PlayerPrefsManager.MoneyLevel;

                                  if (level == MaxLevel)
                                  {
                                      dic.Add(LevelUpButtonType.Money, LevelUpButtonState.Disable);
                                      // return leaves only this lambda call; ForEach moves on to
                                      // the next type.
                                      return;
                                  }

                                  var levelUpPointCost = moneyAndAmountMasters.First(d => d.level == level).moneyLevelUpPointCost;
                                  dic.Add(LevelUpButtonType.Money, PlayerPrefsManager.Point >= levelUpPointCost ? LevelUpButtonState.Enable : LevelUpButtonState.Disable);
                              }
                              else
                              {
                                  var level = PlayerPrefsManager.AmountLevel;

                                  if (level == MaxLevel)
                                  {
                                      dic.Add(LevelUpButtonType.Amount, LevelUpButtonState.Disable);
                                      return;
                                  }

                                  var levelUpPointCost = moneyAndAmountMasters.First(d => d.level == level).amountLevelUpPointCost;
                                  dic.Add(LevelUpButtonType.Amount, PlayerPrefsManager.Point >= levelUpPointCost ? LevelUpButtonState.Enable : LevelUpButtonState.Disable);
                              }
                          }
                          else
                          {
                              var MaxLevel = 10;

                              var trapType = ConvertFromLevelUpButtonTypeToTrapType(type);
                              var level = PlayerPrefsManager.GetLevelWithTrapType(trapType);

                              if (SingletonMonoBehaviour<CommonController>.Instance.GetNameAndUnlockCore().GetIsLock(trapType))
                              {
                                  dic.Add(type, LevelUpButtonState.Lock);
                                  return;
                              }

                              if (level >= MaxLevel)
                              {
                                  dic.Add(type, LevelUpButtonState.Disable);
                                  return;
                              }

                              var point = PlayerPrefsManager.Point;
                              var levelUpPointCost = trapMasters.Where(d => d.name == trapType.ToString()).First(d => d.level == level).levelUpPointCost;

                              dic.Add(type, point >= levelUpPointCost ? LevelUpButtonState.Enable : LevelUpButtonState.Disable);
                          }
                      });

            return dic;
        }
        #endregion
    }

    /// <summary>
    /// Plain record for one button: its type, saved level, cost of the next level-up and display
    /// state.
    /// </summary>
    public class UpdateData
    {
        public LevelUpButtonType type;
        public int level;
        public int cost;
        public LevelUpButtonState state;
    }
}
