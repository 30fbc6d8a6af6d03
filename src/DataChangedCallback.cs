/// <summary>
/// Parameterless void callback that carries no detail about what changed.
/// </summary>
public delegate void DataChangedCallback();
