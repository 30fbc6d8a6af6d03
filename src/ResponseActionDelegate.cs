/// <summary>
/// Void callback that receives response data as one string argument.
/// </summary>
public delegate void ResponseActionDelegate(string data);
