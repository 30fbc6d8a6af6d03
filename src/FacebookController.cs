using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using WyrmTale;

/// <summary>
/// Facebook sign-in, friends and invites. The Init callback gets the user's Facebook id
/// (StringValueArgs) on every login; loginCallback gets every login result, failed ones too.
/// </summary>
public class FacebookController
{
	public ValueChangedCallback loginCallback;

	protected ValueChangedCallback authorizedCallback;
	protected bool logInOnInit;

	public string userId { get; protected set; }

	public bool isFacebookLoggedIn
	{
		get { return FB.IsInitialized && FB.IsLoggedIn; }
	}

	public void Init(ValueChangedCallback callback)
	{
		Init(callback, false);
	}

	public void Init(ValueChangedCallback callback, bool logIn)
	{
		authorizedCallback = callback;
		logInOnInit = logIn;

		if (FB.IsInitialized)
		{
			OnInitComplete();
		}
		else
		{
			FB.Init(OnInitComplete);
		}
	}

	protected void OnInitComplete()
	{
		FB.ActivateApp();

		if (FB.IsLoggedIn)
		{
			OnLoggedIn();
		}
		else if (logInOnInit)
		{
			LogIn();
		}
	}

	public void LogIn()
	{
		FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, OnLoginResult);
	}

	protected void OnLoginResult(ILoginResult result)
	{
		if (FB.IsLoggedIn)
		{
			OnLoggedIn();
		}
		else
		{
			Logger.Log("Facebook login failed : " + result.Error + (result.Cancelled ? " (cancelled)" : string.Empty));
		}

		if (loginCallback != null)
		{
			loginCallback(new StringValueArgs(userId));
		}
	}

	protected void OnLoggedIn()
	{
		userId = AccessToken.CurrentAccessToken.UserId;
		// SettingsUI shows the Facebook toggle from this flag until the player sets it.
		PlayerPrefs.SetInt("fb_authorized", 1);
		EventManager.OnEvent(GameEvent.LoggedToFacebook);

		if (authorizedCallback != null)
		{
			authorizedCallback(new StringValueArgs(userId));
		}
	}

	public void Logout()
	{
		FB.LogOut();
		PlayerPrefs.SetInt("fb_authorized", 0);
	}

	public void InviteFriends()
	{
		FB.AppRequest(LocalizationDatabase.GetLocalizedString("lobby_invite_message"));
	}

	/// <summary>
	/// Hands the friends' Facebook ids to callback (StringArrayArgs); none when the request failed.
	/// </summary>
	public void GetFriends(ValueChangedCallback callback)
	{
		FB.API("/me/friends", HttpMethod.GET, (IGraphResult result) =>
		{
			List<string> ids = new List<string>();
			if (string.IsNullOrEmpty(result.Error))
			{
				JSON json = new JSON();
				json.serialized = result.RawResult;
				foreach (JSON friend in json.ToArray<JSON>("data"))
				{
					ids.Add(friend.ToString("id"));
				}
			}
			else
			{
				Logger.LogError("Facebook friends : " + result.Error);
			}

			callback(new StringArrayArgs(ids.ToArray()));
		});
	}
}
