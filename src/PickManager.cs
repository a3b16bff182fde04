/*
 * Turns mouse input into picking and click events every frame. Update first raycasts from the
 * cursor to choose the picked object and fire enter/leave events, then reads the left and right
 * buttons, so click handlers use the pick made in the same frame. FindTopObjectTransform walks up
 * from the hit collider to the transform the Selector accepts, remapping subwalls to their parent
 * wall and placements to their tagged parent. A release within 16 pixels of its press opens a
 * 0.32-second window: a second such release inside it is a double click, and otherwise a single
 * click fires when the window expires.
 */
using UnityEngine;

namespace Dranonor
{
    ///<summary>
    /// 事件参数 - 单击事件
    ///</summary>
    public class EventParamsClick : EventParams
    {
        /// <summary>
        /// Mouse button index as used by Input: 0 left, 1 right.
        /// </summary>
        public int button;

        public EventParamsClick(int btn)
        {
            button = btn;
        }
    }

    ///<summary>
    /// 事件参数 - 鼠标左键双击事件
    ///</summary>
    public class EventParamsDbClick : EventParams
    {
        public int button;

        public EventParamsDbClick(int btn)
        {
            button = btn;
        }
    }
    public class EventParamsOnMouseEnterObject : EventParams
    {
        public EventParamsOnMouseEnterObject(BaseObject bo)
        {
            
        }
    }
    public class EventParamsOnMouseLeaveObject : EventParams
    {
        public EventParamsOnMouseLeaveObject(BaseObject bo)
        {
        }
    }
    /// <summary>
    /// pick manager (singleton)
    /// 用于通过鼠标取得当前对象
    /// </summary>
    public class PickManager : MonoBehaviour
    {
        # region delegate and event defines
        /// <summary>
        /// 鼠标单击事件委托
        /// btn - 鼠标左键/右键
        /// </summary>
        public delegate void MouseClickDelegate(
            int btn,
            Vector3 cursorPos,
            GameObject pickObj
            );
        /// <summary>
        /// Raised only by SingleClick, after any object click events and before
        /// LeftClick/RightClick, with the raw mouse position and the picked GameObject, which may
        /// be null.
        /// </summary>
        public event MouseClickDelegate OnMouseClick;
        #endregion

        #region public methods and properties
        /// <summary>
        /// 当前选择的控制部件对象
        /// 用于判定当前选中的物体是UI时，当前选择的GUI部分
        /// 如果是别的物体，必须将它设置为Null
        /// </summary>
        public GameObject PickedGuiProxy {
            // Set-only. The next UpdateRaycast uses this object instead of raycasting and then
            // clears it, so it must be set again in every frame the GUI part should stay picked.
            set {
                curPickedGuiProxy = value;
            }

        }
        private GameObject curPickedGuiProxy;
        #endregion


        #region private fields

        /// <summary>
        /// 指针射线下捕获到的位置
        /// </summary>
        protected Vector3 pickedPos = Vector3.zero;

        /// <summary>
        /// 指针射线下捕获到的物体
        /// </summary>
        protected GameObject pickedObj;

        /// <summary>
        /// 指针射线下最后一个捕获到的物体
        /// </summary>
        protected GameObject lastPickedObj;

        /// <summary>
        /// Per button (0 left, 1 right): true while one click has been released and the code is
        /// waiting to see whether a second follows.
        /// </summary>
        private bool[] oneClickHappen = new bool[2];
        /// <summary>
        /// Per button, the Time.time of that first release; -1 before any click.
        /// </summary>
        private float[] doubleClickDelay = new float[] { -1.0f, -1.0f };
        //双击鼠标时间间隔，必须小于DoubleClickMax才算，否则取消第一次click
        private float doubleClickMax = 0.32f;


        /// <summary>
        /// Cursor position at the most recent press of either button, compared with the position at
        /// release.
        /// </summary>
        private Vector2 lastCursorPos = Vector2.zero;
        // 判定2次点击距离超过这个值，认为光标有了移动，这次点击不是单击/双击
        private float cursorMoveDistance = 16;
        #endregion// private fields

        Camera cam;
        #region Singleton impl
        public static PickManager Instance { get; private set; }

        void Awake()
        {
            // Whichever instance wakes last becomes Instance.
            Instance = this;
        }
        #endregion

        // Use this for initialization
        void Start()
        {
            lastCursorPos.x = Input.mousePosition.x;
            lastCursorPos.y = Input.mousePosition.y;

            cam = Camera.main;
        }

        // Update is called once per frame
        void Update()
        {
            // Raycasting first ensures that click handlers in UpdateInput act on the object under
            // the cursor in this frame.
            UpdateRaycast();
            UpdateInput();
        }

        private void UpdateRaycast()
        {
            //Point is in screen coordinates
            Vector3 raypos = Input.mousePosition;
            raypos.z = 0;
            Ray pickRay = Global.mainCamera.ScreenPointToRay(raypos);
            // Reset every frame. pickedPos is not reset, so it keeps the last hit point when
            // nothing is picked.
            pickedObj = null;

            if (curPickedGuiProxy != null) {
                pickedObj = curPickedGuiProxy;
                curPickedGuiProxy = null;
            } else if (Global.mainCamera.orthographic) {
                // 如果是正交摄像机，调用所有对象建立碰撞盒（已经肯定不会是GUI的情况下）
                RaycastHit[] hits = Physics.RaycastAll(pickRay, float.PositiveInfinity);
                // RaycastAll returns hits in no guaranteed order, so they are sorted nearest
                // first.
                System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
                foreach (var hit in hits) {
                    Transform tr = hit.transform;

                    // 找到决定性的对象Tranform
                    bool ret = FindTopObjectTransform(ref tr);
                    if (!ret) {
                        continue;
                    }

                    GameObject go = tr.gameObject;
                    // The first valid hit is taken; a later, farther hit replaces it only if that
                    // object is selected. With A near and unselected and B far and selected, B
                    // wins; with two selected objects, the farther one wins.
                    if (pickedObj == null || Selector.Instance.IsSelected(go) == true) {
                        pickedObj = go;
                        pickedPos = hit.point;
                    }
                }
            } else {
                RaycastHit rh;
                // Only the nearest collider counts here. If no accepted transform is found above
                // it, nothing is picked.
                if (Physics.Raycast(pickRay, out rh, float.PositiveInfinity)) {
                    Transform tr = rh.transform;
                    // 找到决定性的对象Tranform
                    bool ret = FindTopObjectTransform(ref tr);
                    if (ret) {
                        pickedObj = tr.gameObject;
                        pickedPos = rh.point;
                    }
                }
            }


            // Unity's implicit bool is false for destroyed objects. Leave fires for the old object
            // before enter fires for the new one.
            if (lastPickedObj && lastPickedObj != pickedObj) {
                BaseObject bo = lastPickedObj.GetComponent<BaseObject>();
                if (bo != null && Selector.Instance.drawRectangle == false)
                    EventManager.Instance.FireEvent(bo, EventType.OnMouseLeaveObject, new EventParamsOnMouseLeaveObject(bo));
            }
            if (pickedObj && lastPickedObj != pickedObj) {
                BaseObject bo = pickedObj.GetComponent<BaseObject>();
                if (bo != null && Selector.Instance.drawRectangle == false)
                    EventManager.Instance.FireEvent(bo, EventType.OnMouseEnterObject, new EventParamsOnMouseEnterObject(bo));
            }

            // Updated even while drawRectangle suppresses the events, so a change made during
            // rectangle selection is never reported later.
            lastPickedObj = pickedObj;
        }

        /// <summary>
        /// Climbs from trans towards the root and returns true with trans at the deciding object.
        /// On false, trans has been moved to null, so callers must use it only when the result is
        /// true.
        /// </summary>
        public static bool FindTopObjectTransform(ref Transform trans)
        {
            bool ret = false;
            while (trans != null) {
                if (trans.CompareTag(FindObjectWithTag.WALL)) {
                    // 如果点到墙了，需要判断是否是子墙
                    // 若是，则认为对方是父墙
                    Wall wall = trans.gameObject.GetComponent<Wall>();
                    // A Wall-tagged transform is expected to carry a Wall component. A subwall
                    // resolves to its parent wall at once, without asking the Selector.
                    if (wall.ClsID == ObjectFactory.CLSID_SUBPREFABWALL 
                        || wall.ClsID == ObjectFactory.CLSID_SUBSTRAIGHTMANUALWALL) {
                        trans = wall.ParentObject.transform;
                        ret = true;
                        break;
                    }
                }
                // A placement or group whose parent has a real tag is replaced by that parent and
                // re-examined, skipping the candidate check at this level. A placement under a
                // PlacementGroup therefore resolves to the group, while one under an untagged
                // transform is checked itself.
                if ((trans.CompareTag(FindObjectWithTag.PLACEMENT)
                        || trans.CompareTag(FindObjectWithTag.PLACEMENT_GROUP))
                    && trans.parent.CompareTag(FindObjectWithTag.UNTAGGED)==false) {
                    // 家具特殊处理，直接认为对象在上一层
                    trans = trans.parent;
                    continue;
                }

                if (Selector.Instance.IsCandidate(trans.gameObject)) {
                    // 带有候选标志的才列入判定
                    ret = true;
                    break;
                }

                // Past the root, trans becomes null, the loop ends and the method returns false.
                trans = trans.parent;
            }

            return ret;
        }

        private void UpdateInput()
        {
            Vector2 cursorPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            // 当光标是全黑（在窗口管理大小的时候会出现，激活窗口过程中）
            if (cursorPos.x < 0 || cursorPos.x > Screen.width ||
                cursorPos.y < 0 || cursorPos.y > Screen.height) {
                // Pending clicks are not timed out while the cursor is off-screen or over the GUI.
                // A waiting click therefore fires as a single click on the first frame back, using
                // the pick made then.
                return;
            }


            bool mouseOverAny = GUIManager.Instance.isMouseOverAny();
            // 如果光标在GUI窗口之上，则不响应左右键事件
            if (mouseOverAny) {
                return;
            }
            // Buttons 0 and 1 are tracked independently; the middle button is ignored.
            for (int btn = 0; btn < 2; btn++) {
                // 任意左右键按下，保存当前光标位置
                if (Input.GetMouseButtonDown(btn)) {
                    lastCursorPos = cursorPos;
                }


                bool processed = false;
                // 如果单击发生，又过去了double click时间，则触发单击
                if (oneClickHappen[btn]) {
                    // For example, with a first release at t = 1.00, the single click fires on the
                    // first frame after t = 1.32, so single clicks always arrive delayed by the
                    // window.
                    if ((Time.time - doubleClickDelay[btn]) > doubleClickMax) {
                        // timed out, do single-click action
                        SingleClick(btn);
                        oneClickHappen[btn] = false;
                        processed = true;
                    }
                }

                // 左/右键弹起
                if (Input.GetMouseButtonUp(btn)) {
                    // 记录上次按下的光标，和本次弹起的光标，计算距离，差距不超过一定数量才算点击按钮，否则是拖动
                    float distance = Mathf.Abs(Vector2.Distance(lastCursorPos, cursorPos));
                    // The distance is measured between the press and the release of the same
                    // click, in pixels. Beyond 16 the release counts as a drag, and any pending
                    // click is dropped.
                    bool diffCursor = (distance > cursorMoveDistance);


                    if (diffCursor == false) {
                        // A second short release inside the window (say at t = 1.20 after 1.00)
                        // fires only DoubleClick; the pending single click never fires.
                        if (oneClickHappen[btn]) {
                            // 如果已经有单击一次，则触发双击动作
                            DoubleClick(btn);
                            oneClickHappen[btn] = false;
                        } else {
                            // 如果还没有单击(按下+弹起)，记录单击发生，双击等待时间开始计时
                            // process变量避免已经按下超过计时，现在松开会被认为双击
                            if (processed == false) {
                                // Skipped when a single click timed out this same frame, so that
                                // release neither starts a new pending click nor counts as a
                                // double click.
                                oneClickHappen[btn] = true;
                                doubleClickDelay[btn] = Time.time;
                            }
                        }
                    } else {
                        // 由于距离超过预期，不触发单击和双击
                        oneClickHappen[btn] = false;
                    }
                }
            }
        }

        /// <summary>
        /// 对scene中的3D物体发起单击事件，并调用回调函数
        /// 如果是物体，会触发对象的单击和选中事件
        /// </summary>
        public void SingleClick(int btn)
        {
            // Uses pickedObj at firing time, which for a delayed single click is whatever is under
            // the cursor when the window expires.
            BaseObject bo = null;
            if (pickedObj != null) {
                bo = pickedObj.GetComponent<BaseObject>();
                if (bo != null) {
                    EventManager.Instance.FireEvent(
                        bo,
                        EventType.ClickObject,
                        new EventParamsClick(btn)
                        );

                    if (btn == 0) {
                        EventManager.Instance.FireEvent(
                        bo,
                        EventType.LeftClickObject,
                        new EventParamsClick(btn)
                        );
                    } else if (btn == 1) {
                        EventManager.Instance.FireEvent(
                        bo,
                        EventType.RightClickObject,
                        new EventParamsClick(btn)
                        );
                    }

                }
            }

            if (OnMouseClick != null) {
                OnMouseClick(btn, Input.mousePosition, pickedObj);
            }

            // LeftClick/RightClick fire on every single click, with bo null when nothing was
            // picked or the pick has no BaseObject.
            if (btn == 0) {
                EventManager.Instance.FireEvent(
                    bo,
                    EventType.LeftClick,
                    new EventParamsClick(btn)
                    );
            } else if (btn == 1) {
                EventManager.Instance.FireEvent(
                    bo,
                    EventType.RightClick,
                    new EventParamsClick(btn)
                    );
            }
        }

        /// <summary>
        /// 对scene中的3D物体发起双击事件，并调用回调函数
        /// 如果是物体，会触发对象双击事件
        /// </summary>
        public void DoubleClick(int btn)
        {
            BaseObject bo = null;
            // Object-level double-click events require the picked object to be selected already;
            // otherwise bo stays null.
            if (pickedObj != null && Selector.Instance.IsSelected(pickedObj)) {
                bo = pickedObj.GetComponent<BaseObject>();
                if (bo != null) {
                    EventManager.Instance.FireEvent(
                        bo,
                        EventType.DbClickObject,
                        new EventParamsDbClick(btn)
                        );

                    if (btn == 0) {
                        // LeftDbClickObject and RightDbClickObject carry EventParamsClick, unlike
                        // DbClickObject, so their handlers must expect that parameter type.
                        EventManager.Instance.FireEvent(
                        bo,
                        EventType.LeftDbClickObject,
                        new EventParamsClick(btn)
                        );
                    } else if (btn == 1) {
                        EventManager.Instance.FireEvent(
                        bo,
                        EventType.RightDbClickObject,
                        new EventParamsClick(btn)
                        );
                    }
                }
            }

            // Sent for every double click, with bo null when no selected BaseObject was picked.
            if (btn == 0) {
                EventManager.Instance.FireEvent(
                    bo,
                    EventType.LeftDbClick,
                    new EventParamsDbClick(btn)
                    );
            } else if (btn == 1) {
                EventManager.Instance.FireEvent(
                    bo,
                    EventType.RightDbClick,
                    new EventParamsDbClick(btn)
                    );
            }
        }
    }
}
