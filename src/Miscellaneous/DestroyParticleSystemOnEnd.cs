/*
 * Removes its game object once the attached particle system is no longer alive.
 */
using UnityEngine;

namespace Assets.Scripts.Miscellaneous
{
    public class DestroyParticleSystemOnEnd : MonoBehaviour
    {
        private ParticleSystem ps;

        public void Start()
        {
            ps = GetComponent<ParticleSystem>();
        }

        // Update is called once per frame
        public void Update()
        {
            // The ps check keeps an object that has no ParticleSystem from being destroyed.
            if (ps && !ps.IsAlive())
            {
                Destroy(gameObject);
            }
        }
    }
}
