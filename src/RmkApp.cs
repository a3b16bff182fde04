/*
 * Runs the full scene editor against asset bundles in the local streaming assets folder. SetupGUI
 * builds the editing interface: it fills the catalog panel from the bundle library JSON plus a
 * fixed set of built-in function entries, and hooks the catalog events. CatalogClickCallback then
 * turns each catalog click into a state change chosen by the clicked bundle's type. SetupScene
 * loads and builds the scene, creates the function panel through AfterLoadScene and waits for
 * completion. OnComplete switches to PreviewState and sets inited, and only after that do Update's
 * hotkeys, zoom gating and panel closing, and OnGUI's tooltip copying, take effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using LitJson;

using Dranonor;

namespace Dranonor
{
    public class RmkApp : BaseApp
    {
        public RmkApp() : base()
        {

        }

        /// <summary>
        /// Holds the inner ViewPointPanel child, not the instantiated prefab root, and is opened
        /// for catalog clicks of type BundleType.Count.
        /// </summary>
        GameObject vpPanel;

        protected override void SetupUrl()
        {

            this.hostUrl = "file:///" + Application.streamingAssetsPath
                + "/AssetBundlesUDCB";

            // As on other builds, "cn" picks BundleLib.json and every other language picks
            // BundleLib_EN.json.
            this.bundleLibUrl = "file:///" + Application.streamingAssetsPath
                + ((Language.language == "cn") ? "/AssetBundlesUDCB/BundleLib.json" : "/AssetBundlesUDCB/BundleLib_EN.json");

            BundleLibrary.Instance.HostUrl = this.hostUrl;
        }



        protected override void SetupGUI()
        {

            // 切换2d/3d
            Switch3DPanel switch3DPanel = this.guiPanelRoot.AddComponent<Switch3DPanel>();

            // 构件库
            GameObject panelObj = new GameObject("CatalogPanel");
            // The catalog object is parented under the GUIManager rather than the uGUI canvas.
            panelObj.transform.parent = GUIManager.Instance.transform;
            panelObj.AddComponent<CatalogPanel>();

            CatalogPanel.Instance.HostUrl = this.hostUrl + string.Empty;
            // Click and delete both use the species delegate type, with the (ClassInfo, BundleObj)
            // signature. A family change only hides the drag icon.
            CatalogPanel.Instance.ClickSpecies += new CatalogPanel.SpeciesEevntHandler(this.CatalogClickCallback);
            CatalogPanel.Instance.SelectFamily += new CatalogPanel.SelectFamilyEevntHandler(this.CatalgoFimalyChange);
            CatalogPanel.Instance.DeleteSpecies += new CatalogPanel.SpeciesEevntHandler(this.CatalogDeleteCallback);
            panelObj.AddComponent<DragIcon>();
            // Reads this.bundleLibString, so the bundle library JSON must already be loaded before
            // SetupGUI runs.
            this.SetupCatalogPanelFromJson();

            // 鼠标提醒
            GUIPanel tooltipPanel = this.guiPanelRoot.AddComponent<TooltipPanel>();
            tooltipPanel.Depth = GUIPanel.TopDepth;

            // This second assignment replaces the first, so the tooltip ends up at TopDepth + 1,
            // one level above the tutorials panel, which is set to TopDepth below.
            tooltipPanel.Depth = GUIPanel.TopDepth + 1;
            // 提醒
            PromptPanel promptPanel = this.guiPanelRoot.AddComponent<PromptPanel>();
            // 和2d相关
            LevelPanel levelPanel = this.guiPanelRoot.AddComponent<LevelPanel>();
            // 信息发布
            PlanPanel planPanel = this.guiPanelRoot.AddComponent<PlanPanel>();
            planPanel.enabled = false;

            //布局编辑
            SnapPanel snapPanel = this.guiPanelRoot.AddComponent<SnapPanel>();

            //工具箱
            ToolBoxPanel toolBoxPanel = this.guiPanelRoot.AddComponent<ToolBoxPanel>();

            //效果
            LoadPanel loadPanel = this.guiPanelRoot.AddComponent<LoadPanel>();

            // PrintScreenPanel
            PrintScreenPanel printScreenPanel = this.guiPanelRoot.AddComponent<PrintScreenPanel>();
            printScreenPanel.enabled = false;

            InteriorPanel interiorPanel = this.guiPanelRoot.AddComponent<InteriorPanel>();
            interiorPanel.enabled = false;


            GUIPanel tutorialsPanel = this.guiPanelRoot.AddComponent<TutorialsPanel>();
            tutorialsPanel.Depth = GUIPanel.TopDepth;
            tutorialsPanel.enabled = false;

            // The "_en" suffix is added only for exactly "en". Any other non-"cn" language
            // therefore loads the EN bundle list but the unsuffixed PlanSettingPanel and
            // BaseMapPanel prefabs.
            string lng = string.Empty;
            if (Language.language.Equals("en"))
            {
                lng = "_en";
            }

            GameObject root = GameObject.Find("uGUI");

            GameObject panel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("uGUI/MiniMenu/Prefabs/MiniMenuPanel")) as GameObject;
            panel.transform.SetParent(root.transform);

            GameObject consolePanel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("uGUI/Prefabs/CmdConsolePanel")) as GameObject;
            consolePanel.transform.SetParent(root.transform);

            vpPanel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("uGUI/ViewPoint/ViewPointPanel")) as GameObject;
            vpPanel.transform.SetParent(root.transform);
            // The field is reassigned to the child named "ViewPointPanel". If that child is
            // missing, FindChild returns null and reading .gameObject throws.
            vpPanel = vpPanel.transform.FindChild("ViewPointPanel").gameObject;
            vpPanel.SetActive(false);
            // 出图
            GameObject resultImagePanel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("uGUI/Prefabs/PlanSettingPanel" + lng)) as GameObject;
            resultImagePanel.transform.SetParent(root.transform);

            // 视角切视图
            GameObject chVpPanel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("uGUI/Prefabs/InfoPushPanel")) as GameObject;
            chVpPanel.transform.SetParent(root.transform);


            // 出底图
            GameObject basemapPanel= UnityEngine.Object.Instantiate(Resources.Load<GameObject>("uGUI/Prefabs/BaseMapPanel" + lng)) as GameObject;
            basemapPanel.transform.SetParent(root.transform);
            // The base map panel starts hidden.
            basemapPanel.SetActive (false);

            //注册面板已关闭
            GUIManager.Instance.RegisterPanelSelf();

            Compass.Instance.Show(true);

            GUIManager.Instance.OnScreenChanged += this.UpdateViewport;
            // Also called once by hand so the initial screen size is applied without waiting for
            // the first change event.
            this.UpdateViewport();

        }

        protected override void RegisterStates()
        {
            StateManager.Instance.RegisterState<SelectState>();
            StateManager.Instance.RegisterState<DragPlacementState>();
            StateManager.Instance.RegisterState<DragDataPointState>();
        }

        private void UpdateViewport()
        {

        }



        /// <summary>
        /// The JSON is expected to be an object holding a "state" key and a "content" array of
        /// families. Each family has a "title" and a "children" array of species, and each species
        /// has a "title" and a "children" array of objects with "title" and "id". For example, one
        /// family with two species of three objects each gives six AddObject calls. Without "state"
        /// the method returns early, so the built-in Function entries below are skipped as well.
        /// </summary>
        private void SetupCatalogPanelFromJson()
        {

            string bundleListStr = this.bundleLibString;

            JsonData jsonObj = JsonMapper.ToObject(bundleListStr);

            if (!jsonObj.Inst_Object.ContainsKey("state"))
            {
                Debug.Log("json didnt contain state");
                return;
            }

            // family
            JsonData families = jsonObj["content"];

            for (int i = 0; i < families.Count; i++)
            {
                JsonData family = families[i];
                string familyStr = family["title"].ToString();
                JsonData species = family["children"];

                // Passed as the default-selection flag, it starts false and is set to false again
                // after each add.
                bool defSlt = false;

                for (int j = 0; j < species.Count; j++)
                {

                    JsonData species_1 = species[j];
                    string speciesStr = species_1["title"].ToString();
                    JsonData objs = species_1["children"];

                    for (int k = 0; k < objs.Count; k++)
                    {
                        JsonData obj = objs[k];
                        string objStr = obj["title"].ToString();
                        string id = obj["id"].ToString();

                        CatalogPanel.Instance.AddObject(familyStr, speciesStr, objStr, id, defSlt);

                        defSlt = false;
                    }
                }
            }


            // The two arrays are parallel and indexed together, so they must keep the same length
            // and order. Each id also names its icon under GUI/CatalogCustom.
            string[] routeIDs = new string[] { "RedRoute", "BlueRoute", "GreenRoute" };
            string[] routeTitles = new string[] { "红色线路", "蓝色线路", "绿色线路" };

            for (int i = 0; i < routeIDs.Length; i++)
            {

                BundleObj obj = new BundleObj();

                obj.id = routeIDs[i];
                obj.title = routeTitles[i];



                obj.type = BundleType.Route;

                obj.icon = Resources.Load<Texture2D>("GUI/CatalogCustom/" + obj.id);

                // A catalog entry is added only when the library accepts the bundle object. The
                // family and species names are localised with Language.get, while the title is
                // passed unchanged.
                if (BundleLibrary.Instance.AddBundleObj(obj))
                {
                    CatalogPanel.Instance.AddObject(Language.get("Function"), Language.get("线路"), obj.title, obj.id, false);
                }

            }



            //waypoint
            BundleObj wayPoint = new BundleObj();
            wayPoint.id = "WayPoint";
            wayPoint.title = "路点";
            wayPoint.type = BundleType.WayPoint;

            wayPoint.icon = Resources.Load<Texture2D>("GUI/CatalogCustom/WayPoint");



            if (BundleLibrary.Instance.AddBundleObj(wayPoint))
            {
                CatalogPanel.Instance.AddObject(Language.get("Function"), Language.get("虚拟物体"), wayPoint.title, wayPoint.id, false);
            }


            // 位置点
            BundleObj posPoint = new BundleObj();
            posPoint.id = "PositionPoint";
            posPoint.title = "位置点";
            posPoint.type = BundleType.PosPoint;

            // The position point reuses the way point icon.
            posPoint.icon = Resources.Load<Texture2D>("GUI/CatalogCustom/WayPoint");

            if (BundleLibrary.Instance.AddBundleObj(posPoint))
            {
                CatalogPanel.Instance.AddObject(Language.get("Function"), Language.get("虚拟物体"), posPoint.title, posPoint.id, false);
            }



            BundleObj text3d = new BundleObj();
            text3d.id = "Text3D";
            text3d.title = "文字";
            text3d.type = BundleType.Test3D;


            text3d.icon = Resources.Load<Texture2D>("GUI/CatalogCustom/Text3D");

            if (BundleLibrary.Instance.AddBundleObj(text3d))
            {
                CatalogPanel.Instance.AddObject(Language.get("Function"), Language.get("虚拟物体"), text3d.title, text3d.id, false);
            }



            BundleObj viewPoint = new BundleObj();
            viewPoint.id = "ViewPoint";
            viewPoint.title = "视点";
            // Count is used here as the type for view points, and CatalogClickCallback maps it to
            // opening the view point panel.
            viewPoint.type = BundleType.Count;


            // Reuses the Text3D icon.
            viewPoint.icon = Resources.Load<Texture2D>("GUI/CatalogCustom/Text3D");

            if (BundleLibrary.Instance.AddBundleObj(viewPoint))
            {
                CatalogPanel.Instance.AddObject(Language.get("Function"), Language.get("虚拟物体"), viewPoint.title, viewPoint.id, false);
            }



            // 上传贴图
            BundleObj customAdd = new BundleObj();
            // The "add" entry starts an upload, while other Custom entries change textures, as
            // decided in CatalogClickCallback.
            customAdd.id = "CustomAdd";
            customAdd.title = "添加";
            customAdd.icon = Resources.Load<Texture2D>("GUI/CatalogCustom/CustomAdd");
            customAdd.type = BundleType.Custom;

            if (BundleLibrary.Instance.AddBundleObj(customAdd))
            {
                CatalogPanel.Instance.AddObject(Language.get("Function"), Language.get("用户自定义贴图"), customAdd.title, customAdd.id, false);
            }
        }

        private void CatalgoFimalyChange(int familyIdx, string familyName)
        {
            DragIcon.Instance.ShowIcon(false);
        }

        private void CatalogDeleteCallback(ClassInfo clsInfo, BundleObj bundleObj)
        {
            Debug.Log("删除贴图....");
        }
        /// <summary>
        /// Each case picks a state by name and passes parameters in the form that state reads.
        /// Doors and windows get "id;false" or "id;true", so a window with id W1 sends "W1;true".
        /// Floors get "levelId;bundleId". The building, way point and position point states are
        /// entered only when not already active, so a repeated click does not restart them.
        /// </summary>
        private void CatalogClickCallback(ClassInfo clsInfo, BundleObj bundleObj)
        {
            string typeStr = bundleObj.type.ToString();
            // This is read on every click before the switch, so FloorPlan.current must be non-null
            // even for types that do not use it.
            string curLevel = FloorPlan.current.ID;
            switch (bundleObj.type)
            {
                case BundleType.DataPoint:
                    StateManager.Instance.ChangeState("DragDataPointState", bundleObj);
                    break;

                case BundleType.Placement:
                case BundleType.Shape:
                    // 打开拖动状态
                    StateManager.Instance.ChangeState("DragPlacementState", bundleObj);
                    break;
                case BundleType.Door:
                    StateManager.Instance.ChangeState("CreateDoorOrWinState", bundleObj.id + ";false");
                    break;
                case BundleType.Window:
                    StateManager.Instance.ChangeState("CreateDoorOrWinState", bundleObj.id + ";true");
                    break;
                case BundleType.Wall:
                    // A wall other than the default switches to 3D and paints with its material,
                    // with the prefab id cleared. The default wall instead sets MainPanel to stage
                    // 2 and resets a ToolBoxPanel stage above 2 to 0.
                    if (!(bundleObj.id == StraightManualWall.DefaultWallBundleID))
                    {
                        Switch3DPanel.Instance.Toggle3D = true;
                        Brush.WALL_MAT_BUNDLEID = bundleObj.id;
                        Brush.WALL_PREFAB_BUNDLEID = string.Empty;
                        StateManager.Instance.ChangeState("FillWallState");
                        break;
                    }
                    Brush.WALL_MAT_BUNDLEID = StraightManualWall.DefaultWallBundleID;
                    Brush.WALL_PREFAB_BUNDLEID = string.Empty;


                    MainPanel.Instance.CurrentStage = 2;

                    
                    if (ToolBoxPanel.Instance.CurrentStage > 2)
                    {
                        ToolBoxPanel.Instance.CurrentStage = 0;
                    }

                    StateManager.Instance.ChangeState("FillWallState");
                    break;
                case BundleType.WallPrefab:
                    // The mirror of the wall case: the prefab id is set and the material id is
                    // cleared, so the fill state sees only one of the two.
                    Brush.WALL_PREFAB_BUNDLEID = bundleObj.id;
                    Brush.WALL_MAT_BUNDLEID = string.Empty;



                    if (ToolBoxPanel.Instance.CurrentStage > 2)
                    {
                        ToolBoxPanel.Instance.CurrentStage = 0;
                    }
                    StateManager.Instance.ChangeState("FillWallState");
                    break;
                case BundleType.Floor:
                    StateManager.Instance.ChangeState("FillFloorState", curLevel + ";" + bundleObj.id);
                    break;
                case BundleType.Route:
                    Brush.ROUTE_MAT_BUNDLEID = bundleObj.id;
                    StateManager.Instance.ChangeState("FillRouteState");
                    break;
                case BundleType.Test3D:
                    StateManager.Instance.ChangeState("DragTextState", bundleObj);
                    break;
                case BundleType.Building:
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
                    // The add entry is recognised here by clsInfo.id, and every other Custom entry
                    // goes to ChangeTextureState.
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

                case BundleType.Count:

                    // Viewpoints need a saved scene, so without a scene id the user is shown a
                    // prompt instead of the panel.
                    if (string.IsNullOrEmpty(UserInfo.sceneID))
                    {
                        InfoPushPanel.Instance.ShowInfo("请先保存场景", 3);
                    }
                    else
                    {
                        vpPanel.GetComponent<ViewPointPanel>().ShowPanel();
                    }


                    break;

                default:
                    // Types with no case only have their name printed.
                    print(typeStr);
                    break;
            }
        }

        public void LoadDebugScene()
        {


        }

        IEnumerator SetupDebugScene()
        {
            yield return StartCoroutine(SceneLoader.Instance.DelayLoadJson());

            yield return StartCoroutine(SceneLoader.Instance.DelayBuild());
        }

        /// <summary>
        /// Only BuildProg is reset here. AfterLoadScene runs between the build and WaitingComplete
        /// so that the monitor item data is built from the finished scene.
        /// </summary>
        protected override IEnumerator SetupScene()
        {
            // step1 
            SceneLoader.BuildProg = 0.0f;

            ShowProgress(initSteps[++curStepIdx]);
            yield return StartCoroutine(SceneLoader.Instance.DelayLoadJson());

            ShowProgress(initSteps[++curStepIdx]);

            yield return StartCoroutine(SceneLoader.Instance.DelayBuild());

            this.AfterLoadScene();

            ShowProgress(initSteps[++curStepIdx]);

            yield return StartCoroutine(this.WaitingComplete());

        }

        private void AfterLoadScene()
        {
            // 信息发布管理器
            MonitorManager.Instance.BuildItemData();

            GameObject root = GameObject.Find("uGUI");
            GameObject panel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UGUI/Prefabs/FunctionPanel")) as GameObject;
            // OnComplete later enables FunctionPanel.Instance, so this panel has to be created
            // before then.
            panel.transform.parent = root.transform;
        }



        void Update()
        {

            // Skipped until OnComplete sets inited.
            if (!this.inited) return;

            this.HelpSaveSceneToLog();

            this.CheckOrbitCameraZoom();

            this.AdjustCameraClipPlane();

            this.CheckGUIPanel();

            this.DebugLogSceneJson();

            this.UpdateConsole();

            this.UpdateFPS();
        }

        private void HelpSaveSceneToLog()
        {
            // 打印场景数据以方便专门用编辑器工具导入JSON
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.S) && Input.GetKey(KeyCode.A)
                && Input.GetKey(KeyCode.V) && Input.GetKeyDown(KeyCode.E))
            {
                Debug.Log(SceneLoader.Instance.SaveJson());
            }

            // 显示/隐藏场景外部GUI
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.U) && Input.GetKeyDown(KeyCode.I))
            {
                if ((LevelPanel.Instance) && LevelPanel.Instance.enabled == true)
                {
                    WebWork.Instance.HideUI();
                }
                else
                {
                    WebWork.Instance.ShowUI();
                }

            }
        }

        void CheckGUIPanel()
        {
            // Like the mobile version, but a click outside every panel also closes the effect
            // panel when one exists.
            if (Input.anyKey && !GUIManager.Instance.isMouseOverAny())
            {
                // 关掉折射面板
                if (EffectPanel.Instance)
                {
                    EffectPanel.Instance.enabled = false;
                }

                // 手机版 点击空白隐藏 发布面板
                PlanPanel.Instance.enabled = false;
            }
        }

        void CheckOrbitCameraZoom()
        {
            // Zoom input is allowed when the cursor is over no panel or over TransPanel, and
            // blocked over any other panel so scrolling there does not zoom the camera.
            if (GUIManager.Instance.isMouseOverAny())
            {
                bool isOverTransPanel = GUIManager.Instance.CurOverPanel == TransPanel.Instance;
                if (isOverTransPanel)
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



        IEnumerator DelayChangeFirstState()
        {
            // Waits half a second before the first-time level setup.
            yield return new WaitForSeconds(0.5f);

            LevelController.Instance.FirstTime();
        }

        void ChangeFirstState()
        {
            LevelController.Instance.FirstTime();
        }

        protected override IEnumerator OnComplete()
        {

            // Uses the last step's text and forces progress to 100%.
            StepInfo info = this.initSteps[this.initSteps.Length - 1];
            this.ShowProgress(info.descript, 1.0f);

            LevelController.Instance.FirstTime();



            Selector.Instance.enabled = true;
            OrbitCamera.Instance.enabled = true;
            OrbitCamera.Instance.enableMoveInput = true;
            // init state as preview state
            StateManager.Instance.ChangeState("PreviewState");
            inited = true;
            FunctionPanel.Instance.enabled = true;
            yield return new WaitForEndOfFrame();

        }

        void OnGUI()
        {
            if (!this.inited) return;

            // Copies the IMGUI tooltip of the control under the cursor into TooltipPanel on every
            // GUI event.
            TooltipPanel.Instance.ToolTip = GUI.tooltip.ToString();
        }
    }
}
