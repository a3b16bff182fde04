/*
 * Keeps one room of a floor plan: an outline stored as points relative to the room's transform,
 * plus a floor, ceiling and roof child that the room creates, builds, shows, saves and destroys
 * together. Every load path fills room_algorithm_data and sets mLoadInitPos. Build then turns any
 * loaded wall corners into outline points once, and if building is enabled creates the room mesh
 * and builds each child. The world-space outline is derived from the local points plus the
 * transform position, cached, and refilled when the room moves. The parent must be a FloorPlan:
 * NotifyParentChanged registers the room in its roomList and Clear removes it. The nested
 * RoomMemento snapshots this state, serializes it and restores it.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class Room : BaseObject
    {        
		/// <summary>
		/// Shared by every method here: the local outline in mSurroundPoints, the build flag, the
		/// outline index lists and the surround corners. BuildParam and RoomMemento.Restore replace
		/// the whole object rather than copying into it.
		/// </summary>
		public RoomAlgoritmData room_algorithm_data = new RoomAlgoritmData();  //存储算法的所需的数据
		/// <summary>
		/// Transform position used the last time the surroundPoints cache was filled;
		/// SurroundPoints compares it with the current position to decide whether to refill.
		/// </summary>
		Vector3 pos = Vector3.zero;
		/// <summary>
		/// Cache of the outline in world space with y forced to 0. Build and RoomMemento.Restore
		/// clear it whenever the local points may have changed, so the next read refills it.
		/// </summary>
		List<DVector3> surroundPoints = new List<DVector3>();  //世界坐标  0.2版本中还在使用
		/// <summary>
		/// Corners resolved from the "corners" key of 0.2 and 0.3 files; Build converts them into
		/// outline points and then no longer uses them.
		/// </summary>
		List<WallCorner> loadWallCorners = new List<WallCorner>();
        /// <summary>
        /// Set to the parent FloorPlan when the parent changes.
        /// </summary>
        protected BaseObject mRoom;
        /// <summary>
        /// The three children are created by SetupChildren, destroyed by ClearChildren, and used
        /// without null checks by Build, Show, the save paths and the memento.
        /// </summary>
        private Floor floor;
        private Ceiling ceiling;
        private Roof roof;

        public override string Cls { get { return "Room"; } }
        public override int ClsID { get { return ObjectFactory.CLSID_ROOM; } }  // Tag.Room
        public override string TagString { get { return "Room"; } }

		public List<Vector3> SurroundPointsV3  //!!不要直接存，获取时变换并计算。
        {
			// Makes new float copies of the local outline on each read, so changing the returned
			// list does not touch the room; SaveJson and SaveJson_Simplify write these local
			// points.
			get{ 
				List<Vector3> surroundPointsV3 = new List<Vector3>();
				for (int i = 0; i < room_algorithm_data.mSurroundPoints.Count; ++i) {
					DVector3 point = room_algorithm_data.mSurroundPoints [i];
					surroundPointsV3.Add (new Vector3 ((float)point.x, (float)point.y, (float)point.z)); //存储相对位置
				}
				return surroundPointsV3;
			}
        }

		public List<DVector3> SurroundPoints  //世界坐标  0.2版本中还在使用
		{
			get
			{
				// First fill of an empty cache. It does not update pos, so the position check
				// below can clear and refill once more; the result is the same.
				if (surroundPoints.Count == 0) {
					Vector3 parent_pos = gameObject.transform.position;
					for (int i = 0; i < room_algorithm_data.mSurroundPoints.Count; ++i) {
						DVector3 point = room_algorithm_data.mSurroundPoints [i];
						// Adds the room position in x and z and drops y. For example, local point
						// (1, 0, 2) on a room at (10, 5, 20) becomes (11, 0, 22).
						surroundPoints.Add (new DVector3 (point.x + parent_pos.x, 0, point.z + parent_pos.z));
					}
				}
				// Refills the cache when the room has moved since the last fill. The cache does
				// not notice edits to mSurroundPoints at the same position; that is why Build
				// clears it.
				if (!Util.IsVector3ApproximatelyEqual (pos, gameObject.transform.position)) {
					surroundPoints.Clear ();
					Vector3 parent_pos = gameObject.transform.position;
					for (int i = 0; i < room_algorithm_data.mSurroundPoints.Count; ++i) {
						DVector3 point = room_algorithm_data.mSurroundPoints [i];
						surroundPoints.Add (new DVector3 (point.x + parent_pos.x, 0, point.z + parent_pos.z));
					}
					pos = parent_pos;
				}
				return surroundPoints;
			}
		}
		
        /// <summary>
        /// Reads and writes the flag inside room_algorithm_data, so replacing room_algorithm_data
        /// also replaces this value.
        /// </summary>
        public bool ShouldBuild
        {
            get
            {
				return room_algorithm_data.mShouldBuild;
            }
            set
            {
				room_algorithm_data.mShouldBuild = value;
            }
        }

        public double Area { get; set; }

		public Vector3 Center
		{
			get
			{
				// Averages the local outline points and adds the transform position. Unlike
				// SurroundPoints, y keeps the transform's height. For example, the square (0,0,0),
				// (4,0,0), (4,0,4), (0,0,4) on a room at (10,0,10) gives (12,0,12).
				DVector3 center = DVector3.zero;
				for (int i = 0; i < room_algorithm_data.mSurroundPoints.Count; i++)
				{
					center += room_algorithm_data.mSurroundPoints[i];
				}
				// The average divides by the number of points, so an empty outline has no
				// meaningful center.
				center = center / (double)(room_algorithm_data.mSurroundPoints.Count);
				center += this.transform.position;
				return center.ToVector3();
			}
		}

        public Rect Bound
        {
            // Recomputed on every read. The result is in local x/z space and does not include the
            // transform position.
            get { return CalBound(); }
        }



        public Floor GetFloor() { return floor; }
        public Ceiling GetCeiling(){ return ceiling; }
        public Roof GetRoof() { return roof; }

		//{ memento
        public override IMemento CreateMemento()
        {
            // The memento captures the room's children as well, so the room must have its floor,
            // ceiling and roof when this is called.
            return new RoomMemento(this);
        }

        public override void RestoreMemento(IMemento mem)
        {
            // The memento must be a RoomMemento; any other type makes the cast yield null, and the
            // next call throws.
            RoomMemento tm = mem as RoomMemento;
            tm.Restore(this);
        }
		//} memento

		private bool mLoadInitPos = false;

        public bool ContainPoint(Vector3 v3)
        {
			// Projects onto the ground plane: the world x and z become the 2D x and y.
			return ContainPoint(new Vector2(v3.x,v3.z));
		}
		public bool ContainPoint(Vector2 v2)
		{
			// The outline is moved to world space with y set to 0, in the same way as
			// SurroundPoints, so that the test point is compared in the same x/z plane.
			List<DVector3> points = new List<DVector3> ();
			List<DVector3> surroundPoints = this.room_algorithm_data.mSurroundPoints;
			DVector3[] points_array = new DVector3[surroundPoints.Count];

			for (int i = 0; i < surroundPoints.Count; ++i) {
				DVector3 point = surroundPoints [i];
				point += transform.position;
				point.y = 0;
				points_array [i] = point;
			}
			// The 2D y value becomes the z coordinate of the test point.
			points.Add (new DVector3 (v2.x, 0, v2.y));

			return GraphicAlgorithm.PtInPolygon(points[0],points_array);
		}

		/// <summary>
		/// True only when every world-space outline point of the other room lies inside this room's
		/// outline. A null room gives false, and a room with no points gives true because the loop
		/// never runs.
		/// </summary>
		public bool IsContainRoom(Room room)
		{
			if (room == null) {
				return false;
			}

			List<DVector3> room_point = room.SurroundPoints;
			for (int i = 0; i < room_point.Count; ++i) {
				DVector3 point = room_point[i];
				// Both outlines come from the SurroundPoints caches, so both rooms are compared in
				// world space at their current positions.
				if(!GraphicAlgorithm.PtInPolygon(point,SurroundPoints)) {
					return false;
				}
			}

			return true;
		}
			
        private void Awake()
        {
            // Each new room starts with a fresh floor, ceiling and roof, whose IDs are generated
            // because null is passed.
            name = "房间";
            SetupChildren(null, null, null);
        }

        private void SetupChildren(string floorID,string ceilingID,string roofID)
        {
            // Destroys any existing children first, so that restoring a memento on a live room
            // replaces its children instead of adding more.
            ClearChildren();

            // A null or empty ID gets a new one from ObjectManager; a given ID is reused, which
            // lets a memento bring back children under their old IDs.
            if (string.IsNullOrEmpty(floorID))
            {
				floorID = ObjectManager.Instance.GenObjectID();
            }
            floor = ObjectManager.Instance.CreateObject<Floor>(floorID, this);
            floor.name = "floor";

            if (string.IsNullOrEmpty(ceilingID))
            {
				ceilingID = ObjectManager.Instance.GenObjectID();
            }
            ceiling = ObjectManager.Instance.CreateObject<Ceiling>(ceilingID, this);
            ceiling.name = "ceiling";

            if (string.IsNullOrEmpty(roofID))
            {
				roofID = ObjectManager.Instance.GenObjectID();
            }
            roof = ObjectManager.Instance.CreateObject<Roof>(roofID, this);
            roof.name = "roof";
        }

        private void ClearChildren()
        {
            if (floor != null)
            {
                ObjectManager.Instance.DestroyObject(floor);
                floor = null;
            }
            if (ceiling != null)
            {
                ObjectManager.Instance.DestroyObject(ceiling);
                ceiling = null;
            }
            if (roof != null)
            {
                ObjectManager.Instance.DestroyObject(roof);
                roof = null;
            }
        }

		//{////0.3生成
		public virtual void CreateMesh(Vector3[] vertices, Vector3[] normals, Vector2[] uv, int[] tri)
		{
			// All three children get the same vertex, normal, UV and triangle arrays.
			floor.CreateMesh(vertices, normals, uv, tri);
			ceiling.CreateMesh(vertices, normals, uv, tri);
			roof.CreateMesh(vertices, normals, uv, tri);
		}
		//}////0.3生成

        public virtual void BuildParam(RoomAlgoritmData roomData)
        {
			// Keeps a reference to the given data, not a copy, so the caller and the room share it
			// from now on.
			this.room_algorithm_data = roomData;
			// Children prepare their parameters only when the room is to be built, but Build runs
			// either way so that loaded corners are still resolved.
			if (room_algorithm_data.mShouldBuild)
			{
				floor.BuildParam();
				ceiling.BuildParam();
				roof.BuildParam();
			}
			Build();
		}

		public virtual void BuildParam(RoomAlgoritmData roomData,float paramBlockWidth, float paramBlockHeight, string paramTexBundleID)
		{
			this.room_algorithm_data = roomData;
			if (room_algorithm_data.mShouldBuild)
			{
				// Only the floor takes the block size and texture bundle; the ceiling and roof use
				// their plain BuildParam.
				floor.BuildParam(paramBlockWidth, paramBlockHeight, paramTexBundleID);
				ceiling.BuildParam();
				roof.BuildParam();
			}
			Build();
		}

        public override void Build()
        {
            // The outline may change below, so the world-space cache is emptied and SurroundPoints
            // refills it on the next read.
            surroundPoints.Clear();
            // mLoadInitPos is set by every load path and reset here, so this conversion runs once
            // per load.
            if (mLoadInitPos)
            {
                // Only the 0.2 and 0.3 loaders fill loadWallCorners. After a 0.3.2 or simplified
                // load the list is normally empty, so the points read from the file are kept.
                if (loadWallCorners.Count != 0)
                {
					room_algorithm_data.mSurroundPoints = RoomAlgorithm.WallCorners2DVector3List(loadWallCorners);
                }
				// The parent must be a FloorPlan for the corners to be found; the cast passes null
				// for any other parent.
				room_algorithm_data.mSurroundCorners = room_algorithm_data.GetRoomCorners(ParentObject as FloorPlan);
                mLoadInitPos = false;
            }

			//0.2时使用
			if (room_algorithm_data.mShouldBuild) {
				// Mesh generation and the children's builds are skipped when the room is marked
				// not to be built. The outline data above is still updated.
				RoomAlgorithm.CreateRoomMesh (this, room_algorithm_data.mSurroundPoints);

				floor.Build ();
				ceiling.Build ();
				roof.Build ();
			}
        }

        public override void Clear()
        {            
            // Requires a FloorPlan parent; with any other parent the cast yields null and Remove
            // throws. This undoes the registration made in NotifyParentChanged.
            var room = parentObject as FloorPlan;
            room.roomList.Remove(this);

            // Detaching the transform before the children are destroyed takes the room out of the
            // floor plan's hierarchy.
            this.transform.parent = null;
            ClearChildren();
        }

        public override void Show(bool b)
        {
            // Every call shows all of the room's parts through ShowRoomItems.
            ShowRoomItems();
        }

        public void ShowRoomItems()
        {
            // The floor shows both its body and its bottom; the ceiling and roof show only their
            // bodies.
            floor.ShowBody();
            floor.ShowButtom();
            ceiling.ShowBody();
            roof.ShowBody();
        }

        /// <summary>
        /// 简易模式下，底部和楼板不显示。
        /// </summary>
        /// <param name="show"></param>
        public void SimpleShow(bool show)
        {
            floor.SimpleShow(show);
            ceiling.SimpleShow(show);
            roof.SimpleShow(show);
        }           

        private Rect CalBound()
        {
			// Scans the local outline for the smallest and largest x and z. For example, the
			// points (1,0,2), (5,0,2), (5,0,7) give Rect(1, 2, 4, 5). An empty outline throws when
			// points[0] is read.
			List<DVector3> points = this.room_algorithm_data.mSurroundPoints;

            DVector3 min = points[0];
            DVector3 max = points[0];
            for (int i = 0; i < points.Count; i++)
            {
                // The else-if is enough because min and max both start at the first point, so no
                // value can be below min and above max at the same time.
                if (points[i].x < min.x)
                {
                    min.x = points[i].x;
                }
                else if (points[i].x > max.x)
                {
                    max.x = points[i].x;
                }

                if (points[i].z < min.z)
                {
                    min.z = points[i].z;
                }
                else if (points[i].z > max.z)
                {
                    max.z = points[i].z;
                }
            }
            // The width runs along x and the height along z, so the Rect lies on the ground plane.
            float width = (float)(max.x - min.x);
            float height = (float)(max.z - min.z);
            return new Rect((float)min.x, (float)min.z, width, height);
        }
			
        protected override void NotifyParentChanged()
        {
            // The new parent must be a FloorPlan. The room's transform goes under the floor plan's
            // roomRoot and the room joins roomList; Clear reverses both steps.
            FloorPlan floorPlan = parentObject as FloorPlan;
            this.transform.parent = floorPlan.roomRoot;
            mRoom = floorPlan;
            floorPlan.roomList.Add(this);
        }

        public override BaseObject Clone(string cloneId, BaseObject parentObj)
        {
            // Creating the room through ObjectManager gives the clone its own children, and the
            // copies below are written into those children.
            Room room = ObjectManager.Instance.CreateObject<Room>(cloneId, parentObj);
            room.name = this.name;

			// The clone gets its own copy of the algorithm data, so editing one room's outline
			// does not change the other.
			room.room_algorithm_data = this.room_algorithm_data.Clone ();
            // Each child clones itself into the ID of the matching child the new room already has,
            // instead of adding a new child.
            floor.Clone(room.GetFloor().ID, room);
            ceiling.Clone(room.GetCeiling().ID, room);
            roof.Clone(room.GetRoof().ID, room);

            // Only the local position is copied. The clone is not built here, so its mesh is not
            // generated by this method.
            room.transform.localPosition = this.transform.localPosition;

            return room;
        }

        public override void SaveJson(JsonWriter jsonWriter)
        {
            // The base object writes its fields first. This method then adds the position and the
            // outline in local space.
            base.SaveJson(jsonWriter);
            jsonWriter.WritePropertyName("pos"); jsonWriter.Write(StringConverter.ToString(this.transform.localPosition));
            jsonWriter.WritePropertyName("points");
            jsonWriter.WriteArrayStart();
            // Local points are saved together with "pos", and the 0.3.2 loader reads them back
            // directly, so no corner objects are needed.
            List<Vector3> points = this.SurroundPointsV3;
			for (int i = 0; i < points.Count; i++)
            {
                var point = points[i];
                jsonWriter.Write(StringConverter.ToString(point));
            }
            jsonWriter.WriteArrayEnd();
            // The key is written only when the value is false, because every loader sets
            // ShouldBuild to true before it reads the keys.
            if (ShouldBuild == false)
            {
                jsonWriter.WritePropertyName("shouldBuild"); jsonWriter.Write(ShouldBuild.ToString());
            }
			// inside_poly_list_index is not written here. Each child is written only when it is
			// not tagged "Finish"; a child left out is not passed to LoadJson on the next load.
			if (room_algorithm_data.outside_poly_index != null) {
				jsonWriter.WritePropertyName("outside_poly_index"); 
				jsonWriter.WriteArrayStart ();
				for (int j = 0; j < room_algorithm_data.outside_poly_index.Count; ++j) {
					jsonWriter.Write (room_algorithm_data.outside_poly_index[j]);
				}
				jsonWriter.WriteArrayEnd ();
			}

            // Floor
            if (!floor.CompareTag("Finish"))
            {
                jsonWriter.WritePropertyName("floor");
                jsonWriter.WriteObjectStart();
                floor.SaveJson(jsonWriter);
                jsonWriter.WriteObjectEnd();
            }
            // Ceiling
            if (!ceiling.CompareTag("Finish"))
            {
                jsonWriter.WritePropertyName("ceiling");
                jsonWriter.WriteObjectStart();
                ceiling.SaveJson(jsonWriter);
                jsonWriter.WriteObjectEnd();
            }
            // Roof
            if (!roof.CompareTag("Finish"))
            {
                jsonWriter.WritePropertyName("roof");
                jsonWriter.WriteObjectStart();
                roof.SaveJson(jsonWriter);
                jsonWriter.WriteObjectEnd();
            }
        }

        public override void LoadJson(JsonData jsonData)
        {
            // Chooses the parser from the version of the file currently being loaded by
            // SceneLoader.
            string fileVersion = SceneLoader.Instance.FileVersion;
            if (fileVersion == "0.2")
            {
                LoadJsonBy02(jsonData);
            }
            else if (fileVersion == "0.3")
            {
                LoadJsonBy03(jsonData);
            }
            else if (fileVersion == "0.31")
            {
                // 0.31 files use the same layout as 0.3.
                LoadJsonBy03(jsonData);
            }
            else if (fileVersion == "0.3.2")
            {
                LoadJsonBy032(jsonData);
            }
            else
            {
                // Any version not listed, newer ones included, is read with the 0.3.2 layout.
                LoadJsonBy032(jsonData);
            }
        }

        private void LoadJsonBy02(JsonData jsonData)
        {
            // Defaults that keys in the file may override: the room is built, and Build resolves
            // loaded corners into outline points.
            this.ShouldBuild = true;
            mLoadInitPos = true;
            loadWallCorners.Clear();
            // Floor, ceiling and roof settings are collected into locals and applied after the
            // loop, so the order of keys in the file does not matter.
            string texBundleID = string.Empty;
            string bottomTexBundleID = string.Empty;
            string topTexBundleID = string.Empty;

            bool isshow = true;
            bool ceiling_show = true;
            bool ceiling_showTop = true;

            Vector2 uvOffSet = Vector2.zero;
            float uvAngle = 0f;
            Vector2 blockSize = Floor.DefaultBlockSize;

            // Base fields are read before the room's own keys are handled.
            base.LoadJson(jsonData);

            foreach (KeyValuePair<string, JsonData> entry in jsonData.Inst_Object)
            {
                string key = entry.Key.ToString();

                if (key.Equals("corners"))
                {
                    // A "corners" value that is not an array is skipped, and the outline then
                    // stays as it was.
                    if (!entry.Value.IsArray) continue;
                    var corners = new List<WallCorner>();
                    var corderJsons = entry.Value;
                    for (int i = 0; i < corderJsons.Count; i++)
                    {
                        string id = corderJsons[i].ToString();
                        WallCorner wc = ObjectManager.Instance.FindObject<WallCorner>(id);
                        if (wc != null)
                        {
                            corners.Add(wc);
                        }
                        else
                        {
                            // Any corner ID that cannot be resolved stops the load with an
                            // exception, because the outline is built from these corners.
                            throw new System.Exception("not find corner " + id);
                        }
                        
                    }
                    loadWallCorners = corners;
                }
                else if (key.Equals("walls"))
                {
                    // A missing wall only writes to the log and does not stop the load.
                    var walls = new List<Wall>();
                    var wallJsons = entry.Value;
                    for (int i = 0; i < wallJsons.Count; i++)
                    {
                        string id = wallJsons[i].ToString();
                        Wall wall = ObjectManager.Instance.FindObject<Wall>(id);
                        if (wall != null)
                        {
                            walls.Add(wall);
                        }
                        else
                        {
                            Debug.Log("not find wall " + id);                            
                        }
                    }                    
                }
                else if (key.Equals("shouldBuild"))
                {
                    ShouldBuild = bool.Parse(entry.Value.ToString());               	
                }
                else if (key.Equals("outside_poly_index"))  //房间圈
                {
					room_algorithm_data.outside_poly_index = new List<int>();
                    var outPut = entry.Value;
                    for (int i = 0; i < outPut.Count; i++)
                    {
                        int indx = int.Parse(outPut[i].ToString());
						room_algorithm_data.outside_poly_index.Add(indx);
                    }
                }
                else if (key.Equals("inside_poly_list_index"))  //不规则墙角切割入的点的编号
                {
					room_algorithm_data.inside_poly_list_index = new List<List<int>>();
					var point_list_index = entry.Value;
					// In 0.2 files this index data is an object whose values are read in
					// enumeration order; from 0.3 on it is an array of arrays.
					foreach (KeyValuePair<string, JsonData> jd in point_list_index.Inst_Object)
					{
						JsonData value = jd.Value;

						List<int> pointIndex = new List<int>();
						for (int u = 0; u < value.Count; u++)
						{
							pointIndex.Add(int.Parse(value[u].ToString()));
						}
						room_algorithm_data.inside_poly_list_index.Add(pointIndex);
					}
                }
                else if (key.Equals("texBundleID"))
                {
                    texBundleID = entry.Value.ToString();
                }
                else if (key.Equals("isShow"))
                {
                    // These keys are read again from jsonData by name, which gives the same value
                    // as entry.Value.
                    isshow = bool.Parse(jsonData["isShow"].ToString());
                }
                else if (key.Equals("uvOffSet"))
                {
                    uvOffSet = StringConverter.ParseVector2(jsonData["uvOffSet"].ToString());
                }
                else if (key.Equals("uvAngle"))
                {
                    uvAngle = float.Parse(jsonData["uvAngle"].ToString());
                }
                else if (key.Equals("blockHeight"))
                {
                    blockSize.y = float.Parse(entry.Value.ToString());
                }
                else if (key.Equals("blockWidth"))
                {
                    blockSize.x = float.Parse(entry.Value.ToString());
                }
                else if (key.Equals("ceiling"))
                {
                    JsonData jsonCeil = entry.Value;
                    // Each ceiling setting is optional; any key that is absent keeps the default
                    // set above.
                    if (jsonCeil.Inst_Object.ContainsKey("topTexBundleID"))
                    {
                        topTexBundleID = jsonCeil["topTexBundleID"].ToString();
                    }
                    if (jsonCeil.Inst_Object.ContainsKey("bottomTexBundleID"))
                    {
                        bottomTexBundleID = jsonCeil["bottomTexBundleID"].ToString();
                    }
                    if (jsonCeil.Inst_Object.ContainsKey("isShow"))
                    {
                        ceiling_show = bool.Parse(jsonCeil["isShow"].ToString());
                    }
                    if (jsonCeil.Inst_Object.ContainsKey("isShowTop"))
                    {
                        ceiling_showTop = bool.Parse(jsonCeil["isShowTop"].ToString());
                    }                    
                }
            }

			// 0.2 files keep floor settings on the room itself, so they are pushed into the floor
			// here.
			floor.TextureBundleID = texBundleID;
			floor.BlockSize = blockSize;
			floor.BlockOffset = uvOffSet;
			floor.BlockAngle = uvAngle;
			floor.StateShow = isshow;

			// The ceiling and roof are visible only when both the ceiling's isShow and its
			// isShowTop are true. Either flag being false hides both.
			bool showCeilingAndRoof = ceiling_show && ceiling_showTop;
			ceiling.TextureBundleID = bottomTexBundleID;
			// 0.2 files store no heights, so the ceiling and roof both take the floor's default
			// height.
			ceiling.Height = Floor.DefaultHeight;
			ceiling.StateShow = showCeilingAndRoof;

			roof.TextureBundleID = topTexBundleID;
			roof.Height = Floor.DefaultHeight;
			roof.StateShow = showCeilingAndRoof;
        }

        private void LoadJsonBy03(JsonData jsonData)
        {
            // Same defaults and corner handling as the 0.2 loader, but each child reads its own
            // nested object through its LoadJson.
            this.ShouldBuild = true;
            mLoadInitPos = true;
            loadWallCorners.Clear();

            // Base fields are read before the corner and index keys.
            base.LoadJson(jsonData);

            foreach (KeyValuePair<string, JsonData> entry in jsonData.Inst_Object)
            {
                string key = entry.Key.ToString();

                if (key.Equals("corners"))
                {
                    if (!entry.Value.IsArray) continue;
                    var corners = new List<WallCorner>();
                    var corderJsons = entry.Value;
                    for (int i = 0; i < corderJsons.Count; i++)
                    {
                        string id = corderJsons[i].ToString();
                        WallCorner wc = ObjectManager.Instance.FindObject<WallCorner>(id);
                        if (wc != null)
                        {
                            corners.Add(wc);
                        }
                        else
                        {
                            throw new System.Exception("not find corner " + id);
                        }

                    }
                    loadWallCorners = corners;
                }
                else if (key.Equals("walls"))
                {
                    var walls = new List<Wall>();
                    var wallJsons = entry.Value;
                    for (int i = 0; i < wallJsons.Count; i++)
                    {
                        string id = wallJsons[i].ToString();
                        Wall wall = ObjectManager.Instance.FindObject<Wall>(id);
                        if (wall != null)
                        {
                            walls.Add(wall);
                        }
                        else
                        {
                            Debug.Log("not find wall " + id);
                        }
                    }
                }
                else if (key.Equals("shouldBuild"))
                {
                    ShouldBuild = bool.Parse(entry.Value.ToString());
                }
                else if (key.Equals("outside_poly_index"))  //房间圈
                {
					room_algorithm_data.outside_poly_index = new List<int>();
                    var outPut = entry.Value;
                    for (int i = 0; i < outPut.Count; i++)
                    {
                        int indx = int.Parse(outPut[i].ToString());
						room_algorithm_data.outside_poly_index.Add(indx);
                    }
                }
                else if (key.Equals("inside_poly_list_index"))  //不规则墙角切割入的点的编号
                {
					room_algorithm_data.inside_poly_list_index = new List<List<int>>();
					var point_list_index = entry.Value;
					// From this format on, the index lists are an array of arrays.
					for (int i = 0; i < point_list_index.Count; ++i)
					{
						JsonData value = point_list_index[i];

						List<int> pointIndex = new List<int>();
						for (int u = 0; u < value.Count; u++)
						{
							pointIndex.Add(int.Parse(value[u].ToString()));
						}
						room_algorithm_data.inside_poly_list_index.Add(pointIndex);
					}
                }
                else if (key.Equals("floor"))
                {
                    // Children are loaded only when their key is present, which matches SaveJson
                    // leaving out children tagged "Finish".
                    floor.LoadJson(entry.Value);
                }
                else if (key.Equals("ceiling"))
                {
                    ceiling.LoadJson(entry.Value);
                }
                else if (key.Equals("roof"))
                {
                    roof.LoadJson(entry.Value);
                }
            }
        }

        private void LoadJsonBy032(JsonData jsonData)
        {
            // Reads the same layout that SaveJson writes. The local outline and position come
            // straight from the file instead of from corner objects.
            this.ShouldBuild = true;
            // loadWallCorners is not cleared here, so Build replaces these points only if an
            // earlier load left corners in the list.
            mLoadInitPos = true;

            base.LoadJson(jsonData);

            foreach (KeyValuePair<string, JsonData> entry in jsonData.Inst_Object)
            {
                string key = entry.Key.ToString();

                // Applies the local position written by SaveJson; the outline points below are
                // relative to it.
                if(key.Equals("pos"))
                {
                    this.transform.localPosition = StringConverter.ParseVector3(entry.Value.ToString());
                }
                // A "points" value that is not an array is skipped, and the previous outline is
                // kept.
                if (key.Equals("points"))
                {
                    if (!entry.Value.IsArray) continue;
                    var points = new List<DVector3>();
                    var pointJsons = entry.Value;
                    for (int i = 0; i < pointJsons.Count; i++)
                    {
                        Vector3 value = StringConverter.ParseVector3(pointJsons[i].ToString());
						points.Add(new DVector3(value));
                    }
					// Replaces the outline list; Build clears the world-space cache before it is
					// used again.
					room_algorithm_data.mSurroundPoints = points;
                }
                else if (key.Equals("shouldBuild"))
                {
                    ShouldBuild = bool.Parse(entry.Value.ToString());
                }
                else if (key.Equals("outside_poly_index"))  //房间圈
                {
					room_algorithm_data.outside_poly_index = new List<int>();
                    var outPut = entry.Value;
                    for (int i = 0; i < outPut.Count; i++)
                    {
                        int indx = int.Parse(outPut[i].ToString());
						room_algorithm_data.outside_poly_index.Add(indx);
                    }
                }
                else if (key.Equals("inside_poly_list_index"))  //不规则墙角切割入的点的编号
                {
					room_algorithm_data.inside_poly_list_index = new List<List<int>>();
					var point_list_index = entry.Value;
					for (int i = 0; i < point_list_index.Count; ++i)
					{
						JsonData value = point_list_index[i];

						List<int> pointIndex = new List<int>();
						for (int u = 0; u < value.Count; u++)
						{
							pointIndex.Add(int.Parse(value[u].ToString()));
						}
						room_algorithm_data.inside_poly_list_index.Add(pointIndex);
					}
                }
                else if (key.Equals("floor"))
                {
                    floor.LoadJson(entry.Value);
                }
                else if (key.Equals("ceiling"))
                {
                    ceiling.LoadJson(entry.Value);
                }
                else if (key.Equals("roof"))
                {
                    roof.LoadJson(entry.Value);
                }
            }
        }

        public override void SaveJson_Simplify(JsonWriter jsonWriter)
        {
            // Same content as SaveJson, but with shorter key names ("build", "outIdx") and the
            // simplified save of each child. LoadJson_Simplify reads those names.
            base.SaveJson_Simplify (jsonWriter);
            jsonWriter.WritePropertyName("pos"); jsonWriter.Write(StringConverter.ToString(this.transform.localPosition));
            jsonWriter.WritePropertyName("points");
            jsonWriter.WriteArrayStart();
            List<Vector3> points = this.SurroundPointsV3;
			for (int i = 0; i < points.Count; i++)
            {
                var point = points[i];
                jsonWriter.Write(StringConverter.ToString(point));
            }
            jsonWriter.WriteArrayEnd();
            if (ShouldBuild == false)
            {
                // As in SaveJson, the flag is written only when it is false, because the loader
                // defaults it to true.
                jsonWriter.WritePropertyName("build"); jsonWriter.Write(ShouldBuild.ToString());
            }
			// Children tagged "Finish" are left out of the output, as in SaveJson.
			if (room_algorithm_data.outside_poly_index != null) {
				jsonWriter.WritePropertyName("outIdx"); 
				jsonWriter.WriteArrayStart ();
				for (int j = 0; j < room_algorithm_data.outside_poly_index.Count; ++j) {
					jsonWriter.Write (room_algorithm_data.outside_poly_index[j]);
				}
				jsonWriter.WriteArrayEnd ();
			}

            // Floor
            if (!floor.CompareTag("Finish"))
            {
                jsonWriter.WritePropertyName("floor");
                jsonWriter.WriteObjectStart();
                floor.SaveJson_Simplify(jsonWriter);
                jsonWriter.WriteObjectEnd();
            }
            // Ceiling
            if (!ceiling.CompareTag("Finish"))
            {
                jsonWriter.WritePropertyName("ceiling");
                jsonWriter.WriteObjectStart();
                ceiling.SaveJson_Simplify(jsonWriter);
                jsonWriter.WriteObjectEnd();
            }
            // Roof
            if (!roof.CompareTag("Finish"))
            {
                jsonWriter.WritePropertyName("roof");
                jsonWriter.WriteObjectStart();
                roof.SaveJson_Simplify(jsonWriter);
                jsonWriter.WriteObjectEnd();
            }
        }

        public override void LoadJson_Simplify(JsonData jsonData)
        {
            // Mirror of SaveJson_Simplify: it uses the short keys "build", "outIdx" and "inIdx"
            // and hands each child its simplified data. Apart from those names, it works like
            // LoadJsonBy032.
            this.ShouldBuild = true;
            mLoadInitPos = true;

            base.LoadJson_Simplify(jsonData);

            foreach (KeyValuePair<string, JsonData> entry in jsonData.Inst_Object)
            {
                string key = entry.Key.ToString();

                if(key.Equals("pos"))
                {
                    this.transform.localPosition = StringConverter.ParseVector3(entry.Value.ToString());
                }
                if (key.Equals("points"))
                {
                    if (!entry.Value.IsArray) continue;
                    var points = new List<DVector3>();
                    var pointJsons = entry.Value;
                    for (int i = 0; i < pointJsons.Count; i++)
                    {
                        Vector3 value = StringConverter.ParseVector3(pointJsons[i].ToString());
						points.Add(new DVector3(value));

                    }
					room_algorithm_data.mSurroundPoints = points;
                }
                else if (key.Equals("build"))
                {
                    ShouldBuild = bool.Parse(entry.Value.ToString());
                }
                else if (key.Equals("outIdx"))  //房间圈
                {
					room_algorithm_data.outside_poly_index = new List<int>();
                    var outPut = entry.Value;
                    for (int i = 0; i < outPut.Count; i++)
                    {
                        int indx = int.Parse(outPut[i].ToString());
						room_algorithm_data.outside_poly_index.Add(indx);
                    }
                }
                else if (key.Equals("inIdx"))  //不规则墙角切割入的点的编号
                {
					room_algorithm_data.inside_poly_list_index = new List<List<int>>();
					var point_list_index = entry.Value;
					for (int i = 0; i < point_list_index.Count; ++i)
					{
						JsonData value = point_list_index[i];

						List<int> pointIndex = new List<int>();
						for (int u = 0; u < value.Count; u++)
						{
							pointIndex.Add(int.Parse(value[u].ToString()));
						}
						room_algorithm_data.inside_poly_list_index.Add(pointIndex);
					}
                }
                else if (key.Equals("floor"))
                {
                    floor.LoadJson_Simplify(entry.Value);
                }
                else if (key.Equals("ceiling"))
                {
                    ceiling.LoadJson_Simplify(entry.Value);
                }
                else if (key.Equals("roof"))
                {
                    roof.LoadJson_Simplify(entry.Value);
                }
            }
        }

		/// <summary>
		/// Snapshot of a room that can be turned into JSON and back and then applied to a Room. The
		/// floor, ceiling and roof are each kept as an ID plus their own memento, so Restore can
		/// recreate them under the same IDs.
		/// </summary>
		public class RoomMemento : IMemento
		{
			/// <summary>
			/// ID of the room and of its parent; Restore finds the parent again by this ID through
			/// ObjectManager.
			/// </summary>
			protected string mID;
			string mParentID;
			Vector3 localPos = Vector3.zero;

			string floorID;
			string ceilingID;
			string roofID;

			IMemento ceilingMemo;
			IMemento floorMemo;
			IMemento roofMemo;

			/// <summary>
			/// A clone taken when the snapshot is made, so later edits to the room do not change
			/// this snapshot.
			/// </summary>
			RoomAlgoritmData roomData;

			public RoomMemento() { }
			public RoomMemento(Room m)
			{
				// The room must have a parent and all three children when the snapshot is taken;
				// none of them is checked for null.
				mParentID = m.parentObject.ID;
				mID = m.ID;
				localPos = m.transform.localPosition;

				floorID = m.GetFloor().ID;
				ceilingID = m.GetCeiling().ID;
				roofID = m.GetRoof().ID;

				floorMemo = m.GetFloor().CreateMemento();
				ceilingMemo = m.GetCeiling().CreateMemento();
				roofMemo = m.GetRoof().CreateMemento();

				// The algorithm data is cloned, not referenced, so the snapshot keeps the outline
				// as it was at this moment.
				roomData = m.room_algorithm_data.Clone ();
			}
			public string GetID()
			{
				return mID;
			}
			public string GetParentID()
			{
				return mParentID;
			}
			public string MementoType()
			{
				return typeof(Room).Name;
			}

			public void SerializeToJson(JsonWriter jsonWriter)
			{
				// Writes the keys that DeseriallizeFromJson reads back, in nested form: each child
				// becomes an object holding its "id" and its memento under "mem". The ceiling's
				// key is "ceil".
				jsonWriter.WritePropertyName("type");
				jsonWriter.Write((int)Tag.Room);

				jsonWriter.WritePropertyName("id");
				jsonWriter.Write(mID);
				jsonWriter.WritePropertyName("pID");
				jsonWriter.Write(mParentID);
				jsonWriter.WritePropertyName("pos");
				jsonWriter.Write(StringConverter.ToString(localPos));
				// the room's outline, which Restore needs (as SaveJson_Simplify writes it)
				jsonWriter.WritePropertyName("points"); jsonWriter.WriteArrayStart();
				for (int i = 0; i < roomData.mSurroundPoints.Count; i++) jsonWriter.Write(StringConverter.ToString(roomData.mSurroundPoints[i]));
				jsonWriter.WriteArrayEnd();
				jsonWriter.WritePropertyName("outIdx"); jsonWriter.WriteArrayStart();
				// "outIdx" is always written, as an empty array when no index list exists, so
				// DeseriallizeFromJson can always read it.
				for (int i = 0; roomData.outside_poly_index != null && i < roomData.outside_poly_index.Count; i++) jsonWriter.Write(roomData.outside_poly_index[i]);
				jsonWriter.WriteArrayEnd();
				// The build flag is always written, unlike in SaveJson, because Restore decides
				// from it whether to recreate the children.
				jsonWriter.WritePropertyName("build"); jsonWriter.Write(roomData.mShouldBuild.ToString());

				// Floor
				jsonWriter.WritePropertyName("floor");
				jsonWriter.WriteObjectStart();
				{
					jsonWriter.WritePropertyName("id");
					jsonWriter.Write(floorID);

					// The child's own memento writes its fields inside this nested object.
					jsonWriter.WritePropertyName("mem");
					jsonWriter.WriteObjectStart();
					floorMemo.SerializeToJson(jsonWriter);
					jsonWriter.WriteObjectEnd();
				}
				jsonWriter.WriteObjectEnd();

				// Ceiling
				jsonWriter.WritePropertyName("ceil");
				jsonWriter.WriteObjectStart();
				{
					jsonWriter.WritePropertyName("id");
					jsonWriter.Write(ceilingID);

					jsonWriter.WritePropertyName("mem");
					jsonWriter.WriteObjectStart();
					ceilingMemo.SerializeToJson(jsonWriter);
					jsonWriter.WriteObjectEnd();
				}
				jsonWriter.WriteObjectEnd();

				// Roof
				jsonWriter.WritePropertyName("roof");
				jsonWriter.WriteObjectStart();
				{
					jsonWriter.WritePropertyName("id");
					jsonWriter.Write(roofID);

					jsonWriter.WritePropertyName("mem");
					jsonWriter.WriteObjectStart();
					roofMemo.SerializeToJson(jsonWriter);
					jsonWriter.WriteObjectEnd();
				}
				jsonWriter.WriteObjectEnd();
			}

			public void DeseriallizeFromJson(JsonData jsonData)
			{
				// Needs every key written by SerializeToJson to be present. The outline, index
				// list and build flag go into fresh algorithm data.
				mID = jsonData["id"].ToString();
				mParentID = jsonData["pID"].ToString();
				localPos = StringConverter.ParseVector3(jsonData["pos"].ToString());
				roomData = new RoomAlgoritmData();
				// Outline points are read back as local coordinates, in the same order in which
				// they were written.
				for (int i = 0; i < jsonData["points"].Count; i++) roomData.mSurroundPoints.Add(new DVector3(StringConverter.ParseVector3(jsonData["points"][i].ToString())));
				for (int i = 0; i < jsonData["outIdx"].Count; i++) roomData.outside_poly_index.Add(int.Parse(jsonData["outIdx"][i].ToString()));
				roomData.mShouldBuild = bool.Parse(jsonData["build"].ToString());

				var jsonFloor = jsonData["floor"];
				floorID = jsonFloor["id"].ToString();
				// Each child memento is created empty and then filled from its "mem" object.
				floorMemo = new Floor.FloorMemento();
				floorMemo.DeseriallizeFromJson(jsonFloor["mem"]);

				var jsonCeiling = jsonData["ceil"];
				ceilingID = jsonCeiling["id"].ToString();
				ceilingMemo = new Floor.FloorMemento();
				ceilingMemo.DeseriallizeFromJson(jsonCeiling["mem"]);

				var jsonRoof = jsonData["roof"];
				roofID = jsonRoof["id"].ToString();
				roofMemo = new Floor.FloorMemento();
				roofMemo.DeseriallizeFromJson(jsonRoof["mem"]);
			}

			public void Restore(Room m)
			{
				// Reattaches the room to the parent saved by ID before the saved local position is
				// applied.
				m.ParentObject = ObjectManager.Instance.FindObject<BaseObject>(mParentID);

				// The room takes over the memento's data object itself, not a copy.
				m.room_algorithm_data = this.roomData;
				// Emptying the world-space cache forces SurroundPoints to recompute from the
				// restored outline.
				m.surroundPoints.Clear();

				// The children are recreated with their saved IDs and restored only when the saved
				// data says the room is built; otherwise the room keeps the children it has.
				if (m.room_algorithm_data.mShouldBuild)
				{
					m.SetupChildren(floorID, ceilingID, roofID);
					m.GetFloor().RestoreMemento(floorMemo);
					m.GetCeiling().RestoreMemento(ceilingMemo);
					m.GetRoof().RestoreMemento(roofMemo);
				}
				// Applied last, after the parent has been assigned, so the position is relative to
				// the transform the room ends up under.
				m.transform.localPosition = localPos;
			}
		}
    }
}
