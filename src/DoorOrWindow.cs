/*
 * Keeps a door or window model attached to a wall. It is placed by its horizontal distance from
 * the wall's start corner and raised by a fraction of the wall height, with a 2D icon for
 * orthographic view and a hidden selection cube for picking. BaseBuild loads the model bundle;
 * while the bundle is not ready, a translucent placeholder shows progress and BundleCallback
 * finishes the setup on completion. Rotations follow a fixed order: FitWall orients the model to
 * the wall, InitOpenOrgDirInfo records that base pose, ResetRotAboutOpenDir returns to it,
 * SetOpenDir applies 180° flips for the chosen direction, and Open or Close turn the leaf pivots
 * by 90°. State is saved through two JSON formats, a decorate parameter object and a memento.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using LitJson;

namespace Dranonor
{
    /// <summary>
    /// 门窗模型新数据类
    /// 门窗的大小会由模型本身决定
    /// </summary>
    public class DoorOrWindow : Placement
    {

        /// <summary>
        /// The first four values are used for a single-leaf model (Controller has one child) and
        /// the last two for a double-leaf model (Controller has two children); SetOpenDir maps each
        /// value to a set of 180° flips.
        /// </summary>
        private enum OpenDir
        {
            TOP_LEFT,
            TOP_RIGHT,
            BOTTOM_LEFT,
            BOTTOM_RIGHT,
            TOP,
            BOTTOM
        }

        /// <summary>
        /// Instances take their initial values from these statics, and the JSON savers omit a field
        /// equal to its default. A loader that finds the key missing keeps the instance's initial
        /// value, so saved data reads back the same only while these statics are unchanged.
        /// </summary>
        public static bool DefaultIsWindow = false;
        public static float DefaultSuspendPercent = 0;
        public static bool DefaultIsClosed = true;
        /// <summary>
        /// 设计这两个变量的原因，以单开门为例子，只有一个扇叶
        /// 扇叶的方向有两种情况，导致开的方向有四种
        /// 先将每个Item的种类按此枚举的序列划分CurOpenDir
        /// 当切换时只需要CurOpenDir ++ 就可以了
        /// </summary>
        private OpenDir[] mSingleOpenDirList = 
        {
            OpenDir.TOP_LEFT,
            OpenDir.TOP_RIGHT,
            OpenDir.BOTTOM_LEFT,
            OpenDir.BOTTOM_RIGHT
        };
        /// <summary>
        /// Double-leaf directions; GetOpenDirByIndex reduces the index modulo this length, while
        /// ChangeOpenDir wraps it to 0 once it reaches the length.
        /// </summary>
        private OpenDir[] mDoubleOpenDirList = 
        {
            OpenDir.TOP,
            OpenDir.BOTTOM
        };
        public static int DefaultOpenDirIndex = 0;
        /// <summary>
        /// Index into mSingleOpenDirList or mDoubleOpenDirList, chosen by the model's leaf count.
        /// _Open, _Close and GetOpenDirByIndex use it directly on the single list, so for a
        /// single-leaf model it must stay in 0–3.
        /// </summary>
        private int mCurOpenDirIndex = DefaultOpenDirIndex;

        /// <summary>
        /// True once InitOpenOrgDirInfo has recorded the base rotations; NotifyParentChanged resets
        /// to them only when this is set, then clears and sets it again around the re-fit.
        /// </summary>
        private bool mInitOrgRot = false;

        //父节点的原始nlocal rot
        private Quaternion mParentOrgRot;
        //打开后，轴的原始rot
        private Quaternion mLeftPivotOrgRot;
        private Quaternion mRightPivotOrgRot;
        //Icon原始rot
        private Quaternion mIconAOrgRot;
        private Quaternion mIconPrefabOrgRot;

        /// <summary>
        /// bundlePrefab的方向，自定义门窗必须向Z轴正向， 官方门窗则由Icon的中线决定
        /// </summary>
        private Quaternion mRot;

        /// <summary>
        /// 此物体所在的墙
        /// </summary>
        private Wall mWall;

        /// <summary>
        /// 图标，用于26全景时候显示
        /// </summary>
        private GameObject mIconA;
        /// <summary>
        /// The "CubeMaster" child of the icon: FitWall scales it to the opening width and wall
        /// thickness, and OnSelect and OnDeselect swap its material.
        /// </summary>
        private GameObject mIconB;
        private Renderer mIconBRender;
        /// <summary>
        /// Icon root instantiated once by InitIcon and parented to this object; FitWall does
        /// nothing while it is null.
        /// </summary>
        private GameObject mIconPrefab;

        /// <summary>
        /// 是否启用选择框的碰撞体
        /// </summary>
        private bool mEnableCollide = false;
        /// <summary>
        /// 与父亲房间起始点的长度
        /// </summary>
        private float mOffSet = 0;
        /// <summary>
        /// 外部的operator可能会改变点的世界坐标，需要记录下来
        /// </summary>
        private Vector3 mPosition;

        /// <summary>
        /// Primitive cube created hidden in Awake. FitWall sizes it to the model with a depth of
        /// 1.5× the wall thickness, OnSelect shows it only in perspective view, and SetPickEnabled
        /// moves it between layers.
        /// </summary>
        private GameObject mSelectCube;
        private Renderer mSelectCubeRender;
        private BoxCollider mSelectCubeCollider;


        public override string Cls
        {
            get { return "DoorOrWindow"; }
        }

        public override int ClsID
        {
            get { return ObjectFactory.CLSID_DOORORWINDOW; }
        }

        public override string TagString
        {
            get
            {
                return "DoorOrWindow";
            }
        }

        /// <summary>
        /// Fraction of the wall height at which the model's base sits; the IsWindow setter forces
        /// it to 0.2.
        /// </summary>
        public float SuspendPercent
        {
            get { return mSuspendPercent; }
        }

        /// <summary>
        /// 悬空高度
        /// </summary>
        public float Suspend
        {
            // Converts the fraction to a height, e.g. wall height 3 and percent 0.2 give 0.6. Both
            // accessors read mWall, so they need a parent wall.
            get
            {
                return mWall.Height * SuspendPercent;
            }
            set { mSuspendPercent = value / mWall.Height; }
        }

        public GameObject IconPrefab { get { return mIconPrefab; } }
        /// <summary>
        /// False after a JSON load or memento restore, meaning Build still has to apply mLoadPos;
        /// Build sets it back to true so the position is applied once.
        /// </summary>
        private bool mInitLoadInfo = true;
        private Vector3 mLoadPos = Vector3.zero;
        private float mSuspendPercent = DefaultSuspendPercent;
        private bool mIsWindow = DefaultIsWindow;
        private bool mClosed = DefaultIsClosed;

        /// <summary>
        /// Stores the flag only; unlike Open and Close, it does not rotate any leaf.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                return mClosed;
            }
            set
            {
                mClosed = value;
            }
        }

        /// <summary>
        /// Setting this does not move the object; Refresh and FitWall place the object from this
        /// value.
        /// </summary>
        public float OffSet
        {
            get { return mOffSet; }
            set { mOffSet = value; }
        }
        /// <summary>
        /// Axis-aligned XZ rectangle covering the opening width and the full wall thickness.
        /// Example: center (0,0,0), wall direction +X, width 1, thickness 0.2 give start (-0.5,0,0)
        /// and end (0.5,0,0), corners at z ±0.1, and Rect(-0.5, -0.1, 1, 0.2).
        /// </summary>
        public Rect Bound
        {
            get
            {
                Vector3 direction = GetEndPos() - GetStartPos();
                direction.Normalize();
                return CalBound(GetOneSideMeshVertices(GetStartPos(), direction),
                    GetOneSideMeshVertices(GetEndPos(), -direction));
            }
        }

        /// <summary>
        /// The setter always records the value, but it recomputes the offset and moves the
        /// transform only when a wall with a start corner exists. The offset is the horizontal
        /// distance, so it is never negative: start corner (1,0,1) and value (4,2,5) give offset 5,
        /// while the transform gets the full value including y.
        /// </summary>
        public Vector3 Position
        {
            get { return this.transform.position; }
            set
            {
                mPosition = value;
                if (mWall != null && mWall.StartCorner != null)
                {
                    Vector3 sp = mWall.StartCorner.Position;
                    sp.y = 0;
                    Vector3 m = value;
                    m.y = 0;
                    mOffSet = (m - sp).magnitude;
                    this.transform.position = mPosition;
                }
            }
        }
        /// <summary>
        /// Falls back to a unit cube until a bundle object is assigned, so GetStartPos, GetEndPos
        /// and Bound use a width of 1 before loading.
        /// </summary>
        public Vector3 Size
        {
            get
            {
                if (bundleObj == null)
                {
                    return new Vector3(1.0f, 1.0f, 1.0f);
                }
                return bundleObj.size;
            }
        }

        /// <summary>
        /// Applies the flag to the selection collider at once if the collider exists.
        /// </summary>
        public bool EnableCollide
        {
            get { return mEnableCollide; }
            set
            {
                mEnableCollide = value;
                if (mSelectCubeCollider != null)
                {
                    mSelectCubeCollider.enabled = mEnableCollide;
                }
            }
        }

        /// <summary>
        /// Reads the Controller child of realObject, so realObject must exist. No Controller or
        /// exactly two children count as double-leaf; any other child count, including zero, counts
        /// as single-leaf.
        /// </summary>
        private bool IsSingleOpen
        {
            get
            {
                Transform doorCtrl = realObject.transform.FindChild("Controller");
                if (doorCtrl == null)
                {
                    return false;
                }
                if (doorCtrl.childCount == 2)
                {
                    return false;
                }
                return true;
            }
        }

        public Quaternion Rot
        {
            get { return mRot; }
            set { mRot = value; }
        }

        /// <summary>
        /// Setting a different id unhooks the bundle callback, clears inited, and destroys the
        /// model, placeholder and icon, so the next Build loads the new bundle from scratch.
        /// Setting the same id does nothing.
        /// </summary>
        public string BundleID
        {
            get { return bundleId; }
            set
            {
                if (!value.Equals(bundleId))
                {
                    if (regBundleCallback && bundleObj != null)
                    {
                        bundleObj.CallbackEvent -= BundleCallback;
                    }
                    bundleId = value;
                    regBundleCallback = false;
                    inited = false;
                    bundleObj = null;
                    Destroy(realObject);
                    Destroy(dumpObject);
                    realObject = null;
                    if (mIconPrefab != null)
                    {
                        Destroy(mIconPrefab);
                        mIconPrefab = null;
                    }
                }
            }
        }

        /// <summary>
        /// Setting true overwrites the suspend percent with 0.2; setting false leaves the percent
        /// as it is. Loaders set this before the saved percent so that the saved value wins.
        /// </summary>
        public bool IsWindow
        {
            get { return mIsWindow; }
            set
            {
                mIsWindow = value;
                if (mIsWindow)
                {
                    mSuspendPercent = 0.2f;
                }
            }
        }
        /// <summary>
        /// Stores the index only; SetOpenDir or ChangeOpenDir must run for the model to follow it.
        /// </summary>
        public int CurOpenDirIndex
        {
            get { return mCurOpenDirIndex; }
            set
            {
                mCurOpenDirIndex = value;
            }
        }

        /// <summary>
        /// Creates the selection cube once as a hidden child using the selected material; the null
        /// check avoids a second cube.
        /// </summary>
        void Awake()
        {
            if (mSelectCube == null)
            {
                mSelectCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                mSelectCube.name = "selectCube";
                mSelectCubeRender = mSelectCube.GetComponent<Renderer>();
                mSelectCubeRender.material = DefaultResources.SeletedMatieral;
                mSelectCube.transform.parent = transform;
                mSelectCubeRender.enabled = false;
                mSelectCubeCollider = mSelectCube.GetComponent<BoxCollider>();
            }
        }

        public override IMemento CreateMemento()
        {
            return new DoorOrWindowMemento(this);
        }

        public override void RestoreMemento(IMemento mem)
        {
            DoorOrWindowMemento pm = mem as DoorOrWindowMemento;
            pm.Restore(this);
        }
       
        /// <summary>
        /// Detaches from the old wall's transform and removes this object from that wall's list;
        /// the old parent is cast to Wall without a check.
        /// </summary>
        protected override void BeforeParentChanged()
        {
            if (parentObject != null)
            {
                this.transform.parent = null;

                Wall parent = parentObject as Wall;
                parent.doorOrWinList.Remove(this);
            }
        }
        /// <summary>
        /// Resets to the recorded base pose first, so the pose re-recorded after re-fitting is not
        /// already flipped or opened. It then joins the new wall and reassigns the position so the
        /// offset is measured from the new wall's start corner. Finally it records the fitted
        /// rotations and resets to them, which leaves the leaves at that base pose.
        /// </summary>
        protected override void NotifyParentChanged()
        {
            if (parentObject == null)
            {
                this.transform.parent = null;
                return;
            }
            if (mInitOrgRot)
            {
                ResetRotAboutOpenDir();
            }
            // Read before reparenting so the same world position can be pushed through the
            // Position setter against the new wall.
            Vector3 tmpPos = this.Position;
            mWall = parentObject as Wall;
            this.transform.parent = mWall.doorOrWindowRoot;
            mWall.doorOrWinList.Add(this);

            mInitOrgRot = false;

            this.Position = tmpPos;
            FitWall();
            if (realObject != null)
            {
                InitOpenOrgDirInfo();
                mInitOrgRot = true;
                ResetRotAboutOpenDir();
            }
        }

        /// <summary>
        /// Unit vector from GetStartPos to GetEndPos, both of which lie along the wall direction.
        /// </summary>
        public Vector3 GetDirection()
        {
            Vector3 dir = GetEndPos() - GetStartPos();
            dir.Normalize();
            return dir;
        }

        /// <summary>
        /// Center minus half the width along the wall, e.g. center (2,0,0), direction (1,0,0),
        /// Size.x 0.9 give (1.55,0,0); GetEndPos mirrors this with a plus sign.
        /// </summary>
        public Vector3 GetStartPos()
        {
            Vector3 dir = mWall.GetDirection();
            Vector3 pos = gameObject.transform.position;
            return pos - dir * Size.x / 2.0f;
        }
        public Vector3 GetEndPos()
        {
            Vector3 dir = mWall.GetDirection();
            Vector3 pos = gameObject.transform.position;
            return pos + dir * Size.x / 2.0f;
        }

        /// <summary>
        /// Puts the object back at the stored offset along the wall from its start corner, so it
        /// follows the wall when the wall moves, then re-fits rotation, icon and cube.
        /// </summary>
        public void Refresh()
        {
            Vector3 curDir = mWall.GetDirection();

            /* 无视Y轴 */
            Util.KeepLocalYAxisIsZero(gameObject);

            this.Position = mWall.StartCorner.Position + curDir * mOffSet;
            FitWall();
        }

        /// <summary>
        /// Each call turns the leaves a further 90°, so callers first return the leaves to the base
        /// pose through SetOpenDir or Close; Build, BundleCallback and ChangeOpenDir do this before
        /// calling Open.
        /// </summary>
        public void Open()
        {
            mClosed = false;
            _Open();
        }
        /// <summary>
        /// Needs realObject, and returns without change if there is no Controller. The turns are
        /// about world up, so they act the same after SetOpenDir has flipped the model 180°.
        /// </summary>
        private void _Open()
        {
            Transform doorCtrl = realObject.transform.FindChild("Controller");
            if (doorCtrl == null)
            {
                return;
            }
            Transform Right = doorCtrl.FindChild("RightPiovt");
            Transform Left = doorCtrl.FindChild("LeftPiovt");
            if (Right != null)
            {
                // Single leaf: the sign comes from the direction; TOP_LEFT and BOTTOM_RIGHT turn
                // the right pivot +90 and the left pivot -90, while TOP_RIGHT and BOTTOM_LEFT do
                // the reverse.
                if (doorCtrl.childCount == 1)
                {
                    switch (mSingleOpenDirList[mCurOpenDirIndex])
                    {
                        case OpenDir.TOP_LEFT:
                            Right.Rotate(Vector3.up, 90, Space.World);
                            break;
                        case OpenDir.TOP_RIGHT:
                            Right.Rotate(Vector3.up, -90, Space.World);
                            break;
                        case OpenDir.BOTTOM_LEFT:
                            Right.Rotate(Vector3.up, -90, Space.World);
                            break;
                        case OpenDir.BOTTOM_RIGHT:
                            Right.Rotate(Vector3.up, 90, Space.World);
                            break;
                    }
                }
                else
                {
                    Right.Rotate(Vector3.up, 90, Space.World);
                }
            }
            if (Left != null)
            {
                if (doorCtrl.childCount == 1)
                {
                    switch (mSingleOpenDirList[mCurOpenDirIndex])
                    {
                        case OpenDir.TOP_LEFT:
                            Left.Rotate(Vector3.up, -90, Space.World);
                            break;
                        case OpenDir.TOP_RIGHT:
                            Left.Rotate(Vector3.up, 90, Space.World);
                            break;
                        case OpenDir.BOTTOM_LEFT:
                            Left.Rotate(Vector3.up, 90, Space.World);
                            break;
                        case OpenDir.BOTTOM_RIGHT:
                            Left.Rotate(Vector3.up, -90, Space.World);
                            break;
                    }
                }
                else
                {
                    Left.Rotate(Vector3.up, -90, Space.World);
                }
            }
        }

        /// <summary>
        /// Exact inverse of Open: every angle in _Close is the negation of the matching one in
        /// _Open, so Open then Close returns the pivots to where they started; a second Close turns
        /// them past the base pose.
        /// </summary>
        public void Close()
        {
            mClosed = true;
            _Close();
        }
        private void _Close()
        {
            Transform doorCtrl = realObject.transform.FindChild("Controller");
            if (doorCtrl == null)
            {
                return;
            }
            Transform Right = doorCtrl.FindChild("RightPiovt");
            Transform Left = doorCtrl.FindChild("LeftPiovt");
            if (Right != null)
            {
                if (doorCtrl.childCount == 1)
                {
                    switch (mSingleOpenDirList[mCurOpenDirIndex])
                    {
                        case OpenDir.TOP_LEFT:
                            Right.Rotate(Vector3.up, -90, Space.World);
                            break;
                        case OpenDir.TOP_RIGHT:
                            Right.Rotate(Vector3.up, 90, Space.World);
                            break;
                        case OpenDir.BOTTOM_LEFT:
                            Right.Rotate(Vector3.up, 90, Space.World);
                            break;
                        case OpenDir.BOTTOM_RIGHT:
                            Right.Rotate(Vector3.up, -90, Space.World);
                            break;
                    }
                }
                else
                {
                    Right.Rotate(Vector3.up, -90, Space.World);
                }
            }
            if (Left != null)
            {
                if (doorCtrl.childCount == 1)
                {
                    switch (mSingleOpenDirList[mCurOpenDirIndex])
                    {
                        case OpenDir.TOP_LEFT:
                            Left.Rotate(Vector3.up, 90, Space.World);
                            break;
                        case OpenDir.TOP_RIGHT:
                            Left.Rotate(Vector3.up, -90, Space.World);
                            break;
                        case OpenDir.BOTTOM_LEFT:
                            Left.Rotate(Vector3.up, -90, Space.World);
                            break;
                        case OpenDir.BOTTOM_RIGHT:
                            Left.Rotate(Vector3.up, 90, Space.World);
                            break;
                    }
                }
                else
                {
                    Left.Rotate(Vector3.up, 90, Space.World);
                }
            }
        }

        /// <summary>
        /// Runs only once, while the icon is missing and the model exists, because it needs
        /// IsSingleOpen to choose between the single and double icon prefab. The icon sits 0.2
        /// above the wall top and starts active only when the main camera is orthographic. The
        /// selection cube is re-parented and centered here too.
        /// </summary>
        private void InitIcon()
        {
            if (mIconPrefab == null && realObject != null)
            {
                if (IsSingleOpen)
                {
                    mIconPrefab = GameObject.Instantiate(DefaultResources.DoorOrWinSingleIconPrefab);
                    mIconA = mIconPrefab.transform.FindChild("SingleA").gameObject;
                    mIconB = mIconPrefab.transform.FindChild("CubeMaster").gameObject;
                }
                else
                {
                    mIconPrefab = GameObject.Instantiate(DefaultResources.DoorOrWinDoubleIconPrefab);
                    mIconA = mIconPrefab.transform.FindChild("DoubleA").gameObject;
                    mIconB = mIconPrefab.transform.FindChild("CubeMaster").gameObject;
                }
                mIconBRender = mIconB.GetComponent<Renderer>();
                mIconPrefab.transform.position = gameObject.transform.position + new Vector3(0, mWall.Height + 0.2f, 0);
                mIconPrefab.transform.rotation = gameObject.transform.rotation;
                mIconPrefab.transform.parent = transform;
                mSelectCube.transform.parent = transform;
                mIconPrefab.SetActive(Global.mainCamera.orthographic);
                mSelectCube.transform.localPosition = Vector3.zero;
            }
        }
        /// <summary>
        /// Does nothing until InitIcon has run. Otherwise it overwrites the rotation of the model
        /// and icon with the wall-facing one, which discards any SetOpenDir flip; callers therefore
        /// run it before InitOpenOrgDirInfo and SetOpenDir.
        /// </summary>
        private void FitWall()
        {
            if (mIconPrefab != null)
            {
                Vector3 dir = mWall.GetDirection();
                Vector3 point = mWall.StartCorner.Position;
                gameObject.transform.position = point + dir * mOffSet;
                // The horizontal normal of the wall: direction (1,0,0) gives Cross = (0,0,1) and
                // an identity rotation. A vertical direction gives zero, and the identity fallback
                // avoids LookRotation with a zero vector.
                Vector3 vecCross = Vector3.Cross(dir, Vector3.up);
                Quaternion targetRot = Quaternion.identity;
                if (!vecCross.Equals(Vector3.zero))
                {
                    targetRot = Quaternion.LookRotation(vecCross);
                }
                mIconPrefab.transform.rotation = targetRot;
                mIconPrefab.transform.position = gameObject.transform.position + new Vector3(0, mWall.Height+0.2f, 0);

                Vector3 bundleSize = bundleObj.size;
                // The icon cube spans the wall thickness plus 0.2, so it stands out past both
                // faces of the wall.
                float inc = mWall.Thick + 0.2f;
                mIconB.transform.localScale = new Vector3(bundleSize.x, inc, bundleSize.y);
                mIconA.transform.localScale = new Vector3(bundleSize.x, bundleSize.x, 1);
                mSelectCube.transform.rotation = targetRot;
                bundleSize.z = mWall.Thick * 1.5f;
                mSelectCube.transform.localScale = bundleSize;
                // Centers the cube on the raised model: wall height 3, percent 0.2 and model
                // height 1.2 give y = 0.6 + 0.6 = 1.2, while the model's base goes to y = 0.6.
                mSelectCube.transform.localPosition = new Vector3(0, bundleSize.y / 2 + mWall.Height * SuspendPercent, 0);
                if (realObject != null)
                {
                    realObject.transform.rotation = targetRot;
                    Vector3 pos = realObject.transform.localPosition;
                    pos.y = mWall.Height * SuspendPercent;
                    realObject.transform.localPosition = pos;
                }
            }
        }

        /// <summary>
        /// Snapshot of the editable settings, read back by SetDecorateParam.
        /// </summary>
        public DoorOrWinDecorateParam GetDecorateParam()
        {
            DoorOrWinDecorateParam param = new DoorOrWinDecorateParam();
            param.IsClosed = IsClosed;
            param.OpenDirIndex = mCurOpenDirIndex;
            param.SuspendPercent = SuspendPercent;
            param.IsWindow = IsWindow;
            param.BundleID = BundleID;
            return param;
        }

        /// <summary>
        /// Writes the fields directly, so IsWindow does not force 0.2 here and nothing is rotated
        /// or re-fitted. Only BundleID goes through its setter, which tears down the model when the
        /// id differs, so a later Build is needed to show the result.
        /// </summary>
        public void SetDecorateParam(DoorOrWinDecorateParam param)
        {
            mClosed = param.IsClosed;
            mCurOpenDirIndex = param.OpenDirIndex;
            mSuspendPercent = param.SuspendPercent;
            mIsWindow = param.IsWindow;
            BundleID = param.BundleID;
        }

        /// <summary>
        /// 用于改变是否能够被射线检测到
        /// </summary>
        /// <param name="bEnable"></param>
        public override void SetPickEnabled(bool bEnable)
        {
            // Layer 0 is Unity's Default layer and layer 2 its Ignore Raycast layer, so only the
            // selection cube's pickability changes; the flag is read after the base call has run.
            base.SetPickEnabled(bEnable);
            if (isPickEnabled)
            {
                mSelectCube.layer = 0;
            }
            else
            {
                mSelectCube.layer = 2;
            }
        }
        /// <summary>
        /// 物体被选中的时候添加效果
        /// </summary>
        public void SetColor(Color color)
        {
            // Tints every material on this object's own renderer and, once the icon exists, on the
            // icon cube.
            Renderer rend = GetComponent<Renderer>();
            if (rend != null)
            {
                Material[] matArry = rend.materials;
                for (int i = 0; i < matArry.Length; i++)
                {
                    matArry[i].color = color;
                }
            }
            if (mIconPrefab != null)
            {
                rend = mIconB.GetComponent<Renderer>();
                if (rend != null)
                {
                    Material[] matArry = rend.materials;
                    for (int i = 0; i < matArry.Length; i++)
                    {
                        matArry[i].color = color;
                    }
                }
            }
        }

        /// <summary>
        /// Icon visibility follows the flag directly and ignores whether the camera is
        /// orthographic.
        /// </summary>
        public void Show(bool flag)
        {
            base.Show(flag);
            if (mIconPrefab != null)
            {
                mIconPrefab.SetActive(flag);
            }
        }

        /// <summary>
        /// Swaps between the 3D model and the 2D icon only after a successful build with a model
        /// present. It then reapplies selection visuals, since OnSelect and OnDeselect check the
        /// camera mode.
        /// </summary>
        public void Switch3D(bool flag)
        {
            if (inited)
            {
                if (flag)
                {
                    if (realObject)
                    {
                        realObject.SetActive(true);
                        mIconPrefab.SetActive(false);
                    }
                }
                else
                {
                    if (realObject)
                    {
                        realObject.SetActive(false);
                        mIconPrefab.SetActive(true);
                    }
                }
            }
            if (selected)
            {
                OnSelect();
            }
            else
            {
                OnDeselect();
            }
        }

        /// <summary>
        /// Progress raises the placeholder alpha from 0.15 to 0.9, e.g. prog 0.5 gives 0.525; Error
        /// tints it red the same way. Complete replaces the placeholder with the model and then
        /// runs the same chain as Build: icon, wall fit, base-pose record, open direction, and Open
        /// when not closed.
        /// </summary>
        protected override void BundleCallback(BundleState state, float prog, string msg)
        {
            if (state == BundleState.Progress)
            {
                Color color = bundleObj.color;
                color.a = 0.15f + prog * 0.75f;
                dumpMaterial.color = color;
            }
            else if (state == BundleState.Complete)
            {
                if (dumpObject)
                {
                    Destroy(dumpObject);
                    dumpObject = null;
                }
                if (bundleObj.contentType == BundleContentType.ParameterizedPrefab)
                {
                    SetupPrefabObject();
                }
                InitIcon();
                FitWall();
                InitOpenOrgDirInfo();
                // Reassigns the current pick flag through the property so the pick state is
                // applied again after the model is created.
                PickEnabled = isPickEnabled;
                SetOpenDir(GetOpenDirByIndex(mCurOpenDirIndex));
                if (!IsClosed)
                {
                    Open();
                }
                if (selected)
                {
                    OnSelect();
                }
            }
            else if (state == BundleState.Error)
            {
                Color color = Color.red;
                color.a = 0.15f + prog * 0.75f;
                dumpMaterial.color = color;
            }
        }

        /// <summary>
        /// In orthographic view the selected material on the icon cube marks the selection, and the
        /// 3D selection cube stays hidden.
        /// </summary>
        public override void OnSelect()
        {
            if (mIconBRender != null)
            {
                mIconBRender.material = DefaultResources.SeletedMatieral;
            }
            selected = true;
            if (!Global.mainCamera.orthographic)
            {
                mSelectCubeRender.enabled = true;
            }
        }
        public override void OnDeselect()
        {
            if (mIconBRender != null)
            {
                mIconBRender.material = DefaultResources.WallLoadingMaterial;
            }
            selected = false;
            if (!Global.mainCamera.orthographic)
            {
                mSelectCubeRender.enabled = false;
            }
        }

        /// <summary>
        /// Runs once per successful init. If the bundle is unknown it shows a placeholder and
        /// leaves inited false so a later Build retries. If the bundle is not ready it requests it
        /// once, subscribes BundleCallback and shows the placeholder, but still marks inited; the
        /// model then arrives through the callback.
        /// </summary>
        private void BaseBuild()
        {
            if (inited)
            {
                return;
            }
            if (bundleObj == null)
            {
                BundleObj bo = BundleLibrary.Instance.FindOrCreateBundleObj(bundleId, BundleContentType.ParameterizedPrefab);
                if (bo == null)
                {
                    Debug.LogWarning(bundleId + " not found in BundleLibrary!");
                    SetupDumpObject();
                    inited = false;
                    return;
                }
                bundleObj = bo;
            }
            if (!bundleObj.ready)
            {
                if (!bundleObj.request)
                {
                    BundleLibrary.Instance.AddBundleRequest(bundleId);
                }
                bundleObj.CallbackEvent += BundleCallback;
                regBundleCallback = true;
                SetupDumpObject();
            }
            else
            {
                if (dumpObject)
                {
                    Destroy(dumpObject);
                    dumpObject = null;
                }
                if (bundleObj.contentType == BundleContentType.ParameterizedPrefab)
                {
                    SetupPrefabObject();
                }
            }
            inited = true;
        }

        /// <summary>
        /// Resets to the base pose, applies any pending loaded position once, and loads. After
        /// FitWall it records the fitted base pose, then applies the open direction and opens if
        /// needed. While the bundle is still loading, realObject is null and BundleCallback does
        /// the model steps later.
        /// </summary>
        public override void Build()
        {
            ResetRotAboutOpenDir();
            if (!mInitLoadInfo)
            {
                mInitLoadInfo = true;
                // Goes through the Position setter, so the wall must already be the parent for the
                // offset to be computed.
                Position = mLoadPos;
            }
            BaseBuild();
            InitIcon();
            FitWall();
            if (realObject != null)
            {
                InitOpenOrgDirInfo();
            }

            if (realObject != null)
            {
                if (!mInitOrgRot)
                {
                    InitOpenOrgDirInfo();
                    mInitOrgRot = true;
                }
                SetOpenDir(GetOpenDirByIndex(mCurOpenDirIndex));
                if (!IsClosed)
                {
                    Open();
                }
            }
        }

        /// <summary>
        /// 重置实例化物体的旋转方便后续计算
        /// </summary>
        private void ResetRotAboutOpenDir()
        {
            // Without a model, or a model without a Controller, nothing is reset.
            if (realObject == null)
            {
                return;
            }
            Transform ctrl = realObject.transform.FindChild("Controller");
            // Restores the model, both pivots, icon A and the icon root to the rotations
            // InitOpenOrgDirInfo recorded, so later flips and 90° turns start from the same pose.
            if (ctrl)
            {
                realObject.transform.localRotation = mParentOrgRot;
                Transform pivot_left=ctrl.FindChild("LeftPiovt");
                Transform pivot_right=ctrl.FindChild("RightPiovt");
                if (pivot_left != null)
                {
                    pivot_left.localRotation = mLeftPivotOrgRot;
                }
                if (pivot_right != null)
                {
                    pivot_right.localRotation = mRightPivotOrgRot;
                }
                mIconA.transform.localRotation = mIconAOrgRot;
                mIconPrefab.transform.localRotation = mIconPrefabOrgRot;
            }
        }

        /// <summary>
        /// 实例化初始化后初始化记录以实例化物体的初始旋转信息
        /// </summary>
        private void InitOpenOrgDirInfo()
        {
            // Must run while the model is in its fitted, closed, unflipped pose, because every
            // later reset returns to whatever is recorded here. It needs the icon to exist
            // whenever a Controller is found.
            Transform ctrl = realObject.transform.FindChild("Controller");
            if (ctrl != null)
            {
                mParentOrgRot = realObject.transform.localRotation;
                Transform pivot_left = ctrl.FindChild("LeftPiovt");
                Transform pivot_right = ctrl.FindChild("RightPiovt");
                if (pivot_left != null)
                {
                    mLeftPivotOrgRot = pivot_left.localRotation;
                }
                if (pivot_right != null)
                {
                    mRightPivotOrgRot = pivot_right.localRotation;
                }
                mIconAOrgRot = mIconA.transform.localRotation;
                mIconPrefabOrgRot = mIconPrefab.transform.localRotation;
            }
        }


        /// <summary>
        /// The result comes from mCurOpenDirIndex. Double leaf: index 3 gives 3 % 2 = 1, which is
        /// BOTTOM. Single leaf: the index is used unchanged. No Controller or any other child count
        /// gives TOP.
        /// </summary>
        private OpenDir GetOpenDirByIndex(int index)
        {
            Transform ctrl = realObject.transform.FindChild("Controller");
            OpenDir dir = OpenDir.TOP;
            if (ctrl != null)
            {
                if (ctrl.childCount == 2)
                {
                    dir = mDoubleOpenDirList[mCurOpenDirIndex % mDoubleOpenDirList.Length];
                }
                if (ctrl.childCount == 1)
                {
                    dir = mSingleOpenDirList[mCurOpenDirIndex];
                }
            }
            return dir;
        }



        /// <summary>
        /// 根据图标和预制体的初始化角度进行方向上的调整
        /// </summary>
        /// <param name="dir"></param>
        private void SetOpenDir(OpenDir dir)
        {
            // Resets first so the 180° flips do not build up across calls.
            ResetRotAboutOpenDir();
            switch (dir)
            {
                // TOP and TOP_LEFT are the recorded base pose and need no flip.
                case OpenDir.TOP:
                    break;
                case OpenDir.BOTTOM:
                    realObject.transform.Rotate(Vector3.up, 180, Space.World);
                    mIconPrefab.transform.Rotate(Vector3.up, 180, Space.World);
                    break;
                case OpenDir.TOP_LEFT:
                    break;
                case OpenDir.TOP_RIGHT:
                    mIconA.transform.Rotate(Vector3.up, 180, Space.World);
                    realObject.transform.Rotate(Vector3.up, 180, Space.World);
                    break;
                // Icon A is a direct child of the icon root, so these two turns about the same
                // world axis cancel for icon A: it keeps its facing while the rest of the icon is
                // turned around.
                case OpenDir.BOTTOM_LEFT:
                    mIconA.transform.Rotate(Vector3.up, 180, Space.World);
                    mIconPrefab.transform.Rotate(Vector3.up, 180, Space.World);
                    break;
                // A -180 turn about the vertical axis lands on the same orientation as +180.
                case OpenDir.BOTTOM_RIGHT:
                    mIconPrefab.transform.Rotate(Vector3.up, -180, Space.World);
                    realObject.transform.Rotate(Vector3.up, 180, Space.World);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Advances to the next direction and wraps, e.g. double leaf 1 → 2 → 0 and single leaf 3 →
        /// 4 → 0. SetOpenDir returns the leaves to the base pose, so an open door is opened again
        /// afterwards. Needs a loaded model.
        /// </summary>
        public void ChangeOpenDir()
        {
            OpenDir dir=OpenDir.TOP;
            if (!IsSingleOpen)
            {
                mCurOpenDirIndex++;
                if (mCurOpenDirIndex >= mDoubleOpenDirList.Length)
                {
                    mCurOpenDirIndex = 0;
                }
                dir = mDoubleOpenDirList[mCurOpenDirIndex];
            }
            else
            {
                mCurOpenDirIndex++;
                if (mCurOpenDirIndex == mSingleOpenDirList.Length)
                {
                    mCurOpenDirIndex = 0;
                }
                dir = mSingleOpenDirList[mCurOpenDirIndex];
            }
            SetOpenDir(dir);
            if (!mClosed)
            {
                Open();
            }
        }

        /// <summary>
        /// 获取墙两侧的两个顶点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="dir"></param>
        private Vector3[] GetOneSideMeshVertices(Vector3 point, Vector3 dir)
        {
            // Offsets the point by half the wall thickness to each side along the horizontal
            // normal Cross(up, dir); with dir (1,0,0) the normal is (0,0,-1), giving z -0.1 and z
            // +0.1 for thickness 0.2.
            dir.Normalize();
            float thick = mWall.Thick / 2;
            Vector3 backDir = Vector3.Cross(Vector3.up, dir);
            backDir.Normalize();
            Vector3 foreDir = -backDir;

            Vector3[] vertices = new Vector3[2];
            vertices.SetValue(point + thick * backDir, 0);
            vertices.SetValue(point + thick * foreDir, 1);

            return vertices;
        }

        /// <summary>
        /// 计算bound范围
        /// </summary>
        /// <param name="startPoints"></param>
        /// <param name="endPoints"></param>
        /// <returns></returns>
        private Rect CalBound(Vector3[] startPoints, Vector3[] endPoints)
        {
            // Both corners start at the first start point and are widened by every point; x and z
            // are tracked separately, giving min and max on each axis.
            Vector3 firstPts = startPoints[0];
            Vector3 secondPts = startPoints[0];
            for (int i = 0; i < startPoints.Length; ++i)
            {
                //min
                if (startPoints[i].x < firstPts.x)
                {
                    firstPts.x = startPoints[i].x;
                }
                else if (startPoints[i].x > secondPts.x)
                {
                    secondPts.x = startPoints[i].x;
                }
                if (startPoints[i].z < firstPts.z)
                {
                    firstPts.z = startPoints[i].z;
                }
                else if (startPoints[i].z > secondPts.z)
                {
                    secondPts.z = startPoints[i].z;
                }
            }
            for (int i = 0; i < endPoints.Length; ++i)
            {
                if (endPoints[i].x < firstPts.x)
                {
                    firstPts.x = endPoints[i].x;
                }
                else if (endPoints[i].x > secondPts.x)
                {
                    secondPts.x = endPoints[i].x;
                }
                if (endPoints[i].z < firstPts.z)
                {
                    firstPts.z = endPoints[i].z;
                }
                else if (endPoints[i].z > secondPts.z)
                {
                    secondPts.z = endPoints[i].z;
                }
            }
            float width = secondPts.x - firstPts.x;
            float height = secondPts.z - firstPts.z;
            return new Rect(firstPts.x, firstPts.z, width, height);
        }

        /// <summary>
        /// Does nothing unless a build has succeeded. It destroys the placeholder, model and icon,
        /// unhooks the bundle callback and leaves the wall, but keeps the selection cube for a
        /// rebuild. The parent is cast to Wall without a check.
        /// </summary>
        public override void Clear()
        {
            if (!inited)
            {
                return;
            }
            if (dumpObject)
            {
                Destroy(dumpObject);
                dumpObject = null;
            }
            if (realObject)
            {
                Destroy(realObject);
                realObject = null;
            }
            if (regBundleCallback)
            {
                bundleObj.CallbackEvent -= BundleCallback;
            }
            inited = false;

            Wall parent = parentObject as Wall;
            this.transform.parent = null;
            parent.doorOrWinList.Remove(this);
            if (mIconPrefab != null)
            {
                Object.Destroy(mIconPrefab);
                mIconPrefab = null;
            }
        }

        public override BaseObject Clone(string cloneId)
        {
            return this.Clone(cloneId, ParentObject);
        }
        /// <summary>
        /// Copies the settings onto a new object under the given parent without building it. The
        /// suspend percent is not copied, so the copy gets 0.2 if it is a window and the default
        /// otherwise; Position is set before OffSet, which then overwrites the offset computed by
        /// the setter.
        /// </summary>
        public override BaseObject Clone(string cloneId, BaseObject parentObj)
        {
            DoorOrWindow window = ObjectManager.Instance.CreateObject<DoorOrWindow>(cloneId, parentObj);
            window.BundleID = bundleId;
            window.Position = this.Position;
            window.pos = this.transform.localPosition;
            window.transform.localRotation = this.transform.localRotation;
            window.OffSet = mOffSet;
            window.IsWindow = IsWindow;
            window.mClosed = IsClosed;
            window.mCurOpenDirIndex = mCurOpenDirIndex;
            return window;
        }

        /// <summary>
        /// True when there is no parent or the parent carries the "Finish" tag.
        /// </summary>
        public bool IsExpection()
        {
            if (ParentObject == null)
            {
                return true;
            }
            if (ParentObject.CompareTag("Finish"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The rotation test uses the world rotation but writes the local one. Position is written
        /// in world coordinates, and optional fields appear only when they differ from the static
        /// defaults. Booleans are written as "True"/"False" text and the suspend percent with three
        /// decimals in invariant culture, e.g. 0.12345 becomes "0.123".
        /// </summary>
        public override void SaveJson(JsonWriter jsonWriter)
        {
            jsonWriter.WritePropertyName("name");
            jsonWriter.Write(this.name);
            jsonWriter.WritePropertyName("cls");
            jsonWriter.Write("DoorOrWindow");

            if (!transform.rotation.Equals(Quaternion.identity))
            {
                jsonWriter.WritePropertyName("rot");
                jsonWriter.Write(StringConverter.ToString(transform.localRotation));
            }

            if (transform.localScale != Vector3.one)
            {
                jsonWriter.WritePropertyName("scl");
                jsonWriter.Write(StringConverter.ToString(transform.localScale));
            }

            jsonWriter.WritePropertyName("bundleId");
            jsonWriter.Write(bundleId);
            jsonWriter.WritePropertyName("pos");
            jsonWriter.Write(StringConverter.ToString(Position));
            if (!IsWindow.Equals(DefaultIsWindow))
            {
                jsonWriter.WritePropertyName("isWindow");
                jsonWriter.Write(IsWindow.ToString());
            }
            if (!IsClosed.Equals(DefaultIsClosed))
            {
                jsonWriter.WritePropertyName("isClosed");
                jsonWriter.Write(IsClosed.ToString());
            }
            if (!mCurOpenDirIndex.Equals(DefaultOpenDirIndex))
            {
                jsonWriter.WritePropertyName("openDirIndex");
                jsonWriter.Write(mCurOpenDirIndex.ToString());
            }
            if (!mSuspendPercent.Equals(DefaultSuspendPercent))
            {
                jsonWriter.WritePropertyName("suspendPercent");
                jsonWriter.Write(mSuspendPercent.ToString("F3", CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// The position is kept in mLoadPos for Build, because placing it needs the parent wall.
        /// IsWindow is read before the suspend percent so a saved percent overrides the 0.2 the
        /// setter forces; missing keys leave the initial values.
        /// </summary>
        public override void LoadJson(JsonData jsonData)
        {
            base.LoadJson(jsonData);

            mLoadPos = StringConverter.ParseVector3(jsonData["pos"].ToString());
            mInitLoadInfo = false;
            if (jsonData.Inst_Object.ContainsKey("isWindow"))
            {
                IsWindow = bool.Parse(jsonData["isWindow"].ToString());
            }
            if (jsonData.Inst_Object.ContainsKey("isClosed"))
            {
                mClosed = bool.Parse(jsonData["isClosed"].ToString());
            }
            if (jsonData.Inst_Object.ContainsKey("openDirIndex"))
            {
                mCurOpenDirIndex = int.Parse(jsonData["openDirIndex"].ToString());
            }
            if (jsonData.Inst_Object.ContainsKey("suspendPercent"))
            {
                mSuspendPercent = float.Parse(jsonData["suspendPercent"].ToString(), CultureInfo.InvariantCulture);
            }
        }


        /// <summary>
        /// Compact form of SaveJson with short keys and no name or class; the bundle id is replaced
        /// by its index in the scene loader's used-bundle table.
        /// </summary>
        public override void SaveJson_Simplify(JsonWriter jsonWriter)
        {
            if (!transform.rotation.Equals(Quaternion.identity))
            {
                jsonWriter.WritePropertyName("rot");
                jsonWriter.Write(StringConverter.ToString(transform.localRotation));
            }

            if (transform.localScale != Vector3.one)
            {
                jsonWriter.WritePropertyName("scl");
                jsonWriter.Write(StringConverter.ToString(transform.localScale));
            }

            jsonWriter.WritePropertyName("bIdx");
            jsonWriter.Write(SceneLoader.Instance.GetUsedIndexByBundleId(bundleId));
            jsonWriter.WritePropertyName("pos");
            jsonWriter.Write(StringConverter.ToString(Position));
            if (!IsWindow.Equals(DefaultIsWindow))
            {
                jsonWriter.WritePropertyName("isWin");
                jsonWriter.Write(IsWindow.ToString());
            }
            if (!IsClosed.Equals(DefaultIsClosed))
            {
                jsonWriter.WritePropertyName("closed");
                jsonWriter.Write(IsClosed.ToString());
            }
            if (!mCurOpenDirIndex.Equals(DefaultOpenDirIndex))
            {
                jsonWriter.WritePropertyName("dirIdx");
                jsonWriter.Write(mCurOpenDirIndex.ToString());
            }
            if (!mSuspendPercent.Equals(DefaultSuspendPercent))
            {
                jsonWriter.WritePropertyName("susPer");
                jsonWriter.Write(mSuspendPercent.ToString("F3", CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Rotation and scale go into the base rot and scl fields rather than the transform. The
        /// bundle id is written to the field directly, which skips the teardown in the BundleID
        /// setter; field order matches LoadJson.
        /// </summary>
        public override void LoadJson_Simplify(JsonData jsonData)
        {
            if (jsonData.Inst_Object.ContainsKey("rot"))
            {
                rot = StringConverter.ParseQuaternion(jsonData["rot"].ToString());
            }
            if (jsonData.Inst_Object.ContainsKey("scl"))
            {
                scl = StringConverter.ParseVector3(jsonData["scl"].ToString());
            }
            bundleId = SceneLoader.Instance.GetBundleIdByUsedIndex(int.Parse(jsonData["bIdx"].ToString()));
            mLoadPos = StringConverter.ParseVector3(jsonData["pos"].ToString());
            mInitLoadInfo = false;
            if (jsonData.Inst_Object.ContainsKey("isWin"))
            {
                IsWindow = bool.Parse(jsonData["isWin"].ToString());
            }
            if (jsonData.Inst_Object.ContainsKey("closed"))
            {
                mClosed = bool.Parse(jsonData["closed"].ToString());
            }
            if (jsonData.Inst_Object.ContainsKey("dirIdx"))
            {
                mCurOpenDirIndex = int.Parse(jsonData["dirIdx"].ToString());
            }
            if (jsonData.Inst_Object.ContainsKey("susPer"))
            {
                mSuspendPercent = float.Parse(jsonData["susPer"].ToString(), CultureInfo.InvariantCulture);
            }
        }
        
        /// <summary>
        /// Undo snapshot holding ids, name, bundle, world position and settings; the capturing
        /// constructor needs a parent object.
        /// </summary>
        public class DoorOrWindowMemento : IMemento
        {
            private string _parentId;
            protected string _id;
            private string _name, _bundleId;
            private Vector3 mPos;
            private bool isWindow;
            private int openDirIndex;
            private float suspendPercent;
            /// <summary>
            /// Starts true so a deserialized memento without a "closed" key reads as closed.
            /// </summary>
            private bool mIsClosed = true;
            public DoorOrWindowMemento() { }
            public DoorOrWindowMemento(DoorOrWindow m)
            {
                _id = m.ID;
                _parentId = m.ParentObject.ID;
                _name = m.name;
                _bundleId = m.bundleId;
                mPos = m.Position;
                isWindow = m.IsWindow;
                openDirIndex = m.mCurOpenDirIndex;
                suspendPercent = m.SuspendPercent;
                mIsClosed = m.IsClosed;
            }
            public string GetID()
            {
                return _id;
            }
            public string GetParentID()
            {
                return _parentId;
            }
            public string MementoType()
            {
                return "DoorOrWindow";
            }

            /// <summary>
            /// The suspend percent and position are always written. The optional keys are compared
            /// with the fixed values false, true and 0 rather than the static Default fields.
            /// </summary>
            public void SerializeToJson(JsonWriter jsonWriter)
            {
                jsonWriter.WritePropertyName("type");
                jsonWriter.Write(ObjectFactory.CLSID_DOORORWINDOW);
                jsonWriter.WritePropertyName("id");
                jsonWriter.Write(_id);
                jsonWriter.WritePropertyName("name");
                jsonWriter.Write(_name);
                jsonWriter.WritePropertyName("bID");
                jsonWriter.Write(_bundleId);
                jsonWriter.WritePropertyName("pID");
                jsonWriter.Write(_parentId);
                jsonWriter.WritePropertyName("susPer");
                jsonWriter.Write(suspendPercent);
                jsonWriter.WritePropertyName("pos");
                jsonWriter.Write(StringConverter.ToString(mPos));
                if (isWindow)
                {
                    jsonWriter.WritePropertyName("isWin");
                    jsonWriter.Write(isWindow.ToString());
                }
                if (!mIsClosed)
                {
                    jsonWriter.WritePropertyName("closed");
                    jsonWriter.Write(mIsClosed.ToString());
                }
                if (openDirIndex != 0)
                {
                    jsonWriter.WritePropertyName("dirIdx");
                    jsonWriter.Write(openDirIndex);
                }
            }

            /// <summary>
            /// "id", "name", "bID", "pID", "pos" and "susPer" must be present; missing optional
            /// keys keep the field's current value.
            /// </summary>
            public void DeseriallizeFromJson(JsonData jsonData)
            {
                _id = jsonData["id"].ToString();
                _name = jsonData["name"].ToString();
                _bundleId = jsonData["bID"].ToString();
                _parentId = jsonData["pID"].ToString();
                mPos = StringConverter.ParseVector3(jsonData["pos"].ToString());
                suspendPercent = float.Parse(jsonData["susPer"].ToString(), CultureInfo.InvariantCulture);
                if (jsonData.ContainsKey("isWin"))
                {
                    isWindow = bool.Parse(jsonData["isWin"].ToString());
                }
                if (jsonData.ContainsKey("closed"))
                {
                    mIsClosed = bool.Parse(jsonData["closed"].ToString());
                }
                if (jsonData.ContainsKey("dirIdx"))
                {
                    openDirIndex = int.Parse(jsonData["dirIdx"].ToString());
                }
            }

            /// <summary>
            /// Writes the bundle id field without the BundleID setter's teardown and attaches to
            /// the parent wall only when none is set. The position goes through mLoadPos, so the
            /// next Build places the object; IsWindow comes before the suspend percent so the
            /// stored percent wins. Nothing is rebuilt here.
            /// </summary>
            public void Restore(DoorOrWindow pm)
            {
                pm.name = this._name;
                pm.bundleId = this._bundleId;
                if (pm.mWall == null)
                {
                    Wall wall = ObjectManager.Instance.FindObject<Wall>(_parentId);
                    pm.ParentObject = wall;
                }
                pm.mLoadPos = mPos;
                pm.mInitLoadInfo = false;
                pm.IsWindow = isWindow;
                pm.mCurOpenDirIndex = openDirIndex;
                pm.mSuspendPercent = suspendPercent;
                pm.IsClosed = mIsClosed;
            }
        }
    }
}
