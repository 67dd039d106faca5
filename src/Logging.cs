/// <summary>
/// Holds the process-wide default logger and extension shortcuts that forward a message to
/// ILogger.Log at a fixed level, which is Info when the method names none.
/// </summary>
public static class Logging
{
	/// <summary>
	/// Starts at LogLevel.All; LoggerConfig replaces it when it is enabled or validated.
	/// </summary>
	public static ILogger Default = new UnityLogger(LogLevel.All);

	public static void LogTrace(this ILogger logger, string message, object refObject)
	{
		logger.Log(message, LogLevel.Trace, refObject);
	}
	
	public static void LogDebug(this ILogger logger, string message, object refObject)
	{
		logger.Log(message, LogLevel.Debug, refObject);
	}
	
	public static void Log(this ILogger logger, string message, object refObject = null)
	{
		logger.Log(message, LogLevel.Info, refObject);
	}
	
	public static void LogWarning(this ILogger logger, string message, object refObject)
	{
		logger.Log(message, LogLevel.Warn, refObject);
	}
	
	public static void LogError(this ILogger logger, string message, object refObject)
	{
		logger.Log(message, LogLevel.Error, refObject);
	}
	
	public static void LogFatal(this ILogger logger, string message, object refObject)
	{
		logger.Log(message, LogLevel.Fatal, refObject);
	}


	/// <summary>
	/// Prefixes the message with the full type name in brackets, e.g.
	/// Log&lt;Pulp.LocalizedString&gt;("ready") sends "[Pulp.LocalizedString] ready" at Info.
	/// </summary>
	public static void Log<T>(this ILogger logger, string message, object refObject)
	{
		logger.Log("[" + typeof(T) + "] " + message, LogLevel.Info, refObject);
	}
}
