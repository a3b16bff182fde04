/*
 * Merges a wall with every wall on its floor that overlaps it. All changes are planned in the
 * constructor and replayed as sub-commands. The constructor gathers the overlapping walls and
 * their corners and orders the corners against the source wall. For each stretch between
 * consecutive corners it then keeps an existing wall, relies on another wall already lying there,
 * or plans a new one. Planned walls exist only long enough to capture a memento and are then
 * destroyed. Execute destroys old walls, restores missing corners, creates the planned walls and
 * openings, and rebuilds every remembered corner; ToJson and FromJson carry the whole plan.
 */
using UnityEngine;
using LitJson;

using System.Collections.Generic;

namespace Dranonor
{
    /// <summary>
    /// 合并相交的墙
    /// </summary>
    public class CmdMergeOverlapWalls : BaseCommand
    {        
        /// <summary>
        /// ID of the wall given to the constructor. The plan itself is held entirely in the lists
        /// below.
        /// </summary>
        private string mMergeWallID = null;

        /// <summary>
        /// Openings to recreate on new walls. Their target wall IDs exist only after mNewWallCmds
        /// have run, so Execute runs these commands after those.
        /// </summary>
        private List<BaseCommand> mCreateDoorOrWinCmds = new List<BaseCommand>();
        private List<CmdCreateWall> mNewWallCmds = new List<CmdCreateWall>();
        /// <summary>
        /// When anything overlaps, the first entry destroys the source wall. It is followed by one
        /// entry for each overlapping wall that is not kept.
        /// </summary>
        private List<BaseCommand> mDelOldWallCmds = new List<BaseCommand>();
        private List<Wall> mNoOverlapWalls = new List<Wall>();
        //如果没有重复的墙 直接把自己加进来		
        private List<string> mOrgWalls = new List<string>();
        //接点的memento
        private Dictionary<string, IMemento> mCornersMemo = new Dictionary<string, IMemento>();
		/// <summary>
		/// Path points of the walls scheduled for deletion. Only the constructor fills this list;
		/// ToJson does not write it and FromJson does not read it.
		/// </summary>
		private List<Vector2[]> mDelWallSegs=new List<Vector2[]>();


        public static string CmdName = "MergeOverlapWalls";

        public CmdMergeOverlapWalls()
        {
        }

        public CmdMergeOverlapWalls(Wall orgWall)
        {
            mMergeWallID = orgWall.ID;
            FloorPlan floor = null;
            if (floor == null)
            {
                floor = Util.GetFloorPlan(orgWall.ParentObject);
            }
            Wall srcWall = orgWall;

            //params of wall which need to dock
            WallDecorateParam p = srcWall.GetDecorateParam();

            List<Wall> walls;
            //get walls which intersected with srcWall
            floor.GetPossibleIntersectedWall(srcWall.Bound, out walls);


            //walls which overlap with org wall
            List<Wall> delWalls = new List<Wall>();
            //corners
            List<WallCorner> corners = new List<WallCorner>();

            //solid wall cmds which should not delete
            List<Wall> noRemveSolidWalls = new List<Wall>();
            //solid walls which will be created
            List<Wall> createWalls = new List<Wall>();


            for (int i = 0; i < walls.Count; i++)
            {
                Wall oneWall = walls[i];
                if (srcWall.Equals(oneWall)) continue;
                // A candidate that overlaps the source wall is scheduled for deletion, and both of
                // its corners join the split points without duplicates.
                if (GraphicAlgorithm.IsSegmentsOverlap(srcWall.PathPoints, oneWall.PathPoints))
                {
                    delWalls.Add(oneWall);
                    if (!corners.Contains(oneWall.StartCorner))
                    {
                        corners.Add(oneWall.StartCorner);
                    }
                    if (!corners.Contains(oneWall.EndCorner))
                    {
                        corners.Add(oneWall.EndCorner);
                    }
                }

            }
            //原始墙的corner
            if (corners.Count > 0)
            {
                // The source wall's own corners are added only when something overlapped.
                // Otherwise the list stays empty, no stretches or mementos are produced, and only
                // mOrgWalls is filled.
                if (!corners.Contains(srcWall.StartCorner))
                {
                    corners.Add(srcWall.StartCorner);
                }
                if (!corners.Contains(srcWall.EndCorner))
                {
                    corners.Add(srcWall.EndCorner);
                }
            }
            // After sorting against the source wall, each consecutive pair of corners bounds one
            // stretch for the loop below to fill. With n corners there are n−1 stretches.
            corners = WallsAlgorithm.SortWallCorner(srcWall, corners);
            for (int i = 0; i < corners.Count; i++)
            {
                WallCorner corner = corners[i];
                if (!mCornersMemo.ContainsKey(corner.ID))
                {
                    // Each corner's state is saved before anything changes. Entries are keyed by
                    // ID, so a corner shared by several walls is saved once. Execute uses these
                    // mementos to recreate vanished corners and to rebuild every wall at each
                    // corner.
                    mCornersMemo.Add(corner.ID, corner.CreateMemento());
                }
            }

            // Example: the source runs A–D and one overlapping wall has corners B and C, sorted A,
            // B, C, D. Stretch B–C matches that wall's corners, so the wall is kept. A–B and C–D
            // get new walls of the source wall's type unless an overlapping wall or another wall
            // on those segments covers them.
            for (int i = 0; i < corners.Count - 1; i++)
            {
                WallCorner start = corners[i];
                WallCorner end = corners[i + 1];
                Vector3[] cornerPts = new Vector3[2] { start.Position, end.Position };
                // state turns true once the stretch is covered by a kept wall, by another wall
                // already on the segment, or by a wall built from an overlapping one. If it stays
                // false, a default wall is created below.
                bool state = false;
                for (int k = 0; k < delWalls.Count; k++)
                {
                    Wall one = delWalls[k];
                    // A deleted wall whose two corners are exactly this pair already spans the
                    // stretch. It is therefore kept and left out of the destroy commands.
                    if ((one.StartCorner.Equals(start) || one.EndCorner.Equals(start))
                         && (one.StartCorner.Equals(end) || one.EndCorner.Equals(end)))
                    {
                        //不需要删除这个墙了
                        state = true;
                        noRemveSolidWalls.Add(one);
                        break;
                    }
                    else
                    {
                        if (GraphicAlgorithm.IsSegmentsOverlap(one.PathPoints, cornerPts))
                        {
                            //看看有没有一条墙既包含了这个corner又包含了原始墙的corner
                            List<Wall> segWalls = floor.GetWallsBySegment(cornerPts);
                            //不要自己
                            segWalls.Remove(srcWall);
                            for (int m = segWalls.Count -1; m >-1 ; m--)
                            {
                                Wall w =segWalls[m]; 
                                if (delWalls.Contains(w))
                                {
                                    segWalls.Remove(w);
                                }
                            }
                            if (segWalls.Count > 0)
                            {
                                state = true;
                                break;
                            }
                            else
                            {
                                System.Type t = one.GetType();
                                // A negative dot product means the overlapping wall points against
                                // the source wall. The pair is then swapped before the new wall,
                                // of the overlapping wall's type and decoration, gets its corners.
                                if (Vector3.Dot(one.GetDirection(), srcWall.GetDirection()) < 0)
                                {
                                    //顺序错了 需要交换
                                    WallCorner temp = start;
                                    start = end;
                                    end = temp;
                                }
                                //gen a new id 
                                Wall newWall = ((Wall)ObjectManager.Instance.CreateObject(ObjectManager.Instance.GenObjectID(),
                                    srcWall.ParentObject, t.Name));
                                newWall.transform.position = srcWall.ParentObject.transform.position;
                                newWall.StartCorner = start;
                                newWall.EndCorner = end;
                                newWall.SetWallDecorateParam(one.GetDecorateParam());
                                createWalls.Add(newWall);
                                state = true;
                                //处理原墙上面的DW
                                int cc = one.doorOrWindowRoot.childCount;
                                // Each opening on the overlapping wall whose position lies on the
                                // new wall gets a create command with a fresh ID, aimed at the new
                                // wall. Openings that do not lie on the new wall are not carried
                                // over here.
                                if (cc > 0)
                                {
                                    for (int z = 0; z < cc; z++)
                                    {
                                        DoorOrWindow dw = one.doorOrWindowRoot.GetChild(z).GetComponent<DoorOrWindow>();
                                        if (newWall.IsPointOnWall(dw.Position))
                                        {
                                            //add a create door or win cmd 
                                            mCreateDoorOrWinCmds.Add(new CmdCreateDoorOrWin(ObjectManager.Instance.GenObjectID(),
																							dw.BundleId,
																							dw.Position,
                                                                                            dw.IsWindow,
                                                                                            newWall.ID));
                                        }
                                    }
                                }
                                // Only the first overlapping wall that covers this stretch is
                                // used.
                                break;
                            }
                        }
                    }
                }
                // No deleted wall covers this stretch, so a wall with the source wall's type and
                // its decoration p fills it.
                if (!state)
                {
                    //create a new default solid wall for dock
                    System.Type tt = srcWall.GetType();
                    Wall newWall = ((Wall)ObjectManager.Instance.CreateObject(ObjectManager.Instance.GenObjectID(), srcWall.ParentObject, tt.Name));
                    newWall.transform.position = srcWall.ParentObject.transform.position;
                    newWall.StartCorner = start;
                    newWall.EndCorner = end;
                    newWall.SetWallDecorateParam(p);
                    createWalls.Add(newWall);
                }
            }
            for (int i = 0; i < createWalls.Count; i++)
            {
                Wall oneWall = createWalls[i];
                // Each planned wall is reduced to a memento inside a CmdCreateWall and destroyed
                // at once. Execute recreates it under the same ID.
                mNewWallCmds.Add(new CmdCreateWall(oneWall.ID, oneWall.CreateMemento()));
                ObjectManager.Instance.DestroyObject(oneWall);
            }
            if (delWalls.Count > 0)
            {
                //add del wall cmds 
                mDelOldWallCmds.Add(new CmdDestroyWall(srcWall));
                for (int i = 0; i < delWalls.Count; i++)
                {
                    Wall oneWall = delWalls[i];
                    if (!noRemveSolidWalls.Contains(oneWall))
                    {
						mDelWallSegs.Add(oneWall.PathPointsV2);
                        mDelOldWallCmds.Add(new CmdDestroyWall(oneWall));
                    }
                }
            }
            else
            {
                //no need to del
                mOrgWalls.Add(srcWall.ID);
            }
        }


        /// <summary>
        /// Filled by Execute with the created walls in creation order, then any original walls that
        /// are still found. Walls kept in place are not included.
        /// </summary>
        public List<Wall> GetResult()
        {
            return mNoOverlapWalls;
        }
		public List<Vector2[]> GetDelWallSegs(){
			return mDelWallSegs;
		}

        public override void Execute()
        {
            Wall srcWall = ObjectManager.Instance.FindObject<Wall>(mMergeWallID);
            mNoOverlapWalls.Clear();

            // Old walls are destroyed first. The next loop then recreates, from its memento and
            // under its saved parent, any remembered corner that can no longer be found, so the
            // new walls can refer to it.
            for (int i = 0; i < mDelOldWallCmds.Count; i++)
            {
                mDelOldWallCmds[i].Execute();
            }
            foreach (string oneCornerID in mCornersMemo.Keys)
            {
                WallCorner oneCorner = ObjectManager.Instance.FindObject<WallCorner>(oneCornerID);
                if (oneCorner == null)
                {
                    BaseObject parent = ObjectManager.Instance.FindObject(mCornersMemo[oneCornerID].GetParentID());
                    oneCorner = ObjectManager.Instance.CreateObject<WallCorner>(oneCornerID, parent);
                    oneCorner.RestoreMemento(mCornersMemo[oneCornerID]);
                    oneCorner.Build();
                }
            }
            for (int i = 0; i < mNewWallCmds.Count; i++)
            {
                CmdCreateWall one = mNewWallCmds[i];
                one.Execute();
                mNoOverlapWalls.Add(one.GetResult());
            }
            // Openings come after the walls because their commands target the new walls' IDs.
            for (int i = 0; i < mCreateDoorOrWinCmds.Count; i++)
            {
                mCreateDoorOrWinCmds[i].Execute();
            }
            for (int i = 0; i < mOrgWalls.Count; i++)
            {
                Wall org = ObjectManager.Instance.FindObject<Wall>(mOrgWalls[i]);
                if (org != null)
                {
                    mNoOverlapWalls.Add(org);
                }
            }
            //重新处理corner 有可能有的墙发生了变化
            foreach (string oneCornerID in mCornersMemo.Keys)
            {
                // Every remembered corner rebuilds all of its walls last, after all creations and
                // deletions are done.
                WallCorner oneCorner = ObjectManager.Instance.FindObject<WallCorner>(oneCornerID);
                oneCorner.ReBuildAllWalls();
            }
        }


        public override void UnExecute()
        {
            // Openings are removed first, then the destroyed walls are restored, and the created
            // walls are removed last.
            for (int i = 0; i < mCreateDoorOrWinCmds.Count; i++)
            {
                mCreateDoorOrWinCmds[i].UnExecute();
            }
            for (int i = 0; i < mDelOldWallCmds.Count; i++)
            {
                mDelOldWallCmds[i].UnExecute();
            }
            for (int i = 0; i < mNewWallCmds.Count; i++)
            {
                mNewWallCmds[i].UnExecute();
            }
        }

        /// <summary>
        /// Each sub-command is nested as its own JSON string. A group's key is written only when
        /// the group is non-empty, and FromJson mirrors this with ContainsKey checks.
        /// </summary>
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd"); writer.Write(CmdName);
            writer.WritePropertyName("id");
            writer.Write(mMergeWallID);
            if (mNewWallCmds.Count > 0)
            {
                writer.WritePropertyName("cWCmds");
                writer.WriteArrayStart();
                for (int i = 0; i < mNewWallCmds.Count; i++)
                {
                    writer.Write(mNewWallCmds[i].ToJson());
                }
                writer.WriteArrayEnd();
            }
            if (mDelOldWallCmds.Count > 0)
            {

                writer.WritePropertyName("dWCmds");
                writer.WriteArrayStart();
                for (int i = 0; i < mDelOldWallCmds.Count; i++)
                {
                    writer.Write(mDelOldWallCmds[i].ToJson());
                }
                writer.WriteArrayEnd();
            }
            if (mCreateDoorOrWinCmds.Count > 0)
            {
                writer.WritePropertyName("cDWCmds");
                writer.WriteArrayStart();
                for (int i = 0; i < mCreateDoorOrWinCmds.Count; i++)
                {
                    writer.Write(mCreateDoorOrWinCmds[i].ToJson());
                }
                writer.WriteArrayEnd();
            }
            if (mOrgWalls.Count > 0)
            {
                writer.WritePropertyName("orgWIDs");
                writer.WriteArrayStart();
                for (int i = 0; i < mOrgWalls.Count; i++)
                {
                    writer.Write(mOrgWalls[i]);
                }
                writer.WriteArrayEnd();
            }
            if (mCornersMemo.Count > 0)
            {
                writer.WritePropertyName("corMems");
                writer.WriteArrayStart();
                foreach (string oneCornerID in mCornersMemo.Keys)
                {
                    writer.WriteObjectStart();
                    // Each memento writes its own fields inside an object, and FromJson takes the
                    // dictionary key back from the memento's GetID.
                    mCornersMemo[oneCornerID].SerializeToJson(writer);
                    writer.WriteObjectEnd();
                }
                writer.WriteArrayEnd();
            }
            writer.WriteObjectEnd();
            return writer.ToString();

        }

        public override void FromJson(JsonData jsonData)
        {
            // Everything is cleared first, so deserializing into a reused command does not append
            // to an older plan.
            mNewWallCmds.Clear();
            mDelOldWallCmds.Clear();
            mCreateDoorOrWinCmds.Clear();
            mOrgWalls.Clear();
            mCornersMemo.Clear();
            mMergeWallID = jsonData["id"].ToString();

            if (jsonData.ContainsKey("cWCmds"))
            {
                JsonData newcmds = jsonData["cWCmds"];
                for (int i = 0; i < newcmds.Count; i++)
                {
                    CmdCreateWall createWall = new CmdCreateWall();
                    // Nested commands were written as strings, so each is parsed again with
                    // JsonMapper before its own FromJson runs.
                    createWall.FromJson(JsonMapper.ToObject(newcmds[i].ToString()));
                    mNewWallCmds.Add(createWall);
                }
            }
            if (jsonData.ContainsKey("dWCmds"))
            {

                JsonData newcmds = jsonData["dWCmds"];
                for (int i = 0; i < newcmds.Count; i++)
                {
                    CmdDestroyWall destroyWall = new CmdDestroyWall();
                    destroyWall.FromJson(JsonMapper.ToObject(newcmds[i].ToString()));
                    mDelOldWallCmds.Add(destroyWall);
                }
            }
            if (jsonData.ContainsKey("cDWCmds"))
            {
                JsonData newcmds = jsonData["cDWCmds"];
                for (int i = 0; i < newcmds.Count; i++)
                {
                    CmdCreateDoorOrWin createDor = new CmdCreateDoorOrWin();
                    createDor.FromJson(JsonMapper.ToObject(newcmds[i].ToString()));
                    mCreateDoorOrWinCmds.Add(createDor);
                }
            }
            if (jsonData.ContainsKey("orgWIDs"))
            {
                for (int i = 0; i < jsonData["orgWIDs"].Count; i++)
                {
                    mOrgWalls.Add(jsonData["orgWIDs"][i].ToString());
                }
            }
            if (jsonData.ContainsKey("corMems"))
            {
                for (int i = 0; i < jsonData["corMems"].Count; i++)
                {
                    // Corner mementos are always rebuilt as WallCornerMemento. A duplicate ID in
                    // the array would make Dictionary.Add throw.
                    IMemento one = new WallCorner.WallCornerMemento();
                    one.DeseriallizeFromJson(jsonData["corMems"][i]);
                    mCornersMemo.Add(one.GetID(), one);
                }
            }
        }
    }
}
