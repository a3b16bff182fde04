// Stand-in for UnityEngine.GUIStyle, GUIStyleState, GUIContent and the IMGUI enums (Unity IMGUI): style values and text measuring with a plain font metric.
using System;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public enum FontStyle
    {
        Normal, Bold, Italic, BoldAndItalic
    }

    public enum ImagePosition
    {
        ImageLeft, ImageAbove, ImageOnly, TextOnly
    }

    public enum TextClipping
    {
        Overflow, Clip, Ellipsis
    }

    public enum ScaleMode
    {
        StretchToFill, ScaleAndCrop, ScaleToFit
    }

    public enum FocusType
    {
        Native, Keyboard, Passive
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;

        internal GUIStyleState Copy()
        {
            return new GUIStyleState { background = background, textColor = textColor };
        }
    }

    public class GUIContent
    {
        public static GUIContent none = new GUIContent(string.Empty);

        public string text;
        public Texture image;
        public string tooltip = string.Empty;

        public GUIContent() : this(string.Empty, null, string.Empty) { }
        public GUIContent(string text) : this(text, null, string.Empty) { }
        public GUIContent(Texture image) : this(string.Empty, image, string.Empty) { }
        public GUIContent(string text, Texture image) : this(text, image, string.Empty) { }
        public GUIContent(string text, string tooltip) : this(text, null, tooltip) { }
        public GUIContent(Texture image, string tooltip) : this(string.Empty, image, tooltip) { }

        public GUIContent(string text, Texture image, string tooltip)
        {
            this.text = text;
            this.image = image;
            this.tooltip = tooltip;
        }

        public GUIContent(GUIContent src) : this(src.text, src.image, src.tooltip) { }

        internal static GUIContent Temp(string text)
        {
            // A new content is made for each call here, whereas Unity reuses one shared temporary
            // instance.
            return new GUIContent(text);
        }

        internal static GUIContent Temp(Texture image)
        {
            return new GUIContent(image);
        }
    }

    public class GUIStyle
    {
        public static GUIStyle none = new GUIStyle();

        public string name = string.Empty;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public GUIStyleState focused = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState();
        public GUIStyleState onHover = new GUIStyleState();
        public GUIStyleState onActive = new GUIStyleState();
        public GUIStyleState onFocused = new GUIStyleState();
        public RectOffset border = new RectOffset();
        public RectOffset margin = new RectOffset();
        public RectOffset padding = new RectOffset();
        public RectOffset overflow = new RectOffset();
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public TextClipping clipping;
        public ImagePosition imagePosition;
        public bool wordWrap;
        public bool richText = true;
        public float fixedWidth;
        public float fixedHeight;
        public bool stretchWidth = true;
        public bool stretchHeight;
        public Vector2 contentOffset;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            normal = other.normal.Copy();
            hover = other.hover.Copy();
            active = other.active.Copy();
            focused = other.focused.Copy();
            onNormal = other.onNormal.Copy();
            onHover = other.onHover.Copy();
            onActive = other.onActive.Copy();
            onFocused = other.onFocused.Copy();
            border = CopyOffset(other.border);
            margin = CopyOffset(other.margin);
            padding = CopyOffset(other.padding);
            overflow = CopyOffset(other.overflow);
            font = other.font;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            clipping = other.clipping;
            imagePosition = other.imagePosition;
            wordWrap = other.wordWrap;
            richText = other.richText;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
            stretchWidth = other.stretchWidth;
            stretchHeight = other.stretchHeight;
            contentOffset = other.contentOffset;
        }

        public static implicit operator GUIStyle(string str)
        {
            return GUI.skin.GetStyle(str);
        }

        public float lineHeight
        {
            // This is 1.2 times the font size, rounded (12 gives 14), whereas Unity takes the line
            // height from the font's own metrics.
            get { return Mathf.Round(FontSize * 1.2f); }
        }

        private int FontSize
        {
            get { return fontSize > 0 ? fontSize : (font != null && font.fontSize > 0 ? font.fontSize : 12); }
        }

        private static RectOffset CopyOffset(RectOffset o)
        {
            return new RectOffset(o.left, o.right, o.top, o.bottom);
        }

        private float CharWidth(char c)
        {
            // CJK and other wide characters take a full em, the rest about 0.6 of it.
            return c >= 0x1100 && (c <= 0x115F || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3)
                || (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFE30 && c <= 0xFE4F) || (c >= 0xFF00 && c <= 0xFF60)
                || (c >= 0xFFE0 && c <= 0xFFE6)) ? FontSize : FontSize * 0.6f;
        }

        private float LineWidth(string line)
        {
            float w = 0;
            foreach (char c in line)
            {
                w += CharWidth(c);
            }
            return w;
        }

        private static string[] Lines(GUIContent content)
        {
            string text = content == null || content.text == null ? string.Empty : content.text;
            return text.Replace("\r\n", "\n").Split('\n');
        }

        // Number of lines the text takes when wrapped at width (word wrap on spaces, else by character).
        private int WrappedLines(string line, float width)
        {
            if (!wordWrap || width <= 0 || LineWidth(line) <= width)
            {
                return 1;
            }
            int lines = 1;
            float x = 0;
            foreach (string word in line.Split(' '))
            {
                float ww = LineWidth(word);
                float sp = x > 0 ? CharWidth(' ') : 0;
                if (x > 0 && x + sp + ww > width)
                {
                    lines++;
                    x = 0;
                    sp = 0;
                }
                while (ww > width && x == 0 && ww > 0)
                {
                    lines++;
                    ww -= width;
                }
                x += sp + ww;
            }
            return lines;
        }

        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = Lines(content);
            float w = 0;
            foreach (string line in lines)
            {
                w = Math.Max(w, LineWidth(line));
            }
            float h = lines.Length == 1 && lines[0].Length == 0 ? 0 : lines.Length * lineHeight;
            Texture img = content == null ? null : content.image;
            if (img != null && imagePosition != ImagePosition.TextOnly)
            {
                if (imagePosition == ImagePosition.ImageOnly)
                {
                    w = img.width;
                    h = img.height;
                }
                else if (imagePosition == ImagePosition.ImageAbove)
                {
                    w = Math.Max(w, img.width);
                    h += img.height;
                }
                else
                {
                    w += img.width;
                    h = Math.Max(h, img.height);
                }
            }
            w += padding.left + padding.right;
            h = Math.Max(h, lineHeight) + padding.top + padding.bottom;
            return new Vector2(fixedWidth > 0 ? fixedWidth : w, fixedHeight > 0 ? fixedHeight : h);
        }

        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0)
            {
                return fixedHeight;
            }
            float inner = width - padding.left - padding.right;
            int count = 0;
            foreach (string line in Lines(content))
            {
                count += WrappedLines(line, inner);
            }
            float h = count * lineHeight;
            if (content != null && content.image != null && imagePosition != ImagePosition.TextOnly)
            {
                h = imagePosition == ImagePosition.ImageAbove ? h + content.image.height : Math.Max(h, content.image.height);
            }
            return h + padding.top + padding.bottom;
        }

        public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
        {
            maxWidth = CalcSize(content).x;
            minWidth = wordWrap && fixedWidth <= 0 ? Math.Min(maxWidth, FontSize + padding.left + padding.right) : maxWidth;
        }

        public override string ToString()
        {
            return "GUIStyle '" + name + "'";
        }
    }

    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        public int fontSize { get; private set; }

        public bool dynamic { get; private set; }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size)
        {
            return new Font(fontname) { fontSize = size, dynamic = true };
        }
    }
}
