/*
 * Draws an axis-aligned rectangle of four walls with two left clicks. The first click opens a
 * command group and creates four preview walls, joined in a closed loop at four corners. Each
 * frame, the corner opposite the start follows the cursor and the other two are placed so that the
 * sides stay parallel to the x and z axes. The second click records the corner moves and discards
 * everything if any side is under 0.5. Otherwise it may swap in existing corners, replaces the
 * preview walls with four new walls, regenerates rooms for them and commits. A right click, or
 * leaving the state, discards the preview.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dranonor
{
    /// <summary>
    /// 绘画矩形墙体
    /// </summary>
    public class DrawRectWallState : MonoBehaviour
    {
        /// <summary>
        /// True from the first click until the rectangle is committed or cancelled. While set,
        /// _Update keeps running instead of returning to the select state.
        /// </summary>
        protected bool mCreateing = false;
        protected Wall mCreatingWall;
        /// <summary>
        /// Start is fixed at the first click and end follows the cursor. One sits at (end.x,
        /// start.z) and two at (start.x, end.z), all at the picked height.
        /// </summary>
        protected WallCorner mRectStartCorner;
        protected WallCorner mRectEndCorner;
        protected WallCorner mRectOtherOneCorner;
        protected WallCorner mRectOtherTwoCorner;
        /// <summary>
        /// Existing corners found at the rectangle's positions on the second click. The first click
        /// seeds them with the preview corners themselves.
        /// </summary>
        protected WallCorner mRectAdsorbEndCorner;
        protected WallCorner mRectAdsorbOtherOneCorner;
        protected WallCorner mRectAdsorbOtherTwoCorner;
        protected Wall mOtherCornerAdsorbWall;
        /// <summary>
        /// The four preview walls in loop order: start to one, one to end, end to two, two back to
        /// start.
        /// </summary>
        protected List<Wall> mRectWalls = new List<Wall>();
        private PickedInfo mPickedInfo;
        private Vector3 mPickedPos;
        private Vector3 mPickedOrgPos;
        private Wall mAdsorbWall;
        private WallCorner mAdsorbWallCorner;
        private bool mCreateOnEnter = false;

        /// <summary>
        /// Turns on wall length labels, clears selection, disables the selector, reads the
        /// create-on-enter flag, registers events and shows the first prompt.
        /// </summary>
        void OnEnable()
        {
            Wall.EnableAllLengthText = true;
            if (!(FloorPlan.current.ParentObject is World))
                Brush.WALL_MAT_BUNDLEID = string.Empty;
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
            PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.StartClickMesg));
            Switch3DPanel.Instance.OnChanged += new Switch3DPanel.Change3DDelegate(StateUtil.Change3DDelegateAboutWall);
        }
        /// <summary>
        /// Leaving the state mid-rectangle discards it through CancelCreatingWall, including its
        /// open command group.
        /// </summary>
        void OnDisable()
        {
            Wall.EnableAllLengthText = false;
            StateUtil.ClearRegisterEvent();
            CancelCreatingWall();
            Selector.Instance.enabled = true;
            StateUtil.ResetAdsorbWall();
            StateUtil.ResetAdsorbWallCorner();
            StateUtil.ClearAlign();
            PromptPanel.Instance.HidePanel();
            Switch3DPanel.Instance.OnChanged -= new Switch3DPanel.Change3DDelegate(StateUtil.Change3DDelegateAboutWall);
            StateUtil.ShowWallLengthText(false);

        }

        /// <summary>
        /// Length labels of the preview walls are refreshed every frame. The pick is snapped before
        /// the attachment lookups.
        /// </summary>
        void Update()
        {
            StateUtil.UpdateWallsTextPos();
            if (mRectWalls.Count != 0)
            {
                for(int i =0; i < mRectWalls.Count; i++)
                {
                    mRectWalls[i].UpdateLenTextContent();
                }

            }
            StateUtil.UpdatePickPos(FloorPlan.current, out mPickedInfo);
            mPickedPos = mPickedInfo.PickedPos;
            mPickedOrgPos = mPickedInfo.PickedOrgPos;

            mPickedPos = SnapPanel.Instance.SnapPosition(mPickedPos);
            mAdsorbWall = StateUtil.GetAdsorbWall(mPickedPos);
            mAdsorbWallCorner = StateUtil.GetAdsorbWallCorner(mPickedPos);

            // Over the GUI the preview freezes, because _Update is skipped, and guides and
            // highlights are cleared.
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
            Vector3 cursorPos = mPickedOrgPos;
            if (mAdsorbWallCorner != null)
                PuttingCursor.Instance.Show(true, CursorType.MAGNET, cursorPos);
            else if (mAdsorbWall != null)
                PuttingCursor.Instance.Show(true, CursorType.INSERT, cursorPos);
            else
                PuttingCursor.Instance.Show(true, CursorType.PEN, cursorPos);
        }
        /// <summary>
        /// Acts only while a rectangle is in progress. It restores picking on all corners and
        /// walls, destroys each preview wall through a command and cancels the open group.
        /// </summary>
        protected void CancelCreatingWall()
        {
            if (mCreateing)
            {
                mRectStartCorner.PickEnabled = true;
                mRectEndCorner.PickEnabled = true;
                mRectOtherOneCorner.PickEnabled = true;
                mRectOtherTwoCorner.PickEnabled = true;
                mRectEndCorner.PickEnabled = true;
                for (int i = 0; i < mRectWalls.Count; i++)
                {
                    mRectWalls[i].PickEnabled = true;

                    CmdUtil.DestroyWallByCmd(mRectWalls[i]);
                }
                mRectWalls.Clear();

                mCreateing = false;
                CommandManager.Instance.CancelCommit();
            }

        }
        protected void _Update()
        {
            if (!mCreateing && StateUtil.CheckReturnSelectState())
            {
                return;
            }
            // The wall attachment is looked up again from the raw pick position, with the wall
            // found from the snapped one passed in.
            Wall adsorbWall = AdsorbManager_Ex.GetAdsorbObj<Wall>(mPickedOrgPos, mAdsorbWall);

            mAdsorbWall = adsorbWall;
            StateUtil.ProcessAdsorbWallCorner(mAdsorbWallCorner, FloorPlan.current);
            if (mAdsorbWallCorner == null)
            {
                StateUtil.ProcessAdsorbWall(mAdsorbWall, FloorPlan.current);
            }
            // Alignment guides apply only when nothing is attached.
            if (mAdsorbWallCorner == null && mAdsorbWall == null)
            {
                StateUtil.UpdateAlign(ref mPickedPos);
            }
            else
            {
                StateUtil.ClearAlign();
            }
            // While idle, the start prompt is shown again each frame, so it replaces the move
            // prompt after a cancel.
            if (!mCreateing)
            {
                PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.StartClickMesg));
            }
            DrawRectWallsUpate();
        }

        protected void DrawRectWallsUpate()
        {
            // Handles both clicks: when not yet creating a click starts the rectangle, and when
            // creating it finishes it.
            UpdateCursor();

            if (Input.GetMouseButtonDown(0) || mCreateOnEnter)
            {
                PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.RectMoveClickMesg));
                mCreateOnEnter = false;
                if (mCreateing)
                {
                    mRectStartCorner.PickEnabled = true;
                    mRectEndCorner.PickEnabled = true;
                    mRectOtherOneCorner.PickEnabled = true;
                    mRectOtherTwoCorner.PickEnabled = true;
                    
                    // The live drags of the three moving corners are recorded as commands in the
                    // open group before the preview is checked and replaced.
                    CmdUtil.MoveWallCornerByCmd(mRectEndCorner, mRectEndCorner.Position - mRectStartCorner.Position);
                    CmdUtil.MoveWallCornerByCmd(mRectOtherOneCorner, mRectOtherOneCorner.Position - mRectStartCorner.Position);
                    CmdUtil.MoveWallCornerByCmd(mRectOtherTwoCorner, mRectOtherTwoCorner.Position - mRectStartCorner.Position);

                    // Any side under 0.5 cancels the whole rectangle, including its command group,
                    // and nothing is created.
                    for (int i = 0; i < mRectWalls.Count; i++)
                    {
                        Wall wall = mRectWalls[i];
                        if (wall.Length < 0.5f)
                        {
                            CancelCreatingWall();
                            return;
                        }
                    }
                 
                    // Looks for an existing corner at each side corner's position, excluding that
                    // corner itself. A hit is only a candidate, used below if the rectangle stays
                    // axis-aligned.
                    WallCorner adsorbWallOtherOneCorner = FloorPlan.current.GetWallCornerByPos(mRectOtherOneCorner.Position, mRectOtherOneCorner);
                    if (adsorbWallOtherOneCorner != null)
                    {
                        mRectAdsorbOtherOneCorner = adsorbWallOtherOneCorner;
                    }
                    WallCorner adsorbWallOtherTwoCorner = FloorPlan.current.GetWallCornerByPos(mRectOtherTwoCorner.Position, mRectOtherTwoCorner);
                    if (adsorbWallOtherTwoCorner != null)
                    {
                        mRectAdsorbOtherTwoCorner = adsorbWallOtherTwoCorner;
                    }
                    // The end corner is swapped for an existing corner at its position without any
                    // alignment test.
                    WallCorner adsorbWallEndCorner = AdsorbManager_Ex.GetAdsorbObj<WallCorner>(mRectEndCorner.Position);
                    if (adsorbWallEndCorner != null)
                    {
                        mRectEndCorner = adsorbWallEndCorner;
                    }

                    /*绘制墙体过程中无吸附时，默认画出的墙体外围四个角都在同一平面上
                     * 现在如果吸附到墙体的某一个角上影响了画出来的墙体的平整性，在这里做一个逻辑判断 
                     */

                    /*为同一个平面的判定条件：end吸附点和吸附墙角的点的连线与y轴平行，并且
                     * 另一个桩角的吸附墙角的点的连线也与y轴平行，另一个桩角吸附墙角的点和xz平面的原点的连线于x轴平行
                     * start吸附墙角的点和xz平面的原点的连线也于x轴平行,并且于y轴平行的和于x轴平行的是相同的两个墙角
                     */


                    Vector3 dirEndAndTwoDirToEnd = mRectAdsorbEndCorner.Position - mRectAdsorbOtherTwoCorner.Position;
                    // These vectors join the candidates to the end and start corners. The
                    // candidates replace the side corners only if end-two runs along x, one-start
                    // along x, end-one along z and two-start along z.
                    Vector3 dirEndAndOneDirToEnd = mRectAdsorbEndCorner.Position - mRectAdsorbOtherOneCorner.Position;
                    Vector3 dirOneCornerLinkStart = mRectAdsorbOtherOneCorner.Position - mRectStartCorner.Position;//与x yline轴平行为判定条件
                    Vector3 dirTwoCornerLinkStart = mRectAdsorbOtherTwoCorner.Position - mRectStartCorner.Position;

                    //将获得的这四个方向向量normalized
                    dirEndAndTwoDirToEnd.Normalize();
                    dirEndAndOneDirToEnd.Normalize();
                    dirOneCornerLinkStart.Normalize();
                    dirTwoCornerLinkStart.Normalize();
                    //用四个bool类型记录用来到底是x 还是y还是z轴平行需要调整
                    bool parallelZlinex = Util.IsVector3ApproximatelyEqual(dirEndAndOneDirToEnd, Vector3.forward) || Util.IsVector3ApproximatelyEqual(dirEndAndOneDirToEnd, Vector3.back);
                    bool parallelWallTurnX = Util.IsVector3ApproximatelyEqual(dirEndAndTwoDirToEnd, Vector3.right) || Util.IsVector3ApproximatelyEqual(dirEndAndTwoDirToEnd, Vector3.left);
                    bool parallelWallTurnZ = Util.IsVector3ApproximatelyEqual(dirOneCornerLinkStart, Vector3.right) || Util.IsVector3ApproximatelyEqual(dirOneCornerLinkStart, Vector3.left);
                    bool parallelYLineZ = Util.IsVector3ApproximatelyEqual(dirTwoCornerLinkStart, Vector3.forward) || Util.IsVector3ApproximatelyEqual(dirTwoCornerLinkStart, Vector3.back);
                    //进行判定当x y z轴都平行时再进行调整，否则不调整
                    if (parallelWallTurnX)
                    {
                        // Example: with start (0,0,0), end (4,0,3) and no existing corners found,
                        // the candidates are the preview corners (4,0,0) and (0,0,3). All four
                        // directions are then axis unit vectors, the test passes and the corners
                        // are unchanged. A candidate off these lines fails, and the preview side
                        // corner is kept.
                        if (parallelWallTurnZ)
                        {
                            if (parallelYLineZ)
                            {
                                if (parallelZlinex)
                                {
                                    mRectOtherOneCorner = mRectAdsorbOtherOneCorner;
                                    mRectOtherTwoCorner = mRectAdsorbOtherTwoCorner;
                                }
                            }
                        }
                    }
                    // Four new walls are built between the chosen corners in the same loop order,
                    // then the preview walls are destroyed. Corners are rebuilt before the new
                    // walls.
                    List<Wall> walls = new List<Wall> ();
                    walls.Add(CmdUtil.CreateWallByCmd(mRectStartCorner, mRectOtherOneCorner));
                    walls.Add(CmdUtil.CreateWallByCmd(mRectOtherOneCorner, mRectEndCorner));
                    walls.Add(CmdUtil.CreateWallByCmd(mRectEndCorner, mRectOtherTwoCorner));
                    walls.Add(CmdUtil.CreateWallByCmd(mRectStartCorner, mRectOtherTwoCorner));
                    for (int i = 0; i < mRectWalls.Count; i++)
                    {
                        Wall wall = mRectWalls[i];
                        CmdUtil.DestroyWallByCmd(wall);
                    }
                    mRectStartCorner.Build();
                    mRectOtherOneCorner.Build();
                    mRectOtherTwoCorner.Build();
                    mRectEndCorner.Build();

                    for (int i = 0; i < walls.Count; i++)
                    {
                        walls[i].Build();
                        walls[i].PickEnabled = true;
                    }
                    // Rooms are regenerated only for the four new walls, and then the group opened
                    // at the first click is committed.
                    mCreateing = false;
                    CmdUtil.GenerateAllRoomsByCmd(walls);

                    mRectWalls.Clear();
                    StateUtil.ClearAlign();
                    CommandManager.Instance.Commit();
                }
                else
                {
                    // The start point comes from an attached corner, else from the projection onto
                    // an attached wall, else from the aligned pick.
                    CommandManager.Instance.Begin("Create Rect Wall");
                    Wall startWall = null;
                    if (mAdsorbWallCorner != null)
                    {
                        // Starting on an existing corner builds the first wall from that corner.
                        startWall = CmdUtil.CreateWallByCmd(mAdsorbWallCorner, mAdsorbWallCorner.Position,false);
                        mPickedPos = mAdsorbWallCorner.Position;
                    }
                    else
                    {
                        if (mAdsorbWall != null)
                        {
                            mPickedPos = mAdsorbWall.ProjectWithOutLimit(mPickedPos);
                        }
                        else
                        {
                            StateUtil.UpdateAlign(ref mPickedPos);
                        }
                        startWall = CmdUtil.CreateWallByCmd(mPickedPos, mPickedPos, false);
                    }
                    // Three more walls chain from each previous wall's end corner, and the fourth
                    // closes the loop back to the start corner. All four corners therefore begin
                    // at one point, and the frame update spreads them out.
                    Wall lastWall = CmdUtil.CreateWallByCmd(startWall.EndCorner, mPickedPos, false);
                    Wall lastSecondWall = CmdUtil.CreateWallByCmd(lastWall.EndCorner, mPickedPos,false);
                    Wall endWall = CmdUtil.CreateWallByCmd(lastSecondWall.EndCorner,startWall.StartCorner);
                    
                    mRectStartCorner = startWall.StartCorner;
                    mRectEndCorner = lastWall.EndCorner;
                    mRectOtherOneCorner = startWall.EndCorner;
                    mRectOtherTwoCorner = lastSecondWall.EndCorner;
                    // Candidates default to the preview corners, so if no existing corner is found
                    // the second click keeps them.
                    mRectAdsorbOtherOneCorner = mRectOtherOneCorner;
                    mRectAdsorbOtherTwoCorner = mRectOtherTwoCorner;
                    mRectAdsorbEndCorner = mRectEndCorner;
                    // Picking is turned off on the preview corners and walls until the rectangle
                    // is committed or cancelled.
                    mRectStartCorner.PickEnabled = false;
                    mRectEndCorner.PickEnabled = false;
                    mRectOtherOneCorner.PickEnabled = false;
                    mRectOtherTwoCorner.PickEnabled = false;
                    mRectWalls.Add(startWall);
                    mRectWalls.Add(lastWall);
                    mRectWalls.Add(lastSecondWall);
                    mRectWalls.Add(endWall);
                    for (int i = 0; i < mRectWalls.Count; i++)
                    {
                        mRectWalls[i].PickEnabled = false;
                    }
                    mCreateing =true;
                }
            }

            // A right click discards the rectangle in progress; when idle it does nothing.
            if (Input.GetMouseButtonUp(1))
            {
                CancelCreatingWall();            
            }

            if (mCreateing)
            {
                // The end corner follows an attached corner, a projection onto an attached wall,
                // or the aligned pick, in that order.
                if (mAdsorbWallCorner != null)
                {
                    mPickedPos = mAdsorbWallCorner.Position;
                }
                else if (mAdsorbWall != null)
                {
                    mPickedPos = mAdsorbWall.ProjectWithOutLimit(mPickedPos);
                }
                else
                {
                    StateUtil.UpdateAlign(ref mPickedPos);
                }
                mRectEndCorner.Position = mPickedPos;
                // Example: start (0,0,0) and pick (4,0,3) give one at (4,0,0) and two at (0,0,3).
                mRectOtherOneCorner.Position = new Vector3(mPickedPos.x, mPickedPos.y, mRectStartCorner.Position.z);
                mRectOtherTwoCorner.Position = new Vector3(mRectStartCorner.Position.x, mPickedPos.y, mPickedPos.z);

                // Every corner rebuilds its walls so that all four sides and their joints follow
                // the new positions.
                mRectStartCorner.ReBuildAllWalls();
                mRectEndCorner.ReBuildAllWalls();
                mRectOtherOneCorner.ReBuildAllWalls();
                mRectOtherTwoCorner.ReBuildAllWalls();

            }
        }
    }
}
