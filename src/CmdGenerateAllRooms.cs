/*
 * Rebuilds the current floor plan's set of rooms as one composite, undoable command. At
 * construction, CmdGenerateAllRooms detects rooms from the plan's walls and corners and turns each
 * result into child commands. A result that FindSimilarRoom reports as state 1 keeps its existing
 * room. Any other result gets a CmdCreateRoom, sometimes followed by a CmdRoomCopyParam. Old rooms
 * that are not kept go into a single CmdDestroyRooms at the end. Execute runs the children in
 * order, UnExecute undoes them in reverse, ToJson nests each child's JSON, and FromJson rebuilds
 * the children from their "cmd" names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    public class CmdGenerateAllRooms_New : BaseCommand
    {
        private List<BaseCommand> mCmds = new List<BaseCommand>();

        public CmdGenerateAllRooms_New(List<Wall> newWalls, List<Vector2[]> inserted_wall_segments, FloorPlan mManager)
        {
            
        }

        public override void Execute()
        {
           for(int i = 0; i < mCmds.Count; i++)
            {
                mCmds[i].Execute();
            }
        }

        public override void UnExecute()
        {
            for(int i = 0; i < mCmds.Count; i++)
            {
                mCmds[i].UnExecute();
            }
        }
    }

    public class CmdGenerateAllRooms : BaseCommand
    {
        public static string CmdName = "GenerateAllRooms";
        private List<BaseCommand> mCmds = new List<BaseCommand>();

        public CmdGenerateAllRooms()
        {

        }

        public CmdGenerateAllRooms(BaseObject mEnteredObj)
        {
            // Detection and matching use FloorPlan.current.
            FloorPlan mFP = FloorPlan.current;

            List<Room> allOldRooms = new List<Room>();

            List<RoomAlgoritmData> roomAlgoritmDatas;

            RoomAlgorithm.AutoDetectRoomCorners(mFP.wallList, mFP.cornerList, out roomAlgoritmDatas);


            // Starts as a copy of every existing room. Rooms matched with state 1 are taken out,
            // and whatever remains is destroyed by the last child command.
            allOldRooms.AddRange(mFP.roomList);
            for (int i = 0; i < roomAlgoritmDatas.Count; i++)
            {
                roomAlgoritmDatas[i].mSurroundCorners =roomAlgoritmDatas[i].GetRoomCorners(mFP);

                Room mSimilarRoom;
                int similarState = mFP.FindSimilarRoom(roomAlgoritmDatas[i], out mSimilarRoom);

                // State 1 keeps the existing room: no create command is added and that room leaves
                // the destroy list.
                if(similarState == 1)
                {
                    allOldRooms.Remove(mSimilarRoom);
                    continue;
                }

                CmdCreateRoom cmdCreateRoom = new CmdCreateRoom("房间", roomAlgoritmDatas[i], 0.6f, 0.6f, null, FloorPlan.current);
                mCmds.Add(cmdCreateRoom);

                // For states 2 and 3, settings are copied from the similar room when there is one
                // and its Area is not 0. The new room doesn't exist yet at this point, so
                // CmdRoomCopyParam gets only its ID.
                if (similarState == 2 ||
                    similarState == 3)
                {
                    if (mSimilarRoom != null)
                        if (!mSimilarRoom.Area.Equals(0))
                            mCmds.Add(new CmdRoomCopyParam(cmdCreateRoom.GetID(), mSimilarRoom));
                }

            }

            // Added last, so old rooms are destroyed only after the new ones have been created and
            // given their settings.
            mCmds.Add(new CmdDestroyRooms(allOldRooms));
        }

        public override void Execute()
        {
            for (int i = 0; i < mCmds.Count; i++)
            {
                mCmds[i].Execute();
            }
        }

        public override void UnExecute()
        {
            // Reverse order: the old rooms come back first, then the copies are undone, then the
            // created rooms are removed.
            for (int i = mCmds.Count - 1; i >= 0; i--)
            {
                mCmds[i].UnExecute();
            }
        }

        public override string ToJson()
        {
            LitJson.JsonWriter writer = new LitJson.JsonWriter();
            writer.WriteObjectStart();
            {
                writer.WritePropertyName("cmd");
                writer.Write(CmdName);

                writer.WritePropertyName("cmds");
                {
                    writer.WriteArrayStart();
                    for (int i = 0; i < mCmds.Count; i++)
                    {
                        // The child's JSON string is parsed and written back as a value, so it
                        // nests as an object instead of a quoted string.
                        LitJson.JsonMapper.ToObject(mCmds[i].ToJson()).ToJson(writer);
                    }
                    writer.WriteArrayEnd();
                }
            }
            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);

            LitJson.JsonData cmdArray = jsonData["cmds"];

            mCmds.Clear();

            for (int i = 0; i < cmdArray.Count; i++)
            {
                BaseCommand cmd = null;
                string cmdName = cmdArray[i]["cmd"].ToString();

                // Only these three names are recognized, matching the three kinds of child the
                // constructor adds.
                if (cmdName == CmdCreateRoom.CmdName)
                {
                    cmd = new CmdCreateRoom();
                }
                else if (cmdName == CmdRoomCopyParam.CmdName)
                {
                    cmd = new CmdRoomCopyParam();
                }
                else if (cmdName == CmdDestroyRooms.CmdName)
                {
                    cmd = new CmdDestroyRooms();
                }

                cmd.FromJson(cmdArray[i]);
                mCmds.Add(cmd);
            }
        }
    }
}
