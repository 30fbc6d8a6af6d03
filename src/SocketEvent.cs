/// <summary>
/// Socket event kinds numbered from zero in declaration order; Unspecified holds zero, so a default
/// or unassigned value of this type reads as Unspecified.
/// </summary>
public enum SocketEvent {
    Unspecified,
    NotRegistered,
    ConnectedToServer,
    JoinedLobby,
    CreatedSession,
    JoinedSession,
    PlayerListUpdated,
    SessionStarted,
    RoundStartedPlayer,
    RoundStartedJudge,
    RoundPhaseChanged,
    RoundEndedLose,
    RoundEndedWin,
    SessionListUpdated,
    MoveMade,
    GameWon,
    GameLost,
    InvitedToGame,
    NoGamesFound,
    AreadyInLobby,
    AreadyConnected
}
