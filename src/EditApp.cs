/*
 * Boots and runs the scene editor on top of BaseApp. It attaches the editor's GUI panels and uGUI
 * prefabs and registers the editing states with StateManager. It then either creates a default
 * world or loads one from SceneData.jsonString, reporting progress through initSteps. Once
 * OnComplete sets inited, Update polls keyboard chords, the camera zoom limit and panel dismissal
 * every frame. The catalog is filled from the bundle-library JSON plus built-in entries, and a
 * click switches StateManager into the matching editing state. Custom textures are refetched from
 * customTexUrl, diffed against the list held in customTexString, and their catalog group is
 * rebuilt.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;
using System.Collections.Generic;

namespace Dranonor
{
    public class EditApp : BaseApp
    {
        /// <summary>
        /// Order matters here: the catalog panel's callbacks are hooked before
        /// SetupCatalogPanelFromJson fills it, and RegisterPanelSelf runs only after every GUIPanel
        /// component and uGUI prefab panel exists.
        /// </summary>
        protected override void SetupGUI()
        {
            guiPanelRoot.AddComponent<SettingPanel>();
            guiPanelRoot.AddComponent<MainPanel>();
            guiPanelRoot.AddComponent<UndoPanel>();
            guiPanelRoot.AddComponent<Switch3DPanel>();

            // The catalog lives on its own GameObject under GUIManager rather than on
            // guiPanelRoot, and DragIcon is attached beside it on the same object.
            GameObject catalogPanelGO = new GameObject("CatalogPanel");
            catalogPanelGO.transform.parent = GUIManager.Instance.transform;
            catalogPanelGO.AddComponent<CatalogPanel>();
            CatalogPanel.Instance.HostUrl = BundleLibrary.Instance.HostUrl;
            // Subscribing before the catalog is populated means clicks, family changes and deletes
            // reach CatalogClickCallback, CatalgoFimalyChange and CatalogDeleteCallback from the
            // first item on.
            CatalogPanel.Instance.ClickSpecies += this.CatalogClickCallback;
            CatalogPanel.Instance.SelectFamily += this.CatalgoFimalyChange;
            CatalogPanel.Instance.DeleteSpecies += this.CatalogDeleteCallback;
            catalogPanelGO.AddComponent<DragIcon>();

            SetupCatalogPanelFromJson();

            // Tooltips get TopDepth and the SimpleHandle one step above it (TopDepth + 1), so the
            // two never share a depth.
            GUIPanel tooltipPanel = guiPanelRoot.AddComponent<TooltipPanel>();
            tooltipPanel.Depth = GUIPanel.TopDepth;
            SimpleHandle simpleHandle = guiPanelRoot.AddComponent<SimpleHandle>();
            simpleHandle.Depth = GUIPanel.TopDepth + 1;

            guiPanelRoot.AddComponent<PromptPanel>();
            guiPanelRoot.AddComponent<LevelPanel>();
            // The plan, effect, print screen and interior panels are attached but start disabled;
            // other code toggles enabled to show them, and CheckGUIPanel turns the effect and plan
            // panels off again.
            PlanPanel planPanel = guiPanelRoot.AddComponent<PlanPanel>();
            planPanel.enabled = false;
            guiPanelRoot.AddComponent<SnapPanel>();
            guiPanelRoot.AddComponent<ToolBoxPanel>();
            guiPanelRoot.AddComponent<LoadPanel>();
            guiPanelRoot.AddComponent<SavePanel>();
            EffectPanel effectPanel = guiPanelRoot.AddComponent<EffectPanel>();
            effectPanel.enabled = false;
            PrintScreenPanel screenPanel = guiPanelRoot.AddComponent<PrintScreenPanel>();
            screenPanel.enabled = false;
            InteriorPanel iPanel = guiPanelRoot.AddComponent<InteriorPanel>();
            iPanel.enabled = false;
            // TutorialsPanel stays disabled until SetupScene creates an empty world, which enables
            // it.
            TutorialsPanel tp = guiPanelRoot.AddComponent<TutorialsPanel>();
            tp.Depth = GUIPanel.TopDepth;
            tp.enabled = false;

            // uiPrefix is "_en" only when Language.language equals "en"; it selects the English
            // variant of just the PlanSettingPanel and BaseMapPanel prefabs, e.g.
            // "uGUI/Prefabs/BaseMapPanel_en". Every other prefab loads the same path in any
            // language.
            string uiPrefix = string.Empty;
            if (Language.language.Equals("en"))
            {
                uiPrefix = "_en";
            }
            // Every uGUI prefab is parented under the scene object named "uGUI"; GameObject.Find
            // returns null when that object is missing or inactive, and each SetParent call below
            // would then throw.
            GameObject uGUI = GameObject.Find("uGUI");
            GameObject searchGO = (GameObject)MonoBehaviour.Instantiate(Resources.Load<GameObject>("UGUI/Prefabs/InfoPanel"));
            searchGO.transform.SetParent(uGUI.transform);
            GameObject propListGO = (GameObject)MonoBehaviour.Instantiate(Resources.Load<GameObject>("UGUI/Prefabs/PropListPanel"));
            propListGO.transform.SetParent(uGUI.transform);
            //MiniMenu
            GameObject miniMenuGO = (GameObject)MonoBehaviour.Instantiate(Resources.Load<GameObject>("uGUI/MiniMenu/Prefabs/MiniMenuPanel"));
            // Instantiate appends "(Clone)" to the name of a copy; the mini menu and command
            // console panels get their plain prefab names back.
            miniMenuGO.name = "MiniMenuPanel";
            miniMenuGO.transform.SetParent(uGUI.transform);
            //CmdConsole
            GameObject cmdConsoleGO = (GameObject)MonoBehaviour.Instantiate(Resources.Load<GameObject>("uGUI/Prefabs/CmdConsolePanel"));
            cmdConsoleGO.name = "CmdConsolePanel";
            cmdConsoleGO.transform.SetParent(uGUI.transform);
            //SearchPanel
            GameObject searchPanelGO = (GameObject)MonoBehaviour.Instantiate(Resources.Load<GameObject>("uGUI/Prefabs/SearchPanel"));
            searchPanelGO.transform.SetParent(uGUI.transform);
            //PlanSetting
            GameObject planSettingPanelGO = (GameObject)MonoBehaviour.Instantiate(Resources.Load<GameObject>("uGUI/Prefabs/PlanSettingPanel" + uiPrefix));
            planSettingPanelGO.transform.SetParent(uGUI.transform);
            //InfoPushPanel
            GameObject infoPushPanelGO = (GameObject)MonoBehaviour.Instantiate(Resources.Load<GameObject>("uGUI/Prefabs/InfoPushPanel"));
            infoPushPanelGO.transform.SetParent(uGUI.transform);
            //BaseMapPanel
            GameObject baseMapPanelGO = (GameObject)MonoBehaviour.Instantiate(Resources.Load<GameObject>("uGUI/Prefabs/BaseMapPanel" + uiPrefix));
            baseMapPanelGO.transform.SetParent(uGUI.transform);
            baseMapPanelGO.SetActive(false);

            GUIManager.Instance.RegisterPanelSelf();
            Compass.Instance.Show(true);
            // Subscribing keeps the camera viewport in step with later screen changes; the direct
            // call applies it once for the current size.
            GUIManager.Instance.OnScreenChanged += UpdateViewport;
            UpdateViewport();
        }

        /// <summary>
        /// Shrinks the main camera's pixel rect so the 3D view excludes the catalog panel's width
        /// and the main panel's height, anchored at the bottom-left. For a 1920x1080 screen with a
        /// 300-pixel catalog and an 80-pixel main panel, the rect is (0, 0, 1621, 1001).
        /// </summary>
        void UpdateViewport()
        {
            int rWidth = Screen.width - CatalogPanel.Instance.PanelWidth + 1;
            int rHeight = Screen.height - MainPanel.Instance.PanelHeight + 1;
            Rect rect = new Rect(0, 0, rWidth, rHeight);
            Camera.main.pixelRect = rect;
        }

        /// <summary>
        /// Registers the editing states by type; elsewhere in this class they are entered by their
        /// type names as strings, such as "SelectState" or "FillWallState", so those strings and
        /// these class names have to stay in step.
        /// </summary>
        protected override void RegisterStates()
        {
            #region //State register
            StateManager.Instance.RegisterState<CreateDoorOrWinState>();
            StateManager.Instance.RegisterState<MoveWallState>();
            StateManager.Instance.RegisterState<DelWallState>();
            StateManager.Instance.RegisterState<EditDoorOrWinState>();
            StateManager.Instance.RegisterState<InsertCornerState>();
            StateManager.Instance.RegisterState<DrawClosedWallState>();
            StateManager.Instance.RegisterState<DrawRectWallState>();
            StateManager.Instance.RegisterState<DrawNormalWallState>();
            StateManager.Instance.RegisterState<MoveRouteState>();
            StateManager.Instance.RegisterState<MoveRoutePointState>();
            StateManager.Instance.RegisterState<DragPlacementState>();
            StateManager.Instance.RegisterState<DragDataPointState>();
            StateManager.Instance.RegisterState<FillFloorState>();
            StateManager.Instance.RegisterState<FillWallState>();
            StateManager.Instance.RegisterState<FillRouteState>();
            StateManager.Instance.RegisterState<FillPipeLineState>();
            StateManager.Instance.RegisterState<DragTextState>();
            StateManager.Instance.RegisterState<MoveText3DState>();
            StateManager.Instance.RegisterState<DrawRouteState>();
            StateManager.Instance.RegisterState<DrawPipeLineState>();
            StateManager.Instance.RegisterState<DrawLeakWaterLineState>();
            StateManager.Instance.RegisterState<MovePlacementState>();
            StateManager.Instance.RegisterState<BatchObjectState>();
            StateManager.Instance.RegisterState<SelectState>();
            StateManager.Instance.RegisterState<CreateBuildingState>();
            StateManager.Instance.RegisterState<PrintScreenState>();
            StateManager.Instance.RegisterState<ChangeTextureState>();
            StateManager.Instance.RegisterState<SetMapInfoState>();
            StateManager.Instance.RegisterState<EditWayPointState>();
            StateManager.Instance.RegisterState<FPSRoamState>();
            #endregion
        }

        protected override void SetupSingleton()
        {
            // Base singletons are set up first, then WebWork is added to the existing "Singleton"
            // object; WebWork.Instance is used later for login checks and for hiding and showing
            // the UI.
            base.SetupSingleton();
            GameObject singleton = GameObject.Find("Singleton");
            singleton.AddComponent<WebWork>();
        }

        /// <summary>
        /// Chooses between a fresh world and a saved one by whether SceneData.jsonString is empty,
        /// advancing curStepIdx through initSteps to drive the progress display.
        /// </summary>
        protected override IEnumerator SetupScene()
        {
            if (string.IsNullOrEmpty(SceneData.jsonString))
            {
                // A fresh world has no JSON to load or build, so the index skips two steps at
                // once. Starting from k it jumps to k + 2, whereas the loading branch visits k +
                // 1, k + 2 and k + 3.
                curStepIdx += 2;
                StepInfo info = initSteps[curStepIdx];
                ShowProgress(info.descript, info.basePercent);

                CreateEmptyWorld();
                // When SceneLoader.FirstInside is false a default figure is placed; otherwise a
                // default building with one floor plan is created.
                if (!SceneLoader.FirstInside)
                {
                    CreatePeople();
                }
                else
                {
                    CreateBuilding();
                }
                TutorialsPanel.Instance.enabled = true;
                yield return StartCoroutine(WaitingComplete());
            }
            else
            {
                // Each stage shows its step before yielding, so the progress display moves one
                // step ahead of each stage: JSON load, build, then the wait for completion.
                ShowProgress(initSteps[++curStepIdx]);
                yield return StartCoroutine(SceneLoader.Instance.DelayLoadJson());

                ShowProgress(initSteps[++curStepIdx]);
                yield return StartCoroutine(SceneLoader.Instance.DelayBuild());

                ShowProgress(initSteps[++curStepIdx]);
                yield return StartCoroutine(WaitingComplete());
            }
        }

        /// <summary>
        /// 创建默认主体小人
        /// </summary>
        public void CreatePeople()
        {
            // The default figure comes from one fixed bundle ID; if the library has no such
            // bundle, nothing is created and only a log line is written.
            BundleObj bundle = BundleLibrary.Instance.FindBundleObj("064FC137AC6F41F1931788EF05FCC1C9");
            if (bundle == null)
            {
                Debug.Log("Can't found People bundle to create center People");
                return;
            }
            string id = ObjectManager.Instance.GenObjectID();
            // The object is created under FloorPlan.current, but its ParentObject is
            // World.current.plan. It stands at the origin, turned 180 degrees about the up axis,
            // with the fixed UserID "object01".
            Placement people = ObjectManager.Instance.CreateObject<Placement>(id, FloorPlan.current);
            people.ParentObject = World.current.plan;
            people.UserID = "object01";
            Vector3 pos = Vector3.zero;
            Quaternion qua = Quaternion.AngleAxis(180, Vector3.up);
            people.BuildParam("People", bundle.id, pos, qua);
        }

        /// <summary>
        /// 默认创建一栋建筑在正中
        /// </summary>
        private void CreateBuilding()
        {
            // The default building measures 64 by 20 by 40 units along x, y and z.
            // Building.current is set to it, then a floor plan at level 0 is created with the new
            // building as its parent.
            Vector3 size = new Vector3(64, 20, 40);
            string id = ObjectManager.Instance.GenObjectID();
            Building building = ObjectManager.Instance.CreateObject<Building>(id, World.current);
            building.BuildParam("主建筑", size);
            Building.current = building;
            string id2 = ObjectManager.Instance.GenObjectID();
            FloorPlan plan = ObjectManager.Instance.CreateObject<FloorPlan>(id2, building);
            plan.BuildParam("一层", 0);
        }

        protected override void Test()
        {
        }

        /// <summary>
        /// Finishes start-up: the last init step is shown at 100 percent (1f), and object events
        /// are switched on only once the scene exists. inited is set last, which releases Update.
        /// </summary>
        protected override IEnumerator OnComplete()
        {
            StepInfo info = initSteps[initSteps.Length - 1];
            ShowProgress(info.descript, 1f);
            ObjectManager.Instance.enableFireEvent = true;
            // Entering a building or loading from RMK sets FirstInside, which SetupScene reads to
            // choose CreateBuilding over CreatePeople.
            if (SceneLoader.EnterBuilding || SceneLoader.LoadFromRMK)
            {
                SceneLoader.FirstInside = true;
            }
            // Orbit camera movement input is turned off here, while zoom input is decided every
            // frame by CheckOrbitCameraZoom.
            OrbitCamera.Instance.enableMoveInput = false;
            LevelController.Instance.FirstTime();
            inited = true;

            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Per-axis speed of the test camera in units per second; it is doubled while either Shift
        /// key is held.
        /// </summary>
        private Vector3 movSpeed = new Vector3(2, 2, 2);
        /// <summary>
        /// True while the orthographic test camera is active; Shift+U+Y toggles it in
        /// HelpSaveSceneToLog.
        /// </summary>
        private bool TestCamEnabled = false;
        /// <summary>
        /// Reused buffer for this frame's camera-local test-camera offset; it is reset to zero
        /// every frame before the keys are read.
        /// </summary>
        private Vector3 moveOffset = new Vector3(1, 1, 1);
        /// <summary>
        /// Nothing runs until OnComplete sets inited. Afterwards each frame handles the debug
        /// chords and test camera, the zoom limit and panel dismissal, then the base helpers, and
        /// finally the Escape reset, in that order.
        /// </summary>
        void Update()
        {
            if (!inited)
            {
                return;
            }
            HelpSaveSceneToLog();
            CheckOrbitCameraZoom();
            AdjustCameraClipPlane();
            CheckGUIPanel();
            DebugLogSceneJson();
            UpdateFPS();
            UpdateConsole();
            RestoreDefaultState();
        }

        private void RestoreDefaultState()
        {
            // Escape returns the editor to SelectState from whatever state is active.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                StateManager.Instance.ChangeState("SelectState");
            }
        }

        /// <summary>
        /// 保存当前场景成json脚本到log日志中
        /// </summary>
        private void HelpSaveSceneToLog()
        {
            // Left Ctrl, S, A and V must be held while E is pressed; the scene JSON from
            // SceneLoader.SaveJson is then written to the log. GetKeyDown makes it fire once per
            // press of E rather than every frame.
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.S) && Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.V) && Input.GetKeyDown(KeyCode.E))
            {
                Debug.Log(SceneLoader.Instance.SaveJson());
            }
            if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.U) && Input.GetKeyDown(KeyCode.I))
            {
                if (LevelPanel.Instance && LevelPanel.Instance.enabled)
                {
                    WebWork.Instance.HideUI();
                    Ground.Instance.gameObject.SetActive(false);
                }
                else
                {
                    WebWork.Instance.ShowUI();
                    Ground.Instance.gameObject.SetActive(true);
                }
            }
            if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.U) && Input.GetKeyDown(KeyCode.Y))
            {
                // The orbit camera takes the flag's old value before it flips, so turning the test
                // camera on disables OrbitCamera and turning it off re-enables it. The main camera
                // is orthographic exactly while the test camera is on.
                OrbitCamera.Instance.enabled = TestCamEnabled;
                TestCamEnabled = !TestCamEnabled;
                Camera.main.orthographic = TestCamEnabled;
            }
            if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.U) && Input.GetKeyDown(KeyCode.J))
            {
                // Shift+U+J and Shift+U+N step the orthographic size up or down by 1 per key
                // press.
                Camera.main.orthographicSize++;
            }
            if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.U) && Input.GetKeyDown(KeyCode.N))
            {
                Camera.main.orthographicSize--;
            }
            // The frame time is capped at 0.05 s so a slow frame cannot jump the camera. A 0.2 s
            // frame with Shift held moves at most 2 × 2 × 0.05 = 0.2 units per axis.
            float frameTime = Time.deltaTime;
            if (frameTime > 0.05f)
            {
                frameTime = 0.05f;
            }
            moveOffset.Set(0, 0, 0);

            // WASD moves the test camera along its own x and y axes, A/D sideways and W/S up and
            // down, never along z.
            if (TestCamEnabled)
            {
                float boost = 1;
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    boost = 2;
                }
                if (Input.GetKey(KeyCode.A))
                {
                    moveOffset.x -= movSpeed.x * boost * frameTime;
                }
                if (Input.GetKey(KeyCode.D))
                {
                    moveOffset.x += movSpeed.x * boost * frameTime;
                }
                if (Input.GetKey(KeyCode.W))
                {
                    moveOffset.y += movSpeed.y * boost * frameTime;
                }
                if (Input.GetKey(KeyCode.S))
                {
                    moveOffset.y -= movSpeed.y * boost * frameTime;
                }
            }
            if (moveOffset != Vector3.zero)
            {
                UpdateMove(moveOffset.x, moveOffset.y, moveOffset.z, frameTime);
            }
        }

        /// <summary>
        /// The offset is given in camera space and rotated by the camera's rotation into world
        /// space before being added, so the keys move the camera relative to where it faces.
        /// </summary>
        private void UpdateMove(float x, float y, float z, float frameTime)
        {
            Vector3 localOffset = new Vector3(x, y, z);
            Vector3 worldOffset = Camera.main.transform.rotation * localOffset;
            Camera.main.transform.position += worldOffset;
        }

        /// <summary>
        /// Picks the object that stands for what is being edited. An inner floor plan returns
        /// itself and an outer plan returns the world. With no plan it returns the current
        /// building, and with neither it returns the world.
        /// </summary>
        private GameObject FindCurrentObject()
        {
            if (FloorPlan.current != null)
            {
                if (FloorPlan.current.IsInner)
                {
                    return FloorPlan.current.gameObject;
                }
                else
                {
                    return World.current.gameObject;
                }
            }
            else if (Building.current != null)
            {
                return Building.current.gameObject;
            }
            else
            {
                return World.current.gameObject;
            }
        }

        /// <summary>
        /// 非具体的GUIPanel绘制的东西（如效果面板之Q90旋转效果绘制）
        /// </summary>
        private void CheckGUIPanel()
        {
            // Input.anyKey also counts mouse buttons, so any click or key press while the mouse is
            // away from every GUI panel closes the effect and plan panels.
            if (Input.anyKey && !GUIManager.Instance.isMouseOverAny())
            {
                //Effect Panel
                EffectPanel.Instance.enabled = false;
                //Plan Panel
                PlanPanel.Instance.enabled = false;
            }
        }

        /// <summary>
        /// 选择编辑态，鼠标在TranstionPanel上限制缩放功能，其余情况不限制缩放。
        /// 该方法在Update()里调用
        /// </summary>
        private void CheckOrbitCameraZoom()
        {
            // Zoom is blocked only while the mouse is over a panel other than TransPanel; over
            // TransPanel, or over no panel at all, the orbit camera may zoom.
            if (GUIManager.Instance.isMouseOverAny())
            {
                bool isOnTransition = GUIManager.Instance.CurOverPanel == TransPanel.Instance;
                if (isOnTransition)
                {
                    OrbitCamera.Instance.enableZoomInput = true;
                }
                else
                {
                    OrbitCamera.Instance.enableZoomInput = false;
                }
            }
            else
            {
                OrbitCamera.Instance.enableZoomInput = true;
            }
        }
        #region //3rd-Server/Catalog/CustomTex
        private void SetupCatalogPanelFromJson()
        {
            // bundleLibString must hold a root object with "state" and a "content" array of
            // families. Each family has a title and children (departments); each department has a
            // title and children (species with title, id and an optional show flag).
            string json = bundleLibString;
            JsonData jd = JsonMapper.ToObject(json);
            // Without "state" the method returns before any item, library, built-in or custom, is
            // added to the catalog.
            if (!jd.Inst_Object.ContainsKey("state"))
            {
                Debug.Log("json didnt contain state");
                return;
            }
            JsonData page = jd["content"];
            for (int i = 0; i < page.Count; i++)
            {
                JsonData ff = page[i];
                string ffTitle = ff["title"].ToString();
                JsonData family = ff["children"];

                bool aaFirst = false;
                for (int j = 0; j < family.Count; j++)
                {
                    JsonData dept = family[j];
                    string deptTitle = dept["title"].ToString();
                    JsonData assetsArray = dept["children"];

                    for (int k = 0; k < assetsArray.Count; k++)
                    {
                        JsonData species = assetsArray[k];
                        string spTitle = species["title"].ToString();
                        string spID = species["id"].ToString();
                        // A species is skipped only when "show" is present and parses as false.
                        // bool.Parse accepts "true" or "false" in any letter case and throws on
                        // anything else, such as "0".
                        if (species.ContainsKey("show"))
                        {
                            if (!bool.Parse(species["show"].ToString()))
                            {
                                continue;
                            }
                        }
                        // Species are added in JSON order under their family and department
                        // titles.
                        CatalogPanel.Instance.AddObject(ffTitle, deptTitle, spTitle, spID, aaFirst);
                        aaFirst = false;
                    }
                }
            }

            //线路&管线&漏水线&路点&文字 包含
            string[] routeIDs = new string[] { "RedRoute", "BlueRoute", "GreenRoute" };
            // routeIDs and routeTitle are parallel arrays read by index, so they must keep the
            // same length and order; each ID also names its icon under Resources
            // GUI/CatalogCustom.
            string[] routeTitle = new string[] { "红色线路", "蓝色线路", "绿色线路" };
            for (int i = 0; i < routeIDs.Length; i++)
            {
                BundleObj bundle = new BundleObj();
                bundle.id = routeIDs[i];
                bundle.title = routeTitle[i];
                bundle.type = BundleType.Route;
                bundle.icon = Resources.Load<Texture2D>("GUI/CatalogCustom/" + bundle.id);
                // The catalog entry is added only when AddBundleObj returns true, so the catalog
                // lists only built-ins the library accepted.
                if (BundleLibrary.Instance.AddBundleObj(bundle))
                {
                    CatalogPanel.Instance.AddObject(Language.get("Function"), Language.get("线路"), bundle.title, bundle.id, false);
                }
            }
            // Pipelines follow the same parallel-array pattern and land in their own department
            // under the Function family.
            string[] pipeLineIDs = new string[] { "CirclePipeLine", "TrianglePipeLine", "SquarePipeLine" };
            string[] pipeLineTitle = new string[] { "圆形", "三角形", "正方形" };
            for (int i = 0; i < pipeLineIDs.Length; i++)
            {
                BundleObj bundle = new BundleObj();
                bundle.id = pipeLineIDs[i];
                bundle.title = pipeLineTitle[i];
                bundle.type = BundleType.PipeLine;
                bundle.icon = Resources.Load<Texture2D>("GUI/CatalogCustom/" + bundle.id);
                if (BundleLibrary.Instance.AddBundleObj(bundle))
                {
                    CatalogPanel.Instance.AddObject(Language.get("Function"), Language.get("管线"), bundle.title, bundle.id, false);
                }
            }
            // The leak-water line, way point and text entries are single built-ins; the way point
            // and text entries share one department.
            BundleObj leakWaterLineBundle = new BundleObj();
            leakWaterLineBundle.id = "LeakWaterLine";
            leakWaterLineBundle.title = "漏水线";
            leakWaterLineBundle.type = BundleType.LeakWaterLine;
            leakWaterLineBundle.icon = Resources.Load<Texture2D>("GUI/CatalogCustom/LeakWaterLine");
            if (BundleLibrary.Instance.AddBundleObj(leakWaterLineBundle))
            {
                CatalogPanel.Instance.AddObject(Language.get("Function"), Language.get("漏水线"), leakWaterLineBundle.title, leakWaterLineBundle.id, false);
            }
            BundleObj bundleVWP = new BundleObj();
            bundleVWP.id = "WayPoint";
            bundleVWP.title = "路点";
            bundleVWP.type = BundleType.WayPoint;
            bundleVWP.icon = Resources.Load<Texture2D>("GUI/CatalogCustom/WayPoint");
            if (BundleLibrary.Instance.AddBundleObj(bundleVWP))
            {
                CatalogPanel.Instance.AddObject(Language.get("Function"), Language.get("虚拟物体"), bundleVWP.title, bundleVWP.id, false);
            }
            BundleObj bundleText3D = new BundleObj();
            bundleText3D.id = "Text3D";
            bundleText3D.title = "文字";
            // The text entry uses BundleType.Test3D, which CatalogClickCallback maps to
            // DragTextState.
            bundleText3D.type = BundleType.Test3D;
            bundleText3D.icon = Resources.Load<Texture2D>("GUI/CatalogCustom/Text3D");
            if (BundleLibrary.Instance.AddBundleObj(bundleText3D))
            {
                CatalogPanel.Instance.AddObject(Language.get("Function"), Language.get("虚拟物体"), bundleText3D.title, bundleText3D.id, false);
            }

            // Custom textures already held in customTexString are listed here. ParseCustomTexToGUI
            // returns at once when that string is empty, and in that case the block below is the
            // only source of the add tile.
            ParseCustomTexToGUI();
            //最后面加入可添加的贴图
            BundleObj bundleCustom = new BundleObj();
            bundleCustom.id = "CustomAdd";
            bundleCustom.title = "添加";
            bundleCustom.icon = Resources.Load<Texture2D>("GUI/CatalogCustom/CustomAdd");
            bundleCustom.type = BundleType.Custom;
            if (BundleLibrary.Instance.AddBundleObj(bundleCustom))
            {
                CatalogPanel.Instance.AddObject(Language.get("Function"), Language.get("用户自定义贴图"), bundleCustom.title, bundleCustom.id, false);
            }
        }

        /// <summary>
        /// Stopping by name before starting keeps at most one IEReceiveServer fetch running;
        /// string-based StopCoroutine only affects coroutines started with the same string, as this
        /// one is.
        /// </summary>
        public void GetCustomServer()
        {
            StopCoroutine("IEReceiveServer");
            StartCoroutine("IEReceiveServer");
        }
        /// <summary>
        /// Diffs the custom-texture URLs in text against those in the previous customTexString.
        /// URLs only in the new list become Custom bundles. For URLs only in the old list, every
        /// Placement using them has its custom texture cleared, then the bundle is removed from the
        /// library.
        /// </summary>
        private void ParseEditCustomTex(string text)
        {
            List<string> oldUrls = new List<string>();
            List<string> newUrls = new List<string>();
            // With no previous string every URL counts as new; if the previous JSON lacks "state",
            // the method returns before storing text and nothing changes.
            if (!string.IsNullOrEmpty(customTexString))
            {
                JsonData jdBef = JsonMapper.ToObject(customTexString);
                if (!jdBef.Inst_Object.ContainsKey("state"))
                {
                    Debug.Log("json didnt contain state");
                    return;
                }
                JsonData pageBef = jdBef["content"];
                if (pageBef.IsArray)
                {
                    for (int i = 0; i < pageBef.Count; i++)
                    {
                        JsonData type = pageBef[i];
                        string str_url = type["url"].ToString();
                        oldUrls.Add(str_url);
                    }
                }
            }

            // customTexString is replaced before the new JSON is checked for "state", so the new
            // text is kept even if that check fails below.
            customTexString = text;
            JsonData jd = JsonMapper.ToObject(customTexString);
            if (!jd.Inst_Object.ContainsKey("state"))
            {
                Debug.Log("json didnt contain state");
                return;
            }
            JsonData page = jd["content"];
            if (page.IsArray)
            {
                for (int i = 0; i < page.Count; i++)
                {
                    JsonData type = page[i];
                    string str_url = type["url"].ToString();
                    newUrls.Add(str_url);
                    if (!oldUrls.Contains(str_url))
                    {
                        BundleObj bundle = new BundleObj();
                        bundle.id = str_url;
                        // The title is the part after the last '/', e.g. "tex/wood.png" gives
                        // "wood.png"; with no '/', LastIndexOf gives -1, so the whole URL is kept.
                        bundle.title = str_url.Substring(str_url.LastIndexOf("/") + 1);
                        bundle.icon = null;
                        bundle.texture = null;
                        bundle.type = BundleType.Custom;
                        // The bundle's id is the URL itself, and it is registered with no icon or
                        // texture, with ready and request both false.
                        bundle.ready = false;
                        bundle.request =false;
                        bundle.contentType = BundleContentType.tex_2d;
                        BundleLibrary.Instance.AddBundleObj(bundle);
                    }
                }
            }
            else
            {
                Debug.Log("ParseCustomTex__:" + page);
            }

            // Removal runs after the additions; each dropped URL scans every Placement, so the
            // cost grows with dropped URLs times placements.
            for (int i = 0; i < oldUrls.Count; i++)
            {
                if (!newUrls.Contains(oldUrls[i]))
                {
                    //自定义贴图删除过程
                    List<Placement> todoList = ObjectManager.Instance.FindAllObjectByType<Placement>();
                    for (int j = 0; j < todoList.Count; j++)
                    {
                        if (todoList[j].GetCustomTextureID() == oldUrls[i])
                        {
                            // Placements are cleared first, so none is left pointing at the bundle
                            // about to be removed.
                            todoList[j].SetCustomTexture(string.Empty);
                        }
                    }
                    BundleLibrary.Instance.RemoveBundleObj(oldUrls[i]);
                }
            }
        }

        /// <summary>
        /// Rebuilds the custom-texture department from scratch: the whole group is removed, the add
        /// tile goes in first, then one entry per URL in customTexString, titled by its file name.
        /// Nothing happens when customTexString is empty.
        /// </summary>
        private void ParseCustomTexToGUI()
        {
            if (string.IsNullOrEmpty(customTexString))
            {
                return;
            }
            CatalogPanel.Instance.RemoveObject(Language.get("Function"), Language.get("用户自定义贴图"));
            //最后面加入可添加的贴图
            BundleObj bundleCustom = new BundleObj();
            bundleCustom.id = "CustomAdd";
            bundleCustom.title = "添加";
            bundleCustom.icon = Resources.Load<Texture2D>("GUI/CatalogCustom/CustomAdd");
            bundleCustom.type = BundleType.Custom;
            bundleCustom.contentType = BundleContentType.tex_2d;
            BundleLibrary.Instance.AddBundleObj(bundleCustom);
            CatalogPanel.Instance.AddObject(Language.get("Function"), Language.get("用户自定义贴图"), bundleCustom.title, bundleCustom.id, false);

            JsonData jd = JsonMapper.ToObject(customTexString);
            if (!jd.Inst_Object.ContainsKey("state"))
            {
                Debug.Log("json didnt contain state");
                return;
            }
            JsonData page = jd["content"];
            if (page.IsArray)
            {
                for (int i = 0; i < page.Count; i++)
                {
                    JsonData type = page[i];
                    string str_url = type["url"].ToString();
                    string str_title = str_url.Substring(str_url.LastIndexOf("/") + 1);
                    CatalogPanel.Instance.AddObject(Language.get("Function"), Language.get("用户自定义贴图"), str_title, str_url, -1, false);
                }
            }
            else
            {
                Debug.Log("ParseCustomTex__:" + page);
            }
        }

        /// <summary>
        /// Fetches the custom-texture list from customTexUrl; on any download error nothing
        /// changes. ParseEditCustomTex must run first because it stores the new text in
        /// customTexString, which ParseCustomTexToGUI then reads.
        /// </summary>
        IEnumerator IEReceiveServer()
        {
            WWW www = new WWW(customTexUrl);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                ParseEditCustomTex(www.text);
                ParseCustomTexToGUI();
            }
        }
        #endregion

        private void CatalgoFimalyChange(int familyIdx, string familyName)
        {
            // Switching catalog family hides the drag icon.
            DragIcon.Instance.ShowIcon(false);
        }

        private void CatalogDeleteCallback(ClassInfo clsInfo, BundleObj bundleObj)
        {
            Debug.Log("删除贴图....");
        }
        /// <summary>
        /// catalog点击事件
        /// </summary>
        /// <param name="clsInfo"></param>
        /// <param name="bundleObj"></param>
        private void CatalogClickCallback(ClassInfo clsInfo, BundleObj bundleObj)
        {
            // FloorPlan.current must be set whenever a catalog item is clicked, because its ID is
            // read before the switch for every bundle type, although only the Floor case uses it.
            string typeDescription = bundleObj.type.ToString();
            string curFloorID = FloorPlan.current.ID;
            switch (bundleObj.type)
            {
                case BundleType.DataPoint:
                    StateManager.Instance.ChangeState("DragDataPointState", bundleObj);
                    break;
                case BundleType.Placement:
                case BundleType.Shape:
                case BundleType.VideoProbe:
                    StateManager.Instance.ChangeState("DragPlacementState", bundleObj);
                    break;
                case BundleType.Door:
                    // Doors and windows share CreateDoorOrWinState; the argument is
                    // "bundleID;flag", with false for a door and true for a window.
                    StateManager.Instance.ChangeState("CreateDoorOrWinState", bundleObj.id + ";false");
                    break;
                case BundleType.Window:
                    StateManager.Instance.ChangeState("CreateDoorOrWinState", bundleObj.id + ";true");
                    break;
                case BundleType.Wall:
                    // The default wall bundle switches MainPanel to stage 2 and resets
                    // ToolBoxPanel to stage 0 if it is past stage 2; any other wall material turns
                    // on the 3D view instead. Both set the material brush and clear the prefab
                    // brush before entering FillWallState.
                    if (bundleObj.id == StraightManualWall.DefaultWallBundleID)
                    {
                        Brush.WALL_MAT_BUNDLEID = StraightManualWall.DefaultWallBundleID;
                        Brush.WALL_PREFAB_BUNDLEID = string.Empty;
                        MainPanel.Instance.CurrentStage = 2;
                        if (ToolBoxPanel.Instance.CurrentStage > 2)
                        {
                            ToolBoxPanel.Instance.CurrentStage = 0;
                        }
                        StateManager.Instance.ChangeState("FillWallState");
                    }
                    else
                    {
                        Switch3DPanel.Instance.Toggle3D = true;
                        Brush.WALL_MAT_BUNDLEID = bundleObj.id;
                        Brush.WALL_PREFAB_BUNDLEID = string.Empty;
                        StateManager.Instance.ChangeState("FillWallState");
                    }
                    break;
                case BundleType.WallPrefab:
                    // A wall prefab is the mirror case: the prefab brush is set and the material
                    // brush is cleared.
                    Brush.WALL_PREFAB_BUNDLEID = bundleObj.id;
                    Brush.WALL_MAT_BUNDLEID = string.Empty;
                    if (ToolBoxPanel.Instance.CurrentStage > 2)
                    {
                        ToolBoxPanel.Instance.CurrentStage = 0;
                    }
                    StateManager.Instance.ChangeState("FillWallState");
                    break;
                case BundleType.Floor:
                    // FillFloorState gets "floorID;bundleID", e.g. "F1;B7" for floor F1 and bundle
                    // B7.
                    StateManager.Instance.ChangeState("FillFloorState", curFloorID + ";" + bundleObj.id);
                    break;
                case BundleType.Route:
                    // Routes pass their material through the static Brush field rather than as a
                    // state argument.
                    Brush.ROUTE_MAT_BUNDLEID = bundleObj.id;
                    StateManager.Instance.ChangeState("FillRouteState");
                    break;
                case BundleType.PipeLine:
                    StateManager.Instance.ChangeState("FillPipeLineState", bundleObj);
                    break;
                case BundleType.LeakWaterLine:
                    StateManager.Instance.ChangeState("DrawLeakWaterLineState");
                    break;
                case BundleType.Test3D:
                    StateManager.Instance.ChangeState("DragTextState", bundleObj);
                    break;
                case BundleType.Building:
                    // Building, way point and pos point clicks skip ChangeState when that state is
                    // already current.
                    if (!StateManager.Instance.CompareCurState("CreateBuildingState"))
                    {
                        StateManager.Instance.ChangeState("CreateBuildingState");
                    }
                    break;
                case BundleType.WayPoint:
                    if (!StateManager.Instance.CompareCurState("EditWayPointState"))
                    {
                        StateManager.Instance.ChangeState("EditWayPointState", 0);
                    }
                    break;
                case BundleType.PosPoint:
                    if (!StateManager.Instance.CompareCurState("EditPosPointState"))
                    {
                        StateManager.Instance.ChangeState("EditPosPointState", 0);
                    }
                    break;
                case BundleType.Custom:
                    // The add tile is recognised by clsInfo.id, not bundleObj.id, and starts the
                    // login check for a custom-texture upload; any other custom texture enters
                    // ChangeTextureState with its bundle.
                    if (clsInfo.id == "CustomAdd")
                    {
                        Debug.Log("上传贴图....");
                        WebWork.Instance.checkLogin("CustomTexture");
                    }
                    else
                    {
                        StateManager.Instance.ChangeState("ChangeTextureState", bundleObj);
                    }
                    break;
                default:
                    print(typeDescription);
                    break;
            }
        }
        void OnGUI()
        {
            // DrawGUI runs on every OnGUI event, which Unity may raise several times per frame.
            DrawGUI();
        }
    }
}
