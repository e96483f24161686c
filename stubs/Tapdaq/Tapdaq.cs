// Stand-in for the Tapdaq plug-in: initialization whose config loads on a later frame, native ads that
// become available on a later frame with a blank texture, and impression and click reports.
using System;
using UnityEngine;

namespace Tapdaq
{
    public enum TDNativeAdType { TDNativeAdType1x1Large, TDNativeAdType2x3Large }

    public static class TDNativeAdTypeExtensions
    {
        /// <summary>The ad's size in pixels.</summary>
        public static Vector2 ToVector2(this TDNativeAdType type) =>
            type == TDNativeAdType.TDNativeAdType1x1Large ? new Vector2(500, 500) : new Vector2(640, 960);
    }

    public sealed class TDAdError
    {
        public string message;
    }

    public sealed class TDAdEvent
    {
        readonly TDNativeAdType nativeType;

        internal TDAdEvent(string adType, string tag, TDNativeAdType nativeType)
        {
            this.adType = adType;
            this.tag = tag;
            this.nativeType = nativeType;
        }

        public string adType { get; }
        public string tag { get; }

        public TDNativeAdType GetNativeEventType() => nativeType;
    }

    public sealed class TDNativeAd
    {
        internal TDNativeAdType type;
        internal string tag;

        public Texture2D texture { get; private set; }

        /// <summary>
        /// Makes a blank 4×4 texture and calls back at once, where Tapdaq loads the ad's image.
        /// </summary>
        public void LoadTexture(Action<TDNativeAd> callback)
        {
            texture = new Texture2D(4, 4);
            callback(this);
        }
    }

    public static class TDCallbacks
    {
        public static event Action TapdaqConfigLoaded;
        public static event Action<TDAdError> TapdaqConfigFailedToLoad;
        public static event Action<TDAdEvent> AdAvailable;

        internal static void ConfigLoaded() => TapdaqConfigLoaded?.Invoke();
        internal static void Available(TDAdEvent e) => AdAvailable?.Invoke(e);

        internal static void ResetState()
        {
            TapdaqConfigLoaded = null;
            TapdaqConfigFailedToLoad = null;
            AdAvailable = null;
        }
    }

    public static class AdManager
    {
        static bool initialised;

        public static bool IsInitialised() => initialised;

        /// <summary>
        /// Loading never fails in this stub: TapdaqConfigFailedToLoad is never raised, and the
        /// config loads inside the action passed to Engine.Later.
        /// </summary>
        public static void Init()
        {
            Engine.Print("ad: Tapdaq initializing");
            Engine.Later(() =>
            {
                initialised = true;
                Engine.Print("ad: Tapdaq config loaded");
                TDCallbacks.ConfigLoaded();
            });
        }

        public static void LoadNativeAdvertForTag(string tag, TDNativeAdType type) =>
            Engine.Later(() =>
            {
                Engine.Print("ad: Tapdaq native ad available (" + tag + ", " + type + ")");
                TDCallbacks.Available(new TDAdEvent("NATIVE_AD", tag, type));
            });

        public static TDNativeAd GetNativeAd(TDNativeAdType type, string tag) => new TDNativeAd { type = type, tag = tag };

        public static void SendNativeImpression(TDNativeAd ad) => Engine.Print("ad: Tapdaq native impression (" + ad?.type + ")");

        public static void SendNativeClick(TDNativeAd ad) => Engine.Print("ad: Tapdaq native click (" + ad?.type + ")");

        public static void OnApplicationPause(bool paused) { }

        internal static void ResetState()
        {
            initialised = false;
            TDCallbacks.ResetState();
        }
    }
}
