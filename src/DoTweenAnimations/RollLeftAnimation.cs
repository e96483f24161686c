/*
 * Sends a UI element one camera pixel width to the left while spinning it. Animate eases the
 * position with animationCurve and tweens the z rotation to 360, both over the same duration.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.DoTweenAnimations
{
	public class RollLeftAnimation : AnimationBase
	{
		private RectTransform rectTransform;

		public override void Animate()
		{
			rectTransform = GetComponent<RectTransform>();

			Vector3 endPosition = new Vector3(
				transform.position.x - Camera.main.pixelWidth,
				transform.position.y, 0);

			DOTween.To(() => rectTransform.position,
				x => rectTransform.position = x,
				endPosition, this.duration).SetEase(animationCurve);

			DOTween.To(() => rectTransform.rotation.eulerAngles,
				x => rectTransform.rotation = Quaternion.Euler(x),
				new Vector3(0, 0, 360), this.duration);
		}
	}
}
