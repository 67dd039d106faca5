/*
 * TextRequest is a Request whose body is read as plain text. Create builds one with its callbacks
 * set, and CreateResponse wraps the completed www in a TextResponse.
 */
using UnityEngine;

/// <summary>
/// Represents a request that retrieves response in the text format.
/// </summary>
public class TextRequest : Request<TextResponse>
{
    #region Constructors

    public TextRequest(string url, float timeout) : base(url, timeout)
    {
    }

    /// <summary>
    /// Sets only the finish and error callbacks. The progress callback and execution mode keep
    /// their defaults.
    /// </summary>
    public static TextRequest Create(string url, float timeout,
                                     Request<TextResponse>.FinishCallback successCallback,
                                     Request<TextResponse>.ErrorCallback errorCallback)
    {
        return new TextRequest(url, timeout)
        {
            finishCallback = successCallback,
            errorCallback = errorCallback
        };
    }

    #endregion

    protected override TextResponse CreateResponse()
    {
        return new TextResponse(this, www);
    }
}
