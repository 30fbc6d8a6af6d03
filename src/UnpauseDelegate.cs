/// <summary>
/// Parameterless void delegate that takes no arguments and returns nothing.
/// </summary>
public delegate void UnpauseDelegate();
