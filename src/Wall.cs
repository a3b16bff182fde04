/*
 * Models one straight wall segment of a floor plan as the stretch between two WallCorner objects,
 * together with its doors or windows, sub-walls and sub-corners. Awake creates three child
 * containers for those; BaseBuild takes the unit direction, cached path points and centred
 * position from the corner positions, and subclasses extend Build and the empty door/window hooks.
 * A blue length label on a shared canvas follows the wall's centre on screen and shows only in
 * orthographic view while the global flag is on. State is kept through WallMemento and its compact
 * JSON, and through SaveJson/LoadJson in full-key and short-key forms. Every load looks up corners
 * by ID, so they must already exist in ObjectManager.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
namespace Dranonor
{
    /// <summary>
    /// The base class supplies the shared geometry, persistence and label logic.
    /// InitSimpleCornersAndWalls, RefreshDoorOrWinPos and Switch3D are empty here, and Build only
    /// runs BaseBuild.
    /// </summary>
    public abstract class Wall : BaseObject
    {
        /// <summary>
        /// These colours are static, so assigning one changes it for every wall.
        /// </summary>
        public static Color EdgeColor = new Color(0.6f, 0.6f, 0.6f);
        public static Color ReferenceModeEdgeColor = new Color(0.8203125f, 0.703125f, 0.625f);
        public static Color OnSelectedColor = new Color(0.25f, 1f, 0.50f, 0.5f);

        //墙壁厚度，当是墙体也表示墙体的默认厚度
        public static float DefaultThick = 0.25f;
        /// <summary>
        /// Starting value of mSuspend; BaseBuild writes Suspend into the local y of the wall
        /// transform.
        /// </summary>
        public static float DefaultSuspend = 0;
        /// <summary>
        /// Only OriginalHeight returns this; the height field is not initialised from it and starts
        /// at 0 until set.
        /// </summary>
        public static float DefaultHeight = 3;

        public static bool ShouldAddProcessor = true;
		/// <summary>
		/// SortDoorOrWins, BuildDoorOrWins and BuildAboutDoorOrWinsInfo use this list. The memento,
		/// Clear and the JSON writers walk the children of doorOrWindowRoot instead, and nothing in
		/// this class fills the list.
		/// </summary>
		public List<DoorOrWindow> doorOrWinList = new List<DoorOrWindow>();

        /// <summary>
        /// BuildSimpleCornersAndWalls builds these lists, while Clear and SetColor reach sub-walls
        /// through the children of subWallRoot.
        /// </summary>
        public List<Wall> subWallList = new List<Wall>();
        public List<WallCorner> subCornerList = new List<WallCorner>();
        public Transform subWallRoot;
        public Transform subCornerRoot;
        public Transform doorOrWindowRoot;


        public  string WallTag = "Wall";
        //是否显示CAD长度文字
        protected static bool mEnableAllLengthText = false;
        /// <summary>
        /// mLengthText is the label, lenTxtTrans is its rect, and lenTxtPos is the last UI position
        /// applied. m3DTextObj points to the shared text canvas, and a non-null value means
        /// InitLenText has already run.
        /// </summary>
        protected Text mLengthText;
        protected RectTransform lenTxtTrans;
        protected Vector3 lenTxtPos;
        protected GameObject m3DTextObj;
        /// <summary>
        /// Unit vector from start corner to end corner, set only by BaseBuild. GetDirection returns
        /// the zero vector until the first build.
        /// </summary>
        protected Vector3 mDir;
        protected bool mEnableReferenceMode;
        /// <summary>
        /// Two-element cache of the endpoints, refreshed by the PathPoints getter and by BaseBuild.
        /// </summary>
        protected Vector3[] mPathPoints;
        /// <summary>
        /// Static switch that UpdateLenTextPos reads to allow length labels on all walls at once.
        /// </summary>
        public static bool EnableAllLengthText
        {
            get{ return mEnableAllLengthText; }
            set{ mEnableAllLengthText = value; }
        }
        /// <summary>
        /// Both LoadJson variants clear this flag at their start.
        /// </summary>
        protected bool mLoadFinish = true;

        public override string TagString
        {
            get
            {
                return "Wall";
            }
        }
        /// <summary>
        /// This is the visibility that gets persisted. ShowWithSaveStatus, SetWallDecorateParam,
        /// memento restore and both loaders change it.
        /// </summary>
        public bool IsShowStatus {
            get {
                return mIsShowStatus;
            }
        }
        protected bool mIsShowStatus = true;
        /// <summary>
        /// Calls the virtual InitAwake so that subclasses can add their own setup on top of the
        /// child containers.
        /// </summary>
        private void Awake()
        {
            InitAwake();
        }
        /// <summary>
        /// Makes the "DoorOrWindows", "SubWalls" and "SubCorners" children, which the memento,
        /// Clear, SetColor and the JSON writers enumerate. Only the door/window container has its
        /// local position reset.
        /// </summary>
        protected virtual void InitAwake()
        {
            doorOrWindowRoot = new GameObject("DoorOrWindows").transform;
            doorOrWindowRoot.parent = this.transform;
            doorOrWindowRoot.localPosition = Vector3.zero;

            subWallRoot = new GameObject("SubWalls").transform;
            subWallRoot.parent = this.transform;

            subCornerRoot = new GameObject("SubCorners").transform;
            subCornerRoot.parent = this.transform;


        }

        /// <summary>
        /// The parent object must be a FloorPlan, because the cast result is used without a check.
        /// The wall goes into wallList with no duplicate test and is finally parented under
        /// floorPlan.wallRoot.
        /// </summary>
        protected override void NotifyParentChanged()
        {
            Transform wallRoot = this.parentObject.transform.FindChild("Walls");
            this.transform.parent = wallRoot;

            FloorPlan floorPlan = this.parentObject as FloorPlan;
            floorPlan.wallList.Add(this);
            this.transform.parent = floorPlan.wallRoot;
        }
        /// <summary>
        /// Plain storage with no range checks; SetWallDecorateParam and the loaders write these
        /// directly.
        /// </summary>
        protected float height;
        protected float thick;
        public float Thick
        {
            set
            {
                thick = value;
            }
            get
            {
                return thick;
            }
        }

        /// <summary>
        /// Height of the wall's base above its parent; BaseBuild applies it as local y.
        /// </summary>
        protected float mSuspend = DefaultSuspend;
        public float Suspend
        {
            set
            {
                mSuspend = value;
            }
            get
            {
                return mSuspend;
            }
        }

        /// <summary>
        /// Remembers the last colour passed to SetColor.
        /// </summary>
        protected Color mColor = Color.white;

        /// <summary>
        /// Each read copies the current corner positions into the cached array, so it follows moved
        /// corners without a rebuild. The same array instance is returned every time, so a caller
        /// holding it sees later changes.
        /// </summary>
        public virtual Vector3[] PathPoints
        {
            get
            {
                // If a corner is missing, the cache is returned unchanged, and it is null if
                // neither this getter nor BaseBuild has filled it yet.
                if (StartCorner == null || EndCorner == null)
                {
                    return mPathPoints;
                }
                if (mPathPoints == null)
                {
                    mPathPoints = new Vector3[2];
                }
                mPathPoints[0].x = StartCorner.Position.x;
                mPathPoints[0].y = StartCorner.Position.y;
                mPathPoints[0].z = StartCorner.Position.z;
                mPathPoints[1].x = EndCorner.Position.x;
                mPathPoints[1].y = EndCorner.Position.y;
                mPathPoints[1].z = EndCorner.Position.z;
                return mPathPoints;
            }
        }
        protected WallCorner mStartCorner;
        /// <summary>
        /// The setter unregisters the wall from the previous corner and registers it with the new
        /// one. The value must not be null, because AddWall is called on it. Assigning the same
        /// corner again does a RemoveWall followed by an AddWall.
        /// </summary>
        public WallCorner StartCorner
        {
            get
            {
                return mStartCorner;

            }
            set
            {
                if (mStartCorner != null)
                {
                    mStartCorner.RemoveWall(this);
                }
                mStartCorner = value;
                mStartCorner.AddWall(this);

            }
        }
        protected WallCorner mEndCorner;

        /// <summary>
        /// Same detach-then-attach rule as StartCorner, and null is likewise not accepted.
        /// </summary>
        public WallCorner EndCorner
        {
            get
            {
                return mEndCorner;

            }
            set
            {

                if (mEndCorner != null)
                {
                    mEndCorner.RemoveWall(this);
                }
                mEndCorner = value;
                mEndCorner.AddWall(this);


            }
        }

        /// <summary>
        /// Reads mPathPoints directly, not PathPoints, so the result reflects the last build or
        /// PathPoints read. Each point maps to (x, z), dropping height; for example (2, 3, 5)
        /// becomes (2, 5). At least two points must be cached.
        /// </summary>
        public Vector2[] PathPointsV2
        {
            get
            {
                Vector2[] v2Points = new Vector2[this.mPathPoints.Length];
                for (int i = 0; i < mPathPoints.Length; i++)
                {
                    v2Points.SetValue(new Vector2(mPathPoints[i].x, mPathPoints[i].z), i);
                }
                // Indices 0 and 1 are written again with the same values the loop already
                // produced.
                v2Points[0] = new Vector2(mPathPoints[0].x, mPathPoints[0].z);
                v2Points[1] = new Vector2(mPathPoints[1].x, mPathPoints[1].z);
                return v2Points;
            }
        }

        /// <summary>
        /// Straight-line distance between the corners; for corners at (0,0,0) and (3,0,4) it gives
        /// 5.
        /// </summary>
        public virtual float Length
        {
            get
            {
                return (this.PathPoints[1] - this.PathPoints[0]).magnitude;
            }
        }
        public virtual bool EnableReferenceMode {
            get;
            set;
        }

        /// <summary>
        /// Reading this moves the transform to the exact midpoint of the corners, including y, and
        /// does not reapply Suspend the way BaseBuild does.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                this.transform.position = (StartCorner.Position + EndCorner.Position) / 2;
                return this.transform.position;
            }
        }
        /// <summary>
        /// Returns DefaultHeight unless overridden, whatever Height currently holds.
        /// </summary>
        public virtual float OriginalHeight{
            get{
                return DefaultHeight;
            }
        }
        public virtual float Height
        {
            get
            {
                return height;
            }
            set
            {
                this.height = value;
            }
        }
        protected UnityEngine.Rect mBound;
        public virtual UnityEngine.Rect Bound
        {
            get
            {
                return mBound;
            }
            set
            {
                mBound = value;
            }
        }
        /// <summary>
        /// The snapshot stores IDs rather than object references, so it can be restored after the
        /// corners and parent have been recreated.
        /// </summary>
        public override IMemento CreateMemento()
        {
            return new WallMemento(this);
        }
        /// <summary>
        /// The cast uses "as", so a memento of another type becomes null and Restore then throws a
        /// NullReferenceException.
        /// </summary>
        public override void RestoreMemento(IMemento mem)
        {
            WallMemento m = mem as WallMemento;
            m.Restore(this);
        }
        /// <summary>
        /// Holds the corner, parent and wall IDs, the decorate parameters, the local position, the
        /// name, the show status, and one child memento per door or window keyed by its ID.
        /// </summary>
        public class WallMemento : IMemento
        {
            protected string startCornerID;
            protected string endCornerID;
            protected string mParentID;
            protected WallDecorateParam param;
            protected string mID;
            private string mName;
            private Dictionary<string, IMemento> mDoorOrWinMems = new Dictionary<string, IMemento>();
            private Vector3 _pos;
            private bool mIsShowStatus;
            /// <summary>
            /// Empty constructor for the DeseriallizeFromJson path; fields keep their defaults
            /// until the JSON fills them.
            /// </summary>
            public WallMemento()
            {

            }
            /// <summary>
            /// The wall must have both corners and a parent set, since their IDs are read without
            /// null checks.
            /// </summary>
            public WallMemento(Wall m)
            {
                mID = m.ID;
                param = m.GetDecorateParam();
                startCornerID = m.StartCorner.ID;
                endCornerID = m.EndCorner.ID;
                mParentID = m.ParentObject.ID;
                _pos = m.transform.localPosition;
                mName = m.name;
                mIsShowStatus = m.IsShowStatus;
                // Every child of doorOrWindowRoot must carry a DoorOrWindow. Two children with the
                // same ID make Dictionary.Add throw an ArgumentException.
                for (int i = 0; i < m.doorOrWindowRoot.childCount; i++)
                {
                    var child = m.doorOrWindowRoot.GetChild(i);
                    DoorOrWindow dw = child.GetComponent<DoorOrWindow>();
                    IMemento mem = dw.CreateMemento();
                    mDoorOrWinMems.Add(dw.ID, mem);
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
            /// Subclasses override this name, and SerializeToJson uses it to choose the "type" id
            /// it writes.
            /// </summary>
            public virtual string MementoType()
            {
                return typeof(Wall).Name;
            }
            /// <summary>
            /// Parameters are applied before the corners, and the corners before the parent. The
            /// stored local position is set after ParentObject, so it is relative to the restored
            /// parent.
            /// </summary>
            public virtual void Restore(Wall m)
            {
                BaseObject parentWall = ObjectManager.Instance.FindObject<BaseObject>(mParentID);
                m.SetWallDecorateParam(param);
                // If a corner ID is not registered, FindObject's result goes straight to the
                // corner setter, which calls AddWall on it.
                WallCorner sc = ObjectManager.Instance.FindObject<WallCorner>(startCornerID);
                WallCorner ec = ObjectManager.Instance.FindObject<WallCorner>(endCornerID);
                m.StartCorner = sc;
                m.EndCorner = ec;
                m.ParentObject = parentWall;
                m.transform.localPosition = _pos;
                m.name = mName;
                m.mIsShowStatus = mIsShowStatus;
                // Each door or window is recreated under this wall with its saved ID and then
                // restored from its own memento.
                foreach (var kv in mDoorOrWinMems)
                {
                    DoorOrWindow child = ObjectManager.Instance.CreateObject<DoorOrWindow>(kv.Key, m);
                    child.RestoreMemento((kv.Value));
                }
            }

            /// <summary>
            /// "type" is written only for the names "PrefabWall" and "StraightManualWall", so a
            /// memento reporting any other name is serialised without it.
            /// </summary>
            public void SerializeToJson(LitJson.JsonWriter jsonWriter)
            {
                if (MementoType().Equals("PrefabWall"))
                {
                    jsonWriter.WritePropertyName("type");
                    jsonWriter.Write(ObjectFactory.CLSID_PREFABWALL);
                }
                else if (MementoType().Equals("StraightManualWall"))
                {
                    jsonWriter.WritePropertyName("type");
                    jsonWriter.Write(ObjectFactory.CLSID_STRAIGHTMANUALWALL);
                }
                jsonWriter.WritePropertyName("sID");
                jsonWriter.Write(startCornerID);
                jsonWriter.WritePropertyName("eID");
                jsonWriter.Write(endCornerID);
                jsonWriter.WritePropertyName("pID");
                jsonWriter.Write(mParentID);
                jsonWriter.WritePropertyName("id");
                jsonWriter.Write(mID);
                jsonWriter.WritePropertyName("tp");
                jsonWriter.Write(param.Type);
                jsonWriter.WritePropertyName("sStatus");
                // Written as the text of bool.ToString(), "True" or "False"; DeseriallizeFromJson
                // reads it back with bool.Parse.
                jsonWriter.Write(mIsShowStatus.ToString());
                // Doors and windows are written as an array of objects here, unlike the ID-keyed
                // object that SaveJson produces.
                if (mDoorOrWinMems.Count > 0)
                {
                    jsonWriter.WritePropertyName("doorOrWins");
                    jsonWriter.WriteArrayStart();
                    foreach (var key in mDoorOrWinMems.Keys)
                    {
                        jsonWriter.WriteObjectStart(); mDoorOrWinMems[key].SerializeToJson(jsonWriter); jsonWriter.WriteObjectEnd();
                    }
                    jsonWriter.WriteArrayEnd();
                }
                // The decorate parameters are nested as their own object under "dcP".
                jsonWriter.WritePropertyName("dcP");//wall param
                jsonWriter.WriteObjectStart();
                param.SerializeToJson(jsonWriter);
                jsonWriter.WriteObjectEnd();
            }
            /// <summary>
            /// The local position and name are not in this JSON. A memento built here restores a
            /// zero local position and a null name.
            /// </summary>
            public void DeseriallizeFromJson(LitJson.JsonData jsonData)
            {
                mDoorOrWinMems.Clear();
                // The parameter class is chosen from the "tp" value inside "dcP": exactly
                // "StraightManualWall" selects StraightWallDecorateParam, and any other value
                // selects PrefabWallDecorateParam.
                if (jsonData["dcP"]["tp"].Equals((LitJson.JsonData)"StraightManualWall"))
                {
                    param = new StraightWallDecorateParam();
                }
                else
                {
                    param = new PrefabWallDecorateParam();
                }
                startCornerID = jsonData["sID"].ToString();
                endCornerID = jsonData["eID"].ToString();
                mID = jsonData["id"].ToString();
                mParentID = jsonData["pID"].ToString();
                // "sStatus" is optional; if it is missing, the field stays false on a freshly
                // constructed memento.
                if (jsonData.ContainsKey("sStatus"))
                {
                    mIsShowStatus = bool.Parse(jsonData["sStatus"].ToString());
                }
                // Each array entry becomes a DoorOrWindowMemento keyed by the ID it reports after
                // parsing.
                if (jsonData.ContainsKey("doorOrWins"))
                {
                    LitJson.JsonData doorOrWinArray = jsonData["doorOrWins"];

                    for (int i = 0; i < doorOrWinArray.Count; i++)
                    {
                        IMemento m = new DoorOrWindow.DoorOrWindowMemento();
                        m.DeseriallizeFromJson(doorOrWinArray[i]);
                        mDoorOrWinMems.Add(m.GetID(), m);
                    }
                }
                LitJson.JsonData wallPard = jsonData["dcP"];
                param.DeseriallizeFromJson(wallPard);

            }
        }

        public virtual Vector3 GetDirection()
        {
            return mDir;
        }
        /// <summary>
        /// A new base parameter object is built on each call, carrying thickness, height and show
        /// status.
        /// </summary>
        public virtual WallDecorateParam GetDecorateParam()
        {
            return new WallDecorateParam { Thick = this.Thick, Height = this.Height, ShowStatus = IsShowStatus };
        }
        /// <summary>
        /// Only stores the values; nothing is rebuilt here.
        /// </summary>
        public virtual void SetWallDecorateParam(WallDecorateParam param)
        {
            this.Thick = param.Thick;
            this.Height = param.Height;
            mIsShowStatus = param.ShowStatus;
        }
        /// <summary>
        /// Returns a new list with doorOrWinList ordered from the start corner toward the end
        /// corner, using insertion sort; doorOrWinList itself is left as it is. The x axis is
        /// compared unless the wall's x extent is under 0.001, in which case z is used. With start
        /// x=0 and end x=10 (xDir 1), adding x=7 and then x=2 works like this: 7 goes into the
        /// empty list; for 2, pos = (7-2)*1 = 5 ≥ 0, so it is inserted before 7, giving [2, 7].
        /// </summary>
        protected List<DoorOrWindow> SortDoorOrWins()
        {

            Vector3 startPos = this.StartCorner.Position;
            Vector3 endPos = this.EndCorner.Position;
            int xDir = (endPos.x - startPos.x) > 0 ? 1 : -1;
            int zDir = (endPos.z - startPos.z) > 0 ? 1 : -1;
            bool isXWallDir = true;
            if (Mathf.Abs(endPos.x - startPos.x) < 0.001) {
                isXWallDir = false;
            }
            List<DoorOrWindow> dwList = new List<DoorOrWindow>();
            for (int i = 0; i < doorOrWinList.Count; i++)
            {
                DoorOrWindow dw = doorOrWinList[i];
                for (int j = 0; j < dwList.Count; j++)
                {
                    DoorOrWindow dwA = dwList[j];
                    double pos = 0;
					if (isXWallDir) {
						pos = (dwA.Position.x - dw.Position.x) * xDir;
					} else {
						pos = (dwA.Position.z - dw.Position.z) * zDir;
                    }
                    // Because pos ≥ 0 also holds on a tie, an item at the same coordinate is
                    // placed before the earlier one.
                    if (pos >= 0)
                    {
                        dwList.Insert(j, dw);
                        break;
                    }
                    else if (j == dwList.Count - 1)
                    {
                        dwList.Add(dw);
                        break;
                    }
                }
                // The inner loop does not run while dwList is empty, so this branch places the
                // first item.
                if (dwList.Count == 0)
                {
                    dwList.Add(dw);
                }
            }
            return dwList;
        }

        /// <summary>
        /// Returns the two ends of the opening along the wall direction, half its width either side
        /// of its centre. With centre (5,1,0), direction (1,0,0) and Size.x 2, the ends are (4,·,0)
        /// and (6,·,0), and both take the parent's world y.
        /// </summary>
        protected Vector3[] GetDoorOrWinStartAndEndPos(DoorOrWindow doorOrWin)
        {
            Vector3 doorOrWinSize = doorOrWin.Size;
            Vector3 directionDW = GetDirection();
            Vector3 objPos = doorOrWin.Position;
            Vector3 startPos = objPos - directionDW * doorOrWinSize.x / 2f;
            Vector3 endPos = objPos + directionDW * doorOrWinSize.x / 2f;
            // 这里不要用修改后位置
            startPos.y = this.ParentObject.transform.position.y;
            endPos.y = this.ParentObject.transform.position.y;

            return new Vector3[] { startPos, endPos };
        }

        public virtual void BuildDoorOrWins()
        {
			// The cross product with up gives the horizontal normal of the wall. For mDir (1,0,0)
			// it is (0,0,1), so openings face +z.
			Vector3 doorOrWinRotateDirection = Vector3.Cross (mDir, Vector3.up);
			Quaternion rightQuaternion = Quaternion.identity;
			// mDir is zero before the first build, and the cross product is also zero for a
			// vertical direction; in those cases identity is kept so that LookRotation never
			// receives a zero vector.
			if (!doorOrWinRotateDirection.Equals(Vector3.zero)) {
				rightQuaternion = Quaternion.LookRotation (doorOrWinRotateDirection);
			}
            for (int i = 0; i < doorOrWinList.Count; i++)
            {
                DoorOrWindow doorOrWin = doorOrWinList[i];

                doorOrWin.Rot = rightQuaternion;
                doorOrWin.Build();
            }
        }
        
        
        /// <summary>
        /// Sub-corners are built before sub-walls. Each is then switched to 3D exactly when the
        /// main camera is not orthographic, so Global.mainCamera must be set.
        /// </summary>
        public virtual void BuildSimpleCornersAndWalls(){
            for(int i =0;i<subCornerList.Count;i++){
                WallCorner wc = subCornerList[i];
                wc.Build();
                wc.Switch3D(!Global.mainCamera.orthographic);
            }
            for (int i = 0; i < subWallList.Count; i++)
            {
                Wall wall = subWallList[i];
                wall.Build();
                wall.Switch3D(!Global.mainCamera.orthographic);
            }
        }
        /// <summary>
        /// The order is: openings, the subclass split hook, both end corners, then the pieces. The
        /// wall rebuilds itself here only when doorOrWinList is empty.
        /// </summary>
        public virtual void BuildAboutDoorOrWinsInfo() {
            this.BuildDoorOrWins();
            this.InitSimpleCornersAndWalls();
            this.StartCorner.Build();
            this.EndCorner.Build();
            this.BuildSimpleCornersAndWalls();
            if (doorOrWinList.Count == 0) {
                this.Build();
            }
        }

        /// <summary>
        /// Empty in the base class; subclasses override it.
        /// </summary>
        public virtual void RefreshDoorOrWinPos() {
        }

        public virtual void InitSimpleCornersAndWalls() {
        }

        /// <summary>
        /// When the two corners coincide, Normalize leaves mDir as zero. With corners (0,0,0) and
        /// (4,0,0) and Suspend 0.5, mDir becomes (1,0,0), the world position becomes (2,0,0), and
        /// the local y is then replaced with 0.5.
        /// </summary>
        protected void BaseBuild()
        {
            mDir = (EndCorner.Position - StartCorner.Position);
            mDir.Normalize();
            if (mPathPoints == null)
            {
                mPathPoints = new Vector3[2];
            }
            mPathPoints[0].x = StartCorner.Position.x;
            mPathPoints[0].y = StartCorner.Position.y;
            mPathPoints[0].z = StartCorner.Position.z;
            mPathPoints[1].x = EndCorner.Position.x;
            mPathPoints[1].y = EndCorner.Position.y;
            mPathPoints[1].z = EndCorner.Position.z;

            this.transform.position = (this.StartCorner.Position + this.EndCorner.Position) / 2;
            //计算高度
            Vector3 lp = this.transform.localPosition;
            // This overrides the midpoint's y, so the wall's vertical offset comes from Suspend
            // relative to its parent, not from the corners.
            lp.y = this.Suspend;
            this.transform.localPosition = lp;

        }
        /// <summary>
        /// 初始化长度文字
        /// </summary>
        protected void InitLenText()
        {
            // Runs once per wall, guarded by m3DTextObj. Each wall gets its own label instance,
            // but all of them are parented to the one canvas from Util.GetWallTextCanvas, and that
            // canvas's position is reset to zero on each call.
            if (m3DTextObj == null)
            {
                //获得预设
                GameObject go = MonoBehaviour.Instantiate(DefaultResources.WallTextPrefab) as GameObject;
                mLengthText = go.GetComponent<Text>();

                //获得3d文字容器
                Canvas wTextCanvas = Util.GetWallTextCanvas();

                m3DTextObj = wTextCanvas.gameObject;
                mLengthText.rectTransform.SetParent(wTextCanvas.transform);
                lenTxtTrans = mLengthText.rectTransform;
                mLengthText.fontSize = 15;
                mLengthText.alignment = TextAnchor.MiddleCenter;
                m3DTextObj.transform.localPosition = Vector3.zero;
                wTextCanvas.GetComponent<RectTransform>().localPosition = Vector3.zero;
                mLengthText.color = Color.blue;
                UpdateLenTextContent();
            }
        }

        /// <summary>
        /// Formats with one decimal and "m", so a length of 3.456 shows as "3.5m". The current
        /// culture's decimal separator is used.
        /// </summary>
        public void UpdateLenTextContent()
        {
            if (mLengthText != null)
                mLengthText.text = this.Length.ToString("F1") + "m";
        }


        /// <summary>
        /// 更新当前墙的长度文字位置
        /// </summary>
        public void UpdateLenTextPos()
        {

            // First applies the on/off state the user asked for. Then, when the wall's centre
            // falls inside the camera viewport, it may hide the label by zoom without changing
            // that state. Last, it moves the label to the centre's screen position.
            if (m3DTextObj == null)
            {
                InitLenText();
            }


            //第1档，所有长度的文本都显示
            if (mEnableAllLengthText == true && Global.mainCamera.orthographic)
            {
                // Only calls ShowWallLengthTxt when the recorded state is off, which avoids
                // redundant calls on each update.
                if (mIsShowLenText == false)
                    ShowWallLengthTxt(true);
            }
            else
            {
                //其他档直接不显示墙长度文本
                ShowWallLengthTxt(false);
            }

            //计算得到显示位置
            Vector3 centerPos = this.GetCenter();
            // y is forced to 0, so the label projects from floor level whatever the wall's height
            // or Suspend.
            centerPos.y = 0;
            Vector3 screenPos = Global.mainCamera.WorldToScreenPoint(centerPos);


            Rect pixelRect = Global.mainCamera.rect;
            // camera.rect is in normalised viewport units, so the screen position is divided by
            // the screen size before the containment test.
            Vector3 normalizePos = new Vector3(screenPos.x / Screen.width, screenPos.y / Screen.height, 0);
            if (pixelRect.Contains(normalizePos))
            {
                //墙长度文本的状态
                bool lenTxtState = true;

                // Zoom rule: below orthographic size 70 the label always shows. Above that, it is
                // hidden when Length / size < 0.4; at size 100 a 30 m wall (0.3) is hidden and a
                // 50 m wall (0.5) is shown.
                if (Global.mainCamera.orthographicSize < 70f)
                {
                    lenTxtState = true;
                }
                else if ((this.Length / Global.mainCamera.orthographicSize) < 0.4f)
                {
                    //2.较近隐藏
                    lenTxtState = false;
                }
                else//3.正常距离时才显示
                {
                    lenTxtState = true;
                }

                //当处于正交相机状态，而且墙长度文本是显示状态的时候有效
                if (Global.mainCamera.orthographic && mIsShowLenText == true)
                {
                    _ShowWallLengthTxt(lenTxtState);
                }

            }


            //将屏幕坐标系转换到UI坐标系
            screenPos.x = screenPos.x - Screen.width / 2;
            screenPos.y = screenPos.y - Screen.height / 2;

            //在小块区域内改变才更新
            Vector3 newpos = new Vector3(screenPos.x, screenPos.y, 0);
            // Both axes were shifted by half the screen size, with integer division on an odd
            // width, to get canvas-centred coordinates. The label moves only when the new position
            // differs from lenTxtPos by more than Util's tolerance, and this update also runs for
            // off-screen walls.
            if (Util.IsVector3ApproximatelyEqual(newpos, lenTxtPos) == false)
            {
                lenTxtPos = newpos;
                lenTxtTrans.localPosition = lenTxtPos;
            }


        }
        public override void Build()
        {
            this.BaseBuild();
        }
        //得到墙壁另一端的顶点
        public virtual WallCorner GetAnothorCorner(WallCorner corner)
        {
            // Returns the opposite end, or null if the corner belongs to neither end. The argument
            // must not be null, because Equals is called on it.
            if (corner.Equals(StartCorner))
            {
                return EndCorner;
            }
            else if (corner.Equals(EndCorner))
            {
                return StartCorner;
            }

            return null;
        }
        /// <summary>
        /// Empty in the base class; BuildSimpleCornersAndWalls calls it with true for a perspective
        /// camera.
        /// </summary>
        public virtual void Switch3D(bool flag)
        {
        }
        //判断是否是corner

        public virtual bool IsCorner(Vector3 point)
        {
            // A point counts as a corner when it lies within 0.01 units of either end.
            if (Vector3.Distance(point, StartCorner.Position) < 0.01f || Vector3.Distance(point, EndCorner.Position) < 0.01f)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The match uses IsCorner's 0.01 tolerance. StartCorner is returned only when the point is
        /// within Global.DEVIATION of it; otherwise EndCorner is returned.
        /// </summary>
        public virtual WallCorner GetCorner(Vector3 point)
        {
            if (IsCorner(point))
            {
                if (Vector3.Distance(point, StartCorner.Position) < Global.DEVIATION)
                {
                    return StartCorner;
                }
                return EndCorner;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Compares by Equals, so both corners must be assigned.
        /// </summary>
        public virtual bool IsCorner(WallCorner wc)
        {
            if (StartCorner.Equals(wc) || EndCorner.Equals(wc))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The visibility the caller asked for, as opposed to the label's current enabled state.
        /// </summary>
        protected bool mIsShowLenText;
        /// <summary>
        /// 显示墙的长度文本
        /// </summary>
        ///<param name="flag">true为显示，false为隐藏</param>
        public void ShowWallLengthTxt(bool flag)
        {
            // Applies the state to the label first, then records it.
            _ShowWallLengthTxt(flag);
            mIsShowLenText = flag;
        }
        /// <summary>
        /// Creates the label on first use, so it can be called before UpdateLenTextPos.
        /// </summary>
        public void _ShowWallLengthTxt(bool flag)
        {
            if (mLengthText == null)
            {
                InitLenText();
            }
            mLengthText.enabled = flag;
        }

        /// <summary>
        /// Records the status that is persisted, then calls Show with it.
        /// </summary>
        public virtual void ShowWithSaveStatus(bool flag)
        {
            mIsShowStatus = flag;
            Show(flag);
        }

        /// <summary>
        /// In Unity, renderer.materials returns per-renderer material instances, so recolouring
        /// leaves other objects that share the material unchanged. Sub-walls are found through
        /// subWallRoot children, and each must carry a Wall component; the colour is applied to
        /// them recursively.
        /// </summary>
        public virtual void SetColor(Color color)
        {
            Renderer renderer = this.GetComponent<Renderer>();
            mColor = color;
            if (renderer != null)
            {
                var mats = renderer.materials;
                for (int i = 0; i < mats.Length; i++)
                {
                    mats[i].color = color;
                }
                // For white, indexes 0 and 1 are set explicitly, so the renderer must then have at
                // least two materials.
                if (color.Equals(Color.white)) {
                    mats[0].color = Color.white;
                    mats[1].color = Color.white;
                }
            }
            if (subWallRoot.childCount > 0)
            {
                for (int i = 0, count = subWallRoot.childCount; i < count; i++)
                {
                    var trans = subWallRoot.GetChild(i);
                    Wall w = trans.GetComponent<Wall>();
                    w.SetColor(color);

                }
            }


        }
        //是否是空对象
        public virtual bool IsExpection()
        {
            // Returns true when the wall lacks a parent, when a corner is missing, when a corner
            // belongs to a different parent, or when a corner is tagged "Finish". Each corner's
            // ParentObject must be non-null, because Equals is called on it.
            if (ParentObject == null)
            {
                return true;
            }
            if (StartCorner == null || StartCorner.ParentObject.Equals(ParentObject) == false
                || StartCorner.CompareTag("Finish"))
            {
                return true;
            }
            if (EndCorner == null || EndCorner.ParentObject.Equals(ParentObject) == false
                || EndCorner.CompareTag("Finish"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Midpoint of the live corner positions; for (0,0,0) and (4,0,2) it is (2,0,1).
        /// </summary>
        public virtual Vector3 GetCenter()
        {
            return (PathPoints[0] + PathPoints[1]) * 0.5f;
        }
        /// <summary>
        /// Compares the wall direction with the unit vectors from start to p and from p to end. A
        /// distance below 1 between unit vectors means an angle under 60 degrees, so this is a cone
        /// test around the segment, not strict collinearity. A point exactly on a corner normalises
        /// to zero, gives distance 1, and returns false. mDir must have been set by a build.
        /// </summary>
        public bool IsPointOnWall(Vector3 pos)
        {
            Vector3 p = pos;
            Vector3 d = GetDirection();
            Vector3 pt0 = p - StartCorner.Position;
            pt0.Normalize();
            Vector3 pt1 = EndCorner.Position - p;
            pt1.Normalize();
            if (Vector3.Distance(d, pt0) < 1 && Vector3.Distance(d, pt1) < 1)
            {
                return true;
            }
            return false;
        }
        public override void Clear()
        {
            #region 清除子墙和子角
            // Sub-walls are first copied into a list, so destroying them does not disturb the
            // index loop over subWallRoot's children.
            List<Wall> _subWallList = new List<Wall>();
            int swCount = subWallRoot.childCount;
            for (int i = 0; i < swCount; i++)
            {
                Wall sw = subWallRoot.GetChild(i).GetComponent<Wall>();
                _subWallList.Add(sw);
            }
            for (int i = 0; i < _subWallList.Count; i++)
            {
                ObjectManager.Instance.DestroyObject(_subWallList[i]);
            }
            #endregion

            // The same copy-then-destroy pattern is used for the door and window children.
            List<DoorOrWindow> _doorOrWinList = new List<DoorOrWindow>();
            int dwCount = this.doorOrWindowRoot.childCount;
            for (int i = 0; i < dwCount; i++)
            {
                DoorOrWindow dw = doorOrWindowRoot.GetChild(i).GetComponent<DoorOrWindow>();
                _doorOrWinList.Add(dw);
            }
            for (int i = 0; i < _doorOrWinList.Count; i++)
            {
                ObjectManager.Instance.DestroyObject(_doorOrWinList[i]);
            }

            // Unity's bool conversion is false both for null and for destroyed objects. A corner
            // left with no walls is destroyed along with this wall.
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

            // The parent must be a FloorPlan; the wall is removed from its wallList and detached
            // from the hierarchy.
            FloorPlan parent = this.parentObject as FloorPlan;
            parent.wallList.Remove(this);
            this.transform.parent = null;

            // The label lives on the shared canvas, not under this wall, so it has to be destroyed
            // explicitly.
            if (mLengthText != null)
            {
                mLengthText.rectTransform.SetParent(null);
                MonoBehaviour.Destroy(mLengthText.gameObject);
            }
        }

        //project a position in the plane of the wall
        public Vector3 Project(Vector3 pos)
        {
            // Projects pos onto the wall line and clamps it to the segment. With start (0,0,0) and
            // end (4,0,0), pos (6,0,3) projects to (6,0,0); that is 6 units, more than Length 4,
            // so EndCorner's position is returned. pos (-1,0,2) projects behind the start at 180
            // degrees, more than 90, so StartCorner's position is returned.
            Vector3 dir = GetDirection();
            Vector3 startToP = pos - StartCorner.Position;
            Vector3 projV = Vector3.Project(startToP, dir);
            Vector3 targetPos = StartCorner.Position + projV;
            Vector3 rdir = targetPos - StartCorner.Position;
            if (Util.IsFloat3ApproximatelyEqual(Vector3.Angle(rdir, GetDirection()), 0))
            {//方向是正的
                if (projV.magnitude > Length)
                {
                    targetPos = EndCorner.Position;
                }
            }
            else if (Vector3.Angle(rdir, GetDirection()) > 90)
            {
                targetPos = StartCorner.Position;
            }
            return targetPos;
        }
        /// <summary>
        /// Same projection without clamping, so it can return points beyond either end.
        /// </summary>
        public Vector3 ProjectWithOutLimit(Vector3 pos)
        {
            Vector3 dir = GetDirection();
            Vector3 startToP = pos - StartCorner.Position;
            Vector3 projV = Vector3.Project(startToP, dir);
            return StartCorner.Position + projV;
        }

        //墙壁写入Json
        public override void SaveJson(LitJson.JsonWriter jsonWriter)
        {
            //检查是否还有异常的门窗对象存在
            for (int i = 0; i < doorOrWindowRoot.childCount; i++)
            {
                // Before writing, every door or window child is checked. A child is destroyed when
                // its own IsExpection reports true or when its parent ID is not this wall's ID.
                // Any exception from destroying it is logged, and the loop continues.
                DoorOrWindow dw = doorOrWindowRoot.GetChild(i).GetComponent<DoorOrWindow>();
                bool expec = dw.IsExpection();
                if (expec == false)
                {
                    if (this.ID.Equals(dw.ParentObject.ID) == false)
                    {
                        expec = true;
                    }
                }

                //对异常门窗对象执行释放动作
                if (expec == true)
                {
                    try
                    {
                        ObjectManager.Instance.DestroyObject(dw);
                    }
                    catch (Exception exp)
                    {
                        //正常情况这种情况是不会发生的，附带检查
                        Debug.LogWarning("destroy expectionObj error :" + exp.Message);
                    }
                    continue;
                }
            }

            // The base class writes the common fields before the wall-specific ones.
            base.SaveJson(jsonWriter);

            //thick和height字段
            if (!this.Thick.Equals(DefaultThick))
            {
                // Thickness is omitted when it equals DefaultThick; LoadJson then leaves the thick
                // field as it was.
                jsonWriter.WritePropertyName("thick");
                jsonWriter.Write(this.Thick.ToString());
            }


            // Numbers are written through ToString with the current culture, and LoadJson reads
            // them back with float.Parse.
            jsonWriter.WritePropertyName("height");
            jsonWriter.Write(this.Height.ToString());
            //startindex和endindex字段
            jsonWriter.WritePropertyName("startCornerID");
            jsonWriter.Write(this.StartCorner.ID);
            jsonWriter.WritePropertyName("endCornerID");
            jsonWriter.Write(this.EndCorner.ID);


            // The local position is written as a string through StringConverter. LoadJson does not
            // read this key back.
            jsonWriter.WritePropertyName("localPosition");
            jsonWriter.Write(StringConverter.ToString(this.transform.localPosition));
            jsonWriter.WritePropertyName("showStatus");
            jsonWriter.Write(mIsShowStatus.ToString());
            //门窗
            if (doorOrWindowRoot.childCount > 0)
            {
                // Each door or window is written as a nested object whose property name is its ID.
                jsonWriter.WritePropertyName("doorOrWins");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < doorOrWindowRoot.childCount; i++)
                {
                    DoorOrWindow doorOrWin = doorOrWindowRoot.GetChild(i).GetComponent<DoorOrWindow>();

                    jsonWriter.WritePropertyName(doorOrWin.ID);
                    jsonWriter.WriteObjectStart();
                    doorOrWin.SaveJson(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }
        }
        //墙壁读取Json
        public override void LoadJson(LitJson.JsonData jsonData)
        {
            // "thick", "height" and "showStatus" are optional, but both corner IDs are required.
            // The corners must already be registered, because the lookups go straight into the
            // corner setters.
            mLoadFinish = false;
            base.LoadJson(jsonData);
            if (jsonData.Inst_Object.ContainsKey("thick"))
            {
                this.thick = float.Parse(jsonData["thick"].ToString());
            }
            if (jsonData.Inst_Object.ContainsKey("height"))
            {
                this.height = float.Parse(jsonData["height"].ToString());
            }
            if (jsonData.Inst_Object.ContainsKey("showStatus"))
            {
                this.mIsShowStatus = bool.Parse(jsonData["showStatus"].ToString());
            }

            string scornerId = jsonData["startCornerID"].ToString();
            string ecornerId = jsonData["endCornerID"].ToString();

            this.StartCorner = ObjectManager.Instance.FindObject<WallCorner>(scornerId);
            this.EndCorner = ObjectManager.Instance.FindObject<WallCorner>(ecornerId);

            // Each entry creates a door or window with its saved ID and this wall as parent, then
            // loads its fields.
            if (jsonData.Inst_Object.ContainsKey("doorOrWins"))
            {
                foreach (KeyValuePair<string, LitJson.JsonData> kv in jsonData["doorOrWins"].Inst_Object)
                {
                    string doorOrWinID = kv.Key.ToString();
                    LitJson.JsonData doorOrWinData = kv.Value;

                    DoorOrWindow doorOrWin = ObjectManager.Instance.CreateObject<DoorOrWindow>(doorOrWinID, this);
                    doorOrWin.LoadJson(doorOrWinData);
                }
            }
        }
        /// <summary>
        /// Mirrors SaveJson with short keys: "tk", "ht", "sId", "eId", "locPos", "show" and "dws".
        /// It does not run the cleanup of anomalous doors and windows that SaveJson does.
        /// </summary>
        public override void SaveJson_Simplify(LitJson.JsonWriter jsonWriter)
        {
            base.SaveJson_Simplify(jsonWriter);
            //thick和height字段
            if (!this.Thick.Equals(DefaultThick))
            {
                jsonWriter.WritePropertyName("tk");
                jsonWriter.Write(this.Thick.ToString());
            }
            jsonWriter.WritePropertyName("ht");
            jsonWriter.Write(this.Height.ToString());
            //startindex和endindex字段
            jsonWriter.WritePropertyName("sId");
            jsonWriter.Write(this.StartCorner.ID);
            jsonWriter.WritePropertyName("eId");
            jsonWriter.Write(this.EndCorner.ID);


            jsonWriter.WritePropertyName("locPos");
            jsonWriter.Write(StringConverter.ToString(this.transform.localPosition));
            // Visibility is written only when the wall is hidden, so a missing "show" key means
            // visible.
            if (!this.mIsShowStatus)
            {
                jsonWriter.WritePropertyName("show");
                jsonWriter.Write(mIsShowStatus.ToString());
            }
            //门窗
            if (doorOrWindowRoot.childCount > 0)
            {
                jsonWriter.WritePropertyName("dws");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < doorOrWindowRoot.childCount; i++)
                {
                    DoorOrWindow doorOrWin = doorOrWindowRoot.GetChild(i).GetComponent<DoorOrWindow>();

                    jsonWriter.WritePropertyName(doorOrWin.ID);
                    jsonWriter.WriteObjectStart();
                    doorOrWin.SaveJson_Simplify(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }
        }
        //墙壁读取Json
        public override void LoadJson_Simplify(LitJson.JsonData jsonData)
        {
            // Short-key counterpart of LoadJson. When "show" is absent, mIsShowStatus keeps its
            // current value, which is true on a new wall from its field initialiser.
            mLoadFinish = false;
            base.LoadJson_Simplify(jsonData);
            if (jsonData.Inst_Object.ContainsKey("tk"))
            {
                this.thick = float.Parse(jsonData["tk"].ToString());
            }
            if (jsonData.Inst_Object.ContainsKey("ht"))
            {
                this.height = float.Parse(jsonData["ht"].ToString());
            }
            if (jsonData.Inst_Object.ContainsKey("show"))
            {
                this.mIsShowStatus = bool.Parse(jsonData["show"].ToString());
            }
            string scornerId = jsonData["sId"].ToString();
            string ecornerId = jsonData["eId"].ToString();

            this.StartCorner = ObjectManager.Instance.FindObject<WallCorner>(scornerId);
            this.EndCorner = ObjectManager.Instance.FindObject<WallCorner>(ecornerId);

            // "dws" uses the same ID-keyed object layout as "doorOrWins", and each entry is loaded
            // with LoadJson_Simplify.
            if (jsonData.Inst_Object.ContainsKey("dws"))
            {
                foreach (KeyValuePair<string, LitJson.JsonData> kv in jsonData["dws"].Inst_Object)
                {
                    string doorOrWinID = kv.Key.ToString();
                    LitJson.JsonData doorOrWinData = kv.Value;

                    DoorOrWindow doorOrWin = ObjectManager.Instance.CreateObject<DoorOrWindow>(doorOrWinID, this);
                    doorOrWin.LoadJson_Simplify(doorOrWinData);
                }
            }
        }
    }
}
