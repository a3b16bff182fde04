using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor.Player
{
    // The scenes of the program: the GameObjects that each scene holds and that no code adds.
    public static class Scenes
    {
        public const string Page = "Page";

        public static void RegisterAll()
        {
            Host.RegisterScene(Page, BuildPage);
            Host.RegisterScene("EditScene", () => { BuildApp("EditApp", "BuildingState"); ConvertTool(); });
            Host.RegisterScene("ViewScene", () => BuildApp("ViewApp", "SelectState"));
            Host.RegisterScene("Welcome", BuildWelcome);
            Host.RegisterScene("MobileScene", BuildMobile);
            Host.RegisterScene("RmkScene", () => BuildApp("RmkApp", "FillWallState", "FillFloorState", "FillRouteState",
                "FillPipeLineState", "ChangeTextureState", "CreateDoorOrWinState", "CreateBuildingState", "DragTextState",
                "DrawLeakWaterLineState", "EditWayPointState", "PreviewState"));
        }

        // The page's first scene: what the page talks to, and the welcome panel's canvas.
        static void BuildPage()
        {
            Common();
            Add(new GameObject("WebCall"), "WebCall");
        }

        static void BuildWelcome()
        {
            Common();
            Add(new GameObject("Welcome"), "Welcome");
        }

        // An app scene: the managers on "Singleton", the states the app switches to without registering them, the camera and the app.
        static void BuildApp(string app, params string[] sceneStates)
        {
            Common();
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            Add(camera, "OrbitCamera");
            Compass();
            GameObject singleton = new GameObject("Singleton");
            foreach (string manager in new[] { "ObjectManager", "CommandManager", "GUIManager", "Selector", "BundleLibrary",
                "SnapshotManager", "LevelController", "MonitorManager", "SoundManager", "TimerManager",
                "WebService", "SnapshotAnimTools", "PuttingCursor", "WayPointManager" })
            {
                Add(singleton, manager);
            }
            if (app == "EditApp")
            {
                // the selection's move handle lays itself out beside MainPanel and CatalogPanel, which only the editor has
                Add(singleton, "TransPanel");
            }
            ProgressBar();
            Tooltips();
            GameObject states = new GameObject("StateManager");
            foreach (string state in sceneStates)
            {
                GameObject child = new GameObject(state);
                child.SetActive(false);
                child.transform.parent = states.transform;
                Add(child, state);
            }
            Add(states, "StateManager");
            Handle();
            Add(new GameObject("Ground"), "Ground");
            Add(new GameObject("WebCall"), "WebCall");
            Add(new GameObject(app), app);
        }

        // The mobile scene: the app and its two canvases, the loading background it hides once the scene is built and the help view.
        static void BuildMobile()
        {
            BuildApp("MobileApp");
            MobileApp app = GameObject.Find("MobileApp").GetComponent<MobileApp>();
            app.loadingBgView = View("loadingBgView", true);
            app.helpView = View("helpView", false);
            // the scene's phone UI (tool bar, floor picker, building info, long-press menu: a view) and the touch camera
            GameObject ui = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scenes/MobileScene"));
            ui.transform.SetParent(GameObject.Find("uGUI").transform, false);
            GameObject camera = Camera.main.gameObject, target = new GameObject("CameraTarget");
            foreach (string touch in new[] { "PanMove", "PinchZoom", "SwipeRotation" })
            {
                ((TouchLogic)Add(camera, touch)).targetobj = target;
            }
            camera.AddComponent<LongPressRecognizer>();
            camera.AddComponent<TapRecognizer>();
            ((LPMenuControl)Add(camera, "LPMenuControl")).lpMenuCanvas = ui.transform.Find("lpMenuCanvas").GetComponent<Canvas>();
        }

        static Canvas View(string name, bool active)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            Canvas canvas = go.AddComponent<Canvas>();
            UI<UnityEngine.UI.Image>(go, "Background");
            go.SetActive(active);
            return canvas;
        }

        // The compass: its own small camera looking at a 2D and a 3D axis model.
        static void Compass()
        {
            GameObject go = new GameObject("Compass");
            go.SetActive(false);
            Compass compass = go.AddComponent<Compass>();
            compass.cam = new GameObject("CompassCamera").AddComponent<Camera>();
            compass.cam.transform.parent = go.transform;
            compass._2D = new GameObject("2D").transform;
            compass._3D = new GameObject("3D").transform;
            compass._2D.parent = compass._3D.parent = go.transform;
            go.SetActive(true);
        }

        // The selection's 3-axis handle (CtrlHandle; the mini menus' Edit shows it): its own camera far below the scene, looking at
        // the handle's parts on the "CtrlHandle" layer (cubes: axes, move and scale ends, the centre, rotation markers; the orbit
        // planes it shows over a rotation marker carry no collider) and its three cursors.
        static void Handle()
        {
            GameObject go = new GameObject("CtrlHandle");
            CtrlHandle handle = go.AddComponent<CtrlHandle>();
            handle.cam = new GameObject("CtrlHandleCamera").AddComponent<Camera>();
            handle.cam.transform.position = new Vector3(0, -1000, 0);
            handle.handles = new GameObject("Handles");
            handle.handles.transform.parent = go.transform;
            handle.moveCursorIcon = new Texture2D(32, 32);
            handle.zoomCursorIcon = new Texture2D(32, 32);
            handle.rotCursorIcon = new Texture2D(32, 32);
            Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
            for (int i = 0; i < 3; i++)
            {
                Vector3 a = axes[i], ring = (axes[(i + 1) % 3] + axes[(i + 2) % 3]) * 0.6f;
                string n = "XYZ".Substring(i, 1);
                HandlePart(handle.handles, "Axis", n, a * 0.5f, a + (Vector3.one - a) * 0.04f);
                HandlePart(handle.handles, "Move", "Move" + n, a * 1.1f, Vector3.one * 0.15f);
                HandlePart(handle.handles, "Zoom", "Zoom" + n, a * 0.75f, Vector3.one * 0.12f);
                HandlePart(handle.handles, "Rot", "Rot" + n, ring, Vector3.one * 0.12f);
                new GameObject("Plane" + n).transform.parent = Group(handle.handles, "Plane");
            }
            HandlePart(handle.handles, "Zoom", "ZoomXYZ", Vector3.zero, Vector3.one * 0.2f);
        }

        static void HandlePart(GameObject handles, string group, string name, Vector3 position, Vector3 size)
        {
            GameObject part = GameObject.CreatePrimitive(PrimitiveType.Cube);
            part.name = name;
            part.layer = LayerMask.NameToLayer("CtrlHandle");
            part.transform.parent = Group(handles, group);
            part.transform.localPosition = position;
            part.GetComponent<BoxCollider>().size = size; // the part keeps scale 1: its highlight scales it to 1.4 and back to 1
        }

        static Transform Group(GameObject handles, string name)
        {
            Transform group = handles.transform.Find(name);
            if (group == null)
            {
                group = new GameObject(name).transform;
                group.parent = handles.transform;
            }
            return group;
        }

        // The loading screen: a bar, its percentage and a tip.
        static void ProgressBar()
        {
            GameObject go = new GameObject("MobileProgressBar", typeof(RectTransform));
            go.SetActive(false);
            go.transform.SetParent(GameObject.Find("uGUI").transform, false);
            MobileProgressBar bar = go.AddComponent<MobileProgressBar>();
            bar.progressBg = UI<UnityEngine.UI.Image>(go, "Bar");
            bar.progressPercent = UI<UnityEngine.UI.Text>(go, "Percent");
            bar.progressInfo = UI<UnityEngine.UI.Text>(go, "Info");
            go.SetActive(true);
        }

        // The uGUI tooltip: a hint box with its text, shown over the control under the mouse.
        static void Tooltips()
        {
            GameObject go = new GameObject("Tooltips", typeof(RectTransform));
            go.transform.SetParent(GameObject.Find("uGUI").transform, false);
            UI<UnityEngine.UI.Text>(UI<UnityEngine.UI.Image>(go, "Hints").gameObject, "Text");
            go.AddComponent<Tooltips>();
        }

        static T UI<T>(GameObject parent, string name) where T : Component
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        // The developer's RoomMaker/UDCB converter (TestConvertData: IMGUI buttons ConvertData, LoadAllConvertedData), in the
        // editor scene when its input folder Data/RoommakerData is there.
        static void ConvertTool()
        {
            if (System.IO.Directory.Exists(Application.dataPath + "/RoommakerData"))
            {
                Add(new GameObject("TestConvertData"), "TestConvertData");
            }
        }

        static void Common()
        {
            GameObject canvas = new GameObject("uGUI", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<UnityEngine.UI.GraphicRaycaster>();
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            new GameObject("Billboards");
            new GameObject("Directional light").AddComponent<Light>();
        }

        // Components by their class name in the program, so a scene names its parts as the editor did.
        static Component Add(GameObject go, string typeName)
        {
            Type type = typeof(Dranonor.BaseObject).Assembly.GetType("Dranonor." + typeName) ?? typeof(Dranonor.BaseObject).Assembly.GetType(typeName);
            if (type == null)
            {
                Debug.LogWarning("scene: no class " + typeName);
                return null;
            }
            return go.AddComponent(type);
        }
    }
}
