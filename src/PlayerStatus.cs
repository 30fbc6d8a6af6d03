/// <summary>
/// Player states; Answering is zero and therefore the default value.
/// </summary>
public enum PlayerStatus{
    Answering,
    Ready,
    Disconnected,
    WaitingToJudge,
    Judging,
}
