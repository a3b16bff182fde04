/*
 * Destroys a route as an undoable command, keeping a memento of the route and the ID of its parent
 * so that undo can rebuild it. Init records these from the live route. Execute destroys the route
 * by ID. UnExecute creates a route with the same ID under the parent, restores the memento and
 * calls Build. The memento travels through JSON as a nested object and is read back as a
 * RouteMemento.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdDestroyRoute : BaseCommand
    {
        public static string CmdName = "DestroyRoute";

        string mID;
        string mParentID;
        IMemento mRouteMem;

        public CmdDestroyRoute()
        {
        }

        public CmdDestroyRoute(string id)
        {
            Route Route = ObjectManager.Instance.FindObject<Route>(id);
            Init(Route);
        }

        public CmdDestroyRoute(Route pl)
        {
            Init(pl);
        }

        /// <summary>
        /// Takes its state from the live route, so it must run before the route is destroyed. The
        /// route must have a parent object.
        /// </summary>
        private void Init(Route pl)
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
            // Reusing the stored ID lets commands that reference this route by ID resolve it after
            // undo.
            Route pl = ObjectManager.Instance.CreateObject<Route>(mID, parentObj);
            // The memento is restored before Build, so the rebuilt route matches the saved state.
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

            // The memento is created as a RouteMemento before being filled from the nested mem
            // object.
            mRouteMem = new Route.RouteMemento();
            mRouteMem.DeseriallizeFromJson(jsonData["mem"]);
        }
    }
}
