// Stand-in for UnityEngine.Canvas, CanvasGroup, RenderMode, HorizontalWrapMode and VerticalWrapMode (Unity engine, UI module): a root overlay canvas covers the Screen.
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : MonoBehaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;

        public bool isRootCanvas { get { return transform.parent == null || Nearest(transform.parent) == null; } }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Canvas c = this; c != null; c = c.transform.parent != null ? Nearest(c.transform.parent) : null)
                {
                    root = c;
                }
                return root;
            }
        }

        internal static Canvas Nearest(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c != null && c.enabled)
                {
                    return c;
                }
            }
            return null;
        }

        // the canvas whose sortingOrder places this one among the others
        internal Canvas sortingCanvas
        {
            get
            {
                for (Canvas c = this; c != null; c = c.transform.parent != null ? Nearest(c.transform.parent) : null)
                {
                    if (c.overrideSorting || c.isRootCanvas)
                    {
                        return c;
                    }
                }
                return this;
            }
        }

        // at once (a new root overlay canvas covers the screen, so a creator that puts it under another canvas in the same
        // frame keeps that rect), at Start once the creator has set renderMode; again each frame and before every UI raycast
        void Awake()
        {
            FitScreen();
        }

        void Start()
        {
            FitScreen();
        }

        void LateUpdate()
        {
            FitScreen();
        }

        internal void FitScreen()
        {
            if (renderMode != RenderMode.ScreenSpaceOverlay || !isRootCanvas)
            {
                return;
            }
            CanvasScaler scaler = GetComponent<CanvasScaler>();
            if (scaler != null && scaler.enabled)
            {
                scaleFactor = scaler.ComputeScale();
            }
            float s = scaleFactor > 0f ? scaleFactor : 1f;
            RectTransform rt = UIUtil.Rect(this);
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            rt.localScale = new Vector3(s, s, s);
            rt.rotation = Quaternion.identity;
            rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
        }
    }

    public class CanvasGroup : MonoBehaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
