// Stand-in for Unity: Dropdown. Real: the options (OptionData text/image), value (kept in the options' range; setting it
// raises onValueChanged), RefreshShownValue showing the chosen option in captionText/captionImage, AddOptions/ClearOptions.
// The pop-up list is a plain stand-in: Show/Hide (a click, submit or cancel) do nothing; no list objects are made from the
// template.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public partial class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public partial class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;

            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }

            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
        }

        [Serializable]
        public partial class OptionDataList
        {
            [SerializeField] private List<OptionData> m_Options;
            public List<OptionData> options { get => m_Options; set => m_Options = value; }
            public OptionDataList() { m_Options = new List<OptionData>(); }
        }

        [Serializable]
        public partial class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private RectTransform m_Template;
        [SerializeField] private Text m_CaptionText;
        [SerializeField] private Image m_CaptionImage;
        [SerializeField] private int m_Value;
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        static readonly OptionData s_NoOptionData = new OptionData();

        protected Dropdown() { }

        public RectTransform template { get => m_Template; set { m_Template = value; RefreshShownValue(); } }
        public Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public Image captionImage { get => m_CaptionImage; set { m_CaptionImage = value; RefreshShownValue(); } }

        public List<OptionData> options
        {
            get => m_Options.options;
            // A null list becomes an empty one in this stub; Unity stores the null, so the refresh
            // that follows throws.
            set { m_Options.options = value ?? new List<OptionData>(); RefreshShownValue(); }
        }

        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public int value
        {
            get => m_Value;
            set => Set(value);
        }

        public void SetValueWithoutNotify(int input) { Set(input, false); }

        void Set(int input, bool sendCallback = true)
        {
            // Nothing changes with no options or the same index; otherwise the index is kept in range.
            if (input == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_CaptionImage != null) m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            if (m_Template != null) m_Template.gameObject.SetActive(false);
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            OptionData data = s_NoOptionData;
            if (options.Count > 0) data = options[Mathf.Clamp(m_Value, 0, options.Count - 1)] ?? s_NoOptionData;
            if (m_CaptionText != null) m_CaptionText.text = data.text ?? "";
            if (m_CaptionImage != null)
            {
                m_CaptionImage.sprite = data.image;
                m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            this.options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (var s in options) this.options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void AddOptions(List<Sprite> options)
        {
            foreach (var s in options) this.options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void Show() { }

        public void Hide() { }

        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }
        public virtual void OnSubmit(BaseEventData eventData) { Show(); }
        public virtual void OnCancel(BaseEventData eventData) { Hide(); }
    }
}
