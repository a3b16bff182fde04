/*
 * Moves a door or window from one wall to another and can undo the move. The constructor stores
 * the object's ID, the new wall's ID and the current parent's ID as the old wall. Execute makes
 * the new wall the parent and UnExecute makes the old wall the parent again. Each direction
 * refreshes the door and window info of the receiving wall only. The three IDs are stored in JSON
 * under "id", "oWID" and "nWID".
 */
using UnityEngine;

namespace Dranonor
{
	public class CmdChangeDoorOrWinParent : BaseCommand
	{
		public static string CmdName = "ChangeDoorOrWinParent";
		string mDoorOrWinID;
		string mNewWallID;
		string mOldWallID;

		public CmdChangeDoorOrWinParent()
		{
		}
		
		public CmdChangeDoorOrWinParent(DoorOrWindow doorOrWin, Wall newWall)
		{
			mDoorOrWinID = doorOrWin.ID;
			mNewWallID = newWall.ID;
			// The current parent is read when the command is built, so build it before the object
			// is reparented.
			mOldWallID = doorOrWin.ParentObject.ID;
		}
		
		public override void Execute()
		{
            Wall wall = ObjectManager.Instance.FindObject<Wall>(mNewWallID);
			DoorOrWindow doorOrWin = ObjectManager.Instance.FindObject<DoorOrWindow>(mDoorOrWinID);
			doorOrWin.ParentObject = wall;
            wall.BuildAboutDoorOrWinsInfo();
		}
		
		public override void UnExecute()
		{
            Wall wall = ObjectManager.Instance.FindObject<Wall>(mOldWallID);
			DoorOrWindow doorOrWin = ObjectManager.Instance.FindObject<DoorOrWindow>(mDoorOrWinID);
			doorOrWin.ParentObject = wall;
            wall.BuildAboutDoorOrWinsInfo();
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
            jsonWriter.WritePropertyName("oWID");
            jsonWriter.Write(mOldWallID);
            jsonWriter.WritePropertyName("nWID");
            jsonWriter.Write(mNewWallID);
            jsonWriter.WritePropertyName("cmd");
            jsonWriter.Write(CmdName);
            jsonWriter.WriteObjectEnd();
            return jsonWriter.ToString();
		}
		
		/// <summary>
		/// Reads the same three keys that ToJson writes. The wall objects are looked up only when
		/// the command runs.
		/// </summary>
		public override void FromJson(LitJson.JsonData jsonData)
		{
			mDoorOrWinID = jsonData["id"].ToString();
            mOldWallID = jsonData["oWID"].ToString();
            mNewWallID = jsonData["nWID"].ToString();
		}
	}
}
