/*
 * Plays the same role as AdmobController, but through static AppLovin calls. A component found or
 * created on first use holds an allowAds flag persisted under "applovinads". Start initializes the
 * SDK and preloads an interstitial. Only the Startup location waits when no interstitial is ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AppLovinController : MonoBehaviour {
    protected static AppLovinController _instance;

    protected bool _allowAds = true;

    /// <summary>
    /// Finds an existing component or creates a GameObject named "ApplovinAds"; the result is
    /// cached afterwards.
    /// </summary>
    protected static AppLovinController instance
    {
        get
        {
            if (_instance == null) {
                _instance = FindObjectOfType<AppLovinController>();
                if (_instance == null) {
                    _instance = new GameObject("ApplovinAds").AddComponent<AppLovinController>();
                }
            }

            return _instance;
        }
    }

    public static bool allowAds
    {
        get
        {
            return instance._allowAds;
        }

        set
        {
            // The banner is hidden before the new flag value is stored.
            if (!value) {
                SetBannerVisible(false);
            }

            instance._allowAds = value;
            PlayerPrefs.SetInt("applovinads", allowAds ? 1 : 0);
        }
    }

    private void RequestInterstitial() {
        if (!allowAds) {
            return;
        }

        Logger.Log("Request applovin interstitial", LoggingType.Regular);
        // Initialize an InterstitialAd.
        AppLovin.PreloadInterstitial();
    }

    public static bool ShowInterstitial(AdLocation location) {
        bool shown = false;
        if (!allowAds) {
            return shown;
        }

        if (AppLovin.HasPreloadedInterstitial()) {
            AppLovin.ShowInterstitial();
            shown = true;
        }
        else if (location == AdLocation.Startup) {
            instance.StartCoroutine(instance.WaitForStartupAd());
        }

        return shown;
    }

    /// <summary>
    /// Polls every frame with no timeout until a preloaded interstitial exists; ads turned off
    /// meanwhile end the wait with nothing shown.
    /// </summary>
    protected IEnumerator WaitForStartupAd() {
        var isLoaded = false;
        while (!isLoaded && allowAds) {
            isLoaded = AppLovin.HasPreloadedInterstitial();
            yield return new WaitForEndOfFrame();
        }

        if (!allowAds) {
            yield break;
        }

        Logger.Log("Startup loaded", LoggingType.Regular);

        // The caller already received false, so the delayed show marks the pause as ignored here.
        PauseWatcher.IgnorePause = true;
        AppLovin.ShowInterstitial();
    }

    public static void SetBannerVisible(bool visible) {
        Logger.Log("Set applovin banner visible " + visible, LoggingType.Regular);
        // Verbose logging is switched on with every visibility change.
        AppLovin.SetVerboseLoggingOn("true");
        if (visible) {
            if (allowAds) {
                AppLovin.ShowAd(-10000, -40000);
            }
        }
        else {
            AppLovin.HideAd();
        }
    }

    // Use this for initialization
    void Start() {
        // Treats a missing key as on; the setter writes the value back to PlayerPrefs.
        allowAds = PlayerPrefs.HasKey("applovinads") ? PlayerPrefs.GetInt("applovinads") == 1 : true;

        AppLovin.SetUnityAdListener("AdsManager");
        AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");
        AppLovin.InitializeSdk();
        // Only the interstitial preload is gated, and the SDK initializes either way.
        if (allowAds) {
            RequestInterstitial();
        }
    }

    private void onAppLovinEventReceived(string eventString) {
    }
}
