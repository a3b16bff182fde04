/*
 * Builds a wall from a prefab with a "Frame" child and a "Splitbody" child. It tiles copies of the
 * prefab along the wall and resizes the two parts so that together they fill the wall's height.
 * When the bundle finishes loading, BundleCallback drops the existing tiles, measures both parts
 * and rebuilds. _Build lays out full tiles and then trims the last one to the leftover length.
 * ProcessSelectCube sizes the selection box from the measured body. frameSize and bodySize are
 * shared by these steps and are refreshed by InitSplitObjSize before each layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    public class SubDoorWinPrefabWall : SubPrefabWall
    {
        /// <summary>
        /// Extents of the Frame/Body and Splitbody/Body meshes, with y and z swapped so that y
        /// holds the extent used in the height calculations. Filled by InitSplitObjSize.
        /// </summary>
        private Vector3 frameSize;
        private Vector3 bodySize;

        private GameObject frameObj;
        private GameObject bodyObj;
        
        protected override void BundleCallback(BundleState state, float prog, string msg)
        {

            // A destroyed Unity object compares equal to null, so a load callback that arrives
            // after this component was destroyed is ignored.
            if (this == null)
                return;

            if (state == BundleState.Progress){
            }else if (state == BundleState.Complete){
                // The existing tiles are destroyed and the list is emptied, so the following Build
                // creates every tile anew through IncreaseWallObjList.
                if (dumpObject){
                    for (int i=0; i<mWallObjList.Count; i++){
                        Destroy(mWallObjList[i]);
                    }
                    mWallObjList.Clear();
                    dumpObject = null;
                }

                if (mBundleObj.contentType == BundleContentType.Prefab){
                    SetupPrefabObject();
                }

                InitSplitObjSize();
                
                BuildAboutDoorOrWinsInfo();

                Build();

                // The box is hidden once loading completes; ProcessSelectCube shows it again only
                // while the bundle is not ready.
                mSelectCube.GetComponent<Renderer>().enabled = false;
            }else if (state == BundleState.Error){
                Color clr = Color.red;
                clr.a = 0.15f + prog*0.75f;
            }
        }

        protected override void ProcessSelectCube()
        {
            float wallHeight;
            // A body thinner than 0.5 gets a box with a fixed depth of 0.5 that is 10% taller than
            // the wall. Otherwise the box is as tall as the wall and 20% deeper than the body.
            if (bodySize.z < 0.5f)
            {
                wallHeight = bodySize.y * 1.1f;
                mSelectCube.transform.localScale = new Vector3(Length, Height * 1.1f, 0.5f);
            }
            else
            {
                wallHeight = mBundleObj.size.y;
                mSelectCube.transform.localScale = new Vector3(Length, Height, bodySize.z * 1.2f);
            }
            // Crossing the wall direction with world up gives the wall's horizontal normal. For a
            // zero or vertical direction the cross product is zero, so identity is kept instead of
            // calling LookRotation with a zero vector.
            Vector3 dirUp = Vector3.Cross(GetDirection(), Vector3.up);
            dirUp.Normalize();
            Quaternion rotation = Quaternion.identity;
            if (!dirUp.Equals(Vector3.zero))
                rotation = Quaternion.LookRotation(dirUp, Vector3.up);
            mSelectCube.transform.localRotation = rotation;
            Vector3 center = GetCenter();
            // The box is centred halfway up the wall, raised by Suspend and by the parent's world
            // y.
            center.y = Suspend + Height / 2f + ParentObject.transform.position.y;
            mSelectCube.transform.position = center;
            if (!mBundleObj.ready)
                mSelectCube.GetComponent<Renderer>().enabled = true;
        }

        private void InitSplitObjSize()
        {
            // Each BoxCollider is added only to read the bounds Unity fits to the mesh, then
            // destroyed. If the bundle is not found, the previous sizes stay.
            BundleObj bundleObj = BundleLibrary.Instance.FindBundleObj(mBundleID);
            if (bundleObj != null)
            {
                frameObj = bundleObj.prefab.transform.FindChild("Frame").gameObject;
                GameObject frameBodyObj = frameObj.transform.FindChild("Body").gameObject;
                BoxCollider box = frameBodyObj.AddComponent<BoxCollider>();
                frameSize = box.size;
                // Swaps y and z; for example, a collider size of (1, 0.1, 0.2) becomes (1, 0.2,
                // 0.1).
                frameSize = new Vector3(frameSize.x, frameSize.z, frameSize.y);
                GameObject.Destroy(box);
                bodyObj = bundleObj.prefab.transform.FindChild("Splitbody").gameObject;
                GameObject bodyBodyObj = bodyObj.transform.FindChild("Body").gameObject;
                box = bodyBodyObj.AddComponent<BoxCollider>();
                bodySize = box.size;
                bodySize = new Vector3(bodySize.x, bodySize.z, bodySize.y);
                GameObject.Destroy(box);
            }
        }

        /// <summary>
        /// Returns the tile's "Splitbody" child, or null when there is none; _Build then falls back
        /// to scaling the whole tile.
        /// </summary>
        private GameObject GetBodyObj(GameObject parent)
        {
            Transform trans = parent.transform.FindChild("Splitbody");
            if (trans != null)
            {
                return trans.gameObject;
            }
            return null;
        }
        private GameObject GetFrameObj(GameObject parent)
        {
            Transform trans = parent.transform.FindChild("Frame");
            if (trans != null)
            {
                return trans.gameObject;
            }
            return null;
        }


        protected override void _Build()
        {
            if (mWallObjList == null)
            {
                mWallObjList = new List<GameObject>();
            }

            // Try to find one from prefab
            GetBundleObj(mBundleID);

            // Nothing is laid out until the bundle is loaded and has a size; BundleCallback calls
            // Build again on completion.
            if (!mBundleObj.ready || mBundleObj.size.Equals(Vector3.zero))
            {
                return;
            }

            InitSplitObjSize();

            mPrefabLen = mBundleObj.size.x;
            thick = mBundleObj.size.z;
            // A height of -1 marks it as unset, and it then defaults to the prefab height times
            // PREFABWALL_HEIGHTRATIO.
            if (height == -1)
            {
                height = mBundleObj.size.y * Brush.PREFABWALL_HEIGHTRATIO;
            }
            // Direction vector
            Vector3 dir = GetDirection();

            float len = Length;
            // Example: a Length of 5 and a prefab length of 2 give count 2.5, whole 2, whole2 3
            // and wholeLen 6, so three tiles are used and the last is trimmed further down.
            float count = len / mPrefabLen;

            int whole = (int)count;            // length/mPrefabLen
            int whole2 = Mathf.CeilToInt(count);
            float wholeLen = whole2 * mPrefabLen;   // Whole can cover the wall, fix

            Vector3 endCorner = StartCorner.Position + dir * wholeLen;

            // Adjust the walls count
            if (whole2 > mWallObjList.Count)
            {
                IncreaseWallObjList(whole2 - mWallObjList.Count);
            }
            else if (whole2 < mWallObjList.Count)
            {
                DecreaseWallObjList(mWallObjList.Count - whole2);
            }

            Vector3 dirUp = Vector3.Cross(dir, Vector3.up);
            dirUp.Normalize();

            Quaternion rotation = Quaternion.identity;
            if (!dirUp.Equals(Vector3.zero))
                rotation = Quaternion.LookRotation(dirUp, Vector3.up);

            float tmpVal = mPrefabLen * 0.5f;
            // The rotation's local x axis lies along dir, so this offset moves a tile from its
            // start point to its centre, half a prefab length along the wall.
            Vector3 perLenOffset = rotation * new Vector3(tmpVal, 0, 0);

            PrefabWall parentWall = ParentObject as PrefabWall;
            // The frame is scaled by the parent wall's height ratio, and the body is stretched
            // over the height that remains. Example: Height 2.4, frameSize.y 0.2 and ratio_y 1.2
            // give a 0.24 frame, and ratio_self = (2.4 - 0.24) / 0.6 = 3.6 for a 0.6 body.
            float ratio_y = parentWall.Height/parentWall.OriginalHeight;
            float ratio_self = (Height - frameSize.y*ratio_y)/bodySize.y;

            // Re-Pos the children
            for (int i = 0; i < mWallObjList.Count; i++)
            {
                GameObject obj = mWallObjList[i];
                GameObject obj1 = GetBodyObj(obj);
                GameObject obj2 = GetFrameObj(obj);

                float val = (float)i / (float)mWallObjList.Count;
                // Tile i starts i/count of the way to endCorner, that is, i prefab lengths from
                // the start.
                Vector3 relaPosi = Vector3.Lerp(StartCorner.Position, endCorner, val);

                obj.transform.position = perLenOffset + relaPosi;
                obj.transform.rotation = rotation;
                // Set the whole scale
                if (mBundleObj.ready)
                {
                    if (obj1 != null)
                    {
                        obj1.transform.localScale = new Vector3(1f, ratio_self, 1f);
                        obj2.transform.localScale = new Vector3(1f, ratio_y , 1f);
                        // With Suspend above zero, the frame is placed on top of the stretched
                        // body; otherwise the body is placed on top of the frame.
                        if (Suspend > 0)
                        {
                            obj2.transform.localPosition = new Vector3(0f, bodySize.y*ratio_self, 0f);
                        }
                        else
                        {
                            obj1.transform.localPosition = new Vector3(0f, frameSize.y * ratio_y, 0f);
                        }
                    }
                    else
                    {
                        obj.transform.localScale = new Vector3(1f, Height / mBundleObj.size.y, 1f);
                    }
                }
                Util.KeepLocalYAxisIsZero(obj);
            }

            // Process the last
            float rem = (count - whole) * mPrefabLen;
            // In the example, rem is 1 and ratio is 0.5. When the length is an exact multiple of
            // the prefab length, rem is 0 and no tile is trimmed.
            float ratio = rem / mPrefabLen;
            if (mWallObjList.Count > 0 && rem > 0)
            {
                GameObject obj = mWallObjList[mWallObjList.Count - 1];
                GameObject obj1 = GetBodyObj(obj);
                GameObject obj2 = GetFrameObj(obj);
                if (mBundleObj.ready)
                {
                    if (obj1 != null)
                    {
                        obj1.transform.localScale = new Vector3(ratio, ratio_self, 1f);
                        if (Suspend > 0)
                        {
                            obj2.transform.localPosition = new Vector3(0f, bodySize.y * ratio_self, 0f);
                        }
                        else
                        {
                            obj1.transform.localPosition = new Vector3(0f, frameSize.y * ratio_y, 0f);
                        }
                        obj2.transform.localScale = new Vector3(ratio, ratio_y, 1f);
                    }
                    else
                    {
                        obj.transform.localScale = new Vector3(ratio, Height / mBundleObj.size.y, 1f);
                    }
                }

                tmpVal = mPrefabLen * 0.5f;
                // Narrowing the tile about its centre would leave a gap, so it is moved back by
                // half the removed length: 1 × (1 - 0.5) = 0.5. In the example this puts the
                // trimmed tile between 4 and 5 along the wall.
                Vector3 offVec = new Vector3(-tmpVal * (1f - ratio), 0, 0f);
                obj.transform.position += (rotation * offVec);
                Util.KeepLocalYAxisIsZero(obj);
            }
        }
    }
}
