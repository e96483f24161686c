/*
 * Boots a fresh session with no saved data and lets it settle for 120 frames. It then checks the
 * menu's printed state, the banner ad request and the authentication log line, all from one
 * launch.
 */
using Xunit;

namespace Tests
{
    public class LaunchTests
    {
        [Fact]
        public void LaunchShowsTheMenuWithTheSavedProgressAndRequestsTheBanner()
        {
            var s = new Session();
            var printed = s.Do("frames 120", "show");
            Assert.Equal("Menu", Session.Value(printed, "mode"));
            Assert.Equal("CanvasTitle, CanvasMenu", Session.Value(printed, "screens"));
            Assert.Equal("0", Session.Value(printed, "BestScore"));
            Assert.Equal("1", Session.Value(printed, "LevelCurrent"));
            Assert.Equal("2", Session.Value(printed, "LevelNext"));
            Assert.Equal("Lvl. 1/30", Session.Value(printed, "ResetText"));
            Assert.Contains(s.Lines, l => l.StartsWith("ad: banner requested"));
            Assert.Contains("log: Authentication successful", s.Lines);
        }
    }
}
