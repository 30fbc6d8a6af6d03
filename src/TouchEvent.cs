/// <summary>
/// Touch phases; None is zero and the default, followed by start, move and end.
/// </summary>
public enum TouchEvent{
    None,
    TouchStart,
    TouchMove,
    TouchEnd,
}
