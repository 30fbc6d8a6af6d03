using Push;

/// <summary>
/// Gets this device's push notification token.
/// </summary>
public class PushController
{
	public void Init(ValueChangedCallback callback)
	{
		PushService.RequestToken((string token) =>
		{
			Logger.Log("Push token " + token);
			callback(new StringValueArgs(token));
		});
	}
}
