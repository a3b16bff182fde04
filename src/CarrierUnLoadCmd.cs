/*
 * Counterpart of the load command. FromJson reads targetID and itemID and saves the item's current
 * parent ID, Execute reassigns the item's ParentObject, and UnExecute puts the item back under the
 * target's transform. As with loading, nothing happens until FromJson has set both IDs.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
public class CarrierUnLoadCmd : BaseCommand {

    string targetID;
    string itemID;
    private string parentID;

    public CarrierUnLoadCmd()
    {
    }

    public override void Execute()
    {
        if (!string.IsNullOrEmpty(targetID) && !string.IsNullOrEmpty(itemID))
        {
            BaseObject targetObj = UserObjectManager.Instance.FindObject(targetID);
            // The "as" cast yields null when the object found is not a Placement.
            Placement itemObj = UserObjectManager.Instance.FindObject(itemID) as Placement;

            itemObj.ParentObject = targetObj;
            itemObj.ParentObject = ObjectManager.Instance.FindObject(parentID);
        }
    }

    public override void UnExecute()
    {
        if (!string.IsNullOrEmpty(targetID) && !string.IsNullOrEmpty(itemID))
        {
            BaseObject targetObj = UserObjectManager.Instance.FindObject(targetID);
            BaseObject itemObj = UserObjectManager.Instance.FindObject(itemID);

            // Undo attaches through the transform parent, the same way the load command attaches
            // an item.
            itemObj.transform.parent = targetObj.transform;
        }
    }

    public override void FromJson(JsonData jsonData)
    {

        if (!jsonData.Inst_Object.ContainsKey("targetID") || !jsonData.Inst_Object.ContainsKey("itemID"))
        {
            Debug.LogError("命令格式错误!!");
            Debug.Log("移动命令格式： 1. UnLoad targetID itemID");
            return;
        }

        targetID = jsonData.Inst_Object["targetID"].ToString();
        itemID = jsonData.Inst_Object["itemID"].ToString();

        BaseObject itemObj = UserObjectManager.Instance.FindObject(itemID);
        // This is read when the command is parsed, so it reflects where the item sat before the
        // command ran.
        parentID = itemObj.ParentObject.ID;
    }

}
}
