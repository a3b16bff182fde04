/*
 * Drags a whole route by moving its transform while the left button is held, then records the net
 * offset as an undoable command and switches to the select state. OnEnable stores the start pick
 * and the route's start position, and each frame the snapped pick position minus the start pick
 * gives the offset added to that position.
 */
using UnityEngine;

namespace Dranonor
{
	public class MoveRouteState : MonoBehaviour
	{
		private PickedInfo mPickedInfo;
		
		private Vector3 mPickedPos;
		private Vector3 mPickedOrgPos;
		
		private Vector3 mRouteOldPos;
		private Loft mMovingRoute;
		

		#region for Move
		private Vector3 mStartMovePos;
		private Vector3 mMoveOffset;	
		#endregion		
		
		public MoveRouteState(){		
		}
		private void OnEnable() {
			Selector.Instance.Snapshot();
			StateUtil.UpdatePickPos(FloorPlan.current, out mPickedInfo);
			mPickedPos = mPickedInfo.PickedPos;
			mPickedOrgPos = mPickedInfo.PickedOrgPos;
		
			mStartMovePos = mPickedPos;
			
			
			Loft loft = Selector.Instance.SelectedList[0].GetComponent<Loft>();
			
			mMovingRoute = loft;
			// Offsets are added to this fixed start position, not the current one, so they do not
			// add up across frames.
			mRouteOldPos = mMovingRoute.transform.position;
			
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
			
			if(!isOverAny) 
				_Update();
			else if(Input.GetMouseButtonUp(0))
			{
				// A release over GUI reuses the last offset: with start pick (0,0,0) and offset
				// (2,0,1), mPickedPos becomes (2,0,1), so _Update leaves the route in place and
				// commits.
				mPickedPos = mStartMovePos + mMoveOffset;
				_Update();
			}
			else
			{
				PuttingCursor.Instance.Show(false);
			}
		}
		
		private void UpdateCursor()
		{
			if(mMovingRoute != null)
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
			mMovingRoute.transform.position = mRouteOldPos + mMoveOffset;
			if(Input.GetMouseButtonUp(0)) {
				// 드래그 앤 드롭이 시작할때의 위치를 mRouteOldPos변수에 보관하고 있다가
				// 현재 드래그 앤 드롭후 위치에서 더해지면 원하는 위치를 얻을 수 있다
				
				CommandManager.Instance.Push(new CmdMoveRoute(mMovingRoute, mMoveOffset));
				StateManager.Instance.ChangeState(typeof(SelectState).Name);
				
				// 편집 미니메뉴의 위치 갱신
				MiniMenu.Instance.UpdateWorldPos();
			}
		}
		#endregion
		
		
		
	}
}
