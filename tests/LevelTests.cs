/*
 * Drives level play with taps timed by Play.TapWhen. One test follows the finish line from its
 * appearance at score 10 through the slow-motion break. The other checks that breaking the line
 * raises the level and shows the level-up screen, plus the rate-us panel when the saved best level
 * is five.
 */
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Objects;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LevelTests
    {
        [Fact]
        public void TheFinishLineSpawnsAtTheRequiredScoreAndAWireCrossingItBreaksIt()
        {
            var s = Play.Playing();
            // Each open tap passes a wire through the opening. The finish line must stay absent
            // until the score reaches 10.
            while (int.Parse(Session.Value(s.Show(), "ScoreInGame")) < 10)
            {
                Assert.Null(Play.Find("Horizontal line"));
                Play.TapWhen(s, open: true);
            }
            var line = Play.Find("Horizontal line");
            Assert.Equal("LevelEndLine", line.tag);
            Assert.True(line.transform.position.y > Play.Where("Player").y);

            // A settleFrames of 0 returns at once, so Until can stop on the frame the break sound
            // prints and the slow-motion window is still observed. Otherwise Until waits for the
            // next tappable moment.
            while (!s.Lines.Contains("sound: LineBreak"))
            {
                Play.TapWhen(s, open: true, settleFrames: 0);
                Play.Until(s, () => s.Lines.Contains("sound: LineBreak") || Play.CanTap);
            }
            // Three frames after the break, time runs at 0.2, the emitter is active and
            // ColorSetIndex has moved to 1.
            s.Do("frames 3");
            Assert.Equal(0.2f, Time.timeScale);
            Assert.NotNull(Play.Find("LineEmitter(Clone)"));
            Assert.Equal(1, PlayerPrefs.GetInt("ColorSetIndex"));
            var half = Play.Find("Shrinking Left Line").GetComponent<SpriteRenderer>();
            float width = half.size.x;
            // After 30 frames the left half is narrower. After 120 frames time is back at 1, the
            // half has zero width and the emitter is gone.
            s.Do("frames 30");
            Assert.True(half.size.x < width);
            s.Do("frames 90");
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(0f, half.size.x);
            Assert.Null(Play.Find("LineEmitter(Clone)"));
            // Continue returns to play without printing the success or fail sound.
            var printed = s.Do("click Continue", "show", "frames 60");
            Assert.Equal("Playing", Session.Value(printed, "mode"));
            Assert.DoesNotContain(printed, l => l == "sound: Success" || l == "sound: Fail");
        }

        [Fact]
        public void TheWireThatBrokeTheFinishLineLevelsUpAndAtBestLevelFiveRateUsShowsToo()
        {
            // The saved MaxLevel of 5 is what brings the rate-us panel up together with the
            // level-up canvas.
            var s = new Session(before: () =>
            {
                Play.SkipTutorial();
                Play.SaveProgress(p => p.MaxLevel = 5);
            });
            s.Do("frames 120", "click Play", "frames 60");
            while (!s.Lines.Contains("sound: LineBreak")) Play.TapWhen(s, open: true);
            var printed = s.Do("frames 60", "show");
            Assert.Equal("LevelUp", Session.Value(printed, "mode"));
            Assert.Equal("CanvasLevelUp, RateUsPanel", Session.Value(printed, "screens"));
            Assert.Equal("1", Session.Value(printed, "PassedLevel"));
            Assert.True(int.Parse(Session.Value(printed, "PassedLevelScore")) >= 10);
            Assert.Contains("sound: LevelUp", s.Lines);
            Assert.Equal(2, Play.PlayerData.currentLevel);

            // The first escape returns to play with rate-us still open. The second escape closes
            // only that panel.
            printed = s.Do("key escape", "frames 30", "show");
            Assert.Equal("Playing", Session.Value(printed, "mode"));
            Assert.Equal("CanvasInGame, RateUsPanel", Session.Value(printed, "screens"));
            Assert.Equal("CanvasInGame", Session.Value(s.Do("key escape", "frames 30", "show"), "screens"));
            // A relaunch on the same data folder shows level 2, so the level-up was saved.
            Assert.Equal("2", Session.Value(s.Relaunch().Do("frames 120", "show"), "LevelCurrent"));
        }
    }
}
