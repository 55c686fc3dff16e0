/*
 * Trap behavior run through Repel. When the trap core is attackable, it plays the absorb sound,
 * uses up every attack, and starts the rotator. For _attackDuration it then registers a pull
 * toward this trap with the shared AbsorbRepellerManager about every 1/60 s, and the core's hit
 * parameter about every 31/60 s. A timer stops the rotator at the end. Every period and duration
 * is divided by Time.timeScale as read when the subscription is made.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using GARRINO.Doll;
using GARRINO.Common;
using GARRINO.Core;

namespace GARRINO.Trap
{
	public class AbsorbRepeller :
		MonoBehaviour,
		IRepelable
	{
		#region field

		[SerializeField] private float _magnification;
		[SerializeField] private float _torqueMagnification;
		[SerializeField] private float _attackDuration;
		[SerializeField] private Rotator _rotater;

		private Subject<Transform> _repelStream;

		#endregion

		#region MonoBehaviour lifecycle

		void Start()
		{
			var core = GetComponent<ITrapCore>();

			var observerble = GameObject.FindGameObjectsWithTag(Tag.Doll.Core)
				.Single()
				.GetComponent<IObservablePosition>()
				.OnPositionObservable();

			var dollPosition = Vector3.zero;

			observerble.Subscribe(pos => dollPosition = pos);

			var manager = GameObject.FindGameObjectWithTag(Tag.Trap.Root).GetComponent<AbsorbRepellerManager>();

			_repelStream = new Subject<Transform>();

			// Calls made while the core is not attackable are dropped.
			_repelStream
				.Where(_ => core.Attackable())
				.Subscribe(target =>
				{
					AudioManager.Instance.PlaySE(SEType.Absorb);
				
					// Calls Attacked until the core reports it cannot attack, so one repel uses
					// all remaining attacks.
					while (core.Attackable())
					{
						core.Attacked();
					}

					_rotater.StartRotate();

					// Period 1/60/timeScale, e.g. about 0.0111 s at scale 1.5; the Take duration
					// ends the pulses with the attack.
					Observable.Interval(TimeSpan.FromSeconds(1f / 60f / Time.timeScale))
						.Take(TimeSpan.FromSeconds(_attackDuration / Time.timeScale))
						.Subscribe(t =>
						{
							// The vector from the target to this trap pulls the target in, and its
							// length is 10^_magnification, e.g. 3 gives 1000.
							var force = transform.position - target.position;
							var power = new AbsorbPower();
							power.Force = force.normalized * Mathf.Pow(10, _magnification);
							power.Torque = Mathf.Pow(10, _torqueMagnification);
							manager.RegistAbsorbePower(power);
						});

					// Hit parameters go out every 31 frames' worth of time, about 0.517 s at scale
					// 1.
					Observable.Interval(TimeSpan.FromSeconds(1f / 60f / Time.timeScale * 31))
						.Take(TimeSpan.FromSeconds(_attackDuration / Time.timeScale))
						.Subscribe(_ =>
						{
							manager.RegistHitParameter(core.GetHitParameter());
						});

					Observable.Timer(TimeSpan.FromSeconds(_attackDuration /  Time.timeScale))
						.Subscribe(_ =>
						{
							_rotater.StopRotate();
						});
				});
		}

		#endregion

		#region IRepelable implementation

		/// <summary>
		/// Pushes the target into the stream set up in Start.
		/// </summary>
		public void Repel(Transform target)
		{
			_repelStream.OnNext(target);
		}

		#endregion
	}
}
