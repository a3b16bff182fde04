/*
 * Holds a wall decoration's type, height and thickness, and writes or reads them as JSON under
 * short keys.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
	public class WallDecorateParam
	{
		public string Type;
		public bool ShowStatus = true;
		public float Height = Wall.DefaultHeight;
		public float Thick = Wall.DefaultThick;

		public virtual void SerializeToJson(JsonWriter jsonWriter)
		{
			
			// Height and thickness are written only when they differ from the Wall defaults, as
			// strings with two decimals (2.5 becomes "2.50"). The type is always written.
			if(Height != Wall.DefaultHeight)
			{
				jsonWriter.WritePropertyName("ht");
				jsonWriter.Write(Height.ToString("F2"));
			}
			if(Thick != Wall.DefaultThick)
			{
				jsonWriter.WritePropertyName("tk");
				jsonWriter.Write(Thick.ToString("F2"));
			}
			
			jsonWriter.WritePropertyName("tp");
			jsonWriter.Write(Type);
		}
		
		public virtual void DeseriallizeFromJson(JsonData json)
		{
			// A missing key leaves that field at its current value, so on a new instance an
			// omitted height or thickness keeps the default.
			if(json.ContainsKey("ht"))
			{
				Height =  float.Parse(json["ht"].ToString());
			}
			if(json.ContainsKey("tk"))
			{
				Thick =  float.Parse(json["tk"].ToString());
			}
			if(json.ContainsKey("tp")){
				Type = json["tp"].ToString();
			}
		}
	}
}
