using System.Linq;
using Dranonor.Player;
using LitJson;
using UnityEngine;
using Xunit;

namespace Dranonor.Tests
{
    // J37 viewpoints and viewpoint animations, J26's snapshot animation: RmkApp's catalogue item "视点" opens the viewpoint
    // panel (its buttons and the animation/key panels' buttons are the view's persistent calls); saves go to the server stand-in.
    // Points as printed by `screen`.
    public class ViewPointTests
    {
        /// <summary>
        /// The scene page with a world and one empty floor plan, ids as numbers with their clsId.
        /// </summary>
        const string Rmk = "open RmkScene {\"version\":\"0.3.3\",\"baseObjIdx\":10,\"objects\":{\"0\":{\"name\":\"World\",\"clsId\":0,\"plan\":{\"1\":{\"name\":\"FloorPlan\",\"clsId\":2}}}},\"bIdList\":[],\"simplify\":\"true\"}";
        /// <summary>
        /// The scene id 5187 is the prefix of every key Saved reads.
        /// </summary>
        const string Param = "page SetSceneParam {\"id\":\"5187\",\"name\":\"s\"}";
        // the catalogue's "Function" tab, its "虚拟物体" family, the item "视点"
        static readonly string[] ViewPointItem = { "click 1250 200", "frames 3", "click 1100 175", "frames 3", "click 1037 222", "frames 5" };
        /// <summary>
        /// Three backspaces clear a three-character default name such as 视点1 or 动画1.
        /// </summary>
        static readonly string[] Erase3 = { "key Backspace", "key Backspace", "key Backspace" };

        static Session Open()
        {
            Session s = Play.Start();
            // Param comes after the scene so the scene has an id; without it the panel does not
            // open.
            s.Do(Rmk, "wait 3", Param);
            s.Do(ViewPointItem);
            return s;
        }

        static JsonData Saved(Session s, string name)
        {
            // Saved strings are keyed "<scene id>/<name>".
            return JsonMapper.ToObject(s.Server.Strings["5187/" + name]);
        }

        // J37 plain viewpoints: two saved (screenshot, then the list), renamed, applied, one deleted.
        [Fact]
        public void ViewpointsSaveRenameApplyAndDelete()
        {
            using (Session s = Open())
            {
                Vector3 first = Camera.main.transform.position;
                // The scroll moves the camera, so the two viewpoints hold different views.
                s.Do("click 70 546", "wait 1", "scroll 3", "frames 5", "click 70 546", "wait 1");
                JsonData list = Saved(s, "snapshot");
                Assert.Equal(new[] { "视点1", "视点2" }, new[] { list[0]["name"].ToString(), list[1]["name"].ToString() });
                Assert.True(s.Server.Files.ContainsKey(list[1]["img"].ToString()));
                s.Do("click 174 254"); s.Do(Erase3); s.Do("type 大门", "key Return", "wait 1");
                Assert.Equal("大门", Saved(s, "snapshot")[1]["name"].ToString());
                s.Do("click 246 222", "wait 2");
                // Applying the first viewpoint has to put the camera back within 0.1 of where it
                // was saved.
                Assert.True(Vector3.Distance(first, Camera.main.transform.position) < 0.1f);
                s.Do("click 190 280", "click 130 546", "wait 1");
                list = Saved(s, "snapshot");
                Assert.Equal(1, list.Count);
                Assert.Equal("视点1", list[0]["name"].ToString());
                Assert.False(s.Printed("exception"));
            }
        }

        // The names the viewpoint list refuses: empty, one already taken; and no scene id yet: "save the scene first".
        [Fact]
        public void ViewpointNamesEmptyOrTakenAreRefusedAndAnUnsavedSceneOpensNothing()
        {
            using (Session s = Play.Start())
            {
                s.Do(Rmk, "wait 3");
                s.Do(ViewPointItem);
                Assert.Equal("请先保存场景", InfoPushPanel.Instance.info.text);
                Assert.False(ViewPointPanel.Instance.gameObject.activeSelf);
                s.Do(Param);
                s.Do(ViewPointItem);
                s.Do("click 70 546", "wait 1", "click 70 546", "wait 1");
                // Renaming the second viewpoint to the first one's name is refused.
                s.Do("click 174 254"); s.Do(Erase3); s.Do("type 视点1", "key Return", "wait 1");
                // An empty name is refused too; the asserts below show the name is still 视点2.
                s.Do("click 174 254"); s.Do(Erase3); s.Do("key Return", "wait 1");
                JsonData list = Saved(s, "snapshot");
                Assert.Equal("视点2", list[1]["name"].ToString());
                Assert.False(ViewPointPanel.Instance.CheckSameName("大门"));
            }
        }

        // J37 animations and J26's snapshot animation: two animations, keys new/insert/up/delete, the list reordered, played,
        // stopped by the play menu and by Esc, one animation deleted with its keys.
        [Fact]
        public void AnimationsEditKeysReorderPlayStopAndDelete()
        {
            using (Session s = Open())
            {
                // Opens the animation panel and adds two animations.
                s.Do("click 190 546", "wait 1", "click 356 524", "wait 1", "click 356 524", "wait 1");
                Assert.Equal(new[] { "动画1", "动画2" }, Enumerable.Range(0, 2).Select(i => Saved(s, "animlist")[i]["name"].ToString()));
                // dir names the server key of the second animation's key list.
                string dir = Saved(s, "animlist")[1]["dir"].ToString();
                // Two keys, with a scroll between them so their views differ.
                s.Do("click 524 524", "wait 1", "click 748 624", "wait 1", "scroll 3", "frames 5", "click 748 624", "wait 1");
                // insert after key 0: the new key is saved second and has the focus there
                s.Do("click 783 320", "frames 2", "click 818 624", "wait 1");
                JsonData keys = Saved(s, dir);
                string inserted = keys[1]["img"].ToString();
                Assert.Equal(3, keys.Count);
                Assert.Equal(1, ViewPointAnimManager.Instance.focusKeyIdx);
                // An image's number is the part of its file name before '_'; e.g. ".../12_a.jpg"
                // gives 12. The inserted key's number is larger, so it was made later although it
                // is saved second.
                Assert.True(int.Parse(inserted.Split('/').Last().Split('_')[0]) > int.Parse(keys[2]["img"].ToString().Split('/').Last().Split('_')[0]));
                // Up moves the inserted key to the front, and the focus follows it.
                s.Do("click 888 624", "wait 1");
                Assert.Equal(inserted, Saved(s, dir)[0]["img"].ToString());
                Assert.Equal(0, ViewPointAnimManager.Instance.focusKeyIdx);
                s.Do("click 818 650", "wait 1");
                Assert.Equal(2, Saved(s, dir).Count);
                // Deleting a key also removes its image file.
                Assert.False(s.Server.Files.ContainsKey(inserted));
                // back to the list: 动画2 (2 keys) up to the top, played from its play button, stopped
                s.Do("click 888 650", "frames 3", "click 356 550", "wait 1");
                Assert.Equal("动画2", Saved(s, "animlist")[0]["name"].ToString());
                Assert.Equal(2, (int)Saved(s, "animlist")[0]["count"]);
                s.Do("scroll 3", "frames 5");
                Vector3 before = Camera.main.transform.position;
                s.Do("click 530 192", "wait 1");
                Assert.True(ViewPointAnimMenu.Instance.playMenu.activeSelf);
                Assert.True(SnapshotAnimTools.Instance.IsPlaying());
                Assert.NotEqual(before, Camera.main.transform.position);
                s.Do("click 640 660", "frames 3");
                Assert.False(SnapshotAnimTools.Instance.IsPlaying());
                // Reopens the list, selects and plays the animation, then stops it with Esc.
                s.Do("click 190 546", "wait 1", "click 360 200", "click 530 192", "wait 1", "key Escape", "frames 3");
                Assert.False(SnapshotAnimTools.Instance.IsPlaying());
                // delete 动画2: its key list is removed from the server
                s.Do("click 190 546", "wait 1", "click 360 200", "click 468 550", "wait 1");
                Assert.Equal(1, Saved(s, "animlist").Count);
                Assert.False(s.Server.Strings.ContainsKey("5187/" + dir));
                Assert.False(s.Printed("exception"));
            }
        }
        // The animation list's bounds: down at the bottom and up at the top keep the order; a taken or empty name is refused.
        [Fact]
        public void AnimationListKeepsItsBoundsAndRefusesTakenOrEmptyNames()
        {
            using (Session s = Open())
            {
                s.Do("click 190 546", "wait 1", "click 356 524", "wait 1", "click 356 524", "wait 1");
                // Down on the last animation leaves it last.
                s.Do("click 412 550", "wait 1");
                Assert.Equal(1, ViewPointAnimManager.Instance.animIdx);
                Assert.Equal("动画2", Saved(s, "animlist")[1]["name"].ToString());
                // The first click moves it to the top; the second, on the top one, changes
                // nothing.
                s.Do("click 356 550", "wait 1", "click 356 550", "wait 1");
                Assert.Equal(0, ViewPointAnimManager.Instance.animIdx);
                Assert.Equal("动画2", Saved(s, "animlist")[0]["name"].ToString());
                // A taken name is refused.
                s.Do("click 468 524", "frames 2", "click 390 192"); s.Do(Erase3); s.Do("type 动画1", "key Return", "wait 1");
                // An empty name is refused too, so the order and names are unchanged.
                s.Do("click 468 524", "frames 2", "click 390 192"); s.Do(Erase3); s.Do("key Return", "wait 1");
                Assert.Equal(new[] { "动画2", "动画1" }, Enumerable.Range(0, 2).Select(i => Saved(s, "animlist")[i]["name"].ToString()));
                s.Do("click 468 524", "frames 2", "click 390 192"); s.Do(Erase3); s.Do("type 巡检", "key Return", "wait 1");
                Assert.Equal("巡检", Saved(s, "animlist")[0]["name"].ToString());
            }
        }
    }
}
