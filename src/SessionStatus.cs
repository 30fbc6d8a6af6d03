/// <summary>
/// Session states; Waiting is zero and the default, while Pending is 101.
/// </summary>
public enum SessionStatus {
    Pending = 101,
    Waiting = 0,
    InProgress = 1,
    Finished = 2
}
