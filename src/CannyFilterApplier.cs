/*
 * Turns a source sprite into a black-on-white edge sprite with Canny edge detection, either on
 * luminance or by merging edges found per color channel. Property setters store a parameter, raise
 * its event and set a dirty flag. LateUpdate then runs Apply only while auto-apply is on and
 * something has changed. Apply clears the flag, picks the grayscale or RGB detector and wraps the
 * byte image in a texture and sprite that reuse the source's pivot and pixels-per-unit. It then
 * publishes that sprite and a normalized median point of the edge pixels.
 */
using UnityEngine;
using UnityEngine.Events;

public class CannyFilterApplier : MonoBehaviour
{
    #region Source and Result
    [Header("Parameters")]

    [SerializeField] private Sprite source;  // the source used to compute the edges
    [SerializeField] private Sprite result; // the edges result
    #endregion

    #region Common Parameters
    /// <summary>
    /// Blur radius passed unchanged to every Canny detection call; the inspector slider keeps it
    /// between 0 and 10.
    /// </summary>
    [SerializeField][Range(0, 10)] private float blurRadius = 3.0f; 
    /// <summary>
    /// Both thresholds are cast to byte when handed to the detector; the property setters clamp
    /// them to 0..255, so the cast keeps the value.
    /// </summary>
    [SerializeField] private int lowerThreshold = 5;
    [SerializeField] private int upperThreshold = 30;
    [SerializeField] private bool autoApply;
    #endregion

    #region RGB Specific Parameters
    /// <summary>
    /// When set, Apply merges the edges found separately in the red, green and blue channels
    /// instead of using luminance.
    /// </summary>
    [SerializeField] private bool rgb;
    #endregion

    #region Events
    [Header("Events")]

    public SpriteEvent onSourceChanged = new SpriteEvent();
    public SpriteEvent onResultChanged = new SpriteEvent();
    public IntEvent onLowerThresholdChanged = new IntEvent();
    public IntEvent onUpperThresholdChanged = new IntEvent();
    public BoolEvent onAutoApplyChanged = new BoolEvent();
    #endregion

    #region Temp
    /// <summary>
    /// Receives the median of the edge pixels as fractions of width and height after each Apply.
    /// </summary>
    [Header("Temp")]
    public Vector2Event onResultMedianChanged = new Vector2Event();
    #endregion

    #region Accessors
    public Sprite Source
    {
        get => source;
        set
        {
            // Assigning the same sprite does nothing, so listeners are not notified and no
            // recompute is scheduled.
            if (value != source)
            {
                source = value;
                dirty = true;
                onSourceChanged.Invoke(value);
            }
        }
    }

    public Sprite Result
    {
        get => result;
        // Only Apply replaces the result, and listeners hear of it only when the sprite reference
        // actually changes.
        private set
        {
            if (value != result)
            {
                result = value;
                onResultChanged.Invoke(value);
            }
        }
    }

    public int LowerThreshold
    {
        get => lowerThreshold;
        set
        {
            // The value is clamped before the comparison: setting 300 stores 255 and setting -4
            // stores 0, and the event fires only if the clamped value differs from the stored one.
            value = Mathf.Clamp(value, 0, 255);
            if (value != lowerThreshold)
            {
                lowerThreshold = value;
                dirty = true;
                onLowerThresholdChanged.Invoke(value);
            }
        }
    }

    public int UpperThreshold
    {
        get => upperThreshold;
        set
        {
            value = Mathf.Clamp(value, 0, 255);
            if (value != upperThreshold)
            {
                upperThreshold = value;
                dirty = true;
                onUpperThresholdChanged.Invoke(value);
            }
        }
    }

    public bool AutoApply
    {
        get => autoApply;
        set
        {
            if (value != autoApply)
            {
                autoApply = value;
                onAutoApplyChanged.Invoke(value);
                // Turning auto-apply on forces a recompute on the next LateUpdate even if nothing
                // else changed; turning it off leaves the flag as it is.
                if (autoApply)
                {
                    dirty = true;
                }
            }
        }
    }
    #endregion

    #region Private
    /// <summary>
    /// Starts true, so the first LateUpdate with auto-apply on produces a result.
    /// </summary>
    private bool dirty = true;
    #endregion

    #region Functions

    /// <summary>
    /// Inspector edits bypass the property setters, so every field is re-announced to listeners and
    /// a recompute is requested.
    /// </summary>
    private void OnValidate()
    {
        dirty = true;
        onSourceChanged.Invoke(source);
        onResultChanged.Invoke(result);
        onLowerThresholdChanged.Invoke(lowerThreshold);
        onUpperThresholdChanged.Invoke(upperThreshold);
        onAutoApplyChanged.Invoke(autoApply);
    }

    private void LateUpdate()
    {
        if (autoApply && dirty)
        {
            Apply();
        }
    }

    public void Apply()
    {
        // Cleared before the early return, so a null source gives a null result once instead of
        // being retried every frame.
        dirty = false;

        if (source == null)
        {
            Result = null;
            return;
        }

        byte[,] array = rgb ? DetectRGBCannyEdges(source) : DetectGrayScaleCannyEdges(source);
        Texture2D texture = Pulp.ImageUtils.CreateTexture(array, TextureFormat.ARGB32, true, true);

        // The sprite covers the whole texture and copies the source's normalized pivot and
        // pixels-per-unit, so it lines up with the source when shown in its place.
        Result = Sprite.Create(texture,
            new Rect(0, 0, texture.width, texture.height), Pulp.ImageUtils.GetNormalizedPivot(source), source.pixelsPerUnit);

        // temp
        int xMedian = Pulp.ImageUtils.GetMedian(array, 0, b => b < 128 ? 1.0f : 0.0f);
        // Edge pixels are 0 and background 255, so a weight of 1 below 128 selects only edges.
        // Dividing by the array size gives a 0..1 position: an x median of 64 in a 256-wide image
        // gives 0.25.
        int yMedian = Pulp.ImageUtils.GetMedian(array, 1, b => b < 128 ? 1.0f : 0.0f);
        onResultMedianChanged.Invoke(new Vector2((float)xMedian / array.GetLength(0), (float)yMedian / array.GetLength(1)));
    }

    /// <summary>
    /// Detect edges from a sprite by using the luminance of each pixel
    /// </summary>
    public byte[,] DetectGrayScaleCannyEdges(Sprite source)
    {
        byte[,] luminance = Pulp.ImageUtils.ToLuminance(source.texture, source.textureRect);

        bool[,] edges = Pulp.ImageUtils.DetectCannyEdges(luminance, false,
            blurRadius, (byte)lowerThreshold, (byte)upperThreshold, false);

        int width = luminance.GetLength(0);
        int height = luminance.GetLength(1);

        // The luminance array doubles as the output buffer: each cell becomes 0 on an edge and 255
        // elsewhere, so no second array is allocated.
        for (int x = width - 1; x >= 0; --x)
        {
            for (int y = height - 1; y >= 0; --y)
            {
                luminance[x, y] = edges[x, y] ? (byte)0 : (byte)255;
            }
        }

        return luminance;
    }

    /// <summary>
    /// Detect edges from a sprite by combining the detected edges from each R,G and B channels.
    /// </summary>
    public byte[,] DetectRGBCannyEdges(Sprite source)
    {
        byte[,] r = Pulp.ImageUtils.ToRed(source.texture, source.textureRect);
        bool[,] rEdges = Pulp.ImageUtils.DetectCannyEdges(r, false,
            blurRadius, (byte)lowerThreshold, (byte)upperThreshold, false);

        byte[,] g = Pulp.ImageUtils.ToGreen(source.texture, source.textureRect);
        bool[,] gEdges = Pulp.ImageUtils.DetectCannyEdges(g, false,
            blurRadius, (byte)lowerThreshold, (byte)upperThreshold, false);

        byte[,] b = Pulp.ImageUtils.ToBlue(source.texture, source.textureRect);
        bool[,] bEdges = Pulp.ImageUtils.DetectCannyEdges(b, false,
            blurRadius, (byte)lowerThreshold, (byte)upperThreshold, false);

        // All three channel arrays come from the same texture rect, so the red dimensions serve
        // for all; a pixel turns black if any channel reports an edge there.
        int width = r.GetLength(0);
        int height = r.GetLength(1);
        byte[,] result = new byte[width, height];

        for (int x = width - 1; x >= 0; --x)
        {
            for (int y = height - 1; y >= 0; --y)
            {
                result[x, y] = (rEdges[x, y] || gEdges[x, y] || bEdges[x, y]) ? (byte)0 : (byte)255;
            }
        }

        return result;
    }
    #endregion
}
