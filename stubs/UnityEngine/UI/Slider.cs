// Stand-in for Unity: Slider for real - value clamped to min/max (rounded with wholeNumbers), normalizedValue,
// onValueChanged, the fill and handle rects' anchors following the value in the slider's direction, and pressing or dragging
// the pointer over the handle area setting the value.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public partial class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler, ICanvasElement
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        [Serializable]
        public partial class SliderEvent : UnityEvent<float> { }

        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        private Vector2 m_Offset = Vector2.zero;

        protected Slider() { }

        /// <summary>
        /// There is no handleRect property here, unlike Unity's Slider, so the handle can only come
        /// from the serialized field and changing it at runtime is not possible.
        /// </summary>
        public RectTransform fillRect { get => m_FillRect; set { m_FillRect = value; UpdateVisuals(); } }
        public Direction direction { get => m_Direction; set { m_Direction = value; UpdateVisuals(); } }
        public float minValue { get => m_MinValue; set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); UpdateVisuals(); } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); UpdateVisuals(); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value); UpdateVisuals(); } }
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public virtual float value
        {
            get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set => Set(value);
        }

        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        public float normalizedValue
        {
            get => Mathf.Approximately(minValue, maxValue) ? 0 : Mathf.InverseLerp(minValue, maxValue, value);
            set => this.value = Mathf.Lerp(minValue, maxValue, value);
        }

        int axis => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1;
        bool reverseValue => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

        float ClampValue(float input)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            return m_WholeNumbers ? Mathf.Round(v) : v;
        }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float v = ClampValue(input);
            if (m_Value == v) return;
            m_Value = v;
            UpdateVisuals();
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        /// <summary>
        /// Rebuild is empty in this stub; Unity's Slider, in the editor, invokes onValueChanged
        /// with the current value during the prelayout rebuild.
        /// </summary>
        public virtual void Rebuild(CanvasUpdate executing) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }

        protected override void OnEnable()
        {
            base.OnEnable();
            Set(m_Value, false);
            UpdateVisuals();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            if (IsActive()) UpdateVisuals();
        }

        /// <summary>The fill spans from the start to the value, the handle sits at the value (both by anchors).</summary>
        void UpdateVisuals()
        {
            float nv = normalizedValue;
            if (m_FillRect != null)
            {
                Vector2 min = Vector2.zero, max = Vector2.one;
                var fillImage = m_FillRect.GetComponent<Image>();
                if (fillImage != null && fillImage.type == Image.Type.Filled) fillImage.fillAmount = nv;
                else if (reverseValue) min = RectUtil.With(min, axis, 1 - nv);
                else max = RectUtil.With(max, axis, nv);
                RectUtil.SetAnchors(m_FillRect, min, max);
            }
            if (m_HandleRect != null)
            {
                float p = reverseValue ? 1 - nv : nv;
                RectUtil.SetAnchors(m_HandleRect, RectUtil.With(Vector2.zero, axis, p), RectUtil.With(Vector2.one, axis, p));
            }
        }

        RectTransform ClickRect
        {
            get
            {
                if (m_HandleRect != null && m_HandleRect.parent is RectTransform h) return h;
                if (m_FillRect != null && m_FillRect.parent is RectTransform f) return f;
                return null;
            }
        }

        void UpdateDrag(PointerEventData eventData, Camera cam)
        {
            RectTransform area = ClickRect;
            if (area == null) return;
            float length = RectUtil.Get(area.rect.size, axis);
            if (length <= 0) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(area, eventData.position, cam, out Vector2 local)) return;
            local -= area.rect.position;
            float v = Mathf.Clamp01((RectUtil.Get(local - m_Offset, axis)) / length);
            normalizedValue = reverseValue ? 1f - v : v;
        }

        /// <summary>
        /// There is no OnMove override here, so arrow keys never change the value, unlike Unity's
        /// Slider, which steps it along its axis by 1 with wholeNumbers, else by a tenth of the
        /// range.
        /// </summary>
        bool MayDrag(PointerEventData eventData) => IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            base.OnPointerDown(eventData);
            m_Offset = Vector2.zero;
            if (m_HandleRect != null && RectTransformUtility.RectangleContainsScreenPoint(m_HandleRect, eventData.position, eventData.enterEventCamera))
            {
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_HandleRect, eventData.position, eventData.pressEventCamera, out Vector2 local))
                    m_Offset = local;
            }
            else
            {
                UpdateDrag(eventData, eventData.pressEventCamera);
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            UpdateDrag(eventData, eventData.pressEventCamera);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            eventData.useDragThreshold = false;
        }
    }
}
