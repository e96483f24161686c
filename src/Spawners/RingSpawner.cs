/*
 * Spawns a ring at this object's position about once per second, which grows toward five times its
 * size and fades to transparent white. The fade is a 1-second tween that destroys the ring when it
 * completes, so the 4-second scale tween shows only its first second.
 */
using DG.Tweening;
using UnityEngine;
using Assets.Scripts.Managers;

namespace Assets.Scripts.Spawners
{
    public class RingSpawner : MonoBehaviour
    {
        [SerializeField] MaterialManager materialManager;
        [SerializeField] Sprite ringSprite;

        float timeTillSpawn;
        float spawnDeltaTime = 1f;

        Vector3 scaleTo = new Vector3(5f, 5f, 1f);
        Color colorTo = new Color(1f, 1f, 1f, 0f);
        
        private void Update()
        {
            // timeTillSpawn starts at zero, so the first frame spawns at once; afterwards a spawn
            // happens when the remainder is smaller than the frame time.
            if (timeTillSpawn < Time.deltaTime)
            {
                timeTillSpawn = spawnDeltaTime;
                SpawnRing();
            }
            else
            {
                timeTillSpawn -= Time.deltaTime;
            }
        }

        public void SpawnRing()
        {
            GameObject ringGO = new GameObject("Ring");

            ringGO.transform.position = transform.position;
            // The ring starts at zero scale and is grown by the scale tween.
            ringGO.transform.localScale = Vector3.zero;

            var ringRenderer = ringGO.AddComponent<SpriteRenderer>();
            ringRenderer.sprite = ringSprite;
            ringRenderer.sharedMaterial = materialManager.ringMat;

            DOTween.To(() => ringGO.transform.localScale, x => ringGO.transform.localScale = x, scaleTo, 4f);
            
            DOTween.To(() => ringRenderer.color, x => ringRenderer.color = x, colorTo, 1f).OnComplete(() => { Destroy(ringGO); });
        }
    }
}
