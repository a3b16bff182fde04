/*
 * Moves the selected door or window along walls. OnEnable records its position, wall and decorate
 * parameters, then detaches it and rebuilds that wall. Each frame, Update picks a snapped position
 * and the shown wall under it, and UpdateDoorOrWinPos parents the item to that wall and projects
 * it onto the wall. On left-button release, the item is either restored to its old wall when no
 * wall was reached, or placed on the target wall with a CmdMoveDoorOrWin pushed. The state then
 * returns to SelectState.
 */
using UnityEngine;

namespace Dranonor
{

  public class EditDoorOrWinState : MonoBehaviour {
  private Vector3 mSeledOldPos;
  private Wall mOldWall;
  private DoorOrWinDecorateParam mOldDoorOrWinParam;
  protected DoorOrWindow mCurAdsorbDoorOrWin = null;
  protected Wall mSelectedWall;
  protected DoorOrWindow mSelectedDoorOrWin;
  private PickedInfo mPickedInfo;
  private Vector3 mPickedPos;
  private Vector3 mPickedOrgPos;
  private Wall mAdsorbWall;
  private Vector3 mHitNormal;
  // Use this for initialization
  void OnEnable () {
		Selector.Instance.enabled = false;
		// At least one object must be selected. The first one must carry a DoorOrWindow, or an
		// exception is thrown.
		DoorOrWindow selItem = Selector.Instance.SelectedList[0].GetComponent<DoorOrWindow>();
      if (selItem != null)
        mSelectedDoorOrWin = selItem;
      else
        throw new System.Exception("current select obj is not doorOrWin!");
      mSeledOldPos = mSelectedDoorOrWin.transform.position;
		mOldWall = mSelectedDoorOrWin.ParentObject.GetComponent<Wall>();
		mSelectedDoorOrWin.PickEnabled = false;
		mOldDoorOrWinParam = selItem.GetDecorateParam();
		// The item is detached first, so the old wall's door and window info and mesh are rebuilt
		// without it, and the wall is switched to the camera's 2D/3D mode.
		mSelectedDoorOrWin.ParentObject = null;
      mOldWall.BuildAboutDoorOrWinsInfo();
      mOldWall.Build();
      mOldWall.Switch3D(!Global.mainCamera.orthographic);
      StateUtil.InitRegisterEvent();
  }

  void OnDisable() {
	    Selector.Instance.enabled = true;
	    PuttingCursor.Instance.Show(false);
	    StateUtil.ClearRegisterEvent ();
	    StateUtil.ResetAdsorbWall ();
	  }

	  // Update is called once per frame
	  void Update () {
	    StateUtil.UpdatePickPos(FloorPlan.current, out mPickedInfo);
	    mPickedPos = mPickedInfo.PickedPos;
	    mPickedOrgPos = mPickedInfo.PickedOrgPos;
	    mHitNormal = mPickedInfo.PickedNormal;
	    mPickedPos = SnapPanel.Instance.SnapPosition(mPickedPos);
	    mAdsorbWall = StateUtil.GetAdsorbWall (mPickedPos);
	    // Walls that are not shown are not valid targets.
	    if (mAdsorbWall != null && !mAdsorbWall.IsShown)
        mAdsorbWall = null;
		bool handle = GUIManager.Instance.isMouseOverAny ();
	    if (!handle) {
	      _Update ();
		} else {
	      StateUtil.ClearAlign();
	      PuttingCursor.Instance.Show(false);
	      StateUtil.ResetAdsorbWall ();
	    }
	  }

	  protected void _Update() {
	    EditDoorUpdate ();
	  }



    private void UpdateDoorOrWinPos() {
    if (mAdsorbWall != null) {
      mSelectedDoorOrWin.ParentObject = mAdsorbWall;
    }
    // With no wall under the pointer, the item follows the last wall it was parented to. Until the
    // first wall is hovered, ParentObject is null from OnEnable, so nothing moves.
    Wall targetWall = (mAdsorbWall == null) ? mSelectedDoorOrWin.ParentObject as Wall : mAdsorbWall;
    if(targetWall != null)
    {
       Vector3 targetPos;
       // In perspective, the point is pushed half the wall thickness along the hit normal so the
       // item sits on the wall face. In orthographic view the plain projection is used.
       if (Camera.main.orthographic)
         targetPos = targetWall.Project(mPickedPos);
       else
         targetPos = targetWall.Project(mPickedPos) + mHitNormal * targetWall.Thick / 2;
           PuttingCursor.Instance.Show(true, CursorType.HAND, targetPos);
           mSelectedDoorOrWin.Position = targetPos;
    }
  }

  private void EditDoorUpdate() {
    UpdateDoorOrWinPos();
    if (Input.GetMouseButtonUp(0)) {
      if (mSelectedDoorOrWin != null) {
        Wall targetWall = (mAdsorbWall == null) ? mSelectedDoorOrWin.ParentObject as Wall : mAdsorbWall;
        // No target means the pointer never reached a shown wall, so parameters, parent, position
        // and the old wall are all restored.
        if (targetWall == null) {
          mSelectedDoorOrWin.SetDecorateParam(mOldDoorOrWinParam);
          mSelectedDoorOrWin.ParentObject = mOldWall;
          mSelectedDoorOrWin.Position = mSeledOldPos;
          mOldWall.BuildAboutDoorOrWinsInfo();
          mOldWall.Build();
          mSelectedDoorOrWin.PickEnabled = true;
        } else {
          // The final position is the plain projection without the normal offset. The command
          // stores the move from the old position and the old and new walls.
          mSelectedDoorOrWin.Position = targetWall.Project(mPickedPos);
          CmdMoveDoorOrWin cmd = new CmdMoveDoorOrWin(mSelectedDoorOrWin, 
            mSelectedDoorOrWin.transform.position - mSeledOldPos,
            mOldWall,
            targetWall);
          mSelectedDoorOrWin.ParentObject = targetWall;
          targetWall.BuildAboutDoorOrWinsInfo();
          targetWall.Build();
          // Pushed rather than executed, since the move has already been applied above.
          CommandManager.Instance.Push(cmd);
          mSelectedDoorOrWin.PickEnabled = true;
        }

      }
      mSelectedDoorOrWin = null;
      StateManager.Instance.ChangeState(typeof(SelectState).Name);
    }
  }
}
}
