// Stand-in for the device's push notification service: hands back this device's token,
// "push_token_" and 32 random hex digits, made once per run, at once inside the call.
using System;

namespace Push
{
	public static class PushService
	{
		static string token;

		public static void RequestToken(Action<string> callback)
		{
			if (token == null) token = "push_token_" + Guid.NewGuid().ToString("N");
			UnityEngine.Debug.Log("[push stand-in] token " + token);
			callback(token);
		}
	}
}
