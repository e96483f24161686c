/*
 * Once StartRotating is called, the object spins and drifts every frame with no end. Both steps
 * scale by Time.timeScale, so slow motion slows the object and a time scale of zero freezes it.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Miscellaneous
{
    public class ObjectRotationOverTime : MonoBehaviour
    {
        [SerializeField]
        private Vector3 moveDirection;
        private float distanceOverFrame = 0.1f;

        public void StartRotating(float angle, Vector3 direction)
        {
            moveDirection = direction;
            StartCoroutine(InfiniteRotate(angle));
        }

        IEnumerator InfiniteRotate(float angle)
        {
            while (true)
            {
                // Steps are per frame, not per second; for example, angle 2 at time scale 0.5
                // turns the object 1 degree each frame.
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle * Time.timeScale)) * transform.rotation;

                transform.position += moveDirection * distanceOverFrame * Time.timeScale;
                yield return null;
            }
        }
    }
}
