/*
 * Plays the game through Session scripts and checks its core loop: starting a game, the tutorial,
 * scoring and combos, misses and lives, game over with its percent and best score, and the return
 * to the menu. Play.Playing and Play.TapWhen drive a game to a state, and the checks read printed
 * values, scene positions and saved progress.
 */
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GameTests
    {
        [Fact]
        public void PlayStartsAGameAndTheFirstWireLinksByItself()
        {
            var s = new Session();
            var printed = s.Do("frames 120", "click Play", "frames 60", "show");
            Assert.Equal("Start", Session.Value(printed, "mode"));
            Assert.Equal("CanvasInGame", Session.Value(printed, "screens"));
            Assert.Equal("0", Session.Value(printed, "ScoreInGame"));
            // The first link is made without a tap, so its Success sound is already printed.
            Assert.Contains("sound: Success", printed);
            Assert.True(Engine.SceneObjects().Count(g => g.name == "Platform(Clone)" && g.transform.position.y > Play.Where("Player").y) >= 2);
            // One click on Play counts one saved game start.
            Assert.Equal(1, Play.Progress.AccumulativeGameStarts);
        }

        [Fact]
        public void TutorialHasTwoStillPlatformsAndTheCameraClimbsOnlyAfterTheSixthLink()
        {
            var s = new Session();
            s.Do("frames 120", "click Play", "frames 60");
            var platforms = Engine.SceneObjects().Where(g => g.name == "Platform(Clone)" && g.transform.position.y > Play.Where("Player").y).Take(2).ToList();
            // The first tutorial platform sits right of centre and the second left of it.
            Assert.True(platforms[0].transform.position.x > 0 && platforms[1].transform.position.x < 0);
            var opening = Play.Find("SubPlatform").transform.position;
            Assert.NotNull(Play.Find("TutorialHand"));
            // During the tutorial the opening does not move, so 90 frames leave it where it was.
            s.Do("frames 90");
            Assert.Equal(opening, Play.Find("SubPlatform").transform.position);

            // With the automatic link, these two taps and the two below make five links, and both
            // the camera and the TutorialPlayed flag must still wait.
            s.Do("tap", "frames 40", "tap", "frames 40");
            Assert.Null(Play.Find("TutorialHand"));
            for (int i = 0; i < 2; i++) Play.TapWhen(s, open: true);
            float y = Play.Where("Main Camera").y;
            Assert.Equal(0, PlayerPrefs.GetInt("TutorialPlayed"));
            s.Do("frames 60");
            Assert.Equal(y, Play.Where("Main Camera").y);

            // This sixth link sets TutorialPlayed to 1, and only from now does the camera climb.
            Play.TapWhen(s, open: true);
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialPlayed"));
            y = Play.Where("Main Camera").y;
            s.Do("frames 60");
            Assert.True(Play.Where("Main Camera").y > y);
        }

        [Fact]
        public void ALinkThatMeetsTheOpeningScoresMovesThePlayerAndTwoQuickLinksMakeACombo()
        {
            var s = new Session();
            s.Do("frames 120", "click Play", "frames 60");
            var next = Play.Find("SubPlatform").transform.parent.position;
            var printed = s.Do("tap", "frames 40", "show");
            Assert.Contains("sound: Success", printed);
            Assert.Equal("1", Session.Value(printed, "ScoreInGame"));
            // The player is moved onto the platform whose opening it met, at that platform's
            // position.
            Assert.Equal(next, Play.Where("Player"));
            // Two wires are counted: the automatic first link plus this tap.
            Assert.Equal(2, Play.Progress.AccumulativeWires);

            // A second link within 20 frames scores 2 rather than 1, taking the score from 1 to 3,
            // and shows a 2x combo.
            printed = s.Do("tap", "frames 20", "show");
            Assert.Equal("3", Session.Value(printed, "ScoreInGame"));
            Assert.Equal("2x", Session.Value(printed, "ComboText(Clone)"));
        }

        [Fact]
        public void ALinkOntoAPlatformOfTheSmallestScaleLands()
        {
            var s = Play.Playing(3);
            while (Play.Find("SubPlatform").transform.parent.localScale.x > 1.51f) Play.TapWhen(s, open: true);
            // After tapping until the next platform's scale is at most 1.51, mark keeps the line
            // count so that the Success check reads only what the last tap printed.
            int mark = s.Lines.Count;
            Play.TapWhen(s, open: true);
            Assert.Equal("Playing", Session.Value(s.Show(), "mode"));
            Assert.Contains("sound: Success", s.Lines.Skip(mark));
        }

        [Fact]
        public void AMissedLinkCostsHalfAHeartAndPlayGoesOn()
        {
            var s = Play.Playing();
            // A game starts with 2 lives, and a miss takes one.
            Assert.Equal("2", Session.Value(s.Show(), "lives"));
            var player = Play.Where("Player");

            Play.TapWhen(s, open: false);
            var printed = s.Show();
            Assert.Contains("sound: Fail", s.Lines);
            Assert.Contains("vibrate", s.Lines);
            Assert.Equal("1", Session.Value(printed, "lives"));
            Assert.Equal("Playing", Session.Value(printed, "mode"));
            Assert.Equal(player, Play.Where("Player"));
            Assert.NotNull(Play.Find("Broken Heart"));

            Play.TapWhen(s, open: true);
            Assert.Equal("1", Session.Value(s.Show(), "ScoreInGame"));
        }

        [Fact]
        public void LosingTheLastHalfHeartEndsTheGameAndSavesTheLoss()
        {
            var s = Play.Playing();
            // One link then two misses use up both lives, and 90 settle frames let the end screen
            // come up.
            Play.TapWhen(s, open: true);
            Play.TapWhen(s, open: false);
            Play.TapWhen(s, open: false, settleFrames: 90);
            var printed = s.Show();
            Assert.Equal("End", Session.Value(printed, "mode"));
            Assert.Equal("CanvasEndGame", Session.Value(printed, "screens"));
            Assert.Equal("1", Session.Value(printed, "ScoreEnd"));
            Assert.Equal("1", Session.Value(printed, "LevelEndCurrent"));
            // At 1 point no percent label value is printed.
            Assert.Null(Session.Value(printed, "LevelEndPercent"));
            Assert.NotNull(Play.Find("NewBest"));
            Assert.Equal(1, Play.PlayerData.LossCount);
        }

        [Fact]
        public void AGameOverFromSixtyPercentOfTheLevelShowsTheShareCompleted()
        {
            var s = Play.Playing(2);
            while (int.Parse(Session.Value(s.Show(), "ScoreInGame")) < 8) Play.TapWhen(s, open: true);
            int score = int.Parse(Session.Value(s.Show(), "ScoreInGame"));
            Assert.True(score < 10);
            Play.TapWhen(s, open: false);
            Play.TapWhen(s, open: false, settleFrames: 90);
            // The loop stops at 8 or 9 points, giving (int)(8 × 8.2) = 65% or (int)(9 × 8.2) =
            // 73%.
            Assert.Equal((int)(score * 8.2f) + "% COMPLETED", Session.Value(s.Show(), "LevelEndPercent"));
        }

        [Fact]
        public void WaitingWhileTheCameraClimbsPastThePlayerEndsTheGame()
        {
            var s = Play.Playing();
            Assert.Equal("Start", Session.Value(s.Show(), "mode"));
            // Idling for 1500 frames lets the camera climb past the player, which ends the game
            // with a score of 0 and a best of 0.
            s.Do("frames 1500");
            var printed = s.Show();
            Assert.Equal("End", Session.Value(printed, "mode"));
            Assert.Equal("0", Session.Value(printed, "ScoreEnd"));
            Assert.Equal("0", Session.Value(printed, "LastBestScore"));
        }

        [Fact]
        public void ClickingTheEndPanelAfterASecondShowsTheMenuWithTheNewBestAlsoOnTheNextRun()
        {
            var s = Play.Playing();
            Play.TapWhen(s, open: true);
            Play.TapWhen(s, open: false);
            // After one settle frame and 45 more, the end panel is still too early to take a
            // click. After 60 more frames it opens the menu showing the new best.
            Play.TapWhen(s, open: false, settleFrames: 1);
            Assert.Contains("click: EndPanel is not interactable", s.Do("frames 45", "click EndPanel"));
            var printed = s.Do("frames 60", "click EndPanel", "frames 60", "show");
            Assert.Equal("Menu", Session.Value(printed, "mode"));
            Assert.Equal("1", Session.Value(printed, "BestScore"));

            // The best score is still shown after a relaunch.
            printed = s.Relaunch().Do("frames 120", "show");
            Assert.Equal("1", Session.Value(printed, "BestScore"));
        }
    }
}
