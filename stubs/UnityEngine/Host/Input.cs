// Stand-in for UnityEngine.Input, Touch, TouchPhase, KeyCode, Screen, Cursor and CursorMode (Unity engine): device state fed by the host, rolled into frames.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public enum TouchPhase
    {
        Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        private struct KeyPress
        {
            public KeyCode Key;
            public bool Down;
        }

        private static readonly List<KeyPress> s_Pending = new List<KeyPress>();
        private static readonly HashSet<KeyCode> s_HostHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static readonly List<Touch> s_Touches = new List<Touch>();
        private static Vector2 s_Mouse;
        private static Vector2 s_Delta;
        private static float s_Scroll;

        internal static Vector2 HostMouse;
        internal static float PendingScroll;
        internal static readonly StringBuilder PendingText = new StringBuilder();
        internal static readonly List<Touch> PendingTouches = new List<Touch>();

        internal static void Press(KeyCode key, bool down)
        {
            s_Pending.Add(new KeyPress { Key = key, Down = down });
            if (down)
            {
                s_HostHeld.Add(key);
            }
            else
            {
                s_HostHeld.Remove(key);
            }
        }

        internal static KeyCode[] HostHeldKeys()
        {
            return new List<KeyCode>(s_HostHeld).ToArray();
        }

        internal static bool HostHeld(KeyCode key)
        {
            return s_HostHeld.Contains(key);
        }

        internal static int HostHeldButton()
        {
            for (int b = 0; b < 7; b++)
            {
                if (s_HostHeld.Contains(KeyCode.Mouse0 + b))
                {
                    return b;
                }
            }
            return -1;
        }

        // Called by the frame loop at the start of each frame.
        internal static void NewFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (KeyPress p in s_Pending)
            {
                if (p.Down && s_Held.Add(p.Key))
                {
                    s_Down.Add(p.Key);
                }
                else if (!p.Down && s_Held.Remove(p.Key))
                {
                    s_Up.Add(p.Key);
                }
            }
            s_Pending.Clear();
            s_Delta = HostMouse - s_Mouse;
            s_Mouse = HostMouse;
            s_Scroll = PendingScroll;
            PendingScroll = 0f;
            // Only text given to Host.TypeText lands here; unlike Unity, a Backspace or Return key
            // press adds no '\b' or '\n' unless the host also types it.
            inputString = PendingText.ToString();
            PendingText.Clear();
            TouchScreenKeyboard.Feed(inputString, s_Down.Contains(KeyCode.Return));

            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
            {
                Touch t = s_Touches[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                s_Touches[i] = t;
            }
            foreach (Touch fed in PendingTouches)
            {
                int i = s_Touches.FindIndex(t => t.fingerId == fed.fingerId);
                if (i < 0)
                {
                    Touch n = fed;
                    n.phase = TouchPhase.Began;
                    s_Touches.Add(n);
                    continue;
                }
                Touch t = s_Touches[i];
                t.deltaPosition += fed.position - t.position;
                t.position = fed.position;
                if (t.phase != TouchPhase.Began || fed.phase == TouchPhase.Ended || fed.phase == TouchPhase.Canceled)
                {
                    t.phase = fed.phase == TouchPhase.Began ? TouchPhase.Moved : fed.phase;
                }
                s_Touches[i] = t;
            }
            PendingTouches.Clear();
        }

        public static Vector3 mousePosition
        {
            get { return new Vector3(s_Mouse.x, s_Mouse.y, 0f); }
        }

        public static string inputString { get; private set; } = string.Empty;

        public static bool anyKey
        {
            get { return s_Held.Count > 0; }
        }

        public static int touchCount
        {
            get { return s_Touches.Count; }
        }

        public static Touch[] touches
        {
            get { return s_Touches.ToArray(); }
        }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }

        public static bool GetKey(KeyCode key)
        {
            return s_Held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_Up.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return s_Held.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_Down.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return s_Up.Contains(KeyCode.Mouse0 + button);
        }

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X":
                    return s_Delta.x * 0.1f;
                case "Mouse Y":
                    return s_Delta.y * 0.1f;
                case "Mouse ScrollWheel":
                    return s_Scroll;
                default:
                    // Every other axis, Horizontal and Vertical included, reads 0 here; Unity
                    // reads them from its input settings and throws for a name not set up there.
                    return 0f;
            }
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
    }

    public enum CursorMode
    {
        Auto = 0, ForceSoftware = 1
    }

    public static class Cursor
    {
        internal static Texture2D Texture;

        /// <summary>
        /// Only stored; Unity also shows or hides the system cursor.
        /// </summary>
        public static bool visible { get; set; } = true;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            // Only the texture is kept; hotspot and cursorMode are dropped, whereas Unity uses
            // them to place and draw the cursor.
            Texture = texture;
        }
    }
}
