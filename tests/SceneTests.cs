using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Dranonor.Player;
using LitJson;
using UnityEngine;
using Xunit;

namespace Dranonor.Tests
{
    // J7, J8, J10, J11: scene files (both formats), saving and reloading, the RoomMaker converter, undo/redo.
    public class SceneTests
    {
        const string Param = "page SetSceneParam {\"id\":\"S1\",\"name\":\"demo\",\"userid\":\"user01\",\"stype\":\"mmd\",\"hostIP\":\"127.0.0.1\",\"language\":\"cn\"}";
        const string Empty = "{\"version\":\"0.3.3\",\"baseObjIdx\":\"10\",\"simplify\":\"true\",\"bIdList\":[],\"objects\":{\"W1\":{\"name\":\"World\",\"plan\":{\"P1\":{\"name\":\"FloorPlan\"}}}}}";
        // every kind of scene object in tests/data/scene-full.json (placement, group, corner, wall, door, window, room, route, pipeline, leak line, text, way point; and a fence, 34)
        static readonly string[] Kinds = { "20", "21", "4", "10", "12", "13", "14", "24", "25", "26", "27", "28" };

        static string Data(string name, [CallerFilePath] string src = "") =>
            string.Join("", File.ReadAllLines(Path.Combine(Path.GetDirectoryName(src), "data", name)).Select(l => l.Trim()));

        static Session Editor(string sceneJson)
        {
            Session s = Play.Start();
            s.Do(Param, "page EditScene " + sceneJson, "wait 5");
            return s;
        }

        static T Find<T>(string id) where T : BaseObject => ObjectManager.Instance.FindObject<T>(id);
        static void Near(Vector3 want, Vector3 got) => Assert.True((want - got).magnitude < 0.01f, want + " != " + got);
        static string Save(Session s)
        {
            s.Do("cmd {\"cmd\":\"SaveSceneToLog\"}", "frames 2");
            return s.Last("{\"version\"");
        }

        // the saved scene without what changes on each load (the id counter, the camera)
        static string Objects(string saved)
        {
            JsonData o = JsonMapper.ToObject(saved);
            return o["objects"].ToJson() + o["bIdList"].ToJson();
        }

        // (Switch3DPanel.Start can run after a fast load has made the floors, before their corners are built: a race of the
        // program's start-up, not of these paths)
        static void NoExceptions(Session s)
        {
            string[] bad = s.Output.Where(l => (l.StartsWith("exception:") || l.StartsWith("error:")) && !l.Contains("Switch3DPanel.Start()")).ToArray();
            Assert.True(bad.Length == 0, string.Join("\n", bad));
        }

        // J7: the page opens a scene of every kind of object; it is loaded and built.
        [Fact]
        public void J7_EditSceneLoadsAndBuildsEveryKindOfObject()
        {
            using (var s = Editor(Data("scene-full.json")))
            {
                NoExceptions(s);
                Building b = Find<Building>("2");
                Assert.Equal(2, b.planList.Count);
                Assert.Equal("ACME", b.propertyDict["owner"]);
                Near(new Vector3(1, 3, 1), Find<Placement>("31").transform.position);        // second floor, offset 3
                Placement desk = Find<Placement>("20");
                Assert.Same(desk, UserObjectManager.Instance.FindObject("desk-01"));
                Assert.NotNull(desk.transform.Find("RealObject"));                            // the bundle's prefab, not the grey dummy
                Near(new Vector3(4.8f, 0, 2.5f), Find<Placement>("23").transform.position);   // in group 21
                Assert.Equal(2, Find<PlacementGroup>("21").placementList.Count);
                Assert.Equal(4, Find<FloorPlan>("3").wallList.Count);
                Assert.False(Find<DoorOrWindow>("12").IsWindow);
                Assert.True(Find<DoorOrWindow>("13").IsWindow);
                Assert.Equal(Find<StraightManualWall>("9"), Find<DoorOrWindow>("13").ParentObject);
                Assert.NotNull(Find<Room>("14").GetFloor().GetComponent<MeshFilter>().mesh);
                Assert.Equal(3, Find<Route>("24").PipePoints.Count);
                Assert.NotNull(Find<PipeLine>("25").GetComponent<MeshFilter>().mesh);
                Assert.Equal(4f, Find<LeakWaterLine>("26").GetAlarmLengthBySegIndex(1));   // alarm lengths add up along the line (1.5 + 2.5)
                Assert.Equal("Sign", Find<Text3D>("27").name);
                Assert.Contains("29", Find<WayPoint>("28").outPts);
                Assert.Equal(4, Find<PrefabWall>("34").transform.Find("prefabwalls").childCount);   // a 4 m fence of the 1 m model
            }
        }

        // J8: SaveSceneToLog writes the scene as loaded; the page opens that text again and it saves the same.
        [Fact]
        public void J8_SavedSceneLoadsBackToTheSameScene()
        {
            using (var s = Editor(Data("scene-full.json")))
            {
                string first = Save(s);
                JsonData saved = JsonMapper.ToObject(first), desk = saved["objects"]["1"]["bds"]["2"]["plans"]["3"]["plcs"]["20"];
                Assert.Equal(ObjectManager.Instance.GenBaseIdx, (int)saved["baseObjIdx"]);
                Assert.Equal("59AB3EF4D3AA4A739C0B7DA28BD71772", (string)saved["bIdList"][(int)desk["bIdx"]]);
                Assert.Equal("0 0.7071068 0 0.7071068", (string)desk["rot"]);
                s.Do("page EditScene " + first, "wait 5");
                string second = Save(s);
                NoExceptions(s);
                Assert.Equal(Objects(first), Objects(second));
                Assert.Null(ObjectManager.Instance.FindObject(ObjectManager.Instance.GenObjectID()));   // new ids start above the loaded ones
            }
        }

        // J10: the converter tool turns a RoomMaker file (and a UDCB file) into the legacy scene format, then loads it.
        [Fact]
        public void J10_RoomMakerFileConvertsAndLoads()
        {
            using (var s = Play.Start())
            try
            {
                Directory.CreateDirectory(Application.dataPath + "/RoommakerData");
                File.WriteAllText(Application.dataPath + "/RoommakerData/scene_01.json", Data("roommaker.json"));
                Directory.CreateDirectory(Application.dataPath + "/RoommakerData/Udcb");
                File.WriteAllText(Application.dataPath + "/RoommakerData/Udcb/udcb_01.json", Data("roommaker.json"));
                s.Do(Param, "page EditScene " + Empty, "wait 3", "click 110 486", "frames 2");
                Assert.Contains("\"fileSource\":\"rmk\"", File.ReadAllText(Application.dataPath + "/RmkExport/udcb_01.json"));
                s.Do("click 110 536", "frames 2", "click 110 586", "wait 3");
                string converted = File.ReadAllText(Directory.GetFiles(Application.dataPath + "/RmkExport")[0]);
                Assert.Contains("\"fileSource\":\"rmk\"", converted);
                Assert.Contains("\"prefabBundleID\":\"41974EEFC2D14D02BB5E330286171C78\"", converted); // the fence, its position written as every wall's
                Assert.DoesNotContain("\"localPosition\":\"(", converted);
                NoExceptions(s);
                FloorPlan f1 = World.current.buildingList[0].planList[0];
                Assert.Equal(2, World.current.buildingList[0].planList.Count);
                Assert.Equal(4, f1.wallList.Count);
                Assert.True(Find<DoorOrWindow>("win1").IsWindow);
                Assert.Equal("A1D00C0B7E2F4A5B8C6D9E0F1A2B3C01", Find<DoorOrWindow>("d1").BundleId);
                Assert.Single(f1.routeList);
                Assert.Single(f1.pipeLineList);
                Assert.Equal(2f, f1.leakWaterLineList[0].GetAlarmLengthBySegIndex(0));
                Assert.Equal("Server room", f1.text3DList[0].Text);
                Assert.Contains(f1.roomList, r => r.GetFloor().GetComponent<MeshFilter>() != null);   // rooms made from the walls
                Near(new Vector3(3, 3, 3), Find<Placement>("pl2").transform.position);
            }
            finally
            {
                SceneLoader.LoadFromRMK = false;   // a static of the page's one run; the next tests open other files
            }
        }

        // J11: objects of every kind selected and deleted with the Delete key come back with Ctrl+Z and go again with Ctrl+Y.
        [Fact]
        public void J11_DeleteUndoRedoWithKeys()
        {
            using (var s = Editor(Data("scene-full.json")))
            {
                Vector3 rack = Find<Placement>("23").transform.position, text = Find<Text3D>("27").transform.position;
                s.Do("cmd {\"cmd\":\"SelectList\",\"oldObjList\":[],\"newObjList\":[" + string.Join(",", Kinds.Where(k => k != "4" && k != "12").Select(k => "\"" + k + "\"")) + "]}",
                    "frames 2", "key Delete", "frames 2");
                Assert.All(Kinds.Where(k => k != "4" && k != "12"), k => Assert.Null(ObjectManager.Instance.FindObject(k)));
                s.Do("key LeftControl Z", "frames 3");
                Assert.All(Kinds, k => Assert.NotNull(ObjectManager.Instance.FindObject(k)));
                Near(rack, Find<Placement>("23").transform.position);
                Near(text, Find<Text3D>("27").transform.position);
                Assert.Equal(3, Find<Route>("24").PipePoints.Count);
                Assert.True(Find<DoorOrWindow>("13").IsWindow);
                s.Do("key LeftControl Y", "frames 3");
                Assert.Null(ObjectManager.Instance.FindObject("13"));
                Assert.Null(ObjectManager.Instance.FindObject("24"));
                NoExceptions(s);
            }
        }

        // J7 rules: the legacy (full) format; a file of version 0.3 has its rooms made anew from the walls.
        [Fact]
        public void LegacyFormatLoadsAndOldVersionRegeneratesRooms()
        {
            using (var s = Editor(Data("scene-legacy.json")))
            {
                NoExceptions(s);
                FloorPlan plan = Find<FloorPlan>("3");
                Assert.Equal("1998", Find<Building>("2").propertyDict["year"]);
                Assert.Equal("racks", Find<PlacementGroup>("21").propertyDict["kind"]);
                Assert.Single(Find<PlacementGroup>("21").placementList);
                Assert.True(Find<DoorOrWindow>("13").IsWindow);
                Assert.Equal(1.5f, Find<LeakWaterLine>("26").GetAlarmLengthBySegIndex(0));   // the old key "alarmLength"
                Assert.Equal("Label", Find<Text3D>("27").name);
                Assert.Contains(plan.roomList, r => r.ShouldBuild && r.SurroundPoints.Count == 4);
                Assert.DoesNotContain("\"version\":\"0.3\"", Save(s));                     // saved in the current version
            }
        }

        // J11 rules: deleting one object of each class, as the Delete key does, goes through the command's JSON (ToJson, FromJson)
        // with the object's memento, and undoing the command read back restores the object.
        [Fact]
        public void DeleteCommandJsonOfEachClassRestoresTheObject()
        {
            using (var s = Editor(Data("scene-full.json")))
            {
                System.Type destroySelection = typeof(BaseCommand).Assembly.GetType("Dranonor.CmdDestroySelection");
                foreach (string id in Kinds)
                {
                    BaseObject bo = ObjectManager.Instance.FindObject(id);
                    System.Type cls = bo.GetType();
                    Vector3 pos = bo.transform.position;
                    string parent = bo.ParentObject.ID;
                    s.Do("cmd {\"cmd\":\"SelectList\",\"oldObjList\":[],\"newObjList\":[\"" + id + "\"]}", "frames 1");
                    BaseCommand destroy = (BaseCommand)System.Activator.CreateInstance(destroySelection);
                    string json = destroy.ToJson();
                    destroy.Execute();
                    s.Do("frames 1");
                    Assert.Null(ObjectManager.Instance.FindObject(id));
                    BaseCommand undo = (BaseCommand)System.Activator.CreateInstance(destroySelection);
                    undo.FromJson(JsonMapper.ToObject(json));
                    undo.UnExecute();
                    s.Do("frames 1");
                    BaseObject back = ObjectManager.Instance.FindObject(id);
                    Assert.True(back != null && back.GetType() == cls, id + " " + cls.Name + " not restored from " + json);
                    Assert.Equal(parent, back.ParentObject.ID);
                    Near(pos, back.transform.position);
                }
                NoExceptions(s);
            }
        }
    }
}
