/*
 * Undoable command that reverses edge creation: Execute removes the two-way neighbor link between
 * an edge's end points and UnExecute adds it back, with both points found by the IDs taken from
 * the edge at construction.
 */
using UnityEngine;
namespace Dranonor
{
    public class CmdDeleteWayEdge : BaseCommand
    {
        string startId;
        string endId;
        public CmdDeleteWayEdge(WayEdge we)
        {
            this.startId = we.startWP.ID;
            this.endId = we.endWP.ID;

        }
        public override void Execute()
        {
            // An edge whose two ends have the same ID has no link to remove, so that case is
            // skipped in both directions.
            if (startId != endId)
            {
                WayPoint start = ObjectManager.Instance.FindObject<WayPoint>(startId);
                WayPoint end = ObjectManager.Instance.FindObject<WayPoint>(endId);
                start.RemoveNeighborsPoint(end);
                end.RemoveNeighborsPoint(start);
            }
        }
        public override void UnExecute()
        {
            if (startId != endId)
            {
                WayPoint start = ObjectManager.Instance.FindObject<WayPoint>(startId);
                WayPoint end = ObjectManager.Instance.FindObject<WayPoint>(endId);
                start.AddNeighborsPoint(end);
                end.AddNeighborsPoint(start);
            }

        }
    }
}
