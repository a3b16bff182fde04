/*
 * Drives editing tools by hand in the plan view: each test loads an empty scene, presses Space,
 * then picks catalogue items and clicks or drags at screen points projected from world
 * coordinates. Helpers turn world (x, z) into session coordinates through Camera.main, find
 * catalogue and handle controls among Host.DrawnControls by owner and tooltip or image, and read
 * the current state's name. Assertions inspect shared singletons (StateManager, ObjectManager,
 * Selector, WayPointManager) after each batch of commands; as At projects with whatever camera is
 * current, points must be computed after any view switch.
 */
using System.Globalization;
using System.Linq;
using Dranonor.Player;
using UnityEngine;
using Xunit;

namespace Dranonor.Tests
{
    // J32/J33 by hand, the rest: pipelines, route colours, custom textures, batch copies, 3D text, way points,
    // SimpleHandle, doors moved; all from the catalogue and the mouse as the user does them.
    public class HandTests
    {
        const string Param = "page SetSceneParam {\"id\":\"S1\",\"name\":\"demo\",\"userid\":\"user01\",\"stype\":\"mmd\",\"hostIP\":\"127.0.0.1\",\"language\":\"cn\"}";
        const string Empty = "page EditScene {\"version\":\"0.3.3\",\"baseObjIdx\":\"10\",\"simplify\":\"true\",\"bIdList\":[],\"objects\":{\"W1\":{\"name\":\"World\",\"plan\":{\"P1\":{\"name\":\"FloorPlan\"}}}}}";

        /// <summary>
        /// Each test gets its own Session with the empty scene loaded and Space pressed; the caller
        /// disposes it.
        /// </summary>
        static Session Edit2D()
        {
            Session s = Play.Start();
            s.Do(Param, Empty, "wait 3", "key Space", "frames 2");
            return s;
        }

        static string Pt(float x, float y)
        {
            // Invariant culture and at most one decimal keep the command text the same on any
            // locale; (640.27, 360.04) gives "640.3 360".
            return string.Format(CultureInfo.InvariantCulture, "{0:0.#} {1:0.#}", x, y);
        }

        static string At(float x, float z, float y = 0)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(x, y, z));
            // Unity screen y counts up from the bottom while commands count from the top, hence
            // the flip; on a 720 px screen a projected y of 500 becomes 220. World y defaults to
            // 0, the floor plane.
            return Pt(p.x, Screen.height - p.y);
        }

        static void Click(Session s, float x, float z, int button = 0)
        {
            // Button 0 sends a plain click; any other number is appended, and the tests use 1 for
            // a right click.
            s.Do("click " + At(x, z) + (button == 0 ? "" : " " + button));
        }

        // The catalogue's tab (0 furniture, 1 building, 2 devices, 3 the built-in functions), a family and its item (by tooltip).
        static void Catalog(Session s, int tab, string family, string item)
        {
            // Tabs are stacked 56 px apart from y 105, so tab 3 is clicked at y 273; the family is
            // opened only when the item is not already drawn, and Last takes the most recently
            // drawn match.
            s.Do("click 1253 " + (105 + tab * 56));
            if (!Host.DrawnControls.Any(d => d.Owner == "CatalogPanel" && d.Tooltip == item))
            {
                Rect f = Host.DrawnControls.Last(d => d.Owner == "CatalogPanel" && d.Text == family).Rect;
                s.Do("click " + Pt(f.center.x, f.center.y));
            }
            Rect r = Host.DrawnControls.Last(d => d.Owner == "CatalogPanel" && d.Tooltip == item).Rect;
            s.Do("click " + Pt(r.center.x, r.center.y));
        }

        /// <summary>
        /// Empty when no state is current, so comparisons fail instead of throwing.
        /// </summary>
        static string CurState { get { return StateManager.Instance.CurState == null ? "" : StateManager.Instance.CurState.name; } }

        /// <summary>
        /// Unity's default for this call leaves inactive objects out.
        /// </summary>
        static T[] All<T>() where T : Component { return World.current.GetComponentsInChildren<T>(); }

        static string Ui(string text)
        {
            Host.UIElement e = Host.UIElements().Last(u => u.text == text);
            return Pt(e.screenRect.center.x, Screen.height - e.screenRect.center.y);
        }

        static Rect HandleRect(string image)
        {
            return Host.DrawnControls.Last(d => d.Owner == "SimpleHandle" && d.Image == image).Rect;
        }

        // a catalogue model (办公桌, the 1.4 m desk) dragged into the plan at (x, z)
        static Placement Place(Session s, float x, float z)
        {
            s.Do("click 1253 105");
            Rect f = Host.DrawnControls.Last(d => d.Owner == "CatalogPanel" && d.Text == "办公").Rect;
            s.Do("click " + Pt(f.center.x, f.center.y));
            Rect r = Host.DrawnControls.Last(d => d.Owner == "CatalogPanel" && d.Tooltip == "办公桌").Rect;
            // Pressed on the catalogue item, then moved 0.3 m right of the target and onto it
            // before release; the newest placement is taken as the one dropped.
            s.Do("mouse " + Pt(r.center.x, r.center.y), "down", "mouse " + At(x + 0.3f, z), "mouse " + At(x, z), "up");
            return ObjectManager.Instance.FindAllObjectByType<Placement>().Last();
        }

        [Fact]
        public void J32_PipelineDrawnSectionChangedRouteRecolouredCustomTexture()
        {
            using (var s = Edit2D())
            {
                Catalog(s, 3, "管线", "圆形");
                Assert.Equal("FillPipeLineState", CurState);
                Click(s, -3, -1); // nothing there: the pipeline is drawn from here
                Assert.Equal("DrawPipeLineState", CurState);
                Click(s, -2, -1, 1); // right click with only the first point: no pipeline
                Assert.Empty(All<PipeLine>());
                Click(s, -3, -1);
                Click(s, 0, -1);
                Click(s, 0, 2);
                Click(s, 1, 2, 1); // right click ends it at the last click
                PipeLine pipe = All<PipeLine>().Single();
                Assert.Equal(3, pipe.PipePoints.Count);
                s.Do("key Escape");
                Catalog(s, 3, "管线", "正方形");
                Click(s, -1.5f, -1); // on the pipe
                // Applying the square tool to an existing pipe changes that same pipe's section
                // instead of drawing a new one.
                Assert.Equal(LoftSection.SectionType.Square, pipe.SectionType);
                s.Do("key Escape");
                Catalog(s, 3, "线路", "红色线路");
                Assert.Equal("FillRouteState", CurState);
                Click(s, -3, 3);
                Click(s, 2, 3);
                Click(s, 2, 3.5f, 1);
                Route route = All<Route>().Single();
                s.Do("key Escape");
                Catalog(s, 3, "线路", "蓝色线路");
                Click(s, 0, 3);
                // Clicking the red route with the blue tool recolours it; (0,3) lies on its
                // segment from (-3,3) to (2,3).
                Assert.Equal(Color.blue, route.GetDecorateParam().Color);
                s.Do("key Escape");
                Catalog(s, 3, "漏水线", "漏水线"); // a leak line left half drawn for the pipelines, then its tool again: Esc leaves it
                Click(s, -3, -4);
                Click(s, -1, -4);
                Catalog(s, 3, "管线", "圆形");
                s.Do("key Escape");
                Catalog(s, 3, "漏水线", "漏水线");
                s.Do("mouse " + At(-2, -4), "frames 2", "key Escape");
                Assert.Equal("SelectState", CurState);
                Assert.False(s.Printed("exception"));
                Catalog(s, 3, "用户自定义贴图", "wood.jpg");
                Assert.Equal("ChangeTextureState", CurState);
                Click(s, 4, -4); // nothing there: nothing changes
                Click(s, 0, 3);
                s.Do("key Escape", "cmd {\"cmd\":\"SaveSceneToLog\"}");
                Assert.Equal("SelectState", CurState);
                // Only the route got the texture: the click at (4,-4) hit nothing, and the pipe
                // was never clicked.
                Assert.Contains("wood.jpg", route.TextureBundleID);
                Assert.Null(pipe.TextureBundleID);
                // The saved scene is read back from the session output and must keep both the
                // square section and the texture path.
                string saved = s.Last("\"pipeLines\"");
                Assert.Contains("\"secTp\":\"Square\"", saved);
                Assert.Contains("CustomTexture/wood.jpg", saved);
            }
        }

        [Fact]
        public void J33_BatchCopiesTextWayPointsHandleAndDoorMoved()
        {
            using (var s = Edit2D())
            {
                Placement desk = Place(s, -2, 0);
                Click(s, -2, 0);
                s.Do("click " + Ui("Batch"));
                Assert.Equal("BatchObjectState", CurState);
                s.Do("mouse " + At(0, 0), "frames 2", "click " + At(0, 0) + " 1"); // right click: no copies, the model back
                Assert.Equal("SelectState", CurState);
                Assert.True(desk.gameObject.activeSelf);
                Click(s, -2, 0);
                s.Do("click " + Ui("Batch"), "mouse " + At(1, 0), "frames 2", "click " + At(1, 0));
                Placement[] copies = ObjectManager.Instance.FindAllObjectByType<Placement>().OrderBy(p => p.transform.position.x).ToArray();
                Assert.Equal(3, copies.Length); // 3 m at the desk's 1.4 m width (its root's box collider)
                // Spacing equals the desk's 1.4 m width; over 3 m, copies fit at 0, 1.4 and 2.8 m
                // from the start, and a fourth at 4.2 m would not.
                Assert.Equal(1.4f, copies[1].transform.position.x - copies[0].transform.position.x, 2);
                Assert.False(s.Printed("exception"));
                // The original desk is destroyed in favour of its copies; Unity's overloaded ==
                // reports a destroyed object as null.
                Assert.True(desk == null);
                Assert.Equal(copies.Length, Selector.Instance.SelectedList.Count);

                Catalog(s, 3, "虚拟物体", "文字");
                Assert.Equal("DragTextState", CurState);
                // One click places the text and returns to selection.
                Click(s, 0, 2.5f);
                Assert.Equal("SelectState", CurState);
                Assert.Single(ObjectManager.Instance.FindAllObjectByType<Text3D>());

                Catalog(s, 3, "虚拟物体", "路点");
                Assert.Equal("EditWayPointState", CurState);
                Click(s, -3, -3);
                Click(s, 0, -3);
                Click(s, 0, -4.5f);
                Click(s, -3, -3); // back on the first: linked to it
                Click(s, 0, 0, 1);
                Assert.Equal("SelectState", CurState);
                var wps = WayPointManager.Instance.wayPoints;
                Assert.Equal(3, wps.Count);
                Assert.Equal(6, wps.Sum(w => w.outPts.Count)); // three edges, each both ways
                Catalog(s, 3, "虚拟物体", "路点"); // the mouse on the slanted edge, the Delete key: gone from the save, Ctrl+Z brings it back
                // The slanted edge runs from (0,-4.5) to (-3,-3), so (-1.5,-3.75) is its midpoint;
                // LeftControl is held while S, A, V and E are pressed, and the save that follows
                // is parsed below.
                s.Do("mouse " + At(-1.5f, -3.75f), "frames 1", "key Delete", "frames 1", "keydown LeftControl S A V", "key E", "keyup LeftControl S A V");
                Assert.Equal(4, wps.Sum(w => w.outPts.Count));
                LitJson.JsonData saved = LitJson.JsonMapper.ToObject(s.Last("\"wayPoints\""))["objects"]["W1"]["plan"]["P1"]["wayPoints"];
                // Each way point's saved outPts must match the 4 left in memory, so the deleted
                // edge is absent from the save too.
                Assert.Equal(4, wps.Sum(w => saved[w.ID]["outPts"].Count));
                s.Do("key LeftControl Z", "frames 1");
                Assert.Equal(6, wps.Sum(w => w.outPts.Count));
                s.Do("mouse " + At(-1.5f, -3.2f), "frames 1", "key Delete", "frames 1"); // the mouse 0.2 m off the edge along the x axis: that edge goes too
                Assert.Equal(4, wps.Sum(w => w.outPts.Count));
                Click(s, 0, 0, 1);
                // Found within 0.3 m of (0,0,-3), where it was clicked.
                WayPoint second = wps.First(w => (w.transform.position - new Vector3(0, 0, -3)).magnitude < 0.3f);
                Click(s, 0, -3);
                Assert.Equal(new[] { second.gameObject }, Selector.Instance.SelectedList);
                s.Do("drag " + At(-0.3f, -3) + " " + At(-1.3f, -3)); // from its left, clear of its menu
                // The point ends near the release position (-1.3,-3) rather than 1 m from where it
                // stood, (-1,-3), which would be 0.3 m off: it follows the mouse, not the drag's
                // offset.
                Assert.True((second.transform.position - new Vector3(-1.3f, 0, -3)).magnitude < 0.2f, second.transform.position.ToString());

                Placement one = copies[0];
                Click(s, one.transform.position.x, one.transform.position.z);
                Assert.Equal(new[] { one.gameObject }, Selector.Instance.SelectedList);
                Vector3 at = one.transform.position;
                Rect move = HandleRect("move");
                // The move handle is dragged 50 px right and must carry the copy more than 0.3 m
                // along x.
                s.Do("drag " + Pt(move.center.x, move.center.y) + " " + Pt(move.center.x + 50, move.center.y));
                Assert.True(one.transform.position.x > at.x + 0.3f, one.transform.position.ToString());
                Rect rot = HandleRect("rot");
                Quaternion q = one.transform.rotation;
                s.Do("drag " + Pt(rot.center.x, rot.center.y) + " " + Pt(rot.center.x + 40, rot.center.y));
                Assert.True(Quaternion.Angle(q, one.transform.rotation) > 5);
                s.Do("frames 2");
                Assert.Contains(Host.DrawnControls, d => d.Owner == "SimpleHandle" && d.Image == "move"); // the move handle is back
                s.Do("key Space", "frames 2"); // 3D: the handle lifts
                Rect up = HandleRect("up");
                float y = one.transform.position.y;
                // Dragging the up handle 40 px toward the top of the screen must raise the model
                // by more than 0.1 m.
                s.Do("drag " + Pt(up.center.x, up.center.y) + " " + Pt(up.center.x, up.center.y - 40));
                Assert.True(one.transform.position.y > y + 0.1f, one.transform.position.ToString());

                s.Do("mouse 640 650", "key Space", "frames 2", "click 34 341"); // 2D (the mouse off the handle), a rectangle room, a door on its south wall
                Click(s, 3, -2);
                // Opposite corners (3,-2) and (7,2) make a 4 m square room whose south wall runs
                // along z = -2.
                Click(s, 7, 2);
                s.Do("key Escape");
                Catalog(s, 1, "门", "单开门");
                // The mouse approaches from just inside the wall before the click at (5,-2) drops
                // the door on it.
                s.Do("mouse " + At(5, -1.9f), "mouse " + At(5, -2), "click " + At(5, -2));
                DoorOrWindow door = ObjectManager.Instance.FindAllObjectByType<DoorOrWindow>().Single();
                Assert.Equal(new Vector3(0.9f, 2.1f, 0.1f), door.Size); // the model's own size: its select box
                s.Do("key Escape", "click " + At(5, 0)); // nothing selected, then the door clicked
                Click(s, 5, -2);
                Assert.Equal(new[] { door.gameObject }, Selector.Instance.SelectedList);
                Vector3 doorAt = door.transform.position;
                s.Do("drag " + At(5, -2) + " " + At(5, 0)); // off every wall: it goes back
                Assert.True((door.transform.position - doorAt).magnitude < 0.05f, door.transform.position.ToString());
                s.Do("drag " + At(5, -2) + " " + At(6, -2));
                // Dragged along the wall from x 5 to 6, the door stays on it: x within 0.4 m of 6
                // and z within 0.1 m of the wall line.
                Assert.InRange(door.transform.position.x, 5.6f, 6.4f);
                Assert.InRange(door.transform.position.z, -2.1f, -1.9f);
                Assert.Equal("SelectState", CurState);
            }
        }
    }
}
