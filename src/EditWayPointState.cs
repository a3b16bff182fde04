/*
 * Edits the waypoint graph in one of two modes set by the state parameter: 0 creates points and
 * edges by clicking, and 1 drags the single selected waypoint. Pointer positions come from
 * MousePickPoint, which meets the pointer ray with a plane through the floor plan (or world)
 * origin, or one unit above it for edge picking. Creating, inserting, linking, deleting and moving
 * go through CommandManager commands. A new or picked point becomes activeWP, and a preview
 * waypoint linked to it follows the cursor to show the next segment. Releasing the right button
 * returns to SelectState while creating, or whenever no point is active.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{

  public class EditWayPointState : MonoBehaviour
  {
  /// <summary>
  /// Set in Awake; when several instances wake, the last one wins.
  /// </summary>
  private static EditWayPointState _instance;
  private WayPoint activeWP;
  private WayEdge activeWE;
  private WayPoint wayPointPreview;
  private FloorPlan plan;
  private Plane referPlane;
  private bool dragWayPoint = false;
  private Vector3 rawPos;
  private bool needUpdate;
  private Plane linePickReferPlane;
  /// <summary>
  /// 0 creates, 1 moves; OnDisable sets -1, which matches no case in Update.
  /// </summary>
  private int editState;
  public bool mouseCtrl = false;
  private bool showRename = false;

  public static EditWayPointState Instance {
    get {
      return _instance;
    }
    private set {
      _instance = value;
    }
  }

  void Awake()
  {
    _instance = this;
    editState = 0;
  }

  // Use this for initialization
  void Start () {
    // The preview is a separate instance, hidden until a point becomes active.
    GameObject wayPointGo = GameObject.Instantiate(WayPointManager.Instance.wayPointPreviewPrefab);
    wayPointPreview = wayPointGo.GetComponent<WayPoint>();
    if (wayPointPreview == null) {
      Debug.LogError("WayPointPreviewPrefab don't have WayPoint script. ");
    }
    ShowPreviewWayPoint(false);
  }

  private void OnEnable() 
  {
		if (FloorPlan.current) {
			plan = FloorPlan.current;
			// referPlane passes through the plan origin along its up axis. linePickReferPlane is
			// the same plane raised one unit in world y and is used for edge picking.
			referPlane = new Plane (plan.transform.up, plan.transform.position);
			linePickReferPlane = new Plane(plan.transform.up, plan.transform.position + new Vector3 (0f, 1f, 0f));
		} else {
			plan = null;
			referPlane = new Plane (World.current.transform.up, World.current.transform.position);
			linePickReferPlane = new Plane(World.current.transform.up, World.current.transform.position + new Vector3(0f, 1f, 0f)); 
		}
    WayPointManager.Instance.ShowWayPoint(true);
    mouseCtrl = true;
		Selector.Instance.enabled = false;

    // Unboxing throws if the parameter is null or not a boxed int.
    editState = (int)StateManager.Instance.Param;
    // Move mode binds only when exactly one object is selected. rawPos is the start position
    // handed to the move command.
    if (editState == 1 && Selector.Instance.SelectedList.Count == 1) {
      activeWP = Selector.Instance.SelectedList[0].GetComponent<WayPoint>();
      rawPos = activeWP.transform.position;
    }
  }

  void OnDisable() 
  {
    activeWP = null;
    dragWayPoint = false;
    ShowPreviewWayPoint(false);
    mouseCtrl = false;
    PuttingCursor.Instance.Show(false);
	  Selector.Instance.enabled = true;
    editState = -1;
  }

  // Update is called once per frame
  void Update () {
	  
      if (activeWP == null) {
          if (Input.GetMouseButtonUp(1))
              StateManager.Instance.ChangeState("SelectState");
	  } else {
		  // The active waypoint spins at 200 degrees per second about y while set.
		  activeWP.transform.Rotate (new Vector3 (0, 200 * Time.deltaTime, 0));
	  }
	  
    bool handle = GUIManager.Instance.isMouseOverAny ();
    if (handle) {
			return;
		}

    switch (editState) {
      case 0:
        CreateWayPointPath();
        break;
      case 1:
        MoveWayPoint();
        break;
    }

  }

	Vector3 GetCurorPos ()
	{
		// The cursor is placed 100 units in front of the camera under the mouse.
		return Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 100));
	}

  void CreateWayPointPath()
  {
        // Only the WayPoint layer is picked, so the cursor turns into a magnet over existing
        // points.
        GameObject pickedTarget = Mouse.PickupObject(Input.mousePosition, float.PositiveInfinity, 1 << LayerMask.NameToLayer("WayPoint"));
        WayEdge pickedEdge = null;
        if (pickedTarget) {
          PuttingCursor.Instance.Show(true, CursorType.MAGNET, GetCurorPos());
        } else {
          Vector3 pickRefPoint = activeWP ? activeWP.transform.position : Vector3.zero;
          Vector3 curPickPt = MousePickPoint(pickRefPoint, linePickReferPlane);
          // With Delete pressed, the edge under the pointer becomes activeWE (or null when none)
          // and is then deleted.
          pickedEdge = PickWayEdge(curPickPt, Input.GetKeyDown(KeyCode.Delete));
          if (Input.GetKeyDown(KeyCode.Delete)) {
            DeleteActiveWayEdge();
          }
          if (pickedEdge != null) {
            PuttingCursor.Instance.Show(true, CursorType.MAGNET, GetCurorPos());
          } else {
            PuttingCursor.Instance.Show(true, CursorType.PEN, GetCurorPos());
          }
        }

        if (Input.GetMouseButtonDown(0)) {
          if (pickedTarget) {
            // The hit object is a child, so the WayPoint is read from its parent.
            WayPoint pickedWP = pickedTarget.transform.parent.GetComponent<WayPoint>();
            if (activeWP == null) {
              activeWP = pickedWP;
              ShowPreviewWayPoint(true);
            } else if (activeWP != pickedWP) {
              CreateWayEdge(activeWP, pickedWP);
              activeWP = pickedWP;
              ShowPreviewWayPoint(true);
            }
          } else {
            Vector3 refPt = activeWP ? activeWP.transform.position : Vector3.zero;
            Vector3 pos;
            if (pickedEdge != null) {
              pos = MousePickPoint(refPt, linePickReferPlane);
              // The height is dropped, and the point is converted into the local space of the
              // floor plan's parent, or the world when there is no plan.
              pos.y = 0;
              Vector3 multiWorldPos = FloorPlan.current ? FloorPlan.current.transform.parent.InverseTransformPoint(pos) : World.current.transform.InverseTransformPoint(pos);
              WayPoint insertWp = InsertWayPoint(multiWorldPos, pickedEdge);
              activeWP = insertWp;
              ShowPreviewWayPoint(true);
            } else {
              pos = MousePickPoint(refPt, referPlane);
              pos.y = 0;
              Vector3 multiWorldPos = FloorPlan.current ? FloorPlan.current.transform.parent.InverseTransformPoint(pos) : World.current.transform.InverseTransformPoint(pos);
              // CreateNextWayPoint passes activeWP as the in-point when one exists, so consecutive
              // clicks form a chain.
              CreateNextWayPoint(multiWorldPos);
              ShowPreviewWayPoint(true);
            }
          }
        }
        if (activeWP) {
          // The preview follows the cursor on the floor plane. When the ray misses, it keeps the
          // active point's height.
          Vector3 pos = MousePickPoint(activeWP.transform.position, referPlane);
          SetPreviewWayPointPositoin(pos);
        }
        if (Input.GetMouseButtonUp(1)) {
          StateManager.Instance.ChangeState("SelectState");
        }
  }

  void MoveWayPoint()
  {
    // Dragging moves the transform directly. Only on release is one CmdMoveWayPoint executed from
    // rawPos to the final position.
    if (Input.GetMouseButton(0) && activeWP ) {
      Vector3 pos = MousePickPoint(activeWP.transform.position, referPlane);
      SetActiveWayPointPositoin(pos);
    }
    if (Input.GetMouseButtonUp(0)) {
      if (activeWP) {
        CommandManager.Instance.Execute(new CmdMoveWayPoint(activeWP, rawPos, activeWP.transform.position));
      }
      StateManager.Instance.ChangeState("SelectState");
    }
  }


  Vector3 MousePickPoint(Vector3 defPoint, Plane plane)
  {
		Vector3 pos = defPoint;
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		float distance;
		if(plane.Raycast(ray, out distance))
		{
			pos = ray.GetPoint(distance);
		}
		else
		{
			// Plane.Raycast fails when the ray is parallel to the plane or meets it behind the
			// camera. In that case, x and z come from a point 10000 along the ray, and the height
			// is kept from defPoint.
			Vector3 far = ray.GetPoint (10000);
			pos.x = far.x;
			pos.z = far.z;
		}
		return pos;
   
  }

  /// <summary>
  /// Without a plan, pos is returned as is. Otherwise x and z are clamped to ±float.MaxValue and y
  /// to pos.y±0.1, so (3,0,4) comes back unchanged. When x was clamped, z is moved onto the line
  /// from center through pos, and likewise x when z was clamped.
  /// </summary>
  Vector3 LimitRange(Vector3 pos)
  {
    if (!plan) 
      return pos;

    Vector3 targetPos = pos;
    Vector3 center = Vector3.zero;
    float width = float.MaxValue;
    float height = float.MaxValue;
    Vector3 min = new Vector3(-width, pos.y - 0.1f, -height);
    Vector3 max = new Vector3(width, pos.y + 0.1f, height);
    targetPos.x = Mathf.Max(min.x, Mathf.Min(max.x, pos.x));
    targetPos.y = Mathf.Max(min.y, Mathf.Min(max.y, pos.y));
    targetPos.z = Mathf.Max(min.z, Mathf.Min(max.z, pos.z));

    float k = (pos.z - center.z) / (pos.x - center.x);
    float b = center.z - k * center.x;
    if (targetPos.x != pos.x) {
      float newZ = k * targetPos.x + b;
      if (min.z < newZ && newZ < max.z) {
        targetPos.z = newZ;
        return targetPos;
      }
    }
    if (targetPos.z != pos.z) {
      float newX = (targetPos.z - b) / k;
      if (min.x < newX && newX < max.x) {
        targetPos.x = newX;
        return targetPos;
      }
    }
    return targetPos;
  }

  WayPoint CreateWayPoint(Vector3 pos)
  {
    return CreateWayPoint(WayPointManager.Instance.DefWayPointName, pos);
  }

  WayPoint CreateWayPoint(string title, Vector3 pos)
  {
    return CreateWayPoint(title, pos, null, null);
  }

  WayPoint CreateWayPoint(string title, Vector3 pos, WayPoint inPt, WayPoint outPt)
  {
    // The command creates the point. Its result becomes active and is added to the selector's
    // candidates and reselected.
    CmdCreateWayPoint cmd = new CmdCreateWayPoint(title, pos, inPt, outPt, plan);
    CommandManager.Instance.Execute(cmd);
    WayPoint wp = cmd.GetResult();
    activeWP = wp;
    Selector.Instance.AddCandidate( wp.gameObject );
    Selector.Instance.Reselect( wp.gameObject );
    return wp;
  }

  WayPoint CreateNextWayPoint(Vector3 pos){
    WayPoint wp = null;
    if (activeWP) {
      wp = CreateWayPoint(WayPointManager.Instance.DefWayPointName, pos, activeWP, null);
    } else {
      wp = CreateWayPoint(pos);
    }
    return wp;
  }

  WayPoint InsertWayPoint(Vector3 pos, WayEdge edge)
  {
    // The insert command gets the picked edge and the current activeWP. The returned point is made
    // active and selected like a created one.
    CmdInsertWayPoint cmd = new CmdInsertWayPoint(WayPointManager.Instance.DefWayPointName, pos, edge, activeWP, plan);
    CommandManager.Instance.Execute(cmd);
    WayPoint wp = cmd.GetResult();
    activeWP = wp;
    Selector.Instance.AddCandidate(wp.gameObject);
    Selector.Instance.Reselect(wp.gameObject);
    return wp;
  }

  void DeleteWayPoint(WayPoint wp)
  {
    CommandManager.Instance.Execute(new CmdDeleteWayPoint(wp, plan));
  }

  void CreateWayEdge(WayPoint startPt, WayPoint endPt )
  {
    CommandManager.Instance.Execute(new CmdCreateWayEdge(startPt, endPt));
  }

  void DeleteActiveWayEdge()
  {
    if (activeWE != null) {
      CommandManager.Instance.Execute(new CmdDeleteWayEdge(activeWE));
    }
  }

  void SetActiveWayPointPositoin(Vector3 pos)
  {
    if (activeWP) {
      activeWP.transform.position = pos;
      activeWP.ResetEdgeRender(1);
    }
  }

  void ShowPreviewWayPoint(bool show)
  {
    wayPointPreview.gameObject.SetActive(show);
    // Each time the preview is shown, it is cleared and given activeWP as its out-point, so its
    // edge starts at the current active point.
    if (activeWP && wayPointPreview.gameObject.activeSelf) {
      wayPointPreview.Clear(false, false);
      wayPointPreview.AddOutPoint(activeWP);
    }
  }

  void SetPreviewWayPointPositoin(Vector3 pos)
  {
    wayPointPreview.gameObject.transform.position = pos;
    wayPointPreview.ResetEdgeRender(0);
  }

  /// <summary>
  /// A temporary WayEdge is built for every out-point of every waypoint, and the first one
  /// containing pos is returned. With setActive, that edge, or null when none is found, is stored
  /// in activeWE.
  /// </summary>
  WayEdge PickWayEdge(Vector3 pos, bool setActive)
  {
    List<WayPoint> points = WayPointManager.Instance.wayPoints;
    WayEdge findWayEdge = null;
      for (int pointIdx = 0; pointIdx < points.Count; pointIdx++)
      {
            for (int outPointIdx = 0; outPointIdx < points[pointIdx].outPts.Count; outPointIdx++)
          {
              WayPoint endPoint = ObjectManager.Instance.FindObject<WayPoint>(points[pointIdx].outPts[outPointIdx]);
              WayEdge way = new WayEdge(points[pointIdx], endPoint);
              if (way.PointOnLine(pos))
              {
                  findWayEdge = way;
                  if (setActive) {
                    activeWE = findWayEdge;
                  }
                  return findWayEdge;
              }
          }
      }
      if (setActive) {
        activeWE = null;
      }
      return findWayEdge;
  }

  public void DestroyAllWayPoint()
  {
    List<WayPoint> points = WayPointManager.Instance.wayPoints;
    for (int i = 0; i < points.Count; i++) {
      // The manager's list is destroyed and cleared directly, not through CommandManager.
      UnityEngine.Object.DestroyObject(points[i].gameObject);
    }
    points.Clear ();
  }

  }
}
