/*
 * Splits one wall into two at a given position and records every step as a sub-command so the
 * split can be undone. Execute creates a new corner at the position and builds two walls with the
 * old wall's decoration: one from the old start corner to the new corner, one from the new corner
 * to the old end corner. It moves each opening to the new wall that contains it, then destroys the
 * old wall. UnExecute undoes the recorded steps in reverse. Corner and wall IDs are fixed before
 * Execute and serialized, so a command rebuilt from JSON recreates the same objects.
 */
using UnityEngine;

using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    /// <summary>
    /// 墙壁分割。
    /// </summary>
    public class CmdSplitWall : BaseCommand
    {
        //被分割的墙壁      
        private string mWallID;
        //分割点的位置
        private Vector3 mPos;
        //分割点的ID
        private string mNewCornerID;
        //分割点 
        private WallCorner mNewCorner;
        //生成的墙壁 
        private string[] mSplitWallsID = new string[] {  ObjectManager.Instance.GenObjectID(),
                                                         ObjectManager.Instance.GenObjectID() };
        //执行命令 
        private List<BaseCommand> mCmds = new List<BaseCommand>();
        //新生成的墙 
        private List<Wall> mNewWalls = new List<Wall>();
        public static string CmdName = "SplitWall";
        public CmdSplitWall() { }
        /// <summary>
        /// The new corner's ID is generated here, while the two wall IDs come from the field
        /// initializer. FromJson replaces all three with the stored values.
        /// </summary>
        public CmdSplitWall(Wall wall, Vector3 pos)
        {
            mWallID = wall.ID;
            mPos = pos;
            mNewCornerID = ObjectManager.Instance.GenObjectID();
        }

        //分割生成的墙壁 

        public List<Wall> GetResult() { return mNewWalls; }


        //得到分割点 

        public WallCorner GetNewWallCorner() { return mNewCorner; }

        public override void Execute()
        {
            mCmds.Clear();
            Wall wall = ObjectManager.Instance.FindObject<Wall>(mWallID);
            Vector3 copyInitPosition = mPos;
            BaseObject parent = wall.ParentObject;
            WallCorner wallCorner = WallCorner.Create(mNewCornerID, mPos, parent);
            Wall newWall1 = null;
            Wall newWall2 = null;
            //根据类型分割墙壁 
            if (wall is PrefabWall)
            {
                // Only PrefabWall and StraightManualWall are handled. Each branch casts the
                // decoration to its own parameter type before creating the two halves.
                PrefabWall pwall = wall as PrefabWall;
                PrefabWallDecorateParam oldWallDecorateParam = pwall.GetDecorateParam() as PrefabWallDecorateParam;
                // Example: a wall from (0,0,0) to (4,0,0) split at (1,0,0) gives mSplitWallsID[0]
                // from the old start corner to (1,0,0), and mSplitWallsID[1] from there to
                // (4,0,0).
                CmdCreateWall magicWallCmdCreate = new CmdCreateWall(mSplitWallsID[0],
                                                                            wall.StartCorner,
                                                                            wallCorner,
                                                                            parent,
                                                                            oldWallDecorateParam);
                mCmds.Add(magicWallCmdCreate);
                // Each creation is executed at once and its command recorded, so UnExecute can
                // remove the wall.
                magicWallCmdCreate.Execute();
                newWall1 = magicWallCmdCreate.GetResult();
                magicWallCmdCreate = new CmdCreateWall(mSplitWallsID[1],
                                                           wallCorner,
                                                           wall.EndCorner,
                                                           parent,
                                                           oldWallDecorateParam);
                mCmds.Add(magicWallCmdCreate);
                magicWallCmdCreate.Execute();
                newWall2 = magicWallCmdCreate.GetResult();

            }
            else if (wall is StraightManualWall)
            {
                StraightManualWall pw = wall as StraightManualWall;
                StraightWallDecorateParam oldWallDecorateParam = pw.GetDecorateParam() as StraightWallDecorateParam;

                CmdCreateWall magicWallCmdCreate = new CmdCreateWall(mSplitWallsID[0],
                                                                            wall.StartCorner,
                                                                            wallCorner,
                                                                            parent,
                                                                            oldWallDecorateParam);
                mCmds.Add(magicWallCmdCreate);
                magicWallCmdCreate.Execute();
                newWall1 = magicWallCmdCreate.GetResult();
                magicWallCmdCreate = new CmdCreateWall(mSplitWallsID[1],
                                                           wallCorner,
                                                           wall.EndCorner,
                                                           parent,
                                                           oldWallDecorateParam);
                mCmds.Add(magicWallCmdCreate);
                magicWallCmdCreate.Execute();
                newWall2 = magicWallCmdCreate.GetResult();

            }
            //设置新墙壁的初始参数
            newWall1.SetWallDecorateParam(wall.GetDecorateParam());
            newWall2.SetWallDecorateParam(wall.GetDecorateParam());
            mNewWalls.Add(newWall1);
            mNewWalls.Add(newWall2);

            // The corner returned by GetNewWallCorner is looked up on the floor by the split
            // position, not taken from the corner created above.
            mNewCorner = parent.GetComponent<FloorPlan>().GetWallCornerByPos(copyInitPosition);
            //洞口更换所属 

            int count = wall.doorOrWindowRoot.childCount;
            List<BaseCommand> singleWallCmds = new List<BaseCommand>();
            for (int i = 0; i < count; i++)
            {
                DoorOrWindow one = wall.doorOrWindowRoot.GetChild(i).GetComponent<DoorOrWindow>();

                // The first new wall is tested first, so an opening lying on both walls goes to
                // it. An opening on neither wall stays on the old wall.
                if (newWall1.IsPointOnWall(one.Position))
                {
                    CmdChangeDoorOrWinParent cmd = new CmdChangeDoorOrWinParent(one, newWall1);
                    singleWallCmds.Add(cmd);
                }
                else if (newWall2.IsPointOnWall(one.Position))
                {
                    CmdChangeDoorOrWinParent cmd = new CmdChangeDoorOrWinParent(one, newWall2);
                    singleWallCmds.Add(cmd);
                }
            }
            // The moves are collected first and run only after the loop has read every child of
            // doorOrWindowRoot by index.
            for (int i = 0; i < singleWallCmds.Count; i++)
            {
                singleWallCmds[i].Execute();
            }
            mCmds.AddRange(singleWallCmds);
            // The old wall is destroyed last, after its openings have been reparented. Because its
            // destroy command is recorded last, UnExecute restores the old wall first.
            CmdDestroyWall cmdDeldWall = new CmdDestroyWall(wall);
            cmdDeldWall.Execute();
            mCmds.Add(cmdDeldWall);
        }

        public override void UnExecute()
        {
            // Reverse order: the old wall comes back, the openings move back to it, and then the
            // two new walls are removed.
            for (int c = mCmds.Count - 1; c > -1; c--)
            {
                mCmds[c].UnExecute();
            }
            mNewWalls.Clear();
        }

        /// <summary>
        /// The position is stored as a string through StringConverter, and FromJson parses it back
        /// with ParseVector3.
        /// </summary>
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WritePropertyName("id");
            writer.Write(mWallID);
            writer.WritePropertyName("pos");
            writer.Write(StringConverter.ToString(mPos));
            writer.WritePropertyName("nCID");
            writer.Write(mNewCornerID);
            writer.WritePropertyName("nWID1");
            writer.Write(mSplitWallsID[0]);
            writer.WritePropertyName("nWID2");
            writer.Write(mSplitWallsID[1]);
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            mWallID = jsonData["id"].ToString();
            mPos = StringConverter.ParseVector3(jsonData["pos"].ToString());
            mNewCornerID = jsonData["nCID"].ToString();
            mSplitWallsID[0] = jsonData["nWID1"].ToString();
            mSplitWallsID[1] = jsonData["nWID2"].ToString();
        }
    }
}
