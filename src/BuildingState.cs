/*
 * Drives the in-building view. OnEnable finds the building named by StateManager.Instance.Param,
 * hides every other building and this building's outer body, and frames the camera. OnDisable
 * folds any expanded floors and restores the outdoor scene. Each frame, Update raycasts from the
 * mouse to find the floor plan under it, outlines that floor with a shared cube, and enters the
 * floor on a double click. Entering hides the other floors and fills the Selector with that
 * floor's objects. ExpandPlans and FoldingPlans shift floors up and back by the same per-index
 * offset using iTween. The animFinish flag blocks a new move until a tween completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor {
public class BuildingState : MonoBehaviour
{
	/// <summary>
	/// Static gate checked in OnEnable; while it is false, enabling this component sends the state
	/// machine straight back to the previous state.
	/// </summary>
	public static bool Enabled = false;

    /// <summary>
    /// True while floors are lifted apart by ExpandPlans; both folding methods need it to undo
    /// exactly that offset.
    /// </summary>
    private bool expanded = false;
    private Building building = null;


    /// <summary>
    /// Last BaseObject found under the mouse by UpdatePickPos; the floor it belongs to becomes
    /// pickedPlan.
    /// </summary>
    private BaseObject pickedBaseObj=null;
    private Vector3 pickedPos = Vector3.zero;
    private BaseObject lastPickedBaseObj=null;

    /// <summary>
    /// Floor plan currently under the mouse; it drives the highlight cube and is the target of a
    /// double click.
    /// </summary>
    private FloorPlan pickedPlan = null;

    private GameObject mSelectCube = null;
    //鼠标双击一个平层需要在该平层中状态
    private DateTime enterDelayTime = DateTime.MinValue;
    private DateTime leaveDelayTime = DateTime.MinValue;

    /// <summary>
    /// True after a double click has entered a floor; it hides the highlight cube and stops another
    /// floor from being entered.
    /// </summary>
    private bool enterFloorPlan = false;
    /// <summary>
    /// Floor entered by the last double click; LeaveFloorPlan clears it.
    /// </summary>
    private FloorPlan enteredPlan = null;

    private bool enterBuilding = false;

	/// <summary>
	/// Outdoor skybox, loaded in OnEnable and put back by LeaveBuilding; indoors the skybox is set
	/// to null.
	/// </summary>
	private Material skyboxMaterial; 
	private Light directionalLight;

    private Vector3 rightMouseDownPos;

    /// <summary>
    /// Gate for ExpandPlans and FoldingPlans: set to false when a move starts and back to true by
    /// OnAnimComplete.
    /// </summary>
    private bool animFinish = true;
    /// <summary>
    /// Base outdoor background colour, always applied scaled by 0.8, so white gives a light grey.
    /// </summary>
    private Color backgroundColor = Color.white;

    public bool IsInBuilding
    {
        get
        {
            return enterBuilding;
        }
    }


    /// <summary>
    /// Returns the shared highlight cube, creating it on first use as a hidden child of this object
    /// with the selection material; callers position, scale and show it.
    /// </summary>
    public GameObject SelectCube
    {
        get
        {
            if (mSelectCube == null)
            {
                mSelectCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                mSelectCube.name = "selectCube";
                Renderer render = mSelectCube.GetComponent<Renderer>();
				render.material =DefaultResources.SeletedMatieral;
                mSelectCube.transform.parent = this.transform;
				
				mSelectCube.SetActive (false);

            }
            return mSelectCube;
        }
    }

    void Start()
    { 	

    }

    /// <summary>
    /// Order matters here: the pick is refreshed before pickedPlan is derived from it, and
    /// pickedPlan must be current before the cube and the double-click test use it.
    /// </summary>
    void Update()
    {

        UpdatePickPos();
        

        if (pickedBaseObj != null)
        {
            // If the picked object is not inside a floor plan, pickedPlan keeps its previous value
            // rather than being cleared.
            FloorPlan plan = Util.GetFloorPlanFromParent(pickedBaseObj);
            if (plan != null)
            {
                pickedPlan = plan;
            }
        }
        else
        {
            pickedPlan = null;
        }

        if ((pickedPlan != null) && (!enterFloorPlan))
        {
            SelectCube.SetActive(true);
            pickedPlan.RecalcBounds();
            Bounds bounds = pickedPlan.ValidBounds;
            Vector3 bsize = bounds.size;
            // Shrinks the cube's height, so a floor whose bounds are 3.6 high gets a cube 3.0
            // high.
            bsize.y /= 1.2f; 
            Vector3 pos = bounds.center;
            // Centres the cube on the floor's own Height instead of the bounds: a floor at y 3
            // with Height 3 puts the cube centre at 4.5.
            pos.y = pickedPlan.transform.position.y + pickedPlan.Height / 2f;
            SelectCube.transform.position = pos;
            SelectCube.transform.localScale = bsize;
        }
        else
        {
			SelectCube.SetActive(false);
        }

        if (Input.GetMouseButtonDown(0))
        {
            // A double click is two presses less than one second apart while no floor is entered;
            // the first press only records its time.
            if ((pickedPlan!=null)&&(!enteredPlan))
            {
                TimeSpan ts = DateTime.Now - enterDelayTime;
                // A first press, or a press more than a second after the last one, starts a new
                // timing window.
                if ((enterDelayTime == DateTime.MinValue)||(ts.TotalSeconds > 1))
                {
                    enterDelayTime = DateTime.Now;
                }
                else
                {
                    // A gap of exactly one second reaches this branch but fails this test, so it
                    // resets the window without entering the floor.
                    if (ts.TotalSeconds < 1)
                    {
                        enteredPlan = pickedPlan;
                        //如有楼层展开则退出展开状态
                        if (expanded)
                            FolidingPlansWithoutAnim();
                        EnterFloorPlan(enteredPlan);
                    }
                    // Reset so that a third quick press counts as the start of a new double click.
                    enterDelayTime = DateTime.MinValue;
                }
            }
        }

    }

    void UpdatePickObjInPlan()
    {
        if (Input.GetMouseButtonUp(0))
        {
            if (lastPickedBaseObj != null)
            {
                lastPickedBaseObj.OnDeselect();
            }
            if ((pickedBaseObj.ClsID == ObjectFactory.CLSID_PLACEMENT)||(pickedBaseObj.ClsID == ObjectFactory.CLSID_PLACEMENTGROUP))
            {
                pickedBaseObj.OnSelect();
                lastPickedBaseObj = pickedBaseObj;
            }
        }
    }

    /// <summary>
    /// Order matters: the building must be found and Building.current set before EnterBuilding,
    /// which reads the building field and the cached light.
    /// </summary>
    void OnEnable()
    {
        if (!Enabled)
        {
            StateManager.Instance.ChangePrevState();
            return;
        }
		// Cached here so that EnterBuilding can change the light's shadows and LeaveBuilding can
		// restore the outdoor sky.
		skyboxMaterial = Resources.Load("Skyboxes/Cartoon/Skybox_sunny") as Material;
		directionalLight = GameObject.Find("Directional light").GetComponent<Light>();

        string name = StateManager.Instance.Param as string;
        building = ObjectManager.Instance.FindObject<Building>(name);
        Building.current = building;
        if (building == null)
        {
            StateManager.Instance.ChangePrevState();
            return;
        }

        EnterBuilding();
        Selector.Instance.ClearCandidate();


        if (Building.current == null)
        {
            StateManager.Instance.ChangePrevState();
        }
        building = Building.current;
        //分层都显示
        for (int i = 0; i < building.planList.Count; i++)
        {
            building.planList[i].DisplayAllObjs();
        }
    }

    void OnDisable()
    {
        if (expanded)
        { 
            FoldingPlans();
        }
        
        if (enterBuilding) LeaveBuilding();
    }

    /// <summary>
    /// Switches to the indoor look: weaker shadows, a grey background with no skybox, catalog table
    /// 1 and the ground's inside mode. It then hides the world plan, every other building (matched
    /// by ID) and this building's Body, clears the Selector, and flies the camera to the building's
    /// bounds.
    /// </summary>
    public void EnterBuilding()
    {
        enterBuilding = true;
        enterFloorPlan = false;
		LevelController.Instance.isInner = false;
        LevelPanel.Instance.tempShowToggle = false;
        Switch3DPanel.Instance.Toggle3D = true;
        directionalLight.shadowStrength = 0.25f;
        
        if (CatalogPanel.Instance)
            CatalogPanel.Instance.ActiveTable(1);
        if (Ground.Instance)
            Ground.Instance.ChangeInside();
		
		//默认内部环境场景 使用默认天空盒子
		Global.mainCamera.backgroundColor = Color.white*.8f;
		RenderSettings.skybox = null;

        Building.current = building;
        FloorPlan.current = null;

        World.current.plan.SetShowMode(FloorPlan.ShowMode.Hide);

        for (int i = 0; i < World.current.buildingList.Count; i++)
        {
            Building bd = World.current.buildingList[i];
            if (bd.ID.CompareTo(building.ID) == 0)
            {
                continue;
            }
            bd.Show(false);
        }

        building.Body.SetActive(false);



        Selector.Instance.ClearSelection();
        Selector.Instance.ClearCandidate();

		// With a bounds radius r, the camera goes to centre + r*(-1, 1.5, -1.5).
		OrbitCamera.Instance.FitBestView(building.GetBounds(), new Vector3(-1.0f, 1.5f, -1.5f));
        OrbitCamera.Instance.PunchDistance(5.5f);
    }

    /// <summary>
    /// Reverses EnterBuilding: full shadows, outdoor sky and background, catalog table 0 and the
    /// ground's outside mode. It also resets the brush wall heights to their defaults, makes the
    /// world plan current and shown, and shows every building again.
    /// </summary>
    public void LeaveBuilding()
    {
        enterBuilding = false;
        Switch3DPanel.Instance.Toggle3D = true;
        
        directionalLight.shadowStrength = 1;
 

        if (CatalogPanel.Instance)
		{
			CatalogPanel.Instance.ActiveTable(0);
		}
        if (Ground.Instance)
            Ground.Instance.ChangeOutside();

		//外部环境
		Global.mainCamera.backgroundColor = backgroundColor*.8f;
		RenderSettings.skybox = skyboxMaterial;


        Brush.MANUALWALL_HEIGHT = Wall.DefaultHeight;
        Brush.PREFABWALL_HEIGHTRATIO = 1.0f;

        Building.current = null;
        World.current.plan.SetShowMode(FloorPlan.ShowMode.Full);

        FloorPlan.current = World.current.plan;

        //显示所有模型
        for (int i = 0; i < World.current.buildingList.Count; i++)
        {
            Building bd = World.current.buildingList[i];
            bd.Show(true);
        }

		List<Building> buildingList = ObjectManager.Instance.FindAllObjectByType<Building>();
		if (buildingList.Count > 0)
		{
			Transform buildingRoot = World.current.buildingRoot;
			// The box starts as a zero-size box at the origin, so the framed region contains the
			// origin as well as every building under buildingRoot.
			Bounds b = new Bounds();
			for (int i = 0; i < buildingRoot.childCount; i++)
			{
				Building bd = buildingRoot.GetChild(i).GetComponent<Building>();
				b.Encapsulate(bd.GetBounds() );
			}

			OrbitCamera.Instance.FitBestView(b, new Vector3(-1.0f, 1.5f, -1.5f));
			OrbitCamera.Instance.PunchDistance(5.5f);
		}
		else
		{
			// With no buildings, the camera frames the origin with radius 20, which places it at
			// (-20, 30, -30).
			OrbitCamera.Instance.FitBestView(Vector3.zero,20,new Vector3(-1.0f, 1.5f, -1.5f));
			OrbitCamera.Instance.PunchDistance(5.5f);
		}


        Selector.Instance.ClearSelection();
        Selector.Instance.ClearCandidate();
        // Every building, plus the world plan's objects, becomes selectable again, replacing the
        // candidates cleared above.
        for (int i = 0; i < World.current.buildingList.Count; i++)
        {
            Building bd = World.current.buildingList[i];
            Selector.Instance.AddCandidate(bd.gameObject);
        }
        //当退出层级时，直接添加World.current.plan的候选，因为它可以选中目前正在的层级
        AddFloorPlanCandidate(World.current.plan);
		
        if (BaseApp.Instance.IsEditing)
		    StateManager.Instance.ChangeState("SelectState");

        if (BaseMapPanel.Instance && BaseMapPanel.Instance.enabled)
        {
            BaseMapPanel.Instance.Hide();
        }
    }

    /// <summary>
    /// Hides every other floor of the building and makes the entered one current and selectable. It
    /// then updates the ground for basement floors and frames the floor with a lower view factor
    /// (0.5 upward) than the building view uses.
    /// </summary>
    public void EnterFloorPlan( FloorPlan enterPlan) {

        SelectCube.SetActive(false);
        for (int i = 0; i < building.planList.Count; i++)
        {
            FloorPlan plan = building.planList[i];
            if (plan.Equals(enterPlan))
                continue;
            plan.SetShowMode(FloorPlan.ShowMode.Hide);
        }
        enterFloorPlan = true;
        LevelController.Instance.isInner = true;
        FloorPlan.current = enterPlan;
        AddFloorPlanCandidate(enterPlan);

        CheckUnderGround();

        enterPlan.RecalcBounds();

        FitBestView(enterPlan.ValidBounds, new Vector3(-1.0f, 0.5f, -1.5f));
            
        //层级中加载时间太久显示默认为第一层
        if (LevelController.Instance.PrevPlan == null)
            LevelController.Instance.PrevPlan = enterPlan;
        
    }

    /// <summary>
    /// Undoes EnterFloorPlan: clears the entered floor, shows all floors again, restores the
    /// ground, and clears the candidates before framing the whole building.
    /// </summary>
    public void LeaveFloorPlan()
    {
        enterFloorPlan = false;
        enteredPlan = null;

        LevelController.Instance.isInner = false;
        FloorPlan.current = null;

        //分层都显示
        for (int i = 0; i < building.planList.Count; i++)
        {
            FloorPlan plan = building.planList[i];
            plan.DisplayAllObjs();
        }

        // Runs after isInner is set to false, so CheckUnderGround takes its outdoor branch.
        CheckUnderGround();
        Selector.Instance.ClearCandidate();   
        FitBestView(building.GetBounds(), new Vector3(-1.0f, 1.5f, -1.5f));
    }

    /// <summary>
    /// Sets ground visibility and the camera height limit from the current floor. Outside a floor,
    /// the ground is shown and the limit is on. Inside a floor below y -1, such as -3.5, the ground
    /// is hidden, the limit is lifted and the background turns black; any higher floor keeps the
    /// ground and the normal grey. FloorPlan.current must be set whenever isInner is true.
    /// </summary>
    private void CheckUnderGround()
    {
        if (!LevelController.Instance.isInner)
        {
            Ground.Instance.gameObject.SetActive(true);
            OrbitCamera.Instance.enableHightLimit = true;
            return;
        }
        float height = FloorPlan.current.transform.position.y;
        if (height < -1)
        {
            Ground.Instance.gameObject.SetActive(false);
            OrbitCamera.Instance.enableHightLimit = false;
            
			//摄像机背景色与地面相同避免漂浮效果
			Global.mainCamera.backgroundColor = Color.black;
        }
        else
        {
            Ground.Instance.gameObject.SetActive(true);
            OrbitCamera.Instance.enableHightLimit = true;
            
			Global.mainCamera.backgroundColor = backgroundColor*.8f;
        }
    }

    /// <summary>
    /// Casts a ray from the mouse and walks up from the hit transform to the first ancestor whose
    /// tag is not Untagged, taking its BaseObject, which is null if that object has none. If no
    /// ancestor is tagged, pickedBaseObj keeps its value from the previous frame.
    /// </summary>
    private void UpdatePickPos()
    {
        Vector3 mouseScreenPos = Input.mousePosition;
        mouseScreenPos.z = 0.0f;
        Ray ray = Global.mainCamera.ScreenPointToRay(mouseScreenPos);
        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo))
        {
            pickedPos = hitInfo.point;
            

            Transform go = hitInfo.transform;
            BaseObject bo = null;
            while (go != null)
            {
                if (!go.CompareTag("Untagged"))
                {
                    bo = go.gameObject.GetComponent<BaseObject>();
                    pickedBaseObj = bo;
                    break;
                }
                go = go.parent;
            }
        }
        else
        {
            pickedBaseObj = null;
        }
    }
    private void FitCam()
    {
        Vector3 pos = OrbitCamera.Instance.transform.position;
        Vector3 target = OrbitCamera.Instance.target.transform.position;
        pos.y = 0.0f;
        target.y = 0.0f;

        for (int i = 0; i < building.planList.Count; i++)
        {
            FloorPlan plan = building.planList[i];
            pos.y += plan.Height * (float)i * 2;
            target.y += plan.Height * i;
        }
        OrbitCamera.Instance.FlyTo(pos, target, 1, null);
    }

    /// <summary>
    /// Registers a floor's objects with the Selector, and placements are always added. In editing
    /// mode the following are added too: walls with their sub walls, corners, rooms with their
    /// floors (plus ceilings and roofs on inner plans), routes and pipe points, 3D texts, doors and
    /// windows, waypoints, pipelines and leak water lines. The Selector snapshot is taken only
    /// inside that editing branch.
    /// </summary>
    private void AddFloorPlanCandidate(FloorPlan plan)
    {
        //这里考虑编辑和漫游状态下加入候选
        for (int i = 0; i < plan.placementRoot.childCount; i++)
        {
            Transform go = plan.placementRoot.GetChild(i);
            Selector.Instance.AddCandidate(go.gameObject);
        }
        if (BaseApp.Instance.IsEditing)
        {
	        // 顺序不能变，先增加物体，再增加线

	        for (int i = 0; i < plan.wallList.Count; i++)
	        {
	            Wall wall = plan.wallList[i];
	            Selector.Instance.AddCandidate(wall.gameObject);
	            for (int j = 0; j < wall.subWallList.Count; j++)
	            {
	                Selector.Instance.AddCandidate(wall.subWallList[j].gameObject);
	            }
	        }
	        for (int i = 0; i < plan.cornerRoot.childCount; i++)
	        {
	            Transform trans = plan.cornerRoot.GetChild(i);
	            Selector.Instance.AddCandidate(trans.gameObject);
	        }
	        for (int i = 0; i < plan.roomList.Count; i++)
	        {
	            Room room = plan.roomList[i];
	            Selector.Instance.AddCandidate(room.gameObject);
	            Selector.Instance.AddCandidate(room.GetFloor().gameObject);
	            if (plan.IsInner)
	            {
	                Selector.Instance.AddCandidate(room.GetCeiling().gameObject);
	                Selector.Instance.AddCandidate(room.GetRoof().gameObject);
	            }
	        }
	        for (int i = 0; i < plan.routeList.Count; i++)
	        {
	            Route route = plan.routeList[i];
	            Selector.Instance.AddCandidate(route.gameObject);
	            for (int j = 0; j < route.PipePoints.Count; j++)
	            {
	                Selector.Instance.AddCandidate(route.PipePoints[j].gameObject);
	            }
	        }
	        for (int i = 0; i < plan.text3DRoot.childCount; i++)
	        {
	            Transform trans = plan.text3DRoot.GetChild(i);
	            Selector.Instance.AddCandidate(trans.gameObject);
	        }
	        List<DoorOrWindow> allDoorOrWins = plan.GetAllDoorOrWins();
	        for (int i = 0; i < allDoorOrWins.Count; i++)
	        {
	            Selector.Instance.AddCandidate(allDoorOrWins[i].gameObject);
	        }
	        for (int i = 0; i < plan.wayPointList.Count; i++)
	        {
	            Selector.Instance.AddCandidate(plan.wayPointList[i].gameObject);
	        }
	        for (int i = 0; i < plan.pipeLineList.Count; i++)
	        {
	            PipeLine pipeLine = plan.pipeLineList[i];
	            Selector.Instance.AddCandidate(pipeLine.gameObject);
	            for (int j = 0; j < pipeLine.PipePoints.Count; j++)
	            {
	                Selector.Instance.AddCandidate(pipeLine.PipePoints[j].gameObject);
	            }
	        }
	        for (int i = 0; i < plan.leakWaterLineList.Count; i++)
	        {
	            LeakWaterLine leakWaterLine = plan.leakWaterLineList[i];
	            Selector.Instance.AddCandidate(leakWaterLine.gameObject);
	            for (int j = 0; j < leakWaterLine.PipePoints.Count; j++)
	            {
	                Selector.Instance.AddCandidate(leakWaterLine.PipePoints[j].gameObject);
	            }
		}
		Selector.Instance.Snapshot();
	}
    }

    /// <summary>
    /// Lifts floor i by Height * i * 2 with a one-unit tween, so with Height 3 the third floor
    /// rises 12 while the first stays put. Nothing happens while the floors are already expanded or
    /// a move is still running.
    /// </summary>
    public void ExpandPlans()
    {

        if ((expanded) || (!animFinish))
            return;
        animFinish = false;
        List<FloorPlan> plans = Building.current.planList;

        float maxSpace = 0;
		// Starts as a zero-size box at the origin, so the union of floor bounds also contains the
		// origin.
		Bounds b = new Bounds ();
        for (int i = 0; i < plans.Count; i++)
        {
            FloorPlan plan = plans[i];
            b.Encapsulate (plan.ValidBounds);

            Vector3 targetPlanPos = plan.transform.position + new Vector3(0f, plan.Height * i * 2f, 0f);
            MoveObjByAnim(plan.gameObject, targetPlanPos);

        }

        //展开后总高度,必须计算分层高度和有效的包围盒高度比较，两种情况都有
        float maxHeight = plans[plans.Count-1].transform.position.y + plans[plans.Count - 1].Height * (plans.Count-1) * 3f;
        // The radius is the larger of the union's half-diagonal and the height estimate: three
        // floors of Height 3 with the top one at y 6 give 6 + 3*2*3 = 24.
        maxSpace = b.extents.magnitude;
        if (maxSpace < maxHeight){
            maxSpace = maxHeight;
        }

        Vector3 pos = b.center;
        // The view centre is raised to half the radius, for example 12 for 24.
        pos.y = maxSpace / 2;

        FitBestView(pos, maxSpace, new Vector3(-1.0f, 0.5f, -1.5f));
        expanded = true;
    }
    /// <summary>
    /// Instant version of FoldingPlans: it subtracts the same Height * i * 2 offset directly and
    /// leaves animFinish and the camera alone. It relies on Height and list order being unchanged
    /// since expanding.
    /// </summary>
    private void FolidingPlansWithoutAnim()
    {
        List<FloorPlan> plans = Building.current.planList;
        for (int i = 0; i < plans.Count; i++)
        {
            FloorPlan plan = plans[i];
            Vector3 pos = plan.transform.position - new Vector3(0, plan.Height * i * 2, 0);
            plan.gameObject.transform.position = pos;
        }
        expanded = false;
    }

    /// <summary>
    /// Moves each floor back down by the offset ExpandPlans added and reframes the camera on the
    /// building. Like ExpandPlans, it does nothing while a move is running, and it clears expanded
    /// at once rather than when the tweens finish.
    /// </summary>
    public void FoldingPlans()
    {
        if ((!expanded)||( !animFinish))
            return;
        animFinish = false;
        List<FloorPlan> plans = Building.current.planList;
        for (int i = 0; i < plans.Count; i++)
        {
            FloorPlan plan = plans[i];
            Vector3 pos = plan.transform.position - new Vector3(0, plan.Height * i * 2, 0);
            MoveObjByAnim(plan.gameObject, pos);
        }

        Bounds bounds = building.GetBounds();
        FitBestView(bounds.center, bounds.extents.magnitude, new Vector3(-1.0f, 0.5f, -1.5f));

        expanded = false;

    }

    /// <summary>
    /// Tweens obj to pos over one time unit with ease-in-out; on completion iTween calls
    /// OnAnimComplete by name on this object, so that method must keep its name.
    /// </summary>
    private void MoveObjByAnim(GameObject obj, Vector3 pos)
    {
		iTween.MoveTo(obj, iTween.Hash("position", pos, "time", 1, "delay",0,   "oncomplete", "OnAnimComplete", "oncompletetarget", gameObject, "looptype", iTween.LoopType.none, "easetype",  iTween.EaseType.easeInOutQuad));
    }

    /// <summary>
    /// Each moved floor has its own tween, so this runs once per floor, and the first call already
    /// reopens the gate.
    /// </summary>
    public void OnAnimComplete()
    {
        animFinish = true;
    }

    public void FitBestView(Bounds bounds, Vector3 offsetFactor)
    {
        FitBestView(bounds.center, bounds.extents.magnitude, offsetFactor);
    }

    /// <summary>
    /// Places the camera at c + r * offsetFactor and flies it to look at c over one time unit; for
    /// c at the origin, r 10 and (-1, 1.5, -1.5), the camera goes to (-10, 15, -15).
    /// </summary>
    public void FitBestView(Vector3 c , float r, Vector3 offsetFactor)
    {
        Vector3 pos = c;
        float radius = r;
        //已知相机距离中心点使用计算相机位置，使用一定偏移系数，交换x，y防止z为0看不到  
        Vector3 cameraPos = new Vector3(pos.x + radius * offsetFactor.x,
            pos.y + radius * offsetFactor.y,
            pos.z + radius * offsetFactor.z);
        OrbitCamera.Instance.FlyTo(cameraPos, pos, 1, null);
    }


    private void OnGUI()
    {
        if (GUIManager.Instance.isMouseOverAny())
            return;
    }
}
}
