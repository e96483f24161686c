/*
 * Generates platforms upward in batches until they fill the camera view plus half a screen above
 * it. Each platform gets a random scale, a start angle and rotation direction, and a position
 * offset from the previous one in a random direction that leans away from the closer screen
 * border. The previous position, the last platform and the last height are shared state:
 * NextMinSpawnY also moves the position up, so a horizontal line pushes the next platform above
 * it. Tutorial batches place platforms at fixed spots. Flags set by SpawnBooster and
 * FinishLineSpawned are used up by the next spawned platform. SpawnPlatforms and NextMinSpawnY
 * read the last platform, so at least one platform must already have been spawned through
 * SpawnPlatform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Managers;
using Assets.Scripts.Tools;

namespace Assets.Scripts
{
    public class PlatformSpawner : MonoBehaviour
    {
        [Header("Platform scale")]
        [SerializeField] float minScale = 1.5f;
        [SerializeField] float maxScale = 2.2f;
        [Header("Platform generation variables")]
        [SerializeField] float rightAngle;
        [SerializeField] float leftAngle;
        /// <summary>
        /// Lower bounds that GetSpawnDirection applies to the smaller end of its random angle
        /// range.
        /// </summary>
        [SerializeField] float rightAngleLimit;
        [SerializeField] float leftAngleLimit;
        /// <summary>
        /// Minimum offset between platforms; the spawn distance is the larger of this and the
        /// platform's TotalSize, plus up to maxDistanceDelta at random.
        /// </summary>
        [SerializeField] float minDistance;
        [SerializeField] float maxDistanceDelta;
        /// <summary>
        /// Screen borders narrowed in CalculateBorders by half the width of a platform at maxScale,
        /// so clamped platforms stay on screen.
        /// </summary>
        float leftBorder;
        float rightBorder;
        /// <summary>
        /// Y of the last spawned platform; SpawnPlatforms keeps spawning until this passes its
        /// height limit.
        /// </summary>
        float lastVertical;
        /// <summary>
        /// Vertical gap used above a platform for lines (full value) and between platforms (half
        /// value).
        /// </summary>
        float heightDelta = 3f;
        [Space(10)]
        [SerializeField] Platform platformPrefab;
        [SerializeField] MaterialManager materialManager;
        [SerializeField] Sprite ringSprite;

        /// <summary>
        /// Base point for the next spawn; it is updated by each spawn and also raised by
        /// NextMinSpawnY.
        /// </summary>
        Vector3 lastSpawnPosition;

        Platform lastSpawnedPlatform;

        /// <summary>
        /// Angle of the last platform when a batch starts, so start angles within a batch step from
        /// it.
        /// </summary>
        float cachedLastAngle;
        /// <summary>
        /// Set to 1 at the start of each batch and incremented per platform; it multiplies the
        /// angle step.
        /// </summary>
        int spawnCounter;

        /// <summary>
        /// Platforms still to place in tutorial mode; it is decremented on every spawn and goes
        /// below zero afterwards, which keeps normal placement on.
        /// </summary>
        int tutorialSpawnCounter;

        /// <summary>
        /// Set by SpawnBooster for the next platform; boosterPlatformCount then counts the
        /// following platforms that get a wire.
        /// </summary>
        bool spawnBooster;
        int boosterPlatformCount;

        bool finishLineJustSpawned = false;

        /// <summary>
        /// Gets current platform count
        /// </summary>
        public int SpawnedCount { get; private set; }
        /// <summary>
        /// Returns needed vertical position for horizontal line
        /// </summary>
        public float NextMinSpawnY
        {
            get
            {
                // Top of the last platform plus the gap, e.g. y 10, width 2, heightDelta 3 gives
                // 14; writing it back means another read returns a higher value.
                float minY = lastSpawnPosition.y + lastSpawnedPlatform.Width / 2f + heightDelta;
                lastSpawnPosition.y = minY;
                return minY;
            }
        }

        private void Awake()
        {
            // Spawning starts from the world y of the screen's bottom edge at x 0.
            lastVertical = Camera.main.ScreenToWorldPoint(Vector3.zero).y;
            lastSpawnPosition = new Vector3(0f, lastVertical, 0f);
            CalculateBorders();
        }

        /// <summary>
        /// Spawns platform for current position
        /// </summary>
        /// <returns>Spawned platform</returns>
        public Platform SpawnPlatform()
        {
            Platform newPlatform = Instantiate(platformPrefab);
            float scale = UnityEngine.Random.Range(minScale, maxScale);
            newPlatform.transform.localScale = new Vector3(scale, scale, 1);

            // Defaults used in tutorial mode: no rotation type, start direction down and no reset
            // angle.
            int rotationType = 0;
            Vector3 startAngle = Vector3.down;
            float resetAngle = 0f;
            //executes only if no tutorial spawn
            if (tutorialSpawnCounter <= 0)
            {
                bool isRight = UnityEngine.Random.value > 0.5f;
                rotationType = isRight ? -1 : 1;

                // The angle step grows with the level, e.g. level 0 gives 60 degrees, level 41.5
                // gives 90, and level 83 or higher stays at 120.
                float currentMaxAngle = Mathf.Lerp(60f, 120f, Mathf.Clamp01(DifficultyManager.instance.CurrentLevel / 83f));

                // Rightward rotation steps forward and leftward steps back, e.g. right, step 60,
                // counter 2, cached 30 gives 150 degrees, turned from +x about Z.
                resetAngle = (isRight ? 1 : -1) * (currentMaxAngle) * spawnCounter + cachedLastAngle;
                startAngle = Quaternion.AngleAxis(resetAngle, Vector3.forward) * Vector3.right;

                startAngle.Normalize();
            }
            spawnCounter++;
            // The booster flag marks this platform; a positive count marks it as one of the
            // platforms that follow a booster.
            newPlatform.SetupPlatform(materialManager, startAngle, (Platform.RotationType)rotationType, resetAngle, spawnBooster, boosterPlatformCount > 0);

            Vector3 spawnDirection = GetSpawnDirection();
            float spawnDistance = Mathf.Max(minDistance, newPlatform.TotalSize);
            if (lastSpawnedPlatform != null)
            {
                // Takes the higher of the last platform's actual y and the stored position, so
                // space reserved by NextMinSpawnY is kept.
                lastSpawnPosition.y = Mathf.Max(lastSpawnedPlatform.transform.position.y, lastSpawnPosition.y);
            }

            Vector3 spawnPosition = lastSpawnPosition;
            if (tutorialSpawnCounter <= 0)
            {
                spawnPosition += spawnDirection * UnityEngine.Random.Range(spawnDistance, spawnDistance + maxDistanceDelta);

                spawnPosition.x = Mathf.Clamp(spawnPosition.x, leftBorder, rightBorder);
                // Forces a minimum climb, e.g. previous y 14, width 2, heightDelta 3 makes y at
                // least 17.5, even when the direction points sideways or down.
                spawnPosition.y = Mathf.Max(spawnPosition.y, lastSpawnPosition.y + newPlatform.Width + heightDelta / 2f);

            }
            else
            {
                //fixing left-right positions: left = 0 (starts at -1), right = 1 (starts at 1)
                spawnPosition.x = (2 * (tutorialSpawnCounter - 1) - 1) * rightBorder;
                // Tutorial platforms rise a fixed 4 units each, with no random distance and no
                // border clamp.
                spawnPosition.y += 4f;
            }

            newPlatform.transform.position = spawnPosition;

            lastSpawnPosition = spawnPosition;

            // The wire is drawn before lastSpawnedPlatform is replaced, so it joins the previous
            // platform to this one.
            if (boosterPlatformCount > 0)
            {
                boosterPlatformCount--;
                SpawnBoosterWire(newPlatform);
            }

            lastSpawnedPlatform = newPlatform;
            lastVertical = newPlatform.transform.position.y;
            SpawnedCount++;
            tutorialSpawnCounter--;

            // The finish flag is used up by the first platform spawned after a finish line.
            if (finishLineJustSpawned)
            {
                newPlatform.RemoveObstacle();
                finishLineJustSpawned = false;
            }
            SpawnRing(newPlatform.gameObject);

            // After the booster platform, the next 2 to 4 platforms (integer Range excludes 5) are
            // marked and linked by wires.
            if (spawnBooster)
            {
                spawnBooster = false;
                boosterPlatformCount = UnityEngine.Random.Range(2, 5);
            }

            return newPlatform;
        }

        private void SpawnRing(GameObject platform)
        {
            // Runs after SpawnedCount is incremented, so the 3rd, 6th, 9th and later platforms get
            // a ring.
            if (SpawnedCount % 3 != 0)
                return;

            GameObject ring = new GameObject("Ring");
            ring.transform.SetParent(platform.transform);
            ring.transform.localPosition = Vector3.zero;
            // The ring is centred on the platform at half scale and drawn behind it through
            // sortingOrder -1.
            ring.transform.localScale = Vector3.one /2;

            var renderer = ring.AddComponent<SpriteRenderer>();
            renderer.sprite = ringSprite;
            renderer.sharedMaterial = materialManager.ringEmitterMat;
            renderer.sortingLayerName = "Level Environment";
            renderer.sortingOrder = -1;
        }

        public void FinishLineSpawned()
            => finishLineJustSpawned = true;

        //returns a random spawn direction, depending on which screen border is closer
        private Vector3 GetSpawnDirection()
        {
            //converting to viewportpoints, to know*which border is closer* and how far
            Vector3 viewportPos = Camera.main.WorldToViewportPoint(lastSpawnPosition);
            float rightNeed, leftNeed;

            // In the left half, x 0.5 gives leftAngle and x 0 gives 90, so the range moves toward
            // straight up near the left edge.
            if (viewportPos.x <= 0.5f)
            {
                //lerp with inverted *x*, returns how much to subtract and clamps it between 0 and right angle's limit (rightANgleLimit)
                leftNeed = Mathf.Lerp(leftAngle, 90f, 1f - viewportPos.x * 2f);
                rightNeed = Mathf.Max(leftNeed - rightAngle, rightAngleLimit);
            }
            else
            {
                //lerp with *x*, returns how much to subtract and clamps it in between 0 and left angle's limit (leftAngleLimit)
                rightNeed = Mathf.Lerp(rightAngle, 90f, viewportPos.x * 2f - 1f);
                leftNeed = Mathf.Max(rightNeed + leftAngle, leftAngleLimit);
            }

            float angle = UnityEngine.Random.Range(rightNeed, leftNeed);

            // Turns +x counter-clockwise about Z by the chosen angle to give a unit direction.
            return Quaternion.AngleAxis(angle, Vector3.forward) * Vector3.right;
        }

        /// <summary>
        /// Spawns number of platforms, while lastVertical is smaller than current screen *maximum vertical* (*top boardreis )
        /// </summary>
        /// <returns>Spawned platforms</returns>
        public List<Platform> SpawnPlatforms()
        {
            spawnCounter = 1;
            // Reads the last platform, so this fails when no platform has been spawned yet.
            cachedLastAngle = lastSpawnedPlatform.CurrentAngle;

            //getting top vertical (from cameras center)
            var heightVector = new Vector3(0, Camera.main.pixelHeight);
            // orthographicSize is half the view height, so the limit is half a screen above the
            // top edge and platforms are spawned ahead of view.
            var cameraHeight = Camera.main.ScreenToWorldPoint(heightVector).y + Camera.main.orthographicSize;

            List<Platform> platforms = new List<Platform>();
            //while last vertical are less than border
            while (lastVertical < cameraHeight)
            {
                platforms.Add(SpawnPlatform());
            }

            return platforms;
        }

       

        public void SpawnBooster()
            => spawnBooster = true;

        /// <summary>
        /// Spawns wire between last platform and new platform
        /// </summary>
        /// <param name="newPlatform"></param>
        private void SpawnBoosterWire(Platform newPlatform)
        {
            var pos1 = lastSpawnedPlatform.transform.position;
            var pos2 = newPlatform.transform.position;
            var lastSize = lastSpawnedPlatform.Width;
            var newSize = newPlatform.Width;

            GameObject wire = new GameObject("Booster Wire");

            wire.transform.position = pos1;
            // Parenting to the previous platform makes the wire move and be destroyed with that
            // platform.
            wire.transform.SetParent(lastSpawnedPlatform.transform);

            var renderer = wire.AddComponent<LineRenderer>();

            renderer.sortingLayerName = "Wire";
            renderer.sortingOrder = -1;
            renderer.sharedMaterial = materialManager.circleMat;

            var shadow = new GameObject("Shadow");
            shadow.transform.SetParent(wire.transform);
            shadow.transform.localPosition = new Vector3(-0.1f, -0.1f, 0);
            var shadowRenderer = shadow.AddComponent<LineRenderer>();

            shadowRenderer.sortingLayerName = "Shadow";
            shadowRenderer.material = materialManager.shadowMat;

            // Two points give a straight run subdivided into steps of about 0.1 units; the shadow
            // copies each point with a (-0.1, -0.1) offset.
            var smoothenedLine = LineSmoother.SmoothLine(new Vector3[] { pos1, pos2 }, 0.1f);
            var smoothenedShadow = new Vector3[smoothenedLine.Length];

            for (int i = 0; i < smoothenedLine.Length; i++)
            {
                smoothenedShadow[i] = smoothenedLine[i] + new Vector3(-0.1f, -0.1f, 0);
            }

            renderer.positionCount = smoothenedLine.Length;
            renderer.SetPositions(smoothenedLine);

            shadowRenderer.positionCount = smoothenedShadow.Length;
            shadowRenderer.SetPositions(smoothenedShadow);

            //parabola
            var curve = new AnimationCurve();
            float alpha = 0.5f;//to offset non-transition
            for (int i = 0; i < smoothenedLine.Length; i++)
            {
                float x = (float)i / (smoothenedLine.Length - 1);
                float k = ((lastSize + newSize - alpha - alpha) * 2);
                float b = ((lastSize - alpha) * 3 + newSize - alpha);
                float w = lastSize;
                float y = k * x * x - b * x + w;
                curve.AddKey(x, y);
            }
            renderer.widthCurve = curve;
            shadowRenderer.widthCurve = curve;
        }

        /// <summary>
        /// Spawns specified amount of platforms in tutorial way (ignoring input)
        /// </summary>
        /// <param name="count">Platforms to spawn</param>
        /// <returns>Spawned platforms</returns>
        public List<Platform> SpawnTutorialPlatforms(int count)
        {
            // SpawnPlatforms still loops up to its height limit, so once the counter runs out the
            // rest of the batch uses normal placement.
            tutorialSpawnCounter = count;
            return SpawnPlatforms();
        }

        void CalculateBorders()
        {
            leftBorder = ScreenManager.LeftBorder;
            rightBorder = ScreenManager.RightBorder;
            var facingSprite = platformPrefab.GetComponent<SpriteRenderer>();
            //offseting borders by sprite's width (percentage)
            float offset = ((facingSprite.bounds.extents.x / facingSprite.transform.localScale.x) * maxScale);
            leftBorder += offset;
            rightBorder -= offset;
        }
    }
}
