/// <summary>
/// Log levels whose implicit values rise from Off at 0 to All at 7.
/// </summary>
public enum LogLevel
{
	Off, Fatal, Error, Warn, Info, Debug, Trace, All
}
