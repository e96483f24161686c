using UnityEngine;

namespace Assets.Scripts
{
    public class KillZone : MonoBehaviour
    {
        public KillZone()
        {
        }

        /// <summary>
        /// Destroys any object whose collider enters this trigger, with no tag or layer filter.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other)
        {
            Destroy(other.gameObject);
        }
    }
}
