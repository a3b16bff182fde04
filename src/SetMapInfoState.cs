/*
 * Calibrates a reference map. Three screen markers show a pivot and the two ends of a measuring
 * segment, all on a horizontal plane just above the current floor. Shift, Ctrl or Alt with a left
 * click moves the pivot, start or end to the mouse, and the user types the real length of the
 * segment. The confirm button scales the base map by that length over the segment's world length,
 * and the return button leaves the state and moves the base map by the pivot's offset. Awake must
 * run before OnEnable, since it creates the tools and finds the images.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class SetMapInfoState : MonoBehaviour
    {
        public static SetMapInfoState Instance { get; private set; }

        private Plane dragPlane;
        /// <summary>
        /// Real length of the start-to-end segment as typed; GetZoom divides it by the world
        /// distance between the markers.
        /// </summary>
        private float settingDis;
        /// <summary>
        /// Raw text of the field while the user edits; null makes the field show settingDis with
        /// two decimals. Keeping the raw text lets an empty or half-typed field stay as typed
        /// instead of snapping back to the last number.
        /// </summary>
        private string settingDisText;
        private GameObject tools;
        private Image pivot;
        private Image start;
        private Image end;
        private Image line;
        private Camera cam;
        private Vector3 pivotPos;
        private Vector3 startPos;
        private Vector3 endPos;

        void OnEnable()
        {
            tools.SetActive(true);

            ResetMapInfo();

            // The plane sits 0.1 above the floor plan's y, so picked marker points land just above
            // the floor.
            float height = FloorPlan.current.transform.position.y + 0.1f;
            dragPlane = new Plane(Vector3.up, new Vector3(0f, height, 0f));

            Switch3DPanel.Instance.Toggle3D = false;

            // The base map panel stays off while calibrating and is turned back on in OnDisable.
            BaseMapPanel.Instance.enabled = false;

            InfoPushPanel.Instance.ShowInfo(Language.get("建议：首先设置比例，确认后，再设置对齐点。"), 2.0f);

            PromptPanel.Instance.ShowInfo("<color=red>Ctrl</color> 或 <color=red>Alt</color> 或 <color=red>Shift</color> + <color=red>鼠标左键</color>  快速设置距离或对齐点");
        }

        void OnDisable()
        {
            tools.SetActive(false);
            if (BaseMapPanel.Instance != null) BaseMapPanel.Instance.enabled = true;
            PromptPanel.Instance.ShowInfo(string.Empty);
        }

        /// <summary>
        /// Clearing settingDisText makes the field show the new distance instead of stale typed
        /// text. The markers are not moved here; Update places them on the next frame.
        /// </summary>
        public void SetMapInfo(Vector3 pivotPos, Vector3 startPos, Vector3 endPos, float distance)
        {
            this.pivotPos = pivotPos;
            this.endPos = endPos;
            this.startPos = startPos;
            this.settingDis = distance;
            this.settingDisText = null;
        }

        /// <summary>
        /// Start and end go to one third and two thirds of the map width, both at one third of its
        /// depth, measured from the base map's position. For a 30 by 20 map at the origin they land
        /// at (9.9,0,6.6) and (19.8,0,6.6). settingDis is left unchanged.
        /// </summary>
        public void ResetMapInfo()
        {
            Vector2 mapSize = BaseMapPanel.Instance.GetSize();

            Vector3 BaseMapPos = BaseMapPanel.Instance.BaseMapObject.transform.position;

            pivotPos = FloorPlan.current.transform.position;
            startPos = new Vector3(BaseMapPos.x + mapSize.x * 0.33f, BaseMapPos.y, BaseMapPos.z + mapSize.y * 0.33f);
            endPos = new Vector3(BaseMapPos.x + mapSize.x * 0.66f, BaseMapPos.y, BaseMapPos.z + mapSize.y * 0.33f);
            
            // WorldToScreenPoint gives pixels from the screen's bottom-left, and these are written
            // straight into anchoredPosition; the depth is dropped by the conversion to Vector2.
            pivot.rectTransform.anchoredPosition = cam.WorldToScreenPoint(this.pivotPos);
            start.rectTransform.anchoredPosition = cam.WorldToScreenPoint(this.startPos);
            end.rectTransform.anchoredPosition = cam.WorldToScreenPoint(this.endPos);
            SetLine();
        }

        public Vector3 GetPivot()
        {
            // Returns the pivot's offset from the floor plan, so a pivot left at its reset
            // position gives zero.
            return pivotPos - FloorPlan.current.transform.position;
        }

        public float GetZoom()
        {
            // A typed 10 over markers 2.5 apart gives 4. Markers on the same point give 0 instead
            // of a division by zero.
            float imgDistance = Vector3.Distance(startPos, endPos);
            if (imgDistance == 0)
            {
                return 0f;
            }
            else
            {
                return settingDis / imgDistance;
            }
        }

        void Awake()
        {
            Instance = this;
            GameObject prefab = Resources.Load<GameObject>("Prefabs/MapSettingTools");
            tools = GameObject.Instantiate(prefab);
            tools.transform.parent = GameObject.Find("uGUI").transform;
            // The tools stay hidden until OnEnable shows them.
            tools.SetActive(false);

            cam = Camera.main;

            pivot = tools.transform.FindChild("pivot").GetComponent<Image>();
            start = tools.transform.FindChild("start").GetComponent<Image>();
            end = tools.transform.FindChild("end").GetComponent<Image>();
            line = tools.transform.FindChild("line").GetComponent<Image>();
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                // When several modifiers are held, Shift beats Ctrl and Ctrl beats Alt; a plain
                // click does nothing.
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    OnDragPivot(Vector2.zero);
                }
                else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                {
                    OnDragStart(Vector2.zero);
                }
                else if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
                {
                    OnDragEnd(Vector2.zero);
                }
            }
            // The markers are projected again every frame, so they stay on their world points
            // while the camera moves.
            pivot.rectTransform.anchoredPosition = cam.WorldToScreenPoint(this.pivotPos);
            start.rectTransform.anchoredPosition = cam.WorldToScreenPoint(this.startPos);
            end.rectTransform.anchoredPosition = cam.WorldToScreenPoint(this.endPos);
            SetLine();
        }

        void OnGUI()
        {
            if (GUI.Button(new Rect(UndoPanel.Instance.PanelRect.x, UndoPanel.Instance.PanelRect.y + 50, 80, 30), "返回参考图"))
            {
                // pivotPos is still held after the state change, so GetPivot can be read
                // afterwards.
                StateManager.Instance.ChangePrevState();
                BaseMapPanel.Instance.SetPos(GetPivot()); //设置新的位置，并更新页脚
            }

            if (GUI.Button(new Rect(UndoPanel.Instance.PanelRect.x + 80, UndoPanel.Instance.PanelRect.y + 50, 80, 30), "重置"))
            {
                ResetMapInfo();
            }

            Vector3 displayPos = cam.WorldToScreenPoint((startPos + endPos) * 0.5f);

            // The field shows the typed text while editing, otherwise settingDis. settingDis
            // changes only when the text parses, so "12a" keeps the last good value while the
            // field still shows "12a".
            string inputString = settingDisText ?? settingDis.ToString("F2");
            // GUI rects count y from the top, so the screen y of the segment's midpoint is flipped
            // and the field sits 10 px below it.
            string resultString = GUI.TextField(new Rect(displayPos.x - 50, (Screen.height - displayPos.y) + 10, 100, 25), inputString);

            if (resultString != inputString)
            {
                settingDisText = resultString;
                float newResult = settingDis;
                if (float.TryParse(resultString, out newResult))
                {
                    settingDis = newResult;
                }
            }

            GUI.Label(new Rect(displayPos.x - 50 + 80, (Screen.height - displayPos.y) + 10, 20, 25), "米");

            if (GUI.Button(new Rect(displayPos.x - 50 + 100, (Screen.height - displayPos.y) + 10, 50, 25), "确定"))
            {
                // The map is resized with the current zoom, then the markers are placed again on
                // the resized map; settingDis keeps its value.
                BaseMapPanel.Instance.ResizeBaseMap(GetZoom());
                ResetMapInfo();
                InfoPushPanel.Instance.ShowInfo(Language.get("比例设置完成！ 请再设置对齐点。"), 2.0f);
            }
        }

        public void OnDragPivot(Vector2 point)
        {
            // The point argument is not used; the new position comes from Mouse.PickupPoint on
            // dragPlane, with the old position passed in.
            pivotPos = Mouse.PickupPoint(dragPlane, pivotPos);
            pivot.rectTransform.anchoredPosition = cam.WorldToScreenPoint(this.pivotPos);
        }

        public void OnDragStart(Vector2 point)
        {
            startPos = Mouse.PickupPoint(dragPlane, startPos);
            start.rectTransform.anchoredPosition = cam.WorldToScreenPoint(this.startPos);
            SetLine();
        }

        public void OnDragEnd(Vector2 point)
        {
            endPos = Mouse.PickupPoint(dragPlane, endPos);
            end.rectTransform.anchoredPosition = cam.WorldToScreenPoint(this.endPos);
            SetLine();
        }

        /// <summary>
        /// Anchors the line image at the start marker, sets its width to the marker distance and
        /// rotates it toward the end. Vector2.Angle gives 0 to 180, so the sign comes from whether
        /// the end lies above the start. For example, start (100,100) and end (200,200) give 45,
        /// and the end is higher, so the rotation is +45.
        /// </summary>
        private void SetLine()
        {
            Vector3 lineStart = start.rectTransform.anchoredPosition;
            Vector3 dir = end.rectTransform.anchoredPosition - start.rectTransform.anchoredPosition;
            float angle = Vector2.Angle(new Vector2(lineStart.x, 0), dir);
            if (lineStart.y < end.rectTransform.anchoredPosition.y)
            {
                line.rectTransform.rotation = Quaternion.Euler(0, 0, angle);
            }
            else
            {
                line.rectTransform.rotation = Quaternion.Euler(0, 0, -angle);
            }
            line.rectTransform.anchoredPosition = lineStart;
            line.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                Vector2.Distance(lineStart, end.rectTransform.anchoredPosition));
        }
    }
}
