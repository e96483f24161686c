/*
 * Destroys the game object of any collider that enters this trigger.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class KillZone : MonoBehaviour
    {
        private void OnTriggerEnter2D(Collider2D other)
        {
            Destroy(other.gameObject);
        }
    }
}
