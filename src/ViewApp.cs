/*
 * Viewer application built on BaseApp. It adds the viewing GUI panels and uGUI prefabs, the
 * web-related singletons, and the preview, screenshot and building states. Scene setup loads the
 * scene JSON, builds it, then adds the function panel. OnComplete runs an optional user config as
 * commands, enters PreviewState, marks the app as inited and connects the WebServer. Once inited,
 * Update handles debug shortcuts, camera zoom and panel hiding every frame, and OnGUI draws the
 * screenshot button and forwards tooltips.
 */
using UnityEngine;
using System.Collections;

namespace Dranonor
{
    public class ViewApp : BaseApp
    {
        /// <summary>
        /// The backgrounds are loaded in SetupGUI. OnGUI sizes and places the screenshot button
        /// from the normal background's width and height.
        /// </summary>
        GUIStyle printScreenBtnStyle;

        protected override void SetupGUI()
        {
            printScreenBtnStyle = new GUIStyle();
            printScreenBtnStyle.normal.background = Resources.Load<Texture2D>("GUI/PrintScreen/CameraLogo");
            printScreenBtnStyle.hover.background = Resources.Load<Texture2D>("GUI/PrintScreen/CameraLogo_Down");

            guiPanelRoot.AddComponent<Switch3DPanel>();

            guiPanelRoot.AddComponent<LevelPanel>();

            PlanPanel planpanel = guiPanelRoot.AddComponent<PlanPanel>();
            // The plan panel is added disabled. CheckGUIPanel also forces it and EffectPanel off
            // when input happens away from the GUI.
            planpanel.enabled = false;

            guiPanelRoot.AddComponent<PromptPanel>();
            guiPanelRoot.AddComponent<TooltipPanel>();
            
            PrintScreenPanel printscreenpanel = guiPanelRoot.AddComponent<PrintScreenPanel>();
            printscreenpanel.enabled = false;

            guiPanelRoot.AddComponent<LoadPanel>();
            guiPanelRoot.AddComponent<PreviewEffectPanel>();

            EffectPanel effectpanel = guiPanelRoot.AddComponent<EffectPanel>();
            effectpanel.enabled = false;

            InteriorPanel interirpanel = guiPanelRoot.AddComponent<InteriorPanel>();
            interirpanel.enabled = false;

            guiPanelRoot.AddComponent <WebWork>();

            // The scene must contain a GameObject named "uGUI"; the prefab panels below are
            // attached under it.
            GameObject gui = GameObject.Find("uGUI");

            GameObject obj = GameObject.Instantiate(Resources.Load<GameObject>("UGUI/Prefabs/InfoPanel")) as GameObject;
            obj.transform.parent = gui.transform;

            GameObject pobj = GameObject.Instantiate(Resources.Load<GameObject>("UGUI/Prefabs/PropListPanel")) as GameObject;
            pobj.transform.parent = gui.transform;

            GameObject miniMenu = GameObject.Instantiate(Resources.Load<GameObject>("uGUI/MiniMenu/Prefabs/MiniMenuPanel")) as GameObject;
            miniMenu.transform.SetParent(gui.transform);

            GameObject consoleObj = GameObject.Instantiate(Resources.Load<GameObject>("uGUI/Prefabs/CmdConsolePanel")) as GameObject;
            consoleObj.transform.SetParent(gui.transform);


            GUIManager.Instance.RegisterPanelSelf();
            Compass.Instance.Show(true);
        }


        protected override void SetupSingleton()
        {
            base.SetupSingleton();

            // The scene must contain a GameObject named "Singleton" to host these managers.
            GameObject go = GameObject.Find("Singleton");


            go.AddComponent<WebManager>();
            go.AddComponent<WebAjax>();
            go.AddComponent<WebExecute>();
            go.AddComponent<WebServer>();
            go.AddComponent<DeployManager>();


        }

        protected override void RegisterStates()
        {
            StateManager.Instance.RegisterState<PreviewState>();
            StateManager.Instance.RegisterState<PrintScreenState>();
            StateManager.Instance.RegisterState<BuildingState>();
        }
        // 便于快速调试场景
        public void LoadDebugScene()
        {
            StartCoroutine(SetupDebugScene());
        }

        IEnumerator SetupDebugScene()
        {
            // This uses the same load-then-build order as SetupScene, but without progress
            // reporting or the post-load steps.
            yield return  StartCoroutine(SceneLoader.Instance.DelayLoadJson());
            yield return StartCoroutine(SceneLoader.Instance.DelayBuild());

        }
        protected override IEnumerator SetupScene()
        {
            Wall.EnableAllLengthText = false;
            // Progress is reset before building starts.
            SceneLoader.BuildProg = 0f;

            // Each step increments curStepIdx first, so the three calls show the next three
            // entries of initSteps.
            ShowProgress( initSteps[++curStepIdx]);
            yield return StartCoroutine( SceneLoader.Instance.DelayLoadJson());

            ShowProgress(initSteps[++curStepIdx]);
            yield return StartCoroutine(SceneLoader.Instance.DelayBuild());



            // This runs only after DelayBuild has finished, so the built items already exist.
            AfterLoadScene();

            ShowProgress(initSteps[++curStepIdx]);

            yield return StartCoroutine(WaitingComplete());
        }

        private void AfterLoadScene()
        {
            //预览模式下，自动调用一次MonitorManager的方法，
            //因为OnBuilding消息快，对象生成时没有订阅该消息
            MonitorManager.Instance.BuildItemData();

            GameObject gui = GameObject.Find("uGUI");

            GameObject obj = GameObject.Instantiate(Resources.Load<GameObject>("UGUI/Prefabs/FunctionPanel")) as GameObject;
            obj.transform.parent = gui.transform;
        }



        void Update()
        {
            // No per-frame work runs until OnComplete sets inited.
            if (!inited)
                return;

            HelpSaveSceneToLog();
            CheckOrbitCameraZoom();

            AdjustCameraClipPlane();
            CheckGUIPanel();
            DebugLogSceneJson();
            UpdateConsole();
            UpdateFPS();

        }

        void HelpSaveSceneToLog()
        {
            // Prints the scene JSON to the log when Left Alt, S, A and V are held and E is
            // pressed.
            if( Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.S)
                && Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.V)
                && Input.GetKeyDown(KeyCode.E) )
            {
                Debug.Log( SceneLoader.Instance.SaveJson() );
            }
            //快捷键 alt+u+i 彻底隐藏界面
            if( Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.U) && Input.GetKeyDown(KeyCode.I) )
            {
                // LevelPanel's enabled state is treated as the current UI visibility, and the
                // shortcut toggles between hiding and showing.
                if ( LevelPanel.Instance && LevelPanel.Instance.enabled ) {
                    WebWork.Instance.HideUI();
                }
                else {
                    WebWork.Instance.ShowUI();
                }
            }
        }

        void CheckGUIPanel()
        {
            // Any key or mouse button held while the pointer is not over a panel closes the effect
            // and plan panels.
            if ( Input.anyKey && !GUIManager.Instance.isMouseOverAny() )
            {
                EffectPanel.Instance.enabled = false;
                PlanPanel.Instance.enabled = false;
            }
        }
        void CheckOrbitCameraZoom()
        {
            if (GUIManager.Instance.isMouseOverAny())
            {
                // Over a panel, zoom input is allowed only when that panel is TransPanel; away
                // from all panels, zoom is always allowed.
                bool overList = GUIManager.Instance.CurOverPanel == TransPanel.Instance;
                if (overList)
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
            yield return new WaitForSeconds(0.5f);

            LevelController.Instance.FirstTime();
        }

        void ChangeFirstState()
        {
            LevelController.Instance.FirstTime();
        }

        protected override IEnumerator OnComplete()
        {
            WallCorner.AlwaysHide = true;
            // 0.98 keeps the bar just short of full until the final step below sets it to 1.
            ShowProgress("初始用户设置", 0.98f);

            // Object events are switched on before the user config runs its commands.
            ObjectManager.Instance.enableFireEvent = true;


            Debug.Log("userConfigUrl_____:" + userConfigUrl);

            // The user config is optional. A download error or empty text is only logged, and
            // startup continues.
            if (!string.IsNullOrEmpty(userConfigUrl))
            {
                WWW w = new WWW(userConfigUrl);
                yield return w;

                if (string.IsNullOrEmpty(w.error) && !string.IsNullOrEmpty(w.text))
                {
                    userConfigString = w.text;
                    Debug.Log("ParseUserConfig_____");
                    CommandManager.Instance.RunJson(userConfigString);
                }
                else
                {
                    Debug.Log("ParseUserConfig__ERROR____:" + w.error);
                }
            }
            // The description of the last init step is shown at full progress.
            StepInfo info = initSteps[initSteps.Length - 1];
            ShowProgress(info.descript, 1f);

            if (SceneLoader.EnterBuilding || SceneLoader.LoadFromRMK)
            {
                // FirstInside is set before LevelController.FirstTime runs.
                SceneLoader.FirstInside = true;
            }
            LevelController.Instance.FirstTime();

            Selector.Instance.enabled = true;
            OrbitCamera.Instance.enabled = true;
            OrbitCamera.Instance.enableMoveInput = true;

            StateManager.Instance.ChangeState("PreviewState");

            // From here on, Update and OnGUI start doing work.
            inited = true;
            WebManager.Instance.InitMonitoringSetting();

            WebServer serv = WebServer.Instance;
            serv.Host = UserInfo.hostIP;
            // The server subscribes to a single topic: the current scene ID.
            serv.Topics = new string[] { UserInfo.sceneID };
            serv.Connect();

            FunctionPanel.Instance.enabled = true;

            yield return new WaitForEndOfFrame();
        }

        void OnGUI()
        {
            // While paused, only DrawGUI is drawn, even before init has finished.
            if ( paused )
            {
                DrawGUI();
                return;
            }

            if ( !inited )
                return;

            // The screenshot button appears only when the screenshot panel exists, its state flag
            // is set, the panel itself is closed and no prompt is showing.
            if (PrintScreenPanel.Instance && PrintScreenPanel.Instance.state && !PrintScreenPanel.Instance.enabled && !PromptPanel.Instance.isShow)
            {
                // The button is centred horizontally, 10 pixels above the bottom edge, at the
                // texture's size. For example, on a 1920-wide screen with a 64-pixel texture, x is
                // 960 - 32 = 928.
                if ( GUI.Button( new Rect( Screen.width/2 - printScreenBtnStyle.normal.background.width/2, Screen.height - printScreenBtnStyle.normal.background.height - 10,
                    printScreenBtnStyle.normal.background.width, printScreenBtnStyle.normal.background.height ),
                    new GUIContent(string.Empty, Language.get("进入截图界面")),  printScreenBtnStyle ))
                {
                    //进入截图界面
                    WebWork.Instance.checkLogin("screen");
                }
            }

            // The tooltip of the hovered control, set through the GUIContent above, is passed to
            // the tooltip panel on each GUI pass.
            TooltipPanel.Instance.ToolTip = GUI.tooltip.ToString();
        }

    }

}
