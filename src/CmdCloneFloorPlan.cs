/*
 * Copies a floor plan into a building at a height offset and can undo the copy. The first Execute
 * clones the source plan under a pre-generated ID, sets its parent and offset, builds it and keeps
 * a memento of it. Every later Execute, as well as an Execute after FromJson has loaded the
 * memento, instead creates an empty FloorPlan under that same ID and restores it from the memento,
 * so the source plan is no longer read. UnExecute destroys the copy. Both methods return without
 * doing anything when the building is not found.
 */
using UnityEngine;

namespace Dranonor
{
	//图层复制
	class CmdCloneFloorPlan : BaseCommand
	{
		public static string CmdName = "CloneFloorPlan";
		string sourceId;
		string cloneId;

		/// <summary>
		/// Null until the first Execute or FromJson. Execute uses it to choose between cloning the
		/// source and restoring from the memento.
		/// </summary>
		IMemento mem;

		string buildingId;
		float baseHeight;
		FloorPlan result;

		public CmdCloneFloorPlan()
		{
		}

		public CmdCloneFloorPlan(Building building, float offset, FloorPlan sourcePlan)
		{
			buildingId = building.ID;
			baseHeight = offset;

			sourceId = sourcePlan.ID;

			cloneId = ObjectManager.Instance.GenObjectID();

			
		}

		public FloorPlan GetResult()
		{
			return result;
		}

		public override void Execute()
		{
			Building parent = ObjectManager.Instance.FindObject<Building>(buildingId);
			if (!parent)
			{
				return;
			}

			result = null;

            if (mem == null)
            {
                FloorPlan plan = ObjectManager.Instance.FindObject<FloorPlan>(sourceId);
                FloorPlan retPlan = plan.Clone(cloneId) as FloorPlan;
                retPlan.ParentObject = parent;
                retPlan.Offset = baseHeight;
                retPlan.Build();
                mem = retPlan.CreateMemento();
                result = retPlan;
            }
            else
            {
                // Rebuilds the copy from the saved memento and reuses cloneId, so UnExecute still
                // finds it by the same ID.
                FloorPlan retPlan = ObjectManager.Instance.CreateObject<FloorPlan>(cloneId, parent);
                retPlan.RestoreMemento(mem);
                retPlan.Build();
                result = retPlan;
            }
            
		}

		public override void UnExecute()
		{
			Building parent = ObjectManager.Instance.FindObject<Building>(buildingId);
			if (!parent)
			{
				return;
			}

			ObjectManager.Instance.DestroyObject(cloneId);
		}

		public override string ToJson()
		{
			LitJson.JsonWriter jsonWriter = new LitJson.JsonWriter();
			jsonWriter.WriteObjectStart();

			jsonWriter.WritePropertyName("cmd");
			jsonWriter.Write(CmdName);

			jsonWriter.WritePropertyName("sID");
			jsonWriter.Write(sourceId);

			jsonWriter.WritePropertyName("dID");
			jsonWriter.Write(cloneId);

			jsonWriter.WritePropertyName("bID");
			jsonWriter.Write(buildingId);

			// The key "h" is left out when the offset is 0, and FromJson falls back to 0 when the
			// key is absent.
			if (baseHeight != 0f)
			{
				jsonWriter.WritePropertyName("h");
				jsonWriter.Write(baseHeight);
			}

			jsonWriter.WritePropertyName("mem");
			jsonWriter.WriteObjectStart();
			// The memento must already exist here, so this runs only after Execute or FromJson has
			// set it.
			mem.SerializeToJson(jsonWriter);
			jsonWriter.WriteObjectEnd();

			jsonWriter.WriteObjectEnd();

			return jsonWriter.ToString();
		}

		public override void FromJson(LitJson.JsonData jsonData)
		{
			base.FromJson(jsonData);
			sourceId = jsonData["sID"].ToString();
			cloneId = jsonData["dID"].ToString();

			buildingId = jsonData["bID"].ToString();

			baseHeight = 0f;
			if (jsonData.ContainsKey("h"))
			{
				baseHeight = float.Parse(jsonData["h"].ToString());
			}

			LitJson.JsonData memData = jsonData["mem"];
			// The factory picks the memento's concrete class from the "type" value in the nested
			// object before the memento's fields are read.
			mem = ObjectFactory.CreateMemento(memData["type"].ToString());
			mem.DeseriallizeFromJson(memData);
		}

	}

}
