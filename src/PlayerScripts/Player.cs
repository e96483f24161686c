/*
 * Drives the player character's Spine animations and hit points: it starts with 2 lives plus the
 * saved reset count and names each clip after the active color set. Landing on a platform and a
 * survivable hit play a one-shot clip whose completion returns every skeleton to the looping idle.
 * A fatal hit ends the game and chains into the death clip. Completion handlers are attached on
 * each call and detached by ClearEvents as soon as one fires, so only the next completion is
 * handled.
 */
using Assets.Scripts.Managers;
using Assets.Scripts.ScriptableObjects;
using Assets.Scripts.Tools;

using Spine.Unity;
using Spine;
using TapticPlugin;
using UnityEngine;

namespace Assets.Scripts.PlayerScripts {
    [System.Serializable]
    public class Player: MonoBehaviour {
        [SerializeField] private SkinScriptableObject currentSkin;

        [SerializeField] private MaterialManager materialManager;
        [SerializeField] private UIManager uiManager;
        [SerializeField] private SkeletonAnimation[] spineAnimations;

        public int Health {get; private set;}

        private void Awake() {
            // Zero x and y scale keeps the character invisible until MoveToPlatform sets a scale
            // taken from a platform.
            transform.localScale = new Vector3(0,0,1);
        }

        private int AnimationIndex {
            // Clip names are prefixed with the one-based color set number: ColorSetIndex 0 plays
            // "1 idle", "1 right" and so on.
            get { return materialManager.ColorSetIndex + 1; }
        }

        // start game, set hp
        //  and animations
        private void Start () {
            // For example, a reset count of 1 gives 3 hit points.
            Health = 2 + ProgressManager.ProgressData.ResetCount;
            uiManager.GenerateLives();
            foreach(var anim in spineAnimations) {
                anim.AnimationState.SetAnimation(0, AnimationIndex + " idle", true);
            }
        }

        public void ChangeSkin(SkeletonDataAsset asset) {
            spineAnimations[0].skeletonDataAsset = asset;
            spineAnimations[0].Initialize(true);
            spineAnimations[1].Initialize(true);
            
            // Initialize rebuilds each animation state, so the idle loop has to be set again
            // afterwards.
            foreach(var anim in spineAnimations) {
                anim.AnimationState.SetAnimation(0, AnimationIndex + " idle", true);
            }
        }

        public void TakeDamage() {
            Health--;
            uiManager.LoseLife();

            // give feedback (vibrate) if enabled
            if(SfxManager.IsVibrationEnabled) {
                if(TapticManager.IsSupport()) {
                    TapticPlugin.TapticManager.Impact(ImpactFeedback.Medium);
                } else {
                    Handheld.Vibrate();
                }
            }
            
            
            if(Health > 0) {
                foreach(var anim in spineAnimations) {
                    anim.AnimationState.SetAnimation(0, AnimationIndex + " wrong", false);
                    anim.AnimationState.Complete += OpenEvent;
                }
            }
            else {
                foreach(var anim in spineAnimations) {
                    anim.AnimationState.SetAnimation(0, AnimationIndex + " wrong", false);
                    // The death clip waits for the wrong clip to finish, but EndGame is called
                    // right away rather than after the animation.
                    anim.AnimationState.Complete += DeathEvent;
                }
                GameManager.instance.EndGame();
            }
        }

        // sets anims and plays
        public void MoveToPlatform(Platform platform) {
            transform.position = platform.transform.position;
            // Player scale follows the platform: a platform scale of 0.9 gives 0.5.
            transform.localScale = platform.transform.localScale/1.8f;

            foreach(var anim in spineAnimations) {
                anim.AnimationState.SetAnimation(0, AnimationIndex + " right", false);
                anim.AnimationState.Complete += OpenEvent;
            }
        }

        private void ClearEvents() {
            foreach(var anim in spineAnimations) {
                // Both handlers come off every skeleton; otherwise the looping idle would rerun
                // OpenEvent on each loop completion, and the next landing would stack another
                // subscription.
                anim.AnimationState.Complete -= DeathEvent;
                anim.AnimationState.Complete -= OpenEvent;
            }
        }

        private void DeathEvent(TrackEntry entry) {
            foreach(var anim in spineAnimations) {
                anim.AnimationState.SetAnimation(0, AnimationIndex + " death", false);
            }

            ClearEvents();
        }
        private void OpenEvent(TrackEntry entry) {
            foreach(var anim in spineAnimations) {
                anim.AnimationState.SetAnimation(0, AnimationIndex + " idle", true);
            }

            ClearEvents();
        }

        public void CloseAnimation() {
            foreach(var anim in spineAnimations) {
                anim.AnimationState.SetAnimation(0, AnimationIndex + " move start", false);
            }
        }
    }
}
