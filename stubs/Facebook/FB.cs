// Stand-in for the Facebook SDK (Facebook.Unity): sign-in and the friend list come from two static
// settings the host or a test may change, FB.stubUserId (default "fb_100") and FB.stubFriendIds
// (default empty). Init and login always succeed; every answer is given at once, inside the call.
// API answers "/me/friends" with {"data":[{"id":..,"name":..},...]} and "/me" with {"id":..}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult { }

	public interface IAppRequestResult : IResult
	{
		string RequestID { get; }
		IEnumerable<string> To { get; }
	}


	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }

		internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			Permissions = permissions;
		}
	}

	internal sealed class Result : ILoginResult, IGraphResult, IAppRequestResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
		public AccessToken AccessToken { get; set; }
		public string RequestID { get; set; }
		public IEnumerable<string> To { get; set; }

		internal Result(IDictionary<string, object> dictionary)
		{
			ResultDictionary = dictionary;
			RawResult = JsonSerializer.Serialize(dictionary);
		}
	}

	public static class FB
	{
		/// <summary>The signed-in user's Facebook id.</summary>
		public static string stubUserId = "fb_100";
		/// <summary>The Facebook ids of the user's friends.</summary>
		public static List<string> stubFriendIds = new List<string>();

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			Debug.Log("[facebook stand-in] init");
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { Debug.Log("[facebook stand-in] app activated"); }

		/// <summary>
		/// The SDK's calls throw until FB.Init has run, but here login, API and AppRequest work
		/// without it, and any permission list is granted.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Debug.Log("[facebook stand-in] logged in as " + stubUserId);
			AccessToken.CurrentAccessToken = new AccessToken("token_" + stubUserId, stubUserId, permissions ?? new string[0]);
			Result r = new Result(new Dictionary<string, object> { { "user_id", stubUserId }, { "access_token", AccessToken.CurrentAccessToken.TokenString } });
			r.AccessToken = AccessToken.CurrentAccessToken;
			if (callback != null) callback(r);
		}

		public static void LogOut()
		{
			Debug.Log("[facebook stand-in] logged out");
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Debug.Log("[facebook stand-in] graph " + method + " " + query);
			string path = query.TrimStart('/').Split('?')[0];
			Result r;
			if (path == "me/friends")
			{
				List<object> data = stubFriendIds.Select((id, i) =>
					(object)new Dictionary<string, object> { { "id", id }, { "name", "Friend " + (i + 1) } }).ToList();
				r = new Result(new Dictionary<string, object> { { "data", data } });
			}
			else if (path == "me")
				r = new Result(new Dictionary<string, object> { { "id", stubUserId } });
			else
				r = new Result(new Dictionary<string, object>()) { Error = "unknown query " + query };
			if (callback != null) callback(r);
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
			IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
			FacebookDelegate<IAppRequestResult> callback = null)
		{
			// Given no recipients, the SDK shows a friend picker, but here the request goes at
			// once to every id in stubFriendIds, and its id is always request_1.
			List<string> sentTo = (to ?? stubFriendIds).ToList();
			Debug.Log("[facebook stand-in] app request \"" + message + "\" to " + string.Join(",", sentTo));
			Result r = new Result(new Dictionary<string, object> { { "request", "request_1" }, { "to", string.Join(",", sentTo) } });
			r.RequestID = "request_1";
			r.To = sentTo;
			if (callback != null) callback(r);
		}
	}
}
