/*
 * Defines one-dimensional ranges over any type that supplies an ordering and a distance, and
 * composes two or three of them as independent axes. Range<T> keeps min no greater than max under
 * Compare; its overlap and inclusion ratios order the two ranges by start and then split into
 * disjoint, contained and partial cases. Range2 and Range3 forward expansion to each axis and
 * multiply the per-axis ratios.
 */
using UnityEngine;

using System;

public abstract class Range<T> : IRange<Range<T>> {
    public T min;
    public T max;

    public abstract int Compare(T v1, T v2);
    public abstract float Distance(T v1, T v2);

    /// <summary>
    /// Both ends become default(T), e.g. [0,0] for float.
    /// </summary>
    public Range() : this(default(T),default(T)) {}
    public Range(T v1, T v2) {
        SetMinMax(v1,v2);
    }
    public void SetMinMax(T v1, T v2) {
        if (Compare(v1,v2) <= 0) {
            min = v1;
            max = v2;
        } else {
            min = v2;
            max = v1;
        }
    }
    /// <summary>
    /// Restores min &lt;= max after the fields were set directly.
    /// </summary>
    public void CheckMinMax() {
        if (Compare(min,max) > 0) {
            // Swap
            T tmp = min;
            min = max;
            max = tmp;
        }
    }
    public void ExpandToInclude(Range<T> other) {
        if (Compare(other.min,min) < 0)
            min = other.min;
        if (Compare(other.max,max) > 0)
            max = other.max;
    }
    // Returns the percentage of overlap with the other range
    public float GetOverlapRatio(Range<T> other) {
        Range<T> a,b;
        // A tie in start puts this first as a.
        if (Compare(min,other.min) <= 0) {
            a = this;
            b = other;
        } else {
            a = other;
            b = this;
        }
        // No overlap
        if (Compare(a.max,b.min) < 0) {
            return 0f;
        // Full inclusion
        } else if (Compare(a.max,b.max) >= 0) {
            return 1f;
        // Partial overlap
        } else {
            // Overlap length over the shorter range's length: [0,4] against [2,10] gives 2 / 4 =
            // 0.5.
            return Distance(b.min,a.max) / Mathf.Min(Distance(a.min,a.max),Distance(b.min,b.max));
        }
    }
    // Returns the percentage of inclusion of the other range in this one
    public float GetInclusionRatio(Range<T> other) {
        Range<T> a,b;
        if (Compare(min,other.min) <= 0) {
            a = this;
            b = other;
        } else {
            a = other;
            b = this;
        }
        // No overlap
        if (Compare(a.max,b.min) < 0) {
            return 0f;
        // Full inclusion: all of the other range, or this whole range as a part of the other
        } else if (Compare(a.max,b.max) >= 0) {
            // b == other is a reference test telling which of the two ranges was the contained
            // one.
            return b == other ? 1f : Distance(b.min,b.max) / Distance(other.min,other.max);
        // Partial overlap, as a part of the other range's length
        } else {
            // With this [0,4] and other [2,10]: 2 / 8 = 0.25.
            return Distance(b.min,a.max) / Distance(other.min,other.max);
        }
    }
}

public class Range2<XT,YT,XR,YR> : IRange<Range2<XT,YT,XR,YR>> where XR : Range<XT> where YR : Range<YT> {
    public XR x;
    public YR y;

    /// <summary>
    /// Leaves x and y null; they must be set before any method here is called.
    /// </summary>
    public Range2(){}
    public Range2(XR xRange, YR yRange) {
        x = xRange;
        y = yRange;
    }
    public void ExpandToInclude(Range2<XT,YT,XR,YR> other) {
        x.ExpandToInclude(other.x);
        y.ExpandToInclude(other.y);
    }
    public float GetOverlapRatio(Range2<XT,YT,XR,YR> other) {
        // Axes are treated as independent: 0.5 on x and 0.4 on y give 0.2.
        return x.GetOverlapRatio(other.x) * y.GetOverlapRatio(other.y);
    }
    public float GetInclusionRatio(Range2<XT,YT,XR,YR> other) {
        return x.GetInclusionRatio(other.x) * y.GetInclusionRatio(other.y);
    }
}

public class Range3<XT,YT,ZT,XR,YR,ZR> : IRange<Range3<XT,YT,ZT,XR,YR,ZR>> where XR : Range<XT> where YR : Range<YT> where ZR : Range<ZT> {
    public XR x;
    public YR y;
    public ZR z;

    public Range3(){}
    public Range3(XR xRange, YR yRange, ZR zRange) {
        x = xRange;
        y = yRange;
        z = zRange;
    }
    public void ExpandToInclude(Range3<XT,YT,ZT,XR,YR,ZR> other) {
        x.ExpandToInclude(other.x);
        y.ExpandToInclude(other.y);
        z.ExpandToInclude(other.z);
    }
    public float GetOverlapRatio(Range3<XT,YT,ZT,XR,YR,ZR> other) {
        return x.GetOverlapRatio(other.x) * y.GetOverlapRatio(other.y) * z.GetOverlapRatio(other.z);
    }
    public float GetInclusionRatio(Range3<XT,YT,ZT,XR,YR,ZR> other) {
        return x.GetInclusionRatio(other.x) * y.GetInclusionRatio(other.y) * z.GetInclusionRatio(other.z);
    }
}
