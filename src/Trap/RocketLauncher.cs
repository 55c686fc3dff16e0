/*
 * Fires one rocket each time the doll enters `_range` of the "Launcher" child while the core can
 * attack. On entry, `animating` is set, the attack is recorded and a DOTween pipe sequence starts.
 * Partway through, a callback pushes `_launchStream`, which triggers the smoke, takes a rocket
 * from the pool, positions and reparents it, then initializes and launches it with the core's hit
 * parameter. The sequence's last callback clears `animating`, so the next entry into range can
 * shoot again.
 */
using System;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using GARRINO.Doll;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using GARRINO.Common;
using Tulip;

namespace GARRINO.Trap
{
	public class RocketLauncher : MonoBehaviour 
	{
		// 照準と円人形の距離が_range以下のとき、攻撃を実行
		[SerializeField]
		private float _range;

		// UIアニメーションを実行したときUniRxで完了を受け取るためのstream
		private Subject<Unit> _didAnimatePipeStream;

		// 実際に発射したときUniRxで完了を受け取るためのstream
		private Subject<Unit> _launchStream;

		private PrefabPoolManager _prefabPoolManager;

		private PrefabPoolManager GetPrefabPoolManager()
		{
			return _prefabPoolManager ?? (_prefabPoolManager = GameObject.FindGameObjectWithTag(Tag.Core.PrefabPool).GetComponent<PrefabPoolManager>());
		}

		private void Start()
		{
			// ロケット本体の発射装置
			var launcher = this.gameObject.Descendants().First(go => go.name == "Launcher");

			// 人形についてる攻撃についての処理などを行えるコンポーネント
			var core = GetComponent<ITrapCore>();

			// 円人形の座標
			var dollPositionStream = GameObject.FindGameObjectsWithTag(Tag.Doll.Core).Single().GetComponent<IObservablePosition>().OnPositionObservable();

			// Cleared only when the pipe sequence finishes, not when the doll leaves range. A doll
			// that stays in range therefore gets another rocket once the sequence has completed.
			var animating = false;
			
			// ロケット発射台と円人形の距離が一定以内であるかを判定
			{
				// 照準内に入ったらアニメーションを始め、一度のみ攻撃を実行する
				dollPositionStream
					.Where(_ => this.gameObject.activeSelf == true)
					.Where(_ => !animating)
					.Where(_ => core.Attackable())
					.Where(pos => Vector3.Distance(pos, launcher.transform.position) <= _range)
					.Subscribe(_ =>
					{
						animating = true;
						core.Attacked();

						AnimatePipe();
					});
			}

			// 実際に発射部分のアニメーション
			var pipeSmokeAnimator = this.gameObject.Descendants().First(go => go.name == "PipeSmoke").GetComponent<Animator>();

			// 実際に発射したら
			_launchStream = new Subject<Unit>();
			_launchStream.Subscribe(_ =>
			{
				pipeSmokeAnimator.SetTrigger("Fire");

				// 実際に発射したらロケットを生成する
				var prefab = GetPrefabPoolManager().Get(Path.Prefab.Rocket, pipeSmokeAnimator.transform.parent);

				var localPos = pipeSmokeAnimator.transform.localPosition;
				// Places the rocket 20 local units above the smoke object.
				localPos.y += 20;
				prefab.transform.localPosition = localPos;

				// SetParent keeps the world position by default, so the rocket stays where it was
				// placed but no longer follows the pipe.
				prefab.transform.SetParent(transform.parent);

				prefab.GetComponent<Rocket>().Initialize();
				prefab.GetComponent<Rocket>().Go(core.GetHitParameter());
			});

			_didAnimatePipeStream = new Subject<Unit>();
			_didAnimatePipeStream.Subscribe(_ => 
			{
				// そろそろいいかと
				animating = false;
			});
		}

		private void AnimatePipe()
		{
			var pipeTransform = this.gameObject.Descendants().First(go => go.name == "Pipe").transform;
			var startY = pipeTransform.localPosition.y;

			// The sequence runs 0.4 s down, 0.2 s up and 0.4 s back, 1.0 s in total. The launch
			// callback at 0.4 + 0.133 ≈ 0.53 s falls two-thirds of the way through the upward
			// move.
			var time = 0.4f;

			DOTween.Sequence()
			.Append(pipeTransform.DOLocalMoveY(startY - 5, time))
			.Append(pipeTransform.DOLocalMoveY(startY + 5, time / 2).SetEase(Ease.Linear))
			.InsertCallback(time + time / 3, () => 
			{
				_launchStream.OnNext(Unit.Default);
			})

			.Append(pipeTransform.DOLocalMoveY(startY, time))
			.AppendCallback(() => 
			{
				_didAnimatePipeStream.OnNext(Unit.Default);
			});
		}
	}
}
