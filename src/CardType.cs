/// <summary>
/// The two card kinds; Question is zero and the default value.
/// </summary>
public enum CardType {
  Question,
  Answer,
}
