/*
 * Destroys a leak water line as an undoable command, keeping a memento of its state and the ID of
 * its parent. Init takes the ID, parent ID and memento from the live object. Execute destroys the
 * line by ID. UnExecute recreates an object with the same ID under the parent, restores the
 * memento and builds it. ToJson nests the memento as a JSON object, and FromJson rebuilds it as a
 * LeakWaterLineMemento.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdDestroyLeakWaterLine : BaseCommand
    {
        public static string CmdName = "DestroyLeakWaterLine";

        string mID;
        string mParentID;
        IMemento mRouteMem;

        public CmdDestroyLeakWaterLine()
        {
        }

        public CmdDestroyLeakWaterLine(string id)
        {
            LeakWaterLine Route = ObjectManager.Instance.FindObject<LeakWaterLine>(id);
            Init(Route);
        }

        public CmdDestroyLeakWaterLine(LeakWaterLine pl)
        {
            Init(pl);
        }

        /// <summary>
        /// Must run before the line is destroyed, since the memento comes from the live object. The
        /// line must also have a parent object.
        /// </summary>
        private void Init(LeakWaterLine pl)
        {
            mID = pl.ID;
            mParentID = pl.ParentObject.ID;
            mRouteMem = pl.CreateMemento();
        }

        public override void Execute()
        {
            ObjectManager.Instance.DestroyObject(mID);
        }

        public override void UnExecute()
        {
            BaseObject parentObj = ObjectManager.Instance.FindObject(mParentID);
            // Recreated under the original ID, so commands that store this ID find the object
            // again after undo.
            LeakWaterLine pl = ObjectManager.Instance.CreateObject<LeakWaterLine>(mID, parentObj);
            // The memento is restored before Build, so the build works from the saved state.
            pl.RestoreMemento(mRouteMem);
            pl.Build();
        }

        public override string ToJson()
        {
            JsonWriter write = new JsonWriter();

            write.WriteObjectStart();

            write.WritePropertyName("id");
            write.Write(mID);

            write.WritePropertyName("pID");
            write.Write(mParentID);

            write.WritePropertyName("mem");
            write.WriteObjectStart();
            // The memento writes its own properties inside the object opened here, and that object
            // becomes the value of mem.
            mRouteMem.SerializeToJson(write);
            write.WriteObjectEnd();

            write.WritePropertyName("cmd"); //指令类型
            write.Write(CmdName);

            write.WriteObjectEnd();

            return write.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);

            mID = jsonData["id"].ToString();
            mParentID = jsonData["pID"].ToString();

            // The concrete memento type is chosen here so that it matches the object this command
            // restores.
            mRouteMem = new LeakWaterLine.LeakWaterLineMemento();
            mRouteMem.DeseriallizeFromJson(jsonData["mem"]);
        }
    }
}
