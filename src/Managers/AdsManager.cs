/*
 * Runs banner, interstitial, rewarded and native cross-promo ads through AdMob, Unity Ads and
 * Tapdaq. Awake starts the SDKs, skipping AdMob when the no-ads flag is set, and Start shows the
 * banner. Update counts down a shared interstitial timer, and OnGameOver tries an interstitial and
 * sometimes shows the large promo. Tapdaq events subscribed in OnEnable lead to a native ad being
 * fetched, its texture loaded and the promo marked as loaded.
 */
using System;
using Assets.Scripts.ScriptableObjects;
using GoogleMobileAds.Api;
using Tapdaq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
    /// <summary>
    /// AdMob identifiers serialized from the Inspector; each getter returns the Android field.
    /// </summary>
    [System.Serializable]
    public class AdMobIds
    {
        [SerializeField]
        private string gameIdIOS;

        [SerializeField]
        private string bannerAdIdIOS;

        [SerializeField]
        private string interstitialAdIdIOS;

        [SerializeField]
        private string gameIdAndroid;

        [SerializeField]
        private string bannerAdIdAndroid;

        [SerializeField]
        private string interstitialAdIdAndroid;

        public string GameId
        {
            get
            {
                return gameIdAndroid;
            }
        }

        public string BannerAdId
        {
            get
            {
                return bannerAdIdAndroid;
            }
        }

        public string InterstitialAdId
        {
            get
            {
                return interstitialAdIdAndroid;
            }
        }
    }

    /// <summary>
    /// Unity Ads game and placement ids serialized from the Inspector; each getter returns the
    /// Android field.
    /// </summary>
    [System.Serializable]
    public class UnityAdsSettings
    {
        [SerializeField]
        private string gameIdIOS;

        [SerializeField]
        private string interstitialPlacementIdIOS;

        [SerializeField]
        private string incentivizedPlacementIdIOS;

        [SerializeField]
        private string gameIdAndroid;

        [SerializeField]
        private string interstitialPlacementIdAndroid;

        [SerializeField]
        private string incentivizedPlacementIdAndroid;

        public string GameId
        {
            get
            {
                return gameIdAndroid;
            }
        }
        public string InterstitialPlacementId
        {
            get
            {
                return interstitialPlacementIdAndroid;
            }
        }
        public string IncentivizedPlacementId
        {
            get
            {
                return incentivizedPlacementIdAndroid;
            }
        }
    }

    public class AdsManager : MonoBehaviour
    {
        /// <summary>
        /// These are static, so every AdsManager instance shares them and they outlive a scene
        /// reload that destroys one manager and creates another.
        /// </summary>
        private static bool noAdsEnabled = false;
        private static bool isBannerShown = false;
        /// <summary>
        /// Seconds left before an interstitial may show. It starts at 100, so none can appear until
        /// 100 seconds of counted play have passed.
        /// </summary>
        private static float timer = 100;
        private static int playedInterCount = 0;
        private static bool isTapdaqAdLoaded = false;

        private int currentRewardSkinId = -1;
        private static readonly TDNativeAdType smallPromoAdType = TDNativeAdType.TDNativeAdType1x1Large;
        private static readonly TDNativeAdType largePromoAdType = TDNativeAdType.TDNativeAdType2x3Large;
        private static readonly Rect cameraRectWithBanner = new Rect(0f, 88f / 1000, 1f, 912f / 1000);

        [SerializeField]
        private AdMobIds adMobIds;

        [SerializeField]
        private UnityAdsSettings unityAdsSettings;

        [SerializeField]
        private SkinManager skinManager;

        [SerializeField]
        private string placementTag;

        [SerializeField]
        private RectTransform smallCrossPromoObject;

        [SerializeField]
        private Image smallCrossPromoImage;

        [SerializeField]
        private RectTransform largeCrossPromoObject;

        [SerializeField]
        private Image largeCrossPromoImage;

        [SerializeField]
        private RectTransform bestScoreRect;

        [SerializeField]
        private GameObject noAdsButton;

        private BannerView bannerView;
        private InterstitialAd admobInterstitial;
        private bool isTapDaqReady = false;
        private TDNativeAd smallNativeAd;
        private TDNativeAd largeNativeAd;

        /// <summary>
        /// Screen height in density-independent pixels: 1920 px at 480 dpi gives 1920*160/480 =
        /// 640.
        /// </summary>
        private int ScreenHeightDP
        {
            get
            {
                return (int)(Screen.height * 160 / Screen.dpi);
            }
        }

        private int SmartBannerSize
        {
            get
            {
                if (ScreenHeightDP < 400)
                {
                    return 32;
                }
                if (ScreenHeightDP < 720)
                {
                    return 50;
                }
                return 90;
            }
        }

        /// <summary>
        /// A stored or in-memory no-ads flag skips AdMob setup and hides the banner and button
        /// without writing PlayerPrefs again. Otherwise AdMob is initialized and a first
        /// interstitial is requested so one can be ready when the timer runs out.
        /// </summary>
        private void Awake()
        {
            if (PlayerPrefs.GetInt("NoAdsEnabled", 0) > 0 || noAdsEnabled)
            {
                noAdsEnabled = true;
                HideAllAds(false);
            }
            else
            {
                MobileAds.Initialize(adMobIds.GameId);

                ReloadAdMobInterstitial();
            }

            //UnitySdk
            if (!Advertisement.isInitialized)
            {
                // Unity Ads starts even with ads off, because rewarded videos use it and
                // ShowRewardedVideoAd does not check noAdsEnabled.
                Advertisement.Initialize(unityAdsSettings.GameId);
            }

            //Tapdaq
            if (!Tapdaq.AdManager.IsInitialised())
            {
                Tapdaq.AdManager.Init();
            }
            else
            {
                // When Tapdaq is not yet initialised, the large native ad is requested later from
                // OnTapdaqConfigLoaded; otherwise it is requested here at once, with null picking
                // the large type.
                LoadTapDaqAds(null);
            }
        }

        private void Start()
        {
            ShowBannerAd();
        }

        /// <summary>
        /// The timer runs only while ads are on and MaxLevel is above 1, so play at level 1 never
        /// counts toward an interstitial.
        /// </summary>
        private void Update()
        {
            if (noAdsEnabled)
            {
                return;
            }

            if (ProgressManager.ProgressData.MaxLevel <= 1)
            {
                return;
            }

            timer -= Time.deltaTime;
        }

        public void OnGameOver()
        {
            TryShowInterstitial();

            // Every fifth accumulated game start (5, 10, 15, and also 0) tries the large promo and
            // leaves bestScoreRect as it is. Other counts center bestScoreRect horizontally by
            // setting both x anchors to 0.5 and zeroing its anchored position.
            if (ProgressManager.ProgressData.AccumulativeGameStarts % 5 == 0)
            {
                ShowCrossPromoObjects();
            } else
            {
                bestScoreRect.anchorMin = new Vector2(0.5f, bestScoreRect.anchorMin.y);
                bestScoreRect.anchorMax = new Vector2(0.5f, bestScoreRect.anchorMax.y);
                bestScoreRect.anchoredPosition = Vector2.zero;
            }
        }

        private void ShowCrossPromoObjects()
        {
            // isTapdaqAdLoaded is set only after a native texture has been displayed, so the promo
            // stays hidden if no ad or texture has arrived.
            if (!isTapdaqAdLoaded)
            {
                return;
            }

            largeCrossPromoObject.gameObject.SetActive(true);
        }

        private void HideCrossPromoObjects()
        {
            largeCrossPromoObject.gameObject.SetActive(false);
        }

        //Banner Ad
        private void ShowBannerAd()
        {
            // With ads off, no BannerView is created, so bannerView stays null and isBannerShown
            // stays false.
            if (noAdsEnabled)
            {
                return;
            }

            // Screens taller than 720 dp get a standard banner and the rest a smart banner; the
            // 640 dp example above gets SmartBanner.
            bannerView = new BannerView(adMobIds.BannerAdId,
            ScreenHeightDP > 720 ? AdSize.Banner : AdSize.SmartBanner, AdPosition.Bottom);

            AdRequest request = new AdRequest.Builder().Build();

            bannerView.LoadAd(request);
            // The flag is set once the load is requested, not when it succeeds, so HideBannerAd
            // acts on any banner that was created.
            isBannerShown = true;
        }
        private void HideBannerAd(bool destroy = false)
        {
            if (!isBannerShown)
            {
                return;
            }

            bannerView.Hide();

            if (destroy)
            {
                bannerView.Destroy();
            }

            isBannerShown = false;
        }

        //Interstitial
        public void TryShowInterstitial()
        {
            if (noAdsEnabled)
            {
                return;
            }

            // AdMob is tried first, with Unity Ads as the fallback. The timer resets to 100 only
            // when one of them actually shows, so a failed attempt is retried at the next game
            // over.
            if (timer <= 0f)
            {
                if (admobInterstitial.IsLoaded())
                {
                    timer = 100;

                    admobInterstitial.Show();
                    // A new interstitial is created and loaded right after showing, so the next
                    // expiry has one pending.
                    ReloadAdMobInterstitial();
                }
                else if (Advertisement.IsReady(unityAdsSettings.InterstitialPlacementId))
                {
                    timer = 100;
                    Advertisement.Show(unityAdsSettings.InterstitialPlacementId);
                }
            }
        }

        private void ReloadAdMobInterstitial()
        {
            admobInterstitial = new InterstitialAd(adMobIds.InterstitialAdId);

            AdRequest request = new AdRequest.Builder().Build();

            admobInterstitial.LoadAd(request);
        }

        private void RearrangeForBannerAd(bool bannerShown)
        {
            if (bannerShown)
            {
                Camera.main.rect = cameraRectWithBanner;
            }
            else
            {
                Camera.main.rect = new Rect(0f, 0f, 1f, 1f);
            }
        }

        //Rewarded Video
        public void ShowRewardedVideoAd(SkinScriptableObject skinAsset, Action callback)
        {
            // The reward runs only on ShowResult.Finished: the skin is recorded as watched, the
            // timer resets to 100 so no interstitial follows soon, and callback is invoked if it
            // is not null. A skipped or failed video gives nothing.
            ShowOptions options = new ShowOptions();
            options.resultCallback = (result) =>
            {
                if (result == ShowResult.Finished)
                {
                    timer = 100;

                    skinManager.RecordVideoAdWatched(skinAsset);

                    callback?.Invoke();
                }
            };

            // If the placement is not ready, nothing is shown and neither the reward nor callback
            // runs, so the caller gets no signal.
            if (Advertisement.IsReady(unityAdsSettings.IncentivizedPlacementId))
            {
                Advertisement.Show(unityAdsSettings.IncentivizedPlacementId, options);
            }
        }

        /// <summary>
        /// These subscriptions are paired with OnDisable so the static Tapdaq events stop calling a
        /// disabled or destroyed manager.
        /// </summary>
        private void OnEnable()
        {
            Tapdaq.TDCallbacks.TapdaqConfigLoaded += OnTapdaqConfigLoaded;
            Tapdaq.TDCallbacks.TapdaqConfigFailedToLoad += OnTapdaqConfigFailToLoad;
            Tapdaq.TDCallbacks.AdAvailable += OnAdAvailable;
        }

        private void OnDisable()
        {
            Tapdaq.TDCallbacks.TapdaqConfigLoaded -= OnTapdaqConfigLoaded;
            Tapdaq.TDCallbacks.TapdaqConfigFailedToLoad -= OnTapdaqConfigFailToLoad;
            Tapdaq.TDCallbacks.AdAvailable -= OnAdAvailable;
        }

        private void OnTapdaqConfigLoaded()
        {
            LoadTapDaqAds(true);
            isTapDaqReady = true;
        }

        private void OnTapdaqConfigFailToLoad(TDAdError error)
        {

        }

        /// <summary>
        /// null and true both request largePromoAdType; only false requests smallPromoAdType.
        /// </summary>
        private void LoadTapDaqAds(bool? large)
        {
            if (large == null || large == true)
            {
                Tapdaq.AdManager.LoadNativeAdvertForTag(placementTag, largePromoAdType);
            }
            else
            {
                Tapdaq.AdManager.LoadNativeAdvertForTag(placementTag, smallPromoAdType);
            }
        }

        /// <summary>
        /// Destroys the banner when the manager goes away and clears the static isBannerShown, so
        /// the next instance starts clean.
        /// </summary>
        private void OnDestroy()
        {
            HideBannerAd(true);
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            Tapdaq.AdManager.OnApplicationPause(pauseStatus);
        }

        private void OnAdAvailable(TDAdEvent e)
        {
            // Only native ads for this manager's placementTag are handled; the event's native type
            // decides which field is filled and which promo is displayed.
            if (e.adType == "NATIVE_AD" && e.tag == placementTag)
            {
                if (e.GetNativeEventType() == smallPromoAdType)
                {
                    smallNativeAd = Tapdaq.AdManager.GetNativeAd(smallPromoAdType, placementTag);
                    ShowNativeAd(smallPromoAdType);
                } else if (e.GetNativeEventType() == largePromoAdType)
                {
                    largeNativeAd = Tapdaq.AdManager.GetNativeAd(largePromoAdType, placementTag);
                    ShowNativeAd(largePromoAdType);
                }
            }
        }

        /// <summary>
        /// A null texture logs an error and returns before isTapdaqAdLoaded is set, so the promo
        /// stays hidden. Otherwise the Image is sized from the ad type, its material gets the
        /// texture and its color is set to white.
        /// </summary>
        private void DisplayNativeAd(TDNativeAd nativeAd, RectTransform imageWrapper, Image image, TDNativeAdType nativeAdType)
        {
            //Load image from Tapdaq
            Texture2D displayTexture = nativeAd.texture;

            //Check that the Texture2D you download from Tapdaq is valid
            if (displayTexture == null)
            {
                // Texture not loaded
                Debug.LogError("Texture not loaded");
                return;
            }

            // resize the image to fit the advert
            image.rectTransform.sizeDelta = nativeAdType.ToVector2();

            // put the texture inside the Image component
            image.material.mainTexture = displayTexture;

            // Set the image colour, as it is white by default and show it!
            image.color = Color.white;

            isTapdaqAdLoaded = true;
        }

        public void ShowNativeAd(TDNativeAdType adType)
        {
            // The texture loads asynchronously; its callback displays the ad and then reports an
            // impression to Tapdaq.
            if (adType == smallPromoAdType)
            {
                smallNativeAd.LoadTexture((obj) =>
                {
                    DisplayNativeAd(obj, smallCrossPromoObject, smallCrossPromoImage, adType);
                    Tapdaq.AdManager.SendNativeImpression(smallNativeAd);
                });
            } else if (adType == largePromoAdType)
            {
                largeNativeAd.LoadTexture((obj) =>
                {
                    DisplayNativeAd(obj, largeCrossPromoObject, largeCrossPromoImage, adType);
                    Tapdaq.AdManager.SendNativeImpression(largeNativeAd);
                });
            }
        }

        public void OnPromoClick(bool isLarge)
        {
            if (isLarge)
            {
                Tapdaq.AdManager.SendNativeClick(largeNativeAd);
            } else
            {
                Tapdaq.AdManager.SendNativeClick(smallNativeAd);
            }
        }

        /// <summary>
        /// A completed purchase stops the spinner, turns ads off for this session and writes the
        /// PlayerPrefs flag, so later Awake calls skip AdMob.
        /// </summary>
        public void OnNoAdsPurchaseCompleted()
        {
            Handheld.StopActivityIndicator();

            noAdsEnabled = true;
            HideAllAds(true);
        }

        public void OnNoAdsPurchaseFailed()
        {
            Handheld.StopActivityIndicator();
        }

        /// <summary>
        /// save is false when Awake restores an already stored flag, so PlayerPrefs is written only
        /// on purchase. The banner is hidden but not destroyed, and the no-ads button is removed.
        /// </summary>
        private void HideAllAds(bool save)
        {
            if (save)
            {
                PlayerPrefs.SetInt("NoAdsEnabled", 1);
            }
            HideBannerAd(false);
            noAdsButton.SetActive(false);
        }
    }
}
