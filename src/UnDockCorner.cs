/*
 * Replaces the two walls meeting at a corner with one wall between their far corners. The
 * constructor requires exactly two walls at the corner. It plans the new wall only when the
 * segment between the far corners is empty or holds just those two walls; either way, both old
 * walls are destroyed. Execute creates the planned wall, reapplies the stored decoration and
 * destroys the old walls. UnExecute restores them in reverse and removes the new wall.
 */
using UnityEngine;
using LitJson;

using System.Collections.Generic;

namespace Dranonor
{
	public class CmdUnDockWallCorner : BaseCommand
	{
		private WallDecorateParam mParam;
		private BaseCommand mNewWallCmd;
		private string mNewWallID;
		//删除老墙后生成新墙
		private List<BaseCommand> mDestroyWallCmds = new List<BaseCommand>();
		public static string CmdName = "UnDockWallCorner";
		/// <summary>
		/// Initializes a new instance of the <see cref="Dranonor.CmdUnDockWallCorner"/> class.
		/// 该方法尚未验证
		/// </summary>
		public CmdUnDockWallCorner() 
		{
			// This placeholder exists for FromJson, which fills it from "cWCmd" or sets it to
			// null.
			mNewWallCmd = new CmdCreateWall();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Dranonor.CmdUnDockWallCorner"/> class.
		/// </summary>
		/// <param name="corner">Corner.</param>
		public CmdUnDockWallCorner(WallCorner corner)
		{
			//if corner used by more than two walls,can not undock
			if (corner.Walls.Count != 2)
			{
				throw new System.Exception("the count of wall in corner should be 2");
			}
			Wall wall1 = corner.Walls[0];
			Wall wall2 = corner.Walls[1];
			WallCorner cornerA = wall1.GetAnothorCorner(corner);
			WallCorner cornerB = wall2.GetAnothorCorner(corner);
			mNewWallID = ObjectManager.Instance.GenObjectID();
			//过渡墙，获取墙参数
			mParam = wall1.GetDecorateParam();
			BaseObject parent = wall1.ParentObject;
			FloorPlan fp = parent as FloorPlan;
			//判断是否有过渡墙,外/
			Vector3[] segment = new Vector3[2] { cornerA.Position, cornerB.Position };
			List<Wall> walls = fp.GetWallsBySegment(segment);
			//判断过渡墙是否生成
			bool state = false;
			if (walls.Count == 0)
			{
				//无过度墙，可以合并 
				state = true;

			}
			else if ((walls.Count == 2) && (walls.Contains(wall1) && walls.Contains(wall2)))
			{
				state = true;
			}
			// A wall is planned only when the check above passed and only for straight or prefab
			// walls. Otherwise mNewWallCmd stays null and Execute only destroys.
			if (state)
			{
				//根据实际墙体类型，生成新墙体
				if (wall1 is StraightManualWall)
				{
					StraightWallDecorateParam p = mParam as StraightWallDecorateParam;
					mNewWallCmd = new CmdCreateWall(mNewWallID, cornerA, cornerB, parent, p);

				}
				else if (wall1 is PrefabWall)
				{
					PrefabWallDecorateParam p = mParam as PrefabWallDecorateParam;
					mNewWallCmd = new CmdCreateWall(mNewWallID, cornerA, cornerB, parent, p);

				}
			}
			// Both old walls are destroyed whether or not a new wall is planned.
			mDestroyWallCmds.Add(new CmdDestroyWall(wall1));
			mDestroyWallCmds.Add(new CmdDestroyWall(wall2));


		}


		public Wall GetResult()
		{
			// Looked up by ID on every call rather than cached.
			return ObjectManager.Instance.FindObject<Wall>(mNewWallID);
		}

		public override void Execute()
		{
			//如果有过渡墙就不创自己了
			if (mNewWallCmd != null)
			{
				mNewWallCmd.Execute();
				Wall wall = ObjectManager.Instance.FindObject<Wall>(mNewWallID);
				// After creation, the new wall's decoration is set again from the stored
				// parameters.
				wall.SetWallDecorateParam(mParam);
			}
			mDestroyWallCmds[0].Execute();
			mDestroyWallCmds[1].Execute();
		}
		public override void UnExecute()
		{
			// Reverse of Execute: the second wall is restored, then the first, and then the new
			// wall is removed.
			mDestroyWallCmds[1].UnExecute();
			mDestroyWallCmds[0].UnExecute();
			//如果没生成根本就不用执行
			if (mNewWallCmd != null)
			{
				mNewWallCmd.UnExecute();
			}

		}

		public override string ToJson()
		{
			JsonWriter writer = new JsonWriter();
			writer.WriteObjectStart();
			writer.WritePropertyName("nWID");
			writer.Write(mNewWallID);
			writer.WritePropertyName("cmd");
			writer.Write(CmdName);
			if (mNewWallCmd != null)
			{
				writer.WritePropertyName("cWCmd");
				writer.Write(mNewWallCmd.ToJson());
			}
			//写入墙体的属性
			writer.WritePropertyName("param");
			writer.WriteObjectStart();
			mParam.SerializeToJson(writer);
			writer.WriteObjectEnd();
			if (mDestroyWallCmds.Count > 0)
			{
				writer.WritePropertyName("dWCmds");
				writer.WriteArrayStart();
				for (int i = 0; i < mDestroyWallCmds.Count; i++)
				{
					writer.Write(mDestroyWallCmds[i].ToJson());
				}
				writer.WriteArrayEnd();
			}


			writer.WriteObjectEnd();
			return writer.ToString();
		}

		public override void FromJson(JsonData jsonData)
		{
			mDestroyWallCmds.Clear();
			mNewWallID = jsonData["nWID"].ToString();
			if (jsonData.ContainsKey("cWCmd"))
			{
				// Relies on the CmdCreateWall instance created by the parameterless constructor.
				mNewWallCmd.FromJson(JsonMapper.ToObject(jsonData["cWCmd"].ToString()));
			}
			else
			{
				mNewWallCmd = null;
			}
			if (jsonData.ContainsKey("param"))
			{
				JsonData p = jsonData["param"];
				// The "tp" field picks the parameter class: "StraightManualWall" gives straight
				// parameters, and any other value gives prefab parameters.
				string type = p["tp"].ToString();
				if (type.Equals("StraightManualWall"))
				{
					mParam = new StraightWallDecorateParam();
				}
				else
				{
					mParam = new PrefabWallDecorateParam();
				}
				mParam.DeseriallizeFromJson(p);

			}

			// "dWCmds" is read without a ContainsKey check, so it must be present. ToJson writes
			// it whenever there are destroy commands.
			JsonData destroys = jsonData["dWCmds"];
			for (int i = 0; i < destroys.Count; i++)
			{
				CmdDestroyWall destroy = new CmdDestroyWall();
				destroy.FromJson(JsonMapper.ToObject(destroys[i].ToString()));
				mDestroyWallCmds.Add(destroy);
			}
		}


	}
}
