/*
 * Builds one player's data from a JSON string; the hand is read from the hands key and the score
 * from countOfWins.
 */
using WyrmTale;
public class PlayerDataArgs : NetworkEventArgs
{
    public long profileId;
    public long sessionId;
    public long[] hand;
    public int role;
    public int status;
    public int score;

    public PlayerDataArgs(string data)
    {
        JSON json = new JSON();
        json.serialized = data;
        profileId = json.ToLong("profileId");
        sessionId = json.ToLong("sessionId");
        hand = json.ToArray<long>("hands");
        role = json.ToInt("role");
        status = json.ToInt("status");
        score = json.ToInt("countOfWins");
    }    
}
