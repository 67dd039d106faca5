/*
 * Logging sink that exposes a maximum log level and accepts messages with a level and a reference
 * object.
 */
using UnityEngine;

public interface ILogger {
	
	LogLevel MaximumLogLevel {
		get;
	}

	void Log(string message, LogLevel level, object refObject);

}
