// Snapshot of one object's state for undo/redo and command JSON (written for the object tree's mementos).
using LitJson;

namespace Dranonor {
    /// <summary>
    /// SerializeToJson and DeseriallizeFromJson must use the same JSON layout, or a snapshot will
    /// not round-trip.
    /// </summary>
    public interface IMemento {
        string GetID();
        string GetParentID();
        string MementoType();
        void SerializeToJson(JsonWriter jsonWriter);
        void DeseriallizeFromJson(JsonData jsonData);
    }
}
