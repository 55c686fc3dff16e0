/*
 * Points a tutorial arrow at a spot. Designate turns the child image up or down, restarts a
 * looping bob tween, moves the root and shows the image. Hide stops the tween and hides the image.
 * Initialize must run first because it caches the components the other methods use.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace GARRINO.UI.Common
{
    /// <summary>
    /// チュートリアルの指定矢印に関わるスプライト
    /// </summary>
    public class TutorialDesignator : MonoBehaviour
    {
        /// <summary>
        /// Every instance tags its tween with this same id, so StopShake on one designator also
        /// kills the tweens of any others.
        /// </summary>
        private const string AnimationId = "TutorialDesignatorAnimation";
        
        private Image img;
        private RectTransform rectTransform;

        #region public method

        public void Initialize()
        {
            this.rectTransform = this.GetComponent<RectTransform>();
            this.img = this.GetComponentInChildren<Image>();
        }

        public void Designate(Direction direction, Vector3 position)
        {
            this.Rotate(direction);
            // Stopping before starting keeps looping sequences from stacking on repeated Designate
            // calls.
            this.StopShake();
            this.StartShake();
            this.rectTransform.anchoredPosition3D = position;
            this.img.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.StopShake();
            this.img.gameObject.SetActive(false);
        }

        #endregion //public method

        #region private method

        private void StartShake()
        {
            var duration = 0.5f;
            var seq = DOTween.Sequence();
            // Relative moves of +15 and then -15, 0.5 s each, form a one-second bob that returns
            // to the starting offset. SetLoops(-1) repeats it forever.
            seq.Append(this.img.rectTransform.DOAnchorPosY(15, duration).SetEase(Ease.Linear).SetRelative());
            seq.Append(this.img.rectTransform.DOAnchorPosY(-15, duration).SetEase(Ease.Linear).SetRelative());
            seq.SetLoops(-1);
            seq.SetId(AnimationId);
        }

        private void StopShake()
        {
            var tweens = DOTween.TweensById(AnimationId);
            if (tweens != null)
            {
                // Re-checks the id on each tween before killing it.
                tweens.Where(t => (string)t.id == AnimationId).ToList()
                    .ForEach(t => t.Kill());
            }
        }

        /// <summary>
        /// Only Up leaves the arrow unrotated. Every other direction flips it by 180 degrees.
        /// </summary>
        private void Rotate(Direction direction)
        {
            if (direction == Direction.Up)
            {
                this.img.transform.eulerAngles = Vector3.zero;
            }
            else
            {
                this.img.transform.eulerAngles = new Vector3(0, 0, 180);
            }
        }

        #endregion //private method

    }
}
