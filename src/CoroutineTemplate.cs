/// <summary>
/// Produces an IEnumerator from a ValueChangedCallback, which receives NetworkEventArgs values.
/// </summary>
public delegate System.Collections.IEnumerator CoroutineTemplate(ValueChangedCallback callback);
