// Host interface part for uGUI (no Unity counterpart): lists the visible uGUI graphics with their screen rects and texts so the player can print the screen.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Host
    {
        public struct UIElement
        {
            public GameObject gameObject;
            public string kind;
            public Rect screenRect;
            public string text;
            internal long[] key;
        }

        // active graphics under enabled canvases, back to front; kind names the control that owns the graphic (e.g. "Button", "Toggle(on)")
        public static List<UIElement> UIElements()
        {
            EventSystems.EventSystem.UpdateCanvases();
            List<UIElement> list = new List<UIElement>();
            foreach (Graphic g in Graphic.All())
            {
                Canvas canvas = g.canvas;
                if (!g.IsActive() || canvas == null)
                {
                    continue;
                }
                Canvas root = canvas.rootCanvas;
                Camera cam = root.renderMode == RenderMode.ScreenSpaceOverlay ? null : root.worldCamera != null ? root.worldCamera : Camera.main;
                RectTransform rt = g.rectTransform;
                Rect r = rt.rect;
                float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
                for (int i = 0; i < 4; i++)
                {
                    Vector3 p = rt.TransformPoint(new Vector3(i < 2 ? r.xMin : r.xMax, i % 2 == 0 ? r.yMin : r.yMax, 0f));
                    if (root.renderMode != RenderMode.ScreenSpaceOverlay && cam != null)
                    {
                        p = cam.WorldToScreenPoint(p);
                    }
                    x0 = Mathf.Min(x0, p.x); y0 = Mathf.Min(y0, p.y); x1 = Mathf.Max(x1, p.x); y1 = Mathf.Max(y1, p.y);
                }
                Selectable owner = null;
                for (Transform t = g.transform; t != null && owner == null; t = t.parent)
                {
                    owner = t.GetComponent<Selectable>();
                }
                string kind = owner != null ? owner.GetType().Name : g.GetType().Name;
                Toggle toggle = owner as Toggle;
                if (toggle != null)
                {
                    kind += toggle.isOn ? "(on)" : "(off)";
                }
                Text text = g as Text;
                InputField input = owner as InputField;
                list.Add(new UIElement
                {
                    gameObject = g.gameObject,
                    kind = kind,
                    screenRect = new Rect(x0, y0, x1 - x0, y1 - y0),
                    text = input != null ? input.text : text != null ? text.text : null,
                    key = EventSystems.EventSystem.SortKey(g, canvas, root)
                });
            }
            list.Sort((a, b) => EventSystems.EventSystem.Compare(a.key, b.key));
            return list;
        }
    }
}
