/*
 * Declares an empty component that has no behavior of its own.
 */
using UnityEngine;

namespace Assets.Scripts.Miscellaneous
{
    public class LinkToNextPlatform : MonoBehaviour
    {
    }
}
