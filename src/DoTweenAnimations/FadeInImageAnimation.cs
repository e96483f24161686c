/*
 * Tweens an Image's color to colorTo and back to the color it had at Awake, both with
 * animationCurve. SetColor replaces the RGB of both endpoints but keeps their alpha, so the fade
 * still runs between the same two opacities.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.DoTweenAnimations
{
    public class FadeInImageAnimation : AnimationBase
    {
        private Image image;

        private Color cachedColor;
        [SerializeField]
        private Color colorTo = Color.white;

        private void Awake()
        {
            image = GetComponent<Image>();
            // This Awake-time color is the target of AnimateBackwards.
            cachedColor = image.color;
        }

        public override void Animate()
        {
            DOTween.To(() => image.color, x => image.color = x, colorTo, duration)
                .SetEase(animationCurve);
        }

        public override void AnimateBackwards()
        {
            DOTween.To(() => image.color, x => image.color = x, cachedColor, duration)
                .SetEase(animationCurve);
        }

        public void SetColor(Color newColor)
        {
            // Only RGB is copied; for example with a cached alpha of 0 and a colorTo alpha of 1,
            // SetColor(Color.red) makes Animate fade from transparent red to opaque red.
            colorTo.r = newColor.r;
            colorTo.g = newColor.g;
            colorTo.b = newColor.b;

            cachedColor.r = newColor.r;
            cachedColor.g = newColor.g;
            cachedColor.b = newColor.b;
        }
    }
}
