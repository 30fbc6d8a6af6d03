using UnityEngine;

/// <summary>
/// Writes to the engine log; shownType picks which LoggingType is written (ALL writes every one).
/// </summary>
public class Logger
{
	public static LoggingType shownType = LoggingType.ALL;

	protected static bool IsShown(LoggingType type)
	{
		return shownType == LoggingType.ALL || shownType == type;
	}

	public static void Log(object message, LoggingType type = LoggingType.Regular)
	{
		if (IsShown(type))
		{
			Debug.Log(message);
		}
	}

	public static void LogWarning(object message, LoggingType type = LoggingType.Regular)
	{
		if (IsShown(type))
		{
			Debug.LogWarning(message);
		}
	}

	public static void LogError(object message, LoggingType type = LoggingType.Regular)
	{
		if (IsShown(type))
		{
			Debug.LogError(message);
		}
	}
}
