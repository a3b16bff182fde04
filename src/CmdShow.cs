/*
 * Undoable command that shows or hides the objects returned by ObjectCommand.FindObjects. Undo
 * restores the earlier visibility only for the single object named by sceneObjectId, or else by
 * userObjectId.
 */
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
	public class CmdShow : ObjectCommand
	{
		public CmdShow()
		{

		}
		public CmdShow(BaseObject bo, bool s)
		{
			sceneObjectId = bo.ID;
			newShow = s;
		}
		public static string CmdName = "Show";

		private bool oldShow = false;
		private bool newShow = false;

		public override void Execute()
		{
			List<BaseObject> boList = this.FindObjects();
			if (boList == null)
				return;
			for(int i = 0; i < boList.Count; i++)
			{
				BaseObject bo = boList[i];
				// oldShow is overwritten for each target, so it ends with the last target's
				// earlier state.
				oldShow = bo.IsShown;
				bo.Show(newShow);
			}
		}

		public override void UnExecute()
		{
			BaseObject bo = null;
			if (!string.IsNullOrEmpty(sceneObjectId))
			{
				bo = ObjectManager.Instance.FindObject(sceneObjectId);
			}
			else
			{
				bo = UserObjectManager.Instance.FindObject(userObjectId);
			}
			if (bo == null)
				return;
			bo.Show(oldShow);
		}

		public override string ToJson()
		{
			JsonWriter writer = new JsonWriter();
			writer.WriteObjectStart();
			writer.WritePropertyName("cmd");
			writer.Write(CmdName);
			writer.WritePropertyName("id");
			writer.Write(sceneObjectId);
			writer.WritePropertyName("shown");
			writer.Write(newShow);
			writer.WriteObjectEnd();
			return writer.ToString();
		}

		public override void FromJson(JsonData jsonData)
		{
			base.FromJson(jsonData);
			// shown is required; ToJson writes it as a bool, and FromJson reads it back through
			// its string form.
			newShow = bool.Parse(jsonData["shown"].ToString());
		}
	}
}
