/*
 * Undoable commands for rooms. CmdCreateRoom creates a Room under a parent from outline data,
 * keeps a memento when undone so a redo rebuilds the same room, and serialises its whole state to
 * JSON and back. CmdDestroyRooms holds one CmdDestroyRoom per room and forwards Execute, UnExecute
 * and serialisation to them in list order.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    public class CmdCreateRoom : BaseCommand
    {
        public static string CmdName = "CreateRoom";
        private string mName;
        private string mID;
        /// <summary>
        /// Outline data: the build flag, surround points and corner names.
        /// </summary>
        private RoomAlgoritmData roomData;
        private float mBlockWidth;
        private float mBlockHeight;
        private string mTexBundleID;
        private string mParentID;
        private Room mRoom;
        /// <summary>
        /// Snapshot taken in UnExecute; when present, Execute restores it instead of building from
        /// roomData.
        /// </summary>
        private IMemento roomMemo;
        public CmdCreateRoom()
        {
            
        }

        public CmdCreateRoom(string name, RoomAlgoritmData roomData,
                             float paramBlockWidth, float paramBlockHeight, string paramTexBundleID, BaseObject parent)
        {
            // The id is generated once here, so undo and redo reuse the same id.
            mID = ObjectManager.Instance.GenObjectID();
            mName = name;
            this.roomData = roomData;
            mBlockWidth = paramBlockWidth;
            mBlockHeight = paramBlockHeight;
            mTexBundleID = paramTexBundleID;
            mParentID = parent.ID;
        }

        /// <summary>
        /// Null until Execute has run.
        /// </summary>
        public Room GetResult()
        { return mRoom; }

        public string GetID()
        { return mID; }

        public override void Execute()
        {
            BaseObject parent = ObjectManager.Instance.FindObject<BaseObject>(mParentID);
            mRoom = Dranonor.ObjectManager.Instance.CreateObject<Room>(mID, parent);
            // Redo path: the memento rebuilds the room as it was before the undo.
            if (roomMemo != null)
            {
                mRoom.RestoreMemento(roomMemo);
                mRoom.name = mName;
                mRoom.Build();
            }
            else
            {
                mRoom.name = mName;
                mRoom.BuildParam(this.roomData, mBlockWidth, mBlockHeight, mTexBundleID);
            }
        }

        public override void UnExecute()
        {
            Room bo = ObjectManager.Instance.FindObject<Room>(mID);
            // The memento must be taken before DestroyObject, while the room still exists.
            roomMemo = bo.CreateMemento();
            Dranonor.ObjectManager.Instance.DestroyObject(mID);
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);
            // id, pID, tileW, tileH and data are read without presence checks; name defaults to
            // Room.
            mID = jsonData["id"].ToString();
            mParentID = jsonData["pID"].ToString();
            mTexBundleID = jsonData["texID"]?.ToString();
            mBlockWidth = float.Parse(jsonData["tileW"].ToString());
            mBlockHeight = float.Parse(jsonData["tileH"].ToString());
            mName = "Room";
            if (jsonData.ContainsKey("name"))
                mName = jsonData["name"].ToString();
            roomMemo = null;
            if (jsonData.ContainsKey("mem"))
            {
                roomMemo = Dranonor.ObjectFactory.CreateMemento(jsonData["mem"]["type"].ToString());
                roomMemo.DeseriallizeFromJson(jsonData["mem"]);
            }
            roomData = new RoomAlgoritmData();
            JsonData data = jsonData["data"];
            // build is stored as the string 1 or 0; anything other than 1 reads as false.
            roomData.mShouldBuild = data["build"].ToString() == "1" ? true : false;
            roomData.mSurroundPoints.Clear();
            JsonData pts = data["pts"];
            for (int i = 0; i < pts.Count; i++)
                roomData.mSurroundPoints.Add(StringConverter.ParseDVector3(pts[i].ToString()));

            roomData.mSurroundCorners.Clear();
            JsonData corners = data["corners"];
            for (int i = 0; i < corners.Count; i++)
                roomData.mSurroundCorners.Add(corners[i].ToString());

        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WritePropertyName("id");
            writer.Write(mID);
            writer.WritePropertyName("pID");
            writer.Write(mParentID);
            writer.WritePropertyName("texID");
            writer.Write(mTexBundleID);
            writer.WritePropertyName("tileW");
            // Floats are written as strings and parsed back with float.Parse in FromJson.
            writer.Write(mBlockWidth.ToString());
            writer.WritePropertyName("tileH");
            writer.Write(mBlockHeight.ToString());
            if (!string.IsNullOrEmpty(mName))
            {
                writer.WritePropertyName("name");
                writer.Write(mName);
            }
            // mem is written only after an UnExecute has stored a memento.
            if (roomMemo != null)
            {
                writer.WritePropertyName("mem");
                writer.WriteObjectStart();
                roomMemo.SerializeToJson(writer);
                writer.WriteObjectEnd();
            }
            writer.WritePropertyName("data");
            writer.WriteObjectStart();
            writer.WritePropertyName("build");
            writer.Write(roomData.mShouldBuild ? "1" : "0");
            writer.WritePropertyName("pts");
            writer.WriteArrayStart();
            // Points are written from SurroundPointsV3 and read back through
            // StringConverter.ParseDVector3 into mSurroundPoints.
            List<Vector3> surroundPoints = roomData.SurroundPointsV3;
            for (int i = 0; i < surroundPoints.Count; i++)
                writer.Write(StringConverter.ToString(surroundPoints[i]));


            writer.WriteArrayEnd();


            writer.WritePropertyName("corners");
            writer.WriteArrayStart();
            for (int i = 0; i < roomData.mSurroundCorners.Count; i++)
                writer.Write(roomData.mSurroundCorners[i]);

            writer.WriteArrayEnd();


            writer.WriteObjectEnd();
            // Closes data and then the outer object.
            writer.WriteObjectEnd();

            return writer.ToString();
        }
    }

    public class CmdDestroyRooms : BaseCommand
    {
        public static string CmdName = "DestroyRooms";
        /// <summary>
        /// One child command per room, run in forward list order by both Execute and UnExecute.
        /// </summary>
        List<CmdDestroyRoom> mCmdList = new List<CmdDestroyRoom>();

        public CmdDestroyRooms()
        {
 
        }

        public CmdDestroyRooms(List<Room> rooms)
        {
            for (int i = 0; i < rooms.Count; i++)
                mCmdList.Add(new CmdDestroyRoom(rooms[i]));
        }
        public override void Execute()
        {
            for (int i = 0; i < mCmdList.Count; i++)
                mCmdList[i].Execute();
        }

        public override void UnExecute()
        {
            for (int i = 0; i < mCmdList.Count; i++)
                mCmdList[i].UnExecute();
        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WritePropertyName("cmds");
            writer.WriteArrayStart();
            // Each child's JSON text is parsed back into JsonData and written into this writer, so
            // children appear as nested objects rather than quoted strings.
            for (int i = 0; i < mCmdList.Count; i++)
                JsonMapper.ToObject(mCmdList[i].ToJson()).ToJson(writer);

            writer.WriteArrayEnd();
            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);
            // Clearing first makes repeated FromJson calls replace the list instead of appending
            // to it.
            mCmdList.Clear();
            JsonData cmds = jsonData["cmds"];
            for (int i = 0; i < cmds.Count; i++)
            {
                CmdDestroyRoom cmd = new CmdDestroyRoom();
                cmd.FromJson(cmds[i]);
                mCmdList.Add(cmd);
            }

        }
    }
}
