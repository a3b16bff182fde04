// Stand-in for what the Unity player and the web page give the program (Unity engine): scenes, paths, the page, the host map and device input, set by the player.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class Host
    {
        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static readonly List<string> SceneNames = new List<string>();

        public static string AbsoluteURL = "http://127.0.0.1/index.html";
        public static string DataPath = Path.Combine(AppContext.BaseDirectory, "Data");
        public static string StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "Data", "StreamingAssets");
        public static string PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        // host or host:port named by the code -> "127.0.0.1:<port>" of the server stand-in.
        public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static event Action<string> PageCall;
        // WWW requests not answered yet: the player lets them finish before it runs the next frame.
        public static int RequestsInFlight;
        public static bool QuitRequested;

        internal static void RaisePageCall(string text)
        {
            if (PageCall != null)
            {
                PageCall(text);
            }
        }

        public static void RegisterScene(string name, Action build)
        {
            Scenes[name] = build;
            if (!SceneNames.Contains(name))
            {
                SceneNames.Add(name);
            }
        }

        // Loads a scene at once (the first scene, before any frame runs).
        public static void LoadScene(string name)
        {
            Application.Load(name);
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        // A new run of the program: loaded assets are forgotten.
        public static void ForgetAssets()
        {
            Resources.Forget();
        }

        // Lets go of every key and button still held, so a new run starts with none, and with the mouse where a new start has it.
        public static void ReleaseAll()
        {
            Input.HostMouse = Vector2.zero;
            foreach (KeyCode key in Input.HostHeldKeys())
            {
                if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6)
                {
                    MouseUp(key - KeyCode.Mouse0);
                }
                else
                {
                    KeyUp(key);
                }
            }
        }

        public static void MouseMove(Vector2 screenPos)
        {
            Vector2 before = Input.HostMouse;
            Input.HostMouse = screenPos;
            int held = Input.HostHeldButton();
            Event e = MouseEvent(held >= 0 ? EventType.MouseDrag : EventType.MouseMove, Math.Max(held, 0));
            e.delta = new Vector2(screenPos.x - before.x, before.y - screenPos.y);
            GUIHost.QueueEvent(e);
        }

        public static void MouseDown(int button)
        {
            Input.Press(KeyCode.Mouse0 + button, true);
            GUIHost.QueueEvent(MouseEvent(EventType.MouseDown, button));
        }

        public static void MouseUp(int button)
        {
            Input.Press(KeyCode.Mouse0 + button, false);
            GUIHost.QueueEvent(MouseEvent(EventType.MouseUp, button));
        }

        // amount: the "Mouse ScrollWheel" axis value (0.1 a notch, up is positive); IMGUI gets delta.y = -30 * amount (3 a notch, down positive).
        public static void Scroll(float amount)
        {
            Input.PendingScroll += amount;
            Event e = MouseEvent(EventType.ScrollWheel, 0);
            e.delta = new Vector2(0f, -30f * amount);
            GUIHost.QueueEvent(e);
        }

        public static void KeyDown(KeyCode key)
        {
            Input.Press(key, true);
            GUIHost.QueueEvent(new Event { type = EventType.KeyDown, keyCode = key, modifiers = Modifiers() });
        }

        public static void KeyUp(KeyCode key)
        {
            Input.Press(key, false);
            GUIHost.QueueEvent(new Event { type = EventType.KeyUp, keyCode = key, modifiers = Modifiers() });
        }

        // Typed characters: Input.inputString and one IMGUI KeyDown with the character each.
        public static void TypeText(string text)
        {
            Input.PendingText.Append(text);
            foreach (char c in text)
            {
                GUIHost.QueueEvent(new Event { type = EventType.KeyDown, character = c, modifiers = Modifiers() });
            }
        }

        // A finger: Began when new, then Moved/Ended/Canceled as given; a finger not fed in a frame is Stationary.
        // The mouse position follows the first finger, as Unity's Input.simulateMouseWithTouches does.
        public static void Touch(int fingerId, TouchPhase phase, Vector2 screenPos)
        {
            Input.PendingTouches.Add(new Touch { fingerId = fingerId, phase = phase, position = screenPos, tapCount = 1 });
            if (fingerId == 0)
            {
                Input.HostMouse = screenPos;
            }
        }

        private static Event MouseEvent(EventType type, int button)
        {
            Vector2 p = Input.HostMouse;
            return new Event
            {
                type = type, button = button, clickCount = 1, modifiers = Modifiers(),
                mousePosition = new Vector2(p.x, Screen.height - p.y)
            };
        }

        private static EventModifiers Modifiers()
        {
            EventModifiers m = EventModifiers.None;
            if (Input.HostHeld(KeyCode.LeftShift) || Input.HostHeld(KeyCode.RightShift))
            {
                m |= EventModifiers.Shift;
            }
            if (Input.HostHeld(KeyCode.LeftControl) || Input.HostHeld(KeyCode.RightControl))
            {
                m |= EventModifiers.Control;
            }
            if (Input.HostHeld(KeyCode.LeftAlt) || Input.HostHeld(KeyCode.RightAlt))
            {
                m |= EventModifiers.Alt;
            }
            return m;
        }
    }
}
