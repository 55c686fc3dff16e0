/*
 * Fills a slider with total damage as a fraction of the current scenario's damage condition,
 * stepping it upward each frame instead of jumping.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.Doll;

namespace GARRINO.UI.Main
{
	public class DamageSliderPresenter : MonoBehaviour
	{
		void Start()
		{
			var maxDamage = this.FetchMaxDamage();
			var state = GameObject.FindGameObjectWithTag(Tag.Core.MainController).GetComponent<IObservableGameState>().OnGameStateObservable();
			state.Where(s => s == GameState.Stop).Subscribe(_ =>
				{
					// Re-reads the target on every Stop, so a changed scenario step takes effect.
					maxDamage = this.FetchMaxDamage();
				});

			var slider = GetComponent<Slider>();
			float targetNumber = 0;
			float currentNumber = 0;

			GameObject.FindGameObjectWithTag(Tag.Doll.Core).GetComponent<ITotalDamageAsObservable>().OnTotalDamageAsObservable().Subscribe((damage) =>
				{
					// A zero total is the only path that lowers the slider, snapping it to 0 at
					// once.
					if(damage == 0)
					{
						targetNumber = 0f;
						currentNumber = 0f;
						slider.value = 0;
					}
					else
					{
						// Example: damage 150 with maxDamage 300 gives 0.5; damage beyond
						// maxDamage clamps to 1.
						targetNumber = Mathf.Clamp((float)damage / maxDamage, 0, 1);
					}
				});

			this.gameObject.UpdateAsObservable().Where(_ => targetNumber > currentNumber).Subscribe(_ => 
				{
					// Rises 0.01 per frame, so going from 0 to 1 takes about 100 frames; the last
					// step lands exactly on the target.
					currentNumber += 0.01f;

					if(currentNumber >= targetNumber)
					{
						currentNumber = targetNumber;
					}

					slider.value = currentNumber;
				});
		}


		/// <summary>
		/// Returns damageCondition of the scenario at the saved ScenarioStep index.
		/// </summary>
		int FetchMaxDamage()
		{
			var step = PlayerPrefsManager.ScenarioStep;

			return CommonController.Instance.GetScenarioCore().GetScenarios()[step].damageCondition;
		}
	}
}
