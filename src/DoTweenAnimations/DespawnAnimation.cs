/*
 * Fades every child Image to fully transparent white with an InExpo ease, keeping each tween in
 * the base list so the inherited AnimateBackwards can reverse it.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.DoTweenAnimations
{
    public class DespawnAnimation : AnimationBase
    {
        private List<Image> images;

        private void Awake()
        {
            // Images are gathered once here, so ones added later are not faded.
            images = GetComponentsInChildren<Image>().ToList();
        }

        public override void Animate()
        {
            foreach(var image in images)
            {
                // Auto-kill is off so the finished tween stays alive to be played backwards.
                tweeners.Add(DOTween.To(() => image.color, x => image.color = x, new Color(1, 1, 1, 0), duration)
                        .SetEase(Ease.InExpo)
                        .SetAutoKill(false));
            }
        }
    }
}
