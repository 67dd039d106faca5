/*
 * Stores a point relative to a named link of a RoundShape2D and resolves it against the link's
 * current node centres and radii, so the point follows the shape as nodes move or change size.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
  [Serializable]
  public class RoundShapeLocalPoint
  {
    [SerializeField]
    private string linkName;
    [SerializeField]
    private Vector2 anchor;
    [SerializeField]
    private Vector2 delta;

    public RoundShapeLocalPoint(string linkName, Vector2 anchor, Vector2 delta)
    {
      this.linkName = linkName;
      this.anchor = anchor;
      this.delta = delta;
    }

    public string LinkName
    {
      get { return linkName; }
      set { linkName = value; }
    }
    public Vector2 Anchor
    {
      get { return anchor; }
      set { anchor = value; }
    }
    public Vector2 Delta
    {
      get { return delta; }
      set { delta = value; }
    }

    public bool TryGetPosition(RoundShape2D shape, out Vector2 position)
    {
      position = default;
      // Each failed lookup (null shape, unknown link name, missing node) returns false with
      // position left at zero.
      if(shape == null)
      {
        return false;
      }
      RoundShape2D.Link link = shape.FindLink(linkName);
      if(link == null)
      {
        return false;
      }
      if(!shape.TryFindLinkNodes(link, out var n1, out var n2))
      {
        return false;
      }
      position = GetPosition(n1, n2);
      return true;
    }

    public Vector2 GetPosition(RoundShape2D.Node n1, RoundShape2D.Node n2)
    {
      Segment2D seg = new Segment2D(n1.center, n2.center);
      Vector2 axis = seg.Direction;
      // The axis is rotated clockwise: an axis of (1,0) gives a normal of (0,-1).
      Vector2 normal = new Vector2(axis.y, -axis.x);
      // The radius is interpolated unclamped along the link: with radii 1 and 3 and anchor.x 0.5
      // it is 2. anchor.y then scales it, so anchor.y 1 reaches that radius along the normal.
      Vector2 anchorOffset = Mathf.LerpUnclamped(n1.radius, n2.radius, anchor.x) * normal;
      Vector2 p = seg.GetRelativePoint(anchor.x) + anchor.y * anchorOffset;
      // Delta is a fixed offset in the link's own frame and does not scale with the radii.
      return p + delta.x * axis + delta.y * normal;
    }
  }
}
