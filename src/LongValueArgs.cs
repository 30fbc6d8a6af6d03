/// <summary>
/// One number; built from a server reply, text that is not a number reads as -1.
/// </summary>
public class LongValueArgs : NetworkEventArgs
{
	public long val;

	public LongValueArgs(long val)
	{
		this.val = val;
	}

	public LongValueArgs(string data)
	{
		if (data == null || !long.TryParse(data.Trim(), out val))
		{
			val = -1;
		}
	}
}
