/// <summary>
/// Callback kinds; None is zero, so default(SocketEventCallback) is None.
/// </summary>
public enum SocketEventCallback {
    None,
    OnRegistrationFailed,
    OnJoinedServer,
    OnEnteredLobby,
    OnSessionDataChanged,
    OnRoundDataChanged,
    OnSessionStarted,
    OnInvitedToGame,
    OnGameEnded,
}
