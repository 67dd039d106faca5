using UnityEngine;

namespace Pulp
{
  public partial class RoundShape2D
  {
    /// <summary>
    /// The part of the segment inside the link's quad, in the segment's direction.
    /// </summary>
    private bool TryGetContainedSegmentPart(Segment2D segment, LinkContours lc, out Segment2D part)
    {
      bool startIn = lc.Contains(segment.start);
      bool endIn = lc.Contains(segment.end);
      part = segment;
      if(startIn && endIn)
      {
        return true;
      }

      // one end inside: the quad is convex, so the segment leaves it through a single side
      if(startIn || endIn)
      {
        if(!TryGetSingleIntersection(segment, lc, out var intersection))
        {
          return false;
        }
        part = startIn ? new Segment2D(segment.start, intersection) : new Segment2D(intersection, segment.end);
        return true;
      }

      // both ends outside: the segment crosses two sides, or none
      Segment2D[] sides = { lc.leftSegment, lc.rightSegment, new Segment2D(lc.LeftStart, lc.RightStart), new Segment2D(lc.LeftEnd, lc.RightEnd) };
      Vector2 axis = segment.Direction;
      float min = float.PositiveInfinity;
      float max = float.NegativeInfinity;
      foreach(Segment2D side in sides)
      {
        if(Shape2DUtils.Intersect(segment, side, out Vector2 point))
        {
          float t = Vector2.Dot(point, axis);
          if(t < min) { min = t; part.start = point; }
          if(t > max) { max = t; part.end = point; }
        }
      }
      return max > min;
    }
  }
}
