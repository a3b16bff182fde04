/*
 * Lets the user draw a route by clicking points on the current floor plan. Each frame, Update
 * picks and snaps a position. Unless the mouse is over the GUI, _Update then shows a pen cursor
 * there and drags the route's trailing point along with it. The first left click opens a "Create
 * Route" command and creates a two-point route, and each later click records the trailing point's
 * move and adds a new trailing point. A right click either destroys a route that still has only
 * two points or drops the trailing point and commits. Disabling the component destroys any
 * unfinished route and cancels its command.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{

  public class DrawRouteState : MonoBehaviour {
    protected bool mCreateing = false;
    protected Route mCreatingRoute;
    private bool mCreateOnEnter = false;
    private PickedInfo mPickedInfo;
    private Vector3 mPickedPos;
    private Vector3 mPickedOrgPos;
    private Vector3 mLastPickPos;
    private Color mCreatingRouteColor;
    // Use this for initialization
    void OnEnable () {
      Selector.Instance.ClearSelection();
      object param = Dranonor.StateManager.Instance.Param;
      if (param != null) {
        // The state parameter is read as a bool through its text. "true" makes the next _Update
        // start a route without a click, and bool.Parse throws on text that is neither true nor
        // false.
        this.mCreateOnEnter = bool.Parse(param.ToString());
      }
      Selector.Instance.enabled = false;
      StateUtil.InitRegisterEvent();

      // The route colour is chosen by a substring of the material bundle id. If none matches,
      // mCreatingRouteColor keeps its previous value.
      if (Brush.ROUTE_MAT_BUNDLEID.IndexOf("Red") != -1)
        mCreatingRouteColor = Color.red;
      else if (Brush.ROUTE_MAT_BUNDLEID.IndexOf("Blue") != -1)
        mCreatingRouteColor = Color.blue;
      else if(Brush.ROUTE_MAT_BUNDLEID.IndexOf("Green") != -1)
        mCreatingRouteColor = Color.green;
    }

    private void OnDisable() {
      StateUtil.ClearRegisterEvent();
      // An unfinished route is destroyed and the open "Create Route" command is cancelled, so
      // leaving the state mid-draw records nothing.
      if (mCreatingRoute != null) {
        ObjectManager.Instance.DestroyObject(mCreatingRoute);
        CommandManager.Instance.CancelCommit();
        mCreatingRoute = null;
      }
      mCreateing = false;
      Selector.Instance.enabled = true;
    }

    // Update is called once per frame
    void Update () {
      StateUtil.UpdatePickPos(FloorPlan.current, out mPickedInfo);
      mPickedPos = mPickedInfo.PickedPos;
      mPickedOrgPos = mPickedInfo.PickedOrgPos;
      mPickedPos = SnapPanel.Instance.SnapPosition(mPickedPos);
      bool handle = GUIManager.Instance.isMouseOverAny ();
      if (!handle) {
        _Update ();
      } else {
        PuttingCursor.Instance.Show (false);
      }
    }

    private void UpdateCursor() {
      PuttingCursor.Instance.Show(true, CursorType.PEN, mPickedPos);
    }

    void ProcessPickedPos() {
      // Shift constrains the new point while drawing. Once the pointer is more than 0.001 from the
      // last clicked point, the position is recomputed by Util.GetFixedAnglePosition from the raw
      // pick and the last point, then snapped again.
      if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
        if (mCreateing) {
          if ((mLastPickPos - mPickedPos).magnitude > 0.001f) {
            mPickedPos = Util.GetFixedAnglePosition(mPickedOrgPos, mLastPickPos);
            mPickedPos = SnapPanel.Instance.SnapPosition(mPickedPos);
          }
        }
      }
    }

    protected void _Update() {
      if (!mCreateing && StateUtil.CheckReturnSelectState()) {
        return;
      }
      ProcessPickedPos();

      // The cursor and every new point sit 0.1 above the picked height.
      mPickedPos.y += 0.100f;
      UpdateCursor();

      if (Input.GetMouseButtonDown(0) || mCreateOnEnter) {
        mCreateOnEnter = false;
        if (mCreatingRoute == null) {
          CommandManager.Instance.Begin("Create Route");
          List<Vector3> points = new List<Vector3>();
          points.Add(mPickedPos);
          // The second point starts 0.01 along z from the first, giving a nonzero segment; this
          // trailing point is the one that follows the cursor.
          points.Add(mPickedPos + new Vector3(0, 0, 0.010f));
          Route route = CmdUtil.CreateRouteByCmd(LoftSection.SectionType.PlatPlane, points, mCreatingRouteColor);
          // Putting the route on Unity's Ignore Raycast layer keeps it out of default raycasts
          // while it is drawn; it goes back to Default on finish.
          GameObjectUtil.SetLayerRecursively(route.gameObject, "Ignore Raycast");
          mCreatingRoute = route;
        } else {
          // The trailing point has already followed the cursor, so its move since the last click
          // is recorded, and a new trailing point is added here.
          CommandManager.Instance.Push(new CmdMoveLoftPoint(mCreatingRoute.GetLastPoint(), mPickedPos - mLastPickPos));
          CommandManager.Instance.Execute(new CmdAddPipePoint(mCreatingRoute.ID, mPickedPos));
        }
        mLastPickPos = mPickedPos;
        mCreateing = true;
      }
      if (Input.GetMouseButtonUp(1) && mCreatingRoute != null) {
        // Two points means only the first click plus the trailing point. Otherwise the trailing
        // point is removed: three clicks give four points, and three remain.
        if (mCreatingRoute.PipePoints.Count == 2) {
          CommandManager.Instance.Execute(new CmdDestroyRoute(mCreatingRoute));
          CommandManager.Instance.CancelCommit();
          mCreatingRoute = null;
          mCreateing = false;
        } else {
          GameObjectUtil.SetLayerRecursively(mCreatingRoute.gameObject, "Default");
          CommandManager.Instance.Execute(new CmdDelLoftPoint(mCreatingRoute.ID, mCreatingRoute.GetLastPoint()));
          mCreatingRoute = null;
          mCreateing = false;
          CommandManager.Instance.Commit();
        }
      }
      // While drawing, the trailing point tracks the cursor and the route is rebuilt every frame.
      if (mCreateing) {
        mCreatingRoute.MoveLastPointPos(mPickedPos);
        mCreatingRoute.Build();
      }
    }
  }
}
