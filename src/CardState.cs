/// <summary>
/// Card states; InHand is zero, so default(CardState) is InHand.
/// </summary>
public enum CardState {
  InHand,
  Dragged,
  Played,
  Dealing,
  Disabled
}
