/*
 * Runs the main game loop around a day: Initialize hooks UI presenters, caches the doll's running
 * total damage, and forwards game-time play and stop signals. Play only publishes GameState.Play;
 * Result stops audio, hides the banner, publishes GameState.Result and picks a coroutine that
 * loads the scenario and/or result scene additively. When the result screen finishes its out
 * transition, Stop advances the day, reinitializes traps, wallet, amount and main-screen UI, and
 * publishes GameState.Stop. The state subject is created by OnGameStateObservable, which therefore
 * has to be called before the first play or stop signal.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UniRx;
using Tulip;
using GARRINO.Core;
using GARRINO.Common;
using GARRINO.Trap;
using GARRINO.Doll;
using GARRINO.UI.Main;
using GARRINO.Ad;
using GARRINO.UI.Common;
using UnityEngine.SceneManagement;

namespace GARRINO.Core
{
    public class MainController : MonoBehaviour, IObservableGameState
    {
        private Subject<GameState> _stateStream;
        /// <summary>
        /// Latest total damage reported by the doll; read when choosing the scenario and when
        /// building the result, so it holds the value from the day just played.
        /// </summary>
        private int _cachedTotalDamage;

        public void Initialize()
        {
            var remainDayPresenter = GameObject.FindGameObjectWithTag(Tag.UI.Main.RemainDay).GetComponent<RemainDayPresenter>();
            remainDayPresenter.Fetch();

            var pointPresenter = GameObject.FindGameObjectWithTag(Tag.UI.Main.Point).GetComponent<PointPresenter>();
            pointPresenter.Fetch();

            var newIconPresenter = GameObject.FindGameObjectWithTag(Tag.UI.Main.NewIcon).GetComponent<NewIconPresenter>();
            newIconPresenter.Initialize();

            GameObject.FindGameObjectWithTag(Tag.Doll.Core).GetComponent<ITotalDamageAsObservable>()
                .OnTotalDamageAsObservable()
                .Subscribe((int damage) =>
                {
                    _cachedTotalDamage = damage;
                });

            var observableGameTime = GameObject.FindGameObjectWithTag(Tag.Core.GameTimeManager).GetComponent<IObservableGameTime>();

            observableGameTime.OnGamePlayAsObservable()
                .Subscribe((Unit _) =>
                {
                    Play();
                });

            observableGameTime.OnGameStopAsObservable()
                .Subscribe((Unit _) =>
                {
                    Result();
                });

            var dayPresenter = GameObject.FindGameObjectWithTag(Tag.UI.Main.Day).GetComponent<DayPresenter>();
            dayPresenter.Initialize();

            var dollAppearanceAnimator = GameObject.FindGameObjectWithTag(Tag.Doll.AppearanceAnimator).GetComponent<DollAppearanceAnimator>();

            // Runs on every transit into the main screen: presenters refetch saved values, and the
            // first-attack tutorial loads additively while the tutorial is not marked done;
            // otherwise the day animation plays.
            GetComponent<IObservableTransit>().OnDidInAsObservable()
                .Subscribe((Unit _) =>
                {
                    dollAppearanceAnimator.Animate();
                    remainDayPresenter.Fetch();
                    pointPresenter.Fetch();
                    if (!PlayerPrefsManager.DoneTutorial)
                    {
                        SceneController.OnLoadAsyncAdditiveObservable(SceneName.Tutorial)
                            .Subscribe((Scene scene) =>
                            {
                                // Single throws unless the tutorial scene has exactly one root
                                // object.
                                var tutorialPresenter = scene.GetRootGameObjects().Single().GetComponent<TutorialPresenter>();
                                tutorialPresenter.Initialize(TutorialStep.FirstAttack);
                                tutorialPresenter.Animate();
                            });
                    }
                    else
                    {
                        // Subscribed without a handler; emitted values are ignored.
                        dayPresenter.OnAnimateAsObservable().Subscribe();
                    }
                });
        }

        private void Play()
        {
            _stateStream.OnNext(GameState.Play);
        }

        private IEnumerator TransitGameOverScenario()
        {
            // ToYieldInstruction resumes the coroutine when the observable completes, so First,
            // which completes after the first loaded scene, is what ends this wait.
            yield return SceneController.OnLoadAsyncAdditiveObservable(SceneName.Scenario).First().ToYieldInstruction();

            var scenarioScene = SceneManager.GetSceneByName(SceneName.Scenario);
            var scenarioController = scenarioScene.GetRootGameObjects().Single().GetComponent<ScenarioController>();

            // The scenario plays after its transit In, and the coroutine resumes on the first
            // OnDidPlay signal.
            scenarioScene.GetRootGameObjects().Single().GetComponent<IObservableTransit>().In();
            yield return scenarioController.OnDidPlayObservable().First().ToYieldInstruction();

            // Ends the run: the main scene is unloaded and saved progress is reset, so this path
            // shows no result screen and never reaches Stop.
            SceneManager.UnloadSceneAsync(SceneName.Main);
            PlayerPrefsManager.Reset();

            SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM(BGMType.Normal);
        }

        private IEnumerator TransitScenario()
        {
            yield return SceneController.OnLoadAsyncAdditiveObservable(SceneName.Scenario).First().ToYieldInstruction();

            var scenarioScene = SceneManager.GetSceneByName(SceneName.Scenario);
            var scenarioController = scenarioScene.GetRootGameObjects().Single().GetComponent<ScenarioController>();

            scenarioScene.GetRootGameObjects().Single().GetComponent<IObservableTransit>().In();
            yield return scenarioController.OnDidPlayObservable().First().ToYieldInstruction();

            // After the scenario, the usual result flow follows.
            StartCoroutine(TransitResult());
        }

        private IEnumerator TransitResult()
        {
            yield return SceneController.OnLoadAsyncAdditiveObservable(SceneName.Result).First().ToYieldInstruction();

            var resultScene = SceneManager.GetSceneByName(SceneName.Result);
            // Day is read before Stop increments it, so the result shows the day just played.
            var day = PlayerPrefsManager.Day;

            var root = resultScene.GetRootGameObjects().Single();
            var missionBonus = SingletonMonoBehaviour<CommonController>.Instance.GetMissionCore().GetMissionBonus();
            var resultInfo = new ResultInfo(day, _cachedTotalDamage, missionBonus);

            root.GetComponent<ResultController>().Initialize(resultInfo);

            // Waiting for the result screen's out transition means the main-screen refresh in Stop
            // happens only after the result is dismissed.
            yield return root.GetComponent<IObservableTransit>().OnDidOutAsObservable().First().ToYieldInstruction();

            Stop();
        }

        private void Result()
        {
            SingletonMonoBehaviour<AudioManager>.Instance.StopBGM();
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(SEType.EndGame);

            AdController.HideBanner();

            _stateStream.OnNext(GameState.Result);

            var commonController = SingletonMonoBehaviour<CommonController>.Instance;

            // Checks run in order and the first match wins: a clear or a game-over ends the run
            // through TransitGameOverScenario, a scenario due for this damage or day 0 plays a
            // scenario before the result, and anything else goes straight to the result; day 0
            // with no scenario due still gets one.
            if (commonController.GetScenarioCore().IsGameClear(_cachedTotalDamage))
            {
                StartCoroutine(TransitGameOverScenario());

            }
            else if (commonController.GetScenarioCore().IsPlayGameOver())
            {
                StartCoroutine(TransitGameOverScenario());
            }
            else if (commonController.GetScenarioCore().IsPlay(_cachedTotalDamage))
            {
                StartCoroutine(TransitScenario());
            }
            else if (PlayerPrefsManager.Day == 0)
            {
                StartCoroutine(TransitScenario());
            }
            else
            {
                StartCoroutine(TransitResult());
            }
        }

        private void Stop()
        {
            // Incremented first, so every presenter fetched below already shows the new day.
            PlayerPrefsManager.Day++;

            AdController.ShowBanner();

            SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM(BGMType.Normal);
            SingletonMonoBehaviour<CommonController>.Instance.GetMissionCore().Reset();

            // Every object tagged as a trap core is reinitialized for the next day.
            var trapInitializableList = GameObject.FindGameObjectsWithTag(Tag.Trap.Core)
                                            .Select((GameObject g) =>
                                            {
                                                return g.GetComponent<IInitializableTrap>();
                                            })
                                            .ToList();

            trapInitializableList.ForEach((IInitializableTrap i) =>
            {
                i.Initialize();
            });

            var wallet = GameObject.FindGameObjectWithTag(Tag.Core.Wallet).GetComponent<IWallet>();
            wallet.Fetch();

            var amount = GameObject.FindGameObjectWithTag(Tag.Core.Amount).GetComponent<IAmount>();
            amount.Fetch();

            var remainDayPresenter = GameObject.FindGameObjectWithTag(Tag.UI.Main.RemainDay).GetComponent<RemainDayPresenter>();
            remainDayPresenter.Fetch();

            var pointPresenter = GameObject.FindGameObjectWithTag(Tag.UI.Main.Point).GetComponent<PointPresenter>();
            pointPresenter.Fetch();

            var dollAppearanceAnimator = GameObject.FindGameObjectWithTag(Tag.Doll.AppearanceAnimator).GetComponent<DollAppearanceAnimator>();
            dollAppearanceAnimator.Animate();

            var dayPresenter = GameObject.FindGameObjectWithTag(Tag.UI.Main.Day).GetComponent<DayPresenter>();

            dayPresenter.OnAnimateAsObservable().Subscribe();

            var newIconPresenter = GameObject.FindGameObjectWithTag(Tag.UI.Main.NewIcon).GetComponent<NewIconPresenter>();
            newIconPresenter.Initialize();

            // Published only after all the resets above have run.
            _stateStream.OnNext(GameState.Stop);

            // The tutorial here starts at SecondAttack, unlike the FirstAttack step loaded on
            // screen entry.
            if (!PlayerPrefsManager.DoneTutorial)
            {
                SceneController.OnLoadAsyncAdditiveObservable(SceneName.Tutorial)
                    .Subscribe((Scene scene) =>
                    {
                        var tutorialPresenter = scene.GetRootGameObjects().Single().GetComponent<TutorialPresenter>();
                        tutorialPresenter.Initialize(TutorialStep.SecondAttack);
                        tutorialPresenter.Animate();
                    });
            }
        }

        public IObservable<GameState> OnGameStateObservable()
        {
            // Later calls return the same subject instance.
            return _stateStream ?? (_stateStream = new Subject<GameState>());
        }
    }
}
