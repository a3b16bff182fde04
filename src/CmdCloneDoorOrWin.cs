/*
 * Clones a door or window onto the same parent and can undo the clone. The new ID is generated
 * once, when the command is built, so every redo and every JSON replay reuse it. Execute clones
 * the source under that ID, gives the clone the source's parent and keeps it for GetResult.
 * UnExecute destroys the object with that ID.
 */
using UnityEngine;

namespace Dranonor
{
	public class CmdCloneDoorOrWin : BaseCommand
	{
		public static string CmdName = "CloneDoorOrWin";
		string mNewID;
		string mDoorOrWinID;
		
		DoorOrWindow mResult;

		public CmdCloneDoorOrWin()
		{
		}
		
		public CmdCloneDoorOrWin(DoorOrWindow doorOrWin)
		{
			mNewID = ObjectManager.Instance.GenObjectID();
			mDoorOrWinID = doorOrWin.ID;
		}
		
		public override void Execute()
		{
			DoorOrWindow doorOrWin = ObjectManager.Instance.FindObject<DoorOrWindow>(mDoorOrWinID);
			// The clone gets the pre-generated ID, which is the ID that UnExecute destroys.
			DoorOrWindow newDoorOrWin = doorOrWin.Clone(mNewID) as DoorOrWindow;
			newDoorOrWin.ParentObject = doorOrWin.ParentObject;
			mResult = newDoorOrWin;
		}
		
		public override void UnExecute()
		{
			ObjectManager.Instance.DestroyObject(mNewID);
		}
		
		/// <summary>
		/// Returns null until Execute has run. UnExecute does not clear this field.
		/// </summary>
		public DoorOrWindow GetResult()
		{
			return mResult;
		}
		
		public void Parse(string cmd)
		{
		}

        public override string ToJson()
        {
            LitJson.JsonWriter jsonWriter = new LitJson.JsonWriter();
            jsonWriter.WriteObjectStart();
            jsonWriter.WritePropertyName("id");
            jsonWriter.Write(mDoorOrWinID);
            jsonWriter.WritePropertyName("nID");
            jsonWriter.Write(mNewID);
            jsonWriter.WritePropertyName("cmd");
            jsonWriter.Write(CmdName);
            jsonWriter.WriteObjectEnd();
            return jsonWriter.ToString();
        }
		
        public override void FromJson(LitJson.JsonData jsonData)
        {
            mDoorOrWinID = jsonData["id"].ToString();
            mNewID = jsonData["nID"].ToString();
        }
	}
}
