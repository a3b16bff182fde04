/*
 * Runs the editor through its command channel and checks the scene afterwards, with one xUnit fact
 * for each group of commands. Each fact opens a Session, either from Editor or from Play.Start
 * with its own scene, and feeds it script steps through Do: page calls, cmd JSON, key, mouse,
 * click and type input, and frame or wait pauses. It then asserts on objects looked up by ID
 * through Find, on singletons such as Selector, SnapshotManager and PlacemarkManager, and on lines
 * the session printed. Steps inside one Do run in the order given, so later steps can address the
 * objects that earlier steps created.
 */
using System.IO;
using System.Linq;
using Dranonor.Player;
using UnityEngine;
using Xunit;

namespace Dranonor.Tests
{
    // J9, J21-J29: the page's JSON commands (WebCall.SetCommand) on lines, text, selection, snapshots, placemarks,
    // page calls and the DCV export, in the editor.
    public class CommandUiTests
    {
        /// <summary>
        /// Bundle ids passed as bundleId to CreatePlacement. Desk is used for the desk placements,
        /// and Probe for placement c1, which the video probe commands address by its uid cam1.
        /// </summary>
        const string Desk = "59AB3EF4D3AA4A739C0B7DA28BD71772", Probe = "F6C4301A2D7E4FA0B1C2D3E4F5A6B701";

        /// <summary>
        /// Builds the scene most facts share. Scene parameters come first, then an EditScene
        /// holding one world W1 with the floor plan P1 that created objects name as pID. The final
        /// wait gives the scene time to load before the caller acts. The caller owns the Session
        /// and disposes it through using.
        /// </summary>
        static Session Editor()
        {
            Session s = Play.Start();
            s.Do("page SetSceneParam {\"id\":\"S1\",\"name\":\"demo\",\"userid\":\"user01\",\"stype\":\"mmd\",\"hostIP\":\"127.0.0.1\",\"language\":\"cn\"}",
                "page EditScene {\"version\":\"0.3.3\",\"baseObjIdx\":\"10\",\"simplify\":\"true\",\"bIdList\":[],\"objects\":{\"W1\":{\"name\":\"World\",\"plan\":{\"P1\":{\"name\":\"FloorPlan\"}}}}}",
                "wait 3");
            return s;
        }

        /// <summary>
        /// Looks an object up by ID and type. The facts expect null once an object has been
        /// destroyed, which is how their Assert.Null checks confirm a deletion.
        /// </summary>
        static T Find<T>(string id) where T : BaseObject
        {
            return ObjectManager.Instance.FindObject<T>(id);
        }

        static string Q(string json)
        {
            // Lets commands be written with single quotes inside C# strings. Every apostrophe
            // becomes a double quote, so text values cannot carry a literal apostrophe through
            // this helper.
            return json.Replace('\'', '"');
        }

        static string Cmd(string json)
        {
            // Prefixes a step with cmd so the session sends the JSON to the command channel. A
            // JSON array carries several commands in one step.
            return "cmd " + Q(json);
        }

        [Fact]
        public void J21RoutesPipesAndLeakLinesArePlottedEditedAndDestroyed()
        {
            using (Session s = Editor())
            {
                // Traces the route r1, which starts as (0,0,0),(5,0,0). AddPipePoint at idx 1
                // makes it (0,0,0),(2,0,0),(5,0,0), and MoveLoftPoint at idx 1 by 0,0,1 turns the
                // middle point into (2,0,1), the list asserted below. The last AddPipePoint names
                // no object and is expected to print a not-found line without stopping the steps
                // after it.
                s.Do(Cmd("[{'cmd':'CreateRoute','id':'r1','pID':'P1','path':['0,0,0','5,0,0'],'color':'1,0,0,1'},"
                    + "{'cmd':'CreatePipeLine','id':'p1','pID':'P1','path':['0,0,1','5,0,1','5,0,5'],'color':'0,1,0,1','secTp':'Circle'},"
                    + "{'cmd':'CreateLeakWaterLine','id':'l1','pID':'P1','path':['0,0,2','4,0,2'],'color':'0,0,1,1'}]"), "frames 2",
                    Cmd("{'cmd':'AddPipePoint','id':'r1','rpID':'rp9','idx':1,'pos':'2,0,0'}"),
                    Cmd("{'cmd':'MoveLoftPoint','id':'r1','idx':1,'offset':'0,0,1'}"),
                    Cmd("{'cmd':'DelLoftPoint','id':'p1','rpID':'x','idx':2,'pos':'5,0,5'}"),
                    Cmd("{'cmd':'ChangeRouteColor','id':'r1','oldCol':'1,0,0,1','newCol':'0,1,1,1'}"),
                    Cmd("{'cmd':'MoveRoute','id':'l1','offset':'0,1,0'}"),
                    Cmd("{'cmd':'DestroyPipeLine','id':'p1','pID':'P1','mem':{'id':'p1','pID':'P1','pos':'0,0,0','path':[],'pointMem':[]}}"),
                    Cmd("{'cmd':'AddPipePoint','id':'nosuch','rpID':'rp8','idx':1,'pos':'2,0,0'}"), "frames 3");
                Loft route = Find<Loft>("r1");
                Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(2, 0, 1), new Vector3(5, 0, 0) }, route.PipePoints.Select(p => p.GetPosition()));
                Assert.Equal(new Color(0, 1, 1, 1), route.GetColor());
                // l1 was created at y 0 and MoveRoute shifted it by 0,1,0, so its y is 1.
                Assert.Equal(1f, Find<Loft>("l1").transform.position.y);
                Assert.Same(DefaultResources.LeakWaterLineTex, Find<Loft>("l1").GetComponent<MeshRenderer>().materials[0].mainTexture); // as drawn by hand
                Assert.Null(Find<Loft>("p1"));
                Assert.True(s.Printed("not find Route nosuch"));
                // section and alarm length as FillPipeLineState and LeakWaterLineMenu push them: Ctrl+Z undoes, their JSON runs from the page
                s.Do(Cmd("{'cmd':'CreatePipeLine','id':'p2','pID':'P1','path':['0,0,3','5,0,3'],'color':'0,1,0,1','secTp':'Circle'}"), "frames 2");
                LeakWaterLine leak = Find<LeakWaterLine>("l1");
                float length = leak.GetAlarmLengthBySegIndex(0);
                // Both edits are built by CommandTests.New from their class names and run through
                // CommandManager, so they land on the undo stack the way an editing state's would.
                // The alarm length of segment 0 is raised by 3 from its current value.
                BaseCommand[] edits = { CommandTests.New("CmdChangePipeLineSection", Find<PipeLine>("p2"), LoftSection.SectionType.Square), CommandTests.New("CmdChangeLeakWaterLineAlarmLength", leak, 0, length + 3) };
                foreach (BaseCommand edit in edits)
                {
                    CommandManager.Instance.Execute(edit);
                }
                // Two Ctrl+Z steps undo both edits, restoring the Circle section and the original
                // alarm length.
                s.Do("key LeftControl Z", "key LeftControl Z", "frames 2");
                Assert.Equal(LoftSection.SectionType.Circle, Find<PipeLine>("p2").SectionType);
                Assert.Equal(length, leak.GetAlarmLengthBySegIndex(0));
                // Replays each command's own ToJson through the command channel. This must redo
                // the edit, which shows the JSON a command writes can be read back into the same
                // change.
                s.Do("cmd " + edits[0].ToJson(), "cmd " + edits[1].ToJson(), "frames 2");
                Assert.Equal(LoftSection.SectionType.Square, Find<PipeLine>("p2").SectionType);
                Assert.Equal(length + 3, leak.GetAlarmLengthBySegIndex(0));
            }
        }

        [Fact]
        public void J23TextIsCreatedChangedMovedAndDestroyed()
        {
            using (Session s = Editor())
            {
                // t2 starts at x 3 and Move3DText adds 1, giving the 4 asserted below.
                // ChangeTextParam gets an empty oParam, and only its nParam values are checked.
                // Moving an unknown ID must not stop the batch.
                s.Do(Cmd("[{'cmd':'CreateText3D','id':'t1','pID':'P1','pos':'1,0,1'},{'cmd':'CreateText3D','id':'t2','pID':'P1','pos':'3,0,3'}]"), "frames 2",
                    Cmd("{'cmd':'ChangeTextParam','id':'t2','oParam':{},'nParam':{'fontsize':30,'cont':'Hello','col':'1,0,0,1'}}"),
                    Cmd("{'cmd':'Move3DText','id':'t2','offset':'1,0,0'}"),
                    Cmd("{'cmd':'DestoryText3D','id':'t1','mem':{'id':'t1','pID':'P1','pos':'1,0,1','susp':'0'}}"),
                    Cmd("{'cmd':'Move3DText','id':'nosuch','offset':'1,0,0'}"), "frames 3");
                Text3D t2 = Find<Text3D>("t2");
                Assert.Equal("Hello", t2.Text);
                Assert.Equal(30, t2.GetFontSize());
                Assert.Equal(new Color(1, 0, 0, 1), t2.GetColor());
                Assert.Equal(4f, t2.transform.position.x);
                Assert.Null(Find<Text3D>("t1"));
            }
        }

        [Fact]
        public void J25SelectionCommandsSelectMirrorCloneAndDestroy()
        {
            using (Session s = Editor())
            {
                // SelectList picks t1 and t2, then UnselectList drops t1, so only t2 stays
                // selected.
                s.Do(Cmd("[{'cmd':'CreateText3D','id':'t1','pID':'P1','pos':'1,0,1'},{'cmd':'CreateText3D','id':'t2','pID':'P1','pos':'3,0,3'},"
                    + "{'cmd':'CreateRoute','id':'r1','pID':'P1','path':['0,0,0','5,0,0'],'color':'1,0,0,1'}]"), "frames 2",
                    Cmd("{'cmd':'SelectList','oldObjList':[],'newObjList':['t1','t2']}"),
                    Cmd("{'cmd':'UnselectList','id':'t1'}"), "frames 1");
                Assert.Equal(new[] { "t2" }, Selector.Instance.SelectedList.Select(g => g.GetComponent<BaseObject>().ID));
                // Keeps t1's rotation before MirrorSelection, so the check below can confirm that
                // mirroring turned t1 by 180 degrees about the up axis, within a tenth of a
                // degree.
                Quaternion before = Find<Text3D>("t1").transform.rotation;
                // ChangeSelection replaces the whole selection with its newObjList, so t2 from
                // oldObjList is not kept.
                s.Do(Cmd("{'cmd':'ChangeSelection','oldObjList':['t2'],'newObjList':['t1','r1']}"), "frames 1");
                Assert.Equal(new[] { "t1", "r1" }, Selector.Instance.SelectedList.Select(g => g.GetComponent<BaseObject>().ID));
                // DestroySelection reads back the sub-commands its ToJson writes as strings
                s.Do(Cmd("{'cmd':'MirrorSelection','sourceIdList':['t1']}"),
                    Cmd("{'cmd':'CloneSelection','sourceIdList':['t2'],'cloneIdList':['t3'],'groupCloneCmds':[],'buildCloneCmds':[]}"),
                    "cmd {\"cmd\":\"DestroySelection\",\"mIDList\":[\"r1\"],\"newObjList\":[\"{\\\"cmd\\\":\\\"DestroyRoute\\\",\\\"id\\\":\\\"r1\\\",\\\"pID\\\":\\\"P1\\\","
                    + "\\\"mem\\\":{\\\"id\\\":\\\"r1\\\",\\\"pID\\\":\\\"P1\\\",\\\"pos\\\":\\\"0,0,0\\\",\\\"path\\\":[],\\\"pointMem\\\":[]}}\"]}", "frames 3");
                Assert.True(Quaternion.Angle(before * Quaternion.AngleAxis(180, Vector3.up), Find<Text3D>("t1").transform.rotation) < 0.1f);
                // CloneSelection makes t3 from t2 at the same position.
                Assert.Equal(Find<Text3D>("t2").transform.position, Find<Text3D>("t3").transform.position);
                Assert.Null(Find<Loft>("r1"));
                // Destroying the selection also empties it, so nothing is left selected.
                Assert.Empty(Selector.Instance.SelectedList);
            }
        }

        [Fact]
        public void J26SnapshotsRecoverTheCameraByName()
        {
            using (Session s = Editor())
            {
                // Camera position before any snapshot; snapshot A records this position.
                Vector3 start = Camera.main.transform.position;
                // FlyOrbitToBest on t1 moves the camera. The wait lets the flight finish before
                // its end point is read as near, which must lie more than 5 units from start.
                s.Do(Cmd("{'cmd':'Snapshot','name':'A'}"), Cmd("{'cmd':'CreateText3D','id':'t1','pID':'P1','pos':'1,0,1'}"),
                    Cmd("{'cmd':'FlyOrbitToBest','id':'t1'}"), "wait 3");
                Vector3 near = Camera.main.transform.position;
                Assert.True(Vector3.Distance(start, near) > 5);
                // two texts made in the console: snapshot B keeps its history
                s.Do("key BackQuote", "frames 1");
                foreach (string id in new[] { "c1", "c2" })
                {
                    s.Do("click 640 700", "type " + Q("{'cmd':'CreateText3D','id':'" + id + "','pID':'P1','pos':'2,0,2'}"), "key Return", "frames 2");
                }
                // Snapshot B is taken with the camera still at near and with c1 and c2 in the
                // scene. Recovering A by name then returns the camera to start, within 0.01.
                s.Do(Cmd("{'cmd':'Snapshot','name':'B'}"), Cmd("{'cmd':'SnapshotRecoverByName','name':'A'}"), "wait 3");
                Assert.True(Vector3.Distance(start, Camera.main.transform.position) < 0.01f);
                // An unknown snapshot name leaves the camera where snapshot A put it.
                s.Do(Cmd("{'cmd':'SnapshotRecoverByName','name':'nosuch'}"), "wait 1");
                Assert.True(Vector3.Distance(start, Camera.main.transform.position) < 0.01f);
                // Removes c1 and c2 through the console again, so that recovering B has to bring
                // them back.
                s.Do("click 640 700", "type " + Q("[{'cmd':'DestoryText3D','id':'c1','mem':{'id':'c1','pID':'P1','pos':'2,0,2','susp':'0'}},{'cmd':'DestoryText3D','id':'c2','mem':{'id':'c2','pID':'P1','pos':'2,0,2','susp':'0'}}]"), "key Return", "frames 2");
                Assert.Null(Find<Text3D>("c1"));
                // B's stored data is copied into a command: its double quotes become single quotes
                // here, and Cmd's Q turns them back. Recovering it must put the camera at near
                // again and recreate both c1 and c2.
                s.Do(Cmd("{'cmd':'SnapshotRecoverByData','data':" + SnapshotManager.Instance.snapshotLib["B"]["data"].ToJson().Replace('"', '\'') + "}"), "wait 3");
                Assert.True(Vector3.Distance(near, Camera.main.transform.position) < 0.01f);
                Assert.NotNull(Find<Text3D>("c1"));
                Assert.NotNull(Find<Text3D>("c2"));
            }
        }

        [Fact]
        public void J27PlacemarksFollowTheirPlacementsAndTakeProperties()
        {
            using (Session s = Editor())
            {
                // The third CreatePlacemark names a uid that no placement has, so it adds no
                // entry. desk2's placemark is destroyed afterwards, so only desk1's remains.
                s.Do(Cmd("[{'cmd':'CreatePlacement','id':'d1','uid':'desk1','bundleId':'" + Desk + "','pos':[1,0,1]},"
                    + "{'cmd':'CreatePlacement','id':'d2','uid':'desk2','bundleId':'" + Desk + "','pos':[4,0,1]}]"), "wait 1",
                    Cmd("{'cmd':'CreatePlacemark','uid':'desk1','templateName':'默认模版','type':'Screen'}"),
                    Cmd("{'cmd':'CreatePlacemark','uid':'desk2','templateName':'默认模版','type':'Screen'}"),
                    Cmd("{'cmd':'CreatePlacemark','uid':'nosuch','templateName':'默认模版','type':'Screen'}"), "frames 3",
                    Cmd("{'cmd':'SetPlacemarkProperty','uid':'desk1','templateName':'默认模版','widgetName':'名称','property':'Text','value':'HELLO'}"),
                    Cmd("{'cmd':'DestroyPlacemark','uid':'desk2','templateName':'默认模版'}"), "frames 3");
                // PlacemarkDict keys join the placement ID with the template name. Placement d1
                // (uid desk1) with the template gives the single key asserted.
                Assert.Equal(new[] { "d1默认模版" }, PlacemarkManager.Instance.PlacemarkDict.Keys);
                Placemark mark = PlacemarkManager.Instance.PlacemarkDict["d1默认模版"];
                // SetPlacemarkProperty with property Text on the named widget ends up in that
                // widget's ExternalText.
                Assert.Equal("HELLO", mark.GetText("名称").ExternalText);
            }
        }

        [Fact]
        public void J29PageCallsOpenWindowsAndSendObjectInfo()
        {
            using (Session s = Editor())
            {
                // UrlWindow, HtmlWindow, OpenUrl and HideWindow reach the page as ExternalCall
                // lines with their arguments in order. ExecuteHtmlInterface with fromBuffer
                // ObjectGroup g sends one item, ID and UserID, per object added to g, while an
                // unknown uid sends an empty items list.
                s.Do(Cmd("[{'cmd':'CreatePlacement','id':'d1','uid':'desk1','bundleId':'" + Desk + "','pos':[1,0,1]},"
                    + "{'cmd':'CreatePlacement','id':'d2','uid':'desk2','bundleId':'" + Desk + "','pos':[4,0,1]}]"), "wait 1",
                    Cmd("{'cmd':'UrlWindow','url':'http://x/a.html','title':'A','width':'400','height':'300'}"),
                    Cmd("{'cmd':'HtmlWindow','html':'<b>x</b>','title':'T','width':'400','height':'300'}"),
                    Cmd("{'cmd':'OpenUrl','url':'http://x/b.html','param':'p'}"), Cmd("{'cmd':'HideWindow'}"),
                    Cmd("{'cmd':'AddObjectToGroup','uid':'desk1','groupName':'g'}"), Cmd("{'cmd':'AddObjectToGroup','uid':'desk2','groupName':'g'}"),
                    Cmd("{'cmd':'ExecuteHtmlInterface','fromBuffer':{'ObjectGroup':'g'},'interfaceName':'info'}"),
                    Cmd("{'cmd':'ExecuteHtmlInterface','uid':'nosuch','interfaceName':'info'}"), "frames 2");
                Assert.True(s.Printed("page: ExternalCall uModel.externalInterface(\"UrlWindow\",\"http://x/a.html\",\"A\",\"400\",\"300\")"));
                Assert.True(s.Printed("page: ExternalCall uModel.externalInterface(\"HtmlWindow\",\"<b>x</b>\",\"T\",\"400\",\"300\")"));
                Assert.True(s.Printed("page: ExternalCall uModel.externalInterface(\"OpenUrl\",\"http://x/b.html\",\"p\")"));
                Assert.True(s.Printed("page: ExternalCall uModel.externalInterface(\"HideWindow\")"));
                // The expected text holds backslash-escaped quotes, because the items JSON appears
                // escaped inside the printed call's string argument.
                Assert.True(s.Printed("{\\\"items\\\":[{\\\"ID\\\":\\\"d1\\\",\\\"UserID\\\":\\\"desk1\\\"},{\\\"ID\\\":\\\"d2\\\",\\\"UserID\\\":\\\"desk2\\\"}],\\\"interfaceName\\\":\\\"info\\\"}"));
                Assert.True(s.Printed("{\\\"items\\\":[],\\\"interfaceName\\\":\\\"info\\\"}"));
            }
        }

        [Fact]
        public void J24LinkLinesAndVideoProbesTakeTheirLooks()
        {
            using (Session s = Editor())
            {
                // Colours come in three forms. CreateLinkLine takes an array, SetLinkLineColor a
                // space-separated string, and VideoProbeSetting an array for the body and a comma
                // string for the plane; the asserts show each form is read. SaveSceneToLog prints
                // the scene, so the probe's saved fields can be checked.
                s.Do(Cmd("[{'cmd':'CreatePlacement','id':'d1','uid':'desk1','bundleId':'" + Desk + "','pos':[1,0,1]},"
                    + "{'cmd':'CreatePlacement','id':'d2','uid':'desk2','bundleId':'" + Desk + "','pos':[4,0,1]},"
                    + "{'cmd':'CreatePlacement','id':'c1','uid':'cam1','bundleId':'" + Probe + "','pos':[0,3,0]}]"), "wait 1",
                    Cmd("{'cmd':'CreateLinkLine','sUId':'desk1','eUId':'desk2','color':[1,0,0,1]}"), "frames 1",
                    Cmd("{'cmd':'SetLinkLineColor','sUId':'desk1','eUId':'desk2','color':'0 1 0 1'}"),
                    Cmd("{'cmd':'ShowVideoProbeFrustum','uid':'cam1','shown':false}"),
                    Cmd("{'cmd':'VideoProbeSetting','uid':'cam1','effectID':1,'bodyColor':[1,0,0,1],'planeColor':'0,1,0,1'}"),
                    Cmd("{'cmd':'VideoProbeFlash','uid':'cam1','color':'1,0,0,1','time':1,'enable':true}"),
                    Cmd("{'cmd':'ShowVideoProbeFrustum','uid':'nosuch','shown':true}"), "frames 3", Cmd("{'cmd':'SaveSceneToLog'}"), "frames 1");
                // The link line's ID is the two placement IDs joined by an underscore.
                Assert.Equal(new Color(0, 1, 0, 1), Find<Line>("d1_d2").GetColor());
                Assert.False(Find<VideoProbe>("c1").IsShowFrustumBody());
                // s.Last picks the latest printed line containing "version", which is the saved
                // scene. The probe's colours are saved as space-separated strings whichever form
                // they were given in.
                Assert.Contains("\"showFrustum\":\"False\",\"effect\":1,\"bodyCol\":\"1 0 0 1\",\"planeCol\":\"0 1 0 1\"", s.Last("\"version\""));
                // a heat map placed by pos/width/height, coloured from the desks' values
                s.Do(Cmd("[{'cmd':'SetValue','uid':'desk1','path':'PropertyDict/t','value':'12'},{'cmd':'SetValue','uid':'desk2','path':'PropertyDict/t','value':'33'},"
                    + "{'cmd':'CreateHeatmapObj','id':'h1','pos':[3,0,1],'width':8,'height':6,'sensors':['desk1','desk2'],'sensorValuePath':'PropertyDict/t'},"
                    + "{'cmd':'CreateHeatmapObjFromProp','uid':'h2','pos':[3,0,9],'width':5,'height':5},"
                    + "{'cmd':'CreateHeatmapObj','id':'h3','pos':[3,0,1],'sensors':['desk1'],'sensorValuePath':'PropertyDict/t','minValue':20,'maxValue':20}]"), "frames 2");
                // h1 must be 8 wide as asked. Its texture, coloured from desk1's 12 and desk2's 33
                // under PropertyDict/t, must be fully opaque, so the lowest alpha over all pixels
                // is 1.
                HeatmapObj heat = Find<HeatmapObj>("h1");
                Assert.Equal(8f, heat.GetComponent<MeshFilter>().sharedMesh.bounds.size.x, 3);
                Assert.Equal(1f, ((Texture2D)heat.GetComponent<MeshRenderer>().material.mainTexture).GetPixels().Min(c => c.a));
                // h2 is made by CreateHeatmapObjFromProp with a uid. It is found through
                // UserObjectManager rather than by ID, and it takes its width of 5.
                Assert.Equal(5f, UserObjectManager.Instance.FindObject("h2").GetComponent<MeshFilter>().sharedMesh.bounds.size.x, 3);
                Assert.NotNull(Find<HeatmapObj>("h3").GetComponent<MeshRenderer>().material.mainTexture); // min and max alike: still coloured
            }
        }

        [Fact]
        public void J28JsonBuiltWidgetsAndPanelsShow()
        {
            using (Session s = Editor())
            {
                // w3's cmds run when the button is clicked, and its DebugLog prints widget go. A
                // second CreateWidget named w1 is refused with a message rather than replacing w1,
                // so w1 keeps the text Changed. ShowKeyValuePanel with a path that leads nowhere
                // still opens the panel.
                s.Do(Cmd("[{'cmd':'CreateWidget','name':'w1','config':{'type':'text','caption':'Title','drawPos':[10,10],'drawSize':[200,30]}},"
                    + "{'cmd':'CreateWidget','name':'w2','config':{'type':'image','image':'icon','drawPos':[10,50],'drawSize':[40,40]}},"
                    + "{'cmd':'CreateWidget','name':'w3','config':{'type':'button','caption':'Go','drawPos':[400,80],'drawSize':[200,30],'cmds':[{'cmd':'DebugLog','msg':'widget go'}]}}]"), "frames 2",
                    "click 500 95", // w3, drawn at [400,80 200x30]
                    Cmd("{'cmd':'SetWidgetProperty','name':'w1','property':'Text','value':'Changed'}"),
                    Cmd("{'cmd':'SetWidgetProperty','name':'w2','property':'Color','value':'1,0,0,1'}"),
                    Cmd("{'cmd':'CreateWidget','name':'w1','config':{'type':'text'}}"),
                    Cmd("{'cmd':'ShowKeyValuePanel','id':'P1','path':'Nothing'}"), "frames 2");
                Assert.Equal("Changed", GameObject.Find("w1").GetComponentInChildren<WidgetText>().text);
                Assert.Equal(new Color(1, 0, 0, 1), GameObject.Find("w2").GetComponentInChildren<WidgetImage>().color);
                Assert.True(s.Printed("widget go"));
                // The refusal counts either as a printed line or as a UI Text showing the same
                // message.
                Assert.True(s.Printed("[w1]已经存在不") || GameObject.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.text == "[w1]已经存在不"));
                Assert.True(DataInfoPanel.Instance.Root.activeSelf);
                // DestroyWidget removes w1's game object, so GameObject.Find no longer finds it.
                s.Do(Cmd("{'cmd':'DestroyWidget','name':'w1'}"), Cmd("{'cmd':'HideKeyValuePanel'}"), "frames 2");
                Assert.Null(GameObject.Find("w1"));
            }
        }

        // The delete key's DestroySelection on loft points: a point of a two-point line takes its line away, others go alone;
        // one undo brings the point and the line back.
        [Fact]
        public void DeleteKeyOnLoftPointsDestroysTwoPointLinesAndUndoes()
        {
            using (Session s = Editor())
            {
                s.Do(Cmd("[{'cmd':'CreateRoute','id':'r1','pID':'P1','path':['0,0,0','5,0,0'],'color':'1,0,0,1'},"
                    + "{'cmd':'CreatePipeLine','id':'p1','pID':'P1','path':['0,0,1','5,0,1','5,0,5'],'color':'0,1,0,1','secTp':'Circle'}]"), "frames 2");
                // a is the first point of the two-point line r1, and b is the middle point of the
                // three-point line p1. Deleting a takes r1 away, while deleting b leaves p1 with
                // two points.
                string a = Find<Loft>("r1").PipePoints[0].ID, b = Find<Loft>("p1").PipePoints[1].ID;
                s.Do(Cmd("{'cmd':'SelectList','oldObjList':[],'newObjList':['" + a + "','" + b + "']}"), "frames 1", "mouse 600 400", "key Delete", "frames 3");
                Assert.Null(Find<Loft>("r1"));
                Assert.Equal(2, Find<Loft>("p1").PipePoints.Count);
                // A single Ctrl+Z undoes the whole DestroySelection, restoring both the deleted
                // point and the removed line.
                s.Do("key LeftControl Z", "frames 3");
                Assert.Equal(3, Find<Loft>("p1").PipePoints.Count);
                Assert.NotNull(Find<Loft>("r1"));
            }
        }

        // A recovery step naming a module nobody registered still waits for the modules it does know.
        [Fact]
        public void SnapshotStepWithAnUnknownModuleWaitsForTheCamera()
        {
            using (Session s = Editor())
            {
                // The data is a list of steps, and this one names OrbitCamera together with the
                // unregistered Zzz. Two frames in, recovery is still waiting on the camera. After
                // three seconds it reports done, with the camera at 5,5,5.
                s.Do(Cmd("{'cmd':'SnapshotRecoverByData','data':[{'OrbitCamera':{'pos':'5 5 5','target':'0 0 0','ortho':false,'size':5},'Zzz':{}}]}"), "frames 2");
                Assert.False(SnapshotManager.Instance.IsRecoverOk());
                s.Do("wait 3");
                Assert.True(SnapshotManager.Instance.IsRecoverOk());
                Assert.True(Vector3.Distance(new Vector3(5, 5, 5), Camera.main.transform.position) < 0.01f);
            }
        }

        // J22: the way network's commands are run by their callers: dragging a selected way point moves it
        // (EditWayPointState, CmdMoveWayPoint), Ctrl+Z takes it back; a way point deleted with the Delete key leaves no
        // edge to it, so entering the building still works, and Ctrl+Z brings it back.
        [Fact]
        public void J22WayPointIsDraggedAndUndone()
        {
            // Starts from its own scene: a building B1 with floor F1, and three way points on P1.
            // Point 28 leads to 29, and 29 and 30 lead to each other.
            using (Session s = Play.Start())
            {
                s.Do("page SetSceneParam {\"id\":\"S1\",\"name\":\"demo\",\"userid\":\"user01\",\"stype\":\"mmd\",\"hostIP\":\"127.0.0.1\",\"language\":\"cn\"}",
                    "page EditScene {\"version\":\"0.3.3\",\"baseObjIdx\":\"40\",\"simplify\":\"true\",\"bIdList\":[],\"objects\":{\"W1\":{\"name\":\"World\","
                    + "\"bds\":{\"B1\":{\"name\":\"B\",\"vol\":\"6 3 6\",\"pos\":\"-10 0 0\",\"plans\":{\"F1\":{\"name\":\"1F\"}}}},\"plan\":{\"P1\":{\"name\":\"FloorPlan\","
                    + "\"wayPoints\":{\"28\":{\"name\":\"WP1\",\"pos\":\"1 0 2\",\"outPts\":[\"29\"],\"inPts\":[]},\"29\":{\"name\":\"WP2\",\"pos\":\"5 0 2\",\"outPts\":[\"30\"],\"inPts\":[\"28\",\"30\"]},"
                    + "\"30\":{\"name\":\"WP3\",\"pos\":\"5 0 6\",\"outPts\":[\"29\"],\"inPts\":[\"29\"]}}}}}}}",
                    "wait 3");
                WayPoint wp = Find<WayPoint>("28");
                Vector3 at = wp.transform.position;
                // WorldToScreenPoint counts y from the bottom, so each point is turned into the
                // player's click coordinates as Screen.height minus y. q is where the way point
                // would land after moving 3 units along x.
                Vector3 p = Camera.main.WorldToScreenPoint(at), q = Camera.main.WorldToScreenPoint(at + new Vector3(3, 0, 0));
                string from = (int)p.x + " " + (int)(Screen.height - p.y), to = (int)q.x + " " + (int)(Screen.height - q.y);
                // the way point's menu opens over its right side: take it at the left
                string left = (int)(p.x - 4) + " " + (int)(Screen.height - p.y), left2 = (int)(p.x - 5) + " " + (int)(Screen.height - p.y);
                // The click selects the point. The press is then made 4 pixels to its left, moved
                // one pixel further, and then to the target before release, after which the editor
                // is back in SelectState.
                s.Do("click " + from, "mouse " + left, "down", "mouse " + left2, "mouse " + to, "frames 2", "up", "frames 2");
                Assert.True(Vector3.Distance(at, wp.transform.position) > 1);
                Assert.True(StateManager.Instance.CompareCurState("SelectState"));
                s.Do("key LeftControl Z", "frames 2");
                Assert.True(Vector3.Distance(at, wp.transform.position) < 0.01f);

                Vector3 w3 = Camera.main.WorldToScreenPoint(Find<WayPoint>("30").transform.position);
                // Deleting 30 removes its edges from 29. 29's inPts loses 30, and its outPts,
                // which held only 30, becomes empty.
                s.Do("click " + (int)(w3.x - 4) + " " + (int)(Screen.height - w3.y), "key Delete", "frames 2");
                Assert.Null(Find<WayPoint>("30"));
                Assert.Equal(new[] { "28" }, Find<WayPoint>("29").inPts);
                Assert.Empty(Find<WayPoint>("29").outPts);
                // Selecting B1 shows its entry button. The last btn_Entry among the UI elements is
                // clicked at the centre of its rect, with y turned the same way as above.
                s.Do("cmd {\"cmd\":\"SelectList\",\"oldObjList\":[],\"newObjList\":[\"B1\"]}", "frames 3");
                Rect entry = Host.UIElements().Last(u => u.gameObject.name == "btn_Entry").screenRect;
                s.Do("click " + (int)entry.center.x + " " + (int)(Screen.height - entry.center.y), "wait 1");
                Assert.Equal("F1", FloorPlan.current.ID);
                // Two Ctrl+Z steps, with a wait between them, must both find something to undo.
                // Afterwards 29's edges to 30 are back in both of its lists.
                s.Do("key LeftControl Z", "wait 1", "key LeftControl Z", "frames 2");
                Assert.False(s.Printed("Can't Undo"));
                Assert.Equal(new[] { "28", "30" }, Find<WayPoint>("29").inPts);
                Assert.Equal(new[] { "30" }, Find<WayPoint>("29").outPts);
                Assert.False(s.Printed("exception"));
            }
        }

        // J28: the console (BackQuote) runs what is typed and keeps it in its history.
        [Fact]
        public void J28ConsoleRunsTypedCommands()
        {
            using (Session s = Editor())
            {
                // Each command is typed into the console field after clicking it, and Return runs
                // it. The field is clicked again before the second command.
                s.Do("key BackQuote", "frames 1", "click 640 700", "type {\"cmd\":\"DebugLog\",\"msg\":\"from console\"}", "key Return", "frames 2",
                    "click 640 700", "type {\"cmd\":\"CreateText3D\",\"id\":\"t1\",\"pID\":\"P1\",\"pos\":\"1,0,1\"}", "key Return", "frames 2");
                Assert.True(s.Printed("from console"));
                Assert.NotNull(Find<Text3D>("t1"));
                // Both typed commands are kept, so the history holds two entries.
                Assert.Equal(2, CmdConsolePanel.Instance.UsedCmds.Count);
            }
        }

        [Fact]
        public void J9ExportCommandsAnswerToTheirClassNames()
        {
            using (Session s = Editor())
            {
                // b1 is a building placed at 20,0,0. Each of the four export commands is reached
                // by its name, two of them writing to local files.
                s.Do(Cmd("{'cmd':'CreateBuilding','id':'b1','name':'B','vol':'10,3,10','pos':'20,0,0','rot':'0,0,0,1'}"), "frames 2",
                    Cmd("{'cmd':'ExportToDCVToLocalFile'}"), Cmd("{'cmd':'ExportOnlyBuildingsToDCVToLocalFile'}"),
                    Cmd("{'cmd':'ExportToDCV'}"), Cmd("{'cmd':'ExportOnlyBuildingsToDCV'}"), "frames 2");
                // No printed line may mention exception or start with error.
                Assert.DoesNotContain(s.Output, l => l.Contains("exception") || l.StartsWith("error"));
                // The exports must leave .json files in the Export folder under
                // Application.dataPath, and at least one of them must mention b1.
                string[] files = Directory.GetFiles(Path.Combine(Application.dataPath, "Export"), "*.json");
                Assert.NotEmpty(files);
                Assert.Contains(files, f => File.ReadAllText(f).Contains("b1"));
            }
        }
    }
}
