using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using GARRINO.Core;

namespace GARRINO.Test
{
	public class GameControllerDummy :
		MonoBehaviour,
		IObservableGameState
	{
		#region field
		
		Subject<GameState> _gameStateStream;

		#endregion

		#region MonoBehaviour lifecycle

		void Start()
		{
			// Take(1) limits the Play notification to the first Update frame.
			this.UpdateAsObservable()
				.Take(1)
				.Subscribe(_ => _gameStateStream.OnNext(GameState.Play));
		}

		#endregion

		#region IObservableGameState implementation

		public IObservable<GameState> OnGameStateObservable()
		{
			return _gameStateStream ?? (_gameStateStream = new Subject<GameState>());
		}

		#endregion
	}
}
