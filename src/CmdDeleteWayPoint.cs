/*
 * Undoable deletion of a way point: the constructor snapshots the point as a memento, Execute
 * unlinks it from every point in its in and out lists and destroys it, and UnExecute rebuilds it
 * from the snapshot under the same ID and links those neighbors again.
 */
using UnityEngine;
namespace Dranonor
{
    public class CmdDeleteWayPoint : BaseCommand
    {
        string id;
        IMemento mem;


        bool inFloor;
        string floorId;
        public CmdDeleteWayPoint(WayPoint wp)
        {
            this.id = wp.ID;
            // The memento is taken when the command is built, so it records the point's state and
            // neighbor lists before Execute changes anything.
            mem = wp.CreateMemento();
            inFloor = false;

        }

        public CmdDeleteWayPoint(WayPoint wp, FloorPlan floor)
        {
            this.id = wp.ID;
            mem = wp.CreateMemento();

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

        public override void Execute()
        {
            WayPoint wp = ObjectManager.Instance.FindObject<WayPoint>(id);
            // Neighbors are unlinked before DestroyObject so that no remaining point still lists
            // the removed one.
            for (int i = 0; i < wp.inPts.Count; i++)
            {
                WayPoint start = ObjectManager.Instance.FindObject<WayPoint>(wp.inPts[i]);
                start.RemoveNeighborsPoint(wp);
            }
            for (int i = 0; i < wp.outPts.Count; i++)
            {
                WayPoint end = ObjectManager.Instance.FindObject<WayPoint>(wp.outPts[i]);
                end.RemoveNeighborsPoint(wp);
            }
            ObjectManager.Instance.DestroyObject(id);
        }

        public override void UnExecute()
        {
            // Reusing the stored ID keeps other commands that find this point by ID working after
            // it returns; the object is placed in FloorPlan.current as it is at undo time.
            BaseObject res = ObjectManager.Instance.CreateObject(id, FloorPlan.current, mem.MementoType());
            res.RestoreMemento(mem);
            // Build runs after RestoreMemento so the object is built from the restored data, and
            // the in and out lists read below come from that same data.
            res.Build();

            WayPoint wp = res as WayPoint;
            for (int i = 0; i < wp.inPts.Count; i++)
            {
                WayPoint start = ObjectManager.Instance.FindObject<WayPoint>(wp.inPts[i]);
                start.AddNeighborsPoint(wp);
            }
            for (int i = 0; i < wp.outPts.Count; i++)
            {
                WayPoint end = ObjectManager.Instance.FindObject<WayPoint>(wp.outPts[i]);
                end.AddInPoint(wp);
            }
            wp.ResetEdgeRender(1);

        }
    }
}
