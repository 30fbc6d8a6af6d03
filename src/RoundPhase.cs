/// <summary>
/// Round phases; None is minus one, so default(RoundPhase) is Answering, not None.
/// </summary>
public enum RoundPhase{
    Answering,
    Judging,
	Aftermath,
	None = -1
}
