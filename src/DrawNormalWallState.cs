/*
 * Draws chains of straight walls on the current floor plan, one click at a time. Each frame,
 * Update picks and snaps a cursor position and looks up a nearby wall or corner to attach to.
 * Unless the pointer is over the GUI, _Update then refines that position in ProcessPickedPos,
 * draws the cursor and handles clicks. A left click commits the preview wall inside its open
 * command group, splits the walls it crosses, regenerates rooms and usually starts the next
 * preview wall from its end. A right click, or leaving the state, discards the preview wall and
 * cancels its command group.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dranonor
{
    /// <summary>
    /// 绘制墙的状态
    ///正常绘制的状态
    /// </summary>
    public class DrawNormalWallState : MonoBehaviour
    {
        /// <summary>
        /// True while a preview wall follows the cursor. While it is set, _Update keeps running
        /// even when StateUtil.CheckReturnSelectState would otherwise hand control back.
        /// </summary>
        protected bool mCreateing = false;
        /// <summary>
        /// The preview wall. Its end corner tracks the cursor, and after a committed click the new
        /// wall's end corner becomes the start of the next preview wall.
        /// </summary>
        protected Wall mCreatingWall;
        private WallCorner creatingEndCorner;
        /// <summary>
        /// Existing wall the preview currently overlaps. While it is set, the preview is drawn red
        /// and left clicks are ignored.
        /// </summary>
        protected Wall mOverlapWall;
        protected bool mIsOverlapWall = false;
        /// <summary>
        /// Set from the state parameter so that the first handled frame acts as if the user had
        /// clicked.
        /// </summary>
        private bool mCreateOnEnter = false;

        private PickedInfo mPickedInfo;
        private Vector3 mPickedPos;
        /// <summary>
        /// Pick position before snapping. It is used for cursor placement and as the input to the
        /// Shift angle constraint.
        /// </summary>
        private Vector3 mPickedOrgPos;
        /// <summary>
        /// Attachment targets found at the snapped pick position. Everywhere below, a corner takes
        /// priority over a wall.
        /// </summary>
        private Wall mAdsorbWall;
        private WallCorner mAdsorbWallCorner;

        private void OnEnable()
        {
            if(!(FloorPlan.current.ParentObject is World))
                Brush.WALL_MAT_BUNDLEID = string.Empty;
            Selector.Instance.ClearSelection();
            MainPanel.Instance.CurrentStage= 2;
            ToolBoxPanel.Instance.CurrentStage = 0;
            object param = StateManager.Instance.Param;
            if (param != null)
            {
                // The parameter is parsed from its text, so it must read True or False
                // (case-insensitive); any other text throws a FormatException.
                mCreateOnEnter = bool.Parse(param.ToString());
            }
            Selector.Instance.enabled = false;
            StateUtil.InitRegisterEvent();
            PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.StartClickMesg));
            // Added here and removed in OnDisable with an equal delegate to the same static
            // method, so enable and disable must stay paired or the handler is subscribed twice.
            Switch3DPanel.Instance.OnChanged += new Switch3DPanel.Change3DDelegate(StateUtil.Change3DDelegateAboutWall);

            Wall.EnableAllLengthText = true;
        }

        /// <summary>
        /// Reverses the setup done in OnEnable. Through CancelCreatingWall it also discards an
        /// unfinished preview wall and cancels its open command group, so leaving mid-draw commits
        /// nothing for that wall.
        /// </summary>
        private void OnDisable()
        {
            StateUtil.ClearRegisterEvent();
            StateUtil.ClearAlign();
            StateUtil.ResetAdsorbWall();
            StateUtil.ResetAdsorbWallCorner();
            CancelCreatingWall();
            Selector.Instance.enabled = true;
            PromptPanel.Instance.HidePanel();
            Switch3DPanel.Instance.OnChanged -= new Switch3DPanel.Change3DDelegate(StateUtil.Change3DDelegateAboutWall);
            StateUtil.ShowWallLengthText(false);

            Wall.EnableAllLengthText = false;
        }

        /// <summary>
        /// The pick is snapped before the attachment lookups, so attachment is tested at the
        /// snapped point, while the raw point is kept for the cursor.
        /// </summary>
        private void Update()
        {
            StateUtil.UpdateWallsTextPos();

            if (mCreatingWall != null)
            {
                mCreatingWall.UpdateLenTextContent();
            }


            StateUtil.UpdatePickPos(FloorPlan.current, out mPickedInfo);
            mPickedPos = mPickedInfo.PickedPos;
            mPickedOrgPos = mPickedInfo.PickedOrgPos;

            mPickedPos = SnapPanel.Instance.SnapPosition(mPickedPos);
            mAdsorbWall = StateUtil.GetAdsorbWall(mPickedPos);
            mAdsorbWallCorner = StateUtil.GetAdsorbWallCorner(mPickedPos);

            // Over the GUI the state only hides the cursor and clears guides and highlights. The
            // preview wall keeps its last position because _Update is skipped.
            bool isMouseOverGUI = GUIManager.Instance.isMouseOverAny();
            if (!isMouseOverGUI)
            {
                _Update();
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
            // The cursor type follows the same priority as the picked position: magnet for a
            // corner, insert for a wall, pen otherwise. It is always drawn at the unsnapped point.
            Vector3 cursorPos = mPickedOrgPos;
            if (mAdsorbWallCorner != null)
                PuttingCursor.Instance.Show(true, CursorType.MAGNET, cursorPos);
            else if (mAdsorbWall != null)
                PuttingCursor.Instance.Show(true, CursorType.INSERT, cursorPos);
            else
                PuttingCursor.Instance.Show(true, CursorType.PEN, cursorPos);
        }

        /// <summary>
        /// Restores picking on the preview wall, its corners and the walls at its start corner, all
        /// of which _Update turned off. It then destroys the wall through a command and cancels the
        /// open group. With no preview wall it only resets the fields.
        /// </summary>
        protected void CancelCreatingWall()
        {
            mCreateing = false;
            if (mCreatingWall)
            {
                mCreatingWall.PickEnabled = true;
                mCreatingWall.EndCorner.PickEnabled = true;
                mCreatingWall.StartCorner.PickEnabled = true;
                for (int i =0; i < mCreatingWall.StartCorner.Walls.Count; i++)
                {
                    mCreatingWall.StartCorner.Walls[i].PickEnabled = true;
                }
                CmdUtil.DestroyWallByCmd(mCreatingWall);
                CommandManager.Instance.CancelCommit();
            }
            mCreatingWall = null;
            mOverlapWall = null;
        }

        private void ProcessPickedPos()
        {
            // A nearby corner overrides a projection onto a nearby wall, because it is applied
            // second.
            if (mAdsorbWall != null && mAdsorbWallCorner == null)
            {
                mPickedPos = mAdsorbWall.Project(mPickedPos);
            }
            if (mAdsorbWallCorner != null )
            {
                mPickedPos = mAdsorbWallCorner.Position;
            }
            // With Shift held and a preview wall of nonzero length, the raw point is constrained
            // to a fixed angle from the start corner and snapped again. An attachment survives
            // only if it lies in that same direction from the start; otherwise it is dropped for
            // this frame.
            if (Input.GetKey(KeyCode.LeftShift)|| Input.GetKey(KeyCode.RightShift))
            {
                StateUtil.ClearAlign();
                if (mCreatingWall != null)
                {
                    Vector3 delta =  mCreatingWall.StartCorner.Position - mPickedPos;
                    if (delta.magnitude > 0.001f)
                    {
                        Vector3 startp = mCreatingWall.StartCorner.Position;
                        mPickedPos = Util.GetFixedAnglePosition(mPickedOrgPos,startp);
                        mPickedPos = SnapPanel.Instance.SnapPosition(mPickedPos);
                        if (mAdsorbWall != null)
                        {
                            Vector3 adsorbPos = mAdsorbWall.Project(mPickedPos);
                            // Example: start (0,0,0) and constrained point (3,0,0). A wall
                            // projection at (2,0,0) is parallel and is taken, while one at (2,0,1)
                            // is not, so the wall attachment is cleared.
                            if (GraphicAlgorithm.IsParallel(adsorbPos-startp, mPickedPos-startp))
                            {
                                mPickedPos = adsorbPos;
                            }
                            else
                            {
                                mAdsorbWall = null;
                            }
                            
                        }
                        if (mAdsorbWallCorner != null)
                        {
                            if (GraphicAlgorithm.IsParallel(mAdsorbWallCorner.Position - startp, mPickedPos - startp))
                            {
                                mPickedPos = mAdsorbWallCorner.Position;
                            }
                            else
                            {
                                mAdsorbWallCorner = null;
                            }
                        }
                    }
                }
            }
            else
            {
                // Alignment guides apply only when nothing is attached, so they never pull the
                // point off a wall or corner.
                if (mAdsorbWallCorner == null && mAdsorbWall == null)
                {
                    StateUtil.UpdateAlign(ref mPickedPos);
                }
                else
                {
                    StateUtil.ClearAlign();
                }
            }
        }
        protected void _Update()
        {
            // While idle, the state may hand control back to the select state; while a preview
            // wall exists, it never does.
            if (!mCreateing && StateUtil.CheckReturnSelectState())
            {
                return;
            }
            
            ProcessPickedPos();


            StateUtil.ProcessAdsorbWallCorner(mAdsorbWallCorner,FloorPlan.current);
            if (mAdsorbWallCorner == null)
            {
                StateUtil.ProcessAdsorbWall(mAdsorbWall,FloorPlan.current);
            }

            UpdateCursor();

            // mCreateOnEnter lets the state open with a preview wall already started, as if the
            // first click had happened on entry.
            if (Input.GetMouseButtonDown(0) || mCreateOnEnter)
            {
                PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.MoveClickMesg));
                mCreateOnEnter = false;
                bool needDuan = false;
                // Clicks are ignored while the preview overlaps an existing wall, so an
                // overlapping wall is never committed.
                if (mOverlapWall == null)
                {
                    if (mCreatingWall != null)
                    {
                        mCreatingWall.PickEnabled = true;
                        mCreatingWall.StartCorner.PickEnabled = true;
                        mCreatingWall.EndCorner.PickEnabled = true;

                        // The frame update below sets the end corner's position directly, so the
                        // drag is recorded here as a command inside the open group.
                        CmdUtil.MoveWallCornerByCmd(mCreatingWall.EndCorner, mCreatingWall.EndCorner.Position - mCreatingWall.StartCorner.Position);

                        // Ending on an existing corner or wall ends the chain once this wall has
                        // been committed.
                        if (mAdsorbWallCorner != null)
                        {
                            needDuan = true;
                        }
                        if (mAdsorbWall != null)
                        {
                            needDuan = true;
                        }
                        mPickedPos = mCreatingWall.EndCorner.Position;
                        for (int i = 0; i < mCreatingWall.StartCorner.Walls.Count; i++)
                        {
                            mCreatingWall.StartCorner.Walls[i].PickEnabled = true;
                        }
                        // Walls shorter than 0.7 are dropped. mPickedPos was set to their end
                        // point just above, so after the commit a new chain begins there.
                        if (mCreatingWall.Length < 0.7f)
                        {
                            CmdUtil.DestroyWallByCmd(mCreatingWall);
                            mCreatingWall = null;
                        }
                        else
                        {
                            WallCorner endCorner;
                            if (mAdsorbWallCorner != null)
                            {
                                endCorner = mAdsorbWallCorner;
                            }
                            else
                            {
                                endCorner = mCreatingWall.EndCorner;
                            }

                            Vector3 startp = mCreatingWall.StartCorner.Position;
                            Vector3 endp = mCreatingWall.EndCorner.Position;
                            ///先删后建，是为了删除时执行一次房间计算

                            CmdUtil.DestroyWallByCmd(mCreatingWall);
                            // The wall is re-created from the same two positions, so the committed
                            // wall is a fresh one, and its end corner seeds the next segment.
                            mCreatingWall = CmdUtil.CreateWallByCmd(startp, endp, true);
                            creatingEndCorner = mCreatingWall.EndCorner;

                            //calc Intersect
                            Dictionary<Wall, List<Vector3>> intersectPos = WallsAlgorithm.CalIntersectedInfo(mCreatingWall);
                            // Each existing wall that the new wall crosses is split at the
                            // positions returned for it, and then rooms are regenerated for the
                            // whole floor plan.
                            foreach (var pair in intersectPos)
                            {
                                CmdUtil.SplitWallByPosCmd(pair.Key, pair.Value);
                            }
                            CommandManager.Instance.Execute(new CmdGenerateAllRooms(FloorPlan.current));
                        }

                        // Closes the group opened when this preview wall started. In the too-short
                        // case the group holds only the corner move and the destroy.
                        CommandManager.Instance.Commit();
                        // The chain stops only if the wall survived. A discarded short wall falls
                        // through and starts a new preview wall.
                        if (needDuan)
                        {
                            if (mCreatingWall != null)
                            {
                                mCreatingWall = null;
                                mCreateing = false;
                                mOverlapWall = null;
                                PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.StartClickMesg));
                                return;
                            }
                        }
                    }
                    // Each preview wall gets its own command group, which the next click commits
                    // or a cancel discards.
                    CommandManager.Instance.Begin("Create Normal Wall");
                    // The flag is off only while the preview wall is created and is restored right
                    // after.
                    Wall.ShouldAddProcessor = false;
                    if (mCreatingWall != null)
                    {
                        // Chaining: the next preview wall starts from the end corner of the wall
                        // just committed.
                        WallCorner startCorner = mCreatingWall.EndCorner;
                        mCreatingWall = CmdUtil.CreateWallByCmd(startCorner, mPickedPos,false);
                    }

                    else
                    {
                        if (mAdsorbWallCorner != null)
                        {
                            mCreatingWall = CmdUtil.CreateWallByCmd(mAdsorbWallCorner, mPickedPos, false);
                        }
                        else if (mAdsorbWall != null)
                        {                    
                            mCreatingWall = CmdUtil.CreateWallByCmd(mAdsorbWall.Project(mPickedPos), mPickedPos, false);
                        }
                        else
                        {
                            // A free start creates a zero-length wall, whose end the frame update
                            // below drags to the cursor.
                            mCreatingWall = CmdUtil.CreateWallByCmd(mPickedPos,mPickedPos,false);          
                        }
                    }
                    // Picking is turned off on the preview wall, its corners and the walls meeting
                    // at its start. It is turned back on at commit or cancel.
                    mCreatingWall.PickEnabled = false;
                    mCreatingWall.StartCorner.PickEnabled = false;
                    mCreatingWall.EndCorner.PickEnabled = false;
                    Wall.ShouldAddProcessor = true;
                    for (int i = 0; i < mCreatingWall.StartCorner.Walls.Count; i++)
                    {
                        mCreatingWall.StartCorner.Walls[i].PickEnabled = false;
                    }
                    mCreateing = true;
                }
            }

            // A right click discards only the current preview wall; walls committed earlier in the
            // chain stay.
            if (Input.GetMouseButtonUp(1))
            {
                CancelCreatingWall();
                PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.StartClickMesg));
            }

            if (mCreateing)
            {
                // Both corners rebuild their walls each frame so that joints with neighbouring
                // walls follow the moving end.
                mCreatingWall.EndCorner.Position = mPickedPos;
                mCreatingWall.EndCorner.ReBuildAllWalls();
                mCreatingWall.StartCorner.ReBuildAllWalls();
                Wall overlapWall = FloorPlan.current.GetOverlapWall(mCreatingWall);
                // On leaving an overlap the preview turns white again. On entering one it turns
                // red and blocks the next click. A result equal to the preview itself is not
                // counted as an overlap.
                if (mOverlapWall != null && !mOverlapWall.Equals(overlapWall))
                {
                    mCreatingWall.SetColor(Color.white);
                    mOverlapWall = null;
                }

                if (overlapWall != null && !overlapWall.Equals(mCreatingWall))
                {
                    mCreatingWall.SetColor(Color.red);
                    mOverlapWall = overlapWall;
                }
            }
        }

        void OnGUI()
        {

        }
    }
}
