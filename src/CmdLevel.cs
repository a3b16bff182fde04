/*
 * Commands that move the view between a building's outside and inside, and between floor plans,
 * through LevelController.Instance. Entering and leaving undo each other:
 * CmdLevelFromOutsideToInside's undo leaves, and CmdLevelFromInsideToOutside's undo enters again
 * the building it recorded. CmdLevelChangeFloorPlan keeps LevelController's PrevPlan as the plan
 * to return to on undo.
 */
namespace Dranonor
{
  internal class CmdLevelFromOutsideToInside : ObjectCommand
  {
    public CmdLevelFromOutsideToInside()
    {
    }

    public CmdLevelFromOutsideToInside(Building building)
    {
      // sceneObjectId is the ObjectCommand field that FindObject resolves.
      this.sceneObjectId = building.ID;
    }

    public override void Execute()
    {
      // Nothing happens when the ID is not found or names something other than a Building.
      var building = this.FindObject();
      if (building == null)
      {
        return;
      }
      var targetBuilding = building as Building;
      if (targetBuilding == null)
      {
        return;
      }
      LevelController.Instance.FromOutsideToInside(targetBuilding);
    }

    public override void UnExecute()
    {
      LevelController.Instance.FromInsideToOutside();
    }
  }
  internal class CmdLevelFromInsideToOutside : BaseCommand
  {
    public static  string CmdName = "LevelFromInsideToOutside";
    private string buildingId;

    public CmdLevelFromInsideToOutside()
    {
      // Records the current building if one is set; Unity's bool test also treats a destroyed
      // object as unset. Otherwise, Execute records the building just before leaving.
      if (Building.current)
      {
        this.buildingId = Building.current.ID;
      }
    }

    public override void Execute()
    {
      if (string.IsNullOrEmpty(this.buildingId))
      {
        this.buildingId = Building.current.ID;
      }
      LevelController.Instance.FromInsideToOutside();
    }

    public override void UnExecute()
    {
      var building = ObjectManager.Instance.FindObject<Building>(this.buildingId);
      LevelController.Instance.FromOutsideToInside(building);
    }
  }

  internal class CmdLevelChangeFloorPlan : BaseCommand
  {
    public static  string CmdName = "LevelChangeFloorPlan";
    private string sourceId;
    private string targetId;

    public CmdLevelChangeFloorPlan()
    {
    }

    public CmdLevelChangeFloorPlan(FloorPlan plan)
    {
      // The plan to return to is read from PrevPlan at construction.
      this.sourceId = LevelController.Instance.PrevPlan.ID;
      this.targetId = plan.ID;
    }

    public override void Execute()
    {
      FloorPlan plan = ObjectManager.Instance.FindObject<FloorPlan>(this.targetId);
      LevelController.Instance.ChangeFloorPlan(plan);
    }

    public override void UnExecute()
    {
      // With no recorded source plan, undo does nothing.
      if (!string.IsNullOrEmpty(this.sourceId))
      {
        FloorPlan plan = ObjectManager.Instance.FindObject<FloorPlan>(this.sourceId);
        LevelController.Instance.ChangeFloorPlan(plan);
      }
    }

    public override string ToJson()
    {
      LitJson.JsonWriter writer = new LitJson.JsonWriter();
      writer.WriteObjectStart();
      writer.WritePropertyName("cmd");
      writer.Write(CmdName);

      writer.WritePropertyName("sid");
      writer.Write(this.sourceId);
      writer.WritePropertyName("tid");
      writer.Write(this.targetId);
      writer.WriteObjectEnd();
      return writer.ToString();
    }

    public override void FromJson(LitJson.JsonData jsonData)
    {
      this.sourceId = jsonData["sid"].ToString();
      this.targetId = jsonData["tid"].ToString();
    }
  }
}
