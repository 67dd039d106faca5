/*
 * Polls input each frame and raises onKeyDown when any key or touch becomes held and onKeyUp when
 * all are released; keyPressed records the last reported edge, so frames where input stays held
 * raise nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pulp {
    public class AnyKeyListener : MonoBehaviour
    {
        [Header("Parameters")]
        public BlockersType blockers = BlockersType.DragHandlerSelectables;
        public bool listenTouches = true;

        [Header("Events")]
        public UnityEvent onKeyDown = new UnityEvent();
        public UnityEvent onKeyUp = new UnityEvent();

        bool keyPressed;

        public enum BlockersType
        {
            AllRaycastables, AllSelectables, DragHandlerSelectables
        }

        void Update()
        {
            // && binds tighter than ||, so touches count only when listenTouches is true.
            bool condition = Input.anyKey || listenTouches && Input.touchCount > 0;
            if (keyPressed) {
                if (!condition) {
                    keyPressed = false;
                    onKeyUp.Invoke();
                }
            }
            else if (condition && !IsMouseOverBlocker()) {
                // A press held while the blocker check is true stays unreported, and it fires here
                // on the first later frame where that check turns false and input is still held.
                keyPressed = true;
                onKeyDown.Invoke();
            }
        }

        bool IsMouseOverBlocker()
        {
            EventSystem evtSys = EventSystem.current;
            if (evtSys == null)
                return false;

            // The two selectable modes look at the selected object rather than the pointer;
            // DragHandlerSelectables blocks only when that object or a parent has an IDragHandler.
            switch (blockers) {
                case BlockersType.AllRaycastables:
                    return evtSys.IsPointerOverGameObject();
                case BlockersType.AllSelectables:
                    return (evtSys.currentSelectedGameObject != null);
                case BlockersType.DragHandlerSelectables:
                    GameObject selectedGO = EventSystem.current.currentSelectedGameObject;
                    return selectedGO != null && selectedGO.GetComponentInParent<IDragHandler>() != null;
            }
            return false;
        }
    }
}
