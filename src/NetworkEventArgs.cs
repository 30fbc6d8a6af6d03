/// <summary>
/// Base of every payload handed to a ValueChangedCallback; callers cast it to the type they expect.
/// </summary>
public class NetworkEventArgs
{
}
