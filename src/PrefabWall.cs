/*
 * Builds a wall from copies of a downloaded prefab, laid end to end between its start and end
 * corners. A translucent cube serves as the selection highlight, the reference-mode edge and a
 * placeholder while the prefab loads. Build first computes local path points, a four-point
 * footprint and a bounding rect. _Build then fetches the bundle through GetBundleObj; if the
 * bundle isn't ready it subscribes BundleCallback, which on completion drops placeholder tiles and
 * calls Build again. In 3D, any split sub-walls made by InitSimpleCornersAndWalls around doors or
 * windows replace the tiles; in 2D the tiles show and the sub-walls hide.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class PrefabWall : Wall
    {
        /// <summary>
        /// Public, static and not readonly, so any code can reassign this default bundle ID at run
        /// time.
        /// </summary>
        public static string DefaultPrefabWallBundleID = "41974EEFC2D14D02BB5E330286171C78";            

        /// <summary>
        /// Parent of all tile copies, created in InitAwake at the wall's local origin; Show and
        /// _Switch3D show or hide the tiles as one group through it.
        /// </summary>
        public Transform mPrefabWalls;
        /// <summary>
        /// Inactive prefab copy made by SetupPrefabObject after a download completes; this class
        /// only parents it and never activates it.
        /// </summary>
        protected GameObject realObject;
        /// <summary>
        /// Last placeholder cube made by GetDumpObject; BundleCallback checks it to learn that
        /// mWallObjList holds placeholders that must be destroyed.
        /// </summary>
        protected GameObject dumpObject;
        /// <summary>
        /// Holds the placeholder material, and after OnSelect the select cube's previous material,
        /// which OnDeselect puts back.
        /// </summary>
        protected Material dumpMaterial;
        /// <summary>
        /// Transparent cube around the wall, used as highlight, reference-mode edge and loading
        /// placeholder; its layer decides whether raycasts can hit it.
        /// </summary>
        protected GameObject mSelectCube;
        protected Renderer mSelectCubeRender;

        /// <summary>
        /// Four footprint corners in wall-local XZ, filled by CalBasePoints: 0 and 1 at the start
        /// point, 2 and 3 at the end point.
        /// </summary>
        protected Vector3[] mBasePoints;
        /// <summary>
        /// Start and end corner positions relative to this transform, with y flattened to 0 by
        /// CalPosInfo.
        /// </summary>
        protected Vector3[] mSelfPathPoints = new Vector3[2];

        protected BundleObj mBundleObj;
        /// <summary>
        /// Set once BundleCallback is subscribed, so Clear knows it has to unsubscribe.
        /// </summary>
        protected bool regBundleCallback = false;

        /// <summary>
        /// One GameObject per tile, ordered from the start corner; entries are either prefab copies
        /// or placeholder cubes.
        /// </summary>
        protected List<GameObject> mWallObjList;
        public List<GameObject> WallObjList { get { return mWallObjList; } }
        protected string mBundleID;

        /// <summary>
        /// -1 means no height has been cached yet from the library.
        /// </summary>
        private float mOrignalHeight = -1;

        public override float OriginalHeight
        {
            get
            {
                // While nothing is cached, the height is read from mBundleObj, which only
                // GetBundleObj assigns.
                if (mOrignalHeight == -1)
                    return mBundleObj.size.y;
                return mOrignalHeight;
            }
        }

        /// <summary>
        /// Length of one tile along the wall, taken from the bundle's x size in _Build; 1 until
        /// then.
        /// </summary>
        protected float mPrefabLen = 1f;

        public override Rect Bound
        {
            get { return mBound; }
            set { mBound = value; }
        }

        public virtual string BundleID
        {
            get { return mBundleID; }
            set
            {
                // An unchanged ID returns here and keeps the existing tiles.
                if (value.Equals(mBundleID))
                    return;

                if (mWallObjList == null)
                {
                    mWallObjList = new List<GameObject>();
                }

                for (int i = 0; i < mWallObjList.Count; i++)
                {
                    // Detaching first takes the tile out of mPrefabWalls at once, because Destroy
                    // only takes effect at the end of the frame.
                    mWallObjList[i].transform.parent = null;
                    GameObject.Destroy(mWallObjList[i]);
                }
                // Emptying the list makes the next _Build create every tile from the new prefab.
                mWallObjList.Clear();
                mBundleID = value;

                // Only a bundle already in the library updates the cached height; otherwise the
                // previous value stays.
                BundleObj bo = BundleLibrary.Instance.FindBundleObj(mBundleID);
                if (bo != null)
                {
                    mOrignalHeight = bo.size.y;
                }
            }
        }

        public override string Cls
        {
            get { return "PrefabWall"; }
        }

        public override int ClsID
        {
            get { return ObjectFactory.CLSID_PREFABWALL; }
        }

        public override IMemento CreateMemento()
        {
            return new PrefabWallMemento(this);
        }

        public override void RestoreMemento(IMemento mem)
        {
            PrefabWallMemento m = mem as PrefabWallMemento;
            m.Restore(this);
        }

        /// <summary>
        /// The select cube's layer follows isPickEnabled, Default when pickable and Ignore Raycast
        /// otherwise; the same flag is then passed to every sub-wall and door or window.
        /// </summary>
        public override void SetPickEnabled(bool bEnable)
        {
            base.SetPickEnabled(bEnable);
            if (isPickEnabled)
            {
                ObjectUtil.SetLayerRecursively(mSelectCube, "Default");
            }
            else
            {
                ObjectUtil.SetLayerRecursively(mSelectCube, "Ignore Raycast");
            }

            for (int i = 0; i < subWallList.Count; i++)
            {
                subWallList[i].PickEnabled = bEnable;
            }

            for (int i = 0; i < doorOrWinList.Count; i++)
            {
                doorOrWinList[i].PickEnabled = bEnable;
            }
        }

        public override bool EnableReferenceMode
        {
            get { return mEnableReferenceMode; }
            // Turning reference mode on shows the select cube in the reference edge color and
            // disables picking. Turning it off restores the selection color, hides the cube and
            // re-enables picking.
            set
            {
                mEnableReferenceMode = value;
                if (mEnableReferenceMode)
                {
                    mSelectCubeRender.material.SetColor("_Color", Wall.ReferenceModeEdgeColor);
                }
                else
                {
                    mSelectCubeRender.material.SetColor("_Color", OnSelectedColor);
                }
                mSelectCubeRender.enabled = value;

                this.PickEnabled = !value;
            }
        }

        protected override void InitAwake()
        {
            base.InitAwake();

            Thick = DefaultThick;
            // -1 marks the height as unset, so _Build derives it from the prefab size.
            Height = -1f;

            mPrefabWalls = new GameObject("prefabwalls").transform;
            mPrefabWalls.parent = transform;
            mPrefabWalls.localPosition = Vector3.zero;

            name = "PrefabWall";

            // The select cube is made once and starts hidden; its own material instance is
            // recolored by SetColor and EnableReferenceMode.
            if (mSelectCube == null)
            {
                mSelectCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                mSelectCube.name = "selectCube";
                mSelectCubeRender = mSelectCube.GetComponent<Renderer>();
                Material box_mat = new Material(Shader.Find("Transparent/Diffuse"));
                box_mat.SetColor("_Color", OnSelectedColor);
                mSelectCubeRender.material = box_mat;
                mSelectCube.transform.parent = this.transform;

                mSelectCubeRender.enabled = false;
            }

            
        }

        /// <summary>
        /// Appends addObjNum tiles. When the bundle is ready they are prefab copies with their
        /// BoxCollider removed; otherwise they are green placeholder cubes. Each tile gets a layer
        /// matching the pick state and goes under mPrefabWalls. _Build positions them afterwards.
        /// </summary>
        protected virtual void IncreaseWallObjList(int addObjNum)
        {
            for (int i = 0; i < addObjNum; i++)
            {
                GameObject wObj = null;
                if (mBundleObj.ready)
                {
                    wObj = GameObject.Instantiate(mBundleObj.prefab, StartCorner.Position, Quaternion.identity) as GameObject;

                    BoxCollider bc = wObj.GetComponent<BoxCollider>();
                    if (bc)
                    {                        
                        GameObject.Destroy(bc);
                    }                    
                }
                else
                {                    
                    wObj = GetDumpObject(mBundleObj);
                }
                wObj.name = "SubWall";
                if (isPickEnabled)
                {
                    wObj.layer = LayerMask.NameToLayer("Default");
                }
                else
                {
                    wObj.layer = LayerMask.NameToLayer("Ignore Raycast");
                }

                wObj.transform.parent = mPrefabWalls;
                Util.KeepLocalYAxisIsZero(wObj);                

                this.mWallObjList.Add(wObj);
            }            
        }

        /// <summary>
        /// Removes removeObjNum tiles from the front of the list with DestroyImmediate, so they are
        /// gone before _Build lays out the remaining tiles from index 0.
        /// </summary>
        protected virtual void DecreaseWallObjList(int removeObjNum)
        {
            for (int i = 0; i < removeObjNum; i++)
            {
                GameObject wObj = this.mWallObjList[i];
                GameObject.DestroyImmediate(wObj);
            }
            this.mWallObjList.RemoveRange(0, removeObjNum);
        }

        /// <summary>
        /// Does nothing while the wall is hidden. In 3D with split sub-walls, it shows the
        /// sub-walls, hides the tiles and puts the select cube on layer 2 (Ignore Raycast); without
        /// sub-walls it shows the tiles. In 2D it shows the tiles, hides the sub-walls and puts the
        /// cube on layer 0 (Default). Doors and windows always follow flag.
        /// </summary>
        protected virtual void _Switch3D(bool flag)
        {
            if (!isShown)
                return;

            if (flag)
            {
                int childCnt = this.subWallRoot.childCount;
                if (childCnt > 0)
                {                   
                    mSelectCube.layer = 2;

                    for (int i = 0; i < subWallList.Count; i++)
                    {
                        subWallList[i].Show(true);
                    }
                    
                    mPrefabWalls.gameObject.SetActive(false);
                }
                else
                {                   
                    mPrefabWalls.gameObject.SetActive(true);

                    if (isPickEnabled)
                    {
                        this.PickEnabled = true;
                    }
                }
            }
            else
            {                
                mPrefabWalls.gameObject.SetActive(true);

                int childCnt = this.subWallRoot.childCount;
                if (childCnt > 0)
                {                    

                    mSelectCube.layer = 0;

                    for (int i = 0; i < subWallList.Count; i++)
                    {
                        Wall w = subWallList[i];
                        w.Show(false);
                        // Corners equal to this wall's own start or end stay visible; only the
                        // split corners between them are hidden.
                        if (w.StartCorner != this.StartCorner && w.StartCorner != this.EndCorner)
                        {
                            w.StartCorner.Show(false);
                        }
                        if (w.EndCorner != this.StartCorner && w.EndCorner != this.EndCorner)
                        {
                            w.EndCorner.Show(false);
                        }
                    }
                }
            }

            for (int i = 0; i < doorOrWinList.Count; i++)
            {
                doorOrWinList[i].Switch3D(flag);
            }


        }

        /// <summary>
        /// In reference mode the whole wall is simply shown in 3D and hidden in 2D, instead of
        /// swapping tiles and sub-walls.
        /// </summary>
        public override void Switch3D(bool flag)
        {
            if (this.EnableReferenceMode)
            {
                this.Show(flag);
            }
            else
            {
                _Switch3D(flag);
            }
        }

        public override void SetColor(Color color)
        {
            Renderer renderer = mSelectCube.GetComponent<Renderer>();
            // White means no highlight: the cube is hidden and its color reset to the selection
            // color. Any other color shows the cube in that color.
            if (color.Equals(Color.white))
            {
                renderer.enabled = false;
                renderer.material.color = OnSelectedColor;
            }
            else
            {
                renderer.enabled = true;
                renderer.material.color = color;
            }
        }

        /// <summary>
        /// Makes a green translucent cube scaled to the bundle's reported size, raised by half its
        /// height so it rests on the wall base. Each call overwrites dumpObject, so that field only
        /// marks that some placeholder exists.
        /// </summary>
        protected GameObject GetDumpObject(BundleObj bo)
        {
            dumpObject = GameObject.CreatePrimitive(PrimitiveType.Cube);

            Vector3 pos = base.gameObject.transform.position;
            pos.y += bo.size.y * 0.5f;
            dumpObject.transform.position = pos;
            dumpObject.transform.parent = base.gameObject.transform;

            dumpObject.transform.localScale = bo.size;
            dumpMaterial = new Material(Shader.Find("Transparent/Diffuse"));
            dumpMaterial.color = Color.green;
            dumpObject.GetComponent<Renderer>().material = dumpMaterial;
            return dumpObject;
        }

        /// <summary>
        /// Keeps an inactive prefab copy with the wall's position and rotation.
        /// </summary>
        protected void SetupPrefabObject()
        {
            realObject = GameObject.Instantiate(mBundleObj.prefab) as GameObject;
            realObject.transform.position = base.gameObject.transform.position;
            realObject.transform.rotation = base.gameObject.transform.rotation;
            realObject.transform.parent = base.gameObject.transform;
            realObject.SetActive(false);
        }

        /// <summary>
        /// Download progress callback; only the Complete state acts. Placeholder tiles are
        /// destroyed so that Build recreates the list from the real prefab.
        /// </summary>
        protected virtual void BundleCallback(BundleState state, float prog, string msg)
        {
            // Unity's overloaded == is true for a destroyed object, so a callback that arrives
            // after the wall was destroyed stops here.
            if (this == null)
            {
                return;
            }

            if (state == BundleState.Complete)
            {                
                if (dumpObject)
                {
                    for (int i = 0; i < mWallObjList.Count; i++)
                    {
                        GameObject.Destroy(mWallObjList[i]);
                    }
                    mWallObjList.Clear();
                    dumpObject = null;
                   
                }

                if (mBundleObj.contentType == BundleContentType.Prefab)
                {
                    SetupPrefabObject();
                }
                
                BuildAboutDoorOrWinsInfo();
                Build();                

                // Hides the placeholder highlight that ProcessSelectCube showed while the bundle
                // was loading.
                mSelectCube.GetComponent<Renderer>().enabled = false;
            }
        }

        /// <summary>
        /// Falls back to the library's default wall prefab when the ID is unknown. If the bundle
        /// isn't ready or reports zero size, a download is requested unless one is already pending,
        /// and BundleCallback is subscribed.
        /// </summary>
        protected void GetBundleObj(string bundleID)
        {
            mBundleObj = BundleLibrary.Instance.FindOrCreateBundleObj(bundleID, BundleContentType.Prefab);
            if (mBundleObj == null)
            {
                Debug.LogError(bundleID + " not found in BundleLibrary!");
                mBundleObj = BundleLibrary.Instance.GetDefaultBundleObj(BundleType.WallPrefab);
            }

            if (!mBundleObj.ready || mBundleObj.size.Equals(Vector3.zero))//如果没有下载好模型，则继续请求 并注册下载完成后的回调，以便替换模型
            {                
                if (!mBundleObj.request)
                {
                    BundleLibrary.Instance.AddBundleRequest(bundleID);
                }
                
                this.regBundleCallback = true;
                mBundleObj.CallbackEvent += new BundleObj.CallbackDelegate(BundleCallback);
            }

            
        }

        /// <summary>
        /// Fills the wall with ceil(Length / tile length) tiles starting at the start corner, and
        /// shrinks the last one to fit. Example: Length 2.5 with tile length 1 gives preLen 2.5,
        /// preInt 2, preCInt 3 and modefyLen 3. Tiles land at ratios 0, 1/3 and 2/3 toward a point
        /// 3 units out, i.e. at 0, 1 and 2.
        /// </summary>
        protected virtual void _Build()
        {
            if (mWallObjList == null)
            {
                mWallObjList = new List<GameObject>();
            }

            GetBundleObj(mBundleID);            

            // Nothing is laid out until the download finishes; BundleCallback calls Build again
            // then.
            if (!mBundleObj.ready || mBundleObj.size.Equals(Vector3.zero)) //如果没有下载好模型，则继续请求 并注册下载完成后的回调，以便替换模型
            {
                return;
            }

            // The prefab's x size gives the tile length and its z size the wall thickness.
            mPrefabLen = mBundleObj.size.x;
            this.thick = mBundleObj.size.z;
            
            // An unset height becomes the prefab height times the brush height ratio.
            if (height == -1)
                height = mBundleObj.size.y * Brush.PREFABWALL_HEIGHTRATIO;
            


            Vector3 walldir = GetDirection();
            float newLen = this.Length;
            float preLen = newLen / mPrefabLen;

            int preInt = (int)preLen;
            int preCInt = Mathf.CeilToInt(preLen);
            float modefyLen = preCInt * mPrefabLen;
            // Extending the end to a whole number of tiles makes the lerp below space the tiles
            // exactly one tile length apart.
            Vector3 newEndWallCornerCenterPos = this.StartCorner.Position + walldir * modefyLen;//修正下终点位置


            // The list is grown or shrunk to preCInt, so existing tiles are reused rather than
            // rebuilt.
            if (preCInt > mWallObjList.Count)
            {
                int addObjNum = preCInt - mWallObjList.Count;                
                IncreaseWallObjList(addObjNum);
            }
            else if (preCInt < mWallObjList.Count)
            {
                int removeObjNum = mWallObjList.Count - preCInt;
                DecreaseWallObjList(removeObjNum);
            }


            // Facing along dir × up turns the tile so its local +x points along the wall
            // direction. A zero cross product, from a vertical or zero direction, keeps the
            // identity rotation.
            Vector3 walldirCross = Vector3.Cross(walldir, Vector3.up);
            walldirCross.Normalize();
            Quaternion rot = Quaternion.identity;
            if (!walldirCross.Equals(Vector3.zero))
            {
                rot = Quaternion.LookRotation(walldirCross, Vector3.up);            
            }
            
            float half_len = mPrefabLen * 0.5f;

            // Half a tile along the wall moves each tile from the start of its slot to its middle.
            Vector3 offset_v = rot * new Vector3(half_len, 0, 0);

            for (int i = 0; i < mWallObjList.Count; ++i)
            {
                GameObject wObj = mWallObjList[i];                
                // Ratio i / count toward an end count tiles away places tile i at i × tile length
                // from the start.
                float ratioLen = (float)i / (float)mWallObjList.Count;
                Vector3 v = Vector3.Lerp(this.StartCorner.Position, newEndWallCornerCenterPos, ratioLen);                
                wObj.transform.position = offset_v + v;                
                wObj.transform.rotation = rot;
                if (mBundleObj.ready)
                {
                    // Height scaling: a 2.4 wall on a prefab 3 high gives a y scale of 0.8.
                    // Placeholders keep the bundle-size scale set in GetDumpObject.
                    wObj.transform.localScale = new Vector3(1, this.Height / mBundleObj.size.y, 1);
                }
                
                Util.KeepLocalYAxisIsZero(wObj);                
            }
            
            //处理长度余下的不足一个预制墙体长度的那段
            float mlenEx = (preLen - preInt) * mPrefabLen;
            // With preLen 2.5, the remainder is 0.5 and the ratio 0.5. The last tile, centred at
            // 2.5, is scaled to half width and moved back 0.25. Assuming a centred pivot, it then
            // spans 2.0 to 2.5. An exact multiple gives 0 and skips this step.
            float mlenExRatio = mlenEx / mPrefabLen;
            if (mWallObjList.Count > 0 && mlenEx > 0)
            {
                GameObject endWall = mWallObjList[mWallObjList.Count - 1];
                if (mBundleObj.ready)
                {
                    endWall.transform.localScale = new Vector3(mlenExRatio, this.Height / mBundleObj.size.y, 1);
                }
                
                float offset = mPrefabLen * 0.5f;
                Vector3 _offsetV = new Vector3(-offset * (1 - mlenExRatio), 0, 0);
                endWall.transform.position += (rot *_offsetV);
                Util.KeepLocalYAxisIsZero(endWall);                
            }
        }

        public override void Build()
        {
            // Order matters: CalPosInfo feeds CalBasePoints, which feeds CalBound. The bound is
            // therefore updated even for a zero-length wall, which then gets no tiles or select
            // cube layout.
            base.Build();

            CalPosInfo();
            if (Wall.EnableAllLengthText)
            {
                if (mLengthText == null)
                {
                    InitLenText();
                }
                UpdateLenTextContent();
            }

            CalBasePoints();
            CalBound();

            if (Length == 0)
            {
                return;
            }

            _Build();

            ProcessSelectCube();

            if (!mLoadFinish)
            {
                mLoadFinish = true;
            }

            ShowWithSaveStatus(IsShowStatus);
        }

        /// <summary>
        /// Sizes the cube to the wall's length and height. A thin prefab, under 0.5 deep, gets a
        /// fixed depth of 0.5 and 10% extra height; a deeper one gets 20% extra depth.
        /// </summary>
        protected virtual void ProcessSelectCube()
        {
            float checkSizeV;
            {
                if (mBundleObj.size.z < 0.5f)
                {
                    checkSizeV = mBundleObj.size.y * 1.1f;
                    mSelectCube.transform.localScale = new Vector3(Length, this.Height * 1.1f, 0.5f);
                }
                else
                {
                    checkSizeV = mBundleObj.size.y;
                    mSelectCube.transform.localScale = new Vector3(Length, this.Height, mBundleObj.size.z * 1.2f);
                }
            }

            Vector3 walldirCross = Vector3.Cross(GetDirection(), Vector3.up);
            walldirCross.Normalize();
            Quaternion rot = Quaternion.identity;
            if (!walldirCross.Equals(Vector3.zero))
            {
                rot = Quaternion.LookRotation(walldirCross, Vector3.up);
            }
            mSelectCube.transform.localRotation = rot;
            Vector3 center = GetCenter();
            // Places the cube at the wall midpoint in XZ, half the wall height above the parent
            // object's world y.
            center.y = this.Height / 2 + ParentObject.transform.position.y;
            mSelectCube.transform.position = center;

            if (!mBundleObj.ready)
            {
                mSelectCube.GetComponent<Renderer>().enabled = true;//显示占位贴
            }
        }

        /// <summary>
        /// Offsets each path point by half the thickness on both sides, perpendicular to mDir.
        /// Example: path (0,0)–(4,0) along +x with thickness 0.2 gives (0,-0.1), (0,0.1), (4,0.1),
        /// (4,-0.1), so the points run around the footprint in order.
        /// </summary>
        protected void CalBasePoints()
        {
            if (mBasePoints == null)
            {
                mBasePoints = new Vector3[4];
            }            

            float offset = Thick * 0.5f;            

            Vector3 c = Vector3.Cross(Vector3.up, mDir);
            c.Normalize();
            Vector3 c1 = -c;

            Vector3 d = offset * c;

            mBasePoints[0].x = mSelfPathPoints[0].x + d.x;
            mBasePoints[0].y = 0;
            mBasePoints[0].z = mSelfPathPoints[0].z + d.z;

            d = offset * c1;

            mBasePoints[1].x = mSelfPathPoints[0].x + d.x;
            mBasePoints[1].y = 0;
            mBasePoints[1].z = mSelfPathPoints[0].z + d.z;


            c = Vector3.Cross(Vector3.up, -mDir);
            c.Normalize();
            c1 = -c;

            d = offset * c;
            mBasePoints[2].x = mSelfPathPoints[1].x + d.x;
            mBasePoints[2].y = 0;
            mBasePoints[2].z = mSelfPathPoints[1].z + d.z;

            d = offset * c1;
            mBasePoints[3].x = mSelfPathPoints[1].x + d.x;
            mBasePoints[3].y = 0;
            mBasePoints[3].z = mSelfPathPoints[1].z + d.z;           
        }

        protected void CalPosInfo()
        {
            mSelfPathPoints[0] = StartCorner.Position - transform.position;
            mSelfPathPoints[1] = EndCorner.Position - transform.position;

            mSelfPathPoints[0].y = 0;
            mSelfPathPoints[1].y = 0;
        }

        /// <summary>
        /// Axis-aligned box around the four base points, shifted back to world XZ; the Rect's y and
        /// height hold world z values.
        /// </summary>
        protected void CalBound()
        {
            Vector3 minP = mBasePoints[0];
            Vector3 maxP = mBasePoints[0];

            for (int i = 0; i < mBasePoints.Length; ++i)
            {
                Vector3 v = mBasePoints[i];                
                if (v.x < minP.x)
                {
                    minP.x = v.x;
                }
                else if (v.x > maxP.x)
                {
                    maxP.x = v.x;
                }
                if (v.z < minP.z)
                {
                    minP.z = v.z;
                }
                else if (v.z > maxP.z)
                {
                    maxP.z = v.z;
                }
            }

            float len = maxP.x - minP.x;
            float wid = maxP.z - minP.z;
            mBound = new Rect(minP.x + transform.position.x, minP.z + transform.position.z, len, wid);
        }

        /// <summary>
        /// Applies flag to the tiles, sub-walls, sub-corners and doors or windows, then re-runs
        /// _Switch3D for the current camera mode. In perspective 3D this hides the tiles again
        /// behind any split sub-walls.
        /// </summary>
        public override void Show(bool flag)
        {
            base.Show(flag);            
            mPrefabWalls.gameObject.SetActive(flag);
            int childCnt = this.subWallRoot.childCount;
            
            {
                for (int i = 0; i < subWallList.Count; i++)
                {
                    Wall w = subWallList[i];
                    w.Show(flag);                   
                }
            }

            for (int i = 0; i < subCornerList.Count; i++)
            {
                subCornerList[i].Show(flag);
            }
            
            for (int i = 0; i < doorOrWinList.Count; i++)
            {
                doorOrWinList[i].Show(flag);
            }
            _Switch3D(!Global.mainCamera.orthographic);//恢复3D 调整显示
        }

        public override void Clear()
        {
            // Unsubscribing stops a later download completion from rebuilding this wall.
            base.Clear();
            if (regBundleCallback )
                mBundleObj.CallbackEvent -= BundleCallback;
        }
       
        private List<WallCorner> GetAllWallCorners()
        {
            return subCornerList;
        }

        /// <summary>
        /// Returns the sub-corner nearest to pos within 0.01 units, or null if none is that close.
        /// </summary>
        private WallCorner GetWallCornerByPos(Vector3 pos)
        {
            WallCorner vf = null;

            float vlen = -1;
            List<WallCorner> wcs = GetAllWallCorners();
            for (int i = 0; i < wcs.Count; i++)
            {
                float v = Vector3.Distance(pos, wcs[i].Position);
                if (v < 0.01f)
                {
                    if (vf == null)
                    {
                        vf = wcs[i];
                        vlen = v;
                    }
                    else if (v < vlen)
                    {
                        vlen = v;
                        vf = wcs[i];
                    }
                }
            }
            return vf;
        }

        /// <summary>
        /// Refreshes every door or window under doorOrWindowRoot; each child there must carry a
        /// DoorOrWindow component.
        /// </summary>
        public override void RefreshDoorOrWinPos()
        {
            int childCnt = this.doorOrWindowRoot.childCount;
            for (int i = 0; i < childCnt; i++)
            {
                DoorOrWindow dw = this.doorOrWindowRoot.GetChild(i).GetComponent<DoorOrWindow>();
                dw.Refresh();                
            }
        }

        public override void InitSimpleCornersAndWalls()
        {
            //看摄像机是否正交来知道是否要断开符合墙体
            this.Switch3D(false);

            // Old sub-walls are copied out and the list emptied before destruction, so no
            // destroyed wall stays in subWallList.
            List<Wall> ods = new List<Wall>();
            for (int i = 0; i < subWallList.Count; i++)
            {
                Wall od = subWallList[i];
                ods.Add(od);
            }
            subWallList.Clear();

            for (int i = 0; i < ods.Count; i++)
            {
                ObjectManager.Instance.DestroyObject(ods[i]);
            }

            //然后根据开关插入的位置来重新创建
            List<DoorOrWindow> sdos = SortDoorOrWins();

            WallDecorateParam param = GetDecorateParam();
            for (int i = 0; i < sdos.Count; i++)
            {
                DoorOrWindow dw = sdos[i];

                Vector3[] dposes = GetDoorOrWinStartAndEndPos(dw);

                WallCorner wc1 = WallCorner.CreateSubWallCorner(ObjectManager.Instance.GenObjectID(), dposes[0], this);
                WallCorner wc2 = WallCorner.CreateSubWallCorner(ObjectManager.Instance.GenObjectID(), dposes[1], this);
                

                if (i == 0)//处理开头
                {
                    Wall wall = ObjectManager.Instance.CreateObject<SubPrefabWall>(ObjectManager.Instance.GenObjectID(), this);

                    wall.StartCorner = this.mStartCorner;
                    wall.EndCorner = wc1;
                    wall.SetWallDecorateParam(param);
                    wall.name = "3DSplitWall";
                    wall.transform.parent = this.subWallRoot;
                    subWallList.Add(wall);
                }
                else//处理中间
                {
                    DoorOrWindow _dw = sdos[i - 1];
                    Vector3[] _dposes = GetDoorOrWinStartAndEndPos(_dw);

                    // The previous opening's end corner is found by position among the
                    // sub-corners, within 0.01 units of where the last iteration placed its wc2.
                    WallCorner _endCorner = GetWallCornerByPos(_dposes[1]);

                    Wall wall = ObjectManager.Instance.CreateObject<SubPrefabWall>(ObjectManager.Instance.GenObjectID(), this);

                    wall.StartCorner = _endCorner;
                    wall.EndCorner = wc1;
                    wall.SetWallDecorateParam(param);

                    wall.transform.parent = this.subWallRoot;
                    wall.name = "3DSplitWall";
                    subWallList.Add(wall);
                }
                if (i == sdos.Count - 1)//处理结尾
                {
                    Wall wall = ObjectManager.Instance.CreateObject<SubPrefabWall>(ObjectManager.Instance.GenObjectID(), this);

                    wall.StartCorner = wc2;
                    wall.EndCorner = this.EndCorner;
                    wall.SetWallDecorateParam(param);
                    wall.transform.parent = this.subWallRoot;

                    float len = Vector3.Distance(this.StartCorner.Position, dposes[1]);
                    wall.name = "3DSplitWall";                    
                    subWallList.Add(wall);
                }

                BuildHeadAndFootWall(dw, wc1, wc2);                
            }


            for (int i = 0; i < subWallList.Count; i++)
            {
                subWallList[i].Show(mIsShowStatus);
            }
            // Switching to 2D first and back to the camera's mode afterwards applies the
            // visibility of the new sub-walls.
            this.Switch3D(!Global.mainCamera.orthographic);
        }

        /// <summary>
        /// Adds wall pieces below and above an opening, but only if the library has a
        /// "_splitsection" variant of the bundle. The lower piece is wall height × SuspendPercent;
        /// the upper one fills from the opening top to the wall height. Example: 2.8 high, 0.3,
        /// window 1.2 gives 0.84 below, top at 2.04, 0.76 above. Pieces go under subWallRoot, not
        /// into subWallList.
        /// </summary>
        public void BuildHeadAndFootWall(DoorOrWindow doorOrWindow, WallCorner startCorner, WallCorner endCorner)
        {
            float len = Vector3.Distance(this.StartCorner.Position, startCorner.Position);            

            float suspendPercent = doorOrWindow.SuspendPercent;
            
            //处理下墙上墙，仅在存在分段模型时创建
            PrefabWallDecorateParam pwdp = this.GetDecorateParam() as PrefabWallDecorateParam;
            bool useSplitSection = false;            
            if (BundleLibrary.Instance.FindBundleObj(pwdp.PrefabBundleID + "_splitsection") != null)
            {
                // GetDecorateParam builds a fresh object, so appending the suffix here leaves this
                // wall's own BundleID unchanged.
                pwdp.PrefabBundleID += "_splitsection";
                useSplitSection = true;
            }
            else//不存在 返回
            {
                return;
            }

            if (!doorOrWindow.SuspendPercent.Equals(0))
            {
                PrefabWall pw;
                if (useSplitSection)
                {
                    pw = ObjectManager.Instance.CreateObject<SubDoorWinPrefabWall>(ObjectManager.Instance.GenObjectID(), this);
                }
                else
                {
                    pw = ObjectManager.Instance.CreateObject<SubPrefabWall>(ObjectManager.Instance.GenObjectID(), this);
                }
                pw.name = "3DSplitDoorWinWall";
                pw.StartCorner = startCorner;
                pw.EndCorner = endCorner;                
                pw.SetWallDecorateParam(pwdp);
                pw.Height = this.Height * suspendPercent;
                pw.transform.parent = this.subWallRoot;
            }

            Vector3 size = doorOrWindow.Size;
            float upHeight = size.y + this.Height * suspendPercent;

            if (upHeight < this.Height)
            {
                PrefabWall pw;
                if (useSplitSection)
                {
                    pw = ObjectManager.Instance.CreateObject<SubDoorWinPrefabWall>(ObjectManager.Instance.GenObjectID(), this);
                }
                else
                {
                    pw = ObjectManager.Instance.CreateObject<SubPrefabWall>(ObjectManager.Instance.GenObjectID(), this);
                }
                
                pw.name = "3DSplitDoorWinWall";
                pw.StartCorner = startCorner;
                pw.EndCorner = endCorner;                                
                pw.SetWallDecorateParam(pwdp);
                pw.Suspend = upHeight;
                pw.Height = this.Height - upHeight;
                pw.transform.parent = this.subWallRoot;
            }
        }

        public override void OnSelect()
        {
            // The current select-cube material is saved in dumpMaterial so OnDeselect can restore
            // it.
            dumpMaterial = mSelectCubeRender.material;
            mSelectCubeRender.enabled = true;
            mSelectCubeRender.material = DefaultResources.SeletedMatieral;
            selected = true;
        }

        public override void OnDeselect()
        {
            mSelectCubeRender.enabled = false;
            mSelectCubeRender.material = dumpMaterial;
            selected = false;
        }

        /// <summary>
        /// Each call builds a new param object, so callers may edit it without affecting this wall.
        /// </summary>
        public override WallDecorateParam GetDecorateParam()
        {
            PrefabWallDecorateParam param = new PrefabWallDecorateParam();
            param.Thick = Thick;
            param.Height = Height;
            param.PrefabBundleID = this.BundleID;
            param.Type = typeof(PrefabWall).Name;
            param.ShowStatus = this.IsShowStatus;
            return param;
        }

        public override void SetWallDecorateParam(WallDecorateParam param)
        {
            // The as cast yields null for any param type other than PrefabWallDecorateParam.
            PrefabWallDecorateParam pp = param as PrefabWallDecorateParam;
            this.SetWallDecorateParam(pp);
        }

        public void SetWallDecorateParam(PrefabWallDecorateParam param)
        {
            base.SetWallDecorateParam(param);            

            if (param.PrefabBundleID != null)
            {
                this.BundleID = param.PrefabBundleID;
            }

            // Height is applied after BundleID; the default param height of -1 leaves the value
            // for _Build to derive.
            Height = param.Height;
            
        }
      

        /// <summary>
        /// Creates a PrefabWall under parentObj with this wall's decorate params and local
        /// transform, then clones each door or window onto the new wall.
        /// </summary>
        public override BaseObject Clone(string cloneId, BaseObject parentObj)
        {
            PrefabWall wall = ObjectManager.Instance.CreateObject<PrefabWall>(cloneId, parentObj);
            wall.transform.position = parentObj.transform.position;
            wall.SetWallDecorateParam(this.GetDecorateParam());
            wall.transform.localPosition = this.transform.localPosition;
            wall.transform.localRotation = this.transform.localRotation;

            //处理开关
            
            for (int i = 0; i < this.doorOrWindowRoot.childCount; i++)
            {
                DoorOrWindow otherDW = this.doorOrWindowRoot.GetChild(i).GetComponent<DoorOrWindow>();
                DoorOrWindow thisDW = otherDW.Clone(this.manager.GenObjectID(), wall) as DoorOrWindow;
            }
             

            return wall;
        }

        public override BaseObject Clone(string cloneId)
        {
            return this.Clone(cloneId, this.ParentObject);
        }

        /// <summary>
        /// The bundle ID is written under prefabBundleID after the base fields; LoadJson reads the
        /// same key.
        /// </summary>
        public override void SaveJson(LitJson.JsonWriter jsonWriter)
        {
            base.SaveJson(jsonWriter);
            jsonWriter.WritePropertyName("prefabBundleID");
            jsonWriter.Write(this.mBundleID);
        }

        /// <summary>
        /// Assigns mBundleID directly, bypassing the BundleID setter, so existing tiles and the
        /// cached height are left as they are.
        /// </summary>
        public override void LoadJson(LitJson.JsonData jsonData)
        {
            base.LoadJson(jsonData);
            foreach (KeyValuePair<string, JsonData> it in jsonData.Inst_Object)
            {
                string keyStr = it.Key.ToString();
                string valueStr = it.Value.ToString();
                if (keyStr.Equals("prefabBundleID"))
                    this.mBundleID = valueStr;
            }
        }

        /// <summary>
        /// The compact form stores, under bIdx, an index into the scene loader's table of used
        /// bundles instead of the ID string.
        /// </summary>
        public override void SaveJson_Simplify(LitJson.JsonWriter jsonWriter)
        {
            base.SaveJson_Simplify(jsonWriter);
            jsonWriter.WritePropertyName("bIdx");
            jsonWriter.Write(SceneLoader.Instance.GetUsedIndexByBundleId(this.mBundleID));
        }

        public override void LoadJson_Simplify(LitJson.JsonData jsonData)
        {
            base.LoadJson_Simplify(jsonData);
            if (jsonData.ContainsKey("bIdx"))
            {
                mBundleID = SceneLoader.Instance.GetBundleIdByUsedIndex(int.Parse(jsonData["bIdx"].ToString()));
            }
        }

        /// <summary>
        /// Adds no state to WallMemento; only the reported memento type differs.
        /// </summary>
        public class PrefabWallMemento : Wall.WallMemento
        {
            //通过定义嵌套类，减少上层定义；
            public PrefabWallMemento()
            {
            }

            public PrefabWallMemento(PrefabWall m)
                : base(m)
            {
            }

            public void Restore(PrefabWall m)
            {
                base.Restore(m);
            }

            public override string MementoType()
            {
                return "PrefabWall";
            }
        }
    }

}
