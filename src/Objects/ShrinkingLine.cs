/*
 * Draws a sliced sprite line that narrows to zero width once SetupLine has run, and destroys
 * itself when no camera sees it; SetupLine must follow Awake, which creates the renderer.
 */
using UnityEngine;

namespace Assets.Scripts.Objects
{
    public class ShrinkingLine : MonoBehaviour
    {
        [SerializeField]
        private float timeToShrink = 1f;

        private SpriteRenderer spriteRenderer;
        private float widthDelta;

        private void Awake()
        {
            spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            spriteRenderer.sortingLayerName = "Horizontal Line";
            spriteRenderer.drawMode = SpriteDrawMode.Sliced;
        }

        public void SetupLine(Color col, float width, Sprite sprite)
        {
            spriteRenderer.sprite = sprite;
            spriteRenderer.color = col;
            // Per-frame step that assumes 60 frames a second; Update subtracts it every frame
            // without deltaTime, clamped at 0. Width 3 with timeToShrink 1 gives 0.05, reaching
            // zero after 60 frames.
            widthDelta = width / (timeToShrink * 60);
            var spriteRendererSize = spriteRenderer.size;
            spriteRenderer.size = new Vector2(width, spriteRendererSize.y);
        }

        private void Update()
        {
            spriteRenderer.size = new Vector2(Mathf.Max(0, spriteRenderer.size.x - widthDelta), spriteRenderer.size.y);
        }

        private void OnBecameInvisible()
        {
            Destroy(gameObject);
        }
    }
}
