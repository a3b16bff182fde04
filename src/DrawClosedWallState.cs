/*
 * Draws a chain of walls by clicking corners and closes the chain into a loop that generates
 * rooms. Each left click fixes the current wall and starts a new one from its end. All of these
 * commands share one transaction, begun with the first wall of the chain. An unpickable closing
 * wall from the first start corner to the last end corner is rebuilt after each click, so the loop
 * is always shown closed. Update gathers the snapped pick position and any wall or corner to snap
 * onto. _Update then applies snapping, Shift angle locking and alignment, makes the open end
 * follow the mouse, and marks overlaps in red. A right release either commits the loop with its
 * rooms or cancels everything when too few walls remain.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    public class DrawClosedWallState : MonoBehaviour
    {
        /// <summary>
        /// True from the first placing click until the chain is finished or cancelled. While true,
        /// the open wall's end follows the mouse and the return-to-select check is skipped.
        /// </summary>
        protected bool mCreateing;
        /// <summary>
        /// Set by an Alt+click; stops the end corner from following the mouse until the next click
        /// without Alt.
        /// </summary>
        protected bool mAdjusting;
        /// <summary>
        /// Wall whose end corner tracks the cursor; it is also the last entry of mClosedWalls.
        /// </summary>
        protected Wall mCreatingWall;
        /// <summary>
        /// Wall joining the first wall's start corner to the last wall's end corner; it is
        /// destroyed and recreated whenever the chain grows.
        /// </summary>
        protected Wall mClosedLastWall;
        /// <summary>
        /// Walls of the current chain in drawing order. Index 0 gives the loop's start corner and
        /// the last entry its end; CancelCreatingWall destroys everything listed here.
        /// </summary>
        protected List<Wall> mClosedWalls = new List<Wall>();
        protected float mOldRadius;
        protected float mOldAngle;
        protected Vector3 mOldCenter;
        protected Vector3 mOldStartDir;

        /// <summary>
        /// Wall found overlapping the open or closing wall; while set, placing clicks are ignored.
        /// </summary>
        protected Wall mOverlapWall;

        protected bool mIsOverlapWall;

        /// <summary>
        /// Taken from Param on enable. When true, the first _Update acts as if the left button had
        /// been pressed, so drawing starts without a click.
        /// </summary>
        private bool mCreateOnEnter;

        private PickedInfo mPickedInfo;
        private Vector3 mPickedPos;
        private Vector3 mPickedOrgPos;

        /// <summary>
        /// Wall and corner near the snapped pick position, refreshed each frame; a corner takes
        /// priority over a wall.
        /// </summary>
        private Wall mAdsorbWall;

        private WallCorner mAdsorbWallCorner;

        void OnEnable()
        {
            object param = StateManager.Instance.Param;

            Selector.Instance.ClearSelection();
            if (param != null)
            {
                // Param is parsed through its string form, so it must read as true or false; any
                // other text makes bool.Parse throw.
                this.mCreateOnEnter = bool.Parse(param.ToString());
            }
            Selector.Instance.enabled = false;

            PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.StartClickMesg));

        }
        void OnDisable()
        {
            // An unfinished chain is destroyed and its transaction dropped before the selector is
            // restored.
            CancelCreatingWall();
            Selector.Instance.enabled = true;
            PromptPanel.Instance.HidePanel();
        }
        void Update()
        {
            StateUtil.UpdatePickPos(FloorPlan.current, out this.mPickedInfo);
            this.mPickedPos = this.mPickedInfo.PickedPos;
            this.mPickedOrgPos = this.mPickedInfo.PickedOrgPos;

            this.mPickedPos = SnapPanel.Instance.SnapPosition(this.mPickedPos);

            this.mAdsorbWall = StateUtil.GetAdsorbWall(this.mPickedPos);

            this.mAdsorbWallCorner = StateUtil.GetAdsorbWallCorner(this.mPickedPos);

            bool _isMouseOverAny = GUIManager.Instance.isMouseOverAny();
            if (_isMouseOverAny == false)
            {
                this._Update();
            }
            else
            {
                StateUtil.ClearAlign();
                PuttingCursor.Instance.Show(false);
                StateUtil.ResetAdsorbWall();
                StateUtil.ResetAdsorbWallCorner();
            }
        }

        private void UpdateCursor()
        {
            // Magnet cursor over a corner, insert over a wall, otherwise pen, drawn at the
            // unsnapped pick position.
            if (this.mAdsorbWallCorner != null)
            {
                PuttingCursor.Instance.Show(true, CursorType.MAGNET, this.mPickedOrgPos);
            }
            else if (this.mAdsorbWall != null)
            {
                PuttingCursor.Instance.Show(true, CursorType.INSERT, this.mPickedOrgPos);
            }
            else
            {
                PuttingCursor.Instance.Show(true, CursorType.PEN, this.mPickedOrgPos);
            }
        }
        /// <summary>
        /// Destroys the closing wall and every chain wall through commands, then CancelCommit
        /// discards the transaction begun with the first wall. Does nothing when no chain is in
        /// progress.
        /// </summary>
        protected void CancelCreatingWall()
        {
            if (this.mCreateing)
            {
                if (this.mClosedLastWall != null)
                {
                    CmdUtil.DestroyWallByCmd(this.mClosedLastWall);
                }
                for (int i = 0; i < this.mClosedWalls.Count; i++)
                {
                    CmdUtil.DestroyWallByCmd(this.mClosedWalls[i]);
                }
                CommandManager.Instance.CancelCommit();
                this.mClosedWalls.Clear();  //  取消回溯
                this.mCreateing = false;
                this.mClosedLastWall = null;
                this.mCreatingWall = null;
                this.mAdjusting = false;
                this.mOverlapWall = null;
            }
        }

        /// <summary>
        /// Discards the wall following the mouse. Its end corner first gets a MoveWallCornerByCmd
        /// with the start-to-end offset, then the wall and the old closing wall are destroyed.
        /// </summary>
        private void FinishCreatingByRightClick()
        {
            this.mCreateing = false;
            this.mClosedWalls.Remove(this.mCreatingWall);
            CmdUtil.MoveWallCornerByCmd(this.mCreatingWall.EndCorner, this.mCreatingWall.EndCorner.Position - this.mCreatingWall.StartCorner.Position);
            CmdUtil.DestroyWallByCmd(this.mCreatingWall);
            if (this.mClosedLastWall != null)
            {
                CmdUtil.DestroyWallByCmd(this.mClosedLastWall);
            }
            this.mClosedLastWall = null;
            this.mCreatingWall = null;
            this.mAdjusting = false;
            this.mOverlapWall = null;

            // With fewer than two fixed walls, for example one click then a right release, no loop
            // can form, so those walls are destroyed and the transaction cancelled.
            if (this.mClosedWalls.Count < 2)
            {   //  当直接将墙退回只剩一个的时候直接放弃回溯
                for (int i = 0; i < this.mClosedWalls.Count; i++)
                {
                    CmdUtil.DestroyWallByCmd(this.mClosedWalls[i]);
                }
                CommandManager.Instance.CancelCommit();
                this.mClosedWalls.Clear();  //  取消回溯
            }
            else
            {
                if (this.mClosedWalls.Count > 1)
                {
                    // A fresh closing wall joins the first start corner to the last end corner
                    // (walls A-B and B-C get C-A), and both its corners rebuild.
                    this.mClosedLastWall = CmdUtil.CreateWallByCmd(this.mClosedWalls[0].StartCorner, this.mClosedWalls[this.mClosedWalls.Count - 1].EndCorner);
                    this.mClosedLastWall.StartCorner.ReBuildAllWalls();
                    this.mClosedLastWall.EndCorner.ReBuildAllWalls();
                    // The closing wall joins the list so room generation sees the whole loop; the
                    // list is then cleared and the transaction committed.
                    this.mClosedWalls.Add(this.mClosedLastWall);
                }
                List<Vector2[]> regions = new List<Vector2[]>();
                CmdUtil.GenerateRoomsByCmd(this.mClosedWalls, regions);

                this.mClosedWalls.Clear();  //  取消回溯
                this.mClosedLastWall = null;

                CommandManager.Instance.Commit();
            }
        }

        protected void _Update()
        {
            if (this.mCreateing == false)
            {
                // The return-to-select check only runs before drawing starts.
                if (StateUtil.CheckReturnSelectState()) return;
            }
            if (this.mAdsorbWall != null)
            {
                // Near a wall, the pick is replaced by that wall's Project result.
                this.mPickedPos = this.mAdsorbWall.Project(this.mPickedPos);
            }
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                if (this.mCreatingWall != null)
                {
                    // Shift locks the direction from the open wall's start corner. The lock is
                    // skipped within 0.001 of the start, where there is no direction to lock.
                    Vector3 delta = this.mCreatingWall.StartCorner.Position - this.mPickedPos;
                    if (delta.magnitude > 0.001f)
                    {
                        this.mPickedPos = Util.GetFixedAnglePosition(this.mPickedPos, this.mCreatingWall.StartCorner.Position);
                    }
                }
            }

            StateUtil.ProcessAdsorbWallCorner(this.mAdsorbWallCorner, FloorPlan.current);
            if (this.mAdsorbWallCorner == null)
            {
                StateUtil.ProcessAdsorbWall(this.mAdsorbWall, FloorPlan.current);
            }

            // Alignment guides apply only when nothing is snapped, so they never pull a point off
            // a wall or corner.
            if ((this.mAdsorbWallCorner == null) && (this.mAdsorbWall == null))
            {
                StateUtil.UpdateAlign(ref this.mPickedPos);
            }
            else
            {
                StateUtil.ClearAlign();
            }

            UpdateCursor();

            if (Input.GetMouseButtonDown(0) || this.mCreateOnEnter)
            {
                PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.MoveClickMesg));
                this.mCreateOnEnter = false;
                // Alt+click only freezes the open end (adjusting) without placing anything.
                if (Input.GetKey(KeyCode.LeftAlt))
                {
                    this.mAdjusting = true;
                }
                else
                {
                    this.mAdjusting = false;
                    // Placing is blocked while the open or closing wall overlaps another wall.
                    if (this.mOverlapWall == null)
                    {
                        // Fixes the open wall: the pick takes its end position, and the wall and
                        // its end become pickable. The wall is then recreated between its start
                        // and either the snapped corner (after the end is merged into it) or its
                        // own end. Walls returned by the merge join the chain.
                        if (this.mCreatingWall != null)
                        {
                            this.mPickedPos = this.mCreatingWall.EndCorner.Position;
                            this.mCreatingWall.PickEnabled = true;
                            this.mCreatingWall.EndCorner.PickEnabled = true;
                            CmdUtil.MoveWallCornerByCmd(this.mCreatingWall.EndCorner, this.mCreatingWall.EndCorner.Position - this.mCreatingWall.StartCorner.Position);
                            if (this.mAdsorbWallCorner != null)
                            {
                                List<Wall> mergeWalls;
                                List<Vector2[]> mergeRegions = new List<Vector2[]>();
                                mergeWalls = CmdUtil.MergeCornerByCmd(this.mCreatingWall.EndCorner, this.mAdsorbWallCorner, ref mergeRegions);

                                this.mClosedWalls.AddRange(mergeWalls);
                            }

                            WallCorner start;
                            if (this.mAdsorbWallCorner != null)
                            {
                                start = this.mAdsorbWallCorner;
                            }
                            else
                            {
                                start = this.mCreatingWall.EndCorner;
                            }
                            Wall temp = CmdUtil.CreateWallByCmd(this.mCreatingWall.StartCorner, start);
                            this.mClosedWalls.Remove(this.mCreatingWall);
                            CmdUtil.DestroyWallByCmd(this.mCreatingWall);
                            this.mClosedWalls.Add(temp);
                            this.mCreatingWall = temp;

                            // A fixed wall shorter than 1 stops here without starting a new wall;
                            // the recreated wall stays the open wall and keeps following the
                            // cursor.
                            if (mCreatingWall.Length < 1) return;
                        }
                        // The transaction starts with the first wall of a chain; every later
                        // command joins it until Commit or CancelCommit.
                        if (this.mClosedWalls.Count == 0)
                        {
                            CommandManager.Instance.Begin("Create Closed Wall");
                        }
                        // The next wall starts at the snapped corner if there is one, otherwise at
                        // the corner found at the pick.
                        if (this.mCreatingWall != null)
                        {
                            WallCorner start;
                            if (this.mAdsorbWallCorner != null)
                            {
                                start = this.mAdsorbWallCorner;
                            }
                            else
                            {
                                start = FloorPlan.current.GetWallCornerByPos(this.mPickedPos);
                            }
                            this.mCreatingWall = CmdUtil.CreateWallByCmd(start, this.mPickedPos, false);
                        }
                        else if (this.mAdsorbWallCorner != null)
                        {
                            this.mCreatingWall = CmdUtil.CreateWallByCmd(this.mAdsorbWallCorner, this.mPickedPos, false);
                        }
                        else if (this.mAdsorbWall != null)
                        {
                            this.mCreatingWall = CmdUtil.CreateWallByCmd(this.mAdsorbWall.Project(this.mPickedPos), this.mPickedPos, false);
                        }
                        else
                        {
                            // With nothing to snap to, the wall starts and ends at the pick, with
                            // zero length until the mouse moves.
                            this.mCreatingWall = CmdUtil.CreateWallByCmd(this.mPickedPos, this.mPickedPos, false);
                        }
                        this.mCreateing = true;
                        // The open wall and its end corner are made unpickable while they are
                        // being drawn.
                        this.mCreatingWall.PickEnabled = false;
                        this.mCreatingWall.EndCorner.PickEnabled = false;
                        this.mClosedWalls.Add(this.mCreatingWall);
                        // Once two walls exist, the closing wall is replaced to span the chain's
                        // first start corner and its newest end corner; it is unpickable too.
                        if (mClosedWalls.Count > 1)
                        {
                            if (this.mClosedLastWall != null)
                            {
                                CmdUtil.DestroyWallByCmd(this.mClosedLastWall);
                            }
                            this.mClosedLastWall = CmdUtil.CreateWallByCmd(this.mClosedWalls[0].StartCorner, this.mClosedWalls[this.mClosedWalls.Count - 1].EndCorner);
                            this.mClosedLastWall.PickEnabled = false;
                        }
                    }
                }
            }
            if (Input.GetMouseButtonUp(1) && this.mCreateing)
            {
                FinishCreatingByRightClick();
            }

            // 当确认创建之后修改新创建的墙的end端点位置
            if (this.mCreateing)
            {
                if (!this.mAdjusting)
                {
                    // Each frame the open end moves to the pick, and the corners of both walls
                    // rebuild so their joints follow.
                    this.mCreatingWall.EndCorner.Position = this.mPickedPos;
                    this.mCreatingWall.EndCorner.ReBuildAllWalls();
                    mCreatingWall.StartCorner.ReBuildAllWalls();
                    if (this.mClosedLastWall != null)
                    {
                        this.mClosedLastWall.EndCorner.ReBuildAllWalls();
                        this.mClosedLastWall.StartCorner.ReBuildAllWalls();
                    }

                    // The open wall is tested for overlap first; only when it has none is the
                    // closing wall tested.
                    Wall overlapWall = FloorPlan.current.GetOverlapWall(this.mCreatingWall);
                    if (overlapWall == null && this.mClosedLastWall != null)
                    {
                        overlapWall = FloorPlan.current.GetOverlapWall(this.mClosedLastWall);
                    }
                    // An overlap that is no longer current turns the wall white and clears the
                    // block. A new overlap with a wall other than the open one turns it red and
                    // blocks clicks.
                    if ((this.mOverlapWall != null) && (!this.mOverlapWall.Equals(overlapWall)))
                    {
                        this.mCreatingWall.SetColor(Color.white);
                        this.mOverlapWall = null;
                    }
                    if ((overlapWall != null) && (!overlapWall.Equals(this.mCreatingWall)))
                    {
                        this.mCreatingWall.SetColor(Color.red);
                        this.mOverlapWall = overlapWall;
                    }
                }
            }
        }
    }
}
