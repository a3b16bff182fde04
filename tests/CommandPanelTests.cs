/*
 * Drives a live player session through page lines and JSON command lines, then checks the scene
 * objects, UI panels and printed output that result. Each test starts its own session and loads a
 * small scene. Most tests use an editor scene holding floor plan P1; one uses a viewer scene with
 * a single placement. The test then sends commands as text through Session.Do and asserts on panel
 * singletons such as DataInfoPanel, PropListPanel, LayerPanel and FunctionPanel. Lines such as
 * "frames n" and "wait n" sit between the commands and the asserts, so the player has time to
 * apply the commands before state is read. xUnit gives every test in the class one shared Broker
 * fixture.
 */
using System.Linq;
using System.Text;
using Dranonor.Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dranonor.Tests
{
    // J28 JSON-built panels (layer, property list, key-value, show/hide), J9's DCV upload from MainPanel, the rooms' JSON round trip.
    public class CommandPanelTests : IClassFixture<Broker>
    {
        /// <summary>
        /// Bundle ids passed as bundleId in CreatePlacement and as lbID/rbID in CreateWall.
        /// </summary>
        const string Desk = "59AB3EF4D3AA4A739C0B7DA28BD71772", WhiteWall = "81FDB96B43D441C5B3C650BFA2B76CD4";

        /// <summary>
        /// Starts a session and loads an editor scene with world W1 and floor plan P1, so later
        /// commands can name pID 'P1'. The stype value is written into SetSceneParam, and the J9
        /// test passes "udcb" to get the export button. The caller owns the returned session and
        /// disposes it with using.
        /// </summary>
        static Session Editor(string stype = "mmd")
        {
            Session s = Play.Start();
            // SetSceneParam is sent before EditScene, and the closing "wait 3" gives the scene
            // time to load before the caller sends anything.
            s.Do("page SetSceneParam {\"id\":\"S1\",\"name\":\"demo\",\"userid\":\"user01\",\"stype\":\"" + stype + "\",\"hostIP\":\"127.0.0.1\",\"language\":\"cn\"}",
                "page EditScene {\"version\":\"0.3.3\",\"baseObjIdx\":\"10\",\"simplify\":\"true\",\"bIdList\":[],\"objects\":{\"W1\":{\"name\":\"World\",\"plan\":{\"P1\":{\"name\":\"FloorPlan\"}}}}}",
                "wait 3");
            return s;
        }

        /// <summary>
        /// Every single quote becomes a double quote, so "{'cmd':'Show'}" is sent as cmd
        /// {"cmd":"Show"}. JSON written this way can't hold a literal apostrophe.
        /// </summary>
        static string Cmd(string json) => "cmd " + json.Replace('\'', '"');
        /// <summary>
        /// Looks up by object id (d1, d2), not by uid (desk1, desk2).
        /// </summary>
        static T Find<T>(string id) where T : BaseObject => ObjectManager.Instance.FindObject<T>(id);
        /// <summary>
        /// Two placements of one bundle at x=1 and x=4, with ids d1/d2 and uids desk1/desk2. The
        /// panel commands address them by uid.
        /// </summary>
        static string TwoDesks => Cmd("[{'cmd':'CreatePlacement','id':'d1','uid':'desk1','bundleId':'" + Desk + "','pos':[1,0,1]},{'cmd':'CreatePlacement','id':'d2','uid':'desk2','bundleId':'" + Desk + "','pos':[4,0,1]}]");

        // J28: a layer panel of two groups whose toggles run their commands (an unknown item is passed over), shown and hidden;
        // the key-value panel of a desk's properties; the property-list panel's buttons and their click commands.
        [Fact]
        public void J28LayerPropListAndKeyValuePanelsFromJson()
        {
            using (Session s = Editor())
            {
                // Group Desks has two items: desk1 has only unCheckCmds, while desk2 has initCmds,
                // checkCmds and unCheckCmds. Group Other is empty. Setting all three names to true
                // runs desk2's checkCmds and skips 'nosuch'. The click then turns desk1's toggle
                // off and runs its unCheckCmds, which is why d1 ends hidden. ShowHideLayerPanel
                // with no state hides the panel here, as the last assert of this block checks.
                s.Do(TwoDesks, "wait 1", Cmd("{'cmd':'CreateLayerPanel','layerConfig':{'name':'Layers','des':'d','bgWidth':300,'bgHeight':200,'pos':[620,200],'groups':["
                    + "{'name':'Desks','textConfig':{},'items':[{'name':'desk1','textConfig':{},'unCheckCmds':[{'cmd':'Show','uid':'desk1','shown':false}]},"
                    + "{'name':'desk2','textConfig':{},'initCmds':[{'cmd':'DebugLog','msg':'init desk2'}],'checkCmds':[{'cmd':'Show','uid':'desk2','shown':true}],'unCheckCmds':[{'cmd':'Show','uid':'desk2','shown':false}]}]},"
                    + "{'name':'Other','icon':'color@1,0,0','textConfig':{},'items':[]}]}}"), "frames 3",
                    Cmd("{'cmd':'ChangeLayerPanelItems','items':['desk1','desk2','nosuch'],'state':true}"), "frames 3",
                    "click 640 255", Cmd("{'cmd':'ShowHideLayerPanel'}"), "frames 3"); // desk1's toggle, drawn at [630,245 140x20]
                // desk2's initCmds ran when the panel was built.
                Assert.True(s.Printed("init desk2"));
                Assert.False(Find<Placement>("d1").IsShown);
                Assert.True(Find<Placement>("d2").IsShown);
                // Exactly two toggles sit under Layers/Root, labelled desk1 and desk2. The
                // 'nosuch' name added no item, and the empty Other group adds no toggle here.
                Assert.Equal(new[] { "desk1", "desk2" }, GameObject.Find("uGUI").transform.Find("Layers/Root").GetComponentsInChildren<Toggle>(true).Select(t => t.transform.Find("Label").GetComponent<Text>().text));
                Assert.False(GameObject.Find("uGUI").transform.Find("Layers").gameObject.activeSelf);

                // SetValue writes one key into desk1's PropertyDict. ShowKeyValuePanel then shows
                // the uid as Head and each entry as "key: value" in Content.
                s.Do(Cmd("{'cmd':'SetValue','uid':'desk1','path':'PropertyDict/型号','value':'A1'}"), Cmd("{'cmd':'ShowKeyValuePanel','uid':'desk1','path':'PropertyDict'}"), "frames 2");
                Assert.Equal("desk1", DataInfoPanel.Instance.Head.text);
                Assert.Equal("型号: A1", DataInfoPanel.Instance.Content.text);
                // The head's screen centre must lie inside the 1280x720 screen, i.e. the panel is
                // placed on screen.
                Assert.True(new Rect(0, 0, 1280, 720).Contains(Host.UIElements().Single(e => e.gameObject == DataInfoPanel.Instance.Head.gameObject).screenRect.center));
                // An unknown uid leaves the panel as it was, so Head still reads desk1.
                s.Do(Cmd("{'cmd':'ShowKeyValuePanel','uid':'nosuch','path':'PropertyDict'}"), "frames 2");
                Assert.Equal("desk1", DataInfoPanel.Instance.Head.text);

                // The panel is opened for desk2 with two buttons. GetValue copies desk1's
                // PropertyDict into RunBuffer/props, and SetPropListPanelKeyValue reads the listed
                // names from that buffer. ChangePropListPanelItems with state clicked and
                // exeCommands true runs only Close's clickCmds and skips 'nosuch'.
                s.Do(Cmd("{'cmd':'ShowPropListPanel','uid':'desk2','presetPos':[300,200],'config':{'initCmds':[{'cmd':'DebugLog','msg':'prop init'}],'items':["
                    + "{'name':'Open','clickCmds':[{'cmd':'DebugLog','msg':'clicked Open'}]},{'name':'Close','clickCmds':[{'cmd':'DebugLog','msg':'clicked Close'}]}]}}"), "frames 3",
                    Cmd("{'cmd':'GetValue','uid':'desk1','path':'PropertyDict','toBuffer':{'ObjectManager':'RunBuffer/props'}}"),
                    Cmd("{'cmd':'SetPropListPanelKeyValue','valueBuffer':{'ObjectManager':'RunBuffer/props'},'names':['型号','nosuch']}"),
                    Cmd("{'cmd':'ChangePropListPanelItems','items':['Close','nosuch'],'state':'clicked','exeCommands':true}"), "frames 3");
                Assert.True(s.Printed("prop init"));
                Assert.True(s.Printed("clicked Close") && !s.Printed("clicked Open"));
                // The title shows the uid the panel was opened for.
                Assert.Equal("desk2", PropListPanel.Instance.title.text);
                Assert.Equal(new[] { "Open", "Close" }, PropListPanel.Instance.GetButtons().Where(b => b.gameObject.activeSelf).Select(b => b.ExternalText));
                // Only the first three texts of the first WidgetPropList are compared: the key,
                // the value copied through the buffer, and an empty text.
                Assert.Equal(new[] { "型号", "A1", "" }, PropListPanel.Instance.GetComponentsInChildren<WidgetPropList>(true)[0].GetItems().Take(3).Select(t => t.ExternalText));
                // Close, at index 1, took the clicked colour from ChangePropListPanelItems.
                Assert.Equal(PropListPanel.Instance.clickedColor, PropListPanel.Instance.GetButtons()[1].colors.normalColor);
                s.Do("click 215 315", "frames 2"); // Open, drawn at [180,300 70x30]
                Assert.True(s.Printed("clicked Open"));
                // HidePropListPanel only deactivates the panel, but DestroyLayerPanel removes the
                // Layers object, so Find returns null.
                s.Do(Cmd("{'cmd':'HidePropListPanel'}"), Cmd("{'cmd':'DestroyLayerPanel'}"), "frames 2");
                Assert.False(PropListPanel.Instance.gameObject.activeSelf);
                Assert.Null(GameObject.Find("uGUI").transform.Find("Layers"));
            }
        }

        // The property-list buttons' state: "clicked" without exeCommands only recolours, any other state puts the unclicked
        // colour back; the layer panel shown again by an explicit state.
        [Fact]
        public void PropListButtonStatesAndLayerPanelState()
        {
            using (Session s = Editor())
            {
                // Both buttons are set to clicked without exeCommands. A's clickCmds therefore
                // stay unrun, and B has none at all.
                s.Do(Cmd("{'cmd':'ShowPropListPanel','id':'P1','config':{'items':[{'name':'A','clickCmds':[{'cmd':'DebugLog','msg':'ran A'}]},{'name':'B'}]}}"), "frames 2",
                    Cmd("{'cmd':'ChangePropListPanelItems','items':['A','B'],'state':'clicked'}"), "frames 2");
                WidgetButton a = PropListPanel.Instance.GetButtons()[0], b = PropListPanel.Instance.GetButtons()[1];
                Assert.Equal(PropListPanel.Instance.clickedColor, a.colors.normalColor);
                Assert.False(s.Printed("ran A"));
                // Only A is named, with a state other than clicked, so A gets the unclicked colour
                // back while B keeps the clicked one.
                s.Do(Cmd("{'cmd':'ChangePropListPanelItems','items':['A'],'state':'none'}"), "frames 2");
                Assert.Equal(PropListPanel.Instance.unclickedColor, a.colors.normalColor);
                Assert.Equal(PropListPanel.Instance.clickedColor, b.colors.normalColor);
                // A layer panel with no groups is accepted. An explicit false followed by true
                // leaves it active.
                s.Do(Cmd("{'cmd':'CreateLayerPanel','layerConfig':{'name':'Layers','des':'','groups':[]}}"), "frames 2",
                    Cmd("{'cmd':'ShowHideLayerPanel','state':false}"), Cmd("{'cmd':'ShowHideLayerPanel','state':true}"), "frames 2");
                Assert.True(LayerPanel.Instance.ActiveSelf());
            }
        }

        // J28: the show/hide/toggle-panel commands in the viewer (its FunctionPanel comes once the broker is connected): a
        // monitoring toggle by name (one unknown), 2D view, the panels hidden.
        [Fact]
        public void J28ShowHideAndTogglePanelsInTheViewer()
        {
            using (Session s = Play.Start())
            {
                // The viewer path uses PreviewScene with numeric ids and one placement with uid
                // desk01. The "until" line holds the script until the session reports S1's config
                // as loaded, so FunctionPanel exists before the asserts.
                s.Do("page SetSceneParam {\"id\":\"S1\",\"name\":\"demo\",\"userid\":\"user01\",\"stype\":\"mmd\",\"hostIP\":\"127.0.0.1\",\"language\":\"cn\"}",
                    "page PreviewScene {\"version\":\"0.3.3\",\"baseObjIdx\":10,\"objects\":{\"0\":{\"name\":\"World\",\"clsId\":0,\"plan\":{\"1\":{\"name\":\"FloorPlan\",\"clsId\":2,\"plcs\":{\"4\":{\"name\":\"办公桌\",\"clsId\":3,\"uid\":\"desk01\",\"pos\":\"4 0 5\",\"rot\":\"0 0 0 1\",\"bIdx\":0}}}}}},\"bIdList\":[\"" + Desk + "\"],\"simplify\":\"true\"}",
                    "until S1 config loaded 20", "wait 2");
                // The monitoring toggle is picked by its object name, and null entries in Toggles
                // are skipped.
                Toggle alarm = FunctionPanel.Instance.Toggles.Single(t => t != null && t.name == "告警");
                Assert.False(alarm.isOn);
                // monitorItems names toggles, and the unknown name is passed over. ChangeToggle3D
                // false switches the main camera to orthographic.
                s.Do(Cmd("{'cmd':'RunMonitorPanel','monitorItems':['告警','nosuch'],'state':true}"), Cmd("{'cmd':'ChangeToggle3D','state':false}"), "frames 3");
                Assert.True(alarm.isOn);
                Assert.False(Switch3DPanel.Instance.Toggle3D);
                Assert.True(Camera.main.orthographic);
                // Five hide commands go in one array. FunctionPanel is deactivated, while
                // Switch3DPanel and Compass only have their components disabled.
                s.Do(Cmd("[{'cmd':'HideEffectPanel'},{'cmd':'HideLeyerPanel'},{'cmd':'HideMonitorPanel'},{'cmd':'HideScreenshotPanel'},{'cmd':'HideSwitch3DPanel'}]"), "frames 2");
                Assert.False(FunctionPanel.Instance.gameObject.activeSelf);
                Assert.False(Switch3DPanel.Instance.enabled);
                Assert.False(Compass.Instance.enabled);
            }
        }

        // J9: in a "udcb" editor MainPanel's export button (top right) exports the scene as DCV JSON, posts it as udcb.json and
        // hands the server's download address to the page; in another editor there is no such button.
        [Fact]
        public void J9UdcbExportButtonUploadsTheSceneAndThePageDownloadsIt()
        {
            using (Session s = Editor("udcb"))
            {
                // Two buildings are created at x=20 and x=-20. The click then hits 35 px from the
                // right edge and 34 px from the top, where MainPanel's export button sits in a
                // udcb editor.
                s.Do(Cmd("[{'cmd':'CreateBuilding','id':'b1','name':'B','vol':'10,3,10','pos':'20,0,0','rot':'0,0,0,1'},{'cmd':'CreateBuilding','id':'b2','name':'C','vol':'8,3,8','pos':'-20,0,0','rot':'0,0,0,1'}]"),
                    "frames 2", "click " + (Screen.width - 35) + " 34", "wait 1");
                // The download address is built from the test server's port, and the page gets it
                // through ExternalCall.
                string url = "http://127.0.0.1:" + s.Server.Port + "/download/udcb.json";
                Assert.True(s.Printed("page: ExternalCall uModel.externalInterface(\"download\",\"" + url + "\")"));
                // The server stores the upload under download/udcb.json, and both building ids
                // appear in the posted JSON.
                string posted = Encoding.UTF8.GetString(s.Server.Files["download/udcb.json"]);
                Assert.Contains("b1", posted);
                Assert.Contains("b2", posted);
            }
            // A default "mmd" editor: the same click sends no save request to the server.
            using (Session s = Editor())
            {
                s.Do("click " + (Screen.width - 35) + " 34", "wait 1");
                Assert.DoesNotContain(s.Server.Requests, r => r.Contains("application/string/save"));
            }
        }

        // GenerateAllRooms (as CornerMenu pushes it) written by its ToJson, undone, then sent from the page: the old room's
        // memento (floor, ceiling and roof heights written as doubles) is read back and the rooms are made again.
        [Fact]
        public void GenerateAllRoomsToJsonRunsAgainFromThePage()
        {
            using (Session s = Editor())
            {
                // Four walls close a 6x6 square. The corner ids c1..c4 are shared, so each wall's
                // end is the next wall's start.
                s.Do(Cmd("[" + string.Join(",", new[] { "c1,c2,0 0 0,6 0 0,w1", "c2,c3,6 0 0,6 0 6,w2", "c3,c4,6 0 6,0 0 6,w3", "c4,c1,0 0 6,0 0 0,w4" }.Select(w => w.Split(',')).Select(w =>
                    "{'cmd':'CreateWall','sID':'" + w[0] + "','eID':'" + w[1] + "','sPos':'" + w[2] + "','ePos':'" + w[3] + "','pID':'P1','id':'" + w[4] + "','fit':true,'dcP':{'tp':'StraightManualWall','lbID':'" + WhiteWall + "','rbID':'" + WhiteWall + "'}}")) + "]"),
                    "wait 1");
                // The first GenerateAllRooms makes the rooms whose ids are kept in before. Where(r
                // => r) uses Unity's object test, so destroyed entries are dropped.
                CommandManager.Instance.Execute(new CmdGenerateAllRooms(FloorPlan.current));
                s.Do("frames 2");
                string[] before = FloorPlan.current.roomList.Where(r => r).Select(r => r.ID).ToArray();
                // The second run replaces those rooms. Its JSON, taken before Undo, holds a
                // DestroyRooms group that removes them, as checked below.
                CmdGenerateAllRooms again = new CmdGenerateAllRooms(FloorPlan.current);
                CommandManager.Instance.Execute(again);
                string json = again.ToJson();
                // Undo must give back exactly the old room ids.
                CommandManager.Instance.Undo();
                s.Do("frames 2");
                Assert.Equal(before, FloorPlan.current.roomList.Where(r => r).Select(r => r.ID));
                Assert.Contains("\"DestroyRooms\",\"cmds\":[{", json);
                // The JSON is sent unchanged from the page side. No output line may start with
                // "error", and new rooms must exist.
                s.Do("cmd " + json, "frames 3");
                Assert.DoesNotContain(s.Output, l => l.StartsWith("error"));
                string[] after = FloorPlan.current.roomList.Where(r => r).Select(r => r.ID).ToArray();
                Assert.NotEmpty(after);
                // Only the old ids that the JSON names in a DestroyRoom entry are required to be
                // gone.
                Assert.Empty(after.Intersect(before.Where(id => json.Contains("\"DestroyRoom\",\"id\":\"" + id + "\""))));
            }
        }
    }
}
