/*
 * Extension helpers for UI geometry: bounding a RectTransform in another's space, finding the root
 * canvas and the camera that renders it, and converting between screen, world, local and 0..1
 * relative points. The screen conversions resolve the camera from the root canvas through
 * GetCanvasCamera, which yields null for overlay canvases as RectTransformUtility expects.
 */
using UnityEngine;
using UnityEngine.UI;

public static class UIUtils {

    /// <summary>
    /// Calculates the bounds of the child RectTransform in the space of root.
    /// </summary>
    public static Bounds CalculateRelativeBounds(RectTransform root, RectTransform child) {
        Matrix4x4 worldToRootMatrix = root.worldToLocalMatrix;

        // Fills the shared static buffer instead of allocating an array on each call.
        child.GetWorldCorners(sTmpCorners);

        Vector3 min = worldToRootMatrix.MultiplyPoint3x4(sTmpCorners[3]);
        Vector3 max = min;
        for (int i = 2; i >= 0; i--) {
            Vector3 corner = worldToRootMatrix.MultiplyPoint3x4(sTmpCorners[i]);
            min = Vector3.Min(corner, min);
            max = Vector3.Max(corner, max);
        }

        // Center is the midpoint of the extremes and size their difference, so the bounds are
        // axis-aligned in root space.
        return new Bounds(0.5f * (min + max), max - min);
    }

    public static Canvas GetRootCanvas(this RectTransform rectTransform) {
        var canvas = rectTransform.GetComponentInParent<Canvas>();
        if (canvas == null) {
            return null;
        }

        // GetComponentInParent includes the object itself, so each step restarts from the parent
        // transform to move past the current nested canvas.
        while (!canvas.isRootCanvas) {
            canvas = canvas.transform.parent.GetComponentInParent<Canvas>();
        }

        return canvas;
    }

    public static float GetWidth(this RectTransform rectTransform) {
        return rectTransform.rect.width;
    }

    public static Camera GetCanvasCamera(this RectTransform rectTransform) {
        return GetCanvasCamera(GetRootCanvas(rectTransform));
    }

    public static Camera GetCanvasCamera(this Canvas canvas) {
        Camera camera = null;
        // Overlay canvases need no camera; camera-space canvases use their assigned camera, and
        // any other mode falls back to Camera.main.
        if (canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay) {
            camera = canvas.renderMode == RenderMode.ScreenSpaceCamera
                ? canvas.worldCamera : Camera.main;
        }

        return camera;
    }

    /// <returns>
    /// Whether it was possible to calculate the local point.
    /// </returns>
    public static bool ScreenPointToLocalPointInRectangle(this RectTransform rectTransform, Vector2 screenPoint,
        out Vector2 result) {
        return RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint,
            rectTransform.GetCanvasCamera(), out result);
    }

    /// <returns>
    /// Whether it was possible to calculate the local point.
    /// </returns>
    public static bool ScreenPointToNormalizedLocalPoint(this RectTransform rectTransform, Vector2 screenPoint,
        out Vector2 result) {
        Vector2 localPoint;
        if (!rectTransform.ScreenPointToLocalPointInRectangle(screenPoint, out localPoint)) {
            // On failure the output is zeroed so the out parameter is always assigned.
            result = Vector2.zero;
            return false;
        }

        result = rectTransform.LocalPointToRelativeLocalPoint(localPoint);
        return true;
    }

    /// <summary>
    /// Converts a point in the local coordinates of a RectTransform to a relative coordinate.
    /// Point (0..1, 0..1).
    /// </summary>
    public static Vector2 LocalPointToRelativeLocalPoint(this RectTransform rectTransform, Vector3 localPoint) {
        var size = rectTransform.rect.size;
        var scaleFactors = new Vector2(1f / size.x, 1f / size.y);
        // Dividing by the size and adding the pivot maps the rect's edges to 0 and 1: for a 200 by
        // 100 rect with pivot (0.5, 0.5), local (50, -25) becomes (0.75, 0.25). The z of
        // localPoint is dropped.
        return Vector2.Scale(scaleFactors, localPoint) + rectTransform.pivot;
    }

    /// <summary>
    /// Converts a world point to a relative coordinate.
    /// Point (0..1, 0..1).
    /// </summary>
    public static Vector2 WorldPointToRelativeLocalPoint(this RectTransform rectTransform, Vector3 worldPoint) {
        return rectTransform.LocalPointToRelativeLocalPoint(rectTransform.InverseTransformPoint(worldPoint));
    }

    /// <summary>
    /// Calculates a rectangle in screen space coordinates from the rectangle of a RectTransform.
    /// </summary>
    public static Rect ToScreenRect(this RectTransform rt) {
        var containerCanvas = rt.GetRootCanvas();
        var canvasCamera = containerCanvas.GetCanvasCamera();

        var corners = new Vector3[4];
        rt.GetWorldCorners(corners);

        // The first corner seeds both extremes and the remaining three widen them, giving the
        // screen-space bounding box of the projected rect.
        var min = RectTransformUtility.WorldToScreenPoint(canvasCamera, corners[0]);
        var max = min;
        for (int i = corners.Length - 1; i > 0; i--) {
            var current = RectTransformUtility.WorldToScreenPoint(canvasCamera, corners[i]);
            if (current.x < min.x) {
                min.x = current.x;
            } else if (current.x > max.x) {
                max.x = current.x;
            }

            if (current.y < min.y) {
                min.y = current.y;
            } else if (current.y > max.y) {
                max.y = current.y;
            }
        }

        return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
    }

    private static Vector3[] sTmpCorners = new Vector3[4];
}
