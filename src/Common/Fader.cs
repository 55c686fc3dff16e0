/*
 * Fades every SpriteRenderer and MaskableGraphic under this object in or out by tweening the alpha
 * of their colors with DOTween, and reports completion through two UniRx subjects. In records each
 * graphic's current color, hides them at once by zeroing alpha, then on the next Update builds one
 * sequence that tweens them back. Out tweens their current colors to zero alpha. Both disable an
 * EventSystem while the tweens run and re-enable it in OnComplete before notifying
 * OnDidInAsObservable or OnDidOutAsObservable subscribers. Graphics are collected at call time, so
 * children added later are not faded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System.Linq;
using Tulip;
using GARRINO.Core;
using Unity.Linq;
using UniRx.Triggers;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace GARRINO.Common
{

    // フェード
    public class Fader : MonoBehaviour, IObservableTransit
    {

        // フェードイン
        public void In()
        {


            // オブジェクト取得
            var spriteRenderers = gameObject.Descendants().OfComponent<SpriteRenderer>().ToList();
            // MaskableGraphic covers UI types such as Image and Text. These are kept in a separate
            // list from the renderers because each type has its own color property and DOColor
            // overload.
            var images = gameObject.Descendants().OfComponent<MaskableGraphic>().ToList();

            // 色格納
            var cachedSpriteRendererColors = new List<Color>(
                spriteRenderers.Select(r => r.color)
            );
            // Colors are cached in the same order as the lists, so index n of a cache is the
            // target color for element n. A graphic at alpha 0.8 is hidden now and later tweened
            // back to 0.8.
            var cachedImageColors = new List<Color>(
                images.Select(i => i.color)
            );

            // 透明に設定
            spriteRenderers.ForEach(r =>
            {
                var color = r.color;
                color.a = 0;
                r.color = color;
            });

            // 透明に設定
            images.ForEach(i =>
            {
                var color = i.color;
                color.a = 0;
                i.color = color;
            });

            // フレーム終了時
            gameObject.UpdateAsObservable().First().Subscribe(_ =>
            {


                // イベントシステム取得
                var es = CommonController.Instance.GetEventSystem();

                // イベント受取禁止
                es.enabled = false;

                // シーケンス
                var sq = DG.Tweening.DOTween.Sequence();

                // 順番に アニメーション
                spriteRenderers.ForEach(r =>
                {

                    // インデックス
                    var index = spriteRenderers.IndexOf(r);

                    // フェードイン
                    sq.Join(r.DOColor(cachedSpriteRendererColors.ElementAt(index), Consts.s_fadeDuration));
                });
                // IndexOf pairs each element with its cached color. Join places every tween at the
                // sequence start, so all graphics fade together over Consts.s_fadeDuration rather
                // than one after another.
                images.ForEach(i =>
                {

                    // インデックス
                    var index = images.IndexOf(i);

                    // フェードイン
                    sq.Join(i.DOColor(cachedImageColors.ElementAt(index), Consts.s_fadeDuration));
                });

                // 終了時
                sq.OnComplete(() =>
                 {


                     // イベント受取許可
                     CommonController.Instance.GetEventSystem().enabled = true;
                     // Raised only after the whole sequence finishes, once input has been
                     // re-enabled.
                     if (_didInStream != null)
                     {
                         _didInStream.OnNext(default(Unit));
                     }

                 });

                // 再生
                sq.Play();

            });

        }


        // フェードアウト
        public void Out()
        {

            // シーケンス
            var sq = DOTween.Sequence();

            // オブジェクト取得
            var spriteRenderers = gameObject.Descendants().OfComponent<SpriteRenderer>().ToList();
            var images = gameObject.Descendants().OfComponent<MaskableGraphic>().ToList();

            // イベントシステム取得
            var es = EventSystem.current;

            // イベント受取禁止
            es.enabled = false;

            // 順番に アニメーション
            spriteRenderers.ForEach(r =>
            {

                // 透明にする
                var color = r.color;
                color.a = 0;

                // フェードアウト
                sq.Join(r.DOColor(color, Consts.s_fadeDuration));
            });
            images.ForEach(i =>
            {

                // 透明にする
                var color = i.color;
                color.a = 0;

                // フェードアウト
                sq.Join(i.DOColor(color, Consts.s_fadeDuration));
            });

            // 終了時
            sq.OnComplete(() =>
            {

                // イベント受取許可
                es.enabled = true;
                // The EventSystem re-enabled here is the one captured before the tweens started,
                // even if EventSystem.current changes in the meantime.
                _didOutStream.OnNext(default(Unit));

            });

            // 再生
            sq.Play();

        }

        #region interface


        // フェード Subject
        private Subject<Unit> _didInStream = new Subject<Unit>();

        // Observable 取得
        public IObservable<Unit> OnDidInAsObservable()
        {
            // Creates the subject lazily if the field is null, so a caller always receives a
            // non-null observable.
            return _didInStream ?? (_didInStream = new Subject<Unit>());
        }


        // フェード Subject
        private Subject<Unit> _didOutStream = new Subject<Unit>();

        // Observable 取得
        public IObservable<Unit> OnDidOutAsObservable()
        {
            return _didOutStream ?? (_didOutStream = new Subject<Unit>());
        }


        #endregion

    }
}
