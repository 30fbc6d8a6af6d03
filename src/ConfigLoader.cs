/*
 * Downloads remote settings for a rating popup and for ad placements, and exposes them through
 * static properties backed by one lazily found or created component. Awake starts a coroutine that
 * waits, fetches configUrl with WWW, and on success parses three JSON arrays into a RatePopupData
 * and an AdmobData, then invokes the registered callback. On failure the coroutine schedules
 * itself again with a longer delay. Until a download succeeds, admobData holds a
 * default-constructed AdmobData and ratePopupData is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WyrmTale;

public class ConfigLoader : MonoBehaviour 
{
    /// <summary>
    /// Signature of the parameterless handler run after each successful parse.
    /// </summary>
    public delegate void ConfigLoadedDelegate();
    
    /// <summary>
    /// Backing field for instance; Unity's overloaded bool test in the getter also treats a
    /// destroyed component as missing.
    /// </summary>
    protected static ConfigLoader _instance;

    /// <summary>
    /// Invoked only after a successful download, so a handler assigned after that point is not
    /// called for data that has already loaded.
    /// </summary>
    protected ConfigLoadedDelegate onLoadedCallback;
    
    protected RatePopupData msgData;
    protected AdmobData adsData;
    
    /// <summary>
    /// Endpoint for each download attempt; the coroutine reads it after its delay, so a value
    /// changed before then is the one requested.
    /// </summary>
    public string configUrl = "https://appassets.example/catalog/web/api/getAdsSettings?appName=GoatInBoxAndroid&deviceType=301";

    /// <summary>
    /// Returns the scene's ConfigLoader, searching the scene only while none is cached, and
    /// otherwise creates a GameObject named Config with the component. Creating it runs its Awake,
    /// which starts the first download, so when none is placed in the scene the first static access
    /// is what starts loading.
    /// </summary>
    protected static ConfigLoader instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<ConfigLoader>();

                if (!_instance)
                {
                    _instance = new GameObject("Config").AddComponent<ConfigLoader>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Reads and replaces the single stored handler through instance; assigning replaces any
    /// earlier handler rather than adding to it.
    /// </summary>
    public static ConfigLoadedDelegate loadCallback
    {
        get { return instance.onLoadedCallback; }
        set { instance.onLoadedCallback = value; }
    }

    /// <summary>
    /// Null until the first successful download, since only the coroutine assigns msgData.
    /// </summary>
    public static RatePopupData ratePopupData
    {
        get { return instance.msgData; }
    }

    /// <summary>
    /// Before a download succeeds this is the default AdmobData from Awake, whose providers are all
    /// None.
    /// </summary>
    public static AdmobData admobData
    {
        get { return instance.adsData; }
    }

    /// <summary>
    /// Delay in seconds before the request; each failed attempt passes a larger one.
    /// </summary>
    protected void DownloadMessageInfo(float delay = 0)
    {
        StartCoroutine(DowloadMessageInfoCoroutine(delay));
    }

    /// <summary>
    /// Each attempt runs as its own coroutine. A failure starts a new one with the delay grown by
    /// 1.5 s, so the waits run 0, 1.5, 3, 4.5 seconds and onward, with no cap on attempts.
    /// </summary>
    protected IEnumerator DowloadMessageInfoCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        
        using WWW www = new WWW(configUrl);
        yield return www;

        // A null error counts as success; the body is then parsed directly.
        if (www.error == null)
        {
            Logger.Log(www.text);
            // Only the first element of each named array is read: FanTurningOffOn feeds the popup
            // text, AdmobKey the unit ids, and ManagingAd both the close count and the provider
            // settings.
            JSON json = new JSON();
            json.serialized = www.text;
            msgData = new RatePopupData(json.ToArray<JSON>("FanTurningOffOn")[0]);
            adsData = new AdmobData(json.ToArray<JSON>("AdmobKey")[0]);
            // leaveCount and the providers are set after construction because they come from a
            // different section than the unit ids.
            adsData.leaveCount = json.ToArray<JSON>("ManagingAd")[0].ToInt("InAppCloseCount");
            adsData.SetPermissions(json.ToArray<JSON>("ManagingAd")[0]);

            // The null check lets a download finish with no handler registered.
            if (onLoadedCallback != null)
                onLoadedCallback();
        }
        else
        {
            DownloadMessageInfo(delay + 1.5f);
        }
    }

    /// <summary>
    /// StartCoroutine runs the coroutine only up to its first yield, the WaitForSeconds, so the
    /// default AdmobData on the next line is in place before any download result replaces it.
    /// </summary>
    void Awake()
    {
        DownloadMessageInfo();
        adsData = new AdmobData();
    }
    
    /// <summary>
    /// Chooses which text to show from fanType: 0 hides the popup, 1 to 3 pick one of three title
    /// and message pairs, and any other value falls back to the first pair.
    /// </summary>
    public class RatePopupData
    {
        /// <summary>
        /// Example: fanType 2 gives the Emotion title and message, with shouldShow true and
        /// isCompulsory false. fanType 7 gives the Fan pair with shouldShow true. A negative
        /// fanType gives the Fan pair but shouldShow false.
        /// </summary>
        protected int fanType;
        protected string title1;
        protected string message1;
        protected string title2;
        protected string message2;
        protected string title3;
        protected string message3;

        /// <summary>
        /// All three pairs are read whatever fanType is, so the getters can switch on it without
        /// reparsing.
        /// </summary>
        public RatePopupData(JSON json)
        {
            fanType = json.ToInt("FanType");
            Debug.Log("FAN TYPE IS " + fanType);
            title1 = json.ToString("FanTitle");
            title2 = json.ToString("EmotionTitle");
            title3 = json.ToString("TyporamaTitle");
            message1 = json.ToString("FanMessage");
            message2 = json.ToString("EmotionMessage");
            message3 = json.ToString("TyporamaMessage");
        }

        public string title
        {
            get
            {
                switch (fanType)
                {
                    case 0:
                        return string.Empty;
                    case 1:
                        return title1;
                    case 2:
                        return title2;
                    case 3:
                        return title3;
                    default:
                        return title1;
                }
            }
        }

        public string message
        {
            get
            {
                switch (fanType)
                {
                    case 0:
                        return string.Empty;
                    case 1:
                        return message1;
                    case 2:
                        return message2;
                    case 3:
                        return message3;
                    default:
                        return message1;
                }
            }
        }

        /// <summary>
        /// Callers can test this before reading title and message, which are empty only for type 0.
        /// </summary>
        public bool shouldShow
        {
            get
            {
                return fanType > 0;
            }
        }

        /// <summary>
        /// Only type 1 counts as compulsory.
        /// </summary>
        public bool isCompulsory
        {
            get
            {
                return fanType == 1;
            }
        }
    }

    /// <summary>
    /// Holds ad unit ids and a provider for each placement. The ids come from JSON or fall back to
    /// the built-in defaults, and the providers stay None until SetPermissions runs.
    /// </summary>
    public class AdmobData
    {
        private string defaultInterstitialUnitId = "ca-app-pub-YOUR_PUBLISHER_ID/YOUR_INTERSTITIAL_UNIT_ID";
        private string defaultInterstitialShopUnitId = "ca-app-pub-YOUR_PUBLISHER_ID/YOUR_INTERSTITIAL_UNIT_ID";
        private string defaultInterstitialShareUnitId = "ca-app-pub-YOUR_PUBLISHER_ID/YOUR_INTERSTITIAL_UNIT_ID";
        private string defaultBannerAdId = "ca-app-pub-YOUR_PUBLISHER_ID/YOUR_BANNER_UNIT_ID";

        /// <summary>
        /// The reward id is never read from JSON, so rewardKey always returns this default.
        /// </summary>
        private string defaultRewardUnitId = "ca-app-pub-YOUR_REWARD_PUBLISHER_ID/YOUR_REWARD_UNIT_ID";

        public enum AdProvider
        {
            None,
            AdMob,
            AppLovin
        }

        public AdmobData()
        {
            bannerUnitId = defaultBannerAdId;
            interstitialUnitId = defaultInterstitialUnitId;
            interstitialShopUnitId = defaultInterstitialShopUnitId;
            interstitialShareUnitId = defaultInterstitialShareUnitId;
            rewardUnitId = defaultRewardUnitId;
        }

        /// <summary>
        /// For each of the four JSON ids, a value containing "ca-app-pub" is used as it is and any
        /// other value is passed through Crypt.Decrypt. The InterstitialCancel key fills the shop
        /// id.
        /// </summary>
        public AdmobData(JSON json)
        {
            bannerUnitId = defaultBannerAdId;
            interstitialUnitId = defaultInterstitialUnitId;
            rewardUnitId = defaultRewardUnitId;
            string banner = json.ToString("Banner");
            if (banner.Contains("ca-app-pub"))
            {
                bannerUnitId = banner;
            }
            else
            {
                bannerUnitId = Crypt.Decrypt(banner);
            }

            string launch = json.ToString("InterstitialLaunch");
            if (launch.Contains("ca-app-pub"))
            {
                interstitialUnitId = launch;
            }
            else
            {
                interstitialUnitId = Crypt.Decrypt(launch);
            }

            string cancel = json.ToString("InterstitialCancel");
            if (cancel.Contains("ca-app-pub"))
            {
                interstitialShopUnitId = cancel;
            }
            else
            {
                interstitialShopUnitId = Crypt.Decrypt(cancel);
            }

            string share = json.ToString("InterstitialShare");
            if (share.Contains("ca-app-pub"))
            {
                interstitialShareUnitId = share;
            }
            else
            {
                interstitialShareUnitId = Crypt.Decrypt(share);
            }
        }

        /// <summary>
        /// True when the global provider is anything but None; the per-placement flags below are
        /// computed without consulting it.
        /// </summary>
        public bool allowAll
        {
            get { return globalProvider != AdProvider.None; }
        }

        public bool allowBanner
        {
            get { return bannerProvider != AdProvider.None; }
        }

        public bool allowLaunch
        {
            get { return launchProvider != AdProvider.None; }
        }

        public bool allowBackground
        {
            get { return backgroundProvider != AdProvider.None; }
        }

        public bool allowShop
        {
            get { return shopProvider != AdProvider.None; }
        }

        public bool allowShare
        {
            get { return shareProvider != AdProvider.None; }
        }

        public AdProvider globalProvider
        {
            get; protected set;
        }

        public AdProvider bannerProvider
        {
            get; protected set;
        }

        public AdProvider launchProvider
        {
            get; protected set;
        }

        public AdProvider backgroundProvider
        {
            get; protected set;
        }

        public AdProvider shopProvider
        {
            get; protected set;
        }

        public AdProvider shareProvider
        {
            get; protected set;
        }

        /// <summary>
        /// Casts raw integers to AdProvider with no range check: 0 is None, 1 AdMob, 2 AppLovin,
        /// and any other number is an unnamed value that still makes the matching allow flag true.
        /// For example, BannerType 5 gives allowBanner true.
        /// </summary>
        public void SetPermissions(JSON json)
        {
            globalProvider = (AdProvider)json.ToInt("AdType");
            launchProvider = (AdProvider)json.ToInt("IsLaunchScreenAdOn");
            backgroundProvider = (AdProvider)json.ToInt("IsBackgroundScreenAdOn");
            shopProvider = (AdProvider)json.ToInt("CancelScreenAdType");
            shareProvider = (AdProvider)json.ToInt("IsShareScreenAdOn");
            bannerProvider = (AdProvider)json.ToInt("BannerType");
        }

        protected string bannerUnitId;
        protected string interstitialUnitId;
        protected string interstitialShopUnitId;
        protected string interstitialShareUnitId;
        protected string rewardUnitId;

        /// <summary>
        /// Read from InAppCloseCount in ManagingAd; zero on a default-constructed instance.
        /// </summary>
        public int leaveCount;

        public string bannerKey
        {
            get { return bannerUnitId; }
        }

        public string interstitialKey
        {
            get { return interstitialUnitId; }
        }

        public string interstitialShopKey
        {
            get { return interstitialShopUnitId; }
        }

        public string interstitialShareKey
        {
            get { return interstitialShareUnitId; }
        }

        public string rewardKey
        {
            get { return rewardUnitId; }
        }
    }
}
