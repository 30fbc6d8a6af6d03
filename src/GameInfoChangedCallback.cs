/// <summary>
/// Void callback whose only argument is an int round number.
/// </summary>
public delegate void GameInfoChangedCallback(int roundNumber);
