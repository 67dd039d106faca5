using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Iterator for points between two vertices using Bresenham's algorithm.
/// </summary>
public class PointLine2D : IEnumerable<vec2i>
{
    private const int X_AXIS = 0;
    private const int Y_AXIS = 1;

    public vec2i start;
    public vec2i end;

    public PointLine2D(vec2i start, vec2i end)
    {
        this.start = start;
        this.end = end;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Yields start and end inclusive; the error accumulator begins just under half the major step so the
    /// minor-axis steps are centred. E.g. (0,0) to (4,2) gives (0,0) (1,0) (2,1) (3,1) (4,2).
    /// </summary>
    public IEnumerator<vec2i> GetEnumerator()
    {
        // calculate step for each section and pick pivot axis
        vec2i lineSigns = end - start;
        vec2i absLine = new vec2i(Mathf.Abs(lineSigns.x), Mathf.Abs(lineSigns.y));
        int pivot = X_AXIS;
        int bigStep = absLine.x;
        if (absLine.y > bigStep)
        {
            pivot = Y_AXIS;
            bigStep = absLine.y;
        }

        // prepare iteration
        int otherAxis = (pivot + 1) % 2;
        vec2i steps = new vec2i(SignOf(lineSigns.x), SignOf(lineSigns.y));
        vec2i point = start;
        vec2i sum = new vec2i((bigStep - 1) >> 1);

        // iterate
        yield return point;
        // Stops once the pivot axis reaches the end; since the pivot always has the larger extent,
        // the other axis has arrived by then too. For start == end only start is yielded.
        while (point[pivot] != end[pivot])
        {
            sum[otherAxis] += absLine[otherAxis]; // accumulate progress on the other axis
            if (sum[otherAxis] >= bigStep) // but make a step there only if that much progress was done
            {
                sum[otherAxis] -= bigStep;
                point[otherAxis] += steps[otherAxis];
            }
            point[pivot] += steps[pivot]; // always make a step on the pivot axis
            yield return point;
        }
    }

    int SignOf(int value)
    {
        return value == 0 ? 0 : value > 0 ? 1 : -1;
    }
}
