/*
 * Exercises the menu's side panels: the settings toggles and their persistence, the social links
 * and leaderboard, and rate-us from its button and from the daily and in-play triggers. It also
 * covers the order in which escape closes panels before the quit dialog. Each test may seed
 * PlayerPrefs or saved progress before boot, then reads printed lines, active scene objects and
 * PlayerPrefs. Relaunch reuses the data folder, so the next session sees what the previous one
 * saved.
 */
using System;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PanelTests
    {
        /// <summary>
        /// Returns the name of the sprite on the button's Image, which is how toggle icons are
        /// compared. Play.Find sees only active objects, so the button must be on screen.
        /// </summary>
        static string Icon(string button) => Play.Find(button).GetComponent<Image>().sprite.name;

        [Fact]
        public void SettingsMuteAndVibrationToggleAreSavedAndTheirIconsFollow()
        {
            var s = new Session(before: Play.SkipTutorial);
            var printed = s.Do("frames 120", "click Settings", "frames 60", "show");
            Assert.Contains("SettingsPanel", Session.Value(printed, "screens"));
            // Both settings start on in a fresh save, so one click each turns them off.
            s.Do("click Audio", "click Vibration");
            Assert.Equal("Audio Off", Icon("Audio"));
            Assert.Equal("Vibration Off", Icon("Vibration"));
            // Clicking the panel object itself closes it.
            Assert.DoesNotContain("SettingsPanel", Session.Value(s.Do("click SettingsPanel", "frames 60", "show"), "screens"));

            s = s.Relaunch();
            s.Do("frames 120", "click Settings", "frames 60");
            Assert.Equal("Audio Off", Icon("Audio"));
            Assert.Equal("Vibration Off", Icon("Vibration"));
            // Turning audio on prints no click sound, while the next click, made with audio on,
            // does. The click sound therefore depends on the audio state before the toggle.
            Assert.DoesNotContain("sound: UIButtonClick", s.Do("click Audio"));
            Assert.Equal("Audio On", Icon("Audio"));
            Assert.Contains("sound: UIButtonClick", s.Do("click Audio"));
            // The mark limits the check to output from here on. With audio and vibration both off,
            // losing a life must print no sound line and no vibrate line.
            int mark = s.Lines.Count;
            s.Do("click SettingsPanel", "frames 60", "click Play", "frames 60");
            // With open false, the tap comes when the opening faces away, so the wire misses and a
            // life is lost.
            Play.TapWhen(s, open: false);
            Assert.Equal("1", Session.Value(s.Show(), "lives"));
            Assert.DoesNotContain(System.Linq.Enumerable.Skip(s.Lines, mark), l => l.StartsWith("sound:") || l == "vibrate");
        }

        [Fact]
        public void TheSocialPanelOpensPagesAndTheLeaderboardWithTheReportedBest()
        {
            var s = new Session(before: Play.SkipTutorial);
            // Each social button prints its url line. The leaderboard line shows the reported
            // best, which is 0 on a fresh save.
            var printed = s.Do("frames 120", "click Social", "frames 60", "show", "click Twitter", "click Facebook", "click Instagram");
            Assert.Contains("SocialPanel", Session.Value(printed, "screens"));
            Assert.Contains("url: https://twitter.com/examplestudio", printed);
            Assert.Contains("url: https://web.facebook.com/examplestudio/", printed);
            Assert.Contains("url: https://www.instagram.com/examplestudiogames/", printed);
            Assert.Contains("leaderboard: YOUR_LEADERBOARD_ID: 1. Player 0", s.Do("click Leaderboard"));

            s.Do("click SocialPanel", "frames 60", "click Play", "frames 60");
            // One open tap scores a point and reports it. After 1500 idle frames and a click on
            // EndPanel, the leaderboard shows 1.
            Play.TapWhen(s, open: true);
            Assert.Contains("log: Score reported successfully", s.Lines);
            s.Do("frames 1500", "click EndPanel", "frames 60");
            Assert.Contains("leaderboard: YOUR_LEADERBOARD_ID: 1. Player 1", s.Do("click Leaderboard"));
        }

        [Fact]
        public void RateUsShowsFromItsButtonAndFiveStarsOpenTheStorePage()
        {
            var s = new Session();
            var printed = s.Do("frames 120", "click RateUs", "frames 30", "show");
            Assert.Contains("RateUsPanel", Session.Value(printed, "screens"));
            s.Do("click Star3");
            // Three stars light exactly three active Heart objects. Cancelling closes the panel
            // and leaves Rated at 0.
            Assert.Equal(3, System.Linq.Enumerable.Count(Engine.SceneObjects(), g => g.name == "Heart" && g.activeInHierarchy));
            s.Do("click RateCancel", "frames 30");
            Assert.Null(Play.Find("RateUsPanel"));
            Assert.Equal(0, PlayerPrefs.GetInt("Rated"));

            // Five stars and submit open the store page, store Rated as 1 and close the panel.
            printed = s.Do("click RateUs", "frames 30", "click Star5", "click RateSubmit", "frames 30");
            Assert.Contains("url: https://play.google.com/store/apps/details?id=com.examplestudio.minionwire", printed);
            Assert.Equal(1, PlayerPrefs.GetInt("Rated"));
            Assert.Null(Play.Find("RateUsPanel"));
        }

        [Fact]
        public void RateUsShowsOnceADayFromTheMenuAndTheNativeDialogAfterThreeSkinsUnlockedInPlay()
        {
            // A last show 25 hours ago is more than a day back, so rate-us opens at launch. A
            // relaunch on the same data does not open it again.
            var s = new Session(before: () => Play.SaveProgress(p => p.LastRateUsShowDateTime = DateTime.Now.AddHours(-25)));
            Assert.Contains("RateUsPanel", Session.Value(s.Do("frames 120", "show"), "screens"));
            Assert.DoesNotContain("RateUsPanel", Session.Value(s.Relaunch().Do("frames 120", "show"), "screens"));

            // A saved count of three in-game opened skins makes the native dialog appear within
            // two frames. Yes opens the store page, and the next launch prints no dialog.
            s = new Session(before: () => PlayerPrefs.SetInt("IngameOpenedSkinsCount", 3));
            Assert.Contains("dialog: Rate us: Enjoying the game? Rate it on the store! [yes/no]", s.Do("frames 2"));
            Assert.Contains("url: https://play.google.com/store/apps/details?id=com.examplestudio.minionwire", s.Do("dialog yes"));
            Assert.DoesNotContain(s.Relaunch().Do("frames 2"), l => l.StartsWith("dialog:"));
        }

        [Fact]
        public void EscapeClosesThePanelsInOrderThenAsksToExitAndYesQuits()
        {
            var s = new Session();
            // Escape closes settings, then social.
            s.Do("frames 120", "click Settings", "frames 60", "key escape", "frames 60");
            Assert.Null(Play.Find("SettingsPanel"));
            s.Do("click Social", "frames 60", "key escape", "frames 60");
            Assert.Null(Play.Find("SocialPanel"));
            // On the skins screen, the first escape closes only a locked skin's challenge panel,
            // and the second closes the skins canvas.
            s.Do("click Skins", "frames 60", "click LockedButton 0", "frames 30", "key escape", "frames 30");
            Assert.Null(Session.Value(s.Show(), "ChallengeDescription"));
            Assert.NotNull(Play.Find("CanvasSkins"));
            s.Do("key escape", "frames 60");
            Assert.Null(Play.Find("CanvasSkins"));
            s.Do("click RateUs", "frames 30", "key escape", "frames 30");
            Assert.Null(Play.Find("RateUsPanel"));

            // With no panel left open, escape asks to quit, and yes prints quit and sets
            // Engine.QuitRequested.
            Assert.Contains("dialog: Exit: Do you want to quit? [yes/no]", s.Do("key escape"));
            Assert.Contains("quit", s.Do("dialog yes"));
            Assert.True(Engine.QuitRequested);

            // Two saved starts make this run the third, so the end popup announces the unlocked
            // skin. Escape hides the popup and leaves PopupSkins not interactable.
            s = new Session(before: () =>
            {
                Play.SkipTutorial();
                Play.SaveProgress(p => p.AccumulativeGameStarts = 2);
            });
            Assert.Equal("Play 3 games", Session.Value(s.Do("frames 120", "click Play", "frames 1500", "show"), "UnlockedSkinDescription"));
            Assert.Null(Session.Value(s.Do("key escape", "frames 60", "show"), "UnlockedSkinDescription"));
            Assert.Contains("click: PopupSkins is not interactable", s.Do("click PopupSkins"));
        }
    }
}
