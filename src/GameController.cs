/*
 * Runs the app's top level. At Awake it connects to Server and enters the lobby for the stored
 * profile; if that fails, it shows the login screen. Registration or a Facebook-linked profile
 * leads back into EnterLobby. It tracks the player's sessions from pending to waiting to active as
 * Session reports joins and starts, and switches between the lobby and gameplay roots and cameras.
 * On entering the lobby it checks for an existing game and blocks the Random and Friends buttons
 * until that check ends. Random sessions get bots from a coroutine, while friendly ones send
 * invites.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Purchasing;

public class GameController : MonoBehaviour
{
	public Camera lobbyCamera, gameplayCamera;
	public Transform lobbyRoot, gameplayRoot;
	public LobbyUI lobby;
	public GameplayManager gameplay;
	public FriendsManager friendsManager;

	public long profileId;
	/// <summary>
	/// OnSessionJoined moves a session from pendingSessions to waitingSessions, and
	/// OnSessionStarted moves it to activeSessions. OnSessionEnded or LeaveSession takes it out
	/// again. Both dictionaries are keyed by session id.
	/// </summary>
	protected List<Session> pendingSessions = new List<Session>();
	protected Dictionary<long, Session> waitingSessions = new Dictionary<long, Session>();
	protected Dictionary<long, Session> activeSessions = new Dictionary<long, Session>();
	protected PushController pushController;
	protected FacebookController facebookController;
	protected InviteManager inviteManager;

	public PopupMessage popupMessage;
	public LoginScreen loginScreen;
	public SpriteRenderer sky;

	public bool fuckServer = false;
	/// <summary>
	/// Seconds AddBotsCoroutine waits between bot checks. With two loops of at most five ticks
	/// each, a pending session is checked for up to 15 seconds.
	/// </summary>
	protected float botInterval = 1.5f;
	/// <summary>
	/// Set while OnJoinedLobby's existing game is being checked. OnRandomPressed and
	/// OnFriendsPressed return early while it is true, and each outcome of the check clears it.
	/// </summary>
	protected bool isCheckingExistingSession;

	#region Sessions

	/// <summary>
	/// The session stays in pendingSessions until OnSessionJoined removes it and files it under its
	/// id.
	/// </summary>
	public void JoinRandomSession(GameMode gameMode)
	{
		Session session = new Session(this, gameMode, false);
		pendingSessions.Add(session);
	}

	/// <summary>
	/// OnSessionJoined reads invites and sends one server invite per entry.
	/// </summary>
	public void JoinFriendlySession(GameMode gameMode, long[] invites)
	{
		Session session = new Session(this, gameMode, true);
		session.invites = invites;
		pendingSessions.Add(session);
	}

	public void JoinExistingSession(long sessionId)
	{
		// All three collections are searched, so a session already known at any stage is not
		// created a second time.
		bool exists = false;

		for(int i = 0; i < pendingSessions.Count; i++)
		{
			if(pendingSessions[i].id == sessionId)
			{
				exists = true;
				break;
			}
		}

		if(waitingSessions.ContainsKey(sessionId))
		{
			exists = true;
		}

		if(activeSessions.ContainsKey(sessionId))
		{
			exists = true;
		}

		if(!exists)
		{
			// The new session registers itself through OnSessionJoined, so it is not kept here.
			new Session(this, sessionId);
		}
	}

	/// <summary>
	/// Any other session still tracked is only logged as an error; it is neither removed nor left.
	/// </summary>
	public void OnSessionJoined(long id, Session session)
	{
		Logger.Log("session joined");

		foreach(var s in pendingSessions)
		{
			if(s.id != id)
			{
				Logger.LogError("OTHER SESSION " + s.id + " PENDING");
			}
		}

		foreach(var s in waitingSessions)
		{
			if(s.Value.id != id)
			{
				Logger.LogError("OTHER SESSION " + s.Value.id + " WAITING");
			}
		}

		foreach(var s in activeSessions)
		{
			if(s.Value.id != id)
			{
				Logger.LogError("OTHER SESSION " + s.Value.id + " ACTIVE");
			}
		}

		if(pendingSessions.Contains(session))
		{
			pendingSessions.Remove(session);
		}

		// A repeated join for an id that is already waiting keeps the first entry.
		if(!waitingSessions.ContainsKey(id))
		{
			waitingSessions.Add(id, session);
		}

		// Friendly sessions invite each listed profile; random ones get bots from AddBotsCoroutine
		// instead.
		if(session.isFriendly)
		{
			for(int i = 0; i < session.invites.Length; i++)
			{
				Server.instance.InvitePlayerToSession(profileId, session.id, session.invites[i]);
			}
		}
		else
		{
			StartCoroutine(AddBotsCoroutine(session));
		}

		if(lobby.isInLobby)
		{
			lobby.game.mode.friendly = session.isFriendly;
			lobby.RotateToGame();
			// The session was just placed in waitingSessions, so the second argument is always
			// true here.
			lobby.game.Init(lobby, activeSessions.Count > 0 || waitingSessions.Count > 0, session.isFriendly);
		}
		else
		{
			// Outside the lobby, the session is updated directly with a zero value instead of
			// opening the game screen.
			session.UpdatePreSessionInfo(new LongValueArgs(0));
		}

		CurrencyManager.UpdateValues();
	}

	public void OnSessionStarted(long sessionId, Session session)
	{
		// The gameplay root and camera switch on before the null check, so the view opens even
		// without a session.
		gameplayRoot.gameObject.SetActive(true);
		gameplayCamera.enabled = true;

		sky.gameObject.SetActive(false);
		CurrencyManager.UpdateValues();
		lobby.currency.SetVisible(false);
		
		Logger.Log("Started " + sessionId + " " + session);

		// A null session still opens the gameplay view, but the event data below reads
		// session.data, so with no session no event is sent.
		if(session != null)
		{
			// The session moves from waiting to active, and the key check keeps a repeated start
			// call from throwing on Add.
			if(waitingSessions.ContainsKey(sessionId))
				waitingSessions.Remove(sessionId);

			if(!activeSessions.ContainsKey(sessionId))
				activeSessions.Add(sessionId, session);
			
			gameplay.OnSessionStarted(session);
		}
		else
		{
			return;
		}

		Dictionary<string, object> playedEventData = new Dictionary<string, object>();
		playedEventData.Add("sessionId", sessionId);
		playedEventData.Add("gameMode", (int)session.data.mode);
		playedEventData.Add("friendly", session.isFriendly);
		EventManager.OnEvent(GameEvent.SessionStarted, playedEventData, session.data.mode.ToString());
	}

	/// <summary>
	/// The callback goes straight to the server request; nothing here stores the result.
	/// </summary>
	public void CheckSessionInfo(long sessionId, ValueChangedCallback callback)
	{
		Logger.Log("Checking info " + sessionId);
		Server.instance.GetSessionInfo(sessionId, callback);
	}

	public bool hasRunningSessions
	{
		get {
			// Pending sessions count too, so a session that has not yet been joined still counts
			// as running.
			return pendingSessions.Count > 0 || waitingSessions.Count > 0 || activeSessions.Count > 0;
		}
	}
	#endregion

	/// <summary>
	/// Presses are ignored while an existing game is being checked, or before the first cups reply
	/// has arrived.
	/// </summary>
	public void OnRandomPressed()
	{
		if(isCheckingExistingSession)
			return;

		if(!CurrencyManager.didInit)
			return;

		// With fewer than one cup and no owned "vip_access" item, the popup is shown with the
		// rewarded ad as its action; otherwise the random game screen opens. The RandomPressed
		// event fires in both cases.
		if(CurrencyManager.cups < 1 && !ShopController.IsItemOwned("vip_access"))
		{
			popupMessage.Show(GoatMessageType.MoreCoffee, AdmobController.ShowRewarded);
		}
		else
		{
			lobby.game.mode.friendly = false;
			lobby.RotateToGame();
			lobby.game.Init(lobby, activeSessions.Count > 0 || waitingSessions.Count > 0, false);
		}
		EventManager.OnEvent(GameEvent.RandomPressed, new Dictionary<string, object>(), string.Empty);
	}

	public void OnFriendsPressed()
	{
		if(isCheckingExistingSession)
		{
			SoundManager.PlaySound("BuyItem");
			return;
		}

		// When these review conditions hold, the event is still sent, but the friends flow stops
		// after the sound.
		bool didReview = RatePopup.CanShowAppleRate && !RatePopup.DidRequestAppleReview && RatePopup.ShouldShow;

		EventManager.OnEvent(GameEvent.FriendsPressed, new Dictionary<string, object>(), string.Empty);

		if(didReview)
		{
			SoundManager.PlaySound("LoseSound");
			return;
		}

		// The controller is created on demand, since it may already exist from OnJoinedLobby or a
		// login action.
		if(facebookController == null)
		{
			facebookController = new FacebookController();
			facebookController.Init(OnFacebookAuthorized);
		}

		// Without a Facebook login, the popup offers LogInToFacebookFriends; once logged in, the
		// friendly game screen opens.
		if(!facebookController.isFacebookLoggedIn)
		{
			popupMessage.Show(GoatMessageType.LogToFacebook, LogInToFacebookFriends);
		}
		else
		{
			lobby.game.mode.friendly = true;
			lobby.RotateToGame();
			lobby.game.Init(lobby, activeSessions.Count > 0 || waitingSessions.Count > 0, true);
		}
	}

	public void LogInToFacebookFriends()
	{
		if(!facebookController.isFacebookLoggedIn)
		{
			// Removing before adding keeps OnLoggedInToFriends registered at most once, even if
			// this runs several times.
			facebookController.loginCallback -= OnLoggedInToFriends;
			facebookController.loginCallback += OnLoggedInToFriends;
			LogInToFacebook();
		}
	}

	protected void OnLoggedInToFriends(NetworkEventArgs a)
	{
		// The handler stays subscribed after a failed login. After a successful one it reruns
		// OnFriendsPressed, which now takes the logged-in branch.
		if(facebookController.isFacebookLoggedIn)
		{
			facebookController.loginCallback -= OnLoggedInToFriends;
			OnFriendsPressed();
		}
	}

	public void ShowGameplay()
	{
		// Depth clears only the depth buffer, so this camera draws over what earlier cameras
		// rendered instead of over the skybox.
		lobbyCamera.clearFlags = CameraClearFlags.Depth;
		lobby.OpenBack();
	}

	public void HideLobby()
	{
		lobbyRoot.gameObject.SetActive(false);
		lobbyCamera.enabled = false;
	}

	public void LeaveSession()
	{
		// Each waiting and active session is left on the server before the dictionaries are
		// cleared; pendingSessions is not touched.
		foreach(var kvp in waitingSessions)
		{
			Server.instance.LeaveSession(profileId, kvp.Key);
		}

		waitingSessions.Clear();

		foreach(var kvp in activeSessions)
		{
			Server.instance.LeaveSession(profileId, kvp.Key);
		}

		activeSessions.Clear();
		friendsManager.UpdateData();
	}

	public void ReturnToLobby()
	{
		// Sessions are left first; HideGameplay runs later, as the callback of
		// lobby.ReturnFromGame.
		LeaveSession();
		lobbyRoot.gameObject.SetActive(true);
		lobbyCamera.enabled = true;
		lobby.ReturnFromGame(HideGameplay);
		FavoritesDatabase.Init();
	}

	public void HideGameplay()
	{
		gameplayRoot.gameObject.SetActive(false);
		lobbyRoot.gameObject.SetActive(true);

		// Restores the skybox clear that ShowGameplay switched to Depth.
		lobbyCamera.clearFlags = CameraClearFlags.Skybox;
		sky.gameObject.SetActive(true);

		// inviteManager exists only after OnJoinedLobby has run.
		if(inviteManager != null)
		{
			inviteManager.CheckFriendGameInvites();
		}
	}
		
	#region Setup

	void Awake()
	{
		Init();
	}

	public void Init()
	{
		// With fuckServer set, only the lobby is shown: no profile id is read, no server
		// connection is made and no camera or root setup happens.
		if(fuckServer)
		{
			lobby.Show();
			return;
		}
		profileId = ProfileDatabase.GetProfileId();
		// Startup continues in OnServerConnected, then in EnterLobby's success or failure handler.
		Server.instance.Init(OnServerConnected);
		gameplayCamera.enabled = false;
		lobbyCamera.enabled = true;

		gameplayRoot.gameObject.SetActive(false);
		lobbyRoot.gameObject.SetActive(true);
	}

	public void OnServerConnected(NetworkEventArgs a)
	{
		Logger.Log("<b>Connected to server</b>");

		Server.instance.EnterLobby(profileId, OnJoinedLobby, OnJoinLobbyFailed);
	}

	public void OnJoinedLobby(NetworkEventArgs a)
	{
		LongValueArgs e = a as LongValueArgs;
		if(e == null)
		{
			Logger.LogError("Invalid arguments : OnJoinedLobby");
			return;
		}
		

		// -1 means no running game; any other value is a session id, which is checked before the
		// lobby can start another game.
		if(e.val == -1)
		{
			Logger.Log("<b>No active games, good</b>");
		}
		else
		{
			Logger.Log("<b>Got active game, gotta do something about it</b>");

			isCheckingExistingSession = true;
			Server.instance.GetSessionInfo(e.val, OnExistingSessionInfoReceived);
		}

		// The push, invite and Facebook controllers are created once. Later calls, such as
		// EnterLobby after registration, reuse them while the lobby data is reloaded.
		if(pushController == null)
		{
			pushController = new PushController();
			pushController.Init(OnTokenReceived);
		}
		lobby.Show();
		FavoritesDatabase.Init();
		TextsDatabase.Init();
		CurrencyManager.UpdateValues();

		friendsManager.UpdateData();

		ShopController.Init();
		ProfileDatabase.GetProfileDataAsync(profileId);

		if(inviteManager == null)
		{
			inviteManager = new InviteManager();
			inviteManager.gameController = this;
			inviteManager.popupMessage = popupMessage;
			inviteManager.Init();
		}
		inviteManager.CheckFriendGameInvites();

		EventManager.OnEvent(GameEvent.EnteredLobby);

		if(facebookController == null)
		{
			facebookController = new FacebookController();
			facebookController.Init(OnFacebookAuthorized);
		}
		Server.instance.GetRateInfo("com.eldelia.goatinbox", "Goat in Box", "1.12", OnRateInfoReceived);
	}

	public void OnRateInfoReceived(NetworkEventArgs a)
	{
		StringValueArgs e = a as StringValueArgs;
		if(e == null)
		{
			Logger.LogError("Invalid args : rate info");
			return;
		}
	}

	public void OnExistingSessionInfoReceived(NetworkEventArgs a)
	{
		SessionDataArgs e = a as SessionDataArgs;
		if(e == null)
		{
			Logger.LogError("Invalid args : existing session info");
			isCheckingExistingSession = false;
			LeaveSession();
			return;
		}
		// Each reply showing that the session cannot be resumed clears the check flag and leaves
		// all tracked sessions.
		if(e.sessionId <= 0)
		{
			Logger.Log("Session dead");
			isCheckingExistingSession = false;
			LeaveSession();
			return;
		}

		if(e.status == SessionStatus.Finished)
		{
			Logger.Log("Session already finished");
			isCheckingExistingSession = false;
			LeaveSession();
			return;
		}

		if(e.players.Length == 0)
		{
			Logger.Log("No players here");
			isCheckingExistingSession = false;
			LeaveSession();
			return;
		}


		// A session with only this player is logged but still resumed.
		if(e.players.Length == 1 && e.players[0] == profileId)
		{
			Logger.Log("Just me?");
		}

		// Pending sessions are joined at once. Others first need a current game info reply, so the
		// flag stays set until OnExistingSessionCurrentInfoReceived.
		if(e.status == SessionStatus.Pending)
		{
			Logger.Log("Alright, this one seems ok " + e.sessionId);
			isCheckingExistingSession = false;
			JoinExistingSession(e.sessionId);
		}
		else
		{
			Server.instance.GetCurrentGameInfo(e.sessionId, OnExistingSessionCurrentInfoReceived);
		}
	}

	public void OnExistingSessionCurrentInfoReceived(NetworkEventArgs a)
	{
		GameInfoArgs e = a as GameInfoArgs;
		if(e == null)
		{
			Logger.LogError("Invalid args : existing round info");
			isCheckingExistingSession = false;
			LeaveSession();
			return;
		}
		Logger.Log("Alright, this one seems ok " + e.sessionId);
		isCheckingExistingSession = false;
		JoinExistingSession(e.sessionId);
	}

	public void OnJoinLobbyFailed(NetworkEventArgs a)
	{
		// profileId -1 makes OnPlayerDataChanged register a new player instead of updating one.
		PlayerPrefs.DeleteKey("ppid");
		profileId = -1;
		loginScreen.gameObject.SetActive(true);
		loginScreen.ShowObjects();
	}

	public void OnLoginScreenSkipPressed()
	{
		loginScreen.Hide();
		// ShowLobbyPhoto runs 0.35 seconds later, after the login screen has started hiding.
		Invoke("ShowLobbyPhoto", 0.35f);
	}

	protected void ShowLobbyPhoto()
	{
		lobby.ForcePhoto();
		lobby.Show();
	}

	public void OnLoginScreenLogInPressed()
	{
		// The extra true argument is passed only when the controller is created here; an existing
		// controller is left as it is.
		if(facebookController == null)
		{
			facebookController = new FacebookController();
			facebookController.Init(OnFacebookAuthorized, true);
		}
	}

	public void RegisterPlayer(string playerName, string avatarUrl)
	{
		Server.instance.RegisterPlayer(playerName, avatarUrl, OnRegistrationSuccess);
	}

	public void UpdatePlayerData(string playerName, string avatarUrl)
	{
		Server.instance.UpdatePlayerData(profileId, playerName, avatarUrl);
		ProfileDatabase.UpdatePlayerEntry(ProfileDatabase.GetProfileId(), playerName, avatarUrl);
	}

	public void OnPlayerDataChanged(string playerName, string avatarUrl)
	{
		// -1 is the value OnJoinLobbyFailed sets when no profile could enter the lobby.
		if(profileId == -1)
		{
			RegisterPlayer(playerName, avatarUrl);
		}
		else
		{
			UpdatePlayerData(playerName, avatarUrl);
			ProfileDatabase.GetProfileDataAsync(profileId);
		}
	}

	public void OnSessionPlayersChanged(Session session)
	{
		if(waitingSessions.ContainsKey(session.id))
		{
			// Only sessions that are still waiting update the lobby player list; once started they
			// are in activeSessions and ignored here.
			lobby.game.SetPlayers(session.players);
		}
	}

	public void OnSessionEnded(Session session)
	{
		// Remove on a missing id returns false instead of throwing, so an unknown session still
		// reaches gameplay.
		activeSessions.Remove(session.id);

		gameplay.OnSessionEnded(session);
	}

	public void OnRegistrationSuccess(NetworkEventArgs a)
	{
		LongValueArgs e = a as LongValueArgs;
		if(e == null)
		{
			Logger.LogError("Invalid args : Registration success");
			return;
		}
		// -1 marks a failed registration: the photo screen is told, and nothing else changes.
		if(e.val == -1)
		{
			Logger.LogError("Wrong id on registration");
			(lobby.startPhoto as PhotoBoxUI).OnRegistrationFailed();
			return;
		}
		ProfileDatabase.SetProfileId(e.val);
		profileId = ProfileDatabase.GetProfileId();

		// The new profile gets frame 1 on the server and in the local entry, then enters the
		// lobby, which runs OnJoinedLobby again.
		Server.instance.SetFrameImage(profileId, 1);
		ProfileDatabase.UpdatePlayerEntryFrame(profileId, 1);

		Server.instance.EnterLobby(profileId, OnJoinedLobby, OnJoinLobbyFailed);

		(lobby.startPhoto as PhotoBoxUI).OnRegistrationSuccess();
	}

	public void OnTokenReceived(NetworkEventArgs a)
	{
		StringValueArgs e = a as StringValueArgs;
		if(e == null)
		{
			Logger.LogError("Invalid args : Token");
			return;
		}

		// A missing setting counts as enabled; only a stored value other than 1 keeps the token
		// from the server.
		if(!PlayerPrefs.HasKey("settings_notifications") || PlayerPrefs.GetInt("settings_notifications") == 1)
		{
			Server.instance.SetToken(ProfileDatabase.GetProfileId(), e.val);
		}
	}

	#endregion

	#region Facebook

	public void LogInToFacebook()
	{
		// A new controller gets Init with true, while an existing one is asked to log in directly.
		if(facebookController == null)
		{
			facebookController = new FacebookController();
			facebookController.Init(OnFacebookAuthorized, true);
		}
		else
		{
			facebookController.LogIn();
		}
	}

	public void LogOutFromFacebook()
	{
		if(facebookController != null)
		{
			facebookController.Logout();
		}
	}

	public void InviteFriends()
	{
		facebookController.InviteFriends();
	}

	public void OnFriendsReceived(NetworkEventArgs a)
	{
		StringArrayArgs e = a as StringArrayArgs;
		if(e == null)
		{
			Logger.LogError("Invalid args : FB_friends");
			return;
		}

		// An empty list is reported to ProfileDatabase. Otherwise each Facebook id is looked up
		// separately and added as its profile id arrives.
		if(e.vals.Length == 0)
		{
			ProfileDatabase.OnEmptyFriendListLoaded();
		}

		for(int i = 0; i < e.vals.Length; i++)
		{
			Server.instance.GetProfileIdByFacebook(e.vals[i], changedValue => {
				LongValueArgs friendId = changedValue as LongValueArgs;
				// Replies that are not LongValueArgs are dropped without logging.
				if(friendId != null)
				{
					ProfileDatabase.AddFacebookFriend(friendId.val);
				}
			});
		}
	}

	public void OnStartScreenFacebookAuthorized(NetworkEventArgs a)
	{
		StringValueArgs e = a as StringValueArgs;
		if(e == null)
		{
			Logger.LogError("Invalid args : FB_id");
			return;
		}
	}

	public void OnFacebookAuthorized(NetworkEventArgs a)
	{
		StringValueArgs e = a as StringValueArgs;
		if(e == null)
		{
			Logger.LogError("Invalid args : FB_id");
			return;
			
		}

		// Friends are requested and the profile linked to this Facebook user is looked up; the two
		// replies arrive independently.
		facebookController.GetFriends(OnFriendsReceived);

		Server.instance.GetProfileIdByFacebook(facebookController.userId, OnProfieIdReceived);
	}

	public void OnProfieIdReceived(NetworkEventArgs a)
	{
		LongValueArgs e = a as LongValueArgs;
		if(e == null)
		{
			Logger.LogError("Invalid args : Old profile id");
			return;
		}

		// With a stored id of 42, a reply of 42 means the account is already linked, 0 or -1 links
		// this Facebook user to 42, and 17 only logs that the Facebook id is taken. With no stored
		// id, 0 or -1 goes on as if the login screen were skipped, and 17 is adopted as the
		// profile, which then enters the lobby.
		if(e.val == ProfileDatabase.GetProfileId() && e.val != -1)
		{
			Logger.Log("My id : " + profileId + ", fb id : " + facebookController.userId);
		}
		else if(e.val <= 0)
		{
			if(ProfileDatabase.GetProfileId() <= 0)
			{
				Logger.Log("Fb id " + facebookController.userId + " free, profile id not registered");
				OnLoginScreenSkipPressed();
			}
			else
			{
				Logger.Log("Fb id " + facebookController.userId + " free, register to " + ProfileDatabase.GetProfileId());
				Server.instance.SetFacebookProfileId(ProfileDatabase.GetProfileId(), facebookController.userId);
			}
		}
		else if(ProfileDatabase.GetProfileId() <= 0)
		{
			Logger.Log("Not logged in, received profile id " + e.val + " from fb id " + facebookController.userId);
			loginScreen.Hide();

			ProfileDatabase.SetProfileId(e.val);
			profileId = e.val;
			Server.instance.EnterLobby(e.val, OnJoinedLobby, OnJoinLobbyFailed);
		}
		else
		{
			Logger.Log("Error : facebook id " + facebookController.userId + " is taken by " + e.val);
		}
	}

	public void OnFacebookTokenSet(NetworkEventArgs a)
	{
		StringValueArgs e = a as StringValueArgs;
		if(e == null)
		{
			Logger.LogError("Invalid args : FB_id set");
			return;
		}
		Logger.Log(e.val);
	}

	#endregion

	public void AddBot()
	{
		foreach(var kvp in waitingSessions)
		{
			kvp.Value.AddBot();
		}
	}

    /// <summary>
    /// The first loop adds a bot on a tick only while this player is listed first and the player
    /// count has not grown past the tick number: at tick 2 with two players a bot is added, but
    /// with three it is not. The second loop repeats this without the first-player check. Both
    /// loops stop once the session is no longer pending.
    /// </summary>
    protected IEnumerator AddBotsCoroutine(Session session)
    {
		int addedBots = 0;
        while(session.status == SessionStatus.Pending && addedBots < 5)
		{	
			yield return new WaitForSeconds(botInterval);

			
			addedBots++;

			if(session.players.Length <= addedBots && (session.players[0] == ProfileDatabase.GetProfileId()))
			{
				session.AddBot();
			}
		}

		addedBots = 0;

		while(session.status == SessionStatus.Pending && addedBots < 5)
		{	
			yield return new WaitForSeconds(botInterval);

			
			addedBots++;

			if(session.players.Length <= addedBots)
			{
				session.AddBot();
			}
		}
    }
    #region Debug


	void Update()
	{
		if(Input.GetKeyDown(KeyCode.C) && Input.GetKey(KeyCode.RightAlt))
		{
			PlayerPrefs.DeleteKey("ppid");
		}

		if(Input.GetKeyDown(KeyCode.L) && Input.GetKey(KeyCode.RightAlt))
		{
			LeaveSession();
		}

		if(Input.GetKeyDown(KeyCode.I) && Input.GetKey(KeyCode.RightAlt))
		{
			inviteManager.CheckFriendGameInvites();
		}
	}

    #endregion
}
