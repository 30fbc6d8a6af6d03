// Stand-in for the game's server: the REST paths and the SockJS socket that src/Server.cs uses, plus
// the other services the client calls by full URL (rate info, remote ads/rating config, image upload,
// images). One process, in-memory state, bound to 127.0.0.1. Run it:
//   dotnet run --project stubs/GameServer -- --port 8080 --answer-time 30 --judge-time 20 --bot-delay 2 --rounds 5 --pause 2
// or in-process: GameServerHost.Start(0, new ServerSettings()) (port 0 takes a free one; see Url).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	/// <summary>Phase times and bot delay in seconds; rounds a player must win to win the game.</summary>
	public class ServerSettings
	{
		public int Port = 8080;
		public double AnswerTime = 30, JudgeTime = 20, BotDelay = 2, Pause = 2;
		public int Rounds = 5;

		public static ServerSettings Parse(string[] args)
		{
			ServerSettings s = new ServerSettings();
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				double v = double.Parse(args[i + 1], CultureInfo.InvariantCulture);
				switch (args[i])
				{
					case "--port": s.Port = (int)v; break;
					case "--answer-time": s.AnswerTime = v; break;
					case "--judge-time": s.JudgeTime = v; break;
					case "--bot-delay": s.BotDelay = v; break;
					case "--rounds": s.Rounds = (int)v; break;
					case "--pause": s.Pause = v; break;
					default: throw new ArgumentException("unknown setting " + args[i]);
				}
			}
			return s;
		}
	}

	public static class Program
	{
		public static void Main(string[] args)
		{
			ServerSettings s = ServerSettings.Parse(args);
			GameServerHost host = GameServerHost.Start(s.Port, s);
			Console.WriteLine("Game server stand-in on " + host.Url);
			host.app.WaitForShutdown();
		}
	}

	/// <summary>One SockJS session: frames go out in order through a queue.</summary>
	class Conn
	{
		public WebSocket Socket;
		public long Profile = -1;
		readonly Channel<string> frames = Channel.CreateUnbounded<string>();

		public void Send(string frame) { frames.Writer.TryWrite(frame); }
		public void Push(string message) { Send("a" + Game.Write(new[] { message })); }
		public void Close() { frames.Writer.TryComplete(); }

		public async Task SendLoop()
		{
			await foreach (string f in frames.Reader.ReadAllAsync())
			{
				try { await Socket.SendAsync(Encoding.UTF8.GetBytes(f), WebSocketMessageType.Text, true, CancellationToken.None); }
				catch (Exception) { return; }
			}
		}
	}

	public class GameServerHost
	{
		public string Url;
		public ServerSettings Settings;
		internal WebApplication app;
		readonly Game game;
		readonly List<Conn> conns = new List<Conn>();

		static readonly byte[] Blank = Png(4, 4);

		GameServerHost(ServerSettings settings)
		{
			Settings = settings;
			game = new Game(settings);
		}

		public static GameServerHost Start(int port, ServerSettings settings)
		{
			GameServerHost h = new GameServerHost(settings ?? new ServerSettings());
			WebApplicationBuilder b = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
			b.Logging.ClearProviders();
			b.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
			b.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(2));
			h.app = b.Build();
			h.app.UseWebSockets();
			h.Routes();
			h.app.StartAsync().Wait();
			h.Url = h.app.Urls.First().Replace("localhost", "127.0.0.1");
			h.game.Base = h.Url;
			return h;
		}

		public void Stop()
		{
			lock (game.Gate)
			{
				game.Stop();
				foreach (Conn c in conns) c.Socket.Abort();
			}
			app.StopAsync().Wait();
			app.DisposeAsync().AsTask().Wait();
		}

		// Where the request log goes; a test running the stand-in in its own process may silence it.
		public static TextWriter log = Console.Out;

		static void Log(string line) { log.WriteLine("[server] " + line); }

		static Dictionary<string, string> Form(string body)
		{
			Dictionary<string, string> f = new Dictionary<string, string>();
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0) f[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
			}
			return f;
		}

		// A form-encoded post answered with plain text; f(key) reads a value ("" when missing), n(key) a number.
		void Post(string path, Func<Func<string, string>, Func<string, long>, string> handler)
		{
			app.MapPost(path, async ctx =>
			{
				string body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
				Dictionary<string, string> form = Form(body);
				Func<string, string> f = k => form.TryGetValue(k, out string v) ? v : "";
				string reply;
				lock (game.Gate) reply = handler(f, k => Game.ToLong(f(k)));
				Log("POST " + path + " " + body + " -> " + Short(reply));
				await Reply(ctx, reply);
			});
		}

		void Get(string path, Func<long, string> handler)
		{
			app.MapGet(path, async ctx =>
			{
				long id = Game.ToLong(ctx.Request.RouteValues.TryGetValue("id", out object v) ? v as string : "");
				string reply;
				lock (game.Gate) reply = handler(id);
				Log("GET " + ctx.Request.Path + " -> " + Short(reply));
				await Reply(ctx, reply);
			});
		}

		static string Short(string s) { return s.Length > 160 ? s.Substring(0, 160) + "..." : s; }

		static Task Reply(HttpContext ctx, string text)
		{
			ctx.Response.ContentType = "text/plain; charset=utf-8";
			return ctx.Response.WriteAsync(text);
		}

		void Routes()
		{
			Game g = game;
			Post("/player_profile/registration", (f, n) => g.Register(f("username"), f("picture_link")));
			Post("/player_profile/modify_data", (f, n) => g.ModifyData(n("profile_id"), f("username"), f("picture_link")));
			Post("/player_profile/change_frame", (f, n) => g.ChangeFrame(n("profile_id"), (int)n("frame")));
			Post("/player_profile/change_facebook_id", (f, n) => g.SetFacebookId(n("profile_id"), f("facebook_id")));
			Post("/player_profile/get_profile_id_by_facebook_id", (f, n) => g.ProfileIdByFacebook(f("facebook_id")));
			Post("/player_profile/set_device_token", (f, n) => g.SetDeviceToken(n("profile_id"), f("device_token")));
			Get("/player_profile/common_info/{id}", g.CommonInfo);
			Get("/player_profile/friends/{id}", g.Friends);
			Get("/player_profile/friendship_requests/{id}", g.FriendRequests);
			Post("/player_profile/send_invite", (f, n) => g.SendFriendRequest(n("my_profile_id"), n("potential_friend_profile_id")));
			Post("/player_profile/confirm_friendship", (f, n) => g.ConfirmFriendship(n("my_profile_id"), n("potential_friend_profile_id")));
			Post("/player_profile/get_coins", (f, n) => g.Coffee(n("profile_id")));
			Post("/player_profile/get_cakes", (f, n) => g.Cups(n("profile_id")));
			Post("/player_profile/expend_coins", (f, n) => g.Balance(n("profile_id"), "coins", -n("count_of_coins")));
			Post("/player_profile/expend_cakes", (f, n) => g.Balance(n("profile_id"), "cakes", -n("count_of_cakes")));
			Post("/player_profile/add_cakes", (f, n) => g.Balance(n("profile_id"), "cakes", n("count_of_cakes")));
			Post("/player_profile/buy_item", (f, n) => g.BuyItem(n("profile_id"), f("iap_id")));
			Post("/player_profile/buy_deck", (f, n) => g.BuyDeck(n("profile_id"), n("deck_id")));
			Post("/player_profile/get_purchases", (f, n) => g.Purchases(n("profile_id")));
			Post("/player_profile/get_bought_decks_by_profile_id", (f, n) => g.BoughtDecks(n("profile_id")));
			Post("/player_profile/get_favorites_by_profile_id", (f, n) => g.Favorites(n("profile_id")));
			Post("/player_profile/set_favorite", (f, n) => g.SetFavorite(n("profile_id"), n("question_id"), n("answer_id"), true));
			Post("/player_profile/remove_favorite", (f, n) => g.SetFavorite(n("profile_id"), n("question_id"), n("answer_id"), false));
			Post("/player_profile/get_friendly_invitations", (f, n) => g.Invitations(n("profile_id")));
			Post("/session/invite_friend_to_game", (f, n) => g.InviteFriend(n("sender_id"), n("session_id"), n("friend_profile_id")));
			Post("/session/join_friendly_game", (f, n) => g.JoinFriendly(n("profile_id"), n("session_id")));
			Get("/session/get_info/{id}", g.SessionInfo);
			Get("/session/players/{id}", g.SessionPlayers);
			Post("/session/get_current_info", (f, n) => g.CurrentInfo(n("session_id")));
			Post("/round/info_by_number_and_session", (f, n) => g.RoundInfo(n("session_id"), (int)n("round_number")));
			Post("/player/get_by_profile_and_session", (f, n) => g.PlayerInfo(n("session_id"), n("profile_id")));
			Post("/round/post_answer", (f, n) => g.PostAnswer(n("session_id"), (int)n("round_number"), n("answer_id"), n("profile_id")));
			Post("/round/set_winner", (f, n) => g.SetWinner(n("session_id"), (int)n("round_number"), n("winner_id"), n("profile_id")));
			Get("/card_manager/get_decks_list", id => g.DeckList());
			Post("/card_manager/get_cards_for_deck", (f, n) => g.Cards(n("deck_id")));
			Post("/card_manager/get_all_questions", (f, n) => g.Questions());
			Post("/rate/app_status", (f, n) => "{\"status\":\"ok\"}");
			Get("/config", id => Data.Config);
			app.MapPost("/upload", Upload);
			app.MapGet("/img/{name}", ctx =>
			{
				string name = (string)ctx.Request.RouteValues["name"];
				byte[] png;
				lock (game.Gate) png = game.Image(name);
				Log("GET /img/" + name + (png == null ? " -> blank" : " -> uploaded"));
				ctx.Response.ContentType = "image/png";
				return ctx.Response.Body.WriteAsync(png ?? Blank).AsTask();
			});
			app.Map("/socket/{server}/{session}/websocket", Socket);
		}

		// ImageManager's multipart post (its headers shuffled): the PNG runs from its signature to the closing boundary.
		async Task Upload(HttpContext ctx)
		{
			MemoryStream ms = new MemoryStream();
			await ctx.Request.Body.CopyToAsync(ms);
			byte[] body = ms.ToArray();
			int start = Find(body, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, false);
			int end = Find(body, Encoding.ASCII.GetBytes("\r\n--"), true);
			if (start < 0) start = 0;
			if (end < start) end = body.Length;
			string width = ctx.Request.Query["resize_width"];
			string name;
			lock (game.Gate) name = game.StoreImage(body[start..end]);
			string reply = "{\"data\":{\"img_url\":\"" + Url + "/img/" + name + "\",\"img_width\":"
				+ double.Parse(width, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + "}}";
			Log("POST /upload?resize_width=" + width + " (" + body.Length + " bytes) -> " + reply);
			await Reply(ctx, reply);
		}

		static int Find(byte[] data, byte[] what, bool last)
		{
			int found = -1;
			for (int i = 0; i + what.Length <= data.Length; i++)
			{
				int k = 0;
				while (k < what.Length && data[i + k] == what[k]) k++;
				if (k == what.Length) { found = i; if (!last) break; }
			}
			return found;
		}

		// SockJS over a WebSocket: "o" on open, a["<message>"] frames; the client sends a JSON array of commands.
		async Task Socket(HttpContext ctx)
		{
			if (!ctx.WebSockets.IsWebSocketRequest) { ctx.Response.StatusCode = 400; return; }
			Conn c = new Conn { Socket = await ctx.WebSockets.AcceptWebSocketAsync() };
			lock (game.Gate) conns.Add(c);
			Task sending = c.SendLoop();
			Log("socket open " + ctx.Request.Path);
			// This stub sends only the "o" open frame and "a" message frames. A SockJS server also
			// sends "h" heartbeat frames at intervals while the session is idle, and a "c" close
			// frame before it ends a session. The stub sends neither of these.
			c.Send("o");
			c.Push(Game.Message("Welcome", null, null));
			byte[] buffer = new byte[8192];
			try
			{
				while (c.Socket.State == WebSocketState.Open)
				{
					MemoryStream frame = new MemoryStream();
					WebSocketReceiveResult r;
					do
					{
						r = await c.Socket.ReceiveAsync(buffer, CancellationToken.None);
						frame.Write(buffer, 0, r.Count);
					} while (!r.EndOfMessage);
					if (r.MessageType == WebSocketMessageType.Close) break;
					foreach (string command in JsonSerializer.Deserialize<string[]>(frame.ToArray()))
						lock (game.Gate)
						{
							Log("socket " + c.Profile + ": " + command);
							game.Command(c, command);
						}
				}
			}
			catch (Exception) { } // the client went away
			lock (game.Gate)
			{
				game.Closed(c);
				conns.Remove(c);
			}
			c.Close();
			await sending;
			if (c.Socket.State == WebSocketState.CloseReceived)
				await c.Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
			Log("socket closed " + c.Profile);
		}

		// A plain white RGBA PNG.
		static byte[] Png(int width, int height)
		{
			byte[] raw = new byte[height * (1 + width * 4)];
			for (int i = 0; i < raw.Length; i++) raw[i] = (byte)(i % (1 + width * 4) == 0 ? 0 : 255);
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte[] BigEndian(long v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in typed)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			s.Write(BigEndian(data.Length));
			s.Write(typed);
			s.Write(BigEndian(~crc));
		}
	}
}
