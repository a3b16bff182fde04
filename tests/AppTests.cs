/*
 * End-to-end tests that start the player with Play.Start, script it through s.Do (page messages,
 * waits, frame counts, clicks, mouse and key input) and then check the loaded level, singleton
 * panels and states, the placements in the scene and the requests logged by s.Server. The scenes
 * come from the Param message and the Scene string. xUnit builds a new instance for every test, so
 * the constructor clears static state and releases input before each one. All but the boot-order
 * test end by asserting that nothing printed contained "exception".
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Dranonor.Tests
{
    // J1-J6: the page and the apps, from the player's start.
    public class AppTests : IClassFixture<Broker>
    {
        const string Param = "page SetSceneParam {\"id\":\"S1\",\"name\":\"demo\",\"userid\":\"user01\",\"stype\":\"mmd\",\"hostIP\":\"127.0.0.1\",\"language\":\"cn\"}";
        // a building and, outdoors, a desk and a cabinet from the model library
        const string Scene = "{\"version\":\"0.3.3\",\"baseObjIdx\":10,\"objects\":{\"0\":{\"name\":\"World\",\"clsId\":0,\"bds\":{\"2\":{\"name\":\"B\",\"clsId\":1,\"vol\":\"64 20 40\",\"pos\":\"0 0 0\",\"plans\":{\"3\":{\"name\":\"F1\",\"clsId\":2}}}},"
            + "\"plan\":{\"1\":{\"name\":\"FloorPlan\",\"clsId\":2,\"plcs\":{\"4\":{\"name\":\"desk\",\"clsId\":3,\"uid\":\"desk01\",\"pos\":\"40 0 5\",\"rot\":\"0 0 0 1\",\"bIdx\":0},"
            + "\"5\":{\"name\":\"rack\",\"clsId\":3,\"uid\":\"rack01\",\"pos\":\"-40 0 5\",\"rot\":\"0 0 0 1\",\"bIdx\":1}}}}}},"
            + "\"bIdList\":[\"59AB3EF4D3AA4A739C0B7DA28BD71772\",\"3C5E1A7F0B2D4C6E8A9F1B3D5E7C9A01\"],\"simplify\":\"true\"}";

        public AppTests()
        {
            // kept across scenes, as in the program: the scene string, and the welcome panel's "new building" that leaves the
            // next scenes starting inside
            SceneData.jsonString = null;
            SceneLoader.FirstInside = false;
            // and the devices: a test that stopped half-way may have left a button or key down
            for (int button = 0; button < 3; button++)
            {
                // Releases buttons 0 to 2, which are Unity's left, right and middle mouse buttons.
                Host.MouseUp(button);
            }
            // LeftShift and LeftControl are held by the debug-key chords in J3; if an assertion
            // fails between keydown and keyup, they would stay down for the next test.
            foreach (KeyCode key in new[] { KeyCode.LeftShift, KeyCode.LeftControl, KeyCode.LeftAlt })
            {
                Host.KeyUp(key);
            }
        }

        /// <summary>
        /// Unity's GameObject.Find returns null for an inactive object, so a hidden panel and a
        /// wrong path both give false.
        /// </summary>
        static bool Active(string path)
        {
            GameObject go = GameObject.Find(path);
            return go != null && go.activeInHierarchy;
        }

        /// <summary>
        /// Gives null when no placement has that uid; if two placements share a uid, either one may
        /// be returned, so the uids used (desk01, rack01, object01) are each expected to be unique.
        /// </summary>
        static Placement ByUserId(string uid)
        {
            return Object.FindObjectsOfType<Placement>().FirstOrDefault(p => p.UserID == uid);
        }

        [Fact]
        public void J1_EmptyEditSceneShowsTheWelcomePanelAndOffersTheAutoSavedCache()
        {
            using (var s = Play.Start())
            {
                // EditScene with no scene string leaves the level at Page and shows the welcome
                // panel; the cache button stays hidden while the server's cache is still empty.
                s.Do(Param, "page EditScene", "wait 0.5");
                Assert.Equal("Page", Application.loadedLevelName);
                Assert.True(Active("uGUI/WelcomePanel/btn_new") && Active("uGUI/WelcomePanel/btn_building"));
                Assert.False(Active("uGUI/WelcomePanel/btn_cache"));

                // the server keeps an auto-saved scene: the third button opens it in the editor
                s.Server.Cache = Scene;
                // Application.LoadLevel takes effect on a later frame, so "frames 2" lets Page
                // come up again before the EditScene message; the welcome panel then asks the
                // server for the cache again.
                Application.LoadLevel("Page");
                s.Do("frames 2", "page EditScene", "wait 0.5");
                Assert.True(Active("uGUI/WelcomePanel/btn_cache"));
                // The cached scene must be taken verbatim, character for character.
                Assert.Equal(Scene, WebCall.Instance.CacheJson);
                s.Do("click 640 470", "wait 5");
                Assert.Equal("EditScene", Application.loadedLevelName);
                // rack01 exists only in Scene, so finding it shows that the editor opened the
                // cached scene rather than a new one.
                Assert.NotNull(ByUserId("rack01"));
                Assert.False(s.Printed("exception"));
            }
        }

        [Fact]
        public void J1_ThePageMessagesReachTheEditor()
        {
            using (var s = Play.Start())
            {
                s.Do(Param, "page EditScene " + Scene, "wait 5");
                // Counts the custom-texture list fetches made during boot, so the later assertions
                // count only the extra fetches caused by the page messages.
                int lists = s.Server.Requests.Count(r => r.Contains("/rest/web/image/list/user01/CustomTexture"));
                // DebugLog prints its msg, NotifyMessage CustomTexture should cause exactly one
                // more list fetch, and SetBaseMap should fetch the image and store its URL on the
                // current floor plan.
                s.Do("cmd {\"cmd\":\"DebugLog\",\"msg\":\"from the page\"}",
                    "page NotifyMessage CustomTexture",
                    "page SetBaseMap http://www.texture-host.example/userimage/user01/CustomTexture/wood.jpg",
                    "wait 1");
                Assert.True(s.Printed("from the page"));
                Assert.Equal(lists + 1, s.Server.Requests.Count(r => r.Contains("/rest/web/image/list/user01/CustomTexture")));
                Assert.Contains(s.Server.Requests, r => r.EndsWith("/userimage/user01/CustomTexture/wood.jpg"));
                Assert.Equal("http://www.texture-host.example/userimage/user01/CustomTexture/wood.jpg", FloorPlan.current.baseMapUrl);
                // the page's answer to a sign-in: WebWork goes on with what it was asked for ("save": the save dialog with
                // its cover shot) and has the custom textures fetched again
                s.Do("page LoginCallback", "wait 0.5");
                Assert.True(SavePanel.Instance.enabled);
                // Two fetches more than at boot: one from NotifyMessage and one after the sign-in
                // callback.
                Assert.Equal(lists + 2, s.Server.Requests.Count(r => r.Contains("/rest/web/image/list/user01/CustomTexture")));
                Assert.False(s.Printed("exception"));
            }
        }

        [Fact]
        public void J2_TheBootFetchesLibraryTexturesAndSettingsAndWaitsForTheDownloads()
        {
            using (var s = Play.Start())
            {
                // After only two frames the boot is still running, so the progress bar is up and
                // IsInited is false.
                s.Do(Param, "page EditScene " + Scene, "frames 2");
                Assert.True(Active("uGUI/MobileProgressBar"));
                Assert.False(BaseApp.Instance.IsInited);
                s.Do("wait 5");
                Assert.True(BaseApp.Instance.IsInited);
                Assert.False(Active("uGUI/MobileProgressBar"));
                string[] order = { "/AssetBundles/BundleLib.json?", "/rest/web/image/list/user01/CustomTexture", "/AssetBundles/Setting.json?" };
                // FindIndex gives -1 for a missing request, so requiring at[0] >= 0 and a strictly
                // rising chain also proves that the other two were made; for example, 3,5,8
                // passes, while -1,2,4 or 3,8,5 fails and the message shows the indexes.
                int[] at = order.Select(o => s.Server.Requests.FindIndex(r => r.Contains(o))).ToArray();
                Assert.True(at[0] >= 0 && at[0] < at[1] && at[1] < at[2], string.Join(",", at));
                // The first id in Scene's bIdList must be found in the fetched library.
                Assert.NotNull(BundleLibrary.Instance.FindBundleObj("59AB3EF4D3AA4A739C0B7DA28BD71772"));
                // An image from the custom-texture list is registered with its full URL as the key
                // and is typed Custom.
                Assert.Equal(BundleType.Custom, BundleLibrary.Instance.FindBundleObj("http://www.texture-host.example/userimage/user01/CustomTexture/wood.jpg").type);
                Assert.True(MonitorManager.Instance.settings.ContainsKey("温度"));
                // the scene's models were downloaded before the app called itself ready
                Assert.Equal(0, BundleLibrary.Instance.CurrentRequestAndWaitListCount());
                // The second bIdList id must have been requested as a .bundle file during boot.
                Assert.Contains(s.Server.Requests, r => r.Contains("/AssetBundles/3C5E1A7F0B2D4C6E8A9F1B3D5E7C9A01.bundle"));
                Assert.True(StateManager.Instance.CompareCurState("SelectState"));
            }
        }

        [Fact]
        public void J3_NewSceneFromTheWelcomePanelGetsTheDefaultPersonOrBuildingAndTheTutorial()
        {
            using (var s = Play.Start())
            {
                // The click at 640,250 is the welcome panel's first button: a new scene with the
                // default object01 and no building.
                s.Do(Param, "page EditScene", "wait 0.5", "click 640 250", "wait 5");
                Assert.Equal("EditScene", Application.loadedLevelName);
                Assert.NotNull(ByUserId("object01"));
                Assert.Null(Building.current);
                Assert.True(TutorialsPanel.Instance.enabled);
                // The click at 640,639 closes the tutorial.
                s.Do("click 640 639");
                Assert.False(TutorialsPanel.Instance.enabled);

                Application.LoadLevel("Page");
                // The click at 640,360 is the "new building" button; it gives a scene with a named
                // building and floor plan but no default object01.
                s.Do("frames 2", "page EditScene", "wait 0.5", "click 640 360", "wait 5");
                Assert.Null(ByUserId("object01"));
                Assert.Equal("主建筑", Building.current.name);
                Assert.Equal("一层", FloorPlan.current.name);
                Assert.True(TutorialsPanel.Instance.enabled);
                Assert.False(s.Printed("exception"));
            }
        }

        [Fact]
        public void J3_CatalogueDragPlacesAModelAndTheDebugKeysWork()
        {
            using (var s = Play.Start())
            {
                s.Do(Param, "page EditScene " + Scene, "wait 5");
                int before = Object.FindObjectsOfType<Placement>().Length;
                // Presses the mouse on the catalogue and moves twice before release, so the state
                // can be checked while the drag is still in progress.
                s.Do("mouse 1037 192", "down", "mouse 800 300", "mouse 600 400");
                Assert.True(StateManager.Instance.CompareCurState("DragPlacementState"));
                // Releasing places the model; Escape then returns to SelectState, and the count
                // rises by exactly one.
                s.Do("up", "frames 5", "key Escape");
                Assert.Equal(before + 1, Object.FindObjectsOfType<Placement>().Length);
                Assert.True(StateManager.Instance.CompareCurState("SelectState"));
                // the devices tab's data point (数据点): placed where it is let go
                s.Do("click 1253 217", "mouse 1107 192", "down", "mouse 800 300", "mouse 700 350");
                Assert.True(StateManager.Instance.CompareCurState("DragDataPointState"));
                s.Do("up", "frames 5");
                // Casts a ray from the release area onto the ground plane y = 0; the data point
                // must sit within 0.01 of that hit.
                Ray ray = Camera.main.ScreenPointToRay(new Vector3(700, 370, 0));
                float distance;
                new Plane(Vector3.up, 0).Raycast(ray, out distance);
                // Single throws unless exactly one placement has the data point's bundle id.
                Placement point = Object.FindObjectsOfType<Placement>().Single(p => p.BundleId == "79A1E91A989D488CAED1163A9D8F92F8");
                Assert.True(Vector3.Distance(ray.GetPoint(distance), point.transform.position) < 0.01f, point.transform.position.ToString());
                Assert.True(StateManager.Instance.CompareCurState("SelectState"));

                // Ctrl with S, A and V held, then E, prints the scene; s.Last returns the last
                // printed text containing "bIdList", which must hold the dragged model's id and
                // end with the data point's id.
                s.Do("keydown LeftControl S A V", "key E", "keyup LeftControl S A V");
                Assert.Contains("\"064FC137AC6F41F1931788EF05FCC1C9\"", s.Last("\"bIdList\""));
                Assert.Contains("\"79A1E91A989D488CAED1163A9D8F92F8\"]", s.Last("\"bIdList\""));
                // Shift with U held, then I, hides the level panel and the ground; the same chord
                // again shows the level panel.
                s.Do("keydown LeftShift U", "key I", "keyup LeftShift U");
                Assert.False(LevelPanel.Instance.enabled);
                Assert.False(Ground.Instance.gameObject.activeSelf);
                s.Do("keydown LeftShift U", "key I", "keyup LeftShift U");
                Assert.True(LevelPanel.Instance.enabled);
                // BackQuote toggles the command console: the first press opens it and the second
                // closes it.
                s.Do("key BackQuote");
                Assert.True(CmdConsolePanel.Instance.Show);
                s.Do("key BackQuote");
                Assert.False(CmdConsolePanel.Instance.Show);
                Assert.False(s.Printed("exception"));
            }
        }

        [Fact]
        public void J4_ViewerRunsTheSceneConfigEntersPreviewAndConnectsToTheSceneTopic()
        {
            using (var s = Play.Start())
            {
                // PreviewScene loads the ViewScene level, and the test waits for scene S1's config
                // before checking.
                s.Do(Param, "page PreviewScene " + Scene, "until S1 config loaded 20", "wait 1");
                Assert.Equal("ViewScene", Application.loadedLevelName);
                Assert.True(BaseApp.Instance.IsInited);
                Assert.NotNull(ByUserId("desk01"));
                Assert.True(StateManager.Instance.CompareCurState("PreviewState"));
                // The viewer connects to the hostIP given in Param and subscribes to a single
                // topic, the scene id.
                Assert.Equal("127.0.0.1", WebServer.Instance.Host);
                Assert.Equal(new[] { "S1" }, WebServer.Instance.Topics);
                Assert.True(FunctionPanel.Instance.enabled);
                Assert.False(s.Printed("exception"));
            }
        }

        [Fact]
        public void J5_WelcomeParsesTheSceneStringOnceAndOpensTheMobileScene()
        {
            // Starts from the Welcome level rather than the default start.
            using (var s = Play.Start("Welcome"))
            {
                // the test menu's "预览": the shipped test scene string, "...@test#test"
                s.Do("click 540 335", "until ParseUserConfig 20", "wait 1");
                Assert.Equal("MobileScene", Application.loadedLevelName);
                Assert.Equal("test", UserInfo.userID);
                Assert.Equal("test", UserInfo.sceneID);
                // The shipped test string carries no session part, so the session is empty.
                Assert.Equal(string.Empty, SceneData.userSession);

                // the phone app hands a scene back with a session: Welcome again, then the scene and its config
                s.Do("send MobileApp backToWelcome " + Scene + "@user02#S1$session9", "until S1 config loaded 20", "wait 1");
                Assert.Equal("MobileScene", Application.loadedLevelName);
                Assert.Equal("user02", UserInfo.userID);
                Assert.Equal("S1", SceneData.sceneId);
                Assert.Equal("S1", UserInfo.sceneID);
                Assert.Equal("session9", SceneData.userSession);
                Assert.Equal(Scene, SceneData.jsonString);
                Assert.NotNull(ByUserId("rack01"));
                Assert.True(MonitorManager.Instance.settings.ContainsKey("温度"));
                // The loading background must be hidden once the scene and its config are in.
                Assert.False(MobileApp.FindObjectOfType<MobileApp>().loadingBgView.gameObject.activeSelf);
                Assert.False(s.Printed("exception"));
            }
        }

        [Fact]
        public void J6_RmkAppReadsItsLibraryFromStreamingAssetsAndPreviews()
        {
            using (var s = Play.Start())
            {
                // Opens RmkScene directly with the scene string; the library is read from
                // StreamingAssets.
                s.Do("open RmkScene " + Scene, "wait 5");
                Assert.True(BaseApp.Instance.IsInited);
                Assert.StartsWith("file:///" + Application.streamingAssetsPath + "/AssetBundlesUDCB", BundleLibrary.Instance.HostUrl);
                Assert.NotNull(BundleLibrary.Instance.FindBundleObj("59AB3EF4D3AA4A739C0B7DA28BD71772"));
                Assert.NotNull(ByUserId("rack01"));
                Assert.True(StateManager.Instance.CompareCurState("PreviewState"));
                // No bundle request reaches the server, because the library and bundles come from
                // local files.
                Assert.DoesNotContain(s.Server.Requests, r => r.Contains("/AssetBundles/"));
                s.Do("mouse 1037 123", "down", "mouse 800 300", "mouse 600 400", "up", "frames 5");
                // Scene has two placements (desk and rack); the drag adds one, giving 3.
                Assert.Equal(3, Object.FindObjectsOfType<Placement>().Length);
                Assert.False(s.Printed("exception"));
            }
        }
    }
}
