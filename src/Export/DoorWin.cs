/*
 * Exports a door or window as a placement with its own class id, Y rotation and raised height.
 */
using LitJson;
using UnityEngine;

namespace Dranonor.Export
{
    /// <summary>
    /// 门窗
    /// </summary>
    public class DoorWin : Placement
    {
        private DoorOrWindow uDoorWin;
        public DoorWin(BaseObject obj, BaseClass parent)
            : base(obj, parent)
        {
            clsId = "门";
            uDoorWin = obj as DoorOrWindow;
            rotAngle = -(uDoorWin.Rot.eulerAngles.y + 180f);
            pos.y += uDoorWin.Suspend;
            // Recomputed because the base constructor took the offset before the suspend height
            // was added to pos.
            offset = Position - parent.Position;
            offset.z = -offset.z;
        }
    }
}
