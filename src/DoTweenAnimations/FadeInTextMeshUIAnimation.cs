/*
 * Tweens a TextMeshProUGUI color toward colorTo with animationCurve, and back to the color it had
 * at Awake with the same curve.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.DoTweenAnimations
{
    public class FadeInTextMeshUIAnimation : AnimationBase
    {
        private TextMeshProUGUI text;

        private Color cachedColor;
        [SerializeField]
        private Color colorTo = Color.white;

        private void Awake()
        {
            text = GetComponent<TextMeshProUGUI>();
            // Recorded once here; changing the text color later in code does not move the
            // AnimateBackwards target.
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
    }
}
