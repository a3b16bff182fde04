/*
 * Keeps a building as an ordered list of floor plans under a "FloorPlans" child transform, with a
 * translucent placeholder cube and a name label that appear only while every plan has empty walls.
 * Position, rotation and volume are first stored as pending values by BuildParam, JSON loading,
 * cloning or a memento, and are applied to the transform only by the first Build after creation or
 * after Clear. The plan helpers order and query plans by their Offset, and Show and OnSelect use
 * them to decide what is drawn. State is saved to JSON in a long-key and a short-key form, and is
 * captured and restored through BuildingMemento.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Dranonor { 
	public class Building : BaseObject
	{
		/// <summary>
		/// Size used when none is given; the save methods leave out the volume key when it equals
		/// this value, so a fresh object loaded without that key keeps this value through the field
		/// initializer.
		/// </summary>
		public static Vector3 DefaultVolume = new Vector3 (60f, 30f, 40f);
		public static Building current = null;
		public Transform planRoot;
		/// <summary>
		/// List order matters: RecalculateAllPlansOffset stacks plans in this order, GetUpperPlan
		/// scans it in order, and HideAboveAndKeepBelowFloorPlan treats index i+1 as the plan above
		/// index i.
		/// </summary>
		public List<FloorPlan> planList = new List<FloorPlan> ();
		public string lastChangePlanId;

		/// <summary>
		/// volume, pos and rot are pending values, and BuildSelf applies pos and rot to the
		/// transform; the save methods read the live transform instead.
		/// </summary>
		private Vector3 volume = DefaultVolume;
		private Vector3 pos;
		private Quaternion rot;
		private GameObject body;

		public GameObject Body {
			get { return body; }
		}

		public Vector3 Volume {
			get { 
				return volume; 
			}
			// Each assignment rebuilds the placeholder body; the methods in this class assign the
			// field directly, so they do not rebuild until SetupDumpBody runs.
			set {
				volume = value;
				SetupDumpBody ();
			}
		}



		private GameObject dumpCube = null;
		private GameObject selectedCube = null;

		public override string Cls {
			get {
				return "Building";
			}
		}

		public override int ClsID {
			get {
				return BaseObjectType.Building;
			}
		}
		public override string TagString {
			get {
				return "Building";
			}
		}
			
		public override IMemento CreateMemento ()
		{
			return new BuildingMemento (this);
		}

		public override void RestoreMemento (IMemento mem)
		{
			BuildingMemento memento = mem as BuildingMemento;
			memento.Restore (this);
		}

		/// <summary>
		/// Creates the container at the building origin before any plan can be parented to it.
		/// </summary>
		void Awake ()
		{
			planRoot = new GameObject ("FloorPlans").transform;
			planRoot.parent = this.transform;
			planRoot.localPosition = Vector3.zero;
		}

		/// <summary>
		/// Returns the cube scale, which equals the volume as of the last SetupDumpBody call;
		/// dumpCube is null before that call.
		/// </summary>
		public Vector3 GetSize ()
		{
			return dumpCube.transform.localScale;
		}
		 
		#region floorplan helper
		/// <summary>
		/// Returns float.MinValue when there are no plans.
		/// </summary>
		public float GetHeightestOffset ()
		{ 
			float height = float.MinValue;
			for (int i = 0; i < planList.Count; i++) {
				FloorPlan plan = planList [i];
				if (plan.Offset > height) {
					height = plan.Offset;  
				}
			}
			return height;
		}

		/// <summary>
		/// Returns null on an empty list; with equal offsets the earliest plan in the list wins
		/// because the test is strictly greater.
		/// </summary>
		public FloorPlan GetTopPlan ()
		{
			float tempHeight = float.MinValue;
			FloorPlan tempPlan = null;
			for (int i = 0; i < planList.Count; i++) {
				FloorPlan plan = planList [i];
				if (plan.Offset > tempHeight) {
					tempHeight = plan.Offset;  
					tempPlan = plan;
				}
			}
			return tempPlan;
		}

		public FloorPlan GetBottomPlan ()
		{
			float tempHeight = float.MaxValue;
			FloorPlan tempPlan = null;
			for (int i = 0; i < planList.Count; i++) {
				FloorPlan plan = planList [i];
				if (plan.Offset < tempHeight) {
					tempHeight = plan.Offset;  
					tempPlan = plan;
				}
			}
			return tempPlan;
		}

		/// <summary>
		/// Sorts a copy by ascending Offset and leaves planList untouched; List.Sort is not stable,
		/// so plans with equal offsets may come back in either order.
		/// </summary>
		public List<FloorPlan> GetSortedPlanList ()
		{  
			List<FloorPlan> tempPlanList = new List<FloorPlan> ();
			for (int i = 0; i < planList.Count; i++) {
				FloorPlan plan = planList [i];
				tempPlanList.Add (plan);
			}
			tempPlanList.Sort (fn);
			return tempPlanList;
		} 

		static Comparison<FloorPlan> fn = (p1, p2) => {
			return p1.Offset.CompareTo (p2.Offset);
		};

		/// <summary>
		/// Replaces planList with a new list object, so any reference to the old list keeps the old
		/// order.
		/// </summary>
		public void SortedPlanList ()
		{
			planList = GetSortedPlanList();  
		}

		/// <summary>
		/// List order, not current offset, decides the stacking, starting from the building's world
		/// height: at y 0 with heights 3, 4 and 5 the offsets become 0, 3 and 7.
		/// </summary>
		public void RecalculateAllPlansOffset ()
		{
			float offset = this.transform.position.y;
			for (int i = 0; i < planList.Count; i++) {
				FloorPlan plan = planList [i];
				plan.Offset = offset;
				offset += plan.Height;
			}
		}

		/// <summary>
		/// Finds the highest plan strictly below the given one; plans at the same offset are
		/// skipped, and the result is null when none are lower.
		/// </summary>
		public FloorPlan FindPrevPlan (FloorPlan plan)
		{
			float tempHeight = float.MinValue;
			FloorPlan tempPlan = null;
			for (int i = 0; i < planList.Count; i++) {
				FloorPlan p = planList [i];
				
				if (p != plan && p.Offset < plan.Offset) {
					if (p.Offset > tempHeight) {
						tempHeight = p.Offset;
						tempPlan = p;
					}
				}
			}
			return tempPlan;
		}

		/// <summary>
		/// Returns the first plan in list order with a greater offset, which is the nearest one
		/// above only if planList is already sorted; unlike GetLowerPlan, this method does not
		/// sort.
		/// </summary>
		public FloorPlan GetUpperPlan (FloorPlan plan)
		{
			FloorPlan upperPlan = null;

			for (int i = 0; i < planList.Count; i++) {
				FloorPlan p = planList [i];
				if (p != plan) {
					if (p.Offset > plan.Offset) {
						upperPlan = p;
						break;
					} 
				}
			}
			return upperPlan;
		}

		/// <summary>
		/// Sorts planList in place as a side effect, then returns the entry just before the given
		/// plan: null if it is first, or the last plan if it is not in the list.
		/// </summary>
		public FloorPlan GetLowerPlan (FloorPlan plan)
		{
			SortedPlanList ();
			FloorPlan lowerPlan = null;
			for (int i = 0; i < planList.Count; i++) {
				FloorPlan p = planList [i];
				if (p == plan) {
					break;
				} else {
					lowerPlan = p;
				}
			}
			return lowerPlan;
		}

		/// <summary>
		/// The first corner sets the centre with zero size and later corners grow the box, e.g.
		/// corners (0,0,0) and (10,0,8) give centre (5,0,4) and size (10,0,8). The else branch then
		/// turns this into centre (5,1.5,4) and size (10,3,8), spanning y 0 to 3. With no corners,
		/// or all corners at one point, the size stays zero and the box is the volume resting on
		/// the building position.
		/// </summary>
		public Bounds GetBounds ()
		{
			Bounds bounds = new Bounds (); 
			bool first = true;
			for (int i = 0; i < planList.Count; i++) {
				FloorPlan plan = planList [i];
				for (int cornerIndex = 0; cornerIndex < plan.cornerList.Count; cornerIndex++) {
					WallCorner corner = plan.cornerList [cornerIndex];
					if (first) {
						bounds.center = corner.Position;
						first = false;
					} else {
						bounds.Encapsulate (corner.Position);
					} 
				} 
			}

			if (bounds.size == Vector3.zero) {
				bounds.center = transform.position + new Vector3 (0, Volume.y * 0.5f, 0);
				bounds.size = Volume;
			} else {
				bounds.center += new Vector3 (0, 1.5f, 0);
				bounds.size += new Vector3 (0, 3, 0);
			} 
			return bounds;
		} 

		#endregion



		/// <summary>
		/// Expects the parent to be a World: moves under its building root and registers in its
		/// building list.
		/// </summary>
		protected override void NotifyParentChanged ()
		{ 
			World pWorld = parentObject as World; 
			transform.parent = pWorld.buildingRoot; 
			pWorld.buildingList.Add (this);
		}
			
		/// <summary>
		/// The highlight cube is created once and reused. Its position and scale are set while it
		/// has no parent, so they are world values, and assigning the parent keeps that world pose.
		/// Its rotation is then aligned with the building, and the scale is 10% larger than the
		/// bounds so the box surrounds the model.
		/// </summary>
		public override void OnSelect ()
		{
			if (selectedCube == null) {
				selectedCube = GameObject.CreatePrimitive (PrimitiveType.Cube);
				selectedCube.GetComponent<Renderer> ().material = DefaultResources.SeletedMatieral;
			} 
			selectedCube.SetActive (true);
			Bounds bounds = GetBounds ();
            selectedCube.transform.position = bounds.center;
            selectedCube.transform.localScale = bounds.size * 1.1f;
            selectedCube.transform.parent = transform; 
            selectedCube.transform.localRotation = Quaternion.identity;
            this.selected = true; 
        }

		/// <summary>
		/// OnSelect must have run first, since only that method creates selectedCube.
		/// </summary>
		public override void OnDeselect ()
		{    
			selectedCube.SetActive (false);
			this.selected = false;
		}
			
		public void BuildParam (string _name, Vector3 _volume)
		{
			BuildParam (_name, _volume, Vector3.zero, Quaternion.identity);  
		}

		/// <summary>
		/// Only stores the values and sets the GameObject name, which the label in SetupDumpBody
		/// later shows; Build applies them.
		/// </summary>
		public void BuildParam (string _name, Vector3 _volume, Vector3 p, Quaternion r)
		{ 
			name = _name;
			this.volume = _volume;
			pos = p;
			rot = r; 
			Build ();
		}

		/// <summary>
		/// Builds the building itself before its plans, so plans are built under a transform that
		/// already has its pose.
		/// </summary>
		public override void Build ()
		{
			BuildSelf (); 	
			for (int i = 0; i < planList.Count; i++) {
				FloorPlan plan = planList [i];
				plan.Build (); 
			}
			inited = true;
		}

		public void BuildSelf ()
		{
			// Once inited is set, later Build calls leave the pose and placeholder as they are
			// until Clear resets the flag.
			if (inited)
				return;

			SetupDumpBody (); 
			this.transform.position = pos;
			this.transform.rotation = rot;
			inited = true; 
		} 
			
		/// <summary>
		/// Copies the local pose and volume into the clone's pending fields and clones each plan
		/// under it with a newly generated ID; the clone is not built here.
		/// </summary>
		public override BaseObject Clone (string cloneId, BaseObject parentObj)
		{ 
			Building clone = ObjectManager.Instance.CreateObject<Building> (cloneId, parentObj); 
			clone.pos = this.transform.localPosition;
			clone.rot = this.transform.localRotation;
			clone.volume = Volume; 
			for (int i = 0; i < planList.Count; i++) { 
				FloorPlan plan = planList [i]; 
				plan.Clone (manager.GenObjectID (), clone);
			} 
			return clone;
		}
			
		#region Dump Body
		/// <summary>
		/// Destroys any previous body and builds a new one.
		/// </summary>
		public void SetupDumpBody ()
		{
			if (body != null) {
				GameObject.Destroy (body);
				body = null;
			}

			Material material = new Material (Shader.Find ("Transparent/Diffuse"));
			material.color = new Color (0.140625f, 0.91796875f, 0.953125f, 0.17578125f);
			body = new GameObject ("Body");
			body.transform.parent = this.transform;
			body.transform.localPosition = Vector3.zero;
			dumpCube = GameObject.CreatePrimitive (PrimitiveType.Cube);
			dumpCube.transform.parent = body.transform;
			// The cube is raised by half its height so its base sits at the building origin; with
			// a height of 30, the cube centre is at 15 and the label at 37.5.
			dumpCube.transform.localPosition = new Vector3 (0, volume.y * 0.5f, 0);
			dumpCube.transform.localScale = volume;
			dumpCube.GetComponent<Renderer> ().material = material;

			GameObject go = Resources.Load ("Prefabs/BuildingNameText") as GameObject;
			GameObject nameText = GameObject.Instantiate (go);
			TextMesh nameMesh = nameText.GetComponent<TextMesh> ();
			nameMesh.text = this.name;
			Vector3 names = nameMesh.GetComponent<Renderer> ().bounds.size;
			nameText.transform.parent = body.transform;
			// Lays the label flat and offsets it by half its rendered width and depth to centre it
			// over the building.
			nameText.transform.localRotation = Quaternion.AngleAxis (90, Vector3.right);
			nameText.transform.localPosition = new Vector3 (-names.x * 0.5f, volume.y * 1.25f, -names.z * 0.5f);
			// The body is visible only while no plan has walls; each plan then gets its own
			// placeholder.
			body.SetActive (ShouldShowDumpBody ());

			for (int i = 0; i < planList.Count; i++) {
				FloorPlan plan = planList [i];
				plan.SetupDumpBody ();
			} 
		}

		/// <summary>
		/// The given plan itself is skipped, so the caller sets its mode. Plans above it are hidden
		/// and plans at or below it are drawn simply. For each outside room of the next plan in the
		/// list, every room of the lower plan that the outside room contains is deactivated and
		/// replaced by its roof. The outside rooms of the lower plan are only checked for being
		/// non-empty; the inner loop covers all of its rooms.
		/// </summary>
		public void HideAboveAndKeepBelowFloorPlan (FloorPlan plan)
		{
			for (int i = 0; i < planList.Count; i++) {
				FloorPlan go = planList [i]; 
				if (go.ID != plan.ID) {  
					if (go.Offset > plan.Offset) {
						go.SetShowMode (FloorPlan.ShowMode.Hide);
					} else {  
						go.SetShowMode (FloorPlan.ShowMode.Simple);
						int nexti = i + 1;
						if (nexti < planList.Count) {
							FloorPlan nextPlan = planList [nexti];
							List<Room> nextRoomList = nextPlan.GetOutsideRooms ();
							List<Room> prewRoomList = go.GetOutsideRooms ();
							if (nextRoomList.Count != 0 && prewRoomList.Count != 0) {
								for (int j = 0; j < nextRoomList.Count; j++) {
									Room nextRoom = nextRoomList [j];
									
									for (int k = go.roomList.Count, c = 0; c < k; c++) {
										Room prewRoom = go.roomList [c];
										if (nextRoom.IsContainRoom (prewRoom)) {
											prewRoom.gameObject.SetActive (false);
											prewRoom.GetRoof ().ShowBody ();
										} 
									} 
								}  
							} 
						}  
					} 
				} 
			}
		}

		/// <summary>
		/// Returns true when every plan has empty walls, including when there are no plans at all.
		/// </summary>
		public bool ShouldShowDumpBody ()
		{
			bool vaild = true;
			for (int p = 0; p < planList.Count; p++) {
				FloorPlan plan = planList [p];
				if (!plan.IsEmptyWalls ()) {  
					vaild = false;
					break;
				}
			} 
			return vaild;

		}
		#endregion

		#region model body
		/// <summary>
		/// Loads the model prefab into body and keeps it inactive.
		/// </summary>
		void SetupModelBody ()
		{
			GameObject go = Resources.Load ("Prefabs/BuildingModel") as GameObject;
			body = GameObject.Instantiate (go);
			body.transform.parent = this.transform;
			body.name = "建筑"; 
			body.SetActive (false);
		}
		#endregion

		/// <summary>
		/// Does nothing unless the building was built. Plans are detached and destroyed through the
		/// manager from the end of the list, and then the building leaves its World's list.
		/// Resetting inited allows a later Build to run again.
		/// </summary>
		public override void Clear ()
		{ 
			if (!inited) {
				return;
			}

			for (int i = planList.Count - 1; i >= 0; i--) {
				FloorPlan plan = planList [i];
				plan.transform.parent = null;
				manager.DestroyObject (plan.ID);
			}
			planList.Clear ();  
			World world = parentObject as World;
			world.buildingList.Remove (this);
			this.transform.parent = null;
			GameObject.Destroy (body);
			body = null;
			inited = false;
		}

		/// <summary>
		/// Writes the volume only when it differs from the default and the rotation only when it is
		/// not identity; the position is always written. These are world-space transform values,
		/// whereas Clone and the memento store local ones. Plans are nested under "floorPlans",
		/// keyed by their ID.
		/// </summary>
		public override void SaveJson (LitJson.JsonWriter jsonWriter)
		{ 
			base.SaveJson (jsonWriter);
			if (volume != DefaultVolume) {
				jsonWriter.WritePropertyName ("volume");
				jsonWriter.Write (StringConverter.ToString (volume));
			}

			jsonWriter.WritePropertyName ("pos");
			jsonWriter.Write (StringConverter.ToString (transform.position));

			if (!transform.rotation.Equals (Quaternion.identity)) {
				jsonWriter.WritePropertyName ("rot");
				jsonWriter.Write (StringConverter.ToString (transform.rotation));
			}
			 
			jsonWriter.WritePropertyName ("floorPlans");
			jsonWriter.WriteObjectStart ();
			for (int i = 0; i < planList.Count; i++) {
				FloorPlan plan = planList [i];
				jsonWriter.WritePropertyName (plan.ID);
				jsonWriter.WriteObjectStart ();
				plan.SaveJson (jsonWriter);
				jsonWriter.WriteObjectEnd ();
			}
			jsonWriter.WriteObjectEnd (); 
		}

		/// <summary>
		/// Reads only the building's own fields into the pending values: "pos" is required, while
		/// volume and rot keep their current values when their keys are absent.
		/// </summary>
		public void LoadSelfJson (LitJson.JsonData jsonData)
		{ 
			base.LoadJson (jsonData);
			if (jsonData.Inst_Object.ContainsKey ("volume")) {
				volume = StringConverter.ParseVector3 (jsonData ["volume"].ToString ());
			}

			pos = StringConverter.ParseVector3 (jsonData ["pos"].ToString ());
			if (jsonData.Inst_Object.ContainsKey ("rot")) {
				rot = StringConverter.ParseQuaternion (jsonData ["rot"].ToString ());
			} 
		}

		public override void LoadJson (LitJson.JsonData jsonData)
		{ 
			base.LoadJson (jsonData);

			if (jsonData.Inst_Object.ContainsKey ("volume")) {
				volume = StringConverter.ParseVector3 (jsonData ["volume"].ToString ());
			}

			pos = StringConverter.ParseVector3 (jsonData ["pos"].ToString ());

			if (jsonData.Inst_Object.ContainsKey ("rot")) {
				rot = StringConverter.ParseQuaternion (jsonData ["rot"].ToString ());
			}

			// Each plan is created through ObjectManager with this building as parent, in the key
			// order of the JSON object.
			foreach (KeyValuePair<string, LitJson.JsonData> kvNode in jsonData["floorPlans"].Inst_Object) {
				string floorPlanId = kvNode.Key.ToString ();
				LitJson.JsonData floorPlanData = kvNode.Value;
				FloorPlan plan = ObjectManager.Instance.CreateObject<FloorPlan> (floorPlanId, this);
				plan.LoadJson (floorPlanData); 
			}
		}

		/// <summary>
		/// Same layout as SaveJson with the shorter keys "vol" and "plans", so each form must be
		/// read by its matching loader.
		/// </summary>
		public override void SaveJson_Simplify (LitJson.JsonWriter jsonWriter)
		{ 
			base.SaveJson_Simplify (jsonWriter);
			if (volume != DefaultVolume) {
				jsonWriter.WritePropertyName ("vol");
				jsonWriter.Write (StringConverter.ToString (volume));
			}

			jsonWriter.WritePropertyName ("pos");
			jsonWriter.Write (StringConverter.ToString (transform.position));

			if (!transform.rotation.Equals (Quaternion.identity)) {
				jsonWriter.WritePropertyName ("rot");
				jsonWriter.Write (StringConverter.ToString (transform.rotation));
			}

			jsonWriter.WritePropertyName ("plans");
			jsonWriter.WriteObjectStart ();
			for (int i = 0; i < planList.Count; i++) {
				FloorPlan plan = planList [i];
				jsonWriter.WritePropertyName (plan.ID);
				jsonWriter.WriteObjectStart ();
				plan.SaveJson_Simplify (jsonWriter);
				jsonWriter.WriteObjectEnd ();
			}
			jsonWriter.WriteObjectEnd ();	 
		}

		public void LoadSelfJson_Simplify (LitJson.JsonData jsonData)
		{
			base.LoadJson_Simplify (jsonData);
			if (jsonData.Inst_Object.ContainsKey ("vol")) {
				volume = StringConverter.ParseVector3 (jsonData ["vol"].ToString ());
			}

			pos = StringConverter.ParseVector3 (jsonData ["pos"].ToString ());

			if (jsonData.Inst_Object.ContainsKey ("rot")) {
				rot = StringConverter.ParseQuaternion (jsonData ["rot"].ToString ());
			} 
		}

		public override void LoadJson_Simplify (LitJson.JsonData jsonData)
		{ 
			base.LoadJson_Simplify (jsonData);

			if (jsonData.Inst_Object.ContainsKey ("vol")) {
				volume = StringConverter.ParseVector3 (jsonData ["vol"].ToString ());
			}

			pos = StringConverter.ParseVector3 (jsonData ["pos"].ToString ());

			if (jsonData.Inst_Object.ContainsKey ("rot")) {
				rot = StringConverter.ParseQuaternion (jsonData ["rot"].ToString ());
			}

			foreach (KeyValuePair<string, LitJson.JsonData> kvNode in jsonData["plans"].Inst_Object) {
				string floorPlanId = kvNode.Key.ToString ();
				LitJson.JsonData floorPlanData = kvNode.Value;
				FloorPlan plan = ObjectManager.Instance.CreateObject<FloorPlan> (floorPlanId, this);
				plan.LoadJson_Simplify (floorPlanData); 
			}
		}

		/// <summary>
		/// The body check uses Unity's object truth test, so a destroyed body is skipped. When
		/// shown with a top plan, lower plans are drawn simply with covered rooms swapped for
		/// roofs, and the top plan is drawn with all rooms active and roofs shown. Otherwise every
		/// plan is hidden.
		/// </summary>
		public override void Show (bool b)
		{   
			if (body) {
				body.SetActive (b && ShouldShowDumpBody ());
			}

			FloorPlan topPlan = GetTopPlan ();

			if (b && topPlan != null) {
                HideAboveAndKeepBelowFloorPlan (topPlan);
                topPlan.SetShowMode (FloorPlan.ShowMode.Simple);
                int count = topPlan.roomList.Count;
                for (int i = 0; i < count; i++) {
                    Room room = topPlan.roomList[i];
                    room.gameObject.SetActive (true);
                    room.GetRoof ().ShowBody (); 
                }
			} else {
				for (int i = 0; i < planList.Count; i++) {
					FloorPlan plan = planList [i];
					plan.SetShowMode (FloorPlan.ShowMode.Hide);
				}
			}  
		}

		/// <summary>
		/// Snapshot of the name, IDs, volume, local pose and one memento per plan; the
		/// parameterless constructor exists to be filled by DeseriallizeFromJson.
		/// </summary>
		public class BuildingMemento : IMemento
		{

			private string _name;
			private string _id;
			private string _parentId;
			private Vector3 _volume;
			private Vector3 _pos;
			private Quaternion _rot;
			private List<IMemento> _planMemsList = new List<IMemento> ();

			public BuildingMemento ()
			{ 
			}

			public BuildingMemento (Building bd)
			{  
				_id = bd.ID;
				// Requires the building to have a parent when the snapshot is taken.
				_parentId = bd.ParentObject.ID;
				_name = bd.name;
				_volume = bd.volume;
				_pos = bd.transform.localPosition;
				_rot = bd.transform.localRotation;
				for (int i = 0; i < bd.planList.Count; i++) {
					FloorPlan plan = bd.planList [i];
					_planMemsList.Add (plan.CreateMemento ());
				}
			}

			public string GetID ()
			{
				return _id;
			}

			public string GetParentID ()
			{
				return _parentId;
			}

			public string MementoType ()
			{   
				return "Building";
			}

			/// <summary>
			/// The parent is looked up only when missing, and plans are recreated under the
			/// building with their stored IDs. Volume and pose are set as pending fields without
			/// rebuilding the placeholder, so a later Build or SetupDumpBody is needed to show
			/// them.
			/// </summary>
			public void Restore (Building bd)
			{
				bd.name = _name;
				bd.volume = _volume;

				if (bd.ParentObject == null) {
					bd.ParentObject = ObjectManager.Instance.FindObject<BaseObject> (_parentId);
				}

		 
				for (int i = 0; i < _planMemsList.Count; i++) {
					IMemento planMemory = _planMemsList [i];
					FloorPlan plan = ObjectManager.Instance.CreateObject<FloorPlan> (planMemory.GetID (), bd);
					plan.RestoreMemento (planMemory);
				}

				bd.pos = _pos;
				bd.rot = _rot;
			}

			/// <summary>
			/// Writes every field without defaults. Each plan memento becomes an array object that
			/// carries its own type tag, which DeseriallizeFromJson reads back.
			/// </summary>
			public void SerializeToJson (LitJson.JsonWriter jsonWriter)
			{
				List<IMemento> mems = _planMemsList; 
 		
				jsonWriter.WritePropertyName ("type");
				jsonWriter.Write (BaseObjectType.Building);

				jsonWriter.WritePropertyName ("name");
				jsonWriter.Write (_name);

				jsonWriter.WritePropertyName ("id");
				jsonWriter.Write (_id);

				jsonWriter.WritePropertyName ("pID");
				jsonWriter.Write (_parentId);

				jsonWriter.WritePropertyName ("vol");
				jsonWriter.Write (StringConverter.ToString (_volume));

				jsonWriter.WritePropertyName ("pos");
				jsonWriter.Write (StringConverter.ToString (_pos));

				jsonWriter.WritePropertyName ("rot");
				jsonWriter.Write (StringConverter.ToString (_rot));
 
				jsonWriter.WritePropertyName ("Mems");
				jsonWriter.WriteArrayStart ();
				for (int i = 0; i < mems.Count; i++) {
					jsonWriter.WriteObjectStart (); mems [i].SerializeToJson (jsonWriter); jsonWriter.WriteObjectEnd ();
				}
				jsonWriter.WriteArrayEnd ();    
			}

			/// <summary>
			/// Every key is required. The plan mementos are cleared first so that repeated calls do
			/// not accumulate, and each entry is created by ObjectFactory from its "type" value
			/// before reading its own data.
			/// </summary>
			public void DeseriallizeFromJson (LitJson.JsonData jsonData)
			{ 
				_name = jsonData ["name"].ToString ();
				_id = jsonData ["id"].ToString ();
				_parentId = jsonData ["pID"].ToString ();
				_pos = StringConverter.ParseVector3 (jsonData ["pos"].ToString ());
				_rot = StringConverter.ParseQuaternion (jsonData ["rot"].ToString ());
				_volume = StringConverter.ParseVector3 (jsonData ["vol"].ToString ());
				_planMemsList.Clear ();
				LitJson.JsonData jsonTmp = jsonData ["Mems"];
				for (int i = 0; i < jsonTmp.Count; i++) {
					LitJson.JsonData t = jsonTmp [i];
					IMemento mem = ObjectFactory.CreateMemento (t ["type"].ToString ());
					mem.DeseriallizeFromJson (t);
					_planMemsList.Add (mem);
				} 
			}
		}
	}

}
