/*
 * Gathers the absorb forces and hit parameters that repellers register and applies them to the
 * doll's body. Each FixedUpdate with pending powers sums their forces and torques, applies them,
 * and empties the list. Once every 15 Update frames, any pending parameters become one Damage call
 * carrying the total damage. The body and its IDamageable are looked up when the game state turns
 * to Play.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Tulip;
using GARRINO.Common;
using GARRINO.Doll;
using GARRINO.Core;

namespace GARRINO.Trap
{
	public class AbsorbPower
	{
		public Vector3 Force;
		public float Torque;
	}

	public class AbsorbRepellerManager : MonoBehaviour
	{
		/// <summary>
		/// Pending items, filled by the Regist methods and emptied after each application.
		/// </summary>
		List<AbsorbPower> powers;
		List<HitParameter> parameters;

		void Start()
		{
			powers = new List<AbsorbPower>();
			parameters = new List<HitParameter>();

			Rigidbody2D targetRigidBody = null;
			IDamageable targetDamageable = null;

			GameObject.FindGameObjectWithTag(Tag.Core.MainController)
				.GetComponent<IObservableGameState>()
				.OnGameStateObservable()
				.Where(state => state == GameState.Play)
				.Subscribe(_ =>
				{
					targetRigidBody = GameObject.FindGameObjectWithTag(Tag.Doll.Body).GetComponent<Rigidbody2D>();
					targetDamageable = targetRigidBody.GetComponent<IDamageable>();
				});

			this.FixedUpdateAsObservable()
				.Where(_ => powers.Any())
				.Subscribe(_ =>
				{
					var forces = powers.Select(p => p.Force);
					// Components are summed, then scaled by Time.deltaTime, which equals the fixed
					// step inside FixedUpdate. For example, (100,0) plus (0,50) with a 0.02 step
					// gives (2,1).
					targetRigidBody.AddForce(new Vector2(forces.Select(f => f.x).Sum(), forces.Select(f => f.y).Sum()) * Time.deltaTime);
					targetRigidBody.AddTorque(powers.Select(p => p.Torque).Sum() * Time.deltaTime);
					powers.Clear();
				});

			// Buffer(15) fires once per 15 frames; the buffered values are ignored, and only
			// whether parameters holds entries matters.
			this.UpdateAsObservable()
				.Buffer(15)
				.Where(_ => parameters.Any())
				.Subscribe(_ =>
				{
					// Damages are summed onto the first parameter, e.g. three hits of 5 are sent
					// as one parameter with damage 15.
					var damage = parameters.Select(p => p.damage).Sum();
					var param = parameters.First();
					param.damage = damage;
					targetDamageable.Damage(param);
					parameters.Clear();
				});
		}

		public void RegistAbsorbePower(AbsorbPower power)
		{
			powers.Add(power);
		}

		public void RegistHitParameter(HitParameter param)
		{
			parameters.Add(param);
		}
	}
}
