using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Managers;
using Assets.Scripts.Tools;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>What a player reads off the screen to time a tap, taken from the example's scene.</summary>
    static class Play
    {
        public static GameObject Find(string name) => Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public static Vector3 Where(string name) => Find(name).transform.position;

        /// <summary>Degrees between the next platform's opening and the player, seen from that platform.</summary>
        public static float OpeningAngle()
        {
            var sub = Find("SubPlatform").transform;
            var center = sub.parent.position;
            return Vector3.Angle(sub.position - center, Where("Player") - center);
        }

        public static bool CanTap => GameState.Mode == GameState.GameMode.Start || GameState.Mode == GameState.GameMode.Playing;

        /// <summary>Waits until the opening faces the player (or faces away), then taps and lets the wire land.</summary>
        public static void TapWhen(Session s, bool open, int settleFrames = 40)
        {
            for (int i = 0; i < 1200; i++)
            {
                if (CanTap && Find("SubPlatform") != null)
                {
                    float angle = OpeningAngle();
                    if (open ? angle < 30 : angle > 165)
                    {
                        s.Do("tap", "frames " + settleFrames);
                        return;
                    }
                }
                s.Do("frames 1");
            }
            Assert.Fail("the opening never came round");
        }

        /// <summary>Runs frames until the condition holds.</summary>
        public static void Until(Session s, System.Func<bool> condition, int maxFrames = 1200)
        {
            for (int i = 0; i < maxFrames && !condition(); i++) s.Do("frames 1");
            Assert.True(condition());
        }

        public static void SkipTutorial() => PlayerPrefs.SetInt("TutorialPlayed", 1);

        /// <summary>A launch past the tutorial, with Play clicked and the first wire linked.</summary>
        public static Session Playing(int seed = 1)
        {
            var s = new Session(seed: seed, before: SkipTutorial);
            s.Do("frames 120", "click Play", "frames 60");
            return s;
        }

        /// <summary>Saves the player's data as a run at that level left it, and skips the tutorial.</summary>
        public static void SaveLevel(int level, int losses = 0, double hoursSinceLastPlay = 0, int playDays = 0)
        {
            var data = new PlayerData { currentLevel = level, consecutiveDays = playDays, lastPlayDateTime = System.DateTime.Now.AddHours(-hoursSinceLastPlay) };
            for (int i = 0; i < losses; i++) data.Lost();
            StateSerializer.SaveData(data, "PlayerData");
            SkipTutorial();
        }

        /// <summary>Saves the progress data as an earlier run left it.</summary>
        public static void SaveProgress(System.Action<ProgressData> change)
        {
            var data = new ProgressData();
            change(data);
            StateSerializer.SaveData(data, "ProgressData");
        }

        public static PlayerData PlayerData => (PlayerData)StateSerializer.LoadData("PlayerData");

        public static ProgressData Progress => (ProgressData)StateSerializer.LoadData("ProgressData");
    }
}
