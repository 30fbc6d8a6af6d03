/// <summary>
/// One answer card of a deck.
/// </summary>
public class CardInfo
{
	public long id;
	public string textEn;
}
