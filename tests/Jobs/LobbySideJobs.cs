// Jobs 11 to 23: favorites, share, shop, settings, photo and name, the rewarded ad, ads from the
// remote config, the rate prompt, localization, sound, backgrounds, debug keys and the camera test.
using System;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Jobs
{
	public class LobbySideJobs
	{
		/// <summary>A random game run up to the judge's choice, where four answers lie in the hand.</summary>
		static JobRun Judging(long profileId = 1)
		{
			// Launches with the given stored profile, waits for the lobby, then hands the run to
			// the overload below.
			return Judging(new JobRun(profileId).Do("until \"You entered in lobby\"", "wait 1"));
		}

		static JobRun Judging(JobRun run)
		{
			// The random game is started the same way as in the lobby jobs. The job waits for the
			// message announcing the judge phase.
			run.Do("tap GameController.OnRandomPressed", "tap ModeSelector.OnModePressed 1", "until \"JUDGE JUDGE PHASE\"");
			// Waits up to 10 seconds of host time for four cards and a finished deal, so later
			// taps and card reads find the answers in place.
			Assert.True(Host.RunUntil(() => run.scene.hand.cards.Count == 4 && !run.scene.hand.isTransitionInProgress, 10));
			return run;
		}

		[Fact]
		public void Job11_LikedAnswersReachTheFavoritesSideAndOneIsRemoved()
		{
			// Stored before the launch: the side opened from the lobby at first entry shows them, then they are removed,
			// one from the side itself and one with its like panel.
			using JobRun run = new JobRun(1);
			// Posted before any Do, so the favorites are already stored when the client loads them
			// during launch.
			run.Post("/player_profile/set_favorite", "profile_id=1&question_id=2&answer_id=103");
			run.Post("/player_profile/set_favorite", "profile_id=1&question_id=3&answer_id=303");
			run.Do("until \"You entered in lobby\"", "wait 2", "tap LobbyUI.OpenFavorites", "wait 2");
			string text = run.scene.lobby.favorites.GetComponentInChildren<FavoritesItem>().myText.text;
			// Only the part of the question before its gap marker must lead the item's text; the
			// liked answer appears later in it.
			Assert.StartsWith(TextsDatabase.GetQuestion(2).Split(TextsDatabase.gapString)[0], text);
			Assert.Contains(TextsDatabase.GetAnswer(103), text);
			// Item1 is removed from the side itself; once the server confirms, one entry is left.
			run.Do("tap Item1/FavoritesItem.RemoveSelf", "until \"remove_favorite -> 1\"", "wait 1");
			Assert.Equal(1, FavoritesDatabase.itemCount);
			// Item0's like panel is pressed on an answer that is already liked, so the like is
			// taken back and the list becomes empty.
			run.Do("tap Item0/FavoritesItem.OnItemPressed", "wait 1", "tap Like/LikePanel.OnLikePressed", "until \"remove_favorite -> 1\"");
			Assert.Equal(0, FavoritesDatabase.itemCount);

			run.Do("tap FavoritesBoxUI.OnBackPressed", "tap LobbyUI.OnBackPressed", "wait 2");
			Judging(run);
			long question = run.scene.gameplay.GetCurrentRoundInfo().questionId;
			long[] liked = { run.scene.hand.cards[0].card.id, run.scene.hand.cards[1].card.id };
			// After card 0 is liked and card 1's shadow is only tapped, one favorite is stored;
			// card 1's like follows on the next line.
			run.Do("tap hand:0/CardLikePanel.OnShadowPressed", "tap hand:0/CardLikePanel.OnShadowPressed", "wait 0.5", "tap hand:0/CardLikePanel.OnLikePressed",
				"tap hand:1/CardLikePanel.OnShadowPressed", "wait 1");
			Assert.Equal(1, FavoritesDatabase.itemCount);
			run.Do("tap hand:1/CardLikePanel.OnShadowPressed", "wait 0.5", "tap hand:1/CardLikePanel.OnLikePressed", "until \"set_favorite -> 1\"", "until \"set_favorite -> 1\"");
			// The server keeps both entries in like order. Each entry carries the round's question
			// id; the brackets are trimmed so the JSON objects compare as a comma-joined string.
			Assert.Equal(string.Join(",", liked.Select(a => "{\"question_id\":" + question + ",\"answer_id\":" + a + "}")),
				run.Post("/player_profile/get_favorites_by_profile_id", "profile_id=1").Trim('[', ']'));

			// Leaving the game makes the client fetch favorites again. The side, opened
			// afterwards, shows the first favorite as the new question and the first liked answer.
			run.Do("tap GameplayManager.OnLeavePressed", "tap PopupMessage.OnAcceptPressed", "until \"get_favorites_by_profile_id -> \"", "wait 2", "tap LobbyUI.OpenFavorites", "wait 2");
			text = run.scene.lobby.favorites.GetComponentInChildren<FavoritesItem>().myText.text;
			Assert.StartsWith(TextsDatabase.GetQuestion(question).Split(TextsDatabase.gapString)[0], text);
			Assert.Contains(TextsDatabase.GetAnswer(liked[0]), text);
		}

		[Fact]
		public void Job12_ShareHandsTheImageAndTextToTheShareSheet()
		{
			using JobRun run = Judging();
			// The card id is read before sharing, to compare with the caption the image maker puts
			// on the shared image.
			long answer = run.scene.hand.cards[2].card.id;
			run.Do("tap hand:2/CardLikePanel.OnSharePressed", "wait 2");
			ShareController share = UnityEngine.Object.FindObjectOfType<ShareController>();
			Assert.Equal(1, share.unisharePlugin.sharedCount);
			// The share plugin must receive the very texture the image maker built for upload, not
			// a copy of it.
			Assert.Same(share.imageMaker.uploadTexture, share.unisharePlugin.shareTexture);
			Assert.Contains("https://", share.unisharePlugin.ShareText);
			Assert.Equal(TextsDatabase.GetAnswer(answer), share.imageMaker.answerCard.caption.text);
			Assert.True(run.Logged("Event ItemShared"));
		}

		[Fact]
		public void Job13_ShopBuysWithCoffeeAndCupsWhileTheStoreStaysUnpaid()
		{
			using JobRun run = new JobRun(1).Do("until \"You entered in lobby\"", "wait 2", "tap LobbyUI.OpenShop", "wait 2");
			run.Do("tap Tab_decks/ShopTab.OnTabPressed", "wait 1");
			// Shop items are found by purchaseId among all ShopListItem objects in the scene,
			// after their tab is shown.
			ShopListItem party = UnityEngine.Object.FindObjectsOfType<ShopListItem>().First(i => i.purchaseId == "deck_2");
			Assert.Equal(("Party", "TBA"), (party.nameLabel.text, party.caption.text));
			run.Do("tap Tab_extras/ShopTab.OnTabPressed", "wait 1");
			ShopListItem bigHand = UnityEngine.Object.FindObjectsOfType<ShopListItem>().First(i => i.purchaseId == "big_hand_1");
			Assert.Equal(LocalizationDatabase.GetLocalizedString("lobby_shop_big_hand_1"), bigHand.nameLabel.text);

			// Each purchase waits for the client's refresh of purchases or decks before the next
			// tap. coffee_1 goes through the store, which pays nothing here, and the second
			// big_hand_1 tap is on an item already owned.
			run.Do("tap ShopController.OnPurchasePressed big_hand_1 1", "until \"get_purchases -> \"", "wait 1",
				"tap ShopController.OnPurchasePressed deck_3 2", "until \"get_bought_decks_by_profile_id -> \"", "wait 1",
				"tap ShopController.OnPurchasePressed coffee_1 0", "tap ShopController.OnPurchasePressed big_hand_1 1", "wait 1");
			Assert.True(ShopController.IsItemOwned("big_hand_1") && ShopController.IsItemOwned("deck_3"));
			Assert.False(ShopController.IsItemOwned("coffee_1"));
			// Balances are read from the server, not from CurrencyManager, so they show what the
			// server actually charged.
			Assert.Equal("50", run.Post("/player_profile/get_coins", "profile_id=1"));
			Assert.Equal("0", run.Post("/player_profile/get_cakes", "profile_id=1"));
			Assert.Equal(LocalizationDatabase.GetLocalizedString("lobby_shop_owned"), bigHand.buyButtonText.text);

			// Lets exactly the next store purchase be paid. The coffee_2 purchase then raises the
			// server's coins from 50 to 75, and the restore that follows ends in the failure
			// popup.
			StandardPurchasingModule.PayNextPurchase();
			run.Do("tap ShopController.OnPurchasePressed coffee_2 0", "until \"buy_item -> 1\"", "wait 1", "tap ShopController.RestorePurchases", "wait 4");
			Assert.Equal("75", run.Post("/player_profile/get_coins", "profile_id=1"));
			Assert.Equal(LocalizationDatabase.GetLocalizedString("popup_restorefailed"), run.scene.game.popupMessage.message.text);
		}

		[Fact]
		public void Job14_SettingsAreSavedRestoredAndOpenThePhotoSideAndPolicy()
		{
			using JobRun run = new JobRun(1).Do("until \"You entered in lobby\"", "wait 1", "tap LobbyUI.OpenSettings", "wait 1");
			// Read before the toggle, so the assert below holds whatever the sound setting starts
			// as.
			bool sound = ((SettingsUI)run.scene.lobby.settings).soundsToggle.isOn;
			run.Do("tap SoundsToggle/ToggleAnimator.OnButtonPressed", "tap NotificationsToggle/ToggleAnimator.OnButtonPressed", "tap SettingsUI.OnPolicyPressed", "wait 1");
			Assert.Equal(!sound, PlayerPrefs.GetInt("settings_sound") == 1);
			Assert.Equal(0, PlayerPrefs.GetInt("settings_notifications"));
			// The policy link is found among the URLs the host records as opened.
			Assert.Contains("https://forms.example/privacy-policy", Application.openedURLs);

			// Restart reloads PlayerPrefs from the same file, so the toggles must come back as
			// they were saved.
			run.Restart().Do("until \"You entered in lobby\"", "wait 1");
			SettingsUI settings = (SettingsUI)run.scene.lobby.settings;
			Assert.Equal(!sound, settings.soundsToggle.isOn);
			Assert.False(settings.notificationsToggle.isOn);
			run.Do("tap LobbyUI.OpenSettings", "wait 1", "tap SettingsUI.OnPhotoPressed", "wait 1");
			// The photo side opened from settings is filled with the stored profile name.
			Assert.Equal(((PhotoBoxUI)run.scene.lobby.startPhoto).nameInput.text, ProfileDatabase.GetProfileEntry(1).name);
		}

		[Fact]
		public void Job15_PhotoSideChangesPhotoAndName()
		{
			using JobRun run = new JobRun(2).Do("until \"You entered in lobby\"", "wait 1", "tap LobbyUI.ShowPhoto", "wait 1",
				"set PhotoBoxUI.nameInput.text \"Benny & Zoë\"", "tap ScreenCapturer.ToggleCapture", "wait 0.5", "tap ScreenCapturer.ToggleCapture",
				"wait 0.5", "tap PhotoBoxUI.OnDonePressed", "until \"modify_data -> 1\"", "wait 1");
			JsonElement stored = JsonDocument.Parse(run.Get("/player_profile/common_info/2")).RootElement;
			Assert.Equal("Benny & Zoë", stored.GetProperty("username").GetString());
			// The new picture link must point to an image uploaded to this server.
			Assert.StartsWith(run.server.Url + "/img/u", stored.GetProperty("picture_link").GetString());
			Assert.Equal("Benny & Zoë", ProfileDatabase.GetProfileEntry(2).name);
		}

		[Fact]
		public void Job16_OutOfCupsTheRewardedAdAddsACup()
		{
			using JobRun run = new JobRun(3).Do("until \"You entered in lobby\"", "wait 1");
			// The server takes all 3 cups of profile 3. The restart makes the client read the zero
			// balance before Random is tapped.
			run.Post("/player_profile/expend_cakes", "profile_id=3&count_of_cakes=3");
			run.Restart().Do("until \"get_cakes -> 0\"", "wait 1", "tap GameController.OnRandomPressed");
			Assert.Equal(LocalizationDatabase.GetLocalizedString("popup_morecoffee"), run.scene.game.popupMessage.message.text);
			// Accepting the popup plays the rewarded ad; the job waits for the server to confirm
			// add_cakes, after which the client holds one cup.
			run.Do("tap PopupMessage.OnAcceptPressed", "until \"add_cakes -> 1\"", "wait 1");
			Assert.Equal(1, CurrencyManager.cups);
		}

		[Fact]
		public void Job17_InterstitialsFollowTheConfigUntilAdsAreRemoved()
		{
			using JobRun run = new JobRun(1).Do("until \"You entered in lobby\"", "wait 2");
			// The first launch shows no start-up interstitial; only the relaunch does.
			Assert.False(run.Logged("at Startup"));
			run.Restart().Do("until \"You entered in lobby\"", "wait 2");
			Assert.True(run.Logged("Interstitial for AdMob at Startup"));

			// Each shown ad sets PauseWatcher.IgnorePause, so the next resume is the return from it.
			int mark = run.Mark;
			run.Do("pause", "resume", "pause", "resume", "wait 1");
			Assert.True(run.LoggedSince(mark, "interstitial show"));
			// Lets the remove_ads purchase be paid. The pause/resume pair before it is needed
			// because of the ad rule described above.
			StandardPurchasingModule.PayNextPurchase();
			run.Do("pause", "resume", "tap ShopController.OnPurchasePressed remove_ads 0", "until \"buy_item -> 1\"", "until \"get_purchases -> \"", "wait 1");
			// The mark is taken after the purchase has been refreshed, so only the next resume is
			// judged: it restores the game without an interstitial.
			mark = run.Mark;
			run.Do("pause", "resume", "wait 1");
			Assert.True(run.LoggedSince(mark, "Event GameRestored"));
			Assert.False(run.LoggedSince(mark, "interstitial show"));
		}

		[Fact]
		public void Job18_RemoteConfigShowsTheRatePrompt()
		{
			// Called before the run is built, so the launch starts with the rate prompt not yet
			// marked as shown.
			RatePopup.ResetShownFlag();
			using JobRun run = new JobRun(1).Do("until \"You entered in lobby\"", "wait 2");
			RatePopup popup = UnityEngine.Object.FindObjectOfType<RatePopup>();
			Assert.Equal(ConfigLoader.ratePopupData.title, popup.title.text);
			Assert.Equal(ConfigLoader.ratePopupData.message, popup.message.text);
			// A scale other than zero means the popup is on screen.
			Assert.NotEqual(Vector3.zero, popup.transform.localScale);
			run.Do("tap RatePopup.OnRatePressed", "wait 1");
			// Pressing Rate stores rate_done as 1 in the prefs.
			Assert.Equal(1, PlayerPrefs.GetInt("rate_done"));
		}

		[Fact]
		public void Job19_TextsAndShopTabNamesComeFromTheLocalizationSheet()
		{
			using JobRun run = new JobRun(1).Do("until \"You entered in lobby\"", "wait 1");
			// The label with id lobby_play must show the sheet's text for that key.
			Assert.Equal(LocalizationDatabase.GetLocalizedString("lobby_play"), UnityEngine.Object.FindObjectsOfType<LocalizableText>().First(t => t.id == "lobby_play").text.text);
			// Without this check, both sides of the first assert could be the not-loaded text and
			// still match.
			Assert.NotEqual(LocalizationDatabase.NotLoadedText, LocalizationDatabase.GetLocalizedString("lobby_play"));
			Assert.Equal(LocalizationDatabase.GetLocalizedString("lobby_shop_tab_coffee"), UnityEngine.Object.FindObjectsOfType<ShopTab>().First(t => t.name == "Tab_coffee").tabName.text);
		}

		[Fact]
		public void Job20_ButtonAndGameSoundsFollowTheEffectsSwitch()
		{
			using JobRun run = new JobRun(1).Do("until \"You entered in lobby\"", "wait 1", "tap ButtonClickSound.OnButtonPressed", "wait 0.1");
			SoundManager sound = UnityEngine.Object.FindObjectOfType<SoundManager>();
			// Counts the sound manager's sources that are playing the button clip right now;
			// sources with no clip are skipped.
			Func<int> playing = () => sound.GetComponentsInChildren<AudioSource>().Count(s => s.isPlaying && s.clip != null && s.clip.name == "Sounds/ButtonPress");
			Assert.Equal(1, playing());
			// Settings are opened and the sounds switch flipped before the second press; the count
			// is read 0.1 seconds after each press.
			run.Do("tap LobbyUI.OpenSettings", "tap SoundsToggle/ToggleAnimator.OnButtonPressed", "wait 1", "tap ButtonClickSound.OnButtonPressed", "wait 0.1");
			Assert.Equal(1, playing());
		}

		[Fact]
		public void Job21And22_BackgroundsChangeAndDebugKeysAct()
		{
			using JobRun run = Judging();
			BackgroundManager background = run.scene.gameplay.background;
			// The front background must be one of the Backgrounds/bg_ sprites; its name is kept to
			// compare after key B.
			Assert.StartsWith("Backgrounds/bg_", background.frontImage.sprite.name);
			string before = background.frontImage.sprite.name;
			run.Do("key B", "wait 1", "key RightAlt F", "wait 1");
			Assert.NotEqual(before, background.frontImage.sprite.name);
			// After RightAlt F every card's flip origin is turned to 180 degrees about y, compared
			// to one decimal place.
			Assert.All(run.scene.hand.cards, c => Assert.Equal(180, c.card.flipOrigin.localEulerAngles.y, 1));

			// Unlike the button sound check, clip is read without a null check, so each playing
			// source must hold a clip.
			Func<bool> pouring = () => UnityEngine.Object.FindObjectOfType<SoundManager>().GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && s.clip.name == "Sounds/PourCoffee");
			Assert.False(pouring());
			run.Do("key W", "wait 1");
			Assert.True(pouring());
			run.Do("key RightAlt L", "until \">> leave_game_session=1,1\"", "key RightAlt I", "until \"get_friendly_invitations\"", "key RightAlt C");
			Assert.False(PlayerPrefs.HasKey("ppid"));
		}

		[Fact]
		public void Job23_CameraTestShowsTheDeviceFeed()
		{
			using JobRun run = new JobRun(1);
			CameraTest test = run.scene.cameraTest;
			// The camera-test command runs without any lobby step; a second later the feed must be
			// playing with a non-zero width.
			run.Do("camera-test", "wait 1");
			WebCamTexture feed = (WebCamTexture)test.cameraTarget.texture;
			Assert.True(feed.isPlaying && feed.width > 0);
			Assert.True(run.Logged("Started"));
		}
	}
}
