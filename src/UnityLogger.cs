/*
 * Forwards log messages whose level is not above a maximum to Unity's console, choosing Debug.Log,
 * LogWarning or LogError by level.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class UnityLogger : ILogger
{
	public UnityLogger(LogLevel maximumLogLevel)
	{
		MaximumLogLevel = maximumLogLevel;
	}

	#region ILogger
	public LogLevel MaximumLogLevel
	{
		get;
		set;
	}

	public void Log(string message, LogLevel level, object refObject)
	{
		if(level > MaximumLogLevel)
		{
			return;
		}

		switch(level)
		{
			case LogLevel.Info:
			case LogLevel.Trace:
			case LogLevel.Debug:
				// refObject becomes the console context only when it is a UnityEngine.Object; any
				// other value passes null.
				Debug.Log(message, refObject as Object);
				break;

			case LogLevel.Warn:
				Debug.LogWarning(message, refObject as Object);
				break;

			case LogLevel.Fatal:
			case LogLevel.Error:
				Debug.LogError(message, refObject as Object);
				break;
		}
	}
#endregion
}
