/*
 * Deletes wall corners or walls under the mouse. Each frame the snapped pick position is matched
 * against nearby walls and corners, and the cursor changes to show what would be erased. A
 * left-button release deletes it and regenerates rooms in the same command group. While the state
 * is active the selector is disabled and the mini menu hidden; a right-click without much
 * movement, or Escape, returns to SelectState.
 */
using UnityEngine;
namespace Dranonor
{
    public class DelWallState : MonoBehaviour
    {
        PickedInfo mPickedInfo;
        private Vector3 mPickedPos, mPickedOrgPos;
        private Wall mAdsorbWall = null;


        private WallCorner mAdsorbWallCorner = null;

        Vector3 mMouseDownPos = Vector3.zero;

        void OnEnable()
        {
            Selector.Instance.Snapshot();

            Selector.Instance.enabled = false;

            MiniMenu.Instance.Show(false);

            StateUtil.InitRegisterEvent();

            PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.DelWallMesg));
        }
        void OnDisable()
        {
            StateUtil.ClearRegisterEvent();

            Selector.Instance.enabled = true;

            MiniMenu.Instance.Show(true);

            PromptPanel.Instance.HidePanel();
        }

        /// <summary>
        /// A corner under the cursor takes priority over a wall. With more than one object
        /// selected, the whole wall selection is deleted instead of the wall under the cursor. In
        /// every case rooms are regenerated inside the same command group, so the deletion and the
        /// room update form one step.
        /// </summary>
        private void ProcessDel()
        {
            if (mAdsorbWallCorner != null)
            {
                CommandManager.Instance.Begin("Del Wall");
                CommandManager.Instance.Execute(new CmdDestroyWallCorner(mAdsorbWallCorner));
                CmdUtil.GenerateAllRoomsByCmd();
                CommandManager.Instance.Commit();
            }
            else if (mAdsorbWall != null)
            {
                CommandManager.Instance.Begin("Del Wall");
                if (Selector.Instance.SelectedList.Count > 1)
                {
                    CommandManager.Instance.Execute(new CmdDestroyWallSelection());
                }
                else
                {
                    CommandManager.Instance.Execute(new CmdDestroyWall(mAdsorbWall));
                }
                CmdUtil.GenerateAllRoomsByCmd();
                CommandManager.Instance.Commit();
            }
        }
        // Update is called once per frame
        void Update()
        {
            StateUtil.UpdatePickPos(FloorPlan.current, out mPickedInfo);

            mPickedPos = mPickedInfo.PickedPos;
            mPickedOrgPos = mPickedInfo.PickedOrgPos;
            mPickedPos = SnapPanel.Instance.SnapPosition(mPickedPos);
            mAdsorbWall = StateUtil.GetAdsorbWall(mPickedPos);
            mAdsorbWallCorner = StateUtil.GetAdsorbWallCorner(mPickedPos);


            bool overGUI = GUIManager.Instance.isMouseOverAny();

            if (!overGUI)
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

            // The right button returns to SelectState only when it is released within 100 pixels
            // of where it was pressed.
            if (Input.GetMouseButtonDown(1))
            {
                mMouseDownPos = Input.mousePosition;
            }

            if (Input.GetMouseButtonUp(1) && Vector3.Distance(mMouseDownPos, Input.mousePosition) < 100)
            {
                PuttingCursor.Instance.Show(false);
                StateManager.Instance.ChangeState(typeof(SelectState).Name);
                
            }
            //according to esc back to selected state
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                PuttingCursor.Instance.Show(false);
                StateManager.Instance.ChangeState(typeof(SelectState).Name);

            }
        }

        /// <summary>
        /// The cursor shows a corner eraser, a wall eraser or an eraser with no target, checked in
        /// that order.
        /// </summary>
        void UpdateCursor()
        {
            if (mAdsorbWallCorner != null)
            {
                PuttingCursor.Instance.Show(true, CursorType.ERASERCORNER, mPickedPos);
            }
            else if (mAdsorbWall != null)
            {
                PuttingCursor.Instance.Show(true, CursorType.ERASERWALL, mPickedPos);
            }
            else
            {
                PuttingCursor.Instance.Show(true, CursorType.UNERASER, mPickedPos);
            }


        }

        /// <summary>
        /// Nothing happens while the selector is drawing a selection rectangle. The corner
        /// highlight is handled first, and the wall highlight only when no corner is under the
        /// cursor, matching the priority in ProcessDel.
        /// </summary>
        protected void _Update()
        {
            // drag to ensure to del one wall
            if (Selector.Instance.drawRectangle)
                return;
            UpdateCursor();
            StateUtil.ProcessAdsorbWallCorner(mAdsorbWallCorner, FloorPlan.current);
            if (mAdsorbWallCorner == null)
            {
                StateUtil.ProcessAdsorbWall(mAdsorbWall, FloorPlan.current);
            }

            if (Input.GetMouseButtonUp(0))
            {
                ProcessDel();
            }
        }

    }
}
