/// <summary>
/// One game session from joining to its end: listens to the server's session, start and end events
/// and reports each step to the GameController. Status stays Pending until the game begins.
/// </summary>
public class Session
{
	public SessionDataArgs data;
	public long[] invites;
	public bool isFriendly;
	public SessionStatus status = SessionStatus.Pending;

	protected GameController controller;

	/// <summary>
	/// The server's events name no session (-1), so only the newest session reacts to them; an
	/// older one that was left unsubscribes on its next event.
	/// </summary>
	protected static Session current;

	public long id { get { return data.sessionId; } }
	public long[] players { get { return data.players; } }

	public Session(GameController controller, GameMode mode, bool friendly)
	{
		this.controller = controller;
		isFriendly = friendly;
		data = new SessionDataArgs(-1, new long[0], SessionStatus.Pending);
		data.mode = mode;
		Subscribe();

		if (friendly)
		{
			Server.instance.CreateFriendlyGameSession(mode);
		}
		else
		{
			Server.instance.JoinRandomSession(mode, controller.profileId);
		}
	}

	/// <summary>
	/// Joins a session the server already holds this player in (accepted invitation or rejoin).
	/// </summary>
	public Session(GameController controller, long sessionId)
	{
		this.controller = controller;
		data = new SessionDataArgs(sessionId, new long[0], SessionStatus.Pending);
		Subscribe();
		Server.instance.GetSessionInfo(sessionId, OnSessionInfoReceived);
	}

	protected void Subscribe()
	{
		current = this;
		Server.instance.SubscribeForSessionUpdates(OnSessionDataChanged);
		Server.instance.SubscribeForSessionStart(OnSessionStartedEvent);
		Server.instance.SubscribeForEndGame(OnGameEndedEvent);
	}

	protected void Unsubscribe()
	{
		Server.instance.UnsubscribeFromSessionUpdates(OnSessionDataChanged);
		Server.instance.RemoveCallback(SocketEventCallback.OnSessionStarted, OnSessionStartedEvent);
		Server.instance.UnsubscribeFromEndGame(OnGameEndedEvent);
	}

	protected bool CheckCurrent()
	{
		if (current != this)
		{
			status = SessionStatus.Finished;
			Unsubscribe();
		}
		return current == this;
	}

	protected void OnSessionInfoReceived(NetworkEventArgs a)
	{
		SessionDataArgs e = a as SessionDataArgs;
		// A start event may have come first and already begun the game.
		if (e == null || status != SessionStatus.Pending || !CheckCurrent())
		{
			return;
		}
		data = e;

		switch (e.status)
		{
			case SessionStatus.Pending:
			case SessionStatus.Waiting:
				controller.OnSessionJoined(id, this);
				controller.OnSessionPlayersChanged(this);
				break;
			case SessionStatus.InProgress:
				status = SessionStatus.InProgress;
				controller.OnSessionJoined(id, this);
				controller.OnSessionStarted(id, this);
				break;
			default:
				Logger.Log("Session " + id + " is over");
				status = SessionStatus.Finished;
				Unsubscribe();
				break;
		}
	}

	/// <summary>
	/// The first reply naming a session id is the join; later ones (id -1 or this id) only change
	/// the player list.
	/// </summary>
	protected void OnSessionDataChanged(NetworkEventArgs a)
	{
		SessionDataArgs e = a as SessionDataArgs;
		if (e == null || !CheckCurrent())
		{
			return;
		}

		if (id == -1 && e.sessionId > 0)
		{
			data.sessionId = e.sessionId;
			// A created friendly session holds only its creator.
			data.players = e.players.Length > 0 ? e.players : new long[] { controller.profileId };
			controller.OnSessionJoined(id, this);
			controller.OnSessionPlayersChanged(this);
		}
		else if (id != -1 && (e.sessionId == -1 || e.sessionId == id) && e.players.Length > 0)
		{
			data.players = e.players;
			controller.OnSessionPlayersChanged(this);
		}
	}

	protected void OnSessionStartedEvent(NetworkEventArgs a)
	{
		if (!CheckCurrent() || status != SessionStatus.Pending || id == -1)
		{
			return;
		}
		status = SessionStatus.InProgress;
		data.status = status;
		controller.OnSessionStarted(id, this);
	}

	protected void OnGameEndedEvent(NetworkEventArgs a)
	{
		SessionDataArgs e = a as SessionDataArgs;
		if (e == null || e.sessionId != id || !CheckCurrent())
		{
			return;
		}
		status = SessionStatus.Finished;
		Unsubscribe();
		controller.OnSessionEnded(this);
	}

	public void AddBot()
	{
		Server.instance.AddBot(id, UpdatePreSessionInfo);
	}

	/// <summary>
	/// Takes the session info read while waiting for players; anything else is ignored.
	/// </summary>
	public void UpdatePreSessionInfo(NetworkEventArgs a)
	{
		SessionDataArgs e = a as SessionDataArgs;
		if (e == null || e.sessionId != id || status != SessionStatus.Pending || e.players.Length == 0)
		{
			return;
		}
		data.players = e.players;
		controller.OnSessionPlayersChanged(this);
	}

	public override string ToString()
	{
		return "Session " + id + " " + status + " " + data.mode;
	}
}
