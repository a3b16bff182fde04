/*
 * Represents a prefab-tiled wall that belongs to a parent Wall. Attaching it registers it in the
 * parent's subWallList under subWallRoot, and Clear undoes this. Build runs BaseBuild, then
 * _Build, then ProcessSelectCube. _Build tiles copies of the bundle's prefab along the wall and
 * trims the last copy. ProcessSelectCube fits the selection box. Selection and deselection are
 * forwarded to the parent object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor
{
    public class SubPrefabWall : PrefabWall
    {
        public override string Cls { get { return "SubPrefabWall"; } }
        public override int ClsID { get { return ObjectFactory.CLSID_SUBPREFABWALL; } }

        protected override void NotifyParentChanged()
        {
            // The parent is cast to Wall without a check. The wall is then reparented under
            // subWallRoot and KeepLocalYAxisIsZero is applied.
            Wall wall = parentObject as Wall;
            wall.subWallList.Add(this);

            // Set parent 
            transform.parent = wall.subWallRoot;
            Util.KeepLocalYAxisIsZero(gameObject);
        }

        public override void Build()
        {
            BaseBuild();
            _Build();
            // Runs last, so the selection box is fitted after the tiles have been laid out.
            ProcessSelectCube();
        }

        protected override void ProcessSelectCube()
        {
            float wallHeight;
            // The box size comes from the bundle's prefab size, not from Height. A prefab thinner
            // than 0.5 gets a box 0.5 deep and 10% taller than the prefab; otherwise the box is
            // 20% deeper than the prefab. Suspend is not added to the centre height.
            if (mBundleObj.size.z < 0.5f)
            {
                wallHeight = mBundleObj.size.y*1.1f;
                mSelectCube.transform.localScale = new Vector3(Length, mBundleObj.size.y * 1.1f, 0.5f);
            }
            else
            {
                wallHeight = mBundleObj.size.y;
                mSelectCube.transform.localScale = new Vector3(Length, mBundleObj.size.y, mBundleObj.size.z*1.2f);
            }
            Vector3 dirUp = Vector3.Cross(GetDirection(), Vector3.up);
            dirUp.Normalize();
            Quaternion rotation = Quaternion.identity;
            if (!dirUp.Equals(Vector3.zero))
                rotation = Quaternion.LookRotation(dirUp, Vector3.up);
            mSelectCube.transform.localRotation = rotation;
            Vector3 center = GetCenter();
            center.y = wallHeight / 2f + ParentObject.transform.position.y;
            mSelectCube.transform.position = center;
        }

        protected override void _Build()
        {
            if (mWallObjList == null)
            {
                mWallObjList = new List<GameObject>();
            }

            // Try to find one from prefab
            GetBundleObj(mBundleID);

            // Returns early, leaving the existing tiles untouched, while the bundle is not ready
            // or has no size.
            if (!mBundleObj.ready || mBundleObj.size.Equals(Vector3.zero))
            {
                return;
            }
            mPrefabLen = mBundleObj.size.x;
            thick = mBundleObj.size.z;
            if (height == -1)
            {
                height = mBundleObj.size.y*Brush.PREFABWALL_HEIGHTRATIO;
            }
            // Direction vector
            Vector3 dir = GetDirection();

            float len = Length;
            // Example: a Length of 7 and a prefab length of 3 give count ≈ 2.33, whole 2 and
            // whole2 3, so endCorner lies 9 along the wall.
            float count = len / mPrefabLen;

            int whole = (int)count;            // length/mPrefabLen
            int whole2 = Mathf.CeilToInt(count);
            float wholeLen = whole2 * mPrefabLen;   // Whole can cover the wall, fix

            Vector3 endCorner = StartCorner.Position + dir * wholeLen;

            // Adjust the walls count
            if (whole2 > mWallObjList.Count)
            {
                // The tile list is grown or shrunk to whole2 entries, so existing tiles are reused
                // between builds.
                IncreaseWallObjList(whole2 - mWallObjList.Count);
            }
            else if (whole2 < mWallObjList.Count)
            {
                DecreaseWallObjList(mWallObjList.Count - whole2);
            }

            // Re-Pos the children
            Vector3 dirUp = Vector3.Cross(dir, Vector3.up);
            dirUp.Normalize();

            Quaternion rotation = Quaternion.identity;
            if (!dirUp.Equals(Vector3.zero))
                rotation = Quaternion.LookRotation(dirUp, Vector3.up);

            float tmpVal = mPrefabLen*0.5f;
            // Local x of rotation points along dir, so this half-length offset moves each tile
            // from its start point to its centre.
            Vector3 perLenOffset = rotation * new Vector3(tmpVal, 0, 0);
            for (int i = 0; i < mWallObjList.Count; i++)
            {
                GameObject obj = mWallObjList[i];
                float val = (float)i / (float)mWallObjList.Count;
                Vector3 relaPosi = Vector3.Lerp(StartCorner.Position, endCorner, val);

                obj.transform.position = perLenOffset + relaPosi;
                obj.transform.rotation = rotation;
                // Set the whole scale
                if (mBundleObj.ready) 
                {
                    // Each full tile keeps its length and is stretched vertically to Height; for
                    // example, Height 3 on a prefab 2.5 high gives a y scale of 1.2.
                    obj.transform.localScale = new Vector3(1f, Height / mBundleObj.size.y, 1f);
                }


                Util.KeepLocalYAxisIsZero(obj);
            }

            // Process the last
            float rem = (count - whole) * mPrefabLen;
            // In the example, rem is 1 and ratio is about 0.33. The last tile is narrowed to that
            // ratio and moved back by half the removed length (1.5 × 0.67 ≈ 1), so it still starts
            // where the previous tile ends.
            float ratio = rem / mPrefabLen;
            if (mWallObjList.Count > 0 && rem > 0)
            {
                GameObject obj = mWallObjList[mWallObjList.Count - 1];
                if (mBundleObj.ready)
                {
                    obj.transform.localScale = new Vector3(ratio, Height / mBundleObj.size.y, 1f);
                }

                tmpVal = mPrefabLen * 0.5f;
                Vector3 offVec = new Vector3(-tmpVal * (1f - ratio), 0, 0f);
                obj.transform.position += (rotation * offVec);

                Util.KeepLocalYAxisIsZero(obj);
            }
        }

        public override void Clear()
        {
            // Each corner is detached from this wall, and a corner left with no walls is destroyed
            // through ObjectManager.
            if (StartCorner)
            {
                StartCorner.RemoveWall(this);
                if (StartCorner.Walls.Count == 0)
                {
                    ObjectManager.Instance.DestroyObject(StartCorner);
                }
            }
            if (EndCorner)
            {
                EndCorner.RemoveWall(this);
                if (EndCorner.Walls.Count == 0)
                {
                    ObjectManager.Instance.DestroyObject(EndCorner);
                }
            }
            // Reverses NotifyParentChanged; the parent is again cast to Wall without a check.
            Wall wall = parentObject as Wall;
            wall.subWallList.Remove(this);

            transform.parent = null;
        }

        /// <summary>
        /// Selecting a sub wall selects its parent object instead.
        /// </summary>
        public override void OnSelect()
        {
            parentObject.OnSelect();
        }
        public override void OnDeselect()
        {
            parentObject.OnDeselect();
        }
    }
}
