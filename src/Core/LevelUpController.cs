/*
 * Runs the level-up screen. It builds a dictionary of button presenters keyed by
 * LevelUpButtonType: two fixed ones for money and amount, plus one generated per trap master. It
 * links them to a LevelUpCore, whose change streams drive the point label and each presenter's
 * Fetch, while presenter clicks are throttled and forwarded to the core's LevelUp. Initialize must
 * run before ForceLevelUp, because it creates _core and _presenters. Leaving the screen notifies
 * pop subscribers, starts the transit's Out and unloads the LevelUp scene once the transit reports
 * it is done.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using DG.Tweening;
using GARRINO.UI.Common;
using GARRINO.UI.LevelUp;
using Tulip.Extensions;
using Common = GARRINO.Common;
using Tag = GARRINO.Common.Tag;
using Consts = GARRINO.Common.Consts;
using Ad = GARRINO.Ad;

namespace GARRINO.Core
{
    public class LevelUpController : MonoBehaviour, IObservablePopScene {

		[SerializeField]
		LevelUpButtonPresenter _moneyButtonPresenter = null;

		[SerializeField]
		LevelUpButtonPresenter _amountButtonPresenter = null;

		[SerializeField]
		GameObject _buttonPrefab = null;

		[SerializeField]
		Transform _weaponRoot = null;

		[SerializeField]
		Sprite _onSprite = null;
		[SerializeField]
		Sprite _offSprite = null;
		
		LevelUpCore _core;

		[SerializeField]
		private Transform canvasRoot;

		Dictionary<LevelUpButtonType, LevelUpButtonPresenter> _presenters;
		/// <summary>
		/// Stays null until OnPopSceneAsObservable is called, so back presses notify no one when
		/// nobody has subscribed.
		/// </summary>
		Subject<Unit> _popStream;		

        public void Initialize () {

			// Back
			var back = GameObject.FindGameObjectsWithTag (Tag.UI.LevelUp.BackButton).Single ().GetComponent<Button> ()
				.OnClickAsObservable ();

			var iObservableTransit = GetComponent<Common.IObservableTransit> ();

			// ThrottleFirst lets one click through and then ignores clicks for s_clickInterval
			// seconds, so a double tap cannot start two exits.
			back
				.ThrottleFirst (System.TimeSpan.FromSeconds (Consts.s_clickInterval))
				.Subscribe (_ => {

					AudioManager.Instance.PlaySE (SEType.CommonCancel);

					if (_popStream != null)
						_popStream.OnNext (Unit.Default);

					// Transit
					iObservableTransit.OnDidOutAsObservable ()
						.Subscribe (__ => {

							// UnloadSceneAsync
							UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync (Common.SceneName.LevelUp);

						});

					// Out is called only after the OnDidOut subscription exists, so the scene
					// unload is not missed if the transit finishes at once.
					iObservableTransit.Out ();

				});

			// For Money
			_presenters = new Dictionary<LevelUpButtonType, LevelUpButtonPresenter> ();

			_moneyButtonPresenter.CacheSprites (_onSprite, _offSprite);	
			_presenters.Add (LevelUpButtonType.Money, _moneyButtonPresenter);

			// For Amount
			_amountButtonPresenter.CacheSprites (_onSprite, _offSprite);
			_presenters.Add (LevelUpButtonType.Amount, _amountButtonPresenter);
			
			//------------------------
			// For Weapons (Technically Traps)
			//------------------------
			var commonController = CommonController.Instance;

			var traps = commonController.GetTrapMasters ();

			// Keeps the first master for each id in list order; for example, ids 1, 1, 2 leave two
			// masters.
			var deleteDuplicateById = traps.GroupBy (master => master.id).Select (Enumerable.FirstOrDefault).ToList();

			// Type => Enum
			var levelUpButtonTypes = Enumerable.Range (0, System.Enum.GetValues (typeof(LevelUpButtonType)).Length)
				.Select (index => (LevelUpButtonType)index).ToList ();

			var trapTypesLength = System.Enum.GetValues(typeof(Trap.TrapType)).Length;
			// Runs trapTypesLength - 1 times; with 4 trap types, fixedIndex takes 1, 2 and 3, and
			// First throws if any of those ids is absent.
			Enumerable.Range (0, trapTypesLength - 1)
				.ForEach (index => {

					var fixedIndex = index + 1; // id does not match the index
					var targetMaster = deleteDuplicateById.First(master => master.id == fixedIndex);

					// The master's name must exactly match a LevelUpButtonType name, or First
					// throws.
					var type = levelUpButtonTypes.First(t => t.ToString() == targetMaster.name);

					// instantiate
					var button = Instantiate(_buttonPrefab, _weaponRoot, false);

					// presener
					var presenter = button.GetComponent<LevelUpButtonPresenter>();
					presenter.Setup(_onSprite, _offSprite, type);
					// Add throws on a repeated key, so a master naming Money, Amount or an
					// already-added type stops initialization.
					_presenters.Add(type, presenter);

				});

            _core = new LevelUpCore();

			var pointText = GameObject.FindGameObjectsWithTag (Tag.UI.LevelUp.Point).Single ().GetComponent<Text> ();

			_core.OnChangePointObservable ()
				.Subscribe (point => {
                    
                    pointText.text = point.ToString ();

                });

			// LevelUp
			_core.OnChangeLevelCostTypeObservable ()
				.Subscribe (c => {

					// The indexer throws if the core reports a type that has no presenter.
					_presenters [c.type]
						.Fetch (c.type, c.level, c.cost, c.state);
                
                });

			// Click Segment
			_presenters.ForEach (p => {

                p.Value.OnClickAsObservable ()
					.ThrottleFirst (System.TimeSpan.FromSeconds(Consts.s_clickInterval))
                    .Subscribe (_ => {

						AudioManager.Instance.PlaySE (SEType.Purchase);

                        _core.LevelUp (p.Key);

                    });

            });

            // Runs after all presenter and point subscriptions are attached.
            _core.Initialize (this);

			// The power-up tutorial shows only after the result tutorial is done and while the
			// main tutorial is not.
			if (!Common.PlayerPrefsManager.DoneTutorial && Common.PlayerPrefsManager.DoneResultTutorial) {

				StartCoroutine (ShowPowerUpTutorial());

			}

			SetupPurchaseButtons();

			// For purchase
			// Ends with this screen, as the purchaser outlives it.
			CommonController.Instance.OnSuccessPurchaseAsObservable()
				.Subscribe (_ =>
				{
					// Reads the stored point total rather than asking the core.
					pointText.text = Common.PlayerPrefsManager.Point.ToString();
				}).AddTo (this);

		    if (Common.PlayerPrefsManager.DoneTutorial && Ad.AdController.CanShowDelayPopUp()) {

			    var delayPopUpPrefab = Resources.Load ("Prefabs/DelayPopUp");
			    var popUpObj = Instantiate (delayPopUpPrefab, canvasRoot) as GameObject;
			    var popUpScript = popUpObj.GetComponent<DelayPopUp> ();
			    popUpScript.Initialize ();
		    }
        }

		public IObservable<Unit> OnPopSceneAsObservable () {
			// Creates the subject on the first call; every later call returns that same subject.
			return _popStream ?? (_popStream = new Subject<Unit> ());
		}

		IEnumerator ShowPowerUpTutorial() {

			// Waits for the first load notification; Single then throws unless the tutorial scene
			// has exactly one root object.
			yield return SceneController.OnLoadAsyncAdditiveObservable(Common.SceneName.Tutorial).First().ToYieldInstruction();

			var tutorialRoot = UnityEngine.SceneManagement.SceneManager.GetSceneByName(Common.SceneName.Tutorial).GetRootGameObjects().Single();
			var tutorialPresenter = tutorialRoot.GetComponent<GARRINO.UI.Common.TutorialPresenter>();
			tutorialPresenter.Initialize(TutorialStep.FirstPowerUp);
			tutorialPresenter.Animate();
		}

		void SetupPurchaseButtons() {

			// Purchase buttons get no handlers on Android or before the tutorial is done.
			if (Application.platform == RuntimePlatform.Android) {
				return;
			}

			if (!Common.PlayerPrefsManager.DoneTutorial) {
				return;
			}

			var grid = GameObject.FindGameObjectWithTag(Tag.UI.LevelUp.PurchaseGrid);
			var buttons = grid.GetComponentsInChildren<Button>();
			buttons.ToList().ForEach(b => {

				// The index is the button's position among the grid's child buttons, and it is
				// passed to Purchase as is.
				var index = buttons.ToList().IndexOf(b);

				b.OnClickAsObservable()
					.Subscribe(_ => {
						AudioManager.Instance.PlaySE(SEType.CommonSelect);
						CommonController.Instance.Purchase(index);
					});
			});
		}

		/// <summary>
		/// Skips the click throttle and sound, and relies on Initialize having created _core.
		/// </summary>
		public void ForceLevelUp(LevelUpButtonType type) {

			_core.LevelUp (type);
		}

		/// <summary>
		/// Repeats the back button's handling without throttling, so each call starts another
		/// transition and adds another unload subscription.
		/// </summary>
		public void ForceBack() {

			var iObservableTransit = GetComponent<Common.IObservableTransit>();

			AudioManager.Instance.PlaySE (SEType.CommonCancel);

			if (_popStream != null)
				_popStream.OnNext (Unit.Default);

			// Transit
			iObservableTransit.OnDidOutAsObservable ()
				.Subscribe (_ => {

					// UnloadSceneAsync
					UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync (Common.SceneName.LevelUp);

				});

			iObservableTransit.Out ();
		}


    }
}
