/*
 * Creates a FloorPlan with a name and height inside a given building, as an undoable and
 * JSON-serializable command. Only the building's ID is kept, and Execute looks the building up
 * again each time. The floor plan ID is fixed at construction or read from JSON, so undo and redo
 * act on the same object.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdCreateFloorPlan : BaseCommand
    {
        public CmdCreateFloorPlan()
        {
        }

        /// <summary>
        /// The plan ID is generated once here so that repeated Execute calls reuse it.
        /// </summary>
        public CmdCreateFloorPlan(string flName, float ht, Building building)
        {
            id = ObjectManager.Instance.GenObjectID();
            name = flName;
            height = ht;
            buildingId = building.ID;
        }

        public static string CmdName = "CreateFloorPlan";
        
        public FloorPlan GetResult()
        {
            return floor;
        }

        /// <summary>
        /// The building is resolved by ID at execution time, so the command can be replayed from
        /// JSON after the scene is rebuilt.
        /// </summary>
        public override void Execute()
        {
            Building building = ObjectManager.Instance.FindObject<Building>(buildingId);
            floor = ObjectManager.Instance.CreateObject<FloorPlan>(id, building);
            floor.BuildParam(name, height);
        }

        public override void UnExecute()
        {
            ObjectManager.Instance.DestroyObject(id);
        }

        /// <summary>
        /// Height is written as text with float.ToString and read back with float.Parse in
        /// FromJson. Every field is always written.
        /// </summary>
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WritePropertyName("id");
            writer.Write(id);
            writer.WritePropertyName("name");
            writer.Write(name);
            writer.WritePropertyName("height");
            writer.Write(height.ToString());
            writer.WritePropertyName("bID");
            writer.Write(buildingId);
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        /// <summary>
        /// All four keys are required. If any is missing, an error is logged and the fields keep
        /// their previous values.
        /// </summary>
        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            if (!jsonData.ContainsKey("id") || !jsonData.ContainsKey("name") || !jsonData.ContainsKey("height") || !jsonData.ContainsKey("bID"))
            {
                Debug.LogError(CmdName + " : 格式不正确！ 必须包含（id，name，height， bID）");
                return;
            }
            id = jsonData["id"].ToString();
            name = jsonData["name"].ToString();
            height = float.Parse(jsonData["height"].ToString());
            buildingId = jsonData["bID"].ToString();
        }

        string name;
        string id;
        float height;
        string buildingId;
        FloorPlan floor;
    }

}
