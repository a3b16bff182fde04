// Stand-in for UnityEngine.GUISkin and GUISettings (Unity IMGUI): a set of styles; every new skin (the default one and the blank art placeholders) carries plain default styles.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUISettings
    {
        public Color cursorColor = Color.white;
        public Color selectionColor = new Color(0.24f, 0.49f, 0.91f, 1f);
    }

    /// <summary>
    /// Derives from Object in this stub, whereas Unity's GUISkin derives from ScriptableObject.
    /// </summary>
    public sealed class GUISkin : Object
    {
        // Blank custom styles, so a placeholder skin loaded as art answers the indexes the code reads.
        private const int PlaceholderCustomStyles = 16;

        public Font font;
        public GUIStyle box = Make("box", TextAnchor.UpperCenter, 4, false);
        public GUIStyle button = Make("button", TextAnchor.MiddleCenter, 4, false);
        public GUIStyle toggle = Make("toggle", TextAnchor.UpperLeft, 2, false);
        public GUIStyle label = Make("label", TextAnchor.UpperLeft, 2, true);
        public GUIStyle textField = Make("textfield", TextAnchor.UpperLeft, 3, false);
        public GUIStyle textArea = Make("textarea", TextAnchor.UpperLeft, 3, true);
        public GUIStyle window = Make("window", TextAnchor.UpperCenter, 8, false);
        public GUIStyle horizontalSlider = Make("horizontalslider", TextAnchor.MiddleLeft, 0, false);
        public GUIStyle horizontalSliderThumb = Make("horizontalsliderthumb", TextAnchor.MiddleCenter, 0, false);
        public GUIStyle horizontalScrollbar = Make("horizontalscrollbar", TextAnchor.MiddleLeft, 0, false);
        public GUIStyle horizontalScrollbarThumb = Make("horizontalscrollbarthumb", TextAnchor.MiddleCenter, 0, false);
        public GUIStyle verticalScrollbar = Make("verticalscrollbar", TextAnchor.UpperCenter, 0, false);
        public GUIStyle verticalScrollbarThumb = Make("verticalscrollbarthumb", TextAnchor.MiddleCenter, 0, false);
        public GUIStyle scrollView = Make("scrollview", TextAnchor.UpperLeft, 0, false);
        public GUIStyle[] customStyles;
        public GUISettings settings = new GUISettings();

        public GUISkin()
        {
            name = "GUISkin";
            button.normal.textColor = new Color(0.9f, 0.9f, 0.9f, 1f);
            box.normal.textColor = button.normal.textColor;
            window.normal.textColor = button.normal.textColor;
            textField.clipping = TextClipping.Clip;
            textArea.clipping = TextClipping.Clip;
            horizontalSliderThumb.fixedWidth = 10;
            horizontalSliderThumb.fixedHeight = 12;
            horizontalScrollbar.fixedHeight = 15;
            verticalScrollbar.fixedWidth = 15;
            customStyles = new GUIStyle[PlaceholderCustomStyles];
            for (int i = 0; i < customStyles.Length; i++)
            {
                customStyles[i] = new GUIStyle { name = "custom" + i };
            }
        }

        private static GUIStyle Make(string name, TextAnchor alignment, int pad, bool wrap)
        {
            GUIStyle s = new GUIStyle { name = name, alignment = alignment, wordWrap = wrap };
            s.padding.left = s.padding.right = s.padding.top = s.padding.bottom = pad;
            return s;
        }

        private IEnumerable<GUIStyle> Styles()
        {
            yield return box;
            yield return button;
            yield return toggle;
            yield return label;
            yield return textField;
            yield return textArea;
            yield return window;
            yield return horizontalSlider;
            yield return horizontalSliderThumb;
            yield return horizontalScrollbar;
            yield return horizontalScrollbarThumb;
            yield return verticalScrollbar;
            yield return verticalScrollbarThumb;
            yield return scrollView;
            if (customStyles != null)
            {
                foreach (GUIStyle s in customStyles)
                {
                    yield return s;
                }
            }
        }

        public GUIStyle FindStyle(string styleName)
        {
            foreach (GUIStyle s in Styles())
            {
                if (s != null && string.Equals(s.name, styleName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return s;
                }
            }
            return null;
        }

        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle s = FindStyle(styleName);
            if (s == null)
            {
                Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
                return GUIStyle.none;
            }
            return s;
        }
    }
}
