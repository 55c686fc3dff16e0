/*
 * Builds an unlock notice pop-up for a trap type from the shared pop-up prefab, sizing the
 * background and OK button through anchors, writing the trap's name into the description and
 * hiding the No button and point display. Show instantiates the prefab under the given parent and
 * fades it in. When the fade-in ends, a rectangle ad is shown unless OK was already pressed.
 * Pressing OK hides the ad, plays a select sound and fades out, then emits on the stream from
 * OnDidShowAsObservable. That stream is created lazily, so a subscriber must ask for it before the
 * close, or nothing is emitted.
 */
using System;
using GARRINO.Ad;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.Trap;
using System.Linq;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GARRINO.UI.Common {
	public class UnlockPopUp : IPopUp {
	
		public TrapType type;
	
		/// <summary>
		/// Stays null until OnDidShowAsObservable is first called; a close before then is not
		/// announced.
		/// </summary>
		Subject<Unit> _didShowStream = null;
		
		public UnlockPopUp(TrapType type) {
			this.type = type;
		}

		public void Show(Transform parent, int point = -1) {
			GameObject prefab = (GameObject)Resources.Load (Path.Prefab.PopUp);
			GameObject obj = GameObject.Instantiate (prefab, parent, false);
			Vector2 popUpSize = obj.GetComponent<RectTransform> ().rect.size;

			// ポップアップを画面に収める
			float widthScale = 0.96875f;
			float popUpWidth = popUpSize.x * widthScale;
			float popUpHeight = popUpWidth * 1.1f;
			// Height is 1.1 times the scaled width, turned into a fraction of the prefab height so
			// it can be used as anchors.
			float popUpHeightScale = popUpHeight / popUpSize.y;

			// 背景画像のアンカーを設定
			RectTransform popUpBackgroundRT = obj.Descendants().First(g => g.name == "Background").GetComponent<RectTransform>();
			// Centres the background; with widthScale 0.96875, x anchors run from 0.015625 to
			// 0.984375.
			popUpBackgroundRT.anchorMin = new Vector2((1f-widthScale)/2f, (1f-popUpHeightScale)/2f);
			popUpBackgroundRT.anchorMax = new Vector2(1f-(1f-widthScale)/2f, 1f-(1f-popUpHeightScale)/2f);

			// 文章
			Text description = obj.Descendants().First(g => g.name == "Description").GetComponent<Text>();
			string trapName = Tulip.SingletonMonoBehaviour<CommonController>.Instance.GetNameAndUnlockCore().GetName(type);
			description.text = trapName + "が開放されました！";
			Vector2 position = description.rectTransform.anchoredPosition;
			position.y += 50f;
			description.rectTransform.anchoredPosition = position;
			
			// "OK"テキスト
			Text yesButtonText = obj.Descendants().First(g => g.name == "YesText").GetComponent<Text>();
			yesButtonText.text = "OK";
			
			// "はい" ボタン
			Button yesButton = obj.Descendants().First(g => g.name == "YesButton").GetComponent<Button>();
			// Shared by both callbacks, so a click before the fade-in ends keeps the ad from
			// appearing.
			bool closed = false;
			yesButton.OnClickAsObservable().Subscribe(_ => {
			
				closed = true;
				AdController.HidePopUpRectangle();
				
				Tulip.SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(SEType.CommonSelect);

				// フェードアウトモーションをした後に通知する
				FadeOutAnimator.Animate(obj, () =>
				{
					if (_didShowStream != null) {
						_didShowStream.OnNext(Unit.Default);
					}
				});
			
			});
		
			Vector2 buttonSize = new Vector2(230f, 90f);		// ボタンサイズ
			// For a 620-wide pop-up, the width fraction is 230/620, about 0.371.
			Vector2 buttonSizeScale = new Vector2(buttonSize.x / popUpWidth, buttonSize.y / popUpHeight);	// ポップアップに対する大きさを算出
			RectTransform yesButtonRT = yesButton.GetComponent<RectTransform>();
			float bottomMargin = 0.11f; // 下部からの余白
			yesButtonRT.anchorMin = new Vector2((1f-buttonSizeScale.x)/2f, bottomMargin);
			yesButtonRT.anchorMax = new Vector2(1f-(1f-buttonSizeScale.x)/2f, bottomMargin+buttonSizeScale.y);
			
			// 不要な要素を非表示にする
			obj.Descendants().First(g => g.name == "NoButton").SetActive(false);
			obj.Descendants().First(g => g.name == "PointIcon").SetActive(false);
			obj.Descendants().First(g => g.name == "Point").SetActive(false);
			
			// フェードインモーションをした後に広告を表示する（閉じられた後は表示しない）
			FadeInAnimator.Animate(obj, () =>
			{
				if (!closed) AdController.ShowPopUpRectangle();
			});
			
		}

		public IObservable<Unit> OnDidShowAsObservable() {
			// Every call returns the same Subject once it exists.
			return _didShowStream ?? (_didShowStream = new Subject<Unit>());
		}
	}
}
