/*
 * Holds one wall corner. The position string is kept as read for export and parsed once into a
 * Vector3 for geometry. The original JSON key is kept as OldID for lookups after a rename, and
 * walls register through AddWall so the floor can tell whether all of them are repeats.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
	public class CWallCorner : CBase {
		private string mPosStr;
		private Vector3 mPos;
        private List<CWall> mWalls = new List<CWall>();
        private string mOldID;
		
		public CWallCorner (string id,string oldID, JsonData data, CBase parent)
            : base (id, data,parent)
        {
            mCls = "WallCorner";
            mPosStr = data["pos"].ToString();
            mPos = StringConverter.ParseVector3(mPosStr);
			mName = "WallCorner";
            mOldID = oldID;
            
		}
        public List<CWall> Walls{
            get{ return mWalls; }
        }
        public string OldID
        {
            get{return mOldID;}
        }

		public override void GetConvertData(ref Dictionary<string, System.Collections.IEnumerable> data)
		{
			base.GetConvertData (ref data);
			data.Add ("pos", mPosStr);
		}

        public void AddWall(CWall wall)
        {
            mWalls.Add(wall);
        }

        public Vector3 GetPosition()
        {
            return mPos;
        }
    }
}
