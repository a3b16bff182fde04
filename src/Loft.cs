/*
 * Keeps an ordered list of LoftPoint child objects whose positions define a path, mirrored as
 * offsets from the object's own position in PathPoints, together with a cross-section from
 * LoftSection kept in SectionPoints for the base class. Adding or moving a point goes through
 * LoftPoint.SetPosition, which calls back into RefreshPoints to rebuild PathPoints and turn the
 * anchors along the path. Loading from JSON or restoring a LoftMemento only stages a position and
 * a relative path in mLoadedPos and mLoadedPathPoints and clears mIsLoaded; the next Build creates
 * the points from them. Colour, selection tint and texture are applied to the mesh and the points
 * alike.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor
{
     public class Loft : BaseLoft
    {
        public override string Cls
        {
            get { return "Route"; }
        }
        public override int ClsID
        {
            get { return ObjectFactory.CLSID_ROUTE; }
        }
        public override string TagString
        {
            get { return "Loft"; }
        }

        #region LOFT

        /// <summary>
        /// Section shape passed to LoftSection.GetSection; Awake sets it again, and the SectionType
        /// setter regenerates the section when it changes.
        /// </summary>
        protected LoftSection.SectionType mSectionType = LoftSection.SectionType.PlatPlane;
        /// <summary>
        /// 定义截面的大小（正多边形圆的半径）
        /// </summary>
        protected float mSectionRadius = 0.5f;
        /// <summary>
        /// 路径锚点的预制体
        /// </summary>
        protected GameObject mAnchorPrefab = DefaultResources.ArrowPrefab;

        /// <summary>
        /// Cached by Build from the object's MeshRenderer once base.Build has run.
        /// </summary>
        protected MeshRenderer mMeshRender = null;

        /// <summary>
        /// Bundle resolved by GetBundleObj for the current texture ID; TextureBundleCallback reads
        /// its texture when a download completes.
        /// </summary>
        protected BundleObj mTextureBundleObj = null;
        /// <summary>
        /// Null means no texture; SaveJson and SaveJson_Simplify write a texture key only when this
        /// is non-null.
        /// </summary>
        protected string mTextureBundleID = null;

        /// <summary>
        /// Set to true once TextureBundleCallback has been added to a library bundle's
        /// CallbackEvent in GetBundleObj.
        /// </summary>
        protected bool mRegBundleCallback = false;

        protected bool mEnableAnim = true;

        /// <summary>
        /// World position staged by LoadJson, LoadJson_Simplify or LoftMemento.Restore, and applied
        /// to the transform by the next Build while mIsLoaded is false.
        /// </summary>
        protected Vector3 mLoadedPos;

        protected bool mIsEdit = false;


        /// <summary>
        /// Tint used for the mesh and every point while selected; mColor is left untouched so
        /// OnDeselect can restore it.
        /// </summary>
        protected Color mSelectedColor = new Color(0.25f,0.8f,0.2f,0.8f);
        /// <summary>
        /// Staged path offsets relative to mLoadedPos. Build turns each one into a world point by
        /// adding the transform position, creates a LoftPoint there, then clears the list.
        /// </summary>
        protected List<Vector3> mLoadedPathPoints = new List<Vector3>();

        /// <summary>
        /// True when the LoftPoint objects reflect the data. Loading and memento restore set it
        /// false so the next Build recreates the points; Build sets it back to true.
        /// </summary>
        protected bool mIsLoaded = true;

        /// <summary>
        /// The order of this list is the order of the path; RefreshPoints rebuilds PathPoints from
        /// it, index for index.
        /// </summary>
        protected List<LoftPoint> mPipePoints = new List<LoftPoint>();

        public float SectionRadius
        {
            get { return mSectionRadius; }
            // Clamps and stores the value, then hands it to SetSectionRadius, which rebuilds
            // SectionPoints and rescales the points. For example, a value of 0.0005 becomes 0.001,
            // giving each point a scale of 0.001 / 0.2 = 0.005.
            set
            {
                ///锚点半径不能低于1mm
                if (value < 0.001f)
                {
                    mSectionRadius = 0.001f;
                }
                else
                {
                    mSectionRadius = value;
                } 
                SetSectionRadius(mSectionRadius);
            }
        }

        public LoftSection.SectionType SectionType
        {
            get { return mSectionType; }
            // The section depends on both type and radius, so changing the type regenerates
            // SectionPoints at the current radius.
            set
            {
                mSectionType = value;
                SetSectionRadius(SectionRadius);
            }
        }


        /// <summary>
        /// Replaced wholesale by SetSectionRadius; LoadJson and LoadJson_Simplify clear it so that
        /// Build can tell when it must be regenerated.
        /// </summary>
        public override List<Vector2> SectionPoints
        {
            get { return mSectionPoints; }
            set { mSectionPoints = value; }
        }

        public GameObject AnchorPrefab
        {
            get { return mAnchorPrefab; }
            set { mAnchorPrefab = value; }
        }
        public bool EnableAnim
        {
            get { return mEnableAnim; }
            set { mEnableAnim = value; }
        }

        /// <summary>
        /// 贴图ID
        /// </summary>
        public string TextureBundleID
        {
            get
            {
                return mTextureBundleID;
            }
            // An empty string is treated like null: the texture is removed and the ID cleared.
            // Setting the ID already held does nothing, so no bundle is looked up again. A new ID
            // is resolved through GetBundleObj and must name a texture bundle, otherwise an
            // exception is thrown. Until the bundle is ready, DefaultResources.WallLoadingTexture
            // is shown, and TextureBundleCallback swaps in the real texture on completion.
            set
            {
                string id = null;

                if (!string.IsNullOrEmpty(value))
                {
                    id = value;
                }



                if (string.IsNullOrEmpty(id))
                {
                    SetTexture(null);

                    mTextureBundleID = null;
                }
                else
                {
                    if (mTextureBundleID != id)
                    {
                        mTextureBundleID = id;
                        mTextureBundleObj = GetBundleObj(mTextureBundleID);
                        if (mTextureBundleObj.contentType != ZZBundle.ZZBundleType.Texture)
                            throw new Exception("bundle type not right!");
                        if (!mTextureBundleObj.ready)
                        {
                            SetTexture(DefaultResources.WallLoadingTexture);
                        }
                        else
                        {
                            SetTexture(mTextureBundleObj.texture);
                        }
                    }
                }
            }
        }

        public List<LoftPoint> PipePoints
        {
            get { return mPipePoints; }
            set { mPipePoints = value; }
        }

        public bool IsEdit
        {
            get
            {
                return mIsEdit;
            }
        }
        #endregion

        /// <summary>
        /// Unity calls this when the component is created, so these defaults hold before any load
        /// or property change; the body material scale starts at half in both directions.
        /// </summary>
        void Awake()
        {
            mBodyMatScale = new Vector2(0.5f, 0.5f);
            mSectionType = LoftSection.SectionType.PlatPlane;
            mSectionRadius = 0.5f;
        }
        /// <summary>
        /// Reads the last two points, so it needs at least two entries in mPipePoints; with fewer,
        /// the list index is out of range.
        /// </summary>
        public override void Draw()
        {
            base.Draw();
            int count = mPipePoints.Count;
            Vector3 endPoint = mPipePoints[count - 1].GetPosition();
            Vector3 startPoint = mPipePoints[count - 2].GetPosition();
            Vector3 endStartPathDir = (endPoint - startPoint);
            endStartPathDir.Normalize();
        }

        #region implementation of IMementoSupport
        /// <summary>
        /// Snapshots settings, parent, position and relative path into a LoftMemento.
        /// </summary>
        public override IMemento CreateMemento()
        {
            return new LoftMemento(this);
        }

        public override void RestoreMemento(IMemento mem)
        {
            LoftMemento mom = mem as LoftMemento;
            // A memento of another type is written into a JSON object by its own SerializeToJson
            // and read back as a LoftMemento. It must therefore carry the keys that
            // LoftMemento.DeseriallizeFromJson reads unconditionally: id, pID, pos, path and
            // pointMem.
            if (mom == null) { JsonWriter w = new JsonWriter(); w.WriteObjectStart(); mem.SerializeToJson(w); w.WriteObjectEnd(); mom = new LoftMemento(); mom.DeseriallizeFromJson(JsonMapper.ToObject(w.ToString())); }
            // Restore only stores data and stages the path; the points appear on the next Build.
            mom.Restore(this);
        }
        #endregion

        #region implemention of IColor
        /// <summary>
        /// Materials exist only after the mesh is built, so before that only mColor and the points
        /// are updated. The stored colour is what Build's point loop and OnDeselect use later.
        /// </summary>
        public override void SetColor(Color color)
        {
            if (mBuildedFlag)
            {
                MeshRenderer meshRender = gameObject.GetComponent<MeshRenderer>();
                Material[] mats = meshRender.materials;
                for (int i = 0; i < mats.Length; ++i)
                {
                    mats[i].color = color;
                    meshRender.materials = mats;
                }

               
            }
            mColor = color;
            SetLoftPointColor(color);
        }
        /// <summary>
        /// Applies the colour to each LoftPoint without changing mColor.
        /// </summary>
        public void SetLoftPointColor(Color color)
        {
           
            for (int i = 0; i < mPipePoints.Count; i++)
            {
                mPipePoints[i].SetColor(color);
            }
        }
        #endregion

        #region implementation of ISelectable
        /// <summary>
        /// The selection tint goes to the mesh (if built) and to each point, while mColor keeps the
        /// normal colour for OnDeselect.
        /// </summary>
        public override void OnSelect()
        {
            if (mBuildedFlag)
            {
                MeshRenderer meshRender = gameObject.GetComponent<MeshRenderer>();
                Material[] mats = meshRender.materials;
                for (int i = 0; i < mats.Length; ++i)
                {
                    mats[i].color = mSelectedColor;
                    meshRender.materials = mats;
                }
            }

            for (int i = 0; i < mPipePoints.Count;i++)
            {
                mPipePoints[i].SetColor(mSelectedColor);
            }
            base.OnSelect();
        }

        public override void OnDeselect()
        {
            // SetColor(mColor) puts the stored colour back on the mesh and the points.
            SetColor(mColor);
            base.OnDeselect();
        }
        #endregion

        #region implementation of ICollisionable
        /// <summary>
        /// The whole hierarchy, child objects included, is moved to Unity's built-in Ignore Raycast
        /// layer when picking is off and back to Default when it is on. Physics raycasts with
        /// default masks therefore stop or start hitting it.
        /// </summary>
        public override void SetPickEnabled(bool bEnable)
        {
            base.SetPickEnabled(bEnable);

            if (isPickEnabled)
            {
                ObjectUtil.SetLayerRecursively(gameObject, "Default");
            }
            else
            {
                ObjectUtil.SetLayerRecursively(gameObject, "Ignore Raycast");
            }
        }
        #endregion
        /// <summary>
        /// <textureBundle 回调>
        /// </summary>
        #region textureBundle 回调
        protected void TextureBundleCallback(BundleState state, float prog, string msg)
        {
            if (state == BundleState.Progress)
            {
                Color color = mTextureBundleObj.color;
                color.a = 0.15f + prog * 0.75f;
            }

            // Replaces the loading placeholder set by the TextureBundleID setter once the download
            // has finished.
            if (state == BundleState.Complete)
            {
                SetTexture(mTextureBundleObj.texture);
            }

            if (state == BundleState.Error)
            {
                Color color = Color.red;
                color.a = 0.15f + prog * 0.75f;
            }
        }

        /// <summary>
        /// IDs containing a slash or a backslash are treated as custom texture paths and go through
        /// DownloadCustomTexture. Any other ID is looked up, or created, as a library texture
        /// bundle. In both cases a bundle that still needs loading gets TextureBundleCallback
        /// registered, so the texture arrives later.
        /// </summary>
        protected BundleObj GetBundleObj(string bundleID)
        {
            if (bundleID.IndexOf("\\") != -1 || bundleID.IndexOf("/") != -1)
            {
                BundleObj bundle;
                int nRet = BundleLibrary.Instance.DownloadCustomTexture(bundleID, out bundle);

                if (nRet == 0) //exist
                {
                    return bundle;
                }
                else if (nRet == 1) //Internal error
                {
                    return null;
                }
                else if (nRet == 2) //new download
                {
                    // A fresh download reports through TextureChangeEvent rather than
                    // CallbackEvent. Any return code other than 0, 1 or 2 falls through and
                    // returns the bundle without a listener.
                    bundle.TextureChangeEvent += TextureBundleCallback;
                }
                return bundle;
            }
            else
            {
                BundleObj bundleObj = BundleLibrary.Instance.FindOrCreateBundleObj(bundleID, ZZBundle.ZZBundleType.Texture);
                //binding listener
                if (!bundleObj.ready)
                {
                    // The request is queued only when none is pending, so a bundle already
                    // requested is not queued again; the callback is still registered.
                    if (!bundleObj.request)
                    {
                        BundleLibrary.Instance.AddBundleRequest(bundleID);
                    }
                    bundleObj.CallbackEvent += TextureBundleCallback;
                    mRegBundleCallback = true;
                }
                return bundleObj;
            }
        }

        #endregion  textureBundle 回调
        #region 路径管理
        /// <summary>
        /// Creates the point with this Loft as parent and inserts it at index, which must lie
        /// between 0 and the current count. The anchor prefab is assigned before Build, which
        /// instantiates it. The insertion comes before SetPosition because SetPosition calls
        /// RefreshPoints, which walks mPipePoints. The scale follows the section radius: radius 0.5
        /// gives 0.5 / 0.2 = 2.5 on each axis, the same factor SetSectionRadius uses.
        /// </summary>
        public virtual LoftPoint AddPoint(Vector3 point, int index, string id)
        {
            LoftPoint o = ObjectManager.Instance.CreateObject<LoftPoint>(id, this);
            o.AnchorPrefab = mAnchorPrefab;
            mPipePoints.Insert(index, o);

            o.Build();
            o.SetPosition(point);
            o.SetColor(GetColor());
            o.transform.localScale = new Vector3(1, 1, 1) * (float)(mSectionRadius / 0.2);
            UpdatePointDir();
            return o;
        }
        public LoftPoint AddPoint(Vector3 point, int index)
        {
            // Uses a fresh ID generated by ObjectManager.
            return AddPoint(point, index, ObjectManager.Instance.GenObjectID());
        }

        public LoftPoint AddPoint(Vector3 point)
        {
            // Appends at the end of the path.
            return AddPoint(point, mPipePoints.Count);
        }


        /// <summary>
        /// Places the new point 0.1 along +z from the last one; after (1, 0, 2) it adds (1, 0,
        /// 2.1). The list must not be empty.
        /// </summary>
        public LoftPoint AddPoint()
        {
            LoftPoint routePoint = mPipePoints[mPipePoints.Count - 1];
            Vector3 pos = routePoint.GetPosition() + new Vector3(0, 0, 0.1f);

            return AddPoint(pos);

        }
        public void ShowLoftPoints(bool flag)
        {
            for(int i=0;i<PipePoints.Count;i++)
            {
                PipePoints[i].Show(flag);
            }
        }
        /// <summary>
        /// Turns the anchors along the path. Each pair of neighbours gets the rotation looking from
        /// the earlier to the later point, and a later pair overwrites the earlier point's
        /// rotation. So every point but the last faces its outgoing segment, and the last faces its
        /// incoming one. For points A, B, C: pass 1 sets A and B to face AB, and pass 2 sets B and
        /// C to face BC. A segment of zero length, or one whose rotation equals identity, is
        /// skipped and leaves both anchors as they were.
        /// </summary>
        public virtual void UpdatePointDir()
        {

            if (mPipePoints.Count > 1)
            {
                for (int i = 1; i < mPipePoints.Count; ++i)
                {
                    Vector3 endPoint = mPipePoints[i].GetPosition();
                    Vector3 startPoint = mPipePoints[i - 1].GetPosition();
                    Vector3 endStartPathDir = (endPoint - startPoint);
                   
                    endStartPathDir.Normalize();
                    if (endStartPathDir.Equals(Vector3.zero)) continue;
                    Quaternion endRot = Quaternion.LookRotation(endStartPathDir);
                    if (endRot.Equals( Quaternion.identity)) continue;
                    mPipePoints[i - 1].Anchor.transform.rotation = endRot;
                    mPipePoints[i].Anchor.transform.rotation = endRot;
                }
            }
        }

        /// <summary>
        /// An index outside 0..Count-1 is ignored.
        /// </summary>
        public void delPoint(int index)
        {
            if (mPipePoints.Count > index && index > -1)
            {

                this.delPoint(mPipePoints[index]);
            }
        }
        /// <summary>
        /// Regenerates the section for the current type and rescales each point by radius / 0.2, so
        /// 0.3 gives 1.5. Unlike the SectionRadius setter it does not clamp, and LoadJson calls it
        /// directly.
        /// </summary>
        public void SetSectionRadius(float radius)
        {
            SectionPoints = LoftSection.GetSection(radius, mSectionType);
            for (int i = 0; i < PipePoints.Count; ++i)
            {
               PipePoints[i].transform.localScale = new Vector3(1, 1, 1) * (float)(radius / 0.2);
            }
            mSectionRadius = radius;
        }
        /// <summary>
        /// Destroys the anchor and the object through SeleDestroy, removes the point from the list,
        /// and rebuilds PathPoints and the anchor rotations from what remains.
        /// </summary>
        public virtual  void delPoint(LoftPoint pp)
        {

            pp.SeleDestroy();
            mPipePoints.Remove(pp);
            RefreshPoints();
        }

        /// <summary>
        /// The index must be valid; SetPosition refreshes the path through the point's parent.
        /// </summary>
        public void MovePoint(int index, Vector3 pos)
        {
            mPipePoints[index].SetPosition(pos);
        }


        /// <summary>
        /// Leaves everything as it is when pos is within 0.01 of any PathPoints entry. Otherwise it
        /// moves the point at the last PathPoints index, which is the last LoftPoint while both
        /// lists are in step.
        /// </summary>
        public void MoveLastPointPos(Vector3 pos)
        {
            for (int i = 0; i < PathPoints.Count; ++i)
            {
                Vector3 point = PathPoints[i];
                if (Vector3.Distance(pos,point)<0.01)
                {
                    return;
                }
            }
            mPipePoints[PathPoints.Count - 1].SetPosition(pos);
        }

        /// <summary>
        /// Returns the index of the first segment lying around pos, or -1. Path offsets become
        /// world points by adding the transform position, and pos is projected onto the segment's
        /// line. A segment counts when the distance to that line is under 0.3 and the projection
        /// lies inside the box spanned by the endpoints. For a segment from (0,0,0) to (1,0,0), pos
        /// (0.5,0.25,0) projects to (0.5,0,0) at distance 0.25, so 0 is returned. Pos (1.2,0.1,0)
        /// projects outside the box and is passed over.
        /// </summary>
        public int GetPosOnWhichSegment(Vector3 pos)
        {
            for (int i = 1; i < PathPoints.Count; i++)
            {
                Vector3 LP = PathPoints[i - 1] + transform.position;
                Vector3 CP = PathPoints[i] + transform.position;
                Vector3 AB = CP - LP;
                Vector3 AP = pos - LP;
                AB.Normalize();
                Vector3 PROJ = Vector3.Project(AP, AB) + LP;
                if (Vector3.Distance(PROJ, pos) - 0.2 < 0.1)
                {
                    if (checkInRange(PROJ, LP, CP))
                        return i - 1;
                }
            }

            return -1;
        }
        #endregion
        /// <summary>
        /// Brings the object up to date before base.Build. After a load or memento restore, it
        /// places the transform at the staged position, creates the staged points, builds and
        /// colours every point, and refreshes the path. It then makes sure a section exists,
        /// reapplies any texture held in mTex and caches the renderers.
        /// </summary>
        override public void Build()
        {

            if (!mIsLoaded)
            {
                // The position must be set first, because the staged offsets are relative to it.
                transform.position = mLoadedPos;

                for (int i = 0; i < mLoadedPathPoints.Count; ++i)
                {
                    AddPoint(mLoadedPathPoints[i] + this.transform.position);
                }

                // Cleared so that a later Build with mIsLoaded reset does not add these offsets
                // again.
                mLoadedPathPoints.Clear();

                mIsLoaded = true;

                for (int i = 0; i < PipePoints.Count; ++i)
                {
                    PipePoints[i].Build();
                    PipePoints[i].SetColor(mColor);
                }

                RefreshPoints();
            }

            // LoadJson_Simplify never sets a section, and LoadJson does so only when a
            // sectionRadius key is present, so an empty section is rebuilt here from the current
            // radius and type.
            if (SectionPoints.Count == 0)
            {
                SetSectionRadius(mSectionRadius);
            }

            if (mTex != null)
                SetTexture(mTex);

            base.Build();
            mMeshRender = this.GetComponent<MeshRenderer>();

            // Falls back to the object's MeshRenderer when nothing has filled the renderer cache.
            if (cachedRenderers == null)
            {
                cachedRenderers = new Renderer[] { GetComponent<MeshRenderer>() };
            }
        }

        /// <summary>
        /// Copies local position and colour, recreates each point at its offset plus the new
        /// object's world position, then applies section type, body scale and radius. The radius
        /// goes through the property, so it is clamped and the new points are rescaled.
        /// </summary>
        override public BaseObject Clone(string cloneId, BaseObject parentObj)
        {
            Loft newObj = ObjectManager.Instance.CreateObject<Loft>(cloneId, parentObj);

            newObj.name = "(clone)" + TagString;
            newObj.transform.localPosition = this.transform.localPosition;

            newObj.mColor = mColor;
            for (int i = 0; i < PathPoints.Count; i++)
            {
                newObj.AddPoint(PathPoints[i] + newObj.transform.position);
            }
            newObj.SectionType = SectionType;
            newObj.mBodyMatScale = mBodyMatScale;
            newObj.SectionRadius = SectionRadius;
            return newObj;
        }

        /// <summary>
        /// Visibility of the points follows the loft's.
        /// </summary>
        override public void Show(bool flag)
        {
            base.Show(flag);

            for (int i = 0; i < PipePoints.Count; i++)
            {
                PipePoints[i].Show(flag);
            }
        }

        /// <summary>
        /// Bundles colour, texture ID and radius; SetDecorateParam applies them back.
        /// </summary>
        virtual public LoftDecorateParam GetDecorateParam()
        {
            LoftDecorateParam param = new LoftDecorateParam();
            param.Color = GetColor();
            param.TexBundleID = this.TextureBundleID;
            param.SectionRadius = this.SectionRadius;
            return param;
        }

        /// <summary>
        /// The radius goes through the SectionRadius setter, so values under 0.001 become 0.001; an
        /// empty texture ID removes the texture.
        /// </summary>
        virtual public void SetDecorateParam(LoftDecorateParam param)
        {
            SetColor(param.Color);
            TextureBundleID = param.TexBundleID;
            SectionRadius = param.SectionRadius;
        }

        /// <summary>
        /// Only empties the three lists; unlike delPoint and Clear, it neither destroys nor
        /// detaches the LoftPoint objects.
        /// </summary>
        public void ClearData()
        {
            mPathPoints.Clear();
            mSectionPoints.Clear();
            mPipePoints.Clear();
        }

        /// <summary>
        /// True when pos lies in the axis-aligned box spanned by the two endpoints, edges included.
        /// For endpoints (0,0,0) and (1,2,0), (0.5,1,0) is inside and (0.5,1,0.1) is not, because
        /// the z range is just 0.
        /// </summary>
        protected bool checkInRange(Vector3 pos, Vector3 startPos, Vector3 endPos)
        {
            float minX = Mathf.Min(startPos.x, endPos.x);
            float maxX = Mathf.Max(startPos.x, endPos.x);
            float minY = Mathf.Min(startPos.y, endPos.y);
            float maxY = Mathf.Max(startPos.y, endPos.y);
            float minZ = Mathf.Min(startPos.z, endPos.z);
            float maxZ = Mathf.Max(startPos.z, endPos.z);
            float tor = 0;
            if (pos.x - minX >= tor && maxX - pos.x >= tor
                && pos.y - minY >= tor && maxY - pos.y >= tor
                && pos.z - minZ >= tor && maxZ - pos.z >= tor)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds PathPoints as offsets from the transform position, then reorients the anchors;
        /// a point at (3,1,0) with the loft at (1,1,0) gives (2,0,0). Every LoftPoint.SetPosition
        /// calls this, so it runs once for each point added.
        /// </summary>
        public void RefreshPoints()
        {
            PathPoints.Clear();
            for (int i = 0; i < mPipePoints.Count; ++i)
            {
                PathPoints.Add(mPipePoints[i].GetPosition() - transform.position);
            }

            UpdatePointDir();
        }

        /// <summary>
        /// Appends each world position as a new point without removing existing ones.
        /// </summary>
        public void SetPipePoints(List<Vector3> path)
        {
            for (int i = 0; i < path.Count; ++i)
            {
                AddPoint(path[i]);
            }
        }

        /// <summary>
        /// Null when the path is empty.
        /// </summary>
        public LoftPoint GetLastPoint()
        {
            if(mPipePoints.Count>0)
            {
                return mPipePoints[mPipePoints.Count - 1];
            }
            return null;
        }

        /// <summary>
        /// Destroys each point through ObjectManager, walking from the end of the list, then
        /// detaches the loft from its parent transform.
        /// </summary>
        public override void Clear()
        {
            for (int i = PipePoints.Count - 1; i > -1; i--)
            {
                ObjectManager.Instance.DestroyObject(PipePoints[i].ID);
            }

            this.transform.parent = null;
        }

        /// <summary>
        /// Writes the world position, the section type and radius, the path as space-separated
        /// offsets, the texture ID when set, the colour as r g b a, and the body material scale. A
        /// path offset of (1, 0, 2.5) becomes "1 0 2.5". LoadJson reads these same keys.
        /// </summary>
        public override void SaveJson(JsonWriter jsonWriter)
        {
            base.SaveJson(jsonWriter);
            jsonWriter.WritePropertyName("pos");
            jsonWriter.Write(StringConverter.ToString(transform.position));
            jsonWriter.WritePropertyName("sectionType");
            jsonWriter.Write(mSectionType.ToString());
            jsonWriter.WritePropertyName("sectionRadius");
            jsonWriter.Write(mSectionRadius.ToString());
            jsonWriter.WritePropertyName("pathPoints");
            jsonWriter.WriteArrayStart();
            for (int i = 0; i < PathPoints.Count; ++i)
            {
                Vector3 point = PathPoints[i];
                jsonWriter.Write(point.x + " " + point.y + " " + point.z);
            }
            jsonWriter.WriteArrayEnd();
            if (mTextureBundleID != null)
            {
                jsonWriter.WritePropertyName("texBundleID");
                jsonWriter.Write(mTextureBundleID);
            }
            jsonWriter.WritePropertyName("color");
            Color color = GetColor();
            jsonWriter.Write(color.r.ToString() + " " + color.g + " " + color.b + " " + color.a);
            jsonWriter.WritePropertyName("bodyScale");
            jsonWriter.Write(mBodyMatScale.x + " " + mBodyMatScale.y);
        }

        /// <summary>
        /// Reads keys in any order and only stages the path, so the points are created by the next
        /// Build. Section type and radius each regenerate SectionPoints when met. Colour goes
        /// through SetColor, and a texture ID goes through the TextureBundleID setter, which may
        /// start a download.
        /// </summary>
        public override void LoadJson(JsonData jsonData)
        {
            mIsLoaded = false;
            // Cleared so that Build notices a missing section and regenerates it.
            SectionPoints.Clear();
            PathPoints.Clear();
            base.LoadJson(jsonData);
            foreach (KeyValuePair<string, JsonData> pair in jsonData.Inst_Object)
            {
                string key = pair.Key.ToString();
                if (key.Equals("texBundleID"))
                {
                    TextureBundleID = pair.Value.ToString();
                }
                else if (key.Equals("pos"))
                {
                    mLoadedPos = StringConverter.ParseVector3(pair.Value.ToString());
                }
                else if (key.Equals("color"))
                {
                    // Expects four space-separated components: r g b a.
                    string[] parts = pair.Value.ToString().Split(' ');
                    Color color = new Color(float.Parse(parts[0]), float.Parse(parts[1]), float.Parse(parts[2]), float.Parse(parts[3]));
                    SetColor(color);
                }
                else if (key.Equals("sectionType"))
                {
                    SectionType = (LoftSection.SectionType)Enum.Parse(typeof(LoftSection.SectionType), pair.Value.ToString());
                }
                else if (key.Equals("sectionRadius"))
                {
                    SetSectionRadius(float.Parse(pair.Value.ToString()));
                }
                else if (key.Equals("pathPoints"))
                {
                    // Any earlier staged path is dropped before the new offsets are read.
                    mLoadedPathPoints.Clear();
                    JsonData path = pair.Value;
                    for (int i = 0; i < path.Count; ++i)
                    {
                        string[] parts = path[i].ToString().Split(' ');
                        Vector3 point = new Vector3(float.Parse(parts[0]), float.Parse(parts[1]), float.Parse(parts[2]));
                        mLoadedPathPoints.Add(point);
                    }
                }
                else if (key.Equals("bodyScale"))
                {
                    string[] parts = pair.Value.ToString().Split(' ');
                    Vector2 scale = new Vector2(float.Parse(parts[0]), float.Parse(parts[1]));
                    SetBodyMatScale(scale);
                }
            }
        }

        /// <summary>
        /// Shorter form using the keys pos, path, texBIdx and col. The texture is stored as an
        /// index from SceneLoader instead of its ID. Section type, radius and body scale are not
        /// written, so loading keeps the current values and Build regenerates the section.
        /// </summary>
        public override void SaveJson_Simplify(JsonWriter jsonWriter)
        {
            base.SaveJson_Simplify(jsonWriter);
            jsonWriter.WritePropertyName("pos");
            jsonWriter.Write(StringConverter.ToString(transform.position));
            jsonWriter.WritePropertyName("path");
            jsonWriter.WriteArrayStart();
            for (int i = 0; i < PathPoints.Count; ++i)
            {
                Vector3 point = PathPoints[i];
                jsonWriter.Write(point.x + " " + point.y + " " + point.z);
            }
            jsonWriter.WriteArrayEnd();
            if (mTextureBundleID != null)
            {
                jsonWriter.WritePropertyName("texBIdx");
                jsonWriter.Write(SceneLoader.Instance.GetUsedIndexByBundleId(mTextureBundleID));
            }
            jsonWriter.WritePropertyName("col");
            Color color = GetColor();
            jsonWriter.Write(color.r.ToString() + " " + color.g + " " + color.b + " " + color.a);
        }

        public override void LoadJson_Simplify(JsonData jsonData)
        {
            mIsLoaded = false;
            SectionPoints.Clear();
            PathPoints.Clear();
            base.LoadJson_Simplify(jsonData);
            foreach (KeyValuePair<string, JsonData> pair in jsonData.Inst_Object)
            {
                string key = pair.Key.ToString();
                if (key.Equals("texBIdx"))
                {
                    // The saved index is mapped back to a bundle ID through SceneLoader.
                    TextureBundleID = SceneLoader.Instance.GetBundleIdByUsedIndex(int.Parse(pair.Value.ToString()));
                }
                else if (key.Equals("pos"))
                {
                    mLoadedPos = StringConverter.ParseVector3(pair.Value.ToString());
                }
                else if (key.Equals("col"))
                {
                    string[] parts = pair.Value.ToString().Split(' ');
                    Color color = new Color(float.Parse(parts[0]), float.Parse(parts[1]), float.Parse(parts[2]), float.Parse(parts[3]));
                    SetColor(color);
                }
                else if (key.Equals("path"))
                {
                    mLoadedPathPoints.Clear();
                    JsonData path = pair.Value;
                    for (int i = 0; i < path.Count; ++i)
                    {
                        string[] parts = path[i].ToString().Split(' ');
                        Vector3 point = new Vector3(float.Parse(parts[0]), float.Parse(parts[1]), float.Parse(parts[2]));
                        mLoadedPathPoints.Add(point);
                    }
                }
            }
        }

        #region LoftMementoo
        /// <summary>
        /// Snapshot of a Loft: section and texture settings, colour, body scale, IDs, world
        /// position and relative path. It serializes under short keys (secTp, rds, col, texBID,
        /// path, pointMem). Restore writes the fields straight into the Loft and stages the path,
        /// leaving point creation to the next Build.
        /// </summary>
        public class LoftMemento : IMemento
        {
            private float mSectionRadius;
            private LoftSection.SectionType mSectionType;
            private Color mColor;
            private string mTexBundleID;
            private Vector2 mBodyMatScale;

            private string mID;
            private string mParentID;
            private Vector3 mPos;
            /// <summary>
            /// Overwritten with the source's ClsID, so a subclass's type is recorded; MementoType
            /// turns it into a name.
            /// </summary>
            private int mType = ObjectFactory.CLSID_ROUTE;

            /// <summary>
            /// Point mementos, filled from the pointMem array when deserializing.
            /// </summary>
            private List<IMemento> mRoutePointsIMemList = new List<IMemento>();
            private List<Vector3> mPathPoint = new List<Vector3>();
            public LoftMemento() { }
            public LoftMemento(Loft m)
            {
                mSectionRadius = m.mSectionRadius;
                mSectionType = m.mSectionType;
                mTexBundleID = m.mTextureBundleID;
                mBodyMatScale = m.mBodyMatScale;
                mColor = m.mColor;
                mID = m.ID;
                // The source must have a parent object, since its ID is read here.
                mParentID = m.ParentObject.ID;
                mPos = m.transform.position;
                mType = m.ClsID;
                // Vector3 is a struct, so the snapshot holds its own copies of the offsets and
                // does not follow later edits of PathPoints.
                for (int i = 0; i < m.PathPoints.Count; ++i)
                {
                    mPathPoint.Add(m.PathPoints[i]);
                }

            }

            public string GetID()
            {
                return mID;
            }

            public string GetParentID()
            {
                return mParentID;
            }


            /// <summary>
            /// Only the pipeline and leak-water-line class IDs get their own names; every other
            /// value, route included, maps to Route.
            /// </summary>
            public string MementoType()
            {
                return mType == ObjectFactory.CLSID_PIPELINE ? "PipeLine" : (mType == ObjectFactory.CLSID_LEAKWATERLINE ? "LeakWaterLine" : "Route");
            }



            /// <summary>
            /// Writes properties only; the caller opens and closes the surrounding JSON object, as
            /// RestoreMemento does. Each point memento is wrapped in its own object inside
            /// pointMem.
            /// </summary>
            public void SerializeToJson(JsonWriter jsonWriter)
            {
                jsonWriter.WritePropertyName("type");
                jsonWriter.Write(mType);
                jsonWriter.WritePropertyName("pID");
                jsonWriter.Write(mParentID);
                jsonWriter.WritePropertyName("id");
                jsonWriter.Write(mID);
                jsonWriter.WritePropertyName("pos");
                jsonWriter.Write(StringConverter.ToString(mPos));
                jsonWriter.WritePropertyName("secTp");
                jsonWriter.Write(mSectionType.ToString());
                jsonWriter.WritePropertyName("rds");
                jsonWriter.Write(mSectionRadius.ToString());
                jsonWriter.WritePropertyName("col");
                jsonWriter.Write(StringConverter.ToString(mColor));
                jsonWriter.WritePropertyName("bodyScale");
                jsonWriter.Write(mBodyMatScale.x + " " + mBodyMatScale.y);
                if (mTexBundleID != null)
                {
                    jsonWriter.WritePropertyName("texBID");
                    jsonWriter.Write(mTexBundleID);
                }

                jsonWriter.WritePropertyName("path");
                jsonWriter.WriteArrayStart();
                for (int i = 0; i < mPathPoint.Count; ++i)
                {
                    jsonWriter.Write(StringConverter.ToString(mPathPoint[i]));
                }
                jsonWriter.WriteArrayEnd();

                jsonWriter.WritePropertyName("pointMem");
                jsonWriter.WriteArrayStart();
                for (int i = 0; i < mRoutePointsIMemList.Count; ++i)
                {
                    jsonWriter.WriteObjectStart();
                    mRoutePointsIMemList[i].SerializeToJson(jsonWriter);
                    jsonWriter.WriteObjectEnd();

                }
                jsonWriter.WriteArrayEnd();

            }

            /// <summary>
            /// Lists are cleared first so that a reused memento does not accumulate entries. The
            /// keys id, pID, pos, path and pointMem are read without checking. The other keys are
            /// optional and leave the current field values when missing.
            /// </summary>
            public void DeseriallizeFromJson(JsonData jsonData)
            {
                mPathPoint.Clear();
                mRoutePointsIMemList.Clear();

                mID = jsonData["id"].ToString();
                mParentID = jsonData["pID"].ToString();
                mPos = StringConverter.ParseVector3(jsonData["pos"].ToString());
                if (jsonData.ContainsKey("type"))
                    mType = int.Parse(jsonData["type"].ToString());
                if (jsonData.ContainsKey("secTp"))
                    mSectionType = (LoftSection.SectionType)Enum.Parse(typeof(LoftSection.SectionType), jsonData["secTp"].ToString());
                if (jsonData.ContainsKey("rds"))
                    mSectionRadius = float.Parse(jsonData["rds"].ToString());
                if (jsonData.ContainsKey("col"))
                    mColor = StringConverter.ParseColor(jsonData["col"].ToString());
                if (jsonData.ContainsKey("bodyScale"))
                {
                    string[] parts = jsonData["bodyScale"].ToString().Split(' ');
                    mBodyMatScale = new Vector2(float.Parse(parts[0]), float.Parse(parts[1]));
                }
                if (jsonData.ContainsKey("texBID"))
                    mTexBundleID = jsonData["texBID"].ToString();

                JsonData path = jsonData["path"];
                for (int i = 0; i < path.Count; ++i)
                {
                    mPathPoint.Add(StringConverter.ParseVector3(path[i].ToString()));
                }


                JsonData memjsonData = jsonData["pointMem"];
                for (int i = 0; i < memjsonData.Count; i++)
                {
                    // Entries are read as LoftPoint mementos.
                    IMemento mem = new LoftPoint.LoftPointMemento();
                    mem.DeseriallizeFromJson(memjsonData[i]);
                    mRoutePointsIMemList.Add(mem);
                }
            }

            /// <summary>
            /// Fields are written directly, bypassing the property setters, so no section is
            /// regenerated, no radius is clamped and no texture bundle is looked up here. The
            /// parent is found by ID in ObjectManager. The saved path is appended to
            /// mLoadedPathPoints with mIsLoaded false, so the next Build places the loft at the
            /// saved position and recreates the points.
            /// </summary>
            public void Restore(Loft m)
            {
                m.mSectionType = this.mSectionType;
                m.mTextureBundleID = this.mTexBundleID;
                m.mBodyMatScale = this.mBodyMatScale;
                m.mSectionRadius = this.mSectionRadius;
                m.mColor = mColor;
                m.mColor = mColor;
                m.mIsLoaded = false;
                BaseObject obj = ObjectManager.Instance.FindObject<BaseObject>(mParentID);
                m.ParentObject = obj;
                m.mLoadedPos = mPos;
                for (int i = 0; i < mPathPoint.Count; ++i)
                {
                    m.mLoadedPathPoints.Add(mPathPoint[i]);
                }

            }

        }
        #endregion
    }
}
