// Stand-in for Unity: the pointer part of the host API. It acts as Unity's pointer input module does for a mouse, for a
// GameObject that the host names: it fills a PointerEventData per button (kept between calls, as Unity keeps one per
// pointer), raycasts through the enabled raycasters for the hit on that object (module, event camera, world position,
// distance; without a hit it takes the first raycaster up the hierarchy, or a PhysicsRaycaster for a collider) and sends
// enter/exit, down, up, click, initializePotentialDrag, begin drag, drag, drop, end drag and scroll through ExecuteEvents as
// Unity does. It also moves Input.mousePosition and the mouse button state with the pointer. Events are sent even when no
// EventSystem exists (selection then does nothing). TypeText types into an InputField as a user does.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static readonly Dictionary<int, PointerEventData> s_Pointers = new Dictionary<int, PointerEventData>();

        internal static void ResetPointers() { s_Pointers.Clear(); }

        static int MouseId(PointerEventData.InputButton button) => -1 - (int)button;

        /// <summary>The pointer data for a mouse button, made again (same state) if the current EventSystem changed.</summary>
        static PointerEventData Pointer(PointerEventData.InputButton button)
        {
            int id = MouseId(button);
            var es = EventSystem.current;
            if (s_Pointers.TryGetValue(id, out var d) && ReferenceEquals(d.eventSystemInternal, es)) return d;
            var n = new PointerEventData(es) { pointerId = id, button = button };
            if (d != null)
            {
                n.position = d.position; n.pressPosition = d.pressPosition; n.pointerEnter = d.pointerEnter;
                n.pointerPress = d.pointerPress; n.rawPointerPress = d.rawPointerPress; n.pointerDrag = d.pointerDrag;
                n.eligibleForClick = d.eligibleForClick; n.dragging = d.dragging; n.clickTime = d.clickTime; n.clickCount = d.clickCount;
                n.pointerPressRaycast = d.pointerPressRaycast; n.hovered.AddRange(d.hovered);
            }
            s_Pointers[id] = n;
            return n;
        }

        internal static bool IsPointerOver(int pointerId)
        {
            return s_Pointers.TryGetValue(pointerId, out var d) && d.pointerEnter != null;
        }

        /// <summary>The pointer moves over target (null: over nothing) at screenPoint; with a button held this drags.</summary>
        public static void PointerMove(GameObject target, Vector2 screenPoint)
        {
            var d = Pointer(PointerEventData.InputButton.Left);
            Move(d, target, screenPoint, screenPoint - d.position);
        }

        /// <summary>A button goes down over target: select/deselect, pointer down (first handler up the hierarchy), initializePotentialDrag.</summary>
        public static void PointerDown(GameObject target, Vector2 screenPoint, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            var d = Pointer(button);
            if (d.eligibleForClick || d.pointerPress != null || d.pointerDrag != null) CancelPress(d);
            Prepare(d, target, screenPoint, Vector2.zero);
            EnterAndExit(d, target);

            d.eligibleForClick = true;
            d.delta = Vector2.zero;
            d.dragging = false;
            d.useDragThreshold = true;
            d.pressPosition = screenPoint;
            d.pointerPressRaycast = d.pointerCurrentRaycast;

            // Clicking elsewhere than the selected object deselects it.
            var es = EventSystem.current;
            if (es != null && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != es.currentSelectedGameObject)
                es.SetSelectedGameObject(null, d);

            GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, d, ExecuteEvents.pointerDownHandler);
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);

            float time = Time.unscaledTime;
            if (pressed != null && pressed == d.lastPress && time - d.clickTime < 0.3f) d.clickCount++;
            else d.clickCount = 1;
            d.clickTime = time;

            d.pointerPress = pressed;
            d.rawPointerPress = target;
            d.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (d.pointerDrag != null) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.initializePotentialDrag);
            SetMouseButton((int)button, true);
        }

        /// <summary>The button goes up over target: pointer up to the pressed object, click if it is the same handler, else drop
        /// when dragging, then end drag.</summary>
        public static void PointerUp(GameObject target, Vector2 screenPoint, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            var d = Pointer(button);
            Prepare(d, target, screenPoint, screenPoint - d.position);

            ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            if (d.pointerPress != null && d.pointerPress == clickHandler && d.eligibleForClick)
                ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerClickHandler);
            else if (d.pointerDrag != null && d.dragging)
                ExecuteEvents.ExecuteHierarchy(target, d, ExecuteEvents.dropHandler);

            d.eligibleForClick = false;
            d.pointerPress = null;
            d.rawPointerPress = null;
            if (d.pointerDrag != null && d.dragging) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.endDragHandler);
            d.dragging = false;
            d.pointerDrag = null;

            EnterAndExit(d, target);
            SetMouseButton((int)button, false);
        }

        /// <summary>A click alone: sent to the first click handler from target upwards.</summary>
        public static void Click(GameObject target, Vector2 screenPoint)
        {
            var d = Pointer(PointerEventData.InputButton.Left);
            Prepare(d, target, screenPoint, Vector2.zero);
            EnterAndExit(d, target);
            d.pointerPressRaycast = d.pointerCurrentRaycast;
            d.pressPosition = screenPoint;
            d.eligibleForClick = true;
            d.clickCount = 1;
            d.clickTime = Time.unscaledTime;
            ExecuteEvents.ExecuteHierarchy(target, d, ExecuteEvents.pointerClickHandler);
            d.eligibleForClick = false;
        }

        /// <summary>Down then up at the same point, so a Button's onClick is raised.</summary>
        public static void Tap(GameObject target, Vector2 screenPoint)
        {
            PointerDown(target, screenPoint);
            PointerUp(target, screenPoint);
        }

        /// <summary>A tap at the middle of target on screen (ScreenPointOf).</summary>
        public static void Tap(GameObject target)
        {
            Tap(target, ScreenPointOf(target));
        }

        /// <summary>Where target is on screen: the centre of its rect through its canvas' camera (none for overlay), else its
        /// position through Camera.main.</summary>
        public static Vector2 ScreenPointOf(GameObject target)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            if (target.transform is RectTransform rt)
            {
                Vector3 world = rt.TransformPoint(rt.rect.center);
                Canvas canvas = null;
                for (Transform t = rt; t != null && canvas == null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled) canvas = c.rootCanvas;
                }
                Camera cam = null;
                if (canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay)
                    cam = canvas.worldCamera != null ? canvas.worldCamera : canvas.renderMode == RenderMode.WorldSpace ? Camera.main : null;
                return RectTransformUtility.WorldToScreenPoint(cam, world);
            }
            Camera main = Camera.main;
            Vector3 p = target.transform.position;
            return main != null ? (Vector2)main.WorldToScreenPoint(p) : new Vector2(p.x, p.y);
        }

        /// <summary>Starts a drag on target (pressing there first if the button is not down).</summary>
        public static void BeginDrag(GameObject target, Vector2 screenPoint)
        {
            var d = Pointer(PointerEventData.InputButton.Left);
            if (!d.eligibleForClick && d.pointerPress == null && d.pointerDrag == null) PointerDown(target, screenPoint);
            Prepare(d, target, screenPoint, screenPoint - d.position);
            EnterAndExit(d, target);
            StartDrag(d);
        }

        /// <summary>The pointer drags to screenPoint over target, having moved by delta. Starts the press and the drag if needed
        /// (the drag starts once past EventSystem.pixelDragThreshold).</summary>
        public static void Drag(GameObject target, Vector2 screenPoint, Vector2 delta)
        {
            var d = Pointer(PointerEventData.InputButton.Left);
            if (!d.eligibleForClick && d.pointerPress == null && d.pointerDrag == null) BeginDrag(target, screenPoint - delta);
            Move(d, target, screenPoint, delta);
        }

        /// <summary>Ends the drag over target: pointer up, drop on target's drop handler, end drag.</summary>
        public static void EndDrag(GameObject target, Vector2 screenPoint)
        {
            PointerUp(target, screenPoint);
        }

        /// <summary>A whole drag gesture from one point to another over target, in the given number of moves.</summary>
        public static void DragBetween(GameObject target, Vector2 from, Vector2 to, int steps = 4)
        {
            if (steps < 1) steps = 1;
            BeginDrag(target, from);
            Vector2 last = from;
            for (int i = 1; i <= steps; i++)
            {
                Vector2 p = Vector2.Lerp(from, to, (float)i / steps);
                Drag(target, p, p - last);
                last = p;
            }
            EndDrag(target, to);
        }

        /// <summary>A scroll-wheel move over target, sent to the first scroll handler upwards.</summary>
        public static void Scroll(GameObject target, Vector2 screenPoint, Vector2 delta)
        {
            var d = Pointer(PointerEventData.InputButton.Left);
            Prepare(d, target, screenPoint, screenPoint - d.position);
            EnterAndExit(d, target);
            d.scrollDelta = delta;
            ExecuteEvents.ExecuteHierarchy(target, d, ExecuteEvents.scrollHandler);
            d.scrollDelta = Vector2.zero;
        }

        /// <summary>Types text into the InputField on target as a user does: selects and focuses it, adds the characters one by
        /// one at the caret (each raising onValueChanged, after validation and the character limit), and with submit presses
        /// Enter, which ends the edit (onEndEdit) on the next frame while Input.GetKeyDown(KeyCode.Return) is true. A '\n' in
        /// text is an Enter key.</summary>
        public static void TypeText(GameObject target, string text, bool submit = true)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            var field = target.GetComponent<InputField>();
            if (field == null) throw new ArgumentException(target.name + " has no InputField", nameof(target));
            var es = EventSystem.current;
            if (es != null) es.SetSelectedGameObject(target);
            if (!field.isFocused) field.ActivateInputField();
            field.MoveTextEnd(false);
            foreach (char c in text ?? "")
            {
                if (c == '\n') field.HostEnter();
                else field.HostType(c);
            }
            if (submit) field.HostEnter();
        }

        // ---- helpers ----

        static void Prepare(PointerEventData d, GameObject target, Vector2 screenPoint, Vector2 delta)
        {
            d.Reset();
            d.position = screenPoint;
            d.delta = delta;
            d.scrollDelta = Vector2.zero;
            d.pointerCurrentRaycast = RaycastFor(target, screenPoint, d);
            SetMousePosition(new Vector3(screenPoint.x, screenPoint.y, 0f));
        }

        /// <summary>A press still held is let go without a click or a drop (pointer up, end drag).</summary>
        static void CancelPress(PointerEventData d)
        {
            ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
            if (d.pointerDrag != null && d.dragging) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.endDragHandler);
            d.eligibleForClick = false;
            d.pointerPress = null;
            d.rawPointerPress = null;
            d.dragging = false;
            d.pointerDrag = null;
        }

        static void Move(PointerEventData d, GameObject target, Vector2 screenPoint, Vector2 delta)
        {
            Prepare(d, target, screenPoint, delta);
            EnterAndExit(d, target);
            if (d.pointerDrag == null) return;
            if (!d.dragging)
            {
                var es = EventSystem.current;
                float threshold = es != null ? es.pixelDragThreshold : 10;
                if (!d.useDragThreshold || (d.pressPosition - screenPoint).sqrMagnitude >= threshold * threshold) StartDrag(d);
            }
            if (d.dragging) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.dragHandler);
        }

        static void StartDrag(PointerEventData d)
        {
            if (d.dragging || d.pointerDrag == null) return;
            ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.beginDragHandler);
            d.dragging = true;
            // A press on something else than the dragged object is released without a click.
            if (d.pointerPress != d.pointerDrag)
            {
                ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
                d.eligibleForClick = false;
                d.pointerPress = null;
                d.rawPointerPress = null;
            }
        }

        /// <summary>Exit to the objects the pointer left and enter to the ones it entered, up to their common ancestor.</summary>
        static void EnterAndExit(PointerEventData d, GameObject newEnter)
        {
            if (newEnter == null || d.pointerEnter == null)
            {
                foreach (var h in d.hovered.ToArray()) ExecuteEvents.Execute(h, d, ExecuteEvents.pointerExitHandler);
                d.hovered.Clear();
                if (newEnter == null) { d.pointerEnter = null; return; }
            }
            if (d.pointerEnter == newEnter && newEnter != null) return;

            Transform common = null;
            if (d.pointerEnter != null)
            {
                for (Transform t = d.pointerEnter.transform; t != null && common == null; t = t.parent)
                    if (newEnter.transform == t || newEnter.transform.IsChildOf(t)) common = t;
                for (Transform t = d.pointerEnter.transform; t != null && t != common; t = t.parent)
                {
                    ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerExitHandler);
                    d.hovered.Remove(t.gameObject);
                }
            }
            d.pointerEnter = newEnter;
            for (Transform t = newEnter.transform; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerEnterHandler);
                if (!d.hovered.Contains(t.gameObject)) d.hovered.Add(t.gameObject);
            }
        }

        /// <summary>The raycast result for target at the screen point: the nearest hit on target or one of its children found by
        /// the enabled raycasters, else one made from the first raycaster up the hierarchy (or a PhysicsRaycaster for a collider).</summary>
        static RaycastResult RaycastFor(GameObject target, Vector2 screenPoint, PointerEventData d)
        {
            var result = new RaycastResult();
            if (target == null) return result;

            var hits = new List<RaycastResult>();
            foreach (var raycaster in BaseRaycaster.All)
                if (raycaster != null && raycaster.IsActive()) raycaster.Raycast(d, hits);
            EventSystem.Sort(hits);
            foreach (var hit in hits)
            {
                if (hit.gameObject != null && (hit.gameObject == target || hit.gameObject.transform.IsChildOf(target.transform)))
                {
                    result = hit;
                    result.gameObject = target;
                    return result;
                }
            }

            result.gameObject = target;
            result.screenPosition = screenPoint;
            result.module = RaycasterFor(target);
            Camera cam = result.module != null ? result.module.eventCamera : null;
            var graphic = target.GetComponent<Graphic>();
            if (graphic != null)
            {
                result.depth = graphic.depth;
                var canvas = graphic.canvas;
                if (canvas != null) { result.sortingLayer = canvas.sortingLayerID; result.sortingOrder = canvas.sortingOrder; }
            }
            var collider = target.GetComponent<Collider>();
            if (collider != null && cam != null)
            {
                if (collider.Raycast(cam.ScreenPointToRay(screenPoint), out RaycastHit hit, cam.farClipPlane))
                {
                    result.worldPosition = hit.point;
                    result.worldNormal = hit.normal;
                    result.distance = hit.distance;
                }
            }
            else if (target.transform is RectTransform rt)
            {
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, screenPoint, cam, out Vector3 world))
                {
                    result.worldPosition = world;
                    result.worldNormal = -rt.forward;
                    result.distance = cam != null ? Vector3.Distance(cam.transform.position, world) : 0f;
                }
            }
            return result;
        }

        static BaseRaycaster RaycasterFor(GameObject target)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
                foreach (var r in t.GetComponents<BaseRaycaster>())
                    if (r != null && r.IsActive()) return r;
            if (target.GetComponent<Collider>() != null)
                foreach (var r in BaseRaycaster.All)
                    if (r is PhysicsRaycaster && r.IsActive()) return r;
            return null;
        }
    }
}
