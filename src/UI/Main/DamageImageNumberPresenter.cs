/*
 * Shows total doll damage as animated image numbers, starting from zero and going back to zero
 * whenever the game state becomes Stop.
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
	public class DamageImageNumberPresenter : MonoBehaviour
	{
		void Start()
		{
			var animator = GetComponent<ImageNumberAnimator>();
			animator.Initialize(0);
			animator.UpdateNumbers(0); 

			GameObject.FindGameObjectWithTag(Tag.Doll.Core).GetComponent<ITotalDamageAsObservable>().OnTotalDamageAsObservable().Subscribe(damage =>
			{
				// A zero total is not animated; the reset happens through the Stop subscription
				// instead.
				if(damage != 0)
				{
					animator.Animate(damage);
				}
			});

			var state = GameObject.FindGameObjectWithTag(Tag.Core.MainController).GetComponent<IObservableGameState>().OnGameStateObservable();
			state.Where(s => s == GameState.Stop).Subscribe(_ =>
			{
				animator.Initialize(0);
				animator.UpdateNumbers(0);
			});
		}
	}
}
