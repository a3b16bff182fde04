// Stand-in for UnityEngine.UI graphics (Unity uGUI): Graphic, MaskableGraphic, Text (with a simple text metric), Image, RawImage, Shadow, Outline, Mask, RectMask2D.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static readonly HashSet<Graphic> s_All = new HashSet<Graphic>(ReferenceEqualityComparer.Instance);

        [SerializeField] protected Color m_Color = Color.white;
        internal Color stateTint = Color.white;

        protected Graphic()
        {
            s_All.Add(this);
        }

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get; set; } = true;
        /// <summary>
        /// Unset, this gives null, whereas Unity's Graphic.material falls back to the default UI
        /// material.
        /// </summary>
        public virtual Material material { get; set; }
        public RectTransform rectTransform { get { return UIUtil.Rect(this); } }
        public Canvas canvas { get { return Canvas.Nearest(transform); } }

        protected override void Awake()
        {
            UIUtil.Rect(this);
        }

        protected override void OnEnable()
        {
            s_All.Add(this);
        }

        internal static List<Graphic> All()
        {
            s_All.RemoveWhere(g => g == null);
            return new List<Graphic>(s_All);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool resizeTextForBestFit { get; set; }
        public bool supportRichText { get; set; } = true;
        public float lineSpacing { get; set; } = 1f;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }

        float CharWidth(char c)
        {
            // Widths here are fixed fractions of fontSize, not glyph advances from the font as in
            // Unity: at fontSize 14, "ab" measures 2 × 8.4 = 16.8, and a character at or above
            // 0x2E80 counts the full 14.
            return c >= 0x2E80 ? fontSize : fontSize * 0.6f;
        }

        public virtual float preferredWidth
        {
            get
            {
                float best = 0f;
                foreach (string line in text.Split('\n'))
                {
                    float w = 0f;
                    foreach (char c in line)
                    {
                        w += CharWidth(c);
                    }
                    best = Mathf.Max(best, w);
                }
                return best;
            }
        }

        public virtual float preferredHeight
        {
            get
            {
                // Wrapping breaks at any character once the rect width would be passed, and each
                // line is 1.2 × fontSize × lineSpacing tall, whereas Unity wraps at word
                // boundaries with the font's own line height; rich-text tags count as plain
                // characters here.
                float width = horizontalOverflow == HorizontalWrapMode.Wrap ? rectTransform.rect.width : 0f;
                int lines = 0;
                foreach (string line in text.Split('\n'))
                {
                    lines++;
                    float w = 0f;
                    foreach (char c in line)
                    {
                        float cw = CharWidth(c);
                        if (width > 0f && w > 0f && w + cw > width)
                        {
                            lines++;
                            w = 0f;
                        }
                        w += cw;
                    }
                }
                return lines * fontSize * 1.2f * lineSpacing;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        Sprite m_OverrideSprite;
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; } set { m_OverrideSprite = value; } }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = UIUtil.Clamp01(value); } }
        public bool preserveAspect { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    /// <summary>
    /// Only the settings are held and nothing is drawn, unlike Unity, where this effect changes the
    /// graphic's mesh.
    /// </summary>
    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
        public bool useGraphicAlpha { get; set; } = true;
    }

    public class Outline : Shadow { }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }

    public class RectMask2D : UIBehaviour { }

    internal static class UIUtil
    {
        public static RectTransform Rect(Component c)
        {
            RectTransform rt = c.transform as RectTransform;
            return rt != null ? rt : c.gameObject.AddComponent<RectTransform>();
        }

        public static float Clamp01(float v)
        {
            return v < 0f ? 0f : v > 1f ? 1f : v;
        }

        public static float InverseLerp(float a, float b, float v)
        {
            return a == b ? 0f : Clamp01((v - a) / (b - a));
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        public static float Ax(Vector2 v, int axis)
        {
            return axis == 0 ? v.x : v.y;
        }

        public static Vector2 With(Vector2 v, int axis, float f)
        {
            return axis == 0 ? new Vector2(f, v.y) : new Vector2(v.x, f);
        }

        public static int Depth(Transform t)
        {
            int d = 0;
            for (; t != null; t = t.parent)
            {
                d++;
            }
            return d;
        }

        // where the pointer lies along a control's rect, 0..1, for directions LeftToRight, RightToLeft, BottomToTop, TopToBottom
        public static float Fraction(Component c, PointerEventData e, int direction)
        {
            RectTransform rt = Rect(c);
            Vector3 local = rt.InverseTransformPoint(new Vector3(e.position.x, e.position.y, 0f));
            Rect r = rt.rect;
            float t = direction >= 2 ? InverseLerp(r.yMin, r.yMax, local.y) : InverseLerp(r.xMin, r.xMax, local.x);
            return direction == 1 || direction == 3 ? 1f - t : t;
        }
    }
}
