/*
 * Builds one button per trap type under a tagged UI container and keeps each button's state (lock,
 * enable, select or disable) in step with unlock status, game state, the clear button, the install
 * amount and the wallet. Start creates the presenters from trap master data and wires each click
 * to mark that button selected and push its type through the prepare stream. It then subscribes to
 * the game-state, clear, amount and money streams, and each handler rebuilds the button states.
 * Money and amount are cached in locals that every closure captures, so each handler calls
 * DisablePresentersIfNeed with the latest pair. _prepareStream is created only by
 * OnPrepareTrapObservable, yet Start emits on it at once, so that method must run before Start.
 */
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.Trap;
using System;
using System.Collections.Generic;
using System.Linq;
using Tulip;
using Tulip.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GARRINO.UI.Main
{
    public class TrapButtonPresenterManager : MonoBehaviour, IObservablePrepare
    {
        [SerializeField]
        GameObject _trapButtonPrefab;

        [SerializeField]
        TrapType _currentTrapType;

        /// <summary>
        /// Emits the trap type to prepare, where TrapType.None means nothing is prepared; it stays
        /// null until OnPrepareTrapObservable creates it.
        /// </summary>
        Subject<TrapType> _prepareStream;

        #region MonoBehaviour

        void Start()
        {
            var common = SingletonMonoBehaviour<CommonController>.Instance;
            var content = GameObject.FindWithTag(Tag.UI.Main.TrapButton.Content);
            var presenters = new List<KeyValuePair<TrapType, TrapButtonPresenter>>();

            var masters = common.GetTrapMasters();

            // Keeps the first master for each id, so the lookup by id below sees a single entry
            // per id.
            var deleteDuplicateById = masters.GroupBy(master => master.id)
                                             .Select(Enumerable.FirstOrDefault)
                                             .ToList();

            // One enum value gets no button, and ids are numbered from 1 through fixedIndex, so
            // with 5 enum values the loop makes buttons for ids 1 to 4.
            var trapLen = Enum.GetValues(typeof(TrapType)).Length - 1;
            // Casting 0..n-1 to TrapType yields every member only if the enum values run
            // contiguously from 0.
            var trapTypes = Enumerable.Range(0, Enum.GetValues(typeof(TrapType)).Length)
                                      .Select(index => (TrapType)index)
                                      .ToList();

            // Both stay 0 until the amount and wallet streams emit, and the closures below read
            // and write these shared locals.
            int cachedMoney = 0;
            int cachedAmount = 0;
            Enumerable.Range(0, trapLen).ForEach(index =>
            {
                var fixedIndex = index + 1;
                // First throws if no master has this id, or, on the next line, if no TrapType name
                // equals the master's name.
                var targetMaster = deleteDuplicateById.First(master => master.id == fixedIndex);
                var type = trapTypes.First(t => t.ToString() == targetMaster.name);

                var go = Instantiate(_trapButtonPrefab, content.transform);
                var presenter = go.GetComponent<TrapButtonPresenter>();
                presenter.Init(type);

                if (common.GetNameAndUnlockCore().GetIsLock(type))
                {
                    presenter.ChangeState(new TrapButtonStateLock());
                }
                else
                {
                    presenter.ChangeState(new TrapButtonStateEnable());
                }

                // ThrottleFirst drops repeat clicks inside the interval, and clicks are ignored
                // until the tutorial is done.
                presenter.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(Consts.s_clickInterval)).Where(_ => PlayerPrefsManager.DoneTutorial).Subscribe(_ =>
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(SEType.SelectTrap);

                    // Every unlocked button is reset to Enable and the unaffordable ones are
                    // disabled; the clicked button is set to Select last, so it ends selected even
                    // if that check disabled it.
                    var unlockedPresenters = presenters.Where(p => !common.GetNameAndUnlockCore().GetIsLock(p.Key)).ToList();
                    unlockedPresenters.ForEach(unlocked => unlocked.Value.ChangeState(new TrapButtonStateEnable()));
                    
                    DisablePresentersIfNeed(cachedMoney, cachedAmount, unlockedPresenters);

                    presenter.ChangeState(new TrapButtonStateSelect());

                    _prepareStream.OnNext(type);
                    _currentTrapType = type;
                });

                var kvp = new KeyValuePair<TrapType, TrapButtonPresenter>(type, presenter);
                presenters.Add(kvp);
            });

            // StartWith(Stop) makes the Stop handler run during Start to set the initial states,
            // and Publish().RefCount() lets both filters share one upstream subscription.
            var gameStates = GameObject.FindGameObjectWithTag(Tag.Core.MainController).GetComponent<IObservableGameState>().OnGameStateObservable().StartWith(GameState.Stop).Publish().RefCount();
            gameStates.Where(state => state == GameState.Play).Subscribe(state =>
            {
                // While playing, unlocked buttons are disabled and locked ones keep their Lock
                // state.
                presenters.Where(kvp => !common.GetNameAndUnlockCore().GetIsLock(kvp.Key)).ForEach(kvp => kvp.Value.ChangeState(new TrapButtonStateDisable()));
            });

            gameStates.Where(state => state == GameState.Stop).Subscribe(state =>
            {
                // The selection is cleared before the states are rebuilt, so the Select step below
                // matches no button unless one has type None.
                _currentTrapType = TrapType.None;
                _prepareStream.OnNext(_currentTrapType);

                var locked = presenters.Where(kvp => common.GetNameAndUnlockCore().GetIsLock(kvp.Key)).ToList();
                locked.ForEach(kvp => kvp.Value.ChangeState(new TrapButtonStateLock()));

                var unlocked = presenters.Where(kvp => !common.GetNameAndUnlockCore().GetIsLock(kvp.Key)).ToList();
                unlocked.ForEach(kvp => kvp.Value.ChangeState(new TrapButtonStateEnable()));
                unlocked.Where(kvp => kvp.Key == _currentTrapType).ForEach(kvp => kvp.Value.ChangeState(new TrapButtonStateSelect()));

                DisablePresentersIfNeed(cachedMoney, cachedAmount, unlocked);
            });

            GameObject.FindGameObjectWithTag(Tag.UI.Main.ClearButton).GetComponent<IObservableClear>().OnClearObservable().Subscribe(_ =>
            {
                // Same rebuild as on Stop, but _currentTrapType is kept, so the selected button
                // stays highlighted even though None is emitted.
                var locked = presenters.Where(kvp => common.GetNameAndUnlockCore().GetIsLock(kvp.Key)).ToList();
                locked.ForEach(kvp => kvp.Value.ChangeState(new TrapButtonStateLock()));

                var unlocked = presenters.Where(kvp => !common.GetNameAndUnlockCore().GetIsLock(kvp.Key)).ToList();
                unlocked.ForEach(kvp => kvp.Value.ChangeState(new TrapButtonStateEnable()));
                unlocked.Where(kvp => kvp.Key == _currentTrapType).ForEach(kvp => kvp.Value.ChangeState(new TrapButtonStateSelect()));

                _prepareStream.OnNext(TrapType.None);
            });

            GameObject.FindGameObjectWithTag(Tag.Core.Amount).GetComponent<IAmount>().OnObservableAmount().Subscribe(amount =>
            {
                // The cached amount is updated before the rebuild, so the check uses this value
                // together with the last money value.
                cachedAmount = amount;
                var unlocked = presenters.Where(kvp => !common.GetNameAndUnlockCore().GetIsLock(kvp.Key)).ToList();
                unlocked.ForEach(kvp => kvp.Value.ChangeState(new TrapButtonStateEnable()));
                unlocked.Where(kvp => kvp.Key == _currentTrapType).ForEach(kvp => kvp.Value.ChangeState(new TrapButtonStateSelect()));
                DisablePresentersIfNeed(cachedMoney, cachedAmount, unlocked);
            });

            GameObject.FindGameObjectWithTag(Tag.Core.Wallet).GetComponent<IWallet>().OnObservableMoney().Subscribe(money =>
            {
                cachedMoney = money;
                var unlocked = presenters.Where(kvp => !common.GetNameAndUnlockCore().GetIsLock(kvp.Key)).ToList();
                unlocked.ForEach(kvp => kvp.Value.ChangeState(new TrapButtonStateEnable()));
                unlocked.Where(kvp => kvp.Key == _currentTrapType).ForEach(kvp => kvp.Value.ChangeState(new TrapButtonStateSelect()));
                DisablePresentersIfNeed(cachedMoney, cachedAmount, unlocked);
            });

            var amountCore = GameObject.FindGameObjectWithTag(Tag.Core.Amount).GetComponent<IAmount>();
            // Fetch is called only after the handlers above have subscribed.
            amountCore.Fetch();

            var wallet = GameObject.FindGameObjectWithTag(Tag.Core.Wallet).GetComponent<IWallet>();
            wallet.Fetch();
        }

        #endregion

        #region Action

        /// <summary>
        /// Runs three checks in order. If no more traps can be installed, every given button is
        /// disabled, None is emitted and the method returns. Otherwise a button is disabled when
        /// its install cost at the player's current level for that type exceeds money; for example,
        /// money 100 against cost 150 disables it. If that button was the current one, None is
        /// emitted, but _currentTrapType is left unchanged.
        /// </summary>
        private void DisablePresentersIfNeed(int money, int amount, List<KeyValuePair<TrapType, TrapButtonPresenter>> presenters)
        {
            var amountCore = GameObject.FindGameObjectWithTag(Tag.Core.Amount).GetComponent<IAmount>();
            if (!amountCore.CanInstallMore())
            {
                presenters.ForEach(kvp => kvp.Value.ChangeState(new TrapButtonStateDisable()));
                _prepareStream.OnNext(TrapType.None);
                return;
            }

            var masters = SingletonMonoBehaviour<CommonController>.Instance.GetTrapMasters();
            presenters.ForEach(kvp =>
            {
                var targetMasters = masters.Where(m => m.name == kvp.Key.ToString());
                // First throws if no master matches this type's current level.
                var targetMaster = targetMasters.First(m => m.level == PlayerPrefsManager.GetLevelWithTrapType(kvp.Key));

                if (targetMaster.installMoneyCost > money)
                {
                    kvp.Value.ChangeState(new TrapButtonStateDisable());

                    if (kvp.Key == _currentTrapType)
                    {
                        _prepareStream.OnNext(TrapType.None);
                    }
                }
            });

            var traps = GameObject.FindGameObjectsWithTag(Tag.Trap.Core).Select(go => go.GetComponent<ITrapCore>());
            var teleportCount = traps.Count(trap => trap.GetTrapType() == TrapType.Teleport);
            // Once two Teleport traps are in the scene, the Teleport button is disabled; First
            // throws if the list holds no Teleport entry.
            if (teleportCount >= 2)
            {
                presenters.First(kvp => kvp.Key == TrapType.Teleport).Value.ChangeState(new TrapButtonStateDisable());
            }
        }

        #endregion

        #region IObservablePrepare

        public IObservable<TrapType> OnPrepareTrapObservable()
        {
            // Creates the subject on first call and returns the same one afterwards.
            return _prepareStream ?? (_prepareStream = new Subject<TrapType>());
        }

        #endregion

        /// <summary>
        /// Emits the type and records it as current without changing any button state.
        /// </summary>
        public void ForcePrepare(TrapType type)
        {
            _prepareStream.OnNext(type);
            _currentTrapType = type;
        }
    }
}
