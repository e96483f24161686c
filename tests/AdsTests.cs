/*
 * Runs the game through Session scripts to check when ads appear: an interstitial at a later
 * game-over, a no-ads purchase that the store refuses or accepts, and a large promo shown at
 * game-over on a counted game start. Each test looks in the printed lines for the ad and store
 * messages it expects.
 */
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public class AdsTests
    {
        [Fact]
        public void AnInterstitialShowsAtGameOverOnceAHundredSecondsHavePassedFromLevelTwo()
        {
            // The before callback seeds saved progress at level 2 with a best level of 2, so the
            // run starts past the first level.
            var s = new Session(before: () =>
            {
                Play.SaveLevel(2);
                Play.SaveProgress(p => p.MaxLevel = 2);
            });
            s.Do("frames 5000", "click Play", "frames 60");
            // Two deliberate misses end the first game, and no interstitial may have shown by
            // then.
            Play.TapWhen(s, open: false);
            Play.TapWhen(s, open: false, settleFrames: 60);
            Assert.DoesNotContain(s.Lines, l => l.StartsWith("ad: interstitial"));

            s.Do("frames 60");
            Assert.Contains("ad: banner destroyed", s.Do("click EndPanel"));
            // The second game, left idle for 1500 frames, ends by itself, and its game-over is
            // where the interstitial must appear.
            s.Do("frames 60", "click Play", "frames 60", "frames 1500");
            Assert.Contains("ad: interstitial shown (admob-interstitial)", s.Lines);
        }

        [Fact]
        public void BuyingNoAdsAsksTheStoreWhichAnswersUnpaidSoAdsStay()
        {
            var s = new Session();
            var printed = s.Do("frames 120", "click NoAds", "frames 30", "show");
            Assert.Contains("NoAdsPanel", Session.Value(printed, "screens"));
            Assert.Contains("store: purchase of no_ads failed (unpaid)", s.Do("click BuyNoAds"));
            Assert.DoesNotContain(s.Lines, l => l == "ad: banner hidden");
            s.Do("click NoAdsClose", "frames 30");
            Assert.Null(Play.Find("NoAdsPanel"));
            Assert.Contains(s.Relaunch().Do("frames 2"), l => l.StartsWith("ad: banner requested"));
        }

        [Fact]
        public void APaidPurchaseHidesTheBannerAndTheButtonForGood()
        {
            var s = new Session();
            s.Do("frames 120", "click NoAds", "frames 30");
            // StoreAnswersPaid is static, so it is set back to false right after the purchase to
            // keep later tests on unpaid answers.
            IAPButton.StoreAnswersPaid = true;
            Assert.Contains("ad: banner hidden", s.Do("click BuyNoAds"));
            IAPButton.StoreAnswersPaid = false;
            Assert.Null(Play.Find("NoAds"));
            Assert.DoesNotContain(s.Relaunch().Do("frames 2"), l => l.StartsWith("ad: banner requested"));
        }

        [Fact]
        public void TheLargePromoShowsAtGameOverOnEveryFifthGameStartAndItsClickIsReported()
        {
            var s = new Session(before: () =>
            {
                Play.SkipTutorial();
                // With 3 starts saved, the first Play makes 4 and shows no promo. The second makes
                // 5, and the promo appears at its game-over.
                Play.SaveProgress(p => p.AccumulativeGameStarts = 3);
            });
            Assert.Contains("ad: Tapdaq native ad available (promo, TDNativeAdType2x3Large)", s.Do("frames 120"));
            s.Do("click Play", "frames 1500");
            Assert.Null(Play.Find("LargePromo"));
            s.Do("frames 60", "click EndPanel", "frames 60", "click Play", "frames 1500");
            Assert.NotNull(Play.Find("LargePromo"));
            Assert.Contains("ad: Tapdaq native click (TDNativeAdType2x3Large)", s.Do("click LargePromo"));
        }
    }
}
