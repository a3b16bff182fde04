/*
 * Holds one traced room: its polygon points, plus index lists that pick its outer ring and hole
 * rings from those points. Ring getters rebuild fresh point lists from the indices on every read,
 * so editing a returned list does not change the data. An empty outer index list means no outer
 * ring, which isPositive reports as false.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dranonor
{
    public class RoomAlgoritmData
    {
        /// <summary>
        /// Indices into mSurroundPoints; empty means the room has no outer ring.
        /// </summary>
        public List<int> outside_poly_index = new List<int>();

        /// <summary>
        /// One index list per hole ring, each indexing into mSurroundPoints.
        /// </summary>
        public List<List<int>> inside_poly_list_index = new List<List<int>>();

        public List<DVector3> mSurroundPoints = new List<DVector3>();

        public bool mShouldBuild = true;

        public List<string> mSurroundCorners = new List<string>();

        public RoomAlgoritmData()
        {

        }

        /// <summary>
        /// Clears and refills mSurroundCorners with the ID of the first corner at each point's
        /// exact position. Points with no matching corner are skipped, so the result can be shorter
        /// than mSurroundPoints.
        /// </summary>
        public List<string> GetRoomCorners(FloorPlan mManager)
        {
            mSurroundCorners.Clear();
            List<WallCorner> cornerList = mManager.cornerList;
            for (int i = 0; i < mSurroundPoints.Count; ++i)
            {
                DVector3 dV = mSurroundPoints[i];
                for (int j = 0; j < cornerList.Count; ++j)
                {
                    if (dV == new DVector3(cornerList[j].Position.x, cornerList[j].Position.y, cornerList[j].Position.z))
                    {
                        mSurroundCorners.Add(cornerList[j].ID);
                        break;
                    }
                }
            }
            return mSurroundCorners;
        }

        public List<DVector3> outside_poly
        {
            get
            {
                List<DVector3> res;
                if (outside_poly_index.Count > 0)
                {
                    res = new List<DVector3>();
                    foreach (int index in outside_poly_index)
                    {
                        res.Add(mSurroundPoints[index]);
                    }
                }
                else
                {
                    res = null;
                }
                return res;
            }
        }


        public List<List<DVector3>> inside_poly_list
        {
            get
            {
                List<List<DVector3>> res = new List<List<DVector3>>();
                foreach (List<int> inside_poly_index in inside_poly_list_index)
                {
                    List<DVector3> inside_poly = new List<DVector3>();
                    foreach (int index in inside_poly_index)
                    {
                        inside_poly.Add(mSurroundPoints[index]);
                    }
                    res.Add(inside_poly);
                }
                return res;
            }
        }

        public List<Vector3> SurroundPointsV3
        {
            get
            {
                List<Vector3> res = new List<Vector3>();
                for (int i = 0; i < mSurroundPoints.Count; i++)
                {
                    DVector3 dVector3 = mSurroundPoints[i];
                    res.Add(new Vector3((float)dVector3.x, (float)dVector3.y, (float)dVector3.z));
                }
                return res;
            }
        }

        /// <summary>
        /// Builds the outer ring just to test it for null, so it is true exactly when
        /// outside_poly_index is non-empty.
        /// </summary>
        public bool isPositive
        {
            get
            {
                if (outside_poly == null)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Copies every list into new lists, hole index lists included, so the clone's lists can be
        /// changed without affecting this object.
        /// </summary>
        public RoomAlgoritmData Clone()
        {
            RoomAlgoritmData other = new RoomAlgoritmData();
            other.mShouldBuild = mShouldBuild;
            other.mSurroundPoints.AddRange(mSurroundPoints);
            other.mSurroundCorners.AddRange(mSurroundCorners);
            other.outside_poly_index.AddRange(outside_poly_index);
            for (int i = 0; i < inside_poly_list_index.Count; i++)
            {
                List<int> inside_poly_index = new List<int>();
                inside_poly_index.AddRange(inside_poly_list_index[i]);
                other.inside_poly_list_index.Add(inside_poly_index);
            }
            return other;
        }

    }
}
