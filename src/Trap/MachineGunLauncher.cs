/*
 * Drives a machine-gun trap from two streams: the doll's position and the game state. Two position
 * subscriptions share the `animating` flag. One switches the fire animation on when the doll comes
 * within `_range` of the "Launcher" child. The other switches it off when the doll leaves that
 * range. Other subscriptions cache the latest doll position and game state, and move the pipe
 * animation out on Play and back on Result. While animating during Play, every sixth qualifying
 * Update casts a ray toward the cached doll position and, on a hit, spills blood, damages the
 * body, records the attack and pushes the body on the next physics step.
 */
using System.Linq;
using Unity.Linq;
using UnityEngine;
using GARRINO.Common;
using UniRx;
using UniRx.Triggers;
using GARRINO.Core;
using GARRINO.Doll;
using GARRINO.Blood;

namespace GARRINO.Trap
{
	public class MachineGunLauncher : MonoBehaviour 
	{
		[SerializeField]
		private float _range;

		/// <summary>
		/// Used as a power of ten for the push force: for example, 3 gives a force of 1000 along
		/// the firing direction.
		/// </summary>
		[SerializeField]
		private float _magnification;

		private const string AnimationName = "Animation";

		/// <summary>
		/// Written into the "Animation" integer parameter of both animators: 1 starts an animation
		/// and 2 ends it.
		/// </summary>
		private const int BeginIndex = 1;

		private const int EndIndex = 2;

		private void Start()
		{
			// Rebind resets each animator to its default state before any parameter is written.
			var pipeAnimator = this.gameObject.Descendants().First(go => go.name == "Pipe").GetComponent<Animator>();
			pipeAnimator.Rebind();

			var fireAnimator = this.gameObject.Descendants().First(go => go.name == "Fire").GetComponent<Animator>();
			fireAnimator.Rebind();

			var launcher = this.gameObject.Descendants().First(go => go.name == "Launcher");

			var core = GetComponent<ITrapCore>();

			// Single() throws unless exactly one object carries the doll core tag.
			var dollPositionStream = GameObject.FindGameObjectsWithTag(Tag.Doll.Core).Single().GetComponent<IObservablePosition>().OnPositionObservable();

			// Shared by the enter and leave subscriptions and by the firing loop. Firing only runs
			// while this is true.
			var animating = false;

			// 銃の動き
			{
				// 照準内に入ったらアニメーションを始める
				dollPositionStream
					.Where(_ => this.gameObject.activeSelf == true)
					.Where(_ => !animating)
					.Where(_ => core.Attackable())
					.Where(pos => Vector3.Distance(pos, launcher.transform.position) <= _range)
					.Subscribe(pos =>
					{
						animating = true;
						fireAnimator.SetInteger(AnimationName, BeginIndex);
					});

				// 照準から外れたら待機アニメーションにもどる
				dollPositionStream
					.Where(_ => this.gameObject.activeSelf == true)
					.Where(_ => animating)
					.Where(pos => Vector3.Distance(pos, launcher.transform.position) > _range)
					.Subscribe(_ =>
					{
						animating = false;
						fireAnimator.SetInteger(AnimationName, EndIndex);
					});
			}

			// Stays at zero until the first position arrives, and the ray is aimed at it.
			var dollPosition = Vector3.zero;
			dollPositionStream.Subscribe(pos => dollPosition = pos);

			// Starts as Stop, so no shots are fired until the state stream reports Play.
			var currentState = GameState.Stop;
			var gameStateStream = GameObject.FindGameObjectWithTag(Tag.Core.MainController).GetComponent<IObservableGameState>().OnGameStateObservable();
			gameStateStream.Subscribe(state => currentState = state);

			// パイプを展開する
			gameStateStream
				.Where(state => state == GameState.Play)
				.Subscribe(_ => pipeAnimator.SetInteger(AnimationName, BeginIndex));

			// パイプを片付ける
			gameStateStream
				.Where(state => state == GameState.Result)
				.Subscribe(_ => pipeAnimator.SetInteger(AnimationName, EndIndex));

			var bloodPresenter = GameObject.FindGameObjectWithTag(Tag.Blood.Root).GetComponent<BloodPresenter>();

			// 乱射で円人形にあたる
			this.UpdateAsObservable()
				.Where(_ => animating == true)
				.Where(_ => currentState == GameState.Play)
				// 6回に1回(1/10秒間隔)
				.Buffer(6)
				.Subscribe(_ =>
				{
					// あたり判定は射線に沿った直線とする
					var direction = (dollPosition - transform.position);
					// Buffer(6) counts only frames that pass both filters, so a partial count
					// carries over when firing pauses and resumes. The ray starts at this object's
					// position, has no length limit and only sees the "Body" layer.
					var hit = Physics2D.Raycast(transform.position, direction, Mathf.Infinity, LayerMask.GetMask("Body"));

					// 円人形にあたったら
					if (hit.collider != null) 
					{
						bloodPresenter.Blood(BloodType.Normal, hit.point, launcher.transform.eulerAngles.z);
						// The hit object is expected to carry both IScratchable and IDamageable.
						hit.transform.GetComponent<IScratchable>().Scratch(core.GetHitParameter().damage);
						hit.transform.GetComponent<IDamageable>().Damage(core.GetHitParameter());
						core.Attacked();

						AudioManager.Instance.PlaySE(SEType.MachineGun);

						// The push is applied once, inside the next FixedUpdate, using the
						// direction captured for this shot.
						this.gameObject.FixedUpdateAsObservable().Take(1).Subscribe(unused => 
						{
							hit.rigidbody.AddForce(direction.normalized * Mathf.Pow(10, _magnification));
						});
							

						// 弾数が背数でいっぱいになったら待機アニメーションへ戻す
						if (!core.Attackable())
						{
							// With `animating` cleared, the entry subscription restarts firing
							// only after core.Attackable() is true again and the doll is in range.
							animating = false;
							fireAnimator.SetInteger(AnimationName, EndIndex);

							pipeAnimator.SetInteger(AnimationName, EndIndex);
						}

					}
				});
		}
	}
}
