/*
 * Launches the game at a saved level and loss count, and reads the values
 * DifficultyManager.instance holds after two frames. These are the required score, speeds, opening
 * scales, booster chain counts, where level lines spawn, and consecutive play days.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Managers;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DifficultyTests
    {
        static DifficultyManager Launch(int level, int losses = 0)
        {
            var s = new Session(before: () => Play.SaveLevel(level, losses));
            s.Do("frames 2");
            return DifficultyManager.instance;
        }

        /// <summary>
        /// From level 12 to 20 the required score rises by 2 a level (65 + 8 × 2 = 81), and from 20
        /// to 40 by 1 a level (81 + 20 = 101).
        /// </summary>
        [Theory]
        [InlineData(12, 65)]
        [InlineData(20, 81)]
        [InlineData(40, 101)]
        public void TheRequiredScoreGrowsByFiveThenTwoThenOneALevel(int level, int required) =>
            Assert.Equal(required, Launch(level).RequiredScoreForNextLevel);

        /// <summary>
        /// Level 100 with no losses gives 7 and 0.05, and level 1 with 20 losses gives 2 and 0.01:
        /// the cases treat these as the bounds.
        /// </summary>
        [Theory]
        [InlineData(1, 0, 2.06f, 0.011f)]
        [InlineData(10, 5, 2.21f, 0.017f)]
        [InlineData(1, 20, 2f, 0.01f)]
        [InlineData(100, 0, 7f, 0.05f)]
        public void SpeedsRiseWithTheLevelEaseWithLossesAndStayInTheirBounds(int level, int losses, float angular, float vertical)
        {
            var d = Launch(level, losses);
            Assert.Equal(angular, d.angularSpeed, 3);
            Assert.Equal(vertical, d.verticalSpeed, 4);
        }

        [Theory]
        [InlineData(1, 0, 1.48f)]
        [InlineData(60, 0, 0.5f)]
        [InlineData(10, 10, 1.5f)]
        public void TheOpeningScaleShrinksWithTheLevelGrowsWithLossesAndIsSometimesWider(int level, int losses, float baseScale)
        {
            var d = Launch(level, losses);
            // Sixty rounded draws must yield exactly base, base × 1.3 and base × 1.15, so each
            // must come up at least once and nothing else may. Level 1 gives 1.48, 1.924 and
            // 1.702.
            var seen = new HashSet<float>(Enumerable.Range(0, 60).Select(_ => (float)System.Math.Round(d.GetNextSubCircleScale(), 3)));
            Assert.Equal(new HashSet<float> { baseScale, (float)System.Math.Round(baseScale * 1.3f, 3), (float)System.Math.Round(baseScale * 1.15f, 3) }, seen);
        }

        [Theory]
        [InlineData(5, 0, 1)]
        [InlineData(12, 9, 1)]
        [InlineData(13, 0, 2)]
        [InlineData(13, 3, 3)]
        [InlineData(25, 7, 4)]
        [InlineData(26, 0, 3)]
        public void BoosterChainsPerLevelGrowWithTheLevelAndWithLossesPastLevelTwelve(int level, int losses, int boosters)
        {
            var d = Launch(level, losses);
            // maxBoosterCount is private and is read by reflection, so renaming that field breaks
            // this test.
            Assert.Equal(boosters, typeof(DifficultyManager).GetField("maxBoosterCount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(d));
        }

        [Theory]
        [InlineData(12, new[] { 65 }, new[] { true })]
        [InlineData(13, new[] { 23, 45, 67 }, new[] { false, false, true })]
        public void LinesSpawnAtTheRequiredScoreAndFromLevelThirteenAtEachThird(int level, int[] scores, bool[] finish)
        {
            var d = Launch(level);
            var spawnedAt = new List<(int score, bool finish)>();
            for (int score = 1; score <= scores.Last() + 3; score++)
            {
                d.IncreaseScore();
                // Skipping the lines already recorded picks out only those spawned by this
                // IncreaseScore call, which counts on the scene listing older lines first.
                foreach (var line in Engine.SceneObjects().Where(g => g.name == "Horizontal line").Skip(spawnedAt.Count))
                {
                    spawnedAt.Add((d.CurrentScore, line.CompareTag("LevelEndLine")));
                }
            }
            // At level 13 the required score is 67, and 23 and 45 are the first scores past one
            // third and two thirds of it. Only the line at 67 carries the LevelEndLine tag.
            Assert.Equal(scores.Zip(finish).ToList(), spawnedAt);
        }

        [Theory]
        [InlineData(10, 3)]
        [InlineData(30, 4)]
        [InlineData(50, 0)]
        public void ALaunchADayAfterTheLastCountsAPlayDayAndTwoDaysLaterStartsAgain(double hours, int days)
        {
            // Saved with 3 play days, a launch 10 hours later keeps 3. At 30 hours it counts a
            // fourth day and sets the best to 4, and at 50 hours it resets to 0.
            var s = new Session(before: () => Play.SaveLevel(1, hoursSinceLastPlay: hours, playDays: 3));
            s.Do("frames 2");
            Assert.Equal(days, DifficultyManager.instance.ConsecutivePlayDays);
            Assert.Equal(days == 4 ? 4 : 0, Play.Progress.MaxConsecutivePlayDays);
        }
    }
}
