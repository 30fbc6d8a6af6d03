// Rules of the first commit's parsers and remote-config users, fed by the server stand-in's replies.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace RuleTests
{
	public class NetworkRuleTests
	{
		// Frame seconds to wait for a reply (a tenth of it in real time).
		const float NetWait = 100;

		/// <summary>
		/// A new instance per fact, so each fact starts on an emptied prefs file named after "net".
		/// </summary>
		public NetworkRuleTests() { Stand.UsePrefs("net"); }

		/// <summary>
		/// Single throws when the profile is absent or listed twice, so each lookup also checks
		/// that the player appears exactly once.
		/// </summary>
		static PlayerArgs Player(GameInfoArgs g, long id) { return g.players.Single(p => p.profileId == id); }

		[Fact]
		public void GameInfoArgsReadsTheStandInSnapshot()
		{
			// Plays the round on first use only; later facts reuse the saved replies.
			PlayedRound.Make();
			var judging = new GameInfoArgs(PlayedRound.Judging);
			Assert.Equal(PlayedRound.Sid, judging.sessionId);
			Assert.Equal(1, judging.roundNumber);
			Assert.Equal((int)RoundPhase.Judging, judging.phaseNumber);
			// Players keep the server's order: the judge 2, then bots 5 to 8.
			Assert.Equal(new long[] { 2, 5, 6, 7, 8 }, judging.players.Select(p => p.profileId));
			Assert.Equal(2, judging.judge);
			// The test server runs every phase for 600 seconds, so well over 500 remain while
			// judging.
			Assert.True(judging.timeRemaining > 500, "time_remaining.time_left " + judging.timeRemaining);
			Assert.True(judging.questionId > 0);
			Assert.All(judging.players, p => Assert.True(p.isConnected, "player " + p.profileId + " status " + p.status));
			Assert.Equal(new long[] { 5, 6, 7, 8 }, judging.answers.Select(a => a.playerId).OrderBy(x => x));
			foreach (AnswerEntry a in judging.answers)
			{
				// Each bot's played card is its answer and is gone from its cards.
				Assert.Equal(a.answerId, Player(judging, a.playerId).answer);
				Assert.DoesNotContain(a.answerId, Player(judging, a.playerId).cards);
			}
			// The judge plays no card, so its answer stays 0.
			Assert.Equal(0, Player(judging, 2).answer);

			var ended = new GameInfoArgs(PlayedRound.Ended);
			Assert.Equal((int)RoundPhase.Aftermath, ended.phaseNumber);
			Assert.Equal(7, ended.winnerPlayerId);
			Assert.Equal(Player(judging, 7).answer, ended.winnerCardId);
			// The order is 2, 5, 6, 7, 8, so the single point is bot 7's for winning.
			Assert.Equal(new[] { 0, 0, 0, 1, 0 }, ended.players.Select(p => p.score));
			// statuses: bot 6 left (2, not connected), the others are Ready (1, connected)
			Assert.Equal(new[] { 1, 1, 2, 1, 1 }, ended.players.Select(p => p.status));
			Assert.Equal(new[] { true, true, false, true, true }, ended.players.Select(p => p.isConnected));
			// playerCards lists are kept reversed
			Assert.Equal(PlayedRound.Hand(PlayedRound.Player7).Reverse(), Player(ended, 7).cards);
			// The judge never played, so it keeps all 5 cards, while bot 7 is left with 4.
			Assert.Equal(5, Player(ended, 2).cards.Length);

			// No session 987654 exists; the parser gives id 0 and empty, not null, lists.
			var none = new GameInfoArgs(Stand.Post("/session/get_current_info", "session_id=987654"));
			Assert.Equal(0, none.sessionId);
			Assert.Empty(none.players);
			Assert.Empty(none.answers);
		}

		[Fact]
		public void RoundDataArgsReadsTheStandInRound()
		{
			PlayedRound.Make();
			var game = new GameInfoArgs(PlayedRound.Ended);
			var round = new RoundDataArgs(PlayedRound.Round);
			Assert.True(round.id > 0);
			Assert.Equal(PlayedRound.Sid, round.sessionId);
			Assert.Equal(1, round.number);
			Assert.Equal((int)RoundPhase.Aftermath, round.phase);
			Assert.Equal(game.questionId, round.question);
			Assert.Equal(2, round.judge);
			Assert.Equal(7, round.winnerPlayer);
			Assert.Equal(game.winnerCardId, round.winnerCard);
			// The finished round reads no time left.
			Assert.Equal(0f, round.time);
			// Both sides are sorted because the two replies need not list answers in the same
			// order.
			Assert.Equal(game.answers.Select(a => (a.playerId, a.answerId)).OrderBy(x => x), round.answers.Select(a => (a.playerId, a.answerId)).OrderBy(x => x));
			// players come from the scores map only
			Assert.Equal(new long[] { 2, 5, 6, 7, 8 }, round.players.Select(p => p.profileId));
			Assert.Equal(new[] { 0, 0, 0, 1, 0 }, round.players.Select(p => p.score));

			// an unknown round ("{}", id 0) is game over: no answers, no players
			var over = new RoundDataArgs(Stand.Post("/round/info_by_number_and_session", "session_id=" + PlayedRound.Sid + "&round_number=9"));
			// Unlike the empty reply below, answers here is an empty list, while players stays
			// null since there is no scores map.
			Assert.Equal(0, over.id);
			Assert.Empty(over.answers);
			Assert.Null(over.players);
			// "No data": an empty reply (a failed request) leaves everything unset
			var empty = new RoundDataArgs("");
			Assert.Equal(0, empty.id);
			Assert.Null(empty.answers);
			Assert.Null(empty.players);
		}

		[Fact]
		public void PlayerDataArgsReadsTheStandInPlayer()
		{
			PlayedRound.Make();
			var bot = new PlayerDataArgs(PlayedRound.Player7);
			Assert.Equal(7, bot.profileId);
			Assert.Equal(PlayedRound.Sid, bot.sessionId);
			// The hand keeps the reply's order, unlike GameInfoArgs cards, which are reversed.
			Assert.Equal(PlayedRound.Hand(PlayedRound.Player7), bot.hand);
			Assert.Equal(4, bot.hand.Length);
			// A non-judge reads role 0 and the judge reads role 1.
			Assert.Equal(0, bot.role);
			Assert.Equal((int)PlayerStatus.Ready, bot.status);
			Assert.Equal(1, bot.score);
			var judge = new PlayerDataArgs(PlayedRound.Player2);
			Assert.Equal(1, judge.role);
			Assert.Equal(0, judge.score);
			Assert.Equal(5, judge.hand.Length);
		}

		[Fact]
		public void InviteListReplacesTheInvitations()
		{
			long a, b;
			// Profile 3 enters the lobby and opens two friendly sessions. Wait returns each
			// session's id, and the socket closes after the block.
			using (var s = new Sock(3))
			{
				s.Send("create_friendly_game_session=0");
				a = s.Wait("Success available games for creator");
				s.Send("create_friendly_game_session=0");
				b = s.Wait("Success available games for creator");
			}
			// The server answers 1 for each accepted invite of profile 1.
			foreach (long sid in new[] { a, b })
				Assert.Equal("1", Stand.Post("/session/invite_friend_to_game", "sender_id=3&session_id=" + sid + "&friend_profile_id=1"));

			Host.Reset();
			GameController gc = null;
			Server server = null;
			Host.BuildScene(() =>
			{
				var go = new GameObject("Server");
				go.AddComponent<ConnectionManager>().serverUrl = Stand.Url;
				server = go.AddComponent<Server>();
				var idle = new GameObject("GameController");
				// The GameController is only a reference for the probe, so it sits on an inactive
				// object.
				idle.SetActive(false);
				gc = idle.AddComponent<GameController>();
			});
			// Server is set up by hand with no argument before it is used through Server.instance.
			server.Init(null);
			var invites = new InviteProbe { gameController = gc };
			bool got = false;
			// The callback passes the reply to the probe and flags its arrival so the frame loop
			// below can stop.
			Server.instance.GetSessionInvitations(1, r => { invites.OnFriendGameInvitesReceived(r); got = true; });
			// RunUntil steps frames until the flag is set or NetWait frame seconds pass.
			Assert.True(Host.RunUntil(() => got, NetWait));
			// Sessions returns the invitation keys sorted ascending.
			Assert.Equal(new[] { a, b }, invites.Sessions);

			// Each reply replaces the invitations, so an empty list clears them.
			invites.OnFriendGameInvitesReceived(new StringValueArgs("[]"));
			Assert.Empty(invites.Sessions);
			// The reply text carries backslash-escaped quotes around each id; both ids are still
			// read as numbers.
			invites.OnFriendGameInvitesReceived(new StringValueArgs("[\\\"12\\\",\\\"34\\\"]"));
			Assert.Equal(new long[] { 12, 34 }, invites.Sessions);
			// A reply that is not a list also clears the invitations rather than keeping the old
			// ones.
			invites.OnFriendGameInvitesReceived(new StringValueArgs("<html>502</html>"));
			Assert.Empty(invites.Sessions);
			Host.Reset();
		}

		/// <summary>
		/// Builds a fresh scene with a ConfigLoader aimed at the server's /config path; more may
		/// add components to the same object while the scene is built.
		/// </summary>
		static ConfigLoader LoadConfig(Action<GameObject> more = null)
		{
			Host.Reset();
			ConfigLoader loader = null;
			Host.BuildScene(() =>
			{
				var go = new GameObject("Config");
				loader = go.AddComponent<ConfigLoader>();
				loader.configUrl = Stand.Url + "/config";
				if (more != null)
					more(go);
			});
			return loader;
		}

		[Fact]
		public void ConfigLoaderReadsTheStandInConfig()
		{
			LoadConfig();
			// admobData is set as soon as the scene is built, before the config reply is waited
			// for.
			Assert.NotNull(ConfigLoader.admobData);
			int loaded = 0;
			ConfigLoader.loadCallback += () => loaded++;
			// ratePopupData stays null until the config reply is parsed, so it marks the load; by
			// then the callback has fired exactly once.
			Assert.True(Host.RunUntil(() => ConfigLoader.ratePopupData != null, NetWait));
			Assert.Equal(1, loaded);

			var rate = ConfigLoader.ratePopupData;
			Assert.True(rate.shouldShow);
			Assert.False(rate.isCompulsory);
			Assert.Equal("Do you like the game?", rate.title);
			Assert.Equal("A rating helps us a lot.", rate.message);

			var ads = ConfigLoader.admobData;
			// Each ad key comes through from the config reply as is.
			Assert.Equal("ca-app-pub-0000000000000000/1000000001", ads.bannerKey);
			Assert.Equal("ca-app-pub-0000000000000000/1000000002", ads.interstitialKey);
			Assert.Equal("ca-app-pub-0000000000000000/1000000003", ads.interstitialShopKey);
			Assert.Equal("ca-app-pub-0000000000000000/1000000004", ads.interstitialShareKey);
			// leaveCount 3 drives the shop interstitial fact below.
			Assert.Equal(3, ads.leaveCount);
			Assert.Equal(ConfigLoader.AdmobData.AdProvider.AdMob, ads.globalProvider);
			Assert.True(ads.allowAll && ads.allowBanner && ads.allowLaunch && ads.allowBackground && ads.allowShop && ads.allowShare);

			// FanType picks the pair: 0 hides, 1 is compulsory, 3 the third pair
			var fan = new WyrmTale.JSON();
			fan.serialized = "{\"FanType\":0,\"FanTitle\":\"t1\",\"EmotionTitle\":\"t2\",\"TyporamaTitle\":\"t3\",\"FanMessage\":\"m1\",\"EmotionMessage\":\"m2\",\"TyporamaMessage\":\"m3\"}";
			// For FanType 0 to 3: no title and hidden; first pair, shown and compulsory; second
			// pair, shown and optional; third pair, shown and optional.
			var expected = new[] { ("", false, false), ("t1", true, true), ("t2", true, false), ("t3", true, false) };
			for (int type = 0; type < 4; type++)
			{
				// FanType is rewritten on the same object before each parse.
				fan["FanType"] = (long)type;
				var r = new ConfigLoader.RatePopupData(fan);
				Assert.Equal(expected[type], (r.title, r.shouldShow, r.isCompulsory));
			}
			Host.Reset();
		}

		[Fact]
		public void ShopInterstitialEveryNthLeaveWithoutPurchase()
		{
			AdsManager ads = null;
			LoadConfig(go => ads = go.AddComponent<AdsManager>());
			try
			{
				// Waits for the config so that leaveCount 3 is in place before the first leave.
				Assert.True(Host.RunUntil(() => ConfigLoader.ratePopupData != null, NetWait));
				Host.Run(0.2f);
				var shown = new List<bool>();
				// Leaves 1 and 2 count 1 and 2, but leave 3 buys, so the count restarts. Leaves 4
				// to 6 reach 3 and show at the sixth; leaves 7 to 9 show again at the ninth.
				foreach (bool bought in new[] { false, false, true, false, false, false, false, false, false })
				{
					// IgnorePause turning true marks an interstitial shown for this leave, so it
					// is cleared before each one.
					PauseWatcher.IgnorePause = false;
					ads.OnShopLeft(new Dictionary<string, object> { { "didPurchase", bought } });
					shown.Add(PauseWatcher.IgnorePause);
					Host.Run(0.1f);
				}
				// leaveCount 3 from the config; a purchase starts the count over
				Assert.Equal(new[] { false, false, false, false, false, true, false, false, true }, shown);
			}
			finally
			{
				PauseWatcher.IgnorePause = false;
				// Drops the AdsManager's handlers from the static event table so later facts don't
				// call it.
				EventsProbe.Forget(ads);
				Host.Reset();
			}
		}
	}
}
