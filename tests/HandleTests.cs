using System.Globalization;
using Dranonor.Player;
using UnityEngine;
using Xunit;

namespace Dranonor.Tests
{
    // J33's 3-axis handle (CtrlHandle): shown by the model's mini menu (Edit), dragged by its parts, undone with Ctrl+Z.
    public class HandleTests
    {
        // The editor in 2D with the catalog model 人物 dropped at (500,400) and selected, then the mini menu's Edit pressed.
        static Session ModelWithHandle(out Placement man)
        {
            Session s = Play.Start();
            // Space switches to 2D. The drop passes 20 px right of (500, 400) before ending on it,
            // and the click at 676 400 hits the mini menu's Edit.
            s.Do("page SetSceneParam {\"id\":\"S1\",\"name\":\"demo\",\"userid\":\"user01\",\"stype\":\"mmd\",\"hostIP\":\"127.0.0.1\",\"language\":\"cn\"}",
                "page EditScene {\"version\":\"0.3.3\",\"baseObjIdx\":\"10\",\"simplify\":\"true\",\"bIdList\":[],\"objects\":{\"W1\":{\"name\":\"World\",\"plan\":{\"P1\":{\"name\":\"FloorPlan\"}}}}}",
                "wait 3", "key Space", "click 1253 105", "mouse 1037 192", "down", "mouse 520 400", "mouse 500 400", "up", "frames 2",
                "click 676 400", "frames 2");
            // The empty scene holds only this placement.
            man = ObjectManager.Instance.FindAllObjectByType<Placement>()[0];
            return s;
        }

        // Drags a part of the handle ("Move/MoveX"), at a point of it off its centre if given, by the given pixels.
        static void Drag(Session s, string part, float dx, float dy, Vector3 at = default(Vector3))
        {
            // `at` is in the part's local space, so the default is the part's own origin. The
            // handle has its own camera, so Camera.main is not used here.
            Vector3 p = CtrlHandle.Instance.cam.WorldToScreenPoint(CtrlHandle.Instance.handles.transform.Find(part).TransformPoint(at));
            // The screen y is flipped for the session's downward-growing clicks.
            float y = Screen.height - p.y;
            s.Do(string.Format(CultureInfo.InvariantCulture, "drag {0:0.#} {1:0.#} {2:0.#} {3:0.#}", p.x, y, p.x + dx, y + dy));
        }

        [Fact]
        public void J33_HandleDragMovesTheSelectionAlongItsAxisAndCtrlZUndoesIt()
        {
            using (Session s = ModelWithHandle(out Placement man))
            {
                Assert.True(CtrlHandle.Instance.IsShow());
                Vector3 at = man.transform.position;
                Drag(s, "Move/MoveX", 100, 30);
                Vector3 moved = man.transform.position;
                Assert.True(moved.x - at.x > 0.5f, "moved " + moved + " from " + at);
                // The 30 px vertical part of the drag must not move the model off the X axis.
                Assert.Equal(at.z, moved.z, 3);
                s.Do("key LeftControl Z");
                // One Ctrl+Z undoes the whole drag.
                Assert.True((man.transform.position - at).magnitude < 0.01f);
            }
        }
        // R scales along the held axis only, E turns about it, Q shows every part but a drag on a bare axis changes nothing,
        // T lays the handle along the world; each drag is one undo step.
        [Fact]
        public void KeysPickTheModeAndEachDragIsOneUndoStep()
        {
            using (Session s = ModelWithHandle(out Placement man))
            {
                Vector3 at = man.transform.position;
                Quaternion rot = man.transform.rotation;
                s.Do("key R", "frames 1");
                Assert.False(CtrlHandle.Instance.handles.transform.Find("Move/MoveX").gameObject.activeSelf);
                Drag(s, "Zoom/ZoomX", -41, 27); // twice as far from the centre
                Assert.Equal(2f, man.transform.localScale.x, 1);
                Assert.Equal(1f, man.transform.localScale.z, 3);
                s.Do("key E", "frames 1");
                Drag(s, "Rot/RotY", 65, -43); // a quarter turn about the centre
                // Precision 0 compares in whole degrees.
                Assert.Equal(90f, Quaternion.Angle(rot, man.transform.rotation), 0);
                Assert.True((man.transform.position - at).magnitude < 0.01f);
                s.Do("key Q", "frames 1");
                Drag(s, "Axis/X", 60, 0, new Vector3(0.4f, 0, 0)); // its far end, off TransPanel's centre square
                Assert.Equal(CtrlHandle.ReferAxis.X, CtrlHandle.Instance.referAxis); // held by the handle, after E's Y
                // Compared exactly: the drag on a bare axis changes nothing at all.
                Assert.Equal(at, man.transform.position);
                s.Do("key T", "frames 1");
                Assert.Equal(Quaternion.identity, CtrlHandle.Instance.handles.transform.rotation);
                // The Q drag and T add no undo step, so the first Ctrl+Z undoes the turn and the
                // second the scale.
                s.Do("key LeftControl Z");
                Assert.Equal(rot, man.transform.rotation);
                Assert.Equal(2f, man.transform.localScale.x, 1);
                s.Do("key LeftControl Z");
                Assert.Equal(Vector3.one, man.transform.localScale);
            }
        }
    }
}
