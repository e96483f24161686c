using UnityEngine;

namespace Assets.Scripts.Miscellaneous
{
    /// <summary>
    /// Has no members beyond the empty constructor.
    /// </summary>
    public class LinkToNextPlatform : MonoBehaviour
    {
        public LinkToNextPlatform()
        {
        }

    }
}
