/// <summary>
/// One raw reply string, left for the handler to parse.
/// </summary>
public class StringValueArgs : NetworkEventArgs
{
	public string val;

	public StringValueArgs(string val)
	{
		this.val = val;
	}
}
