/*
 * Enumerates the integer points inside and on the edge of a polygon given as an ordered vertex
 * ring, row by row from lowest to highest y. GetRange and GetVerticesRange split the ring into two
 * chains that run from the bottom row to the top row. Each chain is walked as PointLine2D
 * segments, and GetNextX advances one chain through a row to give that row's left or right x. Each
 * chain must climb without turning back down.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Iterates through all points in a convex polygon.
/// The polygon can be concave to left and right, but not up or down.
/// </summary>
public class ConvexPolygonPoints2D : IEnumerable<vec2i>
{
    public IList<vec2i> vertices;

    public ConvexPolygonPoints2D() { }
    public ConvexPolygonPoints2D(IList<vec2i> vertices)
    {
        this.vertices = vertices;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public IEnumerator<vec2i> GetEnumerator()
    {
        // first calculate bounds:
        vec2i min = vertices[0];
        vec2i max = vertices[0];
        int vertexCount = vertices.Count;
        for (int i = 1; i < vertexCount; i++)
        {
            vec2i point = vertices[i];
            if (point.x < min.x)
            {
                min.x = point.x;
            }
            else if (point.x > max.x)
            {
                max.x = point.x;
            }
            if (point.y < min.y)
            {
                min.y = point.y;
            }
            else if (point.y > max.y)
            {
                max.y = point.y;
            }
        }

        // special case: no (non-zero) area
        if (min.y == max.y)
        {
            // All vertices share one row, so the result is just min.x to max.x on it; e.g.
            // (2,3),(5,3),(4,3) yields x = 2..5 at y = 3.
            int y = min.y;
            for (int x = min.x; x <= max.x; x++)
            {
                yield return new vec2i(x, y);
            }
            yield break;
        }

        // find "vertical-most" vertices.
        int leftFirst, rightFirst, rightLast, leftLast;
        // These find the bottom and top runs of consecutive vertices. One chain runs forward from
        // the end of the bottom run to the start of the top run. The other runs from the end of
        // the top run, wrapping if needed, to the start of the bottom run, and is reversed so it
        // also climbs.
        GetRange(vertices, min.y, out leftFirst, out rightFirst);
        GetRange(vertices, max.y, out rightLast, out leftLast);

        vec2i[] leftVertices = GetVerticesRange(vertices, leftLast, leftFirst);
        Array.Reverse(leftVertices);
        vec2i[] rightVertices = GetVerticesRange(vertices, rightFirst, rightLast);

        // Which chain is really on the left depends on the winding, so the midpoints of their x
        // extents decide it.
        if (GetXMid(leftVertices) > GetXMid(rightVertices))
        {
            vec2i[] tmp = leftVertices;
            leftVertices = rightVertices;
            rightVertices = tmp;
        }

        // Index of the vertex that ends each chain's current segment. MoveNext places each
        // iterator on its chain's bottom vertex before the first row.
        int leftIndex = 1;
        int rightIndex = 1;
        IEnumerator<vec2i> leftSideIt = new PointLine2D(leftVertices[0], leftVertices[1]).GetEnumerator();
        IEnumerator<vec2i> rightSideIt = new PointLine2D(rightVertices[0], rightVertices[1]).GetEnumerator();
        leftSideIt.MoveNext();
        rightSideIt.MoveNext();

        for (int y = min.y; y <= max.y; y++)
        {
            // The left chain keeps its smallest x on the row and the right chain its largest. If
            // xMin exceeds xMax the row yields nothing.
            int xMin = GetNextX(leftSideIt, y, ref leftIndex, leftVertices, out leftSideIt, false);
            int xMax = GetNextX(rightSideIt, y, ref rightIndex, rightVertices, out rightSideIt, true);
            for (int x = xMin; x <= xMax; x++)
            {
                yield return new vec2i(x, y);
            }
        }
    }

    /// <summary>
    /// Consumes the points on row y, moving on to later segments when one runs out. The replaced
    /// iterator is handed back through newSideIt. The point it stops on belongs to row y+1 and
    /// starts the next call.
    /// </summary>
    int GetNextX(IEnumerator<vec2i> sideIt, int y, ref int vertexIndex, vec2i[] vertices, out IEnumerator<vec2i> newSideIt, bool rightSide)
    {
        // look for the greatest/smallest x value of this point line:
        vec2i current = sideIt.Current;
        int newX = current.x;
        while (true)
        {
            bool more;
            // A point is taken only while it is still on row y; the first point of the next row stays
            // current for the next call.
            while ((more = sideIt.MoveNext()) && sideIt.Current.y == y)
            {
                current = sideIt.Current;
                // With rightSide true this keeps a larger x; with false it keeps any x not larger,
                // giving the minimum.
                if (current.x > newX == rightSide)
                {
                    newX = current.x;
                }
            }
            // are we at the end? if so, process next part of side line
            if (!more)
            {
                // Starts the next segment, whose first point repeats the shared vertex. After the
                // last segment the loop ends with the iterator exhausted.
                if (++vertexIndex < vertices.Length)
                {
                    sideIt = new PointLine2D(vertices[vertexIndex - 1], vertices[vertexIndex]).GetEnumerator();
                    continue;
                }
            }
            break;
        }

        newSideIt = sideIt;
        return newX;
    }

    /// <summary>
    /// Midpoint of the chain's x range, floored by the shift; e.g. xs 1, 6, 4 give (1+6)&gt;&gt;1 =
    /// 3.
    /// </summary>
    int GetXMid(vec2i[] vertices)
    {
        int min = vertices[0].x;
        int max = min;
        for (int i = vertices.Length - 1; i > 0; i--)
        {
            int x = vertices[i].x;
            if (x < min)
            {
                min = x;
            }
            else if (x > max)
            {
                max = x;
            }
        }
        return (min + max) >> 1;
    }

    /// <summary>
    /// Copies first..last inclusive, wrapping past the end when last &lt; first; e.g. with 5
    /// vertices, first 3 and last 1 give indices 3, 4, 0, 1.
    /// </summary>
    vec2i[] GetVerticesRange(IList<vec2i> vertices, int first, int last)
    {
        vec2i[] result;
        if (last >= first)
        {
            result = new vec2i[last - first + 1];
            int j = 0;
            for (int i = first; i <= last; i++, j++)
            {
                result[j] = vertices[i];
            }
        }
        else
        {
            int n = vertices.Count;
            result = new vec2i[n - first + last + 1];
            int k = 0;
            for (int i = first; i < n; i++, k++)
            {
                result[k] = vertices[i];
            }
            for (int i = 0; i <= last; i++, k++)
            {
                result[k] = vertices[i];
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the first and last index of the run of consecutive vertices on row y. When vertex 0
    /// is on the row the run may wrap, so startIndex walks back from the last vertex; e.g. ys
    /// 0,5,5,0 with y 0 give start 3, end 0.
    /// </summary>
    void GetRange(IList<vec2i> vertices, int y, out int startIndex, out int endIndex)
    {
        int vCount = vertices.Count;
        if (vertices[0].y == y)
        {
            startIndex = 0;
            for (int i = vCount - 1; i >= 0 && vertices[i].y == y; i--)
            {
                startIndex = i;
            }

            endIndex = 0;
            for (int i = 1; i < vCount && vertices[i].y == y; i++)
            {
                endIndex = i;
            }
        }
        else
        {
            int i = 1;
            while (i < vCount && vertices[i].y != y)
            {
                i++;
            }
            startIndex = i;
            while (i < vCount && vertices[i].y == y)
            {
                i++;
            }
            endIndex = i - 1;
        }
    }
}
