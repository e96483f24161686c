/*
 * Fills the screen with animated Spine grass in rows as the top screen edge rises. Update spawns
 * at most one row per frame, while the next row height is still below the top border. Each row
 * steps across the screen width at half a sprite's width, with random jitter, and places grass
 * only where Perlin noise at that point is above 0.7. The first sprite is used only for its size;
 * each grass instance uses a randomly chosen skeleton and gets OffscreenDestroy.
 */
using UnityEngine;
using Spine.Unity;
using Assets.Scripts.Tools;
using Assets.Scripts.Managers;
using Assets.Scripts.Miscellaneous;

namespace Assets.Scripts.Spawners
{
    public class GrassSpawner : MonoBehaviour
    {
        [SerializeField] private Sprite[] grassSprites;
        [SerializeField] private Color color;
        [SerializeField] private MaterialManager materialManager;
        [SerializeField] private SkeletonDataAsset[] spineObjects;

        /// <summary>
        /// World y of the next row; it starts at the screen's bottom edge.
        /// </summary>
        float nextVertical;

        void Awake()
            => nextVertical = ScreenManager.BottomBorder;

        void Update()
        {
            if (nextVertical < ScreenManager.TopBorder)
                SpawnGrassForVerticalValue();
        }

        void SpawnGrass(Vector3 position)
        {
            var spineAnimation = SkeletonAnimation.NewSkeletonAnimationGameObject(spineObjects[Random.Range(0, spineObjects.Length)]);
            spineAnimation.transform.position = position;
            spineAnimation.AnimationState.SetAnimation(0, "animation", true);
            
            spineAnimation.GetComponent<MeshRenderer>().sortingLayerName = "Level Environment";
            
            spineAnimation.gameObject.AddComponent<OffscreenDestroy>();
        }

        void SpawnGrassForVerticalValue()
        {
            var spriteWidth = grassSprites[0].bounds.size.x;
            var spawnCount = 0.5f;
            
            // E.g. width 10 and sprite width 2 give a step of 1 and 10 candidate positions.
            var spawnWidthCount = Mathf.Ceil(ScreenManager.ScreenWidthInWorld / (spriteWidth * spawnCount));
            for (int i = 0; i < spawnWidthCount; ++i)
            {
                float horizontal = ScreenManager.LeftBorder + spriteWidth * spawnCount * i + UnityEngine.Random.value;
                float vertical = nextVertical + ((UnityEngine.Random.value / 4f));

                Vector3 position = new Vector3(horizontal, vertical, 0f);

                // Perlin noise gives the same result for the same point, so the random jitter is
                // what varies the pattern between rows.
                var spawnChance = Mathf.PerlinNoise(horizontal, vertical);

                if (spawnChance > 0.7f)
                    SpawnGrass(position);
            }

            // The next row starts one sprite height higher, plus up to 0.5 units at random.
            nextVertical += grassSprites[0].bounds.size.y + (UnityEngine.Random.value / 2f);
        }
    }
}
