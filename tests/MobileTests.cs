using System.Linq;
using Dranonor.Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dranonor.Tests
{
    // J38: the phone's touch camera, floor picker and tool bar, touched through the player (points as printed by `screen`, 1280x720).
    public class MobileTests
    {
        // a four-floor tower: its floor picker (a 100-high button a floor) is taller than its 300-high view
        const string Tower = "{\"version\":\"0.3.3\",\"baseObjIdx\":\"100\",\"simplify\":\"true\",\"bIdList\":[\"59AB3EF4D3AA4A739C0B7DA28BD71772\"],\"objects\":{\"1\":{\"name\":\"World\",\"clsId\":0,\"bds\":{\"2\":{\"name\":\"Tower\",\"clsId\":1,\"pos\":\"0 0 0\",\"vol\":\"10 12 8\",\"plans\":{\"3\":{\"name\":\"L1\",\"clsId\":2,\"ht\":\"3.000\",\"plcs\":{\"20\":{\"name\":\"Desk\",\"clsId\":3,\"uid\":\"desk-01\",\"pos\":\"2 0 1.5\",\"bIdx\":0}}},\"4\":{\"name\":\"L2\",\"clsId\":2,\"ht\":\"3.000\",\"offset\":\"3.000\"},\"5\":{\"name\":\"L3\",\"clsId\":2,\"ht\":\"3.000\",\"offset\":\"6.000\"},\"6\":{\"name\":\"L4\",\"clsId\":2,\"ht\":\"3.000\",\"offset\":\"9.000\"}}}},\"plan\":{\"40\":{\"name\":\"FloorPlan\",\"clsId\":2}}}}}";

        // the phone app from the welcome menu, the tower handed back by it; the tower tapped, then its "enter room"
        static Session Inside()
        {
            SceneData.jsonString = null;
            Session s = Play.Start("Welcome");
            s.Do("click 540 335", "until ParseUserConfig 20", "send MobileApp backToWelcome " + Tower + "@user02#S1$session9", "until S1 config loaded 20", "wait 1",
                "click 640 267", "frames 2", "click 640 267", "wait 1");
            Assert.NotNull(FloorPlan.current);
            return s;
        }

        static Transform Cam => Camera.main.transform;

        static float Dist() => Vector3.Distance(Cam.position, GameObject.Find("CameraTarget").transform.position);

        static string Pinch(int x0, int x1, int to0, int to1)
        {
            return string.Join("\n", "touch 0 Began " + x0 + " 400", "touch 1 Began " + x1 + " 400", "touch 0 Moved " + (x0 + to0) / 2 + " 400",
                "touch 1 Moved " + (x1 + to1) / 2 + " 400", "touch 0 Moved " + to0 + " 400", "touch 1 Moved " + to1 + " 400",
                "touch 0 Ended " + to0 + " 400", "touch 1 Ended " + to1 + " 400", "frames 2");
        }

        // J38: the floor button's picker scrolls under a finger (its bar following), a touch on the scene closes it;
        // two fingers spread bring the camera nearer, one finger turns it round its target; in 2D two fingers pinched widen the view, one finger moves it.
        [Fact]
        public void PickerScrollPinchZoomAndSwipeRotation()
        {
            using (Session s = Inside())
            {
                s.Do("click 980 40", "wait 1");
                RectTransform content = ScroolPicker.Instance.transform.Find("itemMaskView/itemContentView").GetComponent<RectTransform>();
                Scrollbar bar = ScroolPicker.Instance.pickerScroolBar.GetComponent<Scrollbar>();
                Assert.Equal(4, ScroolPicker.Instance.piList.Count);
                Assert.Equal(0.75f, bar.size);
                s.Do("touch 0 Began 60 450", "touch 0 Moved 60 430", "touch 0 Moved 60 400", "touch 0 Ended 60 400", "frames 2");
                Assert.Equal(-150f, content.anchoredPosition.y);
                Assert.Equal(0.5f, bar.value, 3);
                s.Do("touch 0 Began 60 650", "touch 0 Moved 60 500", "touch 0 Ended 60 500", "frames 2");
                Assert.Equal(-100f, content.anchoredPosition.y);
                Assert.Equal(1f, bar.value);
                Assert.True(ScroolPicker.Instance.getPickerEnable());

                float d = Dist();
                s.Do(Pinch(500, 700, 400, 800).Split('\n'));
                Assert.False(ScroolPicker.Instance.getPickerEnable());
                Assert.True(Dist() < d - 0.5f);
                d = Dist();
                float yaw = Cam.eulerAngles.y;
                s.Do("touch 0 Began 600 400", "touch 0 Moved 650 400", "touch 0 Moved 700 400", "touch 0 Ended 700 400", "frames 2");
                Assert.True(Cam.eulerAngles.y - yaw > 5f);
                Assert.Equal(d, Dist(), 2);

                s.Do("click 620 40", "frames 2");
                Assert.True(Camera.main.orthographic);
                float size = Camera.main.orthographicSize;
                s.Do(Pinch(400, 800, 500, 700).Split('\n'));
                Assert.True(Camera.main.orthographicSize > size);
                Vector3 at = Cam.position; // in 2D one finger moves the view
                s.Do("touch 0 Began 600 400", "touch 0 Moved 650 400", "touch 0 Moved 700 400", "touch 0 Ended 700 400", "frames 2");
                Assert.True((Cam.position - at).magnitude > 0.1f);
            }
        }

        // The tool bar: locked, one finger moves the view instead of turning it, unlocked it turns again; a drag in the picker
        // above its floor list scrolls nothing; "exit room" brings back the outdoor bar, where "building" and "yard" swap.
        [Fact]
        public void ToolBarLockExitRoomAndBuildingView()
        {
            using (Session s = Inside())
            {
                ToolBarAction bar = ToolBarAction.Instance;
                s.Do("click 440 40", "frames 2");
                Assert.True(bar.lockrotBtn_action.gameObject.activeSelf);
                Vector3 pos = Cam.position;
                float yaw = Cam.eulerAngles.y;
                s.Do("touch 0 Began 600 400", "touch 0 Moved 650 400", "touch 0 Moved 700 400", "touch 0 Ended 700 400", "frames 2");
                Assert.Equal(yaw, Cam.eulerAngles.y, 2);
                Assert.True(Vector3.Distance(pos, Cam.position) > 0.5f);
                s.Do("click 530 40", "frames 2", "touch 0 Began 600 400", "touch 0 Moved 700 400", "touch 0 Ended 700 400", "frames 2");
                Assert.True(Cam.eulerAngles.y - yaw > 5f);

                s.Do("click 980 40", "wait 1", "touch 0 Began 60 250", "touch 0 Moved 60 230", "touch 0 Moved 60 150", "touch 0 Ended 60 150", "frames 2");
                Assert.True(ScroolPicker.Instance.getPickerEnable());
                Assert.Equal(-200f, ScroolPicker.Instance.transform.Find("itemMaskView/itemContentView").GetComponent<RectTransform>().anchoredPosition.y);

                s.Do("click 170 40", "wait 1");
                Assert.False(LevelController.Instance.isInner);
                Assert.False(ScroolPicker.Instance.getPickerEnable());
                Assert.True(bar.exit3dBtn.gameObject.activeSelf);
                Assert.False(bar.selectLevelBtn.gameObject.activeSelf);
                s.Do("click 260 40", "frames 2");
                Assert.True(bar.bdviewBtn_active.gameObject.activeSelf);
                Assert.False(bar.bdviewBtn_normal.gameObject.activeSelf);
                s.Do("click 350 40", "frames 2");
                Assert.True(bar.bdviewBtn_normal.gameObject.activeSelf);
            }
        }
    }
}
