using WyrmTale;

/// <summary>
/// A session's id, players, status and mode, from a socket message or a get_info reply.
/// </summary>
public class SessionDataArgs : NetworkEventArgs
{
	public long sessionId;
	public long[] players;
	public SessionStatus status;
	public GameMode mode;

	public SessionDataArgs(long sessionId, long[] players, SessionStatus status)
	{
		this.sessionId = sessionId;
		this.players = players;
		this.status = status;
	}

	/// <summary>
	/// An unknown session ("{}") gives id -1, no players and Waiting.
	/// </summary>
	public SessionDataArgs(string data)
	{
		JSON json = new JSON();
		json.serialized = data;

		sessionId = json.fields.ContainsKey("sessionId") ? json.ToLong("sessionId") : -1;
		players = json.ToArray<long>("players");
		status = (SessionStatus)json.ToInt("status");
		mode = (GameMode)json.ToInt("mode");
	}
}
