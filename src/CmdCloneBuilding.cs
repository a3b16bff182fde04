/*
 * Undoable clone of a Building. The first Execute clones the source under the same parent, builds
 * it, and keeps a memento plus the parent ID. Later Executes, such as a redo or a run after
 * FromJson, recreate the clone with the same ID from that memento instead. Every Execute shows the
 * result. UnExecute destroys the clone by ID, and ToJson/FromJson carry the source, clone and
 * parent IDs and the memento so the command can be replayed.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
public class CmdCloneBuilding : BaseCommand {

    public static string CmdName = "CloneBuilding";
    string sourceID;
    string cloneID;

    string parentID;

    IMemento cloneMem;

    Building resultObj;

    public BaseObject GetResult()
    {
        return resultObj;
    }

    public CmdCloneBuilding()
	{
	}

    public CmdCloneBuilding( Building build)
    {
        sourceID = build.ID;

        // The clone ID is fixed at construction, so redo and serialization refer to the same
        // object.
        cloneID = ObjectManager.Instance.GenObjectID();
    }


	public override void Execute()
	{
        // A null memento marks the first run. FromJson fills the memento in, so a deserialized
        // command takes the restore path.
        if (cloneMem == null)
        {
            //第1次执行
            Building target = ObjectManager.Instance.FindObject<Building>(sourceID);
            Building clone = target.Clone(cloneID) as Building;
            clone.ParentObject = target.ParentObject;

            clone.Build();

            parentID = clone.ParentObject.ID;

            // The snapshot is taken after Build, so a later restore rebuilds from the built state.
            cloneMem = clone.CreateMemento();
            resultObj = clone;
        }
        else
        {
            BaseObject parent = ObjectManager.Instance.FindObject(parentID);
            Building clone = ObjectManager.Instance.CreateObject<Building>(cloneID, parent);

            clone.RestoreMemento(cloneMem);
            clone.Build();

            resultObj = clone;
        }

        resultObj.Show(true);
        
	}

    public override void UnExecute()
    {
        ObjectManager.Instance.DestroyObject(cloneID);
    }

    public override string ToJson()
    {
        JsonWriter writer = new JsonWriter();
        writer.WriteObjectStart();

        writer.WritePropertyName("cmd");
        writer.Write(CmdName);

        writer.WritePropertyName("sID");
        writer.Write(sourceID);

        writer.WritePropertyName("dID");
        writer.Write(cloneID);

        writer.WritePropertyName("pID");
        writer.Write(parentID);

        writer.WritePropertyName("mem");
        writer.WriteObjectStart();
        // ToJson needs Execute or FromJson to have run first, because cloneMem is only set there.
        cloneMem.SerializeToJson(writer);
        writer.WriteObjectEnd();


        writer.WriteObjectEnd();

        return writer.ToString();

    }


    public override void FromJson(JsonData jsonData)
    {
        base.FromJson(jsonData);

        sourceID = jsonData["sID"].ToString();
        cloneID = jsonData["dID"].ToString();
        parentID = jsonData["pID"].ToString();

        JsonData memData = jsonData["mem"];
        // The factory picks the memento's concrete type from its "type" field before the rest of
        // its data is read.
        cloneMem = ObjectFactory.CreateMemento(memData["type"].ToString());

        cloneMem.DeseriallizeFromJson(memData);
    }
}
}
