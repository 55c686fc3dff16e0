/*
 * Shows a request to review the game, built from the shared pop-up prefab with the point display
 * hidden. Yes opens the review page, marks the review as done and adds a point reward. No only
 * closes. Both buttons fade the pop-up out and then emit on the did-show stream if a caller
 * created it.
 */
using System;
using System.Linq;
using GARRINO.Ad;
using GARRINO.Common;
using GARRINO.Core;
using Tulip;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;

namespace GARRINO.UI.Common
{
    /// <summary>
    /// レビューのポップアップ
    /// </summary>
    public class ReviewPopUp : IPopUp
    {
        /// <summary>
        /// Created lazily by OnDidShowAsObservable and null until then.
        /// </summary>
        private Subject<Unit> _didShowStream;

        #region Public Method

        public void Show(Transform parent, int point = -1)
        {
            //親が存在する場合はポップアップを親のとして生成する
            var popUpPrefab = Resources.Load<GameObject>(Path.Prefab.PopUp);
            var popUpInstance = MonoBehaviour.Instantiate(popUpPrefab, parent, false);

            //Descriptionの設定
            var descriptionObj = popUpInstance.Descendants().First(g => g.name == "Description");
            var description = descriptionObj.GetComponent<Text>();
            description.text = "＜レビューして下さい＞\n\n本作「ボクを殺してくれないか？」を\n★５レビューして、\nポイントをもらいますか？";

            
            //Yes
            var yesButton = popUpInstance.Descendants().First(g => g.name == "YesButton").GetComponent<Button>();
            yesButton.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(Consts.s_clickInterval))
                .Subscribe(_ =>
                {
                    AudioManager.Instance.PlaySE(SEType.CommonSelect);

                    // The URL opens first, and then the done flag is saved in the same click.
                    Application.OpenURL(URL.Review());
                    PlayerPrefsManager.DoneReview = true;

                    //レビュー到達点でポイントを付与する
                    var damage = PlayerPrefsManager.MaxDamage;
                    // Pays the larger of the damage-based review reward and the point argument.
                    // With the default point of -1 the calculated amount wins unless it is below
                    // -1. For example, a calculated 30 with point 50 pays 50.
                    var reviewPoint = Mathf.Max(DamageToPoint.CalculateForReview(damage), point);
                    PlayerPrefsManager.Point += reviewPoint;

                    FadeOutAnimator.Animate(popUpInstance, () =>
                    {
                        if (_didShowStream != null)
                        {
                            _didShowStream.OnNext(Unit.Default);
                        }
                    });
                });

            //No
            var noButton = popUpInstance.Descendants().First(g => g.name == "NoButton").GetComponent<Button>();

            noButton.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(Consts.s_clickInterval))
                .Subscribe(_ =>
                {
                    AudioManager.Instance.PlaySE(SEType.CommonCancel);
                    
                    FadeOutAnimator.Animate(popUpInstance, () =>
                    {
                        if (_didShowStream != null)
                        {
                            _didShowStream.OnNext(Unit.Default);
                        }
                    });
                });

            //ポイント表記を非表示(レビューではポイント報酬がガバガバなため)
            popUpInstance.Descendants().First(g => g.name == "PointIcon").SetActive(false);
            // Both the icon and the number are turned off, so a reward amount is never shown here.
            popUpInstance.Descendants().First(g => g.name == "Point").SetActive(false);

            // No completion action is needed after the fade-in, so the callback is null.
            FadeInAnimator.Animate(popUpInstance, null);
        }

        #endregion //Public Method

        #region Stream

        /// <summary>
        /// Subject does not replay, so a subscriber only sees closes that happen after it
        /// subscribes.
        /// </summary>
        public IObservable<Unit> OnDidShowAsObservable()
        {
            return _didShowStream ?? (_didShowStream = new Subject<Unit>());
        }
 
        #endregion //Stream
    }
}
