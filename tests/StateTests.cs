using System.Linq;
using Dranonor.Player;
using UnityEngine;
using Xunit;

namespace Dranonor.Tests
{
    // J30-J34 and the camera: the editor's states run from the mouse and keys, results read from the scene and the selection.
    public class StateTests
    {
        const string Param = "page SetSceneParam {\"id\":\"S1\",\"name\":\"demo\",\"userid\":\"user01\",\"stype\":\"mmd\",\"hostIP\":\"127.0.0.1\",\"language\":\"cn\"}";
        const string Empty = "page EditScene {\"version\":\"0.3.3\",\"baseObjIdx\":\"10\",\"simplify\":\"true\",\"bIdList\":[],\"objects\":{\"W1\":{\"name\":\"World\",\"plan\":{\"P1\":{\"name\":\"FloorPlan\"}}}}}";
        const string WallTool = "click 34 302", RectTool = "click 34 341", CornerTool = "click 34 380", DeleteTool = "click 34 419";

        // The editor on an empty plan, in the 2D (orthographic) view.
        static Session Edit2D()
        {
            Session s = Play.Start();
            s.Do(Param, Empty, "wait 3", "key Space", "frames 2");
            return s;
        }

        // A world point on the floor as the player's screen point ("x y", y from the top).
        static string At(float x, float z)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(x, 0, z));
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.#} {1:0.#}", p.x, Screen.height - p.y);
        }

        static void Click(Session s, float x, float z, int button = 0)
        {
            s.Do("click " + At(x, z) + (button == 0 ? "" : " " + button));
        }

        static string DbgUi()
        {
            var l = new System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult>();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = Input.mousePosition }, l);
            return string.Join("/", l.Select(r => r.gameObject.name + "<" + r.gameObject.transform.parent?.name));
        }

        static FloorPlan Plan { get { return FloorPlan.current; } }

        static string CurState { get { return StateManager.Instance.CurState == null ? "" : StateManager.Instance.CurState.name; } }

        // a rectangle room from (-3,-2) to (3,2) with the rectangle tool, then back to SelectState
        static void Room(Session s)
        {
            s.Do(RectTool);
            Click(s, -3, -2);
            Click(s, 3, 2);
            s.Do("key Escape");
        }

        static WallCorner CornerAt(float x, float z)
        {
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
                Assert.Equal(2, Plan.wallList.Count);
                Click(s, 0, 0, 1); // right click with nothing drawn: back to SelectState
                Assert.Equal("SelectState", CurState);
                s.Do(WallTool);
                Click(s, 0, -5);
                Click(s, 0, 0); // crosses the first wall at (0,-3)
                s.Do("key Escape");
                Assert.NotNull(CornerAt(0, -3));
                Assert.Equal(5, Plan.wallList.Count);
                s.Do(CornerTool);
                Click(s, 4, 0); // a corner into the east wall
                Assert.NotNull(CornerAt(4, 0));
                Assert.Equal(6, Plan.wallList.Count);
                s.Do(DeleteTool);
                Click(s, -6, 4); // outside any wall: nothing
                Assert.Equal(6, Plan.wallList.Count);
                Click(s, -2, -3); // the west part of the first wall
                Assert.Equal(5, Plan.wallList.Count);
                s.Do("key Escape");
                Click(s, 4, 1.5f); // select the upper east wall and drag it 1 m east (2D only)
                System.IO.File.WriteAllText("/tmp/jstates-dbg.txt", Selector.Instance.SelectedList.Count + " " + string.Join(",", Selector.Instance.SelectedList.Select(g => g.name + g.transform.position)));
                s.Do("mouse " + At(4, 1.5f), "down");
                for (int i = 1; i <= 5; i++) { s.Do("mouse " + At(4 + i * 0.2f, 1.5f)); System.IO.File.AppendAllText("/tmp/jstates-dbg.txt", "\n" + i + CurState + " " + GUIManager.Instance.isMouseOverAny() + " " + DbgUi() + " " + (GUIManager.Instance.CurOverPanel == null ? "-" : GUIManager.Instance.CurOverPanel.ToString()) + " " + typeof(MoveWallState).GetField("mLockMoveType", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(StateManager.Instance.CurState)+ " " + string.Join(",", Plan.cornerList.Select(c => c.Position.ToString()))); }
                System.IO.File.AppendAllText("/tmp/jstates-dbg.txt", "\nAT " + At(5, 1.5f) + "\n");
                int n0 = s.Output.Count; s.Do("screen");
                System.IO.File.AppendAllLines("/tmp/jstates-dbg.txt", s.Output.Skip(n0).Where(l => l.StartsWith("ui")));
                s.Do("up");
                System.IO.File.AppendAllText("/tmp/jstates-dbg.txt", "\n" + string.Join(",", Plan.cornerList.Select(c => c.Position.ToString())) + " " + CurState);
                System.IO.File.WriteAllLines("/tmp/jstates-out.txt", s.Output);
                Assert.NotNull(CornerAt(5, 3));
                Assert.NotNull(CornerAt(5, 0));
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
                Click(s, -3.6f, 0); // shorter than 0.7 m: no wall
                s.Do("key Escape");
                Assert.Empty(Plan.wallList);
                s.Do(WallTool);
                Click(s, -4, 0);
                s.Do("keydown LeftShift");
                Click(s, 0, 0.5f); // 7 degrees off: locked to the x axis
                s.Do("keyup LeftShift");
                Click(s, 0.1f, 3.1f); // near nothing
                Click(s, -3.9f, 0.1f); // near the first corner: snaps to it and closes the chain
                Assert.Equal(3, Plan.wallList.Count);
                Assert.NotNull(CornerAt(0, 0));
                Assert.Equal(3, Plan.cornerList.Count);
                Assert.NotEmpty(Plan.roomList);
            }
        }

        [Fact]
        public void J30_ClickCtrlRectangleAndDeleteSelectWalls()
        {
            using (var s = Edit2D())
            {
                Room(s);
                System.IO.File.WriteAllLines("/tmp/jstates-out.txt", s.Output);
                Assert.Equal("SelectState", CurState);
                Assert.Equal(4, Plan.wallList.Count);
                Wall south = Plan.wallList.First(w => Mathf.Abs(w.transform.position.z + 2) < 0.1f);
                Wall east = Plan.wallList.First(w => Mathf.Abs(w.transform.position.x - 3) < 0.1f);
                Click(s, 0, -2);
                Assert.Equal(new[] { south.gameObject }, Selector.Instance.SelectedList);
                s.Do("keydown LeftControl");
                Click(s, 3, 0);
                s.Do("keyup LeftControl");
                Assert.Equal(2, Selector.Instance.SelectedList.Count);
                Assert.Contains(east.gameObject, Selector.Instance.SelectedList);
                Click(s, -4.5f, 3); // nothing there
                Assert.Empty(Selector.Instance.SelectedList);
                s.Do("drag " + At(4, -1) + " " + At(2.5f, 1)); // from outside, a rectangle around the east wall's middle
                Assert.Contains(east.gameObject, Selector.Instance.SelectedList);
                Assert.DoesNotContain(south.gameObject, Selector.Instance.SelectedList);
                s.Do("key Delete");
                Assert.Equal(3, Plan.wallList.Count);
                Assert.True(east == null);
            }
        }
    }
}
