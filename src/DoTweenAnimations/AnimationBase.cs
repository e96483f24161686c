/*
 * Base component for tween-driven UI animations, with a duration and an ease curve set in the
 * Inspector. Subclasses start their tweens in Animate; the default AnimateBackwards reverses every
 * tween a subclass has stored in the tweeners list.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Assets.Scripts.DoTweenAnimations
{
    [System.Serializable]
    public class AnimationBase: MonoBehaviour
    {
        public AnimationCurve animationCurve;
        public float duration = 1.0f;
        /// <summary>
        /// Holds tweens that AnimateBackwards can reverse; only subclasses that add to it get this
        /// default reversal.
        /// </summary>
        protected List<Tweener> tweeners = new List<Tweener>();

        public virtual void Animate()
        {

        }

        public virtual void AnimateBackwards()
        {
            if (tweeners == null)
            {
                return;
            }

            foreach(var tweener in tweeners)
            {
                tweener.PlayBackwards();
                // When a reversed tween reaches its start it is killed and dropped from the list.
                tweener.OnRewind(() =>
                {
                    tweener.Kill();
                    tweeners.Remove(tweener);
                });
            }
        }
    }
}
