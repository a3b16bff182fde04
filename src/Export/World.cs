/*
 * Builds the export root for a whole scene: buildings are added as children first, then the
 * world's own plan is parsed like a floor plan with the world as parent. Export writes every child
 * record and then a minimal world record without parent or offset, while the other two public
 * methods write only buildings or only placements.
 */
using UnityEngine;
using LitJson;
namespace Dranonor.Export
{
    public class World : FloorPlan
    {

        Dranonor.World uWorld;
        public World(BaseObject obj)
        {
            // A non-empty scene name from UserInfo sets both ID and name; otherwise the object's
            // ID and Cls are used.
            if (string.IsNullOrEmpty(UserInfo.sceneName))
            {
                id = obj.ID;
                name = obj.Cls;
            }
            else
            {
                
                this.id = UserInfo.sceneName;
                name = UserInfo.sceneName;
            }

            this.clsId = "园区";           
            this.pos = obj.transform.position;
            this.baseObj = obj;
            this.uWorld = obj as Dranonor.World;
            for (int i = 0; i < this.uWorld.buildingList.Count; i++)
            {
              
                AddChild(new Building(this.uWorld.buildingList[i], this));
            }
            
            this.pickedEnable = false;

            ParseChildren(this.uWorld.plan, this);
        }

        public override void Export(ref JsonData data)
        {
           
            base.ExportChildren(ref data);

            JsonData worldData = new JsonData();
            worldData[ExportDataKeys.ID] = id;
            worldData[ExportDataKeys.NAME] = name;
            worldData[ExportDataKeys.SHAPECLASS] = "园区";

            data[id] = worldData;
        }

        public void ExportOnlyBuildings(ref LitJson.JsonData data)
        {
            for(int i = 0; i < mChildrenList.Count; i++)
            {
                BaseClass child = mChildrenList[i];

                if(child is Building)
                {
                    // The flag stays set on each building, so later Export calls also omit its
                    // parent reference.
                    child.NoExportParent = true;
                    child.Export(ref data);
                }
            }
           
        }

        /// <summary>
        /// Rooms become RoomInPark nodes and are not added to roomList, so FindContainRoom finds
        /// nothing here and world-level groups and placements attach directly to the world.
        /// </summary>
        protected override void ParseRooms(Dranonor.FloorPlan uFloorPlan, BaseClass pt)
        {

            for (int i = 0; i < uFloorPlan.roomList.Count; i++)
            {
                Dranonor.Room uRoom = uFloorPlan.roomList[i];
                if (uRoom.ShouldBuild)
                {

                    RoomInPark room = new RoomInPark(uRoom, pt);
                    this.AddChild(room);

                }

            }
        }

        public void ExportPlacmentInfo(ref JsonData data)
        {
            
            ExportPlacments(ref data);
            // Only one level below each building is visited: its FloorPlan children export their
            // placements.
            for(int i = 0; i < this.ChildrenList.Count; i++)
            {
                BaseClass child = this.ChildrenList[i];

                if(child is Building)
                {
                    Building building = child as Building;
                    for(int j = 0; j < building.ChildrenList.Count; j++)
                    {
                        child = building.ChildrenList[j];
                        if(child is FloorPlan)
                        {
                            FloorPlan floor = child as FloorPlan;
                            floor.ExportPlacments(ref data);
                        }
                    }
                }
            }
        }

    }
}
