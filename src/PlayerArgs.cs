/// <summary>
/// Per-player record that GameInfoArgs and RoundDataArgs fill from parsed JSON text.
/// </summary>
public class PlayerArgs
{
    public long profileId;
    public int score;
    public int status;
    public long[] cards;
    public long answer;
    public bool isConnected;
}
