/*
 * Removes the link Line between two objects and can recreate it on undo. The line ID is the two
 * object IDs joined by an underscore, the same key the creation command uses. The constructor and
 * the user-ID form of FromJson read the live line's parent and memento before Execute destroys it.
 * UnExecute rebuilds the line from that saved data.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    public class CmdDestoryLinkLine : BaseCommand
    {
        /// <summary>
        /// An empty LineMemento is prepared so FromJson can fill it from "mem".
        /// </summary>
        public CmdDestoryLinkLine()
        {
            mem = new Line.LineMemento();
        }
        
        /// <summary>
        /// The line must still exist here: its parent ID and memento are captured now, because
        /// Execute destroys it.
        /// </summary>
        public CmdDestoryLinkLine(BaseObject objA, BaseObject objB)
        {
            id = objA.ID + "_" + objB.ID;
            Line line = ObjectManager.Instance.FindObject<Line>(id);
            parentId = line.ParentObject.ID;
            mem = line.CreateMemento();
        }

        public static string CmdName = "DestoryLinkLine";

        public override void Execute()
        {
            ObjectManager.Instance.DestroyObject(id);
        }

        /// <summary>
        /// The line is recreated under the recorded parent with the same ID, restored from the
        /// memento, then built.
        /// </summary>
        public override void UnExecute()
        {
            BaseObject parent = ObjectManager.Instance.FindObject<BaseObject>(parentId);
            Line line = ObjectManager.Instance.CreateObject<Line>(id, parent);
            line.RestoreMemento(mem);
            line.Build();
        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();

            writer.WritePropertyName("cmd");
            writer.Write(CmdName);

            writer.WritePropertyName("id");
            writer.Write(id);

            writer.WritePropertyName("parentId");
            writer.Write(parentId);


            writer.WritePropertyName("mem");
            writer.WriteObjectStart();
            mem.SerializeToJson(writer);
            writer.WriteObjectEnd();

            writer.WriteObjectEnd();

            return writer.ToString();
        }

        /// <summary>
        /// Accepts either a stored ID with "parentId" and an optional "mem", or two user IDs. In
        /// the user-ID form the live line is read and a fresh memento replaces the empty one.
        /// </summary>
        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            if (jsonData.ContainsKey("id"))
            {
                id = jsonData["id"].ToString();
                parentId = jsonData["parentId"].ToString();
                if (jsonData.ContainsKey("mem"))
                {
                    mem.DeseriallizeFromJson(jsonData["mem"]);
                }
            }
            else if (jsonData.ContainsKey("sUId") && jsonData.ContainsKey("eUId"))
            {
                BaseObject objA = UserObjectManager.Instance.FindObject(jsonData["sUId"].ToString());
                BaseObject objB = UserObjectManager.Instance.FindObject(jsonData["eUId"].ToString());
                id = objA.ID + "_" + objB.ID;

                // Both key orders are tried because the creation command keeps argument order. For
                // objects with IDs "7" and "9", "7_9" is tried first, then "9_7".
                Line line = ObjectManager.Instance.FindObject<Line>(id);
                if (line == null)
                {
                    id = objB.ID + "_" + objA.ID;
                    line = ObjectManager.Instance.FindObject<Line>(id);
                }
                parentId = line.ParentObject.ID;
                mem = line.CreateMemento();
            }
        }

        string id;
        string parentId;
        IMemento mem;
    }
}
