/*
 * Holds three undoable commands that change rooms and floors and can be stored as JSON. Each one
 * keeps the target's ID and its values before and after the change, looks the object up through
 * ObjectManager on every Execute and UnExecute, and writes one set of values or the other.
 * CmdRoomParam swaps a room's name. CmdRoomCopyParam puts another room's name, user ID and floor,
 * ceiling and roof settings onto a room, and can put off capturing the room's own values until it
 * first runs. CmdFloorParam swaps a floor's grid size, offset, height, angle and visibility and
 * rebuilds the room that owns it.
 */
using UnityEngine;

namespace Dranonor
{
    public class CmdRoomParam : BaseCommand
    {
        /// <summary>
        /// Written as the "cmd" property by ToJson.
        /// </summary>
        public static string CmdName = "RoomParam";
        private string mID;
        private string oldTitle;
        private string newTitle;

        public CmdRoomParam()
            : base()
        {

        }

        /// <summary>
        /// Built after the room has already been renamed: the caller passes the previous name, and
        /// the current room.name becomes the new name. For example, when renaming "Kitchen" to
        /// "Dining", pass "Kitchen" once room.name already reads "Dining".
        /// </summary>
        public CmdRoomParam(Room room, string oldTitle)
        {
            mID = room.ID;
            this.oldTitle = oldTitle;

            newTitle = room.name;
        }

        /// <summary>
        /// Finds the room by its stored ID each time rather than holding a reference, so the
        /// command only needs an object with that ID to exist when it runs.
        /// </summary>
        public override void Execute()
        {
            Room room = ObjectManager.Instance.FindObject<Room>(mID);
      
            room.name = newTitle;
        }

        public override void UnExecute()
        {
            Room room = ObjectManager.Instance.FindObject<Room>(mID);
            room.name = oldTitle;
        }

        /// <summary>
        /// Writes the command name, room ID and both titles as flat string properties; FromJson
        /// reads "id", "old" and "new" back under the same keys.
        /// </summary>
        public override string ToJson()
        {
            LitJson.JsonWriter writer = new LitJson.JsonWriter();
            writer.WriteObjectStart();
            {
                writer.WritePropertyName("cmd");
                writer.Write(CmdName);

                writer.WritePropertyName("id");
                writer.Write(mID);

                writer.WritePropertyName("old");
                writer.Write(oldTitle);

                writer.WritePropertyName("new");
                writer.Write(newTitle);
            }
            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);

            mID = jsonData["id"].ToString();
            oldTitle = jsonData["old"].ToString();
            newTitle = jsonData["new"].ToString();
        }
    }

    /// <summary>
    /// Makes a room take on another room's name, user ID and floor, ceiling and roof settings. The
    /// this* fields snapshot the room being changed, written under "src" in JSON. The other* fields
    /// hold the room being copied from, written under "dst". Execute applies the other* set and
    /// UnExecute applies the this* set.
    /// </summary>
    public class CmdRoomCopyParam : BaseCommand
    {
        public static string CmdName = "RoomCopyParam";
        private string mID;
        private string otherID;
        private string thisTitle;
        private string otherTitle;
        private string thisUserID;
        private string otherUserID;
        /// <summary>
        /// True while the changed room's own values have not been captured yet because the room
        /// could not be found at construction; Execute then captures them before it overwrites
        /// anything.
        /// </summary>
        private bool waitReport;
        /// <summary>
        /// One surface's settings as a value snapshot; because this is a struct, each copy is
        /// independent of the Floor it was read from and of every other copy.
        /// </summary>
        protected struct FloorParam
        {
            public string bundleID;
            public float height;
            public Vector2 blockSize;
            public Vector2 blockOffset;
            public float blockAngle;
            public bool show;
            /// <summary>
            /// GetFloorParam and SetFloorParam leave tempShow untouched, so it keeps its default
            /// false unless FromJson reads a "1"; it is still written to JSON as the seventh array
            /// entry.
            /// </summary>
            public bool tempShow;
        }
        private FloorParam thisFloorParam;
        private FloorParam otherFloorParam;
        private FloorParam thisCeilingParam;
        private FloorParam otherCeilingParam;
        private FloorParam thisRoofParam;
        private FloorParam otherRoofParam;
        public CmdRoomCopyParam()
            : base()
        {

        }

        /// <summary>
        /// Both rooms are at hand, so both snapshots are taken right away and waitReport starts
        /// false.
        /// </summary>
        public CmdRoomCopyParam(Room room, Room other)
        {
            mID = room.ID;
            otherID = other.ID;
            otherTitle = other.name;
            thisTitle = room.name;
            otherUserID = other.UserID;
            thisUserID = room.UserID;

            thisFloorParam = GetFloorParam(room.GetFloor());
            thisCeilingParam = GetFloorParam(room.GetCeiling());
            thisRoofParam = GetFloorParam(room.GetRoof());
            otherFloorParam = GetFloorParam(other.GetFloor());
            otherCeilingParam = GetFloorParam(other.GetCeiling());
            otherRoofParam = GetFloorParam(other.GetRoof());

            waitReport = false;
        }

        /// <summary>
        /// Used when the room to be changed may not exist yet under roomID. If FindObject returns
        /// null, only the source room is captured here, and waitReport makes Execute read the
        /// target's values the first time it runs.
        /// </summary>
        public CmdRoomCopyParam(string roomID, Room other)
        {
            mID = roomID;
            Room room = ObjectManager.Instance.FindObject<Room>(mID);
            if (room == null)
            {
                waitReport = true;
            }
            else
            {
                thisTitle = room.name;
                thisUserID = room.UserID;

                thisFloorParam = GetFloorParam(room.GetFloor());
                thisCeilingParam = GetFloorParam(room.GetCeiling());
                thisRoofParam = GetFloorParam(room.GetRoof());
            }

            otherID = other.ID;
            otherTitle = other.name;
            otherUserID = other.UserID;

            otherFloorParam = GetFloorParam(other.GetFloor());
            otherCeilingParam = GetFloorParam(other.GetCeiling());
            otherRoofParam = GetFloorParam(other.GetRoof());
        }

        /// <summary>
        /// Reads a floor's texture bundle, height, block size, offset, angle and visibility into a
        /// new snapshot; the same method serves the floor, ceiling and roof, because each of them
        /// is passed as a Floor.
        /// </summary>
        protected FloorParam GetFloorParam(Floor floor)
        {
            return new FloorParam(){
                bundleID = floor.TextureBundleID,
                height = floor.Height,
                blockSize = floor.BlockSize,
                blockOffset = floor.BlockOffset,
                blockAngle = floor.BlockAngle,
                show = floor.StateShow
            };
        }

        /// <summary>
        /// Writes a snapshot back field by field but rebuilds nothing, so callers run room.Build()
        /// once all three surfaces are set.
        /// </summary>
        protected void SetFloorParam(Floor floor, FloorParam fp)
        {
            floor.TextureBundleID = fp.bundleID;
            floor.Height = fp.height;
            floor.BlockSize = fp.blockSize;
            floor.BlockOffset = fp.blockOffset;
            floor.BlockAngle = fp.blockAngle;
            floor.StateShow = fp.show;
        }

        public override void Execute()
        {
            Room room = ObjectManager.Instance.FindObject<Room>(mID);
            // The deferred capture must happen before the assignments below. If the values were
            // read afterwards, the copied values would be recorded as the room's own, and
            // UnExecute would restore nothing. Clearing the flag keeps later redos from
            // overwriting the snapshot.
            if (waitReport)
            {
                thisTitle = room.name;
                thisUserID = room.UserID;

                thisFloorParam = GetFloorParam(room.GetFloor());
                thisCeilingParam = GetFloorParam(room.GetCeiling());
                thisRoofParam = GetFloorParam(room.GetRoof());

                waitReport = false;
            }

            // The title and user ID are taken over along with the surfaces, so after Execute the
            // room carries the source room's name.
            room.name = otherTitle;
            room.UserID = otherUserID;

            SetFloorParam(room.GetFloor(), otherFloorParam);
            SetFloorParam(room.GetCeiling(), otherCeilingParam);
            SetFloorParam(room.GetRoof(), otherRoofParam);

            room.Build();
        }

        /// <summary>
        /// Restores the snapshot taken at construction or at the first Execute, then rebuilds the
        /// room once after all three surfaces are set.
        /// </summary>
        public override void UnExecute()
        {
            Room room = ObjectManager.Instance.FindObject<Room>(mID);
            room.name = thisTitle;
            room.UserID = thisUserID;

            SetFloorParam(room.GetFloor(), thisFloorParam);
            SetFloorParam(room.GetCeiling(), thisCeilingParam);
            SetFloorParam(room.GetRoof(), thisRoofParam);

            room.Build();
        }

        public override string ToJson()
        {
            LitJson.JsonWriter writer = new LitJson.JsonWriter();
            writer.WriteObjectStart();
            {
                writer.WritePropertyName("cmd");
                writer.Write(CmdName);

                // "wait" records whether the target's snapshot is still pending, as "1" or "0";
                // after the first Execute it is always "0".
                writer.WritePropertyName("wait");
                writer.Write(waitReport ? "1" : "0");

                writer.WritePropertyName("src");
                {
                    writer.WriteObjectStart();
                    writer.WritePropertyName("id");
                    writer.Write(mID);

                    writer.WritePropertyName("title");
                    writer.Write(thisTitle);

                    writer.WritePropertyName("uid");
                    writer.Write(thisUserID);

                    // Each surface is a seven-entry array in fixed order: bundle ID, height, block
                    // size, block offset, angle, show, tempShow. FromJson reads it by index 0 to
                    // 6, so the order must match in both places. Heights and angles are written
                    // with float.ToString() and read back with float.Parse, both of which use the
                    // current culture.
                    writer.WritePropertyName("floor");
                    writer.WriteArrayStart();
                    writer.Write(thisFloorParam.bundleID);
                    writer.Write(thisFloorParam.height.ToString());
                    writer.Write(StringConverter.ToString(thisFloorParam.blockSize));
                    writer.Write(StringConverter.ToString(thisFloorParam.blockOffset));
                    writer.Write(thisFloorParam.blockAngle.ToString());
                    writer.Write(thisFloorParam.show ? "1" : "0");
                    writer.Write(thisFloorParam.tempShow ? "1" : "0");
                    writer.WriteArrayEnd();

                    writer.WritePropertyName("ceil");
                    writer.WriteArrayStart();
                    writer.Write(thisCeilingParam.bundleID);
                    writer.Write(thisCeilingParam.height.ToString());
                    writer.Write(StringConverter.ToString(thisCeilingParam.blockSize));
                    writer.Write(StringConverter.ToString(thisCeilingParam.blockOffset));
                    writer.Write(thisCeilingParam.blockAngle.ToString());
                    writer.Write(thisCeilingParam.show ? "1" : "0");
                    writer.Write(thisCeilingParam.tempShow ? "1" : "0");
                    writer.WriteArrayEnd();

                    writer.WritePropertyName("roof");
                    writer.WriteArrayStart();
                    writer.Write(thisRoofParam.bundleID);
                    writer.Write(thisRoofParam.height.ToString());
                    writer.Write(StringConverter.ToString(thisRoofParam.blockSize));
                    writer.Write(StringConverter.ToString(thisRoofParam.blockOffset));
                    writer.Write(thisRoofParam.blockAngle.ToString());
                    writer.Write(thisRoofParam.show ? "1" : "0");
                    writer.Write(thisRoofParam.tempShow ? "1" : "0");
                    writer.WriteArrayEnd();
                    writer.WriteObjectEnd();
                }

                // The source room's data uses the same layout as "src", so both halves are read
                // back by identical index code.
                writer.WritePropertyName("dst");
                {
                    writer.WriteObjectStart();
                    writer.WritePropertyName("id");
                    writer.Write(otherID);

                    writer.WritePropertyName("title");
                    writer.Write(otherTitle);

                    writer.WritePropertyName("uid");
                    writer.Write(otherUserID);

                    writer.WritePropertyName("floor");
                    writer.WriteArrayStart();
                    writer.Write(otherFloorParam.bundleID);
                    writer.Write(otherFloorParam.height.ToString());
                    writer.Write(StringConverter.ToString(otherFloorParam.blockSize));
                    writer.Write(StringConverter.ToString(otherFloorParam.blockOffset));
                    writer.Write(otherFloorParam.blockAngle.ToString());
                    writer.Write(otherFloorParam.show ? "1" : "0");
                    writer.Write(otherFloorParam.tempShow ? "1" : "0");
                    writer.WriteArrayEnd();

                    writer.WritePropertyName("ceil");
                    writer.WriteArrayStart();
                    writer.Write(otherCeilingParam.bundleID);
                    writer.Write(otherCeilingParam.height.ToString());
                    writer.Write(StringConverter.ToString(otherCeilingParam.blockSize));
                    writer.Write(StringConverter.ToString(otherCeilingParam.blockOffset));
                    writer.Write(otherCeilingParam.blockAngle.ToString());
                    writer.Write(otherCeilingParam.show ? "1" : "0");
                    writer.Write(otherCeilingParam.tempShow ? "1" : "0");
                    writer.WriteArrayEnd();

                    writer.WritePropertyName("roof");
                    writer.WriteArrayStart();
                    writer.Write(otherRoofParam.bundleID);
                    writer.Write(otherRoofParam.height.ToString());
                    writer.Write(StringConverter.ToString(otherRoofParam.blockSize));
                    writer.Write(StringConverter.ToString(otherRoofParam.blockOffset));
                    writer.Write(otherRoofParam.blockAngle.ToString());
                    writer.Write(otherRoofParam.show ? "1" : "0");
                    writer.Write(otherRoofParam.tempShow ? "1" : "0");
                    writer.WriteArrayEnd();
                    writer.WriteObjectEnd();
                }
            }
            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);

            // Only "1" reads as true, here and for show and tempShow; any other string reads as
            // false.
            waitReport = jsonData["wait"].ToString() == "1" ? true : false;

            LitJson.JsonData src = jsonData["src"];
            // The "src" id restores mID, the room that Execute changes and UnExecute restores.
            mID = src["id"].ToString();

            thisTitle = src["title"].ToString();
            // A null user ID is kept as null instead of being turned into a string.
            thisUserID = src["uid"] != null ? src["uid"].ToString() : null;
            LitJson.JsonData floor = src["floor"];
            thisFloorParam.bundleID = floor[0].ToString();
            thisFloorParam.height = float.Parse(floor[1].ToString());
            thisFloorParam.blockSize = StringConverter.ParseVector2(floor[2].ToString());
            thisFloorParam.blockOffset = StringConverter.ParseVector2(floor[3].ToString());
            thisFloorParam.blockAngle = float.Parse(floor[4].ToString());
            thisFloorParam.show = floor[5].ToString() == "1" ? true : false;
            thisFloorParam.tempShow = floor[6].ToString() == "1" ? true : false;

            LitJson.JsonData ceil = src["ceil"];
            thisCeilingParam.bundleID = ceil[0].ToString();
            thisCeilingParam.height = float.Parse(ceil[1].ToString());
            thisCeilingParam.blockSize = StringConverter.ParseVector2(ceil[2].ToString());
            thisCeilingParam.blockOffset = StringConverter.ParseVector2(ceil[3].ToString());
            thisCeilingParam.blockAngle = float.Parse(ceil[4].ToString());
            thisCeilingParam.show = ceil[5].ToString() == "1" ? true : false;
            thisCeilingParam.tempShow = ceil[6].ToString() == "1" ? true : false;

            LitJson.JsonData roof = src["roof"];
            thisRoofParam.bundleID = roof[0].ToString();
            thisRoofParam.height = float.Parse(roof[1].ToString());
            thisRoofParam.blockSize = StringConverter.ParseVector2(roof[2].ToString());
            thisRoofParam.blockOffset = StringConverter.ParseVector2(roof[3].ToString());
            thisRoofParam.blockAngle = float.Parse(roof[4].ToString());
            thisRoofParam.show = roof[5].ToString() == "1" ? true : false;
            thisRoofParam.tempShow = roof[6].ToString() == "1" ? true : false;


            // The "dst" object fills the other* fields, which are the values Execute copies onto
            // the room.
            LitJson.JsonData dst = jsonData["dst"];
            otherID = dst["id"].ToString();

            otherTitle = dst["title"].ToString();
            otherUserID = dst["uid"] != null ? dst["uid"].ToString() : null;
            LitJson.JsonData floor1 = dst["floor"];
            otherFloorParam.bundleID = floor1[0].ToString();
            otherFloorParam.height = float.Parse(floor1[1].ToString());
            otherFloorParam.blockSize = StringConverter.ParseVector2(floor1[2].ToString());
            otherFloorParam.blockOffset = StringConverter.ParseVector2(floor1[3].ToString());
            otherFloorParam.blockAngle = float.Parse(floor1[4].ToString());
            otherFloorParam.show = floor1[5].ToString() == "1" ? true : false;
            otherFloorParam.tempShow = floor1[6].ToString() == "1" ? true : false;

            LitJson.JsonData ceil1 = dst["ceil"];
            otherCeilingParam.bundleID = ceil1[0].ToString();
            otherCeilingParam.height = float.Parse(ceil1[1].ToString());
            otherCeilingParam.blockSize = StringConverter.ParseVector2(ceil1[2].ToString());
            otherCeilingParam.blockOffset = StringConverter.ParseVector2(ceil1[3].ToString());
            otherCeilingParam.blockAngle = float.Parse(ceil1[4].ToString());
            otherCeilingParam.show = ceil1[5].ToString() == "1" ? true : false;
            otherCeilingParam.tempShow = ceil1[6].ToString() == "1" ? true : false;

            LitJson.JsonData roof1 = dst["roof"];
            otherRoofParam.bundleID = roof1[0].ToString();
            otherRoofParam.height = float.Parse(roof1[1].ToString());
            otherRoofParam.blockSize = StringConverter.ParseVector2(roof1[2].ToString());
            otherRoofParam.blockOffset = StringConverter.ParseVector2(roof1[3].ToString());
            otherRoofParam.blockAngle = float.Parse(roof1[4].ToString());
            otherRoofParam.show = roof1[5].ToString() == "1" ? true : false;
            otherRoofParam.tempShow = roof1[6].ToString() == "1" ? true : false;
        }
    }

    /// <summary>
    /// Changes a floor's grid size, grid offset, height, rotation angle and visibility, and undo
    /// puts the earlier values back.
    /// </summary>
    public class CmdFloorParam : BaseCommand
    {
        public static string CmdName = "FloorParam";
        private string mID;
        private Vector2 oldGridSize;
        private Vector2 newGridSize;
        private Vector2 oldGridOffset;
        private Vector2 newGridOffset;
        private float oldAboveHeight;
        private float newAboveHeight;
        private float oldRotAngle;
        private float newRotAngle;
        private bool oldShow;
        private bool newShow;

        public CmdFloorParam()
            : base()
        {

        }

        /// <summary>
        /// Built after the floor has been edited: the caller supplies the earlier values, and the
        /// current floor properties become the new ones. For example, if the height was 0 and is
        /// now 2.5, pass oldAboveHeight 0, and the constructor reads newAboveHeight 2.5 from
        /// floor.Height.
        /// </summary>
        public CmdFloorParam(Floor floor, Vector2 oldGridSize,Vector2 oldGridOffset,float oldAboveHeight, float oldRotAngle,bool oldShow)
        {
            mID = floor.ID;
            this.oldGridSize = oldGridSize;
            this.oldGridOffset = oldGridOffset;
            this.oldAboveHeight = oldAboveHeight;
            this.oldRotAngle = oldRotAngle;
            this.oldShow = oldShow;

            newGridSize = floor.BlockSize;
            newGridOffset = floor.BlockOffset;
            newAboveHeight = floor.Height;
            newRotAngle = floor.BlockAngle;
            newShow = floor.StateShow;
        }

        /// <summary>
        /// Sets the four layout values, rebuilds the owning room through floor.GetRoom(), and only
        /// then assigns StateShow; UnExecute follows the same order with the old values.
        /// </summary>
        public override void Execute()
        {
            Floor floor = ObjectManager.Instance.FindObject<Floor>(mID);

            floor.BlockSize = newGridSize;
            floor.Height = newAboveHeight;
            floor.BlockAngle = newRotAngle;
            floor.BlockOffset = newGridOffset;
            floor.GetRoom().Build();      
            floor.StateShow = newShow;
        }

        public override void UnExecute()
        {
            Floor floor = ObjectManager.Instance.FindObject<Floor>(mID);
            floor.BlockSize = oldGridSize;
            floor.Height = oldAboveHeight;
            floor.BlockAngle = oldRotAngle;
            floor.BlockOffset = oldGridOffset;
            floor.GetRoom().Build();
            floor.StateShow = oldShow;
        }

        public override string ToJson()
        {
            LitJson.JsonWriter writer = new LitJson.JsonWriter();
            writer.WriteObjectStart();
            {
                writer.WritePropertyName("cmd");
                writer.Write(CmdName);

                writer.WritePropertyName("id");
                writer.Write(mID);

                // The old and new values are each a five-entry array: grid size, grid offset,
                // height, angle, then show as "1" or "0"; FromJson reads positions 0 to 4 in that
                // order.
                writer.WritePropertyName("old");
                writer.WriteArrayStart();
                writer.Write(StringConverter.ToString(oldGridSize));
                writer.Write(StringConverter.ToString(oldGridOffset));
                writer.Write(oldAboveHeight.ToString());
                writer.Write(oldRotAngle.ToString());
                writer.Write(oldShow ? "1" : "0");
                writer.WriteArrayEnd();

                writer.WritePropertyName("new");
                writer.WriteArrayStart();
                writer.Write(StringConverter.ToString(newGridSize));
                writer.Write(StringConverter.ToString(newGridOffset));
                writer.Write(newAboveHeight.ToString());
                writer.Write(newRotAngle.ToString());
                writer.Write(newShow ? "1" : "0");
                writer.WriteArrayEnd();
            }
            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);

            mID = jsonData["id"].ToString();

            LitJson.JsonData old = jsonData["old"];
            oldGridSize = StringConverter.ParseVector2(old[0].ToString());
            oldGridOffset = StringConverter.ParseVector2(old[1].ToString());
            oldAboveHeight = float.Parse(old[2].ToString());
            oldRotAngle = float.Parse(old[3].ToString());
            // Unlike in CmdRoomCopyParam, any string other than "0" reads as true here.
            oldShow = old[4].ToString() == "0" ? false : true;


            // The "new" array uses the same five positions as "old".
            LitJson.JsonData _new = jsonData["new"];
            newGridSize = StringConverter.ParseVector2(_new[0].ToString());
            newGridOffset = StringConverter.ParseVector2(_new[1].ToString());
            newAboveHeight = float.Parse(_new[2].ToString());
            newRotAngle = float.Parse(_new[3].ToString());
            newShow = _new[4].ToString() == "0" ? false : true;
        }
    }
}
