using System;
using System.Collections.Generic;
using UnityEngine;

public static class RectUtils
{
    /// <summary>
    /// Calculate a rect that encompasses surrounds both rects.
    /// </summary>
    /// <param name="r1">First rectangle.</param>
    /// <param name="r2">Second rectangle.</param>
    /// <returns>The encapsulating rect.</returns>
    public static Rect GetEncapsulatingRect(Rect r1, Rect r2)
    {
        // Example: (0,0,2,2) and (3,1,1,1) give (0,0,4,2), so any gap between the rects is
        // included.
        return Rect.MinMaxRect(Mathf.Min(r1.xMin, r2.xMin), Mathf.Min(r1.yMin, r2.yMin), Mathf.Max(r1.xMax, r2.xMax), Mathf.Max(r1.yMax, r2.yMax));
    }

    /// <summary>
    /// Calculate a rect that encompasses surrounds all the rects of this list
    /// </summary>
    /// <param name="rects">List of the rects in question.</param>
    /// <returns>The encapsulating rect. If no rects are given (so the list is empty), an empty rect is returned.</returns>
    public static Rect GetEncapsulatingRect(IList<Rect> rects)
    {
        // Null or empty input gives a zero-size rect at the origin, which callers cannot tell
        // apart from a real zero-size rect there.
        if (rects == null || rects.Count == 0)
            return new Rect();
        // The infinite seeds mean the first rect visited always sets all four bounds.
        float minX = float.PositiveInfinity;
        float maxX = float.NegativeInfinity;
        float minY = float.PositiveInfinity;
        float maxY = float.NegativeInfinity;
        // The order of the visit does not matter, since only the minimum and maximum are kept.
        for (int i = rects.Count-1; i >= 0; i--)
        {
            Rect r = rects[i];
            float xmin = r.xMin;
            float xmax = r.xMax;
            float ymin = r.yMin;
            float ymax = r.yMax;
            if (xmin < minX)
                minX = xmin;
            if (xmax > maxX)
                maxX = xmax;
            if (ymin < minY)
                minY = ymin;
            if (ymax > maxY)
                maxY = ymax;
        }
        return Rect.MinMaxRect(minX, minY, maxX, maxY);
    }


    /// <summary>
    /// Translate and scale a Rect.
    /// <para>Version with a single uniform scale.</para>
    /// </summary>
    /// <param name="rect">The rect that need to be translated and scaled.</param>
    /// <param name="translation">The translation - in omponent's local coordinates- to apply to the rect (before scaling).</param>
    /// <param name="scale">The uniform scale to apply to the rect (just after the translation).</param>
    /// <returns>A new rect which is the result of this transformation.</returns>
    public static Rect TransformRect(Rect rect, Vector2 translation, float scale)
    {
        // The translation is added after scaling and is not multiplied. Example: rect (1,1)-(2,2),
        // translation (10,0) and scale 2 give (12,2)-(14,4).
        Vector2 min = translation + scale * rect.min;
        Vector2 max = translation + scale * rect.max;
        // A negative scale swaps min and max, so MinMaxRect returns a negative width and height.
        return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
    }

    /// <summary>
    /// Translate and scale a Rect.
    /// <para>Version with a non uniform scale.</para>
    /// </summary>
    /// <param name="rect">The rect that need to be translated and scaled.</param>
    /// <param name="translation">The translation - in omponent's local coordinates- to apply to the rect (before scaling).</param>
    /// <param name="scale">The non uniform scale to apply to the rect (just after the translation).</param>
    /// <returns>A new rect which is the result of this transformation.</returns>
    public static Rect TransformRect(Rect rect, Vector2 translation, Vector2 scale)
    {
        // Each axis is scaled on its own. Example: rect (1,1)-(2,2), scale (2,3) and zero
        // translation give (2,3)-(4,6).
        Vector2 min = translation + Vector2.Scale(scale, rect.min);
        Vector2 max = translation + Vector2.Scale(scale, rect.max);
        return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
    }
}
