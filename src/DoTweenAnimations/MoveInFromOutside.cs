/*
 * Slides a RectTransform's anchored position to zero, the point set by its anchors, and back to
 * the position it had at Awake, both with animationCurve.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.DoTweenAnimations
{
    public class MoveInFromOutside : AnimationBase
    {
        private RectTransform rectTransform;
        private Vector2 cachedAnchorPosition;
        
        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            // The start position is cached before any tween; for example (0, -500) moves up 500
            // units to (0, 0) in Animate and back down to (0, -500) in AnimateBackwards.
            cachedAnchorPosition = rectTransform.anchoredPosition;
        }

        public override void Animate()
        {
            DOTween.To(() => rectTransform.anchoredPosition, x => rectTransform.anchoredPosition = x, Vector2.zero, duration)
                .SetEase(animationCurve);
        }

        public override void AnimateBackwards()
        {
            DOTween.To(() => rectTransform.anchoredPosition, x => rectTransform.anchoredPosition = x, cachedAnchorPosition, duration)
                .SetEase(animationCurve);
        }
    }
}
