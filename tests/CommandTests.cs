/*
 * Scripts the editor through a Session as the page would: a test starts the player, sends a
 * scene-parameter message and an edit-scene message, waits, then feeds JSON command arrays and
 * checks the objects, buffers, selection and printed output that result. JSON is written with
 * single quotes that are swapped to double quotes before sending. Commands the UI builds in C# are
 * made by reflection when their classes are not public, and their results are read the same way.
 * Several tests execute commands through CommandManager, undo and redo them, then send back what
 * ToJson wrote as a page command. State lives in singletons (ObjectManager, CommandManager,
 * Selector, ModifierManager), so each assertion reads what the whole session left there.
 */
using System.Collections.Generic;
using System.Linq;
using Dranonor.Player;
using LitJson;
using UnityEngine;
using Xunit;

namespace Dranonor.Tests
{
    // J12-J20: JSON commands sent by the page (WebCall.SetCommand) in the editor.
    public class CommandTests
    {
        /// <summary>
        /// Sent first by every session, before the scene message, so the scene loads with these
        /// parameters.
        /// </summary>
        const string Param = "page SetSceneParam {\"id\":\"S1\",\"name\":\"demo\",\"userid\":\"user01\",\"stype\":\"mmd\",\"hostIP\":\"127.0.0.1\",\"language\":\"cn\"}";
        /// <summary>
        /// Builds world W1 with the single floor plan P1; later commands name 'P1' as pID and rely
        /// on it being FloorPlan.current. The viewer test swaps the verb to PreviewScene and keeps
        /// the rest.
        /// </summary>
        const string Scene = "page EditScene {\"version\":\"0.3.3\",\"baseObjIdx\":\"10\",\"simplify\":\"true\",\"bIdList\":[],\"objects\":{\"W1\":{\"name\":\"World\",\"plan\":{\"P1\":{\"name\":\"FloorPlan\"}}}}}";
        /// <summary>
        /// Bundle ids are opaque keys, compared only for equality with BundleId or passed on to the
        /// loader.
        /// </summary>
        const string Desk = "59AB3EF4D3AA4A739C0B7DA28BD71772", Rack = "3C5E1A7F0B2D4C6E8A9F1B3D5E7C9A01";
        /// <summary>
        /// The two wall ids fill the wall sides, and the two door ids are swapped on one door in
        /// the doors test.
        /// </summary>
        const string WhiteWall = "81FDB96B43D441C5B3C650BFA2B76CD4", BrickWall = "C3F10E2D9A4B4C7D8E0F1A2B3C4D5E01", Door = "A1D00C0B7E2F4A5B8C6D9E0F1A2B3C01", DoubleDoor = "A1D00C0B7E2F4A5B8C6D9E0F1A2B3C02";

        /// <summary>
        /// Every test but the viewer one starts here, so the scene exists before the test's own
        /// lines run.
        /// </summary>
        static Session Editor(params string[] lines)
        {
            Session s = Play.Start();
            // The scene must be loaded before the test's lines, since they refer to P1 and to the
            // current floor plan.
            s.Do(Param, Scene, "wait 3");
            s.Do(lines);
            return s;
        }

        /// <summary>
        /// Looks up by object id (p1, f1, w3), not by the uid that commands also accept; a missing
        /// id is asserted as null.
        /// </summary>
        static T Find<T>(string id) where T : BaseObject => ObjectManager.Instance.FindObject<T>(id);
        /// <summary>
        /// Every single quote becomes a double quote, so JSON values written through Q must not
        /// contain apostrophes.
        /// </summary>
        static string Q(string json) => json.Replace('\'', '"');
        /// <summary>
        /// "cmd " is the session verb that hands the rest of the line to the page command entry.
        /// </summary>
        static string Cmd(string json) => "cmd " + Q(json);
        /// <summary>
        /// Places p1 (uid desk1) at (1,0,1) with pos as an array, and p2 (uid rack1, name Rack) at
        /// (3,0,1) with pos as a string, so both formats run; later tests trace their positions
        /// from these two.
        /// </summary>
        static string TwoDesks => Cmd("[{'cmd':'CreatePlacement','id':'p1','uid':'desk1','bundleId':'" + Desk + "','pos':[1,0,1]},{'cmd':'CreatePlacement','id':'p2','uid':'rack1','bundleId':'" + Rack + "','pos':'3,0,1','name':'Rack'}]");
        /// <summary>
        /// Each spec splits on commas into start corner, end corner, start pos, end pos and wall
        /// id; the positions use spaces so they stay one field. The result is a closed 6 by 6
        /// square: w1 runs (0,0,0) to (6,0,0), w2 along x=6, w3 from (6,0,6) to (0,0,6), w4 along
        /// x=0, with corners c1 to c4 shared.
        /// </summary>
        static string Walls => Cmd("[" + string.Join(",", new[] { "c1,c2,0 0 0,6 0 0,w1", "c2,c3,6 0 0,6 0 6,w2", "c3,c4,6 0 6,0 0 6,w3", "c4,c1,0 0 6,0 0 0,w4" }.Select(w => w.Split(',')).Select(w =>
            "{'cmd':'CreateWall','sID':'" + w[0] + "','eID':'" + w[1] + "','sPos':'" + w[2] + "','ePos':'" + w[3] + "','pID':'P1','id':'" + w[4] + "','fit':true,'dcP':{'tp':'StraightManualWall','lbID':'" + WhiteWall + "','rbID':'" + WhiteWall + "'}}")) + "]");
        // commands the UI builds in C# (some classes are internal to the program)
        internal static BaseCommand New(string cls, params object[] args) => (BaseCommand)System.Activator.CreateInstance(typeof(BaseCommand).Assembly.GetType("Dranonor." + cls), args);
        /// <summary>
        /// GetResult is called by reflection because its return type differs per command; T must
        /// match what the command returns or the cast throws.
        /// </summary>
        static T Result<T>(BaseCommand cmd) => (T)cmd.GetType().GetMethod("GetResult").Invoke(cmd, null);
        /// <summary>
        /// Compares the distance between the two points against 0.01, so small float drift from
        /// moves and rotations passes.
        /// </summary>
        static void Near(Vector3 want, Vector3 got) => Assert.True((want - got).magnitude < 0.01f, want + " != " + got);
        /// <summary>
        /// Turns a world point into screen pixels and flips y as Screen.height - p.y, so y is
        /// counted from the top; the invariant culture keeps the decimal separator a dot whatever
        /// the machine locale.
        /// </summary>
        static string Click(Vector3 world) { Vector3 p = Camera.main.WorldToScreenPoint(world); return string.Format(System.Globalization.CultureInfo.InvariantCulture, "click {0:0.#} {1:0.#}", p.x, Screen.height - p.y); }

        // J12: an array runs in order; a Sleep holds its own task only, so a later page command runs meanwhile.
        [Fact]
        public void J12_ScriptArraysWaitOnSleepWhileOtherTasksRun()
        {
            // The first array prints "one" and then sleeps 1 inside its own task; three frames
            // later the second array starts, fails on NoSuchThing, and still prints "three" while
            // the first task sleeps, and "two" comes only after the sleep.
            using (var s = Editor(Cmd("[{'cmd':'DebugLog','msg':'one'},{'cmd':'Sleep','time':1},{'cmd':'DebugLog','msg':'two'}]"), "frames 3",
                Cmd("[{'cmd':'NoSuchThing'},{'cmd':'DebugLog','msg':'three'}]"), "wait 2"))
            {
                // Only the three marker lines are kept, so other log output in the session cannot
                // shift the order.
                List<string> lines = s.Output.Where(l => l == "one" || l == "two" || l == "three").ToList();
                Assert.Equal(new[] { "one", "three", "two" }, lines);
                // The lookup name is "Cmd" plus the JSON cmd value in the Dranonor namespace, and
                // that name appears in the error.
                Assert.True(s.Printed("RunJson Error: Dranonor.CmdNoSuchThing not found"));
            }
        }

        // J12: a failing command drops out of its task, the task goes on the next frame.
        [Fact]
        public void J12_AFailingCommandDoesNotStopTheRestOfItsTask()
        {
            // Bundle NOPE makes CreatePlacement throw NullReferenceException; the next entry still
            // prints "after", and no object is registered under p9.
            using (var s = Editor(Cmd("[{'cmd':'CreatePlacement','id':'p9','bundleId':'NOPE'},{'cmd':'DebugLog','msg':'after'}]"), "wait 1"))
            {
                Assert.True(s.Printed("NullReferenceException"));
                Assert.True(s.Printed("after"));
                Assert.Null(Find<Placement>("p9"));
            }
        }

        // J13: buffers, command sets (also keyed by an id with no object), events and the last-event buffer.
        [Fact]
        public void J13_BuffersCommandSetsAndEvents()
        {
            // SetValue then GetValue copy desk1's state into RunBuffer key st. Both objects join
            // group g, and Show reads that group from the buffer to hide both. A command set
            // registered on 'ghost', a uid with no object, still runs, and 'nobody' has none. The
            // click event is registered only on desk1, so firing it on rack1 prints nothing.
            using (var s = Editor(TwoDesks, "wait 2",
                Cmd("[{'cmd':'SetValue','uid':'desk1','path':'PropertyDict/state','value':'on'},{'cmd':'GetValue','uid':'desk1','path':'PropertyDict/state','toBuffer':{'ObjectManager':'RunBuffer/st'}}," +
                    "{'cmd':'AddObjectToGroup','uid':'desk1','groupName':'g'},{'cmd':'AddObjectToGroup','uid':'rack1','groupName':'g'},{'cmd':'Show','fromBuffer':{'ObjectGroup':'g'},'shown':false}," +
                    "{'cmd':'RegCmdSet','uid':'rack1','path':'onAlarm','cmds':[{'cmd':'DebugLog','msg':'rack alarm'}]},{'cmd':'RegCmdSet','uid':'ghost','path':'onAlarm','cmds':[{'cmd':'DebugLog','msg':'ghost alarm'}]}," +
                    "{'cmd':'RunCmdSet','uid':'rack1','path':'onAlarm'},{'cmd':'RunCmdSet','uid':'ghost','path':'onAlarm'},{'cmd':'RunCmdSet','uid':'nobody','path':'onAlarm'}," +
                    "{'cmd':'RegEvent','uid':'desk1','event':'click/h1','cmds':[{'cmd':'DebugLog','msg':'desk clicked'},{'cmd':'GetLastEventObj','toBuffer':{'ObjectManager':'RunBuffer/ev'}}]}," +
                    "{'cmd':'FireEvent','uid':'desk1','event':'click/h1'},{'cmd':'FireEvent','uid':'rack1','event':'click/h1'}]"), "wait 1"))
            {
                // A toBuffer target of 'ObjectManager':'RunBuffer/x' writes key x of this
                // dictionary.
                Dictionary<string, object> buffer = ObjectManager.Instance.RunBuffer;
                Assert.Equal("on", buffer["st"]);
                Assert.False(Find<Placement>("p1").IsShown);
                Assert.False(Find<Placement>("p2").IsShown);
                Assert.True(s.Printed("rack alarm"));
                Assert.True(s.Printed("ghost alarm"));
                // Two FireEvents run but only desk1 has the click/h1 handler, so the line appears
                // exactly once.
                Assert.Single(s.Output.Where(l => l == "desk clicked").ToList());
                // GetLastEventObj, run inside the handler, stores a List<BaseObject> whose first
                // item is the object the event fired on, p1.
                Assert.Same(Find<Placement>("p1"), ((List<BaseObject>)buffer["ev"])[0]);
            }
        }

        // J13: the last-event buffer takes a plain object after a placemark's event.
        [Fact]
        public void J13_LastEventBufferSwitchesKind()
        {
            // Two frames let the registration finish before the buffer is seeded below.
            using (var s = Editor(TwoDesks, "wait 2", Cmd("{'cmd':'RegEvent','uid':'rack1','event':'e','cmds':[{'cmd':'DebugLog','msg':'fired'}]}"), "frames 2"))
            {
                // Seeds lastEventObj with a list of a different element type, so firing must
                // replace the entry; afterwards it holds a List<BaseObject> with p2.
                ObjectManager.Instance.RunBuffer["lastEventObj"] = new List<Placemark> { null };
                s.Do(Cmd("{'cmd':'FireEvent','uid':'rack1','event':'e'}"), "frames 2");
                Assert.True(s.Printed("fired"));
                Assert.Same(Find<Placement>("p2"), ((List<BaseObject>)ObjectManager.Instance.RunBuffer["lastEventObj"])[0]);
            }
        }

        // J13: ConfigManager keyed by object id, class id, attribute, default; checked by class id inside AND.
        [Fact]
        public void J13_ConfigManagerLooksUpByObjectClassAndAttribute()
        {
            using (var s = Editor(TwoDesks, "wait 2"))
            {
                Placement desk = Find<Placement>("p1"), rack = Find<Placement>("p2");
                // A standalone manager named "test", filled only with the four registrations
                // below.
                ConfigManager config = new ConfigManager("test");
                // Registrations are keyed by a uid, a class id, a name=Rack attribute pair and the
                // "_default_" key.
                config.RegConfig("desk1", "color", "red");
                config.RegConfig(ObjectFactory.CLSID_PLACEMENT, "size", "big");
                config.RegConfig(new KeyValuePair<string, object>("name", "Rack"), "color", "blue");
                config.RegConfig("_default_", "color", "grey");
                Assert.Equal("red", config.GetConfigByRegCondition("desk1", "color"));
                Assert.Equal("big", config.GetConfigByRegCondition(ObjectFactory.CLSID_PLACEMENT, "size"));
                Assert.True(config.HasConfigByRegCondition(ObjectFactory.CLSID_PLACEMENT, "size"));
                // rack1 has no entry under its own uid; the Rack name pair that matches it is a
                // different key, so the exact-key check is false.
                Assert.False(config.HasConfigByRegCondition("rack1", "color"));
                // By object: desk1's uid gives red; the rack falls to its name attribute for blue
                // and to its class id for big; a null object gets the default grey.
                Assert.Equal("red", config.GetConfig(desk, "color"));
                Assert.Equal("blue", config.GetConfig(rack, "color"));
                Assert.Equal("big", config.GetConfig(rack, "size"));
                Assert.Equal("grey", config.GetConfig(null, "color"));
                Assert.True(ConfigManager.CheckCondition(rack, ObjectFactory.CLSID_PLACEMENT));
                // A list condition must match every item: the rack is a placement but is not
                // desk1, so false, while the desk passes both.
                Assert.False(ConfigManager.CheckCondition(rack, new List<object> { ObjectFactory.CLSID_PLACEMENT, "desk1" }));
                Assert.True(ConfigManager.CheckCondition(desk, new List<object> { ObjectFactory.CLSID_PLACEMENT, "desk1" }));
            }
        }

        // J14: buildings and floors, switch and clear a floor, a floor that doesn't exist, level navigation.
        [Fact]
        public void J14_BuildingsFloorsAndLevels()
        {
            // Building b1 at (10,0,0) gets floors f1 at height 0 and f2 at height 3, with p1 under
            // f1. SwitchFloorPlan swaps their heights, so f1 ends at offset 3 and f2 at 0. The
            // second array clears f1, which removes p1, skips the unknown floor 'nope', then
            // enters b1.
            using (var s = Editor(Cmd("[{'cmd':'CreateBuilding','id':'b1','name':'A','pos':'10,0,0'},{'cmd':'CreateFloorPlan','id':'f1','name':'1F','height':'0','bID':'b1'},{'cmd':'CreateFloorPlan','id':'f2','name':'2F','height':'3','bID':'b1'}," +
                "{'cmd':'CreatePlacement','id':'p1','parentId':'f1','bundleId':'" + Desk + "'},{'cmd':'SwitchFloorPlan','id1':'f1','id2':'f2'}]"), "wait 2", // floors made and switched in one array
                Cmd("[{'cmd':'ClearFloorPlan','id':'f1'},{'cmd':'ClearFloorPlan','id':'nope'},{'cmd':'LevelFromOutsideToInside','id':'b1'}]"), "wait 1"))
            {
                Building b1 = Find<Building>("b1");
                Assert.Equal("A", b1.name);
                Near(new Vector3(10, 0, 0), b1.transform.position);
                Assert.Equal(3f, Find<FloorPlan>("f1").Offset);
                Assert.Equal(0f, Find<FloorPlan>("f2").Offset);
                Assert.Null(Find<Placement>("p1"));
                Assert.Same(b1, Building.current);
                // Goes from whatever floor entering b1 made current to f1.
                s.Do(Cmd("{'cmd':'LevelChangeFloorPlan','sid':'" + FloorPlan.current.ID + "','tid':'f1'}"), "wait 1");
                Assert.Same(Find<FloorPlan>("f1"), FloorPlan.current);
                // With no arguments the level steps back out: no current building, and the current
                // plan is the world's own plan.
                s.Do(Cmd("{'cmd':'ChangeObjectLevel'}"), "wait 1");
                Assert.Null(Building.current);
                Assert.Same(World.current.plan, FloorPlan.current);
                // An unknown uid does not enter any building.
                s.Do(Cmd("{'cmd':'LevelFromOutsideToInside','uid':'nobody'}"), "wait 1");
                Assert.Null(Building.current);
                // Two frames let the flag change take effect before BuildingState is read.
                s.Do(Cmd("{'cmd':'EnableBuildingLevel','enable':false}"), "frames 2");
                Assert.False(BuildingState.Enabled);
            }
        }

        // J14: a floor copied as LevelPanel does it lands in the building it is meant for; undo and redo.
        [Fact]
        public void J14_CloneFloorPlanGoesUnderItsBuildingAndUndoes()
        {
            using (var s = Editor(Cmd("[{'cmd':'CreateBuilding','id':'b1'},{'cmd':'CreateFloorPlan','id':'f1','name':'1F','height':'0','bID':'b1'},{'cmd':'CreateBuilding','id':'b2'},{'cmd':'CreateFloorPlan','id':'f2','name':'1F','height':'0','bID':'b2'}]"), "wait 1"))
            {
                // Arguments are the target building b2, offset 3 and source floor f1; the copy
                // goes under b2, not under f1's own building b1.
                BaseCommand clone = New("CmdCloneFloorPlan", Find<Building>("b2"), 3f, Find<FloorPlan>("f1"));
                CommandManager.Instance.Execute(clone);
                // The id is kept because after undo Find returns null, and redo brings back an
                // object under the same id.
                FloorPlan copy = Result<FloorPlan>(clone);
                string id = copy.ID;
                Assert.Same(Find<Building>("b2"), copy.ParentObject);
                Assert.Equal(3f, copy.Offset);
                CommandManager.Instance.Undo();
                // Two frames pass after undo so the removal has taken effect before the lookup.
                s.Do("frames 2");
                Assert.Null(Find<FloorPlan>(id));
                CommandManager.Instance.Redo();
                Assert.Same(Find<Building>("b2"), Find<FloorPlan>(id).ParentObject);
            }
        }

        // J15: placements created, cloned from a memento (its colour kept), grouped and ungrouped; an unknown bundle is only logged.
        [Fact]
        public void J15_PlacementsCloneGroupUngroup()
        {
            // Clones p1 to p3 with a memento at (5,0,5) in red, then groups p1 and p2 under g1 at
            // (2,0,1).
            using (var s = Editor(TwoDesks, "wait 2",
                Cmd("{'cmd':'ClonePlacement','sID':'p1','dID':'p3','pID':'P1','bID':'" + Desk + "','name':'copy','mem':{'type':3,'id':'p1','pID':'P1','bID':'" + Desk + "','name':'copy','pos':'5 0 5','rot':'0 0 0 1','scl':'1 1 1','col':'1 0 0 1'}}"),
                Cmd("{'cmd':'Group','id':'g1','pID':'P1','pos':'2,0,1','rot':'0,0,0,1','chr':['p1','p2']}"), "wait 1"))
            {
                Assert.Equal("desk1", Find<Placement>("p1").UserID);
                Assert.Equal("Rack", Find<Placement>("p2").name);
                Placement copy = Find<Placement>("p3");
                Assert.Equal(Desk, copy.BundleId);
                Near(new Vector3(5, 0, 5), copy.transform.position);
                // Built directly from the copy p3 with a new position (7,0,5) and the current plan
                // as parent.
                CmdClonePlacement batch = new CmdClonePlacement(copy, new Vector3(7, 0, 5), Quaternion.identity, Vector3.one, FloorPlan.current);   // as BatchObjectState copies
                CommandManager.Instance.Execute(batch);
                // The written JSON is read back and given the id p5, so the page command creates
                // p5 and carries the memento colour (1,0,0,1) through.
                JsonData again = JsonMapper.ToObject(batch.ToJson());
                again["dID"] = "p5";
                // SaveSceneToLog prints the scene JSON; Last returns the latest printed line
                // containing "version", which the next check reads.
                s.Do("cmd " + again.ToJson(), Cmd("{'cmd':'SaveSceneToLog'}"), "frames 2");
                Assert.Equal(new Color(1, 0, 0, 1), Find<Placement>("p5").GetColor());
                Assert.Contains("\"name\":\"copy\",\"bIdx\":0,\"col\":\"1 0 0 1\"", s.Last("\"version\""));
                PlacementGroup group = Find<PlacementGroup>("g1");
                Assert.Same(group, Find<Placement>("p1").ParentObject);
                // p1's world (1,0,1) minus the group position (2,0,1) with identity rotation gives
                // local (-1,0,0).
                Near(new Vector3(-1, 0, 0), Find<Placement>("p1").transform.localPosition);
                // The group copy is placed from its memento at (2,0,6).
                s.Do(Cmd("{'cmd':'CloneGroup','sID':'g1','dID':'g2','mem':{'type':4,'id':'g1','pID':'P1','name':'grp','pos':'2 0 6','rot':'0 0 0 1','scl':'1 1 1'}}"), "frames 2");
                Near(new Vector3(2, 0, 6), Find<PlacementGroup>("g2").transform.position);
                // Ungrouping removes g1 and puts p2 back under P1 at its world position (3,0,1).
                s.Do(Cmd("{'cmd':'Ungroup','id':'g1','pID':'P1','pos':'2,0,1','rot':'0,0,0,1','scl':'1,1,1','chr':['p1','p2']}"), "wait 1");
                Assert.Null(Find<PlacementGroup>("g1"));
                Assert.Same(Find<FloorPlan>("P1"), Find<Placement>("p2").ParentObject);
                Near(new Vector3(3, 0, 1), Find<Placement>("p2").transform.position);
            }
        }

        // J15: what CreatePlacement writes (as DragPlacementState pushes it) runs again from JSON; undo/redo.
        [Fact]
        public void J15_CreatePlacementToJsonRunsAgainAndUndoes()
        {
            using (var s = Editor())
            {
                // Arguments: name, bundle, position (2,0,3), rotation, scale 2 and parent plan, in
                // the order the constructor takes them.
                BaseCommand create = New("CmdCreatePlacement", "Desk", Desk, new Vector3(2, 0, 3), Quaternion.identity, Vector3.one * 2, FloorPlan.current);
                CommandManager.Instance.Execute(create);
                string id = Result<Placement>(create).ID;
                // The JSON is taken before undo so it describes the placement as created.
                JsonData json = JsonMapper.ToObject(create.ToJson());
                CommandManager.Instance.Undo();
                s.Do("frames 2");
                Assert.Null(Find<Placement>(id));
                CommandManager.Instance.Redo();
                Assert.NotNull(Find<Placement>(id));
                // A new id keeps the page copy from clashing with the redone placement, which
                // still holds the first id.
                json["id"] = "again";
                s.Do("cmd " + json.ToJson(), "wait 1");
                Placement again = Find<Placement>("again");
                Assert.Equal(Desk, again.BundleId);
                Assert.Same(FloorPlan.current, again.ParentObject);
                Near(new Vector3(2, 0, 3), again.transform.position);
                Near(Vector3.one * 2, again.transform.localScale);
            }
        }

        // J15: a list copied as the selection menus do it; redo brings the same copies back from their mementos.
        [Fact]
        public void J15_CloneObjectListRedoRestoresTheCopies()
        {
            using (var s = Editor(TwoDesks, "wait 2"))
            {
                // The list is copied in one command; GetResultList returns the copies in input
                // order, so ids[0] is p1's copy and ids[1] is p2's.
                BaseCommand clone = New("CmdCloneObjectList", new List<BaseObject> { Find<Placement>("p1"), Find<Placement>("p2") });
                CommandManager.Instance.Execute(clone);
                List<BaseObject> copies = (List<BaseObject>)clone.GetType().GetMethod("GetResultList").Invoke(clone, null);
                string[] ids = copies.Select(c => c.ID).ToArray();
                Assert.Equal(2, ids.Length);
                // p1 is moved only after cloning; redo still puts its copy at (1,0,1), so the
                // copies come back from mementos taken at clone time, not from the sources as they
                // are now.
                Find<Placement>("p1").transform.position = new Vector3(9, 0, 9);
                CommandManager.Instance.Undo();
                s.Do("frames 2");
                Assert.All(ids, id => Assert.Null(Find<Placement>(id)));
                CommandManager.Instance.Redo();
                Assert.Equal("Rack", Find<Placement>(ids[1]).name);
                Near(new Vector3(1, 0, 1), Find<Placement>(ids[0]).transform.position);
                // ToJson writes the class name without its "Cmd" prefix.
                Assert.Equal("CloneObjectList", JsonMapper.ToObject(clone.ToJson())["cmd"].ToString());
            }
        }

        // J15: deploy mode in the viewer fills the catalogue with the bundles it is given that exist.
        [Fact]
        public void J15_DeployModeInTheViewer()
        {
            // Starts without Editor because the viewer needs PreviewScene instead of EditScene.
            using (var s = Play.Start())
            {
                // Deploy lists one known bundle and NOPE; after the screen step the output must
                // hold a catalogue tip and never NOPE, so the unknown bundle is left out without a
                // log line.
                s.Do(Param, Scene.Replace("page EditScene", "page PreviewScene"), "wait 3", Cmd("{'cmd':'Deploy','enable':true,'items':['" + Desk + "','NOPE']}"), "frames 2", "screen");
                Assert.True(DeployManager.Instance.IsDeploying);
                Assert.True(s.Printed("tip=\"办公桌\""));
                Assert.False(s.Printed("NOPE"));
                s.Do(Cmd("{'cmd':'Deploy','enable':false}"), "frames 2");
                Assert.False(DeployManager.Instance.IsDeploying);
            }
        }

        // J16: moves, rotations (Rotation1 with its old rotations), a local MoveTo that completes, attach/detach.
        [Fact]
        public void J16_TransformsAndMotion()
        {
            // MovePositon shifts both by (1,0,0): p1 to (2,0,1), p2 to (4,0,1). Rotation1 turns p1
            // 90 degrees about y through the origin, taking (2,0,1) to (1,0,-2). The local MoveTo
            // adds (0,0,2) to rack1, ending at (4,0,3), and "arrived" prints only after it
            // completes. The MoveTo on 'ghost' does not stop the array.
            using (var s = Editor(TwoDesks, "wait 2",
                Cmd("[{'cmd':'MovePositon','deltaPos':'1,0,0','objIDs':['p1','p2']},{'cmd':'Rotation1','angle':'90','anchor':'0,0,0','axis':'0,1,0','objIDs':['p1'],'oldPoss':['2,0,1'],'oldRots':['0,0,0,1']},{'cmd':'SetScale','uid':'rack1','scale':[2,2,2]}," +
                    "{'cmd':'MoveTo','uid':'rack1','pos':[0,0,2],'isLocal':true,'time':0.3},{'cmd':'DebugLog','msg':'arrived'},{'cmd':'MoveTo','uid':'ghost','pos':[0,0,0]},{'cmd':'AutoRotate','uid':'desk1','enable':true,'speed':30}]"), "wait 1"))
            {
                Assert.True(s.Printed("arrived"));
                Near(new Vector3(1, 0, -2), Find<Placement>("p1").transform.position);
                Near(new Vector3(4, 0, 3), Find<Placement>("p2").transform.position);
                Near(new Vector3(2, 2, 2), Find<Placement>("p2").transform.localScale);
                Assert.NotNull(Find<Placement>("p1").GetComponent<AutoRotate>());
                // Attach parents the target desk1 under the uid rack1, so p1 ends at (4,2,3),
                // rack1's (4,0,3) raised by 2.
                s.Do(Cmd("[{'cmd':'AutoRotate','uid':'desk1','enable':false},{'cmd':'Attach','uid':'rack1','target':'desk1','offset':[0,2,0],'rot':[0,0,0]}]"), "frames 2");
                Assert.Null(Find<Placement>("p1").GetComponent<AutoRotate>());
                Assert.Same(Find<Placement>("p2").transform, Find<Placement>("p1").transform.parent);
                Near(new Vector3(4, 2, 3), Find<Placement>("p1").transform.position);
                s.Do(Cmd("{'cmd':'Detach','uid':'rack1','target':'desk1'}"), "frames 2");
                // Detach gives p1 the same parent as p2 again.
                Assert.Same(Find<Placement>("p2").transform.parent, Find<Placement>("p1").transform.parent);
                s.Do(Cmd("[{'cmd':'MoveTo','uid':'desk1','target':'ghost'},{'cmd':'DebugLog','msg':'stayed'}]"), "wait 1"); // no such target: done where it is
                Assert.True(s.Printed("stayed"));
                // a path move with a delay holds the script until the object has gone along the path
                s.Do(Cmd("[{'cmd':'MovePath','uid':'desk1','pointPath':[[0,0,0],[3,0,0]],'time':0.3,'delay':0.5},{'cmd':'DebugLog','msg':'path walked'}]"), "frames 3");
                Assert.False(s.Printed("path walked"));
                s.Do("wait 1.5");
                Assert.True(s.Printed("path walked"));
                Near(new Vector3(3, 0, 0), Find<Placement>("p1").transform.position);
            }
        }

        // J12: what a command writes (ToJson) runs again from the page.
        [Fact]
        public void CommandsWrittenByToJsonRunAgain()
        {
            using (var s = Editor(TwoDesks, "wait 2"))
            {
                // Read fills commands from JSON without sending them, so Execute and UnExecute can
                // run directly before ToJson is sent.
                BaseCommand pick = Read("CmdSetPickEnable", "{'uid':'desk1','enable':false}"), move = Read("CmdSetPosition", "{'uid':'rack1','pos':'4,0,4'}"),
                    unselect = Read("CmdUnselectList", "{'uid':'desk1'}");
                pick.Execute();
                move.Execute();
                pick.UnExecute();
                move.UnExecute();
                // Both are selected first so that unselect.Execute has desk1 to drop, leaving p2.
                s.Do(Cmd("{'cmd':'SelectList','oldObjList':[],'newObjList':['p1','p2']}"), "frames 1");
                unselect.Execute();
                // Selection is reset to both, then the three written commands run from JSON: p1
                // loses picking, p2 moves to (4,0,4), and desk1 is unselected.
                s.Do(Cmd("{'cmd':'SelectList','oldObjList':[],'newObjList':['p1','p2']}"), "cmd " + pick.ToJson(), "cmd " + move.ToJson(), "cmd " + unselect.ToJson(), "frames 2");
                Assert.False(Find<Placement>("p1").PickEnabled);
                Near(new Vector3(4, 0, 4), Find<Placement>("p2").transform.position);
                Assert.Equal(new[] { "p2" }, Selector.Instance.SelectedList.Select(g => g.GetComponent<BaseObject>().ID));
            }
        }

        /// <summary>
        /// Builds the command through its parameterless constructor, then reads its fields with
        /// FromJson, using the same quote swap as Q.
        /// </summary>
        static BaseCommand Read(string cls, string json)
        {
            BaseCommand cmd = New(cls);
            cmd.FromJson(JsonMapper.ToObject(json.Replace('\'', '"')));
            return cmd;
        }

        // J17: show/hide, picking, transparency and colour modifiers; an unknown uid changes nothing.
        [Fact]
        public void J17_LookOfObjects()
        {
            // desk1 is hidden, made unpickable and flashed; rack1 gets 0.5 transparency on its
            // children too; the hide on 'ghost' changes nothing, and "looked" shows the array ran
            // to its end.
            using (var s = Editor(TwoDesks, "wait 2",
                Cmd("[{'cmd':'Show','uid':'desk1','shown':false},{'cmd':'SetPickEnable','uid':'desk1','enable':false},{'cmd':'SetTransparency','uid':'rack1','trans':0.5,'recursive':true}," +
                    "{'cmd':'ColorFlash','uid':'desk1','color':[1,0,0],'time':1},{'cmd':'Show','uid':'ghost','shown':false},{'cmd':'DebugLog','msg':'looked'}]"), "wait 1"))
            {
                Assert.True(s.Printed("looked"));
                Assert.False(Find<Placement>("p1").IsShown);
                Assert.False(Find<Placement>("p1").PickEnabled);
                Assert.True(Find<Placement>("p2").IsShown);
                // Modifier names are "matModifier_", the command class and the object id, so each
                // command's effect is found per object.
                Assert.NotNull(ModifierManager.Instance.FindModifier<MaterialModifier>("matModifier_CmdSetTransparency_p2"));
                Assert.NotNull(ModifierManager.Instance.FindModifier<MaterialModifier>("matModifier_CmdColorFlash_p1"));
                // Transparency 0 removes the modifier instead of keeping one at zero.
                s.Do(Cmd("[{'cmd':'Show','uid':'desk1','shown':true},{'cmd':'SetTransparency','uid':'rack1','trans':0,'recursive':true}]"), "frames 2");
                Assert.True(Find<Placement>("p1").IsShown);
                Assert.Null(ModifierManager.Instance.FindModifier<MaterialModifier>("matModifier_CmdSetTransparency_p2"));
                // Clicks the desk's position while it is shown again but unpickable, so it must
                // not be selected.
                s.Do(Click(new Vector3(1, 0.5f, 1)), "frames 2"); // the desk, pick disabled: the click goes through it
                Assert.DoesNotContain(Find<Placement>("p1").gameObject, Selector.Instance.SelectedList);
                // A click at (3,1,1) hits the rack at (3,0,1), which becomes the only selection.
                s.Do(Click(new Vector3(3, 1, 1)), "frames 2");
                Assert.Equal(new[] { Find<Placement>("p2").gameObject }, Selector.Instance.SelectedList);
                // FadeIn on a hidden object shows it again.
                s.Do(Cmd("[{'cmd':'Show','uid':'desk1','shown':false},{'cmd':'FadeIn','uid':'desk1','time':0.5}]"), "frames 2");
                Assert.True(Find<Placement>("p1").IsShown);
                // p3 shares uid rack1 with p2; after p2 is destroyed the uid still finds p3, which
                // is the one hidden.
                s.Do(Cmd("[{'cmd':'CreatePlacement','id':'p3','uid':'rack1','bundleId':'" + Rack + "'},{'cmd':'Destroy','id':'p2'},{'cmd':'Show','uid':'rack1','shown':false}]"), "frames 2"); // two of one uid, one destroyed: the other still answers
                Assert.False(Find<Placement>("p3").IsShown);
            }
        }

        // J18: four walls, a wall split by JSON alone, a side painted, an overlapping wall merged; undo of the split.
        [Fact]
        public void J18_WallsSplitPaintMerge()
        {
            // Splitting w3 at (3,0,6) replaces it with two walls and one new corner: 5 walls, 5
            // corners. The right side of w2 (rOrL true) is painted with the second wall id. The
            // split on 'nope' changes nothing.
            using (var s = Editor(Walls, "wait 1",
                Cmd("[{'cmd':'SplitWallByPosList','id':'w3','posList':['3,0,6']},{'cmd':'WallFillMaterial','id':'w2','nBID':'" + BrickWall + "','oBID':'" + WhiteWall + "','rOrL':true},{'cmd':'SplitWallByPosList','id':'nope','posList':['1,0,0']}]"), "wait 1"))
            {
                FloorPlan plan = Find<FloorPlan>("P1");
                Assert.Null(Find<Wall>("w3"));
                Assert.Equal(5, plan.wallList.Count);
                Assert.Equal(5, plan.cornerList.Count);
                Assert.Equal(BrickWall, Find<StraightManualWall>("w2").RightTextureBundleID);
                // w9 runs (1,0,0) to (8,0,0) over w1's 0 to 6; the merge removes both, and the
                // walls on z=0 cover 0 to 8, length 8 to two decimals.
                s.Do(Cmd("[{'cmd':'CreateWall','sID':'c9','eID':'c10','sPos':'1,0,0','ePos':'8,0,0','pID':'P1','id':'w9','fit':true,'dcP':{'tp':'StraightManualWall'}},{'cmd':'MergeOverlapWall_Ex','id':'w9'}]"), "wait 1");
                Assert.Null(Find<Wall>("w9"));
                Assert.Null(Find<Wall>("w1"));
                List<Wall> onX = plan.wallList.Where(w => w.StartCorner.Position.z == 0 && w.EndCorner.Position.z == 0).ToList();
                Assert.Equal(8f, onX.Sum(w => (w.StartCorner.Position - w.EndCorner.Position).magnitude), 2);
                // w11 runs along x=6 from z=-2 to 4 over w2's 0 to 6; after the merge the walls on
                // x=6 cover -2 to 6, again length 8.
                s.Do(Cmd("[{'cmd':'CreateWall','sID':'c11','eID':'c12','sPos':'6,0,-2','ePos':'6,0,4','pID':'P1','id':'w11','fit':true,'dcP':{'tp':'StraightManualWall'}},{'cmd':'MergeOverlapWalls_Ex','ids':['w11']}]"), "wait 1");
                Assert.Null(Find<Wall>("w11"));
                List<Wall> onSix = plan.wallList.Where(w => w.StartCorner.Position.x == 6 && w.EndCorner.Position.x == 6).ToList();
                Assert.Equal(8f, onSix.Sum(w => (w.StartCorner.Position - w.EndCorner.Position).magnitude), 2);
            }
        }

        // J18: a split and a delete as the wall states push them (CmdUtil), undone and redone.
        [Fact]
        public void J18_WallEditsPushedByTheStatesUndoAndRedo()
        {
            using (var s = Editor(Walls, "wait 1"))
            {
                FloorPlan plan = Find<FloorPlan>("P1");
                // CmdUtil pushes each edit as its own undo step: the split makes 5 walls and the
                // delete of w1 leaves 4.
                CmdUtil.SplitWallByPosCmd(Find<Wall>("w3"), new List<Vector3> { new Vector3(3, 0, 6) });
                CmdUtil.DestroyWallByCmd(Find<Wall>("w1"));
                s.Do("frames 2");
                Assert.Equal(4, plan.wallList.Count);
                Assert.Null(Find<Wall>("w3"));
                // Two undos reverse the delete and then the split, restoring w1 to w4 with w3
                // ending at c4 again.
                CommandManager.Instance.Undo();
                CommandManager.Instance.Undo();
                s.Do("frames 2");
                Assert.Equal(new[] { "w1", "w2", "w3", "w4" }, plan.wallList.Select(w => w.ID).OrderBy(i => i));
                Assert.Same(Find<WallCorner>("c4"), Find<Wall>("w3").EndCorner);
                // Redo reapplies only the split, since the delete was undone after it: w3 is gone
                // and there are 5 walls.
                CommandManager.Instance.Redo();
                s.Do("frames 2");
                Assert.Null(Find<Wall>("w3"));
                Assert.Equal(5, plan.wallList.Count);
            }
        }

        // J19: doors on a wall: create, clone, move, open, change (another model), destroy; a door that isn't there is only logged.
        [Fact]
        public void J19_DoorsAndWindows()
        {
            // Door d1 goes on w1 at (2,0,0); opening the unknown 'nope' is only logged. The next
            // array opens d1, clones it as d2, moves d2 along w1 by (2,0,0) to (4,0,0), and moves
            // d1 to w3.
            using (var s = Editor(Walls, "wait 1",
                Cmd("[{'cmd':'CreateDoorOrWin','id':'d1','name':'door','bID':'" + Door + "','pos':'2,0,0','wID':'w1'},{'cmd':'OpenOrCloseDoorOrWin','id':'nope','open':true}]"), "wait 1",
                Cmd("[{'cmd':'OpenOrCloseDoorOrWin','id':'d1','open':true},{'cmd':'CloneDoorOrWin','id':'d1','nID':'d2'},{'cmd':'MoveDoorOrWin','id':'d2','oWID':'w1','nWID':'w1','offset':'2,0,0'},{'cmd':'ChangeDoorOrWinParent','id':'d1','oWID':'w1','nWID':'w3'}]"), "wait 1"))
            {
                Assert.False(Find<DoorOrWindow>("d1").GetDecorateParam().IsClosed);
                Assert.Same(Find<Wall>("w3"), Find<DoorOrWindow>("d1").ParentObject);
                DoorOrWindow d2 = Find<DoorOrWindow>("d2");
                Assert.Same(Find<Wall>("w1"), d2.ParentObject);
                Near(new Vector3(4, 0, 0), d2.Position);
                s.Do(Cmd("{'cmd':'OpenOrCloseDoorOrWin','id':'d2','open':false}"), "frames 2");
                Assert.True(d2.GetDecorateParam().IsClosed);
                // The new bId swaps d2's model while d2 keeps its identity, so the reference still
                // works; the next move by -1 takes it from (4,0,0) to (3,0,0).
                s.Do(Cmd("{'cmd':'ChangeDoorOrWinParam','id':'d2','oParam':{},'nParam':{'bId':'" + DoubleDoor + "'}}"), "frames 2", Cmd("{'cmd':'MoveDoorOrWin','id':'d2','oWID':'w1','nWID':'w1','offset':'-1,0,0'}"), "frames 2");
                Assert.Equal(DoubleDoor, d2.BundleId);
                Assert.NotNull(d2.transform.Find("RealObject/Controller/LeftPiovt"));
                Near(new Vector3(3, 0, 0), d2.Position);
            }
        }

        // J20: a room from JSON, its title and floor material; GenerateAllRooms as CornerMenu pushes it: what it writes, undo.
        [Fact]
        public void J20_RoomsAndFloors()
        {
            // The room is built from a 3 by 3 point loop; tileW 1 and tileH 2 become the floor's
            // BlockSize (1,2).
            using (var s = Editor(Walls, "wait 1",
                Cmd("{'cmd':'CreateRoom','id':'r1','pID':'P1','texID':'D4A21F3E0B5C4D8E9F1A2B3C4D5E6F01','tileW':'1','tileH':'2','name':'Hall','data':{'build':'1','pts':['0,0,0','3,0,0','3,0,3','0,0,3'],'corners':[]}}"), "wait 1"))
            {
                Room room = Find<Room>("r1");
                // The floor's id is kept because FloorFillMaterial addresses the floor, not the
                // room.
                string floor = room.GetFloor().ID;
                Assert.Equal("D4A21F3E0B5C4D8E9F1A2B3C4D5E6F01", room.GetFloor().TextureBundleID);
                Assert.Equal(new Vector2(1, 2), room.GetFloor().BlockSize);
                // Renames the room, refills its floor, and skips the unknown room 'nope'.
                s.Do(Cmd("[{'cmd':'RoomParam','id':'r1','old':'Hall','new':'Office'},{'cmd':'FloorFillMaterial','id':'" + floor + "','new':'D4A21F3E0B5C4D8E9F1A2B3C4D5E6F02','old':'D4A21F3E0B5C4D8E9F1A2B3C4D5E6F01'},{'cmd':'RoomParam','id':'nope','old':'a','new':'b'}]"), "wait 1");
                Assert.Equal("Office", room.name);
                Assert.Equal("D4A21F3E0B5C4D8E9F1A2B3C4D5E6F02", room.GetFloor().TextureBundleID);
                CmdGenerateAllRooms generate = new CmdGenerateAllRooms(FloorPlan.current);
                CommandManager.Instance.Execute(generate);
                JsonData json = JsonMapper.ToObject(generate.ToJson());
                // The written JSON holds a "cmds" array; its last entry's own "cmds" starts with
                // the command for r1.
                Assert.Equal("r1", json["cmds"][json["cmds"].Count - 1]["cmds"][0]["id"].ToString());
                CommandManager.Instance.Undo();
                s.Do("frames 2");
                Assert.NotNull(Find<Room>("r1"));
                // The r => r filter drops room entries Unity treats as destroyed, so after undo
                // only r1 is left in the list.
                Assert.Equal(new[] { "r1" }, FloorPlan.current.roomList.Where(r => r).Select(r => r.ID));
                // a similar room's params, as GenerateAllRooms keeps them for the new room, carry its user id through JSON
                room = Find<Room>("r1");
                room.UserID = "hall-1";
                // Copying a room onto itself writes its params, user id hall-1 included, to JSON.
                string copied = new CmdRoomCopyParam(room, room).ToJson();
                room.UserID = "other";
                CmdRoomCopyParam copy = new CmdRoomCopyParam();
                // Built empty and filled from that JSON; Execute puts back hall-1 over "other".
                copy.FromJson(JsonMapper.ToObject(copied));
                copy.Execute();
                Assert.Equal("hall-1", room.UserID);
            }
        }
    }
}
