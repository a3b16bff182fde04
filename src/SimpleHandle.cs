/*
 * Draws a screen-space handle over the selected objects and turns mouse drags on it into
 * world-space edits. In 3D mode the handle drags vertically, otherwise it drags across the ground,
 * and a second handle rotates about the vertical axis. Each DrawGUI pass hides the handle when it
 * should not show and projects centerPos to the screen to place the icons. Pressing a handle
 * starts a drag; while the mouse is held, small deltas go to ProcessUp, ProcessMove or
 * ProecessRot, and on release PorecessEnd pushes one undo command for the whole drag. The doing*
 * flags mark the active drag, and the show* flags hide the other handles until it ends.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dranonor
{
    /// <summary>
    /// 场景物体编辑操作句柄,包括移动,旋转,缩放等常用操作
    /// </summary>
    public class SimpleHandle : GUIPanel
    {
        public static SimpleHandle Instance { get; private set; }

        private void Awake()
        {
            // Every handle rect uses the width and height of the Center texture, whatever the size
            // of the up, rot and move textures. Hide at the end leaves the panel disabled until
            // Show is called.
            Instance = this;
            Texture2D tex = Resources.Load<Texture2D>("GUI/SimpleHandle/Center");
            centerStyle.normal.background = tex;
            upStyle.normal.background = Resources.Load<Texture2D>("GUI/SimpleHandle/up");
            rotStyle.normal.background = Resources.Load<Texture2D>("GUI/SimpleHandle/rot");
            moveStyle.normal.background = Resources.Load<Texture2D>("GUI/SimpleHandle/move");

            iconW = tex.width;
            iconH = tex.height;
            infoStyle = new GUIStyle();

            Hide();
        }

        public void Hide()
        {
            // With target null, ProcessUp, ProcessMove, ProecessRot and PorecessEnd all act on the
            // whole Selector selection.
            target = null;
            enabled = false;
        }

        /// <summary>
        /// 显示句柄
        /// </summary>
        /// <param name="show">是否显示</param>
        /// <param name="obj">显示的object</param>
        /// <param name="pos">句柄显示位置</param>
        public void Show(bool show, GameObject obj, Vector3 pos)
        {
            // target is cleared on every call and set only when showing a non-null object. An
            // object without a BaseObject component also leaves target null, so edits go to the
            // selection. centerPos is stored even when hiding.
            target = null;
            enabled = show;

            if (show && obj != null)
            {
                target = obj.GetComponent<BaseObject>();   
            }
            centerPos = pos;           
        }

        public void SetCenterPos(Vector3 pos)
        {
            centerPos = pos;
        }

        /// <summary>
        /// Cancels any drag by clearing the doing* flags without pushing an undo command, and makes
        /// all three handles drawable again.
        /// </summary>
        public void Reset()
        {
            showUp = true;
            showRot = true;
            showMove = true;
            doingUp = false;
            doingMove = false;
            doingRot = false;
        }

        /// <summary>
        /// Claims the point only while the handle is visible and the left button is held over the
        /// rotate or move/up icon, so other clicks pass to whatever lies beneath.
        /// </summary>
        public override bool isPointOver(Vector2 point)
        {
            if (fadeValue <= 0 || !enabled || !visible)
            {
                return false;
            }

            if (!Input.GetMouseButton(0))
            {
                return false;
            }

            bool Toggle3D = Switch3DPanel.Instance.Toggle3D;

            Vector2 realP = GuiToPanelPoint(point);           
            bool ret = rotRect.Contains(realP);
            ret = ret || moveRect.Contains(realP);
            return ret;
        }

        public override void CalculateRect()
        {
            // The panel covers the screen below MainPanel and left of CatalogPanel, and a missing
            // panel counts as zero. Example: a 1920x1080 screen with MainPanel 50 high and
            // CatalogPanel 300 wide gives Rect(0, 50, 1620, 1030).
            int sh = MainPanel.Instance == null ? 0 : MainPanel.Instance.PanelHeight;

            int w = Screen.width - (CatalogPanel.Instance == null ? 0 : CatalogPanel.Instance.PanelWidth);
            int h = Screen.height - sh;
            rcPanel = new Rect(0, sh, w, h);
        }

        public override void DrawGUI()
        {                        
            // The handle hides when nothing is selected, a selection rectangle is being dragged,
            // the camera is being orbited, or the state machine is not in SelectState. visible =
            // false also makes isPointOver return false.
            if ((Selector.Instance.SelectedList.Count == 0) || Selector.Instance.drawRectangle || OrbitCamera.Instance.isControlling ||
                !StateManager.Instance.CompareCurState("SelectState"))
            {
                visible = false;
                return;
            }

            visible = true;

            Vector3 pWorld = Camera.main.WorldToScreenPoint(centerPos);
            // A negative z means the point is behind the camera. Pushing x far to the right places
            // the icons off screen instead of mirrored in front.
            if (pWorld.z < 0)
            {
                pWorld.x = 100000;
            }
            
            // targetPos is the screen position the icons follow, and it is only replaced when x or
            // y actually changes.
            if (!Mathf.Approximately(pWorld.x, targetPos.x) || !Mathf.Approximately(pWorld.y, targetPos.y))
            {
                targetPos = pWorld;
            }

            float stepAngle = 0;
            if (doingUp)
            {
                // Input.mousePosition has its origin at the bottom left and GUI at the top left,
                // so y is flipped before converting to panel space. The up drag only moves the
                // icon vertically.
                Vector2 newMousePos = GuiToPanelPoint(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
                moveRect.y += newMousePos.y - startMouse.y;

                startMouse = newMousePos;
            }
            else if (doingMove)
            {
                Vector2 newMousePos = GuiToPanelPoint(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
                moveRect.x += newMousePos.x - startMouse.x;
                moveRect.y += newMousePos.y - startMouse.y;
                startMouse = newMousePos;
            }
            else if (doingRot)
            {
                Vector2 curMousePos = GuiToPanelPoint(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));

                // Computes the signed angle between the previous and current mouse vectors from
                // rotCenter and adds it to deltaAngle. Example: prev (10, 0) and current (0, 10)
                // give Angle 90 and cross z = 10*10 - 0*0 = 100 > 0, so stepAngle is +90.
                Vector2 prevVec = (prevMouse - rotCenter);
                Vector2 currVec = (curMousePos - rotCenter);
                if (prevVec != currVec)
                {
                    stepAngle = Vector2.Angle(prevVec, currVec);
                    Vector3 z = Vector3.Cross(new Vector3(prevVec.x, prevVec.y, 0), new Vector3(currVec.x, currVec.y, 0));
                    if (z.z < 0)
                    {
                        stepAngle = -stepAngle;
                    }
                }
                prevMouse = curMousePos;
                deltaAngle += stepAngle;


                // Moves the rotate icon around the circle of radius rotRadius. The +90 offset
                // makes zero degrees point straight down in GUI space (cos 90 = 0, sin 90 = 1),
                // which matches the rest position rotRadius below the centre set in the idle
                // branch.
                float angle = Vector2.Angle((startMouse - rotCenter), (curMousePos - rotCenter));
                if (curMousePos.x > startMouse.x)
                {
                    angle = -angle;
                }
                angle += 90;
                angle *= Mathf.Deg2Rad;
                Vector2 np = rotCenter + new Vector2(rotRadius * Mathf.Cos(angle), rotRadius * Mathf.Sin(angle));
                rotRect = new Rect(np.x - iconW / 2f, np.y - iconH / 2f, iconW, iconH);
            }
            else
            {
                // 计算出依附目标的位置
                Vector2 localPos = new Vector2(targetPos.x, Screen.height - targetPos.y - PanelRect.y);
                moveRect = new Rect(localPos.x - iconW / 2f, localPos.y - iconH / 2f - 60, iconW, iconH);
                rotRect = new Rect(localPos.x - iconW / 2f, localPos.y + rotRadius - iconH / 2f, iconW, iconH);
            }

            bool Toggle3D = Switch3DPanel.Instance.Toggle3D;
            // 上下
            if (Toggle3D)
            {
                if (showUp)
                {
                    // RepeatButton reports true on every pass while held, so the !doingUp check
                    // runs the drag setup only once.
                    if (GUI.RepeatButton(moveRect, string.Empty, upStyle))
                    {
                        if (!doingUp)
                        {
                            if (Input.GetMouseButton(0))
                            {
                                doingUp = true;

                                showUp = true;
                                showRot = false;
                                showMove = false;

                                startMouse = GuiToPanelPoint(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
                                startPos = targetPos;
                                MiniMenu.Instance.Show(false);
                                // 准备数据
                                heightValue = 0.0f;

                                // Builds a vertical plane through the pivot that contains the
                                // world up axis and the camera's sideways axis, so it faces the
                                // camera. Mouse picks on it change mainly in y, and pickStart is
                                // the first hit.
                                Vector3 pivot = centerPos;
                                Vector3 normal = pivot + Vector3.up;
                                Vector3 third = Vector3.Cross(Vector3.up, Camera.main.transform.forward);

                                pickPlane = new Plane(pivot, normal, third + pivot);
                                pickStart = Mouse.PickupPoint(pickPlane, startPos);
                            }
                        }
                    }
                    if (doingUp)
                    {
                        // Shows the current world height of the target, or of the first selected
                        // object when there is no target.
                        string strInfo = string.Format("{0}：{1,6:F1}", Language.get("离地高度"),target != null?target.transform.position.y: Selector.Instance.SelectedList[0].transform.position.y); 
                        GUI.Label(new Rect(moveRect.x - 30, moveRect.y + moveRect.height, 200, moveRect.height), strInfo, infoStyle);
                    }
                }
            }
            else if (showMove)
            {
                // 水平
                if (GUI.RepeatButton(moveRect, string.Empty, moveStyle))
                {
                    if (!doingMove)
                    {
                        if (Input.GetMouseButton(0))
                        {
                            doingMove = true;

                            showMove = true;
                            showUp = false;
                            showRot = false;

                            startMouse = GuiToPanelPoint(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
                            startPos = targetPos;
                            MiniMenu.Instance.Show(false);

                            // Ground moves pick on the horizontal plane y = 0, so only the world x
                            // and z of the hit point change between picks.
                            moveOffset = Vector3.zero;
                            pickPlane = new Plane(Vector3.up, Vector3.zero);
                            pickStart = Mouse.PickupPoint(pickPlane, startPos);
                        }
                    }
                }
                if (doingMove)
                {
                    string strInfo = string.Format("{0}：({1,6:F1}, {2,6:F1})",Language.get("移动"), moveOffset.x, moveOffset.z);
                    GUI.Label(new Rect(moveRect.x - 30, moveRect.y + moveRect.height, 200, moveRect.height), strInfo, infoStyle);
                }
            }

            // 旋转
            if (showRot)
            {
                // During a rotation the centre icon and the total angle are shown. The label uses
                // |rotAngle| mod 360, so -390 displays as 30.
                if (doingRot)
                {
                    string strInfo = string.Format("{0}：{1,3:F0}",Language.get("旋转角度"), Mathf.Abs(rotAngle) % 360);
                    GUI.Box(centerRect, string.Empty, centerStyle);
                    GUI.Label(new Rect(centerRect.x - 20, centerRect.y + centerRect.height, 200, centerRect.height), strInfo, infoStyle);
                }
                else
                {
                    if (heighLight)
                    {
                        GUI.Box(centerRect, string.Empty, centerStyle);
                    }
                }

                bool on = false;
                if (doingRot)
                {
                    // The "rot" tooltip lets the code below detect hovering over the rotate icon
                    // through GUI.tooltip.
                    on = GUI.RepeatButton(rotRect, new GUIContent(string.Empty, "rot"), rotStyle);
                }
                else
                {
                    on = GUI.RepeatButton(rotRect, new GUIContent(string.Empty, "rot"), rotStyle);
                }

                if (on)
                {
                    if (!doingRot)
                    {
                        if (Input.GetMouseButton(0))
                        {
                            doingRot = true;

                            showRot = true;
                            showUp = false;
                            showMove = false;

                            startMouse = GuiToPanelPoint(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));

                            prevMouse = startMouse;
                            // The rotation pivots on the selection centre taken at drag start and
                            // turns about world up. deltaAngle and rotAngle restart at zero for
                            // this drag.
                            startPos = Selector.Instance.CalculateSelectedCenter();
                            rotCenter = new Vector2(targetPos.x, Screen.height - targetPos.y - PanelRect.y); 
                            centerRect = new Rect(rotCenter.x - iconW / 2f, rotCenter.y - iconH / 2f, iconW, iconH);

                            MiniMenu.Instance.Show(false);

                            deltaAngle = 0;
                            rotAngle = 0;

                            rotAnchor = startPos;
                            rotAxis = Vector3.up;

                        }
                    }
                }             

                // While the mouse is over the rotate icon, the centre icon is highlighted and its
                // rect is recomputed from the current targetPos.
                if (GUI.tooltip.Equals("rot"))
                {
                    heighLight = true;
                    rotCenter = new Vector2(targetPos.x, Screen.height - targetPos.y - PanelRect.y);
                    centerRect = new Rect(rotCenter.x - iconW / 2f, rotCenter.y - iconH / 2f, iconW, iconH);
                }
                else
                {
                    heighLight = false;
                }
            }

            // PorecessEnd must run before the doing* flags are cleared, because it reads them to
            // decide which command to push. Afterwards the mini menu is repositioned and shown,
            // and video probes rebuild their frustums.
            if (Input.GetMouseButtonUp(0))
            {
                PorecessEnd();                
                doingUp = false;
                doingRot = false;
                doingMove = false;

                showUp = true;
                showRot = true;
                showMove = true;

                MiniMenu.Instance.UpdateWorldPos();

                MiniMenu.Instance.Show(true);
                ProcessVideoProbe(Selector.Instance.SelectedList);
            }
            if (doingUp)
            {
                // Each pass applies only the y change since the previous pick and then moves
                // pickStart forward. heightValue keeps the running total for the undo command.
                Vector3 newPick = Mouse.PickupPoint(pickPlane, startPos);
                float deltaH = (newPick.y - pickStart.y);
                pickStart = newPick;

                ProcessUp(deltaH);
                heightValue += deltaH;
            }
            if (doingMove)
            {
                // Applies the world offset since the previous pick on the ground plane, and
                // moveOffset keeps the total for the undo command.
                Vector3 newPick = Mouse.PickupPoint(pickPlane, startPos);
                Vector3 hitPoints = newPick - pickStart;

                pickStart = newPick;
                ProcessMove(hitPoints); 
                moveOffset += hitPoints;
            }
            if (doingRot)
            {
                float deltaVar = 0;
                // With Shift held, rotation is released in 30 degree steps and the rest stays in
                // deltaAngle. Example: deltaAngle 75 gives deltaVar 60 and keeps 15, while exactly
                // 30 is kept because the tests are strict. Without Shift, the whole pending angle
                // is applied at once.
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    while (deltaAngle > 30)
                    {
                        deltaVar += 30;
                        deltaAngle -= 30;
                    }
                    while (deltaAngle < -30)
                    {
                        deltaVar -= 30;
                        deltaAngle += 30;
                    }

                }
                else
                {
                    deltaVar = deltaAngle;
                    deltaAngle = 0;
                }

                ProecessRot(rotAnchor, rotAxis, deltaVar);
                rotAngle += deltaVar;                
            }
        }

        void ProcessUp(float deltaH)
        {                         
            // Placement, PlacementGroup and Loft-tagged targets, or no target, raise every
            // selected object. A loft point target raises only that point and rebuilds its parent
            // loft. The two checks are separate ifs.
            if (target == null || target.TagString == "Placement" || target.TagString == "PlacementGroup" || target.CompareTag("Loft"))
            {
                for (int i = 0; i < Selector.Instance.SelectedList.Count; ++i )
                {
                    GameObject obj = Selector.Instance.SelectedList[i];
                    obj.transform.Translate(0.0f, deltaH, 0.0f, Space.World);                    
                }
            }
            if (target != null && target.ClsID == ObjectFactory.CLSID_LOFTPOINT)
            {
                LoftPoint pt = target as LoftPoint;
                Vector3 p = pt.GetPosition();
                pt.SetPosition(p + new Vector3(0, deltaH, 0));
                Loft loft = pt.ParentObject as Loft;
                loft.Build();
            }
        }

        void ProcessMove(Vector3 deltaOffset)
        {
            // Same choice as ProcessUp, but as an else-if: a non-null target that is neither
            // group-tagged nor a loft point is not moved.
            if (target == null || target.TagString == "Placement" || target.TagString == "PlacementGroup" || target.CompareTag("Loft"))
            {
                for (int i = 0; i < Selector.Instance.SelectedList.Count; ++i)
                {
                    GameObject obj = Selector.Instance.SelectedList[i];
                    obj.transform.Translate(deltaOffset, Space.World);
                }
            }
            else if (target.ClsID == ObjectFactory.CLSID_LOFTPOINT)
            {                
                LoftPoint pt = target as LoftPoint;
                Vector3 p = pt.GetPosition();
                pt.SetPosition(p + deltaOffset);
                Loft loft = pt.ParentObject as Loft;
                loft.Build();
            }
        }

        void ProecessRot(Vector3 anchor, Vector3 axis, float angle)
        {
            // Only the selection branch rotates, and Loft-tagged targets and loft points are left
            // unrotated. Each object turns about the shared anchor, so the group keeps its
            // arrangement.
            if (target == null || target.TagString == "Placement" || target.TagString == "PlacementGroup")
            {
                for (int i = 0; i < Selector.Instance.SelectedList.Count; ++i)
                {
                    GameObject obj = Selector.Instance.SelectedList[i];
                    obj.transform.RotateAround(anchor, axis, angle);
                }
            }
        }

        /// <summary>
        /// 处理结束
        /// </summary>
        void PorecessEnd()
        {            
            // The objects have already been moved pass by pass, so these commands record the
            // totals for the whole drag. Rotation of a Loft-tagged target is not recorded. During
            // deployment, the BaseObject of each selected object is sent in a DeployObjects event.
            if (target == null || target.TagString == "Placement" || target.TagString == "PlacementGroup" || target.CompareTag("Loft"))
            {
                if (doingUp)
                {
                    CommandManager.Instance.Push(new CmdMovePositon(Selector.Instance.SelectedList, new Vector3(0, heightValue, 0)));
                }
                if (doingRot && (target == null || !target.CompareTag("Loft")))
                {
                    CommandManager.Instance.Push(new CmdRotation(Selector.Instance.SelectedList, rotAnchor, rotAxis, rotAngle));
                }
                if (doingMove)
                {
                    CommandManager.Instance.Push(new CmdMovePositon(Selector.Instance.SelectedList, moveOffset));
                }


                if (doingUp || doingRot || doingMove)
                {
                    if (DeployManager.Instance && DeployManager.Instance.IsDeploying)
                    {
                        List<BaseObject> list = new List<BaseObject>();
                        for (int i = 0; i < Selector.Instance.SelectedList.Count; ++i)
                        {
                            BaseObject bo = Selector.Instance.SelectedList[i].GetComponent<BaseObject>();
                            list.Add(bo);
                        }
                        EventManager.Instance.FireEvent(null, EventType.DeployObjects, new EventParamsDeployObjects(list));
                    }
                }
            }
            else if (target.ClsID == ObjectFactory.CLSID_LOFTPOINT)
            {
                // A loft point records only vertical and horizontal drags, with the totals from
                // heightValue and moveOffset.
                LoftPoint pt = target as LoftPoint;
                if (doingUp)
                {
                    CommandManager.Instance.Push(new CmdMoveLoftPoint(pt, new Vector3(0, heightValue, 0)));
                }
                if (doingMove)
                {
                    CommandManager.Instance.Push(new CmdMoveLoftPoint(pt, moveOffset));
                }

            }
        }

        /// <summary>
        /// Every selected object whose ClsID marks a video probe rebuilds its view frustum to match
        /// its new transform.
        /// </summary>
        void ProcessVideoProbe(List<GameObject> objs)
        {
            if (objs.Count == 0)
            {
                return;
            }

            for (int i = 0; i < objs.Count; ++i)
            {
                BaseObject obj = objs[i].GetComponent<BaseObject>();

                if (obj.ClsID == ObjectFactory.CLSID_VIDEOPROBE)
                {
                    VideoProbe probe = obj as VideoProbe;
                    probe.CreateViewFrustum();
                }
            }
        }

        /// <summary>
        /// At most one of these is set at a time. Each is set when its handle is pressed and all
        /// are cleared on mouse release.
        /// </summary>
        bool doingUp = false;
        bool doingRot = false;
        bool doingMove = false;
        Vector3 startPos;
        /// <summary>
        /// Panel-space mouse position. For up and move it is advanced every pass; for rotation it
        /// stays at the press point and serves as the angle reference.
        /// </summary>
        Vector2 startMouse;
        Vector2 prevMouse;
        Vector2 rotCenter;
        Rect moveRect;
        Rect rotRect;
        Rect centerRect;
        bool heighLight = false;
        int iconW;
        int iconH;

        /// <summary>
        /// heightValue and rotAngle are totals for the current drag, and deltaAngle is rotation not
        /// yet applied, which Shift snapping keeps.
        /// </summary>
        float heightValue = 0;
        float rotAngle = 0;
        float deltaAngle = 0;
        /// <summary>
        /// targetPos is the screen projection of centerPos, the world point the handle is attached
        /// to.
        /// </summary>
        Vector3 targetPos;
        Vector3 centerPos;

        Plane pickPlane;
        Vector3 pickStart;
        GUIStyle infoStyle;
        GUIStyle centerStyle = new GUIStyle();
        GUIStyle upStyle = new GUIStyle();
        GUIStyle rotStyle = new GUIStyle();
        GUIStyle moveStyle = new GUIStyle();
        BaseObject target;
        bool visible = false;

        /// <summary>
        /// While a drag is active, the other two handles are hidden by clearing their show flags.
        /// </summary>
        bool showUp = true;
        bool showRot = true;
        bool showMove = true;

        float rotRadius = 60.0f;

        Vector3 moveOffset = Vector3.zero;

        Vector3 rotAnchor = Vector3.up;
        Vector3 rotAxis  = Vector3.up;
    }
}
