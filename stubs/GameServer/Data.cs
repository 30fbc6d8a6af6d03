// Stand-in for the game's server: the data it starts with (decks, questions, profiles, balances,
// the shop's prices, the remote ads/rating config). All written for the stand-in.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GameServer
{
	static class Data
	{
		public const long StartCoffee = 100, StartCups = 3;
		public const int Seats = 5, HandSize = 5;

		// Card ids are deck id * 100 + place (deck 1: 101..140). Currency 1 coffee, 2 cups; cost 0 is owned by all.
		public static readonly (long Id, int Currency, int Cost, string Name, string[] Cards)[] Decks =
		{
			(1, 1, 0, "Basic", new[] {
				"A very loud sandwich", "My neighbour's drum kit", "Forty angry pigeons", "A sock with a hole",
				"Free pizza for life", "An umbrella in a storm", "Dancing grandparents", "A haunted toaster",
				"Cold tea", "The last slice of cake", "A confused penguin", "Wet socks", "A tiny hat",
				"Too much glitter", "An awkward hug", "The Wi-Fi password", "A surprise party",
				"Pineapple on everything", "Jazz hands", "A nap that lasted three days", "Burnt toast",
				"A talking parrot", "Homework eaten by the dog", "An inflatable castle", "Yesterday's leftovers",
				"A rubber duck army", "Mondays", "Unexpected karaoke", "A broken elevator",
				"The smell of new books", "Socks and sandals", "A dramatic sneeze", "An overdue library book",
				"A foam moustache", "The remote control", "A slow snail race", "Bubble wrap",
				"A very patient cat", "Spaghetti in the hair", "A mystery button" }),
			(2, 1, 100, "Party", new[] {
				"Confetti cannons", "A conga line", "The wrong birthday cake", "Balloon animals", "A disco ball",
				"A pinata full of beans", "Neon sunglasses", "A cheese fountain", "The uninvited clown", "A dance-off" }),
			(3, 2, 3, "Night", new[] {
				"A flashlight with no batteries", "Owls with opinions", "Midnight snacks", "A creaky staircase",
				"Counting sheep", "A moonlit picnic", "The hum of the fridge", "Glow-in-the-dark stars",
				"A sleepwalking uncle", "Pyjama day" }),
		};

		// Question id = place + 1; "___" is the gap.
		public static readonly string[] Questions =
		{
			"Why is the cat angry? ___", "My secret talent: ___", "The best way to start a Monday: ___",
			"What's in the box? ___", "Grandma's new hobby: ___", "Why I was late again: ___",
			"The worst gift ever: ___", "Tonight's dinner: ___", "I can't sleep because of ___",
			"The new school rule: ___", "What aliens want from us: ___", "The museum's newest exhibit: ___",
		};

		// People 1-4 (friends of each other, with Facebook ids), bots 5-8.
		public static readonly (long Id, string Name, string FacebookId, int Frame, bool Bot)[] Profiles =
		{
			(1, "Ann", "fb_1", 1, false), (2, "Ben", "fb_2", 2, false), (3, "Cleo", "fb_3", 3, false), (4, "Dan", "fb_4", 1, false),
			(5, "Robo Rita", "", 1, true), (6, "Robo Max", "", 2, true), (7, "Robo Lin", "", 3, true), (8, "Robo Sam", "", 1, true),
		};

		// The shop tab data (src/Resources/Shop, embedded): item id -> currency (0 store, 1 coffee, 2 cups), price, amount.
		public static readonly Dictionary<string, (int Currency, double Price, int Amount)> Shop = LoadShop();

		static Dictionary<string, (int, double, int)> LoadShop()
		{
			var shop = new Dictionary<string, (int, double, int)>();
			var asm = typeof(Data).Assembly;
			foreach (string name in asm.GetManifestResourceNames())
			{
				if (!name.StartsWith("shop/")) continue;
				using Stream s = asm.GetManifestResourceStream(name);
				using JsonDocument doc = JsonDocument.Parse(s);
				foreach (JsonElement item in doc.RootElement.GetProperty("items").EnumerateArray())
					shop[item.GetProperty("id").GetString()] = (item.GetProperty("currencyId").GetInt32(),
						item.GetProperty("price").GetDouble(), item.GetProperty("purchaseAmount").GetInt32());
			}
			return shop;
		}

		// ConfigLoader's JSON: rate popup shown (type 2), every ad slot on with AdMob (1), unit ids in the clear.
		public const string Config = @"{
""FanTurningOffOn"":[{""FanType"":2,""FanTitle"":""Having fun?"",""FanMessage"":""Tell us with a few stars!"",
""EmotionTitle"":""Do you like the game?"",""EmotionMessage"":""A rating helps us a lot."",
""TyporamaTitle"":""Rate us"",""TyporamaMessage"":""It takes a second.""}],
""AdmobKey"":[{""Banner"":""ca-app-pub-0000000000000000/1000000001"",""InterstitialLaunch"":""ca-app-pub-0000000000000000/1000000002"",
""InterstitialCancel"":""ca-app-pub-0000000000000000/1000000003"",""InterstitialShare"":""ca-app-pub-0000000000000000/1000000004""}],
""ManagingAd"":[{""InAppCloseCount"":3,""AdType"":1,""IsLaunchScreenAdOn"":1,""IsBackgroundScreenAdOn"":1,
""CancelScreenAdType"":1,""IsShareScreenAdOn"":1,""BannerType"":1}]
}";
	}
}
