/*
 * A life icon whose full or empty state is whether its Image is enabled; the image is looked up in
 * Start, so it is not there until Start has run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class Life : MonoBehaviour
    {
        private Image image;

        public bool IsEmpty => !image.enabled;

        private void Start()
        {
            image = GetComponent<Image>();
        }

        public void SetFull()
        {
            image.enabled = true;
        }

        public void SetEmpty()
        {
            image.enabled = false;
        }
    }
}
