/// <summary>
/// Enumerates points covering a triangle row by row, from the lowest y to the highest, and within
/// each row from the left side's x to the right side's x. The constructor sorts the vertices by y,
/// and init chooses which edges bound the left and right, handing them to side iterators that
/// advance once per row. Callers check HasNext before each Next; Value repeats the last point
/// returned.
/// </summary>
public class TriangleIterator
{
    private TriangleLeftSideIterator leftSide;
    private TriangleRightSideIterator rightSide;
    private vec2<int> value;
    private int xEnd;
    private int yEnd;

    public TriangleIterator(int x1, int y1, int x2, int y2, int x3, int y3)
    {
        // Sorts the three vertices by y before init. For example, y values (5, 2, 9) take the y1 >
        // y2, y1 <= y3 branch and pass (x2, 2), (x1, 5), (x3, 9).
        if (y1 <= y2)
        {
            if (y1 <= y3)
            {
                if (y2 <= y3)
                {
                    init(x1, y1, x2, y2, x3, y3);
                }
                else
                {
                    init(x1, y1, x3, y3, x2, y2);
                }
            }
            else
            {
                init(x3, y3, x1, y1, x2, y2);
            }
        }
        else if (y1 <= y3)
        {
            init(x2, y2, x1, y1, x3, y3);
        }
        else if (y2 <= y3)
        {
            init(x2, y2, x3, y3, x1, y1);
        }
        else
        {
            init(x3, y3, x2, y2, x1, y1);
        }
    }

    public vec2<int> Value => value;

    private void init(int x1, int y1, int x2, int y2, int x3, int y3)
    {
        if (y1 == y3) // The three vertices are on the same line.
        {
            // The minimum and maximum are found just to be safe.
            int minimum = x1;
            int maximum = x1;
            if (x2 < minimum)
            {
                minimum = x2;
            }
            else if (x2 > maximum)
            {
                maximum = x2;
            }
            if (x3 < minimum)
            {
                minimum = x3;
            } 
            else if (x3 > maximum)
            {
                maximum = x3;
            }
            leftSide = new TriangleLeftSideIterator(minimum, y1, minimum, y1);
            rightSide = new TriangleRightSideIterator(maximum, y1, maximum, y1);
        }
        else if (y1 == y2) // There is a flat base at the bottom of the triangle.
        {
            if (x1 <= x2)
            {
                leftSide = new TriangleLeftSideIterator(x1, y1, x3, y3);
                rightSide = new TriangleRightSideIterator(x2, y2, x3, y3);
            }
            else
            {
                leftSide = new TriangleLeftSideIterator(x2, y2, x3, y3);
                rightSide = new TriangleRightSideIterator(x1, y1, x3, y3);
            }
        }
        else if (y2 == y3) // There is a flat base at the top of the triangle.
        {
            if (x2 <= x3)
            {
                leftSide = new TriangleLeftSideIterator(x1, y1, x2, y2);
                rightSide = new TriangleRightSideIterator(x1, y1, x3, y3);
            }
            else
            {
                leftSide = new TriangleLeftSideIterator(x1, y1, x3, y3);
                rightSide = new TriangleRightSideIterator(x1, y1, x2, y2);
            }
        }
        else // There are no flat bases yet the triangle is scanline convertible.
        {
            // The cross-product sign tells which side the middle vertex lies on. When it is to the
            // right or collinear, the long edge from lowest to highest vertex is the left side and
            // the two-edge path through the middle is the right, as with (0,0), (5,5), (0,10),
            // where 50 >= 0.
            if ((x2 - x1) * (y3 - y1) >= (y2 - y1) * (x3 - x1))
            {
                leftSide = new TriangleLeftSideIterator(x1, y1, x3, y3);
                rightSide = new TriangleRightSideIterator(x1, y1, x2, y2, x3, y3);
            }
            else
            {
                leftSide = new TriangleLeftSideIterator(x1, y1, x2, y2, x3, y3);
                rightSide = new TriangleRightSideIterator(x1, y1, x3, y3);
            }
        }
        // Starts one row below the first, so the first Next falls through to NextLine; setting
        // xEnd equal to x keeps the in-row step from firing.
        value = new vec2<int>(x1, y1 - 1);
        xEnd = value.x;

        yEnd = y3;
    }

    public bool HasNext()
    {
        // Still true on the last row while x is short of that row's right end.
        return value.y < yEnd || value.x < xEnd;
    }

    public vec2<int> Next()
    {
        if (value.x < xEnd)
        {
            value.x++;
        }
        else if (value.y <= yEnd)
        {
            // A row is done. NextLine moves to the next one, or past yEnd, after which Next keeps
            // returning the same point.
            NextLine();
        }

        return value;
    }

    private bool NextLine()
    {
        if (value.y < yEnd)
        {
            value.x = leftSide.Next().x;
            xEnd = rightSide.Next().x;
            value.y++;
            return true;
        }

        // Just in case you continue to call this method.
        value.y = yEnd + 1;
        return false;
    }
}
