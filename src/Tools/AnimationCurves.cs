/*
 * Builds two fixed easing curves from keyframes of time, value and in and out tangents; each call
 * returns a new curve.
 */
using UnityEngine;

namespace Assets.Scripts.Tools
{
    public static class AnimationCurves
    {
        /// <summary>
        /// Curve for spawn animation.
        /// </summary>
        /// <returns>Returned AnimationCurve</returns>
        public static AnimationCurve GetSpawnAnimationCurve()
        {
            // Rises from 0 past 1 to 1.14, dips to 0.87, then settles at 1.
            var curve = new AnimationCurve();
            curve.AddKey(new Keyframe(0f, 0f, 2f, 2f));
            curve.AddKey(new Keyframe(0.45f, 1.14f, .4f, .4f));
            curve.AddKey(new Keyframe(0.62f, 0.87f, -.1f, -.1f));
            curve.AddKey(new Keyframe(0.74f, 1.02f, 0.2f, 0.2f));
            curve.AddKey(new Keyframe(1f, 1f, 0f, 0f));
            return curve;
        }

        /// <summary>
        /// Curve for despawn animation.
        /// </summary>
        /// <returns>Returned AnimationCurve</returns>
        public static AnimationCurve GetDespawnAnimationCurve()
        {
            // Starts at 0, wobbles slightly below and above zero, then rises to 1 at the end.
            var curve = new AnimationCurve();
            curve.AddKey(new Keyframe(0f, 0f, 0f, 0f));
            curve.AddKey(new Keyframe(0.26f, -0.02f, 0.2f, 0.2f));
            curve.AddKey(new Keyframe(0.38f, 0.13f, -.1f, -.1f));
            curve.AddKey(new Keyframe(0.55f, -0.14f, .4f, .4f));
            curve.AddKey(new Keyframe(1f, 1f, 2f, 2f));
            return curve;
        }
    }
}
