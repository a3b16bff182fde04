// Stand-in for UnityEngine.Event, EventType and EventModifiers (Unity IMGUI): the event an OnGUI pass sees, fed by the host.
namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6,
        Repaint = 7, Layout = 8, DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12,
        ValidateCommand = 13, ExecuteCommand = 14, DragExited = 15, ContextClick = 16
    }

    [System.Flags]
    public enum EventModifiers
    {
        None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64
    }

    public class Event
    {
        private EventType m_Type;
        private Vector2 m_MousePosition;

        public Event()
        {
        }

        public Event(Event other)
        {
            m_Type = other.m_Type;
            rawType = other.rawType;
            m_MousePosition = other.m_MousePosition;
            delta = other.delta;
            button = other.button;
            keyCode = other.keyCode;
            character = other.character;
            modifiers = other.modifiers;
            clickCount = other.clickCount;
        }

        public static Event current { get; set; }

        public EventType type
        {
            get { return m_Type; }
            set { m_Type = value; rawType = value; }
        }

        public EventType rawType { get; private set; }

        // In GUI coordinates of the current group while this is Event.current (as Unity hands it inside BeginGroup).
        public Vector2 mousePosition
        {
            get { return this == current && GUIHost.InPass ? GUI.ScreenToLocal(m_MousePosition) : m_MousePosition; }
            set { m_MousePosition = value; }
        }

        internal Vector2 screenMousePosition
        {
            get { return m_MousePosition; }
        }

        public Vector2 delta { get; set; }
        public int button { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public EventModifiers modifiers { get; set; }
        public int clickCount { get; set; }

        public bool shift
        {
            get { return (modifiers & EventModifiers.Shift) != 0; }
            set { modifiers = value ? modifiers | EventModifiers.Shift : modifiers & ~EventModifiers.Shift; }
        }

        public bool control
        {
            get { return (modifiers & EventModifiers.Control) != 0; }
            set { modifiers = value ? modifiers | EventModifiers.Control : modifiers & ~EventModifiers.Control; }
        }

        public bool alt
        {
            get { return (modifiers & EventModifiers.Alt) != 0; }
            set { modifiers = value ? modifiers | EventModifiers.Alt : modifiers & ~EventModifiers.Alt; }
        }

        public bool command
        {
            get { return (modifiers & EventModifiers.Command) != 0; }
            set { modifiers = value ? modifiers | EventModifiers.Command : modifiers & ~EventModifiers.Command; }
        }

        public bool isMouse
        {
            get
            {
                EventType t = m_Type;
                return t == EventType.MouseDown || t == EventType.MouseUp || t == EventType.MouseMove
                    || t == EventType.MouseDrag || t == EventType.ContextClick;
            }
        }

        public bool isKey
        {
            get { return m_Type == EventType.KeyDown || m_Type == EventType.KeyUp; }
        }

        public void Use()
        {
            // On a Repaint or Layout event this stub silently leaves the type unchanged, while
            // Unity also logs an error for such a call.
            if (m_Type != EventType.Repaint && m_Type != EventType.Layout)
            {
                m_Type = EventType.Used;
            }
        }

        public override string ToString()
        {
            return isKey ? "Event:" + m_Type + " " + keyCode + " '" + character + "' " + modifiers
                : "Event:" + m_Type + " " + m_MousePosition + " button " + button;
        }
    }
}
