// The start: does the host's part (scene, frame loop, the user's actions from standard input) for
// the game's scripts, with every service URL pointed at the server stand-in.
//   dotnet run --project example -- [--server http://127.0.0.1:8080] [--prefs PlayerPrefs.json]
//                                    [--facebook-user fb_1] [--facebook-friends fb_2,fb_3]
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Dictionary<string, string> options = new Dictionary<string, string>();
			for (int i = 0; i + 1 < args.Length; i += 2) options[args[i].TrimStart('-')] = args[i + 1];
			string server = options.GetValueOrDefault("server", "http://127.0.0.1:8080");
			PlayerPrefs.filePath = Path.GetFullPath(options.GetValueOrDefault("prefs", "PlayerPrefs.json"));
			PlayerPrefs.Reload();
			if (options.ContainsKey("facebook-user")) Facebook.Unity.FB.stubUserId = options["facebook-user"];
			if (options.ContainsKey("facebook-friends")) Facebook.Unity.FB.stubFriendIds.AddRange(options["facebook-friends"].Split(','));

			Host.realTimeFactor = 1;
			LogTee log = new LogTee(Console.Out);
			Console.SetOut(log);
			Commands commands = new Commands(Scene.Build(server), log);
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				try
				{
					if (!commands.Run(line)) break;
				}
				catch (Exception e)
				{
					Console.WriteLine("Failed: " + line + ": " + (e.InnerException ?? e));
					return 1;
				}
			}
			return 0;
		}
	}
}
