/*
 * Merges one wall into the plan where it overlaps others. The wall is removed, the walls it
 * overlaps are split at computed points, and the leftover segments are created as new walls. The
 * constructor asks WallsAlgorithm for the split points of each affected wall and the segments to
 * create, and it builds sub-commands only when that call returns true; otherwise Execute does
 * nothing. FromJson only stores the data, and the next Execute rebuilds the sub-commands from the
 * stored wall ID against that wall's parent plan.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class CmdMergeOverlapWall_Ex : BaseCommand
    {
        BaseCommand destroyWallCmd;
        List<BaseCommand> splitWallCmdList = new List<BaseCommand>();
        List<CmdCreateWall> newWallCmdList = new List<CmdCreateWall>();
        List<Wall> newWalls = new List<Wall>();

        public CmdMergeOverlapWall_Ex() { }

        public CmdMergeOverlapWall_Ex(Wall wall,FloorPlan floorPlan )
        {
            Dictionary<Wall, List<Vector3>> splitPoints;
            List<Vector3[]> needToCreate;
            bool ret = WallsAlgorithm.GenerateSplitSegements(wall, floorPlan, out splitPoints, out needToCreate);

            if (ret)
            {
                //begin establish cmd
                WallDecorateParam param;
                // New segments take the brush's current style. With no prefab bundle set, they
                // become straight walls with the brush material on both sides; otherwise they
                // become prefab walls with that bundle.
                if (string.IsNullOrEmpty(Brush.WALL_PREFAB_BUNDLEID))
                {
                    param = new StraightWallDecorateParam();
                    StraightWallDecorateParam straightParam = param as StraightWallDecorateParam;
                    straightParam.LeftTexBundleID = Brush.WALL_MAT_BUNDLEID;
                    straightParam.RightTexBundleID = Brush.WALL_MAT_BUNDLEID;
                }
                else
                {
                    param = new PrefabWallDecorateParam();
                    PrefabWallDecorateParam prefabParam = param as PrefabWallDecorateParam;
                    prefabParam.PrefabBundleID = Brush.WALL_PREFAB_BUNDLEID;
                }
                for (int i = 0; i < needToCreate.Count; i++)
                {
                    Vector3 p0 = needToCreate[i][0];
                    Vector3 p1 = needToCreate[i][1];
                    // Every new wall command gets this same param instance.
                    CmdCreateWall cmd = new CmdCreateWall(p0, p1, floorPlan, param,true);
                    newWallCmdList.Add(cmd);
                }
                foreach (Wall w in splitPoints.Keys)
                {
                    List<Vector3> points = splitPoints[w];
                    BaseCommand cmd = new CmdSplitWallByPosList(w, points);
                    splitWallCmdList.Add(cmd);
                }
                destroyWallCmd = new CmdDestroyWall(wall);
            }
        }

        public static string CmdName = "MergeOverlapWall_Ex";

        public List<Wall> GetResult()
        {
            return newWalls;
        }

        JsonData json;
        public override void FromJson(JsonData jsonData) { json = jsonData; }

        public override void Execute()
        {
            // After loading from JSON, the command is rebuilt once here: a fresh instance is made
            // from the stored wall ID and its sub-command lists are copied. Clearing json stops
            // later calls from rebuilding again.
            if (json != null) { Wall wall = ObjectManager.Instance.FindObject<Wall>(json["id"].ToString()); CmdMergeOverlapWall_Ex c = new CmdMergeOverlapWall_Ex(wall, wall.ParentObject as FloorPlan); json = null;
                destroyWallCmd = c.destroyWallCmd; splitWallCmdList = c.splitWallCmdList; newWallCmdList = c.newWallCmdList; }
            // destroyWallCmd stays null when the split computation returned false.
            if (destroyWallCmd != null)
            {
                destroyWallCmd.Execute();
            }
            for (int i = 0; i < splitWallCmdList.Count; i++)
            {
                splitWallCmdList[i].Execute();
            }
            for (int i = 0; i < newWallCmdList.Count; i++)
            {
                newWallCmdList[i].Execute();
                // Each run appends its created walls to newWalls, which GetResult returns.
                newWalls.Add(newWallCmdList[i].GetResult());
            }
        }

        public override void UnExecute()
        {
            if (destroyWallCmd != null)
            {
                destroyWallCmd.UnExecute();
            }
            for (int i = 0; i < newWallCmdList.Count; i++)
            {
                newWallCmdList[i].UnExecute();
            }

            for (int i = 0; i < splitWallCmdList.Count; i++)
            {
                splitWallCmdList[i].UnExecute();
            }
        }

    }
}
