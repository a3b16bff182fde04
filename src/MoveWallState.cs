/*
 * Runs a drag of floor-plan walls or corners, chosen from the first selected object when the state
 * is enabled. A corner selection moves that corner; a wall selection (a door or window stands in
 * for its parent wall) shifts both of the wall's corners along the wall's horizontal normal.
 * Update refreshes the snapped pick position and the adsorb wall and corner each frame, then
 * routes to ProcessMoveWallCorner or ProcessMoveWall through mLockMoveType. While the button is
 * held, corners are moved live with SetCornerPosition. On release the move is either rolled back
 * or recorded through CmdUtil inside the CommandManager group opened in OnEnable, and the state
 * switches to SelectState.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor {
    public class MoveWallState : MonoBehaviour {

        //________________________Variable______________________________
        private enum MoveTypes {
            MOVEWALL,
            MOVECORNER,
            NULL
        }

        /// <summary>
        /// 限制移动
        /// </summary>
        private bool mLimitMoveWall = false;
        /// <summary>
        /// Same gate for corner drags in ProcessMoveWallCorner, on by default.
        /// </summary>
        private bool mLimitMoveCorner = true;
        private WallCorner mSelectedCorner;
        private Vector3 mStartMousePoint;
        private MoveTypes mLockMoveType = MoveTypes.NULL;
        /// <summary>
        /// Refreshed every frame from StateUtil.UpdatePickPos; mPickedPos is then snapped, and in
        /// corner mode it may also be aligned or angle-fixed before use.
        /// </summary>
        private PickedInfo mPickedInfo;
        private Vector3 mPickedPos = Vector3.zero;
        private Vector3 mPickedOrgPos;
        private Wall mSelectedWall;
        /// <summary>
        /// Adsorb targets looked up around the snapped pick position in Update; null when nothing
        /// is in reach.
        /// </summary>
        private Wall mAdsorbWall;
        private WallCorner mAdsorbWallCorner;
        /// <summary>
        /// Start positions of the dragged wall's corners, index-matched with mMoveCornerList (0 =
        /// start corner, 1 = end corner); used for offsets, commands and rollback.
        /// </summary>
        private List<Vector3> mCornerPosList_StartMove = new List<Vector3>();
        /// <summary>
        /// Corner drag: the corner's original position. Wall drag: the pick position at the start.
        /// Drag deltas are measured from it.
        /// </summary>
        private Vector3 mStartMovePos;
        /// <summary>
        /// Reset to false at the top of each frame's processing, so it only reflects the checks
        /// made in the current frame.
        /// </summary>
        private bool mCannotMove = false; //不能移动标签(墙相交等) 默认为空
        /// <summary>
        /// Holds the selected wall's two corners; on release an entry can be replaced by the corner
        /// it was merged into.
        /// </summary>
        private List<WallCorner> mMoveCornerList = new List<WallCorner>();
        private List<Wall> mMoveWallList = new List<Wall>();
        private List<Vector2[]> mMoveWallPathPointsV2List = new List<Vector2[]>();
        /// <summary>
        /// Direction of the selected wall when the drag begins; used on release to rebuild the far
        /// end at the wall's length from a snapped corner.
        /// </summary>
        private Vector3 mMoveWallDir = Vector3.zero;
        /// <summary>
        /// Horizontal normal of the wall. Crossing with up gives a vector perpendicular to both the
        /// wall and the vertical, e.g. direction (1,0,0) × (0,1,0) = (0,0,1). ProcessMoveWall flips
        /// it toward the drag side.
        /// </summary>
        private Vector3 mPerpendicularWallDir = Vector3.zero;
        protected List<string> mIgnoreAdsorbIDs = new List<string>();

        private void OnEnable() {
            Selector.Instance.Snapshot();
            // Seeds the pick position before the first Update, so InitMoveWall can take
            // mStartMovePos from the cursor where the drag began.
            StateUtil.UpdatePickPos(FloorPlan.current, out mPickedInfo);
            mPickedPos = mPickedInfo.PickedPos;
            mPickedOrgPos = mPickedInfo.PickedOrgPos;
            //初始化
            mLockMoveType = MoveTypes.NULL;
            // A corner drag turns the selector off again in InitMoveWallCorner; a wall drag turns
            // it off once ProcessMoveWall sees the button held.
            Selector.Instance.enabled = true;
            //得到当前选中的对象
            WallCorner _corner = Selector.Instance.SelectedList[0].GetComponent<WallCorner>();
            Wall _wall = Selector.Instance.SelectedList[0].GetComponent<Wall>();
            // The corner test comes first, so an object with both components is dragged as a
            // corner. The command group opened here is committed on a successful release.
            if (_corner != null) {
                CommandManager.Instance.Begin("Move WallCorner");
                InitMoveWallCorner(_corner);
            }
            else if (mSelectedCorner == null && _wall != null) {
                CommandManager.Instance.Begin("Move Wall");
                InitMoveWall();
            }
            else {
                // Any other object aborts here, before the event registrations below.
                throw new System.Exception("current select obj should not be null!");
            }
            // These registrations are undone one for one in OnDisable, so the two lists must stay
            // matched.
            StateUtil.InitRegisterEvent();
            Switch3DPanel.Instance.OnChanged += StateUtil.Change3DDelegateAboutWall;
            StateUtil.ShowWallLengthText(true);
            Wall.EnableAllLengthText = true;
        }

        private void OnDisable() {
            // Clearing the corner keeps OnEnable's wall branch reachable the next time this state
            // runs.
            mSelectedCorner = null;
            mSelectedWall = null;
            PuttingCursor.Instance.Show(false);
            StateUtil.ClearAlign();
            StateUtil.ClearRegisterEvent();
            Switch3DPanel.Instance.OnChanged -= StateUtil.Change3DDelegateAboutWall;
            StateUtil.ShowWallLengthText(false);
            Wall.EnableAllLengthText = false;
        }

        //移动墙角点--初始化
        private void InitMoveWallCorner(WallCorner corner) {
            // Picking is turned off on the corner and on every attached wall for the drag; the
            // release branch turns it back on.
            Selector.Instance.enabled = false;
            mStartMousePoint = Input.mousePosition;
            mLockMoveType = MoveTypes.MOVECORNER;
            mSelectedCorner = corner;
            mStartMovePos = mSelectedCorner.Position;
            mMoveWallPathPointsV2List.Clear();
            for (int i = 0; i < mSelectedCorner.Walls.Count; i++) {
                mSelectedCorner.Walls[i].PickEnabled = false;
            }
            mSelectedCorner.PickEnabled = false;
        }

        //移动墙体--初始化
        private void InitMoveWall(){
            mLockMoveType = MoveTypes.MOVEWALL;
            mMoveWallList.Clear();
            mMoveCornerList.Clear();
            mMoveWallPathPointsV2List.Clear();
            mCornerPosList_StartMove.Clear();
            mStartMovePos = mPickedPos;
            if (Selector.Instance.SelectedList.Count > 0) {
                Wall _tempWall = Selector.Instance.SelectedList[0].GetComponent<Wall>();
                if (_tempWall.ClsID== (int)Identify.DOOR || _tempWall.ClsID == (int)Identify.WINDOW) {
                    mSelectedWall = _tempWall.ParentObject as Wall; 
                }
                else {
                    mSelectedWall = _tempWall;
                }
                mSelectedWall.PickEnabled = false;
            }
            //移动墙的同时应计算 开始角点的所有关联墙
            mMoveWallList = mSelectedWall.StartCorner.Walls;
            // The insertion order fixes index 0 as the start corner and index 1 as the end corner,
            // in both this list and the position list.
            mMoveCornerList.Add(mSelectedWall.StartCorner);
            mCornerPosList_StartMove.Add(mSelectedWall.StartCorner.Position);
            mCornerPosList_StartMove.Add(mSelectedWall.EndCorner.Position);
            mMoveCornerList.Add(mSelectedWall.EndCorner);
            mSelectedWall.PickEnabled = false;
            mSelectedWall.StartCorner.PickEnabled = false;
            mSelectedWall.EndCorner.PickEnabled = false;
            for (int i = 0; i < mSelectedWall.EndCorner.Walls.Count; i++) {
                Wall _wall = mSelectedWall.EndCorner.Walls[i];
                if (!mMoveWallList.Contains(_wall)) {
                    mMoveWallList.Add(_wall);
                }
            }
            for (int i = 0; i < mMoveWallList.Count; i++) {
                Wall _wall = mMoveWallList[i];
                mMoveWallPathPointsV2List.Add(_wall.PathPointsV2);
            }
            mMoveWallDir = mSelectedWall.GetDirection();
            // Normalized because the cross product only has unit length when the wall direction is
            // horizontal and of unit length.
            mPerpendicularWallDir = Vector3.Cross(mMoveWallDir, Vector3.up);
            mPerpendicularWallDir.Normalize();
        }

        /// <summary>
        /// 检查和修正门和窗的位置
        /// </summary>
        /// <param name="corner"></param>
        protected void CheckDoorOrWinCorrect(WallCorner corner) {
            List<Wall> _walls = corner.Walls;
            List<DoorOrWindow> _needDestryList = new List<DoorOrWindow>();
            foreach (Wall _wall in _walls) {
                int count = _wall.doorOrWindowRoot.childCount;
                for (int i = 0; i < count; i++) {
                    DoorOrWindow _donw = _wall.doorOrWindowRoot.GetChild(i).GetComponent<DoorOrWindow>();
                    Vector3 _downStartPos = _donw.GetStartPos();
                    Vector3 _downEndPos = _donw.GetEndPos();
                    if (!_wall.IsPointOnWall(_downStartPos) || !_wall.IsPointOnWall(_downEndPos)) {
                        _needDestryList.Add(_donw);
                    }
                }
            }
            // Destruction waits until the scan is done, so the child-index loop above runs over an
            // unchanged set of children.
            for (int i = 0; i < _needDestryList.Count; i++) {
                CommandManager.Instance.Execute(new CmdDestroyDoorOrWin(_needDestryList[i]));
            }
            for (int i = 0; i < _walls.Count; i++) {
                Wall _wall = _walls[i];
                _wall.BuildAboutDoorOrWinsInfo();
                _wall.Build();
            }
        }

        /// <summary>
        /// Moves a corner without recording a command, for live preview and rollback. Order: set
        /// the position, build each far corner, rebuild the walls at this corner, rebuild the walls
        /// at each far corner, then build each wall and its door/window info.
        /// </summary>
        protected void SetCornerPosition(WallCorner corner,Vector3 pos) {
            corner.Position = pos;
            for (int i = 0; i < corner.Walls.Count; i++) {
                corner.Walls[i].GetAnothorCorner(corner).Build();
            }
            corner.ReBuildAllWalls();
            for (int i = 0; i < corner.Walls.Count; i++) {
                corner.Walls[i].GetAnothorCorner(corner).ReBuildAllWalls();
            }
            for (int i = 0; i < corner.Walls.Count; i++) {
                corner.Walls[i].Build();
                corner.Walls[i].BuildAboutDoorOrWinsInfo();
            }
        }

        /// <summary>
        /// Used after a move has been recorded by command: rebuilds the far corners and this
        /// corner's walls, then refreshes door/window positions instead of rebuilding their info.
        /// </summary>
        protected void BuildCornerRelateInfo(WallCorner corner) {
            for (int i = 0; i < corner.Walls.Count; i++) {
                corner.Walls[i].GetAnothorCorner(corner).Build();
            }
            corner.ReBuildAllWalls();
            for (int i = 0; i < corner.Walls.Count; i++) {
                corner.Walls[i].RefreshDoorOrWinPos();
            }
        }

        private void ProcessMoveWallCorner() {
            mCannotMove = false;

            //限制角度
            if (Input.GetKey(KeyCode.LeftShift)||Input.GetKey(KeyCode.RightShift)) {
                if (mSelectedCorner != null) {
                    Vector3 _dis= mPickedPos-mStartMovePos;
                    if (_dis.magnitude > 0.01f) {
                        mPickedPos =Util.GetFixedAnglePosition (mPickedPos,mStartMovePos);
                    }
                }
            }
            //光标
            PuttingCursor.Instance.Show(true, CursorType.HAND, mPickedPos);
            //检查交叉
            Vector3 _movePos = mPickedPos;
            // These checks see the geometry produced by the previous frame's SetCornerPosition,
            // because this frame's move happens further down.
            if (mLimitMoveCorner) {
                for (int i = 0; i < mSelectedCorner.Walls.Count; i++) {
                    // Blocked when any wall at the corner overlaps a different wall.
                    Wall _tempWall = FloorPlan.current.GetOverlapWall(mSelectedCorner.Walls[i]);
                    if (_tempWall != null && !_tempWall.Equals(mSelectedCorner.Walls[i])) {
                        mCannotMove = true;
                        break;
                    }
                }
                if (!mCannotMove) {
                    // Any intersection reported among the corner's own walls also blocks the move.
                    Dictionary<Wall, List<Vector3>> _dictionary = WallsAlgorithm.CalIntersectedInfo(mSelectedCorner.Walls);
                    if (_dictionary.Count > 0) {
                        mCannotMove = true;
                    }
                }
                // Every frame the corner's walls are recoloured, red while blocked and white
                // otherwise, so the colour follows the latest result.
                for (int i = 0; i < mSelectedCorner.Walls.Count; i++) {
                    Wall _tempWall = mSelectedCorner.Walls[i];
                    if (mCannotMove) {
                        _tempWall.SetColor(Color.red);
                    }
                    else {
                        _tempWall.SetColor(Color.white);
                    }
                }
            }
            // An adsorb corner overrides the pick, including any Shift-angle result.
            if (mAdsorbWallCorner != null) {
                _movePos = mAdsorbWallCorner.Position;
            }
            //移动
            if (Input.GetMouseButton(0)) {
                // start + delta equals _movePos. A move of 0.01 or less leaves the corner where
                // the last frame put it.
                Vector3 _deltaMovePos = _movePos - mStartMovePos;
                if (_deltaMovePos.magnitude > 0.01f) {
                    Vector3 _tempDelta = _deltaMovePos;
                    if (mSelectedCorner != null) {
                        SetCornerPosition(mSelectedCorner, mStartMovePos + _deltaMovePos);
                    }
                    _deltaMovePos = _tempDelta;
                }
            }
            //释放
            if (Input.GetMouseButtonUp(0)) {
                mLockMoveType = MoveTypes.NULL;
                for (int i = 0; i < mSelectedCorner.Walls.Count; i++) {
                    mSelectedCorner.Walls[i].PickEnabled = true;
                }
                mSelectedCorner.PickEnabled = true;
                if (mSelectedCorner!=null) {
                    // A blocked drop puts the corner back at its start position and records no
                    // command.
                    if (mCannotMove) {
                        SetCornerPosition(mSelectedCorner, mStartMovePos);
                        for (int i = 0; i < mSelectedCorner.Walls.Count; i++) {
                            Wall _wall = mSelectedCorner.Walls[i];
                            _wall.SetColor(Color.white);
                        }
                    }
                    else {
                        Selector.Instance.enabled = true;
                        // The corner is already at its new spot, so the command gets the offset
                        // from the start, e.g. start (1,0,2), now (3,0,2) → (2,0,0).
                        CmdUtil.MoveWallCornerByCmd(mSelectedCorner, mSelectedCorner.Position - mStartMovePos);
                        BuildCornerRelateInfo(mSelectedCorner);
                        List<Vector2[]> hideAreaList=new List<Vector2[]>();
                        if (mAdsorbWallCorner != null) {
                            // When the drop lands on an adsorb corner, the two corners are merged
                            // by command.
                            CmdUtil.MergeCornerByCmd(mAdsorbWallCorner, mSelectedCorner,ref hideAreaList);
                        }
                        // Cleanup and room regeneration are done as commands before Commit, so
                        // they join the same group as the move.
                        CmdUtil.CleanWrongData();
                        CmdUtil.GenerateAllRoomsByCmd();
                        CommandManager.Instance.Commit();
                        mStartMovePos = Vector3.zero;                        
                    }
                }
                // Each release returns to SelectState, whether the move was blocked or recorded.
                StateManager.Instance.ChangeState(typeof(SelectState).Name);
            }
        }

        //处理移动墙
        private void ProcessMoveWall(){
            PuttingCursor.Instance.Show(true, CursorType.HAND, mPickedPos);
            // Offset of the cursor from the pick position where the drag began.
            Vector3 _deltaMovePos = mPickedPos - mStartMovePos;
            mCannotMove = false;//标记释放 当移动墙时候标记为真，修改墙的颜色
            if (Input.GetMouseButton(0)) {
                Selector.Instance.enabled = false;                
                if (_deltaMovePos.magnitude > 0.01f && mMoveWallList.Count > 0) {
                    //计算delta在wall垂直方向的向量
                    Vector3 _projectPerpendicularVector;
                    Vector3 _tempDeltaMovePos = _deltaMovePos;
                    // Flipping does not change the projection, but it keeps mPerpendicularWallDir
                    // on the drag side, and the release checks compare against it. Example: wall
                    // along X with normal (0,0,1) and delta (3,0,-2): the angle is over 90, so the
                    // normal becomes (0,0,-1), the projection is (0,0,-2), and both corners shift
                    // by (0,0,-2). Sliding along the wall is dropped.
                    if (Vector3.Angle(_tempDeltaMovePos, mPerpendicularWallDir) >= 90) {
                        mPerpendicularWallDir = -mPerpendicularWallDir;
                    }
                    _projectPerpendicularVector = Vector3.Project(_tempDeltaMovePos, mPerpendicularWallDir);
                    // |dot| ≈ 1 means the adsorb wall is parallel; both corners are then projected
                    // onto its unbounded line, so the dragged wall lies on it.
                    if (mAdsorbWall != null && !mAdsorbWall.ID.Equals(mSelectedWall.ID)) {
                        float _cosineValue =  Mathf.Abs(Vector3.Dot(mSelectedWall.GetDirection(), mAdsorbWall.GetDirection()));
                        if (Util.IsFloat3ApproximatelyEqual(_cosineValue, 1f)) {//平行
                            SetCornerPosition(mMoveCornerList[0], mAdsorbWall.ProjectWithOutLimit(mMoveCornerList[0].Position));
                            SetCornerPosition(mMoveCornerList[1], mAdsorbWall.ProjectWithOutLimit(mMoveCornerList[1].Position));
                        }
                        else {
                            // A non-parallel adsorb wall gives the same perpendicular shift as
                            // having no adsorb wall.
                            for (int i = 0; i < mMoveCornerList.Count; i++) {
                                SetCornerPosition(mMoveCornerList[i], (mCornerPosList_StartMove[i] + _projectPerpendicularVector));
                            }                           
                        }
                    }
                    else {
                        for (int i = 0; i < mMoveCornerList.Count; i++) {
                            SetCornerPosition(mMoveCornerList[i], (mCornerPosList_StartMove[i] + _projectPerpendicularVector));
                        }                        
                    }
                    _deltaMovePos = _projectPerpendicularVector;
                }
                
            }
            // These checks run only when mLimitMoveWall is set.
            if (mLimitMoveWall) {//检查交叉
                //移动墙的检查移动
                Wall _tempWall = FloorPlan.current.GetOverlapWall(mSelectedWall);
                if (_tempWall != null && !_tempWall.Equals(mSelectedWall)) {
                    mCannotMove = true;
                }
                //防止重合
                //start
                for (int i = 0; i < mSelectedWall.StartCorner.Walls.Count; i++) {
                    _tempWall = FloorPlan.current.GetOverlapWall(mSelectedWall.StartCorner.Walls[i]);
                    if (_tempWall != null && !_tempWall.Equals(mSelectedWall.StartCorner.Walls[i])) {
                        mCannotMove = true;
                        break;
                    }
                }
                if (!mCannotMove) {//end
                    for (int i = 0; i < mSelectedWall.EndCorner.Walls.Count; i++) {
                        _tempWall = FloorPlan.current.GetOverlapWall(mSelectedWall.EndCorner.Walls[i]);
                        if (_tempWall != null && !_tempWall.Equals(mSelectedWall.EndCorner.Walls[i])) {
                            mCannotMove = true;
                            break;
                        }
                    }
                }
                //防止相交
                if (!mCannotMove) {
                    Dictionary<Wall, List<Vector3>> _intersectedPairsStart= WallsAlgorithm.CalIntersectedInfo(mSelectedWall.StartCorner.Walls);
                    if (_intersectedPairsStart.Count > 0) {
                        mCannotMove = true;
                    }
                }
                if (!mCannotMove) {
                    Dictionary<Wall, List<Vector3>> _intersectedPairsEnd = WallsAlgorithm.CalIntersectedInfo(mSelectedWall.EndCorner.Walls);
                    if (_intersectedPairsEnd.Count > 0) {
                        mCannotMove = true;
                    }
                }
                //防止有角点吸附导致墙面重合
                if (!mCannotMove) {
                    // With the limit on, any existing corner within adsorb reach of either moved
                    // corner also blocks the move.
                    WallCorner _cornerAtStart = AdsorbManager_Ex.GetAdsorbObj<WallCorner>(mMoveCornerList[0].Position);
                    WallCorner _cornerAtEnd= AdsorbManager_Ex.GetAdsorbObj<WallCorner>(mMoveCornerList[1].Position);
                    if (_cornerAtStart != null || _cornerAtEnd!=null) {
                        mCannotMove = true;
                    }
                }
                // A blocked wall is shown red; otherwise OnSelect restores its selected look.
                if (mCannotMove) {
                    mSelectedWall.SetColor(Color.red);
                }
                else {
                    mSelectedWall.OnSelect();
                }
            }
            //释放
            if (Input.GetMouseButtonUp(0)) {
                mLockMoveType = MoveTypes.NULL;
                // A blocked drop restores both corners from the saved start positions and turns
                // picking back on, with no command recorded.
                if (mCannotMove) {
                    for (int i = 0; i < mMoveCornerList.Count; i++) {
                        SetCornerPosition(mMoveCornerList[i], mCornerPosList_StartMove[i]);
                    }
                    mSelectedWall.OnSelect();
                    mSelectedWall.StartCorner.PickEnabled = true;
                    mSelectedWall.EndCorner.PickEnabled = true;
                    mSelectedWall.PickEnabled = true;
                }
                else {
                    if (mMoveCornerList.Count > 0) {//移动墙的命令
                        mStartMovePos = Vector3.zero;
                        Selector.Instance.enabled = true;
                        for (int i = 0; i < mMoveCornerList.Count; i++) {
                            // The corners are already moved, so each command carries the offset
                            // from that corner's saved start position.
                            CmdUtil.MoveWallCornerByCmd(mMoveCornerList[i], mMoveCornerList[i].Position - mCornerPosList_StartMove[i]);
                        }
                        for (int i = 0; i < mMoveCornerList.Count; i++) {
                            BuildCornerRelateInfo(mMoveCornerList[i]);
                        }
                        List<Wall> _tempWallList = new List<Wall>();
                        List<Vector2[]> hideAreaList = new List<Vector2[]>();
                        {
                            // Looks for existing corners at the dragged wall's new end positions,
                            // to merge with.
                            WallCorner _cornerAtStart = AdsorbManager_Ex.GetAdsorbObj<WallCorner>(mMoveCornerList[0].Position);
                            WallCorner _cornerAtEnd = AdsorbManager_Ex.GetAdsorbObj<WallCorner>(mMoveCornerList[1].Position);

                            if (_cornerAtStart != null) {
                                Vector3 disStart = _cornerAtStart.Position - mCornerPosList_StartMove[0];
                                disStart.Normalize();
                                float _tempV = Vector3.Dot(disStart, mPerpendicularWallDir);
                                // A found corner is kept only if the direction from that end's
                                // start position to it gives a dot with the drag normal of ≈0 (in
                                // line with the wall) or ≈1 (straight along the drag); any other
                                // direction drops it.
                                if (!Util.IsFloat3ApproximatelyEqual(_tempV, 0f) && !Util.IsFloat3ApproximatelyEqual(_tempV, 1f)) {
                                    _cornerAtStart = null;
                                }
                            }
                            
                            if (_cornerAtEnd != null) {
                                Vector3 disEnd = _cornerAtEnd.Position - mCornerPosList_StartMove[1];
                                disEnd.Normalize();
                                float _tempV = Vector3.Dot(disEnd, mPerpendicularWallDir);
                                if (!Util.IsFloat3ApproximatelyEqual(_tempV, 0f) && !Util.IsFloat3ApproximatelyEqual(_tempV, 1f)) {
                                    _cornerAtEnd = null;
                                }
                            }

                            mSelectedWall.StartCorner.PickEnabled = true;
                            mSelectedWall.EndCorner.PickEnabled = true;
                            mSelectedWall.PickEnabled = true;
                            // Only the start end snapped: merge it, then place the other end one
                            // wall length from the snapped corner along mMoveWallDir, with the
                            // sign set by whether index 0 is the wall's start corner. E.g. length
                            // 4, direction (1,0,0), snapped corner at (2,0,5) → (6,0,5).
                            if (_cornerAtStart != null && _cornerAtEnd == null) {
                                Vector3 _masterEndPos;
                                if (mMoveCornerList[0].Equals(mSelectedWall.StartCorner)) {
                                    _masterEndPos = (_cornerAtStart.Position + mMoveWallDir * mSelectedWall.Length);
                                }
                                else {
                                    _masterEndPos = (_cornerAtStart.Position - mMoveWallDir * mSelectedWall.Length);
                                }
                                _tempWallList=CmdUtil.MergeCornerByCmd(mMoveCornerList[0], _cornerAtStart,ref hideAreaList);
                                // From here the entry refers to the adsorbed corner, so room
                                // generation below collects its walls.
                                mMoveCornerList[0] = _cornerAtStart;
                                CmdUtil.MoveWallCornerByCmd(mMoveCornerList[1], _masterEndPos - mMoveCornerList[1].Position);
                                SetCornerPosition(mMoveCornerList[1],_masterEndPos);
                            }
                            else if (_cornerAtEnd != null && _cornerAtStart == null) {
                                Vector3 _masterStartPos;
                                if (mMoveCornerList[1].Equals(mSelectedWall.StartCorner)) {
                                    _masterStartPos = (_cornerAtEnd.Position+mMoveWallDir*mSelectedWall.Length);
                                }
                                else {
                                    _masterStartPos = (_cornerAtEnd.Position - mMoveWallDir * mSelectedWall.Length);
                                }
                                _tempWallList=CmdUtil.MergeCornerByCmd(mMoveCornerList[1], _cornerAtEnd,ref hideAreaList);
                                mMoveCornerList[1] = _cornerAtEnd;
                                CmdUtil.MoveWallCornerByCmd(mMoveCornerList[0], _masterStartPos - mMoveCornerList[0].Position);
                                SetCornerPosition(mMoveCornerList[0], _masterStartPos);
                            }
                            else if (_cornerAtStart != null && _cornerAtEnd != null) {
                                // Both ends snapped: when the line between the two targets has a
                                // dot of exactly 0 with the normal, both ends merge as they are.
                                Vector3 _cornerDir = _cornerAtEnd.Position - _cornerAtStart.Position;
                                _cornerDir.Normalize();
                                if ((Vector3.Dot(_cornerDir, mPerpendicularWallDir)).Equals(0)) {
                                    _tempWallList=CmdUtil.MergeCornerByCmd(mMoveCornerList[0], _cornerAtStart, ref hideAreaList);
                                    _tempWallList=CmdUtil.MergeCornerByCmd(mMoveCornerList[1], _cornerAtEnd, ref hideAreaList);
                                    mMoveCornerList[1] = _cornerAtEnd;
                                    mMoveCornerList[0] = _cornerAtStart;
                                }
                                else {
                                    //比较
                                    float _tempDisToStart = Vector3.Distance(_cornerAtStart.Position, mMoveCornerList[0].Position);
                                    float _tempDisToEnd = Vector3.Distance(_cornerAtEnd.Position, mMoveCornerList[1].Position);
                                    // Otherwise only the end nearer its target merges, and the
                                    // other end is rebuilt one wall length from it.
                                    if (_tempDisToStart > _tempDisToEnd) {
                                        Vector3 _masterStartPos;
                                        if (mMoveCornerList[1].Equals(mSelectedWall.StartCorner)) {
                                            _masterStartPos = (_cornerAtEnd.Position + mMoveWallDir * mSelectedWall.Length);
                                        }
                                        else {
                                            _masterStartPos = (_cornerAtEnd.Position - mMoveWallDir * mSelectedWall.Length);
                                        }
                                        _tempWallList=CmdUtil.MergeCornerByCmd(mMoveCornerList[1], _cornerAtEnd, ref hideAreaList);
                                        mMoveCornerList[1] = _cornerAtEnd;
                                        CmdUtil.MoveWallCornerByCmd(mMoveCornerList[0],_masterStartPos - mMoveCornerList[0].Position);
                                        SetCornerPosition(mMoveCornerList[0], _masterStartPos);
                                    }
                                    else {
                                        Vector3 _masterEndPos;
                                        if (mMoveCornerList[0].Equals(mSelectedWall.StartCorner)) {
                                            _masterEndPos = (_cornerAtStart.Position + mMoveWallDir * mSelectedWall.Length);
                                        }
                                        else {
                                            _masterEndPos = (_cornerAtStart.Position - mMoveWallDir * mSelectedWall.Length);
                                        }
                                        _tempWallList=CmdUtil.MergeCornerByCmd(mMoveCornerList[0], _cornerAtStart, ref hideAreaList);
                                        mMoveCornerList[0] = _cornerAtStart;
                                        CmdUtil.MoveWallCornerByCmd(mMoveCornerList[1], _masterEndPos - mMoveCornerList[1].Position);
                                        SetCornerPosition(mMoveCornerList[1], _masterEndPos);
                                    }
                                }
                            }
                        }
                        // Rooms are regenerated only from the walls at the final corners, then the
                        // group is committed.
                        List<Wall> _tempList = new List<Wall>();
                        for (int i = 0; i < mMoveCornerList.Count; i++) {
                            _tempList = Util.MergeList<Wall>(_tempList, mMoveCornerList[i].Walls);
                        }
                        CmdUtil.GenerateAllRoomsByCmd(_tempList);
                        CommandManager.Instance.Commit();

                        mMoveWallList.Clear();
                    }                    
                }
                // Each release returns to SelectState, blocked or not.
                StateManager.Instance.ChangeState(typeof(SelectState).Name);
            }
        }

        private void Update() {
            StateUtil.UpdateWallsTextPos();
            StateUtil.UpdatePickPos(FloorPlan.current, out mPickedInfo);
            mPickedPos = mPickedInfo.PickedPos;
            mPickedOrgPos = mPickedInfo.PickedOrgPos;

            // Snapping happens before the adsorb lookups, so adsorbing works on the snapped
            // position.
            mPickedPos = SnapPanel.Instance.SnapPosition(mPickedPos);
            mAdsorbWall = StateUtil.GetAdsorbWall(mPickedPos);
            mAdsorbWallCorner = StateUtil.GetAdsorbWallCorner(mPickedPos);

            bool _isOverGUI = GUIManager.Instance.isMouseOverAny();
            // Over the GUI the drag is not processed, alignment, cursor and adsorb state are
            // cleared, and a button release there is not handled this frame.
            if (!_isOverGUI) {
                _Update();
            }
            else {
                StateUtil.ClearAlign();
                PuttingCursor.Instance.Show(false);
                StateUtil.ResetAdsorbWall();
                StateUtil.ResetAdsorbWallCorner();
            }            
        }

        private void UpdateCursor() {
            if (mAdsorbWallCorner != null || mAdsorbWall != null) {
                PuttingCursor.Instance.Show(true, CursorType.HAND, mPickedPos);
            }
            else {
                PuttingCursor.Instance.Show(false);
            }
        }

        protected void _Update() {
            // While the selector is drawing a rectangle, the selected wall reference is dropped.
            if (Selector.Instance.drawRectangle) {
                mSelectedWall = null;
            }
            //处理光标
            UpdateCursor();
            
            if (mLockMoveType == MoveTypes.MOVECORNER) {
                // Alignment only applies to corner drags and changes mPickedPos by ref before the
                // move uses it.
                StateUtil.UpdateAlign(ref mPickedPos);
                ProcessMoveWallCorner();
            }
            // A corner release sets the type to NULL, so this branch cannot also run in the same
            // frame.
            if (mLockMoveType == MoveTypes.MOVEWALL) {
                ProcessMoveWall();
            }
        }

    }
}
