// Stand-in for the game's server: its in-memory state and the game's rules (profiles, balances,
// purchases, friends, sessions, rounds, bots, invitations) and the texts it pushes on the socket.
// Every member runs under Gate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace GameServer
{
	class Profile
	{
		public long Id, Coffee = Data.StartCoffee, Cups = Data.StartCups;
		public string Name, Picture = "", FacebookId = "", DeviceToken = "";
		public int Frame = 1;
		public bool Bot;
		public HashSet<string> Items = new HashSet<string>();
		public HashSet<long> Decks = new HashSet<long>(), Friends = new HashSet<long>(), Requests = new HashSet<long>();
		public List<long[]> Favorites = new List<long[]>();
		public List<long> Invitations = new List<long>();
	}

	class Round
	{
		public long Id, Question, Judge, WinnerId, WinnerCard;
		public int Number, Phase;
		public List<long[]> Answers = new List<long[]>(); // {player, card}
		public DateTime Ends;
	}

	class Session
	{
		public long Id;
		public int Mode, Status, Step, JudgeSeat = -1;
		public bool Friendly;
		public List<long> Players = new List<long>();
		public HashSet<long> Left = new HashSet<long>();
		public Dictionary<long, int> Scores = new Dictionary<long, int>();
		public Dictionary<long, List<long>> Hands = new Dictionary<long, List<long>>();
		public List<long> Pile = new List<long>(), Discard = new List<long>(), Questions = new List<long>();
		public List<Round> Rounds = new List<Round>();
		public Round Current { get { return Rounds.Count > 0 ? Rounds[Rounds.Count - 1] : null; } }
		public IEnumerable<long> Active { get { return Players.Where(p => !Left.Contains(p)); } }
	}

	class Game
	{
		public readonly object Gate = new object();
		public string Base = "";
		public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		readonly ServerSettings settings;
		readonly Dictionary<long, Profile> profiles = new Dictionary<long, Profile>();
		readonly Dictionary<long, Session> sessions = new Dictionary<long, Session>();
		readonly Dictionary<long, Conn> sockets = new Dictionary<long, Conn>();
		readonly Dictionary<string, byte[]> images = new Dictionary<string, byte[]>();
		readonly Random random = new Random();
		long nextProfile, nextSession = 1, nextRound = 1, nextImage = 1;

		public Game(ServerSettings settings)
		{
			this.settings = settings;
			foreach (var p in Data.Profiles)
				profiles[p.Id] = new Profile { Id = p.Id, Name = p.Name, FacebookId = p.FacebookId, Frame = p.Frame, Bot = p.Bot, Picture = "/img/p" + p.Id + ".png" };
			foreach (Profile a in profiles.Values.Where(x => !x.Bot))
				foreach (Profile b in profiles.Values.Where(x => !x.Bot && x != a)) a.Friends.Add(b.Id);
			nextProfile = profiles.Keys.Max() + 1;
		}

		public static string Write(object o) { return JsonSerializer.Serialize(o, Json); }

		Profile P(long id) { Profile p; profiles.TryGetValue(id, out p); return p; }
		Session S(long id) { Session s; sessions.TryGetValue(id, out s); return s; }
		T Pick<T>(IList<T> list) { return list[random.Next(list.Count)]; }
		void Shuffle(List<long> list) { for (int i = list.Count - 1; i > 0; i--) { int j = random.Next(i + 1); (list[i], list[j]) = (list[j], list[i]); } }

		#region Profiles, balances, shop, friends

		public string Register(string name, string picture)
		{
			if (string.IsNullOrWhiteSpace(name)) return "-1";
			Profile p = new Profile { Id = nextProfile++, Name = name, Picture = picture };
			profiles[p.Id] = p;
			return p.Id.ToString();
		}

		public string ModifyData(long id, string name, string picture) { Profile p = P(id); if (p == null) return "-1"; p.Name = name; p.Picture = picture; return "1"; }
		public string ChangeFrame(long id, int frame) { Profile p = P(id); if (p == null) return "-1"; p.Frame = frame; return "1"; }
		public string SetFacebookId(long id, string fb) { Profile p = P(id); if (p == null) return "-1"; p.FacebookId = fb; return "1"; }
		public string SetDeviceToken(long id, string token) { Profile p = P(id); if (p == null) return "-1"; p.DeviceToken = token; return "1"; }

		public string ProfileIdByFacebook(string fb)
		{
			Profile p = profiles.Values.FirstOrDefault(x => fb != "" && x.FacebookId == fb);
			return p == null ? "-1" : p.Id.ToString();
		}

		public string CommonInfo(long id)
		{
			Profile p = P(id);
			if (p == null) return "{}";
			string pic = p.Picture.StartsWith("/") ? Base + p.Picture : p.Picture;
			return Write(new { id = p.Id, username = p.Name, picture_link = pic, frame = p.Frame, facebook_id = p.FacebookId });
		}

		// which: "coins" (coffee) or "cakes" (cups); delta < 0 spends, "-1" when short.
		public string Balance(long id, string which, long delta)
		{
			Profile p = P(id);
			if (p == null) return "-1";
			long value = (which == "coins" ? p.Coffee : p.Cups) + delta;
			if (value < 0) return "-1";
			if (which == "coins") p.Coffee = value; else p.Cups = value;
			return value.ToString();
		}

		bool Pay(Profile p, int currency, long price)
		{
			if ((currency == 1 ? p.Coffee : p.Cups) < price) return false;
			if (currency == 1) p.Coffee -= price; else p.Cups -= price;
			return true;
		}

		// Store items (currency 0) come only after the billing reported a purchase; coffee_N/cups_N add their amount.
		public string BuyItem(long id, string item)
		{
			Profile p = P(id);
			(int Currency, double Price, int Amount) e;
			if (p == null || !Data.Shop.TryGetValue(item, out e)) return "-1";
			if (e.Currency == 0 && item.StartsWith("coffee_")) { p.Coffee += e.Amount; return "1"; }
			if (e.Currency == 0 && item.StartsWith("cups_")) { p.Cups += e.Amount; return "1"; }
			if (p.Items.Contains(item) || (e.Currency != 0 && !Pay(p, e.Currency, (long)e.Price))) return "-1";
			p.Items.Add(item);
			return "1";
		}

		public string BuyDeck(long id, long deckId)
		{
			Profile p = P(id);
			var deck = Data.Decks.FirstOrDefault(d => d.Id == deckId);
			if (p == null || deck.Id == 0 || deck.Cost == 0 || p.Decks.Contains(deckId) || !Pay(p, deck.Currency, deck.Cost)) return "-1";
			p.Decks.Add(deckId);
			return "1";
		}

		public string Purchases(long id) { Profile p = P(id); return Write(p == null ? new string[0] : p.Items.ToArray()); }
		public string BoughtDecks(long id) { Profile p = P(id); return Write(p == null ? new long[0] : p.Decks.ToArray()); }
		public string Coffee(long id) { Profile p = P(id); return p == null ? "-1" : p.Coffee.ToString(); }
		public string Cups(long id) { Profile p = P(id); return p == null ? "-1" : p.Cups.ToString(); }

		public string Favorites(long id)
		{
			Profile p = P(id);
			return Write(p == null ? new object[0] : p.Favorites.Select(f => new { question_id = f[0], answer_id = f[1] }).ToArray());
		}

		public string SetFavorite(long id, long question, long answer, bool add)
		{
			Profile p = P(id);
			if (p == null) return "-1";
			p.Favorites.RemoveAll(f => f[0] == question && f[1] == answer);
			if (add) p.Favorites.Add(new[] { question, answer });
			return "1";
		}

		public string Friends(long id) { Profile p = P(id); return Write(p == null ? new long[0] : p.Friends.ToArray()); }
		public string FriendRequests(long id) { Profile p = P(id); return Write(p == null ? new long[0] : p.Requests.ToArray()); }

		public string SendFriendRequest(long me, long friend)
		{
			Profile p = P(friend);
			if (p == null || P(me) == null) return "-1";
			p.Requests.Add(me);
			return "1";
		}

		public string ConfirmFriendship(long me, long friend)
		{
			Profile a = P(me), b = P(friend);
			if (a == null || b == null) return "-1";
			a.Requests.Remove(friend);
			a.Friends.Add(friend);
			b.Friends.Add(me);
			return "1";
		}

		public string StoreImage(byte[] png) { string name = "u" + nextImage++ + ".png"; images[name] = png; return name; }
		public byte[] Image(string name) { byte[] png; images.TryGetValue(name, out png); return png; }

		#endregion

		#region Socket commands and pushes

		public void Command(Conn c, string text)
		{
			int eq = text.IndexOf('=');
			string name = eq < 0 ? text : text.Substring(0, eq), arg = eq < 0 ? "" : text.Substring(eq + 1);
			Profile me = P(c.Profile);
			switch (name)
			{
				case "enter_lobby":
					Profile p = P(ToLong(arg));
					if (p == null) { c.Push(Message("This profileId is not registered", null, null)); break; }
					c.Profile = p.Id;
					sockets[p.Id] = c;
					Session open = sessions.Values.LastOrDefault(s => s.Status < 2 && s.Active.Contains(p.Id));
					c.Push(Message("You entered in lobby", open == null ? (long?)null : open.Id, null));
					break;
				case "join_to_random_game_session":
					if (me == null) break;
					int mode = (int)ToLong(arg);
					Session room = sessions.Values.FirstOrDefault(s => s.Status == 0 && !s.Friendly && s.Mode == mode
						&& s.Players.Count < Data.Seats && !s.Players.Contains(me.Id)) ?? NewSession(mode, false);
					if (!me.Items.Contains("vip_access") && me.Cups > 0) me.Cups--;
					Join(room, me.Id);
					break;
				case "create_friendly_game_session":
					if (me == null) break;
					Session friendly = NewSession((int)ToLong(arg), true);
					friendly.Players.Add(me.Id);
					PushTo(me.Id, "Success available games for creator", friendly);
					break;
				case "add_bot":
					Session waiting = S(ToLong(arg));
					if (waiting == null || waiting.Status != 0 || waiting.Players.Count >= Data.Seats) break;
					Join(waiting, profiles.Values.First(b => b.Bot && !waiting.Players.Contains(b.Id)).Id);
					break;
				case "leave_game_session":
					string[] ids = arg.Split(',');
					Leave(ToLong(ids[0]), ToLong(ids.Length > 1 ? ids[1] : ""));
					break;
			}
		}

		public void Closed(Conn c)
		{
			foreach (long id in sockets.Where(kv => kv.Value == c).Select(kv => kv.Key).ToList()) sockets.Remove(id);
		}

		public static string Message(string text, long? sessionId, IEnumerable<long> players)
		{
			return Write(new { response_message = text, your_game_session_id = sessionId, players_list = (players ?? new long[0]).ToArray() });
		}

		void PushTo(long id, string text, Session s)
		{
			Conn c;
			if (sockets.TryGetValue(id, out c)) c.Push(Message(text, s.Id, s.Active));
		}

		void PushAll(Session s, string text, long except = 0)
		{
			foreach (long id in s.Active.ToList()) if (id != except) PushTo(id, text, s);
		}

		#endregion

		#region Sessions

		Session NewSession(int mode, bool friendly)
		{
			Session s = new Session { Id = nextSession++, Mode = mode, Friendly = friendly };
			sessions[s.Id] = s;
			return s;
		}

		void Join(Session s, long id)
		{
			s.Players.Add(id);
			PushTo(id, "Success new player info", s);
			PushAll(s, "New player entered", id);
			if (s.Players.Count == Data.Seats) Begin(s);
		}

		public string InviteFriend(long sender, long sessionId, long friend)
		{
			Profile f = P(friend);
			Session s = S(sessionId);
			if (f == null || s == null) return "-1";
			if (!f.Invitations.Contains(sessionId)) f.Invitations.Add(sessionId);
			Conn c;
			if (sockets.TryGetValue(friend, out c)) c.Push(Message("You were invited in " + sessionId, sessionId, s.Active));
			return "1";
		}

		public string Invitations(long id)
		{
			Profile p = P(id);
			return Write(p == null ? new string[0] : p.Invitations.Select(x => x.ToString()).ToArray());
		}

		public string JoinFriendly(long id, long sessionId)
		{
			Profile p = P(id);
			Session s = S(sessionId);
			if (p == null || s == null || s.Status != 0 || s.Players.Count >= Data.Seats) return "-1";
			p.Invitations.Remove(sessionId);
			if (!s.Players.Contains(id)) Join(s, id);
			return "1";
		}

		void ClearInvitations(Session s)
		{
			foreach (Profile p in profiles.Values) p.Invitations.Remove(s.Id);
		}

		void End(Session s)
		{
			s.Status = 2;
			s.Step++;
			ClearInvitations(s);
		}

		// A waiting session drops the player; a running game keeps the seat (Disconnected) out of turns.
		void Leave(long id, long sessionId)
		{
			Session s = S(sessionId);
			if (s == null || !s.Active.Contains(id)) return;
			if (s.Status == 2) { s.Left.Add(id); return; }
			if (s.Status == 0) s.Players.Remove(id); else s.Left.Add(id);
			PushAll(s, "Player leaved game");
			if (!s.Active.Any(x => !P(x).Bot)) { End(s); return; }
			Round r = s.Current;
			if (s.Status != 1 || r == null) return;
			if (r.Phase == 0 && AllAnswered(s)) ToJudging(s);
			else if (r.Phase == 1 && r.Judge == id) After(settings.BotDelay, s, () => PickRandom(s));
		}

		public void Stop()
		{
			foreach (Session s in sessions.Values) s.Step++;
		}

		// Runs the action later unless the session has moved on (a new phase) meanwhile.
		void After(double seconds, Session s, Action action)
		{
			int step = s.Step;
			Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(t =>
			{
				lock (Gate)
				{
					if (s.Step == step && s.Status == 1) action();
				}
			});
		}

		#endregion

		#region Rounds

		int HandSize(long id)
		{
			Profile p = P(id);
			return Data.HandSize + p.Items.Count(i => i.StartsWith("big_hand_"));
		}

		void Begin(Session s)
		{
			s.Status = 1;
			ClearInvitations(s);
			HashSet<long> decks = new HashSet<long> { 1 };
			foreach (long id in s.Players) decks.UnionWith(P(id).Decks);
			foreach (var d in Data.Decks.Where(d => decks.Contains(d.Id)))
				for (int i = 0; i < d.Cards.Length; i++) s.Pile.Add(d.Id * 100 + i + 1);
			Shuffle(s.Pile);
			foreach (long id in s.Players) { s.Scores[id] = 0; s.Hands[id] = new List<long>(); }
			PushAll(s, "Game is beginning!");
			StartRound(s);
		}

		long Draw(Session s)
		{
			if (s.Pile.Count == 0) { s.Pile.AddRange(s.Discard); s.Discard.Clear(); Shuffle(s.Pile); }
			if (s.Pile.Count == 0) return 0;
			long card = s.Pile[s.Pile.Count - 1];
			s.Pile.RemoveAt(s.Pile.Count - 1);
			return card;
		}

		void StartRound(Session s)
		{
			Round last = s.Current;
			if (last != null) s.Discard.AddRange(last.Answers.Select(a => a[1]));
			foreach (long id in s.Active)
			{
				List<long> hand = s.Hands[id];
				long card;
				while (hand.Count < HandSize(id) && (card = Draw(s)) != 0) hand.Add(card);
			}
			do s.JudgeSeat = (s.JudgeSeat + 1) % s.Players.Count; while (s.Left.Contains(s.Players[s.JudgeSeat]));
			if (s.Questions.Count == 0) { s.Questions.AddRange(Enumerable.Range(1, Data.Questions.Length).Select(q => (long)q)); Shuffle(s.Questions); }
			Round r = new Round { Id = nextRound++, Number = s.Rounds.Count + 1, Question = s.Questions[0], Judge = s.Players[s.JudgeSeat],
				Ends = DateTime.UtcNow.AddSeconds(settings.AnswerTime) };
			s.Questions.RemoveAt(0);
			s.Rounds.Add(r);
			s.Step++;
			foreach (long id in s.Active.ToList()) PushTo(id, id == r.Judge ? "You are judge!" : "You can answer!", s);
			foreach (long id in s.Active.Where(x => x != r.Judge && P(x).Bot).ToList())
				After(settings.BotDelay, s, () => { if (s.Hands[id].Count > 0) Answer(s, id, Pick(s.Hands[id])); });
			After(settings.AnswerTime, s, () => ToJudging(s));
		}

		bool AllAnswered(Session s)
		{
			Round r = s.Current;
			return s.Active.Where(x => x != r.Judge).All(x => r.Answers.Any(a => a[0] == x));
		}

		bool Answer(Session s, long id, long card)
		{
			Round r = s.Current;
			if (s.Status != 1 || r.Phase != 0 || id == r.Judge || !s.Active.Contains(id) || r.Answers.Any(a => a[0] == id)
				|| !s.Hands[id].Remove(card)) return false;
			r.Answers.Add(new[] { id, card });
			PushAll(s, "Player answered");
			if (AllAnswered(s)) ToJudging(s);
			return true;
		}

		void ToJudging(Session s)
		{
			Round r = s.Current;
			r.Phase = 1;
			r.Ends = DateTime.UtcNow.AddSeconds(settings.JudgeTime);
			s.Step++;
			foreach (long id in s.Active.ToList()) PushTo(id, id == r.Judge ? "Choose the winner!" : "Waiting judge's answer!", s);
			if (P(r.Judge).Bot || s.Left.Contains(r.Judge)) After(settings.BotDelay, s, () => PickRandom(s));
			After(settings.JudgeTime, s, () => PickRandom(s));
		}

		void PickRandom(Session s)
		{
			Round r = s.Current;
			Choose(s, r.Answers.Count == 0 ? null : Pick(r.Answers));
		}

		// answer null: nobody answered, the round has no winner (0).
		void Choose(Session s, long[] answer)
		{
			Round r = s.Current;
			r.Phase = 2;
			s.Step++;
			if (answer != null) { r.WinnerId = answer[0]; r.WinnerCard = answer[1]; s.Scores[answer[0]]++; }
			if (answer != null && s.Scores[answer[0]] >= settings.Rounds)
			{
				End(s);
				foreach (long id in s.Active.ToList()) PushTo(id, id == r.WinnerId ? "You won!!! You won the game!" : "You lose the game", s);
				return;
			}
			foreach (long id in s.Active.ToList()) PushTo(id, id == r.WinnerId ? "You won!!! Next round!" : "You lose", s);
			After(settings.Pause, s, () => StartRound(s));
		}

		public string PostAnswer(long sessionId, int number, long card, long id)
		{
			Session s = S(sessionId);
			return s != null && s.Current != null && s.Current.Number == number && Answer(s, id, card) ? "1" : "-1";
		}

		// winner: the profile id of the player whose answer the judge picked.
		public string SetWinner(long sessionId, int number, long winner, long id)
		{
			Session s = S(sessionId);
			Round r = s == null ? null : s.Current;
			if (r == null || s.Status != 1 || r.Number != number || r.Phase != 1 || r.Judge != id) return "-1";
			long[] answer = r.Answers.FirstOrDefault(a => a[0] == winner);
			if (answer == null) return "-1";
			Choose(s, answer);
			return "1";
		}

		#endregion

		#region Session and round replies

		// The client reads a seat's status as its connection (GameInfoArgs: 1 connected) and works out the rest itself.
		int Status(Session s, long id)
		{
			return s.Left.Contains(id) ? 2 : 1;
		}

		static double TimeLeft(Round r)
		{
			if (r == null || r.Phase == 2) return 0;
			return Math.Round(Math.Max(0, (r.Ends - DateTime.UtcNow).TotalSeconds), 2);
		}

		// Maps as the client's parsers read them: {5=2, 7=1}.
		static string Map(IEnumerable<long> ids, Func<long, string> value)
		{
			return "{" + string.Join(", ", ids.Select(id => id + "=" + value(id))) + "}";
		}

		static string AnswersText(Round r)
		{
			return Write(r == null ? new string[0] : r.Answers.Select(a => a[0] + "=" + a[1]).ToArray());
		}

		public string SessionInfo(long id)
		{
			Session s = S(id);
			return s == null ? "{}" : Write(new { sessionId = s.Id, players = s.Active.ToArray(), status = s.Status, mode = s.Mode });
		}

		public string SessionPlayers(long id) { Session s = S(id); return Write(s == null ? new long[0] : s.Active.ToArray()); }

		public string CurrentInfo(long id)
		{
			Session s = S(id);
			if (s == null) return "{}";
			Round r = s.Current;
			return Write(new
			{
				sessionId = s.Id,
				roundNumber = r == null ? 0 : r.Number,
				phase = r == null ? -1 : r.Phase,
				players = "[" + string.Join(",", s.Players.Select((p, i) => "{\"" + p + "\":" + i + "}")) + "]",
				scores = Map(s.Players, p => s.Scores.GetValueOrDefault(p).ToString()),
				statuses = Map(s.Players, p => Status(s, p).ToString()),
				playerCards = Map(s.Players, p => "[" + string.Join(", ", s.Hands.GetValueOrDefault(p) ?? new List<long>()) + "]"),
				answerCards = AnswersText(r),
				questionCard = r == null ? 0 : r.Question,
				winnerId = r == null ? 0 : r.WinnerId,
				winnerIdCard = r == null ? 0 : r.WinnerCard,
				time_remaining = new { time_left = TimeLeft(r) },
				judgeId = r == null ? 0 : r.Judge,
			});
		}

		public string RoundInfo(long sessionId, int number)
		{
			Session s = S(sessionId);
			if (s == null || number < 1 || number > s.Rounds.Count) return "{}";
			Round r = s.Rounds[number - 1];
			return Write(new
			{
				id = r.Id, session_id = s.Id, roundNumber = r.Number, phase = r.Phase, questionCard = r.Question,
				answerCards = AnswersText(r), winnerId = r.WinnerId, winnerIdCard = r.WinnerCard, judgeId = r.Judge,
				timerInfo = new { time_left = TimeLeft(r) }, scores = Map(s.Players, p => s.Scores.GetValueOrDefault(p).ToString()),
			});
		}

		public string PlayerInfo(long sessionId, long id)
		{
			Session s = S(sessionId);
			if (s == null || !s.Players.Contains(id)) return "{}";
			return Write(new
			{
				profileId = id, sessionId = s.Id, hands = s.Hands.GetValueOrDefault(id) ?? new List<long>(),
				role = s.Current != null && s.Current.Judge == id ? 1 : 0, status = Status(s, id), countOfWins = s.Scores.GetValueOrDefault(id),
			});
		}

		#endregion

		#region Cards

		public string DeckList()
		{
			return Write(Data.Decks.Select(d => new { id = d.Id, currency = d.Currency, cost = d.Cost, name = d.Name, img = Base + "/img/deck_" + d.Id + ".png" }).ToArray());
		}

		public string Cards(long deckId)
		{
			var d = Data.Decks.FirstOrDefault(x => x.Id == deckId);
			if (d.Id == 0) return "[]";
			return Write(d.Cards.Select((t, i) => new { id = d.Id * 100 + i + 1, textOfAnswer = t }).ToArray());
		}

		public string Questions()
		{
			return Write(Data.Questions.Select((t, i) => new { id = i + 1, textOfQuestion = t }).ToArray());
		}

		#endregion

		public static long ToLong(string s) { long l; return long.TryParse((s ?? "").Trim(), out l) ? l : -1; }
	}
}
