/*
 * Draws a pipeline route as a polyline of clicked points, using one command group per route. The
 * first left click creates a two-point loft whose last point then follows the cursor. Each further
 * click records that point's move and appends a new moving point. A right click either discards a
 * route that has only its first segment, or removes the trailing moving point and commits the
 * rest. Leaving the state destroys an unfinished route and cancels its group.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dranonor
{
    /// <summary>
    /// 管线路径的绘制状态
    /// </summary>
    class DrawPipeLineState : MonoBehaviour
    {
        protected bool mCreateing = false;
        protected Loft mCreatingRoute;
        private bool mCreateOnEnter = false;
        private PickedInfo mPickedInfo;
        private Vector3 mPickedPos;
        private Vector3 mPickedOrgPos;
        /// <summary>
        /// Last clicked position, already raised by 0.1. It is the origin for the Shift constraint
        /// and for the move recorded on each click.
        /// </summary>
        private Vector3 mLastPickPos;

        private LoftSection.SectionType mPipeLineSection;
        void OnEnable()
        {
            Selector.Instance.ClearSelection();
            object param = StateManager.Instance.Param;
            if (param != null)
            {
                // Parsed from text, so the parameter must read True or False; other text throws a
                // FormatException.
                mCreateOnEnter = bool.Parse(param.ToString());
            }
            Selector.Instance.enabled = false;
            StateUtil.InitRegisterEvent();
        }
        void OnDisable()
        {
            StateUtil.ClearRegisterEvent();
            if (mCreatingRoute != null)
            {
                // The unfinished route is destroyed directly, not through a command, and its open
                // group is cancelled.
                ObjectManager.Instance.DestroyObject(mCreatingRoute);
                CommandManager.Instance.CancelCommit();
                mCreatingRoute = null;
            }
            mCreateing = false;
            Selector.Instance.enabled = true;
        }

        void Update()
        {

            StateUtil.UpdatePickPos(FloorPlan.current, out mPickedInfo);
            mPickedPos = mPickedInfo.PickedPos;
            mPickedOrgPos = mPickedInfo.PickedOrgPos;

            mPickedPos = SnapPanel.Instance.SnapPosition(mPickedPos);
            bool isMouseOverGUI = GUIManager.Instance.isMouseOverAny();
            if (!isMouseOverGUI)
            {
                _Update();
            }
            else
            {
                PuttingCursor.Instance.Show(false);
            }

        }
        private void UpdateCursor()
        {
            PuttingCursor.Instance.Show(true, CursorType.PEN, mPickedPos);
        }
        private void ProcessPickedPos()
        {
            // With Shift held during creation, the point is held to a fixed angle from the last
            // clicked point and then snapped again.
            if (Input.GetKey(KeyCode.LeftShift)||Input.GetKey(KeyCode.RightShift))
            {
                if (mCreateing)
                {
                    Vector3 delta = mLastPickPos - mPickedPos;
                    if (delta.magnitude > 0.001f)
                    {
                        mPickedPos = Util.GetFixedAnglePosition(mPickedOrgPos, mLastPickPos);
                        mPickedPos = SnapPanel.Instance.SnapPosition(mPickedPos);
                    } 
                }
            }
        }
        protected void _Update()
        {
            if (!mCreateing && StateUtil.CheckReturnSelectState())
            {
                return;
            }
            ProcessPickedPos();
            // The route is drawn 0.1 above the picked position. The cursor and every stored point
            // use this raised value.
            mPickedPos.y += 0.1f;
            UpdateCursor();

            if (Input.GetMouseButtonDown(0) || mCreateOnEnter)
            {
                mCreateOnEnter = false;
                if (mCreatingRoute == null)
                {
                    CommandManager.Instance.Begin("Create PipeLine");
                    List<Vector3> points= new List<Vector3> ();
                    points.Add(mPickedPos);
                    // The second point is offset 0.01 along z so the first segment has nonzero
                    // length. It becomes the moving last point.
                    points.Add(mPickedPos + new Vector3(0, 0, 0.01f));
                    Loft route = CmdUtil.CreatePipeLineByCmd(Brush.LOFT_SECTIONTYPE, points,Color.blue);
                    // On the Ignore Raycast layer, raycasts skip the route while it is being
                    // drawn. It is set back to Default on commit.
                    route.gameObject.SetLayerRecursively("Ignore Raycast");
                    mCreatingRoute = route;
                }
                else
                {
                    // The live drag is recorded with Push as a move of the last point by its
                    // distance from the previous click, and the new moving point is added with
                    // Execute. Example: clicks at P then Q give the points P, Q, Q, and the final
                    // Q follows the cursor.
                    CommandManager.Instance.Push(new CmdMoveLoftPoint(mCreatingRoute.GetLastPoint(), mPickedPos-mLastPickPos));
                    CommandManager.Instance.Execute(new CmdAddPipePoint(mCreatingRoute.ID, mPickedPos));
                }
                mLastPickPos = mPickedPos;
                mCreateing = true;

            }

            if (Input.GetMouseButtonUp(1) && mCreatingRoute!=null)
            {
                // Two points means there was no click after the first, so the route is destroyed
                // and its group cancelled. Otherwise the moving point is removed and the route is
                // committed.
                if (mCreatingRoute.PipePoints.Count == 2)
                {
                    ///只有第一次为两个点
                    CommandManager.Instance.Execute(new CmdDestroyPipeLine(mCreatingRoute.ID));
                    CommandManager.Instance.CancelCommit();
                    mCreatingRoute = null;
                    mCreateing = false;
                }
                else
                {
                    mCreatingRoute.gameObject.SetLayerRecursively("Default");
                    CommandManager.Instance.Execute(new CmdDelLoftPoint(mCreatingRoute.ID, mCreatingRoute.GetLastPoint()));
                    mCreatingRoute = null;
                    mCreateing = false;
                    CommandManager.Instance.Commit();
                }
            }

            if (mCreateing)
            {
                // The last point is moved to the cursor and the loft rebuilt every frame until the
                // route is committed or discarded.
                mCreatingRoute.MoveLastPointPos(mPickedPos);
                mCreatingRoute.Build();
            }
        }
    }
}
