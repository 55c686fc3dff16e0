/*
 * Drives the result screen shown after a play. Initialize reads the ResultInfo, writes the day and
 * damage to UI text, adds the earned points to PlayerPrefsManager.Point straight away, and wires
 * every button and popup through UniRx subscriptions. The point counters animate only after the
 * popup manager reports a shown popup and the mission point mover emits. The next button leaves
 * through transit.Out, whose completion unloads the Result scene. The mission and upgrade buttons
 * instead load a scene additively on top and restore the ads when it pops. Every UI lookup is by
 * tag, so the tagged objects must exist before Initialize runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using GARRINO.Ad;
using GARRINO.Analytics;
using GARRINO.Common;
using GARRINO.UI.Common;
using GARRINO.UI.Main;
using GARRINO.UI.Result;
using GARRINO.Trap;
using Tulip;

// プレイ後のリザルト画面の制御
namespace GARRINO.Core
{
    public class ResultController : MonoBehaviour
    {
        /// <summary>
        /// Button setup and every subscription happen before transit.In at the end, so no
        /// transition event can fire before its handler is attached.
        /// </summary>
        public void Initialize(ResultInfo info)
        {
            // Runs before SetupNewIcons, which reads the unlock masters from the same
            // CommonController.
            SingletonMonoBehaviour<CommonController>.Instance.UpdateMasterData();

            // 最大ダメージを計測
            var maxDamage = Mathf.Max(PlayerPrefsManager.MaxDamage, info.damage);
            // maxDamage is the larger of the stored best and this play, e.g. stored 800 and 1200
            // now gives 1200. Only the analytics call receives it; MaxDamage itself is not written
            // here.
            Analytics.Analytics.Analyze(maxDamage, info.day);

            // スコア表示を変更
            var dayText = GameObject.FindGameObjectWithTag(Tag.UI.Result.Day)
                .GetComponent<Text>();
            dayText.text = info.day.ToString();
            var damageText = GameObject.FindGameObjectWithTag(Tag.UI.Result.Damage)
                .GetComponent<Text>();
            damageText.text = info.damage.ToString();

            // 次もボタンの処理
            SetupNextButton();
            // ミッションボタンの処理
            SetupMissionButton();
            // アップグレードボタンの処理
            SetupLevelUpButton();
            // ResultSceneに流入時の大量生成によるインスタンス増加がGCを誘発してFPSを低下させていた。GC起動を避けるためNewアイコンを制御する
            SetupNewIcons(info.missionBonus > 0);

            var popUpPresenterManager = GameObject.FindGameObjectWithTag(Tag.UI.Result.Root)
                .GetComponent<PopUpPresenterManager>();

            var transit = GetComponent<IObservableTransit>();

            var damagePointObj = GameObject.FindGameObjectWithTag(Tag.UI.Result.DamagePoint);
            var damagePointMover = damagePointObj.GetComponent<PointMover>();
            var damagePointAnimator = damagePointObj.GetComponent<ImageNumberAnimator>();

            var missionPointObj = GameObject.FindGameObjectWithTag(Tag.UI.Result.MissionPoint);
            var missionPointMover = missionPointObj.GetComponent<PointMover>();
            var missionPointAnimator = missionPointObj.GetComponent<ImageNumberAnimator>();

            var totalPointObj = GameObject.FindGameObjectWithTag(Tag.UI.Result.TotalPoint);
            var totalPointAnimator = totalPointObj.GetComponent<ImageNumberAnimator>();

            var presentAnim = GameObject.FindGameObjectWithTag(Tag.UI.Result.MovieButton)
                .GetComponent<PresentButtonAnimator>();

            // Each counter is first set to its earned value. The later Animate(0) calls run the
            // damage and mission counters down to 0 while the total runs up to afterTotal.
            damagePointAnimator.Initialize(DamageToPoint.Calculate(info.damage));
            damagePointAnimator.UpdateNumbers(DamageToPoint.Calculate(info.damage));
            missionPointAnimator.Initialize(info.missionBonus);
            missionPointAnimator.UpdateNumbers(info.missionBonus);

            // 合計ポイントの初期値と加算後の値
            var before = PlayerPrefsManager.Point;
            // Example: damage worth 300 points, mission bonus 50, stored Point 1000 gives
            // afterTotal 1350. The total counter still starts from before, 1000.
            var afterTotal = DamageToPoint.Calculate(info.damage) + info.missionBonus + PlayerPrefsManager.Point;

            totalPointAnimator.Initialize(before);
            totalPointAnimator.UpdateNumbers(before);

            // 実際に所持ポイントを加算
            PlayerPrefsManager.Point = afterTotal;

            // Point is saved above before any animation plays, so leaving the screen early keeps
            // the earned points.
            popUpPresenterManager
                .OnDidShowPopUpObservable()
                .Subscribe(_ =>
                {
                    // ツイート済みの場合は非表示にする
                    if (PlayerPrefsManager.DoneTwitter)
                    {
                        GameObject.FindGameObjectWithTag(Tag.UI.Result.TwitterButton)
                            .SetActive(false);
                    }

                    // ポップアップ表示後に動画ボタンのアニメーションを起動
                    if (AdController.CanShowMaio() && AdSelector.ShouldMovie())
                    {
                        presentAnim.Animate();
                    }

                    // If other code changed the stored Point after it was saved above, the
                    // captured afterTotal is replaced so the total counter ends on the stored
                    // value.
                    if (afterTotal != PlayerPrefsManager.Point)
                    {
                        afterTotal = PlayerPrefsManager.Point;
                    }

                    // アニメーション開始
                    damagePointMover.OnMoveObservable().Subscribe();
                    // ダメージポイント表示のアニメーション終了後に開始
                    missionPointMover.OnMoveObservable()
                        .Subscribe(__ =>
                        {
                            // 追うまくアニメーションが開始されないときがあったので調整
                            Observable.Create<Unit>(observer =>
                            {
                                // Emits a single Unit and completes. The Delay below therefore
                                // starts the three counters half a second after the mission mover
                                // emits.
                                observer.OnNext(Unit.Default);
                                observer.OnCompleted();
                                return Disposable.Create(() => { });
                            })
                            .Delay(System.TimeSpan.FromSeconds(0.5))
                            .Subscribe(___ =>
                            {
                                damagePointAnimator.Animate(0);
                                missionPointAnimator.Animate(0);
                                totalPointAnimator.Animate(afterTotal);
                            });

                        });
                });

            // 祝祭の動画ボタン
            var movieButton = GameObject.FindGameObjectWithTag(Tag.UI.Result.MovieButton)
                .GetComponent<Button>();
            // 動画ボタン非表示
            popUpPresenterManager
                .OnDidClickShowMovieObservable()
                .Subscribe(__ =>
                    {
                        // Once the movie popup's show action is clicked, the movie button is
                        // deactivated, so it cannot be pressed again on this screen.
                        movieButton.gameObject.SetActive(false);
                    }
                );
            // 動画ボタン
            movieButton
                .OnClickAsObservable()
                .ThrottleFirst(System.TimeSpan.FromSeconds(Consts.s_clickInterval))
                .Subscribe(_ =>
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(SEType.CommonSelect);

                    // 動画の表示額を計算
                    // ダメージ最大プレイ時と今回のポイントを比較し、
                    // 大きい方に動画視聴インセンティブを乗算して報酬量とする
                    var pointOfMax = DamageToPoint.Calculate(PlayerPrefsManager.MaxDamage);
                    var pointOfNow = DamageToPoint.Calculate(info.damage);
                    // 動画視聴インセンティブの倍率
                    var movieRewardInsentive = AdSelector.Insentive();
                    var applyInsentiveMax = pointOfMax * movieRewardInsentive;
                    var applyInsentiveNow = pointOfNow * movieRewardInsentive;
                    // Example: best-play points 400, this play 250, multiplier 1.5 gives 600 and
                    // 375, so the reward is 600. CeilToInt rounds any fraction up, so 600.2 would
                    // become 601.
                    var movieReward = Mathf.CeilToInt(Mathf.Max(applyInsentiveMax, applyInsentiveNow));

                    popUpPresenterManager.ShowMoviePopUp(movieReward);
                });

            // ツイートボタン
            var twitterButtonObj = GameObject.FindGameObjectWithTag(Tag.UI.Result.TwitterButton);
            // If the player has already tweeted, the button is only made transparent and gets no
            // click handler. The popup callback above also deactivates it.
            if (PlayerPrefsManager.DoneTwitter)
            {
                twitterButtonObj.GetComponent<Image>().color = Consts.s_clearColor;
            }
            else
            {
                var twitterButton = twitterButtonObj.GetComponent<Button>();
                twitterButton.OnClickAsObservable()
                    .ThrottleFirst(System.TimeSpan.FromSeconds(Consts.s_clickInterval))
                    .Subscribe(_ =>
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(SEType.CommonSelect);

                        // 獲得ポイントを含めた最終ポイントをツイート
                        var tweetPoint = DamageToPoint.CalculateForTwitter(info.damage);
                        // The tweeted value comes from CalculateForTwitter, not from the Calculate
                        // used for the earned points.
                        popUpPresenterManager.ShowTwitterPopUp(tweetPoint);
                    });
            }

            // Fires when the transit-in finishes. The result BGM starts 1.3 seconds later, the ads
            // are shown, and the popup manager decides from the damage whether to show a popup.
            // The counter animations wait on that manager's OnDidShowPopUpObservable.
            transit.OnDidInAsObservable()
                .Subscribe(_ =>
                    {
                        // 一定時間経過で遷移
                        Observable.Timer(System.TimeSpan.FromSeconds(1.3f))
                            .Take(1)
                            .Subscribe(__ =>
                                {
                                    SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM(BGMType.Result);
                                }
                            );

                        AdController.ShowRectangle();

                        AdController.ShowInterstitial();

                        popUpPresenterManager.ShowIfNeed(info.damage);

                        // 初回プレイの場合はリザルト画面のチュートリアル
                        if (!PlayerPrefsManager.DoneTutorial)
                        {
                            StartCoroutine(ShowResultTutorial());
                        }

                    }
                    );

            // Out is started by SetupNextButton or ForceNext. When it completes, the Result scene
            // is unloaded.
            transit.OnDidOutAsObservable()
                .Subscribe(_ =>
                    {
                        // シーンアンロード
                        SceneManager.UnloadSceneAsync(SceneName.Result);
                    }
                );

            // Started last, so the OnDidIn and OnDidOut handlers above are already attached.
            transit.In();
        }

        /// ミッションボタン
        void SetupMissionButton()
        {
            // Single throws unless exactly one object has the tag. FindGameObjectWithTag, used
            // elsewhere, returns just one match without that check.
            var button = GameObject.FindGameObjectsWithTag(Tag.UI.Result.MissionButton).Single()
                .GetComponent<Button>();
            button.OnClickAsObservable()
                .ThrottleFirst(System.TimeSpan.FromSeconds(Consts.s_clickInterval))
                .Subscribe(_ =>
                {
                    // The new icon is hidden by making it transparent, not by deactivating it.
                    // Only SetupNewIcons, run from Initialize, sets its colour again.
                    var newIconImage = GameObject.FindGameObjectWithTag(Tag.UI.Result.MissionNewIcon)
                        .GetComponent<Image>();
                    newIconImage.color = Consts.s_clearColor;

                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(SEType.CommonSelect);
                    TransitWithAd(SceneName.Mission);
                });
        }

        // レベルアップボタン
        void SetupLevelUpButton()
        {
            var button = GameObject.FindGameObjectsWithTag(Tag.UI.Result.UpgradeButton).Single()
                .GetComponent<Button>();
            button.OnClickAsObservable()
                .ThrottleFirst(System.TimeSpan.FromSeconds(Consts.s_clickInterval))
                .Subscribe(_ =>
                {
                    var newIconImage = GameObject.FindGameObjectWithTag(Tag.UI.Result.UpgradeNewIcon)
                        .GetComponent<Image>();
                    newIconImage.color = Consts.s_clearColor;

                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(SEType.CommonSelect);
                    TransitWithAd(SceneName.LevelUp);
                });
        }

        // 次もボタン
        void SetupNextButton()
        {
            var transit = GetComponent<IObservableTransit>();

            var button = GameObject.FindGameObjectWithTag(Tag.UI.Result.NextButton)
                .GetComponent<Button>();
            // ThrottleFirst drops repeat clicks within Consts.s_clickInterval. First then ends the
            // stream after one click, so this button starts Out at most once.
            button.OnClickAsObservable()
                .ThrottleFirst(System.TimeSpan.FromSeconds(Consts.s_clickInterval))
                .First()
                .Subscribe(_ =>
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(SEType.CommonSelect);
                        AdController.HideRectangle();

                        transit.Out();
                    }
                );
        }

        /// <summary>
        /// The mission icon shows only when this play earned a mission bonus. The upgrade icon
        /// shows when some trap type other than None has a master damage threshold at or below the
        /// stored MaxDamage and its unlock popup has not been shown. Example: threshold 1000,
        /// MaxDamage 1200, popup not yet shown gives a visible icon.
        /// </summary>
        void SetupNewIcons(bool canShowMissonNewIcon)
        {
            var missionNewIconImage = GameObject.FindGameObjectWithTag(Tag.UI.Result.MissionNewIcon)
                .GetComponent<Image>();
            missionNewIconImage.color = canShowMissonNewIcon ? Consts.s_visibleColor : Consts.s_clearColor;

            var upgradeNewIconImage = GameObject.FindGameObjectWithTag(Tag.UI.Result.UpgradeNewIcon).GetComponent<Image>();
            // Casting 0..count-1 to TrapType matches the enum only if its values run from 0
            // without gaps. First inside the filter throws for a type with no master.
            var trapTypes = Enumerable.Range(0, System.Enum.GetValues(typeof(TrapType)).Length)
                .Select(index => (TrapType)index)
                .Where(type => type != TrapType.None);
            var canShow = trapTypes.Where(type =>
            {
                var master = SingletonMonoBehaviour<CommonController>.Instance.GetNameAndUnlockCore()
                    .GetNameAndUnlockMasters().First(m => m.type == type);
                return master.damage <= PlayerPrefsManager.MaxDamage &&
                    !PlayerPrefsManager.GetIsShowUnlockPopUp(type);
            }).Any();
            upgradeNewIconImage.color = canShow ? Consts.s_visibleColor : Consts.s_clearColor;
        }

        /// <summary>
        /// While the child scene is open, the rectangle ad is swapped for a banner. When the scene
        /// pops, the banner is hidden and the rectangle is shown again.
        /// </summary>
        void TransitWithAd(string sceneName)
        {
            AdController.HideRectangle();

            AdController.ShowBanner();

            SceneController.OnLoadAsyncAdditiveObservable(sceneName)
                .Subscribe(_ =>
                    {
                        // The additively loaded scene must have exactly one root object, and that
                        // object carries the Fader and IObservablePopScene components.
                        var rootObj = SceneManager.GetSceneByName(sceneName).GetRootGameObjects().Single();

                        var fader = rootObj.GetComponent<Fader>();

                        rootObj.GetComponent<IObservablePopScene>()
                        .OnPopSceneAsObservable()
                        .Subscribe(__ =>
                        {
                            AdController.HideBanner();
                            AdController.ShowRectangle();

                            // After LevelUp pops, the total counter is set to the current stored
                            // Point with UpdateNumbers, without animating.
                            if (sceneName == SceneName.LevelUp)
                            {
                                var totalPointObj = GameObject.FindGameObjectWithTag(Tag.UI.Result.TotalPoint);
                                var totalPoint = PlayerPrefsManager.Point;
                                totalPointObj.GetComponent<ImageNumberAnimator>()
                                    .UpdateNumbers(totalPoint);
                            }

                        });

                        // LevelUpController is initialized after the pop handler is attached and
                        // before the fade-in starts.
                        if (sceneName == SceneName.LevelUp)
                        {
                            rootObj.GetComponent<LevelUpController>()
                                .Initialize();
                        }

                        fader.In();
                    }
                );
        }

        /// <summary>
        /// Waits for the first load emission of the tutorial scene, then initializes its single
        /// root's TutorialPresenter at the FirstResult step and starts the animation.
        /// </summary>
        IEnumerator ShowResultTutorial()
        {
            yield return SceneController.OnLoadAsyncAdditiveObservable(SceneName.Tutorial)
                .First()
                .ToYieldInstruction();

            var tutorialScene = SceneManager.GetSceneByName(SceneName.Tutorial);
            var tutorialPresenter = tutorialScene.GetRootGameObjects().Single()
                .GetComponent<TutorialPresenter>();
            // リザルト画面の初回チュートリアル
            tutorialPresenter.Initialize(TutorialStep.FirstResult);
            tutorialPresenter.Animate();

            // The flag is set right after Animate is called, without waiting for the tutorial to
            // finish.
            PlayerPrefsManager.DoneResultTutorial = true;
        }

        public void ForceTransit()
        {
            // Opens LevelUp the same way the upgrade button does, but without the sound effect and
            // without clearing the new icon.
            TransitWithAd(SceneName.LevelUp);
        }

        public void ForceAddPoint()
        {
            // Adds a fixed 100 points, e.g. 1350 becomes 1450. The counter animates to the new
            // value, and then the value is saved.
            var addedTotalPoint = PlayerPrefsManager.Point + 100;

            var totalPointObj = GameObject.FindGameObjectWithTag(Tag.UI.Result.TotalPoint);
            var totalPointAnimator = totalPointObj.GetComponent<ImageNumberAnimator>();

            totalPointAnimator.Animate(addedTotalPoint);
            PlayerPrefsManager.Point = addedTotalPoint;
        }

        public void ForceNext()
        {
            var transit = GetComponent<IObservableTransit>();

            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(SEType.CommonSelect);
            AdController.HideRectangle();

            // Same steps as the next button, but with no First guard, so each call starts Out
            // again.
            transit.Out();
        }
    }
}
