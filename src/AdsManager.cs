/*
 * Decides when the game shows interstitial ads and which network shows them. Awake subscribes
 * handlers to game events. Each handler checks a random roll, the remaining time or a counter, and
 * the config's allow flags, then calls ShowInterstitial. That method maps the location to a
 * provider from the config, hands off to AdmobController or AppLovinController, and the handlers
 * mostly store whether an ad appeared in PauseWatcher.IgnorePause. The config field stays null
 * until ConfigLoader's load callback runs, and until then handlers show nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdsManager : MonoBehaviour {
    /// <summary>
    /// Chance compared against a roll in [0, 1]; for example, 0.25 passes about one eligible card
    /// event in four, and session end uses twice this value.
    /// </summary>
    public float interstitalProbability;

    /// <summary>
    /// Counts consecutive shop exits without a purchase; it is reset by a purchase or when it
    /// reaches the configured threshold.
    /// </summary>
    protected int shopLeaveCount;

    private ConfigLoader.AdmobData config;

    /// <summary>
    /// AfterGame and Game both use the global provider, and an unlisted location throws; config is
    /// read without a null check, so it must already be loaded.
    /// </summary>
    protected ConfigLoader.AdmobData.AdProvider GetProviderForLocation(AdLocation location) {
        var provider = ConfigLoader.AdmobData.AdProvider.None;
        switch (location) {
            case AdLocation.Shop:
                provider = config.shopProvider;
                break;
            case AdLocation.Minimize:
                provider = config.backgroundProvider;
                break;
            case AdLocation.Startup:
                provider = config.launchProvider;
                break;
            case AdLocation.AfterGame:
                provider = config.globalProvider;
                break;
            case AdLocation.Game:
                provider = config.globalProvider;
                break;
            case AdLocation.Share:
                provider = config.shareProvider;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return provider;
    }

    /// <summary>
    /// Any provider other than AdMob or AppLovin, including None, shows nothing and returns false.
    /// </summary>
    protected bool ShowInterstitial(AdLocation location) {
        var provider = GetProviderForLocation(location);
        Debug.Log("Interstitial for " + provider + " at " + location);
        if (provider == ConfigLoader.AdmobData.AdProvider.AdMob) {
            return AdmobController.ShowInterstitial(location);
        }
        else if (provider == ConfigLoader.AdmobData.AdProvider.AppLovin) {
            return AppLovinController.ShowInterstitial(location);
        }

        return false;
    }

    public void OnCardPlayed(Dictionary<string, object> parameters) {
        // With interstitalProbability 0.25, a roll of 0.2 passes and a roll of 0.3 does not.
        var shouldShow = UnityEngine.Random.Range(0f, 1f) <= interstitalProbability;
        // The value must be a boxed float or the cast throws; an ad also needs more than 20
        // remaining.
        var timeCheck = (float)parameters["timeRemaining"] > 20;
        if (shouldShow && timeCheck) {
            if (config != null) {
                if (config.allowAll) {
                    // Pausing is ignored only when an ad actually appeared.
                    PauseWatcher.IgnorePause = ShowInterstitial(AdLocation.Game);
                }
            }
        }
    }

    public void OnCardJudged(Dictionary<string, object> parameters) {
        var shouldShow = UnityEngine.Random.Range(0f, 1f) <= interstitalProbability;
        var timeCheck = (float)parameters["timeRemaining"] > 20;
        if (shouldShow && timeCheck) {
            if (config != null) {
                if (config.allowAll) {
                    PauseWatcher.IgnorePause = ShowInterstitial(AdLocation.Game);
                }
            }
        }
    }

    public void OnPhaseChanged(Dictionary<string, object> parameters) {
        // Both keys must hold a boxed bool and int, or the casts throw.
        if ((bool)parameters["isJudge"]) {
            switch ((int)parameters["phase"]) {
                case (int)MatchPlayerStatus.SeePlayedCards:
                    break;
                case (int)MatchPlayerStatus.JudgeChoose:
                    break;
                case (int)MatchPlayerStatus.SeeWinner:
                    break;
            }
        }
        else {
            switch ((int)parameters["phase"]) {
                case (int)MatchPlayerStatus.PlayCards:
                    break;
                case (int)MatchPlayerStatus.AdminChooseWinner:
                    break;
                case (int)MatchPlayerStatus.EndMatchElseStart:
                    break;
            }
        }
    }



    public void OnRewardShown(Dictionary<string, object> parameters) { }

    public void OnLeftGame(Dictionary<string, object> parameters) {
        if (config != null) {
            if (config.allowAll) {
                PauseWatcher.IgnorePause = ShowInterstitial(AdLocation.AfterGame);
            }
        }
    }

    public void OnSessionEnded(Dictionary<string, object> parameters) {
        // Doubling means a probability of 0.5 or more always passes; for example, 0.3 becomes 0.6.
        var shouldShow = UnityEngine.Random.Range(0f, 1f) <= interstitalProbability * 2;
        if (shouldShow) {
            if (config != null) {
                if (config.allowAll) {
                    PauseWatcher.IgnorePause = ShowInterstitial(AdLocation.AfterGame);
                }
            }
        }
    }

    public void OnShopLeft(Dictionary<string, object> parameters) {
        var didPurchase = (bool)parameters["didPurchase"];
        if (!didPurchase) {
            shopLeaveCount++;
            // With a threshold of 3, the first two exits without a purchase only count, and the
            // third resets the count to 0 and tries a shop ad. The threshold is read from
            // ConfigLoader.admobData directly.
            if (shopLeaveCount >= ConfigLoader.admobData.leaveCount) {
                // The count resets even when the config is missing or shop ads are off, so those
                // exits are not carried over.
                shopLeaveCount = 0;
                if (config != null) {
                    if (config.allowAll && config.allowShop) {
                        PauseWatcher.IgnorePause = ShowInterstitial(AdLocation.Shop);
                    }
                }
            }
        }
        else {
            shopLeaveCount = 0;
        }
    }

    public void OnGameRestored(Dictionary<string, object> parameters) {
        if (config != null) {
            if (config.allowAll && config.allowBackground) {
                PauseWatcher.IgnorePause = ShowInterstitial(AdLocation.Minimize);
            }
        }
    }

    public void OnGameLaunched(Dictionary<string, object> parameters) {
        StartCoroutine(LaunchWaitForConfigCoroutine());
    }

    /// <summary>
    /// Polls each frame until OnConfigLoaded sets config. On the first launch with launch ads
    /// allowed, it only records "DidLaunch" and shows nothing; later launches try the startup ad.
    /// </summary>
    protected IEnumerator LaunchWaitForConfigCoroutine() {
        while (config == null) {
            yield return new WaitForEndOfFrame();
        }
        
        if (config != null) {
                if (config.allowAll && config.allowLaunch) {
                    if(!PlayerPrefs.HasKey("DidLaunch"))
                    {
                        PlayerPrefs.SetInt("DidLaunch",1);
                        yield break;
                    }
                    PauseWatcher.IgnorePause = ShowInterstitial(AdLocation.Startup);
                }
        }
    }
    public void OnItemShared(Dictionary<string, object> parameters) {
        if (config != null) {

                if (config.allowAll && config.allowShare) {
                    // The result is not stored, so IgnorePause keeps its previous value after a
                    // share ad.
                    ShowInterstitial(AdLocation.Share);
                }
        }
    }

    /// <summary>
    /// Registers every event handler and the config callback; config stays null until that callback
    /// fires.
    /// </summary>
    void Init() {
        EventManager.SubscribeForEvent(GameEvent.CardPlayed, OnCardPlayed);
        EventManager.SubscribeForEvent(GameEvent.CardJudged, OnCardJudged);
        EventManager.SubscribeForEvent(GameEvent.PhaseChanged, OnPhaseChanged);
        EventManager.SubscribeForEvent(GameEvent.RewardShown, OnRewardShown);
        EventManager.SubscribeForEvent(GameEvent.LeftGame, OnLeftGame);
        EventManager.SubscribeForEvent(GameEvent.SessionEnded, OnSessionEnded);
        EventManager.SubscribeForEvent(GameEvent.LeftShop, OnShopLeft);
        EventManager.SubscribeForEvent(GameEvent.GameRestored, OnGameRestored);
        EventManager.SubscribeForEvent(GameEvent.GameLaunched, OnGameLaunched);
        EventManager.SubscribeForEvent(GameEvent.ItemShared, OnItemShared);

        ConfigLoader.loadCallback += OnConfigLoaded;
    }

    /// <summary>
    /// Reads config without a null check, so it must be called after the config has loaded; a
    /// provider of None leaves the banner untouched.
    /// </summary>
    public void ShowBanner(bool visible) {
        if (config.bannerProvider == ConfigLoader.AdmobData.AdProvider.AdMob) {
            if (visible) {
                AdmobController.ShowBanner();
            }
            else {
                AdmobController.HideBanner();
            }
        }
        else if (config.bannerProvider == ConfigLoader.AdmobData.AdProvider.AppLovin) {
            AppLovinController.SetBannerVisible(visible);
        }
    }

    /// <summary>
    /// Only the banner, general and shop keys are passed, so the share and reward keys stay as
    /// AdmobController already holds them. The call also reloads AdmobController's interstitials
    /// and rewarded ad.
    /// </summary>
    public void OnConfigLoaded() {
        config = ConfigLoader.admobData;
        AdmobController.SetAdKeys(ConfigLoader.admobData.bannerKey,
            ConfigLoader.admobData.interstitialKey,ConfigLoader.admobData.interstitialShopKey);
    }

    // Use this for initialization
    void Awake() {
        Init();
    }
}
