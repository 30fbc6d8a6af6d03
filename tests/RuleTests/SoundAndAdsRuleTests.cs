// Rules of the first commit's sound manager and ad controller, run on the engine stand-in's frames.
using System.Linq;
using UnityEngine;
using Xunit;

namespace RuleTests
{
	public class SoundAndAdsRuleTests
	{
		[Fact]
		public void SoundsLoopStopToggleAndMuteAsAsked()
		{
			Host.Reset();
			Stand.UsePrefs("sound");
			SoundManager manager = null;
			Sound music = new Sound { name = "Theme", type = SoundClip.MapMusic, clip = new AudioClip(), isEffect = false };
			Sound click = new Sound { name = "Click", clip = new AudioClip(), isEffect = true };
			Host.BuildScene(() => (manager = new GameObject("Sound").AddComponent<SoundManager>()).sounds = new[] { music, click });
			AudioSource Source(Sound s) { return manager.sources.Single(a => a.clip == s.clip); }
			try
			{
				SoundManager.PlaySound("Theme", true, false);
				Host.Run(0.1f);
				Assert.True(Source(music).isPlaying && Source(music).loop);

				// music switched off: stopping it by name still stops the track
				SoundManager.playMusic = false;
				SoundManager.StopSound("Theme", false);
				Assert.False(Source(music).isPlaying);

				// the stopped source still holds the clip: toggling plays it again
				SoundManager.playMusic = true;
				SoundManager.ToggleSound("Theme", true, false);
				Host.Run(0.1f);
				Assert.True(Source(music).isPlaying);

				// played again while fading out: the old fade does not stop it
				SoundManager.StopSound("Theme");
				SoundManager.PlaySound("Theme", true, false);
				Host.Run(1f);
				Assert.True(Source(music).isPlaying);

				SoundManager.muteAll = true;
				SoundManager.PlaySound("Click", false, false);
				Host.Run(0.1f);
				Assert.True(Source(click).isPlaying);
				Assert.Equal(0f, Source(click).volume);
			}
			finally
			{
				Host.Reset();
			}
		}

		[Fact]
		public void WaitingInterstitialIsDroppedWhenAdsAreTurnedOff()
		{
			Host.Reset();
			Stand.UsePrefs("ads");
			Host.BuildScene(() => new GameObject("Ads").AddComponent<AdmobController>());
			try
			{
				Host.Run(0.2f);
				Assert.True(AdmobController.ShowInterstitial(AdLocation.Game));
				// the next one is still loading, so this placement waits for it
				Assert.False(AdmobController.ShowInterstitial(AdLocation.Game));
				PauseWatcher.IgnorePause = false;
				AdmobController.allowAds = false;
				Host.Run(0.5f);
				Assert.False(PauseWatcher.IgnorePause);
			}
			finally
			{
				Host.Reset();
			}
		}
	}
}
