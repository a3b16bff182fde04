/*
 * Wraps a scene building as an export group with one FloorPlan child per entry in its plan list,
 * and writes those children as separate flat records beside the building's own record.
 */
using LitJson;
using UnityEngine;
namespace Dranonor.Export
{
    public class Building:BaseGroup
    {

        Dranonor.Building uBuilding;

        Vector3 offset;

        public Building(BaseObject obj, BaseClass pt) : base(obj, pt)
        {
            this.uBuilding = obj as Dranonor.Building;
            for (int i = 0; i < this.uBuilding.planList.Count; i++)
            {
               
                this.AddChild(new FloorPlan(this.uBuilding.planList[i], this));
            }
            // Offset is relative to the parent with z negated: a building at (5,0,3) under a
            // parent at (1,0,1) gives (4,0,-2).
            this.offset = Position - this.parent.Position;
            this.offset.z = -this.offset.z;
            // Forced on even when the base constructor cleared it for a World parent.
            this.pickedEnable = true;
        }

        public override void Export(ref JsonData data)
        {
            JsonData buildingData = new JsonData();
            base.Export(ref buildingData);

            for (int i = 0; i < this.mChildrenList.Count; i++)
            {
                BaseClass child = mChildrenList[i];
                child.Export(ref data);
            }

            buildingData[ExportDataKeys.SHAPECLASS] = "建筑";
           
            
            buildingData["_OFFSET_"] = Util.ChangeVector3ToListF(offset);

            data[this.ID] = buildingData;
        }
    }
}
