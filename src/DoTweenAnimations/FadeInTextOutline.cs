/*
 * Tweens the effect color of an Outline toward colorTo and back to the effect color it had at
 * Awake, both directions eased by animationCurve.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.DoTweenAnimations
{
    public class FadeInTextOutline : AnimationBase
    {
        private Outline outline;

        private Color cachedColor;
        [SerializeField]
        private Color colorTo = Color.white;

        private void Awake()
        {
            outline = GetComponent<Outline>();
            // Cached before any tween, so AnimateBackwards always returns to the starting outline
            // color.
            cachedColor = outline.effectColor;
        }

        public override void Animate()
        {
            DOTween.To(() => outline.effectColor, x => outline.effectColor = x, colorTo, duration)
                .SetEase(animationCurve);
        }

        public override void AnimateBackwards()
        {
            DOTween.To(() => outline.effectColor, x => outline.effectColor = x, cachedColor, duration)
                .SetEase(animationCurve);
        }
    }
}
