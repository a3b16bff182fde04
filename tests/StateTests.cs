using System.Linq;
using Dranonor.Player;
using UnityEngine;
using Xunit;

namespace Dranonor.Tests
{
    // J30-J34 and the camera: the editor's states run from the mouse and keys, results read from the scene and the selection.
    public class StateTests
    {
        /// <summary>
        /// The SetSceneParam page that comes before a scene page; its values only name the scene,
        /// user and host of this run.
        /// </summary>
        const string Param = "page SetSceneParam {\"id\":\"S1\",\"name\":\"demo\",\"userid\":\"user01\",\"stype\":\"mmd\",\"hostIP\":\"127.0.0.1\",\"language\":\"cn\"}";
        /// <summary>
        /// An EditScene page holding one world with one floor plan and no walls or objects, so
        /// every count below starts at zero.
        /// </summary>
        const string Empty = "page EditScene {\"version\":\"0.3.3\",\"baseObjIdx\":\"10\",\"simplify\":\"true\",\"bIdList\":[],\"objects\":{\"W1\":{\"name\":\"World\",\"plan\":{\"P1\":{\"name\":\"FloorPlan\"}}}}}";
        /// <summary>
        /// Tool box buttons at fixed player pixels, one column at x 34 and 39 px apart (302, 341,
        /// 380, 419); they depend on the player's fixed screen size.
        /// </summary>
        const string WallTool = "click 34 302", RectTool = "click 34 341", CornerTool = "click 34 380", DeleteTool = "click 34 419";

        // A fresh player: the brush a catalog click chose stays in static fields across scenes, as in Unity, so a new run starts with none.
        static Session Start()
        {
            // Both static brush ids are cleared in one chained assignment before the player
            // starts.
            Brush.WALL_PREFAB_BUNDLEID = Brush.WALL_MAT_BUNDLEID = null;
            return Play.Start();
        }

        // The editor on an empty plan, in the 2D (orthographic) view.
        static Session Edit2D()
        {
            Session s = Start();
            // "wait 3" lets the scene page load, "key Space" switches to 2D, and "frames 2" lets
            // the camera settle before WorldToScreenPoint is used.
            s.Do(Param, Empty, "wait 3", "key Space", "frames 2");
            return s;
        }

        // A world point on the floor as the player's screen point ("x y", y from the top).
        static string At(float x, float z)
        {
            // Unity's screen y runs from the bottom and the player's from the top, hence
            // Screen.height - p.y; e.g. p.y 200 on a 720 px screen gives 520.
            Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(x, 0, z));
            // Invariant culture keeps '.' as the decimal sign whatever the machine's locale, and
            // "0.#" keeps one decimal at most.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.#} {1:0.#}", p.x, Screen.height - p.y);
        }

        /// <summary>
        /// Button 0 sends a bare click; any other number is appended (1 right, 2 middle).
        /// </summary>
        static void Click(Session s, float x, float z, int button = 0)
        {
            s.Do("click " + At(x, z) + (button == 0 ? "" : " " + button));
        }


        /// <summary>
        /// Like At, for a point above the floor, such as one side of a wall in the 3D view.
        /// </summary>
        static string At3(float x, float y, float z)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(x, y, z));
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.#} {1:0.#}", p.x, Screen.height - p.y);
        }

        // The centre of the catalog's control drawn with this text or tooltip (a family or an item).
        static string Ctl(string textOrTip)
        {
            // Last takes the latest drawn match; if none is drawn it throws and the test fails
            // there.
            DrawnControl c = Host.DrawnControls.Last(d => d.Owner == "CatalogPanel" && (d.Text == textOrTip || d.Tooltip == textOrTip));
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.#} {1:0.#}", c.Rect.center.x, c.Rect.center.y);
        }

        /// <summary>
        /// Matches any owner's control by tooltip, for buttons outside the catalog.
        /// </summary>
        static string Tip(string tip)
        {
            DrawnControl c = Host.DrawnControls.Last(d => d.Tooltip == tip);
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.#} {1:0.#}", c.Rect.center.x, c.Rect.center.y);
        }

        // Clicks the catalog's tab (0 furniture, 1 building, 2 devices), its family and an item of it.
        static void Catalog(Session s, int tab, string family, string item)
        {
            // Tabs sit 56 px apart at x 1253: y 105, 161 and 217 for tabs 0, 1 and 2.
            s.Do("click 1253 " + (105 + tab * 56));
            // The family is clicked only when the item is not drawn yet.
            if (!Host.DrawnControls.Any(d => d.Tooltip == item))
            {
                s.Do("click " + Ctl(family));
            }
            s.Do("click " + Ctl(item));
        }

        /// <summary>
        /// Matches any owner's control by its text.
        /// </summary>
        static string Ctl2(string text)
        {
            DrawnControl c = Host.DrawnControls.Last(d => d.Text == text);
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.#} {1:0.#}", c.Rect.center.x, c.Rect.center.y);
        }

        // Drags SimpleHandle's handle (by its image) by the given pixels.
        static void Handle(Session s, string image, float dx, float dy)
        {
            // First throws when the handle is not drawn, e.g. with nothing selected.
            Rect r = Host.DrawnControls.First(d => d.Owner == "SimpleHandle" && d.Image == image).Rect;
            s.Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", r.center.x, r.center.y, r.center.x + dx, r.center.y + dy));
        }

        static string Saved()
        {
            return SceneLoader.Instance.SaveJson();
        }

        static FloorPlan Plan { get { return FloorPlan.current; } }

        /// <summary>
        /// A null state reads as "" so that asserts compare strings instead of throwing.
        /// </summary>
        static string CurState { get { return StateManager.Instance.CurState == null ? "" : StateManager.Instance.CurState.name; } }

        // a rectangle room from (-3,-2) to (3,2) with the rectangle tool, then back to SelectState
        static void Room(Session s)
        {
            // Two clicks give the opposite corners, so the room has four walls.
            s.Do(RectTool);
            Click(s, -3, -2);
            Click(s, 3, 2);
            s.Do("key Escape");
        }

        static WallCorner CornerAt(float x, float z)
        {
            // 0.05 m tolerance for corner positions after snapping.
            return Plan.cornerList.FirstOrDefault(c => (c.Position - new Vector3(x, 0, z)).magnitude < 0.05f);
        }

        [Fact]
        public void J31_WallsChainSplitInsertDeleteAndMove()
        {
            using (var s = Edit2D())
            {
                s.Do(WallTool);
                Assert.Equal("DrawNormalWallState", CurState);
                Click(s, -4, -3);
                Click(s, 4, -3);
                Click(s, 4, 3);
                Click(s, 0, 0, 1); // right click: the wall being drawn is dropped
                // Three clicks make two walls; the right click drops the third while it is still
                // being drawn.
                Assert.Equal(2, Plan.wallList.Count);
                Click(s, 0, 0, 1); // right click with nothing drawn: back to SelectState
                Assert.Equal("SelectState", CurState);
                s.Do(WallTool);
                Click(s, 0, -5);
                Click(s, 0, 0); // crosses the first wall at (0,-3)
                s.Do("key Escape");
                Assert.NotNull(CornerAt(0, -3));
                // The new wall (0,-5)-(0,0) and the first wall both split where they cross at
                // (0,-3): 2 walls become 3, and the new wall adds 2, giving 5.
                Assert.Equal(5, Plan.wallList.Count);
                s.Do(CornerTool);
                Click(s, 4, 0); // a corner into the east wall
                Assert.NotNull(CornerAt(4, 0));
                // A corner on the east wall splits it in two: 5 becomes 6.
                Assert.Equal(6, Plan.wallList.Count);
                s.Do(DeleteTool);
                Click(s, -6, 4); // outside any wall: nothing
                Assert.Equal(6, Plan.wallList.Count);
                // Only the clicked piece of the split wall is deleted: 6 becomes 5.
                Click(s, -2, -3); // the west part of the first wall
                Assert.Equal(5, Plan.wallList.Count);
                s.Do("key Escape");
                Click(s, 4, 1.5f); // select the upper east wall and drag it 1 m west (2D only)
                s.Do("drag " + At(4, 1.5f) + " " + At(3, 1.5f));
                Assert.Null(CornerAt(4, 3)); // moved from where the drag took it (its first step picks the wall up)
                // The corner is expected between x 3 and 3.5 rather than at exactly 3, since part
                // of the drag only picks the wall up.
                Assert.InRange(Plan.cornerList.Single(c => Mathf.Abs(c.Position.z - 3) < 0.05f).Position.x, 3f, 3.5f);
                Assert.Equal("SelectState", CurState);
            }
        }

        [Fact]
        public void J31_ShortWallIsDroppedShiftLocksTheAngleEndsSnapToCorners()
        {
            using (var s = Edit2D())
            {
                s.Do(WallTool);
                Click(s, -4, 0);
                // 0.4 m long, under the 0.7 m minimum.
                Click(s, -3.6f, 0); // shorter than 0.7 m: no wall
                s.Do("key Escape");
                Assert.Empty(Plan.wallList);
                s.Do(WallTool);
                Click(s, -4, 0);
                s.Do("keydown LeftShift");
                // atan(0.5 / 4) is about 7.1 degrees, so with Shift held the end becomes (0,0).
                Click(s, 0, 0.5f); // 7 degrees off: locked to the x axis
                s.Do("keyup LeftShift");
                Click(s, 0.1f, 3.1f); // near nothing
                Click(s, -3.9f, 0.1f); // near the first corner: snaps to it and closes the chain
                Assert.Equal(3, Plan.wallList.Count);
                Assert.NotNull(CornerAt(0, 0));
                // Three corners and three walls mean the last click reused the first corner and
                // did not add a new one.
                Assert.Equal(3, Plan.cornerList.Count);
                Assert.NotEmpty(Plan.roomList);
            }
        }

        [Fact]
        public void J32_WallsPaintedPerSideFloorFilledRouteAndLeakLineDrawn()
        {
            using (var s = Edit2D())
            {
                Room(s);
                s.Do("key Space"); // walls are painted in 3D
                Catalog(s, 1, "墙面", "砖墙");
                Assert.Equal("FillWallState", CurState);
                // z -2.05 lies just outside the south wall at z -2.
                s.Do("click " + At3(0.3f, 0.5f, -2.05f)); // the south wall's outer side: a plain wall takes the brick on both sides
                // Single fails unless exactly one wall is a StraightManualWall at this point.
                StraightManualWall south = Plan.wallList.OfType<StraightManualWall>().Single();
                s.Do("key Escape");
                Catalog(s, 1, "墙面", "白墙");
                s.Do("click " + At3(0.3f, 0.5f, -2.05f)); // white on the outer side only
                var para = (StraightWallDecorateParam)south.GetDecorateParam();
                // After the second paint the two sides hold different textures, and one of them
                // holds the white wall's id.
                Assert.NotEqual(para.LeftTexBundleID, para.RightTexBundleID);
                Assert.Contains("C3F10E2D9A4B4C7D8E0F1A2B3C4D5E01", new[] { para.LeftTexBundleID, para.RightTexBundleID });
                s.Do("key Escape");
                Catalog(s, 1, "地面", "木地板");
                Assert.Equal("FillFloorState", CurState);
                s.Do("click " + At(0, 0));
                // The floor's texture id has to show up in the saved scene.
                Assert.Contains("D4A21F3E0B5C4D8E9F1A2B3C4D5E6F01", Saved());
                // Back to 2D so that At works for the route points.
                s.Do("key Escape", "key Space");
                StateManager.Instance.ChangeState("DrawRouteState"); // no route in this catalog
                Click(s, -2, -1);
                Click(s, 0, -1);
                Click(s, 0, 1);
                // The right click adds no point: the route keeps the 3 left clicks.
                Click(s, 1, 1, 1); // right click ends the route at the last click
                StateManager.Instance.ChangeState("DrawLeakWaterLineState");
                Click(s, -2, 1);
                Click(s, -1, 1, 1); // one point only: no line
                Click(s, -2, 1);
                Click(s, -1, 1);
                Click(s, -1, 0, 1);
                s.Do("key Escape");
                // Single also shows that the one-point attempt left no line behind.
                Assert.Equal(3, World.current.GetComponentsInChildren<Route>().Single().PipePoints.Count);
                Assert.Equal(2, World.current.GetComponentsInChildren<LeakWaterLine>().Single().PipePoints.Count);
            }
        }

        [Fact]
        public void J33_ModelPlacedAndDraggedDoorPutOnAWall()
        {
            using (var s = Edit2D())
            {
                Room(s);
                // Tab 0's model is pressed and held, then released inside the room.
                s.Do("click 1253 105", "mouse " + Ctl("人物"), "down"); // a catalog model dragged into the room
                s.Do("mouse " + At(-1, 0), "mouse " + At(-1.5f, 0.5f), "up");
                Placement man = ObjectManager.Instance.FindAllObjectByType<Placement>().Single();
                Assert.Equal("SelectState", CurState);
                // Within 0.2 m of the release point (-1.5, 0.5).
                Assert.InRange(man.transform.position.x, -1.7f, -1.3f);
                s.Do("drag " + At(-1.5f, 0.5f) + " " + At(1, 0.5f)); // dragged with the mouse
                Assert.InRange(man.transform.position.x, 0.5f, 1.2f);
                Catalog(s, 1, "门", "单开门");
                Assert.Equal("CreateDoorOrWinState", CurState);
                // The mouse is first moved near the south wall, then onto it, and the click places
                // the door there.
                s.Do("mouse " + At(0, -1.9f), "mouse " + At(0, -2), "click " + At(0, -2));
                Assert.Single(ObjectManager.Instance.FindAllObjectByType<DoorOrWindow>());
                Vector3 at = man.transform.position;
                // After placing, the door is selected; the right click clears that selection, then
                // the left click selects the man.
                s.Do("key Escape", "click " + At(at.x, at.z) + " 1", "click " + At(at.x, at.z)); // right click clears the door's selection
                Assert.Equal(new[] { man.gameObject }, Selector.Instance.SelectedList);
                Quaternion rot = man.transform.rotation;
                // The handle is dragged 40 px to the right.
                Handle(s, "rot", 40, 0); // the selection's handle (2D) turns it
                Assert.True(Quaternion.Angle(rot, man.transform.rotation) > 5);
            }
        }

        [Fact]
        public void J33_RightClickWithNothingPlacedReturnsToSelectState()
        {
            using (var s = Edit2D())
            {
                // The flag is set before the model is picked so the batched placement path is the
                // one tested.
                BundleLibrary.Instance.FindBundleObj("064FC137AC6F41F1931788EF05FCC1C9").needBatch = true; // a model placed in batches
                s.Do("click 1253 105", "click " + Ctl("人物"));
                Assert.Equal("DragPlacementState", CurState);
                Click(s, 0, 0, 1);
                Assert.Equal("SelectState", CurState);
                Assert.Empty(World.current.GetComponentsInChildren<Placement>());
                s.Do("click 1253 105", "click " + Ctl("人物"));
                // Both clicks land at the same point.
                Click(s, 0, 0); // placed, then a left click where it stands: no copies, the model stays, no command left open
                Click(s, 0, 0);
                Assert.Equal("SelectState", CurState);
                Assert.True(World.current.GetComponentsInChildren<Placement>().Single().gameObject.activeSelf);
                Assert.True(CommandManager.Instance.IsCommitted());
                Assert.False(s.Printed("exception"));
            }
        }

        [Fact]
        public void J34_BuildingCreatedThenEnteredForBrowsingOnlyWhenEnabled()
        {
            using (var s = Start())
            {
                s.Do(Param, Empty, "wait 3");
                Catalog(s, 1, "楼宇", "楼宇");
                Assert.Equal("CreateBuildingState", CurState);
                s.Do("mouse " + At(1, 1), "click " + At(0, 0));
                Building b = World.current.buildingList.Single();
                Assert.Equal("SelectState", CurState);
                // Before EnableBuildingLevel, BuildingState is refused.
                StateManager.Instance.ChangeState("BuildingState", b.ID); // floors not browsable yet: back to the previous state, one state active
                Assert.Equal("SelectState", CurState);
                Assert.False(StateManager.Instance.GetState("BuildingState").gameObject.activeSelf);
                Assert.True(SelectState.Instance.gameObject.activeSelf);
                Vector3 camBefore = Camera.main.transform.position;
                s.Do("cmd {\"cmd\":\"EnableBuildingLevel\",\"enable\":\"true\"}", "cmd {\"cmd\":\"ChangeObjectLevel\",\"id\":\"" + b.ID + "\"}", "wait 1");
                Assert.Equal("BuildingState", CurState); // the building's floors are browsed, the camera fitted to it
                Assert.Same(b, Building.current);
                Assert.NotEqual(camBefore, Camera.main.transform.position);
                // The orbit target has to lie within 0.5 m of the building's bounds centre.
                Assert.True((OrbitCamera.Instance.target.position - b.GetBounds().center).magnitude < 0.5f);
                s.Do("key Escape");
                Assert.Equal("SelectState", CurState);
                Assert.Null(Building.current);
            }
        }

        [Fact]
        public void Camera_OrbitsPansZoomsWithTheMouseAndFitsTheSelection()
        {
            using (var s = Start())
            {
                s.Do(Param, Empty, "wait 3");
                OrbitCamera orbit = OrbitCamera.Instance;
                Quaternion rot = orbit.transform.rotation;
                // The drag moves 40 px and then another 40 px right and 20 px down.
                s.Do("mouse 500 400", "down 1", "mouse 540 400", "mouse 580 420", "up 1"); // right drag turns around the target
                Assert.NotEqual(rot, orbit.transform.rotation);
                Vector3 target = orbit.target.position;
                s.Do("mouse 500 400", "down 2", "mouse 540 400", "mouse 580 420", "up 2"); // middle drag pans
                Assert.NotEqual(target, orbit.target.position);
                float distance = orbit.distance;
                // Scrolling up moves the camera closer, so distance shrinks.
                s.Do("scroll 1");
                Assert.True(orbit.distance < distance);
                s.Do("key Space"); // 2D: orthographic, looking down
                Assert.True(Camera.main.orthographic);
                Room(s);
                // Selects the east wall at x 3.
                Click(s, 3, 0);
                s.Do("key F"); // fit the view to the selected wall
                // Only x and z are compared, since y is taken from the target itself.
                Assert.True((orbit.target.position - new Vector3(3, orbit.target.position.y, 0)).magnitude < 0.5f);
            }
        }

        [Fact]
        public void J34_ViewerPreviewsThenPrintScreenAndBackToItsSelectState()
        {
            using (var s = Start())
            {
                s.Do(Param, Empty.Replace("EditScene", "PreviewScene"), "wait 3");
                Assert.Equal("ViewScene", Application.loadedLevelName);
                Assert.Equal("PreviewState", CurState);
                s.Do("click " + Tip("进入截图界面"));
                Assert.Equal("PrintScreenState", CurState);
                s.Do("click " + Tip("取消照相")); // back to SelectState, which the viewer holds in its scene
                Assert.Equal("SelectState", CurState);
            }
        }

        [Fact]
        public void J31_DefaultWallFromTheCatalogDrawsWithTheToolBoxStage()
        {
            using (var s = Edit2D())
            {
                Catalog(s, 1, "墙面", "白墙"); // the default wall
                Assert.Equal("FillWallState", CurState);
                // Set directly, because the rectangle stage has no click in this test.
                ToolBoxPanel.Instance.CurrentStage = 2; // the tool box's rectangle stage (FillWallState starts at 0)
                s.Do("click " + At(-2, -2));
                Assert.Equal("DrawRectWallState", CurState);
                Click(s, 2, 1);
                // The rectangle (-2,-2) to (2,1) gives four walls.
                Assert.Equal(4, Plan.wallList.Count);
            }
        }

        [Fact]
        public void J34_BaseMapPanelHoldsTheStatesAndEntersSetMapInfoState()
        {
            using (var s = Start())
            {
                // The base map's image URL points at the session server's port.
                s.Do(Param, Empty, "wait 3", "page SetBaseMap http://127.0.0.1:" + s.Server.Port + "/userimage/user01/CustomTexture/wood.jpg", "wait 1");
                Assert.True(BaseMapPanel.Instance.gameObject.activeSelf);
                Assert.Equal("SelectState", CurState);
                // Centre of [80,215 120x30]: 80 + 60 = 140 and 215 + 15 = 230.
                s.Do("click 140 230"); // 比例与对齐 (scale and alignment of the map), drawn at [80,215 120x30]
                Assert.Equal("SetMapInfoState", CurState);
                s.Do("click " + Ctl2("返回参考图"));
                Assert.Equal("SelectState", CurState);
                s.Do("click 140 265"); // 测距: measuring holds the editor's states (BaseMapDistance.OnEnable)
                Assert.Null(StateManager.Instance.CurState);
                Assert.False(Selector.Instance.enabled);
                Vector2 size = BaseMapPanel.Instance.GetSize();
                s.Do("click 640 635", "click 640 635", "type 5000", "click " + Ctl2("确认")); // a line of no length (a double click into the length's field), confirmed: the map keeps its size
                Assert.Equal(size, BaseMapPanel.Instance.GetSize());
                s.Do("click " + Ctl2("返回")); // the measuring tool's back button shows the panel again
                s.Do("click 140 335"); // 关闭: closing the panel gives the states back (OnDisable)
                Assert.Equal("SelectState", CurState);
                Assert.True(Selector.Instance.enabled);
            }
        }

        [Fact]
        public void J30_ClickCtrlRectangleAndDeleteSelectWalls()
        {
            using (var s = Edit2D())
            {
                Room(s);
                Assert.Equal("SelectState", CurState);
                Assert.Equal(4, Plan.wallList.Count);
                // The south wall lies at z -2 and the east wall at x 3, taken from the room drawn
                // from (-3,-2) to (3,2).
                Wall south = Plan.wallList.First(w => Mathf.Abs(w.transform.position.z + 2) < 0.1f);
                Wall east = Plan.wallList.First(w => Mathf.Abs(w.transform.position.x - 3) < 0.1f);
                // A DebugLog command bound to the south wall's click; it is checked by its printed
                // text.
                s.Do("cmd {\"cmd\":\"RegEvent\",\"id\":\"" + south.ID + "\",\"event\":\"ClickObject\",\"cmds\":[{\"cmd\":\"DebugLog\",\"msg\":\"south clicked\"}]}");
                Click(s, 0, -2);
                Assert.Equal(new[] { south.gameObject }, Selector.Instance.SelectedList);
                // The single click is checked only after the wait.
                s.Do("wait 0.5"); // PickManager fires a single click once the double-click time is past
                Assert.True(s.Printed("south clicked"));
                s.Do("keydown LeftControl");
                Click(s, 3, 0);
                s.Do("keyup LeftControl");
                Assert.Equal(2, Selector.Instance.SelectedList.Count);
                Assert.Contains(east.gameObject, Selector.Instance.SelectedList);
                Click(s, -4.5f, 3); // nothing there
                Assert.Empty(Selector.Instance.SelectedList);
                // The box covers x 2.5 to 4 and z -1 to 1: it holds the east wall at x 3 and
                // misses the south wall at z -2.
                s.Do("drag " + At(4, -1) + " " + At(2.5f, 1)); // from outside, a rectangle around the east wall's middle
                Assert.Contains(east.gameObject, Selector.Instance.SelectedList);
                Assert.DoesNotContain(south.gameObject, Selector.Instance.SelectedList);
                s.Do("keydown LeftControl");
                Click(s, 0, -2);
                s.Do("keyup LeftControl");
                Room room = Plan.roomList.Single(r => r.ShouldBuild);
                s.Do("key Delete"); // two walls of the room together: the room goes with them, and undo brings all back
                Assert.Equal(2, Plan.wallList.Count);
                // Unity's == counts a destroyed object as null.
                Assert.True(east == null);
                Assert.DoesNotContain(Plan.roomList, r => r.ShouldBuild);
                s.Do("key LeftControl Z");
                Assert.Equal(4, Plan.wallList.Count);
                // Undo has to bring the room back with its old ID, not a new room.
                Assert.Equal(room.ID, Plan.roomList.Single(r => r.ShouldBuild).ID);
                s.Do("key LeftControl Y");
                Assert.Equal(2, Plan.wallList.Count);
                Assert.DoesNotContain(Plan.roomList, r => r.ShouldBuild);
                Assert.False(s.Printed("exception") || s.Printed("error:"));
            }
        }
    }
}
