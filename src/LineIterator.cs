/// Iterator to go through a line.
/// From https://www.geeksforgeeks.org/bresenhams-line-generation-algorithm/


public class LineIterator
{
    /// The current value.
    public vec2<int> value { get; private set; }
    /// The increment to apply on X at each step.
    public int xInc { get; private set; }
    /// The increment to apply on Y at each step.
    public int yInc { get; private set; }

    private int dX;
    private int dY;
    private int nextX;
    private int nextY;
    /// Determines if X has the selected axis (else Y).
    private bool itX;
    /// The position on the selected axis at which the iterator stops.
    private int end;
    /// The rest.
    private int rest;
    /// Determines if the iterator is still in.
    private bool stillIn = true;

    /// Class constructor.
    public LineIterator(int startX, int startY, int endX, int endY)
    {
        dX = endX - startX;
        dY = endY - startY;

        // The deltas are made non-negative here; the direction is kept in xInc and yInc.
        xInc = dX >= 0 ? 1 : -1;
        yInc = dY >= 0 ? 1 : -1;
        dX *= xInc;
        dY *= yInc;

        nextX = startX;
        nextY = startY;
        // The axis with the larger delta advances on every step. Ties go to X.
        if (dX >= dY)
        {
            itX = true;
            end = endX;
            // Starting rest at half the major delta centres each minor-axis step. Example (0,0) to
            // (4,2): rest is 2 and the points are (0,0), (1,1), (2,1), (3,2), (4,2).
            rest = dX >> 1;
        }
        else
        {
            itX = false;
            end = endY;
            rest = dY >> 1;
        }

        stillIn = true;
        value = new vec2<int>(startX, startY);
    }

    /// Determnines if another step must be done.
    public bool HasNext()
    {
        return stillIn;
    }

    /// Moves to the next point and returns it.
    /// Set the 'value' property to the returned value.
    public vec2<int> Next()
    {
        // Returns the pending point first, then advances. A start equal to the end yields exactly
        // one point.
        value = new vec2<int>(nextX, nextY);

        if (itX)
        {
            // end is compared on the major axis only, which always lands on it exactly.
            if (nextX == end)
            {
                stillIn = false;
            }
            else
            {
                nextX += xInc;
                rest += dY;
                if (rest >= dX)
                {
                    nextY += yInc;
                    rest -= dX;
                }
            }
        }
        else
        {
            if (nextY == end)
            {
                stillIn = false;
            }
            else
            {
                nextY += yInc;
                rest += dX;
                if (rest >= dY)
                {
                    nextX += xInc;
                    rest -= dY;
                }
            }
        }

        return value;
    }
}
