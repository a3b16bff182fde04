/*
 * Static helpers that wrap wall, corner, room, route, pipe and leak-line edits in command objects,
 * run them through CommandManager.Instance and return each command's result. The CreateWallByCmd
 * overloads read Brush.WALL_PREFAB_BUNDLEID to choose between a straight manual wall and a prefab
 * wall. The straight builders then apply Brush.WALL_MAT_BUNDLEID when it is set. The room helpers
 * work on FloorPlan.current: they split walls at intersections, merge overlaps and rebuild rooms.
 * Some of them gather the 2D segments of removed walls and pass them to the room update. Walls
 * tagged "Finish" are skipped in every room and merge pass.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    /// <summary>
    /// 命令工具
    /// </summary>
    public class CmdUtil
    {
        /// <summary>
        /// 根据墙体信息创建一面墙体
        /// </summary>
        /// <param name="start">起点</param>
        /// <param name="end">终点</param>
        /// <returns>创建的墙体</returns>
        public static Wall CreateWallByCmd(WallCorner start, WallCorner end)
        {
            // A null or empty Brush.WALL_PREFAB_BUNDLEID routes to the straight manual wall
            // builder. Any other value is handed to the prefab builder as its bundle ID. Both
            // branches build on FloorPlan.current.
            if (string.IsNullOrEmpty(Brush.WALL_PREFAB_BUNDLEID))
            {
                return CreateStraightManualWallByCmd(start, end, FloorPlan.current);
            }
            else
            {
                return CreatePrefabWallByCmd(start, end, Brush.WALL_PREFAB_BUNDLEID, FloorPlan.current);
            }
        }
        /// <summary>
        /// 根据墙体信息创建一面墙体
        /// </summary>
        /// <param name="startPos">起点</param>
        /// <param name="endPos">终点</param>
        /// <returns>创建的墙体</returns>
        public static Wall CreateWallByCmd(Vector3 startPos, Vector3 endPos)
        {
            // Same branch as the corner overload, but both endpoints are given as raw positions.
            if (string.IsNullOrEmpty(Brush.WALL_PREFAB_BUNDLEID))
            {
                return CreateStraightManualWallByCmd(startPos, endPos, FloorPlan.current);
            }
            else
            {
                return CreatePrefabWallByCmd(startPos, endPos, Brush.WALL_PREFAB_BUNDLEID, FloorPlan.current);
            }
        }
        /// <summary>
        /// 根据墙体信息创建一面墙体
        /// </summary>
        /// <param name="startPos">起点</param>
        /// <param name="endPos">终点</param>
        /// <param name="findFitCorner">是否重合</param>
        /// <returns>创建的墙体</returns>
        public static Wall CreateWallByCmd(Vector3 startPos, Vector3 endPos, bool findFitCorner)
        {
            // findFitCorner is forwarded unchanged to whichever builder is chosen, and from there
            // to CmdCreateWall.
            if (string.IsNullOrEmpty(Brush.WALL_PREFAB_BUNDLEID))
            {
                return CreateStraightManualWallByCmd(startPos, endPos, FloorPlan.current, findFitCorner);
            }
            else
            {
                return CreatePrefabWallByCmd(startPos, endPos, Brush.WALL_PREFAB_BUNDLEID, FloorPlan.current, findFitCorner);
            }
        }
        /// <summary>
        /// 根据墙体信息创建一面墙体
        /// </summary>
        /// <param name="startCorner">起点</param>
        /// <param name="endPos">终点</param>
        /// <param name="findFitCorner">是否重合</param>
        /// <returns>创建的墙体</returns>
        public static Wall CreateWallByCmd(WallCorner startCorner, Vector3 endPos, bool findFitCorner)
        {
            // Mixed form: the start is an existing corner and the end is a position. The prefab
            // branch and findFitCorner are handled as in the other overloads.
            if (string.IsNullOrEmpty(Brush.WALL_PREFAB_BUNDLEID))
            {
                return CreateStraightManualWallByCmd(startCorner, endPos, FloorPlan.current, findFitCorner);
            }
            else
            {
                return CreatePrefabWallByCmd(startCorner, endPos, Brush.WALL_PREFAB_BUNDLEID, FloorPlan.current, findFitCorner);
            }
        }
        /// <summary>
        /// 根据墙体信息创建一面墙体
        /// </summary>
        /// <param name="startPos">起点</param>
        /// <param name="endCorner">终角</param>
        /// <param name="findFitCorner">是否重合</param>
        /// <returns>创建的墙体</returns>
        public static Wall CreateWallByCmd(Vector3 startPos, WallCorner endCorner, bool findFitCorner)
        {
            // Mirror of the previous overload: the start is a position and the end is an existing
            // corner.
            if (string.IsNullOrEmpty(Brush.WALL_PREFAB_BUNDLEID))
            {
                return CreateStraightManualWallByCmd(startPos, endCorner, FloorPlan.current, findFitCorner);
            }
            else
            {
                return CreatePrefabWallByCmd(startPos, endCorner, Brush.WALL_PREFAB_BUNDLEID, FloorPlan.current, findFitCorner);
            }
        }
        private void ProcessRepeatCorners()
        {
            FloorPlan floorPlan = FloorPlan.current.GetComponent<FloorPlan>();
            List<WallCorner> corners = floorPlan.cornerList;

            Dictionary<Vector3, List<WallCorner>> repeatCornersDic = new Dictionary<Vector3, List<WallCorner>>();
            for (int i = 0; i < corners.Count; i++)
            {
                WallCorner corner = corners[i];
                for (int j = 1; j < corners.Count; j++)
                {
                    WallCorner anotherCorner = corners[j];
                    if (Util.IsVector3ApproximatelyEqual(corner.Position, anotherCorner.Position))
                    {
                        if (repeatCornersDic.ContainsKey(corner.Position))
                        {
                            repeatCornersDic[corner.Position].Add(anotherCorner);
                        }
                        else
                        {
                            repeatCornersDic.Add(corner.Position, new List<WallCorner>());
                        }
                    }
                }
            }
            foreach (var list in repeatCornersDic.Values)
            {
                for (var i = 0; i < list.Count; i++)
                {
                    UnityEngine.Debug.Log("del repeat corner " + list[i].ID);
                    ObjectManager.Instance.DestroyObject(list[i]);
                }
            }
        }
        /// <summary>
        /// 根据墙体生成房间
        /// </summary>
        public static void GenerateAllRoomsByCmd()
        {
            // Rebuilds rooms for FloorPlan.current as it stands. Unlike the overload that takes a
            // wall list, no splitting or merging happens first.
            CmdGenerateAllRooms generateAllRoomsCmd = new CmdGenerateAllRooms(FloorPlan.current);
            CommandManager.Instance.Execute(generateAllRoomsCmd);
        }
        /// <summary>
        /// 根据墙体生成房间
        /// </summary>
        /// <param name="walls">墙体列表</param>
        public static void GenerateAllRoomsByCmd(List<Wall> walls)
        {
            // splitWalls collects the pieces produced by cutting at intersections. allWalls is the
            // final set handed to the overlap merge.
            List<Wall> splitWalls = new List<Wall>();
            List<Wall> allWalls = new List<Wall>();
            // Keys are the walls the algorithm reports as intersected. Each value holds the cut
            // positions passed to that wall's split command.
            Dictionary<Wall, List<Vector3>> map = WallsAlgorithm.CalIntersectedInfo(walls);
            foreach (var wall in map.Keys)
            {
                splitWalls.AddRange(SplitWallByPosCmd(wall, map[wall]));
            }

            // The Finish check runs after every split command has executed, so it sees any tag
            // those commands set. Tagged walls stay out of the merge set.
            for(int i = 0; i < walls.Count; i++)
            {
                if(walls[i].CompareTag("Finish"))
                {
                    continue;
                }
                allWalls.Add(walls[i]);
            }

            // Split pieces join the untagged input walls, so overlaps among both groups are merged
            // in one pass.
            allWalls.AddRange(splitWalls);
            // The merged list this returns is not kept. The room command below is given only
            // FloorPlan.current.
            MergeOverlapWallsByCmd_Ex(allWalls);

            CmdGenerateAllRooms generateAllRoomsCmd = new CmdGenerateAllRooms(FloorPlan.current);
            CommandManager.Instance.Execute(generateAllRoomsCmd);
        }

        /// <summary>
        /// Logs every pair of walls in FloorPlan.current whose path points overlap, with print used
        /// as a label in the message.
        /// </summary>
        private static void FindRepeatWalls(string print)
        {
            var walls = FloorPlan.current.wallList;
            for (int i = 0; i < walls.Count; i++)
            {
                var curWall = walls[i];
                // Starting j after i checks each unordered pair once and never compares a wall
                // with itself.
                for(int j = i + 1; j < walls.Count; j++)
                {
                    var anotherWall = walls[j];
                    if(GraphicAlgorithm.IsSegmentsOverlap(curWall.PathPoints, anotherWall.PathPoints))
                    {
                        curWall.OnSelect();
                        anotherWall.OnDeselect();
                        UnityEngine.Debug.LogWarning("find overlap wall " + print + " "+ curWall.ID + " " + anotherWall.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Works in passes over FloorPlan.current. It first destroys walls whose length is
        /// approximately zero, then scans for walls that overlap another and for corners that share
        /// a position with another.
        /// </summary>
        public static void CleanWrongData()
        {
            var walls = FloorPlan.current.wallList;
            var corners = FloorPlan.current.cornerList;
            Wall overlapWall = null;
            WallCorner wallCorner = null;

            // Zero-length walls are gathered first and destroyed in a second loop, so no destroy
            // command runs while wallList is being indexed.
            List<Wall> tmpWalls = new List<Wall>();
            for (int j = 0; j < walls.Count; j++)
            {
                var wall = walls[j];
                if (Util.IsFloat3ApproximatelyEqual(wall.Length, 0))
                {
                    tmpWalls.Add(wall);
                }
            }
            for (int j = 0; j < tmpWalls.Count; j++)
            {
                var wall = tmpWalls[j];
                CommandManager.Instance.Execute(new CmdDestroyWall(wall));
            }
            // The same temporary list is emptied and reused for the overlap scan.
            tmpWalls.Clear();

            //查找重叠墙
            walls = FloorPlan.current.wallList;
            // walls was read again from wallList just above, after the destroy commands ran, so
            // this pass sees the list as it stands after the deletions.
            for (int j = 0; j < walls.Count; j++)
            {
                var wall = walls[j];
                overlapWall = FloorPlan.current.GetOverlapWall(wall);
                if (overlapWall != null)
                {
                    tmpWalls.Add(wall);
                }
            }
            for (int j = 0; j < tmpWalls.Count; j++)
            {
            }

            //查找重叠点
            for (int j = 0; j < corners.Count; j++)
            {
                var corner = corners[j];
                wallCorner = FloorPlan.current.GetWallCornerByPos(corner.Position, corner);
                if (wallCorner != null)
                {
                }
            }
        }
        /// <summary>
        /// 根据墙体生成房间
        /// </summary>
        /// <param name="walls">墙体列表</param>
        /// <param name="oldWallSegs">已存在的墙体段</param>
        /// <returns></returns>
        public static List<Wall> GenerateRoomsByCmd(List<Wall> walls, List<Vector2[]> oldWallSegs)
        {
            
            // Here merging runs before intersection splitting, the reverse order of
            // GenerateAllRoomsByCmd(List<Wall>). The segments the merge removed seed the
            // deleted-segment list.
            List<Vector2[]> delWallSegs;
            List<Wall> mergedWalls = MergeOverlapWallsByCmd(walls, out delWallSegs);

            // The caller's old segments are appended so the room update gets all removed segments
            // in one list. oldWallSegs must not be null, or AddRange throws.
            delWallSegs.AddRange(oldWallSegs);

            List<Wall> splitWalls = new List<Wall>();
            // Intersections are computed only among the merged walls.
            Dictionary<Wall, List<Vector3>> map = WallsAlgorithm.CalIntersectedInfo(mergedWalls);
            foreach (var wall in map.Keys)
            {
                // The wall's 2D path is recorded as deleted before the split, so the pre-split
                // geometry is what gets recorded.
                delWallSegs.Add(wall.PathPointsV2);
                splitWalls.AddRange(SplitWallByPosCmd(wall, map[wall]));
            }


            // Originals are destroyed only after every split has run, because each split command
            // still takes the original wall as input.
            foreach (var wall in map.Keys)
            {
                DestroyWallByCmd(wall);
            }
            // Merged walls not tagged Finish are appended after the split pieces. The tag is read
            // after the destroy commands above have run.
            for(int i = 0; i < mergedWalls.Count; i++)
            {
                if(!mergedWalls[i].CompareTag("Finish"))
                {
                    splitWalls.Add(mergedWalls[i]);
                }
            }

            // With no walls left, the room update is skipped and an empty list is returned. The
            // per-room results from UpdateRooms_new are discarded.
            if (splitWalls.Count > 0)
            {
                List<RoomAlgoritmData> results;
                RoomAlgorithm.UpdateRooms_new(splitWalls, delWallSegs, FloorPlan.current, out results);
            }

            return splitWalls;
        }

        /// <summary>
        /// 合并重叠墙体（新）
        /// </summary>
        /// <param name="walls">墙列表</param>
        /// <returns></returns>
        public static List<Wall> MergeOverlapWallsByCmd_Ex(List<Wall> walls)
        {
            // Iterates its own copy of the input, so the caller's list is never walked while the
            // merge commands run.
            List<Wall> result = new List<Wall>();
            List<Wall> allWalls = new List<Wall>();
            List<Wall> newWalls = new List<Wall>();
            for (int i = 0; i < walls.Count; i++)
            {
                allWalls.Add(walls[i]);
            }
            // Each untagged wall gets its own merge command against FloorPlan.current. The tag is
            // read when that wall's turn comes, so a wall tagged Finish by an earlier command in
            // this loop is skipped.
            for (int i = 0; i < allWalls.Count; i++)
            {
                var wall = allWalls[i];
                if (wall.CompareTag("Finish"))
                {
                    continue;
                }
                var cmd = new CmdMergeOverlapWall_Ex(allWalls[i], FloorPlan.current);
                CommandManager.Instance.Execute(cmd);
                // All command results are gathered here. Null entries are dropped in the next
                // loop.
                newWalls.AddRange(cmd.GetResult());
            }
            for (int i = 0; i < newWalls.Count; i++)
            {
                var wall = newWalls[i];
                if (wall != null)
                {
                    result.Add(wall);
                }

            }
            // Surviving originals follow the new walls, and the Finish check is repeated so walls
            // tagged during the merge loop are left out. Example: input [A, B]; A's command
            // returns [C] and tags B. Then B is skipped in both loops and the result is [C, A].
            for (int i = 0; i < allWalls.Count; i++)
            {
                var wall = allWalls[i];
                if (wall.CompareTag("Finish"))
                {
                    continue;
                }
                result.Add(wall);
            }
            return result;
        }
        /// <summary>
        /// 合并重叠墙体
        /// </summary>
        /// <param name="walls">墙体列表</param>
        /// <param name="delWallSegs">删除墙体段</param>
        /// <returns></returns>
        public static List<Wall> MergeOverlapWallsByCmd(List<Wall> walls, out List<Vector2[]> delWallSegs)
        {
            // Unlike the _Ex variant, the result holds only walls returned by the merge commands,
            // not the surviving inputs. delWallSegs is always assigned, so an empty input yields
            // two empty lists.
            List<Wall> result = new List<Wall> ();
            List<Wall> allWalls = new List<Wall>();
            delWallSegs = new List<Vector2[]>();
            for (int i = 0; i < walls.Count; i++)
            {
                allWalls.Add(walls[i]);
            }
            for (int i = 0; i < allWalls.Count; i++)
            {
                var wall = allWalls[i];
                if (wall.CompareTag("Finish"))
                {
                    continue;
                }

                // CmdMergeOverlapWalls gets only the wall, with no floor argument, unlike
                // CmdMergeOverlapWall_Ex.
                var cmd = new CmdMergeOverlapWalls(wall);
                CommandManager.Instance.Execute(cmd);

                List<Wall> overlappedWalls = cmd.GetResult();
                // Segments removed by each command are accumulated across all walls, in loop
                // order.
                delWallSegs.AddRange(cmd.GetDelWallSegs());
                for (int j = 0; j < overlappedWalls.Count; j++)
                {
                    var eWall = overlappedWalls[j];
                    if (eWall != null)
                    {
                        result.Add(eWall);

                    }

                }
            }
            return result;
        }
        /// <summary>
        /// 根据墙体信息创建一面墙体
        /// </summary>
        /// <param name="start">起点</param>
        /// <param name="end">终点</param>
        /// <param name="floor">楼层</param>
        /// <returns>创建的墙体</returns>
        public static StraightManualWall CreateStraightManualWallByCmd(WallCorner start, WallCorner end, BaseObject floor)
        {
            // Straight walls start from a default decorate parameter. The wall is read from the
            // command's result once Execute returns.
            var wallDP = new StraightWallDecorateParam();
            CmdCreateWall cmdCreateWall = new CmdCreateWall(start, end, floor, wallDP);
            CommandManager.Instance.Execute(cmdCreateWall);
            // The as cast yields null if the command's result is not a StraightManualWall.
            StraightManualWall wall = cmdCreateWall.GetResult() as StraightManualWall;

            // When the brush holds a material bundle, it is applied through two separate fill
            // commands: one with the flag true and one with it false.
            if (!string.IsNullOrEmpty(Brush.WALL_MAT_BUNDLEID))
            {
                CommandManager.Instance.Execute(new CmdWallFillMaterial(wall, true, Brush.WALL_MAT_BUNDLEID));
                CommandManager.Instance.Execute(new CmdWallFillMaterial(wall, false, Brush.WALL_MAT_BUNDLEID));
            }

            return wall;
        }

        /// <summary>
        /// 根据墙体信息创建一面墙体
        /// </summary>
        /// <param name="start">起点</param>
        /// <param name="end">终点</param>
        /// <param name="floor">楼层</param>
        /// <returns>创建的墙体</returns>
        public static StraightManualWall CreateStraightManualWallByCmd(Vector3 start, Vector3 end, BaseObject floor)
        {
            // Same steps as the corner overload, with positions for both ends.
            var wallDP = new StraightWallDecorateParam();
            CmdCreateWall cmdCreateWall = new CmdCreateWall(start, end, floor, wallDP);
            CommandManager.Instance.Execute(cmdCreateWall);
            StraightManualWall wall = cmdCreateWall.GetResult() as StraightManualWall;

            if (!string.IsNullOrEmpty(Brush.WALL_MAT_BUNDLEID))
            {
                CommandManager.Instance.Execute(new CmdWallFillMaterial(wall, true, Brush.WALL_MAT_BUNDLEID));
                CommandManager.Instance.Execute(new CmdWallFillMaterial(wall, false, Brush.WALL_MAT_BUNDLEID));
            }

            return wall;
        }

        /// <summary>
        /// 根据墙体信息创建一面墙体
        /// </summary>
        /// <param name="start">起点</param>
        /// <param name="end">终点</param>
        /// <param name="floor">楼层</param>
        /// <param name="findFitCorner">是否重合</param>
        /// <returns>创建的墙体</returns>
        public static StraightManualWall CreateStraightManualWallByCmd(Vector3 start, Vector3 end, BaseObject floor, bool findFitCorner)
        {
            // Same steps again, but findFitCorner is also passed to CmdCreateWall.
            var wallDP = new StraightWallDecorateParam();
            CmdCreateWall cmdCreateWall = new CmdCreateWall(start, end, floor, wallDP, findFitCorner);
            CommandManager.Instance.Execute(cmdCreateWall);
            StraightManualWall wall = cmdCreateWall.GetResult() as StraightManualWall;

            if (!string.IsNullOrEmpty(Brush.WALL_MAT_BUNDLEID))
            {
                CommandManager.Instance.Execute(new CmdWallFillMaterial(wall, true, Brush.WALL_MAT_BUNDLEID));
                CommandManager.Instance.Execute(new CmdWallFillMaterial(wall, false, Brush.WALL_MAT_BUNDLEID));
            }

            return wall;
        }

        /// <summary>
        /// 根据墙体信息创建一面墙体
        /// </summary>
        /// <param name="startCroner">起点</param>
        /// <param name="end">终点</param>
        /// <param name="floor">楼层</param>
        /// <param name="findFitCorner">是否重合</param>
        /// <returns>创建的墙体</returns>
        public static StraightManualWall CreateStraightManualWallByCmd(WallCorner startCroner, Vector3 end, BaseObject floor, bool findFitCorner)
        {
            // Same steps, starting from an existing corner and ending at a position.
            var wallDP = new StraightWallDecorateParam();
            CmdCreateWall cmdCreateWall = new CmdCreateWall(startCroner, end, floor, wallDP, findFitCorner);
            CommandManager.Instance.Execute(cmdCreateWall);
            StraightManualWall wall = cmdCreateWall.GetResult() as StraightManualWall;

            if (!string.IsNullOrEmpty(Brush.WALL_MAT_BUNDLEID))
            {
                CommandManager.Instance.Execute(new CmdWallFillMaterial(wall, true, Brush.WALL_MAT_BUNDLEID));
                CommandManager.Instance.Execute(new CmdWallFillMaterial(wall, false, Brush.WALL_MAT_BUNDLEID));
            }

            return wall;
        }

        /// <summary>
        /// 根据墙体信息创建一面墙体
        /// </summary>
        /// <param name="start">起点</param>
        /// <param name="endCroner">终点</param>
        /// <param name="floor">楼层</param>
        /// <param name="findFitCorner">是否重合</param>
        /// <returns>创建的墙体</returns>
        public static StraightManualWall CreateStraightManualWallByCmd(Vector3 start, WallCorner endCroner, BaseObject floor, bool findFitCorner)
        {
            // Same steps, starting from a position and ending at an existing corner.
            var wallDP = new StraightWallDecorateParam();
            CmdCreateWall cmdCreateWall = new CmdCreateWall(start, endCroner, floor, wallDP, findFitCorner);
            CommandManager.Instance.Execute(cmdCreateWall);
            StraightManualWall wall = cmdCreateWall.GetResult() as StraightManualWall;

            if(!string.IsNullOrEmpty(Brush.WALL_MAT_BUNDLEID))
            {
                CommandManager.Instance.Execute(new CmdWallFillMaterial(wall, true, Brush.WALL_MAT_BUNDLEID));
                CommandManager.Instance.Execute(new CmdWallFillMaterial(wall, false, Brush.WALL_MAT_BUNDLEID));
            }

            return wall;
        }

        /// <summary>
        /// 根据墙体信息创建一面墙体
        /// </summary>
        /// <param name="start">起点</param>
        /// <param name="end">终点</param>
        /// <param name="bundleID">预制件包ID</param>
        /// <param name="floor">楼层</param>
        /// <returns>创建的墙体</returns>
        public static PrefabWall CreatePrefabWallByCmd(WallCorner start, WallCorner end, string bundleID, BaseObject floor)
        {
            // Prefab walls carry the bundle ID in their decorate parameter. Unlike the straight
            // builders, no material fill follows.
            var wallDP = new PrefabWallDecorateParam();
            wallDP.PrefabBundleID = bundleID;
            CmdCreateWall cmdCreateWall = new CmdCreateWall(start, end, floor, wallDP);
            CommandManager.Instance.Execute(cmdCreateWall);
            // The as cast yields null if the created wall is not a PrefabWall.
            return cmdCreateWall.GetResult() as PrefabWall;
        }
        /// <summary>
        /// 根据墙体信息创建一面墙体
        /// </summary>
        /// <param name="start">起点</param>
        /// <param name="end">终点</param>
        /// <param name="bundleID">预制件包ID</param>
        /// <param name="floor">楼层</param>
        /// <returns>创建的墙体</returns>
        public static PrefabWall CreatePrefabWallByCmd(Vector3 start, Vector3 end, string bundleID, BaseObject floor)
        {
            // Same as the corner overload, with positions for both ends.
            var wallDP = new PrefabWallDecorateParam();
            wallDP.PrefabBundleID = bundleID;
            CmdCreateWall cmdCreateWall = new CmdCreateWall(start, end, floor, wallDP);
            CommandManager.Instance.Execute(cmdCreateWall);
            return cmdCreateWall.GetResult() as PrefabWall;
        }
        /// <summary>
        /// 根据墙体信息创建一面墙体
        /// </summary>
        /// <param name="start">起点</param>
        /// <param name="end">终点</param>
        /// <param name="bundleID">预制件包ID</param>
        /// <param name="floor">楼层</param>
        /// <param name="findFitCorner">是否重合</param>
        /// <returns>创建的墙体</returns>
        public static PrefabWall CreatePrefabWallByCmd(Vector3 start, Vector3 end, string bundleID, BaseObject floor, bool findFitCorner)
        {
            // Same again, with findFitCorner passed on to CmdCreateWall.
            var wallDP = new PrefabWallDecorateParam();
            wallDP.PrefabBundleID = bundleID;
            CmdCreateWall cmdCreateWall = new CmdCreateWall(start, end, floor, wallDP, findFitCorner);
            CommandManager.Instance.Execute(cmdCreateWall);
            return cmdCreateWall.GetResult() as PrefabWall;
        }
        /// <summary>
        /// 根据墙体信息创建一面墙体
        /// </summary>
        /// <param name="start">起点</param>
        /// <param name="end">终点</param>
        /// <param name="bundleID">预制件包ID</param>
        /// <param name="floor">楼层</param>
        /// <param name="findFitCorner">是否重合</param>
        /// <returns>创建的墙体</returns>
        public static PrefabWall CreatePrefabWallByCmd(WallCorner start, Vector3 end, string bundleID, BaseObject floor, bool findFitCorner)
        {
            // Start is an existing corner and the end is a position; otherwise as above.
            var wallDP = new PrefabWallDecorateParam();
            wallDP.PrefabBundleID = bundleID;
            CmdCreateWall cmdCreateWall = new CmdCreateWall(start, end, floor, wallDP, findFitCorner);
            CommandManager.Instance.Execute(cmdCreateWall);
            return cmdCreateWall.GetResult() as PrefabWall;
        }
        /// <summary>
        /// 根据墙体信息创建一面墙体
        /// </summary>
        /// <param name="start">起点</param>
        /// <param name="end">终点</param>
        /// <param name="bundleID">预制件包ID</param>
        /// <param name="floor">楼层</param>
        /// <param name="findFitCorner">是否重合</param>
        /// <returns>创建的墙体</returns>
        public static PrefabWall CreatePrefabWallByCmd(Vector3 start, WallCorner end, string bundleID, BaseObject floor, bool findFitCorner)
        {
            // Start is a position and the end is an existing corner; otherwise as above.
            var wallDP = new PrefabWallDecorateParam();
            wallDP.PrefabBundleID = bundleID;
            CmdCreateWall cmdCreateWall = new CmdCreateWall(start, end, floor, wallDP, findFitCorner);
            CommandManager.Instance.Execute(cmdCreateWall);
            return cmdCreateWall.GetResult() as PrefabWall;
        }
        /// <summary>
        /// 删除墙体
        /// </summary>
        /// <param name="wall">墙体</param>
        public static void DestroyWallByCmd(Wall wall)
        {
            // Destroys the wall through an executed CmdDestroyWall.
            CmdDestroyWall cmdDestroyWall = new CmdDestroyWall(wall);
            CommandManager.Instance.Execute(cmdDestroyWall);
        }
        /// <summary>
        /// 移动墙体角点
        /// </summary>
        /// <param name="corner">角点</param>
        /// <param name="offSet">移动偏移量</param>
        public static void MoveWallCornerByCmd(WallCorner corner, Vector3 offSet)
        {
            CmdMoveWallCorner cmdMoveWallCorner = new CmdMoveWallCorner(corner, offSet);
            // This helper hands its command to CommandManager.Push, whereas the other helpers here
            // call Execute.
            CommandManager.Instance.Push(cmdMoveWallCorner);
        }

        /// <summary>
        /// 合并corner
        /// </summary>
        /// <param name="fromCorner">源角点</param>
        /// <param name="toCorner">目标角点</param>
        /// <param name="oldSegs">旧segments</param>
        /// <returns>墙体列表</returns>
        public static List<Wall> MergeCornerByCmd(WallCorner fromCorner, WallCorner toCorner, ref List<Vector2[]> oldSegs)
        {
            // oldSegs is passed by ref but is only appended to, never reassigned, so it must be
            // non-null. The segments of walls removed by the merge are added before the resulting
            // walls are returned.
            CmdMergeWallCorner cmdMergeWallCorner = new CmdMergeWallCorner(fromCorner, toCorner);
            CommandManager.Instance.Execute(cmdMergeWallCorner);
            oldSegs.AddRange(cmdMergeWallCorner.GetDelWallSegs());
            return cmdMergeWallCorner.GetResult();
        }
        /// <summary>
        /// 对墙体进行切分
        /// </summary>
        /// <param name="wall">墙体</param>
        /// <param name="posList">切割点列表</param>
        /// <returns>墙体列表</returns>
        public static List<Wall> SplitWallByPosCmd(Wall wall, List<Vector3> posList)
        {
            // Cuts the wall at every position in posList and returns the pieces the command
            // produced.
            CmdSplitWallByPosList cmdSplitWall = new CmdSplitWallByPosList(wall, posList);
            CommandManager.Instance.Execute(cmdSplitWall);
            return cmdSplitWall.GetResult();
        }
        /// <summary>
        /// 按指定路径创建路径
        /// </summary>
        /// <param name="type">路径类型</param>
        /// <param name="path">路径点</param>
        /// <param name="color">颜色</param>
        /// <returns>路径</returns>
        public static Route CreateRouteByCmd(LoftSection.SectionType type, List<Vector3> path, Color color)
        {
            // Builds the route on FloorPlan.current from the path points and color.
            CmdCreateRoute cmdCreateRoute = new CmdCreateRoute(path, color, FloorPlan.current);
            CommandManager.Instance.Execute(cmdCreateRoute);
            return cmdCreateRoute.GetResult();
        }
        /// <summary>
        /// 按指定路径创建管道
        /// </summary>
        /// <param name="type">管道类型</param>
        /// <param name="path">点击路径</param>
        /// <param name="color">颜色</param>
        /// <returns>管道</returns>
        public static PipeLine CreatePipeLineByCmd(LoftSection.SectionType type, List<Vector3> path, Color color)
        {
            // Builds the pipe on FloorPlan.current with the given section type, path and color.
            CmdCreatePipeLine cmdCreatePipeLine = new CmdCreatePipeLine(type, path, color, FloorPlan.current);
            CommandManager.Instance.Execute(cmdCreatePipeLine);
            return cmdCreatePipeLine.GetResult();
        }
        /// <summary>
        /// 按指定路径创建漏点水
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="color">颜色</param>
        /// <param name="tex">纹理</param>
        /// <returns>漏水线</returns>
        public static LeakWaterLine CreateLeakWaterLineByCmd(List<Vector3> path, Color color, Texture2D tex)
        {
            // Builds the leak line on FloorPlan.current from the path, color and texture.
            var cmdCreateLeakWaterLien = new CmdCreateLeakWaterLine(path, color, tex, FloorPlan.current);
            CommandManager.Instance.Execute(cmdCreateLeakWaterLien);
            return cmdCreateLeakWaterLien.GetResult();
        }
    }
}
