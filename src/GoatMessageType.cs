/// <summary>
/// Message kinds valued zero through eight in declaration order.
/// </summary>
public enum GoatMessageType {
    LogToFacebook,
    GetInvitation,
    LeaveSession,
    MoreCoffee,
    GameConceded,
    ExitGame,
    RegistrationFailed,
    RestoreSuccess,
    RestoreFailed,
}
