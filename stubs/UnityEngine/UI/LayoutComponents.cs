// Stand-in for Unity: ContentSizeFitter, AspectRatioFitter and LayoutElement for real. The content size fitter sets its own
// size to its min or preferred size on each fitted axis during a layout rebuild; the aspect ratio fitter sizes its rect from
// the ratio (width from height, height from width, or fitted in / enveloping the parent) as soon as it changes and on layout
// rebuilds; a layout element overrides the layout sizes with priority 1 or takes its object out of layout.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public partial class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

        protected ContentSizeFitter() { }

        public FitMode horizontalFit { get => m_HorizontalFit; set { if (m_HorizontalFit == value) return; m_HorizontalFit = value; SetDirty(); } }
        public FitMode verticalFit { get => m_VerticalFit; set { if (m_VerticalFit == value) return; m_VerticalFit = value; SetDirty(); } }

        RectTransform rectTransform => (RectTransform)transform;

        protected override void OnEnable()
        {
            base.OnEnable();
            LayoutRebuilder.Watch(this);
            SetDirty();
        }

        protected override void OnDisable()
        {
            LayoutRebuilder.Unwatch(this);
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange() { SetDirty(); }

        void Fit(int axis)
        {
            FitMode mode = axis == 0 ? m_HorizontalFit : m_VerticalFit;
            if (mode == FitMode.Unconstrained) return;
            float size = mode == FitMode.MinSize ? LayoutUtility.GetMinSize(rectTransform, axis) : LayoutUtility.GetPreferredSize(rectTransform, axis);
            // Unity's ContentSizeFitter also records the size it drives in a
            // DrivenRectTransformTracker, which locks it in the inspector. This stub only sets the
            // size.
            RectUtil.SetSize(rectTransform, axis, size);
        }

        public virtual void SetLayoutHorizontal() { Fit(0); }
        public virtual void SetLayoutVertical() { Fit(1); }

        protected void SetDirty()
        {
            if (!IsActive()) return;
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public partial class AspectRatioFitter : UIBehaviour, ILayoutSelfController
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        [SerializeField] private AspectMode m_AspectMode = AspectMode.None;
        [SerializeField] private float m_AspectRatio = 1;

        protected AspectRatioFitter() { }

        public AspectMode aspectMode { get => m_AspectMode; set { if (m_AspectMode == value) return; m_AspectMode = value; SetDirty(); } }
        public float aspectRatio { get => m_AspectRatio; set { if (m_AspectRatio == value) return; m_AspectRatio = value; SetDirty(); } }

        RectTransform rectTransform => (RectTransform)transform;

        protected override void OnEnable()
        {
            base.OnEnable();
            LayoutRebuilder.Watch(this);
            SetDirty();
        }

        protected override void OnDisable()
        {
            LayoutRebuilder.Unwatch(this);
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange() { UpdateRect(); }

        void UpdateRect()
        {
            if (!IsActive() || m_AspectRatio <= 0f) return;
            RectTransform rt = rectTransform;
            switch (m_AspectMode)
            {
                case AspectMode.WidthControlsHeight:
                    RectUtil.SetSize(rt, 1, rt.rect.width / m_AspectRatio);
                    break;
                case AspectMode.HeightControlsWidth:
                    RectUtil.SetSize(rt, 0, rt.rect.height * m_AspectRatio);
                    break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                {
                    Vector2 parent = RectUtil.ParentSize(rt);
                    if (parent.x <= 0f || parent.y <= 0f) break;
                    // Fitting keeps the whole rect inside the parent; enveloping covers the parent.
                    bool parentWider = parent.x / parent.y > m_AspectRatio;
                    bool matchHeight = parentWider == (m_AspectMode == AspectMode.FitInParent);
                    Vector2 size = matchHeight ? new Vector2(parent.y * m_AspectRatio, parent.y) : new Vector2(parent.x, parent.x / m_AspectRatio);
                    RectUtil.SetAnchors(rt, Vector2.zero, Vector2.one);
                    RectUtil.SetAnchoredPosition(rt, Vector2.zero);
                    RectUtil.SetSizeDelta(rt, size - parent);
                    break;
                }
            }
        }

        /// <summary>
        /// Unity's AspectRatioFitter leaves both layout callbacks empty and applies the ratio from
        /// its own change callbacks. Here the horizontal layout pass also applies it.
        /// </summary>
        public virtual void SetLayoutHorizontal() { UpdateRect(); }
        public virtual void SetLayoutVertical() { }

        protected void SetDirty() { UpdateRect(); }
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1;
        [SerializeField] private float m_MinHeight = -1;
        [SerializeField] private float m_PreferredWidth = -1;
        [SerializeField] private float m_PreferredHeight = -1;
        [SerializeField] private float m_FlexibleWidth = -1;
        [SerializeField] private float m_FlexibleHeight = -1;
        [SerializeField] private int m_LayoutPriority = 1;

        protected LayoutElement() { }

        public virtual bool ignoreLayout { get => m_IgnoreLayout; set { if (m_IgnoreLayout == value) return; m_IgnoreLayout = value; SetDirty(); } }
        public virtual float minWidth { get => m_MinWidth; set { if (m_MinWidth == value) return; m_MinWidth = value; SetDirty(); } }
        public virtual float minHeight { get => m_MinHeight; set { if (m_MinHeight == value) return; m_MinHeight = value; SetDirty(); } }
        public virtual float preferredWidth { get => m_PreferredWidth; set { if (m_PreferredWidth == value) return; m_PreferredWidth = value; SetDirty(); } }
        public virtual float preferredHeight { get => m_PreferredHeight; set { if (m_PreferredHeight == value) return; m_PreferredHeight = value; SetDirty(); } }
        public virtual float flexibleWidth { get => m_FlexibleWidth; set { if (m_FlexibleWidth == value) return; m_FlexibleWidth = value; SetDirty(); } }
        public virtual float flexibleHeight { get => m_FlexibleHeight; set { if (m_FlexibleHeight == value) return; m_FlexibleHeight = value; SetDirty(); } }
        public virtual int layoutPriority { get => m_LayoutPriority; set { if (m_LayoutPriority == value) return; m_LayoutPriority = value; SetDirty(); } }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }

        protected override void OnEnable() { base.OnEnable(); SetDirty(); }
        protected override void OnTransformParentChanged() { SetDirty(); }
        protected override void OnDisable() { SetDirty(); base.OnDisable(); }
        protected override void OnDidApplyAnimationProperties() { SetDirty(); }
        protected override void OnBeforeTransformParentChanged() { SetDirty(); }

        protected void SetDirty()
        {
            if (!IsActive() && !(this != null && gameObject.activeInHierarchy)) return;
            LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        }
    }
}
