/*
 * Adds a tinted copy of this object's sprite as a child, offset and enlarged, and draws it on the
 * Shadow sorting layer. The sprite is copied once in Start.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class SpriteShadow : MonoBehaviour
    {
        private GameObject shadowGO;
        private SpriteRenderer spriteRenderer;
        [SerializeField] private float scaleMultiplier;
        [SerializeField] private Color shadowColor = Color.black;
        [SerializeField] private Vector3 shadowOffset = new Vector3(.1f, .1f, 0f);

        public void Start()
        {
            shadowGO = new GameObject("Shadow");
            shadowGO.transform.SetParent(transform, false);
            // Subtracting the offset moves the shadow down and left by default, by 0.1 on each
            // axis.
            shadowGO.transform.position -= shadowOffset;
            spriteRenderer = shadowGO.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = GetComponent<SpriteRenderer>().sprite;
            // A scaleMultiplier of 0.2 gives scale 1.2, and zero keeps the sprite size.
            shadowGO.transform.localScale = Vector3.one *(1 + scaleMultiplier);
            spriteRenderer.color = shadowColor;
            spriteRenderer.sortingLayerName = "Shadow";
        }
    }
}
