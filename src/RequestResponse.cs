using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class for request reponses.
/// </summary>
public class RequestResponse
{
    #region Public fields

    /// <summary>
    /// The request which caused the response.
    /// </summary>
    public readonly BaseRequest request;

    /// <summary>
    /// Response headers.
    /// </summary>
    public readonly Dictionary<string, string> headers;

    #endregion

    #region Public methods

    /// <summary>
    /// Constructs the request response.
    /// </summary>
    /// <param name="www">The <see cref="WebGlSupportWWW"/> used to obtain the response.</param>
    public RequestResponse(BaseRequest request, WebGlSupportWWW www)
    {
        this.request = request;
        this.headers = www.responseHeaders;
        // Overwrites any SET-COOKIE header; StandardWWW is null in JS-lib mode.
        this.headers["SET-COOKIE"] = UnityCookies.GetRawCookieString(www.StandardWWW);
    }

    #endregion
}
