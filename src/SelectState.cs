/*
 * Runs the editor's selection mode. Each frame it raycasts under the mouse for a selectable
 * object, turns a left-drag on it into a switch to a move or edit state, records selection changes
 * and deletions as commands, nudges placements with the arrow keys and shows a hovered object's
 * UserID as a tooltip. Selector holds the selection and the candidate list, and OnCreateObject
 * keeps adding candidates from Awake until OnDestroy. Right-click and CtrlHandle drag events are
 * hooked only between OnEnable and OnDisable.
 */
namespace Dranonor
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using System.Collections.Generic;

    public class SelectState : MonoBehaviour
    {
        private Camera cam;
        /// <summary>
        /// Set by Pick every frame and left null when the ray finds no candidate.
        /// </summary>
        protected GameObject pickedObj; //当前拾取的部品
        /// <summary>
        /// Passed to MovePlacementState when a drag starts.
        /// </summary>
        protected Vector3 pickedPos = Vector3.zero; //射线和碰撞体的交点。
        /// <summary>
        /// A drag starts only while the object under the cursor is still this one; it is cleared
        /// whenever the mouse is over GUI.
        /// </summary>
        private GameObject mouseDownObj;
        private Vector3 mouseDownPos = Vector3.zero;
        public bool showHandle; //显示操作柄

        /// <summary>
        /// Assigned in Awake, so the most recently awakened instance wins.
        /// </summary>
        public static SelectState Instance { get; private set; }

        void Awake()
        {
            Instance = this;
            showHandle = false;
            cam = Camera.main;
            //当相应的物体创建好后，更新可选物体的列表（其他状态下创建的墙、房间也要能选）。
            ObjectManager.Instance.OnCreateObject += OnCreateObject;
        }

        void OnDestroy()
        {
            // The check lets teardown pass when ObjectManager has already been destroyed.
            if (ObjectManager.Instance) ObjectManager.Instance.OnCreateObject -= OnCreateObject;
        }

        /// <summary>
        /// Turning on the Selector and taking a snapshot on entry gives the first left-button
        /// release a baseline to compare the selection against.
        /// </summary>
        void OnEnable()
        {
            Selector.Instance.enabled = true;

            // Stage resets happen only in editing mode; in other modes the panels keep their
            // stage.
            if (BaseApp.Instance.IsEditing)
            {
                MainPanel.Instance.CurrentStage = 0;
            }

            // Without this snapshot, a selection change made before entering this state would be
            // pushed as a change on the first release.
            Selector.Instance.Snapshot();

            //显示鼠标提示
            PromptPanel.Instance.ShowImage(PromptImageType.Mouse);

            if (BaseApp.Instance.IsEditing)
            {
                ToolBoxPanel.Instance.CurrentStage = -1;
            }
            PickManager.Instance.OnMouseClick += OnRightClick;
            CtrlHandle.Instance.BeginDrag += OnHandleBegin;
            CtrlHandle.Instance.UpdateDrag += OnHandleDrag;
            CtrlHandle.Instance.EndDrag += OnHandleEnd;
        }

        // CtrlHandle's drags: the selection follows the handle, and the release leaves one command to undo.
        private List<Vector3> handlePoss, handleScales;
        /// <summary>
        /// These three lists run parallel to the objs list given to BeginDrag, and HandleCommand
        /// indexes them by the same i. The handle must therefore pass the same objects in the same
        /// order on every event of one drag.
        /// </summary>
        private List<Quaternion> handleRots;

        /// <summary>
        /// Vector3 and Quaternion are value types, so these lists hold the pre-drag transforms even
        /// while the objects move.
        /// </summary>
        void OnHandleBegin(List<GameObject> objs, CtrlHandle.TransMode mode, CtrlHandle.TransParam param, Transform referTrans)
        {
            handlePoss = objs.ConvertAll(o => o.transform.position);
            handleRots = objs.ConvertAll(o => o.transform.rotation);
            handleScales = objs.ConvertAll(o => o.transform.localScale);
        }

        /// <summary>
        /// Each drag frame builds a command from the saved start transforms and runs it directly,
        /// not through CommandManager.
        /// </summary>
        void OnHandleDrag(List<GameObject> objs, CtrlHandle.TransMode mode, CtrlHandle.TransParam param, Transform referTrans)
        {
            BaseCommand cmd = HandleCommand(objs, mode, param, referTrans);
            if (cmd != null) cmd.Execute();
        }

        /// <summary>
        /// On release, the same kind of command is built one last time and sent through
        /// CommandManager instead of running directly.
        /// </summary>
        void OnHandleEnd(List<GameObject> objs, CtrlHandle.TransMode mode, CtrlHandle.TransParam param, Transform referTrans)
        {
            BaseCommand cmd = HandleCommand(objs, mode, param, referTrans);
            if (cmd != null) CommandManager.Instance.Execute(cmd);
        }

        /// <summary>
        /// Builds every command from the pre-drag state. Rebuilding it on each event therefore
        /// applies the handle's total change once, not once for every frame.
        /// </summary>
        BaseCommand HandleCommand(List<GameObject> objs, CtrlHandle.TransMode mode, CtrlHandle.TransParam param, Transform referTrans)
        {
            switch (mode)
            {
                case CtrlHandle.TransMode.Move:
                    // Positions are first put back to their start values, then the handle's offset
                    // is turned from referTrans local space into world space. For example, offset
                    // (1,0,0) under a reference rotated 90° about Y becomes world (0,0,-1).
                    for (int i = 0; i < objs.Count; i++) objs[i].transform.position = handlePoss[i];
                    return new CmdMovePositon(objs, referTrans.TransformDirection(param.offset));
                case CtrlHandle.TransMode.Rot:
                    // Rotation and scale get the saved start rotations, positions and scales and
                    // build from those, so nothing is reset here.
                    return new CmdRotation1(objs, handleRots, handlePoss, param.point, param.axis, param.angle);
                case CtrlHandle.TransMode.Zoom:
                    return new CmdScale1(objs, handleScales, param.zoom);
            }
            // Any other mode gives null, and both callers skip a null command.
            return null;
        }

        //创建新物体的时候调用，把新物体添加到可选物体列表里面。
        void OnCreateObject(BaseObject bo)
        {
            if (bo.ClsID == ObjectFactory.CLSID_BUILDING && LevelController.Instance.isInner == false) //摆楼宇
            {
                Selector.Instance.AddCandidate(bo.gameObject);
            }
            // Doors and windows become candidates only when ParentObject.ParentObject is the
            // current floor plan.
            if (bo.ClsID == ObjectFactory.CLSID_DOORORWINDOW)
            {
                if (bo.ParentObject.ParentObject == FloorPlan.current)
                {
                    Selector.Instance.AddCandidate(bo.gameObject);
                }
            }
            else if (
                    bo.ClsID == ObjectFactory.CLSID_ROUTE ||
                    bo.ClsID == ObjectFactory.CLSID_LOFTPOINT ||
                    bo.ClsID == ObjectFactory.CLSID_PIPELINE ||
                    bo.ClsID == ObjectFactory.CLSID_LEAKWATERLINE
                    )
            {
                Selector.Instance.AddCandidate(bo.gameObject);
            }
            else if (bo.ClsID == ObjectFactory.CLSID_TEXT3D) //3DText
            {
                Selector.Instance.AddCandidate(bo.gameObject);
            }
            else if (bo.ClsID == ObjectFactory.CLSID_BUILDING)
            {
                if (LevelController.Instance.isInner == false)
                    Selector.Instance.AddCandidate(bo.gameObject);
            }
            else if (
                      bo.ClsID == ObjectFactory.CLSID_FLOOR ||
                      bo.ClsID == ObjectFactory.CLSID_CEILING ||
                      bo.ClsID == ObjectFactory.CLSID_ROOF
                    )
            {
                // Floors, ceilings and roofs follow the same grandparent rule as doors and
                // windows.
                if (bo.ParentObject.ParentObject == FloorPlan.current)
                {
                    Selector.Instance.AddCandidate(bo.gameObject);
                }
            }
            else if (FloorPlan.current == bo.ParentObject)
            {
                // Any class not caught by an earlier branch is a candidate when its direct parent
                // is the current floor plan. Way points and pos points reach their own branches
                // below only when they are not direct children.
                Selector.Instance.AddCandidate(bo.gameObject);
            }
            else if (bo.ClsID == ObjectFactory.CLSID_WAYPOINT)
            {
                Selector.Instance.AddCandidate(bo.gameObject);
            }
            else if (bo.ClsID == ObjectFactory.CLSID_POSPOINT)
            {
                Selector.Instance.AddCandidate(bo.gameObject);
            }
        }

        void OnDisable()
        {
            // OnDisable also runs during scene teardown, when these singletons may already be
            // destroyed, so each one is checked first.
            if (Selector.Instance) Selector.Instance.enabled = false;
            if (PromptPanel.Instance) PromptPanel.Instance.ShowImage(PromptImageType.Hide);
            if (PickManager.Instance) PickManager.Instance.OnMouseClick -= OnRightClick;
            if (CtrlHandle.Instance)
            {
                CtrlHandle.Instance.BeginDrag -= OnHandleBegin;
                CtrlHandle.Instance.UpdateDrag -= OnHandleDrag;
                CtrlHandle.Instance.EndDrag -= OnHandleEnd;
            }
        }

        void Update()
        {
            // While Selector asks for a delay, the whole frame is skipped: no picking, dragging,
            // deletion or arrow movement.
            if (Selector.Instance.delayUpdateTime > 0) return;
            bool IsOverGUI = GUIManager.Instance.isMouseOverAny();
            // The count is read before any reselect this frame, so the Delete check uses the
            // selection as it stood when the frame began.
            int selectionCount = Selector.Instance.SelectedList.Count;
            if (showHandle)
            {
                CtrlHandle.Instance.SetTargets(Selector.Instance.SelectedList);
                // When UpdateProcess returns false, Selector is switched off and the frame ends
                // here, so no pick, drag, delete or arrow move runs in that frame.
                if (!CtrlHandle.Instance.UpdateProcess()) 
                {
                    Selector.Instance.enabled = false;
                    return;
                }
                else 
                {
                    Selector.Instance.enabled = true;
                }
            }
            else
            {
                Selector.Instance.enabled = true;
            }

            Pick(); //更新当前拾取物体。

            #region 左键
            //判断鼠标是否移动
            float mx = Input.GetAxis("Mouse X");
            float my = Input.GetAxis("Mouse Y");
            // Any nonzero mouse axis counts as movement, so a drag needs the button held and the
            // cursor moving in the same frame.
            bool isMouseMove = !mx.Equals(0f) || !my.Equals(0f);
            if (Input.GetMouseButtonDown(0)) //按下
            {
                Pick();
                mouseDownPos = Input.mousePosition;
                // The drag check below compares against this object, so pressing on one object and
                // moving onto another never starts a drag.
                mouseDownObj = pickedObj;
            }
            //判断是否为拖拽
            if (!IsOverGUI && (Input.GetMouseButton(0) && isMouseMove && pickedObj && pickedObj == mouseDownObj && !Selector.Instance.drawRectangle))
            {
                // Only these tags can start a drag. A hit on an already selected object goes
                // straight to a state change. An unselected candidate is reselected first only if
                // it is a placement or group; any other candidate clears the selection instead.
                if (pickedObj.CompareTag("Placement") ||
                    pickedObj.CompareTag("PlacementGroup") ||
                    pickedObj.CompareTag("Wall") ||
                    pickedObj.CompareTag("WallCorner") ||
                    pickedObj.CompareTag("Loft") ||
                    pickedObj.CompareTag("LoftPoint") ||
                    pickedObj.CompareTag("Text3D") ||
                    pickedObj.CompareTag("Building") ||
                    pickedObj.CompareTag("DoorOrWindow") ||
                    pickedObj.CompareTag("WayPoint") ||
                    pickedObj.CompareTag("PosPoint")
                    )
                {
                    //如果拾取到已选物体
                    if (Selector.Instance.IsSelected(pickedObj))
                    {
                        ChangeDragState();          
                    }
                    //如果拾取到可选物体
                    else if (Selector.Instance.IsCandidate(pickedObj))
                    {
                        if ((pickedObj.CompareTag("Placement") || pickedObj.CompareTag("PlacementGroup")) && !Selector.Instance.drawRectangle)
                        {
                            Selector.Instance.Reselect(pickedObj);//重新选择
                            ChangeDragState();
                        }
                        else
                        {
                            Selector.Instance.ClearSelection();//清空障碍物选择列表
                        }
                    }
                }
            }

            // Clearing here means a press made on a panel and then dragged into the scene cannot
            // start a move.
            if (IsOverGUI) mouseDownObj = null;
            if (Input.GetMouseButtonUp(0) && !IsOverGUI) //鼠标左键弹起
            {
                // A true result is taken as a change since the last snapshot. Only in editing mode
                // is the change pushed as a command and a new snapshot taken, so the next release
                // compares against this selection.
                if (Selector.Instance.CompareSnapshot())
                {
                    if (BaseApp.Instance.IsEditing) //在编辑模式且有改变。
                    {
                        CommandManager.Instance.Push(new CmdChangeSelection(Selector.Instance.SnapSelection, Selector.Instance.SelectedList));
                        
                        Selector.Instance.Snapshot();
                    }
                }
            }
            #endregion

            // 删除物体
            if ( GUIUtility.hotControl == 0 && Input.GetKeyUp(KeyCode.Delete) && selectionCount > 0)
            {
                // Delete acts only when no IMGUI control holds the mouse and the pointer is not
                // over a uGUI element. A single floor, roof or ceiling is kept, but a
                // multi-selection that includes one is still deleted.
                bool canDelete = true;
                if (selectionCount == 1)
                {
                    GameObject go = Selector.Instance.SelectedList[0];
                    if (go.CompareTag("Floor") || go.CompareTag("Roof") || go.CompareTag("Ceiling"))
                    {
                        canDelete = false;
                    }
                }
                if (EventSystem.current.IsPointerOverGameObject()) canDelete = false;
                if(canDelete) CommandManager.Instance.Execute(new CmdDestroySelection());
            }

            UpdateArrowKey();

            // The tooltip shows the UserID only for a hovered, tagged, unselected object with a
            // non-empty UserID; every other case clears it.
            if (pickedObj == null)
            {
                TooltipPanel.Instance.Description = string.Empty;
            }
            else if(pickedObj != null && !pickedObj.CompareTag("Untagged")) 
            {
                BaseObject bo = pickedObj.GetComponent<BaseObject>();

                if(!bo.Selected && !string.IsNullOrEmpty(bo.UserID)) 
                {
                    TooltipPanel.Instance.Description = bo.UserID;
                }
                else
                {
                    TooltipPanel.Instance.Description = string.Empty;
                }
            }
        }

        /// <summary>
        /// Moves at 0.1 units per second scaled by deltaTime, so at 60 fps a frame moves about
        /// 0.0017. Down overrides Up and Right overrides Left when both are held, because the later
        /// check writes the same axis.
        /// </summary>
        void UpdateArrowKey()
        {
            bool pressed = false;
            Vector3 move = Vector3.zero;
            float arrowSpeed = 0.1f;
            if (Input.GetKey(KeyCode.UpArrow))
            {
                move.z = arrowSpeed * Time.deltaTime;
                pressed = true;
            }
            if (Input.GetKey(KeyCode.DownArrow))
            {
                move.z = -arrowSpeed * Time.deltaTime;
                pressed = true;
            }
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                move.x = -arrowSpeed * Time.deltaTime;
                pressed = true;
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                move.x = arrowSpeed * Time.deltaTime;
                pressed = true;
            }

            if (pressed)
            {
                int selectionCount = Selector.Instance.SelectedList.Count;
                for (int i = 0; i < selectionCount; i++)
                {
                    GameObject go = Selector.Instance.SelectedList[i];
                    // Only placements and groups move, and they change their transforms directly
                    // without creating a command.
                    if (!go.CompareTag("Placement") && !go.CompareTag("PlacementGroup")) continue;
                    Vector3 pos = go.transform.position + move;
                    go.transform.position = pos;
                }
            }
        }

        void ChangeDragState()
        {
            // Outside editing, a drag switches state only while DeployManager exists and is
            // deploying.
            if (BaseApp.Instance.IsEditing == false)
            {
                if (DeployManager.Instance == null || DeployManager.Instance.IsDeploying == false) return;
            }

            // With one object selected, its class picks the target state. With several selected,
            // MovePlacementState always gets the hit point.
            if (Selector.Instance.IsSingleSelected())
            {
                GameObject lastSelectedObj = Selector.Instance.SelectedList[0];
                BaseObject bo = lastSelectedObj.GetComponent<BaseObject>();
                if (bo.ClsID == ObjectFactory.CLSID_PLACEMENT ||
                    bo.ClsID == ObjectFactory.CLSID_PLACEMENTGROUP ||
                    bo.ClsID == ObjectFactory.CLSID_VIDEOPROBE ||
                    bo.ClsID == ObjectFactory.CLSID_BUILDING)
                {
                    StateManager.Instance.ChangeState("MovePlacementState", pickedPos);
                }
                else if (bo.ClsID == ObjectFactory.CLSID_DOORORWINDOW)
                {
                    StateManager.Instance.ChangeState("EditDoorOrWinState");
                }
                else if (bo.CompareTag("Wall") || bo.CompareTag("WallCorner"))
                {
                    // Walls are moved only through an orthographic camera; in perspective the drag
                    // does nothing.
                    if (!cam.orthographic) return;
                    StateManager.Instance.ChangeState("MoveWallState");
                }
                if (bo.ClsID == ObjectFactory.CLSID_ROUTE || 
                    bo.ClsID == ObjectFactory.CLSID_PIPELINE
                    || bo.ClsID == ObjectFactory.CLSID_LEAKWATERLINE)
                {
                    StateManager.Instance.ChangeState("MoveRouteState");
                }
                if (bo.ClsID == ObjectFactory.CLSID_LOFTPOINT)
                {
                    StateManager.Instance.ChangeState("MoveRoutePointState");
                }
                if (bo.ClsID == ObjectFactory.CLSID_TEXT3D)
                {
                    StateManager.Instance.ChangeState("MoveText3DState");
                }
                if (bo.ClsID == ObjectFactory.CLSID_WAYPOINT)
                {
                    StateManager.Instance.ChangeState("EditWayPointState", 1);
                }
                if (bo.ClsID == ObjectFactory.CLSID_POSPOINT)
                {
                    StateManager.Instance.ChangeState("EditPosPointState", 1);
                }
            }
            else
            {
                StateManager.Instance.ChangeState("MovePlacementState", pickedPos);
            }
        }

        //拾取物体
        void Pick()
        {
            Vector3 mp = Input.mousePosition;
            // With z set to 0, ScreenPointToRay gets only the cursor's screen x and y.
            mp.z = 0f;
            Ray ray = Global.mainCamera.ScreenPointToRay(mp);
            pickedObj = null;
            // Orthographic view: all hits are sorted nearest first. The nearest candidate is
            // taken, but a farther hit that resolves to an already selected object replaces it.
            // For example, with an unselected candidate at 2 and a selected one at 5, the one at 5
            // wins.
            if (Global.mainCamera.orthographic)
            {
                RaycastHit[] hits = Physics.RaycastAll(ray, float.PositiveInfinity);
                System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
                foreach (RaycastHit raycastHit in hits)
                {
                    Transform trans = raycastHit.transform;
                    bool isFitted = false;
                    while (trans != null)
                    {
                        // A placement nested under another tagged object climbs to its parent
                        // without being tested itself. Clicking a part of a group therefore
                        // resolves to the outermost tagged placement, and the first ancestor that
                        // is a candidate is the result.
                        if (trans.CompareTag("Placement") || trans.CompareTag("PlacementGroup"))
                        {
                            if (!trans.parent.CompareTag("Untagged"))
                            {
                                trans = trans.parent;
                                continue;
                            }
                        }
                        
                        if (Selector.Instance.IsCandidate(trans.gameObject)) //过滤物体
                        {
                            isFitted = true;
                            break;
                        }
                        trans = trans.parent;
                    }
                    // Hits with no candidate anywhere up their hierarchy are ignored.
                    if (!isFitted) continue;
                    GameObject go = trans.gameObject;
                    bool isValid = pickedObj == null // 为空
                        || Selector.Instance.IsSelected(go); //是选择
                    if (isValid)
                    {
                        pickedObj = go;
                        pickedPos = raycastHit.point;
                    }
                }
            }
            else
            {
                RaycastHit hit;
                
                // Perspective view tests only the nearest collider. If that collider has no
                // candidate ancestor, nothing is picked even when a candidate lies behind it.
                if (Physics.Raycast(ray, out hit, float.PositiveInfinity))
                {
                    Transform trans = hit.transform;
                    bool isFitted = false;
                    while (trans != null)
                    {
                        if (trans.CompareTag("Placement") || trans.CompareTag("PlacementGroup"))
                        {
                            if (!trans.parent.CompareTag("Untagged"))
                            {
                                trans = trans.parent;
                                continue;
                            }
                        }
                        if (Selector.Instance.IsCandidate(trans.gameObject)) //过滤物体
                        {
                            isFitted = true;
                            break;
                        }
                        trans = trans.parent;
                    }
                    if (isFitted)
                    {
                        pickedObj = trans.gameObject;
                        pickedPos = hit.point;
                    }
                }
            }
        }

        void OnRightClick(int btn, Vector3 cursorPos, GameObject pickObj)
        {
            // Only button 1 clears the selection; other buttons reported by PickManager are
            // ignored here.
            if (btn == 1)
            {
                Selector.Instance.ClearSelection();
            }
        }
    }
}
