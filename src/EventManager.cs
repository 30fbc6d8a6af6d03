/*
 * Routes game events through a static table of multicast delegates: SubscribeForEvent appends a
 * callback to the event's chain, and OnEvent logs the event with its label and data, then calls
 * that chain with the data.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Game-wide events: subscribers of an event get its parameters; every event is logged.
/// </summary>
public class EventManager
{
	protected static Dictionary<GameEvent, GameEventDelegate> subscribers = new Dictionary<GameEvent, GameEventDelegate>();

	public static void SubscribeForEvent(GameEvent gameEvent, GameEventDelegate callback)
	{
		GameEventDelegate current;
		subscribers.TryGetValue(gameEvent, out current);
		// A missing entry leaves current null, and null plus callback is just callback; adding the
		// same callback twice makes it run twice.
		subscribers[gameEvent] = current + callback;
	}

	public static void OnEvent(GameEvent gameEvent, Dictionary<string, object> data = null, string label = "")
	{
		// Subscribers always get a dictionary, empty when none was passed.
		if (data == null)
		{
			data = new Dictionary<string, object>();
		}

		StringBuilder line = new StringBuilder("Event " + gameEvent);
		if (label != string.Empty)
		{
			line.Append(" (" + label + ")");
		}
		foreach (KeyValuePair<string, object> kv in data)
		{
			line.Append(" " + kv.Key + "=" + kv.Value);
		}
		Logger.Log(line.ToString());

		GameEventDelegate callback;
		if (subscribers.TryGetValue(gameEvent, out callback) && callback != null)
		{
			callback(data);
		}
	}
}
