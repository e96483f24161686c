/*
 * Builds a full-width trigger line and, when it is broken at a point, plays the break effects and
 * replaces the line with two shrinking halves. SetupLine must run after Awake and before Trigger.
 * It supplies the sprite, prefabs and material manager, and it creates the two half-line objects
 * and the rotation sequences that Trigger uses later. Trigger flashes bloom and chromatic
 * aberration, shakes the platforms, vibrates, slows time, and spawns particles and a break effect.
 * It then asks the material manager to change material and destroys this line.
 */
using Assets.Scripts.Managers;
using Assets.Scripts.Miscellaneous;
using Assets.Scripts.Objects;
using Assets.Scripts.Tools;
using DG.Tweening;
using TapticPlugin;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Assets.Scripts
{
    public class HorizontalLine : MonoBehaviour
    {
        private SpriteRenderer spriteRenderer;
        private GameObject emitterOnDestroyPrefab;
        private LineBreak lineBreakPrefab;
        private MaterialManager materialManager;
        private PlatformManager platformManager;
        private GameObject leftLine;
        private GameObject rightLine;
        private Sequence leftSequence, rightSequence;

        private PostProcessLayer postprocessLayer;
        private PostProcessVolume postProcessVolume;

        private void Awake()
        {
            // Puts the object on a physics layer and a sorting layer with this name, so collisions
            // and draw order can be filtered by that name.
            gameObject.layer = LayerMask.NameToLayer("Horizontal Line");
            spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            spriteRenderer.sortingLayerName = "Horizontal Line";
            spriteRenderer.drawMode = SpriteDrawMode.Tiled;

            platformManager = FindObjectOfType<PlatformManager>();
            postProcessVolume = FindObjectOfType<PostProcessVolume>();
            postprocessLayer = FindObjectOfType<PostProcessLayer>();
        }

        public void Trigger(Vector2 point)
        {
            SfxManager.instance.PlaySingle("LineBreak");

            // Post-processing is switched on only for the flash; the end of the chromatic
            // aberration chain switches it off again.
            postprocessLayer.enabled = true;
            PostProcessProfile profile = postProcessVolume.profile;
            postProcessVolume.profile = profile;

            Bloom bloomSettings;
            ChromaticAberration chromaticAberration;
            profile.TryGetSettings(out bloomSettings);
            profile.TryGetSettings(out chromaticAberration);

            // Each effect ramps up over 0.2 s and back to zero over another 0.2 s, so the flash
            // lasts about 0.4 s.
            DOTween.To(() => bloomSettings.intensity.value, x => bloomSettings.intensity.value = x, 0.4f, 0.2f).OnComplete(() => 
                DOTween.To(() => bloomSettings.intensity.value, x => bloomSettings.intensity.value = x, 0, 0.2f));
            DOTween.To(() => chromaticAberration.intensity.value, x => chromaticAberration.intensity.value = x, 2, 0.2f).OnComplete(() => 
                DOTween.To(() => chromaticAberration.intensity.value, x => chromaticAberration.intensity.value = x, 0, 0.2f).OnComplete(() => postprocessLayer.enabled = false));


            platformManager.Shake(0.3f, 1f);

            if (SfxManager.IsVibrationEnabled)
            {
                if (TapticManager.IsSupport()) { TapticManager.Impact(ImpactFeedback.Heavy); }
                else { Handheld.Vibrate(); }
            }
            TimeManager.DoSlowMotion();

            GameObject emitter = Instantiate(emitterOnDestroyPrefab);
            emitter.transform.position = point;
            // Shares the break point through a static field on MaterialManager before
            // ChangeMaterial runs below.
            MaterialManager.expandFromPos = point;
            ParticleSystem.MainModule particleMain = emitter.GetComponent<ParticleSystem>().main;
            ParticleSystemRenderer psr = emitter.GetComponent<ParticleSystemRenderer>();
            psr.material = materialManager.lineEmitterMat;
            particleMain.startColor = spriteRenderer.material.color;
            // The emitter is removed after its duration plus its constant start lifetime, so the
            // last particles can finish; for example, 1 s plus 0.5 s gives 1.5 s.
            Destroy(emitter, particleMain.duration + particleMain.startLifetime.constant);

            SpawnLines(point);

            var linePositionBreak = Instantiate(lineBreakPrefab);
            linePositionBreak.transform.position = point;
            linePositionBreak.SpawnParts(materialManager.lineEmitterMat);

            // The half lines and their sequences are separate objects, so they outlive this line
            // when it is destroyed on the next statement.
            materialManager.ChangeMaterial(tag == "LevelEndLine");
            Destroy(gameObject);
        }

        /// <summary>
        /// Puts each half at its screen border and sizes it from that border to 1.5 units short of
        /// the break. For example, LeftBorder -3 and point.x 1 give 2*(1+3-1.5)=5, and RightBorder
        /// 3 gives 2*(3-1-1.5)=1. The factor of 2 matches the doubled width in SetupLine.
        /// </summary>
        private void SpawnLines(Vector2 point)
        {
            Color lineColor = spriteRenderer.material.color;
            float spawnAreaLength = 1.5f; // point.x +- this dist
            leftLine.transform.position = new Vector3(ScreenManager.LeftBorder, point.y, 0f);
            var shrinkingLeft = leftLine.AddComponent<ShrinkingLine>();
            shrinkingLeft.SetupLine(lineColor, 2 * (point.x - ScreenManager.LeftBorder - spawnAreaLength), spriteRenderer.sprite);

            rightLine.transform.position = new Vector3(ScreenManager.RightBorder, point.y, 0f);
            var shrinkingRight = rightLine.AddComponent<ShrinkingLine>();
            shrinkingRight.SetupLine(lineColor, 2 * (ScreenManager.RightBorder - point.x - spawnAreaLength), spriteRenderer.sprite);

            // Only one half tilts: a break left of the starting screen center plays the right
            // half's -5 degree turn, and otherwise the left half turns 5 degrees.
            if (point.x < ScreenManager.ScreenStartCenter.x)
            {
                rightSequence.Play();
            }
            else
            {
                leftSequence.Play();
            }
        }

        /// <summary>
        /// Sprite and collider are both twice the border-to-border width, so borders -3 and 3 give
        /// 12. The collider is 0.4 tall against the 0.86 sprite, which makes the hit band narrower
        /// than the drawn line.
        /// </summary>
        public void SetupLine(float posY, MaterialManager materialManager, GameObject emitterOnDestroyPrefab,
            Sprite sprite, LineBreak lineBreakPrefab)
        {
            spriteRenderer.sprite = sprite;
            this.emitterOnDestroyPrefab = emitterOnDestroyPrefab;
            this.lineBreakPrefab = lineBreakPrefab;
            this.materialManager = materialManager;

            transform.position = new Vector3(0f, posY, 0f);

            spriteRenderer.size = new Vector2(2 * (ScreenManager.RightBorder - ScreenManager.LeftBorder), 0.86f);

            spriteRenderer.material = materialManager.GetNextMat();

            var col = gameObject.AddComponent<BoxCollider2D>();
            col.isTrigger = true;
            col.size = new Vector2(2 * (ScreenManager.RightBorder - ScreenManager.LeftBorder), .4f);

            leftLine = new GameObject("Shrinking Left Line");
            // The sequences target the half-line objects created here, which SpawnLines later
            // positions and plays.
            leftSequence = DOTween.Sequence();
            leftSequence.Append(leftLine.transform.DORotate(new Vector3(0, 0, 5), 0.5f));

            rightLine = new GameObject("Shrinking Right Line");
            rightSequence = DOTween.Sequence();
            rightSequence.Append(rightLine.transform.DORotate(new Vector3(0, 0, -5), 0.5f));
        }
    }
}
