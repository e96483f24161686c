/*
 * Describes an unlockable skin: its id, the Spine skeleton it uses, and an unlock rule made of a
 * challenge type with a target count, plus a rewarded-video alternative. Progress is read from
 * whichever saved ProgressData statistic the challenge type selects. The skin counts as unlocked
 * once either that statistic or the number of videos watched for its id reaches its threshold.
 */
using Assets.Scripts.Managers;

using Spine.Unity;
using System;
using UnityEngine;

namespace Assets.Scripts.ScriptableObjects {
    [CreateAssetMenu(fileName = "NewSkin", menuName = "Skin")]
    public class SkinScriptableObject: ScriptableObject {
        public int id;
        public Challenge challenge;
        public SkeletonDataAsset spineSkeletonAsset;
        public int requiredRewardedVideoCount;

        // check if method count is fulfilled if yes return true
        //  or if you have unlocked it by ads
        public bool IsChallengeCompleted() {
            // Example: a Level challenge with count 10 is met at MaxLevel 12, and a skin that
            // needs 3 videos is also met once skinVideosWatched[id] reaches 3. The id must be a
            // valid index into skinVideosWatched.
            return GetChallengeCurrentProgress() >= challenge.count || 
                ProgressManager.ProgressData.skinVideosWatched[id] >= requiredRewardedVideoCount;
        }

        // what is your progress in current challenge type
        // looks at player progress and returns progress int
        public int GetChallengeCurrentProgress() {
            int currentCount = 0;

            switch(challenge.challengeType) {
                case Challenges.None:
                    // None always yields 0, so such a challenge is met only when its count is 0 or
                    // less, or through videos.
                    currentCount = 0;
                    break;
                case Challenges.ScoreInOneGame:
                    currentCount = ProgressManager.ProgressData.MaxScore;
                    break;
                case Challenges.Level:
                    currentCount = ProgressManager.ProgressData.MaxLevel;
                    break;
                case Challenges.Wires:
                    currentCount = ProgressManager.ProgressData.AccumulativeWires;
                    break;
                case Challenges.GameStartCount:
                    currentCount = ProgressManager.ProgressData.AccumulativeGameStarts;
                    break;
                case Challenges.ConsecutivePlayDays:
                    currentCount = ProgressManager.ProgressData.MaxConsecutivePlayDays;
                    break;
                case Challenges.ResetCount:
                    currentCount = ProgressManager.ProgressData.ResetCount;
                    break;
            }

            return currentCount;
        }
    }

    [Serializable]
    public class Challenge {
        public Challenges challengeType;
        public int count;

        public string description;
    }

    public enum Challenges {
        None,
        ScoreInOneGame,
        Level,
        Wires,
        GameStartCount,
        ConsecutivePlayDays,
        ResetCount
    }
}
