/*
 * Undoable command that links two way points in both directions on Execute and unlinks them on
 * UnExecute, finding both points by ID through ObjectManager on each call.
 */
using UnityEngine;
namespace Dranonor
{
    public class CmdCreateWayEdge : BaseCommand
    {
        /// <summary>
        /// IDs are stored instead of references so that each call finds whichever object holds that
        /// ID at the time, including one rebuilt under the same ID.
        /// </summary>
        string startId;
        string endId;
        public CmdCreateWayEdge(WayPoint startWP, WayPoint endWP)
        {
            this.startId = startWP.ID;
            this.endId = endWP.ID;
        }
        public override void Execute()
        {
            // Equal IDs would mean an edge from a point to itself, so nothing is linked in that
            // case.
            if (startId != endId)
            {
                WayPoint start = ObjectManager.Instance.FindObject<WayPoint>(startId);
                WayPoint end = ObjectManager.Instance.FindObject<WayPoint>(endId);
                start.AddNeighborsPoint(end);
                end.AddNeighborsPoint(start);
            }

        }
        public override void UnExecute()
        {
            if (startId != endId)
            {
                WayPoint start = ObjectManager.Instance.FindObject<WayPoint>(startId);
                WayPoint end = ObjectManager.Instance.FindObject<WayPoint>(endId);
                start.RemoveNeighborsPoint(end);
                end.RemoveNeighborsPoint(start);
            }
        }
    }
}
