/*
 * Runs a debug panel that reads and changes values stored through PlayerPrefsManager and shows
 * text dumps of loaded master data. Start first fills the labels and slider from the stored
 * values. It then subscribes one click handler per button, throttling several of them by
 * Consts.s_clickInterval. Finally it builds each data dump once and puts it into a group that a
 * confirm button shows and a back button hides. Settings other than the time scale are written as
 * soon as their button is clicked, while the time scale is written only when the panel is closed.
 */
using System;
using System.Linq;
using GARRINO.Common;
using Tulip;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace GARRINO.Core
{
    /// <summary>
    /// デバッグシーンコントローラー
    /// </summary>
    public class DebugController : MonoBehaviour
    {
        /// <summary>
        /// 戻るボタン
        /// </summary>
        [SerializeField]
        private Button _backButton;

        /// <summary>
        /// TimeScale テキスト
        /// </summary>
        [SerializeField]
        private Text _timeScaleText;

        /// <summary>
        /// TimeScale スライダー
        /// </summary>
        [SerializeField]
        private Slider _timeScaleSlider;

        /// <summary>
        /// 所持ポイントテキスト
        /// </summary>
        [SerializeField]
        private Text _point;

        /// <summary>
        /// 所持ポイント+100ボタン
        /// </summary>
        [SerializeField]
        private Button _pointButton;

        /// <summary>
        /// 所持ポイント+1000ボタン
        /// </summary>
        [SerializeField]
        private Button _point1000AddButton;
        
        /// <summary>
        /// シナリオボタン
        /// </summary>
        [SerializeField]
        private Button _scenarioToggleButton;
        
        /// <summary>
        /// シナリオトグル
        /// </summary>
        [SerializeField]
        private Text _scenarioToggle;

        /// <summary>
        /// シナリオUnlockボタン
        /// </summary>
        [SerializeField]
        private Button _unlockButton;

        /// <summary>
        /// シナリオUnlockトグル
        /// </summary>
        [SerializeField]
        private Text _unlockText;
        
        /// <summary>
        /// リセットボタン
        /// </summary>
        [SerializeField]
        private Button _resetButton;
        

        /// <summary>
        /// シナリオ番号実行ボタン
        /// </summary>
        [SerializeField]
        private Button _scenarioButton;

        /// <summary>
        /// シナリオ番号アップボタン
        /// </summary>
        [SerializeField]
        private Button _scenarioUpButton;
        
        /// <summary>
        /// シナリオ番号ダウンボタン
        /// </summary>
        [SerializeField]
        private Button _scenarioDownButton;

        /// <summary>
        /// シナリオ番号テキスト
        /// </summary>
        [SerializeField]
        private Text _scenarioNumber;

        /// <summary>
        /// シナリオデータ確認ボタン
        /// </summary>
        [SerializeField]
        private Button _confirmScenarioDataButton;
        
        /// <summary>
        /// シナリオデータ確認グループ
        /// </summary>
        [SerializeField] 
        private GameObject _scenarioDataGroup;
        
        /// <summary>
        /// シナリオデータ確認グループ 戻るボタン
        /// </summary>
        [SerializeField]
        private Button _scenarioDataBackButton;
        
        /// <summary>
        /// シナリオデータテキスト
        /// </summary>
        [SerializeField]
        private Text _scenarioDataText;

        /// <summary>
        /// トラップデータ確認ボタン
        /// </summary>
        [SerializeField]
        private Button _confirmTrapDataButton;
        
        /// <summary>
        /// トラップデータ確認グループ
        /// </summary>
        [SerializeField] 
        private GameObject _trapDataGroup;
        
        /// <summary>
        /// トラップデータ確認グループ 戻るボタン
        /// </summary>
        [SerializeField]
        private Button _trapDataBackButton;
        
        /// <summary>
        /// トラップデータテキスト
        /// </summary>
        [SerializeField]
        private Text _trapDataText;
        
        /// <summary>
        /// ミッションデータ確認ボタン
        /// </summary>
        [SerializeField]
        private Button _confirmMissionDataButton;
        
        /// <summary>
        /// ミッションデータ確認グループ
        /// </summary>
        [SerializeField] 
        private GameObject _missionDataGroup;
        
        /// <summary>
        /// ミッションデータ確認グループ 戻るボタン
        /// </summary>
        [SerializeField]
        private Button _missionDataBackButton;
        
        /// <summary>
        /// ミッションデータテキスト
        /// </summary>
        [SerializeField]
        private Text _missionDataText;
        
        /// <summary>
        /// マネーと倍率データ確認ボタン
        /// </summary>
        [SerializeField]
        private Button _confirmMoneyAndAmountDataButton;
        
        /// <summary>
        /// マネーと倍率データ確認グループ
        /// </summary>
        [SerializeField] 
        private GameObject _moneyAndAmountDataGroup;
        
        /// <summary>
        /// マネーと倍率データ確認グループ 戻るボタン
        /// </summary>
        [SerializeField]
        private Button _moneyAndAmountDataBackButton;
        
        /// <summary>
        /// マネーと倍率データテキスト
        /// </summary>
        [SerializeField]
        private Text _moneyAndAmountText;
        
        /// <summary>
        /// 名前とアンロックデータ確認ボタン
        /// </summary>
        [SerializeField]
        private Button _confirmNameAndUnlockButton;
        
        /// <summary>
        /// 名前とアンロックデータ確認グループ
        /// </summary>
        [SerializeField] 
        private GameObject _nameAndUnlockGroup;
        
        /// <summary>
        /// 名前とアンロックデータ確認グループ 戻るボタン
        /// </summary>
        [SerializeField]
        private Button _nameAndUnlockDataBackButton;
        
        /// <summary>
        /// 名前とアンロックデータテキスト
        /// </summary>
        [SerializeField]
        private Text _nameAndUnlockText;
        
        /// <summary>
        /// 日数を進めるボタン
        /// </summary>
        [SerializeField]
        private Button _advanceDayButton;

        /// <summary>
        /// Use this for initialization
        /// </summary>
        private void Start()
        {
            // TimeScaleスライダー
            _timeScaleSlider.value=(PlayerPrefsManager.TimeScale - 1f) / 2f;
            // The slider line above maps the stored TimeScale range 1 to 3 onto the slider's 0 to
            // 1, so a stored 2 puts the slider at 0.5.
            _point.text=PlayerPrefsManager.Point.ToString();
			UniRx.UnityUIComponentExtensions.OnValueChangedAsObservable(_timeScaleSlider).Subscribe(v => {
				// Shows the inverse mapping with three decimals, so a slider value of 0.25 is
				// displayed as "1.500"; only the label changes here, nothing is stored while
				// dragging.
				_timeScaleText.text = string.Format("{0:f3}",1f + v * 2);
            });
            // ThrottleFirst passes the first click and drops any further clicks until
            // Consts.s_clickInterval seconds have passed, so a double tap cannot run the handler
            // twice.
            Observable.ThrottleFirst(_backButton.OnClickAsObservable(),TimeSpan.FromSeconds(Consts.s_clickInterval)).Subscribe(_ => {
                // The time scale is persisted only here, by converting the slider back with value
                // * 2 + 1, before the Debug scene is unloaded.
                PlayerPrefsManager.TimeScale = _timeScaleSlider.value * 2 + 1;
                SceneManager.UnloadSceneAsync(SceneName.Debug);
            });
            Observable.ThrottleFirst(_pointButton.OnClickAsObservable(), TimeSpan.FromSeconds(Consts.s_clickInterval))
                .Subscribe(_ =>
                {
                    PlayerPrefsManager.Point += 100;
                    // The label is re-read from PlayerPrefsManager.Point rather than counted
                    // locally, so it shows whatever the stored value is after the addition.
                    _point.text = PlayerPrefsManager.Point.ToString();
                });
            
            Observable.ThrottleFirst(_point1000AddButton.OnClickAsObservable(), TimeSpan.FromSeconds(Consts.s_clickInterval))
                .Subscribe(_ =>
                {
                    PlayerPrefsManager.Point += 1000;
                    _point.text = PlayerPrefsManager.Point.ToString();
                });

            _scenarioToggle.text = PlayerPrefsManager.IsScenario ? "ON" : "OFF";
            // Unlike the unlock button below, this toggle has no throttle, so two quick clicks
            // flip IsScenario twice and leave it unchanged.
            _scenarioToggleButton.OnClickAsObservable().Subscribe(_ =>
            {
                // The label is set alongside the stored flag in each branch so the two stay in
                // step without reading the flag back.
                if (PlayerPrefsManager.IsScenario)
                {
                    PlayerPrefsManager.IsScenario = false;
                    _scenarioToggle.text = "OFF";
                }
                else
                {
                    PlayerPrefsManager.IsScenario = true;
                    _scenarioToggle.text = "ON";
                }
            });

            _unlockText.text = PlayerPrefsManager.IsForceUnlock ? "ON" : "OFF";
            Observable.ThrottleFirst(_unlockButton.OnClickAsObservable(), TimeSpan.FromSeconds(Consts.s_clickInterval)).Subscribe(_ =>
            {
                if (PlayerPrefsManager.IsForceUnlock)
                {
                    PlayerPrefsManager.IsForceUnlock = false;
                    _unlockText.text = "OFF";
                }
                else
                {
                    PlayerPrefsManager.IsForceUnlock = true;
                    _unlockText.text = "ON";
                }
            });
            
            Observable.ThrottleFirst(_resetButton.OnClickAsObservable(), TimeSpan.FromSeconds(Consts.s_clickInterval)).Subscribe(_ =>
            {
                // Clears every PlayerPrefs key; the point, scenario and unlock labels on this
                // panel are not refreshed, so they keep showing the values from before the reset
                // until the panel is reopened.
                PlayerPrefs.DeleteAll();
            });

            // The label text is the only place the selected scenario step is held, and it restarts
            // at 0 each time this component starts.
            _scenarioNumber.text = "0";
            _scenarioButton.OnClickAsObservable().Subscribe(_ =>
            {
                //シナリオを表示するシーンをLoad＆Inする。
                PlayerPrefsManager.ScenarioStep = int.Parse(_scenarioNumber.text);
                // Loads the Scenario scene additively and calls In on its root; Single throws
                // unless that scene has exactly one root object, and that object must carry an
                // IObservableTransit component.
                SceneController.OnLoadAsyncAdditiveObservable(SceneName.Scenario).Subscribe(scene =>
                {
                    scene.GetRootGameObjects().Single().GetComponent<IObservableTransit>().In();
                });
            });
            _scenarioUpButton.OnClickAsObservable().Subscribe(_ =>
            {
                // The number is parsed back from the label and stepped by one; there is no upper
                // or lower bound, so pressing down at 0 gives -1, which is then stored as
                // ScenarioStep on the next run.
                _scenarioNumber.text = (int.Parse(_scenarioNumber.text) + 1).ToString();
            });
            _scenarioDownButton.OnClickAsObservable().Subscribe(_ =>
            {
                _scenarioNumber.text = (int.Parse(_scenarioNumber.text) - 1).ToString();
            });

            // The dump is built once in Start, so data changed later is not reflected until the
            // panel is opened again.
            var scenarios = SingletonMonoBehaviour<CommonController>.Instance.GetScenarioCore().GetScenarios();
	        var result = string.Empty;
	        // Walks scenarios, then pages, then paragraphs in list order and appends each
	        // paragraph's ToString with no separator between records.
	        scenarios.ForEach(scenario =>
	        {
		        scenario.pages.ForEach(page =>
		        {
			       page.paragraphs.ForEach(paragraph =>
			       {
				       result += paragraph.ToString();
			       });
		        });
	        });
	        // The text is filled before the group is ever shown, so the confirm and back buttons
	        // only toggle visibility.
	        _scenarioDataText.text = result;
	        _confirmScenarioDataButton.OnClickAsObservable().Subscribe(_ =>
	        {
		        _scenarioDataGroup.SetActive(true);
	        });
	        _scenarioDataBackButton.OnClickAsObservable().Subscribe(_ =>
	        {
		        _scenarioDataGroup.SetActive(false);
	        });
	        
	        // Trap masters are joined the same way, one ToString per entry with nothing in
	        // between.
	        var traps = SingletonMonoBehaviour<CommonController>.Instance.GetTrapMasters();
	        string trapResult = string.Empty;
	        traps.ForEach(master =>
	        {
		        trapResult += master.ToString();
	        });
	        _trapDataText.text = trapResult;
	        _confirmTrapDataButton.OnClickAsObservable().Subscribe(_ =>
	        {
		        _trapDataGroup.SetActive(true);
	        });
	        _trapDataBackButton.OnClickAsObservable().Subscribe(_ =>
	        {
		        _trapDataGroup.SetActive(false);
	        });
	        
	        // Missions come from the mission core and are concatenated in list order.
	        var missions = SingletonMonoBehaviour<CommonController>.Instance.GetMissionCore().GetMissions();
	        var missionResult = string.Empty;
	        missions.ForEach(mission =>
	        {
		        missionResult += mission.ToString();
	        });
	        _missionDataText.text = missionResult;
	        _confirmMissionDataButton.OnClickAsObservable().Subscribe(_ =>
	        {
		        _missionDataGroup.SetActive(true);
	        });
	        _missionDataBackButton.OnClickAsObservable().Subscribe(_ =>
	        {
		        _missionDataGroup.SetActive(false);
	        });
	        
	        // Money-and-amount masters are read straight from CommonController rather than through
	        // a core object like the others.
	        var moneyAndAmountMasters =
		        SingletonMonoBehaviour<CommonController>.Instance.GetMoneyAndAmountMasters();
	        var moneyAndAmountResult = string.Empty;
	        moneyAndAmountMasters.ForEach(master =>
	        {
		        moneyAndAmountResult += master.ToString();
	        });
	        _moneyAndAmountText.text = moneyAndAmountResult;
	        _confirmMoneyAndAmountDataButton.OnClickAsObservable().Subscribe(_ =>
	        {
		        _moneyAndAmountDataGroup.SetActive(true);
	        });
	        _moneyAndAmountDataBackButton.OnClickAsObservable().Subscribe(_ =>
	        {
		        _moneyAndAmountDataGroup.SetActive(false);
	        });
	        
	        // Name-and-unlock masters are read through their core object and joined like the other
	        // dumps.
	        var nameAndUnlockMasters =
		        SingletonMonoBehaviour<CommonController>.Instance.GetNameAndUnlockCore().GetNameAndUnlockMasters();
	        var nameAndUnlockResult = string.Empty;
	        nameAndUnlockMasters.ForEach(master =>
	        {
		        nameAndUnlockResult += master.ToString();
	        });
	        _nameAndUnlockText.text = nameAndUnlockResult;
	        _confirmNameAndUnlockButton.OnClickAsObservable().Subscribe(_ =>
	        {
		        _nameAndUnlockGroup.SetActive(true);
	        });
	        _nameAndUnlockDataBackButton.OnClickAsObservable().Subscribe(_ =>
	        {
		        _nameAndUnlockGroup.SetActive(false);
	        });
	        
	        Observable.ThrottleFirst(_advanceDayButton.OnClickAsObservable(), TimeSpan.FromSeconds(Consts.s_clickInterval)).Subscribe(_ =>
	        {
		        // The day is set to the fixed value 90 rather than incremented, so repeated clicks
		        // leave it at 90.
		        PlayerPrefsManager.Day = 90;
	        });
	        
        }
    }
}
