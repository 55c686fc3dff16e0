/*
 * Shows a share-on-Twitter popup under the given parent and fades it in. It loads the popup
 * prefab, sets the description text, wires the Yes and No buttons and hides the point icon and
 * point text. Yes shares a message; if the share succeeds, it records that sharing is done, adds
 * points, fades the popup out and signals the stream. No fades the popup out and signals the
 * stream without granting anything. The signal is only sent if OnDidShowAsObservable was called
 * before the popup closes.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using UniRx;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.Ad;

namespace GARRINO.UI.Common
{
	public class TwitterPopUp : IPopUp
	{
		/// <summary>
		/// Stays null until OnDidShowAsObservable first creates it, so closes that happen before
		/// anyone asks for the stream emit nothing.
		/// </summary>
		Subject<Unit> _didShowStream;

		public TwitterPopUp()
		{
		}

		public void Show(Transform parent, int point = -1)
		{
			var prefab = Resources.Load<GameObject>(GARRINO.Common.Path.Prefab.PopUp);
			var go = GameObject.Instantiate<GameObject>(prefab, parent, false);

			var descriptionText = go.Descendants().First(g => g.name == "Description").GetComponent<Text>();
			descriptionText.text = "＜晒して下さい＞\n\n本作「ボクを殺してくれないか？」を\nTwitterでシェアして、\nポイントをもらいますか？";

			var yesButton = go.Descendants().First(g => g.name == "YesButton").GetComponent<Button>();
			// ThrottleFirst drops any further clicks that arrive within s_clickInterval of an
			// accepted one, which stops double submissions.
			yesButton.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(Consts.s_clickInterval)).Subscribe(_ =>
			{
				// On other platforms a Yes click does nothing and the popup stays open.
				if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
				{
					AudioManager.Instance.PlaySE(SEType.CommonSelect);

					SWorker.SocialWorker.PostTwitter(AdSelector.ShareMessage(), string.Empty, string.Empty, result =>
					{
						UnityEngine.Debug.logger.Log(result);
						if(result == SWorker.SocialWorkerResult.Success)
						{
							// アプリをTwitterでシェアしたらポイントを進呈
							PlayerPrefsManager.DoneTwitter = true;
							var damage = PlayerPrefsManager.MaxDamage;
							// The point argument acts as a floor: with point 50 and a computed 30,
							// 50 is granted, while the default of -1 lets the computed value win.
							var twitterPoint = Mathf.Max(point, DamageToPoint.CalculateForTwitter(damage));
							PlayerPrefsManager.Point += twitterPoint;

							FadeOutAnimator.Animate(go, () =>
							{
								if(_didShowStream != null)
								{
									this._didShowStream.OnNext(Unit.Default);
								}
							});
						}
						else
						{
							// 失敗しても行動を選択していないのでポイントは進呈しない
						}
					});					
				}
			});

			var noButton = go.Descendants().First(g => g.name == "NoButton").GetComponent<Button>();
			noButton.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(Consts.s_clickInterval)).Subscribe(_ =>
			{
				AudioManager.Instance.PlaySE(SEType.CommonCancel);

				FadeOutAnimator.Animate(go, () =>
				{
					if(_didShowStream != null)
					{
						this._didShowStream.OnNext(Unit.Default);
					}
				});
			});

			var pointIcon = go.Descendants().First(g => g.name == "PointIcon");
			pointIcon.SetActive(false);

			var pointText = go.Descendants().First(g => g.name == "Point");
			pointText.SetActive(false);

			FadeInAnimator.Animate(go);	
		}

		public IObservable<Unit> OnDidShowAsObservable()
		{
			return _didShowStream ?? (_didShowStream = new Subject<Unit>());
		}
	}
}
