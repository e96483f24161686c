/*
 * Drives the UI of one scene: title, menu, skins screen, in-game HUD, level-up and end screens,
 * plus the settings, social, no-ads and rate-us panels. Most show and hide steps share one
 * pattern: turn raycast targets on or off, play each AnimationBase forward or backward, wait about
 * 0.5 s, then switch the canvas off. DifficultyManager, ProgressManager and SkinManager supply the
 * numbers and state the screens display. Skin-unlock sequences are queued and played one at a time
 * from Update. Static fields survive a scene reload, so the next scene can reopen the skins screen
 * or the unlock popup.
 */
using Assets.Scripts.DoTweenAnimations;
using Assets.Scripts.ScriptableObjects;
using Assets.Scripts.UI;
using DG.Tweening;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Assets.Scripts.PlayerScripts;
using TMPro;

namespace Assets.Scripts.Managers
{
    /// <summary>
    /// Exactly one instance is expected per scene, because Awake stores it in the static field read
    /// by the scene-reload handlers.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; only the static sceneLoaded handler reads it, to reach the UIManager of
        /// the newly loaded scene.
        /// </summary>
        static UIManager instance = null;

        [SerializeField] private List<GameObject> skinsPopupElements;
        [SerializeField] private List<GameObject> menuElements;
        [SerializeField] private List<GameObject> titleElements;
        [SerializeField] private List<GameObject> inPlayElements;
        [SerializeField] private Transform skinsGrid;

        [Header("Popup")]
        [SerializeField] private Text popupDescription;
        [SerializeField] private Text popupProgress;
        [SerializeField] private Slider popupProgressSlider;
        [SerializeField] private Image popupPanel;
        [SerializeField] private Image popupSubPanel;
        [SerializeField] private Text popupVideosLeftToUnlock;
        [SerializeField] private Button popupVideosButton;
        /// <summary>
        /// True while the skin challenge popup is shown; Escape and Back close that popup before
        /// anything else.
        /// </summary>
        private bool isPopupOpen;

        [Header("Player")]
        [SerializeField] private Player player;
        [SerializeField] private Transform livesGrid;
        [SerializeField] private Heart heartPrefab;
        [SerializeField] private ParticleSystem lostHeartParticleSystem;
        [SerializeField] private Text levelCurrentText;
        [SerializeField] private Text levelNextText;
        [SerializeField] private Text scoreText;
        [SerializeField] private Text scoreInGameText;
        [SerializeField] private CanvasGroup inGameScoreCanvasGroup;
        [SerializeField] private Text scoreInGameShadowText;
        [SerializeField] private Text scoreEndGameText;
        [SerializeField] private Slider levelSlider;
        [SerializeField] private Slider maxProgressSlider;
        /// <summary>
        /// Reusable level-slider tween made in Start with auto-kill off, so UpdateLevelSlider can
        /// retarget and replay it instead of creating a new tween each time.
        /// </summary>
        Tweener tweener;

        [Header("End")]
        [SerializeField] private CanvasGroup endCanvasGroup;
        [SerializeField] private GameObject panelEnd;
        [SerializeField] private GameObject endNewBestScoreVisual;
        [SerializeField] private GameObject endBestScoreVisual;
        [SerializeField] private Text lastBestScore;
        [SerializeField] private Slider levelEndSlider;
        [SerializeField] private Text levelEndCurrentText;
        [SerializeField] private Text levelEndNextText;
        [SerializeField] private Text levelEndPercentText;
        [SerializeField] private SkeletonGraphic unlockedSkin;
        [SerializeField] private Text unlockedSkinDescription;
        [SerializeField] private GameObject endPopupPanel;
        /// <summary>
        /// Set by SetupEndPopup. Being an instance field, it starts false again after a scene
        /// reload. InitiateEndSequence and EscapeButtonPressed use it to decide whether the end
        /// popup is involved.
        /// </summary>
        private bool DidUnlockNewSkin;

        [Header("Level Up Popup")]
        [SerializeField]
        private TextMeshProUGUI passedLevelText;
        [SerializeField]
        private GameObject backgroundGameobject;
        [SerializeField]
        private Text passedLevelScoreText;

        [Space]
        [SerializeField] private GameObject resetPopup;
        [SerializeField] private GameObject inGamePopup;
        [SerializeField] private SkeletonGraphic inGamePopupSkin;
        [SerializeField] private SkeletonGraphic inGamePopupSkinShadow;
        [SerializeField] private PlatformManager platformManager;
        [SerializeField] private GameObject panelPlay;
        [SerializeField] private Button backButton;
        [SerializeField] private Button resetButton;
        [SerializeField] private Button audioButton;
        [SerializeField] private Button vibrationButton;
        [SerializeField] private Button rateUsButton;
        [SerializeField] private Button leaderboardButton;
        [SerializeField] private Button newBestLeaderboardButton;
        [SerializeField] private Image lockImage;
        [SerializeField] private Sprite lockSprite;
        [SerializeField] private Sprite resetSprite;

        /// <summary>
        /// Unlock sequences waiting to be played; Update starts the next one only after the current
        /// one completes.
        /// </summary>
        private Queue<Sequence> animationQueue = new Queue<Sequence>();
        /// <summary>
        /// The unlock sequence now playing, or null when none is; its completion callback sets it
        /// back to null.
        /// </summary>
        Sequence unlockSequence;
        /// <summary>
        /// Home position of the in-game unlock popup, captured in Start; each unlock sequence
        /// slides the popup back here.
        /// </summary>
        Vector2 cachedPosition;

        [SerializeField] private GameObject canvasMenu;
        [SerializeField] private GameObject canvasSkins;
        [SerializeField] private GameObject canvasInGame;
        [SerializeField] private GameObject canvasEndGame;
        [SerializeField] private GameObject canvasTitle;
        [SerializeField] private GameObject canvasLevelUp;
        [Header("Spine Animations")]
        [SerializeField] private SkeletonGraphic titleAnimation;
        [SerializeField] private SkeletonGraphic bestScoreAnimation;
        [SerializeField] private SkeletonGraphic newBestScoreAnimation;

        [Header("Settings")]
        [SerializeField] private GameObject settingsPanel;
        [SerializeField] private CanvasGroup startPanelCanvasGroup;
        [SerializeField] private RectTransform[] settingsSubButtonRects;
        [SerializeField] private RectTransform settingsButtonRect;

        [Header("Social")]
        [SerializeField] private GameObject socialPanel;
        [SerializeField] private RectTransform[] socialSubButtonRects;
        [SerializeField] private RectTransform socialButtonRect;

        [Header("No Ads")]
        [SerializeField] private CanvasGroup noAdsCanvasGroup;
        [SerializeField] private SpawnAnimation noAdsPanelAnimation;
        [Header("Rate Us")]
        [SerializeField] private CanvasGroup rateUsCanvasGroup;
        [SerializeField] private Image rateUsBackgroundImage;
        [SerializeField] private GameObject[] rateUsHeartGameobjects;

        /// <summary>
        /// Filled by GenerateLives in left-to-right order; LoseLife takes damage from the end of
        /// the list backwards.
        /// </summary>
        [SerializeField] private List<Heart> hearts = new List<Heart>();

        SkinManager skinManager = null;
        AdsManager adsManager;

        /// <summary>
        /// Static, so it keeps its value across a scene reload; Start reads it to choose between
        /// opening on the menu or on the skins screen.
        /// </summary>
        private static bool skinsAreOpen = false;
        /// <summary>
        /// Static copies of the last unlocked skin, kept so the unlock popup can be rebuilt after
        /// RestartWithEndPopup reloads the scene.
        /// </summary>
        private static SkeletonDataAsset lastUnlockedSkinAsset = null;
        private static string lastUnlockedSkinDescription = null;

        /// <summary>
        /// Star count picked in the rate-us panel; RateUsSuccess reads it and RateUsHide resets it
        /// to 0.
        /// </summary>
        private int starsSelected;

        private void Awake()
        {
            // SkinManager and AdsManager are looked up once here and reused by the skins screen
            // and the challenge popup.
            instance = this;
            skinManager = FindObjectOfType<SkinManager>();
            adsManager = FindObjectOfType<AdsManager>();
        }

        // Use this for initialization
        private void Start()
        {
            // Unity raises sceneLoaded after Awake but before Start, so OnSceneReloadWithPopup has
            // already read this value by the time it is cleared here.
            lastUnlockedSkinAsset = null;
            // On a normal load, the menu and title animate in. After RestartWithOpenSkins,
            // skinsAreOpen is already true, so the scene opens straight onto the skins screen.
            if (!skinsAreOpen)
            {
                StartCoroutine(ToggleMenuUI(true));
                StartCoroutine(ToggleSkinsUI(false));

                foreach (var element in titleElements)
                {
                    var animation = element.GetComponent<MoveInFromOutside>();
                    if (animation)
                    {
                        animation.Animate();
                    }

                    var fadeAnimation = element.GetComponent<FadeInImageAnimation>();
                    if (fadeAnimation)
                    {
                        fadeAnimation.Animate();
                    }

                    var expandAnimation = element.GetComponent<ExpandHeightAnimation>();
                    if (expandAnimation)
                    {
                        expandAnimation.Animate();
                    }
                }

                // The one-shot "start" clip hands over to a looping "idle" clip in
                // OnMenuTitleAnimationComplete, which unsubscribes itself after the first
                // completion.
                titleAnimation.AnimationState.SetAnimation(0, "start", false);
                titleAnimation.AnimationState.Complete += OnMenuTitleAnimationComplete;
            }
            else
            {
                // The player is hidden while skins are shown; ToggleMenuUI(true) shows it again.
                platformManager.TogglePlayer(false);

                StartCoroutine(ToggleSkinsUI(true));

                foreach (var element in titleElements)
                {
                    var animations = element.GetComponentsInChildren<AnimationBase>();
                    foreach (var animation in animations)
                    {
                        animation.Animate();
                    }
                }

                // These are the same 0.6 scale and (0.3, 0.86) anchors that ToggleSkinsUI(true)
                // uses, so the title sits in the skins-screen corner from the first frame.
                titleAnimation.GetComponent<RectTransform>().DOScale(new Vector3(0.6f, 0.6f, 1f), 0.5f);
                titleAnimation.GetComponent<RectTransform>().DOAnchorMin(new Vector2(0.3f, 0.86f), 0.5f);
                titleAnimation.GetComponent<RectTransform>().DOAnchorMax(new Vector2(0.3f, 0.86f), 0.5f);

                titleAnimation.AnimationState.SetAnimation(0, "start", false);

                titleAnimation.AnimationState.Complete += OnShowSkinsTitleAnimationComplete;
            }

            ToggleResetButton();

            scoreText.text = ProgressManager.ProgressData.MaxScore.ToString();

            // Tweens the level slider from its current value to LevelProgress over 0.3 s. It is
            // created before defaultAutoPlay is changed below, so it still plays on its own.
            tweener = DOTween.To(() => levelSlider.value, x => levelSlider.value = x, DifficultyManager.instance.LevelProgress, 0.3f).SetAutoKill(false);

            // Stored before any unlock sequence moves the popup, so it holds the popup's resting
            // position.
            cachedPosition = inGamePopup.GetComponent<RectTransform>().anchoredPosition;

            // From here on only plain tweeners autoplay. Sequences built later by
            // PlayUnlockAnimation stay paused until Update calls Play on them.
            DOTween.defaultAutoPlay = AutoPlay.AutoPlayTweeners;

            SfxManager sfx = FindObjectOfType<SfxManager>();
            audioButton.onClick.AddListener(() =>
            {
                sfx.ToggleAudio();
            });
            vibrationButton.onClick.AddListener(() =>
            {
                sfx.ToggleVibration();
            });

            Button settingsButton = settingsButtonRect.GetComponent<Button>();
            settingsButton.onClick.AddListener(() =>
            {
                ToggleSettingsPanel(true);
            });
            Button settingsBackButton = settingsPanel.GetComponent<Button>();
            settingsBackButton.onClick.AddListener(() =>
            {
                ToggleSettingsPanel(false);
            });

            Button socialButton = socialButtonRect.GetComponent<Button>();
            socialButton.onClick.AddListener(() =>
            {
                ToggleSocialPanel(true);
            });
            Button socialBackButton = socialPanel.GetComponent<Button>();
            socialBackButton.onClick.AddListener(() =>
            {
                ToggleSocialPanel(false);
            });

            leaderboardButton.onClick.AddListener(() =>
            {
                SocialManager.instance.ShowLeaderboardUI();
            });

            newBestLeaderboardButton.onClick.AddListener(() =>
            {
                SocialManager.instance.ShowLeaderboardUI();
            });

            rateUsButton.onClick.AddListener(() =>
            {
                RateUsShow();
            });

            // Reads the device model; no branch of its switch changes anything.
            ChangeUIElementsForIphoneX();
        }

        private void OnMenuTitleAnimationComplete(TrackEntry trackEntry)
        {
            // Loops "idle" at normal speed after the title's one-shot clip. Resetting timeScale
            // undoes the 2x speed that ToggleSkinsUI sets.
            titleAnimation.AnimationState.SetAnimation(0, "idle", true);
            titleAnimation.timeScale = 1f;

            titleAnimation.AnimationState.Complete -= OnMenuTitleAnimationComplete;
        }

        private void OnShowSkinsTitleAnimationComplete(TrackEntry trackEntry)
        {
            titleAnimation.AnimationState.SetAnimation(0, "idle", true);
            titleAnimation.timeScale = 1f;

            titleAnimation.AnimationState.Complete -= OnShowSkinsTitleAnimationComplete;
        }

        private void OnBestScoreStartAnimationComplete(TrackEntry trackEntry)
        {
            // The leaderboard button fades in only once the best-score intro clip finishes, so it
            // appears with the badge rather than before it.
            bestScoreAnimation.AnimationState.SetAnimation(0, "Idle", true);
            bestScoreAnimation.AnimationState.Complete -= OnBestScoreStartAnimationComplete;

            leaderboardButton.GetComponent<CanvasGroup>().DOFade(1f, 0.2f);
        }

        private void OnNewBestScoreStartAnimationComplete(TrackEntry trackEntry)
        {
            newBestScoreAnimation.AnimationState.SetAnimation(0, "New Best Idle", true);
            newBestScoreAnimation.AnimationState.Complete -= OnNewBestScoreStartAnimationComplete;

            newBestLeaderboardButton.GetComponent<CanvasGroup>().DOFade(1f, 0.2f);
        }

        // Update is called once per frame
        private void Update()
        {
            // Plays queued unlock sequences one after another. A new one is taken only when none
            // is playing, so two unlocks in quick succession show in turn rather than overlapping.
            if (unlockSequence == null && animationQueue.Count > 0)
            {
                unlockSequence = animationQueue.Dequeue();
                unlockSequence.Play();
                // Clearing the field on completion is what lets the next frame dequeue the
                // following sequence.
                unlockSequence.onComplete += () =>
                {
                    unlockSequence = null;
                };
            }
        }

        private void OnDisable()
        {
            tweener.Kill();
            unlockSequence.Kill();
        }

        /// <summary>
        /// Handles the hardware back key by closing the topmost open layer, in this priority:
        /// settings, social, challenge popup, skins, end popup (only when a skin was unlocked),
        /// level-up, rate-us. The exit dialog shows only when none of these is open.
        /// </summary>
        public void EscapeButtonPressed()
        {
            if (settingsPanel.activeSelf)
            {
                ToggleSettingsPanel(false);
            }
            else if (socialPanel.activeSelf)
            {
                ToggleSocialPanel(false);
            }
            else if (isPopupOpen)
            {
                TurnOffChallengePanel();
            }
            else if (canvasSkins.activeSelf)
            {
                ToggleSkins(false);
            }
            else if (panelEnd.activeSelf && DidUnlockNewSkin)
            {
                ToggleEndPopup(false);
            }
            else if (canvasLevelUp.activeSelf)
            {
                ResumeFromLevelUp();
            }
            else if (rateUsCanvasGroup.gameObject.activeSelf)
            {
                RateUsCancel();
            }
            else 
            {
                ReferenceManager.instance.ExitDialog.Show();
            }
        }

        public void ExitGame()
        {
            Application.Quit();
        }

        /// <summary>
        /// Labels the reset button with the current level. When a reset is not yet allowed, the
        /// label also shows the level that unlocks it, with a lock icon. For example, current level
        /// 3 and GetLevelForNextReset returning 5 gives "Lvl. 3/5".
        /// </summary>
        private void ToggleResetButton()
        {
            string resetText;
            bool available = DifficultyManager.instance.CheckForResetAvailability();

            resetButton.interactable = available;

            if (available)
            {
                resetText = "Lvl. " + DifficultyManager.instance.CurrentLevel; 
                lockImage.sprite = resetSprite;
            }
            else
            {
                resetText = "Lvl. " + DifficultyManager.instance.CurrentLevel + "/" + DifficultyManager.instance.GetLevelForNextReset();
                lockImage.sprite = lockSprite;
            }

            TextMeshProUGUI text = resetButton.GetComponentInChildren<TextMeshProUGUI>();
            text.text = resetText;
        }

        /// <summary>
        /// The canvas is switched on before the show animations start and switched off only after
        /// the 0.5 s hide animations, so both directions stay visible while animating.
        /// </summary>
        public IEnumerator ToggleInGameUI(bool show)
        {
            if (show)
            {
                canvasInGame.SetActive(show);
            }

            foreach (var element in inPlayElements)
            {
                var elementGraphics = element.GetComponentsInChildren<Graphic>();
                foreach (var graphic in elementGraphics)
                {
                    // Hidden HUD elements stop catching touches as soon as the hide starts, not
                    // only after the canvas is disabled.
                    graphic.raycastTarget = show;
                }

                var animations = element.GetComponentsInChildren<AnimationBase>();
                foreach (var animation in animations)
                {
                    if (show)
                    {
                        animation.Animate();
                    }
                    else
                    {
                        animation.AnimateBackwards();
                    }
                }
            }

            inGameScoreCanvasGroup.DOFade(show ? 1f : 0f, 0.5f);

            yield return new WaitForSeconds(0.5f);

            if (!show)
            {
                canvasInGame.SetActive(show);
            }
        }

        /// <summary>
        /// Runs the two coroutines one after another. Unity runs each IEnumerator yielded from the
        /// outer enumerator to its end before taking the next. Opening hides the menu first and
        /// then shows skins; closing reverses that order.
        /// </summary>
        public void ToggleSkins(bool show)
        {
            if (show)
            {
                platformManager.TogglePlayer(false);

                StartCoroutine(new IEnumerator[]
                {
                    ToggleMenuUI(!show),
                    ToggleSkinsUI(show)
                }.GetEnumerator()
               );
            }
            else
            {
                StartCoroutine(new IEnumerator[]
                {
                    ToggleSkinsUI(show),
                    ToggleMenuUI(!show)
                }.GetEnumerator());
            }
        }

        /// <summary>
        /// Moves the title to the top-left at 0.6 scale for skins, or back to the centre at full
        /// scale, plays a 2x-speed "Left" or "Right" clip, and animates the back button, title
        /// elements and every skin cell.
        /// </summary>
        public IEnumerator ToggleSkinsUI(bool show)
        {
            if (show)
            {
                canvasSkins.SetActive(show);
            }

            // Written at the start, so a scene reload during the transition already sees the new
            // state.
            skinsAreOpen = show;

            titleAnimation.GetComponent<RectTransform>().DOScale(show ? new Vector3(0.6f, 0.6f, 1f) : Vector3.one, 0.5f).SetDelay(0.1f);
            titleAnimation.GetComponent<RectTransform>().DOAnchorMin(show ? new Vector2(0.3f, 0.86f) : new Vector2(0.5f, 0.835f), 0.5f).SetDelay(0.1f);
            titleAnimation.GetComponent<RectTransform>().DOAnchorMax(show ? new Vector2(0.3f, 0.86f) : new Vector2(0.5f, 0.835f), 0.5f).SetDelay(0.1f);

            titleAnimation.AnimationState.SetAnimation(0, show ? "Left" : "Right", false);
            titleAnimation.timeScale = 2f;

            // OnShowSkinsTitleAnimationComplete switches back to the looping idle clip at normal
            // speed once the "Left" or "Right" clip finishes.
            titleAnimation.AnimationState.Complete += OnShowSkinsTitleAnimationComplete;

			AnimationBase buttonAnimation = backButton.GetComponent<AnimationBase>();
			if(show)
				buttonAnimation.Animate();
			else
				buttonAnimation.AnimateBackwards();

            foreach (var element in titleElements)
            {
                var elementGraphics = element.GetComponentsInChildren<Graphic>();
                foreach (var graphic in elementGraphics)
                {
                    graphic.raycastTarget = show;
                }

                // Only MoveTopLeftCornerAnimation components on title elements react here; other
                // title animations are left alone.
                var animations = element.GetComponentsInChildren<MoveTopLeftCornerAnimation>();
                foreach (var animation in animations)
                {
                    if (show)
                    {
                        animation.Animate();
                    }
                    else
                    {
                        animation.AnimateBackwards();
                    }
                }
            }

            foreach (RectTransform skin in skinsGrid)
            {
                var animations = skin.GetComponentsInChildren<AnimationBase>();
                foreach (var animation in animations)
                {
                    if (show)
                    {
                        animation.Animate();
                    }
                    else
                    {
                        animation.AnimateBackwards();
                    }
                }
            }

            skinManager.ToggleSelection(show);

            yield return new WaitForSeconds(0.5f);

            // Re-enables the back button that BackButtonPressed disables, but only after the 0.5 s
            // transition, which blocks repeated taps while it runs.
            backButton.interactable = true;

            if (!show)
            {
                canvasSkins.SetActive(show);
            }
        }

        /// <summary>
        /// Shows or hides the main menu. The play button is disabled as soon as hiding starts and
        /// re-enabled only after the 0.5 s show animation, so a tap cannot start the game
        /// mid-transition.
        /// </summary>
        IEnumerator ToggleMenuUI(bool show)
        {
            if (show)
            {
                platformManager.TogglePlayer(show);
                canvasMenu.SetActive(show);

                // The one-shot "Start" best-score clip is followed by the looping "Idle" clip and
                // the leaderboard button fade-in, both in OnBestScoreStartAnimationComplete.
                bestScoreAnimation.AnimationState.SetAnimation(0, "Start", false);
                bestScoreAnimation.AnimationState.Complete += OnBestScoreStartAnimationComplete;
            }

            if (!show)
            {
                panelPlay.GetComponent<Button>().interactable = false;
            }


            foreach (var element in menuElements)
            {
                var elementGraphics = element.GetComponentsInChildren<Graphic>();
                foreach (var graphic in elementGraphics)
                {
                    graphic.raycastTarget = show;
                }

                var animations = element.GetComponentsInChildren<AnimationBase>();
                foreach (var animation in animations)
                {
                    if (show)
                    {
                        animation.Animate();
                    }
                    else
                    {
                        animation.AnimateBackwards();
                    }
                }
            }

            if (!show)
            {
                bestScoreAnimation.AnimationState.SetAnimation(0, "end", false);
                leaderboardButton.GetComponent<CanvasGroup>().DOFade(0f, 0.2f);
            }

            yield return new WaitForSeconds(0.5f);

            if (show)
            {
                panelPlay.GetComponent<Button>().interactable = true;

                // The rate-us prompt can appear only once the menu has finished showing;
                // CheckShowRateUs decides whether it actually does.
                CheckShowRateUs();
            }

            if (!show)
            {
                canvasMenu.SetActive(show);
            }
        }

        /// <summary>
        /// Moves from the menu or end screen into play. The end screen fades out over 1 s and
        /// disables itself; skins close at once; title elements animate out. Only after the menu
        /// finishes hiding does it disable the title canvas, show the player and bring in the HUD.
        /// </summary>
        public IEnumerator TurnOffUIGameStart()
        {
            endCanvasGroup.DOFade(0f, 1f).OnComplete(() =>
            {
                canvasEndGame.SetActive(false);
            });

            canvasSkins.SetActive(false);

            foreach (var element in titleElements)
            {
                var elementGraphics = element.GetComponentsInChildren<Graphic>();
                foreach (var graphic in elementGraphics)
                {
                    graphic.raycastTarget = false;
                }

                var animations = element.GetComponentsInChildren<AnimationBase>();
                foreach (var animation in animations)
                {
                    animation.AnimateBackwards();
                }
            }

            titleAnimation.AnimationState.SetAnimation(0, "end", false);

            // Waits for the full 0.5 s menu hide before touching the title canvas and the player.
            yield return StartCoroutine(ToggleMenuUI(false));

            canvasTitle.SetActive(false);

            platformManager.TogglePlayer(true);

            StartCoroutine(ToggleInGameUI(true));
        }

        /// <summary>
        /// Fills the challenge popup for one skin and animates it in. Progress shows as text and as
        /// a slider fraction; the float cast keeps, for example, 3 of 4 at 0.75 instead of integer
        /// division giving 0.
        /// </summary>
        public void TurnOnChallengePanel(SkinScriptableObject skinAsset)
        {
            popupDescription.text = skinAsset.challenge.description;

            var progress = skinAsset.GetChallengeCurrentProgress();
            var count = skinAsset.challenge.count;
            popupProgress.text = progress + "/" + count;
            popupProgressSlider.value = ((float)progress) / count;

            // Remaining videos = required count minus the count already watched for this skin id,
            // for example 5 required and 2 watched shows 3.
            popupVideosLeftToUnlock.text = (skinAsset.requiredRewardedVideoCount - ProgressManager.ProgressData.skinVideosWatched[skinAsset.id]).ToString();

            // The handler captures this skinAsset, so earlier listeners are removed to keep one
            // tap from starting ads for skins opened before.
            popupVideosButton.onClick.RemoveAllListeners();
            popupVideosButton.onClick.AddListener(() =>
            {
                adsManager.ShowRewardedVideoAd(skinAsset, () =>
                {
                    // Runs after the rewarded ad finishes and re-reads the watched count, so the
                    // remaining number updates while the popup stays open.
                    popupVideosLeftToUnlock.text = (skinAsset.requiredRewardedVideoCount - ProgressManager.ProgressData.skinVideosWatched[skinAsset.id]).ToString();
                });
            });


            popupPanel.raycastTarget = true;
            popupSubPanel.raycastTarget = true;

            foreach (var element in skinsPopupElements)
            {
                var elementGraphics = element.GetComponentsInChildren<Graphic>();
                foreach (var graphic in elementGraphics)
                {
                    graphic.raycastTarget = true;
                }

                var animations = element.GetComponentsInChildren<AnimationBase>();
                foreach (var animation in animations)
                {
                    animation.Animate();
                }
            }

            isPopupOpen = true;
        }

        /// <summary>
        /// Mirrors TurnOnChallengePanel: raycasts go off at once so the fading popup no longer
        /// blocks taps, then its elements animate back out.
        /// </summary>
        public void TurnOffChallengePanel()
        {
            popupPanel.raycastTarget = false;
            popupSubPanel.raycastTarget = false;

            foreach (var element in skinsPopupElements)
            {
                var elementGraphics = element.GetComponentsInChildren<Graphic>();
                foreach (var graphic in elementGraphics)
                {
                    graphic.raycastTarget = false;
                }

                var animations = element.GetComponentsInChildren<AnimationBase>();
                foreach (var animation in animations)
                {
                    animation.AnimateBackwards();
                }
            }

            isPopupOpen = false;
        }

        /// <summary>
        /// The on-screen back button closes the challenge popup first if it is open; otherwise it
        /// leaves the skins screen.
        /// </summary>
        public void BackButtonPressed()
        {
            if (isPopupOpen)
            {
                TurnOffChallengePanel();
            }
            else
            {
                // Disabled until ToggleSkinsUI re-enables it after its 0.5 s wait, which stops
                // double taps from queuing extra transitions.
                backButton.interactable = false;
                ToggleSkins(false);
            }
        }

        public void UpdateScoreText()
        {
            scoreInGameText.text = DifficultyManager.instance.CurrentScore.ToString();
            scoreInGameShadowText.text = DifficultyManager.instance.CurrentScore.ToString();

            UpdateLevelSlider();
        }

        /// <summary>
        /// Retargets the shared tweener: it starts from wherever the slider is now, even mid-tween,
        /// and heads to the latest LevelProgress. The null check covers calls made before Start has
        /// created the tweener.
        /// </summary>
        void UpdateLevelSlider()
        {
            if (tweener == null)
            {
                return;
            }

            tweener.ChangeStartValue(levelSlider.value);
            tweener.ChangeEndValue(DifficultyManager.instance.LevelProgress);
            tweener.Play();
        }

        public void UpdateLevelText()
        {
            levelCurrentText.text = DifficultyManager.instance.CurrentLevel.ToString();
            levelNextText.text = (DifficultyManager.instance.CurrentLevel + 1).ToString();
        }

        /// <summary>
        /// Shows the max-progress marker on its slider, with the value clamped to 0 through 0.82;
        /// for example, 0.95 is drawn at 0.82.
        /// </summary>
        public void SetMaxProgressFlag(float maxProgress)
        {
            maxProgressSlider.gameObject.SetActive(true);
            maxProgressSlider.value = Mathf.Clamp(maxProgress, 0f, 0.82f);
        }

        /// <summary>
        /// Two health points fill one heart. Health 5 builds 2 full hearts and 1 heart with a
        /// single life; health 4 builds 2 full hearts.
        /// </summary>
        public void GenerateLives()
        {
            int numberOfHearts = player.Health / 2;

            for (int i = 0; i < numberOfHearts; i++)
            {
                var heart = Instantiate(heartPrefab);
                heart.SetLivesActive(2);
                hearts.Add(heart);
                // The heart is parented to the grid after being created, so position and scale are
                // reset to sit correctly inside the grid's layout.
                heart.transform.SetParent(livesGrid);
                heart.transform.localPosition = Vector3.zero;
                heart.transform.localScale = Vector3.one;
            }

            if(player.Health % 2 == 1)
            {
                var heart = Instantiate(heartPrefab);
                heart.SetLivesActive(1);
                hearts.Add(heart);
                heart.transform.SetParent(livesGrid);
                heart.transform.localPosition = Vector3.zero;
                heart.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Damages the right-most heart that still has a life, moves the loss particle system onto
        /// that heart and emits one particle. If no heart has a life left, nothing happens.
        /// </summary>
        public void LoseLife()
        {
            for(int i = hearts.Count - 1; i >= 0; i--)
            {
                if (hearts[i].HasLife())
                {
                    hearts[i].TakeDamage();
                    lostHeartParticleSystem.transform.SetParent(hearts[i].transform);
                    lostHeartParticleSystem.transform.localPosition = Vector3.zero;
                    lostHeartParticleSystem.Emit(1);
                    break;
                }
            }
        }

        /// <summary>
        /// Game-over screen: lowers music, waits for the HUD to hide fully, then fades in the end
        /// canvas with either the new-best animation or the previous best score, the level
        /// progress, and the unlock popup when a skin was won.
        /// </summary>
        public IEnumerator InitiateEndSequence()
        {
            SfxManager.instance.ToggleMusicVolume(false);

            yield return StartCoroutine(ToggleInGameUI(false));

            canvasEndGame.SetActive(true);
                    
            endCanvasGroup.DOFade(1f, 1f);

            panelEnd.SetActive(true);

            // A strict comparison: equalling the previous best shows the ordinary best-score
            // visual, not the new-best one.
            if (DifficultyManager.instance.CurrentScore > ProgressManager.LastMaxScore)
            {
                endNewBestScoreVisual.SetActive(true);

                newBestScoreAnimation.AnimationState.SetAnimation(0, "New Best Start", false);
                newBestScoreAnimation.AnimationState.Complete += OnNewBestScoreStartAnimationComplete;
            }
            else
            {
                endBestScoreVisual.SetActive(true);
                lastBestScore.text = ProgressManager.LastMaxScore.ToString();
            }

            levelEndCurrentText.text = DifficultyManager.instance.CurrentLevel.ToString();
            levelEndNextText.text = (DifficultyManager.instance.CurrentLevel + 1).ToString();
            levelEndSlider.value = DifficultyManager.instance.LevelProgress;

            // The percentage shows only from 60% on. The value is capped at 100 and truncated, for
            // example 0.737 shows "73% COMPLETED".
            if (DifficultyManager.instance.LevelProgress >= 0.6f)
            {
                levelEndPercentText.gameObject.SetActive(true);
                levelEndPercentText.text = ((int)Mathf.Min(100, DifficultyManager.instance.LevelProgress * 100)) + "% COMPLETED";
            }

            scoreEndGameText.text = DifficultyManager.instance.CurrentScore.ToString();

            if (DidUnlockNewSkin)
            {
                ToggleEndPopup(true);
            }

            yield return new WaitForSeconds(1f);

            // The end panel's button becomes tappable only after the 1 s wait, so a tap right at
            // game over cannot skip the screen.
            panelEnd.GetComponent<Button>().interactable = true;
        }

        /// <summary>
        /// Raycast blocking follows visibility, so while hidden the popup's background does not
        /// swallow taps meant for the end panel.
        /// </summary>
        public void ToggleEndPopup(bool show)
        {
            endPopupPanel.GetComponent<Image>().raycastTarget = show;

            var animations = endPopupPanel.GetComponentsInChildren<AnimationBase>();
            foreach (var animation in animations)
            {
                if (show)
                {
                    animation.Animate();
                }
                else
                {
                    animation.AnimateBackwards();
                }
            }
        }

        public void ToggleResetPopup(bool show)
        {
            resetPopup.GetComponent<Image>().raycastTarget = show;

            var animations = resetPopup.GetComponentsInChildren<AnimationBase>();
            foreach (var animation in animations)
            {
                if (show)
                {
                    animation.Animate();
                }
                else
                {
                    animation.AnimateBackwards();
                }
            }
        }

        /// <summary>
        /// Records the unlock for this run and in the static fields, so RestartWithEndPopup can
        /// rebuild the popup after a reload. It also queues the in-game slide-in animation for this
        /// skin.
        /// </summary>
        public void SetupEndPopup(SkinScriptableObject skinAsset)
        {
            DidUnlockNewSkin = true;

            unlockedSkin.skeletonDataAsset = skinAsset.spineSkeletonAsset;
            unlockedSkin.Initialize(true);
            lastUnlockedSkinAsset = skinAsset.spineSkeletonAsset;
            unlockedSkinDescription.text = skinAsset.challenge.description;
            lastUnlockedSkinDescription = skinAsset.challenge.description;

            PlayUnlockAnimation(skinAsset.spineSkeletonAsset);
        }

        /// <summary>
        /// Builds a paused 3 s sequence: slide the popup to the anchored origin in 0.5 s, hold 2 s,
        /// slide back to cachedPosition in 0.5 s. The skin is assigned in OnStart, so each queued
        /// unlock shows its own skin when its turn comes, not when it was queued.
        /// </summary>
        private void PlayUnlockAnimation(SkeletonDataAsset spineAsset)
        {
            var rect = inGamePopup.GetComponent<RectTransform>();
            var sequence = DOTween.Sequence();
            sequence.OnStart(() =>
            {
                inGamePopupSkin.skeletonDataAsset = spineAsset;
                inGamePopupSkin.Initialize(true);
                inGamePopupSkinShadow.Initialize(true);
            });
            sequence.Append(rect.DOAnchorPos(Vector2.zero, 0.5f));
            sequence.AppendInterval(2f);
            sequence.Append(rect.DOAnchorPos(cachedPosition, 0.5f));

            animationQueue.Enqueue(sequence);
        }

        /// <summary>
        /// Reloads the current scene; the static handler subscribed here runs once on the next load
        /// and reopens the unlock popup.
        /// </summary>
        public void RestartWithEndPopup()
        {
            SceneManager.sceneLoaded += OnSceneReloadWithPopup;
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

        /// <summary>
        /// From the end screen, the scene is reloaded and opens directly on skins through the
        /// static flag. In any other mode, the end popup is hidden and the skins screen opens in
        /// place.
        /// </summary>
        public void RestartWithOpenSkins()
        {
            if (GameState.Mode == GameState.GameMode.End)
            {
                SceneManager.sceneLoaded += OnSceneReload;
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            }
            else
            {
                ToggleEndPopup(false);
                ToggleSkins(true);
            }
        }

        /// <summary>
        /// Static because the UIManager that subscribed it is destroyed by the reload. It sets the
        /// flag before the new Start reads it, then unsubscribes so later loads are unaffected.
        /// </summary>
        static void OnSceneReload(Scene scene, LoadSceneMode mode)
        {
            skinsAreOpen = true;
            SceneManager.sceneLoaded -= OnSceneReload;
        }

        /// <summary>
        /// Runs after the new scene's Awake has set instance and before its Start clears
        /// lastUnlockedSkinAsset, so the saved skin and description are still available to rebuild
        /// the end canvas and popup.
        /// </summary>
        static void OnSceneReloadWithPopup(Scene scene, LoadSceneMode mode)
        {
            if (lastUnlockedSkinAsset != null)
            {
                instance.canvasEndGame.SetActive(true);
                instance.endCanvasGroup.alpha = 1f;
                instance.unlockedSkin.skeletonDataAsset = lastUnlockedSkinAsset;
                instance.unlockedSkin.Initialize(true);
                instance.unlockedSkinDescription.text = lastUnlockedSkinDescription;
                instance.ToggleEndPopup(true);
            }
            SceneManager.sceneLoaded -= OnSceneReloadWithPopup;
        }

        void ChangeUIElementsForIphoneX()
        {
            string deviceModel = SystemInfo.deviceModel;
            switch (deviceModel)
            {
                case "iPhone10,3":
                case "iPhone10,6":
                    break;
            }
        }

        /// <summary>
        /// Pauses play for the level-up screen: hides the HUD, switches the game mode, shows the
        /// passed level and score, and may show an interstitial ad.
        /// </summary>
        public void ShowLevelUpUI()
        {
            StartCoroutine(ToggleInGameUI(false));

            GameState.Mode = GameState.GameMode.LevelUp;
            passedLevelText.text = DifficultyManager.instance.CurrentLevel.ToString();
            passedLevelScoreText.text = DifficultyManager.instance.CurrentScore.ToString();
            backgroundGameobject.SetActive(true);
            canvasLevelUp.SetActive(true);

            adsManager.TryShowInterstitial();

            // Equality test, so the rate-us prompt is offered only when the best level reached is
            // exactly 5 and the player has not rated yet.
            if (ProgressManager.ProgressData.MaxLevel == 5)
            {
                if (PlayerPrefs.GetInt("Rated", 0) == 1)
                {
                    return;
                }
                RateUsShow();
            }
        }

        public void ResumeFromLevelUp()
        {
            maxProgressSlider.gameObject.SetActive(false);

            // Stops a still-running ToggleInGameUI(false) from ShowLevelUpUI. Without this, its
            // delayed step could disable the in-game canvas right after it is shown again here.
            StopAllCoroutines();
            StartCoroutine(ToggleInGameUI(true));

            GameState.Mode = GameState.GameMode.Playing;
            backgroundGameobject.SetActive(false);
            canvasLevelUp.SetActive(false);
        }

        /// <summary>
        /// Opens or closes the settings panel and fans its sub-buttons out from, or back into, the
        /// settings button.
        /// </summary>
        void ToggleSettingsPanel(bool active)
        {
            if (active)
            {
                settingsPanel.SetActive(active);

                startPanelCanvasGroup.DOFade(0f, 0.2f);
            }

            // Opening is quick (0.2 s) and closing slower (0.5 s). The completion callback
            // disables the panel only after it has faded out, then fades the start panel back in.
            settingsPanel.GetComponent<CanvasGroup>().DOFade(active ? 1f : 0f, active ? 0.2f : 0.5f).SetEase(Ease.InExpo).OnComplete(() =>
            {
                settingsPanel.SetActive(active);

                startPanelCanvasGroup.DOFade(active ? 0f : 1f, active ? 0.2f : 0.5f);
            });


            float angle = 45;
            float radius = 180;
            // The sub-buttons are spread 45 degrees apart, centred on straight up. With 3 buttons
            // the start is 45 + 90 = 135 degrees, giving 135, 90 and 45 degrees at radius 180.
            float initialAngle = ((settingsSubButtonRects.Length - 1) * angle / 2) * Mathf.Deg2Rad + Mathf.PI / 2;

            for (int i = 0; i < settingsSubButtonRects.Length; i++)
            {
                Vector2 destination = settingsButtonRect.anchoredPosition;

                if (active)
                {
                    float currentAngle = initialAngle - i * angle * Mathf.Deg2Rad;
                    // The offset is added to the button's current position, so opening assumes the
                    // buttons are still stacked at the settings button from the last close.
                    destination = settingsSubButtonRects[i].anchoredPosition + new Vector2(Mathf.Cos(currentAngle) * radius, Mathf.Sin(currentAngle) * radius);
                }

                RectTransform buttonRect = settingsSubButtonRects[i];
                // Opening staggers from the last button (with 3 buttons: 0.3, 0.2, 0.1 s); closing
                // staggers from the first (0, 0.1, 0.2 s).
                float delay = active ? 0.1f * (settingsSubButtonRects.Length - i) : 0.1f * i;
                buttonRect.GetComponent<CanvasGroup>().DOFade(active ? 1f : 0f, active ? 0.1f : 0.5f).SetDelay(delay);
                DOTween.To(() => buttonRect.anchoredPosition, x => buttonRect.anchoredPosition = x, destination, 0.3f).SetEase(active ? Ease.OutElastic : Ease.InQuint).SetDelay(delay);
            }
        }

        /// <summary>
        /// Same fan-out pattern as ToggleSettingsPanel, with radius 200 around the social button.
        /// </summary>
        void ToggleSocialPanel(bool active)
        {
            if (active)
            {
                socialPanel.SetActive(active);

                startPanelCanvasGroup.DOFade(0f, 0.2f);
            }

            socialPanel.GetComponent<CanvasGroup>().DOFade(active ? 1f : 0f, active ? 0.2f : 0.5f).SetEase(Ease.InExpo).OnComplete(() =>
            {
                socialPanel.SetActive(active);

                startPanelCanvasGroup.DOFade(active ? 0f : 1f, active ? 0.2f : 0.5f);
            });


            float angle = 45;
            float radius = 200;
            // Centres the arc on straight up at 45-degree steps, the same way as the settings fan.
            float initialAngle = ((socialSubButtonRects.Length - 1) * angle / 2) * Mathf.Deg2Rad + Mathf.PI / 2;

            for (int i = 0; i < socialSubButtonRects.Length; i++)
            {
                Vector2 destination = socialButtonRect.anchoredPosition;

                if (active)
                {
                    float currentAngle = initialAngle - i * angle * Mathf.Deg2Rad;
                    destination = socialSubButtonRects[i].anchoredPosition + new Vector2(Mathf.Cos(currentAngle) * radius, Mathf.Sin(currentAngle) * radius);
                }

                RectTransform buttonRect = socialSubButtonRects[i];
                // Same stagger as the settings fan: reverse order when opening, forward order when
                // closing.
                float delay = active ? 0.1f * (socialSubButtonRects.Length - i) : 0.1f * i;
                buttonRect.GetComponent<CanvasGroup>().DOFade(active ? 1f : 0f, active ? 0.1f : 0.5f).SetDelay(delay);
                DOTween.To(() => buttonRect.anchoredPosition, x => buttonRect.anchoredPosition = x, destination, 0.3f).SetEase(active ? Ease.OutElastic : Ease.InQuint).SetDelay(delay);
            }
        }

        /// <summary>
        /// The panel is activated before fading in and deactivated only in the fade-out's
        /// completion, so it stays visible for the whole 0.2 s fade either way.
        /// </summary>
        public void ToggleNoAdsPanel(bool active)
        {
            if (active)
            {
                noAdsCanvasGroup.gameObject.SetActive(active);
            }

            noAdsCanvasGroup.DOFade(active ? 1f : 0f, 0.2f).OnComplete(() =>
            {
                noAdsCanvasGroup.gameObject.SetActive(active);
            });

            if (active)
            {
                noAdsPanelAnimation.Animate();
            }
            else
            {
                noAdsPanelAnimation.AnimateBackwards();
            }
        }

        /// <summary>
        /// Opens the studio's social or store pages in the system browser or app.
        /// </summary>
        public void OpenTwitterURL()
        {
            Application.OpenURL("https://twitter.com/examplestudio");
        }

        public void OpenFacebookURL()
        {
            Application.OpenURL("https://web.facebook.com/examplestudio/");
        }

        public void OpenInstagramURL()
        {
            Application.OpenURL("https://www.instagram.com/examplestudiogames/");
        }

        public void RateApp()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.examplestudio.minionwire");
        }

        /// <summary>
        /// Once the player has rated, the prompt is not offered again here. Otherwise it shows at
        /// most once per 24 hours, and the timestamp is stored before showing.
        /// </summary>
        void CheckShowRateUs()
        {
            if (PlayerPrefs.GetInt("Rated", 0) == 1)
            {
                return;
            }

            if ((DateTime.Now - ProgressManager.ProgressData.LastRateUsShowDateTime).TotalHours > 24)
            {
                ProgressManager.UpdateLastRateUsShow();
                RateUsShow();
            }
        }

        /// <summary>
        /// Alpha is reset to 0 before activating, so the panel always fades in over 0.3 s; the
        /// backdrop dims only to 0.25.
        /// </summary>
        public void RateUsShow()
        {
            rateUsCanvasGroup.alpha = 0f;
            rateUsCanvasGroup.gameObject.SetActive(true);
            rateUsCanvasGroup.DOFade(1f, 0.3f);
            rateUsBackgroundImage.DOFade(0.25f, 0.3f);
        }

        /// <summary>
        /// The panel is deactivated and the star selection cleared only after the 0.3 s fade, so
        /// the stars do not visibly reset while the panel is still showing.
        /// </summary>
        public void RateUsHide()
        {
            rateUsBackgroundImage.DOFade(0f, 0.3f);
            rateUsCanvasGroup.DOFade(0f, 0.3f).OnComplete(() =>
            {
                rateUsCanvasGroup.gameObject.SetActive(false);

                SetStars(0);
            });
        }

        public void RateUsCancel()
        {
            RateUsHide();
        }

        /// <summary>
        /// Any star count above 0 marks the player as rated, which stops later automatic prompts.
        /// Only 5 stars opens the store page. Zero stars simply closes the panel.
        /// </summary>
        public void RateUsSuccess()
        {
            if (starsSelected > 0)
            {
                PlayerPrefs.SetInt("Rated", 1);
            }

            if (starsSelected == 5)
            {
                RateApp();
            }

            RateUsHide();
        }

        /// <summary>
        /// Turns off every star object, then turns on the first count of them, so lowering the
        /// count, for example from 4 to 2, also clears the higher stars.
        /// </summary>
        public void SetStars(int count)
        {
            starsSelected = count;

            foreach (var gameobject in rateUsHeartGameobjects)
            {
                gameobject.SetActive(false);
            }

            for (int i = 0; i < count; ++i)
            {
                rateUsHeartGameobjects[i].SetActive(true);
            }
        }
    }
}
