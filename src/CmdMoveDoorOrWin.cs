/*
 * Moves a door or window by an offset, possibly onto another wall, and can undo the move. Execute
 * detaches the object and refreshes the old wall, adds the offset to its position, attaches it to
 * the new wall, then rebuilds that wall and its door and window info. UnExecute does the same with
 * the walls swapped and the offset subtracted. The old and new wall may be the same wall.
 */
using UnityEngine;

namespace Dranonor
{
	public class CmdMoveDoorOrWin : BaseCommand
	{
		public static string CmdName = "MoveDoorOrWin";
		Vector3 offSetMove;
        string doorOrWinID;
        string mOldWallID;
        string mNewWallID;

		public CmdMoveDoorOrWin()
		{
		}
		
        public CmdMoveDoorOrWin(DoorOrWindow doorOrWin, Vector3 offset, Wall oldWall, Wall newWall)
		{
            doorOrWinID = doorOrWin.ID;
            offSetMove = offset;
            mOldWallID = oldWall.ID;
            mNewWallID = newWall.ID;
		}
		
		public override void Execute()
		{
            Wall oldWall = ObjectManager.Instance.FindObject<Wall>(mOldWallID);
            Wall newWall = ObjectManager.Instance.FindObject<Wall>(mNewWallID);
			DoorOrWindow doorOrWin = ObjectManager.Instance.FindObject<DoorOrWindow>(doorOrWinID);

            // The object is detached before the old wall is refreshed, so that refresh runs with
            // the object no longer parented to it.
            doorOrWin.ParentObject = null;
            oldWall.BuildAboutDoorOrWinsInfo();

            // The position changes while the object has no parent. For example, a position of
            // (2,0,0) plus an offset of (1,0,0) gives (3,0,0), and undo subtracts the offset to
            // get back to (2,0,0).
            doorOrWin.Position = doorOrWin.Position + offSetMove;
            doorOrWin.ParentObject = newWall;

            //更新父墙
            newWall.Build();
            newWall.BuildAboutDoorOrWinsInfo();
		}
		
		public override void UnExecute()
		{
            // The names are swapped here: oldWall is the wall the object sits on after Execute,
            // and newWall is the wall it returns to.
            Wall oldWall = ObjectManager.Instance.FindObject<Wall>(mNewWallID);
            Wall newWall = ObjectManager.Instance.FindObject<Wall>(mOldWallID);
			DoorOrWindow doorOrWin = ObjectManager.Instance.FindObject<DoorOrWindow>(doorOrWinID);

            doorOrWin.ParentObject = null;
            oldWall.BuildAboutDoorOrWinsInfo();

            doorOrWin.Position = doorOrWin.Position - offSetMove;
            doorOrWin.ParentObject = newWall;
			
			//更新父墙
			newWall.Build();
            newWall.BuildAboutDoorOrWinsInfo();
		}
		
		public void Parse(string cmd)
		{
		}
		
		public override string ToJson()
		{
            LitJson.JsonWriter jsonWriter = new LitJson.JsonWriter();
            jsonWriter.WriteObjectStart();
            jsonWriter.WritePropertyName("id");
            jsonWriter.Write(doorOrWinID);
            jsonWriter.WritePropertyName("oWID");
            jsonWriter.Write(mOldWallID);
            jsonWriter.WritePropertyName("nWID");
            jsonWriter.Write(mNewWallID);
            jsonWriter.WritePropertyName("offset");
            // The offset is stored as text, and FromJson turns it back with ParseVector3.
            jsonWriter.Write(StringConverter.ToString(offSetMove));
            jsonWriter.WritePropertyName("cmd");
            jsonWriter.Write(CmdName);
            jsonWriter.WriteObjectEnd();
            return jsonWriter.ToString();
		}
		
		public override void FromJson(LitJson.JsonData jsonData)
		{
            doorOrWinID = jsonData["id"].ToString();
            mOldWallID = jsonData["oWID"].ToString();
            mNewWallID = jsonData["nWID"].ToString();
            offSetMove = StringConverter.ParseVector3(jsonData["offset"].ToString());
		}
	}
}
