/// <summary>
/// Void callback that receives a single bool argument named complete.
/// </summary>
public delegate void OnTimeOut(bool complete);
