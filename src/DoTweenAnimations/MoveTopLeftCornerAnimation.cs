/*
 * Shrinks a RectTransform and moves its anchors to targets set in the Inspector, then tweens it
 * back. Awake records the starting size and anchors. Animate starts three DOTween tweens at once
 * over duration: one toward the scaled size, one toward the public anchorMin and one toward
 * anchorMax. AnimateBackwards tweens the same three properties back to the recorded values.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.DoTweenAnimations
{
    public class MoveTopLeftCornerAnimation : AnimationBase
    {
        private RectTransform rectTransform;

        /// <summary>
        /// These are captured only in Awake, so AnimateBackwards returns to the state the object
        /// had when it woke, not to its state before the latest Animate.
        /// </summary>
        private Vector2 cachedSizeDelta;
        private Vector2 cachedAnchorMin;
        private Vector2 cachedAnchorMax;

        private float scale = .604f;

        public Vector2 anchorMin;
        public Vector2 anchorMax;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            cachedSizeDelta = rectTransform.sizeDelta;
            cachedAnchorMin = rectTransform.anchorMin;
            cachedAnchorMax = rectTransform.anchorMax;
        }

        public override void Animate()
        {
            // The target comes from the current size, so a second Animate without going back
            // shrinks again: a width of 200 becomes 120.8, then about 73.
            var scaledSizeDelta = rectTransform.sizeDelta * scale;

            DOTween.To(
                () => rectTransform.sizeDelta,
                x => rectTransform.sizeDelta = x,
                scaledSizeDelta,
                duration);

            DOTween.To(
                () => rectTransform.anchorMin,
                x => rectTransform.anchorMin = x,
                anchorMin,
                duration);

            DOTween.To(
                () => rectTransform.anchorMax,
                x => rectTransform.anchorMax = x,
                anchorMax,
                duration);
        }

        public override void AnimateBackwards()
        {
            DOTween.To(
                () => rectTransform.sizeDelta,
                x => rectTransform.sizeDelta = x,
                cachedSizeDelta,
                duration);

            DOTween.To(
                () => rectTransform.anchorMin,
                x => rectTransform.anchorMin = x,
                cachedAnchorMin,
                duration);

            DOTween.To(
                () => rectTransform.anchorMax,
                x => rectTransform.anchorMax = x,
                cachedAnchorMax,
                duration);
        }
    }
}
