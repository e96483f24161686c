// Stand-in for Unity Ads (UnityEngine.Advertisements): initializes, is ready once initialized, and plays
// videos to the end at once, reporting Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId)
        {
            isInitialized = true;
            Engine.Print("ad: Unity Ads initialized (" + gameId + ")");
        }

        public static bool IsReady(string placementId) => isInitialized;

        public static void Show(string placementId) => Show(placementId, null);

        /// <summary>
        /// Every video ends as Finished here, while Unity Ads can also report Skipped or Failed.
        /// </summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            Engine.Print("ad: Unity Ads video shown (" + placementId + ") and watched to the end");
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }

        internal static void ResetState() => isInitialized = false;
    }
}
