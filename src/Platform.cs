/*
 * Builds and animates a circular platform. SetupPlatform, called after Awake has cached the
 * renderer and collider, adds one or three child sub circles on the main circle's rim, a ring of
 * spikes in the single-circle case, and shadow, blur and specular children. Update then turns the
 * sub circles and the spike container about the centre each frame unless the game is ending or
 * levelling up. IsPointInIntersection reports whether a point lies in both the main circle and a
 * sub circle, and the Clear, Remove and Delete methods strip obstacles and visuals back down.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Managers;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class Platform : MonoBehaviour
    {
        public bool ShouldLinkToPrev { get; private set; }
        public float CurrentAngle { get; private set; }

        /// <summary>
        /// Average of the sub circle's and this object's local x scales times Width, plus the
        /// distance between the two centres. Scales 1 and 0.5, Width 2 and centres 1 apart give
        /// 0.75 * 2 + 1 = 2.5. With three booster circles only the last one counts.
        /// </summary>
        public float TotalSize
        {
            get
            {
                return (subCircle.transform.localScale.x + transform.localScale.x) / 2 * Width + (transform.position
                                                                                                 - subCircle.transform
                                                                                                        .position)
                       .magnitude;
            }
        }

        /// <summary>
        /// World-space diameter of the collider, so it includes this object's scale.
        /// </summary>
        public float Width { get { return circleCollider.bounds.size.x; } }

        [SerializeField]
        private Vector3 shadowOffset = new Vector3(0.1f, 0.1f, 0);

        [SerializeField]
        private Vector3 shadowScale = new Vector3(1.5f, 1.1f, 0);

        [SerializeField]
        private float shadowRotationAngle = 45f;

        [SerializeField]
        private float shadowScaleMultiplier;

        [SerializeField]
        private float shadowOffsetMultiplier = 0.5f;

        [SerializeField]
        private float specularityOpacity = 0.33f;

        [SerializeField]
        private Sprite blurSprite;

        [SerializeField]
        private Sprite spikeSprite;

        [SerializeField]
        private float scaleAnimationDelta = 0.1f;

        [SerializeField]
        private float animationTime = 1.5f;

        /// <summary>
        /// Supplied by SetupPlatform; ClearPlatform relies on it to swap the blur materials.
        /// </summary>
        private MaterialManager materialManager;

        /// <summary>
        /// Holds the most recently created sub circle: the only one for normal platforms, the last
        /// of three for boosters. subCircleTransforms holds all of them.
        /// </summary>
        private GameObject subCircle;
        /// <summary>
        /// Kept so ClearPlatform can replace the dangerous blur materials.
        /// </summary>
        private SpriteRenderer lowerBlurRenderer;
        private SpriteRenderer upperBlurRenderer;
        private SpriteRenderer circleRenderer;
        private CircleCollider2D circleCollider;
        private List<Transform> subCircleTransforms = new List<Transform>();
        private RotationType rotationType;
        private Vector3 cachedScale;
        private Transform spikeContainerTransform;

        private void Awake()
        {
            circleRenderer = GetComponent<SpriteRenderer>();
            circleCollider = GetComponent<CircleCollider2D>();
        }

        private void Update()
        {
            // Nothing to turn before setup or after ClearPlatform destroys the sub circles;
            // Unity's null check on subCircle turns true once that destroy takes effect.
            if (subCircle == null || subCircleTransforms.Count == 0)
            { return; }

            if (GameState.Mode == GameState.GameMode.End || GameState.Mode == GameState.GameMode.LevelUp)
            { return; }

            // Makes the speed a per-target-frame value: with a target of 60 and a frame at 30 fps,
            // damping is 2 and the step doubles.
            float damping = Time.deltaTime * Application.targetFrameRate;
            // The enum's -1, 0 or 1 sets the direction, or stops rotation for None.
            float currentAngularSpeed = (int)rotationType * DifficultyManager.instance.angularSpeed * damping;
            CurrentAngle += currentAngularSpeed;
            foreach (Transform childCircle in subCircleTransforms)
            {
                // Rotating the local position turns each sub circle about this object's centre
                // without touching its scale.
                childCircle.localPosition = Quaternion.Euler(0, 0, currentAngularSpeed) * childCircle.localPosition;
            }

            if (spikeContainerTransform == null)
            { return; }
            // Spikes turn by the same step so they stay arranged around the gap left for the sub
            // circle.
            spikeContainerTransform.Rotate(Vector3.forward, currentAngularSpeed);
        }

        public void SetupPlatform(MaterialManager materialManager, Vector3 direction, RotationType rotationType, float startAngle, bool isBooster, bool shouldLinkToPrev)
        {
            cachedScale = transform.localScale;

            // Store
            CurrentAngle = startAngle;
            this.materialManager = materialManager;
            this.rotationType = rotationType;
            ShouldLinkToPrev = shouldLinkToPrev;

            // Booster: three sub circles spaced 120 degrees apart, the first along direction.
            if (isBooster)
            {
                float newScale = transform.localScale.x / 1.5f;
                for (int i = 0; i < 3; i++)
                {
                    subCircle = new GameObject("SubPlatform");
                    // Set before parenting; SetParent keeps the world transform by default, so
                    // this becomes the world scale, this object's x scale divided by 1.5.
                    subCircle.transform.localScale = new Vector3(newScale, newScale, 1);
                    subCircle.transform.SetParent(transform);
                    // The collider's world radius divided by this object's scale converts to local
                    // units, putting each sub circle's centre on the main circle's rim.
                    subCircle.transform.localPosition =
                        (Quaternion.Euler(0, 0, 120 * i) * direction)
                                .normalized
                        * circleCollider.bounds.extents.x / transform.localScale.x;

                    var spr = subCircle.AddComponent<SpriteRenderer>();
                    spr.sortingOrder = circleRenderer.sortingOrder + 1;
                    spr.sprite = GetComponent<SpriteRenderer>().sprite;
                    spr.material = materialManager.subCircleMat;
                    spr.sortingLayerName = "SubPlatform";
                    // These circles are drawn only inside a sprite mask.
                    spr.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;

                    circleRenderer.material = materialManager.circleMat;

                    subCircleTransforms.Add(subCircle.transform);
                }
            }
            else
            {
                subCircle = new GameObject("SubPlatform");
                // The difficulty manager picks the relative size; multiplying by this object's
                // scale makes it a world scale that SetParent then keeps.
                float subScale = DifficultyManager.instance.GetNextSubCircleScale() * transform.localScale.x;
                subCircle.transform.localScale = new Vector3(subScale, subScale, 1);
                subCircle.transform.SetParent(transform);
                subCircle.transform.localPosition =
                    direction.normalized * circleCollider.bounds.extents.x / transform.localScale.x;

                var spr = subCircle.AddComponent<SpriteRenderer>();
                spr.sortingOrder = circleRenderer.sortingOrder + 1;
                spr.sprite = GetComponent<SpriteRenderer>().sprite;
                spr.material = materialManager.subCircleMat;
                spr.sortingLayerName = "SubPlatform";
                spr.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;

                circleRenderer.material = materialManager.circleMat;

                subCircleTransforms.Add(subCircle.transform);

                // Spikes need the sub circle's size and position, so they are added after it is
                // placed.
                AddSpikes();
            }

            // Linked non-booster platforms lose their obstacle: the sub circle is collapsed onto
            // the centre and hidden, and its spikes are removed.
            if (ShouldLinkToPrev && !isBooster)
            {
                ClearBooster();
            }

            // Visuals come last because they read the materialManager stored above.
            AddPlatformVisuals();
        }

        private void AddPlatformVisuals()
        {
            // Platform shadow
            Quaternion offsetRotationQuaternion = Quaternion.Euler(0, 0, -shadowRotationAngle);
            // Shadow direction, turned clockwise from +x by shadowRotationAngle; the default 45
            // points it down and right.
            Vector3 offsetVector = offsetRotationQuaternion * Vector3.right;
            // This local shadowOffset is the sprite's local half-width times
            // shadowOffsetMultiplier and hides the serialized field of the same name.
            float shadowOffset = GetComponent<SpriteRenderer>().sprite.bounds.extents.x * shadowOffsetMultiplier;
            // Random nudge of up to a quarter of the offset on each axis, used only for the
            // specular highlight.
            Vector3 specularOffset = new Vector3(Random.Range(0f, shadowOffset / 4f), Random.Range(0f, shadowOffset / 4f));

            GameObject shadow = new GameObject("Shadow");
            // Passing false keeps a zero local position and unit local scale, so the offsets below
            // are in this object's space.
            shadow.transform.SetParent(transform, false);
            shadow.transform.localPosition += offsetVector * shadowOffset;
            shadow.transform.localScale = shadowScale;
            shadow.transform.rotation = offsetRotationQuaternion;
            SpriteRenderer shadowRenderer = shadow.AddComponent<SpriteRenderer>();
            shadowRenderer.sprite = GetComponent<SpriteRenderer>().sprite;
            shadowRenderer.material = materialManager.shadowMat;
            shadowRenderer.sortingLayerName = "Shadow";

            // Lower blur
            GameObject lowerBlur = new GameObject("Lower Blur");
            lowerBlur.transform.SetParent(transform, false);
            lowerBlur.transform.localPosition += offsetVector * shadowOffset;
            // The lower blur shares the shadow's offset and rotation at half the shadow's scale.
            lowerBlur.transform.localScale = shadowScale / 2f;
            lowerBlur.transform.rotation = offsetRotationQuaternion;
            lowerBlurRenderer = lowerBlur.AddComponent<SpriteRenderer>();
            lowerBlurRenderer.sortingLayerName = "Lower Blur";
            lowerBlurRenderer.sprite = blurSprite;
            // Both blurs start with the dangerous materials; ClearPlatform switches them to the
            // normal ones.
            lowerBlurRenderer.material = materialManager.dangerousLowerBlurMat;

            // Upper blur
            GameObject upperBlur = new GameObject("Upper Blur");
            upperBlur.transform.SetParent(transform, false);
            // Dividing by this object's x scale cancels that scale when it is uniform.
            upperBlur.transform.localScale = upperBlur.transform.localScale / transform.localScale.x;
            upperBlurRenderer = upperBlur.AddComponent<SpriteRenderer>();
            upperBlurRenderer.sortingLayerName = "Upper Blur";
            upperBlurRenderer.sprite = blurSprite;
            upperBlurRenderer.material =materialManager.dangerousUpperBlurMat;

            // Specularity
            GameObject specular = new GameObject("Specular");
            specular.transform.SetParent(transform, false);
            // Places the highlight opposite the shadow, then shifts it by specularOffset, since a
            // -= (b - c) equals -b + c.
            specular.transform.localPosition -= offsetVector * shadowOffset - specularOffset;
            // Small random size, 0.1 to 0.15 per axis, and a random 0–90 degree turn.
            specular.transform.localScale = new Vector3(Random.Range(1, 1.5f), Random.Range(1, 1.5f), 1) / 10f;
            specular.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0, 90f));
            SpriteRenderer specularRenderer = specular.AddComponent<SpriteRenderer>();
            specularRenderer.sortingLayerName = "Specular Reflection";
            specularRenderer.sprite = GetComponent<SpriteRenderer>().sprite;
            Color specularColor = specularRenderer.color;
            specularColor.a = specularityOpacity;
            specularRenderer.color = specularColor;
        }

        /// <summary>
        /// Rings the main circle with spikes, leaving a gap around the sub circle.
        /// </summary>
        private void AddSpikes()
        {
            float bigCircleRadius = circleRenderer.bounds.extents.x;
            float smallCircleRadius = subCircle.GetComponent<SpriteRenderer>().bounds.extents.x;
            // Law of cosines: a chord of length r on a circle of radius R spans acos((2R² − r²) /
            // 2R²). With the sub circle centred on the rim, this is the angle from its centre to
            // where it crosses the rim.
            float firstMinimumAngle = Mathf.Acos((2 * bigCircleRadius * bigCircleRadius - smallCircleRadius * smallCircleRadius) / (2 * bigCircleRadius * bigCircleRadius)) * 180 / Mathf.PI;
            Vector3 firstSpikePoint = Quaternion.Euler(0, 0, firstMinimumAngle) * subCircle.transform.localPosition;

            float startAngle = firstMinimumAngle;
            float endAngle = 360f - firstMinimumAngle;

            smallCircleRadius = spikeSprite.bounds.extents.x;
            // The same formula with the spike's half-width gives the angular half-width of one
            // spike.
            float minimumAngle = Mathf.Acos((2 * bigCircleRadius * bigCircleRadius - smallCircleRadius * smallCircleRadius) / (2 * bigCircleRadius * bigCircleRadius)) * 180 / Mathf.PI;
            Vector3 firstSpikePosition = Quaternion.Euler(0, 0, minimumAngle) * firstSpikePoint;

            // Both gap edges move in by half a spike so no spike overlaps the sub circle.
            startAngle += minimumAngle;
            endAngle -= minimumAngle;

            float angle = minimumAngle * 2;

            GameObject container = new GameObject("Spike Containter");
            spikeContainerTransform = container.transform;
            spikeContainerTransform.SetParent(transform);
            spikeContainerTransform.localPosition = Vector3.zero;
            spikeContainerTransform.localScale = Vector3.one;

            // Start at one spike width apart, round the count up, then spread the spacing so the
            // first and last spikes sit on the range ends. A 35–325 range (290 degrees) with
            // spacing 10 gives 29 spikes spaced 290 / 28 ≈ 10.36; Max avoids dividing by zero when
            // one spike fits.
            int spikeCount = Mathf.CeilToInt((endAngle - startAngle) / angle);
            angle = (endAngle - startAngle) / Mathf.Max(1, spikeCount - 1);

            for (int i = 0; i < spikeCount; i++)
            {
                GameObject spike = new GameObject("Spike");
                SpriteRenderer spikeRenderer = spike.AddComponent<SpriteRenderer>();
                spikeRenderer.sprite = spikeSprite;
                spikeRenderer.material = materialManager.circleMat;
                spikeRenderer.sortingLayerName = "Platform";
                spike.transform.SetParent(spikeContainerTransform);
                spike.transform.localPosition = firstSpikePosition;
                // Turns the spike so its up axis points outward along its position.
                spike.transform.Rotate(Vector3.forward, Vector3.SignedAngle(Vector3.up, firstSpikePosition, Vector3.forward));
                firstSpikePosition = Quaternion.Euler(0, 0, angle) * firstSpikePosition;
            }
        }

        public bool IsPointInIntersection(Vector3 point)
        {
            // World radius of the main circle; each sub circle's radius is this times its local x
            // scale, so a 0.5 scale gives half.
            float radius = circleCollider.bounds.extents.x;
            // Small tolerance so points exactly on an edge still count.
            float maxDistanceLeniency = 0.001f;

            bool isInMain = Vector3.Distance(point, transform.position) <= radius + maxDistanceLeniency;

            if (subCircle == null)
            { return isInMain; }

            bool isInSub = false;
            foreach (Transform subCircleTransform in subCircleTransforms)
            {
                // Stops at the first sub circle containing the point.
                if (isInSub)
                { break; }
                isInSub = Vector3.Distance(point, subCircleTransform.position) <= radius * subCircleTransform.localScale.x + maxDistanceLeniency;
            }

            // True only for points in the overlap of the main circle and at least one sub circle.
            return isInMain && isInSub;
        }

        public void ClearPlatform()
        {
            // Marks the platform inactive by tag and moves it to the Default layer, then swaps in
            // the normal blur materials; SetupPlatform must have run, since it creates the blur
            // renderers.
            tag = "NonActivePlatform";
            gameObject.layer = LayerMask.NameToLayer("Default");
            lowerBlurRenderer.material = materialManager.lowerBlurMat;
            upperBlurRenderer.material = materialManager.upperBlurMat;
            if (subCircle == null || subCircleTransforms.Count == 0)
            { return; }
            foreach (Transform childCircle in subCircleTransforms)
            {
                // subCircleTransforms is not emptied; Update stops instead through the null check
                // on subCircle.
                Destroy(childCircle.gameObject);
            }
            if (spikeContainerTransform == null)
            { return; }
            Destroy(spikeContainerTransform.gameObject);
        }

        public void DeleteWire()
        {
            // Find without a path checks direct children only.
            Transform wireTransform = transform.Find("Booster Wire");
            if (wireTransform != null)
            {
                Destroy(wireTransform.gameObject);
            }
        }

        public void RemoveObstacle()
        {
            // Collapses the sub circle onto the centre at the parent's scale, so
            // IsPointInIntersection then matches the main circle alone. For boosters only the
            // circle held in subCircle moves.
            subCircle.transform.localPosition = Vector3.zero;
            subCircle.transform.localScale = Vector3.one;
            if (spikeContainerTransform == null)
            { return; }
            Destroy(spikeContainerTransform.gameObject);
        }

        private void ClearBooster()
        {
            // Like RemoveObstacle, but also hides the collapsed circle.
            subCircle.transform.localPosition = Vector3.zero;
            subCircle.transform.localScale = Vector3.one;
            subCircle.GetComponent<SpriteRenderer>().enabled = false;
            if (spikeContainerTransform == null)
            { return; }
            Destroy(spikeContainerTransform.gameObject);
        }

        public void TogglePlatform(bool active)
        {
            // Includes this object's own renderer; children named Ring keep their state.
            foreach (SpriteRenderer platformRenderer in GetComponentsInChildren<SpriteRenderer>())
            {
                if (platformRenderer.name == "Ring")
                { continue; }

                platformRenderer.enabled = active;
            }
        }

        /// <summary>
        /// Values act as the sign of the angular speed in Update.
        /// </summary>
        public enum RotationType
        {
            Clockwise = -1,
            None = 0,
            CounterClockwise = 1
        }
    }
}
