/// <summary>
/// One answer card played in a round and the player who played it.
/// </summary>
public class AnswerEntry
{
	public long playerId;
	public long answerId;
}
