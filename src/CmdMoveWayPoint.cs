/*
 * Undoable move of a way point between two positions given by the caller. Execute and UnExecute
 * both set the position directly, then call ResetEdgeRender(1) so the point's drawn edges follow
 * it.
 */
using UnityEngine;
namespace Dranonor
{
    public class CmdMoveWayPoint : BaseCommand
    {
        string id;
        Vector3 oldPos;
        Vector3 newPos;

        /// <summary>
        /// oldPos comes from the caller and is not read from the point, so UnExecute returns the
        /// point to whatever position the caller supplied.
        /// </summary>
        public CmdMoveWayPoint(WayPoint wp, Vector3 oldPos, Vector3 newPos)
        {
            this.id = wp.ID;
            this.oldPos = oldPos;
            this.newPos = newPos;
        }

        public override void Execute()
        {
            WayPoint wp = ObjectManager.Instance.FindObject<WayPoint>(id);
            wp.transform.position = newPos;
            wp.ResetEdgeRender(1);
        }

        public override void UnExecute()
        {
            WayPoint wp = ObjectManager.Instance.FindObject<WayPoint>(id);
            wp.transform.position = oldPos;
            wp.ResetEdgeRender(1);
        }
    }
}
