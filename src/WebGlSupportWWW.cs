/*
 * Wraps either Unity's WWW or a JsLibWWW component behind one interface. webMode is fixed at
 * construction and chooses the backend: the bool constructor picks either one, while the upload
 * constructor always uses JsLibWWW. Every property and Dispose forwards to the backend that was
 * created. The other backend stays null. In standard mode the request's fields and binary data are
 * packed into a WWWForm, and its headers are merged into the request's headers before sending.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A wrapper for WWW that supports webgl via native js lib.
/// </summary>
public class WebGlSupportWWW
{
    private WWW www;
    private JsLibWWW jsLibWWW;
    private bool webMode;

    /// <summary>
    /// The js-lib path creates its component and sends immediately. The standard path starts the
    /// transfer inside CreateWWW when the WWW is constructed.
    /// </summary>
    public WebGlSupportWWW(BaseRequest request, bool webMode)
    {
        this.webMode = webMode;

        if (webMode)
        {
            CreateJsLibWWW(request);
            jsLibWWW.Send(request);
        }
        else
        {
            CreateWWW(request);
        }
    }

    /// <summary>
    /// Upload always uses js-lib mode and sends the request's file under uploadFileKey.
    /// </summary>
    public WebGlSupportWWW(BaseRequest request, string uploadFileKey)
    {
        webMode = true;
        CreateJsLibWWW(request);
        jsLibWWW.Upload(request, uploadFileKey);
    }
    
    public bool WebMode
    {
        get
        {
            return webMode;
        }
    }

    /// <summary>
    /// Null in js-lib mode. RequestResponse passes it to UnityCookies.
    /// </summary>
    public WWW StandardWWW { get { return www; } }
    public JsLibWWW JsLibWWW { get { return jsLibWWW; } }

    /// <summary>
    /// Each property reads from whichever backend webMode selected.
    /// </summary>
    public float progress { get { return webMode ? jsLibWWW.progress : www.progress; } }
    public bool isDone { get { return webMode ? jsLibWWW.isDone : www.isDone; } }
    public string error { get { return webMode ? jsLibWWW.error : www.error; } }
    public string text { get { return webMode ? jsLibWWW.text : www.text; } }
    public Dictionary<string, string> responseHeaders { get { return webMode ? jsLibWWW.responseHeaders : www.responseHeaders; } }
    public byte[] bytes { get { return webMode ? jsLibWWW.bytes : www.bytes; } }

    private void CreateWWW(BaseRequest request)
    {
        // Stays null when there are no fields or binary data, so no body is sent.
        WWWForm form = null;

        // A form is built only when there is at least one string field or binary item.
        if (request.fields.Count > 0 || request.binaryData.Count > 0)
        {
            form = new WWWForm();

            foreach (KeyValuePair<string, string> kvp in request.fields)
            {
                form.AddField(kvp.Key, kvp.Value);
            }

            foreach (BaseRequest.BinaryData binaryData in request.binaryData)
            {
                // Chooses the most specific AddBinaryData overload the item supports. A mime type
                // also requires the file name, and a name alone gets the default type.
                if (binaryData.mimeType != null)
                {
                    form.AddBinaryData(binaryData.fieldName, binaryData.contents, binaryData.fileName, binaryData.mimeType);
                }
                else if (binaryData.fileName != null)
                {
                    form.AddBinaryData(binaryData.fieldName, binaryData.contents, binaryData.fileName);
                }
                else
                {
                    form.AddBinaryData(binaryData.fieldName, binaryData.contents);
                }
            }
        }

        if (form != null)
        {
            // Form headers are written into request.headers itself, so they stay on the request
            // and replace same-named headers.
            foreach(KeyValuePair<string, string> kvp in form.headers)
            {
                request.headers[kvp.Key] = kvp.Value;
            }
        }

        // A non-null body makes WWW send a POST; without a form the request is a GET.
        www = new WWW(request.url, form != null ? form.data : null, request.headers);
    }

    private void CreateJsLibWWW(BaseRequest request)
    {
        // Named after the request id, so each request gets its own GameObject.
        GameObject requestJsLibWWW = new GameObject("JsLibRequest_"+request.id);
        jsLibWWW = requestJsLibWWW.AddComponent<JsLibWWW>();
    }

    /// <summary>
    /// Disposes only the backend in use, matching the choice made at construction.
    /// </summary>
    public void Dispose()
    {
        if (webMode)
        {
            jsLibWWW.Dispose();
        }
        else
        {
            www.Dispose();
        }
    }
}
