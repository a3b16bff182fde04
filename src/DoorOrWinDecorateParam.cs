// Door/window settings that the edit commands and menus swap (open state, direction, sill height, kind, model).
using LitJson;

namespace Dranonor
{
	/// <summary>
	/// Holds one door or window's settings, writes them as JSON properties into an object the
	/// caller has already opened, and reads them back by the same keys.
	/// </summary>
	public class DoorOrWinDecorateParam
	{
		public bool IsClosed = true;
		public int OpenDirIndex = 0;
		public float SuspendPercent = 0;
		public bool IsWindow = false;
		public string BundleID;

		public virtual void SerializeToJson(JsonWriter jsonWriter)
		{
			jsonWriter.WritePropertyName("closed");
			// The bools and SuspendPercent are written as strings, which the read side turns back
			// with bool.Parse and float.Parse; the float uses the current culture both ways.
			jsonWriter.Write(IsClosed.ToString());
			jsonWriter.WritePropertyName("dirIdx");
			jsonWriter.Write(OpenDirIndex);
			jsonWriter.WritePropertyName("susPer");
			jsonWriter.Write(SuspendPercent.ToString());
			jsonWriter.WritePropertyName("isWin");
			jsonWriter.Write(IsWindow.ToString());
			if (BundleID != null)
			{
				jsonWriter.WritePropertyName("bId");
				jsonWriter.Write(BundleID);
			}
		}

		public virtual void DeseriallizeFromJson(JsonData json)
		{
			// Each key is optional: a missing one keeps the field's current value, so reading into
			// a fresh object leaves the defaults above.
			if (json.ContainsKey("closed"))
			{
				IsClosed = bool.Parse(json["closed"].ToString());
			}
			if (json.ContainsKey("dirIdx"))
			{
				OpenDirIndex = int.Parse(json["dirIdx"].ToString());
			}
			if (json.ContainsKey("susPer"))
			{
				SuspendPercent = float.Parse(json["susPer"].ToString());
			}
			if (json.ContainsKey("isWin"))
			{
				IsWindow = bool.Parse(json["isWin"].ToString());
			}
			if (json.ContainsKey("bId"))
			{
				BundleID = json["bId"].ToString();
			}
		}
	}
}
