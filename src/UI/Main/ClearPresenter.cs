/*
 * Turns a button into the trap-clear control. Throttled clicks made after the tutorial play a
 * sound and emit on the clear stream. The game state switches the sprite and enables the button:
 * off and disabled in Play, on and enabled in Stop.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using GARRINO.Common;
using GARRINO.Core;

namespace GARRINO.UI.Main
{
	public class ClearPresenter : MonoBehaviour, IObservableClear
	{
		/*
		 * 
		 * Player Resource
		 * 
		 */
		[SerializeField] Sprite _onSprite;
		[SerializeField] Sprite _offSprite;


		/*
		 * 
		 * Clear
		 * 
		 */
		Subject<Unit> _clearStream;
		
		
		void Start()
		{
			var button = GetComponent<Button>();
			// Clicks made before the tutorial is done are dropped by the Where filter.
			button.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(Consts.s_clickInterval)).Where(_ => PlayerPrefsManager.DoneTutorial).Subscribe(_ => 
			{
				AudioManager.Instance.PlaySE(SEType.ClearTrap);
				this._clearStream.OnNext(Unit.Default);
			});

			var img = GetComponent<Image>();

			// Single throws unless exactly one MainController exists. StartWith(Stop) makes the
			// button start enabled before any state arrives.
			var state = GameObject.FindGameObjectsWithTag(Tag.Core.MainController).Single().GetComponent<IObservableGameState>().OnGameStateObservable().StartWith(GameState.Stop);
			state.Where(s => s == GameState.Play).Subscribe(_ => 
			{
				img.sprite = this._offSprite;
				button.enabled = false;
			});

			state.Where(s => s == GameState.Stop).Subscribe(_ => 
			{
				img.sprite = this._onSprite;
				button.enabled = true;
			});
		}


		public IObservable<Unit> OnClearObservable()
		{
			return this._clearStream ?? (this._clearStream = new Subject<Unit>());
		}


		/// <summary>
		/// Emits without the sound, throttle or tutorial check.
		/// </summary>
		public void ForceClear()
		{
			this._clearStream.OnNext(Unit.Default);
		}
	}
}
