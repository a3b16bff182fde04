/*
 * Records the parameters for creating a waypoint and replays them as an undoable command. The
 * constructors keep only IDs for the target floor and for up to two neighbouring waypoints, so
 * Execute and UnExecute look up the live objects through ObjectManager every time they run.
 * Execute creates the waypoint under an ID fixed in advance and links it in both directions to
 * each neighbour it finds. UnExecute removes those neighbours' links to it and then destroys it by
 * the same ID.
 */
namespace Dranonor
{
    using UnityEngine;
    /// <summary>
    /// 创建路径相关命令
    /// </summary>
    public class CmdCreateWayPoint : BaseCommand
    {
        /// <summary>
        /// Generated once in the constructor, so every Execute recreates the waypoint under the
        /// same ID, which UnExecute depends on to find it again.
        /// </summary>
        private string id;
        private string name;
        private Vector3 pos;
        /// <summary>
        /// string.Empty means there is no neighbour on this side, and Execute and UnExecute then
        /// skip the lookup.
        /// </summary>
        private string inPtId = string.Empty;
        private string outPtId = string.Empty;
        /// <summary>
        /// When false, Execute places the waypoint on FloorPlan.current as it is when Execute runs,
        /// not on a floor fixed at construction.
        /// </summary>
        private bool inFloor;
        private string floorId;
        private WayPoint wayPoint;
        /// <param name="name">Name.</param>
        /// <param name="p">P.</param>
        /// <param name="inPt">In point.</param>
        /// <param name="outPt">Out point.</param>
        public CmdCreateWayPoint(string name, Vector3 p, WayPoint inPt, WayPoint outPt) 
        {
            this.id = ObjectManager.Instance.GenObjectID();
            this.name = name;
            this.pos = p;
            if (null != inPt)
            {
                this.inPtId = inPt.ID;
            }
            if (null != outPt)
            {
                this.outPtId = outPt.ID;
            }
            this.inFloor = false;
        }
        /// <summary>
        /// Initializes a new instance of the<see cref="CmdCreateWayPoint"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="p">P.</param>
        /// <param name="inPt">In point.</param>
        /// <param name="outPt">Out point.</param>
        /// <param name="floor">Floor.</param>
        public CmdCreateWayPoint(string name, Vector3 p, WayPoint inPt, WayPoint outPt,FloorPlan floor)
        {
            this.id = ObjectManager.Instance.GenObjectID();
            this.name = name;
            this.pos = p;
            this.inPtId = null != inPt ? inPt.ID : string.Empty;
            this.outPtId = null != outPt ? outPt.ID : string.Empty;
            // Unity's bool conversion treats a null or destroyed floor as false, so such a floor
            // falls back to the current floor at Execute time.
            if (floor)
            {
                this.floorId = floor.ID;
                this.inFloor = true;
            }
            else
            {
                this.inFloor = false;
            }
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <returns>The result.</returns>
        public WayPoint GetResult()
        {
            // Null until Execute has run.
            return wayPoint;
        }
        public override void Execute()
        {
            FloorPlan floor = this.inFloor ? ObjectManager.Instance.FindObject<FloorPlan>(this.floorId) : FloorPlan.current;
            this.wayPoint = ObjectManager.Instance.CreateObject<WayPoint>(id, floor);
           
            this.wayPoint.BuildByParam(name, pos);
            if (this.inPtId != string.Empty) 
            {
                WayPoint inPt = ObjectManager.Instance.FindObject<WayPoint>(this.inPtId);
                if (inPt)
                {
                // Links are added on both sides so that each of the two points lists the other. A
                // neighbour whose ID no longer resolves is skipped without an error.
                this.wayPoint.AddNeighborsPoint(inPt);
                inPt.AddNeighborsPoint(this.wayPoint);
                }
            }
            if (this.outPtId != string.Empty) 
            {
                WayPoint outPt = ObjectManager.Instance.FindObject<WayPoint>(this.outPtId);
                if (outPt)
                {
                    this.wayPoint.AddNeighborsPoint(outPt);
                    outPt.AddNeighborsPoint(this.wayPoint);
                }
               
            }
        }


        public override void UnExecute()
        {
            this.wayPoint = ObjectManager.Instance.FindObject<WayPoint>(id);
            if (this.inPtId != string.Empty)
            {
                WayPoint inPt = ObjectManager.Instance.FindObject<WayPoint>(inPtId);
                if (inPt) 
                {
                    // Only the neighbours' links to this point are removed here. The point itself
                    // is then destroyed by ID.
                    inPt.RemoveNeighborsPoint(this.wayPoint);
                }

            }
            if (this.outPtId != string.Empty)
            {
                WayPoint outPt = ObjectManager.Instance.FindObject<WayPoint>(this.outPtId);
                if(outPt)
                {
                    outPt.RemoveNeighborsPoint(this.wayPoint);
                }
            }
            ObjectManager.Instance.DestroyObject(id);
        }
    }
}
