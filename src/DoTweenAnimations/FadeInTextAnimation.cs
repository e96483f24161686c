/*
 * Tweens a Text's color to colorTo and back to its Awake-time color, both with animationCurve.
 * SetColor changes the hue of both endpoints while their alpha values stay as they were, so the
 * fade keeps its opacities.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Assets.Scripts.DoTweenAnimations
{
    public class FadeInTextAnimation : AnimationBase
    {
        private Text text;

        private Color cachedColor;
        [SerializeField]
        private Color colorTo = Color.white;

        private void Awake()
        {
            text = GetComponent<Text>();
            // Stored before any tween so AnimateBackwards has a fixed target.
            cachedColor = text.color;
        }

        public override void Animate()
        {
            DOTween.To(() => text.color, x => text.color = x, colorTo, duration)
                .SetEase(animationCurve);
        }

        public override void AnimateBackwards()
        {
            DOTween.To(() => text.color, x => text.color = x, cachedColor, duration)
                .SetEase(animationCurve);
        }

        public void SetColor(Color newColor)
        {
            // Alpha is left untouched; for example a cached color of (1, 1, 1, 0) becomes (0, 0,
            // 1, 0) after SetColor(Color.blue), so the text still fades out to transparency.
            colorTo.r = newColor.r;
            colorTo.g = newColor.g;
            colorTo.b = newColor.b;

            cachedColor.r = newColor.r;
            cachedColor.g = newColor.g;
            cachedColor.b = newColor.b;
        }
    }
}
