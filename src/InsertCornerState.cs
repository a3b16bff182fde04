/*
 * Runs the insert-corner tool. Each frame it refreshes and snaps the pick and finds the nearby
 * wall and wall corner. When no corner is nearby, it highlights the wall, updates alignment guides
 * and shows an insert cursor. A left press then splits the wall at the projected point and
 * regenerates rooms in one command group. A short right click or Escape returns to SelectState.
 */
using UnityEngine;

namespace Dranonor
{
    public class InsertCornerState : MonoBehaviour
    {
        PickedInfo mPickedInfo;
        //保存选中物体的位置
        Vector3 mPickedPos;
        //保存选中物体的原始位置
        Vector3 mPickedOrgPos;
        Wall mAdsorbWall = null;
        WallCorner mAdsorbWallCorner = null;
        //记录鼠标点击的位置
        Vector3 mMouseDownPos = Vector3.zero;
        private void OnEnable()
        {
            Selector.Instance.enabled = false;
            PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.InsertCornerMesg));
            // This is paired with ClearRegisterEvent in OnDisable, which also removes the prompt
            // and the alignment guides.
            StateUtil.InitRegisterEvent();
        }

        private void OnDisable()
        {
            Selector.Instance.enabled = true;
            StateUtil.ClearRegisterEvent();
            PromptPanel.Instance.HidePanel();
            StateUtil.ClearAlign();
        }

        private void Update()
        {
            //射线碰撞到物体获取对应的属性
            StateUtil.UpdatePickPos(FloorPlan.current, out mPickedInfo);
            mPickedPos = mPickedInfo.PickedPos;
            mPickedOrgPos = mPickedInfo.PickedOrgPos;
            mPickedPos = SnapPanel.Instance.SnapPosition(mPickedPos);
            mAdsorbWall = StateUtil.GetAdsorbWall(mPickedPos);
            mAdsorbWallCorner = StateUtil.GetAdsorbWallCorner(mPickedPos);

            bool overAny = GUIManager.Instance.isMouseOverAny();
            if (!overAny)
            {
                _Update();
            }
            else
            {
                StateUtil.ClearAlign();
                PuttingCursor.Instance.Show(false);
                // Over a panel, StateUtil's wall highlight is reset while any corner highlight is
                // left as it is.
                StateUtil.ResetAdsorbWall();
            }
        }

        //显示锚点图标
        //光标为锚点图标：鼠标射线碰撞到墙体上，并且鼠标射线碰撞到的物体不是墙的角节点，显示锚点光标
        //其他情况，不显示光标
        private void UpdateCursor()
        {
            // The insert cursor needs a nearby wall and no nearby corner, because inserting on top
            // of an existing corner is not allowed.
            if ((mAdsorbWall != null) && (mAdsorbWallCorner == null))
            {
                PuttingCursor.Instance.Show(true, CursorType.INSERT, mPickedOrgPos);
            }
            else
            {
                PuttingCursor.Instance.Show(false);
            }
        }

        //非状态下Update方法均调用此方法
        protected void _Update()
        {
            //如果射线碰撞到墙的角节点对象不为空，设置当前墙加亮状态，改变材质颜色，原来地址的墙设置为非加亮状态
            StateUtil.ProcessAdsorbWallCorner(mAdsorbWallCorner, FloorPlan.current);
            //如果鼠标射线碰撞到角节点上并且射线碰撞到的墙不为空，设置当前碰撞墙加亮状态，改变材质颜色，原来地址的墙非加亮状态
            if (mAdsorbWallCorner == null)
            {
                StateUtil.ProcessAdsorbWall(mAdsorbWall, FloorPlan.current);
            }
            //如果鼠标射线未碰撞到墙体角节点，拖动量尺/对齐线
            if (mAdsorbWallCorner == null)
            {
                // Alignment may adjust mPickedPos, which ProcessInsertCorner later projects onto
                // the wall.
                StateUtil.UpdateAlign(ref mPickedPos);
            }
            else
            {
                StateUtil.ClearAlign();
            }

            // The cursor is updated after highlighting and alignment, so it matches the corner and
            // wall found this frame.
            UpdateCursor();

            //如果鼠标射线未碰撞到墙体角节点，可以插入墙的角，使角连接的两个墙体角度改变
            if (mAdsorbWallCorner == null)
            {
                //找碰撞墙后点击左键的插入墙的方式
                ProcessInsertCorner();
            }

            //鼠标右键按下
            if (Input.GetMouseButtonDown(1))
            {
                mMouseDownPos = Input.mousePosition;
            }

            //如果在拖动量尺/对齐线/删除量尺，不会执行到这里,两个位置相差100，相当于拖动
            if (Input.GetMouseButtonUp(1) && Vector3.Distance(mMouseDownPos, Input.mousePosition) < 100)
            {
                PuttingCursor.Instance.Show(false);
                StateManager.Instance.ChangeState(typeof(SelectState).Name);

            }

            // 监听Esc按键
            // 按下Esc键，设置PuttingCursor为不显示状态，跳回设置对象状态
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                PuttingCursor.Instance.Show(false);
                StateManager.Instance.ChangeState(typeof(SelectState).Name);
            }
        }

        //左击选中墙体插入角节点，此时鼠标射线未选中墙体角节点
        private void ProcessInsertCorner()
        {
            //如果左键按钮被按下，并且墙不为空，墙角点为空。
            if ((Input.GetMouseButtonDown(0)) && (mAdsorbWall != null) && (mAdsorbWallCorner == null))
            {
                //点击到墙上的位置重新赋值给鼠标点击位置，矫正碰撞点位置
                mPickedPos = mAdsorbWall.Project(mPickedPos);

                CommandManager.Instance.Begin("Add Wall Corner");

                System.Collections.Generic.List<Vector2[]> oldArcDatas = new System.Collections.Generic.List<Vector2[]>();
                oldArcDatas.Add(mAdsorbWall.PathPointsV2);

                //将墙分割压入命令执行栈中，会将原墙体在射线碰撞点进行分割为两个墙体，碰撞到墙对象变为左侧墙部分
                CmdSplitWall cmd = new CmdSplitWall(mAdsorbWall, mPickedPos);
                CommandManager.Instance.Execute(cmd);
                //更新场景中的墙间的房间
                CmdUtil.GenerateAllRoomsByCmd();

                CommandManager.Instance.Commit();
            }
        }//ProcessInsertCorner
    }
}
