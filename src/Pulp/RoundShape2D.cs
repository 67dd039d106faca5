using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
  [Serializable]
  public class RoundShape2DEvent : UnityEvent<RoundShape2D> { }

  [Serializable]
  public partial class RoundShape2D : ICloneable, IValueChangeNotifier, IRefreshable
  {

    // ========================== Sub Classes ========================== //

    [Serializable]
    public class Node
    {
      public string name;
      public string parentName;
      public Vector2 center;
      public float radius;
      public float minRadius;
      public float maxRadius;

      public Node() { }
      public Node(string name)
      {
        this.name = name;
      }
      public Node(string name, Vector2 center, float radius)
      {
        this.name = name;
        this.center = center;
        this.radius = radius;
        this.minRadius = radius;
        this.maxRadius = radius;
      }
      public Node(string name, Vector2 center, float minRadius, float maxRadius)
      {
        this.name = name;
        this.center = center;
        this.radius = Mathf.Clamp(radius, minRadius, maxRadius);
        this.minRadius = minRadius;
        this.maxRadius = maxRadius;
      }

      public Circle ToCircle()
      {
        return new Circle(center, radius);
      }
    }

    [Serializable]
    public class Link
    {
      public string name;

      public string n1;
      public string n2;

      public float minLength;
      public float maxLength;

      [Range(0.0f, 1.0f)]
      public float centerOfMass;

      public Link() { }
      public Link(string n1, string n2)
      {
        this.n1 = n1;
        this.n2 = n2;
        this.minLength = 0.0f;
        this.maxLength = float.PositiveInfinity;
      }
      public Link(string n1, string n2, float minLength, float maxLength)
      {
        this.n1 = n1;
        this.n2 = n2;
        this.minLength = minLength;
        this.maxLength = maxLength;
      }
      public Link(Node n1, Node n2, float minLength, float maxLength)
      {
        this.n1 = n1.name;
        this.n2 = n2.name;
        this.minLength = minLength;
        this.maxLength = maxLength;
      }
    }

    [Serializable]
    public class AngularConstraint
    {
      public string childLink;
      public string parentLink;

      public float minAngle;
      public float maxAngle;

      [Range(0.0f, 1.0f)]
      public float moveParentRatio;
    }

    public class LinkContours
    {
      public Segment2D leftSegment;
      public Segment2D rightSegment;

      public List<Segment2D> leftContours = new List<Segment2D>();
      public List<Segment2D> rightContours = new List<Segment2D>();

      public LinkContours(Segment2D leftSegment, Segment2D rightSegment)
      {
        this.leftSegment = leftSegment;
        this.leftContours.Add(leftSegment);
        this.rightSegment = rightSegment;
        this.rightContours.Add(rightSegment);
      }

      public bool Contains(Vector2 point)
      {
        return
          leftSegment.IsOnRightSide(point) && rightSegment.IsOnLeftSide(point)
          && new Segment2D(leftSegment.start, rightSegment.start).IsOnLeftSide(point)
          && new Segment2D(leftSegment.end, rightSegment.end).IsOnRightSide(point);
      }

      public Vector2 LeftStart { get { return leftSegment.start; } }
      public Vector2 LeftEnd { get { return leftSegment.end; } }
      public Vector2 RightStart { get { return rightSegment.start; } }
      public Vector2 RightEnd { get { return rightSegment.end; } }
    }

    public class Contours
    {
      public RoundShape2D shape;

      public Dictionary<Node, List<Arc2D>> nodesContours = new Dictionary<Node, List<Arc2D>>();
      public Dictionary<Link, LinkContours> linksContours = new Dictionary<Link, LinkContours>();

      public Contours(RoundShape2D shape)
      {
        this.shape = shape;
      }
    }

    [Header("Nodes")]
    [SerializeField]
    private List<Node> nodes = new List<Node>();

    [Header("Links")]
    [SerializeField]
    private List<Link> links = new List<Link>();

    [Header("Angular Constraints")]
    [SerializeField]
    private List<AngularConstraint> angularConstaints = new List<AngularConstraint>();

    // ========================== Properties & Getters ========================== //

    private UnityEvent onValueChanged = new UnityEvent();

    public UnityEvent ValueChangeEvent => onValueChanged;

    public List<Node> Nodes { get { return nodes; } }
    public List<Link> Links { get { return links; } }
    public List<AngularConstraint> AngularConstaints { get { return angularConstaints; } }

    public Node FindNode(string name)
    {
      return nodes.Find(n => n.name == name);
    }

    public Link FindLink(string name)
    {
      return links.Find(l => l.name == name);
    }

    public bool TryFindLinkNodes(Link link, out Node n1, out Node n2)
    {
      n1 = FindNode(link.n1);
      n2 = FindNode(link.n2);
      return n1 != null && n2 != null;
    }

    // ========================== Functions ========================== //

    public RefreshTime RefreshTime => RefreshTime.LateUpdate;

    public void Refresh()
    {
      onValueChanged.Invoke();
    }

    object ICloneable.Clone()
    {
      return Clone();
    }

    public RoundShape2D Clone()
    {
      string jsonRepresentation = JsonUtility.ToJson(this, false);
      return JsonUtility.FromJson<RoundShape2D>(jsonRepresentation);
    }

    public void CopyFrom(RoundShape2D other)
    {
      string jsonRepresentation = other != null ? JsonUtility.ToJson(other, false) : "{}";
      JsonUtility.FromJsonOverwrite(jsonRepresentation, this);
      RefreshablesRefresherUtils.SetDirty(this);
    }

    public Contours GenerateContours()
    {
      Contours contours = GenerateAllContours();
      RemoveInnerContours(contours);
      return contours;
    }

    private Contours GenerateAllContours()
    {
      Contours contours = new Contours(this);

      foreach(Node node in nodes)
      {
        Arc2D arc = new Arc2D(new Circle(node.center, node.radius));
        List<Arc2D> arcs = new List<Arc2D>(4);
        arcs.Add(arc);
        contours.nodesContours.Add(node, arcs);
      }

      foreach(Link link in links)
      {
        if(!TryFindLinkNodes(link, out var n1, out var n2))
        {
          continue;
        }
        if(Shape2DUtils.GetCapsuleSegments(n1.ToCircle(), n2.ToCircle(), out var leftSeg, out var rightSeg))
          {
            contours.linksContours.Add(link, new LinkContours(leftSeg, rightSeg));
          }
      }

      return contours;
    }

    private void RemoveInnerContours(Contours contours)
    {
      Dictionary<Node, List<Arc2D>> nodesContours = contours.nodesContours;
      Dictionary<Link, LinkContours> linksContours = contours.linksContours;

      for(int l1Index = links.Count - 1; l1Index >= 0; l1Index--)
      {
        Link l1 = links[l1Index];
        if(!TryFindLinkNodes(l1, out var n1, out var n2))
        {
          continue;
        }
        
        // remove arcs inside nodes
        Circle c1 = n1.ToCircle();
        Circle c2 = n2.ToCircle();
        if(Shape2DUtils.Intersect(c1, c2, out var a1, out var a2))
        {
          SubstractArc(nodesContours[n1], a1.StartAngleRad, a1.EndAngleRad);
          SubstractArc(nodesContours[n2], a2.StartAngleRad, a2.EndAngleRad);
        }

        // remove segments inside nodes
        if(linksContours.TryGetValue(l1, out var l1lc))
        {
          // remove arcs of nodes concidering the upcomming link
          SubstractArc(nodesContours[n1], c1.GetAngleRadsTowardPoint(l1lc.rightSegment.start), c1.GetAngleRadsTowardPoint(l1lc.leftSegment.start));
          SubstractArc(nodesContours[n2], c2.GetAngleRadsTowardPoint(l1lc.leftSegment.end), c2.GetAngleRadsTowardPoint(l1lc.rightSegment.end));

          // intersections between links
          for(int l2Index = l1Index - 1; l2Index >= 0; l2Index--)
          {
            Link l2 = links[l2Index];
            if(linksContours.TryGetValue(l2, out var l2lc))
            {
              SubstractLinkContoursIntersection(l1lc, l2lc);
            }
          }

          // remove segments in nodes
          for(int nIndex = nodes.Count - 1; nIndex >= 0; nIndex--)
          {
            SubstractLinkContoursInNode(l1lc, nodes[nIndex]);
          }
        }
      }
    }
    
    private void SubstractArc(List<Arc2D> arcs, float startAngleRad, float endAngleRad)
    {
      for(int i = arcs.Count - 1; i >= 0; i--)
      {
        Arc2D arc = arcs[i];
        int subRes = Shape2DUtils.SubstractArcRads(arc, startAngleRad, endAngleRad, out var res, out var cutted);
        if(subRes == 0)
        {
          arcs.RemoveAt(i);
        }
        else
        {
          arcs[i] = res;
          if(subRes == 2)
          {
            arcs.Add(cutted);
          }
        }
      }
    }

    private void SubstractLinkContoursIntersection(LinkContours lc1, LinkContours lc2)
    {
      SubstractContainedPart(lc1.leftSegment, lc2, lc1.leftContours);
      SubstractContainedPart(lc1.rightSegment, lc2, lc1.rightContours);
      SubstractContainedPart(lc2.leftSegment, lc1, lc2.leftContours);
      SubstractContainedPart(lc2.rightSegment, lc1, lc2.rightContours);
    }

    private void SubstractLinkContoursInNode(LinkContours lc, Node node)
    {
      SubstractLinkContoursInCircle(lc, node.ToCircle());
    }

    private void SubstractLinkContoursInCircle(LinkContours lc, Circle circle)
    {
      SubstractContainedPart(lc.leftSegment, circle, lc.leftContours);
      SubstractContainedPart(lc.rightSegment, circle, lc.rightContours);
    }

    private void SubstractContainedPart(Segment2D fullSegment, Circle circle, List<Segment2D> segmentParts)
    {
      if(Shape2DUtils.Overlap(circle, fullSegment, out var intersection))
      {
        if(Vector2.Dot(fullSegment.Direction, intersection.Direction) < 0.0f)
        {
          intersection.Reverse();
        }
        SubstractSegment(segmentParts, intersection);
      }
    }

    private void SubstractContainedPart(Segment2D fullSegment, LinkContours lc, List<Segment2D> segmentParts)
    {
      if(TryGetContainedSegmentPart(fullSegment, lc, out var seg))
      {
        SubstractSegment(segmentParts, seg);
      }
    }

    private bool TryGetSingleIntersection(Segment2D segment, LinkContours lc, out Vector2 intersection)
    {
      return
        Shape2DUtils.Intersect(segment, lc.leftSegment, out intersection)
        || Shape2DUtils.Intersect(segment, lc.rightSegment, out intersection)
        || Shape2DUtils.Intersect(segment, new Segment2D(lc.LeftStart, lc.RightStart), out intersection)
        || Shape2DUtils.Intersect(segment, new Segment2D(lc.LeftEnd, lc.RightEnd), out intersection);
    }
    
    private void SubstractSegment(List<Segment2D> segments, Segment2D subSegment)
    {
      // warning: we assume that subsegment is an inner segment of one or more segments
      //          if that assumption is not satisfied, it might have weird behaviour
      Vector2 axis = subSegment.Direction;
      float subStart = Vector2.Dot(subSegment.start, axis);
      float subEnd = Vector2.Dot(subSegment.end, axis);
      if(subEnd <= subStart)
      {
        return;
      }
      for(int i = segments.Count - 1; i >= 0; i--)
      {
        Segment2D seg = segments[i];
        float segStart = Vector2.Dot(seg.start, axis);
        float segEnd = Vector2.Dot(seg.end, axis);
        if(segEnd <= segStart)
        {
          Debug.LogWarning($"[RoundShape2D.SubstractSegment] IllegalStalte: segEnd <= segStart : {segEnd} <= {segStart}");
        }
        if(segStart < subStart)
        {
          if(subStart < segEnd)
          {
            segments[i] = new Segment2D(seg.start, subSegment.start);
            if(subEnd < segEnd)
            {
              segments.Insert(i + 1, new Segment2D(subSegment.end, seg.end));
            }
          }
        }
        else if(subEnd > segStart)
        {
          if(subEnd < segEnd)
          {
            segments[i] = new Segment2D(subSegment.end, seg.end);
          }
          else
          {
            segments.RemoveAt(i);
          }
        }
      }
    }
  }

  // ====================================================================================================================================================== //

  [CreateAssetMenu(menuName = "PulpBundle/RoundShape2DAsset")]
  public class RoundShape2DAsset : ScriptableObject
  {
    [SerializeField]
    private RoundShape2D shape = new RoundShape2D();
    private RoundShape2D runtimeShape = null;
    private bool toBeInit = true;

    // ========================== RUNTIME CALLBAKCS ========================== //

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    private void OnPlayModeChange()
    {
      if(!Application.isPlaying)
      {
        toBeInit = true;
        runtimeShape = null;
      }
    }

    // ========================== Properties & Getters ========================== //

    public RoundShape2D Shape
    {
      get
      {
        if(toBeInit)
        {
          runtimeShape = shape != null ? shape.Clone() : null;
          toBeInit = false;
        }
      #if UNITY_EDITOR
        if(!Application.isPlaying)
        {
          return shape;
        }
        else
        {
          return runtimeShape;
        }
      #else
        return runtimeShape;
      #endif
      }
      set
      {
        runtimeShape = value;
        toBeInit = false;
      }
    }

    // ========================== Functions ========================== //

    public void ResetShape()
    {
      if(runtimeShape != null)
      {
        runtimeShape.CopyFrom(shape);
      }
      else
      {
        runtimeShape = shape != null ? shape.Clone() : null;
      }
      toBeInit = false;
    }
  }
}
