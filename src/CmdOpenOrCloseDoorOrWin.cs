/*
 * Opens or closes a door or window and can undo it. UnExecute applies the opposite action without
 * recording the earlier state, so undoing an open always closes the object, even if it was already
 * open before.
 */
using UnityEngine;

namespace Dranonor
{
	public class CmdOpenOrCloseDoorOrWin : BaseCommand
	{
		public static string CmdName = "OpenOrCloseDoorOrWin";
		private string mDoorOrWinID;
		private bool mOpen;

		public CmdOpenOrCloseDoorOrWin()
		{
		}
		
		public CmdOpenOrCloseDoorOrWin(DoorOrWindow doorOrWin, bool open)
		{
			mDoorOrWinID = doorOrWin.ID;
			mOpen = open;
		}

		public override void Execute()
        {
			DoorOrWindow doorOrwin = ObjectManager.Instance.FindObject<DoorOrWindow>(mDoorOrWinID);
			if(mOpen)
            {
				doorOrwin.Open();
			}
            else
            {
				doorOrwin.Close();
			}
		}
		
		public override void UnExecute()
		{
			DoorOrWindow doorOrwin = ObjectManager.Instance.FindObject<DoorOrWindow>(mDoorOrWinID);
			if(!mOpen)
            {
				doorOrwin.Open();
			}
            else
            {
				doorOrwin.Close();
			}
		}
		
		public override string ToJson()
		{
            LitJson.JsonWriter jsonWriter = new LitJson.JsonWriter();
            jsonWriter.WriteObjectStart();
            jsonWriter.WritePropertyName("id");
            jsonWriter.Write(mDoorOrWinID);
            jsonWriter.WritePropertyName("open");
            // The flag is written as a JSON boolean, and FromJson reads it back through its text
            // form with bool.Parse.
            jsonWriter.Write(mOpen);
            jsonWriter.WritePropertyName("cmd");
            jsonWriter.Write(CmdName);
            jsonWriter.WriteObjectEnd();
			
			return jsonWriter.ToString();
		}

        public override void FromJson(LitJson.JsonData jsonData)
		{
            mDoorOrWinID = jsonData["id"].ToString();
            mOpen = bool.Parse(jsonData["open"].ToString());
		}
	}
}
