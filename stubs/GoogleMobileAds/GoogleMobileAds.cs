// Stand-in for the Google Mobile Ads plug-in (AdMob): banner and interstitial ads that load at once and
// print what the player would see.
namespace GoogleMobileAds.Api
{
    using UnityEngine;

    public enum AdPosition { Top, Bottom }

    public sealed class AdSize
    {
        readonly string name;

        AdSize(string name) { this.name = name; }

        public static readonly AdSize Banner = new AdSize("banner");
        public static readonly AdSize SmartBanner = new AdSize("smart banner");

        public override string ToString() => name;
    }

    public sealed class AdRequest
    {
        public sealed class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public static class MobileAds
    {
        public static void Initialize(string appId) => Engine.Print("ad: AdMob initialized (" + appId + ")");
    }

    public sealed class BannerView
    {
        readonly string adUnitId;
        readonly AdSize size;
        readonly AdPosition position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            size = adSize;
            this.position = position;
        }

        public void LoadAd(AdRequest request) =>
            Engine.Print("ad: " + size + " requested (" + adUnitId + ") and shown at the " + position.ToString().ToLowerInvariant());

        public void Hide() => Engine.Print("ad: banner hidden");

        public void Destroy() => Engine.Print("ad: banner destroyed");
    }

    public sealed class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        /// <summary>
        /// Loading succeeds at once here, so IsLoaded is true right after LoadAd. The real plug-in
        /// loads the ad over the network, and IsLoaded stays false until the ad arrives.
        /// </summary>
        public void LoadAd(AdRequest request) => loaded = true;

        public bool IsLoaded() => loaded;

        public void Show()
        {
            Engine.Print("ad: interstitial shown (" + adUnitId + ")");
            loaded = false;
        }
    }
}
