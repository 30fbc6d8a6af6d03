/*
 * Connects the rest of the client to the game server through one scene-wide behaviour. Push
 * messages arriving on the socket are turned into events and passed to subscribed callbacks, while
 * request methods build form bodies or paths and hand them to the connection manager. Socket text
 * reaches OnSocketMessageReceived, whose response_message is matched against the events table and
 * then routed to a callback slot keyed by SocketEventCallback, sometimes after an extra
 * session-info fetch. Most HTTP replies skip the slots: they are wrapped in an args object and
 * given straight to the caller's callback. The callbacks table is only created in Init, so Init
 * must run before any subscribe call or any request that adds a slot callback.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using WyrmTale;
using System.Collections;
using UnityEngine;

/// <summary>
/// Singleton behaviour
/// </summary>
public class Server : MonoBehaviour
{	
#region Singleton

	/// <summary>
	/// Cached instance, filled on the first read of the instance property.
	/// </summary>
	protected static Server _instance;

	public static Server instance
	{
		get
		{
			if (_instance == null)
			{
				// A Server already in the scene is reused, but it is returned without Init, so
				// whoever owns that object must call Init before subscribing or sending.
				_instance = FindObjectOfType<Server>();
				if (_instance == null)
				{
					_instance = new GameObject("Server").AddComponent<Server>();
					// Passing null registers no join callback, because AddCallback skips null, but
					// it still creates the callbacks table and hooks the socket.
					_instance.Init(null);
				}
			}

			return _instance;
		}
	}

#endregion


	/// <summary>
	/// Maps the exact response_message text sent by the server to an event. Two texts map to
	/// PlayerListUpdated and two to RoundPhaseChanged, so the switch in OnSocketMessageReceived
	/// treats each pair the same. Any text not listed here falls through to the substring check in
	/// GetEventFromMessage.
	/// </summary>
	public Dictionary<string, SocketEvent> events = new Dictionary<string, SocketEvent>
	{
		{ "This profileId is not registered", SocketEvent.NotRegistered },
		{ "Welcome", SocketEvent.ConnectedToServer},
		{ "You entered in lobby" , SocketEvent.JoinedLobby },
		{ "Available games not found", SocketEvent.NoGamesFound },
		{ "This profile_id is active already", SocketEvent.AreadyInLobby },
		{ "You already connected to game", SocketEvent.AreadyConnected },
		{ "Success available games for creator", SocketEvent.CreatedSession} ,
		{ "Success new player info", SocketEvent.JoinedSession} ,
		{ "New player entered", SocketEvent.PlayerListUpdated},
		{ "Player leaved game", SocketEvent.PlayerListUpdated},
		{ "Game is beginning!", SocketEvent.SessionStarted},
		{ "You can answer!", SocketEvent.RoundStartedPlayer },
		{ "You are judge!", SocketEvent.RoundStartedJudge },
		{ "Waiting judge's answer!", SocketEvent.RoundPhaseChanged },
		{ "You lose", SocketEvent.RoundEndedLose },
		{ "Player answered", SocketEvent.MoveMade },
		{ "Choose the winner!", SocketEvent.RoundPhaseChanged },
		{ "You won!!! Next round!", SocketEvent.RoundEndedWin },
		{ "You won!!! You won the game!", SocketEvent.GameWon },
		{ "You lose the game", SocketEvent.GameLost }
	};

/// <summary>
/// Result of message analyze
/// </summary>
public SocketEvent GetEventFromMessage(string msg)
{
    SocketEvent socketEvent = SocketEvent.Unspecified;

    // An exact table match is tried first.
    if (events.TryGetValue(msg, out socketEvent))
    {
        return socketEvent;
    }

    // Invitation text is matched by substring, so any message containing this phrase with anything
    // around it counts as InvitedToGame.
    if (msg.Contains("You were invited in"))
    {
        return SocketEvent.InvitedToGame;
    }

    // Unspecified has no case in OnSocketMessageReceived, so such messages are dropped there.
    return SocketEvent.Unspecified;
}

/// <summary>
/// Main connectivity component
/// </summary>
[SerializeField] 
protected ConnectionManager connection;

/// <summary>
/// Initializes the connection if needed and resets the callbacks
/// </summary>
/// <param name="onConnectedToServer">onSocketEvent callback (delegate)</param>
public void Init(ValueChangedCallback onConnectedToServer)
{
	// Uses the serialized ConnectionManager if set, else one already on this GameObject, and adds
	// a new one only if both are missing.
	if (connection == null)
	{
		connection = gameObject.GetComponent<ConnectionManager>();
		if (connection == null)
		{
			connection = gameObject.AddComponent<ConnectionManager>();
		}
	}
	// Replaces the table, so calling Init again discards every callback subscribed before.
	callbacks = new Dictionary<SocketEventCallback, ValueChangedCallback>();
	
	// A null onConnectedToServer leaves the OnJoinedServer slot empty.
	AddCallback(SocketEventCallback.OnJoinedServer, onConnectedToServer);

	connection.Init();
	// Unsubscribing before subscribing keeps exactly one handler on the connection even when Init
	// runs more than once.
	connection.OnSocketMessageReceived -= OnSocketMessageReceived;
	connection.OnSocketMessageReceived += OnSocketMessageReceived;
}

/// <summary>
/// Parses one socket message as JSON, maps its response_message to a SocketEvent, and invokes the
/// matching callback slot. Some events first fetch session info over HTTP. For example, a message
/// whose response_message is "Welcome" becomes ConnectedToServer and invokes OnJoinedServer with
/// 200.
/// </summary>
protected void OnSocketMessageReceived(string message)
{
	JSON json = new JSON();
	json.serialized = message;
	string responseMessage = json.ToString("response_message");
	SocketEvent msgEvent = GetEventFromMessage(responseMessage);
	string sessionMeta = json.ToString("your_game_session_id");
	// When the session id field's text is "null" the id becomes -1; otherwise it is read as a
	// number, so 42 gives 42.
	long sessionId = sessionMeta == "null" ? -1 : json.ToLong("your_game_session_id");
	// Never reassigned, so every round event below passes -1 rather than a real round number.
	long roundNumber = -1;
	switch (msgEvent)
	{
		case SocketEvent.ConnectedToServer:
			// 200 is a fixed value here, not read from the message.
			InvokeCallbackForEvent(SocketEventCallback.OnJoinedServer, new LongValueArgs(200));
			break;
		case SocketEvent.JoinedLobby:
			InvokeCallbackForEvent(SocketEventCallback.OnEnteredLobby, new LongValueArgs(sessionId));
			break;
		case SocketEvent.NotRegistered:
			InvokeCallbackForEvent(SocketEventCallback.OnRegistrationFailed, new LongValueArgs(-1));
			break;
		case SocketEvent.CreatedSession:
			// A freshly created session is reported with no players yet.
			InvokeCallbackForEvent(SocketEventCallback.OnSessionDataChanged, new SessionDataArgs(sessionId, new long[0], SessionStatus.Waiting));
			break;
		case SocketEvent.JoinedSession:
			InvokeCallbackForEvent(SocketEventCallback.OnSessionDataChanged, new SessionDataArgs(sessionId, json.ToArray<long>("players_list"), SessionStatus.Waiting));
			break;
		case SocketEvent.PlayerListUpdated:
			// The session id is passed as -1 here rather than read from the message, so
			// subscribers must keep the id they already hold.
			InvokeCallbackForEvent(SocketEventCallback.OnSessionDataChanged, new SessionDataArgs(-1, json.ToArray<long>("players_list"), SessionStatus.Waiting));
			break;
		case SocketEvent.AreadyConnected:
			// The slot's delegate is read now, so only callbacks subscribed at this moment get the
			// fetched info. If the slot is empty, the fetch still happens but its result goes
			// nowhere.
			GetSessionInfo(sessionId, GetCallbackForEvent(SocketEventCallback.OnSessionDataChanged));
			break;
		case SocketEvent.SessionStarted:
			// Start is reported with no id and no players, only the InProgress status.
			InvokeCallbackForEvent(SocketEventCallback.OnSessionStarted, new SessionDataArgs(-1, new long[0], SessionStatus.InProgress));
            break;
		case SocketEvent.RoundStartedPlayer:
			// All six round events feed the same slot with the same -1 argument, so subscribers
			// cannot tell them apart from the args alone.
			InvokeCallbackForEvent(SocketEventCallback.OnRoundDataChanged, new LongValueArgs(roundNumber));
			break;
		case SocketEvent.RoundStartedJudge:
			InvokeCallbackForEvent(SocketEventCallback.OnRoundDataChanged, new LongValueArgs(roundNumber));
			break;
		case SocketEvent.RoundPhaseChanged:
			InvokeCallbackForEvent(SocketEventCallback.OnRoundDataChanged, new LongValueArgs(roundNumber));
            break;
		case SocketEvent.RoundEndedLose:
			InvokeCallbackForEvent(SocketEventCallback.OnRoundDataChanged, new LongValueArgs(roundNumber));
            break;
		case SocketEvent.RoundEndedWin:
			InvokeCallbackForEvent(SocketEventCallback.OnRoundDataChanged, new LongValueArgs(roundNumber));
            break;
		case SocketEvent.MoveMade:
			InvokeCallbackForEvent(SocketEventCallback.OnRoundDataChanged, new LongValueArgs(roundNumber));
            break;
		case SocketEvent.GameWon:
			// A win, like a loss below, is reported to OnGameEnded with freshly fetched session
			// info rather than with this message's fields.
			GetSessionInfo(sessionId, GetCallbackForEvent(SocketEventCallback.OnGameEnded));
            break;
		case SocketEvent.GameLost:
			GetSessionInfo(sessionId, GetCallbackForEvent(SocketEventCallback.OnGameEnded));
			break;

		case SocketEvent.InvitedToGame:
			// Only 0 is passed; the invitation details are not read from this message.
			InvokeCallbackForEvent(SocketEventCallback.OnInvitedToGame, new LongValueArgs(0));
			break;
		case SocketEvent.NoGamesFound:
			Logger.LogError("DEPRECATED", LoggingType.Regular);
			// Reported as an empty waiting session with id -1 to the session-data slot.
			InvokeCallbackForEvent(SocketEventCallback.OnSessionDataChanged, new SessionDataArgs(-1, new long[0], SessionStatus.Waiting));
			break;
	}
}

/// <summary>
/// Pulls one id per comma-separated fragment of a player list. The outer quotes and brackets are
/// trimmed and backslashes removed. For example, "[{\"12\":\"a\"},{\"34\":\"b\"}]" becomes
/// {"12":"a"},{"34":"b"}, splits into two fragments, and yields [12, 34]. An empty list gives an
/// empty array.
/// </summary>
public static long[] ParsePlayersMessage(string message)
{
	message = message.Trim('"', '[', ']');
	message = message.Replace("\\", string.Empty);
	string[] data = message.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

	long[] ids = new long[data.Length];
	for(int i =0; i < data.Length; i++)
	{
		JSON json = new JSON();
		json.serialized = data[i];
		
		foreach(var pair in json.fields)
		{
			// TryParse writes 0 when it fails and is called for every key, so the last key of a
			// fragment decides its id. A fragment whose last key is not a number gives 0.
			long.TryParse(pair.Key, out ids[i]);
		}
	}
	return ids;
}

/// <summary>
/// Parses the list the same way as ParsePlayersMessage and pushes the ids to OnSessionDataChanged
/// with the given session id and Waiting status.
/// </summary>
public void SetSessionPlayers(long sessionId, string message)
{
	message = message.Trim('"', '[', ']');
	message = message.Replace("\\", string.Empty);
	string[] data = message.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

	long[] ids = new long[data.Length];
	for(int i =0; i < data.Length; i++)
	{
		JSON json = new JSON();
		json.serialized = data[i];
		
		foreach(var pair in json.fields)
		{
			long.TryParse(pair.Key, out ids[i]);
		}
	}

	InvokeCallbackForEvent(SocketEventCallback.OnSessionDataChanged, new SessionDataArgs(sessionId, ids, SessionStatus.Waiting));
}

#region CALLBACKS
/// <summary>
/// Holds one multicast delegate per event slot. It is null until Init creates it, and AddCallback
/// and the lookups below throw if used before that.
/// </summary>
protected Dictionary<SocketEventCallback, ValueChangedCallback> callbacks;

/// <summary>
/// Ignores null. For a slot that already exists, removing the callback before combining it keeps a
/// delegate that is already present to one copy and moves it to the end. For example, adding A to
/// [A, B] gives [B, A].
/// </summary>
protected void AddCallback(SocketEventCallback socketEvent, ValueChangedCallback callback)
{
	if (callback != null)
	{
		if (!callbacks.ContainsKey(socketEvent))
		{
			callbacks.Add(socketEvent, callback);
		}
		else
		{
			callbacks[socketEvent] = (ValueChangedCallback)Delegate.Remove(callbacks[socketEvent], callback);
			callbacks[socketEvent] = (ValueChangedCallback)Delegate.Combine(callbacks[socketEvent], callback);
		}
	}
}

/// <summary>
/// Removing the last delegate leaves the key in place with a null value; InvokeCallback's null
/// check covers that. A missing key or a null callback does nothing.
/// </summary>
public void RemoveCallback(SocketEventCallback socketEvent, ValueChangedCallback callback)
{
	if (callback != null)
	{
		if (callbacks.ContainsKey(socketEvent))
		{
			callbacks[socketEvent] = (ValueChangedCallback)Delegate.Remove(callbacks[socketEvent], callback);
		}
	}
}

/// <summary>
/// Returns null both for a slot never used and for one emptied by RemoveCallback.
/// </summary>
protected ValueChangedCallback GetCallbackForEvent(SocketEventCallback socketEvent)
{
	if (callbacks.ContainsKey(socketEvent))
	{
		return callbacks[socketEvent];
	}
	return null;
}

/// <summary>
/// Nothing happens when the slot was never added.
/// </summary>
protected void InvokeCallbackForEvent(SocketEventCallback socketevent, NetworkEventArgs args)
{
	if (callbacks.ContainsKey(socketevent))
	{
		InvokeCallback(callbacks[socketevent], args);
	}
}

/// <summary>
/// A null callback is skipped without error, which is why the request methods can accept null
/// callbacks.
/// </summary>
protected void InvokeCallback(ValueChangedCallback callback, NetworkEventArgs args)
{
	if (callback != null)
	{
		callback.Invoke(args);
	}
}
#endregion


public void RegisterPlayer(string playerName, string imageUrl, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/registration");
	// Both values are percent-escaped, which keeps the body ASCII for the encoding below; a null
	// image link is sent as an empty value.
	string values= string.Format("username={0}&picture_link={1}", Uri.EscapeDataString(playerName), Uri.EscapeDataString(imageUrl ?? string.Empty));
	connection.Post(url, Encoding.ASCII.GetBytes(values), 
		(responce)=>
		{
			InvokeCallback(callback, new LongValueArgs(responce));
		});
}

public void UpdatePlayerData(long profileId, string playerName, string imageUrl, ValueChangedCallback callback = null)
{
	string url = string.Format("/player_profile/modify_data");
	string values = string.Format("profile_id={0}&username={1}&picture_link={2}", profileId, Uri.EscapeDataString(playerName), Uri.EscapeDataString(imageUrl ?? string.Empty));
	connection.Post(url, Encoding.ASCII.GetBytes(values), 
		(responce)=>
		{
			InvokeCallback(callback, new LongValueArgs(responce));
		});
}

/// <summary>
/// Both slot callbacks are registered before the message is sent, so the reply arriving as
/// JoinedLobby or NotRegistered through OnSocketMessageReceived finds them. They stay subscribed
/// afterwards.
/// </summary>
public void EnterLobby(long profileId, ValueChangedCallback callback, ValueChangedCallback registrationFailed)
{
	string url = string.Format("enter_lobby={0}", profileId);
	AddCallback(SocketEventCallback.OnEnteredLobby, callback);
    AddCallback(SocketEventCallback.OnRegistrationFailed, registrationFailed);
	connection.SendSockjsMessage(url);
}

/// <summary>
/// The mode goes as its integer value. The result arrives later as socket events routed to the
/// session-data slot, not as a return value.
/// </summary>
public void JoinRandomSession(GameMode mode, long profileId)
{
	string url = string.Format("join_to_random_game_session={0}", (int)mode);
	
	connection.SendSockjsMessage(url);
}

public void CreateFriendlyGameSession(GameMode mode)
{
	string url = string.Format("create_friendly_game_session={0}", (int)mode);

	connection.SendSockjsMessage(url);
}

/// <summary>
/// No callback is taken; the reply goes to InvokeCallback with null, so the result is not reported
/// to anyone.
/// </summary>
public void InvitePlayerToSession(long senderId, long sessionId, long friendId)
{
	string url = string.Format("/session/invite_friend_to_game");
	string values = string.Format("sender_id={0}&session_id={1}&friend_profile_id={2}", senderId, sessionId, friendId);
	connection.Post(url, Encoding.ASCII.GetBytes(values), 
		(responce)=>
		{
			InvokeCallback(null, new StringValueArgs(responce));
		});
}

/// <summary>
/// The invitation list comes back as the raw response string.
/// </summary>
public void GetSessionInvitations(long profileId, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/get_friendly_invitations");
	string values = string.Format("profile_id={0}", profileId);
	connection.Post(url, Encoding.ASCII.GetBytes(values),
		(responce)=>
		{
			InvokeCallback(callback, new StringValueArgs(responce));
		});
}

public void AcceptSessionInvitation(long profileId, long sessionId, ValueChangedCallback callback)
{
	string url = string.Format("/session/join_friendly_game");
	string values = string.Format("profile_id={0}&session_id={1}", profileId, sessionId);
	connection.Post(url, Encoding.ASCII.GetBytes(values),
		(responce)=>
		{
			InvokeCallback(callback, new StringValueArgs(responce));
		});
}

/// <summary>
/// The subscribe and unsubscribe methods below only add to or remove from a named slot, with the
/// duplicate and null handling of AddCallback and RemoveCallback.
/// </summary>
public void SubscribeForSessionUpdates(ValueChangedCallback callback)
{
	AddCallback(SocketEventCallback.OnSessionDataChanged, callback);
}

public void SubscribeForSessionStart(ValueChangedCallback callback)
{
	AddCallback(SocketEventCallback.OnSessionStarted, callback);
}

public void SubscribeForRoundUpdates(ValueChangedCallback callback)
{
	AddCallback(SocketEventCallback.OnRoundDataChanged, callback);
}

public void SubscribeForEndGame(ValueChangedCallback callback)
{
	AddCallback(SocketEventCallback.OnGameEnded, callback);
}

public void UnsubscribeFromSessionUpdates(ValueChangedCallback callback)
{
	RemoveCallback(SocketEventCallback.OnSessionDataChanged, callback);
}

public void UnsubscribeFromRoundUpdates(ValueChangedCallback callback)
{
	RemoveCallback(SocketEventCallback.OnRoundDataChanged, callback);
}
public void UnsubscribeFromEndGame(ValueChangedCallback callback)
{
	RemoveCallback(SocketEventCallback.OnGameEnded, callback);
}


/// <summary>
/// Adds a bot and then reports the session's info once the server sends its next player-list
/// change.
/// </summary>
public void AddBot(long sessionId, ValueChangedCallback callback)
{
	string url = string.Format("add_bot={0}" , sessionId);

	// The session info is asked for once the server tells of the new player list.
	ValueChangedCallback onPlayersChanged = null;
	onPlayersChanged = (a) =>
	{
		// Removing itself first makes this a one-shot handler. It fires on the next session-data
		// event of any kind, not only one caused by this bot.
		RemoveCallback(SocketEventCallback.OnSessionDataChanged, onPlayersChanged);
		GetSessionInfo(sessionId, callback);
	};
	AddCallback(SocketEventCallback.OnSessionDataChanged, onPlayersChanged);
	connection.SendSockjsMessage(url);
}

public void LeaveSession(long profileId, long sessionId)
{
	// Profile and session ids are joined by a comma, so 5 and 42 send "leave_game_session=5,42".
	string url = string.Format("leave_game_session={0},{1}", profileId, sessionId);

	connection.SendSockjsMessage(url);
}


public void GetProfileInfo(long playerId, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/common_info/{0}", playerId);
	connection.Get(url, (responce) => {
		// The callback is invoked directly, without the null check in InvokeCallback, so it must
		// not be null.
		callback.Invoke(new ProfileDataArgs(responce));
	});
}

/// <summary>
/// The raw response is passed to the caller unchanged.
/// </summary>
public void GetPlayersInSession(long sessionId, ResponseActionDelegate callback)
{
	string url = string.Format("/session/players/{0}", sessionId);
	connection.Get(url, callback);
}

public void GetSessionInfo(long sessionId, ValueChangedCallback callback)
{
	string url = string.Format("/session/get_info/{0}", sessionId);
	connection.Get(url, (responce)=>
		{
			SessionDataArgs data = new SessionDataArgs(responce);
			// When the reply carries no session id (-1), the requested id is filled in so callers
			// always see which session the data belongs to.
			if (data.sessionId == -1)
			{
				data.sessionId = sessionId;
			}
			InvokeCallback(callback, data);
		});
}

public void GetRoundInfo(long sessionId, long roundNumber, ValueChangedCallback callback)
{
	string url = string.Format("/round/info_by_number_and_session");
	string values = string.Format("session_id={0}&round_number={1}", sessionId, roundNumber);
	
	connection.Post(url, Encoding.ASCII.GetBytes(values), 
		(responce) =>
		{
			// The reply is wrapped in RoundDataArgs for the caller.
			InvokeCallback(callback, new RoundDataArgs(responce));
		});
}

public void GetPlayerInfo(long sessionId, long profileId, ValueChangedCallback callback)
{
	string url = string.Format("/player/get_by_profile_and_session");
	string values = string.Format("session_id={0}&profile_id={1}", sessionId, profileId);
	
	connection.Post(url, Encoding.ASCII.GetBytes(values), 
		(responce) =>
		{
			// The reply is wrapped in PlayerDataArgs for the caller.
			InvokeCallback(callback, new PlayerDataArgs(responce));
		});
}

public void SetFrameImage(long profileId, int frameId)
{
	string url = string.Format("/player_profile/change_frame");
	string values = string.Format("profile_id={0}&frame={1}", profileId, frameId);

	// No response handler is given, so the result of the frame change is not reported.
	connection.Post(url, Encoding.ASCII.GetBytes(values), null);
}

public void GetCurrentGameInfo(long sessionId, ValueChangedCallback callback)
{
	string url = string.Format("/session/get_current_info");
	string values = string.Format("session_id={0}", sessionId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), 
		(responce) =>
		{
			// The reply is wrapped in GameInfoArgs for the caller.
			InvokeCallback(callback, new GameInfoArgs(responce));
		});
}

public void PlayCard(long sessionId, long playerId, long answerId, long roundNumber, ValueChangedCallback callback = null)
{
	string url = string.Format("/round/post_answer");
	// The playing player's id is sent as profile_id, after the session, round and answer fields.
	string values = string.Format("session_id={0}&round_number={1}&answer_id={2}&profile_id={3}", sessionId, roundNumber, answerId, playerId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), 
		(responce) =>
		{
			InvokeCallback(callback, new LongValueArgs(responce));
		});

}

public void SelectWinner(long sessionId, long playerId, long winnerId, long roundNumber, ValueChangedCallback callback = null)
{
	string url = string.Format("/round/set_winner");
	// The judging player's id is sent as profile_id, while winnerId names the chosen player.
	string values = string.Format("session_id={0}&round_number={1}&winner_id={2}&profile_id={3}", sessionId, roundNumber, winnerId, playerId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), 
		(responce)=>
		{
			InvokeCallback(callback, new LongValueArgs(responce));
		});

}

public void SetToken(long profileId, string token, ValueChangedCallback callback = null)
{
	string url = string.Format("/player_profile/set_device_token");
	string values = string.Format("device_token={0}&profile_id={1}", token, profileId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), 
		(responce) => {
			// The reply is parsed as a number for the caller.
			InvokeCallback(callback, new LongValueArgs(responce));
		});
}

public void SetNotificationsEnabled(long profileId, bool enabled, ValueChangedCallback callback = null)
{
    // No request is made; the callback gets 1 at once, during this call.
    InvokeCallback(callback, new LongValueArgs(1));
}

public void LoadLocalization(ResponseActionDelegate callback)
{
	// Goes through GetRaw with a full address instead of a server path, and the raw text is passed
	// on unwrapped.
	connection.GetRaw("https://docs.google.com/spreadsheets/d/LOCALIZATION_SHEET_ID/pub?output=csv", callback);
}

public void GetFavorites(long profileId, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/get_favorites_by_profile_id");
	string values = string.Format("profile_id={0}", profileId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		// The favorites list comes back as the raw response string.
		InvokeCallback(callback, new StringValueArgs(responce));
	});
}

public void AddFavoritesItem(long profileId, long questionId, long answerId, ValueChangedCallback callback = null)
{
	string url = string.Format("/player_profile/set_favorite");
	string values = string.Format("profile_id={0}&question_id={1}&answer_id={2}", profileId, questionId, answerId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		// The reply is parsed as a number for the caller, as in RemoveFavoritesItem.
		InvokeCallback(callback, new LongValueArgs(responce));
	});
}

public void RemoveFavoritesItem(long profileId, long questionId, long answerId, ValueChangedCallback callback = null)
{
	string url = string.Format("/player_profile/remove_favorite");
	string values = string.Format("profile_id={0}&question_id={1}&answer_id={2}", profileId, questionId, answerId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		InvokeCallback(callback, new LongValueArgs(responce));
	});
}

/// <summary>
/// The Coffee methods call the coins endpoints and the Cups methods call the cakes endpoints; each
/// reply is parsed into LongValueArgs.
/// </summary>
public void GetCoffee(long profileId, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/get_coins");
	string values = string.Format("profile_id={0}", profileId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		InvokeCallback(callback, new LongValueArgs(responce));
	});
}

public void SpendCoffee(long profileId, int count, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/expend_coins");
	string values = string.Format("profile_id={0}&count_of_coins={1}", profileId, count);

	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		InvokeCallback(callback, new LongValueArgs(responce));
	});
}

public void GetCups(long profileId, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/get_cakes");
	string values = string.Format("profile_id={0}", profileId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		InvokeCallback(callback, new LongValueArgs(responce));
	});
}

public void AddCups(long profileId, int count, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/add_cakes");
	string values = string.Format("profile_id={0}&count_of_cakes={1}", profileId, count);

	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		InvokeCallback(callback, new LongValueArgs(responce));
	});
}

public void SpendCups(long profileId, int count, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/expend_cakes");
	string values = string.Format("profile_id={0}&count_of_cakes={1}", profileId, count);

	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		InvokeCallback(callback, new LongValueArgs(responce));
	});
}

public void GetFriends(long profileId, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/friends/{0}", profileId);

	connection.Get(url, (responce) => {
		// The friends list and the friend-request list below both come back as raw strings.
		InvokeCallback(callback, new StringValueArgs(responce));
	});
}

public void GetFriendRequests(long profileId, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/friendship_requests/{0}", profileId);

	connection.Get(url, (responce) => {
		InvokeCallback(callback, new StringValueArgs(responce));
	});
}

/// <summary>
/// Sending and accepting a friend request use the same body fields and differ only in endpoint.
/// </summary>
public void SendFriendRequest(long profileId, long friendId, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/send_invite");
	string values = string.Format("my_profile_id={0}&potential_friend_profile_id={1}", profileId, friendId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		InvokeCallback(callback, new LongValueArgs(responce));
	});
}

public void AcceptFriendRequest(long profileId, long friendId, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/confirm_friendship");
	string values = string.Format("my_profile_id={0}&potential_friend_profile_id={1}", profileId, friendId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		InvokeCallback(callback, new LongValueArgs(responce));
	});
}

public void SetFacebookProfileId(long profileId, string facebookId, ValueChangedCallback callback = null)
{
	string url = string.Format("/player_profile/change_facebook_id");
	string values = string.Format("profile_id={0}&facebook_id={1}", profileId, facebookId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		// Unlike most setters here, the reply is passed on as a string.
		InvokeCallback(callback, new StringValueArgs(responce));
	});
}

public void GetProfileIdByFacebook(string facebookId, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/get_profile_id_by_facebook_id");
	string values = string.Format("facebook_id={0}", facebookId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		// The reply is parsed into LongValueArgs as the profile id.
		InvokeCallback(callback, new LongValueArgs(responce));
	});
}

public void SubscribeForFriendInvited(ValueChangedCallback callback)
{
	// This slot is fed by InvitedToGame socket events, which always pass 0.
	AddCallback(SocketEventCallback.OnInvitedToGame, callback);
}

#region NEW_CARDS
public void GetDeckList(ValueChangedCallback callback)
{
	string url = string.Format("/card_manager/get_decks_list");

	connection.Get(url, (responce) => {
		// The deck list comes back as the raw response string.
		InvokeCallback(callback, new StringValueArgs(responce));
	});
}

public void GetCards(long deckId, ValueChangedCallback callback)
{
	string url = string.Format("/card_manager/get_cards_for_deck");
	string values = string.Format("deck_id={0}", deckId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		// The cards for the requested deck come back as a raw string.
		InvokeCallback(callback, new StringValueArgs(responce));
	});
}

public void GetQuestions(ValueChangedCallback callback)
{
	string url = string.Format("/card_manager/get_all_questions");

	// deck_id is always sent as 0 for this request.
	string values = string.Format("deck_id={0}", 0);
	
	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		InvokeCallback(callback, new StringValueArgs(responce));
	});
}

public void BuyItem(long profileId, string purchaseId, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/buy_item");
	string values = string.Format("profile_id={0}&iap_id={1}", profileId, purchaseId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		// The purchase id is paired with the reply (index 0 the id, index 1 the response), so one
		// shared callback can tell which purchase answered.
		InvokeCallback(callback, new StringArrayArgs(new string[]{ purchaseId, responce }));
	});
}

public void BuyDeck(long profileId, long deckId, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/buy_deck");
	string values = string.Format("profile_id={0}&deck_id={1}", profileId, deckId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		// Uses the same pair shape as BuyItem, with the id built as "deck_" plus the deck number,
		// so deck 7 gives "deck_7".
		InvokeCallback(callback, new StringArrayArgs(new string[]{ "deck_" + deckId, responce }));
	});
}

public void GetPurchases(long profileId, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/get_purchases");
	string values = string.Format("profile_id={0}", profileId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		InvokeCallback(callback, new StringValueArgs(responce));
	});
}

public void GetPurchasedDecks(long profileId, ValueChangedCallback callback)
{
	string url = string.Format("/player_profile/get_bought_decks_by_profile_id");
	string values = string.Format("profile_id={0}", profileId);

	connection.Post(url, Encoding.ASCII.GetBytes(values), (responce) => {
		// The list of bought decks comes back as the raw response string.
		InvokeCallback(callback, new StringValueArgs(responce));
	});
}
#endregion


#region RATING
/// <summary>
/// Public so it can be changed in the Inspector. It is a full address used through PostRaw rather
/// than a path on the game server.
/// </summary>
public string rateInfoUrl = "http://203.0.113.10/photoblur/api/applications/app_status";

public void GetRateInfo(string bundleId, string appName, string version, ValueChangedCallback callback)
{
    string url = rateInfoUrl;
    string values = string.Format("app_name={0}&version_no={1}&app_id={2}", appName, version, bundleId);

    // Sent with PostRaw to rateInfoUrl, outside the game server's path scheme, and the reply is
    // passed on as a string.
    connection.PostRaw(url, Encoding.ASCII.GetBytes(values), (responce) => {
        InvokeCallback(callback, new StringValueArgs(responce));
    });
}
#endregion

/// <summary>
/// Coroutine that must be run with StartCoroutine. It waits delay seconds of scaled game time and
/// then hands value to callback, which must not be null.
/// </summary>
protected IEnumerator SimulateDelay(ResponseActionDelegate callback, string value, float delay)
{
    yield return new WaitForSeconds(delay);
    callback.Invoke(value);
}

}
