/*
 * Removes a Room as an undoable command, and separately builds rooms from a floor plan's walls.
 * CmdDestroyRoom takes a memento of the room and notes its parent's ID when it is constructed, so
 * it must be built while the room still exists. Execute destroys the room by ID. UnExecute
 * recreates a Room under that ID beneath the parent, restores the memento and rebuilds it. ToJson
 * nests the memento as an object whose "type" tells FromJson which memento class to create.
 * ReGenerateAllRooms runs room detection on the plan's wall and corner lists and creates one Room
 * per result.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    public class CmdDestroyRoom : BaseCommand
    {
        public static string CmdName = "DestroyRoom";
        private string mID;
        private IMemento mRoomMemo;
        private string mParentId;

        public CmdDestroyRoom()
            : base()
        {

        }

        public CmdDestroyRoom(string id)
        {
            // The room must exist. The snapshot taken here is what UnExecute restores.
            Room room = ObjectManager.Instance.FindObject<Room>(id);
            mRoomMemo = room.CreateMemento();
            mID = id;
            mParentId = room.ParentObject.ID;
        }

        public CmdDestroyRoom(Room room)
        {
            mID = room.ID;
            mParentId = room.ParentObject.ID;
            mRoomMemo = room.CreateMemento();
        }

        public override void Execute()
        {
            ObjectManager.Instance.DestroyObject(mID);
        }

        public override void UnExecute()
        {
            BaseObject parent = ObjectManager.Instance.FindObject<BaseObject>(mParentId);
            Room room = ObjectManager.Instance.CreateObject<Room>(mID, parent);

            // Restored before Build so that the rebuild works from the saved state.
            room.RestoreMemento(mRoomMemo);

            room.Build();
        }

        public override string ToJson()
        {
            LitJson.JsonWriter writer = new LitJson.JsonWriter();
            writer.WriteObjectStart();
            {
                writer.WritePropertyName("cmd");
                writer.Write(CmdName);

                writer.WritePropertyName("id");
                writer.Write(mID);

                writer.WritePropertyName("pID");
                writer.Write(mParentId);

                writer.WritePropertyName("mem");
                {
                    writer.WriteObjectStart();
                    // The memento writes its own entries inside the object opened here. FromJson
                    // expects a "type" entry among them.
                    mRoomMemo.SerializeToJson(writer);
                    writer.WriteObjectEnd();
                }
            }
            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);

            mID = jsonData["id"].ToString();
            mParentId = jsonData["pID"].ToString();

            // The factory picks the memento class from "type", then the memento fills itself from
            // the same JSON object.
            mRoomMemo = ObjectFactory.CreateMemento(jsonData["mem"]["type"].ToString());
            mRoomMemo.DeseriallizeFromJson(jsonData["mem"]);
        }
    }

    public class ReGenerateAllRooms
    {
        public ReGenerateAllRooms()
        {

        }

        static public void GenerateAllRooms(FloorPlan floorPlan)
        {
            List<Wall> walls = floorPlan.wallList;
            List<WallCorner> corners = floorPlan.cornerList;

            List<RoomAlgoritmData> roomAlgoritmDatas;
            RoomAlgorithm.AutoDetectRoomCorners(walls, corners, out roomAlgoritmDatas);

            foreach (RoomAlgoritmData r in roomAlgoritmDatas)
            {
                // Each detected room gets a fresh ID with the plan as parent. Rooms are created
                // directly here, not through a command, and no existing room is removed.
                Room room = ObjectManager.Instance.CreateObject<Room>(ObjectManager.Instance.GenObjectID(), floorPlan);

                room.BuildParam(r,0.6f,0.6f,null);
            }
        }
    }
}
