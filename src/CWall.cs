/*
 * Base for walls on a floor plan. The constructor expects a CFloorPlan parent whose corners are
 * already loaded. It looks up both corners through GetObjByID, registers itself with each via
 * AddWall, computes its length from their positions and builds its doors and windows from
 * insideMasters. The repeat flag is set by the floor's overlap filter. Export writes the doors and
 * windows and the corner IDs, translated through the floor's RepeatIDMap.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class CWall : CBase
    {
        /// <summary>
        /// Set by the floor plan when a longer overlapping wall is kept instead; a flagged wall is
        /// left out of export.
        /// </summary>
        protected bool mIsRepeat = false;

        private List<CDoorOrWin> mDoorOrWins = new List<CDoorOrWin>();
        /// <summary>
        /// Default height string parsed by Height; subclasses may overwrite it from JSON.
        /// </summary>
        protected string mHeight = "3";
        /// <summary>
        /// Filled only through SetPosition, which ParseWalls calls with the midpoint of the two
        /// corners.
        /// </summary>
        protected Vector3 mLocalPos;
        protected string mStartCornerID;
        protected string mEndCornerID;
        protected CWallCorner mStartCorner;
        protected CWallCorner mEndCorner;

        

        protected float mLen;
        public CWall(string id, JsonData data,CBase parent)
            :base(id,data,parent)
        {
            // A parent that is not a CFloorPlan leaves plan null, and the GetObjByID call then
            // throws.
            CFloorPlan plan = parent as CFloorPlan;
            mStartCornerID = Util.RemoveNewLine(data["start"].ToString());
            mEndCornerID = Util.RemoveNewLine(data["end"].ToString());
            mStartCorner = plan.GetObjByID(mStartCornerID) as CWallCorner;
            mEndCorner = plan.GetObjByID(mEndCornerID) as CWallCorner;
            
            // This registration lets the floor's export decide whether a corner has any non-repeat
            // wall left.
            mStartCorner.AddWall(this);
            mEndCorner.AddWall(this);

            // Straight-line distance between the corners, so (0,0,0) to (3,0,4) gives 5; the
            // overlap filter uses it to pick the longest wall.
            mLen = (mStartCorner.GetPosition() - mEndCorner.GetPosition()).magnitude;


            if (mData.Inst_Object.ContainsKey("insideMasters"))
            {
                JsonData masters = mData["insideMasters"];
                for (int i = 0; i < masters.Count;i++)
                {
                    JsonData nodeData = masters[i];
                    string nodeID = nodeData["name"].ToString();
                    // Door and window IDs come from the name field and are renamed when flagged,
                    // but the original is not recorded in RepeatIDMap.
                    if (IsIDRepeat(nodeID))
                    {
                        nodeID = ObjectManager.Instance.GenObjectID();
                    }
                    mDoorOrWins.Add(new CDoorOrWin(nodeID,nodeData,this));

                }
            }
        }

        public bool IsRepeat
        {
            get{ return mIsRepeat; }
            set{ mIsRepeat = value;}
        }

        public CWallCorner StartCorner
        {
            get{ return mStartCorner;}
        }

        public CWallCorner EndCorner
        {
            get{ return mEndCorner;}
        }

        public List<CDoorOrWin> DoorOrWins
        {
            get{ return mDoorOrWins;}
        }

        public float Length
        {
            get{ return mLen;}
        }

        public float Height
        {
            get{return float.Parse(mHeight);}
        }

        public string StartCornerID
        {
            get{ return mStartCornerID;}
        } 

        public string EndCornerID
        {
            get { return mEndCornerID;}
        }

        /// <summary>
        /// Returns the end corner when given the start corner, and the start corner for any other
        /// argument, including one that is not on this wall.
        /// </summary>
        public CWallCorner GetAnthorCorner(CWallCorner corner)
        {
            if (corner.Equals(mStartCorner))
            {
                return mEndCorner;
            }
            return mStartCorner;
        }

        public override void GetConvertData(ref Dictionary<string, System.Collections.IEnumerable> data)
        {
            CFloorPlan plan = mParent as CFloorPlan;
            base.GetConvertData(ref data);
            
            if (mDoorOrWins.Count > 0)
            {
                Dictionary<string, System.Collections.IEnumerable> doorOrWins = new Dictionary<string, System.Collections.IEnumerable>();
                for (int i = 0;i< mDoorOrWins.Count;i++)
                {
                    Dictionary<string, System.Collections.IEnumerable> doorOrWin= new Dictionary<string, System.Collections.IEnumerable>();
                    mDoorOrWins[i].GetConvertData(ref doorOrWin);
                    doorOrWins.Add(mDoorOrWins[i].ID, doorOrWin);
                }

                data.Add("doorOrWins", doorOrWins);
                
            }
            // Walls keep the corner keys as read from the JSON, so renamed corners are mapped to
            // their new IDs here; a key renamed to X is exported as X.
            string start = mStartCornerID;
            string end = mEndCornerID;
            if (plan.RepeatIDMap.ContainsKey(start))
            {
                start = plan.RepeatIDMap[start];
            }
            if (plan.RepeatIDMap.ContainsKey(end))
            {
                end = plan.RepeatIDMap[end];
            }
            data.Add("startCornerID", start);
            data.Add("endCornerID", end);
        }

        public void SetPosition(Vector3 pos)
        {
            mLocalPos = pos;
        }
    }
}
