/*
 * Runs a scripted tutorial overlay on top of the game's main, result and level-up screens.
 * Initialize finds the shared tutorial objects by tag and subscribes a handler that, when Animate
 * fires, starts one of four coroutine chains chosen by the TutorialStep it was given. Each step in
 * a chain shows a pop-up and waits for a tap on the full-screen event veil. It then places a
 * clickable sphere or cube over a real control, points at it with the arrow or finger, and after
 * the tap performs the matching game action itself before starting the next coroutine. Chains end
 * by unloading the tutorial scene, and the install step also waits for Install1Trap and
 * Install2Trap to be called from outside. Initialize must run before Animate or the install
 * methods, because they use the subjects it creates.
 */
namespace GARRINO.UI.Common
{
    using System;
    using System.Collections;
    using System.Linq;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;
    using GARRINO.Common;
    using GARRINO.Core;
    using GARRINO.Trap;
    using GARRINO.UI.Main;
    using DG.Tweening;
    using UnityEngine.SceneManagement;

    /// <summary>
    /// Each step guides the player by moving its own tap targets over the real controls, then calls
    /// the Force methods of the screen controllers, so the real buttons never need to receive the
    /// tap.
    /// </summary>
    public class TutorialPresenter : MonoBehaviour
    {
        /// <summary>
        /// Fired by Animate; its one subscriber, added in Initialize, starts the chain for the step
        /// captured at that time.
        /// </summary>
        private Subject<Unit> animateStream;
        /// <summary>
        /// Signalled by Install1Trap and Install2Trap; ShowInstallTutorial waits on each once, in
        /// that order. A Subject does not replay, so a signal sent before the coroutine reaches its
        /// wait is lost.
        /// </summary>
        private Subject<Unit> install1Stream;
        private Subject<Unit> install2Stream;
        private GameObject popUpRoot;
        /// <summary>
        /// Sphere and cube are tap targets placed over real controls; their click observables are
        /// what advance most chains.
        /// </summary>
        private TutorialEventListener sphere;
        private TutorialEventListener cube;
        /// <summary>
        /// Dimmed to 40% black at the start of each chain; its collider is switched off during trap
        /// installation.
        /// </summary>
        private SpriteRenderer blackVeil;
        /// <summary>
        /// Full-screen button whose clicks dismiss pop-ups. Its graphic's raycastTarget is turned
        /// off while the player must tap a sphere or cube, so the veil stops catching those taps.
        /// </summary>
        private Button eventVeil;
        private TutorialDesignator arrow;
        private TutorialDesignator finger;

        /// <summary>
        /// Every lookup is by tag, so each tagged object must exist and be active when this runs.
        /// FindGameObjectWithTag returns null otherwise, and the GetComponent call that follows
        /// then throws.
        /// </summary>
        public void Initialize(TutorialStep tutorialStep)
        {
            this.popUpRoot = GameObject.FindGameObjectWithTag(Tag.UI.Tutorial.PopUpRoot);
            this.eventVeil = GameObject.FindGameObjectWithTag(Tag.UI.Tutorial.Veil).GetComponent<Button>();
            this.sphere = GameObject.FindGameObjectWithTag(Tag.Tutorial.Sphere).GetComponent<TutorialEventListener>();
            this.blackVeil = GameObject.FindGameObjectWithTag(Tag.Tutorial.Veil).GetComponent<SpriteRenderer>();
            this.cube = GameObject.FindGameObjectWithTag(Tag.Tutorial.Cube).GetComponent<TutorialEventListener>();
            this.finger = GameObject.FindGameObjectWithTag(Tag.UI.Tutorial.Finger).GetComponent<TutorialDesignator>();
            // Each designator is initialized before Hide is called on it below.
            this.finger.Initialize();
            this.arrow = GameObject.FindGameObjectWithTag(Tag.UI.Tutorial.DownArrow).GetComponent<TutorialDesignator>();
            this.arrow.Initialize();
            // Tap targets and pointers stay hidden until a step positions them.
            this.sphere.gameObject.SetActive(false);
            this.cube.gameObject.SetActive(false);
            this.arrow.Hide();
            this.finger.Hide();
            this.animateStream = new Subject<Unit>();
            // The lambda captures tutorialStep. Any step other than the four listed starts
            // nothing, and each further Animate call starts another coroutine.
            this.animateStream.Subscribe(_ =>
            {
                if (tutorialStep == TutorialStep.FirstAttack)
                {
                    this.StartCoroutine(this.ShowWelcomeTutorial());
                }
                else if (tutorialStep == TutorialStep.FirstResult)
                {
                    this.StartCoroutine(this.ShowResultTutorial());
                }
                else if (tutorialStep == TutorialStep.FirstPowerUp)
                {
                    this.StartCoroutine(this.ShowPowerUpTutorial());
                }
                else if (tutorialStep == TutorialStep.SecondAttack)
                {
                    this.StartCoroutine(this.ShowSecondAttackTutorial());
                }
            });
            this.install1Stream = new Subject<Unit>();
            this.install2Stream = new Subject<Unit>();
        }

        /// <summary>
        /// Subject subscribers run synchronously, so the chosen coroutine starts inside this call.
        /// </summary>
        public void Animate()
        {
            this.animateStream.OnNext(Unit.Default);
        }

        /// <summary>
        /// First-attack chain: intro pop-up, then the leftmost trap button is highlighted, then it
        /// continues in ShowInstallTutorial.
        /// </summary>
        private IEnumerator ShowWelcomeTutorial()
        {
            var popUp = new TutorialPopUp();
            {
                var message = "処刑施設へようこそ。\n早速ヤツを殺すための武器を\n使ってみましょう。";
                this.blackVeil.GetComponent<SpriteRenderer>().DOColor(new Color(0f, 0f, 0f, 0.4f), 0.5f);
                // Take(1).ToYieldInstruction suspends the coroutine until the first emission, so
                // each yield here waits for one event.
                yield return popUp.OnShowAsObservable(this.popUpRoot.transform, message).Take(1).ToYieldInstruction();
            }
            // The pop-up stays until a veil tap, and the hide animation is awaited before anything
            // is moved.
            yield return this.eventVeil.OnClickAsObservable().Take(1).ToYieldInstruction();
            yield return popUp.OnHideObservable().Take(1).ToYieldInstruction();
            // Switched off so the tap lands on the sphere rather than the veil.
            this.eventVeil.targetGraphic.raycastTarget = false;
            {
                var trapButtons = GameObject.FindGameObjectsWithTag(Tag.UI.Main.TrapButton.Button);
                {
                    // Leftmost trap button by x; First throws if no object has the tag.
                    var target = trapButtons.OrderBy(g => g.transform.position.x).First().transform.position;
                    target.z = 0f;
                    this.sphere.gameObject.SetActive(true);
                    this.sphere.transform.position = target;
                    // The arrow sits 145 units above the sphere; a button at (-300, -600) gives a
                    // sphere at (-300, -600, 0) and an arrow at (-300, -455, 0).
                    target.y += 145f;
                    this.arrow.Designate(Direction.Down, target);
                    yield return this.sphere.OnClickAsObservable().Take(1).ToYieldInstruction();
                }
            }
            // The tap hit the sphere, not the button, so the sound and the bomb selection are
            // triggered here by hand.
            AudioManager.Instance.PlaySE(SEType.SelectTrap);
            var manager = GameObject.FindGameObjectWithTag(Tag.UI.Main.TrapButton.Root).GetComponent<TrapButtonPresenterManager>();
            manager.ForcePrepare(TrapType.Bomb);
            this.sphere.gameObject.SetActive(false);
            // Restored so the next pop-up can be dismissed by a veil tap.
            this.eventVeil.targetGraphic.raycastTarget = true;
            this.arrow.Hide();
            // The chain goes on in a new coroutine, and this one ends.
            this.StartCoroutine(this.ShowInstallTutorial());
        }

        /// <summary>
        /// Guides placing two bombs: the finger and sphere mark a spot, move down after the first
        /// install, and the next step starts after the second.
        /// </summary>
        private IEnumerator ShowInstallTutorial()
        {
            var popUp = new TutorialPopUp();
            {
                var message = "緑エリアが設置可能な場所です。\nヤツの下あたりをタップして\n爆弾を２つ置いてみましょう。";
                yield return popUp.OnShowAsObservable(this.popUpRoot.transform, message).Take(1).ToYieldInstruction();
            }
            yield return this.eventVeil.OnClickAsObservable().Take(1).ToYieldInstruction();
            yield return popUp.OnHideObservable().Take(1).ToYieldInstruction();
            this.eventVeil.targetGraphic.raycastTarget = false;
            {
                // Positions are world coordinates measured from the origin: the finger starts at
                // (0, -170) and the sphere at (0, 30).
                var target = Vector3.zero;
                target.y -= 170f;
                this.finger.Designate(Direction.Up, target);
                this.sphere.gameObject.SetActive(true);
                this.sphere.transform.localScale = new Vector3(150f, 150f, 150f);
                {
                    var sphereTarget = Vector3.zero;
                    sphereTarget.y += 30f;
                    this.sphere.transform.position = sphereTarget;
                    // Both colliders are disabled so taps reach the field underneath; they are
                    // turned back on after the second install.
                    this.sphere.GetComponent<Collider>().enabled = false;
                    this.blackVeil.GetComponent<Collider>().enabled = false;
                    yield return this.install1Stream.Take(1).ToYieldInstruction();
                    // Both marks move down 150 units, so the finger goes to (0, -320) and the
                    // sphere to (0, -120).
                    target.y -= 150f;
                    this.finger.Designate(Direction.Up, target);
                    sphereTarget.y -= 150f;
                    this.sphere.transform.position = sphereTarget;
                }
            }
            yield return this.install2Stream.Take(1).ToYieldInstruction();
            // Scale goes back to 200, the size the other steps assume.
            this.sphere.transform.localScale = new Vector3(200f, 200f, 200f);
            this.sphere.GetComponent<Collider>().enabled = true;
            this.blackVeil.GetComponent<Collider>().enabled = true;
            this.finger.Hide();
            this.StartCoroutine(this.ShowPlayTutorial());
        }

        /// <summary>
        /// The veil is switched back on for the pop-up and the sphere is hidden until the play
        /// button is marked.
        /// </summary>
        private IEnumerator ShowPlayTutorial()
        {
            this.eventVeil.targetGraphic.raycastTarget = true;
            this.sphere.gameObject.SetActive(false);
            var popUp = new TutorialPopUp();
            {
                var message = "準備が整いました。\n攻撃開始ボタンをタップしてください。";
                yield return popUp.OnShowAsObservable(this.popUpRoot.transform, message).Take(1).ToYieldInstruction();
            }
            yield return this.eventVeil.OnClickAsObservable().Take(1).ToYieldInstruction();
            yield return popUp.OnHideObservable().Take(1).ToYieldInstruction();
            this.sphere.gameObject.SetActive(true);
            {
                var playButton = GameObject.FindGameObjectWithTag(Tag.UI.Main.PlayButton).GetComponent<RectTransform>();
                {
                    var target = playButton.transform.position;
                    target.z = 0f;
                    // The sphere is shifted right by half the button width; a 200-wide button
                    // moves it by 100.
                    target.x += playButton.rect.size.x / 2f;
                    this.sphere.transform.position = target;
                    target.y += 145f;
                    this.arrow.Designate(Direction.Down, target);
                    // The veil is switched off only after the marks are placed, just before
                    // waiting for the sphere tap.
                    this.eventVeil.targetGraphic.raycastTarget = false;
                    yield return this.sphere.OnClickAsObservable().Take(1).ToYieldInstruction();
                }
            }
            // Starts play through the presenter, then unloads the tutorial scene without awaiting
            // the unload.
            GameObject.FindGameObjectWithTag(Tag.UI.Main.PlayButton).GetComponent<PlayPresenter>().ForcePlay();
            SceneManager.UnloadSceneAsync(SceneName.Tutorial);
        }

        /// <summary>
        /// Called from outside once the first bomb is placed; it releases the first wait in
        /// ShowInstallTutorial.
        /// </summary>
        public void Install1Trap()
        {
            this.install1Stream.OnNext(Unit.Default);
        }

        /// <summary>
        /// Called from outside once the second bomb is placed; it ends the install step.
        /// </summary>
        public void Install2Trap()
        {
            this.install2Stream.OnNext(Unit.Default);
        }

        /// <summary>
        /// Result-screen chain: grants points, highlights the upgrade button, then moves to the
        /// level-up screen and unloads the tutorial.
        /// </summary>
        private IEnumerator ShowResultTutorial()
        {
            var popUp = new TutorialPopUp();
            {
                var message = "マゾォにダメージを与えると\nポイントがたまります。\n特別に100ポイントをプレゼント\nしますので設備を強化してみましょう。";
                this.blackVeil.GetComponent<SpriteRenderer>().DOColor(new Color(0f, 0f, 0f, 0.4f), 0.5f);
                yield return popUp.OnShowAsObservable(this.popUpRoot.transform, message).Take(1).ToYieldInstruction();
            }
            yield return this.eventVeil.OnClickAsObservable().Take(1).ToYieldInstruction();
            yield return popUp.OnHideObservable().Take(1).ToYieldInstruction();
            {
                var resultController = GameObject.FindGameObjectWithTag(Tag.Result.Root).GetComponent<ResultController>();
                // Points are granted after the pop-up closes, so they are there before the upgrade
                // screen opens.
                resultController.ForceAddPoint();
                this.eventVeil.targetGraphic.raycastTarget = false;
                {
                    var powerUpButton = GameObject.FindGameObjectWithTag(Tag.UI.Result.UpgradeButton);
                    {
                        var target = powerUpButton.transform.position;
                        {
                            var powerUpButtonRectTransform = powerUpButton.GetComponent<RectTransform>();
                            // The sphere sits half a width to the right and half a height below
                            // the button position.
                            target.x += powerUpButtonRectTransform.rect.size.x / 2f;
                            target.y -= powerUpButtonRectTransform.rect.size.y / 2f;
                            target.z = 0f;
                            this.sphere.gameObject.SetActive(true);
                            this.sphere.transform.position = target;
                            target.y += 145f;
                            this.arrow.Designate(Direction.Down, target);
                            yield return this.sphere.OnClickAsObservable().First().ToYieldInstruction();
                        }
                    }
                }
                AudioManager.Instance.PlaySE(SEType.CommonSelect);
                this.sphere.gameObject.SetActive(false);
                this.arrow.Hide();
                // The screen change is forced here because the real upgrade button never received
                // the tap.
                resultController.ForceTransit();
            }
            SceneManager.UnloadSceneAsync(SceneName.Tutorial);
        }

        /// <summary>
        /// Level-up chain: money level-up, amount level-up, back, then next, each tap forced
        /// through the controllers.
        /// </summary>
        private IEnumerator ShowPowerUpTutorial()
        {
            var popUp = new TutorialPopUp();
            {
                var message = "置ける武器の「お金」と「個数」\nには上限があります。\nそれぞれレベルアップしてみましょう。";
                this.blackVeil.GetComponent<SpriteRenderer>().DOColor(new Color(0f, 0f, 0f, 0.4f), 0.5f);
                yield return popUp.OnShowAsObservable(this.popUpRoot.transform, message).Take(1).ToYieldInstruction();
            }
            yield return this.eventVeil.OnClickAsObservable().Take(1).ToYieldInstruction();
            yield return popUp.OnHideObservable().Take(1).ToYieldInstruction();
            {
                var moneyButton = GameObject.FindGameObjectWithTag(Tag.UI.LevelUp.MoneyButton).GetComponent<RectTransform>();
                this.cube.gameObject.SetActive(true);
                {
                    var buttonSize = moneyButton.rect.size;
                    // The cube is scaled to the money button's rect size, with depth 1.
                    this.cube.transform.localScale = new Vector3(buttonSize.x, buttonSize.y, 1f);
                    {
                        var target = moneyButton.transform.position;
                        target.z = 0f;
                        // rect.y is the rect's lower edge relative to the pivot. With a centered
                        // pivot and height 80 it is -40, so the cube moves down by 20.
                        target.y += moneyButton.rect.y / 2f;
                        this.cube.transform.position = target;
                        this.eventVeil.targetGraphic.raycastTarget = false;
                        yield return this.cube.OnClickAsObservable().First().ToYieldInstruction();
                    }
                }
            }
            AudioManager.Instance.PlaySE(SEType.Purchase);
            {
                var levelUpController = GameObject.FindGameObjectWithTag(Tag.LevelUp.Root).GetComponent<LevelUpController>();
                levelUpController.ForceLevelUp(LevelUpButtonType.Money);
                {
                    var amountButton = GameObject.FindGameObjectWithTag(Tag.UI.LevelUp.AmountButton).GetComponent<RectTransform>();
                    {
                        var amountTarget = amountButton.transform.position;
                        amountTarget.z = 0f;
                        amountTarget.y += amountButton.rect.y / 2f;
                        // The cube keeps the money button's scale when moved, so it covers the
                        // amount button only as far as their sizes match.
                        this.cube.transform.position = amountTarget;
                        yield return this.cube.OnClickAsObservable().First().ToYieldInstruction();
                    }
                }
                AudioManager.Instance.PlaySE(SEType.Purchase);
                levelUpController.ForceLevelUp(LevelUpButtonType.Amount);
                this.cube.gameObject.SetActive(false);
                this.sphere.gameObject.SetActive(true);
                {
                    var backButton = GameObject.FindGameObjectWithTag(Tag.UI.LevelUp.BackButton).GetComponent<RectTransform>();
                    {
                        var backTarget = backButton.transform.position;
                        backTarget.z = 0f;
                        backTarget.x += backButton.rect.size.x / 2f;
                        backTarget.y -= backButton.rect.size.y / 2f;
                        this.sphere.transform.position = backTarget;
                        // This arrow points up from 100 units below the sphere, because the back
                        // button is marked from beneath.
                        backTarget.y -= 100f;
                        this.arrow.Designate(Direction.Up, backTarget);
                        yield return this.sphere.OnClickAsObservable().First().ToYieldInstruction();
                    }
                }
                // Closes the level-up screen so the result screen's next button can be marked.
                levelUpController.ForceBack();
            }
            {
                var nextButton = GameObject.FindGameObjectWithTag(Tag.UI.Result.NextButton).GetComponent<RectTransform>();
                var nextTarget = nextButton.transform.position;
                nextTarget.z = 0f;
                nextTarget.x += nextButton.rect.size.x / 2f;
                nextTarget.y -= nextButton.rect.size.y / 2f;
                this.sphere.transform.position = nextTarget;
                nextTarget.y += 145f;
                this.arrow.Designate(Direction.Down, nextTarget);
                yield return this.sphere.OnClickAsObservable().First().ToYieldInstruction();
                var resultController = GameObject.FindGameObjectWithTag(Tag.Result.Root).GetComponent<ResultController>();
                // Advances the result screen, then unloads the tutorial scene.
                resultController.ForceNext();
                SceneManager.UnloadSceneAsync(SceneName.Tutorial);
            }
        }

        /// <summary>
        /// Second-attack chain: points out the money and amount readouts, explains deleting and
        /// clearing traps, and ends with two closing messages.
        /// </summary>
        private IEnumerator ShowSecondAttackTutorial()
        {
            var popUp = new TutorialPopUp();
            {
                var message = "施設が強化されました。\n左下の数字が武器に使える\n残りのお金です。";
                this.blackVeil.GetComponent<SpriteRenderer>().DOColor(new Color(0f, 0f, 0f, 0.4f), 0.5f);
                yield return popUp.OnShowAsObservable(this.popUpRoot.transform, message).Take(1).ToYieldInstruction();
            }
            yield return this.eventVeil.OnClickAsObservable().Take(1).ToYieldInstruction();
            yield return popUp.OnHideObservable().Take(1).ToYieldInstruction();
            // The sphere is only a marker here: the veil stays active and any veil tap moves on.
            this.sphere.gameObject.SetActive(true);
            {
                var moneyText = GameObject.FindGameObjectWithTag(Tag.UI.Main.MoneyText).GetComponent<RectTransform>();
                Vector3 target = moneyText.transform.position;
                target.z = 0f;
                this.sphere.transform.position = target;
                // The arrow is 100 units above the money text, closer than the 145 used over
                // buttons.
                target.y += 100f;
                this.arrow.Designate(Direction.Down, target);
                yield return this.eventVeil.OnClickAsObservable().First().ToYieldInstruction();
            }
            this.sphere.gameObject.SetActive(false);
            this.arrow.Hide();
            this.StartCoroutine(this.ShowDescriptionOfAmount());
        }

        /// <summary>
        /// Same pattern as the money readout, pointing at the amount text instead.
        /// </summary>
        private IEnumerator ShowDescriptionOfAmount()
        {
            var popUp = new TutorialPopUp();
            {
                var message = "その隣が配置できる残りの個数です。";
                yield return popUp.OnShowAsObservable(this.popUpRoot.transform, message).Take(1).ToYieldInstruction();
            }
            yield return this.eventVeil.OnClickAsObservable().Take(1).ToYieldInstruction();
            yield return popUp.OnHideObservable().Take(1).ToYieldInstruction();
            this.sphere.gameObject.SetActive(true);
            {
                var amountText = GameObject.FindGameObjectWithTag(Tag.UI.Main.AmountText).GetComponent<RectTransform>();
                Vector3 target = amountText.transform.position;
                target.z = 0f;
                this.sphere.transform.position = target;
                target.y += 100f;
                this.arrow.Designate(Direction.Down, target);
                yield return this.eventVeil.OnClickAsObservable().Take(1).ToYieldInstruction();
            }
            this.sphere.gameObject.SetActive(false);
            this.arrow.Hide();
            this.StartCoroutine(this.ShowHowToDeleteTrap());
        }

        /// <summary>
        /// Message only; the drag-to-delete action is not demonstrated.
        /// </summary>
        private IEnumerator ShowHowToDeleteTrap()
        {
            var popUp = new TutorialPopUp();
            {
                var message = "配置した武器は緑エリアの外へ\nドラッグすると削除できます。";
                yield return popUp.OnShowAsObservable(this.popUpRoot.transform, message).Take(1).ToYieldInstruction();
            }
            yield return this.eventVeil.OnClickAsObservable().Take(1).ToYieldInstruction();
            yield return popUp.OnHideObservable().Take(1).ToYieldInstruction();
            this.StartCoroutine(this.ShowDescriptionOfGarbageBox());
        }

        /// <summary>
        /// Explains the clear button, then has the player tap it and performs the clear.
        /// </summary>
        private IEnumerator ShowDescriptionOfGarbageBox()
        {
            var popUp = new TutorialPopUp();
            {
                var message = "ゴミ箱をタップすると全ての武器が\nリセットされます。\n試しにゴミ箱をタップしてみましょう。";
                yield return popUp.OnShowAsObservable(this.popUpRoot.transform, message).Take(1).ToYieldInstruction();
            }
            yield return this.eventVeil.OnClickAsObservable().Take(1).ToYieldInstruction();
            yield return popUp.OnHideObservable().Take(1).ToYieldInstruction();
            this.sphere.gameObject.SetActive(true);
            {
                var clearButton = GameObject.FindGameObjectWithTag(Tag.UI.Main.ClearButton).GetComponent<RectTransform>();
                {
                    var target = clearButton.transform.position;
                    target.z = 0f;
                    target.x += clearButton.rect.size.x / 2f;
                    target.y -= clearButton.rect.size.y / 2f;
                    this.sphere.transform.position = target;
                    target.y -= 150f;
                    this.arrow.Designate(Direction.Up, target);
                    // The veil is switched off so the tap reaches the sphere over the clear
                    // button.
                    this.eventVeil.targetGraphic.raycastTarget = false;
                    yield return this.sphere.OnClickAsObservable().Take(1).ToYieldInstruction();
                }
            }
            AudioManager.Instance.PlaySE(SEType.ClearTrap);
            GameObject.FindGameObjectWithTag(Tag.UI.Main.ClearButton).GetComponent<ClearPresenter>().ForceClear();
            // Waits one second after forcing the clear before hiding the markers and restoring the
            // veil.
            yield return Observable.Timer(TimeSpan.FromSeconds(1)).Take(1).ToYieldInstruction();
            this.sphere.gameObject.SetActive(false);
            this.eventVeil.targetGraphic.raycastTarget = true;
            this.arrow.Hide();
            this.StartCoroutine(this.ShowPurposeMessage());
        }

        /// <summary>
        /// Message only, then the final message.
        /// </summary>
        private IEnumerator ShowPurposeMessage()
        {
            var popUp = new TutorialPopUp();
            {
                var message = "配置を工夫しながら\nより大きなダメージを与えましょう。";
                yield return popUp.OnShowAsObservable(this.popUpRoot.transform, message).Take(1).ToYieldInstruction();
            }
            yield return this.eventVeil.OnClickAsObservable().Take(1).ToYieldInstruction();
            yield return popUp.OnHideObservable().Take(1).ToYieldInstruction();
            this.StartCoroutine(this.ShowGoodLuckMessage());
        }

        /// <summary>
        /// Last message of the second-attack chain.
        /// </summary>
        private IEnumerator ShowGoodLuckMessage()
        {
            var popUp = new TutorialPopUp();
            {
                var message = "あなたの目的は90日以内に\nマゾォを殺すこと。\n\nGood Luck!!!";
                yield return popUp.OnShowAsObservable(this.popUpRoot.transform, message).Take(1).ToYieldInstruction();
            }
            yield return this.eventVeil.OnClickAsObservable().Take(1).ToYieldInstruction();
            yield return popUp.OnHideObservable().Take(1).ToYieldInstruction();
            // The completion flag is set only at the end of this chain; the other chains unload
            // the scene without setting it.
            PlayerPrefsManager.DoneTutorial = true;
            SceneManager.UnloadSceneAsync(SceneName.Tutorial);
        }
    }
}
