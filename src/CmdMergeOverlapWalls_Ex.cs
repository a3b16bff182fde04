/*
 * Merges several walls into the floor plan at once. The constructor runs the split computation for
 * each input wall, pools the segments to create and the split points for each existing wall, and
 * marks which inputs gave a result. It then builds one split command for each affected wall, one
 * create command for each pooled segment in the brush's current style, and a destroy command for
 * each marked input that is not being split itself. Execute runs the splits, then the creates,
 * then the destroys, and then checks every wall pair for overlap. UnExecute goes in the opposite
 * order.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class CmdMergeOverlapWalls_Ex : BaseCommand
    {
        List<BaseCommand> splitWallCmdList = new List<BaseCommand>();
        List<CmdCreateWall> newWallCmdList = new List<CmdCreateWall>();
        List<Wall> newWalls = new List<Wall>();
        List<BaseCommand> destroyWallCmdList = new List<BaseCommand>();
        public CmdMergeOverlapWalls_Ex() { }

        public CmdMergeOverlapWalls_Ex(List<Wall> walls, FloorPlan floorPlan)
        {
            Dictionary<Wall, List<Vector3>> allSplitPoints = new Dictionary<Wall, List<Vector3>>();
            List<Vector3[]> newSegs = new List<Vector3[]>();
            // isDelete[i] records whether the computation for input wall i returned true. Only
            // walls marked this way are considered for destruction below.
            bool[] isDelete = new bool[walls.Count];
            for (int i = 0; i < walls.Count; i++)
            {
                Dictionary<Wall, List<Vector3>> splitPoints;
                List<Vector3[]> needToCreate;
                if (WallsAlgorithm.GenerateSplitSegements(walls[i], floorPlan, out splitPoints, out needToCreate))
                {
                    newSegs = Util.MergeList(needToCreate, newSegs);
                    foreach (Wall w in splitPoints.Keys)
                    {
                        // A wall that several inputs split gets its point lists merged, so it ends
                        // up with a single split command that carries all the points.
                        if (allSplitPoints.ContainsKey(w))
                        {
                            allSplitPoints[w] = Util.MergeList(allSplitPoints[w], splitPoints[w]);
                        }
                        else
                        {
                            allSplitPoints.Add(w, splitPoints[w]);
                        }
                    }
                    isDelete[i] = true;
                }
                else
                {
                    isDelete[i] = false;
                }
            }
            //begin establish cmd
            WallDecorateParam param;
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
            foreach (Wall w in allSplitPoints.Keys)
            {
                List<Vector3> points = allSplitPoints[w];
                BaseCommand cmd = new CmdSplitWallByPosList(w, points);
                splitWallCmdList.Add(cmd);
            }
            for (int i = 0; i < newSegs.Count; i++)
            {
                Vector3 p0 = newSegs[i][0];
                Vector3 p1 = newSegs[i][1];
                CmdCreateWall cmd = new CmdCreateWall(p0, p1, floorPlan, param, true);
                newWallCmdList.Add(cmd);
            }
            for (int i = 0; i < walls.Count; i++)
            {
                // A wall that is split is left to its split command and gets no destroy command,
                // even if it is marked. For example, with inputs A and B where A's result splits
                // B, A is destroyed and B is only split.
                if (allSplitPoints.ContainsKey(walls[i]))
                {
                    continue;
                }
                if (isDelete[i])
                {
                    destroyWallCmdList.Add(new CmdDestroyWall(walls[i]));
                }
            }

        }

        public static string CmdName = "MergeOverlapWalls_Ex";

        public List<Wall> GetResult()
        {
            return newWalls;
        }

        JsonData json;
        public override void FromJson(JsonData jsonData) { json = jsonData; }

        public override void Execute()
        {
            // After FromJson, the ids array is resolved to walls in FloorPlan.current and the
            // sub-commands are rebuilt once; json is then cleared so later calls skip this step.
            if (json != null) { List<Wall> ws = new List<Wall>(); for (int i = 0; i < json["ids"].Count; i++) ws.Add(ObjectManager.Instance.FindObject<Wall>(json["ids"][i].ToString())); json = null;
                CmdMergeOverlapWalls_Ex c = new CmdMergeOverlapWalls_Ex(ws, FloorPlan.current); splitWallCmdList = c.splitWallCmdList; newWallCmdList = c.newWallCmdList; destroyWallCmdList = c.destroyWallCmdList; }
            for (int i = 0; i < splitWallCmdList.Count; i++)
            {
                splitWallCmdList[i].Execute();
            }
            for (int i = 0; i < newWallCmdList.Count; i++)
            {
                newWallCmdList[i].Execute();
                Wall w = newWallCmdList[i].GetResult();
                newWalls.Add(w);
            }
            // Destroys run last, after the new segments exist.
            for (int i = 0; i < destroyWallCmdList.Count; i++)
            {
                destroyWallCmdList[i].Execute();
            }
            // Checks every wall pair in the current plan, with j above i so each pair is checked
            // once. For any overlapping pair, it logs both IDs, selects the first wall and
            // deselects the second.
            List<Wall> walls = FloorPlan.current.wallList;
            for (int i = 0; i < walls.Count; i++)
            {
                Wall w1 = walls[i];
                for (int j = i + 1; j < walls.Count; j++)
                {
                    Wall w2 = walls[j];
                    if (GraphicAlgorithm.IsSegmentsOverlap(w1.PathPoints, w2.PathPoints))
                    {
                        w1.OnSelect();
                        w2.OnDeselect();
                        Debug.Log("find overlap wall in merging " + w1.ID +" "+w2.ID);
                    }
                }
            }
        }

        public override void UnExecute()
        {
            // Destroys are undone in reverse list order, then creates and splits are undone in
            // list order.
            for (int i = destroyWallCmdList.Count - 1; i >= 0; i--)
            {
                destroyWallCmdList[i].UnExecute();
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
