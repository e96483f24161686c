/*
 * Creates a line object on demand: a new GameObject gets a HorizontalLine component, placed at the
 * height the platform spawner reserves next, using the materials, sprites and prefabs assigned in
 * the inspector.
 */
using UnityEngine;
using Assets.Scripts.Managers;
using Assets.Scripts.Objects;

namespace Assets.Scripts
{
    public class HorizontalLineSpawner : MonoBehaviour
    {
        [Header("Line generation variables")]
        [SerializeField] int MinCountDelta;
        [SerializeField] int MaxCountDelta;

        [Space]
        [SerializeField] MaterialManager materialManager;
        [SerializeField] PlatformSpawner platformSpawner;

        [Space]
        [SerializeField] GameObject emitterOnDestroyPrefab;
        [SerializeField] LineBreak lineBreakPrefab;
        [SerializeField] Sprite lineSprite;

        public void CreateHorizontalLine(bool isFinish)
        {
            GameObject line = new GameObject("Horizontal line");
            // A finish line is reported to the spawner before setup, so the next spawned platform
            // loses its obstacle.
            if (isFinish)
            {
                line.tag = "LevelEndLine";
                platformSpawner.FinishLineSpawned();
            }
            HorizontalLine horizontalLine = line.AddComponent<HorizontalLine>();
            // Reading NextMinSpawnY also raises the spawner's stored position, so each call
            // reserves new vertical space above the last platform.
            horizontalLine.SetupLine(platformSpawner.NextMinSpawnY, materialManager, emitterOnDestroyPrefab, lineSprite, lineBreakPrefab);
        }
    }
}
