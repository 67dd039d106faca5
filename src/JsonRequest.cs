/*
 * JsonRequest is a Request whose body is read as JSON. Create builds one with its finish and error
 * callbacks already set. When Request.Execute completes without error, it calls CreateResponse to
 * wrap the finished www in a JsonResponse.
 */
using UnityEngine;

/// <summary>
/// Represents a request that retrieves response in JSON format.
/// </summary>
public class JsonRequest : Request<JsonResponse>
{
    #region Constructors

    public JsonRequest(string url, float timeout) : base(url, timeout)
    {
    }

    /// <summary>
    /// Object-initializer shorthand for a new request with both callbacks set. The progress
    /// callback and execution mode keep their defaults.
    /// </summary>
    public static JsonRequest Create(string url, float timeout,
                                     Request<JsonResponse>.FinishCallback successCallback,
                                     Request<JsonResponse>.ErrorCallback errorCallback)
    {
        return new JsonRequest(url, timeout)
                   {
                       finishCallback = successCallback,
                       errorCallback = errorCallback
                   };
    }

    #endregion

    /// <summary>
    /// Request.Execute calls this only after www has completed with no error, so the response reads
    /// a finished transfer.
    /// </summary>
    protected override JsonResponse CreateResponse()
    {
        return new JsonResponse(this, www);
    }
}
