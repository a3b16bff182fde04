// Stand-in for UnityEngine.UI.InputField (Unity uGUI): focus by click or Select, typed text from Input.inputString, onValueChanged (old name onValueChange) and onEndEdit.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;
        string m_Original = string.Empty;
        bool m_Focused;
        OnChangeEvent m_OnValueChanged;
        SubmitEvent m_OnEndEdit;

        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public LineType lineType { get; set; }
        public Graphic placeholder { get; set; }
        public Text textComponent { get; set; }
        public bool isFocused { get { return m_Focused; } }
        public bool multiLine { get { return lineType != LineType.SingleLine; } }

        public OnChangeEvent onValueChanged
        {
            get { return UnityEventBase.Own(ref m_OnValueChanged, this); }
            set { m_OnValueChanged = value; if (value != null) value.owner = GetInstanceID(); }
        }

        public OnChangeEvent onValueChange
        {
            get { return onValueChanged; }
            set { onValueChanged = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return UnityEventBase.Own(ref m_OnEndEdit, this); }
            set { m_OnEndEdit = value; if (value != null) value.owner = GetInstanceID(); }
        }

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                // Only the length limit applies when text is set from code; Unity also strips line
                // breaks for a single-line field and validates each character against the content
                // type.
                if (characterLimit > 0 && v.Length > characterLimit)
                {
                    v = v.Substring(0, characterLimit);
                }
                if (v == m_Text)
                {
                    return;
                }
                m_Text = v;
                UpdateLabel();
                onValueChanged.Invoke(m_Text);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        void UpdateLabel()
        {
            if (textComponent != null)
            {
                bool hidden = contentType == ContentType.Password || contentType == ContentType.Pin;
                textComponent.text = hidden ? new string('*', m_Text.Length) : m_Text;
            }
            if (placeholder != null)
            {
                placeholder.enabled = m_Text.Length == 0;
            }
        }

        public void ActivateInputField()
        {
            if (m_Focused || !IsActive() || !IsInteractable())
            {
                return;
            }
            m_Focused = true;
            m_Original = m_Text;
        }

        public void DeactivateInputField()
        {
            if (!m_Focused)
            {
                return;
            }
            m_Focused = false;
            onEndEdit.Invoke(m_Text);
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

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (LeftClick(eventData) && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            }
            base.OnPointerDown(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                ActivateInputField();
            }
        }

        bool Accepts(string s, char c)
        {
            switch (contentType)
            {
                case ContentType.IntegerNumber:
                    return char.IsDigit(c) || (c == '-' && s.Length == 0);
                case ContentType.DecimalNumber:
                    return char.IsDigit(c) || (c == '-' && s.Length == 0) || (c == '.' && !s.Contains("."));
                case ContentType.Pin:
                    return char.IsDigit(c);
                case ContentType.Alphanumeric:
                    return char.IsLetterOrDigit(c);
                // Name and EmailAddress fall through to this case and accept any non-control
                // character, while Unity checks them by their own rules.
                default:
                    return !char.IsControl(c) || (c == '\n' && lineType == LineType.MultiLineNewline);
            }
        }

        protected virtual void LateUpdate()
        {
            if (!m_Focused)
            {
                return;
            }
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                text = m_Original;
                DeactivateInputField();
                return;
            }
            string typed = Input.inputString ?? string.Empty;
            if (Input.GetKeyDown(KeyCode.Backspace) && typed.IndexOf('\b') < 0)
            {
                typed += "\b";
            }
            if ((Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) && typed.IndexOf('\n') < 0 && typed.IndexOf('\r') < 0)
            {
                typed += "\n";
            }
            string s = m_Text;
            foreach (char raw in typed)
            {
                char c = raw == '\r' ? '\n' : raw;
                if (c == '\b')
                {
                    // There is no caret or selection, so edits happen only at the end of the text
                    // and backspace drops the last character, unlike Unity, where it deletes at
                    // the caret or the selection.
                    s = s.Length > 0 ? s.Substring(0, s.Length - 1) : s;
                }
                else if (c == '\n' && lineType != LineType.MultiLineNewline)
                {
                    text = s;
                    DeactivateInputField();
                    return;
                }
                else if (Accepts(s, c) && (characterLimit <= 0 || s.Length < characterLimit))
                {
                    s += c;
                }
            }
            text = s;
        }
    }
}
