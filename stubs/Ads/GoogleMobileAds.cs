// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): ads that always load and show.
// LoadAd succeeds from the frame loop after the call returns (IsLoaded turns true, OnAdLoaded is
// raised); Show raises OnAdOpening then OnAdClosed at once, and for the rewarded video OnAdRewarded
// in between with Reward { Type = "cups", Amount = 1 }; a shown ad must be loaded again.
// Each call logs one line.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Placement
{
	// The plug-in's placement namespace; nothing from it is used.
	public static class PlacementNames { }
}

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top, Bottom }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public Builder AddTestDevice(string deviceId) { return this; }

			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	public class BannerView
	{
		readonly string adUnitId;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			this.adUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			Debug.Log("[ads stand-in] banner load " + adUnitId);
		}

		public void Show() { Debug.Log("[ads stand-in] banner show " + adUnitId); }

		public void Hide() { Debug.Log("[ads stand-in] banner hide " + adUnitId); }

		public void Destroy() { Debug.Log("[ads stand-in] banner destroy " + adUnitId); }
	}

	public class InterstitialAd
	{
		readonly string adUnitId;
		bool loaded, destroyed;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

		public void LoadAd(AdRequest request)
		{
			Debug.Log("[ads stand-in] interstitial load " + adUnitId);
			AdsFrame.Next(() =>
			{
				if (destroyed) return;
				loaded = true;
				if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
			});
		}

		public bool IsLoaded() { return loaded; }

		public void Show()
		{
			Debug.Log("[ads stand-in] interstitial show " + adUnitId + (loaded ? "" : " (not loaded)"));
			if (!loaded) return;
			loaded = false;
			if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
			if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
		}

		public void Destroy()
		{
			Debug.Log("[ads stand-in] interstitial destroy " + adUnitId);
			destroyed = true;
			loaded = false;
		}
	}

	public class RewardBasedVideoAd
	{
		public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();

		bool loaded;
		string adUnitId;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;

		RewardBasedVideoAd() { }

		public void LoadAd(AdRequest request, string adUnitId)
		{
			Debug.Log("[ads stand-in] rewarded video load " + adUnitId);
			this.adUnitId = adUnitId;
			AdsFrame.Next(() =>
			{
				loaded = true;
				if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
			});
		}

		public bool IsLoaded() { return loaded; }

		public void Show()
		{
			Debug.Log("[ads stand-in] rewarded video show " + adUnitId + (loaded ? ", reward cups x1" : " (not loaded)"));
			if (!loaded) return;
			loaded = false;
			if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
			if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "cups", Amount = 1 });
			if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
		}
	}

	// Runs queued ad answers on the next frame, from a hidden GameObject made when needed.
	internal sealed class AdsFrame : MonoBehaviour
	{
		static AdsFrame runner;
		static readonly List<Action> queue = new List<Action>();

		internal static void Next(Action action)
		{
			queue.Add(action);
			if (runner == null)
				runner = new GameObject("[ads stand-in]").AddComponent<AdsFrame>();
		}

		void Update()
		{
			Action[] due = queue.ToArray();
			queue.Clear();
			foreach (Action a in due) a();
		}
	}
}
