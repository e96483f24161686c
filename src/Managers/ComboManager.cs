/*
 * Tracks a combo multiplier. Each CheckForCombo raises it by 1, up to MaxComboMultiplier, and
 * Update drops it back to 1 once timeDeltaForCombo seconds pass without one. The most recent Awake
 * sets the static instance.
 */
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class ComboManager : MonoBehaviour
    {
        public static ComboManager instance;

        [SerializeField]
        private int MaxComboMultiplier = 5;

        public int ComboMultiplier { get; private set; }

        [SerializeField]
        private float timeDeltaForCombo = 0.8f;

        private float lastComboTime;

        private void Awake()
        {
            instance = this;
            ResetCombo();
        }

        private void Update()
        {
            // With the 0.8 s default, hits 0.5 s apart give 2, 3, 4; once 0.8 s pass after the
            // last hit, it resets to 1.
            if (Time.time - lastComboTime >= timeDeltaForCombo)
            {
                ResetCombo();
            }
        }

        /// <summary>
        /// Sets the lastComboTime to be Time.time and raises the multiplier up to its maximum
        /// </summary>
        public void CheckForCombo()
        {
            lastComboTime = Time.time;
            ComboMultiplier = Mathf.Min(ComboMultiplier + 1, MaxComboMultiplier);
        }

        public void ResetCombo()
        {
            ComboMultiplier = 1;
        }

        /// <summary>
        /// This value is not clamped to MaxComboMultiplier, and Update still resets it to 1 once
        /// the window since the last CheckForCombo has passed.
        /// </summary>
        public void SetCombo(int number)
        {
            ComboMultiplier = number;
        }
    }
}
