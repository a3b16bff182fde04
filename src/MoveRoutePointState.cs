/*
 * Drags one point of a route while the left button is held, rebuilding the route each frame, and
 * records the move as an undoable command on release. OnEnable takes the first selected LoftPoint,
 * its parent Loft, the pick position and the point's start position. Each frame, the snapped pick
 * offset from the start pick is added to that start position.
 */
using UnityEngine;

namespace Dranonor
{
public class MoveRoutePointState : MonoBehaviour 
	{
		private PickedInfo mPickedInfo;
		
		private Vector3 mPickedPos;
		private Vector3 mPickedOrgPos;
		
		private Vector3 mRouteOldPos;
		private LoftPoint mMovingLoftPoint;
		private Loft mMovingRoute;
		

		#region for Move
		private Vector3 mStartMovePos;
		private Vector3 mMoveOffset;	
		#endregion		
		
		public MoveRoutePointState(){		
		}
		private void OnEnable() {
			Selector.Instance.Snapshot();
			StateUtil.UpdatePickPos(FloorPlan.current, out mPickedInfo);
			mPickedPos = mPickedInfo.PickedPos;
			mPickedOrgPos = mPickedInfo.PickedOrgPos;
		
			mStartMovePos = mPickedPos;			
			
			LoftPoint obj = Selector.Instance.SelectedList[0].GetComponent<LoftPoint>();
			
			mMovingRoute = obj.ParentObject as Loft;
			// Picking on the route stays off for the whole drag and is restored only in the
			// release branch of _Update.
			mMovingRoute.PickEnabled = false;
			mMovingLoftPoint = obj;
			mRouteOldPos = obj.GetPosition();
			StateUtil.InitRegisterEvent();
		}
		
		private void OnDisable() {
			PuttingCursor.Instance.Show(false);
			StateUtil.ClearRegisterEvent();
		}
		
		private void Update() {
			StateUtil.UpdatePickPos(FloorPlan.current, out mPickedInfo);
			mPickedPos = mPickedInfo.PickedPos;
			mPickedOrgPos = mPickedInfo.PickedOrgPos;
			
			mPickedPos = SnapPanel.Instance.SnapPosition( mPickedPos );
			
			bool isOverAny = GUIManager.Instance.isMouseOverAny();
			
			// While the mouse is over GUI, the point does not move and a release there does not
			// end the drag.
			if(!isOverAny) 
				_Update();
			else
			{
				PuttingCursor.Instance.Show(false);
			}
		}
		
		private void UpdateCursor()
		{
			if(mMovingLoftPoint != null)
			{
				PuttingCursor.Instance.Show(true, CursorType.HAND, mPickedPos);
			}
			else
			{
				PuttingCursor.Instance.Show(false);
			}
		}
		
		#region _Update
		protected void _Update() {
			UpdateCursor();
			
			mMoveOffset = mPickedPos - mStartMovePos;
			mMovingLoftPoint.SetPosition(mRouteOldPos + mMoveOffset);
			// Build runs every frame so the route follows the point while dragging.
			mMovingRoute.Build();
			if(Input.GetMouseButtonUp(0)) {
				mMovingRoute.PickEnabled = true;
				
				CommandManager.Instance.Push(new CmdMoveLoftPoint(mMovingLoftPoint, mMoveOffset));
				StateManager.Instance.ChangeState(typeof(SelectState).Name);
								
				// 편집 미니메뉴의 위치 갱신
				MiniMenu.Instance.UpdateWorldPos();
			}
		}
		#endregion
		
		
		
	}
}
