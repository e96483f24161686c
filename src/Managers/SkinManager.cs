/*
 * Builds the skin-selection grid at startup, with one button per skin asset. A skin whose
 * challenge is met gets an unlocked button with a shadow and a skin Spine animation; any other
 * skin gets a locked button that opens its challenge panel. spineAnimations holds both animations
 * for each skin, the skin at index*2 and the shadow at index*2+1, and ChangeSkin, UnlockSkin and
 * ToggleSelection all read it that way. The selected index is restored from PlayerPrefs, saved
 * back by ChangeSkin and passed to the player as a skeleton. Locked buttons stay in lockedSkins
 * until CheckForChallengeComplete or RecordVideoAdWatched finds their challenge met and UnlockSkin
 * swaps them in place.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.DoTweenAnimations;
using Assets.Scripts.PlayerScripts;
using Assets.Scripts.ScriptableObjects;
using Assets.Scripts.Tools;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
    public class SkinManager : MonoBehaviour
    {
        private const string SelectedSkinIndexPrefsKey = "SelectedSkinIndex";

        [SerializeField] private Sprite[] skinSprites;
        [SerializeField] private Transform skinGrid;
        [SerializeField] private SkinScriptableObject[] skinAssets;
        [SerializeField] private SkeletonDataAsset shadowAsset;
        [SerializeField] private Sprite circleSprite;
        [SerializeField] private Font font;
        [SerializeField] private ParticleSystem ringEmitter;
        [SerializeField] private Player player;
        [SerializeField] private UIManager uiManager;
        [SerializeField] private MaterialManager materialManager;
        [SerializeField] private GameObject skinUnlockedPrefab;
        [SerializeField] private GameObject skinLockedPrefab;
        [SerializeField] private RectTransform selectionHighlightRect;

        /// <summary>
        /// Animation names are built as "&lt;n&gt; idle" from this value; for example,
        /// ColorSetIndex 0 gives "1 idle".
        /// </summary>
        private int AnimationIndex => materialManager.ColorSetIndex + 1;

        private int selectedSkinIndex;
        /// <summary>
        /// Two slots per skin, the skin animation at index*2 and the shadow at index*2+1; slots of
        /// locked skins stay null until UnlockSkin fills them.
        /// </summary>
        private SkeletonGraphic[] spineAnimations;
        /// <summary>
        /// Maps each still-locked skin to its button object in the grid; UnlockSkin removes the
        /// entry when it replaces the button.
        /// </summary>
        private Dictionary<SkinScriptableObject, GameObject> lockedSkins = new Dictionary<SkinScriptableObject, GameObject>();


        private void Start()
        {
            // Must be allocated before GenerateSkins, which fills it and calls ChangeSkin, which
            // reads it.
            spineAnimations = new SkeletonGraphic[skinAssets.Length * 2];
            // With no saved value GetInt returns 0, so a fresh install starts on the first skin.
            selectedSkinIndex = PlayerPrefs.GetInt(SelectedSkinIndexPrefsKey);
            GenerateSkins();
            // The rating dialog opens once, after at least three skins were unlocked in game (the
            // counter is raised in CheckForChallengeComplete); clearing the flag keeps it from
            // opening again.
            if (PlayerPrefs.GetInt("RateUsShouldBeShown", 1) == 1 && PlayerPrefs.GetInt("IngameOpenedSkinsCount", 0) >= 3)
            {
                ReferenceManager.instance.RateUsDialog.Show();
                PlayerPrefs.SetInt("RateUsShouldBeShown", 0);
            }
        }

        private void GenerateSkins()
        {
            for (int i = 0; i < skinAssets.Length; i++)
            {
                // Adds any missing progress entries so later lookups by id, such as the increment
                // in RecordVideoAdWatched or the write in ChangeSkin, find a key.
                if (!ProgressManager.ProgressData.skinVideosWatched.ContainsKey(skinAssets[i].id))
                {
                    ProgressManager.ProgressData.skinVideosWatched.Add(skinAssets[i].id, 0);
                }

                if (!ProgressManager.ProgressData.skinNotifications.ContainsKey(skinAssets[i].id))
                {
                    ProgressManager.ProgressData.skinNotifications.Add(skinAssets[i].id, true);
                }

                bool skinUnlocked = skinAssets[i].IsChallengeCompleted();
                var buttonParent = Instantiate(skinUnlocked ? skinUnlockedPrefab : skinLockedPrefab, skinGrid);
                var gridLayout = skinGrid.GetComponent<GridLayoutGroup>();
                // Resizes the highlight and every RectTransform under it to the grid cell size;
                // repeating it per skin writes the same value each time.
                foreach (var rect in selectionHighlightRect.GetComponentsInChildren<RectTransform>())
                {
                    rect.sizeDelta = gridLayout.cellSize;

                }
                if (skinUnlocked)
                {
                    var shadowAnimation = SkeletonGraphic.NewSkeletonGraphicGameObject(shadowAsset, buttonParent.transform);
                    shadowAnimation.material = shadowAsset.atlasAssets[0].materials[0];
                    shadowAnimation.name = "Shadow";
                    shadowAnimation.transform.localPosition = Vector3.zero;
                    // Non-looping, so the idle plays once; ChangeSkin switches only the selected
                    // skin's pair to looping.
                    shadowAnimation.AnimationState.SetAnimation(0, AnimationIndex + " idle", false);
                    shadowAnimation.transform.localScale = Vector3.one * 0.8f;
                    spineAnimations[i * 2 + 1] = shadowAnimation;

                    var skinAnimation = SkeletonGraphic.NewSkeletonGraphicGameObject(skinAssets[i].spineSkeletonAsset,
                        buttonParent.transform);
                    skinAnimation.material = skinAssets[i].spineSkeletonAsset.atlasAssets[0].materials[0];
                    skinAnimation.name = "UnlockedSkin";
                    skinAnimation.transform.localPosition = Vector3.zero;
                    skinAnimation.AnimationState.SetAnimation(0, AnimationIndex + " idle", false);
                    skinAnimation.transform.localScale = Vector3.one * 0.8f;
                    spineAnimations[i * 2] = skinAnimation;

                    shadowAnimation.GetComponent<RectTransform>().sizeDelta = gridLayout.cellSize;
                    skinAnimation.GetComponent<RectTransform>().sizeDelta = gridLayout.cellSize;

                    // The badge shows on unlocked skins that have never been selected;
                    // SetAsLastSibling draws it above the two animations.
                    if (ProgressManager.ProgressData.skinNotifications[skinAssets[i].id])
                    {
                        var notification = buttonParent.transform.Find("Notification");
                        notification.gameObject.SetActive(true);
                        notification.SetAsLastSibling();
                    }
                    var button = skinAnimation.gameObject.AddComponent<Button>();
                    // Copies i because a C# for loop shares one variable, so every lambda would
                    // otherwise see its final value.
                    int capturedIndex = i;
                    button.onClick.AddListener(() => ChangeSkin(capturedIndex));
                }
                else
                {
                    lockedSkins.Add(skinAssets[i], buttonParent);
                    var button = buttonParent.GetComponentInChildren<Button>();
                    var skinAsset = skinAssets[i];
                    button.onClick.AddListener(() => uiManager.TurnOnChallengePanel(skinAsset));
                }

                // The saved skin is applied when the loop reaches its index, so the slots
                // ChangeSkin reads for it are already filled.
                if (selectedSkinIndex == i)
                {
                    selectedSkinIndex = Mathf.Clamp(selectedSkinIndex, 0, skinAssets.Length - 1);
                    // A saved index that points at a locked skin falls back to skin 0, whose slots
                    // are filled because 0 is not greater than i.
                    if (!skinUnlocked)
                    {
                        selectedSkinIndex = 0;
                    }

                    ChangeSkin(selectedSkinIndex);
                }

                // Buttons start at zero scale; the SpawnAnimation added next carries a half-second
                // duration and the spawn and despawn curves.
                buttonParent.transform.localScale = Vector3.zero;

                var anim = buttonParent.AddComponent<SpawnAnimation>();
                anim.duration = .5f;
                anim.animationCurve = AnimationCurves.GetSpawnAnimationCurve();
                anim.reverseAnimationCurve = AnimationCurves.GetDespawnAnimationCurve();
            }
        }

        /// <summary>
        /// Unlocks at most one skin per call, the first locked skin whose challenge is met, and
        /// returns true for it. Returning straight after UnlockSkin matters, because UnlockSkin
        /// removes that key and continuing the foreach over the changed dictionary would throw.
        /// With showEndPopup, the end popup shows that skin and the in-game unlock counter read by
        /// Start rises by one.
        /// </summary>
        public bool CheckForChallengeComplete(bool showEndPopup)
        {
            foreach (var skinAsset in lockedSkins.Keys)
            {
                if (skinAsset.IsChallengeCompleted())
                {
                    UnlockSkin(skinAsset);
                    if (showEndPopup)
                    {
                        uiManager.SetupEndPopup(skinAsset);
                        int oldVal = PlayerPrefs.GetInt("IngameOpenedSkinsCount", 0);
                        oldVal++;
                        PlayerPrefs.SetInt("IngameOpenedSkinsCount", oldVal);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Counts one watched video toward a locked skin's challenge and saves progress; if that
        /// completes the challenge, the skin is unlocked, the challenge panel closes and the skin
        /// becomes selected. skinAsset must still be in lockedSkins, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public void RecordVideoAdWatched(SkinScriptableObject skinAsset)
        {
            // Read before UnlockSkin destroys the button. The sibling index serves as the skin
            // index, which holds while the grid has only the skin buttons, in the order
            // GenerateSkins added them.
            int lockedSkinButtonIndex = lockedSkins[skinAsset].transform.GetSiblingIndex();
            ProgressManager.ProgressData.skinVideosWatched[skinAsset.id]++;
            ProgressManager.Save();
            if (skinAsset.IsChallengeCompleted())
            {
                UnlockSkin(skinAsset);
                uiManager.TurnOffChallengePanel();
                // Unity destroys the old button only at the end of the frame, so the selection and
                // the highlight move wait one frame.
                StartCoroutine(ChangeSkinNextFrame(lockedSkinButtonIndex));
            }
        }

        IEnumerator ChangeSkinNextFrame(int index)
        {
            yield return null;
            ChangeSkin(index);
        }
        /// <summary>
        /// Builds an unlocked button the same way GenerateSkins does, fills the skin's two
        /// spineAnimations slots, puts the button where the locked one was and plays its spawn
        /// animation. It does not change the selection or show the notification badge.
        /// </summary>
        public void UnlockSkin(SkinScriptableObject skinAsset)
        {
            var lockedSkinButton = lockedSkins[skinAsset];
            // Taken before Destroy, and it is both the grid position to restore and the skin's
            // slot pair in spineAnimations.
            var lockedSkinButtonIndex = lockedSkinButton.transform.GetSiblingIndex();
            Destroy(lockedSkinButton);
            var buttonParent = Instantiate(skinUnlockedPrefab, skinGrid);
            var gridLayout = skinGrid.GetComponent<GridLayoutGroup>();

            var shadowAnimation = SkeletonGraphic.NewSkeletonGraphicGameObject(shadowAsset, buttonParent.transform);
            shadowAnimation.material = shadowAsset.atlasAssets[0].materials[0];
            shadowAnimation.name = "Shadow";
            shadowAnimation.transform.localPosition = Vector3.zero;
            shadowAnimation.AnimationState.SetAnimation(0, AnimationIndex + " idle", false);
            shadowAnimation.transform.localScale = Vector3.one * 0.8f;
            spineAnimations[lockedSkinButtonIndex * 2 + 1] = shadowAnimation;

            var skinAnimation = SkeletonGraphic.NewSkeletonGraphicGameObject(skinAsset.spineSkeletonAsset,
                buttonParent.transform);
            skinAnimation.material = skinAsset.spineSkeletonAsset.atlasAssets[0].materials[0];
            skinAnimation.name = "UnlockedSkin";
            skinAnimation.transform.localPosition = Vector3.zero;
            skinAnimation.AnimationState.SetAnimation(0, AnimationIndex + " idle", false);
            skinAnimation.transform.localScale = Vector3.one * 0.8f;
            spineAnimations[lockedSkinButtonIndex * 2] = skinAnimation;

            shadowAnimation.GetComponent<RectTransform>().sizeDelta = gridLayout.cellSize;
            skinAnimation.GetComponent<RectTransform>().sizeDelta = gridLayout.cellSize;

            var button = skinAnimation.gameObject.AddComponent<Button>();
            int capturedIndex = lockedSkinButtonIndex;
            button.onClick.AddListener(() => ChangeSkin(capturedIndex));

            buttonParent.transform.localScale = Vector3.zero;

            var anim = buttonParent.AddComponent<SpawnAnimation>();
            anim.duration = .5f;
            anim.animationCurve = AnimationCurves.GetSpawnAnimationCurve();
            anim.reverseAnimationCurve = AnimationCurves.GetDespawnAnimationCurve();

            // Instantiate appended the button as the last child; moving it to the old index keeps
            // grid order equal to skinAssets order, and the old button, whose destruction is
            // deferred, moves aside until it is removed.
            buttonParent.transform.SetSiblingIndex(lockedSkinButtonIndex);
            anim.Animate();

            lockedSkins.Remove(skinAsset);
        }

        /// <summary>
        /// The previous selection's current idle tracks are set to stop looping, so they finish
        /// their pass; this needs that skin's slots to be filled with a track 0 entry.
        /// </summary>
        private void ChangeSkin(int index)
        {
            spineAnimations[selectedSkinIndex * 2].AnimationState.GetCurrent(0).loop = false;
            spineAnimations[selectedSkinIndex * 2 + 1].AnimationState.GetCurrent(0).loop = false;
            selectedSkinIndex = index;
            // The highlight glides to the new skin over 0.3 seconds instead of jumping.
            selectionHighlightRect.DOMove(spineAnimations[selectedSkinIndex * 2].transform.position, 0.3f);
            spineAnimations[selectedSkinIndex * 2].AnimationState.SetAnimation(0, AnimationIndex + " idle", true);
            spineAnimations[selectedSkinIndex * 2 + 1].AnimationState.SetAnimation(0, AnimationIndex + " idle", true);
            PlayerPrefs.SetInt(SelectedSkinIndexPrefsKey, selectedSkinIndex);
            player.ChangeSkin(skinAssets[selectedSkinIndex].spineSkeletonAsset);
            // Selecting a skin clears its notification flag in progress data and hides its badge,
            // found as a child of the skin's button object.
            ProgressManager.ProgressData.skinNotifications[skinAssets[selectedSkinIndex].id] = false;
            var notification =
                spineAnimations[selectedSkinIndex * 2].transform.parent.transform.Find("Notification");
            notification.gameObject.SetActive(false);
        }

        /// <summary>
        /// Snaps the highlight onto the selected skin, then scales it to 1.5 to show it or to zero
        /// to hide it over 0.5 seconds. OnUpdate re-snaps the position on every tween step, so the
        /// highlight tracks the skin's current position while it scales.
        /// </summary>
        public void ToggleSelection(bool show)
        {
            selectionHighlightRect.position = spineAnimations[selectedSkinIndex * 2].transform.position;
            selectionHighlightRect.DOScale(show ? Vector3.one * 1.5f : Vector3.zero, 0.5f)
                .SetEase(show ? AnimationCurves.GetSpawnAnimationCurve() : AnimationCurves.GetDespawnAnimationCurve())
                .OnUpdate(() => selectionHighlightRect.position = spineAnimations[selectedSkinIndex * 2].transform.position);
        }
    }
}
