/*
 * Turns pointer drags that start with no UI blocker into per-axis movement events. Update polls
 * input each frame, keeping the previous pointer position and button state. A change in button
 * state starts or stops a drag. While the state holds steady during a drag, each frame's pointer
 * delta is scaled and sent to onDragX and onDragY. onBeginDrag fires once, on the first real
 * movement, and onEndDrag fires only if it did, including when the component is disabled mid-drag.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class OnDragOverNothingTrigger : MonoBehaviour
{
  public enum BlockersType
  {
    AllRaycastables,
    AllSelectables,
    DragHandlerSelectables,
  }

  [Header("Parameters")]

    [SerializeField]
    private BlockersType blockers = BlockersType.DragHandlerSelectables;
  [SerializeField]
  private PointerEventData.InputButton[] buttons = new PointerEventData.InputButton[1];
  [SerializeField]
  private bool touches = true;
  [SerializeField]
  private Vector2 scale = Vector2.one;
  [SerializeField]
  private bool scaleWithScreenSize = true;
  [SerializeField]
  private Vector2 referenceScreenSize = new Vector2(1920f, 1080f);

  // -- Events --
  [Header("Events")]

    public UnityEvent onBeginDrag = new UnityEvent();

  [Space]

    public FloatEvent onDragX = new FloatEvent();
  public FloatEvent onDragY = new FloatEvent();

  [Space]

    public UnityEvent onEndDrag = new UnityEvent();

  private int touchCount;
  private bool dragging;
  private bool beginDragInvoked;
  private bool lastIsButtonDown;
  private Vector2 lastMousePos;
    /// <summary>
    /// Set whenever the stored position may be stale, so the next steady frame resamples it instead
    /// of reporting a jump.
    /// </summary>
    private bool dirtyMP = true;

  //======================================================

  private void OnEnable()
    {
    // Resetting touchCount makes the first Update that sees touches resample the baseline.
    touchCount = 0;
        dirtyMP = true;
    }

  private void OnDisable()
    {
        // Ends a drag that is under way so listeners get onEndDrag. Clearing lastIsButtonDown
        // makes a button still held at the next enable count as a fresh press.
        if (dragging)
        {
      lastIsButtonDown = false;
      dragging = false;
            if (beginDragInvoked)
            {
                onEndDrag.Invoke();
        beginDragInvoked = false;
      }
    }
    }

  private void Update()
    {
    int tc = Input.touchCount;
        // When the number of touches changes, the baseline is resampled, so any movement across
        // that change is not reported as drag.
        if (Input.touchCount != touchCount)
        {
      touchCount = tc;
      lastMousePos = Input.mousePosition;
            dirtyMP = true;
        }
        else
        {
            if (dirtyMP)
            {
        lastMousePos = Input.mousePosition;
                dirtyMP = false;
            }
    }

    // Are we dragging or not?
    bool isButtonDown = IsButtonDown();
    // Deltas are reported only on frames whose button state matches the previous frame; the frame
    // of a press or release only updates state.
    if (isButtonDown == lastIsButtonDown)
        {
            // Are we dragging?
            if (dragging)
            {
        Vector2 mousePos = Input.mousePosition;
        Vector2 delta = mousePos - lastMousePos;

                if (!beginDragInvoked)
                {
                    // If we have an actual delta then invoke onBeginDrag exactly once.
                    if (Vector2.Distance(mousePos, lastMousePos) > 0.001f)
                    {
            onBeginDrag.Invoke();
            beginDragInvoked = true;
                    }
                }

                Vector2 scale = this.scale;
                if (scaleWithScreenSize)
                {
        // Scales by the ratio of screen diagonals. A 1920x1080 reference on a 960x540 screen gives
        // sqrt(4) = 2, so crossing the same fraction of either screen yields the same value.
        scale *= Mathf.Sqrt(referenceScreenSize.sqrMagnitude / new Vector2(Screen.width, Screen.height).sqrMagnitude);
                }

        onDragX.Invoke(scale.x * delta.x);
        onDragY.Invoke(scale.y * delta.y);

                lastMousePos = mousePos;
            }
        }
    else
        {
            dirtyMP = true;

            if (isButtonDown)
            {
                lastMousePos = Input.mousePosition;
                // Blockers are tested only at press time. A press that starts on a blocker
                // produces no drag until the button is released and pressed again.
                dragging = !IsMouseOverBlocker();
            }
            else
      {
        dragging = false;
      }

            // A press that never moved ends without onEndDrag, because onBeginDrag never fired for
            // it.
            if (beginDragInvoked && !dragging)
            {
                onEndDrag.Invoke();
        this.beginDragInvoked = false;
            }
        }

    lastIsButtonDown = isButtonDown;
  }

  private bool IsButtonDown()
    {
        if (touches && Input.touchCount > 0)
        {
            return true;
        }

    // With an empty buttons array, only touches count as pressed.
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
        return current.currentSelectedGameObject != null;

      case BlockersType.DragHandlerSelectables:
        GameObject selectedGameObject = EventSystem.current.currentSelectedGameObject;
        // Looks for a drag handler on the selected object or its parents, not on the object under
        // the pointer.
        return selectedGameObject != null && selectedGameObject.GetComponentInParent<IDragHandler>() != null;
    }

    return false;
    }
}
