/*
 * Produces a recolored copy of a source sprite in which each pixel keeps only the chosen hue,
 * saturation and value components, with the others forced to 1. Setters store a flag, raise its
 * event and mark the component dirty. LateUpdate calls Apply while auto-apply is on and the dirty
 * flag is set. Apply converts the source to a pixel grid, transforms it in place, and publishes a
 * new sprite that shares the source's pivot and pixels-per-unit.
 */
using UnityEngine;
using UnityEngine.Events;


public class HSVFilterApplier : MonoBehaviour
{
    #region Source and Result
    [Header("Parameters")]

    [SerializeField] private Sprite source;  // the source used to compute the edges
    [SerializeField] private Sprite result; // the edges result
    #endregion

    #region Parameters
    [SerializeField] private bool keepHue;
    [SerializeField] private bool keepSaturation;
    [SerializeField] private bool keepValue;
    [SerializeField] private bool autoApply;
    #endregion

    #region Events
    [Header("Events")]

    public SpriteEvent onSourceChanged = new SpriteEvent();
    public SpriteEvent onResultChanged = new SpriteEvent();
    public BoolEvent onKeepHueChanged = new BoolEvent();
    public BoolEvent onKeepSaturationChanged = new BoolEvent();
    public BoolEvent onKeepValueChanged = new BoolEvent();
    public BoolEvent onAutoApplyChanged = new BoolEvent();
    #endregion

    #region Accessors
    public Sprite Source
    {
        get => source;
        set
        {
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
        private set
        {
            if (value != result)
            {
                result = value;
                onResultChanged.Invoke(value);
            }
        }
    }

    public bool KeepHue
    {
        get => keepHue;
        set
        {
            if (value != keepHue)
            {
                keepHue = value;
                onKeepHueChanged.Invoke(value);
                dirty = true;
            }
        }
    }

    public bool KeepSaturation
    {
        get => keepSaturation;
        set
        {
            if (value != keepSaturation)
            {
                keepSaturation = value;
                onKeepSaturationChanged.Invoke(value);
                dirty = true;
            }
        }
    }

    public bool KeepValue
    {
        get => keepValue;
        set
        {
            if (value != keepValue)
            {
                keepValue = value;
                onKeepValueChanged.Invoke(value);
                dirty = true;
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
                if (autoApply)
                {
                    dirty = true;
                }
            }
        }
    }
    #endregion

    #region Private
    private bool dirty = true;
    #endregion

    #region Functions

    /// <summary>
    /// Re-announces source, result and auto-apply after inspector edits and schedules a recompute,
    /// because those edits bypass the setters.
    /// </summary>
    private void OnValidate()
    {
        dirty = true;
        onSourceChanged.Invoke(source);
        onResultChanged.Invoke(result);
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
        // Cleared before the null check, so a missing source gives a null result once rather than
        // every frame.
        dirty = false;

        if(source == null)
        {
            Result = null;
            return;
        }

        Color32[,] array = ApplyTo(source);
        // The identity converter passes each Color32 into the texture unchanged.
        Texture2D texture = Pulp.ImageUtils.CreateTexture(array, c => c, TextureFormat.ARGB32, true, true);

        Result = Sprite.Create(texture, 
            new Rect(0, 0, texture.width, texture.height), Pulp.ImageUtils.GetNormalizedPivot(source), source.pixelsPerUnit);
    }

    private Color32[,] ApplyTo(Sprite source)
    {
        Color32[,] array = Pulp.ImageUtils.CreateImage(source);

        // With all three components kept, the conversion would change nothing, so the pixels are
        // returned directly.
        if (keepHue && keepSaturation && keepValue)
        {
            return array;
        }

        int width = array.GetLength(0);
        int height = array.GetLength(1);
        for(int x = width - 1; x >= 0; --x)
        {
            for(int y = height - 1; y >= 0; --y)
            {
                // Color32 converts implicitly to Color, giving the 0..1 channels RGBToHSV expects.
                Color color = array[x, y];
                Color.RGBToHSV(color, out float hue, out float saturation, out float value);
                // Dropped components become 1, their maximum. Keeping only hue turns a dark red
                // (0.5, 0, 0), which has hue 0, saturation 1 and value 0.5, into pure red (1, 0,
                // 0).
                color = Color.HSVToRGB((keepHue ?  hue : 1.0f), (keepSaturation ? saturation : 1.0f), (keepValue ? value : 1.0f));
                array[x, y] = color;
            }
        }

        return array;
    }
    #endregion
}
