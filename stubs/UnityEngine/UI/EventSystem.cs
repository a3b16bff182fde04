// Stand-in for UnityEngine.EventSystems.EventSystem with the standalone input module's work (Unity uGUI): raycasts the screen rects of raycast-target Graphics and sends pointer events from Input's mouse.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;

        public static EventSystem current
        {
            get { return s_Current; }
            set { s_Current = value; }
        }

        public int pixelDragThreshold { get; set; } = 10;
        public GameObject currentSelectedGameObject { get { return m_Selected; } }
        public bool alreadySelecting { get { return m_Selecting; } }

        GameObject m_Selected;
        bool m_Selecting;
        PointerEventData m_Pointer;
        bool m_HasPosition;
        readonly List<RaycastResult> m_Results = new List<RaycastResult>();

        protected override void Awake()
        {
            if (s_Current == null)
            {
                s_Current = this;
            }
        }

        protected override void OnEnable()
        {
            if (s_Current == null || !s_Current.IsActive())
            {
                s_Current = this;
            }
        }

        protected override void OnDisable()
        {
            if (s_Current == this)
            {
                s_Current = null;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // When a selection is already under way this stub returns silently, whereas Unity logs
            // an error before returning; reselecting the object already selected returns without
            // events in both.
            if (m_Selecting || selected == m_Selected)
            {
                return;
            }
            m_Selecting = true;
            GameObject old = m_Selected;
            ExecuteEvents.Execute<IDeselectHandler>(old, h => h.OnDeselect(pointer));
            m_Selected = selected;
            ExecuteEvents.Execute<ISelectHandler>(selected, h => h.OnSelect(pointer));
            m_Selecting = false;
        }

        public bool IsPointerOverGameObject()
        {
            return IsPointerOverGameObject(-1);
        }

        // the mouse: from the pointer data that Process took for the frame, not from what the scripts opened since
        public bool IsPointerOverGameObject(int pointerId)
        {
            // Here a non-negative id is read as an index into Input's touches and raycast anew,
            // and any id outside that range falls back to the mouse results, while Unity looks the
            // id up in the pointer data its input module keeps, keyed by finger id.
            if (pointerId < 0 || pointerId >= Input.touchCount)
            {
                return m_Results.Count > 0;
            }
            List<RaycastResult> hits = new List<RaycastResult>();
            Raycast(Input.GetTouch(pointerId).position, hits);
            return hits.Count > 0;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            Raycast(eventData.position, raycastResults);
        }

        // every raycast target under an enabled canvas with a GraphicRaycaster whose screen quad holds the point, topmost first
        internal static void Raycast(Vector2 pos, List<RaycastResult> results)
        {
            UpdateCanvases();
            List<KeyValuePair<Graphic, long[]>> hits = new List<KeyValuePair<Graphic, long[]>>();
            foreach (Graphic g in Graphic.All())
            {
                if (!g.raycastTarget || !g.IsActive())
                {
                    continue;
                }
                Canvas canvas = g.canvas;
                if (canvas == null || !HasRaycaster(g.transform))
                {
                    continue;
                }
                Canvas root = canvas.rootCanvas;
                Camera cam = root.renderMode == RenderMode.ScreenSpaceOverlay ? null : root.worldCamera != null ? root.worldCamera : Camera.main;
                if (root.renderMode != RenderMode.ScreenSpaceOverlay && cam == null)
                {
                    continue;
                }
                if (Contains(g.rectTransform, pos, cam) && PassesParents(g.transform, pos, cam))
                {
                    hits.Add(new KeyValuePair<Graphic, long[]>(g, SortKey(g, canvas, root)));
                }
            }
            hits.Sort((a, b) => Compare(b.Value, a.Value));
            for (int i = 0; i < hits.Count; i++)
            {
                Canvas c = hits[i].Key.canvas;
                results.Add(new RaycastResult
                {
                    gameObject = hits[i].Key.gameObject,
                    screenPosition = pos,
                    worldPosition = hits[i].Key.transform.position,
                    index = results.Count,
                    depth = UIUtil.Depth(hits[i].Key.transform),
                    sortingOrder = c.sortingCanvas.sortingOrder
                });
            }
        }

        internal static void UpdateCanvases()
        {
            foreach (Graphic g in Graphic.All())
            {
                Canvas c = g.canvas;
                if (c != null)
                {
                    c.rootCanvas.FitScreen();
                }
            }
            ContentSizeFitter.FitAll();
            LayoutGroup.ArrangeAll();
        }

        static bool HasRaycaster(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                GraphicRaycaster r = t.GetComponent<GraphicRaycaster>();
                if (r != null && r.enabled && t.GetComponent<Canvas>() != null)
                {
                    return true;
                }
            }
            return false;
        }

        // canvas groups that do not block raycasts, and masks that clip the point away
        static bool PassesParents(Transform t, Vector2 pos, Camera cam)
        {
            bool groups = true;
            for (; t != null; t = t.parent)
            {
                CanvasGroup cg = t.GetComponent<CanvasGroup>();
                if (groups && cg != null && cg.enabled)
                {
                    if (!cg.blocksRaycasts)
                    {
                        return false;
                    }
                    groups = !cg.ignoreParentGroups;
                }
                Mask m = t.GetComponent<Mask>();
                RectMask2D m2 = t.GetComponent<RectMask2D>();
                if (((m != null && m.enabled) || (m2 != null && m2.enabled)) && !Contains((RectTransform)t, pos, cam))
                {
                    return false;
                }
            }
            return true;
        }

        internal static bool Contains(RectTransform rt, Vector2 pos, Camera cam)
        {
            if (rt == null)
            {
                return false;
            }
            Rect r = rt.rect;
            Vector3[] q =
            {
                rt.TransformPoint(new Vector3(r.xMin, r.yMin, 0f)),
                rt.TransformPoint(new Vector3(r.xMin, r.yMax, 0f)),
                rt.TransformPoint(new Vector3(r.xMax, r.yMax, 0f)),
                rt.TransformPoint(new Vector3(r.xMax, r.yMin, 0f))
            };
            for (int i = 0; i < 4 && cam != null; i++)
            {
                q[i] = cam.WorldToScreenPoint(q[i]);
                if (q[i].z < 0f)
                {
                    return false;
                }
            }
            int sign = 0;
            for (int i = 0; i < 4; i++)
            {
                Vector3 a = q[i], b = q[(i + 1) % 4];
                float cross = (b.x - a.x) * (pos.y - a.y) - (b.y - a.y) * (pos.x - a.x);
                int s = cross > 0f ? 1 : cross < 0f ? -1 : 0;
                if (s != 0)
                {
                    if (sign != 0 && s != sign)
                    {
                        return false;
                    }
                    sign = s;
                }
            }
            return sign != 0;
        }

        // overlay above camera canvases, then sortingOrder, then later in the hierarchy (deeper, later sibling) on top
        internal static long[] SortKey(Graphic g, Canvas canvas, Canvas root)
        {
            List<long> path = new List<long>();
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                path.Insert(0, t.parent != null ? t.GetSiblingIndex() : 0);
            }
            path.Insert(0, canvas.sortingCanvas.sortingOrder);
            path.Insert(0, root.renderMode == RenderMode.ScreenSpaceOverlay ? 1 : 0);
            return path.ToArray();
        }

        internal static int Compare(long[] a, long[] b)
        {
            for (int i = 0; i < a.Length && i < b.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return a[i].CompareTo(b[i]);
                }
            }
            return a.Length.CompareTo(b.Length);
        }

        // the standalone input module: Input's left mouse button and wheel become pointer events; the host runs it before the
        // scripts' Update, as Unity runs the EventSystem first
        internal void Process()
        {
            PointerEventData p = m_Pointer ?? (m_Pointer = new PointerEventData(this));
            Vector2 pos = Input.mousePosition;
            p.Reset();
            p.delta = m_HasPosition ? pos - p.position : Vector2.zero;
            m_HasPosition = true;
            p.position = pos;
            p.button = PointerEventData.InputButton.Left;
            p.scrollDelta = new Vector2(0f, Input.GetAxis("Mouse ScrollWheel"));
            m_Results.Clear();
            Raycast(pos, m_Results);
            p.pointerCurrentRaycast = m_Results.Count > 0 ? m_Results[0] : new RaycastResult();
            GameObject over = p.pointerCurrentRaycast.gameObject;

            if (Input.GetMouseButtonDown(0))
            {
                Press(p, over);
            }
            if (Input.GetMouseButtonUp(0))
            {
                Release(p, over);
            }
            // No move, submit or cancel events go to the selected object here, while Unity's
            // standalone input module sends them from its navigation axes and buttons.
            Hover(p, over);
            Drag(p);
            if (p.scrollDelta.y != 0f)
            {
                ExecuteEvents.ExecuteHierarchy<IScrollHandler>(over, h => h.OnScroll(p));
            }
        }

        void Press(PointerEventData p, GameObject over)
        {
            p.eligibleForClick = true;
            p.delta = Vector2.zero;
            p.dragging = false;
            p.pressPosition = p.position;
            p.pointerPressRaycast = p.pointerCurrentRaycast;
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(over) != m_Selected)
            {
                SetSelectedGameObject(null, p);
            }
            GameObject press = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(over, h => h.OnPointerDown(p));
            if (press == null)
            {
                press = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            }
            float now = Time.realtimeSinceStartup;
            p.clickCount = press != null && press == p.lastPress && now - p.clickTime < 0.3f ? p.clickCount + 1 : 1;
            p.clickTime = now;
            p.pointerPress = press;
            p.rawPointerPress = over;
            p.lastPress = press;
            // Unlike Unity's standalone input module, this stub sends no initialize-potential-drag
            // event to the drag handler on press, so IInitializePotentialDragHandler is not called
            // by this stub.
            p.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
        }

        void Release(PointerEventData p, GameObject over)
        {
            ExecuteEvents.Execute<IPointerUpHandler>(p.pointerPress, h => h.OnPointerUp(p));
            GameObject click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (p.pointerPress != null && p.pointerPress == click && p.eligibleForClick)
            {
                ExecuteEvents.Execute<IPointerClickHandler>(p.pointerPress, h => h.OnPointerClick(p));
            }
            // Ending a drag sends no drop event here, whereas Unity's module first sends OnDrop up
            // the hierarchy of the object under the pointer and then sends OnEndDrag.
            if (p.pointerDrag != null && p.dragging)
            {
                ExecuteEvents.Execute<IEndDragHandler>(p.pointerDrag, h => h.OnEndDrag(p));
            }
            p.eligibleForClick = false;
            p.pointerPress = null;
            p.rawPointerPress = null;
            p.pointerDrag = null;
            p.dragging = false;
        }

        // exit the objects the pointer left and enter the new ones, up to their common parent
        void Hover(PointerEventData p, GameObject over)
        {
            if (over == p.pointerEnter && over != null)
            {
                return;
            }
            Transform common = null;
            if (over != null && p.pointerEnter != null)
            {
                for (Transform t = p.pointerEnter.transform; t != null && common == null; t = t.parent)
                {
                    for (Transform u = over.transform; u != null; u = u.parent)
                    {
                        if (u == t)
                        {
                            common = t;
                            break;
                        }
                    }
                }
            }
            for (Transform t = p.pointerEnter != null ? p.pointerEnter.transform : null; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(p));
                p.hovered.Remove(t.gameObject);
            }
            if (p.pointerEnter == null)
            {
                p.hovered.Clear();
            }
            p.pointerEnter = over;
            for (Transform t = over != null ? over.transform : null; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(p));
                p.hovered.Add(t.gameObject);
            }
        }

        void Drag(PointerEventData p)
        {
            if (!p.IsPointerMoving() || p.pointerDrag == null)
            {
                return;
            }
            Vector2 moved = p.position - p.pressPosition;
            if (!p.dragging && moved.x * moved.x + moved.y * moved.y >= pixelDragThreshold * pixelDragThreshold)
            {
                ExecuteEvents.Execute<IBeginDragHandler>(p.pointerDrag, h => h.OnBeginDrag(p));
                p.dragging = true;
            }
            if (!p.dragging)
            {
                return;
            }
            if (p.pointerPress != p.pointerDrag)
            {
                ExecuteEvents.Execute<IPointerUpHandler>(p.pointerPress, h => h.OnPointerUp(p));
                p.eligibleForClick = false;
                p.pointerPress = null;
                p.rawPointerPress = null;
            }
            ExecuteEvents.Execute<IDragHandler>(p.pointerDrag, h => h.OnDrag(p));
        }
    }
}
