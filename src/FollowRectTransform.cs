/*
 * Makes this RectTransform cover the same canvas-relative area as a target RectTransform, even
 * when the target sits under a different Canvas. Each Update takes a snapshot of the target's and
 * the parent's positions and rects into a State. Only when that snapshot differs from the previous
 * one does it recompute. Two State objects are swapped, so no new State is created per frame. Init
 * caches both canvases and must run before Update; when running in the editor it runs every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class FollowRectTransform : MonoBehaviour {
    [SerializeField] private RectTransform target = null;
    
    private RectTransform rt;
    private Canvas canvas;
    private Canvas targetCanvas;

    private RectTransform lastTarget;
    /// <summary>
    /// Snapshot from the last recompute; its -1 sized rects make a fresh snapshot almost certain to
    /// differ, which triggers a recompute.
    /// </summary>
    private State lastState = new State();
    private State currentState = new State();

    /// <summary>
    /// Assigning a different target re-caches the canvases through Init.
    /// </summary>
    public RectTransform Target {
        get { return target; }
        set {
            if(value != target) { 
                target = value;
                Init();
            }
        }
    }

    protected class State {
        public Vector3 targetPosition = Vector3.zero;
        public Rect targetRect = new Rect(0, 0, -1, -1);
        public RectTransform parent;
        public Vector3 parentPosition = Vector3.zero;
        public Rect parentRect = new Rect(0, 0, -1, -1);

        public bool IsSameAs(State other) {
            return targetPosition == other.targetPosition
                && targetRect == other.targetRect
                && parent == other.parent
                && parentPosition == other.parentPosition
                && parentRect == other.parentRect;
        }

        public void Reset() {
            targetPosition = Vector3.zero;
            targetRect = new Rect(0, 0, -1, -1);
            parent = null;
            parentPosition = Vector3.zero;
            parentRect = new Rect(0, 0, -1, -1);
        }
    }

    private void Awake() {
        rt = transform as RectTransform;
        Init();
    }

    private void Init() {
        canvas = GetComponentInParent<Canvas>();
        targetCanvas = target != null ? target.GetComponentInParent<Canvas>() : null;

        // When the target changes in the editor, clearing lastState forces the next Update to
        // recompute for the new target.
        if (Application.isEditor && target != lastTarget) {
            lastTarget = target;
            lastState.Reset();
        }
    }

    /// <summary>
    /// Fills the given State in place; a missing target or parent is written as a zero position and
    /// a -1 sized rect so comparisons still work.
    /// </summary>
    private void GetCurrentState(State state) {
        if (target != null) {
            state.targetPosition = target.position;
            state.targetRect = target.rect;
        } else {
            state.targetPosition = Vector3.zero;
            state.targetRect = new Rect(0, 0, -1, -1);
        }

        state.parent = rt.parent as RectTransform;
        
        if(state.parent != null) {
            state.parentPosition = state.parent.position;
            state.parentRect = state.parent.rect;
        } else {
            state.parentPosition = Vector3.zero;
            state.parentRect = new Rect(0, 0, -1, -1);
        }
    }

    void Update() {
        if (Application.isEditor) {
            Init();
        }

        if (target == null) {
            return;
        }

        // this check is used so we don't compute anything if nothing has changed since the last frame
        GetCurrentState(currentState);

        if (!currentState.IsSameAs(lastState)) {
            // Relies on Init having found a Canvas above both this object and the target.
            RectTransform canvasRect = canvas.transform as RectTransform;
            RectTransform targetCanvasRect = targetCanvas.transform as RectTransform;
            Bounds targetBounds = UIUtils.CalculateRelativeBounds(targetCanvasRect, target);
            Bounds parentBounds = UIUtils.CalculateRelativeBounds(canvasRect, rt.parent as RectTransform);
            Rect parentRect = RelativeBoundsToRect(canvasRect, parentBounds);
            Rect targetRect = RelativeBoundsToRect(targetCanvasRect, targetBounds);
            Vector2 parentSize = canvasRect.rect.size;
            // Example: a parent normalized min of (0.1,0.2), a target normalized rect from
            // (0.3,0.4) to (0.5,0.6) and a canvas size of 800x600 give offsetMin (160,120) and
            // offsetMax (320,240) from the parent's bottom-left corner.
            Vector2 newMin = targetRect.min - parentRect.min;
            Vector2 newMax = targetRect.max - parentRect.min;

            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.offsetMin = Vector2.Scale(parentSize, newMin);
            rt.offsetMax = Vector2.Scale(parentSize, newMax);

            // swap states
            State tmp = lastState;
            lastState = currentState;
            currentState = tmp;
        }
    }

    /// <summary>
    /// Treats bounds as lying in rt's local space and normalizes them to rt's size plus its pivot,
    /// so 0..1 spans rt's rect. Example: size 200x100, pivot (0.5,0.5) and a bounds min of
    /// (-100,-50) give (0,0). A zero width or height gives infinite values.
    /// </summary>
    Rect RelativeBoundsToRect(RectTransform rt, Bounds bounds) {
        Vector2 recSize = rt.rect.size;
        Vector2 invSize = new Vector2(1 / recSize.x, 1 / recSize.y);
        Vector2 min = bounds.min;
        Vector2 max = bounds.max;

        min = Vector2.Scale(invSize, min) + rt.pivot;
        max = Vector2.Scale(invSize, max) + rt.pivot;

        return new Rect(min.x, min.y, max.x-min.x, max.y-min.y);
    }
}
