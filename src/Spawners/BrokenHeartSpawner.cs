/*
 * Plays a broken-heart effect at the spawner's position. A whole heart sprite rises and grows,
 * then it is hidden while two half sprites fly apart, spin and fade, and two particle systems
 * burst where the heart stopped. The halves are children of the temporary heart object, so
 * destroying it after the fade also removes them.
 */
using Assets.Scripts.Tools;
using DG.Tweening;
using DG.Tweening.Plugins.Options;

using UnityEngine;

namespace Assets.Scripts.Spawners {
    public class BrokenHeartSpawner: MonoBehaviour {
        [SerializeField] private Sprite leftPartSprite;
        [SerializeField] private Sprite rightPartSprite;
        [SerializeField] private Sprite heartSprite;
        [SerializeField] private ParticleSystem blurEmitter;
        [SerializeField] private ParticleSystem brokenHeartEmitter;

        public void Spawn() {
            GameObject brokenHeartGO = new GameObject("Broken Heart");
            brokenHeartGO.transform.position = this.transform.position;
            // Both emitters are placed 2.5 units up, where the heart ends its rise, so the
            // particles burst from its final position.
            blurEmitter.transform.position = this.transform.position + new Vector3(0, 2.5f, 0);
            brokenHeartEmitter.transform.position = this.transform.position + new Vector3(0, 2.5f, 0);
            // The heart starts at half size, and the tween below brings it to full size over 0.2
            // seconds while it rises.
            brokenHeartGO.transform.localScale = Vector3.one * 0.5f;

            SpriteRenderer srenderer = brokenHeartGO.AddComponent<SpriteRenderer>();
            srenderer.sprite = heartSprite;
            srenderer.sortingLayerName = "Vfx";

            brokenHeartGO.transform.DOScale(1.0f, 0.2f);
            brokenHeartGO.transform.DOMoveY(brokenHeartGO.transform.position.y + 2.5f, 0.2f)
                .SetEase(Ease.OutQuad).OnComplete(() => 
                {
                    SpawnParts(brokenHeartGO);
                });
        }

        private void SpawnParts(GameObject parent) {
            // The whole heart is hidden rather than destroyed because it remains the parent and
            // anchor of the two halves.
            parent.GetComponent<SpriteRenderer>().enabled = false;
            blurEmitter.Emit(10);
            brokenHeartEmitter.Emit(20);

            GameObject partLeftGO = new GameObject("Left Part");
            SpriteRenderer leftPartSpriteRenderer = partLeftGO.AddComponent<SpriteRenderer>();
            leftPartSpriteRenderer.sortingLayerName = "Vfx";
            leftPartSpriteRenderer.sprite = leftPartSprite;
            partLeftGO.transform.SetParent(parent.transform);
            partLeftGO.transform.localPosition = new Vector3(-0.25f, 0, 0);

            GameObject partRightGO = new GameObject("Right Part");
            SpriteRenderer rightPartSpriteRenderer = partRightGO.AddComponent<SpriteRenderer>();
            rightPartSpriteRenderer.sortingLayerName = "Vfx";
            rightPartSpriteRenderer.sprite = rightPartSprite;
            partRightGO.transform.SetParent(parent.transform);
            partRightGO.transform.localPosition = new Vector3(0.24f, 0, 0);

            // Each half moves 2.14 units sideways and 1.5 down in 0.4 s and turns 45 degrees away
            // from the middle. Its fade takes 0.6 s, matching the parent's destruction delay.
            partLeftGO.transform.DOLocalMoveX(-2.14f, 0.4f).SetEase(Ease.OutQuad);
            partLeftGO.transform.DOLocalMoveY(-1.5f, 0.4f).SetEase(Ease.InQuad);
            partLeftGO.transform.DOLocalRotate(new Vector3(0, 0, 45), 0.4f);
            leftPartSpriteRenderer.DOFade(0, 0.6f)
                .SetEase(Ease.InQuad);

            partRightGO.transform.DOLocalMoveX(2.14f, 0.4f).SetEase(Ease.OutQuad);
            partRightGO.transform.DOLocalMoveY(-1.5f, 0.4f).SetEase(Ease.InQuad);
            partRightGO.transform.DOLocalRotate(new Vector3(0, 0, -45), 0.4f);
            rightPartSpriteRenderer.DOFade(0, 0.6f)
                .SetEase(Ease.InQuad);

            Destroy(parent, 0.6f);
        }
    }
}
