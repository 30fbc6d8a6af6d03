// Jobs 1 to 10: launch, registration, Facebook login, random game, answering, judging, game end and
// leaving, friends game, invitations and rejoining, each run as a user would through example's scene.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Jobs
{
	public class LobbyAndGameJobs
	{
		/// <summary>
		/// Tapped right after GameController.OnRandomPressed in every job here that starts a random
		/// game; the trailing 1 is the argument handed to ModeSelector.OnModePressed.
		/// </summary>
		const string StartRandomGame = "tap ModeSelector.OnModePressed 1";

		/// <summary>
		/// Profile 1 is stored, so launch skips registration. The extra 3 seconds after the lobby
		/// message give the start-up requests time to reach the log before the asserts read it.
		/// </summary>
		[Fact]
		public void Job01_LaunchEntersTheLobbyWithBalancesAndData()
		{
			using JobRun run = new JobRun(1).Do("until \"You entered in lobby\"", "wait 3");
			Assert.True(run.scene.lobby.isInLobby);
			// These balances are read from the client's static CurrencyManager after the lobby
			// entry has loaded them.
			Assert.Equal(new[] { 100, 3 }, new[] { CurrencyManager.coffee, CurrencyManager.cups });
			Assert.Equal("A very loud sandwich", TextsDatabase.GetAnswer(101));
			Assert.Equal("Ann", ProfileDatabase.GetProfileEntry(1).name);
			Assert.True(run.Logged("set_device_token") && run.Logged("get_friendly_invitations") && run.Logged("get_purchases"));
			// The logged request line starts with this run's server URL, so it proves the rate
			// status was fetched from this server and its reply was logged.
			Assert.True(run.Logged(run.server.Url + "/rate/app_status -> "));
		}

		/// <summary>
		/// Profile 42 is stored, yet the launch still reaches "not registered". The photo is taken
		/// without setting a name, and the test waits for the server's -1 reply to registration.
		/// </summary>
		[Fact]
		public void Job02_FirstLaunchRegistersAfterARefusedName()
		{
			using JobRun run = new JobRun(42).Do(
				"until \"not registered\"",
				"tap GameController.OnLoginScreenSkipPressed",
				"wait 1",
				"tap ScreenCapturer.ToggleCapture",
				"wait 0.5",
				"tap ScreenCapturer.ToggleCapture",
				"tap PhotoBoxUI.OnDonePressed",
				"until \"registration -> -1\"",
				"wait 0.5");
			// The popup is compared with the localized string, so the check holds in any language
			// the sheet supplies.
			Assert.Equal(LocalizationDatabase.GetLocalizedString("popup_registrationfailed"), run.scene.game.popupMessage.message.text);

			// After the popup closes, a name is set and Done is pressed again; this time
			// registration goes through and the lobby is entered.
			run.Do("tap PopupMessage.OnAcceptPressed", "set PhotoBoxUI.nameInput.text Zoe", "tap PhotoBoxUI.OnDonePressed", "until \"You entered in lobby\"");
			long id = ProfileDatabase.GetProfileId();
			Assert.True(id > 8);
			// Name, picture link under this server's /img/ and frame are read back from the server
			// over HTTP, not from the client's caches.
			Assert.Contains("\"username\":\"Zoe\",\"picture_link\":\"" + run.server.Url + "/img/u1.png\",\"frame\":1", run.Get("/player_profile/common_info/" + id));
		}

		/// <summary>
		/// fb_2 is linked to profile 2, so that profile is adopted and the lobby entered. fb_999 is
		/// linked to none, so the id stays -1 and the photo side opens for registration.
		/// </summary>
		[Theory]
		[InlineData("fb_2", 2)]
		[InlineData("fb_999", -1)]
		public void Job03_FacebookLoginAdoptsTheLinkedProfileOrGoesOnToRegistration(string facebookId, long profile)
		{
			using JobRun run = new JobRun().Do("until \"not registered\"");
			// Set after the login screen is up and before the login tap, because the login takes
			// whatever id the FB class holds at that moment.
			Facebook.Unity.FB.stubUserId = facebookId;
			run.Do("tap GameController.OnLoginScreenLogInPressed", "wait 3");
			Assert.Equal(profile, ProfileDatabase.GetProfileId());
			Assert.Equal(profile, run.scene.game.profileId);
			Assert.Equal(profile > 0, run.Logged("You entered in lobby"));
			// For fb_2 this must be false: the photo side stays hidden at scale zero. For fb_999
			// the side is shown and the log says the id is free.
			Assert.Equal(profile < 0, run.scene.lobby.startPhoto.transform.localScale != Vector3.zero && run.Logged("Fb id fb_999 free"));
		}

		[Fact]
		public void Job04_RandomGameFillsWithBotsAndBegins()
		{
			using JobRun run = JobRun.Registered().Do("tap GameController.OnRandomPressed", StartRandomGame, "until \"Game is beginning!\"", "wait 3");
			Assert.True(run.Logged("add_bot="));
			// Only seats with a positive profileId are counted, so the five include the bots the
			// server added.
			Assert.Equal(5, run.scene.lobby.game.players.Count(p => p.profileId > 0));
			Assert.True(run.scene.game.gameplayRoot.gameObject.activeSelf);
			Assert.False(run.scene.game.lobbyRoot.gameObject.activeSelf);
			Assert.Equal(2, CurrencyManager.cups);
		}

		[Fact]
		public void Job05And06_JudgeThenAnswerARound()
		{
			using JobRun run = JobRun.Registered().Do("tap GameController.OnRandomPressed", StartRandomGame, "until \"You are judge!\"", "until \"JUDGE ANSWER PHASE\"");
			// In the first round the registered player is the judge, so no answer cards are dealt
			// while the others answer.
			Assert.Empty(run.scene.hand.cards);

			run.Do("until \"Choose the winner!\"", "wait 2");
			// When the judge phase starts, four answers lie in the hand, and each shows the name
			// of the player who gave it.
			Assert.Equal(4, run.scene.hand.cards.Count);
			Assert.All(run.scene.hand.cards, c => Assert.False(string.IsNullOrEmpty(c.card.playerName.text)));
			// Dragging the first card onto the answer spot picks the winner. The job waits for the
			// server's "1" reply and the reward event.
			run.Do("drag hand:0 answer", "until \"set_winner -> 1\"", "until \"Event RewardShown\"");
			Assert.True(run.scene.gameplay.winnerLabel.textLabel.text.Length > 0);

			run.Do("tap GameplayManager.OnNextRoundPressed", "until \"PLAYER ANSWER PHASE\"");
			// The second round makes the player answer. The job waits up to 10 seconds of host
			// time for five cards and a finished deal, so the drag starts from a settled hand.
			Assert.True(Host.RunUntil(() => run.scene.hand.cards.Count == 5 && !run.scene.hand.isTransitionInProgress, 10));
			run.Do("drag hand:0 answer", "until \"post_answer -> 1\"", "until \"Event RewardShown\"");
			Assert.True(run.Logged("Waiting judge's answer!"));
			// Score labels are parsed as integers and summed over all player views after the two
			// rounds.
			Assert.True(run.scene.gameplay.playersPanel.playerViews.Sum(v => int.Parse(v.scoreLabel.text)) >= 2);
		}

		[Fact]
		public void Job07_GameEndsBackInTheLobbyAndLeavingMidGameTellsTheServer()
		{
			using JobRun run = JobRun.Registered(1).Do("tap GameController.OnRandomPressed", StartRandomGame, "until \"Game is beginning!\"", "play", "wait 8");
			Assert.True(run.scene.game.lobbyRoot.gameObject.activeSelf);
			Assert.False(run.scene.game.gameplayRoot.gameObject.activeSelf);
			// the game-win label's hover ended with the label
			Assert.False(DG.Tweening.DOTween.IsTweening(run.scene.gameplay.winnerLabel.ribbon.rectTransform));

			// A second game is started and left mid-game. The popup asks for confirmation, and the
			// job waits for the leave_game_session message to go out.
			run.Do("tap GameController.OnRandomPressed", StartRandomGame, "until \"Game is beginning!\"", "wait 2",
				"tap GameplayManager.OnLeavePressed", "tap PopupMessage.OnAcceptPressed", "until \">> leave_game_session\"", "wait 2");
			Assert.True(run.scene.game.lobbyRoot.gameObject.activeSelf);
			Assert.False(run.scene.game.hasRunningSessions);
		}

		[Fact]
		public void Job08_FriendsGameInvitesFourPickedFriends()
		{
			using JobRun run = new JobRun(1).Do("until \"You entered in lobby\"", "wait 1");
			// seven friends: one more than the scene's six friend views
			long[] others = new[] { "Eve", "Fay", "Gus", "Hal" }.Select(name => long.Parse(run.Post("/player_profile/registration", "username=" + name + "&picture_link=none"))).ToArray();
			foreach (long other in others)
				run.Post("/player_profile/change_facebook_id", "profile_id=" + other + "&facebook_id=fb_" + other);
			Facebook.Unity.FB.stubUserId = "fb_1";
			// fb_777 is linked to no profile, so of these eight Facebook ids the client ends up
			// with seven friend profiles.
			Facebook.Unity.FB.stubFriendIds.AddRange(new[] { "fb_2", "fb_3", "fb_777", "fb_4" }.Concat(others.Select(other => "fb_" + other)));
			run.Do(
				"tap GameController.OnFriendsPressed", "tap PopupMessage.OnAcceptPressed", "wait 1", "tap ModeSelector.OnModePressed 1", "wait 2");
			// Sorted before comparing, so only the set of friends is checked, not the order the
			// database keeps.
			Assert.Equal(new long[] { 2, 3, 4 }.Concat(others), ProfileDatabase.GetFacebookFriends().OrderBy(id => id));

			FriendsInviteUI invite = run.scene.lobby.game.inviteFriends;
			run.Do("tap Friend0/PlayerView.OnButtonPressed", "tap Friend1/PlayerView.OnButtonPressed", "tap Friend2/PlayerView.OnButtonPressed");
			// Three picks are not enough: Next stays disabled until four friends are picked.
			Assert.False(invite.nextButton.interactable);
			// the seventh view is made for the list; its button picks the fourth friend, and a fifth pick is refused
			invite.views[6].OnButtonPressed();
			Assert.True(invite.nextButton.interactable);
			run.Do("tap Friend3/PlayerView.OnButtonPressed");
			// A zero overlay alpha shows the fifth pick was not taken.
			Assert.Equal(0f, invite.views[3].selectionOverlay.alpha);
			long[] picked = new[] { 0, 1, 2, 6 }.Select(i => invite.views[i].profileId).ToArray();
			run.Do("tap FriendsInviteUI.OnNextPressed", "until \"Success available games for creator\"", "wait 2");
			// Each of the four picked friends now holds an invitation to session 1; the refused
			// friend holds none.
			Assert.All(picked, friend => Assert.Equal("[\"1\"]", run.Post("/player_profile/get_friendly_invitations", "profile_id=" + friend)));
			Assert.Equal("[]", run.Post("/player_profile/get_friendly_invitations", "profile_id=" + invite.views[3].profileId));
		}

		[Fact]
		public void Job09_InvitationIsDeclinedThenAccepted()
		{
			using JobRun run = new JobRun(1).Do("until \"You entered in lobby\"", "wait 2");
			// A second socket, as profile 2, enters the lobby and creates friendly session 1. The
			// HTTP post then invites profile 1 to it.
			run.Player(2, "create_friendly_game_session=1");
			run.Post("/session/invite_friend_to_game", "sender_id=2&session_id=1&friend_profile_id=1");
			run.Do("until \"You were invited in\"", "wait 2");
			Assert.Equal(string.Format(LocalizationDatabase.GetLocalizedString("popup_getinvitation"), "Ben"), run.scene.game.popupMessage.message.text);

			run.Do("tap PopupMessage.OnDeclinePressed", "key RightAlt I", "wait 2");
			Assert.False(run.Logged("join_friendly_game"));
			run.Do("tap PopupMessage.OnAcceptPressed", "until \"join_friendly_game -> 1\"", "until \"session joined\"", "wait 2");
			// The creator (2) comes first in the seat order, then the player who joined (1).
			Assert.Equal(new long[] { 2, 1 }, run.scene.lobby.game.players.Where(p => p.profileId > 0).Select(p => p.profileId));
		}

		[Fact]
		public void Job10_RejoinsTheUnfinishedGameAtLaunch()
		{
			using JobRun run = new JobRun(1).Do("until \"You entered in lobby\"", "wait 1", "tap GameController.OnRandomPressed", StartRandomGame, "until \"Success new player info\"");
			// On relaunch the client must find the active game and join it again; "Session dead"
			// must not appear in the log.
			run.Restart().Do("until \"Got active game\"", "until \"session joined\"", "wait 1");
			Assert.True(run.scene.game.hasRunningSessions);
			Assert.False(run.Logged("Session dead"));
		}
	}
}
