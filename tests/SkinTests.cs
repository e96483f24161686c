/*
 * Checks the skins screen and its unlock rules. It covers opening and closing the grid, choosing
 * an unlocked skin that survives a relaunch, and a locked skin's challenge panel and rewarded
 * videos. It also covers unlocks earned in play or by a reset, and how each challenge type reads
 * its progress. Saved progress and levels are seeded through the before action, and results are
 * read from show output, active scene objects, PlayerPrefs and saved data.
 */
using System.Linq;
using Assets.Scripts.Managers;
using Assets.Scripts.ScriptableObjects;
using Spine.Unity;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SkinTests
    {
        /// <summary>
        /// Returns the skeleton data asset name on the active Skin object, used as the name of the
        /// skin the player wears.
        /// </summary>
        static string SkinOfPlayer => Play.Find("Skin").GetComponent<SkeletonAnimation>().skeletonDataAsset.name;

        [Fact]
        public void TheSkinsButtonOpensTheGridAndBackOrEscapeClosesIt()
        {
            var s = new Session();
            var printed = s.Do("frames 120", "click Skins", "frames 60", "show");
            Assert.Equal("CanvasTitle, CanvasSkins", Session.Value(printed, "screens"));
            var grid = Play.Find("SkinsGrid").transform;
            // A fresh save fills seven cells: one unlocked, six locked. The highlight sits over
            // the unlocked cell and is not scaled to zero.
            Assert.Equal(7, grid.childCount);
            Assert.Equal(6, grid.Cast<Transform>().Count(t => t.name == "SkinLocked(Clone)"));
            Assert.Equal(Play.Where("UnlockedSkin"), Play.Where("SelectionHighlight"));
            Assert.NotEqual(Vector3.zero, Play.Find("SelectionHighlight").transform.localScale);

            // Back and escape both return to the menu canvases.
            Assert.Equal("CanvasTitle, CanvasMenu", Session.Value(s.Do("click Back", "frames 60", "show"), "screens"));
            s.Do("click Skins", "frames 60");
            Assert.Equal("CanvasTitle, CanvasMenu", Session.Value(s.Do("key escape", "frames 60", "show"), "screens"));
        }

        [Fact]
        public void ClickingAnUnlockedSkinChoosesItForThisAndTheNextRun()
        {
            var s = new Session(before: () => Play.SaveProgress(p => p.AccumulativeGameStarts = 3));
            s.Do("frames 120", "click Skins", "frames 60");
            // Three saved starts unlock a second skin, and its notification shows until the skin
            // is chosen.
            Assert.NotNull(Play.Find("Notification"));
            // The second unlocked cell holds Skin 4. Choosing it hides the notification and stores
            // 4 in SelectedSkinIndex.
            s.Do("click UnlockedSkin 1", "frames 30");
            Assert.Equal("Skin 4", SkinOfPlayer);
            Assert.Null(Play.Find("Notification"));
            Assert.Equal(4, PlayerPrefs.GetInt("SelectedSkinIndex"));

            // The relaunch reads the saved selection, so the player wears Skin 4 again.
            s = s.Relaunch();
            s.Do("frames 120");
            Assert.Equal("Skin 4", SkinOfPlayer);
        }

        [Fact]
        public void ALockedSkinShowsItsChallengeAndBackClosesThePanel()
        {
            // A best score of 6 against a target of 15 reads 6/15, with two videos as the other
            // way to unlock.
            var s = new Session(before: () => Play.SaveProgress(p => p.MaxScore = 6));
            var printed = s.Do("frames 120", "click Skins", "frames 60", "click LockedButton 0", "frames 30", "show");
            Assert.Equal("Score 15 in one game", Session.Value(printed, "ChallengeDescription"));
            Assert.Equal("6/15", Session.Value(printed, "ChallengeProgress"));
            Assert.Equal("2", Session.Value(printed, "VideosLeft"));

            // Back closes only the challenge panel and leaves the grid. The video button then
            // cannot be clicked.
            printed = s.Do("click Back", "frames 60", "show");
            Assert.Null(Session.Value(printed, "ChallengeDescription"));
            Assert.Contains("CanvasSkins", Session.Value(printed, "screens"));
            Assert.Contains("click: VideoButton is not interactable", s.Do("click VideoButton"));
        }

        [Fact]
        public void RewardedVideosLowerTheCountUntilTheSkinUnlocksAndIsChosen()
        {
            var s = new Session();
            s.Do("frames 120", "click Skins", "frames 60", "click LockedButton 0", "frames 30");
            // Each watched video is counted per skin id in skinVideosWatched, here id 1, and
            // VideosLeft drops from 2 to 1. The second video unlocks the skin and selects it.
            var printed = s.Do("click VideoButton", "frames 30", "show");
            Assert.Contains("ad: Unity Ads video shown (rewardedVideo) and watched to the end", printed);
            Assert.Equal("1", Session.Value(printed, "VideosLeft"));
            Assert.Equal(1, Play.Progress.skinVideosWatched[1]);

            s.Do("click VideoButton", "frames 30");
            Assert.Equal(2, Play.Find("SkinsGrid").transform.Cast<Transform>().Count(t => t.name == "SkinUnlocked(Clone)"));
            Assert.Equal("Skin 1", SkinOfPlayer);
            Assert.Equal(1, PlayerPrefs.GetInt("SelectedSkinIndex"));
        }

        [Fact]
        public void MeetingAChallengeInPlayUnlocksTheSkinAndTheEndPopupLeadsToTheSkinsScreen()
        {
            var s = new Session(before: () =>
            {
                Play.SkipTutorial();
                Play.SaveProgress(p => p.AccumulativeGameStarts = 2);
            });
            // Two saved starts make this run the third. The opening popup previews Skin 4 at the
            // anchored origin.
            s.Do("frames 120", "click Play", "frames 90");
            Assert.Equal("Skin 4", Play.Find("InGamePopupSkin").GetComponent<SkeletonGraphic>().skeletonDataAsset.name);
            Assert.Equal(Vector2.zero, Play.Find("InGamePopup").GetComponent<RectTransform>().anchoredPosition);

            // Two closed taps both miss and end the run. The 120 settle frames let the end screen
            // print the unlock text.
            Play.TapWhen(s, open: false);
            Play.TapWhen(s, open: false, settleFrames: 120);
            var printed = s.Show();
            Assert.Equal("End", Session.Value(printed, "mode"));
            Assert.Equal("Play 3 games", Session.Value(printed, "UnlockedSkinDescription"));

            // PopupSkins goes from the end screen to the skins canvas in menu mode. Show prints no
            // BestScore line there, and the new skin is unlocked.
            printed = s.Do("click PopupSkins", "frames 60", "show");
            Assert.Equal("Menu", Session.Value(printed, "mode"));
            Assert.Contains("CanvasSkins", Session.Value(printed, "screens"));
            Assert.Null(Session.Value(printed, "BestScore"));
            Assert.NotNull(Play.Find("UnlockedSkin"));
        }

        [Fact]
        public void ResetIsLockedBelowItsLevelAndThenRestartsAtLevelOneWithOneMoreHalfHeart()
        {
            // At level 29 the text reads 29/30 and Reset cannot be clicked.
            var s = new Session(before: () => Play.SaveLevel(29));
            Assert.Equal("Lvl. 29/30", Session.Value(s.Do("frames 120", "show"), "ResetText"));
            Assert.Contains("click: Reset is not interactable", s.Do("click Reset"));

            s = s.Relaunch(before: () => Play.SaveLevel(30));
            // At level 30 the /30 is dropped and Reset works.
            Assert.Equal("Lvl. 30", Session.Value(s.Do("frames 120", "show"), "ResetText"));
            // Confirming the reset returns to level 1, counts one reset in progress and unlocks
            // the reset skin. The next game then starts with 3 lives.
            var printed = s.Do("click Reset", "frames 60", "click ResetConfirm", "frames 60", "show");
            Assert.Equal("1", Session.Value(printed, "LevelCurrent"));
            Assert.Equal("Reset your progress once", Session.Value(printed, "UnlockedSkinDescription"));
            Assert.Equal(1, Play.Progress.ResetCount);
            Assert.Equal("3", Session.Value(s.Do("click PopupClose", "frames 60", "click Play", "frames 60", "show"), "lives"));
        }

        [Fact]
        public void AResetThatUnlocksNoSkinShowsNoPopupNorAfterALaterGame()
        {
            // Level 40 with one earlier reset and two game starts: this reset unlocks no skin, so
            // the menu shows no popup. The following game still unlocks the three-games skin.
            var s = new Session(before: () =>
            {
                Play.SaveLevel(40);
                Play.SaveProgress(p => { p.ResetCount = 1; p.AccumulativeGameStarts = 2; });
            });
            var printed = s.Do("frames 120", "click Reset", "frames 60", "click ResetConfirm", "frames 60", "show");
            Assert.Equal("CanvasTitle, CanvasMenu", Session.Value(printed, "screens"));
            Assert.Equal("Play 3 games", Session.Value(s.Do("click Play", "frames 1500", "show"), "UnlockedSkinDescription"));
            // Closing that popup and the end panel goes straight back to the menu canvases with no
            // further popup.
            printed = s.Do("click PopupClose", "frames 60", "click EndPanel", "frames 60", "show");
            Assert.Equal("Menu", Session.Value(printed, "mode"));
            Assert.Equal("CanvasTitle, CanvasMenu", Session.Value(printed, "screens"));
        }

        [Fact]
        public void EachChallengeCountsItsOwnProgressAndVideosUnlockToo()
        {
            // Each progress field gets a distinct value so any field read by the wrong challenge
            // type shows up. Skin id 9 has two saved videos.
            new Session(before: () => Play.SaveProgress(p =>
            {
                p.MaxScore = 11;
                p.MaxLevel = 12;
                p.AccumulativeWires = 13;
                p.AccumulativeGameStarts = 14;
                p.MaxConsecutivePlayDays = 15;
                p.ResetCount = 16;
                p.skinVideosWatched[9] = 2;
            })).Do("frames 1");
            // The array is indexed by the challenge type's value: type 0 reads 0, and the rest
            // read 11 to 16 in order. With a count of 12, a reading of 11 is incomplete and a
            // reading of 12 is complete.
            var expected = new[] { 0, 11, 12, 13, 14, 15, 16 };
            foreach (Challenges type in System.Enum.GetValues(typeof(Challenges)))
            {
                var skin = ScriptableObject.CreateInstance<SkinScriptableObject>();
                skin.id = 9;
                skin.challenge = new Challenge { challengeType = type, count = 12 };
                // Three required videos are not met by the two watched. Lowering the requirement
                // to two completes every type, whatever its progress.
                skin.requiredRewardedVideoCount = 3;
                Assert.Equal(expected[(int)type], skin.GetChallengeCurrentProgress());
                Assert.Equal(expected[(int)type] >= 12, skin.IsChallengeCompleted());
                skin.requiredRewardedVideoCount = 2;
                Assert.True(skin.IsChallengeCompleted());
            }
        }
    }
}
