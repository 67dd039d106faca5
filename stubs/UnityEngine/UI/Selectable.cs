// Stand-in for Unity: Selectable for real - interactable (with the parent CanvasGroups), the selection state from pointer
// enter/exit/down/up and select/deselect, state transitions (colour tint on the target graphic's CanvasRenderer at once,
// sprite swap, animator triggers) through the virtual DoStateTransition, selecting itself on pointer down, and navigation:
// explicit, or the nearest interactable Selectable in the direction by geometry (FindSelectableOn*).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public partial struct Navigation : IEquatable<Navigation>
    {
        [Flags]
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        [SerializeField] private Mode m_Mode;
        [SerializeField] private Selectable m_SelectOnUp;
        [SerializeField] private Selectable m_SelectOnDown;
        [SerializeField] private Selectable m_SelectOnLeft;
        [SerializeField] private Selectable m_SelectOnRight;

        public Mode mode { get => m_Mode; set => m_Mode = value; }
        public Selectable selectOnUp { get => m_SelectOnUp; set => m_SelectOnUp = value; }
        public Selectable selectOnDown { get => m_SelectOnDown; set => m_SelectOnDown = value; }
        public Selectable selectOnLeft { get => m_SelectOnLeft; set => m_SelectOnLeft = value; }
        public Selectable selectOnRight { get => m_SelectOnRight; set => m_SelectOnRight = value; }

        public static Navigation defaultNavigation => new Navigation { m_Mode = Mode.Automatic };

        public bool Equals(Navigation other) =>
            mode == other.mode && selectOnUp == other.selectOnUp && selectOnDown == other.selectOnDown &&
            selectOnLeft == other.selectOnLeft && selectOnRight == other.selectOnRight;
    }

    [Serializable]
    public partial struct ColorBlock : IEquatable<ColorBlock>
    {
        [SerializeField] private Color m_NormalColor;
        [SerializeField] private Color m_HighlightedColor;
        [SerializeField] private Color m_PressedColor;
        [SerializeField] private Color m_SelectedColor;
        [SerializeField] private Color m_DisabledColor;
        [SerializeField] private float m_ColorMultiplier;
        [SerializeField] private float m_FadeDuration;

        public Color normalColor { get => m_NormalColor; set => m_NormalColor = value; }
        public Color highlightedColor { get => m_HighlightedColor; set => m_HighlightedColor = value; }
        public Color pressedColor { get => m_PressedColor; set => m_PressedColor = value; }
        public Color selectedColor { get => m_SelectedColor; set => m_SelectedColor = value; }
        public Color disabledColor { get => m_DisabledColor; set => m_DisabledColor = value; }
        public float colorMultiplier { get => m_ColorMultiplier; set => m_ColorMultiplier = value; }
        public float fadeDuration { get => m_FadeDuration; set => m_FadeDuration = value; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            m_NormalColor = new Color32(255, 255, 255, 255),
            m_HighlightedColor = new Color32(245, 245, 245, 255),
            m_PressedColor = new Color32(200, 200, 200, 255),
            m_SelectedColor = new Color32(245, 245, 245, 255),
            m_DisabledColor = new Color32(200, 200, 200, 128),
            m_ColorMultiplier = 1f,
            m_FadeDuration = 0.1f
        };

        public bool Equals(ColorBlock other) =>
            normalColor == other.normalColor && highlightedColor == other.highlightedColor && pressedColor == other.pressedColor &&
            selectedColor == other.selectedColor && disabledColor == other.disabledColor &&
            colorMultiplier == other.colorMultiplier && fadeDuration == other.fadeDuration;
    }

    [Serializable]
    public partial struct SpriteState : IEquatable<SpriteState>
    {
        [SerializeField] private Sprite m_HighlightedSprite;
        [SerializeField] private Sprite m_PressedSprite;
        [SerializeField] private Sprite m_SelectedSprite;
        [SerializeField] private Sprite m_DisabledSprite;

        public Sprite highlightedSprite { get => m_HighlightedSprite; set => m_HighlightedSprite = value; }
        public Sprite pressedSprite { get => m_PressedSprite; set => m_PressedSprite = value; }
        public Sprite selectedSprite { get => m_SelectedSprite; set => m_SelectedSprite = value; }
        public Sprite disabledSprite { get => m_DisabledSprite; set => m_DisabledSprite = value; }

        public bool Equals(SpriteState other) =>
            highlightedSprite == other.highlightedSprite && pressedSprite == other.pressedSprite &&
            selectedSprite == other.selectedSprite && disabledSprite == other.disabledSprite;
    }

    [Serializable]
    public partial class AnimationTriggers
    {
        [SerializeField] private string m_NormalTrigger = "Normal";
        [SerializeField] private string m_HighlightedTrigger = "Highlighted";
        [SerializeField] private string m_PressedTrigger = "Pressed";
        [SerializeField] private string m_SelectedTrigger = "Selected";
        [SerializeField] private string m_DisabledTrigger = "Disabled";

        public string normalTrigger { get => m_NormalTrigger; set => m_NormalTrigger = value; }
        public string highlightedTrigger { get => m_HighlightedTrigger; set => m_HighlightedTrigger = value; }
        public string pressedTrigger { get => m_PressedTrigger; set => m_PressedTrigger = value; }
        public string selectedTrigger { get => m_SelectedTrigger; set => m_SelectedTrigger = value; }
        public string disabledTrigger { get => m_DisabledTrigger; set => m_DisabledTrigger = value; }
    }

    [DisallowMultipleComponent]
    public partial class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        static readonly List<Selectable> s_List = new List<Selectable>();

        static Selectable() { EngineHost.ResetHooks += () => s_List.Clear(); }

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private SpriteState m_SpriteState;
        [SerializeField] private AnimationTriggers m_AnimationTriggers = new AnimationTriggers();
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        private bool isPointerInside { get; set; }
        private bool isPointerDown { get; set; }
        private bool hasSelection { get; set; }

        protected Selectable() { }

        public Navigation navigation { get => m_Navigation; set { m_Navigation = value; } }
        public Transition transition { get => m_Transition; set { m_Transition = value; OnSetProperty(); } }
        public ColorBlock colors { get => m_Colors; set { m_Colors = value; OnSetProperty(); } }
        public Graphic targetGraphic { get => m_TargetGraphic; set { m_TargetGraphic = value; OnSetProperty(); } }

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                OnSetProperty();
            }
        }

        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
        public Animator animator => GetComponent<Animator>();

        /// <summary>Interactable, and no CanvasGroup above (up to one ignoring its parents) forbids interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (g == null || !g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }

        protected override void Awake()
        {
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_List.Contains(this)) s_List.Add(this);
            hasSelection = EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
            isPointerDown = false;
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            s_List.Remove(this);
            InstantClearState();
            base.OnDisable();
        }

        protected override void OnCanvasGroupChanged()
        {
            OnSetProperty();
        }

        protected override void OnDidApplyAnimationProperties()
        {
            OnSetProperty();
        }

        void OnSetProperty()
        {
            if (isActiveAndEnabled) DoStateTransition(currentSelectionState, true);
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (isPointerDown) return SelectionState.Pressed;
                if (hasSelection) return SelectionState.Selected;
                if (isPointerInside) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        protected virtual void InstantClearState()
        {
            isPointerInside = false;
            isPointerDown = false;
            hasSelection = false;
            switch (m_Transition)
            {
                case Transition.ColorTint: StartColorTween(Color.white, true); break;
                case Transition.SpriteSwap: DoSpriteSwap(null); break;
                case Transition.Animation: TriggerAnimation(m_AnimationTriggers.normalTrigger); break;
            }
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            if (!gameObject.activeInHierarchy) return;
            Color tint;
            Sprite sprite;
            string trigger;
            switch (state)
            {
                case SelectionState.Highlighted: tint = m_Colors.highlightedColor; sprite = m_SpriteState.highlightedSprite; trigger = m_AnimationTriggers.highlightedTrigger; break;
                case SelectionState.Pressed: tint = m_Colors.pressedColor; sprite = m_SpriteState.pressedSprite; trigger = m_AnimationTriggers.pressedTrigger; break;
                case SelectionState.Selected: tint = m_Colors.selectedColor; sprite = m_SpriteState.selectedSprite; trigger = m_AnimationTriggers.selectedTrigger; break;
                case SelectionState.Disabled: tint = m_Colors.disabledColor; sprite = m_SpriteState.disabledSprite; trigger = m_AnimationTriggers.disabledTrigger; break;
                default: tint = m_Colors.normalColor; sprite = null; trigger = m_AnimationTriggers.normalTrigger; break;
            }
            switch (m_Transition)
            {
                case Transition.ColorTint: StartColorTween(tint * m_Colors.colorMultiplier, instant); break;
                case Transition.SpriteSwap: DoSpriteSwap(sprite); break;
                case Transition.Animation: TriggerAnimation(trigger); break;
            }
        }

        void StartColorTween(Color targetColor, bool instant)
        {
            if (m_TargetGraphic == null) return;
            m_TargetGraphic.CrossFadeColor(targetColor, instant ? 0f : m_Colors.fadeDuration, true, true);
        }

        void DoSpriteSwap(Sprite newSprite)
        {
            if (image == null) return;
            image.overrideSprite = newSprite;
        }

        void TriggerAnimation(string trigger)
        {
            var a = animator;
            if (a == null || !a.isActiveAndEnabled || string.IsNullOrEmpty(trigger)) return;
            a.SetTrigger(trigger);
        }

        void Evaluate()
        {
            if (IsActive()) DoStateTransition(currentSelectionState, false);
        }

        protected bool IsHighlighted() => IsActive() && IsInteractable() && isPointerInside && !isPointerDown && !hasSelection;
        protected bool IsPressed() => IsActive() && IsInteractable() && isPointerDown;

        // ---- navigation ----

        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            Vector3 localDir = Quaternion.Inverse(transform.rotation) * dir;
            Vector3 from = transform.TransformPoint(EdgePoint(transform as RectTransform, localDir));
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            foreach (var sel in s_List)
            {
                if (sel == null || sel == this || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None) continue;
                Vector3 center = sel.transform is RectTransform rt ? rt.TransformPoint(rt.rect.center) : sel.transform.position;
                Vector3 toSel = center - from;
                float along = Vector3.Dot(dir, toSel);
                if (along <= 0f) continue;
                // Favours candidates straight ahead and near.
                float score = along / toSel.sqrMagnitude;
                if (score > bestScore) { bestScore = score; best = sel; }
            }
            return best;
        }

        static Vector3 EdgePoint(RectTransform rect, Vector2 dir)
        {
            if (rect == null) return Vector3.zero;
            Rect r = rect.rect;
            float m = Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
            if (m > 0f) dir /= m;
            return r.center + Vector2.Scale(r.size, dir * 0.5f);
        }

        public virtual Selectable FindSelectableOnLeft()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnLeft;
            return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.left) : null;
        }

        public virtual Selectable FindSelectableOnRight()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnRight;
            return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.right) : null;
        }

        public virtual Selectable FindSelectableOnUp()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnUp;
            return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.up) : null;
        }

        public virtual Selectable FindSelectableOnDown()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnDown;
            return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.down) : null;
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = null;
            switch (eventData.moveDir)
            {
                case MoveDirection.Right: next = FindSelectableOnRight(); break;
                case MoveDirection.Up: next = FindSelectableOnUp(); break;
                case MoveDirection.Left: next = FindSelectableOnLeft(); break;
                case MoveDirection.Down: next = FindSelectableOnDown(); break;
            }
            if (next != null && next.IsActive()) eventData.selectedObject = next.gameObject;
        }

        // ---- pointer and selection ----

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
            Evaluate();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
            Evaluate();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
            Evaluate();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
            Evaluate();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            hasSelection = true;
            Evaluate();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            hasSelection = false;
            Evaluate();
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }
    }
}
