/*
 * Tweens a RectTransform's local scale up to unit scale, then back to the scale it had at Awake,
 * with a separate ease curve for each direction.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.DoTweenAnimations
{
    public class ExpandHeightAnimation : AnimationBase
    {
        /// <summary>
        /// Used only by AnimateBackwards; Animate eases with animationCurve.
        /// </summary>
        public AnimationCurve reverseAnimationCurve;

        private RectTransform rectTransform;

        private Vector3 cachedScale;
        
        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            // Captured before any tween runs; for example a starting scale of (1, 0, 1) grows to
            // (1, 1, 1) in Animate and returns to (1, 0, 1) in AnimateBackwards.
            cachedScale = rectTransform.localScale;
        }

        public override void Animate()
        {
            DOTween.To(() => rectTransform.localScale, x => rectTransform.localScale = x, Vector3.one, duration)
                .SetEase(animationCurve);
        }

        public override void AnimateBackwards()
        {
            DOTween.To(() => rectTransform.localScale, x => rectTransform.localScale = x, cachedScale, duration)
                .SetEase(reverseAnimationCurve);
        }
    }
}
