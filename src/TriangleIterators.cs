/// Iterator to go through a side of a triangle.
/// From https://stackoverflow.com/questions/7763517/draw-a-triangle-in-a-3d-array


internal abstract class TriangleSideIterator
{
    /// <summary>
    /// current is the edge being walked. next is an optional second edge that becomes current once
    /// the first runs out.
    /// </summary>
    protected LineIterator current;
    protected LineIterator next;
    protected vec2<int> value;

    public abstract vec2<int> Next();

    public TriangleSideIterator(int x1, int y1, int x2, int y2)
    {
        current = new LineIterator(x1, y1, x2, y2);
        next = null;
        // The y value starts one row before y1 because Next increments y before scanning, so the
        // first call reports row y1.
        value = new vec2<int>(x1, y1 - 1);
    }

    public TriangleSideIterator(int x1, int y1, int x2, int y2, int x3, int y3)
    {
        current = new LineIterator(x1, y1, x2, y2);
        next = new LineIterator(x2, y2, x3, y3);
        value = new vec2<int>(x1, y1 - 1);
    }

    public vec2<int> Value
    {
        get
        {
            return value;
        }
    }

    public bool HasNext()
    {
        return current.HasNext() || next != null;
    }

    /// <summary>
    /// On switching edges, the new current has not been advanced, so its value is its start point,
    /// the shared vertex (x2, y2).
    /// </summary>
    protected bool NextPoint()
    {
        if (current.HasNext())
        {
            current.Next();
            return true;
        }
        else if (next != null)
        {
            current = next;
            next = null;
            return true;
        }
        else
        {
            return false;
        }
    }
}

/// Iterator to go through a left side of a triangle.
/// From https://stackoverflow.com/questions/7763517/draw-a-triangle-in-a-3d-array
internal class TriangleLeftSideIterator : TriangleSideIterator
{
    public TriangleLeftSideIterator(int x1, int y1, int x2, int y2) : base(x1, y1, x2, y2) { }

    public TriangleLeftSideIterator(int x1, int y1, int x2, int y2, int x3, int y3) : base(x1, y1, x2, y2, x3, y3) { }

    /// <summary>
    /// Advances one row, then consumes edge points up to that row and keeps the smallest x. The
    /// first point past the row stays in current and seeds x for the next call.
    /// </summary>
    public override vec2<int> Next()
    {
        value.y++;

        int x = current.value.x;
        while (NextPoint() && current.value.y <= value.y)
        {
            int test = current.value.x;
            if (test < x)
            {
                x = test;
            }
        }
        value.x = x;

        return value;
    }
}

/// Iterator to go through a right side of a triangle.
/// From https://stackoverflow.com/questions/7763517/draw-a-triangle-in-a-3d-array
internal class TriangleRightSideIterator : TriangleSideIterator
{
    public TriangleRightSideIterator(int x1, int y1, int x2, int y2) : base(x1, y1, x2, y2) { }

    public TriangleRightSideIterator(int x1, int y1, int x2, int y2, int x3, int y3) : base(x1, y1, x2, y2, x3, y3) { }

    /// <summary>
    /// For the edge (0,0)-(4,2), LineIterator gives (0,0), (1,1), (2,1), (3,2), (4,2). Keeping the
    /// largest x per row, rows 0, 1 and 2 return x of 0, 2 and 4.
    /// </summary>
    public override vec2<int> Next()
    {
        value.y++;

        int x = current.value.x;
        // The loop stops when both edges are exhausted or when a point lies below the current row.
        while (NextPoint() && current.value.y <= value.y)
        {
            int test = current.value.x;
            if (test > x)
            {
                x = test;
            }
        }
        value.x = x;

        return value;
    }
}
