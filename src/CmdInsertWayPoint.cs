/*
 * Undoable insertion of a new way point that can split an existing edge and also connect to an
 * active point. Execute creates the point, removes the direct link between the edge's two ends,
 * then links the new point to each end and to the active point. UnExecute removes those links,
 * destroys the point and puts the direct link back. For an edge A–B and a new point C, Execute
 * leaves A–C and C–B with no A–B, and UnExecute restores A–B with C gone.
 */
using UnityEngine;
namespace Dranonor
{
    public class CmdInsertWayPoint : BaseCommand
    {
        string id;
        string name;
        Vector3 pos;

        string edgeStartId;
        string edgeEndId;
        string activeId;

        bool inFloor;
        string floorId;

        WayPoint wayPoint;

        public CmdInsertWayPoint(string title, Vector3 p, WayEdge edge, WayPoint active)
        {
            // The ID is generated once here, so a redo after an undo creates the point under the
            // same ID and later commands that stored that ID still find it.
            id = ObjectManager.Instance.GenObjectID();
            name = title;
            pos = p;
            edgeStartId = edge.startWP.ID;
            edgeEndId = edge.endWP.ID;
            // An empty string marks that there is no active point, and both Execute and UnExecute
            // test for it before any lookup.
            activeId = active == null ? string.Empty : active.ID;
            inFloor = false;
        }

        public CmdInsertWayPoint(string title, Vector3 p, WayEdge edge, WayPoint active, FloorPlan floor)
        {
            id = ObjectManager.Instance.GenObjectID();
            name = title;
            pos = p;
            edgeStartId = edge.startWP.ID;
            edgeEndId = edge.endWP.ID;
            activeId = active == null ? string.Empty : active.ID;
            // The floor's ID is stored only when a floor is given; otherwise Execute places the
            // point in whatever FloorPlan.current is when it runs.
            if (floor)
            {
                floorId = floor.ID;
                inFloor = true;
            }
            else
            {
                inFloor = false;
            }

        }
        /// <summary>
        /// Returns null until Execute has run; after that it is the point that Execute created.
        /// </summary>
        public WayPoint GetResult()
        {
            return wayPoint;
        }

        public override void Execute()
        {
            wayPoint = ObjectManager.Instance.CreateObject<WayPoint>(id, inFloor ? ObjectManager.Instance.FindObject<FloorPlan>(floorId) : FloorPlan.current);
            wayPoint.BuildByParam(name, pos);

            if (edgeStartId != string.Empty && edgeEndId != string.Empty)
            {
                WayPoint start = ObjectManager.Instance.FindObject<WayPoint>(edgeStartId);
                WayPoint end = ObjectManager.Instance.FindObject<WayPoint>(edgeEndId);
                // Both ends must still exist before the direct link is removed; if one is missing,
                // the other keeps its links.
                if (start && end)
                {
                    end.RemoveNeighborsPoint(start);
                    start.RemoveNeighborsPoint(end);
                }

            }
            // Each end is linked to the new point on its own, so a missing end still lets the
            // other one connect.
            if (edgeStartId != string.Empty)
            {
                WayPoint start = ObjectManager.Instance.FindObject<WayPoint>(edgeStartId);
                if (start)
                {
                    wayPoint.AddNeighborsPoint(start);
                    start.AddNeighborsPoint(wayPoint);
                }
            }

            if (edgeEndId != string.Empty)
            {
                WayPoint end = ObjectManager.Instance.FindObject<WayPoint>(edgeEndId);
                if (end)
                {
                    wayPoint.AddNeighborsPoint(end);
                    end.AddNeighborsPoint(wayPoint);
                }
            }
            if (activeId != string.Empty)
            {
                WayPoint active = ObjectManager.Instance.FindObject<WayPoint>(activeId);
                active.AddNeighborsPoint(wayPoint);
                wayPoint.AddNeighborsPoint(active);
            }
        }

        public override void UnExecute()
        {
            wayPoint = ObjectManager.Instance.FindObject<WayPoint>(id);
            // Links are removed from the neighbors' side before DestroyObject, so no remaining
            // point lists the destroyed one.
            if (edgeStartId != string.Empty)
            {
                WayPoint start = ObjectManager.Instance.FindObject<WayPoint>(edgeStartId);
                if (start)
                {
                    start.RemoveNeighborsPoint(wayPoint);
                }
            }
            if (edgeEndId != string.Empty)
            {
                WayPoint end = ObjectManager.Instance.FindObject<WayPoint>(edgeEndId);
                if (end)
                {
                    end.RemoveNeighborsPoint(wayPoint);
                }

            }
            if (activeId != string.Empty)
            {
                WayPoint active = ObjectManager.Instance.FindObject<WayPoint>(activeId);
                if (active)
                {
                    active.RemoveNeighborsPoint(wayPoint);
                }

            }
            ObjectManager.Instance.DestroyObject(id);

            // The original edge is restored only after the inserted point is gone, which returns
            // the two ends to their direct link as it was before Execute.
            if (edgeStartId != string.Empty && edgeEndId != string.Empty)
            {
                WayPoint start = ObjectManager.Instance.FindObject<WayPoint>(edgeStartId);
                WayPoint end = ObjectManager.Instance.FindObject<WayPoint>(edgeEndId);
                if (start && end)
                {
                    end.AddNeighborsPoint(start);
                    start.AddNeighborsPoint(end);
                }

            }
        }
    }
}
