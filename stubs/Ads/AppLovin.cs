// Stand-in for the AppLovin plug-in (static class AppLovin): PreloadInterstitial loads from the
// frame loop after the call returns; ShowInterstitial shows the preloaded one (then none is
// preloaded); no events are sent. Each call logs one line.
using UnityEngine;

public static class AppLovin
{
	static bool preloaded;

	public static void SetVerboseLoggingOn(string verboseLogging) { Debug.Log("[ads stand-in] applovin verbose logging " + verboseLogging); }

	public static void SetUnityAdListener(string gameObjectName) { Debug.Log("[ads stand-in] applovin listener " + gameObjectName); }

	public static void SetSdkKey(string sdkKey) { Debug.Log("[ads stand-in] applovin sdk key " + sdkKey); }

	public static void InitializeSdk() { Debug.Log("[ads stand-in] applovin initialized"); }

	public static void PreloadInterstitial()
	{
		Debug.Log("[ads stand-in] applovin interstitial preload");
		GoogleMobileAds.Api.AdsFrame.Next(() => preloaded = true);
	}

	public static bool HasPreloadedInterstitial() { return preloaded; }

	public static void ShowInterstitial()
	{
		Debug.Log("[ads stand-in] applovin interstitial show" + (preloaded ? "" : " (none preloaded)"));
		preloaded = false;
	}

	public static void ShowAd(float adX, float adY) { Debug.Log("[ads stand-in] applovin banner show at " + adX + "," + adY); }

	public static void HideAd() { Debug.Log("[ads stand-in] applovin banner hide"); }
}
