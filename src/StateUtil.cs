// What the editing states share: the picked point on the floor plan, wall/corner snapping and its highlight, alignment guides, return to SelectState, wall length labels.
using UnityEngine;

namespace Dranonor
{
    public static class StateUtil
    {
        /// <summary>
        /// The wall and corner currently highlighted for snapping, kept so the next call can take
        /// the highlight off again.
        /// </summary>
        private static Wall lastAdsorbWall;
        private static WallCorner lastAdsorbWallCorner;
        /// <summary>
        /// Where the right button went down, compared with the release position.
        /// </summary>
        private static Vector3 rightDownPos;
        /// <summary>
        /// Kept across calls: when the ray meets neither the floor plane nor any collider, the
        /// previous point is reported again.
        /// </summary>
        private static Vector3 lastPickPos;
        private static LineRenderer alignX;
        /// <summary>
        /// Guide lines made on first use and reused, disabled when not needed.
        /// </summary>
        private static LineRenderer alignZ;

        // The mouse ray: the object it hits (its tagged owner) and normal, and its point on the plan's floor plane.
        public static void UpdatePickPos(FloorPlan plan, out PickedInfo info)
        {
            info = new PickedInfo();
            Camera cam = Global.mainCamera != null ? Global.mainCamera : Camera.main;
            Vector3 mp = Input.mousePosition;
            mp.z = 0f;
            Ray ray = cam.ScreenPointToRay(mp);
            // The floor plane goes through the plan's origin with the plan's up as normal; without
            // a plan it is the world plane y = 0.
            Plane floor = plan != null ? new Plane(plan.transform.up, plan.transform.position) : new Plane(Vector3.up, Vector3.zero);

            RaycastHit hit;
            bool hasHit = Physics.Raycast(ray, out hit, float.PositiveInfinity);
            if (hasHit)
            {
                info.PickedNormal = hit.normal;
                // Walks up from the hit collider to the first tagged transform; PickedObj is that
                // transform's BaseObject, and stays null when no tagged ancestor exists or it has
                // none.
                for (Transform tr = hit.transform; tr != null; tr = tr.parent)
                {
                    if (!tr.CompareTag("Untagged"))
                    {
                        info.PickedObj = tr.GetComponent<BaseObject>();
                        break;
                    }
                }
            }
            float enter;
            // The floor plane is tried first; when the ray does not reach it forward, the collider
            // hit point is used instead.
            if (floor.Raycast(ray, out enter))
            {
                lastPickPos = ray.GetPoint(enter);
            }
            else if (hasHit)
            {
                // GetDistanceToPoint is signed, so this drops the point straight onto the plane
                // from either side: normal up, plane y = 0, hit at y = 2.5 gives y = 0.
                lastPickPos = hit.point - floor.normal * floor.GetDistanceToPoint(hit.point);
            }
            // Both start equal; PickedPos is the field that may later be snapped while
            // PickedOrgPos keeps the raw floor point.
            info.PickedPos = lastPickPos;
            info.PickedOrgPos = lastPickPos;
        }

        public static Wall GetAdsorbWall(Vector3 pos)
        {
            return AdsorbManager_Ex.GetAdsorbObj<Wall>(pos);
        }

        public static WallCorner GetAdsorbWallCorner(Vector3 pos)
        {
            return AdsorbManager_Ex.GetAdsorbObj<WallCorner>(pos);
        }

        // Highlights the snapped wall (unless it is selected anyway) and takes the highlight off the one before.
        public static void ProcessAdsorbWall(Wall adsorbWall, FloorPlan floorPlan)
        {
            if (adsorbWall == null)
            {
                ResetAdsorbWall();
                return;
            }
            // The same wall as last call needs nothing, so OnSelect is not repeated every frame.
            if (!adsorbWall.Equals(lastAdsorbWall))
            {
                ResetAdsorbWall();
                // A selected wall keeps its selection look; the highlight is neither added here
                // nor removed later.
                if (!Selector.Instance.IsSelected(adsorbWall.gameObject))
                {
                    adsorbWall.OnSelect();
                }
                lastAdsorbWall = adsorbWall;
            }
        }

        public static void ResetAdsorbWall()
        {
            // Only a wall that is not selected loses the highlight, so snapping does not clear the
            // look of a selected wall.
            if (lastAdsorbWall != null && !Selector.Instance.IsSelected(lastAdsorbWall.gameObject))
            {
                lastAdsorbWall.OnDeselect();
            }
            lastAdsorbWall = null;
        }

        /// <summary>
        /// Same scheme as ProcessAdsorbWall, for the snapped corner.
        /// </summary>
        public static void ProcessAdsorbWallCorner(WallCorner adsorbCorner, FloorPlan floorPlan)
        {
            if (adsorbCorner == null)
            {
                ResetAdsorbWallCorner();
                return;
            }
            if (!adsorbCorner.Equals(lastAdsorbWallCorner))
            {
                ResetAdsorbWallCorner();
                if (!Selector.Instance.IsSelected(adsorbCorner.gameObject))
                {
                    adsorbCorner.OnSelect();
                }
                lastAdsorbWallCorner = adsorbCorner;
            }
        }

        public static void ResetAdsorbWallCorner()
        {
            if (lastAdsorbWallCorner != null && !Selector.Instance.IsSelected(lastAdsorbWallCorner.gameObject))
            {
                lastAdsorbWallCorner.OnDeselect();
            }
            lastAdsorbWallCorner = null;
        }

        // Lines x and z of the point up with a corner of the current plan that is within the snap distance,
        // and shows a guide from that corner to the point.
        public static void UpdateAlign(ref Vector3 pos)
        {
            FloorPlan plan = FloorPlan.current;
            float limit = AdsorbManager_Ex.AdsorbDistance;
            WallCorner cx = null, cz = null;
            // Each axis keeps its own best corner; starting at the snap distance means only
            // corners strictly closer count. Example: limit 0.2, pos.x 1.05, corners at x 1.0 and
            // 1.2: x snaps to 1.0.
            float bx = limit, bz = limit;
            for (int i = 0; plan != null && i < plan.cornerList.Count; i++)
            {
                WallCorner c = plan.cornerList[i];
                if (c == null || !c.PickEnabled)
                {
                    continue;
                }
                Vector3 p = c.Position;
                // x and z are tested separately, so two different corners can align the two axes.
                if (Mathf.Abs(p.x - pos.x) < bx)
                {
                    bx = Mathf.Abs(p.x - pos.x);
                    cx = c;
                }
                if (Mathf.Abs(p.z - pos.z) < bz)
                {
                    bz = Mathf.Abs(p.z - pos.z);
                    cz = c;
                }
            }
            // Snapping changes only the axis that found a corner; y is left alone.
            if (cx != null)
            {
                pos.x = cx.Position.x;
            }
            if (cz != null)
            {
                pos.z = cz.Position.z;
            }
            // The guides run to the snapped point; an axis without a corner has its guide
            // disabled.
            ShowGuide(ref alignX, "AlignX", cx, pos);
            ShowGuide(ref alignZ, "AlignZ", cz, pos);
        }

        private static void ShowGuide(ref LineRenderer line, string name, WallCorner from, Vector3 to)
        {
            if (from == null)
            {
                if (line != null)
                {
                    line.enabled = false;
                }
                return;
            }
            if (line == null)
            {
                GameObject go = new GameObject(name);
                line = go.AddComponent<LineRenderer>();
                line.SetWidth(0.05f, 0.05f);
                line.SetVertexCount(2);
            }
            line.enabled = true;
            line.SetPosition(0, from.Position);
            line.SetPosition(1, to);
        }

        public static void ClearAlign()
        {
            if (alignX != null)
            {
                alignX.enabled = false;
            }
            if (alignZ != null)
            {
                alignZ.enabled = false;
            }
        }

        // While a state runs: forget a snapped wall or corner as soon as it is destroyed.
        public static void InitRegisterEvent()
        {
            // Removing first keeps the handler from being attached twice when a state starts
            // again.
            ObjectManager.Instance.OnDestroyObject -= OnDestroyObject;
            ObjectManager.Instance.OnDestroyObject += OnDestroyObject;
        }

        // Leaving a state: no handler, no highlight, no guide left behind.
        public static void ClearRegisterEvent()
        {
            // The null checks let this run when the managers no longer exist.
            if (ObjectManager.Instance != null)
            {
                ObjectManager.Instance.OnDestroyObject -= OnDestroyObject;
            }
            if (Selector.Instance != null)
            {
                ResetAdsorbWall();
                ResetAdsorbWallCorner();
            }
            ClearAlign();
        }

        private static void OnDestroyObject(BaseObject bo)
        {
            // The reference is dropped without calling OnDeselect on the destroyed object.
            if (bo == lastAdsorbWall)
            {
                lastAdsorbWall = null;
            }
            if (bo == lastAdsorbWallCorner)
            {
                lastAdsorbWallCorner = null;
            }
        }

        // A right click (less than 100 pixels of drag) or Esc goes back to SelectState; true when it did.
        public static bool CheckReturnSelectState()
        {
            // Stored at the press and measured at the release; Esc needs no press.
            if (Input.GetMouseButtonDown(1))
            {
                rightDownPos = Input.mousePosition;
            }
            // Example: a right press at (200,300) released at (260,300) is 60 pixels and returns;
            // released at (320,300) it is 120 and the state stays.
            bool back = (Input.GetMouseButtonUp(1) && Vector3.Distance(rightDownPos, Input.mousePosition) < 100)
                || Input.GetKeyUp(KeyCode.Escape);
            if (back)
            {
                PuttingCursor.Instance.Show(false);
                // The target state is named by its type name.
                StateManager.Instance.ChangeState(typeof(SelectState).Name);
            }
            return back;
        }

        // Switch3DPanel.OnChanged while walls are edited: the length labels show in the 2D view only.
        public static void Change3DDelegateAboutWall(bool is3D)
        {
            ShowWallLengthText(!is3D);
        }

        public static void ShowWallLengthText(bool show)
        {
            FloorPlan plan = FloorPlan.current;
            // Nothing happens without a current plan.
            for (int i = 0; plan != null && i < plan.wallList.Count; i++)
            {
                plan.wallList[i].ShowWallLengthTxt(show);
            }
        }

        public static void UpdateWallsTextPos()
        {
            FloorPlan plan = FloorPlan.current;
            for (int i = 0; plan != null && i < plan.wallList.Count; i++)
            {
                plan.wallList[i].UpdateLenTextPos();
            }
        }
    }
}
