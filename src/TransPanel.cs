/*
 * Draws a gizmo over the selection when every selected object is tagged "Placement". Dragging its
 * center square moves the selection across the ground, or in 3D mode raises and lowers it.
 * Dragging the handle around a fixed-radius circle rotates the selection about the vertical axis.
 * Update shows or hides the panel from the selection each frame and moves the selection with the
 * arrow keys. DrawGUI recenters the gizmo on the selection unless the center is held, then tracks
 * press, drag and release through handlePressed and centerPressed. On release, the total rotation
 * or movement since the press goes to CommandManager as one command.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    public class TransPanel : GUIPanel
    {

        /// <summary>
        /// Gizmo center in panel coordinates, reset to the selection's projected position on each
        /// GUI pass unless the center is being dragged.
        /// </summary>
        public Vector2 center = new Vector2(0, 0);
        public bool in3D = false;

        private int centerSize = 64;
        private int handleSize = 32;
        /// <summary>
        /// Kept at center plus an offset so the handle follows the center; handle drags swing that
        /// offset around center at distance radius.
        /// </summary>
        private Vector2 handleCenter;
        /// <summary>
        /// Both rects are rebuilt only at the end of DrawGUI, so isPointOver and the next MouseDown
        /// test the rects from the previous GUI event.
        /// </summary>
        private Rect handleRect = new Rect(200, 200, 32, 32);
        private Rect centerRect = new Rect(200, 200, 32, 32);

        private bool handlePressed = false;
        public bool HandlePressed { get { return handlePressed; } }

        private bool centerPressed = false;
        /// <summary>
        /// Handle angle in degrees (0 to 360) at the previous drag event; each drag rotates by the
        /// difference from it.
        /// </summary>
        private float lastRotAngle = 0.0f;
        private float radius = 64;
        private Material mat;
        /// <summary>
        /// Selection center captured when the center is pressed; release subtracts it to get the
        /// movement recorded for undo.
        /// </summary>
        private Vector3 savedCenter = Vector3.zero;
        private bool savedOrbitRot = false;
        /// <summary>
        /// Sum of all rotation steps in the current handle drag, pushed as a single command on
        /// release.
        /// </summary>
        private float deltaAngle = 0.0f;
        public static TransPanel Instance { get; private set; }

        private GUIStyle centerStyle = new GUIStyle();
        private GUIStyle verticalStyle = new GUIStyle();
        private GUIStyle noneStyle = new GUIStyle();
        private GUIStyle handleStyle = new GUIStyle();
        private bool enableRot = true;
        /// <summary>
        /// Becomes true once the center is drawn in 3D mode and gates vertical dragging.
        /// </summary>
        private bool canLeftUp = false;

        public bool EnableRot
        {
            get { return enableRot; }
            set { enableRot = value; }
        }

        private void Awake()
        {
            Instance = this;

            panelWidth = Screen.width;
            panelHeight = Screen.height;

            // GUI y grows downward, so the handle starts radius (64) pixels straight above the
            // center, which is angle 0 in DrawGUI.
            handleCenter = center + new Vector2(0, -radius);
            fadeValue = 0.0f; FadeTime = 0.15f;
        }

        private void Start()
        {
            centerStyle.normal.background = Resources.Load<Texture2D>("GUI/TransPanel/Center");
            verticalStyle.normal.background = Resources.Load<Texture2D>("GUI/TransPanel/CenterV");
            noneStyle.normal.background = Resources.Load<Texture2D>("GUI/TransPanel/CenterNone");
            handleStyle.normal.background = Resources.Load<Texture2D>("GUI/TransPanel/Handle");

        }

        private void Update()
        {
            // Arrow keys act only while the panel is shown and 3D mode is off, at 0.1 units per
            // second; at 60 fps a frame moves 0.1/60 ≈ 0.0017 units. Keys on the same axis
            // overwrite each other, so with Up and Down both held, Down wins.
            if (this.fadeValue > 0f && Switch3DPanel.Instance.Toggle3D == false)
            {
                List<GameObject> list = Selector.Instance.SelectedList;
                Vector3 pos = Vector3.zero;
                float speed = 0.1f;

                if (Input.GetKey(KeyCode.UpArrow))
                {
                    pos.z = speed * Time.deltaTime;
                }
                if (Input.GetKey(KeyCode.DownArrow))
                {
                    pos.z = -speed * Time.deltaTime;
                }
                if (Input.GetKey(KeyCode.LeftArrow))
                {
                    pos.x = -speed * Time.deltaTime;
                }
                if (Input.GetKey(KeyCode.RightArrow))
                {
                    pos.x = speed * Time.deltaTime;
                }

                if (pos != Vector3.zero)
                {

                    foreach (var item in list)
                    {
                        item.transform.position += pos;
                    }
                }
            }

            CheckPanelDisplay();
        }

        /// <summary>
        /// 检查是否打开，屏蔽在非摆设备物体时出现在UI上
        /// </summary>
        private void CheckPanelDisplay()
        {
            // An empty selection hides the panel.
            if (Selector.Instance.SelectedList.Count == 0)
            {
                fadeValue = 0f;
                return;
            }

            bool show = true;
            // A single object without the tag hides the panel for the whole selection.
            for (int i = 0; i < Selector.Instance.SelectedList.Count; i++)
            {
                if (!Selector.Instance.SelectedList[i].CompareTag("Placement"))
                {
                    show = false;
                }
            }

            if (show)
            {
                fadeValue = 1.0f;
            }
            else
            {
                fadeValue = 0.0f;
            }
        }

        private void OnEnable()
        {
            // Putting the handle back on top and zeroing lastRotAngle keeps the two in agreement,
            // since the top position measures as angle 0.
            handleCenter = center + new Vector2(0, -radius);
            lastRotAngle = 0.0f;

        }
        protected override void FadeInStart()
        {
            lastRotAngle = 0.0f;
            deltaAngle = 0.0f;
        }
        /// <summary>
        /// 中心点
        /// </summary>
        private void CenterSelection()
        {
            // The center jumps to the screen projection of the selection's bounds center. The
            // handle moves by the same amount, so a rotated handle keeps its place on the circle.
            Vector3 pos = Selector.Instance.CalculateSelectedBoundsCenter();
            Vector3 pp = Camera.main.WorldToScreenPoint(pos);
            Vector2 handleCenterCenterDelta = handleCenter - center;

            center = ScreenToPanelPoint(pp);

            handleCenter = center + handleCenterCenterDelta;
        }

        public override void CalculateRect()
        {
            // With a 1920x1080 screen, a MainPanel height of 80 and a CatalogPanel width of 300,
            // rcPanel becomes (0, 80, 1620, 1000): the area below the main bar and left of the
            // catalog.
            int panelHeight = MainPanel.Instance.PanelHeight;
            int panelWidth = Screen.width - CatalogPanel.Instance.PanelWidth;
            int panelY = Screen.height - panelHeight;

            rcPanel = new Rect(0, panelHeight, panelWidth, panelY);
        }

        public override bool isPointOver(Vector2 point)
        {
            // A hidden panel never claims the pointer. Otherwise only the handle and center
            // squares do, so clicks elsewhere reach other panels.
            if (fadeValue <= 0.0f)
                return false;

            Vector2 p = GuiToPanelPoint(point);
            return handleRect.Contains(p) || centerRect.Contains(p);
        }

        public override void DrawGUI()
        {
            // Rotation later divides by the selection count, so this early return keeps that count
            // at least one.
            if (Selector.Instance.SelectedList.Count == 0)
                return;

            bool in3D = Switch3DPanel.Instance.Toggle3D;

            // Recentering while the center is dragged would undo the drag, so the drag position is
            // kept until release.
            if (!centerPressed)
            {
                CenterSelection();
            }


            if (Event.current.type == UnityEngine.EventType.MouseDown)
            {
                // The two rects can overlap, so one press may set both flags.
                if (handleRect.Contains(Event.current.mousePosition))
                {
                    handlePressed = true;
                    deltaAngle = 0.0f;
                }
                if (centerRect.Contains(Event.current.mousePosition))
                {
                    centerPressed = true;
                    savedCenter = Selector.Instance.CalculateSelectedCenter();
                }
            }

            if (Event.current.type == UnityEngine.EventType.MouseDrag)
            {
                if (Event.current.button == 0)
                {
                    if (centerPressed)
                    {
                        Vector2 delta = handleCenter - center;
                        // In 3D only vertical mouse motion is used, and only after canLeftUp is
                        // set; horizontal motion is ignored.
                        if (in3D)
                        {
                            if (canLeftUp)
                                center.y += Event.current.delta.y; // left up
                        }
                        else
                        {
                            center.x += Event.current.delta.x;
                            center.y += Event.current.delta.y;
                        }

                        handleCenter = center + delta;

                        if (!in3D)
                            MoveSelectionPos();

                        else
                        {
                            if (canLeftUp)
                                LeftSelectionHeight();
                        }

                    }
                    if (handlePressed)
                    {
                        var pp = Event.current.mousePosition;

                        // The handle is placed on the circle in the mouse's direction.
                        // Vector2.Angle gives 0 to 180 from screen-up, and a positive cross z maps
                        // the other half to 180 to 360. Example: mouse right of center gives dir
                        // (1,0); Angle is 90, cross z is 1, so ang is 270. Mouse left gives 90.
                        Vector2 dir = pp - center;
                        dir.Normalize();
                        Vector2 dir1 = dir * radius;
                        handleCenter.x = center.x + dir1.x;
                        handleCenter.y = center.y + dir1.y;

                        // calc angle
                        Vector2 vert = -Vector2.up;
                        float ang = Vector2.Angle(dir, vert);
                        Vector3 cross = Vector3.Cross(vert, dir);

                        if (cross.z > 0)
                        {
                            ang = 360 - ang;
                        }

                        // The sign is flipped before rotating. Going from lastRotAngle 90 to ang
                        // 100 rotates the selection by -10 degrees about world up.
                        float deltaAng = -(ang - lastRotAngle);
                        RotateSelectionCommonAxis(deltaAng);
                        lastRotAngle = ang;
                        deltaAngle += deltaAng;
                    }
                }
            }

            // mouse up
            if (Event.current.type == UnityEngine.EventType.MouseUp)
            {
                if (handlePressed)
                {
                    handlePressed = false;
                    // A press with no drag adds nothing to the undo history.
                    if (deltaAngle != 0.0f)
                        CommandManager.Instance.Push(new CmdRotatePlacements(Selector.Instance.SelectedList, deltaAngle, true));
                }

                if (centerPressed)
                {
                    centerPressed = false;
                    Vector3 movedDelta = Selector.Instance.CalculateSelectedCenter() - savedCenter;
                    // The displacement is measured from the actual selection center, so any
                    // snapping in MoveSelectionPos is included.
                    if (Vector3.Magnitude(movedDelta) > 0.0f)
                    {
                        CommandManager.Instance.Push(new CmdMoveObjects(Selector.Instance.SelectedList, movedDelta));
                    }
                }
            }

            // handleSize / 2 is integer division (16), giving a 32-pixel square centered on
            // handleCenter.
            handleRect = new Rect(handleCenter.x - handleSize / 2, handleCenter.y - handleSize / 2, handleSize, handleSize);
            centerRect = new Rect(center.x - centerSize / 2, center.y - centerSize / 2, centerSize, centerSize);


            if (!in3D)
            {
                // The RepeatButton results are not read; the buttons only draw the textures, and
                // all input is handled above from raw events.
                GUI.RepeatButton(centerRect, string.Empty, centerStyle);
            }
            else
            {
                GUI.RepeatButton(centerRect, string.Empty, verticalStyle);
                canLeftUp = true;
            }
            
            GUI.RepeatButton(handleRect, string.Empty, handleStyle);
        }

        /// <summary>
        /// Panel coordinates become screen coordinates by adding the panel offset and flipping y,
        /// because Screen y grows upward. The world point keeps the selection's height, passes
        /// through SnapPanel, and each object keeps its offset from the center. Example: center
        /// (2,0,0), posNew (5,0,5), item at (3,0,1) gives (6,0,6).
        /// </summary>
        private void MoveSelectionPos()
        {
            Vector3 selectionCenter = Selector.Instance.CalculateSelectedCenter();

            Vector3 cp = center;
            cp.x += rcPanel.x;
            cp.y += rcPanel.y;
            cp.y = Screen.height - cp.y;

            Vector3 posNew = Camera.main.ScreenToWorldPoint(cp);
            posNew.y = selectionCenter.y;

            posNew = SnapPanel.Instance.SnapPosition(posNew);

            foreach (var item in Selector.Instance.SelectedList)
            {
                Vector3 p = item.transform.position - selectionCenter;
                item.transform.position = posNew + p;
            }
        }

        /// <summary>
        /// A vertical plane faces the camera's horizontal back direction and passes through the
        /// selection center. The ray through the gizmo center hits it, and the hit height, clamped
        /// to 0 to 5, becomes the y of every selected object, so all end at one height. No hit at
        /// positive distance leaves positions unchanged.
        /// </summary>
        private void LeftSelectionHeight()
        {
            Vector3 forward = Camera.main.transform.TransformDirection(Vector3.back);
            Vector3 n = forward;
            n.y = 0;
            n.Normalize();

            Vector3 p = Selector.Instance.CalculateSelectedCenter();
            Plane plane = new Plane(n, p);
            Vector3 cp = center;
            cp.x += rcPanel.x;
            cp.y += rcPanel.y;
            cp.y = Screen.height - cp.y;
            Ray ray = Camera.main.ScreenPointToRay(cp);
            float distance = 0.0f;
            plane.Raycast(ray, out distance);

            if (distance > 0)
            {
                Vector3 hit = ray.GetPoint(distance);
                hit.y = Mathf.Clamp(hit.y, 0, 5);
                
                foreach (var item in Selector.Instance.SelectedList)
                {
                    Vector3 tempPos = item.transform.position;
                    tempPos.y = hit.y;
                    item.transform.position = tempPos;
                }
            }
        }

        /// <summary>
        /// The pivot is the average of object positions, not the bounds center used for drawing.
        /// Each object is shifted so the pivot sits at the origin, rotated about the world origin,
        /// then shifted back. Both position and orientation change.
        /// </summary>
        private void RotateSelectionCommonAxis(float ang)
        {
            Vector3 n = Vector3.zero;

            // 求相对于的公共轴中心
            foreach (var item in Selector.Instance.SelectedList)
            {
                n += item.transform.position;
            }
            n /= Selector.Instance.SelectedList.Count;

            foreach (var item in Selector.Instance.SelectedList)
            {
                Vector3 tp = item.transform.position - n;
                item.transform.position = tp;
                item.transform.RotateAround(Vector3.zero, Vector3.up, ang);
                item.transform.position = item.transform.position + n;
            }

        }

        /// <summary>
        /// Moves each object by dir × 0.01 vertically, skipping any object whose new y would not
        /// stay above 0.
        /// </summary>
        private void LeftSelectionUp(int dir)
        {
            Vector3 n = new Vector3(0, dir * 0.01f, 0);

            foreach (var item in Selector.Instance.SelectedList)
            {
                if (item.transform.position.y + n.y > 0)
                    item.transform.position += n;
            }
        }

        void OnPostRender()
        {
            // Without an assigned material this logs an error and draws nothing.
            if (!mat)
            {
                Debug.LogError("Please Assign a material on the inspector");
                return;
            }

            Vector3 c1 = Vector3.zero;
            Vector3 c2 = new Vector3(200f, 200f, 200f);

            GL.PushMatrix();
            mat.SetPass(0);
            // After GL.LoadOrtho the coordinates run from 0 to 1, so dividing by the screen size
            // turns the 200-pixel end point into a fraction of the screen. The red line runs from
            // the bottom-left corner.
            GL.LoadOrtho();

            GL.Begin(GL.LINES);
            GL.Color(Color.red);
            GL.Vertex(c1);
            GL.Vertex(new Vector3(c2.x / Screen.width, c2.y / Screen.height, 0f));
            GL.End();
            GL.PopMatrix();


        }
    }
}
