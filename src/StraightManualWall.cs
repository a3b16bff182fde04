/*
 * Builds and keeps up to date the 3D mesh of one straight wall between its start and end corners:
 * textured right and left faces, a top, an optional bottom, two end faces and two shadow
 * triangles. Build runs the chain in order: CalPosInfo turns the corners into local path points,
 * CalEachSideLen measures each face, CalRepeatUV derives texture tiling, CalBasePoints lays out
 * the box outline, FillMesh writes vertices, UVs and normals, and InitMaterial assigns the three
 * submesh materials. The face texture setters fetch bundles and may subscribe load callbacks,
 * which Clear removes. InitSimpleCornersAndWalls splits the wall into sub walls around each door
 * or window, passing UV fractions so the texture runs on across the pieces. Decorate params,
 * mementos and two JSON formats carry the wall's settings for copying, undo and saving.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor
{
	/// <summary>
	/// 直线墙类
	/// </summary>
	public class StraightManualWall : Wall
	{
		//墙体默认的材质球ID
		public static string DefaultWallBundleID = "81FDB96B43D441C5B3C650BFA2B76CD4";
		//墙体默认的材质球名
		public static string DefaultWallBundleObjTitle = "默认白墙";
		//默认使用阴影
		public static bool DefaultUseShadow = false;
		//默认使用左阴影
		public static bool DefaultEnableLeftShadow = true;
		//阴影默认厚度比例
		public static float DefaultShadowThickFac = 2.4f;
		//默认使用右阴影
		public static bool DefaultEnableRightShadow = true;
		//表面UV纹理长宽系数
		public static float[] DefaultUVMultiple = new float[] { 1.0f, 1.0f };
		/// <summary>
		/// Local-space outline filled by CalBasePoints: 4 to 7 are the bottom corners (right start,
		/// left start, left end, right end), 0 to 3 the same corners raised by Height, and 8 and 9
		/// the path start and end at Height.
		/// </summary>
		protected Vector3[] mBasePoints;
		protected MeshRenderer mMeshRender;
		protected MeshFilter mMeshFilter;
		protected Collider mBoxCollider;//墙体鼠标碰撞区域
		/// <summary>
		/// Mesh buffers allocated with 42 slots by FillMesh and reused on every rebuild, so the
		/// mesh never has to resize them.
		/// </summary>
		protected Vector3[] mMeshVertices;
		protected Vector3[] mMeshNormals;
		protected Vector2[] mMeshUV;
		protected Vector2[] mMeshLightUV;

		protected int mVertexCount = 36;
		protected Vector3[] mSelfPathPoints;
		/// <summary>
		/// Optional outline corners that override the computed ones, in the order right start, left
		/// start, left end, right end; a slot that is approximately zero means "derive it from the
		/// path and thickness".
		/// </summary>
		protected Vector3[] mCornersVertices;
		protected GameObject mSelectCube;		//选中时会显示的Cube
		protected Renderer mSelectCubeRender;
		/// <summary>
		/// One material per submesh: slot 0 is the right face, slot 1 the left face, slot 2 every
		/// other face.
		/// </summary>
		protected Material[] mMeshMaterials;
		/// <summary>
		/// Texture repeat counts in the order right U, right V, left U, left V, as written by
		/// CalRepeatUV.
		/// </summary>
		protected float[] mRepeatUV = null;
		protected float mShadowThickFac = StraightManualWall.DefaultShadowThickFac;//阴影厚度比例
		protected bool mIsResetColor = true;

		/// <summary>
		/// Set when GetBundleObj subscribes the matching callback, so Clear knows to unsubscribe
		/// it.
		/// </summary>
		private bool mRegRightBundleCallback = false;
		private bool mRegLeftBundleCallback = false;
		/// <summary>
		/// Bundle objects behind each face; the right one feeds material slot 0 and the left one
		/// slot 1.
		/// </summary>
		private BundleObj mRightTextureBundleObj = null;
		private BundleObj mLeftTextureBundleObj = null;
		private string mRightTextureBundleID;
		private string mLeftTextureBundleID;
		private bool useShadow = StraightManualWall.DefaultUseShadow;
		private float[] mStartUVPercent = null;			//墙体墙左右面的位置，该参数值均为界于[0,1]之间的浮点型数值，表示纹理总长度的百分比
		private float[] mEndUVPercent = null;	//墙体墙左右面结束位置，该参数值均为界于[0,1]之间的浮点型数值，表示纹理总长度的百分比
		/// <summary>
		/// Texture density scale: index 0 scales along the wall, index 1 scales over its height,
		/// both applied in CalRepeatUV.
		/// </summary>
		private float[] mUVMultiple = null;
		private bool mEnableLeftShadow = StraightManualWall.DefaultEnableLeftShadow;//是否开启左侧阴影
		private bool mEnableRightShadow = StraightManualWall.DefaultEnableRightShadow;//是否开启右侧阴影
		/// <summary>
		/// Raised by the side shadow toggles; the next FillMesh recreates the submesh index buffers
		/// once and clears it.
		/// </summary>
		private bool mShouldClearMesh;
		/// <summary>
		/// Index buffers for the three submeshes, holding 6, 6 and 30 entries.
		/// </summary>
		private int[] idx0;
		private int[] idx1;
		private int[] idx2;
		/// <summary>
		/// The one Mesh instance this wall reuses across builds.
		/// </summary>
		private Mesh mMesh;

		public StraightManualWall()
		{
		}

		/// <summary>
		/// A null or empty value maps to the default bundle ID, and assigning the current ID does
		/// nothing. Otherwise the bundle is fetched (which may queue a load and subscribe
		/// LeftTextureBundleCallback) and must be a material bundle or an exception is thrown. When
		/// the renderer exists, slot 1 shows the loading texture until the bundle is ready, or
		/// takes the bundle's material at once.
		/// </summary>
		public string LeftTextureBundleID {
			set {
				string bundleID = DefaultWallBundleID;
				if (!string.IsNullOrEmpty (value)) {
					bundleID = value; 
				}

				if (mLeftTextureBundleID != bundleID) {
					mLeftTextureBundleID = bundleID;
					mLeftTextureBundleObj = GetBundleObj (mLeftTextureBundleID, false);
					if (mLeftTextureBundleObj.type != BundleType.Material) {
						throw new System.Exception ("bundle type not right!");
					}
					if (cachedRenderers != null) {
						Renderer renderer = cachedRenderers [0];
						if (!mLeftTextureBundleObj.ready) {
							if (renderer != null) {
								renderer.materials [1].mainTexture = DefaultResources.WallLoadingTexture;
							}
						} else {
							if (renderer != null) {
								// Renderer.materials returns a copy of the array, so the edited
								// array has to be assigned back for the change to show.
								Material[] mats = renderer.materials;
								mats [1] = mLeftTextureBundleObj.material;
								renderer.materials = mats;
							}
						}
					}
				}
			}
			get { 
				return mLeftTextureBundleID; 
			}
		}

		/// <summary>
		/// Mirrors LeftTextureBundleID, but for the right face and material slot 0, subscribing
		/// RightTextureBundleCallback when the bundle is not ready yet.
		/// </summary>
		public string RightTextureBundleID {
			set {
				string bundleID = DefaultWallBundleID;
				if (!string.IsNullOrEmpty (value)) {
					bundleID = value;
				}

				if (mRightTextureBundleID != bundleID) {
					mRightTextureBundleID = bundleID;
					mRightTextureBundleObj = GetBundleObj (mRightTextureBundleID, true);
					if (mRightTextureBundleObj.type != BundleType.Material) {
						throw new System.Exception ("bundle type not right!");
					}
					if (cachedRenderers != null) {
						Renderer renderer = cachedRenderers [0];
						if (!mRightTextureBundleObj.ready){
							if (renderer != null) {
								renderer.materials [0].mainTexture = DefaultResources.WallLoadingTexture;
							}
						} else {
							if (renderer != null) {
								Material[] mats = renderer.materials;
								mats [0] = mRightTextureBundleObj.material;
								renderer.materials = mats;
							}
						}
					}
				}
			}
			get {
				return mRightTextureBundleID; 
			}
		}

		/// <summary>
		/// The getter creates {1, 1} on first read. The setter stores the caller's array reference,
		/// so a parent wall and the sub walls it hands this to share one array.
		/// </summary>
		public float[] UVMultiple
		{
			set{ 
				mUVMultiple = value; 
			}
			get 
			{
				if (mUVMultiple == null) {
					mUVMultiple = new float[] { 1, 1 };
				}
				return mUVMultiple; 
			}
		}
		/// <summary>
		/// Four fractions of the full face texture where this piece starts: right U, right V, left
		/// U, left V. Zeros by default, which means the piece starts at the texture's origin.
		/// </summary>
		public float[] StartUVPercent
		{
			set{
				mStartUVPercent = value;
			}
			get{
				if (mStartUVPercent == null) {
					mStartUVPercent = new float[4];
				}
				return mStartUVPercent;
			}
		}

		/// <summary>
		/// Matching end fractions; the default of all ones means the piece ends at the far edge of
		/// the full face.
		/// </summary>
		public float[] EndUVPercent
		{
			set{
				mEndUVPercent = value;
			}
			get{
				if (mEndUVPercent == null) {
					mEndUVPercent = new float[]{1, 1, 1, 1};
				}
				return mEndUVPercent;
			}
		}

		/// <summary>
		/// Defaults to one repeat on each axis until CalRepeatUV overwrites it during Build.
		/// </summary>
		public float[] RepeatUV
		{
			set{ 
				mRepeatUV = value; 
			}
			get 
			{
				if (mRepeatUV == null) {
					mRepeatUV = new float[] { 1, 1, 1, 1 };
				}
				return mRepeatUV; 
			}
		}

		/// <summary>
		/// Only stores the flag; unlike the side toggles it does not ask FillMesh to rebuild index
		/// buffers.
		/// </summary>
		public bool EnableShadow
		{
			set{
				useShadow = value;
			}
			get{ 
				return useShadow; 
			}
		}
		/// <summary>
		/// Besides storing the flag, it marks the mesh so the next FillMesh rebuilds its index
		/// buffers; EnableRightShadow works the same way.
		/// </summary>
		public bool EnableLeftShadow
		{
			set{
				mEnableLeftShadow = value;
				mShouldClearMesh = true;
			}
			get{ 
				return mEnableLeftShadow; 
			}
		}
		public bool EnableRightShadow
		{
			set{
				mEnableRightShadow = value;
				mShouldClearMesh = true;
			}
			get{
				return mEnableRightShadow; 
			}
		}


		/// <summary>
		// 参考对象模式设置
		/// </summary>
		public override bool EnableReferenceMode {
			// In reference mode the selection cube stays visible, tinted with the reference edge
			// color, and picking is turned off. Leaving the mode hides the cube, restores the
			// selected color and turns picking back on. InitAwake must have created the cube
			// first.
			set {
				mEnableReferenceMode = value;
				mSelectCubeRender.enabled = value;
				if (mEnableReferenceMode) {
					mSelectCubeRender.material.SetColor ("_Color", Wall.ReferenceModeEdgeColor);
				} else {
					mSelectCubeRender.material.SetColor ("_Color", Wall.OnSelectedColor);
				}
				this.PickEnabled = !value;
			}
			get {
				return mEnableReferenceMode;
			}
		}

		/// <summary>
		/// 获取直线墙的包围区域
		/// Bound.x为AABB包围盒左下角点坐标的X值 
		/// Bound.y为AABB包围盒左下角点坐标的Z值
		/// Bound.width为AABB包围盒宽度
		/// Bound.height为AABB包围盒高度
		/// </summary>
		public override Rect Bound {
			set{ 
				mBound = value; 
			}
			// Each read reruns the whole geometry chain, so it refreshes mSelfPathPoints and
			// mBasePoints as a side effect. CalBasePoints relies on the path points CalPosInfo has
			// just written, and CalBound relies on both.
			get{
				BaseBuild();
				CalPosInfo ();	//计算直线墙起点和终点的坐标信息，不含墙体Height和Thick信息
				CalBasePoints ();	//计算带墙体Height和Thick信息的直线墙全部点坐标
				CalBound();
				return mBound; 
			}
		}
		/// <summary>
		/// On first read it allocates four zero vectors, and zero stands for "no override" in
		/// CalEachSideLen and CalBasePoints.
		/// </summary>
		public Vector3[] CornersVertices
		{
			set{ 
				mCornersVertices = value; 
			}
			get 
			{ 
				if (mCornersVertices == null) {
					mCornersVertices = new Vector3[4];
				}
				return mCornersVertices; 
			}
		}

		/// <summary>
		/// 获取当前墙体的选择框
		/// </summary>
		public GameObject SelectCube
		{
			get { 
				return this.mSelectCube;	
			}
		}
		/// <summary>
		/// Face lengths written by CalEachSideLen and used as denominators for the UV fractions of
		/// sub walls; they stay zero until that method runs.
		/// </summary>
		private float rightSideLen;
		private float leftSideLen;
		public float RightSideLen {
			get {
				return rightSideLen;
			}
		}
		/// <summary>
		/// 获取墙体类名
		/// </summary>
		public override string Cls {
			get { 
				return "StraightManualWall"; 
			}
		}

		/// <summary>
		/// 获取墙体类型标记
		/// </summary>
		public override int ClsID { 
			get { 
				return ObjectFactory.CLSID_STRAIGHTMANUALWALL; 
			}
		}

		/// <summary>
		/// Layer 0 is Unity's Default layer and layer 2 is Ignore Raycast, so the selection cube
		/// can be hit only while picking is on. The same setting is passed down to every sub wall
		/// and door or window.
		/// </summary>
		public override void SetPickEnabled (bool bEnable)
		{
			base.SetPickEnabled (bEnable);

			if (this.isPickEnabled) {
				this.mSelectCube.layer = 0;
			} else {
				this.mSelectCube.layer = 2;
			}

			for (int i = 0; i < subWallList.Count; i++) {
				subWallList [i].PickEnabled = bEnable;
			}

			for (int i = 0; i < doorOrWinList.Count; i++) {
				doorOrWinList [i].PickEnabled = bEnable;
			}
		}

		// 墙体的贴图材质球加载的回调
		protected void LeftTextureBundleCallback(BundleState state, float prog, string msg)
		{
			if (state == BundleState.Progress) {
				Color color = mLeftTextureBundleObj.color;
				color.a = 0.15f + prog * 0.75f;
			}

			// Once loading completes and the mesh renderer exists, InitMaterial reassigns all
			// three materials so the loaded material replaces the loading texture.
			if (state == BundleState.Complete && this.mMeshRender != null) {
				this.InitMaterial ();
			}

			if (state == BundleState.Error) {
				Color color = Color.red;
				color.a = 0.15f + prog * 0.75f;
			}
		}

		// 墙体的贴图材质球加载的回调
		protected void RightTextureBundleCallback(BundleState state, float prog, string msg)
		{
			if (state == BundleState.Progress) {
				Color color = mRightTextureBundleObj.color;
				color.a = 0.15f + prog * 0.75f;
			}

			if (state == BundleState.Complete && this.mMeshRender != null) {
				this.InitMaterial ();
			}

			if (state == BundleState.Error) {
				Color color = Color.red;
				color.a = 0.15f + prog * 0.75f;
			}
		}

		/// <summary>
		/// 查找或根据ID查找并创建Bundle包对象
		/// </summary>
		/// <param name="bundleID">Bundle标识ID</param>
		protected BundleObj GetBundleObj(string bundleID, bool rightOrLeft)
		{
			// Looks the bundle up as 2D texture content. If nothing comes back it logs a warning
			// and falls back to the default wall bundle, which is only looked up, not created. A
			// bundle that is not ready gets a load request unless one is already pending, and the
			// face's callback is subscribed so InitMaterial runs when loading finishes. The
			// returned object is stored by the texture setters.
			BundleObj bundleObj = BundleLibrary.Instance.FindOrCreateBundleObj (bundleID, BundleContentType.tex_2d);
			if (bundleObj == null) {
				Debug.LogWarning (bundleID + " not found in BundleLibrary!");
				bundleObj = BundleLibrary.Instance.FindBundleObj (DefaultWallBundleID);
			}

			BundleObj highlightBundleObj = bundleObj;
			if (!highlightBundleObj.ready) {
				// 添加加载
				if (!highlightBundleObj.request) {
					BundleLibrary.Instance.AddBundleRequest (bundleID);
				}

				//为加载贴图回调
				if (rightOrLeft) {
					highlightBundleObj.CallbackEvent += RightTextureBundleCallback;
					mRegRightBundleCallback = true;
				} else {
					highlightBundleObj.CallbackEvent += LeftTextureBundleCallback;
					mRegLeftBundleCallback = true;
				}
			}

			return highlightBundleObj;
		}
		
		/// <summary>
		/// Selection only changes the flag and the visibility of the selection cube; the wall mesh
		/// itself is untouched.
		/// </summary>
		public override void OnSelect()
		{
			this.selected = true;
			mSelectCubeRender.enabled = true;
		}
		
		public override void OnDeselect()
		{
			this.selected = false;
			mSelectCubeRender.enabled = false;
		}
		
		/// <summary>
		/// Applies the default height and thickness, then creates the selection cube just once as a
		/// hidden child of the wall. Its layer is later switched by SetPickEnabled and _Switch3D to
		/// control whether it can be picked.
		/// </summary>
		protected override void InitAwake()
		{
			base.InitAwake ();
			this.Height = Wall.DefaultHeight;
			this.Thick = Wall.DefaultThick;

			if (this.mSelectCube == null)
			{
				this.mSelectCube = GameObject.CreatePrimitive (PrimitiveType.Cube);
				this.mSelectCube.name = "selectCube";
				this.mSelectCubeRender = this.mSelectCube.GetComponent<Renderer> ();
				this.mSelectCubeRender.material = DefaultResources.SeletedMatieral;
				this.mSelectCube.transform.parent = this.transform;		//设置为墙体的子对象
				this.mSelectCubeRender.enabled = false;			//选择框关闭
			}
		}

		/// <summary>
		/// Visibility is passed on to doors or windows, sub walls and sub corners. The view mode is
		/// then reapplied, with an orthographic main camera taken as the 2D view.
		/// </summary>
		public override void Show(bool flag)
		{
			base.Show (flag);

			for (int i = 0; i < doorOrWinList.Count; i++) {
				doorOrWinList[i].Show (flag);
			}
			for (int i = 0; i < subWallList.Count; i++) {
				subWallList [i].Show (flag);
			}
			for (int i = 0; i < subCornerList.Count; i++) {
				subCornerList[i].Show (flag);
			}


			_Switch3D(!Global.mainCamera.orthographic);
		}

		/// <summary>
		/// Toggles only the mesh renderer. When picking is on, PickEnabled is assigned again so the
		/// pick setup runs after the change.
		/// </summary>
		public void Enable(bool flag)
		{
			if (mMeshRender != null)
			{
				mMeshRender.enabled = flag;
			}
			if (isPickEnabled) {
				PickEnabled = true;
			}
		}

		/// <summary>
		/// Hidden walls are left as they are. The 3D view (flag true) and the 2D view swap which
		/// object is drawn and pickable whenever sub walls exist. Doors and windows follow the same
		/// flag at the end.
		/// </summary>
		protected virtual void _Switch3D(bool flag)
		{
			if (!this.isShown) {
				return;
			}

			Renderer mrend = this.mMeshRender;
			if (flag) {
				//判断是否有子墙体
				int subWallCount = this.subWallRoot.childCount;
				// With sub walls in 3D, the split pieces are drawn and pickable, while the parent
				// wall's renderer is off and its selection cube ignores raycasts.
				if (subWallCount > 0) {
					this.mSelectCube.layer = 2;	//选择所有墙体的框，还是选择子墙体的框
					if (mrend != null) {
						this.Enable (false);		//墙体禁止接收碰撞
					}
					for (int i = 0; i < subWallList.Count; i++) {
						var sw = subWallList [i] as StraightManualWall;
						sw.Enable (true);		//子墙体使能接收碰撞
						sw.PickEnabled = true;
					}
				} else {
					//墙体使能接收碰撞
					if (mrend != null) {
						this.Enable (true);
					}
				}

			} else {
				//墙体使能接收碰撞
				if (mrend != null) {
					this.Enable (true);
				}
				//判断是否有子墙体
				int subWallCount = this.subWallRoot.childCount;
				// In 2D the whole parent wall is drawn and picked instead, and the sub walls are
				// hidden and made unpickable.
				if (subWallCount > 0) {
					this.mSelectCube.layer = 0;
					for (int i = 0; i < subWallList.Count; i++) {
						var sw = subWallList [i] as StraightManualWall;
						sw.Enable (false);		//子墙体禁止接收碰撞
						sw.PickEnabled = false;
						// Only corners that belong to the sub walls alone are hidden; corners
						// shared with the parent wall's own start or end stay visible.
						if (sw.StartCorner != this.StartCorner && sw.StartCorner != this.EndCorner) {
							sw.StartCorner.Show (false);
						}
						if (sw.EndCorner != this.StartCorner && sw.EndCorner != this.EndCorner) {
							sw.EndCorner.gameObject.SetActive (false);
						}
					}
				}
				
			}
			for (int i = 0; i < doorOrWinList.Count; i++) {
				doorOrWinList[i].Switch3D (flag);
			}
		}

		/// <summary>
		/// 设置墙体的视图转换
		/// </summary>
		public override void Switch3D(bool flag)
		{
			if (EnableReferenceMode) {
				Show (flag);
			} else {
				_Switch3D (flag);
			}
		}

		/// <summary>
		/// 创建直线墙门窗上下的墙面
		/// </summary>
		/// <param name="doorOrWindow">该面墙中的某个门或窗</param>
		/// <param name="startCorner">转角点</param>
		/// <param name="endCorner">提墙角点</param>
		public void BuildHeadAndFootWall(DoorOrWindow doorOrWindow, WallCorner startCorner, WallCorner endCorner)
		{
			// Creates the piece under an opening (when it is raised) and the piece above it (when
			// it does not reach the wall top). midLen1 and midLen2 are the distances from the
			// wall's right-start and left-start corners to the opening's near edge, so U starts at
			// midLen / side length. For a 4 m right side, an opening 1.5 m in and 1 m wide, U runs
			// from 0.375 to 0.625. It needs mCornersVertices and the side lengths from an earlier
			// Build.
			Vector3 parentPos = this.transform.position;
			Vector3[] parentPoints = this.GetDoorOrWinRectPoints(doorOrWindow);
			float midLen1 = Vector3.Distance (mCornersVertices [0] + parentPos, parentPoints[0]);
			float midLen2 = Vector3.Distance (mCornersVertices [1] + parentPos, parentPoints[1]);
			//创建下方墙体
			float supR = doorOrWindow.SuspendPercent;
			// The lower piece has height Height × SuspendPercent and V from 0 to that fraction.
			// With Height 2.8 and SuspendPercent 0.3 it is 0.84 high, with V from 0 to 0.3.
			if (!doorOrWindow.SuspendPercent.Equals(0f)) {
				var w = ObjectManager.Instance.CreateObject<SubStraightManualWall>(ObjectManager.Instance.GenObjectID(), this);
				w.StartCorner = startCorner;
				w.EndCorner = endCorner;
				w.SetWallDecorateParam (this.GetDecorateParam ());
				w.Height = Height * supR;
				w.StartUVPercent = new float[] {midLen1 / rightSideLen, 0, midLen2 / leftSideLen, 0};
				w.EndUVPercent[0] = (midLen1 + w.Length) / rightSideLen;
				w.EndUVPercent[1] = w.Height / Height;
				w.EndUVPercent[2] = (midLen2 + w.Length) / leftSideLen;
				w.EndUVPercent[3] = w.Height / Height;
				w.UVMultiple = UVMultiple;
				w.RepeatUV = RepeatUV;
			}

			//创建上方墙体
			Vector3 dSize = doorOrWindow.Size;
			// The upper piece starts at the opening height plus the lower piece's height. A 1.2 m
			// opening over a 0.84 m lower piece gives hei 2.04, so the upper piece is 0.76 high
			// with V from about 0.729 up to the default end of 1. Its shadow is off.
			float hei = dSize.y + Height * supR;	//在墙上方的开始高度
			if (hei < Height) {
				var w = ObjectManager.Instance.CreateObject<SubStraightManualWall>(ObjectManager.Instance.GenObjectID(), this);
				w.StartCorner = startCorner;
				w.EndCorner = endCorner;
				w.SetWallDecorateParam (this.GetDecorateParam ());
				w.EnableShadow = false;
				w.Suspend = hei;
				w.Height = Height - hei;
				w.StartUVPercent = new float[] {midLen1 / rightSideLen, hei / Height, midLen2 / leftSideLen, hei / Height};
				w.EndUVPercent[0] = (midLen1 + w.Length) / rightSideLen;
				w.EndUVPercent[2] = (midLen2 + w.Length) / leftSideLen;
				w.UVMultiple = UVMultiple;
				w.RepeatUV = RepeatUV;
			}
		}

		/// <summary>
		/// Returns the color to white, rebuilds the default materials and resets every sub wall
		/// under subWallRoot the same way; each child there is expected to carry a
		/// StraightManualWall.
		/// </summary>
		protected void ResetColor()
		{
			mColor = Color.white;
			if (this.mMeshRender != null) {
				InitMaterial ();
			}
			
			if (this.subWallRoot.childCount > 0) {
				for (int i = subWallRoot.childCount, k = 0; k < i; k++) {
					var subw = subWallRoot.GetChild (k).GetComponent<StraightManualWall> ();
					subw.ResetColor ();
				}
			}
			mIsResetColor = true;
		}

		/// <summary>
		/// Tints every material on the renderer. White counts as a reset and calls ResetColor,
		/// whose InitMaterial does not call SetColor back because mColor is already white. The
		/// color is then passed to every sub wall.
		/// </summary>
		public override void SetColor (Color color)
		{
			Renderer rd = this.mMeshRender;
			mColor = color;
			if (rd != null)
			{
				Material[] mats = rd.materials;
				for(int i = 0; i<mats.Length; i++){
					mats [i].color = color;
				}
				//颜色设置为白色表示重置，重置时需要判断子墙体颜色是否也为白色以及门窗颜色是否也为白色
				if (color.Equals (Color.white)) {
					ResetColor ();
	            }
	        }
			
			if (this.subWallRoot.childCount > 0) {
				for (int i = subWallRoot.childCount, k = 0; k < i; k++) {
					var subw = subWallRoot.GetChild (k).GetComponent<Wall> ();
					subw.SetColor (color);
				}
			}
		}

		/// <summary>
		/// 获取墙体上门窗的矩形四边形边界点
		/// </summary>
		/// <param name="doorOrWin">门窗</param>
		protected Vector3[] GetDoorOrWinRectPoints(DoorOrWindow doorOrWin)
		{
			// Returns the opening's footprint at the parent's height: index 0 is start right, 1
			// start left, 2 end left, 3 end right. Each is offset half the wall thickness from the
			// centre line, and the opening width runs along the wall direction.
			float halfThick = Thick /2;
			Vector3 v2 = Vector3.Cross (Vector3.up, mDir);
			v2.Normalize ();
			Vector3 v3 = -v2;
			
			Vector3 doorOrWinSize = doorOrWin.Size;
			Vector3 doorOrWinDir = this.GetDirection();        //墙窗方向
			Vector3 doorOrWinCenter = doorOrWin.Position;
			Vector3 v0 = doorOrWinCenter - doorOrWinDir * doorOrWinSize.x / 2f;
			Vector3 v1 = doorOrWinCenter + doorOrWinDir * doorOrWinSize.x / 2f;

			v0.y = base.ParentObject.transform.position.y;
			v1.y = base.ParentObject.transform.position.y;
			return new Vector3[]{v0 + halfThick*v2, v0 + halfThick*v3, v1 + halfThick*v3, v1 + halfThick*v2};
		}

		/// <summary>
		/// 获取直线墙上所有门窗之间的包围转角点
		/// </summary>
		/// <returns>returns the wall corners.</returns>
		private List<WallCorner> GetAllWallCorners()
		{
			// Returns the live subCornerList, not a copy.
			return subCornerList;
		}
		
		//通过墙的位置查找并返回该墙的包围转角点对象(门窗间可能共存若干个转角点)
		private WallCorner GetWallCornerByPos(Vector3 pos)
		{
			// Picks the nearest sub corner within 0.01 of pos, or returns null when none is that
			// close. With corners at distances 0.004 and 0.002 the second one wins, and a corner
			// at 0.02 is never chosen.
			WallCorner cornerByPos = null;
			float cornerByLength = -1f;
			List<WallCorner> corners = GetAllWallCorners();
			for (int i = 0; i < corners.Count; i++)
			{
				float len = Vector3.Distance(pos, corners[i].Position);
				if (len < 0.01f)
				{
					if (cornerByPos == null)
					{
						cornerByPos = corners[i];
						cornerByLength = len;
					}
					else
					{
						if (len < cornerByLength)
						{
							cornerByLength = len;
							cornerByPos = corners[i];
						}
					}
				}
			}
			return cornerByPos;
		}

		/// <summary>
		/// 在墙体被旋转后刷新墙上所有门窗的位置
		/// </summary>
		public override void RefreshDoorOrWinPos()
		{
			//刷新门窗
			for (int i = 0, i_max = doorOrWindowRoot.childCount; i < i_max; ++i)
			{
				// Each child of doorOrWindowRoot is expected to carry a DoorOrWindow, which
				// recomputes its own placement.
				DoorOrWindow subDoorOrWin = doorOrWindowRoot.GetChild (i).GetComponent<DoorOrWindow> ();
				subDoorOrWin.Refresh ();
			}
		}

		/// <summary>
		/// Rebuilds the split pieces used in 3D. It switches to 2D, destroys the old sub walls,
		/// then walks the openings in SortDoorOrWins order, creating a sub corner at each opening's
		/// start and end. A gap wall fills the space before each opening and another follows the
		/// last one, and head and foot walls are added around each opening. Two openings give three
		/// gap walls plus up to two pieces per opening.
		/// </summary>
		public override void InitSimpleCornersAndWalls()
		{
			Vector3 pos = this.transform.position;
			Switch3D (false);
			// Old sub walls are destroyed from a copy of subWallList, so the loop does not depend
			// on whether destruction edits that list.
			List<Wall> subWalls = new List<Wall> ();
			for (int i = 0; i < subWallList.Count; i++) {
				Wall subw = subWallList [i];
				subWalls.Add (subw);
			}
			for (int i = 0; i < subWalls.Count; i++) {
				ObjectManager.Instance.DestroyObject (subWalls[i]);
			}

			List<DoorOrWindow> sortList = SortDoorOrWins ();
			WallDecorateParam wdp = this.GetDecorateParam ();

			for (int i = 0; i < sortList.Count; i++) {
				DoorOrWindow subDoorOrWin = sortList [i];
				Vector3[] doorOrWinStartAndEndPoints = this.GetDoorOrWinStartAndEndPos (subDoorOrWin);
				Vector3[] doorOrWinRectPoints = this.GetDoorOrWinRectPoints (subDoorOrWin);
				WallCorner startCorner = WallCorner.CreateSubWallCorner (ObjectManager.Instance.GenObjectID (), doorOrWinStartAndEndPoints [0], this);
				WallCorner endCorner = WallCorner.CreateSubWallCorner (ObjectManager.Instance.GenObjectID (), doorOrWinStartAndEndPoints [1], this);

				// The first gap runs from the wall's own start corner to the first opening. Its U
				// fraction keeps the default start of 0 and ends at its side length over the full
				// side: a 1.2 m piece on a 5 m side ends at 0.24.
				if (i == 0) {
					StraightManualWall w = ObjectManager.Instance.CreateObject<SubStraightManualWall> (ObjectManager.Instance.GenObjectID (), this);
					w.transform.position = base.ParentObject.transform.position;
					w.StartCorner = this.mStartCorner;
					w.EndCorner = startCorner;
					w.StartCorner.Build ();
					w.EndCorner.Build ();
					w.CalPosInfo ();
					w.CalEachSideLen ();
					w.SetWallDecorateParam (wdp);
					w.EndUVPercent [0] = w.rightSideLen / rightSideLen;
					w.EndUVPercent [2] = w.leftSideLen / leftSideLen;
					w.RepeatUV = RepeatUV;
					w.name = "3DSplitWall";
				} else {
					// A middle gap starts at the corner created for the previous opening's end,
					// found by position, and its U starts at the distance from the wall's start
					// corners to that opening's far edge (rect points 3 and 2), divided by each
					// side length.
					DoorOrWindow lastDoorOrWin = sortList [i - 1];
					Vector3[] lastDoorOrWinStartAndEndPoints = this.GetDoorOrWinStartAndEndPos (lastDoorOrWin);
					Vector3[] lastDoorOrWinRectPoints = this.GetDoorOrWinRectPoints (lastDoorOrWin);
					WallCorner sc = this.GetWallCornerByPos (lastDoorOrWinStartAndEndPoints [1]);
					StraightManualWall w = ObjectManager.Instance.CreateObject<SubStraightManualWall> (ObjectManager.Instance.GenObjectID (), this);
					w.transform.position = base.ParentObject.transform.position;
					w.StartCorner = sc;
					w.EndCorner = startCorner;
					w.StartCorner.Build ();
					w.EndCorner.Build ();
					w.CalPosInfo ();
					w.CalEachSideLen ();
					w.SetWallDecorateParam (wdp);
					float midLen1 = Vector3.Distance (mCornersVertices [0] + pos, lastDoorOrWinRectPoints [3]);
					float midLen2 = Vector3.Distance (mCornersVertices [1] + pos, lastDoorOrWinRectPoints [2]);
					w.StartUVPercent [0] = midLen1 / rightSideLen;
					w.StartUVPercent [2] = midLen2 / leftSideLen;
					w.EndUVPercent [0] = (midLen1 + w.Length) / rightSideLen;
					w.EndUVPercent [2] = (midLen2 + w.Length) / leftSideLen;
					w.RepeatUV = RepeatUV;
					w.transform.parent = this.subWallRoot;
					w.name = "3DSplitWall";
				}

				// With a single opening this branch runs in the same pass as the first one, so
				// that wall gets both a leading and a trailing gap.
				if (i == sortList.Count - 1) {
					StraightManualWall w = ObjectManager.Instance.CreateObject<SubStraightManualWall> (ObjectManager.Instance.GenObjectID (), this);
					w.transform.position = base.ParentObject.transform.position;
					w.StartCorner = endCorner;
					w.EndCorner = this.EndCorner;
					w.StartCorner.Build ();
					w.EndCorner.Build ();
					w.CalPosInfo ();
					w.CalEachSideLen ();
					w.SetWallDecorateParam (wdp);
					float midLen1 = Vector3.Distance (mCornersVertices [0] + pos, doorOrWinRectPoints [3]);
					float midLen2 = Vector3.Distance (mCornersVertices [1] + pos, doorOrWinRectPoints [2]);
					w.StartUVPercent [0] = midLen1 / rightSideLen;
					w.StartUVPercent [2] = midLen2 / leftSideLen;
					w.RepeatUV = RepeatUV;
					w.transform.parent = this.subWallRoot;
					w.name = "3DSplitWall";
				}
				this.BuildHeadAndFootWall (subDoorOrWin, startCorner, endCorner);
			}

			// The view mode is restored from the camera, which shows the new pieces in 3D.
			this.Switch3D(!Global.mainCamera.orthographic);
		}

		/// <summary>
		/// Returns the first path point farther than 0.001 from point. It throws when
		/// IsCorner(point) is false or when every path point lies that close to it.
		/// </summary>
		protected Vector3 GetOtherPoint(Vector3 point)
		{
			var pps = this.PathPoints;
			for (int i = 0; i < pps.Length; i++) {
				if (IsCorner (point)) {
					//误差计算
					if (Vector3.Distance (pps [i], point) > 0.001f) {
						return pps [i];
					}
				}
			}
			throw new System.Exception ("没有找到另一个点");
	    }
		
		/// <summary>
		/// Starts from the default body material for both faces and the edge material for slot 2. A
		/// face whose bundle has a loaded material uses it; a face whose bundle is not loaded yet
		/// gets the loading texture. It requires the mesh renderer to exist.
		/// </summary>
		protected void InitMaterial()
		{
			Renderer rend = this.mMeshRender;
			int materialIdx = 0;
			if (this.mMeshMaterials == null)
			{
				this.mMeshMaterials = new Material[3];
			}

			this.mMeshMaterials [materialIdx++] = DefaultResources.WallBodyMaterial;
			this.mMeshMaterials [materialIdx++] = DefaultResources.WallBodyMaterial;
			this.mMeshMaterials [materialIdx++] = DefaultResources.WallEdgeMaterial;
			if (this.mRightTextureBundleObj != null)
			{
				if (this.mRightTextureBundleObj.material != null)
				{
					this.mMeshMaterials[0] = this.mRightTextureBundleObj.material;
				}
				else
				{
					this.mMeshMaterials[0].mainTexture = DefaultResources.WallLoadingTexture;
				}
			}
			
			if (this.mLeftTextureBundleObj != null)
			{
				if (this.mLeftTextureBundleObj.material != null)
				{
					this.mMeshMaterials[1] = this.mLeftTextureBundleObj.material;
				}
				else
				{
					this.mMeshMaterials[1].mainTexture = DefaultResources.WallLoadingTexture;
				}
			}

			// Both materials and sharedMaterials are set to the same array.
			rend.materials = this.mMeshMaterials;
			rend.sharedMaterials = this.mMeshMaterials;

			// A non-white tint is reapplied because the materials have just been replaced.
			if (mColor != Color.white) {
				SetColor (mColor);
			}
		}

		//计算AABB包围盒信息
		protected void CalBound()
		{
			// Scans the outline from bottom point 4 onward, comparing only x and z, then shifts
			// the result to world space. Points spanning x from -0.1 to 3.1 and z from 0 to 0.2,
			// with the wall at (10, 0, 5), give Rect(9.9, 5, 3.2, 0.2).
			Vector3 min = mBasePoints [4];
			Vector3 max = mBasePoints [4];
			for (int i = 5; i < mBasePoints.Length; i++) {
				var pos = mBasePoints [i];
				if (pos.x < min.x)
				{
					min.x = pos.x;
				}
				else if (pos.x > max.x)
				{
					max.x = pos.x;
				}

				if (pos.z < min.z)
				{
					min.z = pos.z;
				}
				else if (pos.z > max.z)
				{
					max.z = pos.z;
				}
			}
			
			float width = max.x - min.x;
			float height = max.z - min.z;
			mBound = new Rect (min.x + this.transform.position.x, min.z + this.transform.position.z, width, height);
		}

		/// <summary>
		///计算墙体的基础点占用空间（空间点数量，不包含散列点）
		/// </summary>
		protected void CalPosInfo()
		{
			// Path points are stored relative to the wall's transform, with y flattened to 0 so
			// that Height alone sets the vertical extent.
			if (mSelfPathPoints == null) {
				mSelfPathPoints = new Vector3[2];
			}
			
			mSelfPathPoints [0] = this.StartCorner.Position - this.transform.position;
			mSelfPathPoints [1] = this.EndCorner.Position - this.transform.position;
			mSelfPathPoints [0].y = 0;
			mSelfPathPoints [1].y = 0;
		}

		/// <summary>
		/// 计算墙上纹理重复次数
		/// </summary>
		protected void CalRepeatUV()
		{
			// Repeat = UVMultiple × length / FloorPlan.DefaultHeight for each face. A face twice
			// as long as FloorPlan.DefaultHeight, with a multiple of 1, tiles its texture twice
			// along U. V uses the wall height.
			if(mRepeatUV == null)
			{
				mRepeatUV = new float[4];
			}
			mRepeatUV[0] = this.UVMultiple[0] * rightSideLen / FloorPlan.DefaultHeight;
			mRepeatUV[1] = this.UVMultiple[1] * Height / FloorPlan.DefaultHeight;
			mRepeatUV[2] = this.UVMultiple[0] * leftSideLen / FloorPlan.DefaultHeight;
			mRepeatUV[3] = this.UVMultiple[1] * Height / FloorPlan.DefaultHeight;
		}


		/// <summary>
		/// 根据墙体本身的点坐标信息，构建三维模型
		/// </summary>
		public override void Build()
		{
			// Geometry is refreshed before any mesh work, and the length label is updated when
			// enabled. Reading a null bundle ID and assigning the default loads the default
			// material for that face. A wall of zero length stops before measuring, meshing or
			// placing the selection cube.
			BaseBuild();
			BuildDoorOrWins();
			this.CalPosInfo ();

			if (Wall.EnableAllLengthText) {
				if (this.mLengthText == null) {
					InitLenText ();
				}

				UpdateLenTextContent ();
			}
			if (RightTextureBundleID == null) {
				RightTextureBundleID = DefaultWallBundleID;
			}

			if (LeftTextureBundleID == null) {
				LeftTextureBundleID = DefaultWallBundleID;
			}
			
			if (this.Length == 0) {
				return;
			}
			
			this.CalEachSideLen();
			this.CalRepeatUV();
			this.CalBasePoints ();	//计算带墙体Height和Thick信息的直线墙全部点坐标

			this.FillMesh ();
			InitMaterial ();

			// The selection cube is 0.1 longer and taller than the wall and 1.2 times as thick: a
			// 4 × 2.8 × 0.2 wall gives a scale of (4.1, 2.9, 0.24).
			mSelectCube.transform.localScale = new Vector3 (this.Length + 0.1f, this.Height + 0.1f, this.Thick * 1.2f);
			Vector3 dir = Vector3.Cross(this.GetDirection(), Vector3.up);
			dir.Normalize();
			Quaternion q = Quaternion.identity;
			// The cube faces across the wall. When the wall direction is zero or vertical the
			// cross product is zero, and the identity rotation is kept so LookRotation is not
			// given a zero vector.
			if (!dir.Equals(Vector3.zero))
			{
				q = Quaternion.LookRotation(dir, Vector3.up);
			}
			mSelectCube.transform.localRotation = q;
			Vector3 center = this.GetCenter ();
			center.y = this.Height / 2.0f + base.ParentObject.transform.position.y;
			mSelectCube.transform.position = center;

			if (!mLoadFinish) {
				mLoadFinish = true;
			}
			ShowWithSaveStatus (IsShowStatus);
		}

		/// <summary>
		/// Submesh 0 uses vertices 0 to 5 (right face), submesh 1 uses 6 to 11 (left face), and
		/// submesh 2 uses 12 to 41 for the remaining faces and shadow triangles. The vertex buffers
		/// must already hold 42 entries.
		/// </summary>
		protected void CreateWallMesh()
		{
			if (mMesh == null) {
				mMesh = new Mesh ();
			}
			if (idx0 == null) {
				idx0 = new int[6];
			}
			if (idx1 == null) {
				idx1 = new int[6];
			}
			if (idx2 == null)
			{
				idx2 = new int[30];
			}


			Mesh mesh = mMesh;
			mesh.subMeshCount = 3;
			//墙体3D顶点创建规则，以左右面都为长方形为基础来创建的，上端顶点和底部顶点一致
			int vcount = 5 * 6; 
			// Vertices are assigned before SetIndices because Unity rejects indices beyond the
			// current vertex count.
			mesh.vertices = mMeshVertices;
			mesh.normals = mMeshNormals;
			mesh.uv = mMeshUV;
			mesh.uv2 = mMeshLightUV;
			mesh.MarkDynamic ();
			
			int k = 0;
			for (k = 0; k < 0 + 6; ++k) {
				idx0 [k] = k;
			}
			
			for (k = 0; k < 0 + 6; ++k) {
				idx1[k] = 6 + k;
			}
			for (k = 0; k < 0 + vcount; ++k) {
				idx2 [k] = 12 + k;
			}
			mesh.SetIndices(idx0, MeshTopology.Triangles, 0);
			mesh.SetIndices(idx1, MeshTopology.Triangles, 1);
			mesh.SetIndices(idx2, MeshTopology.Triangles, 2);
			
			mMeshFilter.mesh = mesh;
		}
		
		/// <summary>
		/// 获取平行于墙一边线的线段起始个结束点的方法，点列表返回是基于相对坐标
		/// </summary>
		/// <returns>每个平行边的起点到终点的坐标</returns>
		/// <param name="point">起始点</param>
		/// <param name="dir">方向</param>
		protected Vector3[] GetOneSideMeshVertices(Vector3 point, Vector3 dir)
		{
			// Convenience overload that calls the three-argument version with relative set to
			// true.
			return GetOneSideMeshVertices (point, dir, true);
		}

		/// <summary>
		/// Returns the two points half a thickness to either side of point, perpendicular to dir.
		/// Index 0 lies along Cross(up, dir). For point at the origin, dir +x and Thick 0.2, the
		/// result is (0, 0, -0.1) and (0, 0, 0.1).
		/// </summary>
		protected Vector3[] GetOneSideMeshVertices(Vector3 point, Vector3 dir, bool relative)
		{
			dir.Normalize ();
			float halfThick = Thick / 2;

			//计算平行起点坐标
			Vector3 v2 = Vector3.Cross(Vector3.up, dir);
			v2.Normalize();
			Vector3 v3 = -v2;
			//返回点列表
			Vector3[] vs = new Vector3[2];
			Vector3 relativePos = Vector3.zero;
			
			//计算墙体墙体的平行边起点
			vs.SetValue (point + halfThick * v2 - relativePos, 0);
			vs.SetValue (point + halfThick * v3 - relativePos, 1);
			return vs;

		}


		/// <summary>
		/// 获取墙的两侧边长度
		/// </summary>
		protected void CalEachSideLen()
		{
			// Measures each face from its two corners, using a nonzero override from
			// mCornersVertices or else the path point offset by half the thickness. A wall from
			// (0,0,0) to (4,0,0) with no overrides gives 4 on both sides, while mitred override
			// corners make the sides differ. CalPosInfo must have run first.
			Vector3 pathDir = mEndCorner.Position - mStartCorner.Position;
			pathDir.Normalize();
			
			float halfThick = Thick / 2;
			
			Vector3 wallEdgeDir = Vector3.Cross(Vector3.up, pathDir);
			wallEdgeDir.Normalize();
			Vector3 wallEdgeDirInv = -wallEdgeDir;
			
			Vector3 wallEdgeVec3 = halfThick * wallEdgeDir;
			Vector3 wallEdgeInvVec3 = halfThick * wallEdgeDirInv;
			
			Vector3 cornerVertices0;
			if (mCornersVertices == null || Util.IsVector3ApproximatelyEqual(mCornersVertices [0], Vector3.zero))
			{
				cornerVertices0 = mSelfPathPoints [0] + wallEdgeVec3;
			}
			else
			{
				cornerVertices0 = mCornersVertices [0];
			}
			
			Vector3 cornerVertices3;
			if (mCornersVertices == null || Util.IsVector3ApproximatelyEqual(mCornersVertices [3], Vector3.zero))
			{
				cornerVertices3 = mSelfPathPoints [(1)] + wallEdgeVec3;
			}
			else
			{
				cornerVertices3 = mCornersVertices [3];
			}
			
			Vector3 cornerVertices1;
			if (mCornersVertices == null || Util.IsVector3ApproximatelyEqual(mCornersVertices [1], Vector3.zero))
			{
				cornerVertices1 = mSelfPathPoints [0] + wallEdgeInvVec3;
			}
			else
			{
				cornerVertices1 = mCornersVertices [1];
			}
			
			Vector3 cornerVertices2;
			if (mCornersVertices == null || Util.IsVector3ApproximatelyEqual(mCornersVertices [2], Vector3.zero))
			{
				cornerVertices2 = mSelfPathPoints [1] + wallEdgeInvVec3;
			}
			else
			{
				cornerVertices2 = mCornersVertices [2];
			}

			//AB边长度
			rightSideLen = (cornerVertices0 - cornerVertices3).magnitude;
			//CD边长度
			leftSideLen = (cornerVertices1 - cornerVertices2).magnitude;

		}
		/// <summary>
		/// 获取墙外框基础点坐标
		/// </summary>
		protected void CalBasePoints()
		{
			// Bottom corners come from the overrides in mCornersVertices unless an override is
			// approximately zero or the wall has sub walls; in those cases the path point is
			// offset by half the thickness. The top corners copy the bottom ones at Height.
			if (mBasePoints == null) {
				mBasePoints = new Vector3[12];
			}
			if (mCornersVertices == null) {
				mCornersVertices = new Vector3[4];
			}

			float halfThick = Thick / 2;

			Vector3 v2 = Vector3.Cross (Vector3.up, mDir);
			v2.Normalize ();
			Vector3 v3 = -v2;
			Vector3 v2HalfThick = halfThick * v2;

            // For a path from (0,0,0) to (4,0,0) with Thick 0.2 and no overrides, point 4 is
            // (0,0,-0.1) and point 5 is (0,0,0.1).
            if (Util.IsVector3ApproximatelyEqual(mCornersVertices[0], Vector3.zero) || this.subWallRoot.childCount > 0) {

				mBasePoints [4].x = mSelfPathPoints [0].x + v2HalfThick.x;
				mBasePoints [4].y = 0;
				mBasePoints [4].z = mSelfPathPoints [0].z + v2HalfThick.z;

			} else {
				mBasePoints [4].x = mCornersVertices [0].x;
				mBasePoints [4].y = 0;
				mBasePoints [4].z = mCornersVertices [0].z;
			}
					//求墙1的底面的v2和v3平行线上点的顺时针坐标
            if (Util.IsVector3ApproximatelyEqual(mCornersVertices[1], Vector3.zero) || this.subWallRoot.childCount > 0) {
				v2HalfThick = halfThick * v3;
				mBasePoints [5].x = mSelfPathPoints [0].x + v2HalfThick.x;
				mBasePoints [5].y = 0;
				mBasePoints [5].z = mSelfPathPoints [0].z + v2HalfThick.z;
			} else {
				mBasePoints [5].x = mCornersVertices [1].x;
				mBasePoints [5].y = 0;
				mBasePoints [5].z = mCornersVertices [1].z;
			}
			
			// Flipping the direction for the end corners puts point 6 on the left side, at
			// (4,0,0.1) in the example, and point 7 on the right side, at (4,0,-0.1). This matches
			// the corner order used by CalEachSideLen.
			v2 = Vector3.Cross (Vector3.up, -mDir);
			v2.Normalize ();
			v3 = -v2;
            if (Util.IsVector3ApproximatelyEqual(mCornersVertices[2], Vector3.zero) || this.subWallRoot.childCount > 0) {
				v2HalfThick = halfThick * v2;
				mBasePoints [6].x = mSelfPathPoints [1].x + v2HalfThick.x;
				mBasePoints [6].y = 0;
				mBasePoints [6].z = mSelfPathPoints [1].z + v2HalfThick.z;

			} else {
				mBasePoints [6].x = mCornersVertices [2].x;
				mBasePoints [6].y = 0;
				mBasePoints [6].z = mCornersVertices [2].z;
			}

		
            if (Util.IsVector3ApproximatelyEqual(mCornersVertices[3], Vector3.zero) || this.subWallRoot.childCount > 0) {
				v2HalfThick = halfThick * v3;
				mBasePoints [7].x = mSelfPathPoints [1].x + v2HalfThick.x;
				mBasePoints [7].y = 0;
				mBasePoints [7].z = mSelfPathPoints [1].z + v2HalfThick.z;
			} else {
				mBasePoints [7].x = mCornersVertices [3].x;
				mBasePoints [7].y = 0;
				mBasePoints [7].z = mCornersVertices [3].z;
			}

			//求墙1的顶面的v2和v3平行线上的点的坐标
			mBasePoints[0].x = mBasePoints [4].x;
			mBasePoints[0].y = mBasePoints [4].y + Height;
			mBasePoints[0].z = mBasePoints [4].z;
			mBasePoints[1].x = mBasePoints [5].x;
			mBasePoints[1].y = mBasePoints [5].y + Height;
			mBasePoints[1].z = mBasePoints [5].z ;
			mBasePoints[2].x = mBasePoints [6].x;
			mBasePoints[2].y = mBasePoints [6].y + Height;
			mBasePoints[2].z = mBasePoints [6].z;
			mBasePoints[3].x = mBasePoints [7].x;
			mBasePoints[3].y = mBasePoints [7].y + Height;
			mBasePoints[3].z = mBasePoints [7].z;

			// Points 8 and 9 are the path ends raised to Height; the two shadow triangles in
			// FillMesh use them as apexes.
			mBasePoints [8].x = mSelfPathPoints [0].x;
			mBasePoints [8].y = mSelfPathPoints[0].y +  Height;
			mBasePoints [8].z = mSelfPathPoints [0].z;

			mBasePoints [9].x = mSelfPathPoints [1].x;
			mBasePoints [9].y = mSelfPathPoints [1].y +  Height;
			mBasePoints [9].z = mSelfPathPoints [1].z;
		}

		//优化临时变量缓存
		protected void SetVector2Value(float x,float y,ref Vector2 posA)
		{
			// Writing through ref changes the array element in place, with no temporary Vector2.
			posA.x = x;
			posA.y = y;
		}


		/// <summary>
		/// 更新Mesh的信息
		/// </summary>
		protected virtual void FillMesh()
		{
			// Allocates the buffers and renderer components once. cachedRenderers is set here so
			// the texture setters can reach the renderer. The index buffers are built when the
			// filter is first created and again after a side shadow toggle.
			if (mMeshVertices == null) {
				mMeshVertices = new Vector3[42];
			}
			if (mMeshUV == null) {
				mMeshUV = new Vector2[42];
			}
			if (mMeshNormals == null) {
				mMeshNormals = new Vector3[42];
			}
			if (mMeshLightUV == null) {
				mMeshLightUV = new Vector2[42];
			}

			if (this.mMeshRender == null)
			{
				this.mMeshRender = this.gameObject.AddComponent<MeshRenderer>();
				cachedRenderers = new Renderer[] { mMeshRender };
			}

			if (this.mMeshFilter == null)
			{
				this.mMeshFilter = this.gameObject.AddComponent<MeshFilter>();
				CreateWallMesh();
			}

			if (mShouldClearMesh) {
				CreateWallMesh ();
			    mShouldClearMesh = false;
		    }

			//墙体3D顶点创建规则，以左右面都为长方形为基础来创建的，上端顶点和底部顶点一致
			int vCount = 8;
			/////使用阴影时，需要加入4个顶点///
			if (useShadow) {
				if (mEnableLeftShadow) {
					vCount += 2;
				}
				if (mEnableRightShadow) {
					vCount += 2;
				}
			}

			Vector3[] wallVertices = mBasePoints;
			int pos = 0;
			
			Vector3 v2 = Vector3.Cross(Vector3.up, this.mDir);
			v2.Normalize ();
			Vector3 v3 = Vector3.Cross(this.mDir, Vector3.up);
			v3.Normalize ();
			Vector3 dirInv = -this.mDir;
			Vector3 dir = this.mDir;

			//包围墙体的6个面的顶点信息
			pos = 0;
			if (mMesh == null) {
				mMesh = new Mesh ();
			}
			Mesh mesh = this.mMesh;
			// Vertices are written six per face in a fixed order: right, left, top, bottom only
			// when the wall is suspended, front, back, then the two shadow triangles. Skipping the
			// bottom moves the front face from slot 24 to slot 18.
			Vector3[] vs = mMeshVertices;
			//右面顶点
			vs [pos++] = wallVertices [0];
			vs [pos++] = wallVertices [3];
			vs [pos++] = wallVertices [7];
			vs [pos++] = wallVertices [0];
			vs [pos++] = wallVertices [7];
			vs [pos++] = wallVertices [4];
			
			//左面顶点
			vs [pos++] = wallVertices [2];
			vs [pos++] = wallVertices [1];
			vs [pos++] = wallVertices [5];
			vs [pos++] = wallVertices [2];
			vs [pos++] = wallVertices [5];
			vs [pos++] = wallVertices [6];
			
			//上面顶点
			vs [pos++] = wallVertices [0];
			vs [pos++] = wallVertices [1];
			vs [pos++] = wallVertices [2];
			vs [pos++] = wallVertices [0];
			vs [pos++] = wallVertices [2];
			vs [pos++] = wallVertices [3];

			//下面顶点
			//墙体悬空时才需要显示下底面
			if (!this.Suspend.Equals (0f)) {
				vs [pos++] = wallVertices [4];
				vs [pos++] = wallVertices [6];
				vs [pos++] = wallVertices [5];
				vs [pos++] = wallVertices [4];
				vs [pos++] = wallVertices [7];
				vs [pos++] = wallVertices [6];
			}
			
			//前侧面
			vs [pos++] = wallVertices [1];
			vs [pos++] = wallVertices [0];
			vs [pos++] = wallVertices [4];
			vs [pos++] = wallVertices [1];
			vs [pos++] = wallVertices [4];
			vs [pos++] = wallVertices [5];
			
			//后侧面
			vs [pos++] = wallVertices [3];
			vs [pos++] = wallVertices [2];
			vs [pos++] = wallVertices [7];
			vs [pos++] = wallVertices [2];
			vs [pos++] = wallVertices [6];
			vs [pos++] = wallVertices [7];

			//左侧阴影
			vs [pos++] = wallVertices [1];
			vs [pos++] = wallVertices [0];
			vs [pos++] = wallVertices [8];

			//右侧阴影
			vs [pos++] = wallVertices [3];
			vs [pos++] = wallVertices [2];
			vs [pos++] = wallVertices [9];

			pos = 0;
			//包围墙体的6个面的多边形信息
			
			//右面UV， 由于模型原因，010平面为右面墙的左面墙边线，U方向为0，以此横向开始逆时针属于U方向，纵向为V
			//左右两侧plane的纹理坐标信息
			var wuvs = mMeshUV;
			float minU, minV, maxU, maxV;
			// A face using the default wall bundle takes the UV fractions as they are, so its
			// texture spans the full face without tiling. Other textures are multiplied by the
			// repeat counts: fractions 0.25 to 0.5 with a repeat of 3 give U from 0.75 to 1.5.
			if (this.mRightTextureBundleObj != null && this.mRightTextureBundleObj.title.Equals (DefaultWallBundleObjTitle)) {
				minU = StartUVPercent [0];
				minV = StartUVPercent [1];
				maxU = this.EndUVPercent [0];
				maxV = this.EndUVPercent [1];
			} else {
				minU = StartUVPercent [0] * this.mRepeatUV[0];
				minV = StartUVPercent [1] * this.mRepeatUV[1];
				maxU = this.EndUVPercent [0] * this.mRepeatUV[0];
				maxV = this.EndUVPercent [1] * this.mRepeatUV[1];
			}
			//	***
			// - *
			// * -
			// *** 
			SetVector2Value(minU, maxV, ref wuvs[pos++]);
			SetVector2Value(maxU, maxV, ref wuvs[pos++]);
			SetVector2Value(maxU, minV, ref wuvs[pos++]);

			SetVector2Value(minU, maxV, ref wuvs[pos++]);
			SetVector2Value(maxU, minV, ref wuvs[pos++]);
			SetVector2Value(minU, minV, ref wuvs[pos++]);
			
			//左面UV (由于模型原因，和右面同理逆时针排序)
			if (this.mLeftTextureBundleObj != null && this.mLeftTextureBundleObj.title.Equals (DefaultWallBundleObjTitle)) {
				minU = StartUVPercent [2];
				minV = StartUVPercent [3];
				maxU = this.EndUVPercent [2];
				maxV = this.EndUVPercent [3];
			} else {
				minU = StartUVPercent [2]* this.mRepeatUV[2];
				minV = StartUVPercent [3]* this.mRepeatUV[3];
				maxU = this.EndUVPercent [2]* this.mRepeatUV[2];
				maxV = this.EndUVPercent [3]* this.mRepeatUV[3];
			}
			SetVector2Value(maxU, maxV, ref wuvs[pos++]);
			SetVector2Value(minU, maxV, ref wuvs[pos++]);
			SetVector2Value(minU, minV, ref wuvs[pos++]);

			SetVector2Value(maxU, maxV,  ref wuvs[pos++]);
			SetVector2Value(minU, minV, ref wuvs[pos++]);
			SetVector2Value(maxU, minV, ref wuvs[pos++]);
			
			//上面UV
			SetVector2Value(0, 1, ref wuvs[pos++]);
			SetVector2Value(0, 1, ref wuvs[pos++]);
			SetVector2Value(1, 1, ref wuvs[pos++]);
			SetVector2Value(0, 1, ref wuvs[pos++]);
			SetVector2Value(1, 1, ref wuvs[pos++]);
			SetVector2Value(1, 0, ref wuvs[pos++]);
			
			//下面UV
			//墙体悬空时才需要显示下底面
			if (!this.Suspend.Equals (0f)) {
				SetVector2Value(0, 1, ref wuvs[pos++]);
				SetVector2Value(1, 1, ref wuvs[pos++]);
				SetVector2Value(0, 1, ref wuvs[pos++]);
				SetVector2Value(0, 1, ref wuvs[pos++]);
				SetVector2Value(1,  0, ref wuvs[pos++]);
				SetVector2Value(1, 1, ref wuvs[pos++]);

			}
			
			//前侧UV
			SetVector2Value(0, 1, ref wuvs[pos++]);
			SetVector2Value(1, 1, ref wuvs[pos++]);
			SetVector2Value(1, 0, ref wuvs[pos++]);
			SetVector2Value(0,  1,ref wuvs[pos++]);
			SetVector2Value(1, 0, ref wuvs[pos++]);
			SetVector2Value(0, 0, ref wuvs[pos++]);
			
			//后侧UV
			SetVector2Value(0, 1, ref wuvs[pos++]);
			SetVector2Value(1, 1, ref wuvs[pos++]);
			SetVector2Value(0, 0, ref wuvs[pos++]);
			SetVector2Value(1, 1, ref wuvs[pos++]);
			SetVector2Value(1, 0, ref wuvs[pos++]);
			SetVector2Value(0, 0, ref wuvs[pos++]);

			//左右阴影处UV
			SetVector2Value(0, 1, ref wuvs[pos++]);
			SetVector2Value(1, 1, ref wuvs[pos++]);
			SetVector2Value(0, 0, ref wuvs[pos++]);
			SetVector2Value(0, 1, ref wuvs[pos++]);
			SetVector2Value(1, 1, ref wuvs[pos++]);
			SetVector2Value(0, 0, ref wuvs[pos++]);

			pos = 0;
			//墙体6个面对应的法线方向,按照顶点顺序顺序指定顶点法线

			//墙体右面法线
			var nors = mMeshNormals;
			// Right-face normals point along Cross(up, dir) and left-face normals the opposite
			// way; the end faces use the reversed and the forward wall direction, and the top and
			// shadow triangles point up.
			nors[pos++] = v2;
			nors[pos++] = v2;
			nors[pos++] = v2;
			nors[pos++] = v2;
			nors[pos++] = v2;
			nors[pos++] = v2;
		
			//墙体左面法线
			nors[pos++] = v3;
			nors[pos++] = v3;
			nors[pos++] = v3;
			nors[pos++] = v3;
			nors[pos++] = v3;
			nors[pos++] = v3;
			
			//墙体上面法线
			nors[pos++] = Vector3.up;
			nors[pos++] = Vector3.up;
			nors[pos++] = Vector3.up;
			nors[pos++] = Vector3.up;
			nors[pos++] = Vector3.up;
			nors[pos++] = Vector3.up;
			
			//墙体下面法线
			//墙体悬空时才需要显示下底面
			if(!this.Suspend.Equals(0f))
			{
				nors[pos++] = Vector3.down;
				nors[pos++] = Vector3.down;
				nors[pos++] = Vector3.down;
				nors[pos++] = Vector3.down;
				nors[pos++] = Vector3.down;
				nors[pos++] = Vector3.down;
			}
			
			
			//墙体前面法线
			nors[pos++] = dirInv;
			nors[pos++] = dirInv;
			nors[pos++] = dirInv;
			nors[pos++] = dirInv;
			nors[pos++] = dirInv;
			nors[pos++] = dirInv;
			
			//墙体后面法线
			nors[pos++] = dir;
			nors[pos++] = dir;
			nors[pos++] = dir;
			nors[pos++] = dir;
			nors[pos++] = dir;
			nors[pos++] = dir;

			//墙体左预留阴影处法线
			nors[pos++] = Vector3.up;
			nors[pos++] = Vector3.up;
			nors[pos++] = Vector3.up;

			//墙体右预留阴影处法线
			nors[pos++] = Vector3.up;
			nors[pos++] = Vector3.up;
			nors[pos++] = Vector3.up;

			pos = 0;
			// The second UV set covers only the two side faces and always uses the unscaled
			// fractions, so it stays within the range 0 to 1 whatever the tiling.
			minU = StartUVPercent [0];
			minV = StartUVPercent [1];
			maxU = this.EndUVPercent [0];
			maxV = this.EndUVPercent [1];
			SetVector2Value (minU, maxV, ref mMeshLightUV [pos++]);
			SetVector2Value (maxU, maxV, ref mMeshLightUV [pos++]);
			SetVector2Value (maxU, minV, ref mMeshLightUV [pos++]);
			SetVector2Value (minU, maxV, ref mMeshLightUV [pos++]);
			SetVector2Value (maxU, minV, ref mMeshLightUV [pos++]);
			SetVector2Value (minU, minV, ref mMeshLightUV [pos++]);

			//左侧第二个面
			minU = StartUVPercent [2];
			minV = StartUVPercent [3];
			maxU = this.EndUVPercent [2];
			maxV = this.EndUVPercent [3];
			SetVector2Value (maxU, maxV, ref mMeshLightUV [pos++]);
			SetVector2Value (minU, maxV, ref mMeshLightUV [pos++]);
			SetVector2Value (minU, minV, ref mMeshLightUV [pos++]);
			SetVector2Value (maxU, maxV, ref mMeshLightUV [pos++]);
			SetVector2Value (minU, minV, ref mMeshLightUV [pos++]);
			SetVector2Value (maxU, minV, ref mMeshLightUV [pos++]);

			mesh.subMeshCount = 3;
			mesh.uv = wuvs;
			mesh.uv2 = mMeshLightUV;
			mesh.normals = nors;
			mesh.vertices = vs;
			//根据新的顶点信息重新计算整个包围盒子
			mesh.RecalculateBounds();
			
			// The mesh is also set as the filter's sharedMesh, the same instance.
			this.mMeshFilter.mesh = mesh;
			this.mMeshFilter.sharedMesh = mesh;
		}

		/// <summary>
		/// 获取墙体装饰材料资料参数对象
		/// </summary>
		/// <returns>墙体装饰材料资料参数</returns>
		public override WallDecorateParam GetDecorateParam()
		{
			// The snapshot holds the current UVMultiple array itself, so a wall that receives it
			// through SetWallDecorateParam shares that array.
			StraightWallDecorateParam wdp = new StraightWallDecorateParam ();
			wdp.ShadowThickFac = this.mShadowThickFac;
			wdp.UseShadow = useShadow;
			wdp.Thick = this.Thick;
			wdp.Height = this.Height;
			wdp.RightTexBundleID = this.mRightTextureBundleID;
			wdp.LeftTexBundleID = this.mLeftTextureBundleID;
			wdp.EnableRightShadow = this.mEnableRightShadow;
			wdp.EnableLeftShadow = this.mEnableLeftShadow;
			wdp.UVMultiple = this.UVMultiple;
			wdp.Type = "StraightManualWall";
			wdp.ShowStatus = IsShowStatus;
			return wdp;
		}

		/// <summary>
		/// 设置墙的装修材质和参数
		/// </summary>
		/// <param name="param">墙装修材料信息</param>
		public override void SetWallDecorateParam(WallDecorateParam param)
		{
            // Expects a StraightWallDecorateParam. The texture setters may start bundle loads, and
            // the side shadow setters mark the mesh for an index rebuild on the next FillMesh.
            StraightWallDecorateParam swdp = param as StraightWallDecorateParam;
			//还原墙体其他信息
			base.SetWallDecorateParam(swdp);
			//还原墙体阴影信息
			this.useShadow = swdp.UseShadow;
			this.mShadowThickFac = swdp.ShadowThickFac;
			//还原墙体左右面实体的纹理材质
			this.RightTextureBundleID = swdp.RightTexBundleID;
			this.LeftTextureBundleID = swdp.LeftTexBundleID;
			this.EnableLeftShadow = swdp.EnableLeftShadow;
			this.EnableRightShadow = swdp.EnableRightShadow;
			this.UVMultiple = swdp.UVMultiple;
		}

		/// <summary>
		/// 创建一个Memento对象，并把对象中的信息保存。
		/// </summary>
		/// <remarks> 注：该方法支持Undo操作，创建Wall快照对象 </remarks>
		/// <returns></returns>
		public override IMemento CreateMemento()
		{
			//创建墙的快照对象
			return new StraightWallMemento(this);
		}
		
		
		/// <summary>
		/// 将一个备忘路对象还原成当前类对象
		/// </summary>
		/// <remarks> 注：该方法支持Undo操作，还原Wall快照对象 </remarks>
		/// <param name="mem">IMemento类接口对象</param>
		public override void RestoreMemento(IMemento mem)
		{
			// Expects a StraightWallMemento; the memento restores the state itself.
			StraightWallMemento memento = mem as StraightWallMemento;
			memento.Restore (this);
		}

		public override void Clear()
		{
			// Unsubscribes this wall's handlers from the bundle objects it currently holds, using
			// the flags set in GetBundleObj.
			base.Clear ();

			if (this.mRegRightBundleCallback) {
				this.mRightTextureBundleObj.CallbackEvent -= RightTextureBundleCallback;
			}

			if (this.mRegLeftBundleCallback) {
				this.mLeftTextureBundleObj.CallbackEvent -= LeftTextureBundleCallback;
			}
		}

		/// <summary>
		/// 克隆该实例对象，该功能支持建筑/楼层的克隆
		/// </summary>
		/// <param name="cloneId">克隆对象的Id号</param>
		/// <param name="parentObj">父对象</param>
		public override BaseObject Clone(string cloneId, BaseObject parentObj)
		{
			// Beyond what CreateObject sets up, the clone receives this wall's decorate
			// parameters, and every door or window is cloned with a fresh ID and attached to the
			// new wall.
			StraightManualWall clonedWall = ObjectManager.Instance.CreateObject<StraightManualWall>(cloneId, parentObj);
			clonedWall.name = "(clone)" + this.Cls;
			clonedWall.SetWallDecorateParam (GetDecorateParam ());

			//复制子门窗
			for (int i = 0; i < doorOrWindowRoot.childCount; ++i)
			{
				DoorOrWindow srcDoorOrWin = doorOrWindowRoot.GetChild (i).GetComponent<DoorOrWindow> ();
				DoorOrWindow destDoorOrWin = srcDoorOrWin.Clone(manager.GenObjectID(), clonedWall) as DoorOrWindow;
				destDoorOrWin.ParentObject = clonedWall;
			}

			return clonedWall;
		}

		public override BaseObject Clone(string cloneId)
		{
			// Without a parent argument the clone goes under this wall's own parent.
			return Clone (cloneId, ParentObject);
		}

		#region 带转角点
		/// <summary>
		/// 将墙壁信息保存于LitJson对象并返回JsonData
		/// </summary>
		/// <returns>单个墙壁的信息集</returns>
		public override void SaveJson(LitJson.JsonWriter jsonWriter)
		{
			// Only values that differ from the defaults are written: a texture ID different from
			// the default bundle, and a UV multiple different from {1, 1}, stored as two strings
			// under "UVMutiple". LoadJson reads the same key.
			base.SaveJson (jsonWriter);

			//保存墙体左右面的材质图片BundleID(该保存按需求修改)
			if (!mLeftTextureBundleID.Equals(StraightManualWall.DefaultWallBundleID))
			{
				jsonWriter.WritePropertyName("leftTexBundleID");
				jsonWriter.Write(mLeftTextureBundleID);
			}
			if (!mRightTextureBundleID.Equals(StraightManualWall.DefaultWallBundleID))
			{
				jsonWriter.WritePropertyName("rightTexBundleID");
				jsonWriter.Write(mRightTextureBundleID);
			}
			//保存墙体表面UV拉伸参数
			if (this.UVMultiple [0] != StraightManualWall.DefaultUVMultiple [0] || this.UVMultiple [1] != StraightManualWall.DefaultUVMultiple [1]) {
				jsonWriter.WritePropertyName ("UVMutiple");
				jsonWriter.WriteArrayStart ();
				jsonWriter.Write (this.UVMultiple [0].ToString ());
				jsonWriter.Write (this.UVMultiple [1].ToString ());
				jsonWriter.WriteArrayEnd ();
			}
		
		}

		/// <summary>
		/// 从LitJson对象载入墙壁信息
		/// </summary>
		public override void LoadJson(JsonData jsonData)
		{
			// Missing keys leave the current values in place, and an empty stored ID falls back to
			// the default through the texture setters.
			base.LoadJson (jsonData);

			//载入墙体左侧贴图
			if (jsonData.Inst_Object.ContainsKey("leftTexBundleID"))
			{
				LeftTextureBundleID = jsonData["leftTexBundleID"].ToString();
			}

	        //载入墙体右侧贴图
            if (jsonData.Inst_Object.ContainsKey("rightTexBundleID"))
			{
				RightTextureBundleID = jsonData["rightTexBundleID"].ToString();
			}
			//载入墙体表面UV拉伸比例
			if (jsonData.Inst_Object.ContainsKey("UVMutiple"))
			{
				JsonData mul = jsonData["UVMutiple"];
				// The parsed values go into the existing UVMultiple array, so any other holder of
				// that same array sees them too.
				this.UVMultiple[0] = float.Parse(mul[0].ToString());
				this.UVMultiple[1] = float.Parse(mul[1].ToString());
			}
		}

		#endregion

		#region 精简不带转角点
		/// <summary>
		/// 将墙壁信息保存于LitJson对象并返回JsonData
		/// </summary>
		/// <returns>单个墙壁的信息集</returns>
		public override void SaveJson_Simplify(LitJson.JsonWriter jsonWriter)
		{
			// Same rules as SaveJson but with short keys, and texture IDs are stored as indices
			// into SceneLoader's table of used bundles.
			base.SaveJson_Simplify(jsonWriter);

			//保存墙体左右面的材质图片BundleID(该保存按需求修改)
			if (!mLeftTextureBundleID.Equals(StraightManualWall.DefaultWallBundleID))
			{
				jsonWriter.WritePropertyName("lBIdx");
				jsonWriter.Write(SceneLoader.Instance.GetUsedIndexByBundleId(mLeftTextureBundleID));
			}
			if (!mRightTextureBundleID.Equals(StraightManualWall.DefaultWallBundleID))
			{
				jsonWriter.WritePropertyName("rBIdx");
				jsonWriter.Write(SceneLoader.Instance.GetUsedIndexByBundleId(mRightTextureBundleID));
			}
			//保存墙体表面UV拉伸参数
			if (this.UVMultiple [0] != StraightManualWall.DefaultUVMultiple [0] || this.UVMultiple [1] != StraightManualWall.DefaultUVMultiple [1]) {
				jsonWriter.WritePropertyName ("uvMul");
				jsonWriter.WriteArrayStart ();
				jsonWriter.Write (this.UVMultiple [0].ToString ());
				jsonWriter.Write (this.UVMultiple [1].ToString ());
				jsonWriter.WriteArrayEnd ();
			}
		}

		/// <summary>
		/// 从LitJson对象载入精简的墙壁信息
		/// </summary>
		public override void LoadJson_Simplify(JsonData jsonData)
		{
			// Indices are turned back into bundle IDs through SceneLoader before the texture
			// setters run.
			base.LoadJson_Simplify (jsonData);

			if (jsonData.Inst_Object.ContainsKey("lBIdx"))
			{
				LeftTextureBundleID = SceneLoader.Instance.GetBundleIdByUsedIndex(int.Parse(jsonData["lBIdx"].ToString()));
			}

			if (jsonData.Inst_Object.ContainsKey("rBIdx"))
			{
				RightTextureBundleID = SceneLoader.Instance.GetBundleIdByUsedIndex(int.Parse(jsonData["rBIdx"].ToString()));
			}
			//载入墙体表面UV拉伸比例
			if (jsonData.Inst_Object.ContainsKey("uvMul"))
			{
				JsonData mul = jsonData["uvMul"];
				this.UVMultiple[0] = float.Parse(mul[0].ToString());
				this.UVMultiple[1] = float.Parse(mul[1].ToString());
			}
		}
		#endregion

		/// <summary>
		/// 定义直线墙备忘路对象
		/// </summary>
		public class StraightWallMemento : WallMemento
		{
			public StraightWallMemento()
			{ 
			}

			public StraightWallMemento(StraightManualWall m)
				: base(m)
			{ 
			}

			/// <summary>
			/// 还原墙体至备忘录保存的状态
			/// </summary>
			/// <param name="m">要还原的对象</param>
			public override void Restore(Wall m)
			{
				// Adds nothing of its own; the base WallMemento does the whole restore.
				base.Restore (m);
			}

			public override string MementoType()
			{
				// Names the memento type with the same string this wall returns from Cls.
				return "StraightManualWall";
			}
		}
	}
}
