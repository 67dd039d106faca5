/// <summary>
/// Lifecycle states an asynchronous task can be in, from not started to finished.
/// </summary>
public enum AsyncTaskStatus {

	None, Ready, Executing, Cancelled, Error, Success

}
