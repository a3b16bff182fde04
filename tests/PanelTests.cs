using System.Linq;
using Dranonor.Player;
using UnityEngine;
using Xunit;

namespace Dranonor.Tests
{
    // J35-J38: the panels, clicked, typed and touched through the player (points as printed by `screen`, 1280x720).
    public class PanelTests
    {
        /// <summary>
        /// The texts checked below are the Chinese ones, and the language sent here is "cn".
        /// </summary>
        const string Param = "page SetSceneParam {\"id\":\"S1\",\"name\":\"demo\",\"userid\":\"user01\",\"stype\":\"mmd\",\"hostIP\":\"127.0.0.1\",\"language\":\"cn\"}";
        /// <summary>
        /// An empty world with one floor plan, its id counter at 10.
        /// </summary>
        const string Edit = "page EditScene {\"version\":\"0.3.3\",\"baseObjIdx\":\"10\",\"simplify\":\"true\",\"bIdList\":[],\"objects\":{\"W1\":{\"name\":\"World\",\"plan\":{\"P1\":{\"name\":\"FloorPlan\"}}}}}";

        static Session Editor()
        {
            Session s = Play.Start();
            s.Do(Param, Edit, "wait 3");
            return s;
        }

        /// <summary>
        /// CallerFilePath is filled in at compile time with this source file's path, so data is
        /// read beside the test sources and not from the build folder.
        /// </summary>
        static string Src([System.Runtime.CompilerServices.CallerFilePath] string file = "") => System.IO.Path.GetDirectoryName(file);

        static int Models()
        {
            // Only components tagged "Placement" count as models.
            return Object.FindObjectsOfType<Placement>().Count(p => p.TagString == "Placement");
        }

        // J35: the top bar, the 2D/3D switch, the tool box, the catalogue and undo, each clicked at its rect.
        [Fact]
        public void ImguiPanelsDoTheirWorkWhenClickedAtTheirRects()
        {
            using (Session s = Editor())
            {
                s.Do("click 312 30", "click 171 30");
                Assert.True(s.Printed("ExternalCall uModel.externalInterface(\"分享\",\"S1\",\"\")"));
                Assert.Equal("保存完成", InfoPushPanel.Instance.info.text);
                bool ortho = Camera.main.orthographic;
                // Compared with the value before the click, so the switch is proven to flip
                // whichever mode it starts in.
                s.Do("click 943 114");
                Assert.NotEqual(ortho, Camera.main.orthographic);
                s.Do("click 34 302");
                Assert.True(StateManager.Instance.CompareCurState("DrawNormalWallState"));
                // Two catalogue placements, at 500 400 and 600 300.
                s.Do("click 34 263", "click 1037 192", "click 500 400", "click 1037 192", "click 600 300");
                Assert.Equal(2, Models());
                // These two clicks must not add a model.
                s.Do("click 1100 500", "click 1100 600");
                Assert.Equal(2, Models());
                // Undo takes back one placement. By the end of the wait the save toast has also
                // closed.
                s.Do("click 431 75", "wait 3");
                Assert.Equal(1, Models());
                Assert.False(InfoPushPanel.Instance.InfoPushCanvas.gameObject.activeSelf);
            }
        }

        // Two models from the catalogue; the second one selected, its user id typed into its menu's field.
        static Session TwoModels()
        {
            Session s = Editor();
            // The model menu sits at fixed offsets from the model's click point: menu +32 x, id
            // field +33 x and +200 y. In the next test, Copy is at +272 and Delete at +368 (300 →
            // 572, 500 → 868).
            s.Do("click 1037 192", "click 500 400", "click 1037 192", "click 300 300", "frames 3",
                "click 332 300", "click 333 500", "type A1", "key Return", "click 332 300");
            return s;
        }

        // J36: the menu follows the selection; Copy, a taken user id refused on the other model, Delete.
        [Fact]
        public void MiniMenuFollowsTheSelectionAndItsButtonsPushTheirCommands()
        {
            using (Session s = TwoModels())
            {
                BaseObject second = UserObjectManager.Instance.FindObject("A1");
                Assert.NotNull(second);
                s.Do("click 572 300", "frames 3");
                // Copy adds a third model.
                Assert.Equal(3, Models());
                s.Do("click 500 400", "click 532 400", "click 533 600", "type A1", "key Return");
                Assert.Equal("存在同名的UserID : A1", InfoPushPanel.Instance.info.text);
                // The refused id stays with the second model.
                Assert.Same(second, UserObjectManager.Instance.FindObject("A1"));
                s.Do("click 532 400", "click 868 400", "frames 3");
                Assert.Equal(2, Models());
                Assert.NotNull(second);
            }
        }

        // J37: F opens the search; a miss shows 0/0, the user id selects its object; next keeps within the results.
        [Fact]
        public void SearchPanelFindsAndSelectsByUserId()
        {
            using (Session s = TwoModels())
            {
                // "A" is only part of the id "A1" and finds 0/0.
                s.Do("mouse 700 600", "key F", "click 720 100", "type A", "key Return");
                UnityEngine.UI.Text count = Object.FindObjectOfType<SearchPanel>().transform.Find("SearchPanel/result/img_count/lbl_count").GetComponent<UnityEngine.UI.Text>();
                Assert.Equal("0/0", count.text);
                // The next button with a single result keeps the count at 1/1.
                s.Do("click 720 100", "type 1", "key Return", "click 960 100");
                Assert.Equal("1/1", count.text);
                // The selection is exactly the object with id A1, with nothing else in it.
                Assert.Equal(new[] { UserObjectManager.Instance.FindObject("A1").gameObject }, Selector.Instance.SelectedList.ToArray());
            }
        }

        // Toasts and fades end on time: a toast whose time is one frame exactly closes; the fade stops at alpha 190/255.
        [Fact]
        public void ToastAndFadeEndOnTime()
        {
            using (Session s = Editor())
            {
                // The toast lasts exactly one frame's deltaTime, so three frames later its canvas
                // must be off.
                InfoPushPanel.Instance.ShowInfo("x", Time.deltaTime);
                GameObject fading = new GameObject("fade", typeof(RectTransform));
                fading.AddComponent<UnityEngine.UI.Image>().color = new Color(1f, 1f, 1f, 0f);
                // The fade starts from alpha 0. Within a second it removes its own component and
                // leaves alpha at 190/255 ≈ 0.745.
                fading.AddComponent<InfoPanelFadeIn>();
                s.Do("frames 3");
                Assert.False(InfoPushPanel.Instance.InfoPushCanvas.gameObject.activeSelf);
                s.Do("wait 1");
                Assert.Null(fading.GetComponent<InfoPanelFadeIn>());
                Assert.Equal(190f / 255f, fading.GetComponent<UnityEngine.UI.Image>().color.a, 3);
            }
        }

        // J38: the phone: a tapped building's "enter room", the floor button fills the picker with both floors, the second one picked; a pan moves the camera; in 2D a long press, "text" and typed words make a 3D text and post the scene.
        [Fact]
        public void MobileBuildingEntryFloorPickerAndTouchPan()
        {
            SceneData.jsonString = null; // a phone app starts in a fresh process: no scene string from an earlier session
            using (Session s = Play.Start("Welcome"))
            {
                // The scene has to fit on one script line, so its line breaks become spaces.
                string scene = System.IO.File.ReadAllText(System.IO.Path.Combine(Src(), "data", "scene-full.json")).Replace("\n", " ");
                s.Do("click 540 335", "until ParseUserConfig 20", "send MobileApp backToWelcome " + scene + "@user02#S1$session9", "until S1 config loaded 20", "wait 1");
                // Unity's screen y counts up from the bottom, while the player's points count down
                // from the top. A centre at y 500 on a 720-high screen becomes 220.
                Vector3 b = Camera.main.WorldToScreenPoint(Object.FindObjectsOfType<Building>().First(x => x.name == "Office").GetBounds().center);
                string at = (int)b.x + " " + (int)(Screen.height - b.y);
                s.Do("click " + at, "frames 2", "click " + at, "wait 1", "click 980 40", "wait 1");
                Assert.Equal(2, ScroolPicker.Instance.piList.Count);
                // The second entry of the picker. The floor's name "2F" and the bar's title "F2"
                // are checked in their own forms.
                s.Do("click 110 610", "wait 1");
                Assert.Equal("2F", FloorPlan.current.name);
                Assert.Equal("F2", ToolBarAction.Instance.selectLevelTitle.text);
                Vector3 cam = Camera.main.transform.position;
                s.Do("touch 0 Began 600 400", "touch 0 Moved 650 400", "touch 0 Moved 700 400", "touch 0 Ended 700 400", "frames 2");
                Assert.NotEqual(cam, Camera.main.transform.position);
                // In 2D, a 1.5-second press at 500 500 opens a menu; "text" is tapped 18 points
                // above the press.
                s.Do("click 620 40", "frames 2", "touch 0 Began 500 500", "wait 1.5", "touch 0 Ended 500 500", "frames 2",
                    "click 500 482", "type Hello", "key Return", "wait 2");
                Assert.True(Camera.main.orthographic);
                Assert.Contains(Object.FindObjectsOfType<Text3D>(), t => t.Text == "Hello");
                // The new text reaches the server through this request.
                Assert.Contains(s.Server.Requests, r => r == "POST /rest/web/model/update/only/string");
            }
        }
    }
}
