/// <summary>
/// Void callback that receives one string argument named path.
/// </summary>
public delegate void ScreenshotTakenDelegate(string path);
