using UnityEngine;

/// <summary>
/// Reports the launch and every return to the app; a return caused by a full-screen ad is skipped
/// once (the ad code sets IgnorePause when it shows one).
/// </summary>
public class PauseWatcher : MonoBehaviour
{
	public static bool IgnorePause;

	void Start()
	{
		EventManager.OnEvent(GameEvent.GameLaunched);
	}

	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			return;
		}

		if (IgnorePause)
		{
			IgnorePause = false;
			return;
		}

		EventManager.OnEvent(GameEvent.GameRestored);
	}
}
