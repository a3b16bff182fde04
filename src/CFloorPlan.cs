/*
 * Builds one floor from its JSON object. Parse reads corners first, dropping any that sit at an
 * already-seen position, then walls, pipe lines (Arrow-material ones become routes), leak water
 * lines, 3D texts and placements. Any ID that IsIDRepeat flags is renamed, and the original key is
 * recorded in mRepeatIDMap. Wall constructors call back into GetObjByID to find their corners, so
 * corners must be loaded before walls. ParseWalls then derives the floor height and wall
 * midpoints, and FiltrateRepeatWall flags overlapping walls so that GetConvertData skips them,
 * along with any corner whose walls are all flagged.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class CFloorPlan : CBase
    {
        private List<CWall> mWalls = new List<CWall>();
        private List<CWallCorner> mCorners = new List<CWallCorner>();
        private List<CPlacement> mPlacements = new List<CPlacement>();
        private List<CRoute> mRoutes = new List<CRoute>();
        private List<CPipeLine> mPipeLines = new List<CPipeLine>();
        private List<CLeakWaterLine> mLeakWaterLines = new List<CLeakWaterLine>();
        private List<CText3D> mText3Ds = new List<CText3D>();
        private List<CRoom> mRooms = new List<CRoom>();

        
        /// <summary>
        /// IDs of corners dropped for sharing a position with an earlier corner; walls that start
        /// or end at one of these are never built.
        /// </summary>
        private List<string> mRepeatCornersID = new List<string>();

        /// <summary>
        /// Maps an original JSON key to the fresh ID it received when IsIDRepeat flagged it.
        /// GetObjByID and CWall's export read this map, so references made by the old key still
        /// reach the renamed object.
        /// </summary>
        private Dictionary<string,string> mRepeatIDMap = new Dictionary<string,string>();

        public float Offset;
        /// <summary>
        /// -1 means no wall has been seen yet; ParseWalls raises it to the tallest wall's height or
        /// falls back to 3.
        /// </summary>
        public float Height = -1;
        
        public CFloorPlan (string id, JsonData data, CBase parent)
            :base(id,data,parent)
        {
            mCls = "FloorPlan";
            mName = "新楼层";
            
        }
        public Dictionary<string, string> RepeatIDMap
        {
            get{ return mRepeatIDMap;}
        }

        /// <summary>
        /// Linear scan against every corner kept so far, using Util's approximate equality, so the
        /// first corner at a spot wins and later ones are reported as repeats.
        /// </summary>
        private bool IsRepeatCorner(Vector3 pos)
        {
            for (int i = 0;i< mCorners.Count;i++)
            {
                CWallCorner corner = mCorners[i];

                if (Util.IsVector3ApproximatelyEqual(corner.GetPosition(), pos))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Replaces CR and LF with spaces, trims, then strips every space, so " cor ners\r\n"
        /// becomes "corners"; used here only to match section keys of the floor object.
        /// </summary>
        private string RemoveNewLine(string str)
        {
            return str.Replace('\n', ' ').Replace('\r', ' ').Trim().Replace(" ", string.Empty);
        }

        /// <summary>
        /// For each wall, scans every wall (itself included) for overlapping segments, keeps the
        /// longest wall among them and sets IsRepeat on every other wall involved. Flags are only
        /// ever set here, never cleared. Example: A of length 5 overlaps B of length 3. On A's pass
        /// A is kept and B is flagged. On B's pass A again wins, whatever the list order, and B
        /// stays flagged.
        /// </summary>
        private void FiltrateRepeatWall()
        {
            for (int i = 0; i < mWalls.Count; i++)
            {
                List<CWall> repeatWalls = new List<CWall>();

                CWall keepWall = null;

                // -1 is below any real length, so the first overlapping pair always sets keepWall.
                float keepLen = -1;
                CWall wall1 = mWalls[i];
                Vector3[] v31 = new Vector3[]{wall1.StartCorner.GetPosition(),wall1.EndCorner.GetPosition()};

                for (int j = 0; j < mWalls.Count; j++)
                {
                    CWall wall2 = mWalls[j];

                    Vector3[] v32 = new Vector3[]{wall2.StartCorner.GetPosition(),wall2.EndCorner.GetPosition()};
                    if (GraphicAlgorithm.IsSegmentsOverlap(v31, v32))
                    {
                        // The longer wall of the pair is the candidate; it replaces keepWall only
                        // if it beats the best length found so far on this pass.
                        if (wall1.Length < wall2.Length)
                        {
                            if (keepLen < wall2.Length)
                            {
                                keepWall = wall2;
                                keepLen = wall2.Length;
                            }
                        }
                        else
                        {
                            if (keepLen < wall1.Length)
                            {
                                keepWall = wall1;
                                keepLen = wall1.Length;
                            }
                        }

                        repeatWalls.Add(wall1);
                        repeatWalls.Add(wall2);
                    }
                }

                
                // Both walls of every overlapping pair were added, so a wall can appear several
                // times; keepWall is skipped through Equals wherever it appears.
                if (repeatWalls.Count > 0)
                {
                    for (int k = 0; k < repeatWalls.Count; k++)
                    {
                        if (repeatWalls[k].Equals(keepWall))
                        {
                            continue;
                        }
                        repeatWalls[k].IsRepeat = true;
                    }
                }

                
            }
        }

        /// <summary>
        /// Each call appends to the element lists, filling them from mData in a fixed order, and
        /// then derives wall positions, floor height and repeat flags.
        /// </summary>
        public void Parse()
        {            
            JsonData data = mData;
            // Keys are normalised with RemoveNewLine before comparison, so a "corners" key
            // carrying stray spaces or line breaks is still recognised; only that section is
            // handled in this loop, ahead of the walls.
            foreach(KeyValuePair<string, JsonData> kv in data.Inst_Object)
            {
                string title = RemoveNewLine(kv.Key);
                
                if (title.Equals("corners"))
                {

                    foreach(KeyValuePair<string, JsonData> node in kv.Value.Inst_Object)
                    {
                        string id = Util.RemoveNewLine(node.Key.ToString());
                        Vector3 pos = StringConverter.ParseVector3(node.Value["pos"].ToString());
                        //有重复的角落却不在一起
                        if (!IsRepeatCorner(pos))
                        {
                            // A corner at a new position still gets a fresh ID if its key is
                            // flagged; the CWallCorner keeps the raw key as OldID, so GetCornerPos
                            // can find it by either.
                            if (IsIDRepeat(id))
                            {
                                id = ObjectManager.Instance.GenObjectID();
                                mRepeatIDMap.Add(node.Key.ToString(),id);
                            }
                            mCorners.Add(new CWallCorner(id, node.Key.ToString(), node.Value, this));
                        }
                        else
                        {
                            // Only the ID is recorded; no corner object is created for it.
                            mRepeatCornersID.Add(id);
                        }
                    }
                }
                
            }

            // Walls come after corners because each CWall constructor resolves its start and end
            // corners through GetObjByID.
            if (data.Inst_Object.ContainsKey("walls"))
            {
                foreach (KeyValuePair<string, JsonData> node in data["walls"].Inst_Object)
                {
                    string nodeID = Util.RemoveNewLine(node.Key.ToString());
                    // A wall touching a dropped corner is skipped entirely, since that corner has
                    // no object to attach to.
                    if (mRepeatCornersID.Contains(node.Value["start"].ToString()) || mRepeatCornersID.Contains(node.Value["end"].ToString()))
                    {
                    }
                    else
                    {
                        if (IsIDRepeat(nodeID))
                        {
                            nodeID = ObjectManager.Instance.GenObjectID();
                            mRepeatIDMap.Add(node.Key.ToString(),nodeID);
                        }
                        // Any exception thrown while building a wall, such as from a corner that
                        // GetObjByID could not find, is logged and that wall is left out while
                        // parsing continues.
                        try
                        {
                            // Only ManualWall and PrefabWall produce walls; entries with any other
                            // cls are ignored without a message.
                            if (node.Value["cls"].Equals("ManualWall"))
                            {
                                mWalls.Add(new CStraightManualWall(nodeID, node.Value, this));
                            }
                            if (node.Value["cls"].Equals("PrefabWall"))
                            {
                                mWalls.Add(new CPrefabWall(nodeID, node.Value, this));
                            }
                        }
                        catch (System.Exception e)
                        {
                            Debug.LogError(e.Message);
                        }
                        
                    }                    
                }
            }
            if (data.Inst_Object.ContainsKey("pipeLines"))
            {
                foreach (KeyValuePair<string, JsonData> node in data["pipeLines"].Inst_Object)
                {
                    // Pipe lines whose material is Arrow are built as CRoute objects instead; the
                    // continue keeps them out of the pipe list.
                    if (node.Value.ContainsKey("material"))
                    {
                        string material = node.Value.Inst_Object["material"].ToString();
                        if (material.Equals("Arrow"))
                        {
                            string route_id = Util.RemoveNewLine(node.Key.ToString());
                            if (IsIDRepeat(route_id))
                            {
                                route_id = ObjectManager.Instance.GenObjectID();
                                mRepeatIDMap.Add(node.Key.ToString(),route_id);
                            }
                            mRoutes.Add(new CRoute(route_id,node.Value,this));
                            continue;
                        }
                    }
                   
                    string nodeID = Util.RemoveNewLine(node.Key.ToString());
                    if (IsIDRepeat(nodeID))
                    {
                        nodeID = ObjectManager.Instance.GenObjectID();
                        mRepeatIDMap.Add(node.Key.ToString(),nodeID);
                    }
                    mPipeLines.Add(new CPipeLine(nodeID, node.Value, this));
                }
            }
            if (data.Inst_Object.ContainsKey("leakWaters"))
            {
                foreach (KeyValuePair<string, JsonData> node in data["leakWaters"].Inst_Object)
                {
                    // Leak water entries without a non-empty children array are not built at all.
                    if (node.Value.ContainsKey("children") && node.Value["children"].Count > 0)
                    {
                        string nodeID = Util.RemoveNewLine(node.Key.ToString());
                        if (IsIDRepeat(nodeID))
                        {
                            nodeID = ObjectManager.Instance.GenObjectID();
                            mRepeatIDMap.Add(node.Key.ToString(),nodeID);
                        }
                        mLeakWaterLines.Add(new CLeakWaterLine(nodeID, node.Value, this));
                    }
                }
            }

            if (data.Inst_Object.ContainsKey("3DText"))
            {
                foreach(KeyValuePair<string, JsonData> node in data["3DText"].Inst_Object)
                {
                    string nodeID = Util.RemoveNewLine(node.Key.ToString());
                    if (IsIDRepeat(nodeID))
                    {
                        nodeID = ObjectManager.Instance.GenObjectID();
                        mRepeatIDMap.Add(node.Key.ToString(),nodeID);
                    }
                    mText3Ds.Add(new CText3D(nodeID, node.Value, this));
                }
            }

            if (data.Inst_Object.ContainsKey("placements"))
            {
                foreach (KeyValuePair<string, JsonData> node in data["placements"].Inst_Object)
                {
                    string nodeID = Util.RemoveNewLine(node.Key.ToString());
                    if (IsIDRepeat(nodeID))
                    {
                        nodeID = ObjectManager.Instance.GenObjectID();
                        mRepeatIDMap.Add(node.Key.ToString(),nodeID);
                    }
                    mPlacements.Add(new CPlacement(nodeID, node.Value, this));
                    
                }
            }

            // ParseWalls needs the corners and walls already loaded; FiltrateRepeatWall runs last
            // so that export sees the final repeat flags.
            ParseWalls();
            FiltrateRepeatWall();
            

        }

        /// <summary>
        /// Takes the largest wall Height as the floor height and places each wall at the midpoint
        /// of its two corners. For example, corners at (0,0,0) and (4,0,2) give (2,0,1), and walls
        /// of height 2.8 and 3.2 give a floor Height of 3.2.
        /// </summary>
        public void ParseWalls()
        {
            for (int i = 0; i < mWalls.Count; i++)
            {
                CWall wall = mWalls[i];
                if (wall.Height > Height)
                {
                    Height = wall.Height;
                }

                // Corners are looked up by ID rather than through StartCorner, so a missing corner
                // yields Vector3.zero here instead of an exception.
                Vector3 start = GetCornerPos(wall.StartCornerID);
                Vector3 end = GetCornerPos(wall.EndCornerID);
                Vector3 mid = (start + end) / 2;

                wall.SetPosition(mid);

            }

            // A value still at -1 means no wall raised it, so the floor defaults to 3.
            if (Height == -1)
            {
                Height = 3;
            }
        }

        /// <summary>
        /// Matches either the current ID or the original JSON key, because walls hold their
        /// corners' keys as read. Exceptions during a comparison are logged and the scan goes on; a
        /// miss logs and returns Vector3.zero.
        /// </summary>
        private Vector3 GetCornerPos(string id)
        {
            for (int i = 0; i < mCorners.Count; i++)
            {
                try
                {
                    if (mCorners[i].ID.Equals(id) || mCorners[i].OldID.Equals(id))
                    {
                        return mCorners[i].GetPosition();
                    }
                }
                catch (System.Exception e)
                {
                    
                    Debug.Log(e);
                }
                
            }
            Debug.Log("not find corner!" + id);
            return Vector3.zero;
        }

        /// <summary>
        /// A corner with no walls skips the loop and counts as all-repeat, so it is left out of the
        /// export as well.
        /// </summary>
        private bool IsAllWallsRepeat(CWallCorner corner)
        {
            for (int i = 0; i < corner.Walls.Count; i++)
            {
                if (!corner.Walls[i].IsRepeat)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the floor's own fields, then one nested dictionary for each non-empty element
        /// list, keyed by element ID; Dictionary.Add throws if two exported elements in one list
        /// share an ID.
        /// </summary>
        public override void GetConvertData(ref Dictionary<string, System.Collections.IEnumerable> data)
        {
            
            base.GetConvertData(ref data);
            // Height is written only when it differs from the default of 3, while offset is
            // written in both cases.
            if (Height != 3)
            {
                data.Add("height", Height.ToString());
                data.Add("offset", Offset.ToString());
            }
            else
            {
                data.Add("offset", Offset.ToString());
            }

            

            if (mWalls.Count > 0 )
            {
                Dictionary<string, System.Collections.IEnumerable> walls = new Dictionary<string, System.Collections.IEnumerable>();
                for (int i = 0; i < mWalls.Count; i++)
                {
                    //重复墙不导出
                    if (mWalls[i].IsRepeat)
                    { 
                        continue;
                    }

                    Dictionary<string, System.Collections.IEnumerable> wall = new Dictionary<string, System.Collections.IEnumerable>();
                    mWalls[i].GetConvertData(ref wall);
                    walls.Add(mWalls[i].ID, wall);
                }
                data.Add("walls", walls);
            }

            if (mCorners.Count > 0)
            {
                Dictionary<string, System.Collections.IEnumerable> corners = new Dictionary<string, System.Collections.IEnumerable>();
                for (int i = 0; i < mCorners.Count; i++)
                {
                    //如果全部的墙都重复了就不导出  角落相连一面墙且不重复不影响
                    if (IsAllWallsRepeat(mCorners[i]))
                    {
                        continue;
                    }
                    Dictionary<string, System.Collections.IEnumerable> corner = new Dictionary<string, System.Collections.IEnumerable>();
                    mCorners[i].GetConvertData(ref corner);
                    corners.Add(mCorners[i].ID,corner);
                }
                data.Add("corners", corners);
            }

            if (mRoutes.Count > 0)
            {
                Dictionary<string, System.Collections.IEnumerable> routes = new Dictionary<string, System.Collections.IEnumerable>();
                for (int i = 0; i < mRoutes.Count; i++)
                {
                    Dictionary<string, System.Collections.IEnumerable> route = new Dictionary<string, System.Collections.IEnumerable>();
                    mRoutes[i].GetConvertData(ref route);
                    routes.Add(mRoutes[i].ID, route);
                }
                data.Add("routes", routes);
                
            }

            // Pipe lines with ShouldConvert false are left out, but the pipeLines key is still
            // written, possibly holding an empty dictionary.
            if (mPipeLines.Count > 0)
            {
                Dictionary<string, System.Collections.IEnumerable> pipelines = new Dictionary<string, System.Collections.IEnumerable>();
                for (int i = 0; i < mPipeLines.Count; i++)
                {
                    Dictionary<string, System.Collections.IEnumerable> pipeline= new Dictionary<string, System.Collections.IEnumerable>();
                    if (mPipeLines[i].ShouldConvert)
                    {
                        mPipeLines[i].GetConvertData(ref pipeline);
                        pipelines.Add(mPipeLines[i].ID, pipeline);
                    }

                }
                data.Add("pipeLines", pipelines);

            }

            if (mLeakWaterLines.Count > 0)
            {
                Dictionary<string, System.Collections.IEnumerable> leakWaterLines = new Dictionary<string, System.Collections.IEnumerable>();
                for (int i = 0; i < mLeakWaterLines.Count; i++)
                {
                    Dictionary<string, System.Collections.IEnumerable> leakWaterLine = new Dictionary<string, System.Collections.IEnumerable>();
                    mLeakWaterLines[i].GetConvertData(ref leakWaterLine);
                    leakWaterLines.Add(mLeakWaterLines[i].ID, leakWaterLine);

                }
                data.Add("leakWaterLines", leakWaterLines);
            }

            if (mText3Ds.Count > 0)
            {
                Dictionary<string, System.Collections.IEnumerable> text3Ds = new Dictionary<string, System.Collections.IEnumerable>();
                for (int i = 0; i < mText3Ds.Count; i++)
                {
                    Dictionary<string, System.Collections.IEnumerable> text3D = new Dictionary<string, System.Collections.IEnumerable>();
                    mText3Ds[i].GetConvertData(ref text3D);
                    text3Ds.Add(mText3Ds[i].ID, text3D);

                }
                data.Add("text3Ds", text3Ds);
            }

            if (mPlacements.Count > 0)
            {
                Dictionary<string, System.Collections.IEnumerable> placements = new Dictionary<string, System.Collections.IEnumerable>();
                for (int i = 0; i < mPlacements.Count; i++)
                {
                    Dictionary<string, System.Collections.IEnumerable> placement = new Dictionary<string, System.Collections.IEnumerable>();
                    mPlacements[i].GetConvertData(ref placement);
                    placements.Add(mPlacements[i].ID, placement);
                }
                data.Add("placements", placements);
            }
            if (mRooms.Count > 0)
            {
                Dictionary<string, System.Collections.IEnumerable> rooms = new Dictionary<string, System.Collections.IEnumerable>();
                for (int i = 0; i < mRooms.Count; i++)
                {

                    Dictionary<string, System.Collections.IEnumerable> room = new Dictionary<string, System.Collections.IEnumerable>();
                    mRooms[i].GetConvertData(ref room);
                    rooms.Add(mRooms[i].ID, room);

                }
                data.Add("rooms", rooms);
            }

        }

        /// <summary>
        /// Translates an original key through RepeatIDMap first, then returns the first object
        /// whose ID matches. The search order is walls and each wall's doors and windows, corners,
        /// placements, routes, pipe lines, leak water lines and 3D texts. Rooms are not searched,
        /// and a miss returns null.
        /// </summary>
        public CBase GetObjByID(string id)
        {
            if (RepeatIDMap.ContainsKey(id))
            {
                id = RepeatIDMap[id];
            }
            
            for (int i = 0; i < mWalls.Count; i++)
            {
                CWall wall = mWalls[i];
                if (wall.ID.Equals(id))
                {
                    return mWalls[i];
                }
                List<CDoorOrWin> doors = wall.DoorOrWins;
                for (int j = 0; j < doors.Count; j++)
                {
                    if (doors[j].ID.Equals(id))
                    {
                        return doors[j];
                    }
                }

            }

            for (int i = 0; i < mCorners.Count; i++)
            {
                if (mCorners[i].ID.Equals(id))
                {
                    return mCorners[i];
                }
            }

            for (int i = 0; i < mPlacements.Count; i++)
            {
                if (mPlacements[i].ID.Equals(id))
                {
                    return  mPlacements[i];
                }
            }

            for (int i = 0; i < mRoutes.Count; i++)
            {
                if (mRoutes[i].ID.Equals(id))
                {
                    return mRoutes[i];
                }
            }

            for (int i = 0;i< mPipeLines.Count;i++)
            {
                if (mPipeLines[i].ID.Equals(id))
                {
                    return mPipeLines[i];
                }
            }

            for (int i = 0;i< mLeakWaterLines.Count;i++)
            {
                if (mLeakWaterLines[i].ID.Equals(id))
                {
                    return mLeakWaterLines[i];
                }
            }

            for (int i = 0; i < mText3Ds.Count; i++)
            {
                if (mText3Ds[i].ID.Equals(id))
                {
                    return mText3Ds[i];
                }
            }

            return null;
        }
    }
}
