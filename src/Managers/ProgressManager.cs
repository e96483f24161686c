/*
 * Keeps one ProgressData record of the player's bests and running totals as a static, loaded
 * through StateSerializer in Awake, or created and saved when nothing loads. Each update method
 * saves right after changing a value and then asks SkinManager to check challenges, so the static
 * methods need Awake to have run first.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    [Serializable]
    public class ProgressData
    {
        public int MaxScore = 0;
        public int MaxLevel = 0;
        public int AccumulativeWires = 0;
        public int AccumulativeGameStarts = 0;
        public int MaxConsecutivePlayDays = 0;
        public int ResetCount = 0;
        /// <summary>
        /// A new record starts with its creation time here, so it counts as just shown.
        /// </summary>
        public DateTime LastRateUsShowDateTime = DateTime.Now;
        
        // Challenge videos watched for skins
        public Dictionary<int, int> skinVideosWatched = new Dictionary<int, int>();
        
        public Dictionary<int, bool> skinNotifications = new Dictionary<int, bool>();
    }

    public class ProgressManager : MonoBehaviour
    {
        public static ProgressData ProgressData { get; private set; }
        private static string saveFileName = "ProgressData";

        /// <summary>
        /// The max score as loaded in Awake; UpdateScoreProgress raises ProgressData.MaxScore but
        /// leaves this field unchanged.
        /// </summary>
        public static int LastMaxScore = 0;
        
        private static SkinManager skinManager;
        
        private void Awake()
        {
            // The as-cast yields null when nothing loads or the data is of another type, and both
            // cases start a fresh record.
            ProgressData = StateSerializer.LoadData(saveFileName) as ProgressData;
            
            if (ProgressData == null)
            {
                ProgressData = new ProgressData();
                Save();
            }
            
            LastMaxScore = ProgressData.MaxScore;

            // Cached statically for the update methods; if the scene has no SkinManager, their
            // challenge calls throw NullReferenceException.
            skinManager = FindObjectOfType<SkinManager>();
        }

        public static void Save()
        {
            StateSerializer.SaveData(ProgressData, saveFileName);
        }

        public static void UpdateScoreProgress()
        {
            // Only a strictly higher score counts; an equal score is not saved, reported or
            // checked against challenges.
            if (DifficultyManager.instance.CurrentScore <= ProgressData.MaxScore)
                return;

            ProgressData.MaxScore = DifficultyManager.instance.CurrentScore;
            Save();
            
            Analytics.instance.ScoreEvent(ProgressData.MaxScore);

            SocialManager.ReportScore(ProgressData.MaxScore);

            skinManager.CheckForChallengeComplete(true);
        }

        public static void UpdateLevelProgress()
        {
            if (DifficultyManager.instance.CurrentLevel <= ProgressData.MaxLevel)
                return;
            
            ProgressData.MaxLevel = DifficultyManager.instance.CurrentLevel;
            Save();
            
            skinManager.CheckForChallengeComplete(true);
        }

        public static void UpdateConsecutivePlayDays()
        {
            if (DifficultyManager.instance.ConsecutivePlayDays <= ProgressData.MaxConsecutivePlayDays)
                return;
            
            ProgressData.MaxConsecutivePlayDays = DifficultyManager.instance.ConsecutivePlayDays;
            Save();
            
            skinManager.CheckForChallengeComplete(true);
        }

        public static void IncrementWires()
        {
            // Counters save on every call, so each wire or game start costs one write.
            ProgressData.AccumulativeWires++;
            Save();
            
            skinManager.CheckForChallengeComplete(true);
        }

        public static void IncrementGameStart()
        {
            ProgressData.AccumulativeGameStarts++;
            Save();
            
            skinManager.CheckForChallengeComplete(true);
        }

        public static void IncrementResetCount()
        {
            ProgressData.ResetCount++;
            Save();
            
            Analytics.instance.ResetCount(ProgressData.ResetCount);
            
            skinManager.CheckForChallengeComplete(true);
        }

        public static void UpdateLastRateUsShow()
        {
            ProgressData.LastRateUsShowDateTime = DateTime.Now;
            Save();
        }
    }
}
