/*
 * Destroys its object if the renderer begins outside the main camera's view, or later when no
 * camera sees it anymore.
 */
using UnityEngine;

namespace Assets.Scripts.Miscellaneous
{
    public class OffscreenDestroy : MonoBehaviour
    {
        void Start()
        {
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);

            if (!GeometryUtility.TestPlanesAABB(planes, GetComponent<Renderer>().bounds))
            {
                Destroy(gameObject);
            }
        }

        void OnBecameInvisible()
        {
            Destroy(gameObject);
        }
    }
}
