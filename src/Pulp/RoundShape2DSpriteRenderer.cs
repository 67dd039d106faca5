/*
 * Renders a RoundShape2D into a sprite. On Refresh it destroys the previous sprite and its
 * texture, fills a width×height pixel grid with the background colour, optionally draws links and
 * then contours, and builds a sprite whose pivot is relativeOrigin and whose scale makes the image
 * height span imageHeightInUnits world units. Property setters, inspector edits in play mode and
 * the shape's value-change event never rebuild directly; they call
 * RefreshablesRefresherUtils.SetDirty. registeredShape tracks which shape currently has
 * OnShapeChange attached, so the subscription can follow shape swaps and enable/disable.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
  public class RoundShape2DSpriteRenderer : MonoBehaviour, IRefreshable
  {
    [Header("Shape")]
    [SerializeField]
    private RoundShape2D shape = default;
    /// <summary>
    /// The shape whose ValueChangeEvent currently holds OnShapeChange. StartListening compares it
    /// with shape so the same shape is never subscribed twice.
    /// </summary>
    private RoundShape2D registeredShape = null;

    [Header("Positioning Parameters")]
    [SerializeField]
    private Vector2 relativeOrigin = new Vector2(0.5f, 0.5f);
    [SerializeField]
    private float imageHeightInUnits = 2.0f;
    [Header("Display Parameters")]
    [SerializeField]
    private int width = default;
    [SerializeField]
    private int height = default;
    [Space]
    [SerializeField]
    private Color32 backgroundColor = Color.clear;
    [Space]
    [SerializeField]
    private bool drawContours = true;
    [SerializeField]
    private Color32 contourColor = Color.black;
    [Space]
    [SerializeField]
    private bool drawLinks = false;
    [SerializeField]
    private Color32 linksColor = Color.black;

    /// <summary>
    /// Owned by this component: it and its texture are destroyed before each rebuild.
    /// </summary>
    private Sprite shapeSprite = null;
    
    [Header("Refresh Parameters")]
    [SerializeField]
    public bool autoRefresh = true;
    
    [Header("Events")]
    public SpriteEvent onRefresh = new SpriteEvent();
    
    // ========================== RUNTIME CALLBAKCS ========================== //

    private void OnEnable()
    {
      // OnDisable drops the listener, so enabling must subscribe again.
      StartListening();
    }

    private void OnDisable()
    {
      StopListening();
    }

    private void OnValidate()
    {
      // Inspector edits outside play mode, or on an inactive object, do not mark the renderer
      // dirty.
      if(autoRefresh && Application.isPlaying && isActiveAndEnabled)
      {
        RefreshablesRefresherUtils.SetDirty(this);
      }
    }

    // ========================== Setter & Getter ========================== //

    public RefreshTime RefreshTime => RefreshTime.LateUpdate;

    public RoundShape2D Shape
    {
      get { return shape; }
      set
      {
        // This is a reference comparison. Reassigning the same instance does nothing, so content
        // changes must arrive through the shape's event.
        if(value == shape)
        {
          return;
        }
        shape = value;

        // Moves the subscription from the old shape to the new one. With null it only
        // unsubscribes.
        StartListening();

        if(autoRefresh)
        {
          RefreshablesRefresherUtils.SetDirty(this);
        }
      }
    }

    public Vector2 RelativeOrigin
    {
      get { return relativeOrigin; }
      set
      {
        if(value == relativeOrigin)
        {
          return;
        }
        relativeOrigin = value;

        if(autoRefresh)
        {
          RefreshablesRefresherUtils.SetDirty(this);
        }
      }
    }

    public float ImageHeightInUnits
    {
      get { return imageHeightInUnits; }
      set
      {
        if(value == imageHeightInUnits)
        {
          return;
        }
        imageHeightInUnits = value;

        if(autoRefresh)
        {
          RefreshablesRefresherUtils.SetDirty(this);
        }
      }
    }

    public int Width
    {
      get { return width; }
      set
      {
        if(value == width)
        {
          return;
        }
        width = value;

        if(autoRefresh)
        {
          RefreshablesRefresherUtils.SetDirty(this);
        }
      }
    }
    public int Height
    {
      get { return height; }
      set
      {
        if(value == height)
        {
          return;
        }
        height = value;

        if(autoRefresh)
        {
          RefreshablesRefresherUtils.SetDirty(this);
        }
      }
    }

    public Color32 BackgroundColor
    {
      get { return backgroundColor; }
      set
      {
        if(value.Equals(backgroundColor))
        {
          return;
        }
        backgroundColor = value;

        if(autoRefresh)
        {
          RefreshablesRefresherUtils.SetDirty(this);
        }
      }
    }

    public bool DrawContours
    {
      get { return drawContours; }
      set
      {
        if(value == drawContours)
        {
          return;
        }
        drawContours = value;

        if(autoRefresh)
        {
          RefreshablesRefresherUtils.SetDirty(this);
        }
      }
    }
    public Color32 ContourColor
    {
      get { return contourColor; }
      set
      {
        if(value.Equals(contourColor))
        {
          return;
        }
        contourColor = value;

        if(autoRefresh)
        {
          RefreshablesRefresherUtils.SetDirty(this);
        }
      }
    }

    public bool DrawLinks
    {
      get { return drawLinks; }
      set
      {
        if(value == drawLinks)
        {
          return;
        }
        drawLinks = value;

        if(autoRefresh)
        {
          RefreshablesRefresherUtils.SetDirty(this);
        }
      }
    }
    public Color32 LinksColor
    {
      get { return linksColor; }
      set
      {
        if(value.Equals(linksColor))
        {
          return;
        }
        linksColor = value;

        if(autoRefresh)
        {
          RefreshablesRefresherUtils.SetDirty(this);
        }
      }
    }

    public bool AutoRefresh
    {
      get { return autoRefresh; }
      set
      {
        if(value == autoRefresh)
        {
          return;
        }
        autoRefresh = value;

        // Turning auto refresh on marks dirty at once, so edits made while it was off get drawn.
        // Turning it off marks nothing.
        if(autoRefresh)
        {
          RefreshablesRefresherUtils.SetDirty(this);
        }
      }
    }

    // ========================== PUBLIC METHODS ========================== //

    public void SetNullShape()
    {
      Shape = null;
    }

    public void MarkToRefresh()
    {
      // Unity's overloaded equality makes a destroyed component compare equal to null, so calls on
      // a destroyed renderer are ignored.
      if(this != null)
      {
        RefreshablesRefresherUtils.SetDirty(this);
      }
    }

    public void Refresh()
    {
      if(this == null || !isActiveAndEnabled)
      {
        return;
      }

      // Releasing first keeps at most one sprite and texture alive. If the branch below is
      // skipped, the sprite stays null.
      if(shapeSprite != null)
      {
        ReleaseObject(shapeSprite.texture);
        ReleaseObject(shapeSprite);
        shapeSprite = null;
      }

      if(shape != null && width > 0 && height > 0)
      {
        // Rounded to whole pixels: width 100 and x 0.5 give column 50.
        Vector2 origin = new Vector2(Mathf.Round(relativeOrigin.x * width), Mathf.Round(relativeOrigin.y * height));
        float pixelsPerUnit = height / imageHeightInUnits;
        Color32[,] image = ImageUtils.CreateImage(width, height, backgroundColor);

        // Links are drawn before contours, so contour pixels win where the two overlap.
        if(drawLinks)
        {
          ImageUtils.DrawRoundShapeLinks(image, shape, origin, pixelsPerUnit, linksColor);
        }

        if(drawContours)
        {
          ImageUtils.DrawRoundShapeContours(image, shape, origin, pixelsPerUnit, contourColor);
        }

        // The identity converter passes pixel colours through unchanged.
        Texture2D texture = ImageUtils.CreateTexture(image, (c)=>c);
        // The pivot is the same relativeOrigin used for origin, so the drawn origin sits on the
        // transform position.
        shapeSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), relativeOrigin, pixelsPerUnit);
      }
      else
      {
        shapeSprite = null;
      }

      // Listeners are also called with null when nothing could be drawn, such as a null shape or a
      // zero size.
      onRefresh.Invoke(shapeSprite);
    }

    // ========================== PRIVATE METHODS ========================== //

    private static void ReleaseObject(UnityEngine.Object obj)
    {
      // Destroy is used in play mode; edit mode needs DestroyImmediate, because Destroy is not
      // allowed there.
      if(Application.isPlaying)
      {
        Destroy(obj);
      }
      else
      {
        DestroyImmediate(obj);
      }
    }

    private void StartListening()
    {
      if(shape == registeredShape)
      {
        return;
      }
      StopListening();
      if(shape != null)
      {
        shape.ValueChangeEvent.AddListener(OnShapeChange);
        registeredShape = shape;
      }
    }

    private void StopListening()
    {
      if(registeredShape != null)
      {
        registeredShape.ValueChangeEvent.RemoveListener(OnShapeChange);
        registeredShape = null;
      }
    }

    // ========================== CALLBACKS ========================== //

    private void OnShapeChange()
    {
      // With auto refresh off, shape changes are not drawn until MarkToRefresh or a setter that
      // marks dirty.
      if(autoRefresh)
      {
        RefreshablesRefresherUtils.SetDirty(this);
      }
    }
  }
}
