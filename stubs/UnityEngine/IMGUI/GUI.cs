// Stand-in for UnityEngine.GUI and GUIUtility (Unity IMGUI): immediate-mode controls that react to Event.current like Unity's and record what they draw.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private struct Clip
        {
            public Vector2 origin;
            public Rect rect;
        }

        private struct ScrollState
        {
            public int id;
            public Vector2 position;
            public Vector2 max;
            public Rect outer;
        }

        private static readonly Rect Unclipped = new Rect(-1e7f, -1e7f, 2e7f, 2e7f);
        private static readonly Stack<Clip> s_Clips = new Stack<Clip>();
        private static readonly Stack<ScrollState> s_Scrolls = new Stack<ScrollState>();
        private static readonly Dictionary<int, Vector2> s_ScrollApply = new Dictionary<int, Vector2>();
        private static Clip s_Clip = new Clip { rect = Unclipped };
        private static Matrix4x4 s_Matrix = Matrix4x4.identity;
        // 2D affine part of matrix (x' = a x + b y + tx, y' = c x + d y + ty) and whether it is the identity.
        private static float s_A = 1, s_B, s_C, s_D = 1, s_Tx, s_Ty;
        private static bool s_Identity = true;
        private static GUISkin s_Skin;
        private static int s_Cursor;
        private static int s_CursorOwner;
        private static float s_DragOffset;

        /// <summary>
        /// The three colours are stored but never put into a DrawnControl, so unlike Unity they
        /// tint nothing here.
        /// </summary>
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        /// <summary>
        /// Depth here only goes into each DrawnControl, whereas Unity uses it to order the OnGUI
        /// drawing of different behaviours.
        /// </summary>
        public static int depth { get; set; }
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static string tooltip { get; set; } = string.Empty;

        public static GUISkin skin
        {
            get { return s_Skin ?? (s_Skin = GUIHost.DefaultSkin); }
            set { s_Skin = value ?? GUIHost.DefaultSkin; }
        }

        public static Matrix4x4 matrix
        {
            get { return s_Matrix; }
            set
            {
                // Any matrix is accepted here and only its 2D affine part is kept, whereas Unity
                // logs an error and ignores a matrix that cannot be inverted; a singular matrix
                // here makes FromScreen hand points back unchanged.
                s_Matrix = value;
                s_A = value.m00; s_B = value.m01; s_Tx = value.m03;
                s_C = value.m10; s_D = value.m11; s_Ty = value.m13;
                s_Identity = s_A == 1 && s_B == 0 && s_C == 0 && s_D == 1 && s_Tx == 0 && s_Ty == 0;
            }
        }

        // Defaults before each behaviour's OnGUI call.
        internal static void Reset()
        {
            color = backgroundColor = contentColor = Color.white;
            depth = 0;
            enabled = true;
            changed = false;
            tooltip = string.Empty;
            s_Skin = null;
            s_Matrix = Matrix4x4.identity;
            s_A = s_D = 1;
            s_B = s_C = s_Tx = s_Ty = 0;
            s_Identity = true;
            s_Clips.Clear();
            s_Scrolls.Clear();
            s_Clip = new Clip { rect = Unclipped };
        }

        // ---- coordinates: local (inside groups) -> top level GUI -> screen (through matrix), y down ----

        private static Vector2 ToScreen(Vector2 p)
        {
            return s_Identity ? p : new Vector2(s_A * p.x + s_B * p.y + s_Tx, s_C * p.x + s_D * p.y + s_Ty);
        }

        private static Vector2 FromScreen(Vector2 s)
        {
            if (s_Identity)
            {
                return s;
            }
            float det = s_A * s_D - s_B * s_C;
            if (det == 0)
            {
                return s;
            }
            float x = s.x - s_Tx, y = s.y - s_Ty;
            return new Vector2((s_D * x - s_B * y) / det, (s_A * y - s_C * x) / det);
        }

        internal static Vector2 ScreenToLocal(Vector2 screen)
        {
            return FromScreen(screen) - s_Clip.origin;
        }

        internal static Vector2 LocalToScreen(Vector2 local)
        {
            return ToScreen(local + s_Clip.origin);
        }

        private static float Clamp01(float v)
        {
            return Math.Clamp(v, 0f, 1f);
        }

        private static bool Inside(Rect r, Vector2 p)
        {
            return p.x >= r.x && p.x < r.x + r.width && p.y >= r.y && p.y < r.y + r.height;
        }

        private static Rect Intersect(Rect a, Rect b)
        {
            float x0 = Math.Max(a.x, b.x), y0 = Math.Max(a.y, b.y);
            float x1 = Math.Min(a.x + a.width, b.x + b.width), y1 = Math.Min(a.y + a.height, b.y + b.height);
            return new Rect(x0, y0, Math.Max(0, x1 - x0), Math.Max(0, y1 - y0));
        }

        // Is the current event's mouse inside the local rect and inside the visible part of the groups?
        private static bool Hit(Rect r)
        {
            Event e = Event.current;
            if (e == null)
            {
                return false;
            }
            Vector2 p = FromScreen(e.screenMousePosition);
            return Inside(s_Clip.rect, p) && Inside(r, p - s_Clip.origin);
        }

        private static void PushClip(Rect local, Vector2 scroll)
        {
            Rect top = new Rect(local.x + s_Clip.origin.x, local.y + s_Clip.origin.y, local.width, local.height);
            s_Clips.Push(s_Clip);
            s_Clip = new Clip { origin = new Vector2(top.x + scroll.x, top.y + scroll.y), rect = Intersect(s_Clip.rect, top) };
        }

        private static void PopClip()
        {
            if (s_Clips.Count == 0)
            {
                Debug.LogError("GUI Error: You are popping more GUIClips than you are pushing. Make sure they are balanced.");
                return;
            }
            s_Clip = s_Clips.Pop();
        }

        private static void Hover(Rect r, GUIContent content)
        {
            if (content != null && !string.IsNullOrEmpty(content.tooltip) && Hit(r))
            {
                tooltip = content.tooltip;
            }
        }

        // Records a control drawn in the Repaint pass with its screen rect (clipped by the groups, through the matrix).
        private static void Record(string kind, Rect r, GUIContent content, GUIStyle style, string value)
        {
            Event e = Event.current;
            if (kind == null || e == null || e.type != EventType.Repaint)
            {
                return;
            }
            Rect top = Intersect(s_Clip.rect, new Rect(r.x + s_Clip.origin.x, r.y + s_Clip.origin.y, r.width, r.height));
            if (top.width <= 0 || top.height <= 0)
            {
                return;
            }
            Vector2 p0 = ToScreen(new Vector2(top.x, top.y)), p1 = ToScreen(new Vector2(top.x + top.width, top.y));
            Vector2 p2 = ToScreen(new Vector2(top.x, top.y + top.height)), p3 = ToScreen(new Vector2(top.x + top.width, top.y + top.height));
            float x0 = Math.Min(Math.Min(p0.x, p1.x), Math.Min(p2.x, p3.x)), x1 = Math.Max(Math.Max(p0.x, p1.x), Math.Max(p2.x, p3.x));
            float y0 = Math.Min(Math.Min(p0.y, p1.y), Math.Min(p2.y, p3.y)), y1 = Math.Max(Math.Max(p0.y, p1.y), Math.Max(p2.y, p3.y));
            Texture image = content != null && content.image != null ? content.image
                : (style != null && style.normal.background != null ? style.normal.background : null);
            MonoBehaviour owner = GUIHost.Current;
            Host.DrawnControls.Add(new DrawnControl
            {
                Kind = kind,
                Rect = new Rect(x0, y0, x1 - x0, y1 - y0),
                Text = content != null && content.text != null ? content.text : string.Empty,
                Tooltip = content != null && content.tooltip != null ? content.tooltip : string.Empty,
                Image = image != null ? image.name : null,
                Value = value,
                Owner = owner != null ? owner.GetType().Name : null,
                Depth = depth,
                Enabled = enabled,
            });
        }

        // ---- passive controls ----

        public static void Label(Rect position, string text) { DoLabel("Label", position, GUIContent.Temp(text), skin.label); }
        public static void Label(Rect position, Texture image) { DoLabel("Label", position, GUIContent.Temp(image), skin.label); }
        public static void Label(Rect position, GUIContent content) { DoLabel("Label", position, content, skin.label); }
        public static void Label(Rect position, string text, GUIStyle style) { DoLabel("Label", position, GUIContent.Temp(text), style); }
        public static void Label(Rect position, Texture image, GUIStyle style) { DoLabel("Label", position, GUIContent.Temp(image), style); }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { DoLabel("Label", position, content, style); }

        public static void Box(Rect position, string text) { DoLabel("Box", position, GUIContent.Temp(text), skin.box); }
        public static void Box(Rect position, Texture image) { DoLabel("Box", position, GUIContent.Temp(image), skin.box); }
        public static void Box(Rect position, GUIContent content) { DoLabel("Box", position, content, skin.box); }
        public static void Box(Rect position, string text, GUIStyle style) { DoLabel("Box", position, GUIContent.Temp(text), style); }
        public static void Box(Rect position, Texture image, GUIStyle style) { DoLabel("Box", position, GUIContent.Temp(image), style); }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { DoLabel("Box", position, content, style); }

        private static void DoLabel(string kind, Rect position, GUIContent content, GUIStyle style)
        {
            Hover(position, content);
            Record(kind, position, content, style, null);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            DrawTexture(position, image, ScaleMode.StretchToFill);
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
            // The scale mode is ignored, and the whole rect is recorded as the texture's area,
            // whereas Unity stretches, crops or fits the image by it.
            Record("Texture", position, GUIContent.Temp(image), null, null);
        }

        // ---- buttons and toggles ----

        public static bool Button(Rect position, string text) { return DoButton("Button", position, GUIContent.Temp(text), skin.button, false); }
        public static bool Button(Rect position, Texture image) { return DoButton("Button", position, GUIContent.Temp(image), skin.button, false); }
        public static bool Button(Rect position, GUIContent content) { return DoButton("Button", position, content, skin.button, false); }
        public static bool Button(Rect position, string text, GUIStyle style) { return DoButton("Button", position, GUIContent.Temp(text), style, false); }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return DoButton("Button", position, GUIContent.Temp(image), style, false); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return DoButton("Button", position, content, style, false); }

        public static bool RepeatButton(Rect position, string text) { return DoButton("RepeatButton", position, GUIContent.Temp(text), skin.button, true); }
        public static bool RepeatButton(Rect position, Texture image) { return DoButton("RepeatButton", position, GUIContent.Temp(image), skin.button, true); }
        public static bool RepeatButton(Rect position, GUIContent content) { return DoButton("RepeatButton", position, content, skin.button, true); }
        public static bool RepeatButton(Rect position, string text, GUIStyle style) { return DoButton("RepeatButton", position, GUIContent.Temp(text), style, true); }
        public static bool RepeatButton(Rect position, Texture image, GUIStyle style) { return DoButton("RepeatButton", position, GUIContent.Temp(image), style, true); }
        public static bool RepeatButton(Rect position, GUIContent content, GUIStyle style) { return DoButton("RepeatButton", position, content, style, true); }

        // A click: mouse down inside takes the hot control, mouse up inside it gives true. A repeat button is also true while held inside.
        private static bool DoButton(string kind, Rect position, GUIContent content, GUIStyle style, bool repeat)
        {
            int id = GUIUtility.GetControlID(FocusType.Passive);
            Hover(position, content);
            Event e = Event.current;
            bool result = false;
            switch (e.type)
            {
                case EventType.MouseDown:
                    if (enabled && Hit(position))
                    {
                        GUIUtility.hotControl = id;
                        e.Use();
                    }
                    break;
                case EventType.MouseDrag:
                    if (GUIUtility.hotControl == id)
                    {
                        e.Use();
                    }
                    break;
                case EventType.MouseUp:
                    if (GUIUtility.hotControl == id)
                    {
                        GUIUtility.hotControl = 0;
                        e.Use();
                        result = Hit(position);
                    }
                    break;
                case EventType.Repaint:
                    result = repeat && GUIUtility.hotControl == id && Hit(position);
                    Record(kind, position, content, style, result ? "held" : null);
                    break;
            }
            if (result)
            {
                changed = true;
            }
            return result;
        }

        public static bool Toggle(Rect position, bool value, string text) { return DoToggle(position, value, GUIContent.Temp(text), skin.toggle); }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return DoToggle(position, value, GUIContent.Temp(text), style); }
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return DoToggle(position, value, content, style); }

        private static bool DoToggle(Rect position, bool value, GUIContent content, GUIStyle style)
        {
            if (DoButton(null, position, content, style, false))
            {
                value = !value;
            }
            if (Event.current.type == EventType.Repaint)
            {
                Record("Toggle", position, content, style, value ? "on" : "off");
            }
            return value;
        }

        // ---- text ----

        public static string TextField(Rect position, string text) { return DoTextField("TextField", position, text, -1, skin.textField, false); }
        public static string TextField(Rect position, string text, int maxLength) { return DoTextField("TextField", position, text, maxLength, skin.textField, false); }
        public static string TextField(Rect position, string text, GUIStyle style) { return DoTextField("TextField", position, text, -1, style, false); }
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return DoTextField("TextField", position, text, maxLength, style, false); }
        public static string TextArea(Rect position, string text) { return DoTextField("TextArea", position, text, -1, skin.textArea, true); }
        public static string TextArea(Rect position, string text, GUIStyle style) { return DoTextField("TextArea", position, text, -1, style, true); }

        // Focus on a click inside; then the KeyDown events edit the text at the cursor while it has keyboard focus.
        private static string DoTextField(string kind, Rect position, string text, int maxLength, GUIStyle style, bool multiline)
        {
            int id = GUIUtility.GetControlID(FocusType.Keyboard);
            text = text ?? string.Empty;
            Event e = Event.current;
            switch (e.type)
            {
                case EventType.MouseDown:
                    if (enabled && Hit(position))
                    {
                        GUIUtility.hotControl = id;
                        GUIUtility.keyboardControl = id;
                        s_CursorOwner = id;
                        s_Cursor = text.Length;
                        e.Use();
                    }
                    break;
                case EventType.MouseDrag:
                    if (GUIUtility.hotControl == id)
                    {
                        e.Use();
                    }
                    break;
                case EventType.MouseUp:
                    if (GUIUtility.hotControl == id)
                    {
                        GUIUtility.hotControl = 0;
                        e.Use();
                    }
                    break;
                case EventType.KeyDown:
                    if (enabled && GUIUtility.keyboardControl == id)
                    {
                        if (s_CursorOwner != id)
                        {
                            s_CursorOwner = id;
                            s_Cursor = text.Length;
                        }
                        s_Cursor = Math.Clamp(s_Cursor, 0, text.Length);
                        string edited = Edit(text, e, multiline, maxLength);
                        if (edited != null)
                        {
                            if (edited != text)
                            {
                                changed = true;
                            }
                            text = edited;
                            e.Use();
                        }
                    }
                    break;
                case EventType.Repaint:
                    Record(kind, position, GUIContent.Temp(text), style, GUIUtility.keyboardControl == id ? "focused" : null);
                    break;
            }
            return text;
        }

        // The edited text, or null when the key is not one a text field takes (Return in a single-line field is left to the code).
        private static string Edit(string text, Event e, bool multiline, int maxLength)
        {
            // By name, so the keys need not all be named elsewhere.
            switch (e.keyCode.ToString())
            {
                case "Backspace":
                    if (s_Cursor > 0)
                    {
                        text = text.Remove(--s_Cursor, 1);
                    }
                    return text;
                case "Delete":
                    return s_Cursor < text.Length ? text.Remove(s_Cursor, 1) : text;
                case "LeftArrow":
                    s_Cursor = Math.Max(0, s_Cursor - 1);
                    return text;
                case "RightArrow":
                    s_Cursor = Math.Min(text.Length, s_Cursor + 1);
                    return text;
                case "Home":
                    s_Cursor = 0;
                    return text;
                case "End":
                    s_Cursor = text.Length;
                    return text;
                case "Return":
                case "KeypadEnter":
                    return multiline ? Insert(text, '\n', maxLength) : null;
            }
            char c = e.character;
            if (c == '\n' || c == '\r')
            {
                return multiline ? Insert(text, '\n', maxLength) : null;
            }
            // Ctrl or Command key combinations give null here, so nothing is copied, pasted or
            // selected, unlike Unity's text editing, which handles them.
            if (c == '\0' || char.IsControl(c) || e.control || e.command)
            {
                return null;
            }
            return Insert(text, c, maxLength);
        }

        private static string Insert(string text, char c, int maxLength)
        {
            if (maxLength >= 0 && text.Length >= maxLength)
            {
                return text;
            }
            return text.Insert(s_Cursor++, c.ToString());
        }

        // ---- focus ----

        public static void SetNextControlName(string name)
        {
            GUIHost.NextControlName = name;
        }

        public static string GetNameOfFocusedControl()
        {
            string name;
            return GUIHost.ControlNames.TryGetValue(GUIUtility.keyboardControl, out name) ? name : string.Empty;
        }

        public static void FocusControl(string name)
        {
            foreach (KeyValuePair<int, string> pair in GUIHost.ControlNames)
            {
                if (pair.Value == name)
                {
                    GUIUtility.keyboardControl = pair.Key;
                    return;
                }
            }
            GUIUtility.keyboardControl = 0;
        }

        // Windows are drawn in place here, so there is no window order to change.
        public static void FocusWindow(int windowID)
        {
        }

        // ---- sliders and scrollbars ----

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            return HorizontalSlider(position, value, leftValue, rightValue, skin.horizontalSlider, skin.horizontalSliderThumb);
        }

        // The value follows the mouse along the rect from the mouse down while the slider holds the hot control.
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
        {
            int id = GUIUtility.GetControlID(FocusType.Passive);
            Event e = Event.current;
            if (e.type == EventType.Repaint)
            {
                Record("Slider", position, GUIContent.none, slider, value.ToString("0.###", CultureInfo.InvariantCulture));
            }
            bool follow = Dragged(id, position, e);
            if (follow)
            {
                float thumbWidth = thumb != null && thumb.fixedWidth > 0 ? thumb.fixedWidth : 10;
                float span = position.width - thumbWidth;
                float t = span > 0 ? Clamp01((ScreenToLocal(e.screenMousePosition).x - position.x - thumbWidth / 2) / span) : 0;
                float newValue = leftValue + t * (rightValue - leftValue);
                if (newValue != value)
                {
                    changed = true;
                }
                value = newValue;
            }
            return value;
        }

        // A dragged control (slider, scrollbar): a press inside takes the mouse and the control follows it until the release.
        private static bool Dragged(int id, Rect position, Event e)
        {
            switch (e.type)
            {
                case EventType.MouseDown:
                    if (enabled && Hit(position))
                    {
                        GUIUtility.hotControl = id;
                        e.Use();
                        return true;
                    }
                    break;
                case EventType.MouseDrag:
                    if (GUIUtility.hotControl == id)
                    {
                        e.Use();
                        return true;
                    }
                    break;
                case EventType.MouseUp:
                    if (GUIUtility.hotControl == id)
                    {
                        GUIUtility.hotControl = 0;
                        e.Use();
                    }
                    break;
            }
            return false;
        }

        public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue)
        {
            return DoScrollbar(position, value, size, leftValue, rightValue, skin.horizontalScrollbar, true);
        }

        public static float VerticalScrollbar(Rect position, float value, float size, float topValue, float bottomValue)
        {
            return DoScrollbar(position, value, size, topValue, bottomValue, skin.verticalScrollbar, false);
        }

        // value runs from start to end - size; the thumb is dragged where it was grabbed, a click beside it centres it on the mouse.
        private static float DoScrollbar(Rect position, float value, float size, float start, float end, GUIStyle style, bool horizontal)
        {
            int id = GUIUtility.GetControlID(FocusType.Passive);
            Event e = Event.current;
            float range = end - start;
            float length = horizontal ? position.width : position.height;
            float thumb = range > 0 ? Math.Clamp(length * size / range, Math.Min(10, length), length) : length;
            float maxValue = Math.Max(start, end - size);
            value = Math.Clamp(value, start, maxValue);
            float thumbStart = maxValue > start ? (value - start) / (maxValue - start) * (length - thumb) : 0;
            Vector2 local = ScreenToLocal(e.screenMousePosition);
            float mouse = horizontal ? local.x - position.x : local.y - position.y;
            if (e.type == EventType.Repaint)
            {
                Record("Scrollbar", position, GUIContent.none, style, value.ToString("0.###", CultureInfo.InvariantCulture));
            }
            bool pressed = e.type == EventType.MouseDown;
            bool follow = Dragged(id, position, e);
            if (follow && pressed)
            {
                s_DragOffset = mouse >= thumbStart && mouse < thumbStart + thumb ? mouse - thumbStart : thumb / 2;
            }
            if (follow && length > thumb)
            {
                float newValue = start + Clamp01((mouse - s_DragOffset) / (length - thumb)) * (maxValue - start);
                if (newValue != value)
                {
                    changed = true;
                }
                value = newValue;
            }
            return value;
        }

        // ---- groups, scroll views, windows ----

        public static void BeginGroup(Rect position)
        {
            PushClip(position, Vector2.zero);
        }

        public static void EndGroup()
        {
            PopClip();
        }

        // The bars show only where needed (the one caller passes false for "always show").
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
        {
            return BeginScrollView(position, scrollPosition, viewRect);
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            int id = GUIUtility.GetControlID(FocusType.Passive);
            Vector2 applied;
            if (s_ScrollApply.TryGetValue(id, out applied))
            {
                scrollPosition = applied;
                s_ScrollApply.Remove(id);
            }
            Rect clip = position;
            bool needV = viewRect.height > position.height;
            bool needH = viewRect.width > position.width;
            float barW = Math.Max(1, skin.verticalScrollbar.CalcSize(GUIContent.none).x);
            float barH = Math.Max(1, skin.horizontalScrollbar.CalcSize(GUIContent.none).y);
            if (needV)
            {
                clip.width -= barW;
                needH = viewRect.width > clip.width;
            }
            if (needH)
            {
                clip.height -= barH;
                if (!needV && viewRect.height > clip.height)
                {
                    needV = true;
                    clip.width -= barW;
                }
            }
            scrollPosition.x = needH ? HorizontalScrollbar(new Rect(position.x, position.y + clip.height, clip.width, barH),
                scrollPosition.x, clip.width, 0, viewRect.width) : 0;
            scrollPosition.y = needV ? VerticalScrollbar(new Rect(position.x + clip.width, position.y, barW, clip.height),
                scrollPosition.y, clip.height, 0, viewRect.height) : 0;
            s_Scrolls.Push(new ScrollState
            {
                id = id,
                position = scrollPosition,
                max = new Vector2(Math.Max(0, viewRect.width - clip.width), Math.Max(0, viewRect.height - clip.height)),
                outer = position,
            });
            PushClip(clip, new Vector2(-scrollPosition.x - viewRect.x, -scrollPosition.y - viewRect.y));
            return scrollPosition;
        }

        // The wheel over the view scrolls it; the new position is handed back by the next BeginScrollView of the same control.
        public static void EndScrollView()
        {
            PopClip();
            if (s_Scrolls.Count == 0)
            {
                return;
            }
            ScrollState s = s_Scrolls.Pop();
            Event e = Event.current;
            if (e.type == EventType.ScrollWheel && Hit(s.outer))
            {
                Vector2 p = new Vector2(Math.Clamp(s.position.x + e.delta.x * 20f, 0, s.max.x), Math.Clamp(s.position.y + e.delta.y * 20f, 0, s.max.y));
                if (p.x != s.position.x || p.y != s.position.y)
                {
                    s_ScrollApply[s.id] = p;
                    e.Use();
                }
            }
        }

        public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text)
        {
            return ModalWindow(id, clientRect, func, text, skin.window);
        }

        // Drawn in place: the frame, then the window's controls inside it; the window takes mouse events that reach it.
        public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            Record("Window", clientRect, GUIContent.Temp(text), style, null);
            PushClip(clientRect, Vector2.zero);
            try
            {
                func(id);
            }
            finally
            {
                PopClip();
            }
            Event e = Event.current;
            if ((e.type == EventType.MouseDown || e.type == EventType.MouseUp || e.type == EventType.MouseDrag
                || e.type == EventType.ScrollWheel) && Hit(clientRect))
            {
                e.Use();
            }
            return clientRect;
        }
    }

    public static class GUIUtility
    {
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }

        public static int GetControlID(FocusType focus)
        {
            // The focus type is ignored, and ids come only from the host's counter in call order,
            // whereas Unity uses the focus type to decide which controls can take keyboard focus.
            return GUIHost.NextControlId();
        }

        public static Vector2 GUIToScreenPoint(Vector2 guiPoint)
        {
            return GUI.LocalToScreen(guiPoint);
        }

        public static Vector2 ScreenToGUIPoint(Vector2 screenPoint)
        {
            return GUI.ScreenToLocal(screenPoint);
        }
    }
}
