/*
 * Merges one wall corner into another. Execute finds both corners by ID and destroys each wall
 * that runs between them. It then moves the from corner's other walls onto the to corner, destroys
 * the from corner unless it has the "Finish" tag, and rebuilds the to corner's walls. The destroy
 * commands and the IDs of the moved walls are kept, so UnExecute can restore the walls and the
 * corner and move the walls back. Only the two corner IDs are serialized, so the plan is worked
 * out again on each Execute.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class CmdMergeWallCorner : BaseCommand
    {
        string mFromCornerID;
        string mToCornerID;
        List<BaseCommand> mDestroyCmdList = new List<BaseCommand>();
        List<string> ChangeWallsIDList = new List<string>();
        List<Vector2[]> mDelWallSegs = new List<Vector2[]>(); 
        List<Wall> mNewWalls = new List<Wall>();

        public CmdMergeWallCorner() { }
        public CmdMergeWallCorner(WallCorner fromCorner, WallCorner toCorner) 
        {
            mFromCornerID = fromCorner.ID;
            mToCornerID = toCorner.ID;
        }


        public static string CmdName = "MergeWallCorner";

        public List<Vector2[]> GetDelWallSegs()
        {
            return mDelWallSegs;
        }

        public List<Wall> GetResult()
        {
            return mNewWalls;
        }

        public override void Execute()
        {
            // The destroy list is refilled from the current corners on each Execute.
            // ChangeWallsIDList is cleared by UnExecute instead.
            mDestroyCmdList.Clear();
            WallCorner fromCorner = ObjectManager.Instance.FindObject<WallCorner>(mFromCornerID);
            WallCorner toCorner = ObjectManager.Instance.FindObject<WallCorner>(mToCornerID);
            bool exist = false;
            List<Wall> needMergeWalls = new List<Wall>();
            for (int i = 0; i < fromCorner.Walls.Count; i++)
            {
                exist = false;
                Wall fromWall = fromCorner.Walls[i];
                for (int j = 0; j < toCorner.Walls.Count; j++)
                {
                    Wall toWall = toCorner.Walls[j];
                    // A wall found in both corners' lists joins the two corners. After the merge
                    // it would have both ends on the same corner, so it is destroyed.
                    if (fromWall.ID.Equals(toWall.ID))
                    {
                        BaseCommand delWallCmd = new CmdDestroyWall(fromWall);
                        mDestroyCmdList.Add(delWallCmd);
                        exist = true;
                    }
                }
                if (exist == false)
                {
                    needMergeWalls.Add(fromCorner.Walls[i]);
                }
            }
            for (int i = 0; i < needMergeWalls.Count; i++)
            {
                Wall w = needMergeWalls[i];
                // Only one end is moved, and the start is checked first.
                if (w.StartCorner.Equals(fromCorner))
                {
                    w.StartCorner = toCorner;
                }
                else if (w.EndCorner.Equals(fromCorner))
                {
                    w.EndCorner = toCorner;
                }
                ChangeWallsIDList.Add(w.ID);
            }

            for (int i = 0; i < mDestroyCmdList.Count; i++)
            {
                mDestroyCmdList[i].Execute();
            }

            // A corner with the "Finish" tag stays in place; any other from corner is destroyed.
            if (!fromCorner.CompareTag("Finish"))
            {
                CmdDestroyWallCorner delFtCorner = new CmdDestroyWallCorner(fromCorner);
                delFtCorner.Execute();
                // The corner destroy is added after the wall destroys, so UnExecute walks the list
                // backwards and brings the corner back before the walls.
                mDestroyCmdList.Add(delFtCorner);
            }
            toCorner.ReBuildAllWalls();
            for (int i = 0; i < toCorner.Walls.Count; i++)
            {
                toCorner.Walls[i].BuildAboutDoorOrWinsInfo();
            }
        }

        public override void UnExecute()
        {
            for (int i = mDestroyCmdList.Count - 1; i > -1; i--)
            {
                mDestroyCmdList[i].UnExecute();
            }

            WallCorner tCorner = ObjectManager.Instance.FindObject<WallCorner>(mToCornerID);
            WallCorner fCorner = ObjectManager.Instance.FindObject<WallCorner>(mFromCornerID);

            // Each moved wall is taken from the to corner back to the from corner, and then both
            // corners rebuild their walls.
            for (int i = 0; i < ChangeWallsIDList.Count; i++)
            {
                Wall w = ObjectManager.Instance.FindObject<Wall>(ChangeWallsIDList[i]);
                if (w.StartCorner.Equals(tCorner))
                    w.StartCorner = fCorner;
                else if (w.EndCorner.Equals(tCorner))
                    w.EndCorner = fCorner;
            }
            fCorner.ReBuildAllWalls();
            tCorner.ReBuildAllWalls();
            // Cleared so the next Execute starts with an empty list.
            ChangeWallsIDList.Clear();
        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WritePropertyName("fID");
            writer.Write(mFromCornerID);
            writer.WritePropertyName("tID");
            writer.Write(mToCornerID);
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            mFromCornerID = jsonData["fID"].ToString();
            mToCornerID = jsonData["tID"].ToString();
        }
    }
}
