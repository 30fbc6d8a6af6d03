/*
 * A singleton MonoBehaviour, found in the scene or created on first use, that runs coroutines for
 * code that has none of its own. It can run a delegate after a delay or start a coroutine built
 * from a template with a callback.
 */
using System.Collections;
using UnityEngine;

public class DelayManager : MonoBehaviour
{
	protected static DelayManager _instance;
	
	public static DelayManager instance
	{
		get
		{
			if (_instance == null)
			{
				// Reuses a DelayManager already in the scene before creating a new GameObject for
				// one.
				_instance = FindObjectOfType<DelayManager>();
				if (_instance == null)
				{
					_instance = new GameObject("DelayManager").AddComponent<DelayManager>();
				}
			}
			
			return _instance;
		}
	}
	
	public static void RunActionWithDelay(DelayAction action, float delay)
	{
		instance.StartCoroutine(instance.DelayedActionCoroutine(action, delay));
	}
	
	public IEnumerator DelayedActionCoroutine(DelayAction action, float delay)
	{
		// With zero delay the action runs synchronously inside StartCoroutine, in the calling
		// frame, not one frame later.
		if (delay == 0f)
		{
			if (action != null)
			{
				action();
			}
			
			yield return true;
		}
		else
		{
			yield return new WaitForSeconds(delay);
			
			if (action != null)
			{
				action();
			}
		}
	}

	public static void RunCoroutine(CoroutineTemplate template, ValueChangedCallback callback)
	{
		instance.StartCoroutine(template(callback));
	}
}
