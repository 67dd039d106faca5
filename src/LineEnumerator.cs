using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// Class allowing to go through a line an produce points in it.
public class LineEnumerator : IEnumerator<vec2<int>>
{
    public int startX { get; private set; }
    public int startY { get; private set; }
    public int endX { get; private set; }
    public int endY { get; private set; }

    private LineIterator iterator;

    /// Class constructor.
    public LineEnumerator(int startX, int startY, int endX, int endY)
    {
        this.startX = startX;
        this.startY = startY;
        this.endX = endX;
        this.endY = endY;
        // Before the first MoveNext, Current already holds the start point.
        Reset();
    }

    /// Reinitiliazes the enumerator.
    public void Reset()
    {
        iterator = new LineIterator(startX, startY, endX, endY);
    }

    /// Deletes the ennumeratior.
    public void Dispose()
    {
        // After Dispose, call Reset before using the enumerator again.
        iterator = null;
    }

    /// Gets the current point.
    public vec2<int> Current
    {
        get
        {
            return iterator.value;
        }
    }

    /// Gets the current point.
    object IEnumerator.Current
    {
        get
        {
            return Current;
        }
    }

    /// Iterates to the next cell.
    public bool MoveNext()
    {
        // The first MoveNext yields the start point and the last one yields the end point, so both
        // ends are included.
        if (iterator.HasNext())
        {
            iterator.Next();
            return true;
        }
        return false;
    }
}
