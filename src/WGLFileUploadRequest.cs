/*
 * Request that uploads a file through the JavaScript library path and reads the reply as JSON. It
 * overrides CreateWWW so sending always uses the upload constructor of WebGlSupportWWW.
 */
using UnityEngine;

public class WGLFileUploadRequest : Request<JsonResponse>
{
    /// <summary>
    /// Form key under which the uploaded file is sent.
    /// </summary>
    public string fileKey = "file-1";

    public WGLFileUploadRequest(string url, float timeout) : base(url, timeout)
    {
    }

    public static WGLFileUploadRequest Create(string url, float timeout,
                                     Request<JsonResponse>.FinishCallback successCallback,
                                     Request<JsonResponse>.ErrorCallback errorCallback)
    {
        return new WGLFileUploadRequest(url, timeout)
        {
            finishCallback = successCallback,
            errorCallback = errorCallback
        };
    }

    /// <summary>
    /// Skips the base execution-mode switch. The upload constructor always runs in js-lib mode.
    /// </summary>
    protected override void CreateWWW()
    {
        www = new WebGlSupportWWW(this, fileKey);
    }

    protected override JsonResponse CreateResponse()
    {
        return new JsonResponse(this, www);
    }
}
