/*
 * Reuses the shared pop-up prefab as a centered text banner for tutorials. It hides the point
 * display and both buttons, pins the background to the middle band, sets the text and fades in.
 * Each show returns a new subject that emits once the fade-in ends. OnHideObservable fades out the
 * instance shown most recently, emits, and then destroys it. Elements are found by tag rather than
 * by name.
 */
using System;
using System.Linq;
using GARRINO.Common;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GARRINO.UI.Common
{
/// <summary>
/// チュートリアルの時に、中央に表示されるポップアップ
/// </summary>
    public class TutorialPopUp
    {
        //ポップアップのルートのゲームオブジェクト
        private GameObject _cacheGameObject;

        #region public method

        public IObservable<Unit> OnShowAsObservable(Transform parent, string text)
        {
            //親が存在する場合はポップアップを親のとして生成する
            var popUpPrefab = Resources.Load <GameObject>(Path.Prefab.PopUp);
            var popUpInstance = MonoBehaviour.Instantiate(popUpPrefab, parent, false);

            // Only the latest instance is kept. A second show overwrites this field, so
            // OnHideObservable can no longer reach the earlier pop-up.
            _cacheGameObject = popUpInstance;

            //必要ない要素は消す
            popUpInstance.Descendants().First(g => g.tag == Tag.UI.Tutorial.PointIcon).SetActive(false);
            popUpInstance.Descendants().First(g => g.tag == Tag.UI.Tutorial.Point).SetActive(false);
            popUpInstance.Descendants().First(g => g.tag == Tag.UI.Tutorial.YesButton).SetActive(false);
            popUpInstance.Descendants().First(g => g.tag == Tag.UI.Tutorial.NoButton).SetActive(false);

            //Y座標中央 高さ20%の場所に生成
            var backgroundObject = popUpInstance.Descendants().First(g => g.tag == Tag.UI.Tutorial.Background);
            var rectTransform = backgroundObject.GetComponent<RectTransform>();
            // Anchors 0.1–0.9 across and 0.4–0.6 up give a box 80% wide and 20% tall, centered in
            // the parent.
            rectTransform.anchorMin = new Vector2(0.1f, 0.4f);
            rectTransform.anchorMax = new Vector2(0.9f, 0.6f);

            //テキストの設定
            var descriptionText = popUpInstance.Descendants().First(g => g.tag == Tag.UI.Tutorial.Description).GetComponent<Text>();
            descriptionText.text = text;
            descriptionText.alignment = TextAnchor.MiddleCenter;
            // With offsetMax at zero, the text's top-right edge sits on its anchorMax.
            descriptionText.rectTransform.offsetMax = Vector2.zero;

            //テキスト位置の補正
            descriptionText.rectTransform.anchorMin = new Vector2(0, 0);

            //表示アニメーション
            var observable = new Subject<Unit>();

            FadeInAnimator.Animate(popUpInstance, () =>
            {
                observable.OnNext(Unit.Default);
            });

            // A caller must subscribe before the fade-in finishes, because Subject does not replay
            // the signal.
            return observable;
        }

        public IObservable<Unit> OnHideObservable()
        {
            var observable = new Subject<Unit>();

            FadeOutAnimator.Animate(_cacheGameObject, () =>
            {
                // Emits before the object is destroyed, so subscribers still see a live pop-up.
                observable.OnNext(Unit.Default);
                MonoBehaviour.Destroy(_cacheGameObject);
            });

            return observable;
        }

        #endregion //public method
    }
}
