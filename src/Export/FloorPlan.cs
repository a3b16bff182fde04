/*
 * Turns a scene floor plan into a tree of export nodes and writes them as flat JsonData records
 * keyed by ID. Parsing takes rooms first, then walls with their doors and windows, placement
 * groups, placements, routes, 3D texts, leak-water lines and pipelines; groups and placements
 * attach to the first room that contains them. Straight manual walls are not children: they are
 * bucketed by right and left texture title and exported as batched mesh records of up to ten walls
 * each. World derives from this class and reuses the same parsing and export steps.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System;
using System.Runtime.InteropServices;
using UnityEngine.UI;
namespace Dranonor.Export{
    public class FloorPlan : BaseGroup
    {
        Dranonor.FloorPlan uFloorPlan;

        Vector3 offset;
        /// <summary>
        /// Filled only by ParseRooms in this class; FindContainRoom searches it, so an empty list
        /// sends every group and placement to the floor itself.
        /// </summary>
        List<Room> roomList = new List<Room>();
        List<StraightWall> straightWallList = new List<StraightWall>();
        /// <summary>
        /// Keyed by the right-side texture title; each straight wall lands in exactly one right
        /// bucket, one left bucket and straightWallList.
        /// </summary>
        Dictionary<string, List<StraightWall>> rightSideWallMatMap = new Dictionary<string, List<StraightWall>>();
        Dictionary<string, List<StraightWall>> leftSideWallMatMap = new Dictionary<string, List<StraightWall>>();


        public FloorPlan()
        {
        }
        public FloorPlan(BaseObject obj, BaseClass pt) : base(obj, pt)
        {
            // Children get this node as parent rather than pt, so their BELONGTO points at the
            // floor.
            ParseChildren(obj,  this);
            this.offset = Position - this.parent.Position;
            this.offset.z = -this.offset.z;
        }

        protected void ParseChildren(BaseObject obj, BaseClass pt)
        {
            
            this.uFloorPlan = obj as Dranonor.FloorPlan;
            // Rooms must exist before groups and placements are parsed, because FindContainRoom
            // looks them up in roomList.
            ParseRooms(this.uFloorPlan, pt);


            for (int i = 0; i < this.uFloorPlan.wallList.Count; i++)
            {
                Dranonor.Wall Wall = this.uFloorPlan.wallList[i];

                if(Wall.ClsID == ObjectFactory.CLSID_STRAIGHTMANUALWALL)
                {
                    StraightManualWall Straight = Wall as StraightManualWall;
                    StraightWall straightWall = null;
                    // Both texture bundles are looked up even when the wall has sub-walls; the key
                    // is titleKey when it is non-empty, otherwise title.
                    BundleObj rightBundle = BundleLibrary.Instance.FindBundleObj(Straight.RightTextureBundleID);
                    BundleObj leftBundle = BundleLibrary.Instance.FindBundleObj(Straight.LeftTextureBundleID);
                    string rightKey = rightBundle.title;
                    if(!string.IsNullOrEmpty(rightBundle.titleKey))
                    {
                        rightKey = rightBundle.titleKey;
                    }
                    string leftKey = leftBundle.title;
                    if(!string.IsNullOrEmpty(leftBundle.titleKey))
                    {
                        leftKey = leftBundle.titleKey;
                    }
                    if(!rightSideWallMatMap.ContainsKey(rightKey))
                    {
                        rightSideWallMatMap.Add(rightKey, new List<StraightWall>());
                    }

                    if(!leftSideWallMatMap.ContainsKey(leftKey))
                    {
                        leftSideWallMatMap.Add(leftKey, new List<StraightWall>());
                    }


                    // Sub-walls replace the manual wall: with three sub-walls, three StraightWall
                    // nodes share the parent's two texture keys and the manual wall itself is not
                    // exported.
                    if (Straight.subWallList.Count > 0)
                    {
                        for (int j = 0; j < Straight.subWallList.Count; j++)
                        {
                            Dranonor.Wall wall = Straight.subWallList[j];
                            straightWall = new StraightWall(wall, pt);
                            straightWallList.Add(straightWall);

                            rightSideWallMatMap[rightKey].Add(straightWall);
                            leftSideWallMatMap[leftKey].Add(straightWall);

                        }
                    }
                    else
                    {
                        straightWall = new StraightWall(Wall, pt);
                        straightWallList.Add(straightWall);

                        rightSideWallMatMap[rightKey].Add(straightWall);
                        leftSideWallMatMap[leftKey].Add(straightWall);
                    }

                }
                else if(Wall.ClsID == ObjectFactory.CLSID_PREFABWALL)
                {
                    if (Wall.subWallList.Count > 0)
                    {
                        for (int j = 0; j < Wall.subWallList.Count; j++)
                        {
                            Dranonor.Wall wall = Wall.subWallList[j];
                            this.AddChild(new PrefabWall(wall, pt));
                        }
                    }
                    else
                    {
                        this.AddChild(new PrefabWall(Wall, pt));
                    }
                }

                // Doors and windows are taken from every wall, whatever its class ID, and always
                // hang off the floor, not a room.
                if(Wall.doorOrWinList.Count > 0)
                {
                    for (int j = 0; j < Wall.doorOrWinList.Count; j++)
                    {
                        this.AddChild(new DoorWin(Wall.doorOrWinList[j], pt));
                    }
                }
            }

            for (int i = 0; i < this.uFloorPlan.groupList.Count; i++)
            {
                Dranonor.PlacementGroup pg = this.uFloorPlan.groupList[i];
                // The first room whose Contian returns true wins; otherwise the group stays on the
                // floor with pt as parent.
                Room room = FindContainRoom(pg);
                if(room != null)
                {
                    room.AddChild(new PlacementGroup(this.uFloorPlan.groupList[i], room));
                }
                else
                {
                    AddChild(new PlacementGroup(this.uFloorPlan.groupList[i], pt));
                }

            }

            for (int i = 0; i < this.uFloorPlan.placementList.Count; i++)
            {

                Dranonor.Placement placement = this.uFloorPlan.placementList[i];

                Room room = FindContainRoom(placement);
                if(room != null)
                {
                    room.AddChild(new Placement(this.uFloorPlan.placementList[i], room));
                }
                else
                {
                    AddChild(new Placement(this.uFloorPlan.placementList[i], pt));
                }
                
            }

            for (int i = 0; i < this.uFloorPlan.routeList.Count; i++)
            {
                Dranonor.Route route = this.uFloorPlan.routeList[i];
                this.AddChild(new Route(route, pt));
            }

            for (int i = 0; i < this.uFloorPlan.text3DList.Count; i++)
            {
                Dranonor.Text3D text3D = this.uFloorPlan.text3DList[i];
                this.AddChild(new Text3D(text3D, pt));
            }

            for(int i = 0; i < this.uFloorPlan.leakWaterLineList.Count; i++)
            {
                Dranonor.LeakWaterLine leakWaterLine = this.uFloorPlan.leakWaterLineList[i];
                AddChild(new LeakWaterLine(leakWaterLine, pt));
            }


            for (int i = 0; i < this.uFloorPlan.pipeLineList.Count; i++)
            {
                Dranonor.PipeLine pipeLine = this.uFloorPlan.pipeLineList[i];
                // Pipelines are exported through the Loft node type.
                AddChild(new Loft(pipeLine, pt));
            }
        }

        /// <summary>
        /// Only rooms with ShouldBuild set become nodes; each gets the floor plan's height and is
        /// both a child and a candidate for FindContainRoom.
        /// </summary>
        protected virtual void ParseRooms(Dranonor.FloorPlan uFloorPlan, BaseClass pt)
        {
            
            for (int i = 0; i < uFloorPlan.roomList.Count; i++)
            {
                Dranonor.Room uRoom = uFloorPlan.roomList[i];
                if (uRoom.ShouldBuild)
                {

                    Room room = new Room(uRoom, pt);
                    room.Height = uFloorPlan.Height;
                    this.roomList.Add(room);

                    this.AddChild(room);
                }

            }
        }


        Room FindContainRoom(BaseObject obj)
        {
            for(int i = 0; i < roomList.Count; i++)
            {
                if(roomList[i].Contian(obj))
                {
                    return roomList[i];
                }
            }
            return null;
        }


        /// <summary>
        /// Emits one batch set per right texture on sub-mesh 0, one per left texture on sub-mesh 1,
        /// and one for the body of all straight walls on sub-mesh 2 under the default wall picture.
        /// </summary>
        void GetWallExportInfo(ref JsonData map)
        {
            foreach (string title in rightSideWallMatMap.Keys)
            {
                List<StraightWall> wallList = rightSideWallMatMap[title];
                SplitToExportWallInfo(title, "rightWall", 0, wallList, ref map);
            }

            foreach (string title in leftSideWallMatMap.Keys)
            {
                List<StraightWall> wallList = leftSideWallMatMap[title];
                SplitToExportWallInfo(title, "leftWall", 1, wallList, ref map);
            }

            SplitToExportWallInfo(Setting.DEFAULTWALLSIDEPIC, "bodyWall", 2, straightWallList, ref map);
        }

        void SplitToExportWallInfo(string title, string name, int subMeshIndex,  List<StraightWall> wallList, ref JsonData map)
        {
            // Batches hold at most ten walls. Count / min is integer division, so remainder is the
            // number of full batches: 23 walls give batches _0 and _1 of ten and _2 of three; 20
            // walls give _0 and _1 and no tail.
            int min = 10;

            // Batch IDs combine the floor ID, side name and texture title, followed by the batch
            // index.
            string batchID = ID +  "_" + name + "_" + title;
            int remainder = Mathf.CeilToInt(wallList.Count / min);
            int remainderIndex = wallList.Count - remainder * min; 
            for (int i = 0; i < remainder; i++)
            {
               List<StraightWall> stWallList = wallList.GetRange(i * min, min);

               GetSubMeshOfWallExportInfo(batchID + "_" + i, name, title, subMeshIndex, stWallList, ref map);
            }

            if (remainderIndex != 0)
            {
                List<StraightWall> stWallList = wallList.GetRange(remainder * min, remainderIndex);
                GetSubMeshOfWallExportInfo(batchID + "_" + remainder, name, title, subMeshIndex, stWallList, ref map);
            }

        }

        /// <summary>
        /// Writes one ManualObject record owned by this floor whose point list concatenates each
        /// wall's points for the given sub-mesh, textured with imageName plus .jpg.
        /// </summary>
        void GetSubMeshOfWallExportInfo(string id, string name, string imageName, int subMeshIndex, List<StraightWall> wallList, ref JsonData data)
        {
            JsonData wallExportInfo = new JsonData();
            wallExportInfo[ExportDataKeys.ID] = id;
            wallExportInfo[ExportDataKeys.NAME] = name;
            wallExportInfo[ExportDataKeys.SHAPECLASS] = "ManualObject";
            wallExportInfo[ExportDataKeys.BELONGTO] = this.ID;

            JsonData extend = new JsonData();
            JsonData pointList = new JsonData();
            extend["IsWall"] = true;
            extend["matImage"] = imageName + ".jpg";
            extend["renderOperationType"] = "4";
            // Taken from the floor's flag at export time, so a World's batches are written as not
            // pickable.
            extend["pickEnabled"] = this.pickedEnable;
            
            for (int j = 0; j < wallList.Count; j++)
            {
                StraightWall straightWall = wallList[j];
                straightWall.GetSubMeshPointList(subMeshIndex, ref pointList);
                
            }

            extend["points"] = pointList;
            wallExportInfo["_EXTEND_"] = extend;



            data[id] = wallExportInfo;
        }


        /// <summary>
        /// Children and wall batches go into the same flat map as the caller's record; batches are
        /// skipped when there are no straight walls.
        /// </summary>
        protected void ExportChildren(ref JsonData data)
        {
            
            for (int i = 0; i < mChildrenList.Count; i++)
            {

                BaseClass child = mChildrenList[i];
                child.Export(ref data);
            }

            if (this.straightWallList.Count > 0)
            {
                GetWallExportInfo(ref data);
            }
        }


        /// <summary>
        /// Writes only placements: rooms delegate to their own ExportChildren, direct Placement
        /// children are written unless named DoorOrWindow, and every other child type is skipped.
        /// </summary>
        public void ExportPlacments(ref JsonData data)
        {
            for (int i = 0; i < mChildrenList.Count; i++)
            {
                BaseClass child = this.mChildrenList[i];

                if (child is Room)
                {
                    Room room = child as Room;
                    room.ExportChildren(ref data);
                }
                else if (child is Placement)
                {
                    if(child.Name.Equals("DoorOrWindow"))
                    {
                        continue;
                    }
                    child.Export(ref data);
                  
                }
            }
        }


        public override void Export(ref JsonData data)
        {
     
            JsonData floorData = new JsonData();
            // The floor's record is filled first but stored last, after all child records, and its
            // shape class is overwritten with the floor label.
            base.Export(ref floorData);
           
            ExportChildren(ref data);

            floorData["_OFFSET_"] = Util.ChangeVector3ToListF(offset);

            floorData[ExportDataKeys.SHAPECLASS] = "楼层";
            data[ID] = floorData;
        }


       
    }
}
