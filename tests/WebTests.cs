/*
 * Drives the player end to end for saving scenes to the server, screenshots, model and texture
 * downloads, live MQTT monitoring and the interface language. Broker is the class fixture: xUnit
 * builds it once before the first test of WebTests and disposes it after the last. It starts a
 * local broker only when port 1883 is not already taken, and kills only a broker it started. Each
 * test opens its own Session through Editor or Viewer, issues page, cmd, click and publish steps,
 * then checks s.Server's recorded requests, models and files alongside the program's singletons.
 * WebTests.Dispose runs after every test and resets the statics that outlive a session, so an
 * assertion that fails midway cannot leak English or a fast clock into the next test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Dranonor.Player;
using UnityEngine;
using Xunit;

namespace Dranonor.Tests
{
    // The MQTT broker of the viewer's live data: mosquitto on 127.0.0.1:1883, started here when nothing listens there.
    public sealed class Broker : IDisposable
    {
        /// <summary>
        /// Stays null when a broker was already listening, which is what keeps Dispose from killing
        /// a process this fixture did not start.
        /// </summary>
        readonly Process process;

        public Broker()
        {
            if (Listening())
            {
                return;
            }
            // The absolute path is tried first; otherwise the bare name relies on the executable
            // search path.
            string exe = File.Exists("/usr/sbin/mosquitto") ? "/usr/sbin/mosquitto" : "mosquitto";
            // UseShellExecute must be false for the output redirection to be allowed.
            process = Process.Start(new ProcessStartInfo(exe, "-p 1883") { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            // Polls at most 100 times, 50 ms apart, so about 5 s; if nothing listens by then the
            // constructor still returns without throwing.
            for (int i = 0; i < 100 && !Listening(); i++)
            {
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Probes with a plain TCP connect, so any program accepting on the port counts as the
        /// broker; the using disposes the client, so no probe connection is left open.
        /// </summary>
        static bool Listening()
        {
            try
            {
                using (TcpClient c = new TcpClient())
                {
                    c.Connect("127.0.0.1", 1883);
                    return true;
                }
            }
            catch (SocketException)
            {
                // Only a refused or failed connection, which surfaces as SocketException, means
                // not listening; any other exception escapes to the caller.
                return false;
            }
        }

        /// <summary>
        /// Waiting for exit after Kill makes sure the process has ended before Dispose returns.
        /// </summary>
        public void Dispose()
        {
            if (process != null && !process.HasExited)
            {
                process.Kill();
                process.WaitForExit();
            }
        }
    }

    // J39-J41: the server work, live monitoring and the languages, from the player's start.
    public class WebTests : IClassFixture<Broker>, IDisposable
    {
        // the program's statics that outlive a session: the scene handed between scenes, the language, the time scale
        public void Dispose()
        {
            // Resets the scene text handed between scenes, so a later test does not start from
            // this test's scene.
            SceneData.jsonString = null;
            // Back to Chinese, since the J41 test switches the language to English.
            Language.init_cn();
            // Restores the clock even if J39 fails while time runs at 100 times speed.
            Time.timeScale = 1f;
        }

        const string Param = "page SetSceneParam {\"id\":\"S1\",\"name\":\"demo\",\"userid\":\"user01\",\"stype\":\"mmd\",\"hostIP\":\"127.0.0.1\",\"language\":\"cn\"}";
        /// <summary>
        /// One world with a single floor plan, P1, which every CreatePlacement here names as its
        /// parentId.
        /// </summary>
        const string Empty = "{\"version\":\"0.3.3\",\"baseObjIdx\":\"10\",\"simplify\":\"true\",\"bIdList\":[],\"objects\":{\"W1\":{\"name\":\"World\",\"plan\":{\"P1\":{\"name\":\"FloorPlan\"}}}}}";
        // a desk watched for 温度 and a rack watched for 温度 and 湿度 (the monitor settings are the server's AssetBundles/Setting.json)
        const string Monitored = "{\"version\":\"0.3.3\",\"baseObjIdx\":\"10\",\"simplify\":\"true\",\"objects\":{\"W1\":{\"name\":\"World\",\"plan\":{\"P1\":{\"name\":\"FloorPlan\",\"plcs\":{" +
            "\"pm1\":{\"name\":\"Placement\",\"clsId\":3,\"uid\":\"desk1\",\"pos\":\"2 0 3\",\"bIdx\":0,\"monitor\":{\"items\":[\"温度\"]}}," +
            "\"pm2\":{\"name\":\"Placement\",\"clsId\":3,\"uid\":\"rack1\",\"pos\":\"-2 0 1\",\"bIdx\":1,\"monitor\":{\"items\":[\"温度\",\"湿度\"]}}}}}}}," +
            "\"bIdList\":[\"59AB3EF4D3AA4A739C0B7DA28BD71772\",\"3C5E1A7F0B2D4C6E8A9F1B3D5E7C9A01\"]}";
        /// <summary>
        /// Creates the same two objects, desk1 and rack1, with the same bundles and positions as
        /// the Monitored scene, so editor tests work on the viewer's models.
        /// </summary>
        const string TwoModels = "cmd [{\"cmd\":\"CreatePlacement\",\"id\":\"pm1\",\"parentId\":\"P1\",\"bundleId\":\"59AB3EF4D3AA4A739C0B7DA28BD71772\",\"uid\":\"desk1\",\"pos\":\"2 0 3\"}," +
            "{\"cmd\":\"CreatePlacement\",\"id\":\"pm2\",\"parentId\":\"P1\",\"bundleId\":\"3C5E1A7F0B2D4C6E8A9F1B3D5E7C9A01\",\"uid\":\"rack1\",\"pos\":\"-2 0 1\"}]";

        /// <summary>
        /// Callers change the scene parameters through param, for example to drop the scene id or
        /// to set the language.
        /// </summary>
        static Session Editor(string param = Param)
        {
            Session s = Play.Start();
            s.Do(param, "page EditScene " + Empty, "wait 3");
            return s;
        }

        static Session Viewer(string scene = Monitored)
        {
            Session s = Play.Start();
            // Each until step waits at most 20 s for its log line; the broker connection and the
            // S1 config must both be in before a test publishes anything.
            s.Do(Param, "page PreviewScene " + scene, "until MQTT Server Connected! 20", "until S1 config loaded 20", "wait 1");
            return s;
        }

        // Runs frames until the condition holds (at most the given seconds of frames).
        static bool Wait(Session s, Func<bool> condition, float seconds = 5f)
        {
            // The frame count is seconds divided by Session.Step, so the limit counts frames
            // rather than wall time. The 1 ms sleep lets background threads such as the MQTT
            // receiver run between frames.
            for (int i = 0; i < seconds / Session.Step && !condition(); i++)
            {
                s.Frames(1);
                Thread.Sleep(1);
            }
            // Checks once more after the loop, so a condition that turns true on the last frame
            // still counts.
            return condition();
        }

        // Clicks a FunctionPanel toggle (温度, 湿度, 告警) where it is drawn.
        static void Toggle(Session s, string name)
        {
            // Finds the Background child of the object named after the item; the click's y axis
            // runs opposite to screenRect's, hence Screen.height minus the centre's y.
            Rect r = Host.UIElements().First(e => e.gameObject.name == "Background" && e.gameObject.transform.parent.name == name).screenRect;
            // Invariant formatting keeps the decimal separator out of the click text; :0 rounds to
            // whole pixels.
            s.Do(FormattableString.Invariant($"click {r.center.x:0} {Screen.height - r.center.y:0}"));
        }

        static Placement Find(string uid)
        {
            // Gives null both for an unknown user id and for an object that is not a Placement.
            return UserObjectManager.Instance.FindObject(uid) as Placement;
        }

        static string Board(Placement pm, string prefab)
        {
            // the boards stand under uGUI; each one's Title/Info texts
            foreach (Transform t in GameObject.Find("uGUI").transform)
            {
                // Inactive boards are skipped; the text search includes inactive children, so a
                // hidden Title still identifies its board. Null means no board is shown, while an
                // empty string means a board is shown with nothing in it.
                if (t.name.StartsWith(prefab) && t.gameObject.activeSelf && t.GetComponentsInChildren<UnityEngine.UI.Text>(true).Any(x => x.name == "Title" && x.text == pm.UserID))
                {
                    return t.GetComponentsInChildren<UnityEngine.UI.Text>(true).First(x => x.name == "Info").text;
                }
            }
            return null;
        }

        // ---- J39: server work ----

        [Fact]
        public void J39_EditorSavesThenUpdatesTheSceneAndAutoSavesItToTheCache()
        {
            // With no scene id the scene counts as new, so the first save posts to the save
            // endpoint and the server returns scene1.
            using (Session s = Editor(Param.Replace("\"id\":\"S1\",", string.Empty)))
            {
                // the page signs in: WebWork opens the save dialog with a cover shot; its save button posts a new scene
                s.Do(TwoModels, "wait 1", "page LoginCallback", "wait 1", "click 560 540", "wait 1");
                Assert.Contains(s.Server.Requests, r => r.StartsWith("POST /rest/web/model/save/string"));
                string resource = s.Server.Models["scene1"]["resource"].ToString();
                Assert.Contains("\"uid\":\"desk1\"", resource);
                Assert.Contains("\"uid\":\"rack1\"", resource);
                Assert.True(s.Server.Files.ContainsKey("covers/scene1/cover.jpg"));
                // The returned id is kept, and the next save uses it to update instead of
                // creating.
                Assert.Equal("scene1", UserInfo.sceneID);
                // the next save updates the same scene
                s.Do("click 640 460", "cmd {\"cmd\":\"DestroyObject\",\"id\":\"pm1\"}", "wait 1", "page LoginCallback", "wait 1", "click 560 540", "wait 1");
                Assert.Contains(s.Server.Requests, r => r.StartsWith("POST /rest/web/model/update/string"));
                // Still one model: the update overwrote scene1 instead of adding a second scene.
                Assert.Single(s.Server.Models);
                Assert.DoesNotContain("\"uid\":\"desk1\"", s.Server.Models["scene1"]["resource"].ToString());
                // after 300 s of game time the scene goes to cache.jsp; the page's empty EditScene finds it and offers it
                s.Do("click 640 460");
                // At 100 times speed, 3.1 s of waiting gives about 310 s of game time, past the
                // 300 s autosave interval.
                Time.timeScale = 100f;
                s.Do("wait 3.1");
                Time.timeScale = 1f;
                Assert.True(s.Printed("自动保存缓存完成"));
                Assert.Contains("\"uid\":\"rack1\"", s.Server.Cache);
                s.Do("page EditScene", "wait 1");
                // EditScene with no scene text asks the server for the cache; the button that
                // offers it is then shown.
                Assert.Equal(s.Server.Cache, WebCall.Instance.CacheJson);
                Assert.True(GameObject.Find("uGUI/WelcomePanel/btn_cache").activeSelf);
            }
        }

        [Fact]
        public void SaveWithoutANameAsksForOneAndPostsNothing()
        {
            using (Session s = Editor())
            {
                // The click at 795 399 clears the name field before the save button is pressed.
                s.Do("page LoginCallback", "wait 1", "click 795 399", "wait 1", "click 560 540", "wait 1");
                Assert.Equal(string.Empty, UserInfo.sceneName);
                Assert.DoesNotContain(s.Server.Requests, r => r.Contains("/rest/web/model/"));
                // The save panel stays open so that a name can be entered.
                Assert.True(SavePanel.Instance.enabled);
            }
        }

        [Fact]
        public void LoginCheckSignedOutAsksThePageToSignInSignedInOpensTheScreenshotAndUploadsIt()
        {
            using (Session s = Viewer())
            {
                // Signed out, the login check calls the page's sign-in instead of opening the
                // screenshot panel.
                s.Server.SignedIn = false;
                s.Do("click 640 709", "wait 1");
                Assert.True(s.Printed("page: ExternalCall uModel.login"));
                Assert.False(PrintScreenPanel.Instance.enabled);
                s.Server.SignedIn = true;
                // camera button, then the shutter, then the preview's confirm: the shot goes to /rest/web/file/save/S1
                s.Do("click 640 709", "wait 1", "click 629 679", "wait 1", "click 798 345", "wait 1");
                Assert.True(s.Server.Files.ContainsKey("files/S1/screenShot.jpg"));
                // The screen step prints the texts on screen, which is how the success message in
                // LoadPanel is found.
                s.Do("screen");
                Assert.True(s.Printed("\"截图保存成功,可以开始分享了!\" (LoadPanel)"));
            }
        }

        // The editor's screenshot: its panel and the shot each hide the menus; after the upload they are back.
        [Fact]
        public void ScreenshotInTheEditorBringsBackTheMenusItHid()
        {
            using (Session s = Editor())
            {
                // Taken before the shot because GameObject.Find does not return inactive objects,
                // and these menus are hidden during it.
                GameObject menu = GameObject.Find("uGUI/MiniMenuPanel"), console = GameObject.Find("uGUI/CmdConsolePanel");
                s.Do("click 218 35", "wait 1", "click 629 679", "wait 1", "click 798 345", "wait 1");
                Assert.True(s.Server.Files.ContainsKey("files/S1/screenShot.jpg"));
                // Both menus must be active again once the upload has finished.
                Assert.True(menu.activeSelf && console.activeSelf);
            }
        }

        [Fact]
        public void CatalogueFillsFromBundleLibAndPlacedModelsDownloadAtMostFiveAtOnce()
        {
            using (Session s = Editor())
            {
                // The catalogue title comes from the server's bundle list, loaded as the editor
                // starts.
                Assert.Equal("办公桌", BundleLibrary.Instance.FindBundleObj("59AB3EF4D3AA4A739C0B7DA28BD71772").title);
                string[] ids = { "064FC137AC6F41F1931788EF05FCC1C9", "59AB3EF4D3AA4A739C0B7DA28BD71772", "3C5E1A7F0B2D4C6E8A9F1B3D5E7C9A01", "7B2E4D6F8A0C4E1B9D3F5A7C9E1B3D02",
                    "79A1E91A989D488CAED1163A9D8F92F8", "A1D00C0B7E2F4A5B8C6D9E0F1A2B3C01", "A1D00C0B7E2F4A5B8C6D9E0F1A2B3C02" };
                // Seven placements in one batch, ids q0 to q6, each needing a different model
                // download.
                s.Do("cmd [" + string.Join(",", ids.Select((id, i) => "{\"cmd\":\"CreatePlacement\",\"id\":\"q" + i + "\",\"parentId\":\"P1\",\"bundleId\":\"" + id + "\"}")) + "]");
                BundleLibrary lib = BundleLibrary.Instance;
                // Right after the batch all seven are queued, either as running requests or
                // waiting.
                Assert.Equal(7, lib.CurrentRequestAndWaitListCount());
                int most = 0;
                Assert.True(Wait(s, () =>
                {
                    // Running requests are the total minus the waiting ones; the largest count
                    // seen over all frames is kept.
                    most = Math.Max(most, lib.CurrentRequestAndWaitListCount() - lib.GetWaitRequestCount());
                    return lib.CurrentRequestAndWaitListCount() == 0;
                }));
                // Exactly five: the cap is reached and never exceeded.
                Assert.Equal(5, most);
                Assert.All(ids, id => Assert.NotNull(lib.FindBundleObj(id).prefab));
            }
        }

        [Fact]
        public void CustomTexturesListFromTheServerAndDownloadWithTheirShader()
        {
            using (Session s = Editor())
            {
                // The server's list of the user's images adds entries keyed by their full address,
                // typed Custom.
                BundleObj listed = BundleLibrary.Instance.FindBundleObj("http://www.texture-host.example/userimage/user01/CustomTexture/wood.jpg");
                Assert.Equal(BundleType.Custom, listed.type);
                s.Do(TwoModels, "wait 1",
                    "cmd [{\"cmd\":\"CustomTexture\",\"id\":\"pm1\",\"texID\":\"wood.jpg\"},{\"cmd\":\"CustomTexture\",\"id\":\"pm2\",\"texID\":\"glass.png\"}]");
                // The CustomTexture commands add entries keyed by the relative path, which is what
                // the download uses.
                BundleObj wood = BundleLibrary.Instance.FindBundleObj("userimage/user01/CustomTexture/wood.jpg");
                BundleObj glass = BundleLibrary.Instance.FindBundleObj("userimage/user01/CustomTexture/glass.png");
                Assert.True(Wait(s, () => wood.ready && glass.ready));
                Assert.Equal("Diffuse", wood.material.shader.name);
                // By these two cases, the jpg gets an opaque shader and the png a transparent one.
                Assert.Equal("Transparent/Diffuse", glass.material.shader.name);
                // a name the user has no image for: the download fails and the texture never becomes ready
                s.Do("cmd {\"cmd\":\"CustomTexture\",\"id\":\"pm1\",\"texID\":\"missing.jpg\"}", "wait 1");
                Assert.True(s.Printed("_DownloadCustomTexture userimage/user01/CustomTexture/missing.jpg"));
                // The failed download leaves the entry in place but not ready.
                Assert.False(BundleLibrary.Instance.FindBundleObj("userimage/user01/CustomTexture/missing.jpg").ready);
            }
        }

        // ---- J40: monitoring ----

        [Fact]
        public void J40_MqttMessagesRunCommandsSetAlarmsAndValuesThatTheBoardsShow()
        {
            using (Session s = Viewer())
            {
                // a model clicked shows the server's info on it (monitor data "信息"); a click on nothing hides it
                Placement desk = Find("desk1"), rack = Find("rack1");
                // Aims 0.3 above the desk's origin so that the click lands on the model itself.
                Vector3 p = Camera.main.WorldToScreenPoint(desk.transform.position + new Vector3(0, 0.3f, 0));
                s.Do(FormattableString.Invariant($"click {p.x:0} {Screen.height - p.y:0}"));
                Assert.True(Wait(s, () => DataInfoPanel.Instance.Root.activeSelf));
                Assert.Equal("desk1", DataInfoPanel.Instance.Head.text);
                Assert.Equal("名称: 设备\n状态: 正常", DataInfoPanel.Instance.Content.text);
                // A click on empty space hides the info panel.
                s.Do("click 900 300", "frames 2");
                Assert.False(DataInfoPanel.Instance.Root.activeSelf);

                // A 动作 message carries a command in its data, which the program runs; the until
                // step waits for its log line.
                s.Do("publish S1 {\"type\":\"动作\",\"data\":{\"cmd\":\"DebugLog\",\"msg\":\"action over mqtt\"}}", "until action over mqtt 5");
                // a message reaches the scene in a frame, on the program's thread: between frames nothing changes
                Session.Publish("S1", "{\"type\":\"电量\",\"objectid\":\"desk1\",\"data\":\"80\"}");
                // Sleeps without running frames, so the published value must not have reached the
                // object yet.
                System.Threading.Thread.Sleep(1000);
                Assert.False(desk.GetMonitorData().RealTimeData.ContainsKey("电量"));
                Assert.True(Wait(s, () => desk.GetMonitorData().RealTimeData.ContainsKey("电量")));
                // A message with cmd at the top level and no type also runs as a command.
                s.Do("publish S1 {\"type\":\"告警\",\"objectid\":\"desk1\",\"data\":\"过热\"}", "publish S1 {\"type\":\"温度\",\"objectid\":\"rack1\",\"data\":\"31.5\"}",
                    "publish S1 {\"cmd\":\"DebugLog\",\"msg\":\"cmd over mqtt\"}", "until cmd over mqtt 5");
                Assert.True(Wait(s, () => rack.GetMonitorData().RealTimeData.ContainsKey("温度") && desk.GetMonitorData().RealTimeData.ContainsKey("告警")));
                // FunctionPanel's toggles
                Toggle(s, "温度");
                Toggle(s, "告警");
                s.Do("wait 1.5");
                // Only the rack has a 温度 value; the desk watches 温度 but has none, so its board is
                // shown empty.
                Assert.Equal("31.5", Board(rack, "MonitorData"));
                Assert.Equal(string.Empty, Board(desk, "MonitorData"));
                Assert.Equal("过热", Board(desk, "AlarmData"));
                // The rack has no alarm, so no alarm board stands for it.
                Assert.Null(Board(rack, "AlarmData"));
                // the monitoring loop shows later values each second
                s.Do("publish S1 {\"type\":\"温度\",\"objectid\":\"rack1\",\"data\":\"33\"}");
                // The 3 s limit covers the loop's one-second refresh.
                Assert.True(Wait(s, () => Board(rack, "MonitorData") == "33", 3f));
                // with 湿度 on as well, 温度 turned off: the rack's board goes on showing its 湿度
                Toggle(s, "湿度");
                s.Do("publish S1 {\"type\":\"湿度\",\"objectid\":\"rack1\",\"data\":\"45\"}", "wait 1");
                // 温度 is switched off while 湿度 stays on.
                Toggle(s, "温度");
                s.Do("publish S1 {\"type\":\"湿度\",\"objectid\":\"rack1\",\"data\":\"48\"}");
                // The rack watches 湿度, so its board stays up and shows the latest value.
                Assert.True(Wait(s, () => Board(rack, "MonitorData") == "48", 3f));
                // The desk watches only 温度, so once 温度 is off it has no board.
                Assert.Null(Board(desk, "MonitorData"));
            }
        }

        [Fact]
        public void MqttMessagesForUnknownObjectsOrUnwatchedItemsChangeNoBoard()
        {
            using (Session s = Viewer())
            {
                // An unknown object id must be ignored, and an action whose data is a JSON string
                // rather than an object still runs.
                s.Do("publish S1 {\"type\":\"温度\",\"objectid\":\"nobody\",\"data\":\"99\"}", "publish S1 {\"type\":\"湿度\",\"objectid\":\"desk1\",\"data\":\"50\"}",
                    "publish S1 {\"type\":\"动作\",\"data\":\"{\\\"cmd\\\":\\\"DebugLog\\\",\\\"msg\\\":\\\"string action\\\"}\"}", "until string action 5");
                // the desk gets the value though it does not watch 湿度; turning 湿度 on shows the rack's board only, empty
                Assert.Equal("50", Find("desk1").GetMonitorData().RealTimeData["湿度"]);
                Toggle(s, "湿度");
                s.Do("wait 1.5");
                // The rack watches 湿度 but this run gives it no value, so its board is empty.
                Assert.Equal(string.Empty, Board(Find("rack1"), "MonitorData"));
                // The desk got 湿度 data but does not watch it, so no board is shown for it.
                Assert.Null(Board(Find("desk1"), "MonitorData"));
                // switching the toggle off hides the boards
                Toggle(s, "湿度");
                s.Do("wait 0.5");
                // After half a second the rack's board is gone.
                Assert.Null(Board(Find("rack1"), "MonitorData"));
            }
        }

        [Fact]
        public void MonitorShowerReadsNumberPropertiesWithoutStoppingItsOtherItems()
        {
            using (Session s = Viewer())
            {
                // the class id (an int) first, the user id (a string) second: each second MonitorShower checks both for changes
                s.Do("cmd [{\"cmd\":\"CreatePlacemarkTemplate\",\"name\":\"cls\",\"template\":{\"name\":\"cls\",\"caption\":\"cls\",\"des\":\"\",\"bgWidth\":120,\"bgHeight\":48,\"showMapping\":{" +
                    "\"类\":{\"type\":\"text\",\"sortOrder\":1,\"drawPos\":[0,0],\"drawSize\":[120,24],\"getMethod\":\"objectProperty\",\"propertyPath\":\"ClsID\"}," +
                    "\"名\":{\"type\":\"text\",\"sortOrder\":2,\"drawPos\":[0,24],\"drawSize\":[120,24],\"getMethod\":\"objectProperty\",\"propertyPath\":\"UserID\"}}}}," +
                    "{\"cmd\":\"CreatePlacemark\",\"id\":\"pm2\",\"templateName\":\"cls\"}]", "wait 1.5");
                // Reading the int class id must not throw; if it did, the string item after it
                // would not show.
                Assert.False(s.Printed("InvalidCastException"));
                Assert.Contains(GameObject.Find("Billboards").GetComponentsInChildren<WidgetText>(true), w => w.name == "名" && w.text == "rack1");
            }
        }

        // ---- J41: languages ----

        [Fact]
        public void J41_EnglishSceneParamGivesEnglishLabelsAndResources()
        {
            using (Session s = Editor(Param.Replace("\"cn\"", "\"en\"")))
            {
                s.Do(TwoModels, "screen");
                // Only the lower-case en of the scene parameters switches the language.
                Assert.Equal("en", Language.language);
                Assert.True(s.Printed("tip=\"Save the current scene to the server\""));
                Assert.True(s.Printed("img=MainMenuTop_Save_01_en"));
                // The English catalogue file is requested instead of the default one.
                Assert.Contains(s.Server.Requests, r => r.Contains("/AssetBundles/BundleLib_EN.json"));
                // a text with no English line stays as written
                Assert.Equal("退出程序", Language.get("退出程序"));
                Assert.True(s.Printed("tip=\"退出程序\""));
                s.Do("page LoginCallback", "wait 1", "click 795 399", "wait 1", "click 560 540", "frames 2", "screen"); // saved with the name cleared
                Assert.True(s.Printed("\"The scene name cannot be empty\" (info)"));
                // the other texts drawn through Language.get: the screenshot's upload, the base map's, a new way point's name
                Assert.All(new[] { "截图保存成功,可以开始分享了!", "底图加载失败", "请先上传底图", "路径点" }, k => Assert.NotEqual(k, Language.get(k)));
            }
        }

        [Fact]
        public void OnlyLowerCaseEnSwitchesToEnglish()
        {
            using (Session s = Editor(Param.Replace("\"cn\"", "\"EN\"")))
            {
                s.Do("screen");
                // EN in upper case leaves the language at cn.
                Assert.Equal("cn", Language.language);
                Assert.True(s.Printed("tip=\"保存当前场景到服务器\""));
                // The Chinese catalogue file is loaded.
                Assert.Contains(s.Server.Requests, r => r.Contains("/AssetBundles/BundleLib.json"));
            }
        }
    }
}
