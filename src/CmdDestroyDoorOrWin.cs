/*
 * Deletes a door or window and can undo the deletion. Init stores the object's ID, a memento of
 * its state and its parent's ID while the object still exists. Execute destroys the object if it
 * is found and refreshes its wall's door and window info. UnExecute recreates the object under the
 * saved parent with the same ID, restores the memento, rebuilds it and refreshes the wall.
 */
using UnityEngine;

namespace Dranonor
{
	public class CmdDestroyDoorOrWin : BaseCommand
	{
		public static string CmdName = "DestroyDoorOrWin";
		private string mID;
		private IMemento mMemo;
		private string mParentId;

		public CmdDestroyDoorOrWin()
		{
			// Creates an empty DoorOrWindowMemento for FromJson to fill. The other constructors
			// take their memento from the object instead.
			mMemo = new DoorOrWindow.DoorOrWindowMemento();
		}
		
		public CmdDestroyDoorOrWin(string id)
		{
            // The object with this ID must exist, because Init reads its ID, its state and its
            // parent.
            Init(ObjectManager.Instance.FindObject<DoorOrWindow>(id));
		}
		
		public CmdDestroyDoorOrWin(DoorOrWindow doorOrWin)
		{
			Init(doorOrWin);
		}
		
		private void Init(DoorOrWindow doorOrWin)
		{
			mID = doorOrWin.ID;
			mMemo = doorOrWin.CreateMemento();
			mParentId = doorOrWin.ParentObject.ID;
		}
		
		public override void Execute()
		{
			DoorOrWindow doorOrWin = ObjectManager.Instance.FindObject<DoorOrWindow>(mID);
			if(doorOrWin != null)
            {
                // The wall is looked up before the destroy because it is found through the
                // object's parent.
                Wall wall = ObjectManager.Instance.FindObject<Wall>(doorOrWin.ParentObject.ID);
				ObjectManager.Instance.DestroyObject(mID);
                wall.BuildAboutDoorOrWinsInfo();
			}
		}
		
		public override void UnExecute()
		{
			// The parent is looked up as a BaseObject, but the refresh after the restore needs the
			// parent to be a Wall.
			BaseObject parent = ObjectManager.Instance.FindObject<BaseObject>(mParentId);
			DoorOrWindow doorOrWin = ObjectManager.Instance.CreateObject<DoorOrWindow>(mID, parent);
			doorOrWin.RestoreMemento(mMemo);
			doorOrWin.Build();
            Wall wall = ObjectManager.Instance.FindObject<Wall>(doorOrWin.ParentObject.ID);
            wall.BuildAboutDoorOrWinsInfo();
		}
		public override string ToJson()
		{
			LitJson.JsonWriter jsonWriter = new LitJson.JsonWriter();
			jsonWriter.WriteObjectStart();
			jsonWriter.WritePropertyName("id");
			jsonWriter.Write(mID);
			jsonWriter.WritePropertyName("pID");
			jsonWriter.Write(mParentId);
			jsonWriter.WritePropertyName("mem");
			jsonWriter.WriteObjectStart();
			mMemo.SerializeToJson(jsonWriter);
			jsonWriter.WriteObjectEnd();
			jsonWriter.WritePropertyName("cmd");
			jsonWriter.Write(CmdName);
			jsonWriter.WriteObjectEnd();
			return jsonWriter.ToString();
		}
		public override void FromJson(LitJson.JsonData jsonData)
		{
			mID = jsonData["id"].ToString();
			mParentId = jsonData["pID"].ToString();
			LitJson.JsonData memData = jsonData["mem"];
			
			// Deserializes into the memento that the default constructor created.
			mMemo.DeseriallizeFromJson(memData);
		}
	}
}
