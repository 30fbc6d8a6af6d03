/// <summary>
/// Void callback that receives a ToggleAnimator instance as its only argument.
/// </summary>
public delegate void ToggleCallback(ToggleAnimator toggle);
