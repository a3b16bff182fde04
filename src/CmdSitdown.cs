/*
 * Command that drops an object onto its floor: when the object's parent is a FloorPlan, its world
 * Y is set to that plan's Offset and X and Z are left alone. UnExecute does nothing.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
	public class CmdSitdown : BaseCommand
	{
		public CmdSitdown() {}
		public CmdSitdown(BaseObject bo)
		{
			id = bo.ID;
		}

		private string id;
		private string userId;

		public override void Execute()
		{
			BaseObject bo = null;
			if (!string.IsNullOrEmpty(id))
			{
				bo = ObjectManager.Instance.FindObject(id);
			}
			else
			{
				bo = UserObjectManager.Instance.FindObject(userId);
			}
			if (bo == null)
				return;
			// For example, position (3,5,2) with Offset 0.5 becomes (3,0.5,2); an object whose
			// parent is not a FloorPlan stays where it is.
			Vector3 pos = bo.transform.position;
			FloorPlan fp = bo.ParentObject as FloorPlan;
			if(fp)
			{
				pos.y = fp.Offset;
				bo.transform.position = pos;
			}
		}

		public override void UnExecute()
		{

		}

		public override string ToJson()
		{
			JsonWriter writer = new JsonWriter();
			writer.WriteObjectStart();
			writer.WritePropertyName("id");
			writer.Write(id);
			writer.WriteObjectEnd();
			return writer.ToString();
		}

		public override void FromJson(JsonData jsonData)
		{
			base.FromJson(jsonData);
			if (jsonData.ContainsKey("id"))
				id = jsonData["id"].ToString();
			if (jsonData.ContainsKey("uid"))
				userId = jsonData["uid"].ToString();
		}
	}
}
