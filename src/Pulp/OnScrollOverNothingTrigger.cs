/*
 * Polls the mouse scroll wheel each frame. When it moved and no UI blocker applies, onScrollX and
 * onScrollY fire with the raw per-axis deltas. What counts as a blocker depends on BlockersType
 * and the current EventSystem, and with no EventSystem nothing blocks.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Pulp
{
    public class OnScrollOverNothingTrigger : MonoBehaviour
    {
        public enum BlockersType
        {
            AllRaycastables,
            AllSelectables,
            ScrollHandlerSelectables,
        }

        [Header("Parameters")]
        public BlockersType blockers = BlockersType.ScrollHandlerSelectables;

    // -- Events --
    [Header("Events")]
    public FloatEvent onScrollX = new FloatEvent();
    public FloatEvent onScrollY = new FloatEvent();

        //======================================================

        public void Update()
        {
            Vector2 scroll = Input.mouseScrollDelta;

        // Frames without scrolling skip the blocker test entirely.
        if (scroll.x != 0 || scroll.y != 0)
            {
                if (!IsMouseOverBlocker())
                {
                    // Each axis fires only when nonzero, so a purely vertical wheel never calls
                    // onScrollX.
                    if (scroll.x != 0)
                    {
            onScrollX.Invoke(scroll.x);
                    }
                    if (scroll.y != 0)
                    {
            onScrollY.Invoke(scroll.y);
                    }
                }
            }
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
            // Blocks whenever anything is selected, even if the pointer is elsewhere.
            return current.currentSelectedGameObject != null;

          case BlockersType.ScrollHandlerSelectables:
            GameObject selectedGameObject = EventSystem.current.currentSelectedGameObject;
            // Looks for a scroll handler on the selected object or its parents, not on the object
            // under the pointer.
            return selectedGameObject != null && selectedGameObject.GetComponentInParent<IScrollHandler>() != null;
        }

        return false;
        }
    }
}
