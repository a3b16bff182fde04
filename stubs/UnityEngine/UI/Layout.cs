// Stand-in for UnityEngine.UI layout and canvas helpers (Unity uGUI): LayoutGroup, Horizontal/Vertical/GridLayoutGroup placing their active children, LayoutElement, ContentSizeFitter, CanvasScaler, GraphicRaycaster.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
        public float flexibleWidth { get; set; } = -1f;
        public float flexibleHeight { get; set; } = -1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        static readonly HashSet<LayoutGroup> s_All = new HashSet<LayoutGroup>(ReferenceEqualityComparer.Instance);

        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }

        protected LayoutGroup()
        {
            s_All.Add(this);
        }

        protected override void OnEnable()
        {
            s_All.Add(this);
        }

        /// <summary>
        /// Arranges the children every frame from LateUpdate; Unity instead rebuilds a group only
        /// after its layout is marked dirty, during the canvas update.
        /// </summary>
        protected virtual void LateUpdate()
        {
            Arrange(true);
        }

        public float preferredWidth { get { return Arrange(false).x; } }
        public float preferredHeight { get { return Arrange(false).y; } }

        protected RectTransform rectTransform { get { return UIUtil.Rect(this); } }

        protected List<RectTransform> Children()
        {
            List<RectTransform> list = new List<RectTransform>();
            Transform t = transform;
            for (int i = 0; i < t.childCount; i++)
            {
                RectTransform c = t.GetChild(i) as RectTransform;
                if (c == null || !c.gameObject.activeInHierarchy)
                {
                    continue;
                }
                LayoutElement le = c.GetComponent<LayoutElement>();
                if (le == null || !le.enabled || !le.ignoreLayout)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        // the preferred size of a child along an axis (0 x, 1 y)
        protected static float ChildSize(RectTransform c, int axis)
        {
            // Only the preferred size counts here, falling back to an enabled Text or the current
            // rect. Min and flexible sizes are ignored, unlike Unity, whose layout groups read all
            // three through LayoutUtility.
            LayoutElement le = c.GetComponent<LayoutElement>();
            float p = le == null || !le.enabled ? -1f : axis == 0 ? le.preferredWidth : le.preferredHeight;
            if (p >= 0f)
            {
                return p;
            }
            Text text = c.GetComponent<Text>();
            if (text != null && text.enabled)
            {
                return axis == 0 ? text.preferredWidth : text.preferredHeight;
            }
            return axis == 0 ? c.rect.width : c.rect.height;
        }

        // places a child with its top-left at (x, y) from the group's top-left corner
        protected void Place(RectTransform c, float x, float y, Vector2 size)
        {
            Rect r = rectTransform.rect;
            Vector2 free = new Vector2(r.width - padding.left - padding.right, r.height - padding.top - padding.bottom) - blockSize;
            int a = (int)childAlignment;
            x += Mathf.Max(0f, free.x) * (a % 3) * 0.5f;
            y += Mathf.Max(0f, free.y) * (a / 3) * 0.5f;
            c.anchorMin = new Vector2(0f, 1f);
            c.anchorMax = new Vector2(0f, 1f);
            c.sizeDelta = size;
            c.anchoredPosition = new Vector2(x + size.x * c.pivot.x, -y - size.y * (1f - c.pivot.y));
        }

        protected Vector2 blockSize;

        // measures the children and, when place is true, moves them; returns the preferred size with padding
        internal abstract Vector2 Arrange(bool place);

        internal static void ArrangeAll()
        {
            s_All.RemoveWhere(g => g == null);
            List<LayoutGroup> list = new List<LayoutGroup>(s_All);
            list.Sort((a, b) => UIUtil.Depth(a.transform).CompareTo(UIUtil.Depth(b.transform)));
            foreach (LayoutGroup g in list)
            {
                if (g.IsActive())
                {
                    g.Arrange(true);
                }
            }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;

        protected abstract int axis { get; }

        internal override Vector2 Arrange(bool place)
        {
            List<RectTransform> children = Children();
            int a = axis, o = 1 - a;
            bool expandMain = a == 0 ? childForceExpandWidth : childForceExpandHeight;
            bool expandCross = o == 0 ? childForceExpandWidth : childForceExpandHeight;
            Rect r = rectTransform.rect;
            Vector2 inner = new Vector2(r.width - padding.left - padding.right, r.height - padding.top - padding.bottom);
            float total = 0f, cross = 0f;
            List<Vector2> sizes = new List<Vector2>();
            foreach (RectTransform c in children)
            {
                Vector2 s = new Vector2(ChildSize(c, 0), ChildSize(c, 1));
                sizes.Add(s);
                total += UIUtil.Ax(s, a);
                cross = Mathf.Max(cross, UIUtil.Ax(s, o));
            }
            total += spacing * Mathf.Max(0, children.Count - 1);
            Vector2 pad = new Vector2(padding.left + padding.right, padding.top + padding.bottom);
            Vector2 pref = UIUtil.With(UIUtil.With(pad, a, UIUtil.Ax(pad, a) + total), o, UIUtil.Ax(pad, o) + cross);
            if (!place)
            {
                return pref;
            }
            // Spare main-axis space is split equally when force expand is on. Unity divides it by
            // each child's flexible size, so children with different flexible values get unequal
            // shares there but equal shares here.
            float extra = expandMain && children.Count > 0 ? Mathf.Max(0f, UIUtil.Ax(inner, a) - total) / children.Count : 0f;
            blockSize = UIUtil.With(UIUtil.With(Vector2.zero, a, total + extra * children.Count), o, expandCross ? UIUtil.Ax(inner, o) : cross);
            float pos = 0f;
            for (int i = 0; i < children.Count; i++)
            {
                Vector2 s = UIUtil.With(sizes[i], a, UIUtil.Ax(sizes[i], a) + extra);
                if (expandCross)
                {
                    s = UIUtil.With(s, o, UIUtil.Ax(inner, o));
                }
                Vector2 at = UIUtil.With(Vector2.zero, a, pos);
                Place(children[i], padding.left + at.x, padding.top + at.y, s);
                pos += UIUtil.Ax(s, a) + spacing;
            }
            return pref;
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override int axis { get { return 0; } }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override int axis { get { return 1; } }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;

        internal override Vector2 Arrange(bool place)
        {
            List<RectTransform> children = Children();
            int n = children.Count;
            Rect r = rectTransform.rect;
            float innerW = r.width - padding.left - padding.right;
            float innerH = r.height - padding.top - padding.bottom;
            int cols, rows;
            int k = Mathf.Max(1, constraintCount);
            if (constraint == Constraint.FixedColumnCount)
            {
                cols = k;
                rows = Mathf.Max(1, (n + cols - 1) / cols);
            }
            else if (constraint == Constraint.FixedRowCount)
            {
                rows = k;
                cols = Mathf.Max(1, (n + rows - 1) / rows);
            }
            else if (startAxis == Axis.Horizontal)
            {
                cols = Mathf.Max(1, Mathf.FloorToInt((innerW + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
                rows = Mathf.Max(1, (n + cols - 1) / cols);
            }
            else
            {
                rows = Mathf.Max(1, Mathf.FloorToInt((innerH + spacing.y + 0.001f) / (cellSize.y + spacing.y)));
                cols = Mathf.Max(1, (n + rows - 1) / rows);
            }
            int usedCols = Mathf.Min(cols, Mathf.Max(1, n)), usedRows = Mathf.Min(rows, Mathf.Max(1, n));
            if (startAxis == Axis.Horizontal) usedRows = Mathf.Max(1, (n + cols - 1) / cols);
            else usedCols = Mathf.Max(1, (n + rows - 1) / rows);
            blockSize = new Vector2(usedCols * cellSize.x + (usedCols - 1) * spacing.x, usedRows * cellSize.y + (usedRows - 1) * spacing.y);
            // With a Flexible constraint, the preferred size comes from the column count that fits
            // the current width. Unity instead prefers a column count of the rounded-up square
            // root of the child count.
            Vector2 pref = new Vector2(cols * cellSize.x + (cols - 1) * spacing.x, rows * cellSize.y + (rows - 1) * spacing.y)
                + new Vector2(padding.left + padding.right, padding.top + padding.bottom);
            if (!place)
            {
                return pref;
            }
            for (int i = 0; i < n; i++)
            {
                int col = startAxis == Axis.Horizontal ? i % cols : i / rows;
                int row = startAxis == Axis.Horizontal ? i / cols : i % rows;
                if (startCorner == Corner.UpperRight || startCorner == Corner.LowerRight) col = usedCols - 1 - col;
                if (startCorner == Corner.LowerLeft || startCorner == Corner.LowerRight) row = usedRows - 1 - row;
                Place(children[i], padding.left + col * (cellSize.x + spacing.x), padding.top + row * (cellSize.y + spacing.y), cellSize);
            }
            return pref;
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        static readonly HashSet<ContentSizeFitter> s_All = new HashSet<ContentSizeFitter>(ReferenceEqualityComparer.Instance);

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }

        protected ContentSizeFitter()
        {
            s_All.Add(this);
        }

        protected override void OnEnable()
        {
            s_All.Add(this);
        }

        protected virtual void LateUpdate()
        {
            Fit();
        }

        void Fit()
        {
            RectTransform rt = UIUtil.Rect(this);
            LayoutGroup g = GetComponent<LayoutGroup>();
            Text t = GetComponent<Text>();
            for (int axis = 0; axis < 2; axis++)
            {
                // MinSize is handled the same as PreferredSize in this stub, while Unity sizes a
                // MinSize axis to the content's minimum size.
                if ((axis == 0 ? horizontalFit : verticalFit) == FitMode.Unconstrained)
                {
                    continue;
                }
                float size = g != null ? (axis == 0 ? g.preferredWidth : g.preferredHeight)
                    : t != null ? (axis == 0 ? t.preferredWidth : t.preferredHeight) : (axis == 0 ? rt.rect.width : rt.rect.height);
                rt.SetSizeWithCurrentAnchors(axis == 0 ? RectTransform.Axis.Horizontal : RectTransform.Axis.Vertical, size);
            }
        }

        internal static void FitAll()
        {
            s_All.RemoveWhere(f => f == null);
            List<ContentSizeFitter> list = new List<ContentSizeFitter>(s_All);
            list.Sort((a, b) => UIUtil.Depth(b.transform).CompareTo(UIUtil.Depth(a.transform)));
            foreach (ContentSizeFitter f in list)
            {
                if (f.IsActive())
                {
                    f.Fit();
                }
            }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

        public ScaleMode uiScaleMode { get; set; }
        public ScreenMatchMode screenMatchMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public float matchWidthOrHeight { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;

        internal float ComputeScale()
        {
            if (uiScaleMode == ScaleMode.ConstantPixelSize)
            {
                return scaleFactor;
            }
            // ConstantPhysicalSize gives a fixed 1 in this stub, unlike Unity, which derives the
            // scale from the screen's DPI.
            if (uiScaleMode == ScaleMode.ConstantPhysicalSize || referenceResolution.x <= 0f || referenceResolution.y <= 0f)
            {
                return 1f;
            }
            float sx = Screen.width / referenceResolution.x, sy = Screen.height / referenceResolution.y;
            if (screenMatchMode == ScreenMatchMode.Expand) return Mathf.Min(sx, sy);
            if (screenMatchMode == ScreenMatchMode.Shrink) return Mathf.Max(sx, sy);
            double log = System.Math.Log(sx, 2) + (System.Math.Log(sy, 2) - System.Math.Log(sx, 2)) * matchWidthOrHeight;
            return (float)System.Math.Pow(2, log);
        }
    }

    /// <summary>
    /// Holds only a setting; unlike Unity's GraphicRaycaster, it never finds graphics under the
    /// pointer.
    /// </summary>
    public class GraphicRaycaster : UIBehaviour
    {
        public bool ignoreReversedGraphics { get; set; } = true;
    }
}
