// One run of the program as example/ starts it: a fresh server stand-in in this process, a fresh
// scene, and the user's actions carried out by example's own Commands.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Example;
using System.Linq;
using GameServer;
using UnityEngine;

namespace Jobs
{
	public sealed class JobRun : IDisposable
	{
		public readonly GameServerHost server;
		public Scene scene;
		Commands commands;
		static readonly HttpClient http = new HttpClient();
		readonly LogTee log;
		readonly TextWriter console = Console.Out;

		/// <summary>Starts with the given stored profile id (none: a first launch).</summary>
		public JobRun(long profileId = -1, int rounds = 2)
		{
			// The server stand-in runs in this process: enough pool threads for it and the client's requests.
			ThreadPool.SetMinThreads(32, 32);
			GameServerHost.log = TextWriter.Null;
			server = GameServerHost.Start(0, new ServerSettings { AnswerTime = 5, JudgeTime = 5, BotDelay = 0.2, Pause = 0.3, Rounds = rounds });
			Host.Reset();
			ForgetEarlierRuns();
			Host.realTimeFactor = 0.3f;
			PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "job-" + Guid.NewGuid().ToString("N") + ".json");
			PlayerPrefs.Reload();
			if (profileId > 0) PlayerPrefs.SetString("ppid", profileId.ToString());
			Facebook.Unity.FB.LogOut();
			Facebook.Unity.FB.stubUserId = "fb_100";
			Facebook.Unity.FB.stubFriendIds.Clear();
			log = new LogTee(LogFile());
			Console.SetOut(log);
			scene = Scene.Build(server.Url);
			commands = new Commands(scene, log);
		}

		/// <summary>
		/// What a new process would not hold: subscriptions that earlier runs' scripts left in static
		/// fields (the game's events, currency and config callbacks, the ads stand-in's handlers), flags
		/// and the databases' caches.
		/// </summary>
		static void ForgetEarlierRuns()
		{
			const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (Type type in typeof(GameController).Assembly.GetTypes().Concat(typeof(Host).Assembly.GetTypes()))
				foreach (FieldInfo field in type.GetFields(flags).Where(f => !f.IsLiteral && !type.ContainsGenericParameters))
				{
					object value = field.GetValue(null);
					if ((value is Delegate || value is bool) && !field.IsInitOnly) field.SetValue(null, value is bool ? false : null);
					else if ((value is IDictionary || value is IList) && field.IsFamily && type.Assembly == typeof(GameController).Assembly) value.GetType().GetMethod("Clear").Invoke(value, null);
					else if (value is IDictionary map && field.FieldType.GetGenericArguments().LastOrDefault()?.IsSubclassOf(typeof(Delegate)) == true) map.Clear();
					else if (value != null && value.GetType() == type && !(value is UnityEngine.Object))
						foreach (FieldInfo handler in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Where(f => f.FieldType.IsSubclassOf(typeof(Delegate))))
							handler.SetValue(value, null);
				}
		}

		/// <summary>The program's log goes to JOB_LOGS/&lt;test&gt;.log when that folder is set.</summary>
		static TextWriter LogFile()
		{
			string folder = Environment.GetEnvironmentVariable("JOB_LOGS");
			if (folder == null) return TextWriter.Null;
			string test = new System.Diagnostics.StackTrace().GetFrames().Select(f => f.GetMethod()).Last(m => m.Name.StartsWith("Job")).Name;
			Directory.CreateDirectory(folder);
			return new StreamWriter(Path.Combine(folder, test + ".log")) { AutoFlush = true };
		}

		/// <summary>Quits and launches the program again on the same server and saved settings.</summary>
		public JobRun Restart()
		{
			Host.Reset();
			ForgetEarlierRuns();
			PlayerPrefs.Reload();
			scene = Scene.Build(server.Url);
			commands = new Commands(scene, log);
			return this;
		}

		/// <summary>A form post straight to the server stand-in, as another player's client would make.</summary>
		public string Post(string path, string form)
		{
			StringContent body = new StringContent(form, Encoding.ASCII, "application/x-www-form-urlencoded");
			return http.PostAsync(server.Url + path, body).Result.Content.ReadAsStringAsync().Result;
		}

		public string Get(string path)
		{
			return http.GetStringAsync(server.Url + path).Result;
		}

				/// <summary>Another player's socket on the server stand-in: sends commands, keeps what it is sent.</summary>
		public ClientWebSocket Player(long profileId, params string[] commands)
		{
			ClientWebSocket socket = new ClientWebSocket();
			socket.ConnectAsync(new Uri(server.Url.Replace("http", "ws") + "/socket/000/other" + profileId + "/websocket"), CancellationToken.None).Wait();
			foreach (string command in new[] { "enter_lobby=" + profileId }.Concat(commands))
			{
				byte[] frame = Encoding.UTF8.GetBytes("[\"" + command + "\"]");
				socket.SendAsync(frame, WebSocketMessageType.Text, true, CancellationToken.None).Wait();
				Thread.Sleep(100);
			}
			return socket;
		}

		/// <summary>Carries out the user's actions, one a line.</summary>
		public JobRun Do(params string[] lines)
		{
			foreach (string line in lines) commands.Run(line);
			return this;
		}

		public bool Logged(string text)
		{
			return log.IndexOf(text, 0) >= 0;
		}

		/// <summary>The log line count, to look at what a later step logs.</summary>
		public int Mark { get { return log.Count; } }

		public bool LoggedSince(int mark, string text)
		{
			return log.IndexOf(text, mark) >= 0;
		}

		/// <summary>A first launch that registers a player named Ann and enters the lobby.</summary>
		public static JobRun Registered(int rounds = 2)
		{
			return new JobRun(-1, rounds).Do(
				"until \"not registered\"",
				"tap GameController.OnLoginScreenSkipPressed",
				"wait 1",
				"set PhotoBoxUI.nameInput.text Ann",
				"tap ScreenCapturer.ToggleCapture",
				"wait 0.5",
				"tap ScreenCapturer.ToggleCapture",
				"wait 0.5",
				"tap PhotoBoxUI.OnDonePressed",
				"until \"You entered in lobby\"",
				"wait 2");
		}

		public void Dispose()
		{
			Console.SetOut(console);
			Host.Reset();
			server.Stop();
		}
	}
}
