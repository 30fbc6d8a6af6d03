/// <summary>
/// Void callback that receives one NetworkEventArgs; CoroutineTemplate takes this type.
/// </summary>
public delegate void ValueChangedCallback(NetworkEventArgs changedValue);
