/*
 * Detects a press and release of the chosen mouse buttons, or any touch, that began while no UI
 * blocker applied, and fires onClick on release. Update polls input each frame as a small state
 * machine. It stays idle until a press starts with no blocker, then watches for movement past the
 * drag threshold, then fires on release unless that drag is ignored. What counts as a blocker
 * depends on BlockersType and the current EventSystem.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class OnClickOverNothingTrigger : MonoBehaviour
{
  /// <summary>
  /// Used only when no EventSystem exists; otherwise the EventSystem's pixelDragThreshold applies.
  /// </summary>
  public static float DEFAULT_PIXEL_DRAG_THRESHOLD = 5f;

  public enum BlockersType
  {
    AllRaycastables,
    AllSelectables,
    ClickHandlerSelectables,
  }

  [Header("Parameters")]

    public BlockersType blockers = BlockersType.ClickHandlerSelectables;
  /// <summary>
  /// One element holding the enum's first value, which is the left mouse button.
  /// </summary>
  public PointerEventData.InputButton[] buttons = new PointerEventData.InputButton[1];
  public bool touches = true;
  public bool ignoreDragging = true;

  // -- Events --
  [Header("Events")]

    public UnityEvent onClick = new UnityEvent();

  private bool buttonDown;
  private bool isDragging;
  private Vector2 pressedPos = Vector2.zero;


  public float PixelDragThreshold
    {
        get
    {
      EventSystem current = EventSystem.current;
      return current != null ? current.pixelDragThreshold : DEFAULT_PIXEL_DRAG_THRESHOLD;
        }
    }

  //======================================================

  private void OnEnable()
    {
    // Clearing state on enable and disable keeps a press that was under way when disabled from
    // completing as a click later.
    buttonDown = false;
    isDragging = false;
    }

  private void OnDisable()
    {
    buttonDown = false;
    isDragging = false;
    }

  public void Update()
    {
        if (buttonDown)
        {
            if (IsButtonDown())
            {
                if (!isDragging)
                {
                    // Check if dragging started
                    Vector2 mousePos = Input.mousePosition;
                    float dragThreshold = PixelDragThreshold;
                    // Squared lengths avoid a square root. With threshold 5, a move of (3,4) has
                    // squared length 25, which is not above 25, so it still counts as a click.
                    if ((mousePos - pressedPos).sqrMagnitude > dragThreshold * dragThreshold)
                    {
            isDragging = true;
                    }
                }
            }
            else
            {
                // Button release - trigger onClick if not dragging
                buttonDown = false;

                // With ignoreDragging false, a release after a drag still fires onClick.
                if (!ignoreDragging || !isDragging)
                {
                    onClick.Invoke();
                }
        isDragging = false;
            }
        }
        else if (IsButtonDown() && !IsMouseOverBlocker())
        {
            // Blockers are tested only when the press starts; what lies under the pointer at
            // release is never checked.
            buttonDown = true;
        isDragging = false;
        pressedPos = Input.mousePosition;
    }
    }

  private bool IsButtonDown()
    {
        // Any touch counts as pressed, whatever the buttons array holds.
        if (touches && Input.touchCount > 0)
        {
            return true;
        }

    // With an empty buttons array, mouse buttons never count.
    for (int i = buttons.Length - 1; i >= 0; i--)
        {
      if (Input.GetMouseButton((int)buttons[i]))
            {
                return true;
            }
        }

        return false;
    }

  private bool IsMouseOverBlocker()
    {
    EventSystem current = EventSystem.current;
    if (current == null)
        {
        return false;
        }

    switch (blockers)
        {
      case BlockersType.AllRaycastables:
        return current.IsPointerOverGameObject();

      case BlockersType.AllSelectables:
        // Blocks whenever anything is selected in the EventSystem, wherever the pointer is.
        return current.currentSelectedGameObject != null;

      case BlockersType.ClickHandlerSelectables:
        // Looks for a click handler on the selected object or its parents; the pointer position
        // plays no part.
        GameObject selectedGameObject = EventSystem.current.currentSelectedGameObject;
        return selectedGameObject != null && selectedGameObject.GetComponentInParent<IPointerClickHandler>() != null;
    }

    return false;
    }
}
