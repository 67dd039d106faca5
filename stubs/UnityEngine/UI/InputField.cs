// Stand-in for Unity: InputField for real except the keyboard and caret drawing. The text setter applies the line type,
// validation (onValidateInput or the content type's rules) and the character limit and raises onValueChanged; the label
// (textComponent, asterisks for passwords) and placeholder follow the text. Selecting, clicking or submitting focuses it
// (ActivateInputField); deselecting or disabling ends the edit (DeactivateInputField raises onEndEdit). While focused, Enter
// (Input.GetKeyDown of Return or KeypadEnter, checked in LateUpdate) ends a single-line or multi-line-submit edit and Escape
// cancels it. Typing comes from the host: EngineHost.TypeText adds characters at the caret through HostType/HostEnter.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class InputField : Selectable, IUpdateSelectedHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, ISubmitHandler, ICanvasElement
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable] public partial class SubmitEvent : UnityEvent<string> { }
        [Serializable] public partial class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private InputType m_InputType = InputType.Standard;
        [SerializeField] private char m_AsteriskChar = '*';
        [SerializeField] private LineType m_LineType = LineType.SingleLine;
        [SerializeField] private CharacterValidation m_CharacterValidation = CharacterValidation.None;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [NonSerialized] private OnValidateInput m_OnValidateInput;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private bool m_ReadOnly;

        [NonSerialized] private bool m_AllowInput;
        [NonSerialized] private bool m_WasCanceled;
        [NonSerialized] private string m_OriginalText = "";
        [NonSerialized] protected int m_CaretPosition;
        [NonSerialized] protected int m_CaretSelectPosition;

        protected InputField() { }

        public bool isFocused => m_AllowInput;

        public Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }

        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        [Obsolete("onValueChange has been renamed to onValueChanged")]
        public OnChangeEvent onValueChange { get => onValueChanged; set => onValueChanged = value; }
        public OnValidateInput onValidateInput { get => m_OnValidateInput; set => m_OnValidateInput = value; }

        public int characterLimit
        {
            get => m_CharacterLimit;
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit) text = m_Text.Substring(0, m_CharacterLimit);
            }
        }

        public ContentType contentType { get => m_ContentType; set { m_ContentType = value; EnforceContentType(); } }

        public int caretPosition
        {
            get => m_CaretSelectPosition;
            set { selectionAnchorPosition = value; selectionFocusPosition = value; }
        }

        public int selectionAnchorPosition { get => m_CaretPosition; set => m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length); }
        public int selectionFocusPosition { get => m_CaretSelectPosition; set => m_CaretSelectPosition = Mathf.Clamp(value, 0, m_Text.Length); }

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        void SetText(string value, bool sendCallback)
        {
            if (m_Text == value) return;
            value = (value ?? "").Replace("\0", string.Empty);
            if (m_LineType == LineType.SingleLine) value = value.Replace("\n", "").Replace("\t", "");
            string result;
            if (m_OnValidateInput != null || m_CharacterValidation != CharacterValidation.None)
            {
                result = "";
                foreach (char c in value)
                {
                    char v = m_OnValidateInput != null ? m_OnValidateInput(result, result.Length, c) : Validate(result, result.Length, c);
                    if (v != 0) result += v;
                }
            }
            else result = value;
            if (m_CharacterLimit > 0 && result.Length > m_CharacterLimit) result = result.Substring(0, m_CharacterLimit);
            m_Text = result;
            m_CaretPosition = Mathf.Clamp(m_CaretPosition, 0, m_Text.Length);
            m_CaretSelectPosition = Mathf.Clamp(m_CaretSelectPosition, 0, m_Text.Length);
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        void EnforceContentType()
        {
            switch (m_ContentType)
            {
                case ContentType.Standard: m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.None; break;
                case ContentType.Autocorrected: m_InputType = InputType.AutoCorrect; m_CharacterValidation = CharacterValidation.None; break;
                case ContentType.IntegerNumber: Single(InputType.Standard, CharacterValidation.Integer); break;
                case ContentType.DecimalNumber: Single(InputType.Standard, CharacterValidation.Decimal); break;
                case ContentType.Alphanumeric: Single(InputType.Standard, CharacterValidation.Alphanumeric); break;
                case ContentType.Name: Single(InputType.Standard, CharacterValidation.Name); break;
                case ContentType.EmailAddress: Single(InputType.Standard, CharacterValidation.EmailAddress); break;
                case ContentType.Password: Single(InputType.Password, CharacterValidation.None); break;
                case ContentType.Pin: Single(InputType.Password, CharacterValidation.Integer); break;
            }
            UpdateLabel();
        }

        void Single(InputType input, CharacterValidation validation)
        {
            m_LineType = LineType.SingleLine;
            m_InputType = input;
            m_CharacterValidation = validation;
        }

        /// <summary>The character to add at pos for the field's character validation, or 0 to refuse it.</summary>
        protected char Validate(string text, int pos, char ch)
        {
            switch (m_CharacterValidation)
            {
                case CharacterValidation.None:
                    return ch;
                case CharacterValidation.Integer:
                case CharacterValidation.Decimal:
                {
                    bool signFirst = text.Length > 0 && text[0] == '-';
                    if (ch >= '0' && ch <= '9') return pos == 0 && signFirst ? (char)0 : ch;
                    if (ch == '-' && pos == 0 && !signFirst) return ch;
                    if (m_CharacterValidation == CharacterValidation.Decimal && (ch == '.' || ch == ',') && text.IndexOf('.') < 0 && text.IndexOf(',') < 0)
                        return ch;
                    return (char)0;
                }
                case CharacterValidation.Alphanumeric:
                    return char.IsLetterOrDigit(ch) && ch < 128 ? ch : (char)0;
                case CharacterValidation.Name:
                {
                    char prev = pos > 0 && pos <= text.Length ? text[pos - 1] : ' ';
                    if (char.IsLetter(ch)) return prev == ' ' ? char.ToUpperInvariant(ch) : char.ToLowerInvariant(ch);
                    if (ch == '\'' && prev != ' ' && prev != '\'' && text.IndexOf('\'') < 0) return ch;
                    if (ch == ' ' && pos > 0 && prev != ' ' && prev != '\'') return ch;
                    return (char)0;
                }
                case CharacterValidation.EmailAddress:
                {
                    if (char.IsLetterOrDigit(ch) && ch < 128) return ch;
                    if (ch == '@') return text.IndexOf('@') < 0 ? ch : (char)0;
                    if ("!#$%&'*+-/=?^_`{|}~".IndexOf(ch) >= 0) return ch;
                    if (ch == '.')
                    {
                        char prev = pos > 0 && pos <= text.Length ? text[pos - 1] : '.';
                        char next = pos < text.Length ? text[pos] : '\n';
                        return prev != '.' && next != '.' ? ch : (char)0;
                    }
                    return (char)0;
                }
            }
            return (char)0;
        }

        /// <summary>Shows the text in the text component (asterisks for a password) and the placeholder when empty.</summary>
        protected void UpdateLabel()
        {
            if (m_TextComponent != null)
                m_TextComponent.text = m_InputType == InputType.Password ? new string(m_AsteriskChar, m_Text.Length) : m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        public void ActivateInputField()
        {
            // Unity defers focusing to the next update and also refuses when there is no text
            // component or font. Here the field is focused at once, so isFocused is true as soon
            // as this returns, and a field with no text component can still take input.
            if (!IsActive() || !IsInteractable() || m_AllowInput) return;
            m_AllowInput = true;
            m_OriginalText = m_Text;
            m_WasCanceled = false;
            UpdateLabel();
        }

        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            if (m_WasCanceled) text = m_OriginalText;
            m_AllowInput = false;
            m_CaretPosition = m_CaretSelectPosition = Mathf.Clamp(m_CaretSelectPosition, 0, m_Text.Length);
            m_OnEndEdit.Invoke(m_Text);
            UpdateLabel();
        }

        public void MoveTextEnd(bool shift)
        {
            m_CaretSelectPosition = m_Text.Length;
            if (!shift) m_CaretPosition = m_CaretSelectPosition;
        }

        /// <summary>One typed character at the caret (replacing a selection), after validation and the character limit.</summary>
        internal void HostType(char c)
        {
            if (!m_AllowInput || m_ReadOnly) return;
            if (c == '\r' || c == 0) return;
            if (c == '\n' && m_LineType == LineType.SingleLine) return;
            int start = Math.Min(m_CaretPosition, m_CaretSelectPosition);
            int end = Math.Max(m_CaretPosition, m_CaretSelectPosition);
            string rest = m_Text.Remove(start, end - start);
            c = m_OnValidateInput != null ? m_OnValidateInput(rest, start, c) : Validate(rest, start, c);
            if (c == 0) return;
            if (m_CharacterLimit > 0 && rest.Length >= m_CharacterLimit) return;
            m_Text = rest.Insert(start, c.ToString());
            m_CaretPosition = m_CaretSelectPosition = start + 1;
            m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        /// <summary>The Enter key: a new line in a multi-line-newline field, else the key press that ends the edit next frame.</summary>
        internal void HostEnter()
        {
            if (m_LineType == LineType.MultiLineNewline) HostType('\n');
            else EngineHost.PressKey(KeyCode.Return);
        }

        protected virtual void LateUpdate()
        {
            if (!m_AllowInput) return;
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                m_WasCanceled = true;
                DeactivateInputField();
            }
            else if ((Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) && m_LineType != LineType.MultiLineNewline)
            {
                DeactivateInputField();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Text == null) m_Text = string.Empty;
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        /// <summary>
        /// Unity also handles pointer down, placing the caret at the pressed character when the
        /// field already has focus. Here presses and clicks leave the caret where it is.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            ActivateInputField();
        }

        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
            // Unity reads the queued key events here and applies typing, deletion, navigation and
            // shortcuts before using the event, but this stub only marks the event used.
            if (m_AllowInput) eventData.Use();
        }

        /// <summary>
        /// These are empty here, whereas Unity moves the selection end to the character being
        /// dragged over.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }

        public virtual void Rebuild(CanvasUpdate update) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }
    }
}
