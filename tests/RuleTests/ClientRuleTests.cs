// The network client and the databases the jobs rest on, against the server stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace RuleTests
{
	public class ClientRuleTests
	{
		/// <summary>
		/// Resets the host, points the prefs at their own "client" file and builds a scene holding
		/// one object with a ConnectionManager and a Server. The connection is returned without
		/// Init, so each test starts it itself.
		/// </summary>
		static ConnectionManager Connect()
		{
			Host.Reset();
			Stand.UsePrefs("client");
			ConnectionManager connection = null;
			Host.BuildScene(() =>
			{
				connection = new GameObject("Server").AddComponent<ConnectionManager>();
				connection.serverUrl = Stand.Url;
				connection.gameObject.AddComponent<Server>();
			});
			return connection;
		}

		[Fact]
		public void ConnectionHandsSocketMessagesAndRepliesToTheFrameLoopThread()
		{
			ConnectionManager connection = Connect();
			// The test thread drives the frame loop, so every callback below must arrive on this
			// thread.
			int frameThread = Environment.CurrentManagedThreadId;
			List<int> threads = new List<int>();
			List<string> messages = new List<string>();
			string profile = null, session = null;
			connection.OnSocketMessageReceived += m => { messages.Add(m); threads.Add(Environment.CurrentManagedThreadId); };
			connection.Init();
			connection.SendSockjsMessage("enter_lobby=3");
			connection.Get("/player_profile/common_info/3", r => { profile = r; threads.Add(Environment.CurrentManagedThreadId); });
			connection.Get("/session/get_info/999", r => { session = r; threads.Add(Environment.CurrentManagedThreadId); });
			// Runs frames for up to 30 seconds until both replies and at least two socket messages
			// are in.
			Assert.True(Host.RunUntil(() => profile != null && session != null && messages.Count >= 2, 30));
			Host.Reset();

			Assert.Contains("\"Welcome\"", messages[0]);
			Assert.Contains("\"You entered in lobby\"", messages[1]);
			Assert.All(threads, t => Assert.Equal(frameThread, t));
			ProfileDataArgs cleo = new ProfileDataArgs(profile);
			Assert.Equal((3L, "Cleo", "fb_3"), (cleo.id, cleo.name, cleo.facebookId));
			SessionDataArgs unknown = new SessionDataArgs(session);
			// Session 999 is unknown: its reply parses to id -1 and no players.
			Assert.Equal(-1, unknown.sessionId);
			Assert.Empty(unknown.players);
		}

		[Fact]
		public void FavoritesReachTheServerAndKeepTheirOrder()
		{
			// The profile id is set to 4, and both entries are removed on the server first, so the
			// test starts with neither stored.
			Connect().GetComponent<Server>().Init(null);
			ProfileDatabase.SetProfileId(4);
			Stand.Post("/player_profile/remove_favorite", "profile_id=4&question_id=1&answer_id=101");
			Stand.Post("/player_profile/remove_favorite", "profile_id=4&question_id=2&answer_id=102");
			bool loaded = false;
			DataChangedCallback onLoaded = () => loaded = true;
			FavoritesDatabase.onDatabaseLoaded += onLoaded;
			try
			{
				FavoritesDatabase.Init();
				// Entries are added only after the load callback, so the loaded list cannot
				// overwrite them.
				Assert.True(Host.RunUntil(() => loaded, 30));
				FavoritesDatabase.AddEntry(new FavoritesEntry(1, 101));
				FavoritesDatabase.AddEntry(new FavoritesEntry(2, 102));
				Assert.True(FavoritesDatabase.ContainsEntry(new FavoritesEntry(2, 102)));
				// After the swap, entry 0 is the one added second; the server is then polled until
				// it holds 102 too.
				FavoritesDatabase.SwapItems(0, 1);
				Assert.Equal(102, FavoritesDatabase.GetEntry(0).answerId);
				Assert.True(Host.RunUntil(() => Stand.Post("/player_profile/get_favorites_by_profile_id", "profile_id=4").Contains("102"), 30));

				FavoritesDatabase.RemoveEntry(new FavoritesEntry(1, 101));
				Assert.False(FavoritesDatabase.ContainsEntry(new FavoritesEntry(1, 101)));
				// After the removal the server must list exactly the one remaining entry.
				Assert.True(Host.RunUntil(() => Stand.Post("/player_profile/get_favorites_by_profile_id", "profile_id=4") == "[{\"question_id\":2,\"answer_id\":102}]", 30));
			}
			finally
			{
				// The handler is removed in finally because the event is static and would outlive
				// this test.
				FavoritesDatabase.onDatabaseLoaded -= onLoaded;
				Host.Reset();
			}
		}

		[Fact]
		public void FailedImageUploadIsTriedThreeTimesThenGivenUp()
		{
			Host.Reset();
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			string url = ImageManager.uploadUrl;
			// The path has no upload handler, so every try fails; {0} takes the resize width.
			ImageManager.uploadUrl = Stand.Url + "/no_upload_here?resize_width={0}";
			bool called = false;
			Func<int> attempts = () => Regex.Matches(log.ToString(), "UPLOADING STARTED").Count;
			Console.SetOut(log);
			try
			{
				ImageManager.UploadImage(new Texture2D(4, 4), 256, u => called = true);
				// After the third "UPLOADING STARTED" line the host runs 3 more seconds, and the
				// count must still be 3 with the callback never called.
				Assert.True(Host.RunUntil(() => attempts() >= 3, 30));
				Host.Run(3f);
				Assert.Equal(3, attempts());
				Assert.False(called);
			}
			finally
			{
				Console.SetOut(console);
				ImageManager.uploadUrl = url;
				Host.Reset();
			}
		}

		[Fact]
		public void ProfileIdOutlastsARestartAndIsMinusOneWhenNone()
		{
			// Fresh "profile" prefs hold no id, so the id reads -1. The id 7 must survive a reload
			// of the prefs file.
			Stand.UsePrefs("profile");
			Assert.Equal(-1, ProfileDatabase.GetProfileId());
			ProfileDatabase.SetProfileId(7);
			PlayerPrefs.Reload();
			Assert.Equal(7, ProfileDatabase.GetProfileId());
		}
	}
}
