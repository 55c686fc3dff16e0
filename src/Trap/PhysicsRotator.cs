/*
 * Spins a Rigidbody2D at a fixed angular velocity while the trap state is Play. Both Init and
 * Finish zero the spin, reset the rotation and dispose of the current round's FixedUpdate
 * subscription. Init enables the collider and Finish disables it.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System.Linq;
using UnityEngine.UI;

namespace GARRINO.Trap
{
	public class PhysicsRotator : MonoBehaviour 
	{
		[SerializeField]
		private float _angularVelocity;

		[SerializeField]
		private Rigidbody2D _rb;

		[SerializeField]
		private PolygonCollider2D _collider;

		private void Start()
		{
			var stateStream = GetComponent<IObservableTrapState>().OnTrapStateObservable();
			// Replaced on every Play, because a disposed CompositeDisposable immediately disposes
			// anything added to it later.
			CompositeDisposable disposables = new CompositeDisposable();

			// 物理演算の都合上、重心は0,0でないといけない
			_rb.centerOfMass = Vector2.zero;

			stateStream
				.Where(state => state == TrapState.Init)
				.Subscribe(_ => 
				{
					_collider.enabled = true;
					_rb.angularVelocity = 0;
					_rb.transform.rotation = Quaternion.identity;
					disposables.Dispose();
				});

			stateStream
				.Where(state => state == TrapState.Play)
				.Subscribe(_ => 
				{
					disposables = new CompositeDisposable();

					this.gameObject.FixedUpdateAsObservable()
					.Subscribe(__ =>
					{
						// Written again on every physics step, so collisions cannot slow the spin
						// for long. The sign flip makes a positive `_angularVelocity` turn
						// clockwise.
						_rb.angularVelocity = -_angularVelocity;
					})
					.AddTo(disposables);
				});

			stateStream
				.Where(state => state == TrapState.Finish)
				.Subscribe(_ => 
				{
					_collider.enabled = false;
					_rb.angularVelocity = 0;
					_rb.transform.rotation = Quaternion.identity;
					disposables.Dispose();
				});
		}
	}
}
