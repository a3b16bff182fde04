/*
 * Switches the scene between an outdoor view of all buildings and an indoor view of one building's
 * floor plan, and between floor plans while indoors. Each switch flips isInner, raises
 * OnToInsideChangedToolbar, sets shadow strength, skybox, background and ground mode, resets the
 * static wall-brush heights, rebuilds the Selector candidates and moves OrbitCamera, then fires an
 * EventManager event. The static FloorPlan.current and Building.current, plus prevPlan, carry the
 * active plan between calls. Awake must run before FirstTime or any switch, since it fills cam,
 * skyboxMaterial and directionalLight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dranonor;

namespace Dranonor
{
	public class LevelController : MonoBehaviour {
		public bool isInner;

		/// <summary>
		/// Plan shown before the latest switch; its Offset lets the next switch keep the camera at
		/// the same height above the floor.
		/// </summary>
		private FloorPlan prevPlan;

		public FloorPlan PrevPlan {
			get {
				return prevPlan;
			}
			set {
				prevPlan = value;
			}
		}
		
		private Material skyboxMaterial;  
		
		private Camera cam;
		private Light directionalLight;
		
		private Color backgroundColor = Color.white;

		public static LevelController Instance {	get;private set;		}
		
		void Awake () {
			Instance = this;   
			
			cam = Camera.main;
			
			skyboxMaterial = Resources.Load("Skyboxes/Cartoon/Skybox_sunny") as Material;
			
			// Requires a scene object named exactly "Directional light" that has a Light
			// component.
			directionalLight = GameObject.Find("Directional light").GetComponent<Light>();
		}
		
		/// <summary>
		/// With no World.current, only the outdoor look is applied; otherwise a full switch runs,
		/// followed by any camera pose saved on SceneLoader.
		/// </summary>
		public void FirstTime ()
		{
			if(World.current == null)
			{
				if(Ground.Instance) {
					Ground.Instance.ChangeOutside();
				}

				cam.backgroundColor = this.backgroundColor * 0.8f;
				RenderSettings.skybox = skyboxMaterial;
				
				isInner = false;
			}else
			{
				// isInner is set to the opposite mode first because each switch method returns at
				// once when already in the mode it targets.
				if (SceneLoader.FirstInside) {
					isInner = false;
					FromOutsideToInside(Building.current);
				} else {
					isInner = true;
					FromInsideToOutside();
				}

				if (SceneLoader.Instance != null) {
					// A pose counts as saved only when it differs from Vector3.zero or
					// Quaternion.identity; if either part was applied, the orbit target moves to
					// camTarget and the orbit is re-derived from it.
					bool flag = false;
					if (SceneLoader.Instance.camFitPos != Vector3.zero) {
						cam.transform.position = SceneLoader.Instance.camFitPos;
						flag = true;
					}
					
					if (SceneLoader.Instance.camFitRot != Quaternion.identity) {
						cam.transform.rotation = SceneLoader.Instance.camFitRot;
						flag = true;
					}
					
					if (flag && OrbitCamera.Instance != null) {
						OrbitCamera.Instance.target.transform.position = SceneLoader.Instance.camTarget;
						OrbitCamera.Instance.ResetByTarget();
					}
				}
			}
		}
		
		/// <summary>
		/// Hides the world plan, every other building and this building's body, then shows the
		/// chosen plan with the floors above it hidden. Returns at once if already inside.
		/// </summary>
		public void FromOutsideToInside (Building building) {
			if (isInner == true)  {
				return;
			}
			
			isInner = true;
			if(OnToInsideChangedToolbar != null)
			{
				OnToInsideChangedToolbar(false);
			}

			LevelPanel.Instance.tempShowToggle = false;

			Switch3DPanel.Instance.Toggle3D = true;
            
			directionalLight.shadowStrength = 0.25f;
			
			if(CatalogPanel.Instance)
			{
				CatalogPanel.Instance.ActiveTable(1);
			}


			if(Ground.Instance) {
				Ground.Instance.ChangeInside();
			}

			cam.backgroundColor = Color.white * 0.8f;
			RenderSettings.skybox = null;
			
			Building.current = building;
			World.current.plan.SetShowMode(FloorPlan.ShowMode.Hide);
			
			
			for (int i = 0; i < World.current.buildingList.Count; i++) {
				Building one = World.current.buildingList[i];
				if (one.ID.CompareTo(building.ID) == 0) {
					continue;
				}
				
				one.Show(false);
			}
			
			building.Body.SetActive(false);
			
			// 选择显示的户型图
			FloorPlan plan = null;
		    // Uses the plan last used in this building if one is recorded; otherwise, on a
		    // first-inside start, the first plan holding any group, placement, room, corner, wall,
		    // route or 3D text, else planList[0]. planList must not be empty when no id is
		    // recorded.
		    if (!string.IsNullOrEmpty(building.lastChangePlanId)) {
		        plan = ObjectManager.Instance.FindObject<FloorPlan>(building.lastChangePlanId);
		    } else {
		        if (SceneLoader.FirstInside) {
		            bool flag = true;
		            for (int i = 0; i < building.planList.Count; i++) {
		                FloorPlan one = building.planList[i];
		                if (one.groupList.Count > 0 || one.placementList.Count > 0 || one.roomList.Count > 0 || one.cornerList.Count > 0
		                    || one.wallList.Count > 0 || one.routeList.Count > 0 || one.text3DList.Count > 0) {
		                    plan = one;
		                    building.lastChangePlanId = plan.ID;
		                    flag = false;
		                    break;
		                }
		            }
		            
		            if (flag) {
		                plan = building.planList[0];
		                building.lastChangePlanId = plan.ID;
		            }
		        } else {
		            plan = building.planList[0];
		            building.lastChangePlanId = plan.ID;
		        }
		    }
			
			
			
			FloorPlan.current = plan;
			
			Brush.MANUALWALL_HEIGHT = FloorPlan.current.Height;
			// The ratio is plan height over Wall.DefaultHeight, so a plan twice the default height
			// gives 2.
			Brush.PREFABWALL_HEIGHTRATIO = FloorPlan.current.Height / Wall.DefaultHeight;
			
			plan.SetShowMode(FloorPlan.ShowMode.Full);
			
			building.HideAboveAndKeepBelowFloorPlan (plan);
			
			Selector.Instance.ClearSelection();
			// 选择
			Selector.Instance.ClearCandidate();
			AddFloorPlanCandidate(plan);			
			
			
			Vector3 oldCamPos = OrbitCamera.Instance.transform.position;
			Vector3 oldTargetPos = OrbitCamera.Instance.target.transform.position;
			
			// Keeps the camera's height above the floor. With prevPlan in this building at Offset
			// 3, camera y 10 and the new plan at Offset 6: 10 - 3 = 7, then 6 + 7 = 13. With no
			// prevPlan, or one from another building, the raw y gets the new Offset added: 10 + 6
			// = 16.
			float targetCamPosY = 0 + oldCamPos.y;
			float targetTargetPosY = 0 + oldTargetPos.y;
			if (prevPlan && prevPlan.ParentObject.ID == building.ID) {
				targetCamPosY = oldCamPos.y - prevPlan.Offset;
				targetTargetPosY = oldTargetPos.y - prevPlan.Offset;
			}
			
			oldCamPos.y = plan.Offset + targetCamPosY;
			oldTargetPos.y = plan.Offset + targetTargetPosY;
			
			OrbitCamera.Instance.FlyTo(oldCamPos, oldTargetPos, 0.32f);
			
			CheckUnderGround();

			bool isEditing = BaseApp.Instance.IsEditing;
			// The state is cleared now and the wall-drawing state is entered after
			// DelayChangePlanState's half-second wait.
			if(isEditing) {
				StateManager.Instance.ChangeState(string.Empty);
				StartCoroutine(DelayChangePlanState(plan.ID));
			}
            

            // Only the first entry seeds prevPlan here; ChangeFloorPlan updates it afterwards.
            if (prevPlan == null) {
                prevPlan = plan;
			}
			
			EventManager.Instance.FireEvent (plan, Dranonor.EventType.FromOutsideToInside, new EventParamsFromOutsideToInside (plan));
		}

		
		/// <summary>
		/// Restores full shadows, the skybox, default brush heights and the world plan as
		/// FloorPlan.current, and shows every building again. Returns at once if already outside.
		/// </summary>
		public void FromInsideToOutside ()  {
			if (isInner == false)  {
				return;
			}
			
			isInner = false;
			if(OnToInsideChangedToolbar != null)
			{
				OnToInsideChangedToolbar(true);
			}
			
			Switch3DPanel.Instance.Toggle3D = true;
            
			directionalLight.shadowStrength = 1;
			if(CatalogPanel.Instance)
			{
				CatalogPanel.Instance.ActiveTable(0);
			}

			
			
			if(Ground.Instance) {
				Ground.Instance.ChangeOutside();
			}
			
			cam.backgroundColor = backgroundColor * 0.8f;
			RenderSettings.skybox = skyboxMaterial;
			
			Brush.MANUALWALL_HEIGHT = Wall.DefaultHeight;
			Brush.PREFABWALL_HEIGHTRATIO = 1;
			
			Building.current = null;
			World.current.plan.SetShowMode(FloorPlan.ShowMode.Full);
			FloorPlan.current = World.current.plan;
			
			
			for (int i = 0; i < World.current.buildingList.Count; i++) {
				Building one = World.current.buildingList[i];
				one.Show(true);
			}

			//将相机恢复到场景总览的位置
			var buildingList = ObjectManager.Instance.FindAllObjectByType<Building>();
			if (buildingList.Count > 0)
			{
				var buildingRoot = World.current.buildingRoot;
				// new Bounds() starts as a zero-size box at the origin and Encapsulate only grows
				// it, so the fitted view always contains the origin. Each child of buildingRoot
				// must carry a Building component.
				Bounds totalBounds = new Bounds();
				for (int i = 0; i < buildingRoot.childCount; i++)
				{
					Building building = buildingRoot.GetChild(i).GetComponent<Building>();
					totalBounds.Encapsulate(building.GetBounds());
				}
				OrbitCamera.Instance.FitBestView(totalBounds, new Vector3(-1, 1.5f, -1.5f));
				OrbitCamera.Instance.PunchDistance(5.5f);
			}
			else
			{
				OrbitCamera.Instance.FitBestView(Vector3.zero, 20, new Vector3(-1, 1.5f, -1.5f));
				OrbitCamera.Instance.PunchDistance(5.5f);
			}

			CheckUnderGround();
			
			Selector.Instance.ClearSelection();
			Selector.Instance.ClearCandidate();
			for (int i = 0; i < World.current.buildingList.Count; i++) {
				Building one = World.current.buildingList[i];
				Selector.Instance.AddCandidate(one.gameObject);
			}
			AddFloorPlanCandidate(World.current.plan);

			if(BaseApp.Instance.IsEditing) {
				StateManager.Instance.ChangeState("SelectState");
			}
			
			//在室外禁用基础地图面板
			if(BaseMapPanel.Instance && BaseMapPanel.Instance.enabled) {
				BaseMapPanel.Instance.Hide();
			}
			
			EventManager.Instance.FireEvent(FloorPlan.current, Dranonor.EventType.FromInsideToOutside, new EventParamsFromInsideToOutside (FloorPlan.current));
			
		}

		/// <summary>
		/// Ignored outdoors. The plan's ParentObject must be a Building. prevPlan and
		/// lastChangePlanId are always updated here, so re-entering the building returns to this
		/// floor.
		/// </summary>
		public void ChangeFloorPlan (FloorPlan plan) {
			if (isInner == false)  {
				return;
			}
			
			FloorPlan.current = plan;
			
			Brush.MANUALWALL_HEIGHT = plan.Height;
			Brush.PREFABWALL_HEIGHTRATIO = plan.Height / Wall.DefaultHeight;
			
			
			plan.SetShowMode(FloorPlan.ShowMode.Full);
			
			Building building = plan.ParentObject as Building;
			
			building.HideAboveAndKeepBelowFloorPlan (plan);
			
			Selector.Instance.ClearSelection();
			// 选择
			Selector.Instance.ClearCandidate();
			AddFloorPlanCandidate(plan);			

			
			Vector3 oldCamPos = OrbitCamera.Instance.transform.position;
			Vector3 oldTargetPos = OrbitCamera.Instance.target.transform.position;
			
			float targetCamPosY = 0 + oldCamPos.y;
			float targetTargetPosY = 0 + oldTargetPos.y;
			// prevPlan still holds the previous floor at this point; it is replaced only after the
			// camera move.
			if (prevPlan && prevPlan.ParentObject.ID == building.ID) {
				targetCamPosY = oldCamPos.y - prevPlan.Offset;
				targetTargetPosY = oldTargetPos.y - prevPlan.Offset;
			}
			
			oldCamPos.y = plan.Offset + targetCamPosY;
			oldTargetPos.y = plan.Offset + targetTargetPosY;
			
			OrbitCamera.Instance.FlyTo(oldCamPos, oldTargetPos, 0.32f);
			
			CheckUnderGround();
			
			prevPlan = plan;
			building.lastChangePlanId = plan.ID;
			
			//在户型图变化时禁用基础地图面板
			if(BaseMapPanel.Instance && BaseMapPanel.Instance.enabled) {
				BaseMapPanel.Instance.Hide();
			}
			
			EventManager.Instance.FireEvent (null, Dranonor.EventType.ChangeFloorPlan, new EventParamsChangeFloorPlan (null));
		}
        
        
		/// <summary>
		/// Enters DrawNormalWallState only if ObjectManager can still find the plan by id after the
		/// wait; the bundle ids are reset either way.
		/// </summary>
		private IEnumerator DelayChangePlanState(string planId) {
			yield return new WaitForSeconds(0.5f);
			
			Brush.WALL_MAT_BUNDLEID = StraightManualWall.DefaultWallBundleID;
			Brush.WALL_PREFAB_BUNDLEID = string.Empty;
			
			if (ObjectManager.Instance.FindObject(planId)) {
				StateManager.Instance.ChangeState("DrawNormalWallState");
			}

			ToolBoxPanel.Instance.CurrentStageAndAction = ToolBoxPanel.Instance.CurrentStage;
		}
		
		
		/// <summary>
		/// Indoors, a plan whose transform y is below -1 counts as underground: ground hidden,
		/// camera height limit lifted, background black. For y = -3 the ground hides; for y = -0.5
		/// it stays.
		/// </summary>
		private void CheckUnderGround() {
			if (isInner == false) {
				Ground.Instance.gameObject.SetActive(true);
				OrbitCamera.Instance.enableHightLimit = true;
				return;
			}
			
			float height = FloorPlan.current.transform.position.y;
			if (height < -1) {
				Ground.Instance.gameObject.SetActive(false);
				OrbitCamera.Instance.enableHightLimit = false;
				
				cam.backgroundColor = Color.black;
			}
			else {
				Ground.Instance.gameObject.SetActive(true);
				OrbitCamera.Instance.enableHightLimit = true;
				cam.backgroundColor = this.backgroundColor * 0.8f;
			}
		}
		
		/// <summary>
		/// Placements are always added; walls with sub-walls, corners, rooms with floors, routes,
		/// 3D texts, doors and windows, way points, pipelines and leak-water lines only while
		/// editing, ending with a Selector snapshot.
		/// </summary>
		private void AddFloorPlanCandidate(FloorPlan plan)
		{
			for (int j = 0; j < plan.placementRoot.childCount; j++) {
				Transform ftransform = plan.placementRoot.GetChild(j);
				Selector.Instance.AddCandidate(ftransform.gameObject);
			}
			
			if(BaseApp.Instance.IsEditing) {
				for (int i = 0; i < plan.wallList.Count; i++) {
					Wall wall = plan.wallList[i];
					Selector.Instance.AddCandidate(wall.gameObject);
					
					for (int j = 0; j < wall.subWallList.Count; j++) {
						Selector.Instance.AddCandidate(wall.subWallList[j].gameObject);
					}
				}
				
				for (int j = 0; j < plan.cornerRoot.childCount; j++) {
					Transform ftransform = plan.cornerRoot.GetChild(j);
					Selector.Instance.AddCandidate(ftransform.gameObject);
				}
				
				for (int i = 0; i < plan.roomList.Count; i++) {
					Room room = plan.roomList[i];
					Selector.Instance.AddCandidate(room.gameObject);
					Selector.Instance.AddCandidate(room.GetFloor().gameObject);
					
					// Ceilings and roofs are selectable only on plans whose IsInner is set.
					if (plan.IsInner) {
						Selector.Instance.AddCandidate(room.GetCeiling().gameObject);
						Selector.Instance.AddCandidate(room.GetRoof().gameObject);
					}
				}
				
				for (int i = 0; i < plan.routeList.Count; i++) {
					Route route = plan.routeList[i];
					Selector.Instance.AddCandidate(route.gameObject);
					
					for(int j = 0; j < route.PipePoints.Count; j++) {
						Selector.Instance.AddCandidate(route.PipePoints[j].gameObject);
					}
				}				
				
				for (int i = 0; i < plan.text3DRoot.childCount; i++) {
					Transform ftransform = plan.text3DRoot.GetChild(i);
					Selector.Instance.AddCandidate(ftransform.gameObject);
				}
				
				List<DoorOrWindow> list = plan.GetAllDoorOrWins();
				for (int i = 0; i < list.Count; i++) {
					Selector.Instance.AddCandidate(list[i].gameObject);
				}
				
				for (int i = 0; i < plan.wayPointList.Count; i++) {
					Selector.Instance.AddCandidate(plan.wayPointList[i].gameObject);
				}
				
				for (int i = 0; i < plan.pipeLineList.Count; i++) {
					PipeLine one = plan.pipeLineList[i];
					Selector.Instance.AddCandidate(one.gameObject);
					
					for (int j = 0; j < one.PipePoints.Count; j++) {
						Selector.Instance.AddCandidate(one.PipePoints[j].gameObject);
					}
				}
				
				for (int i = 0; i < plan.leakWaterLineList.Count; i++) {
					LeakWaterLine one = plan.leakWaterLineList[i];
					Selector.Instance.AddCandidate(one.gameObject);
					
					for (int j = 0; j < one.PipePoints.Count; j++) {
						Selector.Instance.AddCandidate(one.PipePoints[j].gameObject);
					}
				}
				
				Selector.Instance.Snapshot();
			}
			
		}

		void OnGUI() {
			
			if (GUIManager.Instance.isMouseOverAny()) return;
		}

		/// <summary>
		/// Raised with false when entering a building and true when returning outside.
		/// </summary>
		public delegate void ChangeMobileToolBarDelegate(bool b);
        public event ChangeMobileToolBarDelegate OnToInsideChangedToolbar;
    }
}
