/*
 * Drags the first selected 3D text while the left button is held, and on release pushes a move
 * command keyed by the text's ID and switches to the select state. Each frame the pick position is
 * snapped, and its offset from the start pick is added to the text's start position.
 */
using UnityEngine;
namespace Dranonor
{
public class MoveText3DState : MonoBehaviour
{
	private PickedInfo mPickedInfo;
		
	private Vector3 mPickedPos;
	private Vector3 mPickedOrgPos;
	
	private Vector3 mRouteOldPos;
	private Text3D mMovingText;
	

	#region for Move
	private Vector3 mStartMovePos;
	private Vector3 mMoveOffset;	
	#endregion		
	
	public MoveText3DState()
	{		
	}
	private void OnEnable() {
		Selector.Instance.Snapshot();
		StateUtil.UpdatePickPos(FloorPlan.current, out mPickedInfo);
		mPickedPos = mPickedInfo.PickedPos;
		mPickedOrgPos = mPickedInfo.PickedOrgPos;
		mStartMovePos = mPickedPos;
		
		Text3D text = Selector.Instance.SelectedList[0].GetComponent<Text3D>();
		mMovingText = text;
		// Kept fixed for the drag, so each frame's offset from the start pick replaces the
		// previous one instead of adding to it.
		mRouteOldPos = mMovingText.GetPosition();		
		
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
			
		// While the mouse is over GUI, nothing moves and a release there does not end the drag.
		if(!isOverAny) 
			_Update();
		else
		{
			PuttingCursor.Instance.Show(false);
		}
	}
	
	private void UpdateCursor()
	{
		if(mMovingText != null)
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
		mMovingText.SetPosition(mRouteOldPos + mMoveOffset);
		if(Input.GetMouseButtonUp(0)) {
			CommandManager.Instance.Push(new CmdMove3DText(mMovingText.ID, mMoveOffset));
			StateManager.Instance.ChangeState(typeof(SelectState).Name);
		}
	}
	#endregion
	
	
	
}
}
