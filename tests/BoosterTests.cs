/*
 * Checks that from level 5 a tap onto a booster platform links on through its chain, counting the
 * chained links by Success sounds and by the score they add.
 */
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Managers;
using Xunit;

namespace Tests
{
    public class BoosterTests
    {
        static int Score(Session s) => int.Parse(Session.Value(s.Show(), "ScoreInGame"));

        [Fact]
        public void FromLevelFiveASuccessOnABoosterLinksOnThroughItsChainScoringThreeEach()
        {
            var s = new Session(before: () => Play.SaveLevel(5));
            s.Do("frames 120", "click Play", "frames 60");
            int NextSubs() => Play.Find("SubPlatform").transform.parent.GetComponentsInChildren<UnityEngine.Transform>().Count(t => t.name == "SubPlatform");
            while (NextSubs() != 3) Play.TapWhen(s, open: true);
            Assert.True(Score(s) >= 15);
            Assert.NotNull(Play.Find("Booster Wire"));
            int before = Score(s);
            int successes = s.Lines.Count(l => l == "sound: Success");
            Play.TapWhen(s, open: true, settleFrames: 240);
            // Minus one removes the Success of the tap's own link. At 3 points per chained link,
            // what remains of the score gain must lie between 1 and 5.
            int chain = s.Lines.Count(l => l == "sound: Success") - successes - 1;
            Assert.InRange(chain, 2, 4);
            Assert.InRange(Score(s) - before - 3 * chain, 1, 5);
        }
    }
}
