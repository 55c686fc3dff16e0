/*
 * Rotates `_target` about the z axis at `_magnification` degrees per second, between calls to
 * StartRotate and StopRotate. Both calls rely on the subjects created in Start, so they cannot be
 * used before Start has run.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using GARRINO.Common;

namespace GARRINO.Trap
{
	public class Rotator : MonoBehaviour 
	{
		[SerializeField]
		private float _magnification;

		[SerializeField]
		private GameObject _target;

		private Subject<Unit> _startStream;

		private Subject<Unit> _stopStream;

		public void StartRotate()
		{
			_startStream.OnNext(Unit.Default);
		}

		public void StopRotate()
		{
			_stopStream.OnNext(Unit.Default);
		}

		private void Start()
		{
			CompositeDisposable disposables = new CompositeDisposable();

			_startStream = new Subject<Unit>();
			_stopStream = new Subject<Unit>();

			// Each StartRotate adds another Update subscription, so two starts without a stop
			// rotate twice as fast.
			_startStream.Subscribe(_ => 
			{
				this.gameObject.UpdateAsObservable()
					.Subscribe(__ =>
					{
						// Scaling by deltaTime ties the rate to time, not frames: for example, 90
						// makes a quarter turn per second.
						_target.transform.Rotate(Vector3.forward * Time.deltaTime * _magnification);
					})
					.AddTo(disposables);
			});

			_stopStream.Subscribe(_ =>
			{
				// The collection is replaced because a disposed one would dispose the next start's
				// subscription immediately.
				disposables.Dispose();
				disposables = new CompositeDisposable();
			});
		}
	}
}
