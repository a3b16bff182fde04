/*
 * Drives a building interior's floor panels through a scripted Session, clicking fixed screen
 * points and then reading shared static state: Building.current and its planList,
 * FloorPlan.current, panel singletons, printed output and the server's request log. The first two
 * tests start inside building b1 with one floor via InBuilding; the third loads the same empty
 * scene and works the top bar instead. Param must come before Edit, and the wait and frames steps
 * let loading and redraws finish before the next click relies on them.
 */
using System.Linq;
using Dranonor.Player;
using UnityEngine;
using Xunit;

namespace Dranonor.Tests
{
    // J35 floors: LevelPanel, PlanPanel, InteriorPanel and PlanSettingPanel clicked at their printed rects (1280x720, inside building b1).
    public class FloorPanelTests
    {
        /// <summary>
        /// The scene id S1 set here reappears in the upload path and the share call checked by the
        /// third test.
        /// </summary>
        const string Param = "page SetSceneParam {\"id\":\"S1\",\"name\":\"demo\",\"userid\":\"user01\",\"stype\":\"mmd\",\"hostIP\":\"127.0.0.1\",\"language\":\"cn\"}";
        const string Edit = "page EditScene {\"version\":\"0.3.3\",\"baseObjIdx\":\"10\",\"simplify\":\"true\",\"bIdList\":[],\"objects\":{\"W1\":{\"name\":\"World\",\"plan\":{\"P1\":{\"name\":\"FloorPlan\"}}}}}";
        /// <summary>
        /// f1's name "1F" and height "0" are what the rename's two Backspaces and the height
        /// field's single Backspace erase further down.
        /// </summary>
        const string Inside = "cmd [{\"cmd\":\"CreateBuilding\",\"id\":\"b1\",\"name\":\"A\",\"pos\":\"0,0,0\"},{\"cmd\":\"CreateFloorPlan\",\"id\":\"f1\",\"name\":\"1F\",\"height\":\"0\",\"bID\":\"b1\"},{\"cmd\":\"LevelFromOutsideToInside\",\"id\":\"b1\"}]";
        const string Copy = "click 518 120", New = "click 578 120", List = "click 300 105", Delete = "click 728 120";

        static Session InBuilding()
        {
            Session s = Play.Start();
            s.Do(Param, Edit, "wait 3", Inside, "wait 1");
            return s;
        }

        /// <summary>
        /// Read at call time from the static current building, so it reflects whichever floor list
        /// is current after the last command.
        /// </summary>
        static string[] Names() => Building.current.planList.Select(p => p.name).ToArray();

        [Fact]
        public void FloorPanelsCopyNewRenameMoveSetAndDelete()
        {
            using (Session s = InBuilding())
            {
                s.Do(Copy, "frames 2", "screen", New, "wait 1");
                // Copying an empty floor prints a message instead of adding one; New then appends
                // a floor with the default name.
                Assert.True(s.Printed("本层无对象可以复制"));
                Assert.Equal(new[] { "1F", "新楼层" }, Names());
                // The row's rename field loses both characters of "1F" before Lobby is typed; the
                // later row click at y 233 reorders the floors, and the pick at y 230 leaves Lobby
                // current.
                s.Do(List, "frames 2", "click 659 175", "frames 2", "click 400 174", "key Backspace Backspace", "type Lobby", "click 669 175", "frames 2",
                    "click 675 233", "wait 1", List, "frames 2", "click 400 230", "wait 1");
                Assert.Equal(new[] { "新楼层", "Lobby" }, Names());
                Assert.Equal("Lobby", FloorPlan.current.name);
                // The height field held "0", so one Backspace empties it; confirming at 640 490
                // also hides the settings panel.
                s.Do("click 668 120", "frames 2", "click 640 290", "key Backspace", "type 4.5", "click 640 490", "frames 2");
                Assert.Equal(4.5f, FloorPlan.current.Height);
                Assert.False(PlanSettingPanel.Instance.gameObject.activeSelf);
                s.Do("click 638 120", "click 929 182", "frames 2", "screen");
                Assert.True(LevelPanel.Instance.tempShowToggle);
                Assert.True(s.Printed("tip=\"显示室外\""));
                // Lobby is last in planList, the top-floor position the second test shows, so it
                // is removed rather than cleared.
                s.Do(Delete, "wait 1");
                Assert.Equal(new[] { "新楼层" }, Names());
                s.Do("click 194 120", "wait 1");
                Assert.Null(Building.current);
                Assert.Same(World.current.plan, FloorPlan.current);
            }
        }

        // A floor with an object is copied on top of the building; deleting a floor that is not the top one (or the only one) clears it instead.
        [Fact]
        public void CopyNeedsObjectsAndDeleteClearsAllButTheTopFloor()
        {
            using (Session s = InBuilding())
            {
                s.Do("cmd {\"cmd\":\"CreatePlacement\",\"id\":\"p1\",\"parentId\":\"f1\",\"bundleId\":\"59AB3EF4D3AA4A739C0B7DA28BD71772\"}", "wait 2", Copy, "wait 1");
                Assert.Equal(2, Building.current.planList.Count);
                Assert.Same(Building.current.GetTopPlan(), FloorPlan.current);
                Assert.False(FloorPlan.current.IsEmpty());
                // The row at y 180 is f1, the lower floor holding the placement; as it is not the
                // top floor, Delete empties it and the count stays 2.
                s.Do(List, "frames 2", "click 400 180", "wait 1", Delete, "wait 1");
                Assert.Equal(2, Building.current.planList.Count);
                Assert.True(Building.current.planList[0].IsEmpty());
                Assert.False(Building.current.planList[1].IsEmpty());
            }
        }
        // The top bar: a 3K screenshot taken and uploaded (its "share" answer), then the base map panel and quit.
        [Fact]
        public void TopBarScreenshotUploadBaseMapAndQuit()
        {
            using (Session s = Play.Start())
            {
                s.Do(Param, Edit, "wait 3", "click 218 30", "frames 2", "click 640 663", "click 629 679", "wait 1");
                Assert.Equal(1, WebWork.Instance.printScreenTextureType);
                Assert.Equal(3072, WebWork.Instance.printScreenTexture.width);
                s.Do("click 798 345", "wait 2", "click 629 460", "frames 2");
                Assert.Contains(s.Server.Requests, r => r == "POST /rest/web/file/save/S1");
                Assert.True(s.Printed("ExternalCall uModel.externalInterface(\"分享\",\"S1\",\"\")"));
                Assert.False(PrintScreenPanel.Instance.enabled);
                Assert.False(BaseMapPanel.Instance.gameObject.activeSelf);
                s.Do("click 359 30", "frames 2");
                Assert.True(BaseMapPanel.Instance.gameObject.activeSelf);
                s.Do("click 406 30", "frames 2");
                Assert.True(UnityEngine.Host.QuitRequested);
            }
        }
    }
}
