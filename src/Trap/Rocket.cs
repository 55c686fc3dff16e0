/*
 * A pooled rocket that homes in on the doll. Initialize wires all behaviour once, and Go then
 * starts a flight with a hit parameter. While the rocket is flying, doll positions make the sprite
 * visible and update the target. FixedUpdate steers the velocity toward the target, and Update
 * turns the sprite to face it. When it touches a doll body trigger, the flight stops, the sprite
 * hides, damage and a physics push are applied, and the object returns to the pool once the bomb
 * effect clip ends; reaching the Result state also returns it.
 */
using System;
using System.Linq;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using GARRINO.Common;
using UnityEngine.UI;
using GARRINO.Core;
using GARRINO.Doll;
using Tulip;

namespace GARRINO.Trap
{
	public class Rocket : MonoBehaviour 
	{
		[SerializeField]
		private float _moveMagnification;

		[SerializeField]
		private float _explosiveMagnification;

		/// <summary>
		/// Carries Go's parameter to the subscription made in Initialize. A Go sent before
		/// Initialize reaches no subscriber and is dropped.
		/// </summary>
		private Subject<HitParameter> _goStream = new Subject<HitParameter>();

		private bool _initialized;

		private PrefabPoolManager _prefabPoolManager;

		private PrefabPoolManager GetPrefabPoolManager()
		{
			return _prefabPoolManager ?? (_prefabPoolManager = GameObject.FindGameObjectWithTag(Tag.Core.PrefabPool).GetComponent<PrefabPoolManager>());		
		}

		// Rocketプレファブは事前生成はおこなわないが、母体(_rocket)でInitialize()を呼ぶ必要があるため、公開しておいて後から呼ぶ
		public void Initialize()
		{
			// RocketLauncher calls Initialize on every rocket it takes from the pool, so this
			// guard stops a reused rocket from stacking duplicate subscriptions.
			if (_initialized)
			{
				return;
			}
			_initialized = true;

			var isGoing = false;

			var rocketFireAnimator = this.gameObject.Descendants().First(go => go.name == "Fire").GetComponent<Animator>();

			// Stays null until the first Go. The collision handler only reads it while `isGoing`
			// is true.
			HitParameter parameter = null;
			// 発射した
			_goStream.Subscribe(data => 
			{
				isGoing = true;				
				parameter = data;

				rocketFireAnimator.SetTrigger("Begin");
			});

			var dollPrefab = GameObject.FindGameObjectsWithTag(Tag.Doll.Core).Single();

			// 座標を取得する
			var dollPositionStream = dollPrefab.GetComponent<IObservablePosition>().OnPositionObservable();

			// 発射したら
			var targetPos = Vector3.zero;

			// `targetPos` only changes while flying, so between flights it keeps the last target
			// it had.
			var renderer = GetComponent<SpriteRenderer>();
			dollPositionStream
				.Where(_ => isGoing)
				.Subscribe(pos => 
				{
					renderer.color = Consts.s_visibleColor;
					targetPos = pos;
				});

			// ロケットを移動させてあたり判定を実装する

			var rb = GetComponent<Rigidbody2D>();

			this.gameObject.FixedUpdateAsObservable()
				.Where(_ => isGoing)
				.Subscribe(_ => 
				{
					var direction = targetPos - transform.position;
					// The speed is 10 to the power `_moveMagnification`: for example, 2 gives 100
					// units per second. When the target is reached exactly, normalized is zero and
					// the velocity becomes zero.
					rb.velocity = direction.normalized * Mathf.Pow(10f, _moveMagnification);
				});				

			this.gameObject.UpdateAsObservable()
				.Where(_ => isGoing)
				.Subscribe(_ =>
				{
					// 忘れがちなAtan2の使い方
					float x = targetPos.x - transform.position.x;
					float y = targetPos.y - transform.position.y;
					// Atan2 measures from the +x axis. Subtracting 90 points the sprite's up axis
					// at the target: a target straight above gives 90, which becomes a z angle of
					// 0.
					float angle = Mathf.Atan2(y,x) * Mathf.Rad2Deg;

					transform.eulerAngles = new Vector3(0, 0, angle - 90);
				});

			// 骨格人形に爆発でダメージを与える
			var effect = this.gameObject.Descendants().First(go => go.name == "Effect").GetComponent<Animator>();
			// Read once here. First throws if the controller has no clip named "BombEffect".
			var effectAnimationLength = effect.runtimeAnimatorController.animationClips.ToList().Where(c => c.name == "BombEffect").First().length;

			this.gameObject.OnTriggerEnter2DAsObservable()
				.Where(_ => isGoing)
				.Where(collider => collider.tag == Tag.Doll.Body)
				.Subscribe(collider => 
				{
					AudioManager.Instance.PlaySE(SEType.Rocket);

					isGoing = false;
					renderer.color = Consts.s_clearColor;
					rocketFireAnimator.SetTrigger("End");

					collider.transform.GetComponent<IScratchable>().Scratch(parameter.damage);
					collider.transform.GetComponent<IDamageable>().Damage(parameter);

					// エフェクト
					effect.SetTrigger("Effect");

					//　人形を吹き飛ばす
					var direction = targetPos - transform.position;
					this.gameObject.FixedUpdateAsObservable()
						.Take(1)
						.Subscribe(_ => 
						{
							// Applying the force at the rocket's position adds torque when it
							// strikes away from the body's centre of mass.
							collider.attachedRigidbody.AddForceAtPosition(direction.normalized * Mathf.Pow(10f, _explosiveMagnification), transform.position);
						});

				 	// エフェクト終了と同時に自身を消す
				 	Observable.Interval(TimeSpan.FromSeconds(effectAnimationLength / Time.timeScale))
				 	.Take(1)
				 	.Subscribe(_ => 
				 	{
				 		// The wait is the clip length divided by timeScale: for example, a
				 		// 1-second clip at a timeScale of 0.5 waits 2 seconds.
				 		GetPrefabPoolManager().Release(this.gameObject);
				 	});
				});

				// リザルト画面でプール管理下に戻す
			var gameStateStream = GameObject.FindGameObjectWithTag(Tag.Core.MainController).GetComponent<IObservableGameState>().OnGameStateObservable();
			gameStateStream
				.Where(state => state == GameState.Result)
				.Subscribe(_ => 
				{
					var prefabPoolManager = GameObject.FindGameObjectWithTag(Tag.Core.PrefabPool).GetComponent<PrefabPoolManager>();
					prefabPoolManager.Release(this.gameObject);
				});
		}

		// ロケットを発射する
		public void Go(HitParameter parameter)
		{
			_goStream.OnNext(parameter);
		}
	}
}
