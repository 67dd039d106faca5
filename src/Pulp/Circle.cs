/*
 * Defines the circle primitive used for contour queries, plus the Unity components that display
 * and edit a RoundShape2D held in a RoundShape2DAsset. RoundShapeEditPanel maps between its
 * RectTransform and shape space, scaling so that heightInUnits shape units span the rect's height,
 * and raises onValueChange when its target or scale changes. Components derived from
 * RoundShapeEditPanelListenerBase subscribe to that event; RoundShapeHandle builds on it to follow
 * the panel's shape, convert pointer drags into shape space and pass them to subclass hooks. Those
 * subclasses move named nodes through RoundShape2DNodesHierarchy and then invoke the shape's
 * ValueChangeEvent so listening handles re-read node positions. RoundShapeLocalLines stores named
 * segments between shape-local points, wrapped as a project asset by RoundShapeLocalLinesAsset.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Pulp
{
    [System.Serializable]
    public struct Circle : IShapeContour2D, IArea2D
    {
        public Vector2 center;
        public float radius;

        public Circle(Vector2 center, float radius)
        {
            this.center = center;
            this.radius = radius;
        }

        /// <summary>
        /// Angle 0 gives center + (radius, 0) and π/2 gives center + (0, radius).
        /// </summary>
        public Vector2 GetPointAtAngle(float angleRad)
        {
            return center + new Vector2(radius*Mathf.Cos(angleRad), radius*Mathf.Sin(angleRad));
        }

        /// <summary>
        /// Returns the raw Atan2 result in the range -π to π, without the 0 to 2π normalization
        /// Arc2D applies.
        /// </summary>
        public float GetAngleRadsTowardPoint(Vector2 point)
        {
            point -= center;
            return Mathf.Atan2(point.y, point.x);
        }

        public bool Contains(Vector2 point)
        {
            // Includes the border and compares squared distances to avoid a square root.
            return (center - point).sqrMagnitude <= radius*radius;
        }

        public bool IsOnBorder(Vector2 point)
        {
            // Same tolerance test as OverlapPoint, so border points need not be exact.
            return Mathf.Approximately((center - point).sqrMagnitude, radius*radius);
        }

        public override int GetHashCode()
        {
            // XOR of both parts keeps equal circles hashing alike, since equality compares center
            // and radius exactly.
            return center.GetHashCode() ^ radius.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is Circle && this == ((Circle) obj);
        }

        public static bool operator ==(Circle a, Circle b)
        {
            return a.center == b.center && a.radius == b.radius;
        }

        public static bool operator !=(Circle a, Circle b)
        {
            return a.center != b.center || a.radius != b.radius;
        }

        #region IArea2D Members

        public Rect Bounds
        {
            get
            {
                var diameter = 2*radius;
                // The rect starts at the lower-left corner, center minus radius on both axes, with
                // side 2·radius.
                return new Rect(center.x - radius, center.y - radius, diameter, diameter);
            }
        }

        #endregion

        #region IShapeContour2D Members

        public bool OverlapPoint(Vector2 point)
        {
            return Mathf.Approximately((point - center).sqrMagnitude, radius*radius);
        }

        public Vector2 GetClosestPointOf(Vector2 point)
        {
            // A query at the center has a zero offset, which Unity normalizes to zero, so the
            // center itself is returned.
            var normalizedDiff = (point - center).normalized;
            return center + radius*normalizedDiff;
        }

        public Vector2 GetNormalAt(Vector2 contourPoint)
        {
            // The point is not checked to lie on the border; any point gives the unit direction
            // from the center.
            return (contourPoint - center).normalized;
        }

        public Vector2 GetClosestNormalMatchingPoint(Vector2 point, Vector2 normal, out Vector2 resultNormal)
        {
            // Of the two circle points whose radial normal is parallel to the given one, picks the
            // one nearer the query point and flips the normal for the opposite point; ties favor
            // the normal's own direction.
            var angle = MathUtils.FromZeroToTwoPi(Mathf.Atan2(normal.y, normal.x));
            var ptAtAngle = GetPointAtAngle(angle);
            var ptAtReverseAngle = GetPointAtAngle(angle + Mathf.PI);

            if ((ptAtAngle - point).sqrMagnitude <= (ptAtReverseAngle - point).sqrMagnitude)
            {
                resultNormal = normal.normalized;
                return ptAtAngle;
            }
            else
            {
                resultNormal = -normal.normalized;
                return ptAtReverseAngle;
            }
        }

        #endregion
    }

    /// <summary>
    /// Re-raises each displayed-item change from the base PropertyDisplayer as onDisplay, passing
    /// the asset itself.
    /// </summary>
    public class DisplayRoundShape2DAsset : RoundShape2DAssetPropertyDisplayer
    {
        public RoundShape2DAssetEvent onDisplay = new RoundShape2DAssetEvent();

        protected override void OnDisplayedItemChange(RoundShape2DAsset item)
        {
            // Unity's overloaded equality makes this true for a destroyed component, so no event
            // is raised after destruction.
            if (this == null) return;

            onDisplay.Invoke(item);
        }
    }

    /// <summary>
    /// Exposes the displayed asset's Shape: onNullItem fires when there is no asset, onDisplay
    /// otherwise, and Set writes a shape back into the current asset.
    /// </summary>
    public class DisplayRoundShape2DAssetShape : RoundShape2DAssetPropertyDisplayer
    {
        public RoundShape2DEvent onDisplay = new RoundShape2DEvent();
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        public void Set(RoundShape2D value)
        {
            // With no displayed asset the value is dropped.
            var item = Item;
            if (item != null)
            {
                item.Shape = value;
            }
        }

        protected override void OnDisplayedItemChange(RoundShape2DAsset item)
        {
            if (this == null) return;

            if (item == null)
            {
                onNullItem.Invoke();
            }
            else
            {
                onDisplay.Invoke(item != null ? item.Shape : null);
            }
        }
    }

    ///<summary>
    /// Displays a RoundShape2DAsset
    ///</summary>
    [DisallowMultipleComponent]
    public class RoundShape2DAssetDisplayer : ItemDisplayer<RoundShape2DAsset, RoundShape2DAssetEvent>
    {
    }

    ///<summary>
    ///Unity event that passes a RoundShape2DAsset
    ///</summary>
    [System.Serializable]
    public class RoundShape2DAssetEvent : UnityEngine.Events.UnityEvent<RoundShape2DAsset>
    {
    }

    public abstract class RoundShape2DAssetPropertyDisplayer : PropertyDisplayer<RoundShape2DAsset, RoundShape2DAssetEvent, RoundShape2DAssetDisplayer>
    {
    }

    /// <summary>
    /// Handle that drags a named node so it follows the pointer around a pivot node, rotating and
    /// stretching the chain of nodes between them.
    /// </summary>
    public class RotateAndStretchNodeRoundShapeHandle : RoundShapeHandle
    {
        /// <summary>
        /// Square root of Mathf.Epsilon, the smallest pivot-to-node or pivot-to-pointer distance
        /// still accepted as a direction and stretch ratio.
        /// </summary>
        private static readonly float MIN_DISTANCE = Mathf.Sqrt(Mathf.Epsilon);

        #region Inspector

        [SerializeField]
        private string targetNodeName;

        [SerializeField]
        private string pivotParentNodeName;

        #endregion

        private RoundShape2D shape;
        private RoundShape2DNodesHierarchy shapeHierarchy;
        /// <summary>
        /// Reused between drags to hold the nodes from the target up toward the pivot parent,
        /// target first.
        /// </summary>
        private BetterList<RoundShape2D.Node> path = new BetterList<RoundShape2D.Node>();

        #region Lifetime

        protected override void OnEnable()
        {
            base.OnEnable();

            UpdateShapeSpacePosition();
        }

        #endregion

        #region Overrides

        protected override void OnShapeChange()
        {
            UpdateShapeSpacePosition();
        }

        protected override Vector2 OnBeginDrag(Vector2 currentPosition, Vector2 mousePosition)
        {
            // Shape and hierarchy are captured at drag start so OnDrag and OnEndDrag work on them.
            shape = Shape;
            if (shape != null)
            {
                shapeHierarchy = new RoundShape2DNodesHierarchy(shape);
            }
            else
            {
                shapeHierarchy = null;
            }

            RotateAndStrech(mousePosition);

            // The returned pointer position becomes the handle position, overriding the node
            // center that the shape change event inside RotateAndStrech may have set.
            return mousePosition;
        }

        protected override Vector2 OnDrag(Vector2 currentPosition, Vector2 mousePosition)
        {
            RotateAndStrech(mousePosition);

            return mousePosition;
        }

        protected override Vector2 OnEndDrag(Vector2 currentPosition, Vector2 mousePosition)
        {
            RotateAndStrech(mousePosition);

            return mousePosition;
        }

        #endregion

        /// <summary>
        /// Rebuilds the hierarchy and snaps the handle to the target node's center; an unknown node
        /// name leaves the handle where it is.
        /// </summary>
        private void UpdateShapeSpacePosition()
        {
            shape = Shape;
            if (shape != null)
            {
                shapeHierarchy = new RoundShape2DNodesHierarchy(shape);
                var node = shape.FindNode(targetNodeName);
                if (node != null)
                {
                    ShapeSpacePosition = node.center;
                }
            }
            else
            {
                shapeHierarchy = null;
            }
        }

        private void RotateAndStrech(Vector2 newPosition)
        {
            if (shape == null) return;

            var nodeTransform = shape.FindNode(targetNodeName);
            if (nodeTransform == null) return;

            var pivotParentTransform = shape.FindNode(pivotParentNodeName);
            if (pivotParentTransform == nodeTransform) return; //can't rotate a child to match its parent...

            // With no named pivot node, the shape origin serves as the pivot.
            var pivotCenter = pivotParentTransform != null ? pivotParentTransform.center : Vector2.zero;

            var oldDiff = nodeTransform.center - pivotCenter;
            var oldDistance = oldDiff.magnitude;
            if (oldDistance < MIN_DISTANCE) return; // too close to the node center, avoids teleporting

            var newDiff = newPosition - pivotCenter;
            var newDistance = newDiff.magnitude;
            if (newDistance <= MIN_DISTANCE) return; // too close to the node center, avoids teleporting

            var rotateAngleRad = MathUtils.SignedAngleRad(oldDiff, newDiff);

            path.Clear();
            var node = nodeTransform;
            path.Add(node);

            RoundShape2D.Node parent;
            // Collects ancestors until the pivot parent or the root, so the last entry is the
            // topmost node that moves; nodes at or above the pivot stay in place.
            while (shapeHierarchy.TryGetParent(node, out parent) && parent != null && parent != pivotParentTransform)
            {
                node = parent;
                path.Add(node);
            }

            // Rotating the top node about the pivot carries the whole chain, leaving the target at
            // its old distance along the pointer's direction.
            shapeHierarchy.RotateNodeAndChildren(node, pivotCenter, rotateAngleRad);

            // Each segment's component along the pointer direction grows by
            // newDistance/oldDistance. Example: target 2 units from the pivot on a one-node path,
            // pointer 3 units away: stretch 1.5, stretchVec is 0.5 times the direction, the dot is
            // 2, so the node moves 1 unit onto the pointer.
            var stretch = newDistance / oldDistance;
            var stretchDir = 1.0f / newDistance * newDiff;
            var stretchVec = (stretch - 1.0f) * stretchDir;

            var oldPivotCenter = pivotCenter;
            // The loop runs from the branch root down to the target. Translating a node also moves
            // its children, so each node is measured from the previous node's translated position:
            // the offset is the segment's own, and every segment stretches by the same ratio.
            for (int i = path.Count - 1; i >= 0; --i)
            {
                node = path[i];

                var newPivotCenter = node.center;
                var oldDiffFromPivot = newPivotCenter - oldPivotCenter;
                var dot = Vector2.Dot(oldDiffFromPivot, stretchDir);
                var translateVec = dot * stretchVec;

                shapeHierarchy.TranslateNodeAndChildren(node, translateVec);

                oldPivotCenter = newPivotCenter + translateVec;
            }

            // Notifies the shape's listeners, this handle included, so handles refresh from the
            // edited nodes.
            shape.ValueChangeEvent.Invoke();
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class RoundShapeEditPanel : MonoBehaviour, IValueChangeNotifier
    {
        #region Inspector

        [Header("Target")]
        [SerializeField]
        private RoundShape2DAsset target;

        private RectTransform rt;
        private Canvas canvas;

        [Header("Parameters")]
        [SerializeField]
        private float heightInUnits = 2;

        [Header("Events")]
        [SerializeField]
        public UnityEngine.Events.UnityEvent onValueChange = new UnityEngine.Events.UnityEvent();

        #endregion

        /// <summary>
        /// Local rect units per shape unit and its inverse, both recomputed by RecalculateScale.
        /// </summary>
        private float scale = 1;
        private float invScale = 1;

        public UnityEngine.Events.UnityEvent ValueChangeEvent { get { return onValueChange; } }
        /// <summary>
        /// Setters notify only on a real change; Shape also needs a target asset, otherwise the
        /// assignment is dropped.
        /// </summary>
        public RoundShape2D Shape { get { return target != null ? target.Shape : null; } set { if (target != null && value != target.Shape) { target.Shape = value; OnValueChange(); } } }
        public RoundShape2DAsset Target { get { return target; } set { if (value != target) { target = value; OnValueChange(); } } }
        public float HeightInUnits { get { return heightInUnits; } set { if (value != heightInUnits) { heightInUnits = value; RecalculateScale(); } } }

        /// <summary>
        /// Fetched lazily so the matrices work before Awake; the this == null check covers a
        /// destroyed panel.
        /// </summary>
        public RectTransform RectTransform { get { if (rt == null && this != null) rt = (RectTransform) transform; return rt; } }

        #region Computed

        /// <summary>
        /// Scales shape space into the panel's local space, then applies the RectTransform's
        /// local-to-world transform; WorldToShapeMatrix undoes the two steps in reverse order.
        /// </summary>
        public Matrix4x4 ShapeToWorldMatrix
        {
            get
            {
                var scaleMat = Matrix4x4.Scale(new Vector3(scale, scale, 1));
                var trsInPanel = RectTransform.localToWorldMatrix;
                return trsInPanel * scaleMat;
            }
        }

        public Matrix4x4 WorldToShapeMatrix
        {
            get 
            {
                var trsInPanel = RectTransform.worldToLocalMatrix;
                var invScaleMat = Matrix4x4.Scale(new Vector3(invScale, invScale, 1));
                return invScaleMat * trsInPanel;
            }
        }

        /// <summary>
        /// Goes through the panel's local space using the root canvas camera, then scales by
        /// invScale; returns false for a destroyed panel, a missing canvas, or a screen point whose
        /// ray misses the rect plane.
        /// </summary>
        public bool ScreenPointToShapeSpacePoint(Vector2 screenPoint, out Vector2 shapeSpacePoint)
        {
            shapeSpacePoint = default(Vector2);
            if (this == null || canvas == null) return false;

            var localPt = default(Vector2);
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, screenPoint, canvas.GetCanvasCamera(), out localPt))
            {
                shapeSpacePoint = invScale * localPt;
                return true;
            }

            return false;
        }

        #endregion

        #region Lifetime

        private void Awake()
        {
            rt = (RectTransform) transform;
            canvas = rt.GetRootCanvas();

            RecalculateScale();
        }

        private void OnValidate()
        {
            RecalculateScale();
        }

        private void OnEnable()
        {
            RecalculateScale();
        }

        private void OnTransformParentChange()
        {
            // Reparenting can put the panel under another root canvas, which changes the camera
            // used for screen conversion.
            canvas = rt.GetRootCanvas();
        }

        private void OnRectTransformDimensionsChange()
        {
            RecalculateScale();
        }

        #endregion

        #region Internals

        private void RecalculateScale()
        {
            if (this == null) return;

            var rectHeight = Mathf.Abs(RectTransform.rect.height);
            // Example: a rect 400 units tall with heightInUnits 2 gives scale 200 and invScale
            // 0.005; a zero setting or zero rect height sets both to 0 instead of dividing by
            // zero.
            scale = heightInUnits != 0 ? rectHeight/heightInUnits : 0;
            invScale = scale != 0 ? 1/scale : 0;

            // Every recalculation notifies listeners, so handles reposition when the rect resizes.
            OnValueChange();
        }

        #endregion

        #region Event calling

        private void OnValueChange()
        {
            // Events are suppressed while the panel is inactive or disabled.
            if (isActiveAndEnabled)
            {
                onValueChange.Invoke();
            }
        }

        #endregion
    }

    /// <summary>
    /// Tracks one RoundShapeEditPanel, the assigned one or else the nearest in the parents, and
    /// forwards each of its onValueChange events to OnEditPanelChange.
    /// </summary>
    public abstract class RoundShapeEditPanelListenerBase : MonoBehaviour
    {
        #region Inspector

        [Header("RoundShapeEditPanel (Set 'None' to use the parent one)")]
        [SerializeField]
        private RoundShapeEditPanel editPanel;

        #endregion

        private RoundShapeEditPanel listenedEditPanel;

        #region Properties

        public RoundShapeEditPanel EditPanel
        {
            get { return editPanel; }
            set
            {
                if (value == editPanel) return;

                editPanel = value;
                // While inactive only the field changes; OnEnable picks the new panel up.
                if (isActiveAndEnabled)
                {
                    StartListening();
                }
            }
        }

        public RoundShapeEditPanel ListenedEditPanel { get { return listenedEditPanel; } }

        #endregion

        #region Overridables

        protected abstract void OnEditPanelChange(RoundShapeEditPanel editPanel);

        #endregion

        #region Lifetime

        protected virtual void OnValidate()
        {
        }

        protected virtual void OnEnable()
        {
            StartListening();
        }

        protected virtual void OnDisable()
        {
            StopListening();
        }

        private void StartListening()
        {
            var newEditPanel = editPanel != null ? editPanel : GetComponentInParent<RoundShapeEditPanel>();
            // Re-subscribing to the same panel is skipped so the listener is never added twice.
            if (newEditPanel == listenedEditPanel) return;
            StopListening();

            if (newEditPanel != null)
            {
                newEditPanel.onValueChange.AddListener(OnValueChange);
                listenedEditPanel = newEditPanel;
                // One immediate call lets subclasses sync with the new panel; if no panel is
                // found, the old one is dropped without a call.
                OnValueChange();
            }
        }

        private void StopListening()
        {
            if (listenedEditPanel != null)
            {
                listenedEditPanel.onValueChange.RemoveListener(OnValueChange);
                listenedEditPanel = null;
            }
        }

        private void OnValueChange()
        {
            OnEditPanelChange(listenedEditPanel);
        }

        #endregion
    }

    /// <summary>
    /// Base for draggable handles: keeps its world position at shapeSpacePosition mapped through
    /// the panel, follows the panel's current shape, and routes Unity drag events through subclass
    /// hooks in shape space.
    /// </summary>
    public abstract class RoundShapeHandle : RoundShapeEditPanelListenerBase, UnityEngine.EventSystems.IBeginDragHandler, UnityEngine.EventSystems.IDragHandler, UnityEngine.EventSystems.IEndDragHandler
    {
        #region Inspector

        [Header("Parameters")]
        [SerializeField]
        private Vector2 shapeSpacePosition;

        #endregion

        private bool isDragging;
        protected Transform myTransform;
        private RoundShapeEditPanel panel;
        private RoundShape2D listenedShape;

        #region Properties

        public Vector2 ShapeSpacePosition
        {
            get { return shapeSpacePosition; }
            set
            {
                // Only an actual change moves the transform.
                if (value != shapeSpacePosition)
                {
                    shapeSpacePosition = value;
                    UpdateTransformPosition();
                }
            }
        }

        public bool IsDragging { get { return isDragging; } }
        public RoundShape2D Shape { get { return panel != null ? panel.Shape : null; } }

        #endregion

        #region Overridables

        protected abstract void OnShapeChange();
        protected abstract Vector2 OnBeginDrag(Vector2 currentPosition, Vector2 mousePosition);
        protected abstract Vector2 OnDrag(Vector2 currentPosition, Vector2 mousePosition);
        protected abstract Vector2 OnEndDrag(Vector2 currentPosition, Vector2 mousePosition);

        #endregion

        #region Lifetime

        protected virtual void Awake()
        {
            myTransform = transform;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            StartListeningShape(Shape);
            UpdateTransformPosition();
        }

        /// <summary>
        /// Runs on every panel change, scale and target changes included, so the shape subscription
        /// and world position are refreshed each time.
        /// </summary>
        protected override void OnEditPanelChange(RoundShapeEditPanel editPanel)
        {
            panel = editPanel;
            if (isActiveAndEnabled)
            {
                StartListeningShape(Shape);
            }
            UpdateTransformPosition();
        }

        private void StartListeningShape(RoundShape2D shape)
        {
            // One subscription per shape, followed by an immediate OnShapeChange so the subclass
            // syncs with it.
            if (shape == listenedShape) return;
            StopListeningShape();

            if (shape != null)
            {
                shape.ValueChangeEvent.AddListener(OnShapeChange);
                listenedShape = shape;
                OnShapeChange();
            }
        }

        private void StopListeningShape()
        {
            if (listenedShape != null)
            {
                listenedShape.ValueChangeEvent.RemoveListener(OnShapeChange);
                listenedShape = null;
            }
        }

        #endregion

        #region Event handlers

        public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Set before any check, so IsDragging turns true even without a panel or a hit, and
            // only OnEndDrag clears it.
            isDragging = true;

            if (panel == null) return;

            var shapeSpacePos = default(Vector2);
            if (panel.ScreenPointToShapeSpacePoint(eventData.position, out shapeSpacePos))
            {
                // The subclass gets the current handle position and the pointer in shape space and
                // returns the new handle position.
                ShapeSpacePosition = OnBeginDrag(shapeSpacePosition, shapeSpacePos);
            }
        }

        public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (panel == null) return;

            var shapeSpacePos = default(Vector2);
            if (panel.ScreenPointToShapeSpacePoint(eventData.position, out shapeSpacePos))
            {
                ShapeSpacePosition = OnDrag(shapeSpacePosition, shapeSpacePos);
            }
        }

        public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            isDragging = false;

            if (panel == null) return;

            var shapeSpacePos = default(Vector2);
            if (panel.ScreenPointToShapeSpacePoint(eventData.position, out shapeSpacePos))
            {
                ShapeSpacePosition = OnEndDrag(shapeSpacePosition, shapeSpacePos);
            }
        }

        #endregion

        #region Internals

        private void UpdateTransformPosition()
        {
            // Before Awake or without a panel the transform stays where it is.
            if (panel == null || myTransform == null) return;

            myTransform.position = 
                panel.ShapeToWorldMatrix.TransformPoint(new Vector3(shapeSpacePosition.x, shapeSpacePosition.y, 0));
        }

        #endregion
    }

    /// <summary>
    /// Handle that moves a named node onto the pointer, carrying its children through the hierarchy
    /// when affectChildren is set.
    /// </summary>
    public class TranslateNodeRoundShapeHandle : RoundShapeHandle
    {
        #region Inspector

        [SerializeField]
        private string targetNodeName;

        #endregion

        private RoundShape2D shape;
        private RoundShape2DNodesHierarchy shapeHierarchy;

        [SerializeField]
        private bool affectChildren = true;

        #region Lifetime

        protected override void OnEnable()
        {
            base.OnEnable();

            UpdateShapeSpacePosition();
        }

        #endregion

        #region Overrides

        protected override void OnShapeChange()
        {
            UpdateShapeSpacePosition();
        }

        protected override Vector2 OnBeginDrag(Vector2 currentPosition, Vector2 mousePosition)
        {
            shape = Shape;
            if (shape != null)
            {
                shapeHierarchy = new RoundShape2DNodesHierarchy(shape);
            }
            else
            {
                shapeHierarchy = null;
            }

            TranslateNode(mousePosition);

            return mousePosition;
        }

        protected override Vector2 OnDrag(Vector2 currentPosition, Vector2 mousePosition)
        {
            TranslateNode(mousePosition);

            return mousePosition;
        }

        protected override Vector2 OnEndDrag(Vector2 currentPosition, Vector2 mousePosition)
        {
            TranslateNode(mousePosition);

            return mousePosition;
        }

        #endregion

        private void UpdateShapeSpacePosition()
        {
            shape = Shape;
            if (shape != null)
            {
                shapeHierarchy = new RoundShape2DNodesHierarchy(shape);
                var node = shape.FindNode(targetNodeName);
                if (node != null)
                {
                    ShapeSpacePosition = node.center;
                }
            }
            else
            {
                shapeHierarchy = null;
            }
        }

        private void TranslateNode(Vector2 newPosition)
        {
            if (shape == null) return;

            var node = shape.FindNode(targetNodeName);
            if (node == null) return;

            if (affectChildren)
            {
                // Translating by the offset puts the node on the pointer: center (1, 1) and
                // pointer (3, 2) give a move of (2, 1).
                shapeHierarchy.TranslateNodeAndChildren(node, newPosition - node.center);
            }
            else
            {
                // Only this node's center changes; its children keep their positions.
                node.center = newPosition;
            }

            // Raising the event makes listening handles re-read node centers.
            shape.ValueChangeEvent.Invoke();
        }
    }

    /// <summary>
    /// Serializable list of named segments whose ends are RoundShapeLocalPoint values, resolved
    /// against whichever shape is passed in.
    /// </summary>
    [System.Serializable]
    public class RoundShapeLocalLines
    {
        [SerializeField]
        private List<Line> lines = new List<Line>();

        public List<Line> Lines { get { return lines; } set { lines = value; } }

        [System.Serializable]
        public class Line
        {
            [SerializeField]
            private string name;

            [SerializeField]
            private RoundShapeLocalPoint startPoint;

            [SerializeField]
            private RoundShapeLocalPoint endPoint;

            public string Name { get { return name; } set { name = value; } }
            public RoundShapeLocalPoint StartPoint { get { return startPoint; } set { startPoint = value; } }
            public RoundShapeLocalPoint EndPoint { get { return endPoint; } set { endPoint = value; } }

            public Line(string name, RoundShapeLocalPoint startPoint, RoundShapeLocalPoint endPoint)
            {
                this.name = name;
                this.startPoint = startPoint;
                this.endPoint = endPoint;
            }

            public bool TryGetPointPositions(RoundShape2D shape, out Vector2 start, out Vector2 end)
            {
                start = default(Vector2);
                end = default(Vector2);
                // Succeeds only when both ends exist and both resolve; evaluation stops at the
                // first failure, leaving the remaining out value at its default.
                return startPoint != null && endPoint != null &&
                    startPoint.TryGetPosition(shape, out start) && endPoint.TryGetPosition(shape, out end);
            }
        }

        public Line FindLine(string name)
        {
            // Returns the first line with exactly that name, or null when none matches, so later
            // duplicates cannot be found by name.
            return lines.Find(l => l.Name == name);
        }
    }

    /// <summary>
    /// Lets a line set be created as a project asset from the Create menu.
    /// </summary>
    [UnityEngine.CreateAssetMenu(menuName = "PulpBundle/RoundShapeLocalLinesAsset")]
    public class RoundShapeLocalLinesAsset : ScriptableObject
    {
        #region Inspectors

        [SerializeField]
        private RoundShapeLocalLines lines;

        #endregion

        public RoundShapeLocalLines Lines { get { return lines; } set { lines = value; } }
    }
}
