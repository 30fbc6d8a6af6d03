// Shared by the rule tests: the server stand-in (one per test run), a raw SockJS player for making
// games on it, and probes that open protected members of first-commit classes to the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using GameServer;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RuleTests
{
	static class Stand
	{
		static GameServerHost host;
		static readonly HttpClient http = new HttpClient();

		// Bots answer at once; phases and the pause between rounds outlast any test.
		public static string Url
		{
			get
			{
				if (host == null)
					host = GameServerHost.Start(0, new ServerSettings { BotDelay = 0.05, AnswerTime = 600, JudgeTime = 600, Pause = 600 });
				return host.Url;
			}
		}

		public static string Post(string path, string form)
		{
			var body = new StringContent(form, Encoding.ASCII, "application/x-www-form-urlencoded");
			return http.PostAsync(Url + path, body).Result.Content.ReadAsStringAsync().Result;
		}

		public static void UsePrefs(string name)
		{
			UnityEngine.PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "rule-tests-" + name + ".json");
			File.Delete(UnityEngine.PlayerPrefs.filePath);
			UnityEngine.PlayerPrefs.Reload();
		}
	}

	/// <summary>A player on the stand-in's socket, outside the engine.</summary>
	sealed class Sock : IDisposable
	{
		readonly ClientWebSocket ws = new ClientWebSocket();
		readonly List<JsonElement> messages = new List<JsonElement>();

		public Sock(long profile)
		{
			ws.ConnectAsync(new Uri(Stand.Url.Replace("http://", "ws://") + "/socket/000/h9rules/websocket"), CancellationToken.None).Wait();
			Task.Run(Read);
			Send("enter_lobby=" + profile);
			Wait("You entered in lobby");
		}

		public void Send(string command)
		{
			byte[] frame = JsonSerializer.SerializeToUtf8Bytes(new[] { command });
			ws.SendAsync(frame, WebSocketMessageType.Text, true, CancellationToken.None).Wait();
		}

		async Task Read()
		{
			byte[] buffer = new byte[65536];
			while (ws.State == WebSocketState.Open)
			{
				var frame = new MemoryStream();
				WebSocketReceiveResult r;
				do
				{
					r = await ws.ReceiveAsync(buffer, CancellationToken.None);
					frame.Write(buffer, 0, r.Count);
				} while (!r.EndOfMessage);
				string text = Encoding.UTF8.GetString(frame.ToArray());
				if (text.StartsWith("a"))
					lock (messages)
						foreach (string m in JsonSerializer.Deserialize<string[]>(text.Substring(1)))
							messages.Add(JsonDocument.Parse(m).RootElement);
			}
		}

		/// <summary>Waits for (and takes) a message; returns its session id, -1 when null.</summary>
		public long Wait(string text)
		{
			for (int i = 0; i < 1000; i++)
			{
				lock (messages)
				{
					int at = messages.FindIndex(m => m.GetProperty("response_message").GetString() == text);
					if (at >= 0)
					{
						JsonElement id = messages[at].GetProperty("your_game_session_id");
						messages.RemoveAt(at);
						return id.ValueKind == JsonValueKind.Number ? id.GetInt64() : -1;
					}
				}
				Thread.Sleep(10);
			}
			throw new TimeoutException("no \"" + text + "\" from the server stand-in");
		}

		public void Dispose() { ws.Abort(); }
	}

	/// <summary>
	/// One friendly game of player 2 (judge of round 1) and bots 5-8, replies taken as raw text:
	/// during judging, then after player 2 picked bot 7's answer and bot 6 left.
	/// </summary>
	static class PlayedRound
	{
		public static long Sid;
		public static string Judging, Ended, Round, Player7, Player2;

		public static void Make()
		{
			if (Ended != null)
				return;
			using (var s = new Sock(2))
			{
				s.Send("create_friendly_game_session=0");
				Sid = s.Wait("Success available games for creator");
				for (int i = 0; i < 4; i++)
					s.Send("add_bot=" + Sid);
				s.Wait("Choose the winner!");
				Judging = Stand.Post("/session/get_current_info", "session_id=" + Sid);
				if (Stand.Post("/round/set_winner", "session_id=" + Sid + "&round_number=1&winner_id=7&profile_id=2") != "1")
					throw new InvalidOperationException("set_winner refused");
				s.Send("leave_game_session=6," + Sid);
				s.Wait("Player leaved game");
			}
			Ended = Stand.Post("/session/get_current_info", "session_id=" + Sid);
			Round = Stand.Post("/round/info_by_number_and_session", "session_id=" + Sid + "&round_number=1");
			Player7 = Stand.Post("/player/get_by_profile_and_session", "session_id=" + Sid + "&profile_id=7");
			Player2 = Stand.Post("/player/get_by_profile_and_session", "session_id=" + Sid + "&profile_id=2");
		}

		public static long[] Hand(string playerReply)
		{
			return JsonDocument.Parse(playerReply).RootElement.GetProperty("hands").EnumerateArray().Select(e => e.GetInt64()).ToArray();
		}
	}

	class InviteProbe : InviteManager
	{
		public long[] Sessions { get { return invitations.Keys.OrderBy(k => k).ToArray(); } }
	}

	class EventsProbe : EventManager
	{
		// Drops an object's handlers, so a destroyed test object gets no later events.
		public static void Forget(object target)
		{
			foreach (GameEvent e in subscribers.Keys.ToList())
				subscribers[e] = (GameEventDelegate)Delegate.Combine((subscribers[e] == null ? new Delegate[0] : subscribers[e].GetInvocationList()).Where(d => d.Target != target).ToArray());
		}
	}

	class TextsProbe : TextsDatabase
	{
		public static void SetQuestions(Dictionary<long, string> q) { questions = q; decks = new Dictionary<long, DeckInfo>(); }
	}

	class FavoritesProbe : FavoritesDatabase
	{
		public static void Set(List<FavoritesEntry> list) { entries = list; }
	}
}
