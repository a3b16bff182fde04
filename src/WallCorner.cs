/*
 * Represents a wall junction on a floor plan. It keeps the list of walls that meet there, places a
 * marker prefab under the floor's corner root, and writes the end vertices of each straight manual
 * wall that touches it. Loading JSON or restoring a memento only stages a position and clears
 * mIsLoaded. The next Build applies that position, creates the marker on its first call, rescales
 * it to the tallest attached wall and recomputes the wall vertices. Until then, Position returns
 * the staged value with y replaced by the parent's height.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
	public class WallCorner : BaseObject
	{
		/// <summary>
		/// Snapshot of a corner's world position, parent floor ID and own ID, used for undo and
		/// JSON. It carries no wall list, so restoring it leaves mWalls untouched.
		/// </summary>
		public class WallCornerMemento : IMemento
		{
			protected Vector3 position;
			protected string mFloorID;
			protected string mID;

			public WallCornerMemento()
			{
			}

			public WallCornerMemento(WallCorner m)
			{
				position = m.Position;
				// Reads ParentObject.ID, so the corner must already have a parent when the
				// snapshot is taken.
				mFloorID = m.ParentObject.ID;
				mID = m.ID;
			}

			public string GetID()
			{
				return mID;
			}

			public string GetParentID()
			{
				return mFloorID;
			}

			public string MementoType()
			{
				return typeof(WallCorner).Name;
			}

			public void SerializeToJson(JsonWriter jsonWriter)
			{
				jsonWriter.WritePropertyName("type");
				// Writes the numeric ObjectType as "type"; DeseriallizeFromJson does not read this
				// key back.
				jsonWriter.Write((int)ObjectType.WALLCORNER);
				jsonWriter.WritePropertyName("pos");
				jsonWriter.Write(StringConverter.ToString(position));
				jsonWriter.WritePropertyName("pID");
				jsonWriter.Write(mFloorID);
				jsonWriter.WritePropertyName("id");
				jsonWriter.Write(mID);
			}

			/// <summary>
			/// Expects the pos, pID and id keys to be present.
			/// </summary>
			public void DeseriallizeFromJson(JsonData jsonData)
			{
				position = StringConverter.ParseVector3(jsonData["pos"].ToString());
				mFloorID = jsonData["pID"].ToString();
				mID = jsonData["id"].ToString();
			}

			/// <summary>
			/// Does not move the transform. It stages the position and marks the corner unloaded,
			/// so the next Build call applies it.
			/// </summary>
			public virtual void Restore(WallCorner m)
			{
				BaseObject parent = ObjectManager.Instance.FindObject<BaseObject>(mFloorID);
				m.mLoadPos = position;
				m.mIsLoaded = false;
				m.ParentObject = parent;
			}
		}

		/// <summary>
		/// When true, Show keeps the marker icon hidden whatever flag it receives, and Build ends
		/// by hiding the corner.
		/// </summary>
		public static bool AlwaysHide = false;
		public static string TAG = "WallCorner";
		/// <summary>
		/// Layer name used for picking; SetPickEnabled switches between it and Ignore Raycast.
		/// </summary>
		public static string Layer = typeof(WallCorner).Name;

		public static Color DefaultColor = Color.white;
		/// <summary>
		/// Every attached wall, sub walls included; the Walls getter filters the sub kinds out.
		/// </summary>
		protected List<Wall> mWalls;
		protected bool mEnableReferenceMode;
		/// <summary>
		/// Used as the marker collider height in RefreshPrefabInfo, independent of the walls'
		/// heights.
		/// </summary>
		private static float Height = Brush.MANUALWALL_HEIGHT;
		/// <summary>
		/// Pending world position from LoadJson or a memento, meaningful only while mIsLoaded is
		/// false.
		/// </summary>
		private Vector3 mLoadPos = Vector3.zero;
		/// <summary>
		/// False between a load or restore and the next Build; Position and RelativePosition read
		/// mLoadPos in that state.
		/// </summary>
		private bool mIsLoaded = true;
		/// <summary>
		/// mPrefab is the instantiated marker root under this transform; mRealPrefab is its first
		/// child, whose renderers are cached.
		/// </summary>
		protected GameObject mPrefab;
		protected GameObject mRealPrefab;
		/// <summary>
		/// Scale saved by OnSelect before it doubles x and z, and put back by OnDeselect.
		/// </summary>
		private Vector3 mOrgScale;
		/// <summary>
		/// Cached transform, set in Awake and lazily in the Position getter.
		/// </summary>
		private Transform trans = null;

		/// <summary>
		/// The Position setter reads ParentObject, so CreateObject must assign the floor first.
		/// Build runs immediately; with no walls attached yet it only creates and places the
		/// marker.
		/// </summary>
		public static WallCorner Create(string id, Vector3 position, BaseObject floor)
		{
			WallCorner cornor = ObjectManager.Instance.CreateObject<WallCorner>(id, floor);
			cornor.Position = position;
			cornor.name = "wallCorner";
			cornor.Build();
			GameObjectUtil.SetLayerRecursively(cornor.gameObject, Layer);
			return cornor;
		}

		/// <summary>
		/// Unlike Create, this does not call Build or set the layer.
		/// </summary>
		public static WallCorner CreateSubWallCorner(string id, Vector3 position, BaseObject parent)
		{
			SubWallCorner cornor = ObjectManager.Instance.CreateObject<SubWallCorner>(id, parent);
			cornor.Position = position;
			cornor.name = "SubWallCorner";
			return cornor;
		}

		public override string Cls {
			get {
				return "WallCorner";
			}
		}

		public override int ClsID {
			get {
				return (int)ObjectType.WALLCORNER;
			}
		}

		public override string TagString {
			get {
				return "WallCorner";
			}
		}

		/// <summary>
		/// Reference mode also toggles picking, and Switch3D hides the corner while it is on.
		/// </summary>
		public bool EnableReferenceMode {
			get {
				return mEnableReferenceMode;
			}
			set {
				mEnableReferenceMode = value;
				PickEnabled = value;
			}
		}

		/// <summary>
		/// Fixed 0.3 by 0.3 rectangle in the XZ plane whose minimum corner is the corner position,
		/// so it is not centred on it.
		/// </summary>
		public Rect Bound {
			get{ 
				return new Rect(Position.x, Position.z,0.3f, 0.3f); 
			}
		}

		public Vector3 RelativePosition{
			get {
				if (!mIsLoaded) {
					return mLoadPos - parentObject.transform.position;
				} else {
					return transform.localPosition;
				}
			}
		}

		public Vector3 Position {
			get {
				Vector3 v = Vector3.zero;
				if (!mIsLoaded) {
					// Writes the parent's height into the pending position on each read, so y
					// follows the floor.
					mLoadPos.y = parentObject.transform.position.y;
					return mLoadPos;
				} else {
					if (trans == null) {
						trans = transform;
					}
					v = trans.position;
					return v;
				}
			}
			set {
				// Y is forced to the floor's world height. For example, setting (2,5,3) on a floor
				// at y=3 yields (2,3,3).
				value.y = ParentObject.transform.position.y;
				transform.position = value;
			}
		}

		public Vector2 PositionV2 {
			get {
				return new Vector2 (Position.x, Position.z);
			}
		}

		/// <summary>
		/// Builds a new list on every access, dropping SUBWALL and SUBPREFABWALL entries, so loops
		/// that index Walls rebuild it each time.
		/// </summary>
		public List<Wall>Walls {
			get {
				List<Wall> walls = new List<Wall>();
				for(int i = 0;i < mWalls.Count;i++)
				{
					Wall wall = mWalls[i];
					if(wall.ClsID == (int)ObjectType.SUBWALL || wall.ClsID == (int)ObjectType.SUBPREFABWALL)
					{
						continue;
					}
					walls.Add(wall);
				}		
				return walls;
			}

			// The setter replaces the raw list, sub walls included.
			set {
				mWalls = value;
			}
		}

		void Awake()
		{
			trans = transform;
		}

		public void SetColor(Color color)
		{
			// Assigning material.color makes Unity give each renderer its own material instance.
			for (int i = 0; i < cachedRenderers.Length; i++) {
				cachedRenderers[i].material.color = color;
			}
		}

		/// <summary>
		/// An unpickable corner is moved to Ignore Raycast on its whole hierarchy, and enabling
		/// picking moves it back to the WallCorner layer.
		/// </summary>
		public override void SetPickEnabled (bool bEnable)
		{
			base.SetPickEnabled (bEnable);
			if (isPickEnabled) {
				ObjectUtil.SetLayerRecursively(gameObject,Layer);
			}
			else{
				ObjectUtil.SetLayerRecursively(gameObject,"Ignore Raycast");
			}
		}

		/// <summary>
		/// Only the first cached renderer is toggled. The mPrefab check keeps this from running
		/// before Build has filled cachedRenderers.
		/// </summary>
		private void ShowIcon(bool flag)
		{
			if (mPrefab != null) {
				cachedRenderers[0].enabled = flag;
			}
		}

		/// <summary>
		/// The icon shows only under an orthographic main camera. AlwaysHide overrides flag, and
		/// isShown stores the overridden value.
		/// </summary>
		public override void Show(bool flag)
		{
			base.Show(flag);
			if (AlwaysHide) {
				flag = false;
			}
			if (Global.mainCamera.orthographic) {
				ShowIcon (flag);
			} else {
				ShowIcon (false);
			}
			isShown = flag;
		}

		/// <summary>
		/// A true flag means 3D view, and the marker is deactivated. A hidden corner returns early,
		/// and in reference mode the corner is hidden instead.
		/// </summary>
		public void Switch3D(bool flag)
		{
			if (isShown == false) {
				return;
			}
			if (EnableReferenceMode) {
				Show (false);
				return;
			}
			if (flag) {
				if (isShown) {
					mPrefab.SetActive (false);
					ShowIcon (false);
				}
			} else {
				if (isShown) {
					mPrefab.SetActive (true);
					ShowIcon (true);
				} else {
					ShowIcon (false);
				}
			}
		}

		/// <summary>
		/// The parent must be a FloorPlan. The corner is reparented under cornerRoot and added to
		/// cornerList. Reassigning Position then reapplies the floor height, local Y is zeroed on
		/// both the corner and the marker, and the marker is rescaled.
		/// </summary>
		protected override void NotifyParentChanged ()
		{
			FloorPlan floor = parentObject as FloorPlan;
			transform.parent = floor.cornerRoot;
			floor.cornerList.Add(this);
			Vector3 position = Position;
			Position = position;
			Util.KeepLocalYAxisIsZero(gameObject);
			if (mPrefab) {
				Util.KeepLocalYAxisIsZero(mPrefab);
			}
			RefreshPrefabInfo ();
		}

		/// <summary>
		/// Marker y-scale is the tallest non-sub wall plus one: walls of 2.8 and 3.0 give 4.0, and
		/// no walls give 1. mWalls must be non-null.
		/// </summary>
		protected void RefreshPrefabInfo()
		{
			if (mPrefab != null) {
				Vector3 scale = mPrefab.transform.localScale;
				scale.y = GetMaxHeightOfWalls () + 1;
				mPrefab.transform.localScale = scale;
				CapsuleCollider col = mPrefab.transform.GetChild(0).GetComponent<CapsuleCollider>();
				col.height = Height;
			}
		}
		
		public override IMemento CreateMemento()
		{
			return new WallCornerMemento(this);
		}

		/// <summary>
		/// Restore only stages the position; Build must run afterwards to apply it.
		/// </summary>
		public override void RestoreMemento(IMemento mem)
		{
			WallCornerMemento wallCornerMem = mem as WallCornerMemento;
			wallCornerMem.Restore(this);
		}

		/// <summary>
		/// The corner builds first, so CalVertices has written the wall vertices before each
		/// attached wall, sub walls included, rebuilds.
		/// </summary>
		public void ReBuildAllWalls ()
		{
			Build ();
			for (int i = 0; i < mWalls.Count; i++) {
				mWalls [i].Build ();
			}
		}

		/// <summary>
		/// Creates the list on first use and ignores duplicates, so a wall appears at most once.
		/// </summary>
		public void AddWall(Wall wall)
		{
			if (mWalls == null) {
				mWalls = new List<Wall>();
			}
			if (!mWalls.Contains(wall)) {
				mWalls.Add(wall);
			}
		}
		
		/// <summary>
		/// Removing a wall that is not in the list does nothing.
		/// </summary>
		public void RemoveWall(Wall wall)
		{
			if (mWalls == null) {
				mWalls = new List<Wall>();
			}
			if (mWalls.Contains(wall)) {
				mWalls.Remove(wall);
			}
		}

		/// <summary>
		/// Angle, from GraphicAlgorithm.CalAngle, between the directions from this corner to the
		/// far ends of the two walls.
		/// </summary>
		protected float GetDirsAngle (Wall wall_1, Wall wall_2)
		{
			Vector3 firstWallDir = GetWallOtherCalPoint (wall_1) - Position;
			Vector3 secWallDir = GetWallOtherCalPoint (wall_2) - Position;
			return GraphicAlgorithm.CalAngle (firstWallDir, secWallDir);
		}
		
		/// <summary>
		/// Bidirectional bubble sort of mWalls by the angle each wall makes with the wall at index
		/// 0 when the call starts. CalVertices relies on this order to pair each wall with its next
		/// neighbour around the corner.
		/// </summary>
		protected void SortWalls ()
		{
			if (mWalls.Count > 1) {
				Wall tmpWall = mWalls [0];
				for (int i = 0, j = mWalls.Count - 1; i < j; i++) {
					Wall swapWall;
					for (int k = i; k < j; k++) {
						if (GetDirsAngle (tmpWall, mWalls [k]) > GetDirsAngle (tmpWall, mWalls [k + 1])) {
							swapWall = mWalls [k];
							mWalls [k] = mWalls [k + 1];
							mWalls [k + 1] = swapWall;
						}
					}
					j--;
					for (int k = j; k > i; k--) {
						if (GetDirsAngle (tmpWall, mWalls [k]) < GetDirsAngle (tmpWall, mWalls [k - 1])) {
							swapWall = mWalls [k];
							mWalls [k] = mWalls [k - 1];
							mWalls [k - 1] = swapWall;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Only StraightManualWall and PrefabWall are accepted. Any other wall class throws, which
		/// makes SortWalls fail while such a wall is attached.
		/// </summary>
		protected Vector3 GetWallOtherCalPoint (Wall wall)
		{
			if (wall is StraightManualWall || wall is PrefabWall){
				return wall.GetAnothorCorner (this).Position;
			} else {
				throw new Exception (wall.name + " is not wall type!");
			}
		}

		/// <summary>
		/// Lowest attached wall height, or float.MaxValue when no walls are attached.
		/// </summary>
		private float GetWallHeight()
		{
			float height = float.MaxValue;
			for (int i = 0; i < mWalls.Count; i++) {
				Wall w = mWalls[i];
				if(height > w.Height)
				{
					height = w.Height;
				}
			}
			return height;
		}		
		
		private Wall FindSecondWall (Wall firstWall, int index)
		{
			Wall secWall = null;
			int secWallIndex = -1;
			if (index == mWalls.Count - 1) {
				secWallIndex = 0;
			} else {
				secWallIndex = index + 1;
			}
			secWall = mWalls [secWallIndex];
			Wall result = secWall;
			while (secWallIndex != index) {
				secWall = mWalls [secWallIndex];
				float value = Vector3.Dot (firstWall.GetDirection (), secWall.GetDirection ());
				if (Util.IsFloat3ApproximatelyEqual (value, 1) || Util.IsFloat3ApproximatelyEqual (value, 0)) {
					if (secWallIndex == mWalls.Count - 1) {
						secWallIndex = 0;
					} else {
						secWallIndex++;
					}
				}else{
					break;
				}
			}
			return result;
		}
		
		private bool IsWallsSameHeight ()
		{
			float h = float.MinValue;
			if(Walls.Count > 0)
			{
				h = Walls[0].Height;
			}
			for (int i = 1; i < Walls.Count; i++) {
				if(h != Walls[i].Height)
				{
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Writes the end vertices that straight manual walls use at this corner, relative to each
		/// wall's Position. A lone straight wall gets two points offset half its thickness to
		/// either side. With several walls, each straight wall without sub walls is paired with the
		/// next such wall in sorted order. Their offset edges are intersected when they meet at
		/// more than 30 degrees; otherwise each wall keeps its plain offset.
		/// </summary>
		protected void CalVertices ()
		{
			if (mWalls.Count == 1) {
				Wall theWall = mWalls [0];
				if (theWall is StraightManualWall) {
					Vector3 v = theWall.GetAnothorCorner (this).Position;
					Vector3 dir = v - Position;
					dir.Normalize ();
					float thick = theWall.Thick / 2;
					// Cross(up, dir) is the horizontal perpendicular. For dir (1,0,0) it gives
					// (0,0,-1), so with thickness 0.2, v1 lies 0.1 toward -z and v2 lies 0.1
					// toward +z.
					Vector3 right = Vector3.Cross (Vector3.up, dir);
					right.Normalize ();
					Vector3 v1 = Position + right * thick;
					Vector3 v2 = Position - right * thick;
					StraightManualWall straightWall = theWall as StraightManualWall;
					SetCornersVertices (ref straightWall, ref v1, true);
					SetCornersVertices (ref straightWall, ref v2, false);
				}
			} else {
				SortWalls ();
				for (int i = 0; i < mWalls.Count; i++) {
					// Walls with children under subWallRoot are skipped here and are never chosen
					// as a partner.
					if (!(mWalls [i] is StraightManualWall) || mWalls [i].subWallRoot.childCount > 0)
						continue;
					StraightManualWall m1 = mWalls [i] as StraightManualWall;
					StraightManualWall m2 = null;
					int next = i;
					// Walks forward with wrap-around until it finds a straight wall without sub
					// walls, or comes back to m1.
					while (m2 == null) {
						if (next == mWalls.Count - 1) {
							next = 0;
						} else {
							next++;
						}
						if (mWalls [next].Equals (m1)) {
							break;
						}
						m2 = mWalls [next] as StraightManualWall;
						if (m2 != null && m2.subWallRoot.childCount > 0) {
							m2 = null;
						}
					}
					// With no partner, m1's first slot at this end is zeroed.
					if (m2 == null) {
						SetCornersVertices (ref m1, 0, 0, 0, true);
					} else {
						Vector3 v1 = m1.GetAnothorCorner (this).Position;
						Vector3 dir1 = v1 - Position;
						v1 = m2.GetAnothorCorner (this).Position;
						Vector3 dir2 = v1 - Position;
						dir1.Normalize ();
						dir2.Normalize ();
						// Normalize leaves a near-zero vector at zero, so this catches a wall
						// whose far end coincides with this corner.
						if (dir1.magnitude == 0 || dir2.magnitude == 0) {
							SetCornersVertices (ref m1, 0, 0, 0, true);
							SetCornersVertices (ref m2, 0, 0, 0, false);
						} else {	
							float thick = m1.Thick / 2;
							Vector3 right = Vector3.Cross (Vector3.up, dir1);
							right.Normalize ();
							Vector3 v1d = Position + right * thick;
							
							thick = m2.Thick / 2;
							// The operands are in the opposite order from m1's cross product, so
							// m2 is offset on the other side of its own direction.
							Vector3 left = Vector3.Cross (dir2, Vector3.up);
							left.Normalize ();
							Vector3 v2d = Position + left * thick;
							SetCornersVertices (ref m1, ref v1d, true);
							SetCornersVertices (ref m2, ref v2d, false);
							dir1.Normalize ();
							dir2.Normalize ();
							float angle = Vector3.Angle (dir1, dir2);
							// Vector3.Angle is unsigned, ranging from 0 to 180.
							if (angle > 30) {
								//如果大于30度就算墙的叉点
								if (Util.IsFloat3ApproximatelyEqual(Mathf.Abs(Vector3.Dot (dir1, dir2)), 1)) {
									//平行
									Vector3 Tmp = Vector3.Cross (dir1, Vector3.up);
									Tmp.Normalize ();
									// Parallel or opposite directions have no intersection, so
									// both walls' first slots at this end are zeroed.
									SetCornersVertices (ref m1, 0, 0, 0, true);
									SetCornersVertices (ref m2, 0, 0, 0, true);
								} else {
									// Intersection of the line through v1d along dir1 and the line
									// through v2d along dir2. A zero result leaves the offsets
									// written above in place.
									Vector3 point = GraphicAlgorithm.GetIntersectPos (v1d, dir1, v2d, dir2);
									if (!point.Equals (Vector3.zero)) {
										Vector3 tmpV = point;
										tmpV.y = this.Position.y+GetWallHeight();
										SetCornersVertices (ref m1, ref point, true);
										SetCornersVertices (ref m2, ref point, false);
									}
								}
							} else {
								SetCornersVertices (ref m1, ref v1d, true);
								SetCornersVertices (ref m2, ref v2d, false);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Stores pos relative to the wall's Position. Slots 0 and 1 belong to the wall's start
		/// corner and slots 2 and 3 to its end corner; flag picks the first of each pair. For
		/// example, when this corner is StartCorner and flag is false, slot 1 is written.
		/// </summary>
		private void SetCornersVertices (ref StraightManualWall wall, ref Vector3 pos, bool flag)
		{
			Vector3 v = pos - wall.Position;
			if (wall.StartCorner.Equals (this)) {
				if (flag) {
					Util.SetVector3Value (ref v, ref wall.CornersVertices [0]);
				} else {
					Util.SetVector3Value (ref v, ref wall.CornersVertices [1]);
				}
			} else {
				if (flag) {
					Util.SetVector3Value (ref v, ref wall.CornersVertices [2]);
				} else {
					Util.SetVector3Value (ref v, ref wall.CornersVertices [3]);
				}
			}
		}
		
		/// <summary>
		/// Picks the slot the same way as the other overload, but stores the raw coordinates
		/// without subtracting the wall position.
		/// </summary>
		private void SetCornersVertices (ref StraightManualWall wall, float x, float y, float z, bool flag)
		{
			int v;
			if (wall.StartCorner.Equals (this)) {
				if (flag) {
					v = 0;			
				} else {
					v = 1;

				}
			} else {
				if (flag) {
					v = 2;					
				} else {
					v = 3;
				}
			}		
			wall.CornersVertices [v] = new Vector3 (x, y, z);
		}
		
		/// <summary>
		/// Identifies sub walls by their Cls string here, unlike the ClsID check in Walls. Starting
		/// from 0 keeps the result non-negative.
		/// </summary>
		protected float GetMaxHeightOfWalls ()
		{
			float h = 0;
			for (int i = 0; i < mWalls.Count; i++) {
				Wall w = mWalls[i];
				if (w.Cls.CompareTo("SubStraightManualWall")==0 || w.Cls.CompareTo("SubPrefabWall")==0) {
					continue;
				}
				float tmp = mWalls [i].Height;
				if (tmp > h) {
					h = tmp;
				}
			}
			return h;
		}

		/// <summary>
		/// The staged position is applied before the marker is placed and the vertices are
		/// computed, so CalVertices works from the loaded location. The marker is instantiated
		/// once; later calls only rescale it, recentre it and recompute the vertices.
		/// </summary>
		public override void Build()
		{
			if (mWalls == null) {
				mWalls = new List<Wall>();
			}
			
			if (!mIsLoaded) {
				Position = mLoadPos;
				mIsLoaded = true;
			}
			if (mPrefab == null) {
				mPrefab = GameObject.Instantiate(DefaultResources.WallCornerPrefab) as GameObject;
				mPrefab.transform.parent = this.transform;
				mRealPrefab = mPrefab.transform.GetChild(0).gameObject;
				// Inactive renderers are included. ShowIcon, SetColor and the selection handlers
				// all share this array.
				cachedRenderers = mRealPrefab.GetComponentsInChildren<Renderer>(true);
				Util.KeepLocalYAxisIsZero(mPrefab);
				if (Global.mainCamera.orthographic) {
					if (isShown) {
						ShowIcon (true);
					} else {
						ShowIcon (false);
					}
				} else {
					ShowIcon (false);
				}
			}

			RefreshPrefabInfo ();
			mPrefab.transform.localPosition = Vector3.zero;
			Util.KeepLocalYAxisIsZero(mPrefab);
			CalVertices ();
			// Bounds are recalculated after the marker has been rescaled.
			Mesh m = mPrefab.transform.GetChild (0).GetComponent <MeshFilter> ().mesh;
			if (m != null) {
				m.RecalculateBounds ();
			}
			if (AlwaysHide) {
				Show (false);
			}
		}
		
		/// <summary>
		/// Only the local position is copied; no walls are attached to the clone here.
		/// </summary>
		public override BaseObject Clone(string cloneId, BaseObject parentObj)
		{
			WallCorner cornor = ObjectManager.Instance.CreateObject<WallCorner>(cloneId, parentObj);
			cornor.transform.localPosition = this.transform.localPosition;
			return cornor;
		}
		
		public override BaseObject Clone(string cloneId)
		{
			return Clone (cloneId, ParentObject);
		}

		/// <summary>
		/// Saves the current scale for OnDeselect, then widens the marker twofold in x and z and
		/// switches its renderers to the selection material.
		/// </summary>
		public override void OnSelect()
		{
			SetColor (Color.green);
			selected = true;
			mOrgScale = mPrefab.transform.localScale;
			mPrefab.transform.localScale = new Vector3(mOrgScale.x * 2, mOrgScale.y, mOrgScale.z * 2);
			for (int i = 0; i < cachedRenderers.Length; i++) {
				cachedRenderers[i].material = DefaultResources.SeletedMatieral;
			}		
		}

		/// <summary>
		/// Each renderer gets a new material using the Diffuse shader, not the material it had
		/// before selection.
		/// </summary>
		public override void OnDeselect()
		{
			SetColor (DefaultColor);
			selected = false;
			mPrefab.transform.localScale = mOrgScale;
			for (int i = 0; i < cachedRenderers.Length; i++) {
				cachedRenderers[i].material = new Material(Shader.Find("Diffuse"));
			}	
		}
		
		/// <summary>
		/// Destroys only non-sub walls through ObjectManager. It then destroys the marker, removes
		/// the corner from the floor's cornerList and unparents it.
		/// </summary>
		public override void Clear()
		{
			for (int i = 0; i < Walls.Count; i++) {
				ObjectManager.Instance.DestroyObject(Walls[i]);
			}
			GameObject.Destroy (mPrefab);
			FloorPlan floor = parentObject as FloorPlan;
			floor.cornerList.Remove(this);
			transform.parent = null;
		}

		/// <summary>
		/// Writes only the world position, not the floor or the walls.
		/// </summary>
		public override void SaveJson(JsonWriter jsonWriter)
		{
			jsonWriter.WritePropertyName ("pos");
			jsonWriter.Write (StringConverter.ToString (Position));
		}

		/// <summary>
		/// Stages the position the same way a memento restore does, and Build applies it later.
		/// </summary>
		public override void LoadJson(JsonData jsonData)
		{
			mIsLoaded = false;
			mLoadPos = StringConverter.ParseVector3(jsonData["pos"].ToString());
			GameObjectUtil.SetLayerRecursively(gameObject, Layer);
		}

		public override void SaveJson_Simplify(JsonWriter jsonWriter)
		{
			SaveJson(jsonWriter);
		}

		public override void LoadJson_Simplify(JsonData jsonData)
		{
			LoadJson(jsonData);
		}
	}
}
