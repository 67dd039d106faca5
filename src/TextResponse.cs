using UnityEngine;

/// <summary>
/// Represents a response that retrieves its response in the text fromat.
/// </summary>
public class TextResponse : RequestResponse
{
    #region Public fields

    /// <summary>
    /// Response content.
    /// </summary>
    public string Text { get; private set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Constructs the instance of <see cref="TextResponse"/>.
    /// </summary>
    /// <param name="www">The reference to <see cref="WebGlSupportWWW"/>.</param>
    public TextResponse(BaseRequest request, WebGlSupportWWW www)
                                : base(request, www)
    {
        Text = www.text;
        // Logs the full body, including any sensitive content.
        Logging.Log(Logging.Default, "TextResponse: " + Text);
    }

    #endregion
}
