/*
 * Drives level progression from a saved player record. Awake loads or creates the record, updates
 * the play-day streak, and works out speeds, the score target and the booster limit from the level
 * and loss count. Each scoring call adds points, counts hits past the 0.82 progress mark, and may
 * spawn a horizontal line or a booster. LevelUp raises the level, works those values out again,
 * clears the per-level counters and saves, while DecreaseDifficulty records a loss and the best
 * progress and saves. Other classes reach it through the static instance set in Awake.
 */
using Assets.Scripts.Tools;
using System;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class DifficultyManager : MonoBehaviour
    {
        public static DifficultyManager instance;

        [Space]
        [SerializeField]
        private PlayerData playerData;

        [SerializeField]
        private UIManager uiManager;

        [SerializeField]
        private HorizontalLineSpawner horizontalLineSpawner;

        [SerializeField]
        private ParticleSystem levelUpParticleSystem;

        public int CurrentScore { get; private set; }
        public int RequiredScoreForNextLevel { get; private set; }
        /// <summary>
        /// Score fills at most 0.82 of the bar, because Mathf.Lerp clamps the ratio, and each
        /// counted hit after that adds 0.02, capped at 1. Example: score 5 of 10 gives 0.41; score
        /// 10 with 3 extra hits gives 0.88.
        /// </summary>
        public float LevelProgress => Mathf.Min(Mathf.Lerp(0, 0.82f, (float)CurrentScore / RequiredScoreForNextLevel) + 0.02f * platformsHitAfterLevelBracket, 1);

        public int CurrentLevel => playerData.currentLevel;
        public int ConsecutivePlayDays => playerData.consecutiveDays;

        [SerializeField]
        private PlatformSpawner platformSpawner;

        public float angularSpeed; // Speed at which the center platform rotates around it's center
        public float verticalSpeed; // Speed at which everything shifts towards the vertical

        [Header("Camera vertical speed")]
        [SerializeField] private float StartingVerticalSpeed = 0.01f;
        [SerializeField] private float VerticalSpeedDelta = 0.001f;
        [SerializeField] private float MaxVerticalSpeed = 0.05f;

        [Header("Platform angular speed")]
        [SerializeField] private float StartingAngularSpeed = 2f; //degrees per second 
        [SerializeField] private float MaxAngularSpeed = 7f; //degrees per second 
        [SerializeField] private float AngularSpeedDelta = 0.06f; //increase rate per level

        [Header("SubPlatform scale")]
        [SerializeField] private float StartingSubPlatformScale = 1.5f;
        [SerializeField] private float SubPlatformScaleDelta = 0.02f;
        [SerializeField] private float MinSubPlatformScale = 0.5f;
        [SerializeField] private float UpperScalePercent = 30f;
        [SerializeField] private float BottomScalePercent = 15f;


        [Header("Progression parameters")]
        [SerializeField] private int BaseScoreForLevelUp = 10;
        [SerializeField] private int LevelBracket = 12;
        [SerializeField] private int ScoreDeltaForLevelUpUntilBracket = 5;
        [SerializeField] private int ScoreDeltaForLevelUpAfterBracket = 3;

        private int spawnedLinesCount;
        private int spawnedBoostersCount;
        [SerializeField]
        private int maxBoosterCount;
        /// <summary>
        /// Hits scored once progress is at or past 0.82, plus 10 for each LevelEnd call; cleared on
        /// LevelUp.
        /// </summary>
        private int platformsHitAfterLevelBracket;


        private static string saveFileName = "PlayerData";

        private void Awake()
        {
            instance = this;

            ResetManager();
        }

        /// <summary>
        /// A missing or unreadable record (null after the cast) is replaced by a fresh level-1
        /// record and saved at once; every step after it reads that record.
        /// </summary>
        private void ResetManager()
        {
            playerData = StateSerializer.LoadData(saveFileName) as PlayerData;

            if (playerData == null)
            {
                playerData = new PlayerData();
                StateSerializer.SaveData(playerData, saveFileName);
            }

            CheckConsecutiveDays();

            UpdateSpeed();

            RequiredScoreForNextLevel = CalculateRequiredScoreForNextLevel();

            CalculateMaxBoosterCount();
        }

        /// <summary>
        /// Start runs after every Awake, so the record is loaded before the UI reads it; the
        /// best-progress flag is shown only when a loss stored a value above zero.
        /// </summary>
        private void Start()
        {
            uiManager.UpdateLevelText();
            uiManager.UpdateScoreText();
            if (playerData.maxLevelProgress > 0)
                uiManager.SetMaxProgressFlag(playerData.maxLevelProgress);
        }

        /// <summary>
        /// With the default values this gives 10 at level 1 and 65 at level 12. Level 13 gives 65 +
        /// (13 − 12) × 2 = 67, level 20 gives 81, and level 21 gives 81 + 1 = 82.
        /// </summary>
        private int CalculateRequiredScoreForNextLevel()
        {
            if (playerData.currentLevel <= LevelBracket)
                return (playerData.currentLevel - 1) * ScoreDeltaForLevelUpUntilBracket + BaseScoreForLevelUp;

            if (playerData.currentLevel <= 20)
            {
                var baseScore = BaseScoreForLevelUp + 11 * ScoreDeltaForLevelUpUntilBracket;
                var delta = (playerData.currentLevel - LevelBracket) * 2;
                return baseScore + delta;
            }
            else
            {
                var baseScore = BaseScoreForLevelUp + 11 * ScoreDeltaForLevelUpUntilBracket + 8 * 2;
                var delta = playerData.currentLevel - 20;
                return baseScore + delta;
            }
        }

        /// <summary>
        /// Each recorded loss lowers the level-based speed by 3%, clamped between the starting and
        /// maximum values. Example at level 10 after 2 losses: (2 + 0.6) × 0.94 = 2.444 degrees per
        /// second, and the vertical speed is 0.02 × 0.94 = 0.0188.
        /// </summary>
        private void UpdateSpeed()
        {
            angularSpeed = Mathf.Max(StartingAngularSpeed, (StartingAngularSpeed + AngularSpeedDelta * playerData.currentLevel) * (1 - playerData.LossCount * (3.0f / 100.0f)));
            angularSpeed = Mathf.Min(MaxAngularSpeed, angularSpeed);

            verticalSpeed = Mathf.Max(StartingVerticalSpeed, (StartingVerticalSpeed + VerticalSpeedDelta * playerData.currentLevel) * (1 - playerData.LossCount * (3.0f / 100.0f)));
            verticalSpeed = Mathf.Min(MaxVerticalSpeed, verticalSpeed);
        }

        /// <summary>
        /// The 0.82 check runs after the points are added, so the hit that first reaches the target
        /// already counts. With target 10, score 9 plus 1 gives progress 0.82, then 0.84.
        /// </summary>
        public void IncreaseScore()
        {
            CurrentScore += ComboManager.instance.ComboMultiplier;
            if (LevelProgress >= 0.82f)
            {
                platformsHitAfterLevelBracket++;
            }
            ProgressManager.UpdateScoreProgress();
            uiManager.UpdateScoreText();
            SpawnHorizontalLine();
            if (playerData.currentLevel >= 5)
                SpawnBooster();
        }

        public void AddScore()
        {
            CurrentScore += 3;
            if (LevelProgress >= 0.82f)
            {
                platformsHitAfterLevelBracket++;
            }
            ProgressManager.UpdateScoreProgress();
            uiManager.UpdateScoreText();
            SpawnHorizontalLine();
            if (playerData.currentLevel >= 5)
                SpawnBooster();
        }

        /// <summary>
        /// Adds 0.2 of progress without changing the score.
        /// </summary>
        public void LevelEnd()
        {
            platformsHitAfterLevelBracket += 10;
            uiManager.UpdateScoreText();
        }

        /// <summary>
        /// Up to LevelBracket, one line passed true appears when the target is first reached. Above
        /// it there are at most three lines per level, one per call. A line passed false appears at
        /// each third of the target, and a true line appears once the target is reached. Example
        /// with target 67: false lines at 22.33 and 44.67, then true at 67.
        /// </summary>
        private void SpawnHorizontalLine()
        {
            if (playerData.currentLevel <= LevelBracket)
            {
                if (spawnedLinesCount == 0 && CurrentScore >= RequiredScoreForNextLevel)
                {
                    horizontalLineSpawner.CreateHorizontalLine(true);
                    spawnedLinesCount++;
                }
            }
            else
            {
                if (spawnedLinesCount >= 3)
                    return;

                if (CurrentScore >= RequiredScoreForNextLevel)
                {
                    horizontalLineSpawner.CreateHorizontalLine(true);
                    spawnedLinesCount++;
                }
                else if (CurrentScore >= RequiredScoreForNextLevel / 3.0f * (spawnedLinesCount + 1))
                {
                    horizontalLineSpawner.CreateHorizontalLine(false);
                    spawnedLinesCount++;
                }

            }
        }

        /// <summary>
        /// Above LevelBracket, 3–6 losses add one booster and 7 or more add two. In LevelUp this
        /// runs after Won clears the losses, so the loss bonus applies only when it runs from
        /// Awake.
        /// </summary>
        private void CalculateMaxBoosterCount()
        {
            if (playerData.currentLevel <= LevelBracket)
                maxBoosterCount = 1;
            else if (playerData.currentLevel <= 25)
                maxBoosterCount = 2;
            else
                maxBoosterCount = 3;

            if (playerData.currentLevel > LevelBracket)
            {
                if (playerData.LossCount >= 7)
                {
                    maxBoosterCount += 2;
                }
                else if (playerData.LossCount >= 3)
                {
                    maxBoosterCount += 1;
                }
            }
        }

        /// <summary>
        /// Up to LevelBracket the single booster comes at half the target. Above it, the thresholds
        /// are spread evenly over the target and each is pulled forward by 10 points. Example at
        /// level 13 with no losses: limit 2, target 67, so boosters at 23.5 and 57. Above level 25
        /// the target is split into limit + 1 parts.
        /// </summary>
        private void SpawnBooster()
        {
            if (spawnedBoostersCount >= maxBoosterCount)
            {
                return;
            }

            if (playerData.currentLevel <= LevelBracket)
            {
                if (CurrentScore >= RequiredScoreForNextLevel / 2.0f)
                {
                    platformSpawner.SpawnBooster();
                    spawnedBoostersCount++;
                }
            }
            else if (playerData.currentLevel <= 25)
            {
                if (CurrentScore >= (float)RequiredScoreForNextLevel / maxBoosterCount * (spawnedBoostersCount + 1) - 10)
                {
                    platformSpawner.SpawnBooster();
                    spawnedBoostersCount++;
                }
            }
            else
            {
                if (CurrentScore >= RequiredScoreForNextLevel / (maxBoosterCount + 1.0f) * (spawnedBoostersCount + 1) - 10)
                {
                    platformSpawner.SpawnBooster();
                    spawnedBoostersCount++;
                }
            }
        }

        /// <summary>
        /// Hours are rounded up, so 23.2 hours counts as 24. Under 24 nothing changes, not even the
        /// stored time; 24 to 48 extends the streak; more than 48 resets it. The change is saved
        /// only by a later save of the record.
        /// </summary>
        private void CheckConsecutiveDays()
        {
            var timeSinceLastPlay = (int)Math.Ceiling((DateTime.Now - playerData.lastPlayDateTime).TotalHours);

            if (timeSinceLastPlay < 24)
                return;

            if (timeSinceLastPlay > 48)
            {
                playerData.lastPlayDateTime = DateTime.Now;
                playerData.consecutiveDays = 0;
            }
            else
            {
                playerData.lastPlayDateTime = DateTime.Now;
                playerData.consecutiveDays++;
            }

            ProgressManager.UpdateConsecutivePlayDays();
        }

        /// <summary>
        /// Analytics gets the completed level before the increment. The target and speeds are then
        /// worked out for the new level, and Won clears the losses and best progress before the
        /// save.
        /// </summary>
        public void LevelUp()
        {
            Analytics.instance.LevelComplete(CurrentLevel, CurrentScore);

            platformsHitAfterLevelBracket = 0;

            uiManager.ShowLevelUpUI();

            playerData.currentLevel++;

            levelUpParticleSystem.transform.position = Camera.main.transform.position;
            levelUpParticleSystem.Play();
            SfxManager.instance.PlaySingle("LevelUp");

            RequiredScoreForNextLevel = CalculateRequiredScoreForNextLevel();

            CurrentScore = 0;
            uiManager.UpdateScoreText();

            UpdateSpeed();

            uiManager.UpdateLevelText();
            ProgressManager.UpdateLevelProgress();

            playerData.Won();

            StateSerializer.SaveData(playerData, saveFileName);

            spawnedLinesCount = 0;
            spawnedBoostersCount = 0;
            CalculateMaxBoosterCount();
        }

        /// <summary>
        /// Speeds and booster limit are not recomputed here; the higher loss count reaches them
        /// when ResetManager next runs.
        /// </summary>
        public void DecreaseDifficulty()
        {
            playerData.Lost();

            if (playerData.maxLevelProgress < LevelProgress)
            {
                playerData.maxLevelProgress = LevelProgress;
            }

            StateSerializer.SaveData(playerData, saveFileName);
        }

        /// <summary>
        /// Each loss enlarges the size by 3%, but it never goes above the starting scale or below
        /// the minimum. Example at level 10 with no losses: 1.3. The upper band gives 1.69 and the
        /// bottom band 1.495, while the middle 30% keeps 1.3.
        /// </summary>
        public float GetNextSubCircleScale()
        {
            var rand = UnityEngine.Random.value;

            float nextScale = Mathf.Min(StartingSubPlatformScale, (StartingSubPlatformScale - playerData.currentLevel * SubPlatformScaleDelta) * (1 + playerData.LossCount * (3.0f / 100.0f)));
            nextScale = Mathf.Max(nextScale, MinSubPlatformScale);

            if (rand < 0.5)                       // 50% chance of being upper
                nextScale *= (1 + UpperScalePercent / 100.0f);
            else if (rand > 0.80f)                // 20% chance of being bottom
                nextScale *= (1 + BottomScalePercent / 100.0f);

            return nextScale;
        }

        /// <summary>
        /// The next load then creates a fresh level-1 record, and the higher reset count raises the
        /// level the next reset needs.
        /// </summary>
        public void ResetPlayerData()
        {
            StateSerializer.RemoveSavedData(saveFileName);
            ProgressManager.IncrementResetCount();
            uiManager.RestartWithEndPopup();
        }

        public bool CheckForResetAvailability()
        {
            return CurrentLevel >= GetLevelForNextReset();
        }

        /// <summary>
        /// Reset counts outside 0–9 give 0, so CheckForResetAvailability is then true at every
        /// level.
        /// </summary>
        public int GetLevelForNextReset()
        {
            switch (ProgressManager.ProgressData.ResetCount)
            {
                case 0:
                    return 30;
                case 1:
                    return 40;
                case 2:
                    return 50;
                case 3:
                    return 70;
                case 4:
                    return 80;
                case 5:
                    return 90;
                case 6:
                    return 100;
                case 7:
                    return 120;
                case 8:
                    return 130;
                case 9:
                    return 150;
                default:
                    return 0;
            }
        }
    }

    [Serializable]
    public class PlayerData
    {
        public int currentLevel;
        public DateTime lastPlayDateTime;
        public int consecutiveDays;
        public float maxLevelProgress;

        public int LossCount { get; private set; }

        public PlayerData()
        {
            currentLevel = 1;
            lastPlayDateTime = DateTime.Now;
            consecutiveDays = 0;
        }

        public void Lost()
        {
            LossCount++;
        }

        public void Won()
        {
            LossCount = 0;
            maxLevelProgress = 0;
        }
    }

}
