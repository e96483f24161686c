/*
 * Runs a short slow-motion effect through static calls that route to the most recently awakened
 * instance. The effect lowers Time.timeScale to 0.2 for about one real second and then restores
 * it. isSlowMotionOn is a public flag that others can poll. DoSlowMotion restarts the effect, and
 * StopSlowMotion cancels it and restores normal speed.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class TimeManager : MonoBehaviour
    {
        public static bool isSlowMotionOn;
        private static TimeManager instance = null;

        private void Awake()
        {
            // Each Awake overwrites instance, so the newest one wins; calling the static methods
            // before any Awake throws NullReferenceException.
            instance = this;
            isSlowMotionOn = false;
        }

        public static void DoSlowMotion()
        {
            // Stopping first means a repeated call restarts the effect instead of running two
            // coroutines that fight over timeScale.
            instance.StopAllCoroutines();
            instance.StartCoroutine(instance.SlowMotionCoroutine());
        }

        private IEnumerator SlowMotionCoroutine()
        {
            float slowMotionSpeed = .2f;
            yield return null;
            yield return null;
            
            isSlowMotionOn = true;
            Time.timeScale = slowMotionSpeed;
            // Scales the physics step with time, for example 0.2 × 0.02 = 0.004 seconds of game
            // time, which keeps about 50 physics steps per real second.
            Time.fixedDeltaTime = Time.timeScale * 0.02f;
            float time = 1;
            // Counts unscaled time so the slow phase lasts about one real second; scaled time at
            // 0.2 would stretch it to about five.
            for (float i = 0; i < time; i+= Time.unscaledDeltaTime)
            {
                yield return null;
            }
            Time.timeScale = 1;
            Time.fixedDeltaTime = Time.timeScale * 0.02f;
            isSlowMotionOn = false;
            yield return null;
        }

        public static void StopSlowMotion()
        {
            isSlowMotionOn = false;
            // Stops the coroutine so it cannot later reset the time scale or the flag on its own.
            instance.StopAllCoroutines();
            Time.timeScale = 1;
            Time.fixedDeltaTime = Time.timeScale * 0.02f;
        }
    }
}
