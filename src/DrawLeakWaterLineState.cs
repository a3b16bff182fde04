/*
 * Draws a leak-water line as a polyline Loft by clicking points on the floor. The first click
 * begins a command transaction and creates a two-point line whose last point then follows the
 * mouse. Each later click fixes that moving point and appends a new one. A right release either
 * destroys a line with no second fixed point and cancels the transaction, or drops the trailing
 * moving point and commits. Update refreshes the snapped pick each frame and runs _Update only
 * while the mouse is off the GUI.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    class DrawLeakWaterLineState : MonoBehaviour
    {
        /// <summary>
        /// True while a line is being drawn; it skips the return-to-select check and makes the last
        /// point follow the cursor.
        /// </summary>
        protected bool mCreateing;
        protected Loft mCreatingRoute;

        private bool mCreateOnEnter;

        private PickedInfo mPickedInfo;
        private Vector3 mPickedPos;
        private Vector3 mPickedOrgPos;
        /// <summary>
        /// Position of the last click, used as the anchor for Shift angle locking and for the
        /// point-move offset.
        /// </summary>
        private Vector3 mLastPickPos;

        void OnEnable()
        {
            Selector.Instance.ClearSelection();

            object param = StateManager.Instance.Param;
            if (param != null)
            {
                // Param is parsed through its string form, so text other than true or false makes
                // bool.Parse throw.
                this.mCreateOnEnter = bool.Parse(param.ToString());
            }
            Selector.Instance.enabled = false;


            StateUtil.InitRegisterEvent();
        }

        void OnDisable()
        {
            StateUtil.ClearRegisterEvent();
            // An unfinished line is destroyed directly and its transaction discarded.
            if (this.mCreatingRoute != null)
            {
                ObjectManager.Instance.DestroyObject(mCreatingRoute);
                CommandManager.Instance.CancelCommit();
                this.mCreatingRoute = null;
                this.mCreateing = false;
            }
            Selector.Instance.enabled = true;
        }

        // Update is called once per frame
        void Update()
        {
            StateUtil.UpdatePickPos(FloorPlan.current, out this.mPickedInfo);
            this.mPickedPos = this.mPickedInfo.PickedPos;
            this.mPickedOrgPos = this.mPickedInfo.PickedOrgPos;

            this.mPickedPos = SnapPanel.Instance.SnapPosition(this.mPickedPos);

            bool _isMouseOverAny = GUIManager.Instance.isMouseOverAny();
            if (_isMouseOverAny == false)
            {
                this._Update();
            }
            else
            {
                PuttingCursor.Instance.Show(false);
            }
        }

        private void UpdateCursor()
        {
            PuttingCursor.Instance.Show(true, CursorType.PEN, this.mPickedPos);
        }

        void ProcessPickedPos()
        {
            // Shift locks the direction from the last click. The locked point is computed from the
            // raw pick and snapped again, and locking is skipped within 0.001 of the last click.
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))//约束角度
            {
                if (this.mCreateing)
                {
                    if ((this.mLastPickPos - this.mPickedPos).magnitude > 0.001f)
                    {
                        this.mPickedPos = Util.GetFixedAnglePosition(this.mPickedOrgPos, this.mLastPickPos);
                        this.mPickedPos = SnapPanel.Instance.SnapPosition(this.mPickedPos);
                    }
                }
            }
        }


        protected void _Update()
        {
            if (this.mCreateing == false)
            {
                if (StateUtil.CheckReturnSelectState()) return;
            }

            ProcessPickedPos();

            // Lifts the cursor and line by 0.1, so a pick at y = 0 draws at y = 0.1.
            this.mPickedPos.y += 0.1f;

            this.UpdateCursor();

            if (Input.GetMouseButtonDown(0) || this.mCreateOnEnter)
            {
                this.mCreateOnEnter = false;

                if (this.mCreatingRoute == null)
                {
                    CommandManager.Instance.Begin("Create Route");
                    List<Vector3> pipes = new List<Vector3>();
                    pipes.Add(mPickedPos);

                    // The second point starts 0.01 along z from the first, giving the new line
                    // nonzero length; it becomes the moving point.
                    pipes.Add(mPickedPos + new Vector3(0, 0, 0.01f));
                    Loft loft = CmdUtil.CreateLeakWaterLineByCmd(pipes, Color.white, DefaultResources.LeakWaterLineTex);

                    // Kept on the Ignore Raycast layer while being drawn, and set back to Default
                    // when finished.
                    GameObjectUtil.SetLayerRecursively(loft.gameObject, "Ignore Raycast");

                    this.mCreatingRoute = loft;

                }
                else
                {
                    // Pushes the moving point's offset since the last click as a command, then
                    // appends a new point at the pick, which becomes the moving point.
                    CommandManager.Instance.Push(new CmdMoveLoftPoint(this.mCreatingRoute.GetLastPoint(), this.mPickedPos - this.mLastPickPos));
                    CommandManager.Instance.Execute(new CmdAddPipePoint(this.mCreatingRoute.ID, this.mPickedPos));
                }
                this.mLastPickPos = this.mPickedPos;
                this.mCreateing = true;
            }
            if (Input.GetMouseButtonUp(1) && this.mCreatingRoute != null)
            {
                // Two points means only the first click and the moving point exist, so nothing is
                // kept. Otherwise the trailing moving point is deleted, the line returns to the
                // Default layer and the transaction commits.
                if (this.mCreatingRoute.PipePoints.Count == 2)
                {
                    CommandManager.Instance.Execute(new CmdDestroyLeakWaterLine(this.mCreatingRoute.ID));
                    CommandManager.Instance.CancelCommit();
                    this.mCreatingRoute = null;
                    this.mCreateing = false;
                }
                else
                {
                    GameObjectUtil.SetLayerRecursively(this.mCreatingRoute.gameObject, "Default");
                    CommandManager.Instance.Execute(new CmdDelLoftPoint(this.mCreatingRoute.ID, this.mCreatingRoute.GetLastPoint()));
                    this.mCreatingRoute = null;
                    this.mCreateing = false;
                    CommandManager.Instance.Commit();
                }

            }

            if (this.mCreateing)
            {
                // Every frame the last point tracks the pick and the loft is rebuilt.
                this.mCreatingRoute.MoveLastPointPos(this.mPickedPos);
                this.mCreatingRoute.Build();
            }

        }
    }
}
