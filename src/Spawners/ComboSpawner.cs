/*
 * Spawns a short-lived ring sprite at the spawner's position. Its image and size depend on the
 * current combo multiplier, it grows along the configured curve while fading out, and it then
 * destroys itself.
 */
using Assets.Scripts.Managers;

using DG.Tweening;

using UnityEngine;

namespace Assets.Scripts.Spawners {
    public class ComboSpawner : MonoBehaviour {
        [SerializeField] private MaterialManager materialManager;

        // 2-5, so those sprites should be 2nd - 5th
        [SerializeField] private Sprite[] ringSprites;
        [SerializeField] private AnimationCurve curve;

        private Vector3 scaleTo = new Vector3(5f, 5f, 1f);
        private Color colorTo = new Color(1f, 1f, 1f, 0f);

        public void SpawnRing() {
            GameObject ringGO = new GameObject("Ring");
            ringGO.transform.position = this.transform.position;
            ringGO.transform.localScale = Vector3.zero;

            SpriteRenderer ringRenderer = ringGO.AddComponent<SpriteRenderer>();
            // A multiplier of 2 picks element 0; a value below 2, or above the array length plus
            // 1, falls outside the array.
            ringRenderer.sprite = ringSprites[ComboManager.instance.ComboMultiplier - 2];
            ringRenderer.sharedMaterial = materialManager.comboEmitterMat;
            
            ringRenderer.sortingLayerName = "Splatter";

            // The ring scales from zero to multiplier/5 over 0.5 s, so a multiplier of 3 reaches
            // 0.6.
            DOTween.To(() => ringGO.transform.localScale, x => ringGO.transform.localScale = x, ComboManager.instance.ComboMultiplier * Vector3.one/5f, 0.5f)
                .SetEase(curve);
            DOTween.To(() => ringRenderer.color, x => ringRenderer.color = x, colorTo, 1f)
                .OnComplete(() => 
            {
                Destroy(ringGO);
            });
        }
    }
}
