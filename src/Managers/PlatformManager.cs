/*
 * Runs the platform-hopping loop. Platforms from the spawner wait in a FIFO queue, currentPlatform
 * is the one left behind, and each Wire is drawn from currentPlatform to the queue's head.
 * StartSequence draws the first wire and Link draws each later one. A wire's OnSuccess handlers
 * advance the queue through Dequeue, move the ring emitter and build the next wire, so the order
 * they are subscribed in matters. Outside the tutorial, Update scrolls this object upward and ends
 * the game once currentPlatform leaves the camera view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Miscellaneous;
using Assets.Scripts.PlayerScripts;
using Assets.Scripts.Spawners;
using Assets.Scripts.Tools;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
    public class PlatformManager : MonoBehaviour
    {
        /// <summary>
        /// The platform the wire starts from; only Dequeue replaces it, and every new wire is built
        /// from it.
        /// </summary>
        private Platform currentPlatform;
        [SerializeField] private PlatformSpawner spawner;
        /// <summary>
        /// Platforms still ahead, in spawn order; the head is the target of each wire, so Peek and
        /// Dequeue throw InvalidOperationException if the queue runs empty.
        /// </summary>
        private Queue<Platform> platforms = new Queue<Platform>();
        [SerializeField] private MaterialManager materialManager;
        [SerializeField] private Image backgroundPanel;
        [SerializeField] private LayerMask raycastLayer;
        [SerializeField] private RingSpawner ringSpawner;
        [SerializeField] private ComboSpawner comboSpawner;
        [SerializeField] private ParticleSystem dropEmitter;
        [SerializeField] private BrokenHeartSpawner brokenHeartSpawner;
        [SerializeField] private GameObject ringEmitterPrefab;
        [SerializeField] private Sprite tipSprite;
        private Wire currentWire;
        [SerializeField] private Player player;
        [SerializeField] private GameObject comboTextPrefab;
        /// <summary>
        /// The point where CheckWireIntersection's raycast last hit the target; the drop emitter
        /// and combo particles are placed here.
        /// </summary>
        private Vector2 connectionPoint;
        [SerializeField] private GameObject tutorialGameobject;
        private bool isTutorial;
        /// <summary>
        /// Tutorial successes left; the hand hides once this reaches 3 and the tutorial ends at 0.
        /// </summary>
        private int tutorialCount = 6;
        /// <summary>
        /// The player's scale saved before TogglePlayer shrinks it to zero, so showing the player
        /// can tween back to it.
        /// </summary>
        private Vector3 cachedScale;

        private void Start()
        {
            // GetInt returns 0 for a missing key, so the tutorial runs until SetTutorialHand
            // stores 1.
            isTutorial = PlayerPrefs.GetInt("TutorialPlayed") == 0;
            
            if (isTutorial)
            {
                tutorialGameobject.SetActive(true);
            }
            
            SetupStartingPlatform();
            SetBackground();
            UpdateEmitterColor();
            materialManager.OnMaterialChange += OnMaterialChanged;
        }

        private void Update()
        {
            Move();
        }

        public void StartSequence()
        {
            if (isTutorial)
            {
                SpawnTutorialRequest();
            }
            else
            {
                SpawnPlatformsRequest();
            }

            CreateWire();

            // CreateWire subscribed ResumePlaying; removing it from this first wire means its
            // OnBeakCreated leaves GameState.Mode as it is.
            currentWire.OnBeakCreated -= ResumePlaying;

            var firstInScreenPlatform = platforms.Peek();

            // Order matters: Dequeue makes the reached platform current, StopRingEmitter then
            // moves the ring to the new head, and CreateWire builds the next wire from both.
            currentWire.OnSuccess += Dequeue;
            currentWire.OnSuccess += StopRingEmitter;
            currentWire.OnSuccess += CreateWire;

            if (isTutorial)
            {
                currentWire.OnSuccess += SetTutorialHand;
            }
            
            // Only lets y rise. With y at 4 and the platform at 6, y becomes 6; with the platform
            // at 3, y stays 4.
            currentWire.OnSuccess += () => transform.position = new Vector3(0, Mathf.Max(firstInScreenPlatform.transform.position.y, transform.position.y), 0);
            currentWire.OnIntersected += CheckWireIntersection;

            // This first wire starts from the currentPlatform that SetupStartingPlatform placed
            // below the view, and runs up to the platform the player already stands on.
            currentWire.StartDrawingLine(new[] {currentPlatform.transform.position, firstInScreenPlatform.transform.position}, firstInScreenPlatform.Width);
        }

        private void SetBackground()
        {
            backgroundPanel.material = materialManager.backgroundMat;
        }

        private void Move()
        {
            if (isTutorial)
            {
                return;
            }
            
            // Scrolling and the off-screen check run only in these three modes, so other modes
            // such as Menu or LevelUp freeze the view.
            if (GameState.Mode == GameState.GameMode.Start || GameState.Mode == GameState.GameMode.Playing || GameState.Mode == GameState.GameMode.Drawing)
            {
                // The step is per frame at the target frame rate: with targetFrameRate 60 it is
                // verticalSpeed × 60 per second whatever the real frame time.
                transform.position = new Vector3(0, transform.position.y + DifficultyManager.instance.verticalSpeed * (Time.deltaTime * Application.targetFrameRate), 0);

                var planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);

                // The game ends as soon as the collider bounds of currentPlatform fall wholly
                // outside the camera frustum.
                if (!GeometryUtility.TestPlanesAABB(planes, currentPlatform.GetComponent<CircleCollider2D>().bounds))
                {
                    GameManager.instance.EndGame();
                }

                SpawnPlatformsRequest();
            }
        }

        /// <summary>
        /// OnLinkSuccess is subscribed before any chained Link, so by the time a chained Link runs,
        /// CreateWire has already replaced currentWire and the new handlers go on the new wire.
        /// </summary>
        public void Link()
        {
            player.CloseAnimation();
            GameState.Mode = GameState.GameMode.Drawing;

            var center = currentPlatform.transform.position;
            var nextCenter = platforms.Peek().transform.position;

            var points = new[] {center, nextCenter};

            currentWire.OnSuccess += OnLinkSuccess;
            currentWire.OnSuccess += () => transform.position = new Vector3(0, Mathf.Max(nextCenter.y, transform.position.y), 0);
            currentWire.OnFailure += player.TakeDamage;
            currentWire.OnFailure += () => Shake(0.1f, 0.2f);
            currentWire.OnFailure += () =>
            {
                brokenHeartSpawner.transform.position = nextCenter;
                brokenHeartSpawner.Spawn();
            };

            currentWire.OnIntersected += CheckWireIntersection;

            // If the second queued platform must link to the previous one, this success at once
            // starts another Link toward it and resets the combo.
            if (platforms.Count >= 2)
            {
                if (platforms.ElementAt(1).ShouldLinkToPrev)
                {
                    currentWire.OnSuccess += Link;
                    currentWire.OnSuccess += ComboManager.instance.ResetCombo;
                }

                // A chained target scores through AddScore; any other target scores through
                // IncreaseScore and can extend the combo.
                if (platforms.Peek().ShouldLinkToPrev)
                {
                    currentWire.OnSuccess += DifficultyManager.instance.AddScore;
                }
                else
                {
                    currentWire.OnSuccess += DifficultyManager.instance.IncreaseScore;
                    currentWire.OnSuccess += ComboManager.instance.CheckForCombo;
                }
            }

            currentWire.StartDrawingLine(points, platforms.Peek().Width);
        }

        /// <summary>
        /// TogglePlatform(true) must hit the platform being left before Dequeue swaps
        /// currentPlatform, and TogglePlatform(false) the one reached after it.
        /// </summary>
        private void OnLinkSuccess()
        {
            currentPlatform.TogglePlatform(true);
            Dequeue();
            currentPlatform.TogglePlatform(false);
            StopRingEmitter();
            CreateWire();
            player.MoveToPlatform(currentPlatform);
            dropEmitter.transform.position = connectionPoint;

            if (isTutorial)
            {
                SetTutorialHand();
                SpawnPlatformsRequest();
            }
            
            // Random.Range with ints excludes the upper bound, so 4, 5 or 6 drops are added.
            EmitParticles(4, 7);
        }

        /// <summary>
        /// Supplies the wire's OnIntersected check: it raycasts on raycastLayer only as far as the
        /// target's centre, stores the hit point, and lets the target decide whether that point
        /// counts. A miss returns false and leaves connectionPoint unchanged.
        /// </summary>
        private bool CheckWireIntersection()
        {
            var platform = platforms.Peek();
            var pos = currentPlatform.transform.position;
            var objPos = platform.transform.position;
            var dir = objPos - pos;

            var hit = Physics2D.Raycast(pos, dir, Vector2.Distance(pos, objPos), raycastLayer);
            if (hit.collider == null)
            {
                return false;
            }

            connectionPoint = hit.point;

            return platform.IsPointInIntersection(hit.point);
        }

        private void SetTutorialHand()
        {
            // Starting from 6, the third call brings the count to 3 and hides the hand, and the
            // sixth call ends the tutorial.
            tutorialCount--;
            
            var xPos = 0f; 
            var yPos = platforms.Peek().transform.position.y;
            tutorialGameobject.transform.position = new Vector3(xPos, yPos, 0);

            if (tutorialCount <= 3)
            {
                tutorialGameobject.SetActive(false);
            }

            if (tutorialCount == 0)
            {
                // Clearing isTutorial lets Move start scrolling and stops OnLinkSuccess from
                // calling this again.
                isTutorial = false;
                PlayerPrefs.SetInt("TutorialPlayed", 1);
                Analytics.instance.TutorialPass();
            }
        }

        private void OnMaterialChanged()
        {
            currentPlatform.GetComponent<SpriteRenderer>().sharedMaterial = materialManager.playerMat;
        }

        private void SpawnPlatformsRequest()
        {
            var newPlatforms = spawner.SpawnPlatforms();
            foreach (var platform in newPlatforms)
            {
                Enqueue(platform);
            }
        }

        private void SpawnTutorialRequest()
        {
            // The tutorial starts with 2 tutorial platforms; after that, OnLinkSuccess requests
            // more after each tutorial link.
            var newPlatforms = spawner.SpawnTutorialPlatforms(2);
            foreach (var platform in newPlatforms)
            {
                Enqueue(platform);
            }
        }

        public void TogglePlayer(bool show)
        {
            // Returns early on an empty queue, where Peek in the show branch would throw.
            if (platforms.Count == 0)
            {
                return;
            }
            
            if (show)
            {
                player.transform.DOScale(cachedScale, 0.3f);
                ringSpawner.transform.position = platforms.Peek().transform.position;
                ringSpawner.gameObject.SetActive(true);
            }
            else
            {
                // The scale is cached before the shrink tween starts, so the show branch can
                // restore it.
                cachedScale = player.transform.localScale;
                player.transform.DOScale(0, 0.5f);
                ringSpawner.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A platform is enqueued and dequeued at once so that Dequeue's clearing and material
        /// setup turn it into currentPlatform. A second platform then becomes the queue head that
        /// the player stands on.
        /// </summary>
        private void SetupStartingPlatform()
        {
            Enqueue(spawner.SpawnPlatform());
            Dequeue();

            var x = (ScreenManager.RightBorder + ScreenManager.LeftBorder) / 2;
            // ScreenToWorldPoint(Vector3.zero) gives the bottom edge of the view. With the bottom
            // at -5 and a collider radius of 0.5, currentPlatform goes to y -6.5.
            var y = Camera.main.ScreenToWorldPoint(Vector3.zero).y - 3 * currentPlatform.GetComponent<CircleCollider2D>().bounds.extents.x;
            var z = currentPlatform.transform.position.z;
            currentPlatform.transform.position = new Vector3(x, y, z);

            Enqueue(spawner.SpawnPlatform());
            
            var platform = platforms.Peek();
            
            platform.ClearPlatform();
            platform.tag = "Platform";
            platform.gameObject.layer = LayerMask.NameToLayer("Platform");
            platform.GetComponent<SpriteRenderer>().material = materialManager.playerMat;
            platform.transform.position = ScreenManager.ScreenStartCenter - new Vector3(0, platform.Width * 0.66f, 0);
            player.MoveToPlatform(platform);
            cachedScale = player.transform.localScale;
            platform.TogglePlatform(false);
            SpawnEmitter(platform.transform.position);
            
            SetupEmitter();
        }
        
        private void SpawnEmitter(Vector3 position)
        {
            ringSpawner.transform.position = position;
        }

        private void SetupEmitter()
        {
            ringSpawner.transform.position = platforms.Peek().transform.position;
            ringSpawner.gameObject.SetActive(true);
        }

        private void UpdateEmitterColor()
        {
            dropEmitter.GetComponent<ParticleSystemRenderer>().sharedMaterial = materialManager.dropEmitterMat;
        }

        private void StopRingEmitter()
        {
            ringSpawner.gameObject.SetActive(false);
            // SetupEmitter moves the ring spawner to the new queue head and reactivates it there.
            SetupEmitter();
        }
        
        private IEnumerator ScaleDownEmitter(ParticleSystem ringEmitter)
        {
            ringEmitter.Clear();
            SetupEmitter();
            
            yield return null;
        }

        /// <summary>
        /// Slows the new particles by size. The factor runs from 1 at startSize 0 to 0.1 at 0.5 and
        /// beyond, since Lerp clamps; a size of 0.25 gives 0.55.
        /// </summary>
        private void EmitParticles(int from, int to)
        {
            var currentCount = dropEmitter.particleCount;
            
            var add = Random.Range(from, to);
            // Sized for the old particles plus the new ones; entries from currentCount on are
            // treated as the newly emitted particles.
            var array = new ParticleSystem.Particle[currentCount + add];
            dropEmitter.Emit(add);
            dropEmitter.GetParticles(array);
            
            for (var i = currentCount; i < currentCount + add; i++)
            {
                array[i].velocity *= Mathf.Lerp(1, 0.1f, array[i].startSize / 0.5f);
            }
            
            dropEmitter.SetParticles(array, array.Length);
        }

        /// <summary>
        /// Each wire is a fresh GameObject linking currentPlatform to the queue head, so Dequeue
        /// must run first and the queue must not be empty.
        /// </summary>
        private void CreateWire()
        {
            var wire = new GameObject("Wire");
            wire.transform.position = currentPlatform.transform.position;
            currentWire = wire.AddComponent<Wire>();

            currentWire.OnBeakCreated += ResumePlaying;
            currentWire.SetupWire(materialManager, currentPlatform, platforms.Peek(), tipSprite);
        }

        private void Enqueue(Platform platform)
        {
            platforms.Enqueue(platform);
        }

        private void Dequeue()
        {
            var platform = platforms.Dequeue();
            platform.ClearPlatform();

            currentPlatform = platform;

            currentPlatform.GetComponent<SpriteRenderer>().material = materialManager.playerMat;

            // A combo multiplier above 1 at the moment of arrival spawns the combo text on the new
            // current platform.
            var combo = ComboManager.instance.ComboMultiplier;

            if (combo > 1)
            {
                SpawnComboText(combo);
            }
        }
        
        private void SpawnComboText(int comboMultiplier)
        {
            // Mathf.Sign gives 1 for x of 0 or more. The text shifts half a width toward the
            // centre, so x 2 with width 1 puts it at 1.5.
            var direction = Mathf.Sign(currentPlatform.transform.position.x);
            comboSpawner.transform.position = currentPlatform.transform.position;
            comboSpawner.SpawnRing();
            dropEmitter.transform.position = connectionPoint;
            EmitParticles(4, 7);
            
            var comboText = Instantiate(comboTextPrefab);
            comboText.transform.position = currentPlatform.transform.position - new Vector3(currentPlatform.Width / 2, 0, 0) * direction;
            comboText.GetComponent<TextMeshAnimator>().SetupDirection(direction);
            
            var renderers = comboText.GetComponentsInChildren<ParticleSystemRenderer>();
            foreach (var partRenderer in renderers)
            {
                partRenderer.sharedMaterial = materialManager.dropEmitterMat;
            }

            var textMesh = comboText.GetComponent<TextMesh>();
            textMesh.text = comboMultiplier + "x";

            var renderer = comboText.GetComponent<MeshRenderer>();
            renderer.sortingLayerName = "Combo";
            renderer.sortingOrder = 1;
        }

        /// <summary>
        /// Called when a wire's OnBeakCreated fires: Menu moves to Start, LevelUp is left alone,
        /// and any other mode becomes Playing.
        /// </summary>
        private void ResumePlaying()
        {
            if (GameState.Mode == GameState.GameMode.Menu)
            {
                GameState.Mode = GameState.GameMode.Start;
            }
            else if (GameState.Mode == GameState.GameMode.LevelUp)
            {
                return;
            }
            else
                GameState.Mode = GameState.GameMode.Playing;
        }

        public void Shake(float time, float strength = 1f) =>
            StartCoroutine(ShakeCoroutine(time, strength));

        /// <summary>
        /// Uses unscaled time, so the shake still runs while Time.timeScale is 0. x swings by up to
        /// 2 × strength, so the failure shake of 0.2 reaches ±0.4, and x returns to 0 afterward.
        /// </summary>
        private IEnumerator ShakeCoroutine(float time, float strength)
        {
            for (float t = 0; t < time; t += Time.unscaledDeltaTime)
            {
                transform.position = new Vector3(strength * 2 * Mathf.Sin(30 * t), transform.position.y, transform.position.z);
                yield return null;
            }

            transform.position = new Vector3(0, transform.position.y, transform.position.z);
        }
    }
}
