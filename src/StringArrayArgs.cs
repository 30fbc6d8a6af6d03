/// <summary>
/// Several strings, e.g. Facebook friend ids or a purchase id with the server's reply.
/// </summary>
public class StringArrayArgs : NetworkEventArgs
{
	public string[] vals;

	public StringArrayArgs(string[] vals)
	{
		this.vals = vals;
	}
}
