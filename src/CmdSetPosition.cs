/*
 * Command that moves one object to a stored position or onto another user object, and can undo the
 * move. Both Execute and UnExecute resolve the object by scene id first, then by user id. Execute
 * saves the current position before moving so UnExecute can restore it. ToJson writes id, uid and
 * target only when set, but always writes pos.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
	public class CmdSetPosition : BaseCommand
	{
		public CmdSetPosition() {}
		public CmdSetPosition(BaseObject bo, Vector3 p)
		{
			id = bo.ID;
			pos = p;
		}

		private string id;
		private string userId;
		private Vector3 pos;
		private string target;

		private Vector3 oldpos;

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
			// Saved before any move, so if the target lookup fails and the object stays put, undo
			// simply reassigns the same position.
			oldpos = bo.transform.position;
			if (string.IsNullOrEmpty(target))
				bo.transform.position = pos;
			else 
			{
				// The target is resolved among user objects, and its position is read at the
				// moment Execute runs.
				BaseObject targetbo = UserObjectManager.Instance.FindObject(target);
				if(targetbo!=null)
					bo.transform.position = targetbo.transform.position;
			}
		}

		public override void UnExecute()
		{
			BaseObject bo = null;
			if (!string.IsNullOrEmpty(id))
				bo = ObjectManager.Instance.FindObject(id);
			else
				bo = UserObjectManager.Instance.FindObject(userId);
			if (bo == null)
				return;
			bo.transform.position = oldpos;
		}

		public override string ToJson()
		{
			JsonWriter writer = new JsonWriter();
			writer.WriteObjectStart();
			writer.WritePropertyName("cmd");
			writer.Write("SetPosition");
			if (!string.IsNullOrEmpty(id))
			{
				writer.WritePropertyName("id");
				writer.Write(id);
			}
			if (!string.IsNullOrEmpty(userId))
			{
				writer.WritePropertyName("uid");
				writer.Write(userId);
			}
			writer.WritePropertyName("pos");
			writer.Write(StringConverter.ToString(pos));
			if (!string.IsNullOrEmpty(target))
			{
				writer.WritePropertyName("target");
				writer.Write(target);
			}
			writer.WriteObjectEnd();
			return writer.ToString();
		}

		public override void FromJson(JsonData jsonData)
		{
			base.FromJson(jsonData);
			// Missing keys leave fields at their defaults, so a command with no pos and no target
			// moves the object to Vector3.zero.
			if (jsonData.ContainsKey("id"))
				id = jsonData["id"].ToString();
			if (jsonData.ContainsKey("uid"))
				userId = jsonData["uid"].ToString();
			if (jsonData.ContainsKey("pos"))
			{
				JsonData jd = jsonData["pos"];
				pos = JsonConverter.ParseVector3(jd);
			}
			if (jsonData.ContainsKey("target"))
				target = jsonData["target"].ToString();
		}
	}
}
