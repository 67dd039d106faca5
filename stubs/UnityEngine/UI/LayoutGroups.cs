// Stand-in for Unity: LayoutGroup, HorizontalLayoutGroup, VerticalLayoutGroup and GridLayoutGroup for real. Groups take their
// active children that do not ignore layout; a horizontal/vertical group gives each child its min size, then shares the
// room up to the preferred sizes, then the rest by flexible size (force-expand counts as flexible 1), with padding, spacing
// and child alignment; the cross axis fills or takes the preferred size. A grid places cellSize cells in rows or columns
// from a start corner, with a fixed column or row count or as many as fit. Children are driven by anchoring them to the
// group's top-left and setting anchoredPosition/sizeDelta, as Unity does.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract partial class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        [System.NonSerialized] private List<RectTransform> m_RectChildren = new List<RectTransform>();
        private Vector2 m_TotalMinSize = Vector2.zero;
        private Vector2 m_TotalPreferredSize = Vector2.zero;
        private Vector2 m_TotalFlexibleSize = Vector2.zero;

        protected LayoutGroup() { }

        public RectOffset padding { get => m_Padding; set => SetProperty(ref m_Padding, value); }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => SetProperty(ref m_ChildAlignment, value); }

        protected RectTransform rectTransform => (RectTransform)transform;
        protected List<RectTransform> rectChildren => m_RectChildren;

        /// <summary>Collects the active children that take part in the layout.</summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            var list = new List<RectTransform>();
            for (int i = 0; i < rectTransform.childCount; i++)
            {
                if (rectTransform.GetChild(i) is RectTransform rt && rt.gameObject.activeInHierarchy && !LayoutRebuilder.IsIgnoringLayout(rt))
                    list.Add(rt);
            }
            m_RectChildren = list;
        }

        public abstract void CalculateLayoutInputVertical();

        public virtual float minWidth => GetTotalMinSize(0);
        public virtual float preferredWidth => GetTotalPreferredSize(0);
        public virtual float flexibleWidth => GetTotalFlexibleSize(0);
        public virtual float minHeight => GetTotalMinSize(1);
        public virtual float preferredHeight => GetTotalPreferredSize(1);
        public virtual float flexibleHeight => GetTotalFlexibleSize(1);
        public virtual int layoutPriority => 0;

        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected float GetTotalMinSize(int axis) => RectUtil.Get(m_TotalMinSize, axis);
        protected float GetTotalPreferredSize(int axis) => RectUtil.Get(m_TotalPreferredSize, axis);
        protected float GetTotalFlexibleSize(int axis) => RectUtil.Get(m_TotalFlexibleSize, axis);

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMinSize = RectUtil.With(m_TotalMinSize, axis, totalMin);
            m_TotalPreferredSize = RectUtil.With(m_TotalPreferredSize, axis, totalPreferred);
            m_TotalFlexibleSize = RectUtil.With(m_TotalFlexibleSize, axis, totalFlexible);
        }

        float PaddingOn(int axis) => axis == 0 ? m_Padding.horizontal : m_Padding.vertical;

        /// <summary>0 for left/top, 0.5 for center/middle, 1 for right/bottom.</summary>
        protected float GetAlignmentOnAxis(int axis)
        {
            return axis == 0 ? (int)m_ChildAlignment % 3 * 0.5f : (int)m_ChildAlignment / 3 * 0.5f;
        }

        /// <summary>Where content of that size (without padding) starts from the left/top edge, given the child alignment.</summary>
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float available = RectUtil.Get(rectTransform.rect.size, axis);
            float surplus = available - (requiredSpaceWithoutPadding + PaddingOn(axis));
            return (axis == 0 ? m_Padding.left : m_Padding.top) + surplus * GetAlignmentOnAxis(axis);
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
        {
            if (rect == null) return;
            // Unity's LayoutGroup also records the anchors, position and size it drives here in a
            // DrivenRectTransformTracker. This stub keeps no such record.
            RectUtil.SetAnchors(rect, Vector2.up, Vector2.up);
            float size = RectUtil.Get(rect.sizeDelta, axis);
            PlaceAlongAxis(rect, axis, pos, size);
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            RectUtil.SetAnchors(rect, Vector2.up, Vector2.up);
            RectUtil.SetSizeDelta(rect, RectUtil.With(rect.sizeDelta, axis, size));
            PlaceAlongAxis(rect, axis, pos, size);
        }

        // pos is measured from the group's left edge (x) or down from its top edge (y) to the child's edge.
        static void PlaceAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            float p = axis == 0 ? pos + size * rect.pivot.x : -pos - size * (1f - rect.pivot.y);
            RectUtil.SetAnchoredPosition(rect, RectUtil.With(rect.anchoredPosition, axis, p));
        }

        protected bool isRootLayoutGroup => !(transform.parent is RectTransform p) || p.GetComponent<ILayoutGroup>() == null;

        protected override void OnEnable()
        {
            base.OnEnable();
            LayoutRebuilder.Watch(this);
            UIHierarchy.DriveCanvasAbove(transform);
            SetDirty();
        }

        protected override void OnDisable()
        {
            LayoutRebuilder.Unwatch(this);
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnDidApplyAnimationProperties() { SetDirty(); }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            if (isRootLayoutGroup) SetDirty();
        }

        protected virtual void OnTransformChildrenChanged() { SetDirty(); }

        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue))) return;
            currentValue = newValue;
            SetDirty();
        }

        protected void SetDirty()
        {
            if (!IsActive()) return;
            // MarkLayoutForRebuild returns at once while a layout rebuild is running, so a change
            // made then is dropped here. Unity's LayoutGroup instead starts a coroutine that marks
            // the layout again on a later frame.
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }
    }

    public abstract partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        public float spacing { get => m_Spacing; set => SetProperty(ref m_Spacing, value); }
        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => SetProperty(ref m_ChildForceExpandWidth, value); }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => SetProperty(ref m_ChildForceExpandHeight, value); }
        public bool childControlWidth { get => m_ChildControlWidth; set => SetProperty(ref m_ChildControlWidth, value); }
        public bool childControlHeight { get => m_ChildControlHeight; set => SetProperty(ref m_ChildControlHeight, value); }

        bool Controls(int axis) => axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
        bool Expands(int axis) => axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
        float PaddingOn(int axis) => axis == 0 ? padding.horizontal : padding.vertical;

        /// <summary>
        /// These sizes never take the child's local scale into account. Unity's group scales them
        /// when childScaleWidth or childScaleHeight is set.
        /// </summary>
        void ChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
        {
            if (Controls(axis))
            {
                min = LayoutUtility.GetMinSize(child, axis);
                preferred = LayoutUtility.GetPreferredSize(child, axis);
                flexible = LayoutUtility.GetFlexibleSize(child, axis);
            }
            else
            {
                // A child whose size the group does not control keeps its own size.
                min = preferred = RectUtil.Get(child.sizeDelta, axis);
                flexible = 0;
            }
            if (Expands(axis)) flexible = Mathf.Max(flexible, 1);
        }

        /// <summary>Totals for one axis: summed along the group's direction (with spacing), the largest child across it.</summary>
        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            bool across = (axis == 1) != isVertical;
            float pad = PaddingOn(axis);
            float min = 0, preferred = 0, flexible = 0;
            var children = rectChildren;
            foreach (var child in children)
            {
                ChildSizes(child, axis, out float cMin, out float cPref, out float cFlex);
                if (across)
                {
                    min = Mathf.Max(min, cMin);
                    preferred = Mathf.Max(preferred, cPref);
                    flexible = Mathf.Max(flexible, cFlex);
                }
                else
                {
                    min += cMin;
                    preferred += cPref;
                    flexible += cFlex;
                }
            }
            if (!across && children.Count > 1)
            {
                min += m_Spacing * (children.Count - 1);
                preferred += m_Spacing * (children.Count - 1);
            }
            SetLayoutInputForAxis(min + pad, Mathf.Max(min, preferred) + pad, flexible, axis);
        }

        /// <summary>Sizes and places the children on one axis from the totals that CalcAlongAxis found.</summary>
        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            bool across = (axis == 1) != isVertical;
            float size = RectUtil.Get(rectTransform.rect.size, axis);
            float inner = size - PaddingOn(axis);
            float align = GetAlignmentOnAxis(axis);
            var children = rectChildren;

            if (across)
            {
                foreach (var child in children)
                {
                    ChildSizes(child, axis, out float cMin, out float cPref, out float cFlex);
                    float room = Mathf.Clamp(inner, cMin, cFlex > 0 ? Mathf.Max(inner, cMin) : cPref);
                    float start = GetStartOffset(axis, room);
                    if (Controls(axis)) SetChildAlongAxis(child, axis, start, room);
                    else SetChildAlongAxis(child, axis, start + (room - RectUtil.Get(child.sizeDelta, axis)) * align);
                }
                return;
            }

            float totalMin = GetTotalMinSize(axis), totalPref = GetTotalPreferredSize(axis), totalFlex = GetTotalFlexibleSize(axis);
            // Below the preferred total, sizes go from min towards preferred; above it, the surplus goes by flexibility,
            // or, with no flexible child, the block is aligned.
            float t = totalPref > totalMin ? Mathf.Clamp01((size - totalMin) / (totalPref - totalMin)) : 1f;
            float surplus = size - totalPref;
            float perFlex = surplus > 0 && totalFlex > 0 ? surplus / totalFlex : 0f;
            float pos = axis == 0 ? padding.left : padding.top;
            if (surplus > 0 && totalFlex <= 0) pos = GetStartOffset(axis, totalPref - PaddingOn(axis));
            foreach (var child in children)
            {
                ChildSizes(child, axis, out float cMin, out float cPref, out float cFlex);
                float childSize = Mathf.Lerp(cMin, cPref, t) + cFlex * perFlex;
                if (Controls(axis)) SetChildAlongAxis(child, axis, pos, childSize);
                else SetChildAlongAxis(child, axis, pos + (childSize - RectUtil.Get(child.sizeDelta, axis)) * align);
                pos += childSize + m_Spacing;
            }
        }
    }

    public partial class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected HorizontalLayoutGroup() { }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, false);
        }

        public override void CalculateLayoutInputVertical() { CalcAlongAxis(1, false); }
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, false); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, false); }
    }

    public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected VerticalLayoutGroup() { }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, true);
        }

        public override void CalculateLayoutInputVertical() { CalcAlongAxis(1, true); }
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, true); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, true); }
    }

    public partial class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] protected Corner m_StartCorner = Corner.UpperLeft;
        [SerializeField] protected Axis m_StartAxis = Axis.Horizontal;
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        protected GridLayoutGroup() { }

        public Axis startAxis { get => m_StartAxis; set => SetProperty(ref m_StartAxis, value); }
        public Vector2 cellSize { get => m_CellSize; set => SetProperty(ref m_CellSize, value); }
        public Vector2 spacing { get => m_Spacing; set => SetProperty(ref m_Spacing, value); }
        public Constraint constraint { get => m_Constraint; set => SetProperty(ref m_Constraint, value); }
        public int constraintCount { get => m_ConstraintCount; set => SetProperty(ref m_ConstraintCount, Mathf.Max(1, value)); }

        int Count => rectChildren.Count;

        /// <summary>
        /// With zero cells the span is 0 here. Unity's grid computes cells times (cell plus
        /// spacing) minus one spacing, so for an empty grid in flexible mode its preferred width is
        /// the padding minus the spacing.
        /// </summary>
        float Span(int cells, int axis) => cells <= 0 ? 0 : cells * RectUtil.Get(m_CellSize, axis) + (cells - 1) * RectUtil.Get(m_Spacing, axis);

        // How many cells fit along an axis of the group's rect.
        int Fit(int axis)
        {
            float step = RectUtil.Get(m_CellSize, axis) + RectUtil.Get(m_Spacing, axis);
            if (step <= 0) return int.MaxValue;
            float room = RectUtil.Get(rectTransform.rect.size, axis) - (axis == 0 ? padding.horizontal : padding.vertical);
            return Mathf.Max(1, Mathf.FloorToInt((room + RectUtil.Get(m_Spacing, axis) + 0.001f) / step));
        }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            int minCols, prefCols;
            if (m_Constraint == Constraint.FixedColumnCount) minCols = prefCols = m_ConstraintCount;
            else if (m_Constraint == Constraint.FixedRowCount) minCols = prefCols = Mathf.CeilToInt(Count / (float)m_ConstraintCount - 0.001f);
            else { minCols = 1; prefCols = Mathf.CeilToInt(Mathf.Sqrt(Count)); }
            SetLayoutInputForAxis(padding.horizontal + Span(minCols, 0), padding.horizontal + Span(prefCols, 0), -1, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            int rows;
            if (m_Constraint == Constraint.FixedColumnCount) rows = Mathf.CeilToInt(Count / (float)m_ConstraintCount - 0.001f);
            else if (m_Constraint == Constraint.FixedRowCount) rows = m_ConstraintCount;
            else rows = Mathf.CeilToInt(Count / (float)Fit(0) - 0.001f);
            float h = padding.vertical + Span(rows, 1);
            SetLayoutInputForAxis(h, h, -1, 1);
        }

        public override void SetLayoutHorizontal() { SetCellsAlongAxis(0); }
        public override void SetLayoutVertical() { SetCellsAlongAxis(1); }

        void SetCellsAlongAxis(int axis)
        {
            var children = rectChildren;
            if (axis == 0)
            {
                // First pass: every cell gets the cell size; places come in the vertical pass.
                foreach (var child in children)
                {
                    RectUtil.SetAnchors(child, Vector2.up, Vector2.up);
                    RectUtil.SetSizeDelta(child, m_CellSize);
                }
                return;
            }

            int n = children.Count;
            if (n == 0) return;
            int cols, rows;
            if (m_Constraint == Constraint.FixedColumnCount) { cols = m_ConstraintCount; rows = Mathf.CeilToInt(n / (float)cols - 0.001f); }
            else if (m_Constraint == Constraint.FixedRowCount) { rows = m_ConstraintCount; cols = Mathf.CeilToInt(n / (float)rows - 0.001f); }
            else { cols = Fit(0); rows = Fit(1); }

            int perLine;
            int usedCols, usedRows;
            if (m_StartAxis == Axis.Horizontal)
            {
                perLine = cols;
                usedCols = Mathf.Clamp(cols, 1, n);
                usedRows = Mathf.Clamp(rows, 1, Mathf.CeilToInt(n / (float)perLine));
            }
            else
            {
                perLine = rows;
                usedRows = Mathf.Clamp(rows, 1, n);
                usedCols = Mathf.Clamp(cols, 1, Mathf.CeilToInt(n / (float)perLine));
            }

            float startX = GetStartOffset(0, Span(usedCols, 0));
            float startY = GetStartOffset(1, Span(usedRows, 1));
            bool fromRight = (int)m_StartCorner % 2 == 1;
            bool fromBottom = (int)m_StartCorner / 2 == 1;
            for (int i = 0; i < n; i++)
            {
                int x, y;
                if (m_StartAxis == Axis.Horizontal) { x = i % perLine; y = i / perLine; }
                else { x = i / perLine; y = i % perLine; }
                if (fromRight) x = usedCols - 1 - x;
                if (fromBottom) y = usedRows - 1 - y;
                SetChildAlongAxis(children[i], 0, startX + (m_CellSize.x + m_Spacing.x) * x, m_CellSize.x);
                SetChildAlongAxis(children[i], 1, startY + (m_CellSize.y + m_Spacing.y) * y, m_CellSize.y);
            }
        }
    }
}
