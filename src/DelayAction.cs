/// <summary>
/// Parameterless void action type that takes no arguments and returns nothing.
/// </summary>
public delegate void DelayAction();
