using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Dranonor.Player;
using UnityEngine;
using Xunit;

namespace Dranonor.Tests
{
    // J36: the context menu of each object type of tests/data/scene-full.json, shown for its selection; its fields typed and
    // its buttons clicked at their screen rects; the result checked on the objects, and undone where the command is undoable.
    public class MenuTests
    {
        const string Param = "page SetSceneParam {\"id\":\"S1\",\"name\":\"demo\",\"userid\":\"user01\",\"stype\":\"mmd\",\"hostIP\":\"127.0.0.1\",\"language\":\"cn\"}";

        /// <summary>
        /// CallerFilePath gives this source file's path at compile time, so the data is found
        /// beside it whatever the working directory. Lines are trimmed and joined so the JSON goes
        /// on one command line.
        /// </summary>
        static string Data(string name, [CallerFilePath] string src = "") =>
            string.Join("", File.ReadAllLines(Path.Combine(Path.GetDirectoryName(src), "data", name)).Select(l => l.Trim()));

        static T Find<T>(string id) where T : BaseObject => ObjectManager.Instance.FindObject<T>(id);

        // the editor on the full scene, inside the building "Office" (its menu's Entry), in the select state
        static Session Inside()
        {
            Session s = Play.Start();
            // with a camera (the catalogue's video probe) on the first floor
            string scene = Data("scene-full.json").Replace("\"41974EEFC2D14D02BB5E330286171C78\"]", "\"41974EEFC2D14D02BB5E330286171C78\",\"F6C4301A2D7E4FA0B1C2D3E4F5A6B701\"]")
                .Replace("\"plcs\":{\"20\"", "\"plcs\":{\"50\":{\"name\":\"Cam\",\"clsId\":25,\"pos\":\"5 2.5 3\",\"bIdx\":7},\"20\"");
            s.Do(Param, "page EditScene " + scene, "wait 5");
            Select(s, "2");
            Tap(s, "btn_Entry");
            s.Do("wait 1", "click 34 263", "frames 2");
            return s;
        }

        static void Select(Session s, params string[] ids)
        {
            // The old list is empty; three frames let the menu appear for the new selection.
            s.Do("cmd {\"cmd\":\"SelectList\",\"oldObjList\":[],\"newObjList\":[\"" + string.Join("\",\"", ids) + "\"]}", "frames 3");
        }

        // the mouse over a world point (a wall's or floor's menu shows where the mouse hits)
        static void Point(Session s, Vector3 world)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(world);
            // Truncated to whole pixels.
            s.Do("mouse " + (int)p.x + " " + (int)(Screen.height - p.y));
        }

        // clicks the shown MiniMenu control whose path ends with `path`
        static void Tap(Session s, string path)
        {
            // The leading "/" makes the match cover a whole name. Only the mini menu is searched,
            // since other panels may hold controls of the same name.
            Host.UIElement e = Host.UIElements().Last(u => Named(u.gameObject.transform).EndsWith("/" + path) && Named(u.gameObject.transform).Contains("MiniMenuPanel/"));
            Rect r = e.screenRect;
            s.Do("click " + (int)r.center.x + " " + (int)(Screen.height - r.center.y), "frames 1");
        }

        /// <summary>
        /// A null parent gives "", so every path starts with "/".
        /// </summary>
        static string Named(Transform t) => t == null ? "" : Named(t.parent) + "/" + t.name;

        // a field emptied with Backspace, then typed and ended with Return
        static void Type(Session s, string path, string text, int erase = 0)
        {
            Tap(s, path);
            // `erase` must equal the field's current length: "Office" takes 6 Backspaces before
            // "Lobby".
            for (int i = 0; i < erase; i++)
            {
                s.Do("key Backspace");
            }
            s.Do("type " + text, "key Return", "frames 1");
        }

        /// <summary>
        /// The first name after "MiniMenuPanel/" (14 characters) tells which menu is shown; null
        /// when none is.
        /// </summary>
        static string Menu() => Host.UIElements().Select(u => Named(u.gameObject.transform)).Where(n => n.Contains("MiniMenuPanel/")).Select(n => n.Substring(n.IndexOf("MiniMenuPanel/") + 14).Split('/')[0]).FirstOrDefault();

        // Building (name, length, a user id already taken refused, entry), group (user id, ungroup and undo), multi-selection
        // (sequential user ids; one already taken refuses all; group).
        [Fact]
        public void BuildingGroupAndMultiSelectionMenus()
        {
            Session s = Play.Start();
            using (s)
            {
                s.Do(Param, "page EditScene " + Data("scene-full.json"), "wait 5");
                Building office = Find<Building>("2");
                Select(s, "2");
                Assert.Equal("Build", Menu());
                Tap(s, "toggleParam");
                Type(s, "txt_name/input", "HQ", 6);
                Type(s, "txt_length/input", "12", 2);
                // desk-01 is already used in the scene, so the message is shown and the building
                // keeps no user id.
                Type(s, "txt_userID/input", "desk-01");
                Assert.Equal("HQ", office.name);
                Assert.Equal(12f, office.Volume.x);
                Assert.Equal("存在同名的UserID : desk-01", InfoPushPanel.Instance.info.text);
                Assert.True(string.IsNullOrEmpty(office.UserID));
                Tap(s, "toggleParam");
                Tap(s, "btn_Entry");
                s.Do("wait 1", "click 34 263", "frames 2");
                Assert.Same(office.planList[0], FloorPlan.current);

                PlacementGroup racks = Find<PlacementGroup>("21");
                Select(s, "21");
                Assert.Equal("PlacementGroup", Menu());
                Tap(s, "toggleParam");
                Type(s, "txt_userID/input", "G1");
                Assert.Equal("G1", racks.UserID);
                Tap(s, "btn_Ungroup");
                Assert.Null(Find<PlacementGroup>("21"));
                s.Do("key LeftControl Z", "frames 2");
                // The undo brings the group back with both its members.
                Assert.Equal(2, Find<PlacementGroup>("21").placementList.Count);

                Select(s, "21", "24");
                Assert.Equal("MuiltItem", Menu());
                Tap(s, "toggleParam");
                Type(s, "txt_userID/input", "desk-0");
                // desk-0 with start 1 makes desk-01 first, which is taken, so no id at all is
                // given.
                Type(s, "txt_userIDStart/input", "1", 1);
                Tap(s, "btn_OKClick");
                Assert.Equal("存在同名的UserID : desk-01", InfoPushPanel.Instance.info.text);
                Assert.True(string.IsNullOrEmpty(Find<PlacementGroup>("21").UserID));   // (the ungroup's undo makes the group anew)
                Tap(s, "toggleParam");
                Type(s, "txt_userID/input", "R");
                // "01" keeps its leading zero: the ids go R01, R02 in selection order.
                Type(s, "txt_userIDStart/input", "01", 1);
                Tap(s, "btn_OKClick");
                Assert.Equal("R01", Find<PlacementGroup>("21").UserID);
                Assert.Equal("R02", Find<Route>("24").UserID);
                Select(s, "20", "21");
                Tap(s, "btn_Group");
                Assert.Same(Find<Placement>("20").ParentObject, Find<PlacementGroup>("21").ParentObject);
            }
        }

        // Wall (height typed, pushed on closing and undone; add a corner), corner (remove between two walls; delete),
        // door (above floor beyond the wall refused, then set, opened, pushed and undone; copy; delete).
        [Fact]
        public void WallCornerAndDoorMenus()
        {
            using (Session s = Inside())
            {
                FloorPlan plan = FloorPlan.current;
                Wall north = Find<Wall>("10");
                // The mouse is put on the wall first, as its menu shows where the mouse hits.
                Point(s, north.GetCenter() + Vector3.up);
                Select(s, "10");
                Assert.Equal("Wall", Menu());
                Tap(s, "toggleParam");
                Type(s, "txt_wallH/input", "4", 4);
                Assert.Equal(4f, north.Height);
                Tap(s, "toggleParam");
                s.Do("key LeftControl Z", "frames 2");
                Assert.Equal(3f, north.Height);
                Point(s, north.GetCenter() + Vector3.up);
                Select(s, "10");
                Tap(s, "btn_Add");
                // Add splits the wall at a new corner: 4 walls become 5, and the corner's menu
                // shows.
                Assert.Equal(5, plan.wallList.Count);
                Assert.Equal("WallCorner", Menu());
                Tap(s, "btn_Remove");
                Assert.Equal(4, plan.wallList.Count);
                Select(s, "7");
                Tap(s, "btn_Delete");
                // Deleting corner 7 takes both its walls, 4 leaving 2; one Ctrl+Z restores them.
                Assert.Equal(2, plan.wallList.Count);
                Assert.Null(Find<Wall>("11"));
                s.Do("key LeftControl Z", "frames 2");
                Assert.Equal(4, plan.wallList.Count);

                DoorOrWindow door = Find<DoorOrWindow>("12");
                Select(s, "12");
                Assert.Equal("DoorOrWindow", Menu());
                Tap(s, "toggleParam");
                Type(s, "txt_above/input", "5", 4);
                s.Do("screen");
                // A height of 5 is refused with a printed message, and Suspend stays 0.
                Assert.True(s.Printed("错误数值，请输入正确数值！"));
                Assert.Equal(0f, door.Suspend);
                Type(s, "txt_above/input", "0.5", 1);
                Tap(s, "txt_open/onoff");
                Assert.Equal(0.5f, door.Suspend, 3);
                Assert.False(door.IsClosed);
                Tap(s, "toggleParam");
                // Height and open state were pushed together on closing, so one Ctrl+Z undoes
                // both.
                s.Do("key LeftControl Z", "frames 2");
                Assert.Equal(0f, door.Suspend, 3);
                Assert.True(door.IsClosed);
                Select(s, "12");
                Tap(s, "btn_Copy");
                Assert.Equal(3, Object.FindObjectsOfType<DoorOrWindow>().Length);
                // Copy leaves the editor placing the new door; the click at 34 263 leaves it.
                Assert.True(StateManager.Instance.CompareCurState("EditDoorOrWinState"));
                s.Do("click 34 263", "frames 2");
                Select(s, "12");
                Tap(s, "btn_Delete");
                Assert.Null(Find<DoorOrWindow>("12"));
            }
        }

        // Floor (texture width pushed and undone; a user id already taken refused; hide), ceiling, 3D text (text and size
        // pushed and undone), way point (a name already taken hinted, then renamed; delete), video probe (view angle, frustum).
        [Fact]
        public void FloorCeilingTextWayPointAndVideoMenus()
        {
            using (Session s = Inside())
            {
                Room room = Find<Room>("14");
                Floor floor = room.GetFloor();
                Point(s, room.Center);
                Select(s, floor.ID);
                Assert.Equal("Floor", Menu());
                Tap(s, "toggleParam");
                Type(s, "txt_texW/input", "2", 4);
                Type(s, "txt_userID/input", "desk-01");
                Assert.Equal(2f, floor.BlockSize.x);
                Assert.Equal("存在同名的UserID : desk-01", InfoPushPanel.Instance.info.text);
                Assert.True(string.IsNullOrEmpty(room.UserID));
                Tap(s, "toggleParam");
                s.Do("key LeftControl Z", "frames 2");
                // The undo restores the default texture width.
                Assert.Equal(Floor.DefaultBlockSize.x, floor.BlockSize.x);
                bool shown = floor.StateShow;
                Tap(s, "btn_Hide");
                Assert.NotEqual(shown, floor.StateShow);
                Ceiling ceiling = room.GetCeiling();
                Select(s, ceiling.ID);
                Assert.Equal("Ceiling", Menu());
                Tap(s, "toggleParam");
                Type(s, "txt_above/input", "2", 4);
                Assert.Equal(2f, ceiling.Height);

                Text3D sign = Find<Text3D>("27");
                Select(s, "27");
                Assert.Equal("Text3D", Menu());
                Tap(s, "toggleParam");
                Type(s, "txt_descrip/input", "Lobby", 6);
                Type(s, "txt_size/input", "60", 2);
                Assert.Equal("Lobby", sign.Text);
                Assert.Equal(60, sign.GetFontSize());
                Tap(s, "toggleParam");
                // Text and size were pushed together on closing, so one Ctrl+Z restores both.
                s.Do("key LeftControl Z", "frames 2");
                Assert.Equal("Office", sign.Text);
                Assert.Equal(40, sign.GetFontSize());

                WayPoint wp = Find<WayPoint>("28");
                Select(s, "28");
                Assert.Equal("WayPoint", Menu());
                Tap(s, "toggleRename");
                Type(s, "rename/InputField", "2", 1);
                Assert.Equal("WP", wp.name);   // renamed at each key: "WP", then "WP2" is taken
                Assert.NotNull(Host.UIElements().FirstOrDefault(u => u.gameObject.name == "Hints"));
                Type(s, "rename/InputField", "9", 1);
                Assert.Equal("WP9", wp.name);
                Tap(s, "btn_Delect");
                Assert.Null(Find<WayPoint>("28"));

                VideoProbe cam = Find<VideoProbe>("50");
                Select(s, "50");
                Assert.Equal("VideoProbe", Menu());
                Tap(s, "toggleVideo");
                Type(s, "txt_angle/input", "45", 5);
                Tap(s, "tgl_frustum");
                Assert.Equal(45f, cam.fieldOfView);
                Assert.False(cam.IsShowFrustumBody());
            }
        }

        // Route (a point deleted; the line deleted and undone), pipeline (section radius pushed on closing and undone), leak-water
        // line (a segment's alarm length: a non-number left alone, a number pushed and undone; then a route's menu stays its own).
        [Fact]
        public void RoutePipelineAndLeakLineMenus()
        {
            using (Session s = Inside())
            {
                Route route = Find<Route>("24");
                Select(s, route.PipePoints[1].ID);
                Assert.Equal("Loft", Menu());
                Tap(s, "btn_Delete");
                Assert.Equal(2, route.PipePoints.Count);
                Select(s, "24");
                Tap(s, "btn_Delete");
                Assert.Null(Find<Route>("24"));
                s.Do("key LeftControl Z", "frames 2");
                Assert.NotNull(Find<Route>("24"));

                PipeLine pipe = Find<PipeLine>("25");
                Select(s, "25");
                Assert.Equal("PipeLine", Menu());
                Tap(s, "toggleParam");
                Type(s, "txt_R/input", "0.3", 3);
                Assert.Equal(0.3f, pipe.SectionRadius, 3);
                Tap(s, "toggleParam");
                s.Do("key LeftControl Z", "frames 2");
                Assert.Equal(0.1f, pipe.SectionRadius, 3);

                LeakWaterLine leak = Find<LeakWaterLine>("26");
                Select(s, "26");
                Assert.Equal("Loft", Menu());
                leak.SelectSegment(1);   // (nothing in the program calls it: a click on a segment of the selected line would)
                s.Do("frames 3");
                Assert.Equal("LeakWaterLine", Menu());
                Tap(s, "toggleParam");
                // "x" is no number, so the segment keeps its alarm length of 4.
                Type(s, "txt_warmlen/input", "x", 4);
                Tap(s, "toggleParam");
                Assert.Equal(4f, leak.GetAlarmLengthBySegIndex(1));
                Tap(s, "toggleParam");
                Type(s, "txt_warmlen/input", "5", 4);
                Tap(s, "toggleParam");
                Assert.Equal(5f, leak.GetAlarmLengthBySegIndex(1));
                s.Do("key LeftControl Z", "frames 2");
                Assert.Equal(4f, leak.GetAlarmLengthBySegIndex(1));
                Select(s, "24");
                s.Do("frames 3");
                // Selecting a route after the segment shows its own menu again.
                Assert.Equal("Loft", Menu());
            }
        }
    }
}
