/*
 * Loads the master tables, either from text assets bundled under Resources or from seven network
 * downloads, and hands each one to its owner: scenario and game-over text to ScenarioCore,
 * missions to MissionCore, trap and cost/amount rows to lists, name/unlock data to
 * NameAndUnlockCore and ad settings to AdSelector. OnInitObservable runs first, and
 * UpdateMasterData later refreshes from the network once the stored update time is over three
 * hours old. Both paths pass a seven-string array to SetupMasterData, and all three places share
 * one index order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Tulip;
using Tulip.Util;
using GARRINO.Common;
using GARRINO.Ad;

namespace GARRINO.Core
{
    /// <summary>
    /// Class masterdata manager.
    /// </summary>
    public class MasterDataManager
    {

        // MARK; Fields

        # region Fields

        List<MoneyAndAmountMaster> _moneyAndAmountMasters;
        /// <summary>
        /// The three core objects are built once and set up again on every load, so references
        /// handed out by the getters stay valid across refreshes.
        /// </summary>
        ScenarioCore _scenarioCore = new ScenarioCore();
        MissionCore _missionCore = new MissionCore();
        /// <summary>
        /// The trap and cost/amount lists stay null until the first SetupMasterData call, and each
        /// load replaces them with new lists.
        /// </summary>
        List<TrapMaster> _trapMasters;
        NameAndUnlockCore _nameAndUnlockCore = new NameAndUnlockCore();

        #endregion



        // MARK: Methods

        #region Public Methods

        public IObservable<Unit> OnInitObservable(MasterDataMode mode)
        {
            Debug.Log("master mode: " + mode);
            // Network mode passes loadLocal true, so a failed or timed-out download falls back to
            // the bundled data; either way the returned stream emits one unit.
            if (mode == MasterDataMode.Network) { return OnFetchObservable(true); }

            LoadLocalMasterData();
            return Observable.ReturnUnit();
        }

        public void UpdateMasterData()
        {
            var lastUpdateTime = PlayerPrefsManager.TimeOfUpdateMasterData;
            Debug.Log("last update time: " + lastUpdateTime.ToString());
            var nextUpdateTime = lastUpdateTime.AddHours(3);
            Debug.Log("next update time: " + nextUpdateTime.ToString());

            // Refreshes only when now is strictly past the stamp plus three hours: a stamp three
            // hours and one minute old triggers a fetch, one exactly three hours old does not.
            if (DateTime.Compare(DateTime.Now, nextUpdateTime) > 0)
            {
                Debug.Log("do update master data...");
                // Fire-and-forget; with loadLocal false a failed download leaves the current
                // tables as they are and stamps no time, so the next call tries again.
                OnFetchObservable(false).Subscribe();
            }
        }

        public ScenarioCore GetScenarioCore() { return _scenarioCore; }
        public List<TrapMaster> GetTrapMasters() { return _trapMasters; }
        public List<MoneyAndAmountMaster> GetMoneyAndAmountMasters() { return _moneyAndAmountMasters; }
        public MissionCore GetMissionCore() { return _missionCore; }
        public NameAndUnlockCore GetNameAndUnlockCore() { return _nameAndUnlockCore; }

        #endregion



        #region Private Methods

        private void LoadLocalMasterData()
        {
            // A missing asset makes Resources.Load return null, and the .text access then throws.
            var scenario = Resources.Load<TextAsset>("MasterData/JSON/scenario").text;
            var gameover = Resources.Load<TextAsset>("MasterData/JSON/gameover").text;
            var mission = Resources.Load<TextAsset>("MasterData/CSV/mission").text;
            var masterdata = Resources.Load<TextAsset>("MasterData/CSV/master_data").text;
            var costAndAmount = Resources.Load<TextAsset>("MasterData/CSV/master_cost_amount").text;
            var nameAndUnlock = Resources.Load<TextAsset>("MasterData/JSON/nameAndUnlock").text;
            var ad = Resources.Load<TextAsset>("MasterData/JSON/ad").text;

            // Order must match the index reads in SetupMasterData and the request order in
            // OnFetchObservable: scenario, game over, mission, trap table, cost/amount,
            // name/unlock, ad.
            var data = new string[]
            {
                scenario,
                gameover,
                mission,
                masterdata,
                costAndAmount,
                nameAndUnlock,
                ad
            };

            SetupMasterData(data);

            Debug.Log("load master data from local");
        }

        private IObservable<Unit> OnFetchObservable(bool loadLocal)
        {
            // WhenAll emits the seven response bodies as one array in argument order once every
            // request finishes; the five-second timeout covers the whole batch, not each request.
            return Observable.WhenAll(
                ObservableWWW.Get(URL.Scenario()),
                ObservableWWW.Get(URL.GameOver()),
                ObservableWWW.Get(URL.Mission()),
                ObservableWWW.Get(URL.TrapMaster()),
                ObservableWWW.Get(URL.CostAndAmout()),
                ObservableWWW.Get(URL.NameAndUnlock()),
                ObservableWWW.Get(URL.AdJSON())
            )
            .Timeout(TimeSpan.FromSeconds(5f))
            .Select(results => 
            {
                Debug.Log("success to download");
                // Every fetch stamps the update time, so the refresh runs at most once every three hours.
                PlayerPrefsManager.TimeOfUpdateMasterData = DateTime.Now;
                SetupMasterData(results);
                return Unit.Default;
            })
            .DoOnError(ex => 
            {
                // load from local.
                Debug.Log("error: fail to download masterdata");
                // Any error lands here, including a timeout or an exception thrown by
                // SetupMasterData inside Select; the Catch below swallows it so subscribers get
                // one unit instead of an error.
                if (loadLocal)
                {            
                    // Stamps the update time as a successful download does, so UpdateMasterData
                    // waits three hours before retrying.
                    PlayerPrefsManager.TimeOfUpdateMasterData = DateTime.Now;
                    LoadLocalMasterData();
                }
            })
            .Catch((Exception ex) => Observable.ReturnUnit());
        }

        /// <summary>
        /// Tables are installed one after another, so an exception part-way leaves the earlier ones
        /// updated and the later ones unchanged.
        /// </summary>
        private void SetupMasterData(string[] data)
        {
            _scenarioCore.SetupScenario(data[0]);
            _scenarioCore.SetupGameOverScenario(data[1]);

            var missionTable = new MasterTableBase<MissionMaster>();
            missionTable.LoadFromData(data[2]);
            // MissionCore.Setup also replaces its hit log and completed list, so a reload resets
            // mission progress for the current run.
            _missionCore.Setup(missionTable.All);

            var trapTable = new MasterTableBase<TrapMaster>();
            Debug.Log("-------- load trap master --------");
            Debug.Log(data[3]);
            trapTable.LoadFromData(data[3]);
            trapTable.All.ToList().ForEach(m => 
            {
                Debug.Log(m.ToString());
            });
            _trapMasters = trapTable.All;

            var moneyAndAmountTable = new MasterTableBase<MoneyAndAmountMaster>();
            moneyAndAmountTable.LoadFromData(data[4]);
            Debug.Log("-------- load money and amount master --------");
            moneyAndAmountTable.All.ForEach(m => 
            {
                Debug.Log(m.ToString());
            });
            _moneyAndAmountMasters = moneyAndAmountTable.All;

            _nameAndUnlockCore.Setup(data[5]);

            AdSelector.Initialize(data[6]);
        }

        #endregion
    }
}
