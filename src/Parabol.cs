using UnityEngine;

using System;

/// <summary>
/// The parabola z = squareFactor * x² + linearFactor * x + constantFactor in the XZ plane; points
/// are given as Vector2 (x, z).
/// </summary>
[Serializable]
public class Parabol {
    public float squareFactor;
    public float linearFactor;
    public float constantFactor;

    public float Evaluate(float x) {
        return (squareFactor * x + linearFactor) * x + constantFactor;
    }

    /// <summary>
    /// The point of the parabola nearest to (x, z), with its x found to within precision.
    /// </summary>
    public Vector2 GetClosestPoint(float x, float z, float precision) {
        // The point of the parabola straight above or below is at distance r, so the nearest one
        // lies within r of x.
        float r = Mathf.Abs(Evaluate(x) - z);
        float min = x - r, max = x + r;
        // The nearest point is where the derivative of the squared distance, a cubic, goes from
        // negative to positive. That cubic rises except between the roots of its own derivative,
        // so each rising stretch holds at most one such point.
        float a = 6f * squareFactor * squareFactor;
        float b = 6f * squareFactor * linearFactor;
        float c = linearFactor * linearFactor + 2f * squareFactor * (constantFactor - z) + 1f;
        float discriminant = b * b - 4f * a * c;
        float best;
        if (a > 0f && discriminant > 0f) {
            float root = Mathf.Sqrt(discriminant);
            float s1 = (-b - root) / (2f * a), s2 = (-b + root) / (2f * a);
            float t1 = FindDistanceMinimum(x, z, min, Mathf.Min(s1, max), precision);
            float t2 = FindDistanceMinimum(x, z, Mathf.Max(s2, min), max, precision);
            best = float.IsNaN(t1) || (!float.IsNaN(t2) && SqrDistance(t2, x, z) < SqrDistance(t1, x, z)) ? t2 : t1;
        } else {
            best = FindDistanceMinimum(x, z, min, max, precision);
        }
        if (float.IsNaN(best)) {
            best = x;
        }
        return new Vector2(best, Evaluate(best));
    }

    private float SqrDistance(float t, float x, float z) {
        float dx = t - x, dz = Evaluate(t) - z;
        return dx * dx + dz * dz;
    }

    /// <summary>
    /// Half the derivative of the squared distance from (x, z) to the parabola's point at t.
    /// </summary>
    private float HalfDistanceSlope(float t, float x, float z) {
        return (t - x) + (Evaluate(t) - z) * (2f * squareFactor * t + linearFactor);
    }

    /// <summary>
    /// Bisects a stretch where the slope rises; NaN if the slope does not cross zero in it.
    /// </summary>
    private float FindDistanceMinimum(float x, float z, float min, float max, float precision) {
        if (min > max || HalfDistanceSlope(min, x, z) > 0f || HalfDistanceSlope(max, x, z) < 0f) {
            return float.NaN;
        }
        for (int i = 0; i < 64 && max - min > precision; i++) {
            float middle = 0.5f * (min + max);
            if (HalfDistanceSlope(middle, x, z) < 0f) {
                min = middle;
            } else {
                max = middle;
            }
        }
        return 0.5f * (min + max);
    }
}
