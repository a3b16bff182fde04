/*
 * Runs the wall fill tool for either a material bundle (Brush.WALL_MAT_BUNDLEID) or a prefab wall
 * bundle (Brush.WALL_PREFAB_BUNDLEID). Each frame Update refreshes and snaps the pick and finds
 * the nearby wall and corner. _Update replaces that wall with the wall under the ray when there is
 * one, highlights it, and picks a cursor and prompt. On left-button release in a perspective view,
 * the wall is converted between manual and prefab kinds as needed and re-textured in one command
 * group. Otherwise, prefab or default bundles switch to a wall-drawing state.
 */
using UnityEngine;

namespace Dranonor
{
    public class FillWallState : MonoBehaviour
    {
        Vector3 mHitNormal = Vector3.zero;
        private OrbitCamera orbit;
        //保存选中物体的信息
        PickedInfo mPickedInfo;
        //保存选中物体的位置
        Vector3 mPickedPos;
        //保存选中的物体
        BaseObject mPickedObj;
        //保存选中物体的原始位置
        Vector3 mPickedOrgPos;
        private BundleObj bundleObj;
        /// <summary>
        /// This is the wall a click would fill. Update sets it from the snapped position, and
        /// _Update may replace it with the wall under the ray.
        /// </summary>
        Wall mAdsorbWall = null;
        WallCorner mAdsorbWallCorner = null;
        /// <summary>
        /// mLastAdsorbWall is the wall currently highlighted by ProcessAdsorbWall.
        /// </summary>
        Wall mLastAdsorbWall = null;

        private void Awake()
        {
            orbit = Camera.main.GetComponent<OrbitCamera>();
        }

        private void OnEnable()
        {
            // A material bundle id takes priority. The prefab id is used only when the material id
            // is null or empty.
            if (!string.IsNullOrEmpty(Brush.WALL_MAT_BUNDLEID))
            {
                bundleObj = BundleLibrary.Instance.FindBundleObj(Brush.WALL_MAT_BUNDLEID);
                if (bundleObj.title.Equals(StraightManualWall.DefaultWallBundleObjTitle))
                {
                    // The main panel stage is set to 2 for the default wall bundle and for every
                    // prefab bundle, but not for other materials.
                    MainPanel.Instance.CurrentStage = 2;
                }
            }
            else
            {
                bundleObj = BundleLibrary.Instance.FindBundleObj(Brush.WALL_PREFAB_BUNDLEID);
                MainPanel.Instance.CurrentStage = 2;
            }

            // The toolbox stage is reset to 0 here, so the fallback in UpdateStuff opens
            // DrawNormalWallState unless the stage changes while this tool is active.
            ToolBoxPanel.Instance.CurrentStage = 0;
            Selector.Instance.ClearSelection();
            Selector.Instance.enabled = false;
            DragIcon.Instance.AllowedIconOutside = true;
            DragIcon.Instance.ShowIcon(true, bundleObj);
            // This is paired with ClearRegisterEvent in OnDisable.
            StateUtil.InitRegisterEvent();
        }

        private void OnDisable()
        {
            // The local highlight is removed before the selector is re-enabled and cleared, so no
            // wall keeps a hover highlight.
            ResetAdsorbWall();

            StateUtil.ClearRegisterEvent();
            DragIcon.Instance.ShowIcon(false);
            bundleObj = null;
            PuttingCursor.Instance.Show(false);
            Selector.Instance.enabled = true;
            PromptPanel.Instance.HidePanel();
            Selector.Instance.ClearSelection();
        }

        private void Update()
        {
            // 更新目标捕获位置
            StateUtil.UpdatePickPos(FloorPlan.current, out mPickedInfo);
            mPickedPos = mPickedInfo.PickedPos;
            mPickedOrgPos = mPickedInfo.PickedOrgPos;
            mPickedObj = mPickedInfo.PickedObj;
            mHitNormal = mPickedInfo.PickedNormal;

            // 捕获墙，墙节点之间吸附对齐
            mPickedPos = SnapPanel.Instance.SnapPosition(mPickedPos);
            // The nearby wall and corner are found from the snapped position, not the raw hit.
            mAdsorbWall = StateUtil.GetAdsorbWall(mPickedPos);
            mAdsorbWallCorner = StateUtil.GetAdsorbWallCorner(mPickedPos);

            bool overAny = GUIManager.Instance.isMouseOverAny();
            if (!overAny)
            {
                _Update();
            }
            else
            {
                // Over a panel, the alignment guides, the cursor and StateUtil's wall and corner
                // highlights are cleared.
                StateUtil.ClearAlign();
                PuttingCursor.Instance.Show(false);
                StateUtil.ResetAdsorbWall();
                StateUtil.ResetAdsorbWallCorner();
            }

            //检查选中状态并返回
            if (StateUtil.CheckReturnSelectState())
            {
                return;
            }
        }

        //自动吸附墙（罩在墙上的白色亮框）
        private void ProcessAdsorbWall(Wall adsorbWall, FloorPlan floorPlan)
        {
            //如果吸附墙为空，重置墙状态，设置材质为非选中状态，原来为选中状态
            if (adsorbWall == null)
            {
                ResetAdsorbWall();
                return;
            }
            //如果吸附墙地址改变
            if (!adsorbWall.Equals(mLastAdsorbWall))
            {
                //即重置墙状态，设置之前墙为非选中状态
                ResetAdsorbWall();
                //原来墙没有选取的情况下，设置墙状态为选中，显示白色亮边框
                if (!Selector.Instance.IsSelected(adsorbWall.gameObject))
                {
                    adsorbWall.OnSelect();
                }

                //更改类成员当前墙
                mLastAdsorbWall = adsorbWall;
            }
        }

        private void ResetAdsorbWall()
        {
            //如果上一个墙对象不为空，并且需要刷新，
            //判断墙是否选中，选中的话取消选中状态，去掉白色亮边框
            if (mLastAdsorbWall != null)
            {
                if (!Selector.Instance.IsSelected(mLastAdsorbWall.gameObject))
                {
                    mLastAdsorbWall.OnDeselect();
                }
                mLastAdsorbWall = null;
            }
        }

        protected void _Update()
        {
            ////鼠标射线碰撞物体赋值给当前值吸附墙
            if (mPickedObj != null && mPickedObj is Wall)
            {
                // A wall under the ray takes precedence over the nearby wall found from the
                // snapped position. When the ray misses walls, that nearby wall is kept.
                mAdsorbWall = mPickedObj.GetComponent<Wall>();
                // When the component's type name contains "Sub", its parent wall is used instead,
                // so the whole wall gets filled.
                if (mAdsorbWall.GetType().Name.IndexOf("Sub") != -1)
                {
                    mAdsorbWall = mAdsorbWall.ParentObject as Wall;
                }
            }
            ProcessAdsorbWall(mAdsorbWall, FloorPlan.current);
            PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.StartClickMesg));
            // In an orthographic view a click never fills, because UpdateStuff requires a
            // perspective camera. The cursors here only show what drawing would do: a magnet near
            // a corner, an insert on a wall, otherwise a pen.
            if (Global.mainCamera.orthographic)
            {
                if (Brush.WALL_PREFAB_BUNDLEID != string.Empty)//预制件墙体
                {
                    if (mAdsorbWallCorner != null)
                    {
                        PuttingCursor.Instance.Show(true, CursorType.MAGNET, mPickedOrgPos);
                    }
                    else if (mPickedObj != null)
                    {
                        if (mPickedObj.GetComponent<Wall>() != null)//射线碰撞到墙
                        {
                            PuttingCursor.Instance.Show(true, CursorType.INSERT, mPickedOrgPos);//墙体加锚节点
                        }
                        else
                        {
                            PuttingCursor.Instance.Show(true, CursorType.PEN, mPickedOrgPos);//钢笔
                        }
                    }
                    else
                    {
                        PuttingCursor.Instance.Show(true, CursorType.PEN, mPickedOrgPos);
                    }
                }
                else
                {
                    PuttingCursor.Instance.Show(true, CursorType.PEN, mPickedOrgPos);
                }
            }
            else
            {
                // In perspective, a wall under the ray shows the fill-wall cursor for both bundle
                // kinds, each with its own prompt.
                if (Brush.WALL_PREFAB_BUNDLEID != string.Empty)//预制件墙体
                {
                    if (mPickedObj != null)
                    {
                        if (mPickedObj.GetComponent<Wall>() != null)
                        {
                            PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.FillPrefabWallMesg));
                            PuttingCursor.Instance.Show(true, CursorType.FILLWALL, mPickedOrgPos);//墙体
                        }
                        else
                        {
                            PuttingCursor.Instance.Show(true, CursorType.PEN, mPickedOrgPos);//钢笔
                        }
                    }
                    else
                    {
                        PuttingCursor.Instance.Show(true, CursorType.PEN, mPickedOrgPos);
                    }
                }
                else
                {
                    if (mPickedObj != null)
                    {
                        if (mPickedObj.GetComponent<Wall>() != null)
                        {
                            PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.FillMatWallMesg));
                            PuttingCursor.Instance.Show(true, CursorType.FILLWALL, mPickedOrgPos);//墙体
                        }
                        else if (bundleObj.id.Equals(StraightManualWall.DefaultWallBundleID))
                        {
                            PuttingCursor.Instance.Show(true, CursorType.PEN, mPickedOrgPos);//钢笔
                        }
                        else
                        {
                            PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.NotFillMatWallMesg));
                            PuttingCursor.Instance.Show(true, CursorType.UNFILL, mPickedOrgPos);//不可填充
                        }
                    }
                    else if (!bundleObj.id.Equals(StraightManualWall.DefaultWallBundleID))
                    {
                        PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.NotFillMatWallMesg));
                        PuttingCursor.Instance.Show(true, CursorType.UNFILL, mPickedOrgPos);//不可填充
                    }
                    else
                    {
                        PuttingCursor.Instance.Show(true, CursorType.PEN, mPickedOrgPos);//钢笔
                    }
                }
            }

            //如果点击鼠标左键，填充墙材质
            if (Input.GetMouseButtonUp(0))
            {
                UpdateStuff();
            }
        }

        protected void UpdateStuff()
        {
            if (bundleObj == null)
            {
                return;
            }

            Wall wall = mAdsorbWall;

            // Filling needs both a wall and a perspective view. In an orthographic view a click on
            // a wall falls through to the drawing branch.
            if (wall != null && !Global.mainCamera.orthographic)
            {
                // All conversion and decoration commands below run inside one named group that is
                // committed together.
                CommandManager.Instance.Begin("Fill Wall Mat");

                if (!string.IsNullOrEmpty(Brush.WALL_MAT_BUNDLEID))
                {
                    StraightWallDecorateParam para;
                    //如果选择的是预制件墙体，填充材质的墙体也必须是自定义墙体
                    if (wall is PrefabWall)
                    {
                        // A prefab wall is first converted to a manual wall. Its result replaces
                        // wall, so every later step works on the new wall object.
                        CmdChangeToManualWall cmdChangeToManualWall = new CmdChangeToManualWall(wall);
                        CommandManager.Instance.Execute(cmdChangeToManualWall);
                        wall = cmdChangeToManualWall.GetResult();
                        para = (wall as StraightManualWall).GetDecorateParam() as StraightWallDecorateParam;
                        //解决默认墙不显示问题，切换为手动墙时设置墙的材质为默认白材质
                        para.RightTexBundleID = bundleObj.id;
                        para.LeftTexBundleID = bundleObj.id;
                    }
                    else
                    {
                        para = (wall as StraightManualWall).GetDecorateParam() as StraightWallDecorateParam;

                        //判断鼠标的射线碰撞到墙的那个面上，用墙方向和鼠标命中法线的叉积判断
                        Vector3 dir = Vector3.Cross(wall.GetDirection(), mHitNormal);
                        if (Util.IsVector3ApproximatelyEqual(dir, Vector3.up))
                        {
                            para.RightTexBundleID = bundleObj.id;
                        }
                        else if (Util.IsVector3ApproximatelyEqual(dir, Vector3.down))
                        {
                            para.LeftTexBundleID = bundleObj.id;
                        }
                    }

                    CmdChangeWallDecorate cmd = new CmdChangeWallDecorate(wall, para);
                    CommandManager.Instance.Execute(cmd);
                }
                else if (!string.IsNullOrEmpty(Brush.WALL_PREFAB_BUNDLEID))
                {
                    // A manual wall is first converted to a prefab wall using the bundle. The type
                    // command then runs on the converted wall, and on a prefab wall directly.
                    if (!(wall is PrefabWall))
                    {
                        StraightManualWall mWall = wall as StraightManualWall;
                        CmdChangeToPrefabWall cmdChangeToPrefabWall = new CmdChangeToPrefabWall(mWall, bundleObj.id);
                        CommandManager.Instance.Execute(cmdChangeToPrefabWall);
                        wall = cmdChangeToPrefabWall.GetResult();
                    }
                    CmdChangePrefabWallType cmdChangePrefabWallType = new CmdChangePrefabWallType(wall as PrefabWall, bundleObj.id);
                    CommandManager.Instance.Execute(cmdChangePrefabWallType);
                }

                CommandManager.Instance.Commit();

                DragIcon.Instance.ShowIcon(false);
            }
            else if (Brush.WALL_PREFAB_BUNDLEID != string.Empty || bundleObj.id.Equals(StraightManualWall.DefaultWallBundleID))
            {
                // Stage 0 maps to normal walls, 1 to closed walls and 2 to rectangle walls. Any
                // other stage value does nothing.
                switch (ToolBoxPanel.Instance.CurrentStage)
                {
                    case 0:
                        StateManager.Instance.ChangeState("DrawNormalWallState", "true");
                        break;
                    case 1:
                        StateManager.Instance.ChangeState("DrawClosedWallState", "true");
                        break;
                    case 2:
                        StateManager.Instance.ChangeState("DrawRectWallState", "true");
                        break;
                }
            }
        }

    }
}
