/*
 * Wraps Google Mobile Ads for the game through one component. Static methods reach it via
 * instance, which finds or creates it on first use. It keeps a banner, three interstitials
 * (general, shop and share) and the shared rewarded video, each loaded with its own unit key. The
 * allowAds flag is persisted in PlayerPrefs and gates the banner and the interstitials, while the
 * rewarded video is requested either way. Start reads the flag and loads the first ads, SetAdKeys
 * later swaps keys and reloads, and closing any interstitial reloads all three.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using GoogleMobileAds.Placement;
using UnityEngine;

public class AdmobController : MonoBehaviour {
    /// <summary>
    /// Cached component that all static members work through; filled lazily by instance.
    /// </summary>
    protected static AdmobController _instance;

    protected bool _allowAds = true;

    protected string rewardKey = "YOUR_REWARDED_AD_UNIT_ID";

    protected BannerView bannerView;

    protected string bannerKey = "YOUR_BANNER_AD_UNIT_ID";

    protected InterstitialAd interstitial;

    protected string interstitialKey = "YOUR_INTERSTITIAL_AD_UNIT_ID";

    protected InterstitialAd shopInterstitial;

    protected string interstitialShopKey = "YOUR_SHOP_INTERSTITIAL_AD_UNIT_ID";
    protected InterstitialAd shareInterstitial;
    protected string interstitialShareKey = "YOUR_SHARE_INTERSTITIAL_AD_UNIT_ID";

    /// <summary>
    /// Returns the cached component, else the first one found in the scene, else a new GameObject
    /// named "Ads" with one added; the result is cached so later calls skip the search.
    /// </summary>
    protected static AdmobController instance
    {
        get
        {
            if (_instance == null) {
                _instance = FindObjectOfType<AdmobController>();
                if (_instance == null) {
                    _instance = new GameObject("Ads").AddComponent<AdmobController>();
                }
            }

            return _instance;
        }
    }

    protected RewardBasedVideoAd rewardsAd;

    public static bool allowAds
    {
        get
        {
            return instance._allowAds;
        }

        set
        {
            // The banner is hidden before the flag is stored, so while hiding runs, allowAds still
            // reports the previous value.
            if (!value) {
                HideBanner();
            }

            instance._allowAds = value;
            // Stores 1 or 0 under "ads"; Start reads it back and treats a missing key as on.
            PlayerPrefs.SetInt("ads", allowAds ? 1 : 0);
        }
    }

    /// <summary>
    /// A null argument keeps the key already held, so callers may pass only some keys; for example
    /// SetAdKeys("b", "i") replaces the banner and general keys and leaves shop, share and reward
    /// unchanged.
    /// </summary>
    public static void SetAdKeys(string banner = null, string interstitial = null,
        string interstitialShop = null, string interstitialShare = null, string reward = null) {
        Logger.Log("Received keys", LoggingType.Regular);
        Logger.Log(banner, LoggingType.Regular);
        Logger.Log(interstitial, LoggingType.Regular);
        Logger.Log(interstitialShop, LoggingType.Regular);
        Logger.Log(interstitialShare, LoggingType.Regular);
        Logger.Log(reward, LoggingType.Regular);
        instance.bannerKey = banner == null ? instance.bannerKey : banner;
        instance.interstitialKey = interstitial == null ? instance.interstitialKey : interstitial;
        instance.interstitialShopKey = interstitialShop == null ? instance.interstitialShopKey : interstitialShop;
        instance.interstitialShareKey = interstitialShare == null ? instance.interstitialShareKey : interstitialShare;
        instance.rewardKey = reward == null ? instance.rewardKey : reward;

        // Reloads every interstitial and the rewarded ad with the new keys; the banner is not
        // recreated here, so an existing banner keeps its old key until RequestBanner runs again.
        instance.RequestInterstitial();
        instance.RequestShopInterstitial();
        instance.RequestShareInterstitial();
        instance.RequestRewardedAd();
    }


    /// <summary>
    /// Does nothing while ads are off; otherwise destroys any existing banner before creating and
    /// loading a new one at the top with the current banner key.
    /// </summary>
    private void RequestBanner() {
        if (!allowAds) {
            return;
        }

        Logger.Log("Request banner", LoggingType.Regular);

        // Create a 320x50 banner at the top of the screen.
        if (bannerView != null) {
            bannerView.Destroy();
        }

        bannerView = new BannerView(bannerKey, AdSize.Banner, AdPosition.Top);

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().AddTestDevice("SIMULATOR")
            .AddTestDevice("46c0ba22")
            .AddTestDevice("NX507J")
            .Build();

        // Load the banner with the request.
        bannerView.LoadAd(request);
    }

    /// <summary>
    /// Destroys the previous share ad, creates one for the share key, loads it and then attaches
    /// handlers to the new object.
    /// </summary>
    private void RequestShareInterstitial() {
        if (!allowAds) {
            return;
        }

        Logger.Log("Request shop interstitial", LoggingType.Regular);
        // Initialize an InterstitialAd.
        if (shareInterstitial != null) {
            shareInterstitial.Destroy();
        }

        shareInterstitial = new InterstitialAd(interstitialShareKey);
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().AddTestDevice("SIMULATOR")
            .AddTestDevice("46c0ba22")
            .AddTestDevice("NX507J")
            .Build();
        // Load the interstitial with the request.
        shareInterstitial.LoadAd(request);

        // Handlers go on each fresh object, so closing this ad reloads all three interstitials
        // through OnAdClosed.
        shareInterstitial.OnAdClosed += OnAdClosed;
        shareInterstitial.OnAdLeavingApplication += OnAdLeavingApplication;
        shareInterstitial.OnAdLoaded += (sender, e) =>
        {
            Debug.Log("Share ad loaded");
        };
    }

    /// <summary>
    /// Same destroy, create, load and attach sequence as the share request, using the shop key.
    /// </summary>
    private void RequestShopInterstitial() {
        if (!allowAds) {
            return;
        }

        Logger.Log("Request shop interstitial", LoggingType.Regular);
        // Initialize an InterstitialAd.
        if (shopInterstitial != null) {
            shopInterstitial.Destroy();
        }

        shopInterstitial = new InterstitialAd(interstitialShopKey);
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().AddTestDevice("SIMULATOR")
            .AddTestDevice("46c0ba22")
            .AddTestDevice("NX507J")
            .Build();
        // Load the interstitial with the request.
        shopInterstitial.LoadAd(request);

        shopInterstitial.OnAdClosed += OnAdClosed;
        shopInterstitial.OnAdLeavingApplication += OnAdLeavingApplication;
        shopInterstitial.OnAdLoaded += (sender, e) =>
        {
            Debug.Log("Shop ad loaded");
        };
    }

    /// <summary>
    /// Same sequence for the general interstitial, which is also the one WaitForStartupAd waits for
    /// and shows.
    /// </summary>
    private void RequestInterstitial() {
        if (!allowAds) {
            return;
        }

        Logger.Log("Request interstitial", LoggingType.Regular);
        // Initialize an InterstitialAd.
        if (interstitial != null) {
            interstitial.Destroy();
        }

        interstitial = new InterstitialAd(interstitialKey);
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().AddTestDevice("SIMULATOR")
            .AddTestDevice("46c0ba22")
            .AddTestDevice("NX507J")
            .Build();
        // Load the interstitial with the request.
        interstitial.LoadAd(request);

        interstitial.OnAdClosed += OnAdClosed;
        interstitial.OnAdLeavingApplication += OnAdLeavingApplication;

        interstitial.OnAdLoaded += (sender, e) =>
        {
            Debug.Log("Interstitial ad loaded");
        };
    }

    /// <summary>
    /// Not gated by allowAds; loads into the plugin's single RewardBasedVideoAd instance with
    /// rewardKey, using a request that adds no test devices.
    /// </summary>
    private void RequestRewardedAd() {
        Logger.Log("Request rewarded", LoggingType.Regular);
        RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;
        AdRequest request = new AdRequest.Builder().Build();
        rewardBasedVideo.LoadAd(request, rewardKey);
    }

    /// <summary>
    /// Leaving the app from any interstitial destroys all three.
    /// </summary>
    private void OnAdLeavingApplication(object sender, EventArgs e) {
        interstitial.Destroy();
        shopInterstitial.Destroy();
        shareInterstitial.Destroy();
    }

    /// <summary>
    /// Any interstitial closing reloads all three, because each request destroys and recreates its
    /// own ad.
    /// </summary>
    private void OnAdClosed(object sender, EventArgs e) {
        RequestInterstitial();
        RequestShopInterstitial();
        RequestShareInterstitial();
    }

    /// <summary>
    /// Returns true only if an ad was shown immediately. Shop shows the shop interstitial or
    /// nothing, Share shows the share one, and every other location shows the general one. When a
    /// share or general ad is not loaded, false is returned and a coroutine shows the general
    /// interstitial once it loads.
    /// </summary>
    public static bool ShowInterstitial(AdLocation location) {
        bool shown = false;
        if (!allowAds) {
            return shown;
        }

        var isShop = location == AdLocation.Shop;
        var isShare = location == AdLocation.Share;
        Logger.Log("Try show interstitial shop " + isShop + "share " + isShare, LoggingType.Regular);
        if (isShop) {
            if (instance.shopInterstitial != null && instance.shopInterstitial.IsLoaded()) {
                Logger.Log("Show shop interstitial", LoggingType.Regular);
                instance.shopInterstitial.Show();
                shown = true;
            }
        }
        else if(isShare) {
            if (instance.shareInterstitial != null && instance.shareInterstitial.IsLoaded()) {
                Logger.Log("Show share interstitial " + location, LoggingType.Regular);
                instance.shareInterstitial.Show();
                shown = true;
            }
            else {
                // Falls back to the general interstitial, not the share one, once that loads.
                instance.StartCoroutine(instance.WaitForStartupAd());
            }
        }
        else if (instance.interstitial != null && instance.interstitial.IsLoaded()) {
            Logger.Log("Show interstitial " + location, LoggingType.Regular);
            instance.interstitial.Show();
            shown = true;
        }
        else {
            instance.StartCoroutine(instance.WaitForStartupAd());
        }

        return shown;
    }

    /// <summary>
    /// Polls every frame with no timeout until the general interstitial loads, then shows it;
    /// ads turned off meanwhile end the wait with nothing shown.
    /// </summary>
    protected IEnumerator WaitForStartupAd() {
        var isLoaded = false;
        while (!isLoaded && allowAds) {
            isLoaded = interstitial == null ? false : interstitial.IsLoaded();
            yield return new WaitForEndOfFrame();
        }

        if (!allowAds) {
            yield break;
        }

        // The caller got false, and AdsManager stores that in IgnorePause, so this delayed show
        // sets it to true itself.
        PauseWatcher.IgnorePause = true;
        interstitial.Show();
    }

    /// <summary>
    /// Shows the rewarded video only when it is already loaded, without checking allowAds;
    /// otherwise nothing happens.
    /// </summary>
    public static void ShowRewarded() {
        Logger.Log("Try to show rewarded", LoggingType.Regular);
        RewardBasedVideoAd rewardedAd = RewardBasedVideoAd.Instance;
        if (rewardedAd.IsLoaded()) {
            rewardedAd.Show();
        }
    }

    /// <summary>
    /// Creates the banner on first use; showing also needs allowAds, while hiding always applies.
    /// </summary>
    protected void SetBannerVisible(bool visible) {
        Logger.Log("Set banner visible " + visible, LoggingType.Regular);
        if (bannerView == null) {
            RequestBanner();
        }

        if (visible) {
            if (allowAds) {
                bannerView.Show();
            }
        }
        else {
            bannerView.Hide();
        }
    }

    public static void ShowBanner() {
        if (!allowAds) {
            return;
        }

        instance.SetBannerVisible(true);
    }

    /// <summary>
    /// Not gated by allowAds, so the allowAds setter can still hide the banner when ads are turned
    /// off.
    /// </summary>
    public static void HideBanner() {
        instance.SetBannerVisible(false);
    }

    // Use this for initialization
    void Start() {
        // Assigning through the setter writes the value back to PlayerPrefs and, when it is off,
        // hides the banner.
        allowAds = PlayerPrefs.HasKey("ads") ? PlayerPrefs.GetInt("ads") == 1 : true;
        if (allowAds) {
            RequestInterstitial();
            RequestShopInterstitial();
            RequestShareInterstitial();
        }

        // The rewarded ad is requested even when allowAds is false.
        RequestRewardedAd();
        var rewardedAd = RewardBasedVideoAd.Instance;

        rewardedAd.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardedAd.OnAdRewarded += HandleRewardBasedVideoRewarded;
    }

    /// <summary>
    /// Grants one cup through the server only when the player holds none, so a reward earned while
    /// holding cups gives nothing. The callback refreshes the displayed currency after the server
    /// reports the change.
    /// </summary>
    public void HandleRewardBasedVideoRewarded(object sender, Reward args) {
        //Obtain reward
        if (CurrencyManager.cups == 0) {
            var profile = ProfileDatabase.GetProfileId();
            Server.instance.AddCups(profile, 1, changedValue => {
                CurrencyManager.UpdateValues();
            });
        }
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args) {
        Logger.Log("Reward ad loaded", LoggingType.Regular);
    }
}
