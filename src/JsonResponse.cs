using UnityEngine;
using SimpleJSON;

/// <summary>
/// Represents a response that retrieves its content in the JSON format.
/// </summary>
public class JsonResponse : RequestResponse
{
    #region Private fields

    /// <summary>
    /// Parsed Json content of the response.
    /// </summary>
    private JSONNode jsonContent;

    #endregion

    #region Constructors

    /// <summary>
    /// Constructs the new instance of <see cref="JsonResponse"/>.
    /// </summary>
    /// <param name="www">Associated <see cref="WWW"/> object.</param>
    public JsonResponse(BaseRequest request, WebGlSupportWWW www) : base(request, www)
    {
        // The whole body is logged, including any token or personal data a server returns.
        Logging.Log(Logging.Default, "JsonResponse: "+www.text);
        try
        {
            // A parse failure is caught below rather than thrown, so a malformed body never
            // reaches errorCallback.
            this.jsonContent = JSON.Parse(www.text);
        }
        catch (System.Exception e)
        {
            Logging.Log(Logging.Default, "Json response parse error: " + e.Message);
            // On a parse exception the content becomes an empty object, so AsObject is non-null
            // and AsArray is null.
            this.jsonContent = new JSONObject();
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the parsed JSON content of the response.
    /// </summary>
    public JSONNode JsonContent { get { return jsonContent; } }

    /// <summary>
    /// Gets the Json content as array, or returns null if the response content is not a JSON array.
    /// </summary>
    public JSONArray AsArray { get { return jsonContent as JSONArray; } }

    /// <summary>
    /// Gets the Json content as an object, or returns null if the response content is not a JSON object.
    /// </summary>
    public JSONObject AsObject { get { return jsonContent as JSONObject; } }

    #endregion
}
