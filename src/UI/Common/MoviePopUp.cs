/*
 * Builds a reward-video prompt from the shared pop-up prefab, sizing the background and laying out
 * the Yes and No buttons in code. Yes plays a sound, emits on the click stream, mutes sound and
 * starts a video ad. When the native callback reports the video was shown, the cached point amount
 * is added to the player's points and the pop-up fades out. No fades it out with no reward. Both
 * exits restore the rectangle ad after the fade and emit on the did-show stream if it was created.
 * SetPresentPoint must be called after Show, since it reads the root cached there.
 */
using System;
using System.Linq;
using GARRINO.Ad;
using GARRINO.Common;
using GARRINO.Core;
using Tulip;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GARRINO.UI.Common
{
    /// <summary>
    /// 動画視聴のポップアップ
    /// </summary>
    public class MoviePopUp : IPopUp
    {
        /// <summary>
        /// Both subjects are created lazily by their observable accessors and stay null until then.
        /// </summary>
        private Subject<Unit> _didShowStream;
        private Subject<Unit> _didClickShowMovieStream;

        //ポップアップのルートのゲームオブジェクト
        private GameObject _cachedGameObject;

        //プレゼントポイント
        private int _cachedPoint;

        #region Public Method

        public void Show(Transform parent, int point = -1)
        {
            //ポップアップ中は広告を消す
            AdController.HideRectangle();

            //親が存在する場合はポップアップを親のとして生成する
            var popUpPrefab = Resources.Load<GameObject>(Path.Prefab.PopUp);
            // Both the rectangle ad above and this instantiation happen before any layout, so the
            // ad is hidden for as long as the pop-up exists.
            var popUpInstance = MonoBehaviour.Instantiate(popUpPrefab, parent, false);

            //背景設定
            var backGroundObj = popUpInstance.Descendants().First(g => g.name == "Background");
            var backGround = backGroundObj.GetComponent<RectTransform>();
            // Example with a 640x1136 pop-up: width = 620, aspectHeight = 868, heightScale ≈
            // 0.764, so the background spans anchors (0.0156, 0.118) to (0.9844, 0.882), a
            // centered box with a 1:1.4 aspect.
            var popUpSize = popUpInstance.GetComponent<RectTransform>().rect.size;
            var widthScale = 0.96875f;
            var width = popUpSize.x * widthScale;
            var aspectHeight = width * 1.4f;
            var heightScale = aspectHeight / popUpSize.y;
            backGround.anchorMin = new Vector2((1 - widthScale) / 2, (1 - heightScale) / 2);
            backGround.anchorMax = new Vector2(1 - (1 - widthScale) / 2, 1 - (1 - heightScale) / 2);

            //Description
            var descriptionObj = popUpInstance.Descendants().First(g => g.name == "Description");
            var description = descriptionObj.GetComponent<Text>();
            description.text = "<プレゼント>\n動画を視聴してポイントをもらいますか？";
            var offset = description.rectTransform.anchoredPosition;
            // Lifts the description 50 units from its prefab position, relative to wherever the
            // prefab placed it.
            offset.y += 50;
            description.rectTransform.anchoredPosition = offset;

            // The receiver is looked up by tag, so an object with that tag and component must
            // exist in the scene when Show runs.
            var nativeCallbackReceiver =
                GameObject.FindGameObjectWithTag(Tag.Core.NativeCallbackReciever)
                    .GetComponent<NativeCallbackReciever>();
            // Captured by the No handler and the fade-in callback, so a fade-in that finishes
            // after No was pressed does not bring the movie rectangle back.
            var closed = false;

            nativeCallbackReceiver
                .OnDidShowMaioObservable()
                .Subscribe(_opt =>
                {
                    //効果音再開
                    AudioManager.Instance.SwitchSound(true);

                    //ポップアップ消える
                    AdController.HidePopUpMovieRectangle();

                    // Adds whatever SetPresentPoint stored last. If it was never called, the value
                    // is 0.
                    PlayerPrefsManager.Point += _cachedPoint;

                    //非動画視聴中のとき
                    FadeOutAnimator.Animate(popUpInstance, () =>
                    {
                        //ポップアップ消えてから広告見せる
                        AdController.ShowRectangle();

                        // Emits only when a caller has already asked for OnDidShowAsObservable.
                        // Otherwise the notification is dropped.
                        if (_didShowStream != null)
                        {
                            _didShowStream.OnNext(Unit.Default);
                        }
                    });
                })
                // Ends with this pop-up, so a closed one no longer pays out when a later video is shown.
                .AddTo(popUpInstance);

            //YESボタン
            var yesButton = popUpInstance.Descendants().First(g => g.name == "YesButton").GetComponent<Button>();

            // ThrottleFirst accepts one click and ignores further clicks until the interval has
            // passed, so a double tap does not start two videos.
            yesButton.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(Consts.s_clickInterval))
                .Subscribe(_ =>
                {
                    //press YES Button
                    AudioManager.Instance.PlaySE(SEType.CommonSelect);

                    _didClickShowMovieStream.OnNext(Unit.Default);

                    //効果音停止
                    AudioManager.Instance.SwitchSound(false);

                    //動画広告表示
                    AdController.ShowMaio();
                });

            //YESボタンの大きさ
            var yesButtonSizeOffset = new Vector2(230, 90);
            // Converts the fixed 230x90 size into fractions of the computed background box. With a
            // 620x868 box that gives about (0.371, 0.104).
            var yesButtonSize = new Vector2(yesButtonSizeOffset.x / width, yesButtonSizeOffset.y / aspectHeight);

            //YESボタンの位置
            var yesButtonRect = yesButton.GetComponent<RectTransform>();
            var yesButtonPositionOffsetY = 0.28f;
            // Centres the button at 75% of the width, with its top edge 28% below the top. With
            // the example size, the anchors run from (0.565, 0.616) to (0.935, 0.72).
            yesButtonRect.anchorMin = new Vector2(0.75f - yesButtonSize.x / 2, 1 - yesButtonPositionOffsetY - yesButtonSize.y);
            yesButtonRect.anchorMax = new Vector2(0.75f + yesButtonSize.x / 2, 1 - yesButtonPositionOffsetY);


            //NOボタン
            var noButton = popUpInstance.Descendants().First(g => g.name == "NoButton").GetComponent<Button>();
            noButton.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(Consts.s_clickInterval))
                .Subscribe(_ =>
                {
                    AudioManager.Instance.PlaySE(SEType.CommonCancel);

                    //ポップアップ消える
                    closed = true;
                    AdController.HidePopUpMovieRectangle();

                    //非動画視聴中のとき
                    FadeOutAnimator.Animate(popUpInstance, () =>
                    {
                        //ポップアップ消えてから広告見せる
                        AdController.ShowRectangle();

                        if (_didShowStream != null)
                        {
                            _didShowStream.OnNext(Unit.Default);
                        }
                    });
                });

            //NOボタンのsize
            var noButtonRect = noButton.GetComponent<RectTransform>();
            // Mirrors the Yes button at 25% of the width, using the same size and height.
            noButtonRect.anchorMin = new Vector2(0.25f - yesButtonSize.x / 2, 1 - yesButtonPositionOffsetY - yesButtonSize.y);
            noButtonRect.anchorMax = new Vector2(0.25f + yesButtonSize.x / 2, 1 - yesButtonPositionOffsetY);

            // The popup movie rectangle is shown only after the fade-in ends, and not once No has
            // taken it down before fading out.
            FadeInAnimator.Animate(popUpInstance, () =>
            {
                if (!closed) AdController.ShowPopUpMovieRectangle();
            });

            // Kept so SetPresentPoint can find the Point text inside this instance.
            _cachedGameObject = popUpInstance;
        }
        
        public void SetPresentPoint(int point)
        {
            // Also writes _cachedPoint, so the label and the amount paid when the video is shown
            // stay the same.
            var pointText = _cachedGameObject.Descendants().First(g => g.name == "Point").GetComponent<Text>();
            pointText.text = point.ToString();
            _cachedPoint = point;
        }

        #endregion //Public Method

        #region Stream

        public IObservable<Unit> OnDidShowAsObservable()
        {
            // Subject does not replay, so subscribers only see completions that happen after they
            // subscribe.
            return _didShowStream ?? (_didShowStream = new Subject<Unit>());
        }
                
        public IObservable<Unit> OnDidClickShowMovieObservable()
        {
            return _didClickShowMovieStream ?? (_didClickShowMovieStream = new Subject<Unit>());
        }
        #endregion //Stream
        
    }
}
