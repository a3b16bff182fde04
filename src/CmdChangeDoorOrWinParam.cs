/*
 * Applies a new set of decoration parameters to a door or window and can undo it. Execute and
 * UnExecute run the same steps with the new or the old parameters: look the object up by ID, set
 * the parameters, rebuild it, refresh the door and window info of its parent wall, then switch it
 * to 3D unless the main camera is orthographic. Only the ID is kept, so the object is found again
 * on every run. ToJson and FromJson round-trip the ID and both parameter sets.
 */
using UnityEngine;

namespace Dranonor
{
	//修改了windowdoor的附加参数
	public class CmdChangeDoorOrWinParam : BaseCommand
	{
		public static string CmdName = "ChangeDoorOrWinParam";
		string mID;
		DoorOrWinDecorateParam mOldParam;
		DoorOrWinDecorateParam mNewParam;
		
		/// <summary>
		/// Creates empty parameter objects because FromJson deserializes into these existing
		/// instances and does not create them.
		/// </summary>
		public CmdChangeDoorOrWinParam()
		{
			mOldParam = new DoorOrWinDecorateParam();
			mNewParam = new DoorOrWinDecorateParam();
		}			
		public CmdChangeDoorOrWinParam(DoorOrWindow doorOrWin, DoorOrWinDecorateParam param)
		{
			mID = doorOrWin.ID;
			// The old parameters are read from the object when the command is built, so build it
			// before the object changes.
			mOldParam = doorOrWin.GetDecorateParam();
			mNewParam = param;
		}
		
		/// <summary>
		/// Here the caller gives the old state, so the object may already carry the new parameters.
		/// </summary>
		public CmdChangeDoorOrWinParam(DoorOrWindow doorOrWin, DoorOrWinDecorateParam oldParam, DoorOrWinDecorateParam newParam)
		{
			mID = doorOrWin.ID;
			mOldParam = oldParam;
			mNewParam = newParam;
		}
		
		public override void Execute() 
		{
			DoorOrWindow doorOrWin = ObjectManager.Instance.FindObject<DoorOrWindow>(mID);
			doorOrWin.SetDecorateParam(mNewParam);
			doorOrWin.Build();
			// The parent has to be a Wall, because the result of the cast is used without a null
			// check.
			Wall wall = doorOrWin.ParentObject as Wall;
            wall.BuildAboutDoorOrWinsInfo();
            doorOrWin.Switch3D(!Global.mainCamera.orthographic);
		}
		
		public override void UnExecute()
		{
			DoorOrWindow doorOrWin = ObjectManager.Instance.FindObject<DoorOrWindow>(mID);
			doorOrWin.SetDecorateParam(mOldParam);
			doorOrWin.Build();
			Wall wall = doorOrWin.ParentObject as Wall;
            wall.BuildAboutDoorOrWinsInfo();

            doorOrWin.Switch3D(!Global.mainCamera.orthographic);
		}
		
		public override string ToJson()
		{
            LitJson.JsonWriter jsonWriter = new LitJson.JsonWriter();
            jsonWriter.WriteObjectStart();
            jsonWriter.WritePropertyName("id");
            jsonWriter.Write(mID);
            // Each parameter set goes into its own nested object under "oParam" or "nParam", the
            // keys FromJson reads back.
            jsonWriter.WritePropertyName("oParam");
            jsonWriter.WriteObjectStart();
            //序列化data
            mOldParam.SerializeToJson(jsonWriter);
            jsonWriter.WriteObjectEnd();

            jsonWriter.WritePropertyName("nParam");
            jsonWriter.WriteObjectStart();
            //序列化data
            mNewParam.SerializeToJson(jsonWriter);
            jsonWriter.WriteObjectEnd();
            jsonWriter.WritePropertyName("cmd");
            jsonWriter.Write(CmdName);
            jsonWriter.WriteObjectEnd();
			
			return jsonWriter.ToString();
		}
		
		public override void FromJson(LitJson.JsonData jsonData)
		{
			mID = jsonData["id"].ToString();
            mOldParam.DeseriallizeFromJson(jsonData["oParam"]);
            mNewParam.DeseriallizeFromJson(jsonData["nParam"]);
		}
	}
}
